/*
 * Declares fixed-layout value types and byte-sized enums that pass to and from the native library,
 * along with key and ready codes for the SG4162A namespace. FileParams and ARBFileParam overlay
 * the same two bytes, so a caller sets the channel and write mode and passes the packed UInt16 as
 * Data. LEDStatus and Node depend on declaration order and fixed string lengths to match native
 * memory, so their fields must not be reordered or resized.
 */
using System;
using System.Runtime.InteropServices;

namespace uci
{
    /// <summary>
    /// Data and ARB share offset 0. On a little-endian machine CH is the low byte and Mode the high
    /// byte, so CH2 with ModWave gives Data 0x0101, and CHALL with Disk gives 0x0264.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = sizeof(UInt16))]
    public struct FileParams
    {
        [FieldOffset(0)]
        public UInt16 Data;
        [FieldOffset(0)]
        public ARBFileParam ARB;
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = sizeof(UInt16))]
    public struct ARBFileParam
    {
        [FieldOffset(0)]
        public SGCHNo CH;     //通道
        [FieldOffset(1)]
        public ARBWriteMode Mode;//模式
    }

    /// <summary>
    /// Byte-backed so it fills exactly the second byte of ARBFileParam; the ARB_LOAD_ names are
    /// aliases equal to Carrier and ModWave.
    /// </summary>
    public enum ARBWriteMode : byte
    {
        Carrier = 0,//载波数据
        ModWave = 1,//调制波
        ARB_LOAD_CARRIER_FILE = Carrier,
        ARB_LOAD_Modulate_FILE = ModWave,
        Disk = 2,         //直接写磁盘，通道号为文件名
    }

    /// <summary>
    /// Byte-backed to fit the first byte of ARBFileParam; CH_ALL is an alias of CHALL, so both
    /// convert to 100.
    /// </summary>
    public enum SGCHNo : byte
    {
        CH1 = 0,
        CH2 = 1,
        CHALL = 100, //波文件通道可以包括 CH1+CH2,固件CHALL=CH1+CH2
        CH_ALL = CHALL,
        CHNONE = 0xff,  //无效通道，USB 波段空间文件 0xff
    }

    public enum VSwitch : byte
    {
        OFF = 0,
        ON = 1,
        Open = ON,
    }

    /// <summary>
    /// With sequential layout and Pack 1, each of the 17 one-byte switches sits at its declaration
    /// index, so reordering fields changes which lamp a byte controls.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LEDStatus
    {
        public VSwitch Noise;
        public VSwitch UTILTY;
        public VSwitch STORGE;
        public VSwitch RAMP;
        public VSwitch PULSE;
        public VSwitch COUNTER;
        public VSwitch USER;
        public VSwitch DIGTAL;
        public VSwitch HARMONIC;
        public VSwitch DC;
        public VSwitch TRGGER;
        public VSwitch CH2;
        public VSwitch SWAPCH;
        public VSwitch ARB;
        public VSwitch CH1;
        public VSwitch SINE;
        public VSwitch SQUARE;
    }

    /// <summary>
    /// ByValTStr with the Unicode charset embeds each string inline as a fixed run of two-byte
    /// characters sized by SizeConst, which keeps every Node the same size in arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet=CharSet.Unicode)]
    public struct Node
    {
        public QueryNodeType Type;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string DevType;
        public LANDescriptor LAN;
        public USBDescriptor USB;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string UCIAddr;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string SN;
        public int Status;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string IDN;
    }

    public enum QueryNodeType : int
    {
        LAN = 0x01,
        USB = 0x10,
        UCI_LAN = LAN,
        UCI_USB = USB,
    }


}
namespace uci.SG4162A
{
    public enum SGKeys : Int32
    {
        Key_F1 = 0,
        Key_F2,
        Key_F3,
        Key_F4,
        Key_F5,
        Key_F6,
        /// <summary>
        /// Key_F1 to Key_F6 run from 0 to 5. From Key_0 at 0x30 each member counts up by one, so
        /// Key_9 is 0x39 and Key_Dot 0x3A, and inserting a member shifts every later code through
        /// Key_PrScreen.
        /// </summary>
        Key_0 = 0x30,
        Key_1,
        Key_2,
        Key_3,
        Key_4,
        Key_5,
        Key_6,
        Key_7,
        Key_8,
        Key_9,
        Key_Dot, //Unit
        Key_Symbol, //-
        Key_Right, //b
        Key_Left, //x
        Key_Ok,
        Key_Up,
        Key_Down,
        Key_User,
        Key_Digital,
        Key_Counter,
        Key_Mod,
        Key_Sweep,
        Key_Bst,
        Key_Sine,
        Key_Noise,
        Key_Square,
        Key_Ramp,
        Key_Pulse,
        Key_Arb,
        Key_Harmonic,
        Key_DC,
        Key_Ch1,
        Key_Ch2,
        Key_Trigger,
        Key_SwapCh,
        Key_OtherPage,
        Key_Preset,
        Key_Storge,
        Key_StorgeL,
        Key_Utility,
        Key_Help,
        Key_HelpL,
        Key_Esc,
        Key_PrScreen,
        Key_Null = 0xff
    }

    /// <summary>
    /// 分别对应WParam.ReadyCode 的数据
    /// </summary>
    public enum ReadyCode : Int32
    {
        /// <summary>
        /// Please select DC amplitude to start Calibration
        /// </summary>
        ReadyTo_Cal_DC,//"请选择DC幅值开始校准"
        /// <summary>
        /// Please input AC cal points file
        /// </summary>
        ReadyTo_Cal_AC,//"请输入Cal点的文件"
        /// <summary>
        /// Please select preset point on instrument
        /// </summary>
        ReadyTo_Cal_WriteFile,
        /// <summary>
        /// Write file done. 
        /// </summary>
        ReadyTo_Cal_WriteFile_Done,
        /// <summary>
        /// Please select DC point 
        /// </summary>
        ReadyTo_Verify_DC,
        /// <summary>
        /// Please input AC verify points file
        /// </summary>
        ReadyTo_Verify_AC,
    }
}
