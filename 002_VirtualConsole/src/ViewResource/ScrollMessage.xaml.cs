using System;
using System.Windows.Controls;
using System.Timers;

namespace Virtual_Console.ViewResource
{
    /// <summary>
    /// Logica di interazione per ScrollMessage.xaml
    /// </summary>
    public partial class ScrollMessage : UserControl
    {
        private String _Message;
        System.Timers.Timer _timerTips;
        private delegate void ThreadClearTips();

        public ScrollMessage()
        {
            InitializeComponent();
            _timerTips = new System.Timers.Timer(4000);
            _timerTips.Elapsed += new ElapsedEventHandler(_timerTips_Elapsed);
            // One-shot: the timer fires once per message and stays stopped until ShowText enables
            // it again.
            _timerTips.AutoReset = false;
        }

        void _timerTips_Elapsed(object sender, ElapsedEventArgs e)
        {
            Console.WriteLine("Tips timer elapsed...");

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so clearing the
            // TextBlock must be marshalled to the UI thread through the Dispatcher.
            this.Dispatcher.BeginInvoke(new ThreadClearTips(ClearTips), System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        private void ClearTips()
        {
            // Only the visible text is cleared; _Message and so the Message getter keep the last
            // value.
            this.tb.Text = String.Empty;
        }

        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                ShowText(value);
                this.tb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
        }

        public string ErrMessage
        {
            set
            {
                ShowText(value);
                this.tb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkRed);
            }
        }

        public string WarningMessage
        {
            set
            {
                ShowText(value);
                this.tb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightYellow);
            }
        }

        public string InfoMessage
        {
            set
            {
                ShowText(value);
                this.tb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkBlue);
            }
        }

        private void ShowText(String txt)
        {
            _Message = txt;
            this.tb.Text = txt;
            // Restarts the one-shot countdown on each new message, so text shown later is cleared
            // four seconds after its own display rather than the earlier one's.
            _timerTips.Enabled = true;
        }

        public void ShowMessage(String message, String caption, Virtual_Console.Model.MessageType type)
        {
            String c = String.Empty;
            // Only an empty caption is skipped; any other caption, e.g. "Pump", gives "[Pump]   "
            // followed by the message.
            if (caption != String.Empty)
            {
                c = "[" + caption + "]   ";
            }
            // A type outside these four cases shows nothing and leaves the timer untouched.
            switch (type)
            {
                case Virtual_Console.Model.MessageType.Normal:
                    this.Message = c + message;
                    break;
                case Virtual_Console.Model.MessageType.Error:
                    this.ErrMessage = c + message;
                    break;
                case Virtual_Console.Model.MessageType.Warning:
                    this.WarningMessage = c + message;
                    break;
                case Virtual_Console.Model.MessageType.Information:
                    this.InfoMessage = c + message;
                    break;
            }
        }
    }
}
