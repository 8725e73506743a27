/*
 * A window that mirrors an instrument's front panel and talks to it through the view model's _COM
 * port. The constructor writes "local:2;" at once and a second timer resends it every three
 * seconds, while a 100 ms timer asks the view model for four byte buffers and draws them into four
 * rows of seven-segment digits. Three mouse buttons are told apart as a short or long press by a
 * 1.5 s timer, and numeric-keypad and arrow keys map to "key:...;" commands. The power button
 * stops both repeating timers, sends "local:1;", closes the port and then the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SevenSegment;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Virtual_Console.View
{
    // PanelUTG1000L.xaml 的交互逻辑
    public partial class PanelUTG1000L : Window
    {
        /// <summary>
        /// Used both as the binding DataContext and as the source of _COM and SyncScreen for every
        /// command and screen refresh.
        /// </summary>
        public UTG1000LViewModel viewModel;

        private readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();
        private readonly DispatcherTimer _locktimer = new DispatcherTimer();

        public PanelUTG1000L(UTG1000LViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            viewModel = vm;

            // The final true registers for events already marked handled; a ButtonBase handles its
            // own left-button events, so without it these handlers would not run.
            this.sysBtn.AddHandler(ButtonBase.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.Btn_MouseLeftButtonDown), true);
            this.sysBtn.AddHandler(ButtonBase.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.Btn_MouseLeftButtonUp), true);

            this.FKNBtn.AddHandler(ButtonBase.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.Btn_MouseLeftButtonDown), true);
            this.FKNBtn.AddHandler(ButtonBase.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.Btn_MouseLeftButtonUp), true);

            this.OutputBtn.AddHandler(ButtonBase.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.Btn_MouseLeftButtonDown), true);
            this.OutputBtn.AddHandler(ButtonBase.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.Btn_MouseLeftButtonUp), true);

            //添加DispatcherTimerTick事件处理函数
            _dispatcherTimer.Tick += new EventHandler(DispatcherTimerTick);
            //设置间隔为100毫秒
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            //启动计时器
            _dispatcherTimer.Start();

            // The long-press timer is configured here but only started on a button press; it is
            // usable already because field initializers run before the constructor body.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1500);
            timer.Tick += new EventHandler(timer_Tick);
            _locktimer.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            _locktimer.Tick += new EventHandler(lock_timer_Tick);
            _locktimer.Start();
            // Sent right away because a DispatcherTimer's first tick comes only after a full
            // interval, here three seconds.
            viewModel._COM.Write(String.Format("local:2;"), 1000);
        }

        private readonly DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Becomes true once a press has been consumed, either by the long-press write or by the
        /// short-press write on release, so each press sends at most one of the two commands.
        /// </summary>
        private bool isMouseUp;
        private string longPressCmd;
        private string PressCmd;

        #region private void btnMinWnd_Click(object sender, RoutedEventArgs e) 窗口最小化按钮事件

        /// <summary>
        /// 窗口最小化按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMinWnd_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        #endregion
        private void lock_timer_Tick(object sender, EventArgs e)
        {
            viewModel._COM.Write(String.Format("local:2;"), 1000);
        }
        /// <summary>
        /// Rebuilds the whole display every 100 ms. Each byte holds one digit: bit 7 turns on the
        /// digit's dot and the low seven bits select the glyph.
        /// </summary>
        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            // The arrays are passed to SyncScreen and read only after it returns, so the drawing
            // relies on SyncScreen writing into them in place; any byte it leaves alone stays
            // zero. Only the first 6, 5, 5 and 4 bytes of the four arrays are drawn.
            byte[] head_byte = new byte[8]{
                0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00
            };
            byte[] suba_byte = new byte[7]
            {
                0x00,0x00,0x00,0x00,0x00,0x00,0x00
            };
            byte[] subb_byte = new byte[7]
            {
                0x00,0x00,0x00,0x00,0x00,0x00,0x00
            };
            byte[] tail_byte = new byte[5]{
                0x00,0x00,0x00,0x00,0x00
            };
            viewModel.SyncScreen(head_byte, suba_byte, subb_byte, tail_byte);
            int a = 0;
            SevenSegmentControl digit;
            for (var i = 0; i < 6; i++)
            {
                a = (head_byte[i] >> 7) & 0x1;
                // The XAML must define controls named TopLeft1 to TopLeft6, otherwise FindName
                // gives null here and the next line fails.
                digit = this.FindName(String.Format("TopLeft{0}", i + 1)) as SevenSegmentControl;
                if (a == 1)
                {
                    digit.DotVisibility = Visibility.Visible;
                }
                else
                {
                    digit.DotVisibility = Visibility.Hidden;
                }
                // Example: 0xB5 shows the dot, and 0xB5 & 0x7f is 0x35, which is 0x30 + 5, so the
                // digit shows 5.
                a = head_byte[i] & 0x7f;
                // Three codes go to SetNumber unchanged as their own value, so 0x2D becomes 45,
                // 0x48 becomes 72 and 0x46 becomes 70.
                if (a == 0x2D)
                {
                    digit.SetNumber(45);
                }
                else if (a == 0x48)
                {
                    digit.SetNumber(72);
                }
                else if (a == 0x46)
                {
                    digit.SetNumber(70);
                }
                else if (a - 0x30 >= 0 && a - 0x30 <= 9)
                {
                    digit.SetNumber(a - 0x30);
                }
                else
                {
                    digit.SetNumber(120);
                }
            }
            // BottomLeft1 to BottomLeft5 come from suba_byte[0..4], decoded exactly as the
            // top-left row.
            for (var i = 0; i < 5; i++)
            {
                a = (suba_byte[i] >> 7) & 0x1;
                digit = this.FindName(String.Format("BottomLeft{0}", i + 1)) as SevenSegmentControl;
                if (a == 1)
                {
                    digit.DotVisibility = Visibility.Visible;
                }
                else
                {
                    digit.DotVisibility = Visibility.Hidden;
                }
                a = suba_byte[i] & 0x7f;
                if (a == 0x2D)
                {
                    digit.SetNumber(45);
                }
                else if (a == 0x48)
                {
                    digit.SetNumber(72);
                }
                else if (a == 0x46)
                {
                    digit.SetNumber(70);
                }
                else if (a - 0x30 >= 0 && a - 0x30 <= 9)
                {
                    digit.SetNumber(a - 0x30);
                }
                else
                {
                    digit.SetNumber(120);
                }
            }
            // TopRight1 to TopRight5 come from subb_byte[0..4], with the same decoding.
            for (var i = 0; i < 5; i++)
            {
                a = (subb_byte[i] >> 7) & 0x1;
                digit = this.FindName(String.Format("TopRight{0}", i + 1)) as SevenSegmentControl;
                if (a == 1)
                {
                    digit.DotVisibility = Visibility.Visible;
                }
                else
                {
                    digit.DotVisibility = Visibility.Hidden;
                }
                a = subb_byte[i] & 0x7f;
                if (a == 0x2D)
                {
                    digit.SetNumber(45);
                }
                else if (a == 0x48)
                {
                    digit.SetNumber(72);
                }
                else if (a == 0x46)
                {
                    digit.SetNumber(70);
                }
                else if (a - 0x30 >= 0 && a - 0x30 <= 9)
                {
                    digit.SetNumber(a - 0x30);
                }
                else
                {
                    digit.SetNumber(120);
                }
            }
            // BottomRight1 to BottomRight4 come from tail_byte[0..3], with the same decoding.
            for (var i = 0; i < 4; i++)
            {
                a = (tail_byte[i] >> 7) & 0x1;
                digit = this.FindName(String.Format("BottomRight{0}", i + 1)) as SevenSegmentControl;
                if (a == 1)
                {
                    digit.DotVisibility = Visibility.Visible;
                }
                else
                {
                    digit.DotVisibility = Visibility.Hidden;
                }
                a = tail_byte[i] & 0x7f;
                if (a == 0x2D)
                {
                    digit.SetNumber(45);
                }
                else if (a == 0x48)
                {
                    digit.SetNumber(72);
                }
                else if (a == 0x46)
                {
                    digit.SetNumber(70);
                }
                else if (a - 0x30 >= 0 && a - 0x30 <= 9)
                {
                    digit.SetNumber(a - 0x30);
                }
                else
                {
                    digit.SetNumber(120);
                }
            }
        }

        /// <summary>
        /// The DispalyScreen canvas is written to disk only when the dialog returns OK; cancelling
        /// does nothing.
        /// </summary>
        private void ViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.InitialDirectory = @"D:\";
            sfd.Filter = "PNG图片|*.png";
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportToPng(new Uri(sfd.FileName, UriKind.Absolute), this.DispalyScreen);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {//鼠标左键按住拖动
                DragMove();
            }
        }
        /// <summary>
        /// The image size comes from the canvas's Width and Height properties, so those must be
        /// set; at 96 dpi one unit is one pixel, so a 400 by 200 canvas gives a 400 by 200 PNG. A
        /// null path returns before anything is changed.
        /// </summary>
        public void ExportToPng(Uri path, Canvas surface)
        {
            if (path == null) return;

            // Save current canvas transform
            Transform transform = surface.LayoutTransform;
            // reset current transform (in case it is scaled or rotated)
            surface.LayoutTransform = null;

            // Get the size of canvas
            Size size = new Size(surface.Width, surface.Height);
            // Measure and arrange the surface
            // VERY IMPORTANT
            surface.Measure(size);
            // Measure and Arrange lay the canvas out again without its transform, so the bitmap
            // matches the unscaled size; the saved transform is put back after the file is
            // written.
            surface.Arrange(new Rect(size));

            // Create a render bitmap and push the surface to it
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(
                (int)size.Width,
                (int)size.Height,
                96d,
                96d,
                PixelFormats.Pbgra32);
            renderBitmap.Render(surface);

            // Create a file stream for saving image
            using (FileStream outStream = new FileStream(path.LocalPath, FileMode.Create))
            {
                // Use png encoder for our data
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                // push the rendered bitmap to it
                encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                // save the data to the stream
                encoder.Save(outStream);
            }

            // Restore previously saved layout
            surface.LayoutTransform = transform;
        }

        /// <summary>
        /// Fires 1.5 s after a press. If the button is still down, the long-press command is sent
        /// and the press is marked consumed, so the release sends nothing. Stopping makes the timer
        /// fire only once per press.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (!isMouseUp)
            {
                viewModel._COM.Write(longPressCmd, 1000);

                isMouseUp = true;
            }

            timer.Stop();
            timer.IsEnabled = false;
        }

        private void Btn_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // Restarting the timer gives every press a fresh 1.5 s window, even if an earlier one
            // was still running.
            ButtonBase btn = sender as ButtonBase;

            timer.Stop();
            timer.IsEnabled = false;
            
            timer.IsEnabled = true;
            timer.Start();
            
            isMouseUp = false;
            // Both commands come from the button's Tag; a Tag of FKN gives "key:FKNLongpress;" and
            // "key:FKN;".
            longPressCmd = String.Format("key:{0}Longpress;", btn.Tag);

            PressCmd = String.Format("key:{0};", btn.Tag);
        }

        private void Btn_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // The short-press command goes out only if the long-press timer has not already fired
            // for this press.
            if (!isMouseUp)
            {
                viewModel._COM.Write(PressCmd, 1000);
            }
            isMouseUp = true;

        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // In WPF's Key enum, NumPad0 to NumPad9 are 74 to 83, so they map to the characters
            // '0' to '9'. For example, NumPad7 (81) gives 48 + 7 = 55, which is '7', and "key:7;"
            // is sent. Other keys give non-digit characters and fall through to the checks below.
            var keyStr = Convert.ToString((char)(48 + ((int)(e.Key) - 74)));
            if (Regex.IsMatch(keyStr, @"^\d+$"))
            {
                viewModel._COM.Write(String.Format("key:{0};", keyStr), 1000);
            }
            else if (e.Key == Key.Up)
            {
                viewModel._COM.Write(String.Format("key:FKNL;"), 1000);
            }
            else if (e.Key == Key.Down)
            {
                viewModel._COM.Write(String.Format("key:FKNR;"), 1000);
            }
            else if (e.Key == Key.Left)
            {
                viewModel._COM.Write(String.Format("key:L;"), 1000);
            }
            else if (e.Key == Key.Right)
            {
                viewModel._COM.Write(String.Format("key:R;"), 1000);
            }
            else if ((e.Key == Key.Add) || (e.Key == Key.Subtract))
            {
                viewModel._COM.Write(String.Format("key:SIGN;"), 1000);
            }
            else if (e.Key == Key.Decimal)
            {
                viewModel._COM.Write(String.Format("key:.;"), 1000);
            }
            else if (e.Key == Key.Back)
            {
                viewModel._COM.Write(String.Format("key:BK;"), 1000);
            }
            else if (e.Key == Key.Return)
            {
                viewModel._COM.Write(String.Format("key:FKN;"), 1000);
            }
            // Every key is marked handled, including unmapped ones, so no keystroke reaches the
            // controls in this window.
            e.Handled = true;
        }

        private void Power_Click(object sender, RoutedEventArgs e)
        {
            // The screen and lock timers stop first, so nothing reads the closed port or locks the
            // instrument again. The release command has to go out before the port is closed.
            _dispatcherTimer.Stop();
            _locktimer.Stop();
            // "local:1;" pairs with the "local:2;" that the constructor and the three-second timer
            // keep sending.
            viewModel._COM.Write("local:1;", 1000);
            viewModel._COM.Close();
            this.Close();
        }
    }
}
