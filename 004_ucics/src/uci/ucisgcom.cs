using System;
using System.Collections.Generic;
using System.Text;

namespace uci
{
    /// <summary>
    /// Base of the device session classes.
    /// </summary>
    public class ucicom
    {
        /// <summary>
        /// Name of the device model the program was started for.
        /// </summary>
        public static string DeviceName { get; set; }

        protected UInt32 _session = UCIInterop.InvalidSession;
    }

    /// <summary>
    /// One session with a signal generator (or power supply) through the uci library.
    /// </summary>
    public class ucisgcom : ucicom
    {
        #region Notification
        /// <summary>
        /// Held here so the collector never frees the callback the library calls.
        /// </summary>
        private static UCIInterop.uciNotify _notify;
        private static readonly List<ucisgcom> _openSessions = new List<ucisgcom>();
        /// <summary>
        /// Device changes go to the instance that opened last, closed or not, so the owner of a
        /// removed device hears when it is back; file transfers go to their open session.
        /// </summary>
        private static ucisgcom _lastOpened;

        private static int OnNotify(ref UCIMSG msg)
        {
            ucisgcom[] sessions;
            lock (_openSessions)
            {
                sessions = msg.Message == UCIWPARAM.DUR_FILE_TRANSFER || _lastOpened == null ? _openSessions.ToArray() : new ucisgcom[] { _lastOpened };
            }
            int ret = 0;
            foreach (ucisgcom com in sessions)
            {
                switch (msg.Message)
                {
                    case UCIWPARAM.DUR_FILE_TRANSFER:
                        if (com._session == msg.Session && com.FileTranfer != null)
                        {
                            FileTransferArgs args = new FileTransferArgs { FrameCount = msg.FrameCount, FrameSum = msg.FrameSum };
                            com.FileTranfer(com, args);
                            ret = args.Return;
                        }
                        break;
                    case UCIWPARAM.DUR_DEVCHANGE_INSERT:
                    case UCIWPARAM.DUR_DEVCHANGE_REMOVE:
                    case UCIWPARAM.DUR_DEVICE_OPENED:
                        if (com.DeviceChangeEvent != null)
                        {
                            DevChangeArgs args = new DevChangeArgs
                            {
                                Event = msg.Message == UCIWPARAM.DUR_DEVCHANGE_INSERT ? USBChangeEvent.Inserted :
                                        msg.Message == UCIWPARAM.DUR_DEVCHANGE_REMOVE ? USBChangeEvent.Removed : USBChangeEvent.DeviceOpend,
                                PID = msg.PID,
                                VID = msg.VID,
                                SessionID = msg.Session,
                                DevName = Encoding.Unicode.GetString(msg.Reserved).Split('\0')[0]
                            };
                            com.DeviceChangeEvent(com, args);
                        }
                        break;
                }
            }
            return ret;
        }
        #endregion

        public ucisgcom()
        {
        }

        /// <summary>
        /// Expected byte count of a screen capture bitmap.
        /// </summary>
        public static int BitmapFileSize { get; set; }

        public event EventHandler<DevChangeArgs> DeviceChangeEvent;
        public event EventHandler<FileTransferArgs> FileTranfer;

        /// <summary>
        /// Opens the session; a negative return is a UCI error.
        /// </summary>
        public int Open(string addr, UInt32 timeout)
        {
            Close();
            if (_notify == null)
            {
                _notify = new UCIInterop.uciNotify(OnNotify);
            }
            UCIInterop.SetNotify(_notify);
            UInt32 session;
            int r = UCIInterop.Open(addr, out session, timeout);
            if (UCIInterop.UCISuccess(r))
            {
                _session = session;
                lock (_openSessions)
                {
                    _lastOpened = this;
                    _openSessions.Add(this);
                }
            }
            return r;
        }

        /// <summary>
        /// Safe to call twice; a closed session raises no more file-transfer events.
        /// </summary>
        public void Close()
        {
            lock (_openSessions)
            {
                _openSessions.Remove(this);
            }
            if (_session != UCIInterop.InvalidSession)
            {
                UCIInterop.Close(_session);
                _session = UCIInterop.InvalidSession;
            }
        }

        public int Write(string cmd, UInt32 timeout)
        {
            WParams wp = new WParams { CMDString = cmd, TimeOut = timeout };
            return UCIInterop.Write(_session, ref wp, null, 0);
        }

        /// <summary>
        /// Sends cmd when it is not empty, then reads the reply into buf.
        /// </summary>
        /// <returns>byte count, or a negative UCI error</returns>
        public int Read(string cmd, byte[] buf, UInt32 timeout)
        {
            RParams rp = new RParams { CMDString = cmd, TimeOut = timeout };
            return UCIInterop.Read(_session, ref rp, buf, (UInt32)buf.Length);
        }

        /// <summary>
        /// Reads a reply that is a whole number.
        /// </summary>
        public int Read(string cmd, out int value, UInt32 timeout)
        {
            double v;
            int r = ReadValue(cmd, out v, timeout);
            value = (int)v;
            return r;
        }

        /// <summary>
        /// Reads parameter paramNo of channel ch.
        /// </summary>
        public int ReadParam(int ch, int paramNo, out double value)
        {
            return ReadValue(string.Format("param{0}.{1}?;", ch, paramNo), out value, 1000);
        }

        public int WriteKey(string key, UInt32 timeout)
        {
            return Write(string.Format("key:{0};", key), timeout);
        }

        /// <summary>
        /// Reads the screen pixels.
        /// </summary>
        /// <returns>Ok, WriteDataFail when the link is lost, or the UCI error</returns>
        public UciStatus ReadScreen(byte[] pixels, UInt32 timeout)
        {
            int r = Read("screen?;", pixels, timeout);
            if (UCIInterop.UCISuccess(r))
            {
                return UciStatus.Ok;
            }
            if (r == (int)UciStatus.Invalid_Session || r == (int)UciStatus.Connect_Break || r == (int)UciStatus.COMExpection)
            {
                return UciStatus.WriteDataFail;
            }
            return (UciStatus)r;
        }

        public bool IsConnectedOK()
        {
            byte[] buf = new byte[64];
            return _session != UCIInterop.InvalidSession && UCIInterop.UCISuccess(Read("IDN?;", buf, 1000));
        }

        /// <summary>
        /// Saves the screen as a bitmap file of BitmapFileSize bytes.
        /// </summary>
        public bool CaptureScreen(string bmpPath)
        {
            RFileParams rp = new RFileParams { CMDString = "bmp?;", FilePath = bmpPath, FileSize = (UInt32)BitmapFileSize, TimeOut = 5000 };
            return UCIInterop.UCISuccess(UCIInterop.ReadToFile(_session, ref rp));
        }

        /// <summary>
        /// Sends an ARB file; FileTranfer reports the progress, and a handler that sets Return to
        /// -1 stops the transfer.
        /// </summary>
        public int WriteARBFile(string path, SGCHNo ch, ARBWriteMode mode, FileMedium medium, UInt32 timeout)
        {
            WFileParams wp = new WFileParams { FilePath = path, Medium = medium, TimeOut = timeout };
            wp.Param.ARB.CH = ch;
            wp.Param.ARB.Mode = mode;
            return UCIInterop.WriteFromFile(_session, ref wp);
        }

        private int ReadValue(string cmd, out double value, UInt32 timeout)
        {
            byte[] buf = new byte[64];
            value = 0;
            int r = Read(cmd, buf, timeout);
            if (UCIInterop.UCISuccess(r))
            {
                double.TryParse(Encoding.ASCII.GetString(buf, 0, r).Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
            }
            return r;
        }
    }
}
