using System;
using System.Runtime.InteropServices;
using uci.Model;

namespace uci
{
    public class UCIInterop
    {
        /// <summary>
        /// All bits set; returned as the session value when no session can be opened, so compare
        /// against this rather than zero.
        /// </summary>
        public static readonly UInt32 InvalidSession = 0xffffffff;
        /// <summary>
        /// 开启UCI操作
        /// </summary>
        /// <param name="_name">可为设备URL，或者设备SN值</param>
        /// <param name="_timeOut">超时ms</param>
        /// <returns>返回负数为操作异常，否则为正 可以差异调用的函数返回值</returns>
        [DllImport("uci.dll", EntryPoint = "uci_Open", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Open(string _name, out UInt32 _session, UInt32 _timeOut);

        /// <summary>
        /// 查询指令，进行I/O
        /// </summary>
        /// <param name="_params">指令参数</param>
        /// <param name="_data">I/O缓冲区</param>
        /// <param name="_cnt">缓冲区大小</param>
        /// <returns>负数为操作异常，否则为正 可以差异调用的函数返回值</returns>
        [DllImport("uci.dll", EntryPoint = "uci_Query", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Query(ref RParams _params, IntPtr _data, UInt32 _cnt);

        /// <summary>
        /// 查询系统连接节点,对于LAN连接，节点含设备和LXI代理服务，USB连接节点为设备
        /// </summary>
        /// <param name="_params">查询类型</param>
        /// <param name="_outBuf">结果输出缓冲</param>
        /// <param name="_nodeCnt">初始有缓冲数，返回缓冲数组中设备个数信息</param>
        /// <param name="_timeOut">超时ms</param>
        /// <returns>负数为操作异常，否则为正 可以差异调用的函数返回值</returns>
        [DllImport("uci.dll", EntryPoint = "uci_QueryNodes", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int QueryNodes(ref QParams _params, [In, Out] Node[] _outBuf, ref int _nodeCnt, UInt32 _timeOut);

        /// <summary>
        /// 写数据
        /// </summary>
        /// <param name="_session">会话</param>
        /// <param name="_params">附加参数</param>
        /// <param name="_data">写入数据</param>
        /// <param name="_len"></param>
        /// <returns>负数为操作异常，否则为正 可以差异调用的函数返回值</returns>
        [DllImport("uci.dll", EntryPoint = "uci_Write", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Write(UInt32 _session, ref WParams _params, Byte[] _data, UInt32 _len);

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="_session"></param>
        /// <param name="_params"></param>
        /// <returns>负数为操作异常，否则为正 可以差异调用的函数返回值</returns>
        [DllImport("uci.dll", EntryPoint = "uci_SendCommand", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int SendCommand(UInt32 _session, ref CommandParams _params);

        /// <summary>
        /// 读数据
        /// </summary>
        /// <param name="_session">会话</param>
        /// <param name="_info">附加参数</param>
        /// <param name="_data">读出数据缓冲</param>
        /// <param name="_dataLen">数据缓冲最大尺寸，小于0 时也可代表读取设备特征</param>
        /// <returns>负数为操作异常，否则为正 可以差异调用的函数返回值</returns>
        [DllImport("uci.dll", EntryPoint = "uci_Read", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Read(UInt32 _session, ref RParams _info, Byte[] _data, UInt32 _dataLen);

        /// <summary>
        /// 关闭UCI操作
        /// </summary>
        /// <param name="_session"></param>
        /// <returns>负数为操作异常，否则为正 可以差异调用的函数返回值</returns>
        [DllImport("uci.dll", EntryPoint = "uci_Close", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Close(UInt32 _session);

        /// <summary>
        /// The delegate passed here must stay referenced by managed code for as long as the library
        /// may call it, or the collector can free it while native code still holds the callback.
        /// </summary>
        [DllImport("uci.dll", EntryPoint = "uci_SetNotify", CallingConvention = CallingConvention.StdCall)]
        public static extern int SetNotify(Delegate _notify);

        /// <summary>
        /// StdCall matches the native callback convention; the message is passed by reference so
        /// the callee reads the library's own struct.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int uciNotify(ref UCIMSG _msg);

        [DllImport("uci.dll", EntryPoint = "uci_WriteFromFile", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int WriteFromFile(UInt32 _session, ref WFileParams _info);

        [DllImport("uci.dll", EntryPoint = "uci_ReadToFile", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int ReadToFile(UInt32 _session, ref RFileParams _info);

        /// <summary>
        /// Sets library attributes, "name:value;" pairs such as "lang:0;devchange:1;" (language,
        /// device-change notification); session may be InvalidSession for the library itself.
        /// </summary>
        [DllImport("uci.dll", EntryPoint = "uci_SetAttribute", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int SetAttribute(UInt32 _session, string _attrs, Byte[] _data, UInt32 _len);

        /// <summary>
        /// Releases the library; called once at exit.
        /// </summary>
        [DllImport("uci.dll", EntryPoint = "uci_ExInstance", CallingConvention = CallingConvention.StdCall)]
        public static extern int ExInstance();

        [DllImport("uci.dll", EntryPoint = "uci_GetLastError", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        protected static extern IntPtr LastError();
        /// <summary>
        /// The library owns the returned string memory; it is copied into a managed string and
        /// never freed here.
        /// </summary>
        public static string GetLastError()
        {
            return Marshal.PtrToStringUni(LastError());
        }

        #region UCI Help methods
        /// <summary>
        /// 将USB端口VID，PID 转成int值，PID 高位，VID 低位,返回结果为设备查询
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="vid"></param>
        /// <returns></returns>
        public static int CvtPVID(UInt16 pid, UInt16 vid)
        {
            // PID fills the upper 16 bits and VID the lower 16; for example pid 0x1234 and vid
            // 0x5678 give 0x12345678. A PID of 0x8000 or above makes the result negative.
            return (pid << 16 | vid);
        }

        ///UCI返回值为负是异常
        public static bool UCIError(int r) { return r < 0; }
        /// <summary>
        /// Zero and every positive value count as success, since positive returns carry
        /// call-specific results.
        /// </summary>
        public static bool UCISuccess(int r) { return !UCIError(r); }
        #endregion

        /// <summary>
        /// Requires a non-empty array, because its first element sets the per-node byte size.
        /// readCnt is set only on success and may exceed n.Length; only min(readCnt, n.Length)
        /// entries are filled.
        /// </summary>
        public static int QueryAllConnections(ref QParams param, Node[] n, ref UInt32 readCnt, int timeOut = 5000)
        {
            // Rejecting here avoids indexing n[0] for the size and allocating a zero-byte buffer.
            if (n == null || n.Length == 0) return (int)UciStatus.Args_Invalid;
            int ret = 0;
            try
            {
                // The query parameters are copied into unmanaged memory so the library can read
                // them through RParams.Data.
                Pointer qp = new Pointer(param, true);

                // The command text selects node enumeration; DataSize tells the library how many
                // bytes of QParams sit at Data.
                RParams rp = new RParams { CMDString = @"[nodes?];", TimeOut = (uint)timeOut, RetCount = 0, DataSize = (UInt32)qp.Size, Data = qp.Ptr };
                // Size of one marshaled Node; the output buffer holds n.Length of them back to
                // back.
                int nsize = Marshal.SizeOf(n[0]);
                Pointer nmp = new Pointer(nsize * n.Length);
                // The library writes raw Node records into the unmanaged buffer, which are
                // unmarshaled below one record at a time.
                ret = UCIInterop.Query(ref rp, nmp.Ptr, (UInt32)nmp.Size);
                GC.KeepAlive(qp);
                // Negative codes return at once with n and readCnt left as they were.
                if (UCIInterop.UCIError(ret)) { return ret; }
                if (ret >= 0)
                {
                    // The library reports the number of nodes through the RetCount field of the
                    // RParams it was given.
                    readCnt = rp.RetCount;
                    IntPtr tmpPtr = nmp.Ptr;
                    // The bound on n.Length keeps a larger reported count from writing past the
                    // caller's array.
                    for (int i = 0; i < readCnt && i < n.Length; i++)
                    {
                        n[i] = (Node)Marshal.PtrToStructure(tmpPtr, typeof(Node));
                        // Steps by the marshaled size, not the managed size, since the records are
                        // laid out contiguously in native form.
                        tmpPtr = IntPtr.Add(tmpPtr, nsize);
                    }
                    GC.KeepAlive(nmp);
                }
            }
            catch (Exception)
            {
                ret = (int)UciStatus.UCI_ERR;
            }
            // An exception, before or after the native call, reports as the library's unknown error.
            return ret;
        }
    }

    #region UCI structures
    /// <summary>
    /// Custome structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct u_Field
    {
        /// <summary>
        /// Four bytes of an IPv4 address, overlaid on the Int32 in u_IPAddr.
        /// </summary>
        byte f1, f2, f3, f4;
    }

    /// <summary>
    /// Field and Addr share offset 0, so the four bytes and the integer are two views of the same
    /// storage.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = sizeof(Int32))]
    struct u_IPAddr
    {
        [FieldOffset(0)] u_Field Field;
        [FieldOffset(0)] Int32 Addr;
    }
    #endregion

    public enum COMType : int
    {
        //USB接口设备
        USB = 0,
        LAN = 1,      //局域网设备
        TCP = LAN,
        TCPIP = LAN,
        Serial = 2,
        COM = Serial,
    }

    /// <summary>
    /// Every error value is negative, matching UCIError; the long base type still holds int return
    /// values cast into it.
    /// </summary>
    public enum UciStatus : long
    {
        NoError = 0x00,      //无错误
        Ok = NoError,
        /// <summary>
        /// 库未知错误
        /// </summary>
        UCI_ERR = -1000,
        /// <summary>
        /// 系统资源异常
        /// </summary>
        InitResourceError = -1020,
        /// <summary>
        /// 无效的操作会话及指定无效
        /// </summary>
        Invalid_Session = -1019,
        /// <summary>
        /// 操作超时
        /// </summary>
        Timeout = -1018,
        /// <summary>
        /// 因为某特定，操作失败
        /// </summary>
        Failed = -1017,
        /// <summary>
        /// 不支持该操作，参数错误或者指定仪器的该特性无支持
        /// </summary>
        Unsupported = -1016,
        /// <summary>
        /// 内存不足
        /// </summary>
        Insufficient_Memory = -1015,
        /// <summary>
        /// 系统繁忙
        /// </summary>
        Busy = -1014,
        /// <summary>
        /// 通讯环节发生异常，可能拔出了设备连接线
        /// </summary>
        COMExpection = -1013,
        /// <summary>
        /// 未知异常
        /// </summary>
        Unknown = -1041,
        /// <summary>
        /// 写数据失败，连接已断开
        /// </summary>
        WriteDataFail = -1042,

        #region Errors for connection method
        /// <summary>
        /// 连接指定的URL参数（IP地址）无效
        /// </summary>
        Connect_InvalidAddress = -1040,
        /// <summary>
        /// 通讯系统环境不支持该连接
        /// </summary>
        Connect_NotBuild = -1039,
        /// <summary>
        /// 过程中非正常断开连接
        /// </summary>
        Connect_Break = -1038,
        /// <summary>
        /// 通讯方式不支持
        /// </summary>
        Connect_Unsupported_COMType = -1037,
        #endregion

        #region Errors release to compare device codes
        /// <summary>
        /// 指定的资源未找到
        /// </summary>
        Device_NoFound = -1060,
        /// <summary>
        /// 设备不支持该特性参数
        /// </summary>
        Device_Unsupported = -1059,
        /// <summary>
        /// 设备信息确认，需要进行一次有效查询
        /// </summary>
        Device_QueryFirst = -1058,
        /// <summary>
        /// 因不确定原因，无法获得局域网设备节点和代理服务信息
        /// </summary>
        Query_LANNodesFailed = -1057,
        /// <summary>
        /// 不支持通过查询设备获得的URL地址进行操作
        /// </summary>
        AddrValid_AfterQueryDeviceOper = -1056,
        /// <summary>
        /// 未找到SD卡或者NAND储存介质
        /// </summary>
        UDisk_NotFound = -1055,
        /// <summary>
        /// 面板按键（虚拟按键）暂时锁定中,发送指令[Sys:LocalKeyLock 0] 解除锁定
        /// </summary>
        Key_Locked = -1054,
        #endregion

        #region Errors release to command interface
        /// <summary>
        /// 指令格式错误
        /// </summary>
        CMD_InvalidFormat = -1080,
        /// <summary>
        /// 指令传参不支持多个，有且只有一个
        /// </summary>
        CMD_OnlySupportSingle = -1079,
        /// <summary>
        /// 指令传参不满足要求，指定的参数或者范围之外
        /// </summary>
        CMD_OnlySupportSingleAttr = -1078,
        /// <summary>
        /// 指令不支持
        /// </summary>
        CMD_Unsupported = -1077,
        /// <summary>
        /// 指令发送失败
        /// </summary>
        CMD_SendFailed = -1076,
        /// <summary>
        /// 指令协议格式无效
        /// </summary>
        CMD_Invalid_ProtocolFormat = -1075,
        /// <summary>
        /// 指令写文件出差， 保存到内存或者闪存时出错
        /// </summary>
        CMD_WriteFileToFlash_Failed = -1074,
        /// <summary>
        /// 设备没有返回初查询回应数据，可能是设备没有返回任何数据回来或者查询类型与返回类型不一致
        /// </summary>
        CMD_NoFound_Valid_Reply_Data = -1073,
        /// <summary>
        /// 设备返回错误信息 
        /// </summary>
        CMD_Error_Message = -1072,
        /// <summary>
        /// 无效的表达式
        /// </summary>
        CMD_Invalid_Expression = -1071,
        #endregion

        #region Errors release to data handle
        /// <summary>
        /// 参数无效
        /// </summary>
        Args_Invalid = -1100,
        /// <summary>
        /// 内存太小
        /// </summary>
        Args_MemoryTooSmall = -1099,
        /// <summary>
        /// 文件名及路径字符串长度超过范围
        /// </summary>
        Args_FileNameTooLong = -1098,
        /// <summary>
        /// 数据总线和数据长度不符合
        /// </summary>
        Args_DataLenNotMatch = -1097,
        /// <summary>
        /// 数据超出设备可以处理的计算范围
        /// </summary>
        Data_Overflow = -1120,
        /// <summary>
        /// 超出 有效或者合法的数据范围
        /// </summary>
        Data_OutRange = -1119,
        /// <summary>
        /// 预期读出数据长度不足
        /// </summary>
        Data_NotReadEnoughLenth = -1118,
        /// <summary>
        /// 数据校验失败
        /// </summary>
        Data_ECC_Failed = -1117,
        /// <summary>
        /// 无效的数据
        /// </summary>
        Data_Invalid = -1116,
        /// <summary>
        /// 数据解压错误，PC端
        /// </summary>
        Data_Zip_Error = -1115,
        /// <summary>
        /// 数据解压缩错误，设备端
        /// </summary>
        Data_UnZip_Error = -1114,
        /// <summary>
        /// 数据传输失败
        /// </summary>
        Data_Transfer_Error = -1113,
        /// <summary>
        /// 数据传输被中断
        /// </summary>
        Data_Transfer_Break = -1112,
        #endregion

        #region Errors release to file method
        /// <summary>
        /// 拒绝访问（磁盘空间或者读写权限不足等）
        /// </summary>
        File_AccessDenied = -1140,
        /// <summary>
        /// 未知错误
        /// </summary>
        File_GenericException = -1139,
        /// <summary>
        /// 文件或者目录未找到
        /// </summary>
        File_NotFound = -1138,
        /// <summary>
        /// 路径无效
        /// </summary>
        File_BadPath = -1137,
        /// <summary>
        /// 打开太多文件
        /// </summary>
        File_TooManyOpenFiles = -1136,
        /// <summary>
        /// 无效文件或者无法创建文件
        /// </summary>
        File_InvalidFile = -1135,
        /// <summary>
        /// 无法删除当前工作目录
        /// </summary>
        File_RemoveCurrentDir = -1134,
        /// <summary>
        /// 无法读取目录下的文件或者列表
        /// </summary>
        File_DirectoryFull = -1133,
        /// <summary>
        /// 文件查寻操作失败
        /// </summary>
        File_BadSeek = -1132,
        /// <summary>
        /// 磁盘读写错误
        /// </summary>
        File_HardIO = -1131,
        /// <summary>
        /// 文件操作共享违规
        /// </summary>
        File_SharingViolation = -1130,
        /// <summary>
        /// 文件锁定冲突
        /// </summary>
        File_LockViolation = -1129,
        /// <summary>
        /// 磁盘已满
        /// </summary>
        File_DiskFull = -1128,
        /// <summary>
        /// 文件结束
        /// </summary>
        File_EndOfFile = -1127,
        /// <summary>
        /// 保存到硬盘失败
        /// </summary>
        File_SaveToDiskFailed = -1126,
        #endregion
    }
}
