/*
 * Mirrors a connected device's screen and forwards key presses to it through App.SGCOM, reading
 * raw pixels into a ScreenDataUpdate buffer for display. Three System.Timers timers run on pool
 * threads. A 1 s status timer alternates the connection icon or clears the view on error. A 3 s
 * check timer probes the link or triggers reconnection. A background update timer re-reads the
 * screen for ten ticks after each key press. They coordinate through _IsBusy, the volatile
 * _IsConnectError and _IsReadyToExitApp flags, and the static _AccessLock, which serialises device
 * reads with the reconnect step.
 */
using System;
using System.Timers;
using System.Runtime.InteropServices;

using Virtual_Console.TinyMVVM;
using Virtual_Console.DataAccess;
using Virtual_Console.Model;

using uci ;
using SG_COM_LIB.DataAccess;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Virtual_Console
{
    /// <summary>
    /// ViewModel
    /// </summary>
    public sealed class PanelViewModel : ViewModelBase
    {
        #region Member
        /// <summary>
        /// Static, so every PanelViewModel instance shares it; it serialises screen reads in
        /// UpdateDeviceScreenView with the reconnect-or-probe step of OnTimer_CheckConnect, both of
        /// which can run on timer threads.
        /// </summary>
        static object _AccessLock = new object();
        /// <summary>
        /// Number of background update ticks after a key press before the update timer switches
        /// itself off and resets its counter.
        /// </summary>
        private const int cMaxUpdateCount = 10;
        private ScreenDataUpdate _screenUpdate;


        private Timer _CheckConnectTimer;
        private Timer _ConnectStatusTimer;
        private Timer _Timer_UpdateView;
        /// <summary>
        /// Volatile because timer threads read it while UI code and device reads set it; most paths
        /// here check it first and do nothing while it is true.
        /// </summary>
        private volatile bool _IsConnectError;

        private bool _IsBusy;
        private bool _CloseCom;
        private bool _AutoConnect = true;





        private string _ConnectTips;
        private string _ScreenShotSaveDir;
        private string _DeviceDisplayName;


        /// <summary>
        /// 0 means the view may be cleared on the next error tick, -1 means it was already cleared
        /// for the current error; the status timer puts it back to 0 whenever the link is fine.
        /// </summary>
        private int _clearScreenFlag = 0;
        private volatile bool _IsReadyToExitApp = false;
        /// <summary>
        /// Index into _bmList for the next connected-state icon; it alternates between 0 and 1 and
        /// is parked at 2 while the link is in error.
        /// </summary>
        private int _index = 0;
        private ObservableCollection<BitmapImage> _bmList;
        private BitmapImage _CurConnectIcon;

        /// <summary>
        /// Stamped only after a key has been written and the post-key delays have elapsed, so the
        /// debounce window in OnClickKey counts from that point.
        /// </summary>
        private int _lastPressTick; //键盘连续响应时间戳
        private bool _IsInitUpdateViewDone = false;
        /// <summary>
        /// Background update ticks since the last key press; reset to 0 whenever the update timer
        /// is stopped by its own tick or restarted by a key press.
        /// </summary>
        private int _updateCount;

        public event System.EventHandler ReConnectDone;
        /// <summary>
        /// Raised after every screen read with a non-negative status, before the buffer is handed
        /// to ScreenDataUpdate, while _AccessLock is still held.
        /// </summary>
        public event System.EventHandler ThreadInvoke_UpdateView;
        /// <summary>
        /// Raised under _AccessLock by the check timer when the link is down and AutoConnect is on;
        /// the flag is re-read as soon as handlers return, so only a reconnection finished inside a
        /// handler leads to InitView.
        /// </summary>
        public event System.EventHandler ReConnect;
        private delegate void ThreadUpdateView();
        public Model.ShowMessage _ShowMsg;

        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="width">图片的宽度，对于SG,800</param>
        /// <param name="height">图片的高度，对于SG，480</param>
        /// <param name="pf">图像格式</param>
        public PanelViewModel(int width, int height, System.Windows.Media.PixelFormat pf, ImageFormat fmt = ImageFormat.Pixels)
        {
            // Owns the pixel buffer that device reads fill and the bitmap exposed through
            // MemBitmap.
            _screenUpdate = new ScreenDataUpdate(width, height, pf, fmt);

            // Icons 0 and 1 alternate while connected; icon 2 marks a broken connection.
            _bmList = new ObservableCollection<BitmapImage>();
            string packUri = "pack://application:,,,/SG Virtual Control Panel;component/";
            try
            {
                _bmList.Add(new BitmapImage(new Uri(packUri + "Images/Connect_Ico_light.png")));
                _bmList.Add(new BitmapImage(new Uri(packUri + "Images/Connect_Ico.png")));
                _bmList.Add(new BitmapImage(new Uri(packUri + "Images/connce_ico_proj_disconnect.png")));
            }
            catch (Exception e)
            {
            }


            // Probe/reconnect timer, every 3 s, left off until EnableCheckConnect(true) is called.
            _CheckConnectTimer = new Timer(3000);
            _CheckConnectTimer.Elapsed += OnTimer_CheckConnect;
            _CheckConnectTimer.AutoReset = true;
            _CheckConnectTimer.Enabled = false;

            // Icon timer, every 1 s, running from the start only when the setting asks for
            // connection status display.
            _ConnectStatusTimer = new Timer(1000);
            _ConnectStatusTimer.Elapsed += _ConnectStatusTimer_Elapsed;
            _ConnectStatusTimer.AutoReset = true;
            _ConnectStatusTimer.Enabled = AppSetting.EnableTimer_ShowConnectStatus;


            CurConnectIcon = _bmList[0];


            // Post-key refresh timer; stays off until Start or a key press enables it.
            _Timer_UpdateView = new Timer(AppSetting.TimeSpan_UpdateView);
            _Timer_UpdateView.AutoReset = true;
            _Timer_UpdateView.Elapsed += Timer_UpdateView_Elapsed;
            _Timer_UpdateView.Enabled = false;
        }



        private void _CheckKeyProc_Elapsed(object sender, ElapsedEventArgs e)
        {
        }




        /// <summary>
        /// Acts only on plug events for the configured built-in device name, compared
        /// case-insensitively. A plug-in triggers a screen read, which still returns at once if
        /// IsConnectError is set; a plug-out marks the link broken so reads stop and the check
        /// timer may reconnect.
        /// </summary>
        private void SGCOM_DeviceChangeEvent(object sender, DevChangeArgs e)
        {
            if (string.Compare(e.DevName, AppSetting.DevParams.BuildInName, true) != 0)
                return;

            switch (e.Event)
            {
                case USBChangeEvent.PLUGIN:
                    UpdateDeviceScreenView();
                    break;
                case USBChangeEvent.PLUGOUT:
                    this.IsConnectError = true;
                    break;
                default:
                    break;
            }
        }

        public PanelViewModel(uint imageFileSize, uint bufSize)
        {

        }

        /// <summary>
        /// 对应一个屏幕刷新线程是否正到下进行
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }
            set { _IsBusy = value; }
        }

        /// <summary>
        /// When set, the next background update tick closes App.SGCOM and calls Stop; Disconnect
        /// sets it and Start clears it.
        /// </summary>
        public bool CloseCOM
        {
            get { return _CloseCom; }
            set { _CloseCom = value; }
        }

        /// <summary>
        /// 获得当前要显示的图片
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap MemBitmap
        {
            // Each get performs a full synchronous device read first, so reading this property
            // blocks for the capture time and takes _AccessLock.
            get {
                
                UpdateDeviceScreenView();
                return _screenUpdate.MemBitmap; }
        }

        /// <summary>
        /// 当前屏幕连接出错标识
        /// </summary>
        public bool IsConnectError
        {
            get { return _IsConnectError; }
            set
            {
                // Notifies on every set, even when the value is unchanged; UpdateDeviceScreenView
                // writes the field directly and so raises no notification.
                _IsConnectError = value; base.OnPropertyChanged("IsConnectError");
            }
        }

        public string ConncetTips
        {
            get { return _ConnectTips; }
            set { _ConnectTips = value; base.OnPropertyChanged("ConncetTips"); }
        }

        public string ScreenShotSaveDir
        {
            get { return _ScreenShotSaveDir; }
            set {
                _ScreenShotSaveDir = value;
                base.OnPropertyChanged("ScreenShotSaveDir");
            }
        }

        public string DeviceDisplayName
        {
            get { return _DeviceDisplayName; }
            set
            {
                _DeviceDisplayName = value;
                base.OnPropertyChanged("DeviceDisplayName");
            }
        }

        /// <summary>
        /// The current connect Cico
        /// </summary>
        public BitmapImage CurConnectIcon
        {
            get { return _CurConnectIcon; }
            set
            {
                _CurConnectIcon = value;
                base.OnPropertyChanged("CurConnectIcon");
            }
        }

        /// <summary>
        /// Timer_UpdateView enable bit
        /// </summary>
        public bool IsEnableBKUpdateTimer
        {
            get { return _Timer_UpdateView.Enabled; }
            set
            {
                // Starts or stops the timer directly; the tick counter is not touched here.
                _Timer_UpdateView.Enabled = value;
            }
        }

        public bool AutoConnect
        {
            get { return _AutoConnect; }
            set { _AutoConnect = value; base.OnPropertyChanged("AutoConnect"); }
        }


        public bool IsReadyToExitApp
        {
            get
            {
                return _IsReadyToExitApp;
            }

            set
            {
                // Every timer handler checks this first, so setting it halts all periodic work
                // without disposing the timers.
                _IsReadyToExitApp = value;
            }
        }

        /// <summary>
        /// Updated only after a successful screen read on four device classes, and only when the
        /// LED query succeeds; otherwise it keeps its last value.
        /// </summary>
        public int LEDStatus
        {
            get; set;
        }

        /// <summary>
        /// While connected, _index 0 shows icon 0 and becomes 1, then icon 1 is shown and the index
        /// becomes 2, which wraps to 0 on the next tick. On error it shows icon 2 and requests a
        /// single screen clear; busy or exiting skips the tick.
        /// </summary>
        private void _ConnectStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.IsReadyToExitApp)
                return;

            if (_IsBusy)
            {
                Console.WriteLine("[CHECK Connect status] busy");
                return;
            }

            if (_IsConnectError)
            {
                CurConnectIcon = _bmList[2];
                // Parking the index at 2 makes the first connected tick after recovery wrap back
                // to icon 0.
                _index = 2;
                this.ClearScreen();
                return;
            }
            // Re-arms ClearScreen so the next error episode clears the view again.
            _clearScreenFlag = 0;

            if (_index >= 2)
                _index = 0;

            CurConnectIcon = _bmList[_index++];

            
        }



        /// <summary>
        /// Clears the displayed screen at most once per error episode, and only when
        /// AppSetting.IsReleaseVer is true; otherwise the last image stays visible.
        /// </summary>
        private void ClearScreen()
        {
            if (!AppSetting.IsReleaseVer)
                return;

            if (_clearScreenFlag == 0)
                _clearScreenFlag = -1;
            else
                return;
            System.Console.WriteLine("ClearScreen");
            _screenUpdate.ClearScreen();
            _clearScreenFlag = -1;
        }

        /// <summary>
        /// Ticks 0 to 5 read the screen every time, while tick 6 and odd ticks skip. With
        /// cMaxUpdateCount 10, reads happen on ticks 0, 1, 2, 3, 4, 5 and 8, and the tick that
        /// finds the count at 10 only disables the timer and resets the count.
        /// </summary>
        private void Timer_UpdateView_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.IsReadyToExitApp)
                return;

            if (_updateCount >= cMaxUpdateCount)
            {
                this.IsEnableBKUpdateTimer = false;
                this._updateCount = 0;
                return;
            }

            // A key press in progress owns the device, so the background loop stops instead of
            // competing; OnClickKey re-enables it afterwards.
            if (_IsBusy)
            {
                this.IsEnableBKUpdateTimer = false;
                this._updateCount = 0;
                return;
            }

            // && binds tighter than ||, so this reads as count < 6, or count > 6 and even.
            if (_updateCount < 6 || _updateCount > 6 && _updateCount % 2 == 0)
                this.UpdateDeviceScreenView();


            this._updateCount++;

            // Checked after each tick's read, so a pending Disconnect closes the port and marks
            // the link broken via Stop.
            if (this.CloseCOM)
            {
                App.SGCOM.Close();
                Stop();
            }
        }
        /// <summary>
        /// 实现线程安全[合并两个线程]
        /// </summary>
        public void UpdateDeviceScreenView(uint timeout = 5000)
        {
            // Checked outside the lock, so a broken link returns without waiting for another read
            // to finish.
            if (_IsConnectError)
            {
                Console.WriteLine("UpdateDeviceScreenView Connect Error!, return now!");
                return;
            }

            // Serialises with other reads and with the check timer's reconnect step; the early
            // returns below leave the lock without raising ThreadInvoke_UpdateView.
            lock (_AccessLock)
            {
                int startTick;
                UciStatus ret;

                try
                {

                    ret = UciStatus.Ok;
                    Console.WriteLine("[UpdateView] IN ");


                    if (App.SGCOM == null)
                    {
                        return;
                    }

                    // The read needs a pre-allocated buffer from ScreenDataUpdate; a null or empty
                    // one means nothing can be captured.
                    if (this._screenUpdate.PixelsBuffer == null || this._screenUpdate.PixelsBuffer.Length == 0)
                    {
                        return;
                    }

                    startTick = Environment.TickCount;
                    // Blocks up to timeout milliseconds filling PixelsBuffer: 5000 by default,
                    // 3000 or 8000 when called from a key press.
                    ret = App.SGCOM.ReadScreen(this._screenUpdate.PixelsBuffer, timeout);
                    
                    Console.WriteLine("capturen screen use time :{0} ms", Environment.TickCount - startTick);

                    if (UCIInterop.UCISuccess((int)ret))
                    {
                        if (AppSetting.DevParams.DeviceClass == DeviceClassType.UTG2000A ||
                            AppSetting.DevParams.DeviceClass == DeviceClassType.UTG1000A ||
                            AppSetting.DevParams.DeviceClass == DeviceClassType.SG8000 ||
                            AppSetting.DevParams.DeviceClass == DeviceClassType.UTG6000B)
                        {
                            int status = 0;
                            // The LED query uses its own 200 ms timeout and overwrites LEDStatus
                            // only when Read returns a non-negative result.
                            if (App.SGCOM.Read("bmpled?", out status, 200) >= 0)
                                LEDStatus = status;
                            Console.WriteLine("bmpled? = {0}", LEDStatus);
                        }
                    }

                    // Check Connect Error
                    if (ret == UciStatus.WriteDataFail)
                    {
                        // A write failure counts as a dropped link: the flag stops further reads,
                        // key presses and icon alternation, and the check timer can reconnect if
                        // AutoConnect is on.
                        _IsConnectError = true;
                        App.SGCOM.Close();
                    }

                    if (!this._IsInitUpdateViewDone)
                    {
                        _IsInitUpdateViewDone = true;
                    }
                    Console.WriteLine("[UpdateView] OUT ");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(" [UpdateDeviceScreenView] err: {0} ", ex.Message);
                    // Returning here leaves the lock and skips both ThreadInvoke_UpdateView and
                    // the display update.
                    return;
                }

                // The display is refreshed for every status whose numeric value is non-negative, a
                // test separate from the UCISuccess check above.
                if (ret >= 0)
                {
                    // Save and Update
                    if (ThreadInvoke_UpdateView != null)
                        ThreadInvoke_UpdateView(this, null);

                    // Hands the freshly read buffer to ScreenDataUpdate for display, after
                    // ThreadInvoke_UpdateView listeners have run.
                    this._screenUpdate.ThreadUpdate();
                }
            }// thread Lock
        }
        /// <summary>
        /// 刷新屏幕
        /// </summary>
        public void Start()
        {
            // Does one synchronous read, then lets the background timer run its ten-tick refresh;
            // IsConnectError is not cleared, so after Stop or Disconnect the read returns early
            // until reconnection clears the flag.
            UpdateDeviceScreenView();
            this.IsEnableBKUpdateTimer = true;
            this.CloseCOM = false;
        }

        public void Stop()
        {
            // Marking the link broken makes the check timer treat it as disconnected and, with
            // AutoConnect on, attempt a reconnect on its next tick.
            this.IsEnableBKUpdateTimer = false;
            IsConnectError = true;
        }

        public void Disconnect()
        {
            // Closes the port immediately; CloseCOM also makes a still-running update tick close
            // it again and call Stop.
            App.SGCOM.Close();
            this.CloseCOM = true;
            this.IsConnectError = true;
        }
        /// <summary>
        /// 发送按键的键值
        /// </summary>
        /// <param name="key">按键的键值</param>
        public void OnClickKey(SGKey key)
        {
            // None has no device key; other keys are translated to their device key string through
            // KeyManager.KeyMaps.
            if (key == SGKey.None)
                return;

            this.OnClickKey(KeyManager.KeyMaps[key].DeviceKey);
        }
        /// <summary>
        /// 发送按键的键值
        /// </summary>
        /// <param name="key">按键的键值</param>
        public void OnClickKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return;

            if (_IsConnectError)
            {
                Console.WriteLine("[OnClickKey] Connect Error!, return now!");
                return;
            }

            // The gap is measured from the end of the previous accepted press; for example, with
            // TimeSpan_Click of 300 and a previous stamp of 10000, a press at tick 10200 gives 200
            // and is dropped.
            int diffTick = Environment.TickCount - _lastPressTick;
            if (diffTick < AppSetting.TimeSpan_Click)
            {
                System.Console.WriteLine(" @ _ @ Key repeate too fast!  dut time = {0}", diffTick);
                return;
            }
            try
            {
                // While busy, the status and check timers skip their ticks and the background
                // update timer switches itself off.
                this._IsBusy = true;
                uint timeout = 3000;
                uint keyTimeout = 1000;
                // F1键(Utility)用于触发功能菜单，耗时较长，需手动设置
                if (key.CompareTo("F1") == 0)
                {
                    // F1 gets 8000 ms for the screen read and 4000 ms for the key write instead of
                    // 3000 and 1000.
                    timeout = 8000;
                    keyTimeout = 4000;
                }
                //调用COM设备按键接口
                App.SGCOM.WriteKey(key, keyTimeout);

                // Gives the device time to redraw before the capture; F1 waits an extra 500 ms
                // below.
                System.Threading.Thread.Sleep(AppSetting.TimeSpan_Key_And_Capture);

                // F1键(Utility)用于触发功能菜单，耗时较长，需手动设置
                if (key.CompareTo("F1") == 0)
                {
                    System.Threading.Thread.Sleep(500);
                }
                this._lastPressTick = Environment.TickCount;

                // If IsConnectError was set meanwhile, this read returns at once.
                UpdateDeviceScreenView(timeout);

                Console.WriteLine("start timer to update view");
                // Restarts the post-key refresh cycle, so redraws that finish after this first
                // read are picked up over the next ten ticks.
                this.IsEnableBKUpdateTimer = true;
                this._updateCount = 0;
            }
            catch (ConnectBreakException ex)
            {
                // A broken connection shows its message on the calling thread and then
                // disconnects; other exceptions are swallowed.
                System.Windows.MessageBox.Show(ex.Message);
                Disconnect();
            }
            catch (Exception) { }
            finally
            {
                // Cleared even after exceptions, so the timers resume their work.
                _IsBusy = false;
            }
        }

        /// <summary>
        /// 查询某一通道是否以开启
        /// </summary>
        /// <param name="chID">Channel NO.（CH1，CH2）</param>
        /// <returns>bool?</returns>
        public bool? IsChannelOpend(SGCHNo chID)
        {
            // Only CH1 and CH2 are queried, each with its own parameter id; any other value leaves
            // val at 0 and returns false, so the result is never null.
            double val = 0;
            switch (chID)
            {
                case SGCHNo.CH1:
                    App.SGCOM.ReadParam((int)chID, 77, out val);
                    break;
                case SGCHNo.CH2:
                    App.SGCOM.ReadParam((int)chID, 78, out val);
                    break;
            }

            return val == 1;
        }

        /// <summary>
        /// 是否打开检查连接线程变量
        /// </summary>
        /// <param name="toEnable">开启标识</param>
        public void EnableCheckConnect(bool toEnable)
        {
            // The timer is created by the three-argument constructor but not by the (uint, uint)
            // one.
            if (_CheckConnectTimer != null)
                _CheckConnectTimer.Enabled = toEnable;
        }

        public Model.SGKey WndPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // More and None are returned to the caller without sending a key.
            Model.SGKey key = Model.KeyManager.AnalyseKeyBoardInput(e);
            if (key != SGKey.None && key != SGKey.More)
                this.OnClickKey(key);

            return key;
        }
        /// <summary>
        /// 截屏（自动名字）
        /// </summary>
        /// <param name="dir">保存截屏图片的路径</param>
        /// <returns>bool</returns>
        public bool CaptureScreen(string dir)
        {
            // Only the empty string is rejected here; the directory is concatenated directly, so
            // it must end with a path separator for the file to land inside it.
            if (dir == string.Empty)
                throw new ArgumentException();
            // Both the local flag and a live device probe must pass before capturing.
            if (IsConnectError || !App.SGCOM.IsConnectedOK())
                throw new ExceptionNoConnect();


            System.DateTime dt = System.DateTime.Now;
            // Components are not zero-padded and seconds are not included, so hour 9, minute 5,
            // millisecond 7 produce the suffix _957.
            string path = dir + string.Format("SG_ScreenShot_{0}{1}{2}_{3}{4}{5}",
                                                       dt.Year,
                                                       dt.Month,
                                                       dt.Day,
                                                       dt.Hour,
                                                       dt.Minute,
                                                       dt.Millisecond);

            path += ".bmp";
            // App.SGCOM.CaptureScreen writes the file at path, and its result is returned as is.
            return App.SGCOM.CaptureScreen(path);
        }

        public void InitView()
        {
            // When called from OnTimer_CheckConnect, subscribers run on the timer thread while
            // _AccessLock is held.
            if (ReConnectDone != null)
            {
                System.Console.WriteLine("1 ReConnect Ok!, now to init view!");
                ReConnectDone(this, new EventArgs());
            }
        }

        #region private Funcs
        /// <summary>
        /// 检查屏幕连接线程方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimer_CheckConnect(object sender, ElapsedEventArgs e)
        {
            
            try
            {
                if (this.IsReadyToExitApp)
                    return;

                if (_IsConnectError && AutoConnect == false)
                {
                    System.Console.WriteLine("[CHECK CONNECT] connect break, not AutoConnect, so just return!");
                    AppSetting.AppendLog("[CHECK CONNECT] connect break, not AutoConnect, so just return!");
                    return;
                }

                if (_IsBusy)
                {
                    System.Console.WriteLine("[CHECK CONNECT]  busy");
                    AppSetting.AppendLog("[CHECK CONNECT]  busy");
                    return;
                }
                // 暂停点对点轮询，防止卡死
                if (IsEnableBKUpdateTimer)
                {
                    System.Console.WriteLine("[CHECK CONNECT]  back update");
                    AppSetting.AppendLog("[CHECK CONNECT] back update");
                    return;
                }

                lock (_AccessLock)
                {
                    if (_IsConnectError && AutoConnect)
                    {
                        System.Console.WriteLine("Connect error!, now to AutoConnect");
                        AppSetting.AppendLog("[CHECK CONNECT] Connect error!, now to AutoConnect");
                        // callback to reconnect
                        if (this.ReConnect != null)
                            this.ReConnect(this, null);

                        // Re-read after the handlers return, so only a reconnect completed
                        // synchronously inside ReConnect counts.
                        if (_IsConnectError == false)
                        {
                            AppSetting.AppendLog("[CHECK CONNECT]* _ *  NET COM : ReConnect Ok!, now to init view!");
                            // The wait happens while _AccessLock is held, so screen reads on other
                            // threads are held back for this second too.
                            System.Threading.Thread.Sleep(1000);
                            System.Console.WriteLine("* _ *  NET COM : ReConnect Ok!, now to init view!");
                            // 重连后，初始化屏幕  
                            InitView();
                        }
                        System.Console.WriteLine("ReConnect result = {0}", !_IsConnectError);
                    }
                    else
                    {
                        System.Console.WriteLine("keep online");
                        AppSetting.AppendLog("[CHECK CONNECT]keep online!");
                        // The probe result is only logged; this branch never sets IsConnectError
                        // itself.
                        bool result = App.SGCOM.IsConnectedOK();
                        AppSetting.AppendLog("[CHECK CONNECT] IsConnectedOK = {0}", result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the handlers or the probe are logged, and the next tick tries
                // again.
                System.Console.WriteLine("OnTimer_CheckConnect  -> " + ex.Message);
                AppSetting.AppendLog("[CHECK CONNECT] IsConnectedOK = {0}", ex.Message);
            }
        }
        /// <summary>
        /// 设置消息框
        /// </summary>
        /// <param name="message">信息</param>
        /// <param name="caption">标题</param>
        /// <param name="type">信息类型</param>
        private void ShowMsg(string message, string caption, Model.MessageType type)
        {
            // Forwards to the public _ShowMsg delegate; without one the message is dropped.
            if (_ShowMsg != null)
                _ShowMsg(message, caption, type);
        }
        #endregion
    }
}
