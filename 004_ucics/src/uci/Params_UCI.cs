using System;
using System.Runtime.InteropServices;

namespace uci
{
    #region Call parameters
    /// <summary>
    /// Query/read parameters; the library writes the count of items it returned into RetCount.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct RParams
    {
        public string CMDString;
        public UInt32 TimeOut;
        public UInt32 RetCount;
        public UInt32 DataSize;
        public IntPtr Data;
    }

    /// <summary>
    /// Node query parameters: which kinds of node to list.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct QParams
    {
        public QueryNodeType Type;
        public UInt32 TimeOut;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct WParams
    {
        public string CMDString;
        public UInt32 TimeOut;
        /// <summary>
        /// See SG4162A.ReadyCode.
        /// </summary>
        public Int32 ReadyCode;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CommandParams
    {
        public string CMDString;
        public UInt32 TimeOut;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct WFileParams
    {
        public string FilePath;
        public FileParams Param;
        public FileMedium Medium;
        public UInt32 TimeOut;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct RFileParams
    {
        public string CMDString;
        public string FilePath;
        /// <summary>
        /// Expected byte count of the file.
        /// </summary>
        public UInt32 FileSize;
        public UInt32 TimeOut;
    }
    #endregion

    #region Node descriptors
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct LANDescriptor
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string IP;
        public int Port;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct USBDescriptor
    {
        public UInt16 PID;
        public UInt16 VID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Addr;
    }
    #endregion

    #region Notification
    /// <summary>
    /// Message the library passes to the notify callback.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct UCIMSG
    {
        public UCIWPARAM Message;
        public UInt32 Session;
        public UInt16 PID;
        public UInt16 VID;
        /// <summary>
        /// File transfer progress: frames sent, -1 at the start.
        /// </summary>
        public Int32 FrameCount;
        public Int32 FrameSum;
        /// <summary>
        /// NUL-terminated UTF-16 text, the device name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Reserved;
    }

    public enum UCIWPARAM : int
    {
        /// <summary>
        /// The device list changed, query again.
        /// </summary>
        DUR_DEVCHANGE_UPDATE = 1,
        DUR_DEVCHANGE_INSERT = 2,
        DUR_DEVCHANGE_REMOVE = 3,
        DUR_DEVICE_OPENED = 4,
        DUR_FILE_TRANSFER = 5,
    }

    public enum USBChangeEvent : int
    {
        Inserted = 1,
        PLUGIN = Inserted,
        Removed = 2,
        PLUGOUT = Removed,
        DeviceRemoved = Removed,
        DeviceOpend = 3,
    }

    public enum FileMedium : int
    {
        FM_RAM = 0,
        FM_DISK = 1,
    }

    /// <summary>
    /// A device was inserted, removed or opened.
    /// </summary>
    public class DevChangeArgs : EventArgs_DeviceRemoved
    {
        public USBChangeEvent Event { get; set; }
        public string DevName { get; set; }
    }

    /// <summary>
    /// Progress of a file transfer; a handler sets Return to -1 to cancel it.
    /// </summary>
    public class FileTransferArgs : EventArgs
    {
        /// <summary>
        /// Frames sent, -1 at the start.
        /// </summary>
        public int FrameCount { get; set; }
        public int FrameSum { get; set; }
        public int Return { get; set; }
    }
    #endregion
}
