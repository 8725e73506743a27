using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Timers;

using Virtual_Console.Model;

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
            // One-shot: the timer fires once per message and stays stopped until ShowText starts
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
            // value. With nothing shown, the next message of any type may show.
            this.tb.Text = String.Empty;
            this.u_tbMessageHead.Text = String.Empty;
            this.u_tbMessage.Text = String.Empty;
            _CurType = MessageType.Normal;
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
            RestartClearTimer();
        }

        /// <summary>
        /// Stop then start restarts the one-shot countdown, so text shown later is cleared four
        /// seconds after its own display rather than the earlier one's.
        /// </summary>
        private void RestartClearTimer()
        {
            _timerTips.Stop();
            _timerTips.Start();
        }

        /// <summary>
        /// A new message is shown only if its severity is at least as high as the one shown now:
        /// Information yields to Information, Warning or Error, Warning to Warning or Error, Error
        /// to anything.
        /// </summary>
        public void ShowMessage(string message, string caption, MessageType type)
        {
            if (_CurType == MessageType.Information)
            {
                switch (type)
                {
                    case MessageType.Information:
                    case MessageType.Warning:
                    case MessageType.Error:
                        ShowMesValue(message, caption, type);
                        break;
                }
            }
            else if (_CurType == MessageType.Warning)
            {
                switch (type)
                {
                    case MessageType.Warning:
                    case MessageType.Error:
                        ShowMesValue(message, caption, type);
                        break;
                }
            }
            else
            {
                ShowMesValue(message, caption, type);
            }
        }

        /// <summary>
        /// Records the new type first, so after an Error any later message, even Information, may
        /// replace it.
        /// </summary>
        private void ShowMesValue(string message, string caption, MessageType type)
        {
            _CurType = type;
            switch (type)
            {
                case MessageType.Normal:
                    this.u_dpParentView.Background = null;
                    break;
                case MessageType.Information:
                    this.u_dpParentView.Background = brush_Light_Blue;
                    break;
                case MessageType.Warning:
                    this.u_dpParentView.Background = brush_Yellow;
                    break;
                case MessageType.Error:
                    this.u_dpParentView.Background = brush_Pink;
                    break;
                // Unknown types leave the text unchanged but have already become the current type.
                default:
                    return;
            }

            this.u_tbMessageHead.Text = caption;
            this.u_tbMessage.Text = message;

            // The clearing timer gives each new message its full time.
            RestartClearTimer();
        }

        /// <summary>
        /// Nothing is shown at start, so the first message of any type shows.
        /// </summary>
        MessageType _CurType = MessageType.Normal;

        Brush brush_Light_Blue = new SolidColorBrush(Color.FromArgb(0xFF, 0x81, 0xd6, 0xf0));
        Brush brush_Yellow = new SolidColorBrush(Color.FromArgb(0xFF, 0xfe, 0xdf, 0x55));
        Brush brush_Pink = new SolidColorBrush(Color.FromArgb(0xFF, 0xEe, 0x4a, 0x00));

        private void btn_Message_action_Click(object sender, RoutedEventArgs e)
        {
            Button _theBtn = sender as Button;
            if (_theBtn != null)
            {
                string _TagValue = _theBtn.Tag as string;
                // Only the literal tags "Hide" and "Show" act; other tags do nothing.
                if (_TagValue == "Hide")
                {
                    this.u_dpParentView.Visibility = Visibility.Hidden;
                }
                else if (_TagValue == "Show")
                {
                    this.u_dpParentView.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
