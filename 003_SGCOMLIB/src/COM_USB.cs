/*
 * Declares the entry points of the native usbcom.dll USB library and a few managed helpers over
 * them. A caller first fills a ConncectParams and passes it to SetConnectParams, then checks
 * IsConnected. The other calls read or write device parameters, load files into device RAM, send
 * keys and capture the screen, and most of them report success as a bool. The class keeps no
 * fields, so any connection state lives inside the native library. ReadCSVFileList turns the raw
 * ANSI file-list buffer into a filtered list of names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SG_COM_LIB
{
    /// <summary>
    /// SG_COM.Connect fills this. IsUseNewID is 1 only when both a PID and a VID field were parsed,
    /// and then PID and VID hold them. Otherwise IsUseNewID is 0 and PID and VID keep their default
    /// of 0. ProductName is set in both cases, as "" when no [D:...] field was given.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ConncectParams
    {
        public byte IsUseNewID;
        public UInt16 PID;
        public UInt16 VID;
        public String ProductName;
    };

    class COM_USB
    {
        private enum USBCOMERR
        {
            Success = 0,
            Error = 1,
        }

        [DllImport("usbcom.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetConnectParams(ref ConncectParams cp);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 IsConnected();

        /// <summary>
        /// Only a native result of exactly 1 counts as connected, so 0, -1 or any other value gives
        /// false.
        /// </summary>
        public static bool IsConnectedOK()
        {
            return (1 == IsConnected());
        }

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WriteSingleCmd(Int32 Cmd, Int32 TimeOut = 5000);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WriteParam(Int32 Chanel, Int32 Param, double Value, bool repaintDevice = false);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WriteFileToRam([MarshalAs(UnmanagedType.LPWStr)] String Path, [MarshalAs(UnmanagedType.LPWStr)] String FileName);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadParam(Int32 Chanel, Int32 Param, [MarshalAs(UnmanagedType.R8)] out double PDouble, Int32 TimeOut = 100);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendKeyMessage(Int32 Key);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RepaintScreen();

        /// <summary>
        /// A return of -1 means failure. Otherwise buf points to ANSI text with one entry per line,
        /// which ReadCSVFileList reads.
        /// </summary>
        [DllImport("usbcom.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ReadFileList(out IntPtr buf);

        /// <summary>
        /// Names are appended to the caller's list without clearing it. The buffer is scanned
        /// twice, so every .csv entry comes before every .bsv entry. For the text
        /// "A.CSV\nb.bsv\nc.txt" the list gains "A.CSV" and then "b.bsv", keeping their original
        /// case.
        /// </summary>
        public static bool ReadCSVFileList(List<String> list)
        {
            if (list == null) {
                throw new ArgumentNullException("list");
            }
            String strBuf = null;
            String str;
            IntPtr buf;
            // Any exception from the native call, such as a missing DLL, is printed and swallowed.
            // strBuf then stays null, and the check below returns false.
            try {
                if (COM_USB.ReadFileList(out buf) == -1) return false;
                strBuf = Marshal.PtrToStringAnsi(buf);
            
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
            if (strBuf == null) return false;
            
            String line;
            //调用StringReader类
            using (StringReader stringRead = new StringReader(strBuf)) {
                //调用stringReader类的方法
                while ((line = stringRead.ReadLine()) != null) {
                    // The line is lowered only for the test, so ".CSV" matches too. The match is a
                    // substring anywhere in the line, not only at the end.
                    str = line.ToLower();
                    if (str.IndexOf(".csv") != -1)
                        list.Add(line);
                }
            }

            //调用StringReader类
            using (StringReader stringRead = new StringReader(strBuf)) {
                //调用stringReader类的方法
                while ((line = stringRead.ReadLine()) != null) {
                    // This second pass over the same text picks up .bsv entries. A line containing
                    // both ".csv" and ".bsv" is added twice.
                    str = line.ToLower();
                    if (str.IndexOf(".bsv") != -1)
                        list.Add(line);
                }
            }
            return true;
        }

        /// <summary>
        /// SG_COM passes _size as the byte length of the UTF-16 name, twice its character count,
        /// with a 1000 timeout.
        /// </summary>
        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LoadFile_FlashToRam(String file_name, Int32 _size, Int32 TimeOut = 1000);

        /// <summary>
        /// SG_COM passes the full path, the bare file name, and the file name's character count,
        /// not its byte count.
        /// </summary>
        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LoadFile_PCToRamW(String Path, String FileName, UInt32 FileName_Size);

        //配置通道通道载入的数据为任意波形
        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LoadRamDataAsArb(Int32 _channel, Int32 _param);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SwitchLanguage(Int32 _param);

        /// <summary>
        /// Fills the five Int32 fields of FileListIndex in declaration order.
        /// </summary>
        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadFileListIndex(out FileListIndex buf);

        [DllImport("usbcom.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DecodePixels(byte[] src, UInt32 srcLen, byte[] des, UInt32 desLen);

        /// <summary>
        /// len is the size of the caller's pixels array, which SG_COM passes as buffer.Length.
        /// </summary>
        [DllImport("usbcom.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CaptureScreenPixels(byte[] pixels, UInt32 len);

        [DllImport("usbcom.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CaptureScreenShot(String filePath);

        [DllImport("usbcom.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UsbReset();
    }
}
