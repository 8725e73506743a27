using System;
using System.Text;
using System.Windows;
using uci;

namespace DeviceManager.View
{
    /// <summary>
    /// Sends a command typed by the user to one device and shows the reply.
    /// </summary>
    public partial class CommandWnd : Window
    {
        /// <summary>
        /// Time-out of each library call, ms.
        /// </summary>
        private const UInt32 TimeOut = 3000;
        private string _uciAddr;

        public CommandWnd(string uciAddr)
        {
            InitializeComponent();
            _uciAddr = uciAddr;
            Title = uciAddr;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            u_txtReply.Text = Send(_uciAddr, u_txtCommand.Text);
        }

        /// <summary>
        /// Opens a session to the address, sends the command and closes the session again. A
        /// query (a command holding '?') gives the device's reply; any other command, or a
        /// failure, gives the library's return code and error text.
        /// </summary>
        public static string Send(string uciAddr, string cmd)
        {
            UInt32 session;
            int r = UCIInterop.Open(uciAddr, out session, TimeOut);
            if (UCIInterop.UCISuccess(r))
            {
                try
                {
                    if (cmd.Contains("?"))
                    {
                        byte[] buf = new byte[4096];
                        RParams rp = new RParams { CMDString = cmd, TimeOut = TimeOut };
                        r = UCIInterop.Read(session, ref rp, buf, (UInt32)buf.Length);
                        if (UCIInterop.UCISuccess(r))
                            return Encoding.ASCII.GetString(buf, 0, r);
                    }
                    else
                    {
                        WParams wp = new WParams { CMDString = cmd, TimeOut = TimeOut };
                        r = UCIInterop.Write(session, ref wp, null, 0);
                    }
                }
                finally
                {
                    UCIInterop.Close(session);
                }
            }
            return string.Format("{0} ({1}) {2}", (UciStatus)r, r,
                UCIInterop.UCIError(r) ? UCIInterop.GetLastError() : string.Empty);
        }
    }
}
