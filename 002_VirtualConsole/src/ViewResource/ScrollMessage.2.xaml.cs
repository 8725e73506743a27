using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using System.Timers;


using Virtual_Console.Model;

namespace Virtual_Console.ViewResource
{
    /// <summary>
    /// ScrollMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ScrollMessage : UserControl
    {
        public ScrollMessage()
        {
            InitializeComponent();
        }




        /// <summary>
        /// A new message is shown only if its severity is at least as high as the one shown now:
        /// Information yields to Warning or Error, Warning only to Error, Error to anything.
        /// </summary>
        public void ShowMessage(string message, string caption, MessageType type)
        {
            if (_CurType == MessageType.Information)
            {
                switch (type)
                {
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
            // Restarting the timer gives each new message the full 5 s; no Elapsed handler is
            // attached in this file.
            _TimerVisible.Stop();

            this.u_tbMessageHead.Text = caption;
            this.u_tbMessage.Text = message;

            _TimerVisible.Interval = DEF_TIMER_INTERVAL;
            _TimerVisible.Start();
        }

        MessageType _CurType = MessageType.Information;

        Timer _TimerVisible = new Timer();
        const double DEF_TIMER_INTERVAL = 5000;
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
