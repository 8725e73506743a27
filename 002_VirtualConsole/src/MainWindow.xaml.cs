/*
 * Runs the window of a virtual front panel for a waveform generator. Button clicks, key presses,
 * and mouse clicks or wheel turns on the screen image are turned into key codes and passed to
 * OnClickKey. After that, the channel and trigger toggle buttons are refreshed to match the
 * device. Channel state comes from two places: a direct PanelVM.IsChannelOpend query, or the bit
 * mask held in PanelVM.LEDStatus. A 1500 ms timer and the view model's events fire off the UI
 * thread, so they queue their refreshes on the dispatcher. The device class, checked in the
 * constructor, decides which button group is shown and which toggle every handler uses as the
 * trigger LED.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Timers;
using Virtual_Console.Model;
using uci;


namespace Virtual_Console
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : CtrlPanelWnd
    {
        /// <summary>
        /// Makes OnAfterThreadViewUpdate do its LED refresh only once; it is set true after the
        /// first run and never reset.
        /// </summary>
        bool _IsInit = false;
        /// <summary>
        /// Timer that fires every 1500 ms on a thread-pool thread; it drives the trigger LED blink
        /// and the channel LED resync until the window closes.
        /// </summary>
        Timer _TimerTriggerLED = null;

        /// <summary>
        /// The trigger toggle for the current device class, shared by all trigger-related handlers;
        /// it starts as u_btnTrigger and is replaced for UTG1000A and UTG6000B.
        /// </summary>
        System.Windows.Controls.Primitives.ToggleButton _trigBtn = null;

        public MainWindow(PanelViewModel viewPanel)
            : base (viewPanel)
        {
            this.InitializeComponent();
            // The handlers are attached before DataContext and the screen image are set, so a
            // reconnect or view update raised later still reaches this window.
            PanelVM.ReConnectDone += PanelVM_ReConnectDone;
            PanelVM.ThreadInvoke_UpdateView += PanelVM_ThreadInvoke_UpdateView;
            this.DataContext = PanelVM;
            this.imageScreen.Source = PanelVM.MemBitmap;
            ShowMessage(Virtual_Console.Properties.Resources.TIPS_CAN_OPER_BY_SHORTCUTS, Virtual_Console.Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageType.Information);

            // The UTG2000A layout keeps u_btnTrigger; any device class not matched below keeps it
            // too, with button visibility left as set in XAML.
            this._trigBtn = u_btnTrigger;
            switch (AppSetting.DevParams.DeviceClass)
            {
                case DeviceClassType.UTG2000A:
                    u_chBtns2000A.Visibility = System.Windows.Visibility.Visible;
                    u_chBtns1000A.Visibility = System.Windows.Visibility.Collapsed;
                    u_chBtns6000B.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case DeviceClassType.UTG1000A:
                    u_chBtns2000A.Visibility = System.Windows.Visibility.Collapsed;
                    u_chBtns1000A.Visibility = System.Windows.Visibility.Visible;
                    u_chBtns6000B.Visibility = System.Windows.Visibility.Collapsed;
                    // UTG1000A uses its own trigger toggle and hides the screenshot menu, the More
                    // menu and the More button, so those features are unavailable on this layout.
                    _trigBtn = u_btnTrigger1000A;
                    menuItemScreenShot.Visibility = System.Windows.Visibility.Collapsed;
                    menuItemMore.Visibility = System.Windows.Visibility.Collapsed;
                    u_btnMore.Visibility = System.Windows.Visibility.Collapsed;
                    u_tbDevTips.Text = "Fuction/Arbitrary Waveform Generator";
                    break;
                case DeviceClassType.UTG6000B:
                    u_chBtns2000A.Visibility = System.Windows.Visibility.Collapsed;
                    u_chBtns1000A.Visibility = System.Windows.Visibility.Collapsed;
                    u_chBtns6000B.Visibility = System.Windows.Visibility.Visible;
                    // UTG6000B is handled the same way as UTG1000A, but shows the 6000B channel
                    // group and its trigger toggle.
                    _trigBtn = u_btnTrigger6000B;
                    menuItemScreenShot.Visibility = System.Windows.Visibility.Collapsed;
                    menuItemMore.Visibility = System.Windows.Visibility.Collapsed;
                    u_btnMore.Visibility = System.Windows.Visibility.Collapsed;
                    u_tbDevTips.Text = "Fuction/Arbitrary Waveform Generator";
                    break;
            }
            // The timer is started last, so the first tick (about 1.5 s later) finds _trigBtn and
            // the visible button group already chosen.
            _TimerTriggerLED = new Timer(1500);
            _TimerTriggerLED.Elapsed += new ElapsedEventHandler(_Timer_TriggerLED_Elapsed);
            _TimerTriggerLED.Enabled = true;
            
        }

        void _Timer_TriggerLED_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the LED refresh is queued to the UI
            // dispatcher at Render priority rather than touching controls here.
            this.u_btnTrigger.Dispatcher.BeginInvoke(new Action(TimerUpdateLED), System.Windows.Threading.DispatcherPriority.Render);
        }

        void PanelVM_ThreadInvoke_UpdateView(object sender, EventArgs e)
        {
            // Only UTG1000A and UTG6000B react to this event; for UTG2000A it is ignored and the
            // initial LED state comes from the timer or InitWindow.
            if (AppSetting.DevParams.DeviceClass == DeviceClassType.UTG1000A || AppSetting.DevParams.DeviceClass == DeviceClassType.UTG6000B)
            {
                // Queued through a dispatcher because the event is raised from another thread; the
                // method it runs acts only the first time.
                this.u_btnSYNC.Dispatcher.BeginInvoke(new Action(OnAfterThreadViewUpdate), System.Windows.Threading.DispatcherPriority.Render);
            }

        }

        void PanelVM_ReConnectDone(object sender, EventArgs e)
        {
            if (AppSetting.DevParams.DeviceClass == DeviceClassType.UTG2000A)
            {
                // After a reconnect on UTG2000A, both channels are queried again; each query is
                // queued separately on the UI dispatcher with its own channel number.
                u_btnCH1.Dispatcher.BeginInvoke(new Action<SGCHNo>(this.ThreadUpdateCheckState_CH), System.Windows.Threading.DispatcherPriority.Render, SGCHNo.CH1);
                u_btnCH1.Dispatcher.BeginInvoke(new Action<SGCHNo>(this.ThreadUpdateCheckState_CH), System.Windows.Threading.DispatcherPriority.Render, SGCHNo.CH2);
            }
        }

        void TimerUpdateLED()
        {
            // Each tick refreshes the trigger LED first, then the channel LEDs; both read the
            // LEDStatus value the view model holds at that moment.
            UpdateTriggerStateAfterCapture();
            UpdateChannelStateAfterCapture();
        }

        void UpdateTriggerStateAfterCapture()
        {
            if (_trigBtn == null)
                return;
            // While the trigger LED bit is set, each call flips the toggle, so a 1500 ms tick
            // gives a blink (on for 1.5 s, off for 1.5 s); when the bit is clear the toggle is
            // forced off.
            _trigBtn.IsChecked = (GetTrigLedStatus() == true) ? (!_trigBtn.IsChecked) : false;
        }

        void ThreadUpdateCheckState_CH(SGCHNo chNo)
        {
            this.UpdateChannelState(chNo);
        }

        private void OnAfterThreadViewUpdate()
        {
            // Only the first view update after the window opens triggers a refresh; later updates
            // rely on the timer and the click handlers.
            if (_IsInit == false)
            {
                UpdateTriggerStateAfterCapture();
                UpdateChannelStateAfterCapture();
                this._IsInit = true;
            }
        }

        void BuildKeyMaps()
        {
            
            // The tooltips show the key each on-screen button stands for. u_btnF1 to u_btnF6 map
            // to AuxF1 to AuxF6, and u_btnF7 to u_btnF10 map to F1 to F4.
            KeyManager.SetToolTip(u_btnF1, SGKey.AuxF1);
            KeyManager.SetToolTip(u_btnF2, SGKey.AuxF2);
            KeyManager.SetToolTip(u_btnF3, SGKey.AuxF3);
            KeyManager.SetToolTip(u_btnF4, SGKey.AuxF4);
            KeyManager.SetToolTip(u_btnF5, SGKey.AuxF5);
            KeyManager.SetToolTip(u_btnF6, SGKey.AuxF6);
            KeyManager.SetToolTip(u_btnF7, SGKey.F1);
            KeyManager.SetToolTip(u_btnF8, SGKey.F2);
            KeyManager.SetToolTip(u_btnF9, SGKey.F3);
            KeyManager.SetToolTip(u_btnF10, SGKey.F4);
            KeyManager.SetToolTip(u_btnMenu, SGKey.Menu);
            KeyManager.SetToolTip(u_btnUtility, SGKey.Utility);
            // All three trigger toggles get the Trigger tooltip, whichever one is visible.
            KeyManager.SetToolTip(u_btnTrigger, SGKey.Trigger);
            KeyManager.SetToolTip(u_btnTrigger1000A, SGKey.Trigger);
            KeyManager.SetToolTip(u_btnTrigger6000B, SGKey.Trigger);
            KeyManager.SetToolTip(u_btnCH1, SGKey.CH1);
            KeyManager.SetToolTip(u_btnCH2, SGKey.CH2);
            // The 6000B channel buttons reuse the CH1 and CH2 keys: CHA maps to CH1 and CHB to
            // CH2.
            KeyManager.SetToolTip(u_btnCHA, SGKey.CH1);
            KeyManager.SetToolTip(u_btnCHB, SGKey.CH2);
            KeyManager.SetToolTip(u_btnLeft, SGKey.Left);
            KeyManager.SetToolTip(u_btnRight, SGKey.Right);
            KeyManager.SetToolTip(u_btnUp, SGKey.Up);
            KeyManager.SetToolTip(u_btnDown, SGKey.Down);
            KeyManager.SetToolTip(u_btnEnter, SGKey.Enter);
            KeyManager.SetToolTip(u_btnNum_0, SGKey.Num0);
            KeyManager.SetToolTip(u_btnNum_1, SGKey.Num1);
            KeyManager.SetToolTip(u_btnNum_2, SGKey.Num2);
            KeyManager.SetToolTip(u_btnNum_3, SGKey.Num3);
            KeyManager.SetToolTip(u_btnNum_4, SGKey.Num4);
            KeyManager.SetToolTip(u_btnNum_5, SGKey.Num5);
            KeyManager.SetToolTip(u_btnNum_6, SGKey.Num6);
            KeyManager.SetToolTip(u_btnNum_7, SGKey.Num7);
            KeyManager.SetToolTip(u_btnNum_8, SGKey.Num8);
            KeyManager.SetToolTip(u_btnNum_9, SGKey.Num9);
            KeyManager.SetToolTip(u_btnNum_Sign, SGKey.NumSign);
            KeyManager.SetToolTip(u_btnNum_Dot, SGKey.NumDot);
            KeyManager.SetToolTip(u_btnPower, SGKey.Power);
            KeyManager.SetToolTip(u_btnMore, SGKey.More);
        }

        void UpdateChannelState(SGCHNo chID)
        {
            // Asks the view model whether the channel is open and sets only the UTG2000A buttons
            // u_btnCH1 and u_btnCH2; any other channel number returns without changing anything.
            switch (chID)
            {
                case SGCHNo.CH1:
                    u_btnCH1.IsChecked = this.PanelVM.IsChannelOpend(chID);
                    
                    break;
                case SGCHNo.CH2:
                    u_btnCH2.IsChecked = this.PanelVM.IsChannelOpend(chID);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 捕获屏幕后更新指示灯（采样频率比较低方式）
        /// </summary>
        private void UpdateChannelStateAfterCapture()
        {
            // Reads the cached LEDStatus bits instead of querying the device. Bit 0 and bit 1 go
            // to a different pair of buttons for each device class. For example, LEDStatus 2 on
            // UTG6000B clears u_btnCHB and checks u_btnCHA.
            switch (AppSetting.DevParams.DeviceClass)
            {
                case DeviceClassType.UTG2000A:
                    u_btnCH1.IsChecked = ((this.PanelVM.LEDStatus & 0x1) == 0x1);
                    u_btnCH2.IsChecked = ((this.PanelVM.LEDStatus & 0x2) == 0x2);
                    break;
                case DeviceClassType.UTG1000A:
                    u_btnSYNC.IsChecked = ((this.PanelVM.LEDStatus & 0x1) == 0x1);
                    u_btnChannel.IsChecked = ((this.PanelVM.LEDStatus & 0x2) == 0x2);
                    break;
                case DeviceClassType.UTG6000B:
                    u_btnCHB.IsChecked = ((this.PanelVM.LEDStatus & 0x1) == 0x1);
                    u_btnCHA.IsChecked = ((this.PanelVM.LEDStatus & 0x2) == 0x2);
                    break;
            }

        }

        public override void InitWindow()
        {
            // Tooltips are set first, then both channels are queried, then the screen image is
            // refreshed through UpdateView.
            this.BuildKeyMaps();

            UpdateChannelState(SGCHNo.CH1);
            UpdateChannelState(SGCHNo.CH2);
            
            UpdateView();
        }


        private void Power_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWnd();
        }

        private void btnClick(object sender, RoutedEventArgs e)
        {
            // Only Button senders are handled; the button's Tag string is sent as the key code.
            Button btn = sender as Button;
            if (btn == null)
                return;
            string tag = btn.Tag as string;
            OnClickKey(tag);
            // After any plain button, the trigger toggle is set straight from the LED bit, without
            // the blink toggling, and the channel LEDs are then resynced from LEDStatus.
            _trigBtn.IsChecked = GetTrigLedStatus();
            UpdateChannelStateAfterCapture();
            
        }

        private void btnTrigger_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            // By the time Click fires, the ToggleButton has already flipped its own check state;
            // only on UTG2025A_NEW is the trigger toggle forced back off.
            OnClickKey(_toggleBtn.Tag as string);
            if (AppSetting.DevParams.Type == DeviceType.UTG2025A_NEW)
            {
                _trigBtn.IsChecked = false;
            }
        }

        private void btnCH1_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            // ParseMouseClick also calls this method, passing a new toggle tagged "C1" and null
            // event arguments; only the sender's Tag is used.
            OnClickKey(_toggleBtn.Tag as string);

            if (AppSetting.DevParams.Type == DeviceType.UTG2025A || AppSetting.DevParams.Type == DeviceType.UTG2062A)
            {
                // On UTG2025A and UTG2062A this blocks the UI thread for 100 ms, so the channel
                // query below runs that long after the key is sent.
                System.Threading.Thread.Sleep(100);
            }
            UpdateChannelState(SGCHNo.CH1); 
        }

        private void btnCH2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            // Works the same as btnCH1_Click but for CH2, including the 100 ms pause on UTG2025A
            // and UTG2062A.
            OnClickKey(_toggleBtn.Tag as string);

            if (AppSetting.DevParams.Type == DeviceType.UTG2025A || AppSetting.DevParams.Type == DeviceType.UTG2062A)
            {
                System.Threading.Thread.Sleep(100);
            }
            UpdateChannelState(SGCHNo.CH2);
        }

        private void btnTriggerTg_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            OnClickKey(_toggleBtn.Tag as string);
            // Sets the trigger LED directly from the status bit after the key is sent; this
            // replaces the toggle's own flipped state.
            _trigBtn.IsChecked = GetTrigLedStatus();
        }

        bool GetTrigLedStatus()
        {
            // A null _trigBtn returns false, which also makes UpdateTriggerStateAfterCapture and
            // the blink skip any work.
            if (_trigBtn == null)
                return false;
            switch (AppSetting.DevParams.DeviceClass)
            {
                case DeviceClassType.UTG2000A:
                    // For UTG2000A this is true only when bit 2 is set and no higher bit is. For
                    // example, LEDStatus 5 shifts to 1 and gives true, while 12 shifts to 3 and
                    // gives false.
                    return (this.PanelVM.LEDStatus >> 2) == 1;
                case DeviceClassType.UTG1000A:
                case DeviceClassType.UTG6000B:
                    // UTG1000A and UTG6000B test bit 2 alone, so higher bits do not matter:
                    // LEDStatus 12 gives true.
                    return (this.PanelVM.LEDStatus & 0x4) == 0x4;
                default:
                    return false;
            }
        }

        private void btnSYNC_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            // The SYNC and Channel buttons of UTG1000A refresh from LEDStatus after the key is
            // sent, instead of querying a channel.
            OnClickKey(_toggleBtn.Tag as string);
            UpdateChannelStateAfterCapture();
        }

        private void btnChannel_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            OnClickKey(_toggleBtn.Tag as string);
            UpdateChannelStateAfterCapture();
        }

        private void btnMinWnd_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            this.ShowMoreWnd();
        }

        private void ShowMoreWnd()
        {
            // The dialog shares this window's view model and is owned by this window, so it stays
            // on top of it.
            var moreWnd = new MoreOperWindow(PanelVM);
            moreWnd.Owner = this;
            // Subscribed before ShowDialog because ShowDialog blocks until the dialog closes; each
            // UpdateScreen raised while it is open redraws this window's screen.
            moreWnd.UpdateScreen += new EventHandler(moreWnd_UpdateScreen);
            moreWnd.ShowDialog();
            
        }

        void moreWnd_UpdateScreen(object sender, EventArgs e)
        {
            this.UpdateView();
        }
    

        private void OnCompositeKeyDown(System.Windows.Input.KeyStates status)
        {
            // Compares the given status with the current state of keys D1 to D6, in order, and
            // sends AuxF1 to AuxF6 for the first one that is equal.
            if (status == System.Windows.Input.Keyboard.GetKeyStates(Key.D1))
            {
                OnClickKey(SGKey.AuxF1);
            }
            else if (status == System.Windows.Input.Keyboard.GetKeyStates(Key.D2))
            {
                OnClickKey(SGKey.AuxF2);
            }
            else if (status == System.Windows.Input.Keyboard.GetKeyStates(Key.D3))
            {
                OnClickKey(SGKey.AuxF3);
            }
            else if (status == System.Windows.Input.Keyboard.GetKeyStates(Key.D4))
            {
                OnClickKey(SGKey.AuxF4);
            }
            else if (status == System.Windows.Input.Keyboard.GetKeyStates(Key.D5))
            {
                OnClickKey(SGKey.AuxF5);
            }
            else if (status == System.Windows.Input.Keyboard.GetKeyStates(Key.D6))
            {
                OnClickKey(SGKey.AuxF6);
            }
        }


        private void CtrlPanelWnd_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Writes the modifier keys and the key to the console before the view model turns the
            // key event into a panel key.
            Console.WriteLine("e.KeyboardDevice.Modifiers :{0}  key is : {1}", e.KeyboardDevice.Modifiers, e.Key);        
            SGKey _key = PanelVM.WndPreviewKeyDown(sender, e);
            // Most keys need no follow-up here; only the keys below trigger a channel refresh,
            // closing the window, or the More dialog.
            switch (_key)
            {
                case SGKey.AuxF5:
                    // AuxF5 refreshes both channel buttons, because the key can change either
                    // channel.
                    UpdateChannelState(SGCHNo.CH1);
                    UpdateChannelState(SGCHNo.CH2);
                    break;
                case SGKey.Power:
                    CloseWnd();
                    break;
                case SGKey.More:
                    ShowMoreWnd();
                    break;
                case SGKey.CH1:
                    UpdateChannelState(SGCHNo.CH1);
                    break;
                case SGKey.CH2:
                    UpdateChannelState(SGCHNo.CH2);
                    break;
            }
            // Marked handled every time, so no control in the window gets the key as a normal
            // KeyDown; all keyboard input goes through the view model.
            e.Handled = true;
        }


        private void btnMore_CaptureScreen(object sender, RoutedEventArgs e)
        {
            // Checks for an empty save directory and, if so, shows a message and attempts no
            // capture.
            if (PanelVM.ScreenShotSaveDir == string.Empty)
            {
                MessageBox.Show(Virtual_Console.Properties.Resources.TIPS_PATH_EMPTY);
                return;
            }
            // CaptureScreen reports success as a bool, and one of two messages is shown from it.
            bool isSuccess = PanelVM.CaptureScreen(PanelVM.ScreenShotSaveDir);
            
            if (isSuccess)
            {
                MessageBox.Show(Virtual_Console.Properties.Resources.TIPS_OPER_CAPTURE_SCREEN + Virtual_Console.Properties.Resources.TIPS_EXECUTE_SUCCESSES);
            }
            else
            {
                MessageBox.Show(Virtual_Console.Properties.Resources.TIPS_OPER_CAPTURE_SCREEN + Virtual_Console.Properties.Resources.TIPS_EXECUTE_FAILED);
            }
        }

        public override void ShowMessage(string message, string caption, MessageType type)
        {
            // Messages go to the scrolling message control; the constructor uses this to show the
            // shortcut tips at startup.
            this.scrollMsg.ShowMessage(message, caption, type);
        }


        private void menuItemScreenShot_Click(object sender, RoutedEventArgs e)
        {
            string _FileName = this.CaptureScreenToFile();
            // A null or empty file name means no file was written, so Explorer is not opened.
            if (string.IsNullOrEmpty(_FileName) == false)
            {
                LocateFile(_FileName, StartMode.Explorer);
            }
        }

        private void menuItemMore_Click(object sender, RoutedEventArgs e)
        {
            // Goes through OnShowMoreWnd, a different path from ShowMoreWnd, which the More button
            // and the More key use.
            this.OnShowMoreWnd();
        }

        private void imageScreen_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The position is taken relative to imageScreen, so the hit rectangles in
            // ParseMouseClick use the image's coordinates.
            System.Windows.Point _point = e.GetPosition(this.imageScreen);

            // A click with ClickCount 2, the second click of a double click, is ignored. The first
            // click of the pair, with ClickCount 1, has already been handled as a single click.
            if (e.ClickCount != 2)
            {
                this.ParseMouseClick(_point);
            }
            e.Handled = true;
        }



        private void ParseMouseClick(System.Windows.Point _point)
        {
            // The rectangles are fixed in image coordinates: FCT_Rect is the soft-key column on
            // the right, AuxFCT_Rect is the strip along the bottom, and CH1_Rect and CH2_Rect are
            // the channel areas at the top left.
            System.Windows.Rect FCT_Rect = new System.Windows.Rect(new System.Windows.Point(395.5, 1.53), new System.Windows.Point(477.96, 225.2264));
            System.Windows.Rect AuxFCT_Rect = new System.Windows.Rect(new System.Windows.Point(3.396, 226.13), new System.Windows.Point(477.0, 266.9));

            System.Windows.Rect CH1_Rect = new System.Windows.Rect(new System.Windows.Point(7.0, 6.05), new System.Windows.Point(195.4, 42.3));
            System.Windows.Rect CH2_Rect = new System.Windows.Rect(new System.Windows.Point((200.8), 6.05), new System.Windows.Point(388.4, 42.3));

            // The soft-key column is split into four equal rows. With height 225.2264 minus 1.53,
            // each row is about 55.92 high.
            double oneItemHeight = FCT_Rect.Height / 4.0;
            int fkID = 0;
            if (FCT_Rect.Contains(_point))
            {
                // Example: Y = 120 gives (120 - 1.53) / 55.92, about 2.12, which truncates to 2,
                // plus 1 gives 3, so F3 is sent. Contains includes the bottom edge, where the
                // result is 5; that matches no case and sends nothing.
                fkID = (int)((_point.Y - FCT_Rect.Top) / oneItemHeight) + 1;
                switch (fkID)
                {
                    case 1:
                        OnClickKey(SGKey.F1);
                        break;
                    case 2:
                        OnClickKey(SGKey.F2);
                        break;
                    case 3:
                        OnClickKey(SGKey.F3);
                        break;
                    case 4:
                        OnClickKey(SGKey.F4);
                        break;
                }
                // Returns after any hit in the soft-key column, even when no key was sent, so the
                // fallback Enter below is not sent.
                return;
            }

            if (AuxFCT_Rect.Contains(_point))
            {
                // The bottom strip is split into six columns of about 78.93 each. Example: X = 200
                // gives (200 - 3.396) / 78.93, about 2.49, so 2, plus 1 gives 3, and "AF3" is
                // sent.
                double OneItemWidth = AuxFCT_Rect.Width / 6.0;
                fkID = (int)((_point.X - AuxFCT_Rect.Left) / OneItemWidth) + 1;
                OnClickKey(string.Format("AF{0}", fkID));
                UpdateChannelStateAfterCapture();
                return;
            }

            // The channel areas react only on UTG2025A_NEW. They reuse btnCH1_Click with a
            // temporary toggle whose Tag carries the key code, so the channel state is queried
            // afterwards.
            if (CH1_Rect.Contains(_point) && AppSetting.DevParams.Type == DeviceType.UTG2025A_NEW)
            {
                System.Windows.Controls.Primitives.ToggleButton _toggleBtn = new System.Windows.Controls.Primitives.ToggleButton();
                _toggleBtn.Tag = "C1";
                this.btnCH1_Click(_toggleBtn, null);
                return;
            }
            if (CH2_Rect.Contains(_point) && AppSetting.DevParams.Type == DeviceType.UTG2025A_NEW)
            {
                System.Windows.Controls.Primitives.ToggleButton _toggleBtn = new System.Windows.Controls.Primitives.ToggleButton();
                _toggleBtn.Tag = "C2";
                this.btnCH2_Click(_toggleBtn, null);
                return;
            }



            // A click outside every active area sends Enter and then resyncs the channel LEDs.
            OnClickKey(SGKey.Enter);
            UpdateChannelStateAfterCapture();
        }

        private void imageScreen_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // A positive wheel delta sends "FKNL" and a negative one sends "FKNR"; a delta of zero
            // sends nothing.
            if (e.Delta > 0)
            {
                OnClickKey("FKNL");
            }
            else if (e.Delta < 0)
            {
                OnClickKey("FKNR");
            }
        }

        /// <summary>
        /// Stops the LED timer, and sends "local:1" with a 1000 ms timeout on close, only when a
        /// connection object exists.
        /// </summary>
        private void CtrlPanelWnd_Closed(object sender, EventArgs e)
        {
            _TimerTriggerLED.Stop();
            if (App.SGCOM != null)
            {
                App.SGCOM.Write("local:1", 1000);
            }
        }

        private void _menuCopyToClipBoard_Click(object sender, RoutedEventArgs e)
        {
            // Copies what imageScreen currently shows to the clipboard.
            this.CopyImageToClipboard(this.imageScreen);
        }

        private void btnCHB_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            // On UTG6000B, channel B and channel A refresh from LEDStatus after the key is sent.
            // Bit 0 drives CHB and bit 1 drives CHA.
            OnClickKey(_toggleBtn.Tag as string);
            UpdateChannelStateAfterCapture();
        }

        private void btnCHA_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton _toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            OnClickKey(_toggleBtn.Tag as string);
            UpdateChannelStateAfterCapture();
        }
    }
}
