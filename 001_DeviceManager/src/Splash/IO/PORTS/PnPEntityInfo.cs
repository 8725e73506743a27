/*
 * Holds one Plug and Play device's identifying and status fields as plain public fields, with no
 * behavior or checks of its own.
 */
using System;
using System.Security.Principal;

namespace Splash.IO.PORTS
{
    /// <summary>
    /// PnP Device Info
    /// </summary>
    public struct PnPEntityInfo
    {
        public System.String PNPDeviceID;
        public System.String Name;
        public System.String Description;
        public System.String Service;
        public System.String Status;
        /// <summary>
        /// VendorID and ProductID are 16-bit unsigned, so each holds 0 through 65535.
        /// </summary>
        public System.UInt16 VendorID;
        public System.UInt16 ProductID;
        public System.Guid ClassGuid;

    }
}
