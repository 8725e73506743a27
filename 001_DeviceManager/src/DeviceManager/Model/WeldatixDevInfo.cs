using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DeviceManager.Model
{
    #region Definations
    /// <summary>
    /// The kind of application that can be started for a device.
    /// </summary>
    public enum AppType
    {
        /// <summary>
        /// Numeric values are part of the contract; reordering or renumbering changes any stored or
        /// compared AppType.
        /// </summary>
        Panel = 0,
        ControlApp = 1,
        CommandWnd = 2,
        ARBEditor = 3,
        WaveAnalysis = 4,
        Setting = 5
    }
    /// <summary>
    /// The Device Type, UPO is refer to 'User Programable Outputer'.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Unknown is 0 so a default-initialized DeviceType reads as unknown rather than a real
        /// device.
        /// </summary>
        Unknown = 0,
        DSO = 1,    //See also: DSA/RSA/RTSA, MSO, DPO
        SG = 2,     //See also: SSA, UPO, DSG
        UPO = 3     //See also: DG5000
    }
    #endregion
    #region Interface
    /// <summary>
    /// Invoker refresh for device list.
    /// </summary>
    public delegate void RefreshItems(ref QueryArgs args);
    /// <summary>
    /// Values start at 1, so a default QueryClass of 0 matches none of these members.
    /// </summary>
    public enum QueryClass
    {
        All = 1,
        LAN = 2,
        USB = 3,
        COM = 4
    }
    /// <summary>
    /// Query command params/arg struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct QueryArgs
    {
        //When the query devices on LAN = UPD|TCP|VXI-11, LANCount > 0
        public Int32 LANCount;
        // When the query devices on USB and COM ports, // TMC-USBCount > 0, USBTMC-USBCount > 0, RS232-COMCount>0.
        public Int32 USBCount; 
        // Query flags.
        public Int32 QueryTypeFlags;
    }
    #endregion
}
