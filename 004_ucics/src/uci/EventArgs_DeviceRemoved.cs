/*
 * Event data carrying VID, PID and SessionID values for a removed device.
 */
using System;

namespace uci
{
    public class EventArgs_DeviceRemoved : EventArgs
    {

        public ushort VID { get; set; }
        public ushort PID { get; set; }
        public uint SessionID { get; set; }
    }

}
