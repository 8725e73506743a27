/*
 * A static front end that sends each device operation either to the native USB library (COM_USB)
 * or to a network link object (COM_NET), chosen by the shared _com_type field. Connect parses an
 * address string such as "USB[P:..][V:..]" or "TCPIP[T:MANUAL][I:..][P:..]". It sets _com_type,
 * builds a fresh COM_NET for network links, and stores the string in AddrConnect so ReConnect can
 * replay it. Most public methods then take comLock and switch on _com_type. Until Connect selects
 * the network, _com_type stays USB and calls go to the native library. The enums supply the
 * parameter, command, key and file-list codes passed to the device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net.Sockets;

namespace SG_COM_LIB
{
    /// <summary>
    /// Selects the dispatch branch in every switch below. Connect sets it from the address header
    /// "USB" or "TCPIP".
    /// </summary>
    public enum COMType
    {
        Net = 0,
        USB = 1,
    }

    public enum WavePeriodWay
    {
        typeFreq = 0,
        typePeriod,
    }

    public enum AmpOrHighLow
    {
        typeAmp = 0,
        typeHighLow,
    }

    /// <summary>
    /// Channel indices passed as the ch argument. Channel 1 is 0, which is why DownloadARBFile and
    /// LockScreen use 0.
    /// </summary>
    public enum CHNo
    {
        CH1 = 0,
        CH2,
    }

    //param_num 参数编号：
     public enum ParamNo
    {
        /// <summary>
        /// These numbers go to the device unchanged. The USB path casts them to int, so
        /// ParamNo.Freq is sent as 9 and ParamNo.OutputEnable as 77.
        /// </summary>
        Invalid_Cmd = -1,
        CurMode = 6,  //模式:1标准波形模式，2任意波形模式
        ArbPlayMode = 7,   //1连续，2触发+1次，3触发+N次，4触发+无限次，5门控
        WaveType = 8,  //标准波形类型

        Freq = 9,    //频率
        Period = 10,  //周期
        AmpVpp = 11,  //幅度 Vpp
        AmpVrms = 12,  //幅度 Vrms
        AmpDbm = 13,  //幅度 dBm
        DCOffset = 14,   //偏移
        High = 15,  //高电平
        Low = 16,  //低电平
        Phase = 17,   //相位
        DutyCycle = 18,  //占空比
        Symmetry = 19,   //对称性 占空比
        PulseWidth = 20,   //脉冲宽度
        PulseRisingTime = 21,  //脉冲上升沿
        PulseFallingTime = 22,  //脉冲下降沿

        ArbSampleRate = 23,  //采样率
        ArbName = 24,   //波形名
        ArbLength = 25,  //点数

        ModulateType = 40,  //调制类型

        ModulateFreq = 28,   //调制频率
        ModulateSource = 29,  //内部/外部调制 0-内部 1-外部
        ModulateShape = 30,   //调制波形
        ModulateOnOff = 31,   //输出调制打开/关闭

        ModulateAMDeepth = 32,   //AM调制深度

        ModulateFMFreqDev = 33,   //FM调制频偏
        ModulatePMPhaseDev = 34,  //PM调制相偏

        ModulateFSK_HopFreq = 35,   //FSK跳变频率
        ModulateFSKRate = 36,  // FSK 调制速率（与TTL脉冲同步）

        ModulatePSKPhase = 37,   //PSK调制相位偏移

        ModulateFSK_CarrierFreq = 38,    //FSK 调制参数父菜单“载波频率”（正弦波）
        ModulatePWM_DutyDev = 39,

        SweepStartFreq = 47,
        SweepStopFreq = 48,
        SweepTime = 49,
        SweepType = 50,

        Wave_Freq_Or_Period = 51,   //波形频率周期参数
        Wave_Amp_Or_HighLow = 52,   //波形幅度参数
        Wave_Amp_Unit = 53, //波形电压幅值单位 0-Vpp 1-Vrms 2-dBm

        BurstStartPhase = 57,
        BurstPeriod = 58,
        BurstCycleCount = 59,
        BurstPolarity = 60,
        BurstType = 61,

        TriggerSource = 68,
        SyncType = 69,
        TriggerEdge = 70,
        TriggerOnOff = 71, //连锁打开

        OutputEnable = 77,   //通道输出打开/关闭
        OutputEnable2 = 78,  //第2通道的输出开关
        Invert = 79,  //通道输出反向
        OutputExtRes = 80,   //输出端口外部电阻
        OutputLimit = 81,  //输出限制 1-DCOffset
        OutputLimitHigh = 82,  //输出限制菜单中上限
        OutputLimitLow = 83,   //输出限制菜单中下限
        SyncOut = 84,  //同步输出选项，0-sync，1-clock
        Couple = 85,   //两通道耦合相关参数，0-相位调谐，1-频率耦合开关

        FreqMeter_Freq = 119,	//频率计算值
        FreqMeter_Period = 120,	//周期计算值
        FreqMeter_DutyCycle = 121,	//占空比计算值

        IPAddrType = 101,  //网络类型
        IPAddr = 102,  // IP地址
        IPSubnetMask = 103,    //子网掩码
        IPGateway = 104,   //网关
        IPDns = 105,   // DNS
        Mac = 106,  // Mac地址

        Language = 107,  //语言
        ClkSource = 108,   //参考时钟
        PowerOnParam = 109,  //开机参数
        BeepOnOff = 110,   //打开或关闭蜂鸣声
        CharDivideInt = 111, //千分位

        LoadSettting = 112,  //载入仪器设置
        SaveSetting = 113,   //保存仪器设置

        Backlight = 114,  //亮度设置

        About = 115,   //关于设置

        ClkOut = 116,
    };

    public enum FileListType
    {
        FList_All = 0,
        FList_ARB = 1,
        FList_LANG = 2,
    };

    public enum CMDFilelistType
    {
        FileList = 0,
        FileCurSel = 1,
    };

    /// <summary>
    /// Of these command codes, only FactoryReset (23) is sent in this code, through
    /// COM_USB.WriteSingleCmd in ResetToFactor.
    /// </summary>
    public enum CtrlCMD
    {
        WRITE_FPGA_REG = 1,
        KEYBOARD = 2,
        WRITE_FILE_TO_RAM = 3,
        READ_FILE_TO_RAM = 4,
        READ_FILE_LIST_TO_RAM = 5,
        READ_SCREEN_DATA_TO_RAM = 6,
        WRITE_RAM_TO_FLASH = 7,
        WRITE_RAM_TO_EEPROM = 8,
        WRITE_RAM_TO_FPGA = 9,
        READ_RAM = 10,
        READ_STATUS = 11,
        DELETE_FLASH_FILE = 12,
        FORMAT_FLASH = 13,
        FLASH_WRITE_PROTECT = 14,
        READ_REG = 15,
        CONFIG_RAMARB = 16,
        PARAM_WRITE = 17,
        PARAM_READ = 18,
        CAL_LOAD = 19,
        LANGUAGE_LOAD = 20,
        NETWORK_FIND = 21,
        NETWORK_SET = 22,
        FactoryReset = 23,
        WRITE_FILE_TO_RAM_FLOW = 32,
        READ_SUPER_SCREEN_DATA_TO_RAM = 33,
        RESET = 255,
    };

    /// <summary>
    /// Key codes sent by SendKeyMessage. On USB they are cast to Int32, so Enter goes out as 271
    /// and Num0 as 256.
    /// </summary>
    public enum DeviceKeys
    {
        None = -1,
        RepaintScreen = 0,
        CH1 = 280,
        CH2 = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Power = 320,
        Trigger = 295,
        Utility = 160,
        Num0 = 256,
        Num1 = 257,
        Num2 = 258,
        Num3 = 259,
        Num4 = 260,
        Num5 = 261,
        Num6 = 262,
        Num7 = 263,
        Num8 = 264,
        Num9 = 265,
        NumSign = 266,
        NumDot = 272,
        Enter = 271,
        Up = 274,
        Down = 273,
        Right = 275,
        Left = 276,
        Menu = 278,
    };

    /// <summary>
    /// Filled in place by the native ReadFileListIndex or by COM_NET.GetCurFileListSel.
    /// GetFileListCurrentSel zeroes it first.
    /// </summary>
    public struct FileListIndex
    {
        public Int32 Language;
        public Int32 CH1_ARB;
        public Int32 CH2_ARB;
        public Int32 CH1_Mod_ARB;
        public Int32 CH2_Mod_ARB;
    };

    //支持串口和USB
    public class SG_COM
    {
        /// <summary>
        /// Held by most public methods, so only one device operation runs at a time. Monitor locks
        /// are reentrant, which lets ReConnect and LockScreen call other locked methods on the same
        /// thread without deadlock.
        /// </summary>
        private static Object comLock = new Object();//普通锁对象
        public static int ConnectTimeOut { get { return _connectTimeOut; } set { _connectTimeOut = value; } }
        private static COM_NET _com_net = null;
        /// <summary>
        /// Starts as USB, so before any Connect call every method dispatches to the native USB
        /// library.
        /// </summary>
        private static COMType _com_type = COMType.USB;

        public static COMType COMType { get { return SG_COM._com_type; } protected set { SG_COM._com_type = value; } }
        /// <summary>
        /// Compared case-sensitively against the address header. The DHCP and MANUAL values are
        /// compared after ToUpper, so "[T:dhcp]" is accepted.
        /// </summary>
        private static readonly String STR_COM_NET = "TCPIP";
        private static readonly String STR_COM_USB = "USB";
        private static readonly String STR_COM_NET_DHCP = "DHCP";
        private static readonly String STR_COM_NET_Manual = "MANUAL";

        private static string _addr;
        public static string Addr { get { return _addr; } protected set { _addr = value; } }
        private static string _addrConnect;
        /// <summary>
        /// The setter is public, so ReConnect replays whatever string was set last, whether it came
        /// from Connect or from a caller.
        /// </summary>
        public static string AddrConnect { get { return _addrConnect; } set { _addrConnect = value; } }

        /// <summary>
        /// Used only as the read timeout that ReadParam hands to the USB library, replacing the
        /// native default of 100.
        /// </summary>
        private static int TimeOut = 10;//读写超时时间
        /// <summary>
        /// Passed to COM_NET both for the DHCP address query and for opening the TCP connection.
        /// </summary>
        private static int _connectTimeOut = 3000;//连接超时时间

        /// <summary>
        /// Returns the text between beginFlag and the first endFlag found after it, searching from
        /// iStart. iEnd gets the endFlag index. Example: in "[T:DHCP][P:5025]" with "[P:" and "]",
        /// beginFlag is at 8 and "]" at 15, so the result is the 4 characters from 11, "5025". An
        /// empty source or a missing flag gives "" and iEnd -1. The flags match case-sensitively.
        /// </summary>
        private static String ParseField(String src, String beginFlag, String endFlag, int iStart, out int iEnd)
        {
            if (!String.IsNullOrEmpty(src)) {
                Int32 iStart1;
                if ((iStart1 = src.IndexOf(beginFlag, iStart)) != -1) {
                    iEnd = src.IndexOf(endFlag, iStart1);
                    if (iEnd != -1) {
                        iStart = iStart1 + beginFlag.Length;
                        return src.Substring(iStart, iEnd - iStart);
                    }
                }
            }

            iEnd = -1;
            return "";
        }

        //<summary>
        //连接
        //<param name="addr">参数格式:针对 DHCP方式:"TCPIP:DHCP[p:端口]";针对 手动方式:"TCPIP:MANUAL[i:IP地址][p:端口]"；USB模式 ："USB"</param>
        public static bool Connect(String addr)
        {
            bool ret = false;
            Int32 iEnd;
            Int32 colon = addr.IndexOf(":");
            // The header is the text before the first colon, or the whole string when there is
            // none, so both "USB" and "USB:[P:..]" select USB.
            String header = colon == -1 ? addr : addr.Substring(0, colon);
            if (header == STR_COM_USB) {    //使用USB通讯

                // The type is switched before the connect attempt, so later calls dispatch to USB
                // even if the device is not found.
                COMType = COMType.USB;
                ConncectParams cp;
                cp = new ConncectParams();
                // Fields are searched from the start of the whole string, so their order does not
                // matter.
                String pidStr = ParseField(addr, "[P:", "]", 0, out iEnd);
                String vidStr = ParseField(addr, "[V:", "]", 0, out iEnd);
                String productName = ParseField(addr, "[D:", "]", 0, out iEnd);
                if (!String.IsNullOrEmpty(pidStr) && !String.IsNullOrEmpty(vidStr)) {
                    cp.IsUseNewID = 1;
                    // The IDs are parsed as decimal. "[P:0x1234]" throws FormatException, and a
                    // value above 65535 throws OverflowException.
                    cp.PID = UInt16.Parse(pidStr);
                    cp.VID = UInt16.Parse(vidStr);
                    cp.ProductName = productName;
                } else {
                    cp.IsUseNewID = 0;
                    cp.ProductName = productName;
                }
                COM_USB.SetConnectParams(ref cp);
                // The result only reflects whether the native library reports a device after
                // taking the new parameters.
                ret = COM_USB.IsConnectedOK();

            } else if (header == STR_COM_NET) {     //使用网口通讯

                // The type is set and _com_net replaced before the network kind is checked, so a
                // bad [T:...] still leaves the class in Net mode with a new, unconnected link.
                COMType = COMType.Net;
                // An already-open network link is closed before the new one is opened.
                if (_com_net != null && _com_net.IsConnectOK) {
                    _com_net.Disconnet();
                }

                _com_net = new COM_NET();
                // The network kind comes from a [T:...] field, not from the text after the colon.
                // A missing field yields "" and falls to the ArgumentException branch.
                String type = ParseField(addr, "[T:", "]", 0, out iEnd);
                type = type.ToUpper();

                if (type == STR_COM_NET_DHCP) { // 自动获取IP地址方式

                    String port = ParseField(addr, "[P:", "]", 0, out iEnd);
                    // A null result means no device answered within ConnectTimeOut. The method
                    // returns before AddrConnect is updated.
                    System.Net.IPAddress ipaddr = _com_net.QueryIP(ConnectTimeOut);
                    if (ipaddr == null) {
                        return false;
                    }
                    // A missing [P:...] field yields "", and Int32.Parse throws FormatException.
                    ret = _com_net.Connect(ipaddr, Int32.Parse(port), ConnectTimeOut);
                    // Addr records the address actually found, while AddrConnect keeps the request
                    // string.
                    _addr = ipaddr.ToString();

                } else if (type == STR_COM_NET_Manual) { //手动输入IP地址方式

                    String ipaddrStr = ParseField(addr, "[I:", "]", 0, out iEnd);
                    String port = ParseField(addr, "[P:", "]", 0, out iEnd);
                    // IPAddress.Parse throws FormatException when the [I:...] field is missing or
                    // malformed, before any connect attempt.
                    ret = _com_net.Connect(System.Net.IPAddress.Parse(ipaddrStr), Int32.Parse(port), ConnectTimeOut);
                    _addr = ipaddrStr;

                } else {
                    throw new ArgumentException("Invalid args: Net COM Type", addr);
                }

            } else { // further COM Type
                // Unlike the branches above, this leaves COMType and the existing link unchanged.
                throw new COMTypeExpception(header);
            }
            // Stored so ReConnect can replay the same string; it is not updated when DHCP finds no
            // address or on exceptions.
            AddrConnect = addr;
            return ret;
        }

        //断开连接
        public static void Disconnect()
        {
            lock (comLock) {
                // The USB branch does nothing, because the native library keeps its own
                // connection. Net closes the current COM_NET.
                switch (_com_type) {
                case COMType.Net:
                    _com_net.Disconnet();
                    break;
                case COMType.USB:
                    break;
                }
            }
        }

        public static bool ReConnect()
        {
            bool ret;
            lock (comLock) {
                ret = true;
                // The lock is already held, so the nested Disconnect, Connect and IsConnectedOK
                // calls re-enter it on this thread. Connect has no lock of its own, so the whole
                // reconnect runs under this one.
                switch(_com_type) {
                    case COMType.Net:
                    Disconnect();
                    // Replays the stored string. For DHCP this queries the address again, so the
                    // device may be reached at a new IP. Parse errors in the string throw out of
                    // ReConnect.
                    ret = Connect(AddrConnect);
                    break;

                    case COMType.USB:
                    // USB cannot be reopened from here, so the result is just the current
                    // connection state.
                    ret = IsConnectedOK();
                    break;
                }
            }
            return ret;
        }


        ////写操作，针对ParamNo指定的参数
        //value——写操作的参数值，需要根据写的参数使用不同类型，按如下转换：
        //浮点数类型，则value = DoubleValue；
        //整型，则value = Int32Value；
        //枚举型，则value = ParamNo.XXX；
        //布尔型，则value = 0/1；
        //字符串，则value = strValue，即参数值和参数名
        public static bool WriteParam(int ch, ParamNo param_num, double value)
        {
            bool ret;
            lock (comLock) {
                // Stays false if _com_type holds a value outside the enum, which is possible only
                // through a cast.
                ret = false;
                switch (_com_type) {

                case COMType.Net:
                    ret = _com_net.WriteParam(ch, param_num, value);
                    break;
                case COMType.USB:
                    // The enum becomes its device number, so ParamNo.Freq with value 1000.0 on
                    // channel 0 sends (0, 9, 1000.0).
                    ret = COM_USB.WriteParam(ch, (int)param_num, value);
                    break;
                }
            }
            return ret;
        }

        public static bool IsConnected()
        {
            bool ret;
            lock (comLock) {
                ret = true;
                switch (_com_type) {
                    case COMType.Net:
                        // Net state comes from COM_NET's own check. USB asks the native library
                        // for an exact 1.
                        ret = _com_net.IsConnectCorrent();
                        break;
                    case COMType.USB:
                        ret = COM_USB.IsConnectedOK();
                        break;
                }
            }
            return ret;
        }

        public static bool LockScreen()
        {
            lock (comLock) {
                bool ret = true;
                switch (_com_type) {
                    case COMType.Net:
                        {
                            // A link already marked down fails at once, without touching the
                            // device.
                            if (!_com_net.IsConnectOK) return false;
                            double value = 0;
                            Int32 tmp = _com_net.WaitTime;
                            // Gives the probe read a 500 wait instead of the link's normal one,
                            // then restores the old value right after.
                            _com_net.WaitTime = 10*50;
                            SG_COM.ReadParam(0, ParamNo.Freq, out value);
                            _com_net.WaitTime = tmp;
                            // The link counts as alive only if the channel 1 frequency read back
                            // is nonzero. A read that fails, or returns 0, marks it down.
                            _com_net.IsConnectOK = value != 0;
                            return _com_net.IsConnectOK;
                        }
                    case COMType.USB:
                        {
                            double value = 0;
                            // On USB the value read is ignored. Only the native success flag is
                            // returned, with its default 100 timeout.
                            ret = COM_USB.ReadParam(0, (Int32)ParamNo.Freq, out value);
                        }
                        break;
                }
                
                return ret;
            }
        }

        public static bool IsConnectedOK()
        {
            bool ret;
            lock (comLock) {
                ret = true;
                switch (_com_type) {
                    case COMType.Net:
                        // Same dispatch as IsConnected.
                        ret = _com_net.IsConnectCorrent() ;
                        break;
                    case COMType.USB:
                        ret = COM_USB.IsConnectedOK();
                        break;
                }
            }
            return ret;
        }

                //读操作，针对ParamNo指定的参数
        //value——写操作的参数值，需要根据写的参数使用不同类型，按如下转换：
        //浮点数类型，则value = DoubleValue；
        //整型，则value = Int32Value；
        //枚举型，则value = ParamNo.XXX；
        //布尔型，则value = 0/1；
        //字符串，则value = strValue，即参数值和参数名
        public static bool ReadParam(int ch, ParamNo param_num, out double value)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                // value is set before dispatch, so it is 0 whenever no branch runs.
                value = 0;
                switch (_com_type) {

                    case COMType.Net:
                        ret = _com_net.ReadParam(ch, param_num, out value);
                        break;
                    case COMType.USB:
                        // USB reads use the class TimeOut of 10 rather than the native default.
                        ret = COM_USB.ReadParam(ch, (int)param_num, out value, TimeOut);
                        break;
                }
            }
            return ret;
        }

        //发送按键控制响应控制
        public static bool SendKeyMessage(DeviceKeys key)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                        ret = _com_net.SendKeyMessage(key);
                        break;
                    case COMType.USB:
                        ret = COM_USB.SendKeyMessage((Int32)key);
                        break;
                    // A COMType outside the enum throws here, where several other methods just
                    // return false.
                    default:
                        throw new Exception("Invalid COM type");
                }
            }
            return ret;
        }

        public static bool ReadCSVFileList(List<String> list)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                case COMType.Net:
                    // On the network the device is asked for its arbitrary-waveform list. On USB
                    // the full list is filtered to .csv and .bsv names. Both add to the caller's
                    // list rather than replacing it.
                    ret = _com_net.ReadFileList(FileListType.FList_ARB, list);
                    break;
                case COMType.USB:
                    ret = COM_USB.ReadCSVFileList(list);
                    break;
                }
            }
            return ret;
        }

        public static bool GetFileListCurrentSel(out FileListIndex buf)
        {
            bool ret;
            lock (comLock) {
                // Zeroing first means all five indices read 0 when no branch runs.
                buf = new FileListIndex();
                ret = false;
                switch (_com_type) {
                case COMType.Net:
                    ret = _com_net.GetCurFileListSel(out buf);
                    break;
                case COMType.USB:
                    ret = COM_USB.ReadFileListIndex(out buf);
                    break;
                }
            }
            return ret;
        }

        //直接调用这种方式加载文件
        public static bool LoadFile_FlashToRam(String fileName)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                        ret = _com_net.LoadFile_FlashToRam(fileName);
                        break;
                    case COMType.USB:
                        // Size is the name's UTF-16 byte count: "sine.csv" has 8 characters, so 16
                        // is passed. A null fileName throws NullReferenceException here.
                        ret = COM_USB.LoadFile_FlashToRam(fileName, fileName.Length * 2, 1000);
                        break;
                    default:
                        throw new Exception("Invalid COM type");
                }
            }
            return ret;
        }

        //直接调用这种方式加载文件
        public static bool LoadRamDataAsArb(int channel, int param)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                        ret = _com_net.LoadRamDataAsArb(channel, param);
                        break;
                    case COMType.USB:
                        ret = COM_USB.LoadRamDataAsArb(channel, param);
                        break;
                    default:
                        throw new Exception("Invalid COM type");
                }
            }
            return ret;
        }

        public static bool SwitchLanguage(int param)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                        ret = _com_net.SwitchLanguage(param);
                        break;
                    case COMType.USB:
                        ret = COM_USB.SwitchLanguage(param);
                        break;
                }
            }
            return ret;
        }

        public static bool ResetToFactor()
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                        ret = _com_net.ResetToFactor();
                        break;
                    case COMType.USB:
                        // Factory reset is a single control command (23), sent with
                        // WriteSingleCmd's default 5000 timeout.
                        ret = COM_USB.WriteSingleCmd((int)CtrlCMD.FactoryReset);
                        break;
                }
            }
            return ret;
        }

        public static bool LoadFile_PCToRam(String path)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                        ret = _com_net.LoadFile_PCToRam(path);
                        break;
                    case COMType.USB:
                        {
                            // These checks run only on the USB path. The network branch hands the
                            // path to COM_NET as is.
                            if (!File.Exists(path)) {
                                throw new ArgumentException("error : path not exit!", path);
                            }
                            String fileName = Path.GetFileName(path);
                            byte[] bBuf = Encoding.Unicode.GetBytes(fileName);
                            // The UTF-16 name may take at most 40 bytes, which is 20 code units.
                            // "wave.csv" uses 16 bytes and passes, while a 21-character name uses
                            // 42 and throws.
                            if (bBuf.Length > 40) {
                                throw new Exception("error path length");
                            }
                            // Unlike LoadFile_FlashToRam, the size given here is the character
                            // count, 8 for "wave.csv".
                            ret = COM_USB.LoadFile_PCToRamW(path, fileName, (uint)fileName.Length);
                        }
                        break;
                }
            }
            return ret;
        }

        public static bool DownloadARBFile(string path, int param)
        {
            // Each step takes the lock separately, so another thread's call can run between upload
            // and activation. Exceptions from the upload, such as a missing file, propagate.
            if (SG_COM.LoadFile_PCToRam(path)) {
                // The 500 ms pause sits between the upload and telling channel 1 (index 0) to use
                // the RAM data. A failure in either step returns false.
                System.Threading.Thread.Sleep(500);
                if (SG_COM.LoadRamDataAsArb(0, param) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 截屏函数
        /// </summary>
        /// <param name="path">保存截屏图片路径, 图片格式为 bmp</param>
        public static bool CaptureScreen(String path)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                        ret = _com_net.CaptureScreen(path);
                        break;
                    case COMType.USB:
                        // The device screen is written to the file at path, with the existing
                        // comment giving bmp as the format.
                        ret = COM_USB.CaptureScreenShot(path);
                        break;
                }
            }
            return ret;
        }

        public static bool CaptureScreenPixels(byte[] buffer)
        {
            bool ret;
            lock (comLock) {
                ret = false;
                switch (_com_type) {
                    case COMType.Net:
                    ret = _com_net.CaptureScreenPixels(buffer);
                    break;

                    case COMType.USB:
                    // The array length is passed as the capacity, so the caller sizes the buffer.
                    // A null buffer throws NullReferenceException on this path.
                    ret = COM_USB.CaptureScreenPixels(buffer, (UInt32)buffer.Length);
                    break;
                }
            }
            return ret;
        }
    }
}
