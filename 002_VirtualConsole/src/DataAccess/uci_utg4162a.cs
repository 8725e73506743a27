using System;
using System.Runtime.InteropServices;
using uci;

namespace Virtual_Console.DataAccess
{
    /// <summary>
    /// Session with a UTG4000A class generator, which also reports its front-panel lamps.
    /// </summary>
    public class uci_utg4162a : ucisgcom
    {
        /// <summary>
        /// The lamp query; the reply is one byte per lamp, in LEDStatus field order.
        /// </summary>
        private const string LedQuery = "led?;";

        /// <summary>
        /// Reads the 17 lamp bytes into status. Returns the byte count read, or a negative UCI
        /// error, in which case status is left as it was; a reply shorter than LEDStatus counts as
        /// an error too.
        /// </summary>
        public int SyncLedStatus(ref LEDStatus status, int timeout)
        {
            int size = Marshal.SizeOf(typeof(LEDStatus));
            byte[] buf = new byte[size];

            int r = Read(LedQuery, buf, (UInt32)timeout);
            if (r < 0)
                return r;
            if (r < size)
                return (int)UciStatus.CMD_NoFound_Valid_Reply_Data;

            GCHandle handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
            try
            {
                status = (LEDStatus)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(LEDStatus));
            }
            finally
            {
                handle.Free();
            }
            return r;
        }
    }
}
