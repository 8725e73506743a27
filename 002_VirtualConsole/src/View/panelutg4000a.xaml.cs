/*
 * Hosts the on-screen front panel for a UTG4000A-family signal generator and relays the user's
 * clicks, keys, mouse-wheel turns and screen taps to the device as SGKey presses through the base
 * window's OnClickKey. The constructor builds the button-to-key table and reads the device's LED
 * state once, then shows the model's rated frequency. After clicks on channel or waveform buttons,
 * and after reconnects, the device LEDs are read again so the toggle buttons follow the
 * instrument. State kept across calls: whether the screen is enlarged, whether the Preset menu is
 * open, and the last LED snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using uci;
using Virtual_Console.Model;
using Virtual_Console.DataAccess;
using Virtual_Console.Properties;

namespace Virtual_Console.View
{
    /// <summary>
    /// windows control panel
    /// </summary>
    public partial class PanelUTG4000A : CtrlPanelWnd
    {
        /// <summary>
        /// Set by a left press on the screen image; cleared by the first mouse move seen with the
        /// button released.
        /// </summary>
        private bool _IsMouseDown;
        /// <summary>
        /// Chooses between the two screen layouts in ZoomInScreen; ParseMouseClick also reads it to
        /// pick which soft-key strip rectangle to hit-test.
        /// </summary>
        private bool _IsZoomIn;
        private string _DevBuildName;
        /// <summary>
        /// True while the device is taken to be showing its Preset menu, that is, right after a
        /// Preset key; see AnalysisKeyState.
        /// </summary>
        private bool _IsPresetStatusON;
        /// <summary>
        /// Filled by reference on each LED sync and then read field by field; it starts as the
        /// default struct value.
        /// </summary>
        private LEDStatus _LedStatus = default(LEDStatus);

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="viewPanel">property of virtual panel</param>
        public PanelUTG4000A(PanelViewModel viewPanel,string buildName)
            : base(viewPanel)
        {
            // Must run first, so that the named controls used below (imageScreen, the label, the
            // toggle buttons) exist.
            InitializeComponent();

            // The screen image shows the view model's bitmap directly, so the device screen
            // appears here without this window copying it.
            imageScreen.Source = viewPanel.MemBitmap;

            PanelVM.ReConnectDone += new EventHandler(PanelVM_ReConnectDone);
            App.SGCOM.DeviceChangeEvent += new EventHandler<DevChangeArgs>(SGCOM_DeviceChangeEvent);

            _DevBuildName = buildName;

            // Set before InitWindow, whose LED sync and key map both touch controls that may be
            // bound to PanelVM.
            DataContext = PanelVM;
            ShowMessage(Properties.Resources.TIPS_CAN_OPER_BY_SHORTCUTS, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageType.Information);
            InitWindow();

            // Picks the rated-frequency caption by exact build name. For a name not in this chain
            // the label keeps whatever content the XAML gives it.
            if (_DevBuildName.CompareTo(AppSetting.DevNames.SG_UTG4162A) == 0)
            {
                this.labelFreq.Content = "160MHz\r\n500MSa/s";
            }
            else if (_DevBuildName.CompareTo(AppSetting.DevNames.SG_UTG4122A) == 0)
            {
                labelFreq.Content = "120MHz\r\n500MSa/s";
            }
            else if (_DevBuildName.CompareTo(AppSetting.DevNames.SG_UTG4102A) == 0)
            {
                labelFreq.Content = "100MHz\r\n500MSa/s";
            }
            else if (_DevBuildName.CompareTo(AppSetting.DevNames.SG_UTG4082A) == 0)
            {
                labelFreq.Content = "80MHz\r\n500MSa/s";
            }
        }

        private void SGCOM_DeviceChangeEvent(object sender, DevChangeArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Raised on the library's thread; the message is shown from the window's.
                this.Dispatcher.BeginInvoke(new EventHandler<DevChangeArgs>(SGCOM_DeviceChangeEvent), sender, e);
                return;
            }
            // Only the device-opened and device-removed events show a message; both use the
            // warning style and any other event is ignored.
            switch (e.Event)
            {
                case USBChangeEvent.DeviceOpend:
                    ShowMessage(Properties.Resources.TIPS_CONNECT_AUTO_BUILD, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageType.Warning);
                    break;
                case USBChangeEvent.DeviceRemoved:
                    ShowMessage(Properties.Resources.TIPS_CONNECT_BREAK, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageType.Warning);
                    break;
                default:
                    break;
            }
        }

        private void PanelVM_ReConnectDone(object sender, EventArgs e)
        {
            // A reconnect opens a new App.SGCOM, whose device messages this window wants too.
            App.SGCOM.DeviceChangeEvent += new EventHandler<DevChangeArgs>(SGCOM_DeviceChangeEvent);
            // Queued at Render priority so that the LED read and the toggle-button updates happen
            // on the window's thread once the reconnect has finished.
            this.Dispatcher.BeginInvoke(new Action<SGCHNo>(Thread_Reconnect), System.Windows.Threading.DispatcherPriority.Render, SGCHNo.CH1);
        }

        private void Thread_Reconnect(SGCHNo chNo)
        {
            UpdateLedStatus();
        }

        /// <summary>
        /// 初始化交互窗口数据
        /// </summary>
        public override void InitWindow()
        {
            // The key map is built before the LED sync, so that keyboard focus lookups and click
            // handlers can use it from the first input on.
            BuildElementKeyMaps();
            UpdateLedStatus();
        }

        private void UpdateLedStatus()
        {
            // A negative return from the sync, with a 1000 timeout, means the LED state could not
            // be read. The toggle buttons are then left as they were rather than reset.
            // App.SGCOM is read here rather than kept, so after a reconnect the new session is
            // polled; for this window's device class it is a uci_utg4162a.
            int readCount = ((uci_utg4162a)App.SGCOM).SyncLedStatus(ref _LedStatus, 1000);

            if (readCount >= 0 )
            {
                // A switch reported as Open is shown as a checked toggle; any other value unchecks
                // it. Each of the ten buttons follows its own LED.
                u_btnCH1.IsChecked = (_LedStatus.CH1 == VSwitch.Open);
                u_btnCH2.IsChecked = (_LedStatus.CH2 == VSwitch.Open);
                u_btnHotKeySine.IsChecked = (_LedStatus.SINE == VSwitch.Open);
                u_btnHotKeySquare.IsChecked = (_LedStatus.SQUARE == VSwitch.Open);
                u_btnHotKeyRamp.IsChecked = (_LedStatus.RAMP == VSwitch.Open);
                u_btnHotKeyPulse.IsChecked = (_LedStatus.PULSE == VSwitch.Open);
                u_btnHotKeyNoise.IsChecked = (_LedStatus.Noise == VSwitch.Open);
                u_btnHotKeyArb.IsChecked = (_LedStatus.ARB == VSwitch.Open);
                u_btnHotKeyHarmonic.IsChecked = (_LedStatus.HARMONIC == VSwitch.Open);
                u_btnHotKeyDC.IsChecked = (_LedStatus.DC == VSwitch.Open);
            }
        }

        //响应键盘事件，将控件锁定在相应按键上及更新led状态
        public override void OnKeyboardDown(SGKey key)
        {
            // The base class acts on the key first; only then are LEDs refreshed and focus moved.
            base.OnKeyboardDown(key);
            switch (key)
            {
                case SGKey.Sine:
                case SGKey.Noise:
                case SGKey.Square:
                case SGKey.Arb:
                case SGKey.Ramp:
                case SGKey.Harmonic:
                case SGKey.Pulse:
                case SGKey.DC:
                case SGKey.CH1:
                case SGKey.CH2:
                    // Waveform and channel keys change which LEDs are lit, so the toggles are
                    // synced after any of them is pressed, whether by keyboard or by a click.
                    UpdateLedStatus();
                    break;
                default:
                    break;
            }
            //查找对应按键为一个FrameworkElement之UI元素进行操作
            object UICtrl = FindUIElement(key);
            if (UICtrl != null)
            {
                System.Windows.Input.Keyboard.Focus(UICtrl as System.Windows.FrameworkElement);
            }
        }
        /// <summary>
        /// 查找键位对应之UI元素
        /// </summary>
        /// <param name="key">EUSKey</param>
        /// <returns>Object</returns>
        private object FindUIElement(SGKey key)
        {
            // Linear search over the map by value; the first element bound to the key wins, and
            // null means no button stands for that key, so focus stays where it was.
            foreach (KeyValuePair<object, SGKey> item in UIElements)
            {
                if (item.Value == key)
                {
                    return item.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Build mapping table between Button Object and SGKey
        /// </summary>
        private void BuildElementKeyMaps()
        {
            // The table is rebuilt from scratch on each call, so a second InitWindow starts from
            // an empty map rather than adding the same buttons again.
            UIElements.Clear();

            // add hotkey
            UIElements.Add(u_btnNextPage, SGKey.NextPage);

            // add function key
            UIElements.Add(u_btnF1, SGKey.F1);
            UIElements.Add(u_btnF2, SGKey.F2);
            UIElements.Add(u_btnF3, SGKey.F3);
            UIElements.Add(u_btnF4, SGKey.F4);
            UIElements.Add(u_btnF5, SGKey.F5);
            UIElements.Add(u_btnF6, SGKey.F6);

            // set up key
            UIElements.Add(u_btnSetupUser, SGKey.User);
            UIElements.Add(u_btnSetupDigital, SGKey.Digital);
            UIElements.Add(u_btnSetupCounter, SGKey.Counter);

            //  Number Key
            UIElements.Add(u_btnNum_9, SGKey.Num9);
            UIElements.Add(u_btnNum_8, SGKey.Num8);
            UIElements.Add(u_btnNum_7, SGKey.Num7);
            UIElements.Add(u_btnNum_6, SGKey.Num6);
            UIElements.Add(u_btnNum_5, SGKey.Num5);
            UIElements.Add(u_btnNum_4, SGKey.Num4);
            UIElements.Add(u_btnNum_3, SGKey.Num3);
            UIElements.Add(u_btnNum_2, SGKey.Num2);
            UIElements.Add(u_btnNum_1, SGKey.Num1);
            UIElements.Add(u_btnNum_0, SGKey.Num0);
            UIElements.Add(u_btnNum_Sign, SGKey.NumSign);
            UIElements.Add(u_btnNum_Dot, SGKey.NumDot);

            // Function Key(Preset utility storage helps)
            UIElements.Add(u_btnFun_PRESET, SGKey.Preset);
            UIElements.Add(u_btnFun_Utility, SGKey.Utility);
            UIElements.Add(u_btnFun_Storage, SGKey.Storage);
            UIElements.Add(u_btnFun_Help, SGKey.Help);

            // Modulation key
            UIElements.Add(u_btnMOD, SGKey.Mod);
            UIElements.Add(u_btnMOD_Sweep, SGKey.Sweep);
            UIElements.Add(u_btnMOD_Burst, SGKey.Burst);

            //HotKey
            UIElements.Add(u_btnHotKeySine, SGKey.Sine);
            UIElements.Add(u_btnHotKeyNoise, SGKey.Noise);
            UIElements.Add(u_btnHotKeySquare, SGKey.Square);
            UIElements.Add(u_btnHotKeyArb, SGKey.Arb);
            UIElements.Add(u_btnHotKeyRamp, SGKey.Ramp);
            UIElements.Add(u_btnHotKeyHarmonic, SGKey.Harmonic);
            UIElements.Add(u_btnHotKeyPulse, SGKey.Pulse);
            UIElements.Add(u_btnHotKeyDC, SGKey.DC);

            // Navigation Key
            UIElements.Add(u_btnLeft, SGKey.Left);
            UIElements.Add(u_btnRight, SGKey.Right);
            UIElements.Add(u_btnUp, SGKey.Up);
            UIElements.Add(u_btnDown, SGKey.Down);
            UIElements.Add(u_btnEnter, SGKey.Enter);

            // CH Key
            UIElements.Add(u_btnCH1, SGKey.CH1);
            UIElements.Add(u_btnCH2, SGKey.CH2);
            UIElements.Add(u_btnCH1CH2, SGKey.CH1_CH2_Swap);
            UIElements.Add(u_btnTrigger, SGKey.Trigger);

            //set tips for the button
            try
            {
                // Each mapped button gets the tooltip for its own key, so a button added to the
                // map above also gets its tooltip here.
                foreach (KeyValuePair<object, SGKey> item in UIElements)
                {
                    KeyManager.SetToolTip(item.Key as FrameworkElement, item.Value);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// the event of button  pressed - to power down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPower_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Two-state tracker for the Preset menu. Example: Preset sets the flag; a following F1 or
        /// F2 refreshes the LEDs, clears the flag and returns. Preset followed by F3 sets the flag
        /// to false (F3 is not Preset), so a later F1 no longer triggers the refresh.
        /// </summary>
        private void AnalysisKeyState(SGKey key1)
        {
            if (_IsPresetStatusON)
            {
                if (key1 == SGKey.F1 || key1 == SGKey.F2)
                {
                    UpdateLedStatus(); //退出preset状态后需立即更新LED状态一次，否则可能会出现已退出preset状态但LED依旧显示的情况
                    _IsPresetStatusON = false;
                    return;
                }
            }
            // Any key other than F1/F2 while the flag is on, or any key at all while it is off,
            // makes the flag simply record whether this key was Preset.
            _IsPresetStatusON = (key1 == SGKey.Preset);
        }

        /// <summary>
        /// button-click - common process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKey(object sender)
        {
            try
            {
                // While the connection is in error no key is sent and the key state is left
                // untouched; only an error message is shown.
                if (PanelVM.IsConnectError)
                {
                    this.ShowMessage(Properties.Resources.TIPS_CONNECT_BREAK_FUN_DISABLE, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageType.Error);
                    return;
                }

                // The sender is looked up in the table built by BuildElementKeyMaps, so a button
                // routed to OnKey must be in that table.
                SGKey key = UIElements[sender];
                this.OnClickKey(key);
                // Runs after the key has been sent, so the Preset tracking reflects keys the
                // device has actually received.
                this.AnalysisKeyState(key);
                
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void btnHotKey_SETUP_Click(object sender, RoutedEventArgs e)
        { 
            OnKey(sender);
            if (sender == u_btnSetupCounter)
            {
                u_btnSetupCounter.Focus(); //防止Counter测试时F列UI菜单无法绑定事件,故将焦点切换到Counter按钮
            }
        }

        private void btnHotKey_MOD_Click(object sender, RoutedEventArgs e)
        {
            OnKey(sender);
        }

        private void btnHotKey_Waveform_Click(object sender, RoutedEventArgs e)
        {
            // The other waveform toggles are cleared before the key is sent, so only the clicked
            // one is checked, like a radio group. The LED sync that follows then sets every toggle
            // to the state the device reports.
            ToggleButton uiBtn = sender as ToggleButton;
            CheckHotKey(uiBtn);
            OnKey(sender);
            UpdateLedStatus();
        }

        private void btnNumPadKey_Click(object sender, RoutedEventArgs e)
        {
            OnKey(sender);
        }

        private void btnHotKey_Fun_Click(object sender, RoutedEventArgs e)
        {
            OnKey(sender);
        }

        private void btn_NextPage_Click(object sender, RoutedEventArgs e)
        {
            OnKey(sender);
        }

        /// <summary>
        /// button: help  storage  utility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFun_Click(object sender, RoutedEventArgs e)
        {
            OnKey(sender);
        }

        /// <summary>
        /// Navigation key event<la><left , right ,up ,down ,enter>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNavigationKey_Click(object sender, RoutedEventArgs e)
        {
            OnKey(sender);
        }

        private void btnCHsKey_Click(object sender, RoutedEventArgs e)
        {
            OnKey(sender);
            // Channel keys switch outputs on or off, so the toggles are resynced from the device
            // after the key is sent.
            UpdateLedStatus();
        }

        private void CheckHotKey(ToggleButton sender)
        {
            UnCheckHotKey(sender, u_btnHotKeySine);
            UnCheckHotKey(sender, u_btnHotKeyNoise);
            UnCheckHotKey(sender, u_btnHotKeySquare);
            UnCheckHotKey(sender, u_btnHotKeyArb);
            UnCheckHotKey(sender, u_btnHotKeyRamp);
            UnCheckHotKey(sender, u_btnHotKeyHarmonic);
            UnCheckHotKey(sender, u_btnHotKeyPulse);
            UnCheckHotKey(sender, u_btnHotKeyDC);
        }

        private void UnCheckHotKey(ToggleButton sender, ToggleButton toCheck)
        {
            // Reference comparison leaves the clicked button alone; every other waveform button
            // passed in is forced unchecked.
            if (!ReferenceEquals(sender, toCheck))
            {
                toCheck.IsChecked = false;
            }
        }

        private void btnMinWnd_Click(object sender, RoutedEventArgs e)
        {
            base.OnBtnMinWnd_Click(sender, e);
        }

        private void menuItemScreenShot_Click(object sender, RoutedEventArgs e)
         {
            try
            {
                // With no screenshot folder set, no capture is attempted and only a tip is shown.
                if (AppSetting.ScreenShotDir == string.Empty)
                {
                    ShowMessage(Properties.Resources.STR_TIPS_SAVEDIR_EMPTY_CAPTURESCREEN, Properties.Resources.STR_TITLE_TIPS, MessageType.Information);
                }
                else
                {
                    // The file name comes from the configured folder with a .bmp extension; the
                    // device driver writes the capture to that path.
                    string localfile = AppSetting.GetScreenshotFilePath(AppSetting.ScreenShotDir, ".bmp");
                    
                    if ( App.SGCOM.CaptureScreen(localfile))
                    {
                        ShowMessage(Properties.Resources.STR_TIPS_CAPSCREEN_OK, "", MessageType.Normal);
                    }
                    else
                    {
                        ShowMessage(Properties.Resources.STR_TIPS_CAPSCREEN_FAILED, Properties.Resources.STR_TITLE_ERROR, MessageType.Error);
                    }
                }
            }
            catch (System.Exception)
            {
                // An exception during path building or capture is reported with the same failure
                // message as a false return.
                ShowMessage(Properties.Resources.STR_TIPS_CAPSCREEN_FAILED, Properties.Resources.STR_TITLE_ERROR, MessageType.Error);
            }
        }

        private void menuItemMore_Click(object sender, RoutedEventArgs e)
        {
            base.OnShowMoreWnd();
        }

        #region scroll message
        /// <summary>
        /// scroll message control
        /// </summary>
        /// <param name="message">message content</param>
        /// <param name="caption">message note</param>
        /// <param name="type">message type</param>
        public override void ShowMessage(string message, string caption, MessageType type)
        {
            u_scrollMsg.ShowMessage(message, caption, type);
        }
        #endregion

        #region mouse event

        private void imageScreen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(imageScreen);
            _IsMouseDown = true;

            // On a double click WPF first raises a press with ClickCount 1, so that first press is
            // handled as a screen tap and the second press toggles the zoom.
            if (e.ClickCount == 2)
            {
                ZoomInScreen();
            }
            else
            {
                ParseMouseClick(point);
            }

            // Marked handled so that the press does not bubble up to the containing elements.
            e.Handled = true;
        }

        private void imageScreen_MouseMove(object sender, MouseEventArgs e)
        {
            // Clears the pressed flag the first time the mouse moves with the left button up after
            // a press on the image.
            if (e.LeftButton == MouseButtonState.Released && _IsMouseDown)
            {
                Point point = e.GetPosition(imageScreen);
                _IsMouseDown = false;
                e.Handled = true;
            }
        }

        private void ZoomInScreen()
        {
            if (_IsZoomIn)
            {
                // Zoomed in: return to the normal 544 x 312 layout at (47, 74). Otherwise enlarge
                // to 660 x 396 at (20, 23). Each call flips between the two.
                Canvas.SetLeft(borderImage, 47);
                Canvas.SetTop(borderImage, 74);
                borderImage.Width = 544;
                borderImage.Height = 312;
            }
            else
            {
                Canvas.SetLeft(borderImage, 20);
                Canvas.SetTop(borderImage, 23);
                borderImage.Width = 660;
                borderImage.Height = 396;
            }

            _IsZoomIn = !_IsZoomIn;
        }

        //处理鼠标单击事件
        private void ParseMouseClick(Point _point)
        {
            // The soft-key strip on the right of the device screen, in image coordinates, differs
            // between the normal and the enlarged layout.
            Rect rectf = _IsZoomIn ?
                    new Rect(new Point(559.8, 46.4), new Point(656.6, 392.8))
                    : new Rect(new Point(462.4, 35.4), new Point(538.4, 306.6));

            int  index = 0;
            // The strip is split into six equal bands, one per soft key F1 to F6. Normal layout:
            // height 306.6 - 35.4 = 271.2, so each band is 45.2 high.
            double ystep = rectf.Height / 6;

            if (rectf.Contains(_point))
            {
                // Worked example, normal layout: Y = 100 gives (100 - 35.4) / 45.2 = 1.43,
                // truncated to 1, plus 1 = 2, so F2. Rect.Contains includes the edges, so a tap
                // exactly on the bottom edge gives 271.2 / 45.2 = 6, plus 1 = 7, which matches no
                // case and sends nothing.
                index = (int)((_point.Y - rectf.Top) / ystep) + 1;

                switch (index)
                {
                    case 1:
                        {
                            OnClickKey(SGKey.F1);
                            // Only F1 and F2 taps go through the Preset tracking, matching the two
                            // keys that AnalysisKeyState watches for.
                            AnalysisKeyState(SGKey.F1);
                            break;
                        }
                    case 2:
                        {
                            OnClickKey(SGKey.F2);
                            AnalysisKeyState(SGKey.F2);
                            break;
                        }
                    case 3:
                        {
                            OnClickKey(SGKey.F3);
                            break;
                        }
                    case 4:
                        {
                            OnClickKey(SGKey.F4);
                            break;
                        }
                    case 5:
                        {
                            OnClickKey(SGKey.F5);
                            break;
                        }
                    case 6:
                        {
                            OnClickKey(SGKey.F6);
                            break;
                        }
                }
            }
            else
            {
                // A tap anywhere on the image outside the soft-key strip is sent as Enter.
                OnClickKey(SGKey.Enter);
            }
 
        }

        private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel away from the user sends Up; any other delta, including zero, sends Down. Each
            // event sends one key press, whatever the size of the delta.
            if (e.Delta > 0)
            {
                OnClickKey(SGKey.Up);
            }
            else
            {
                OnClickKey(SGKey.Down);
            }
        }
        #endregion
        #region _MenuItemCopyToClipboard
        private void _menuCopyToClipBoard_Click(object sender, RoutedEventArgs e)
        {
            this.CopyImageToClipboard(this.imageScreen);
        }
        #endregion
    }
}
