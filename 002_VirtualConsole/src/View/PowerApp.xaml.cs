/*
 * Runs a window that drives a two-channel power supply through the serial object `_COM`. Three
 * `System.Timers` timers do the recurring work on thread-pool threads. One polls output readings
 * and the status byte into `_threadStatus`. One repaints the readouts through the Dispatcher. One
 * clears the tip text once. User actions on buttons, toggles, menus and Enter keys send a command,
 * read the value back and refresh the UI. A DispatcherTimer appends the polled values to four
 * plotted series after Run. `SyncDevice` pulls every set point, protection limit and status from
 * the device, at construction and again on Remote or a memory recall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Virtual_Console.DataAccess;
using Virtual_Console.Model;
using Virtual_Console.Properties;
using Xceed.Wpf.Toolkit;
using uci;
using System.Windows.Threading;
using App = Virtual_Console.App;
using Timer = System.Timers.Timer;

namespace Virtual_Console.View
{
    public partial class PowerApp : Window
    {        
        /// <summary>
        /// X coordinate of the next plotted sample. `AnimatedPlot` increments it on every tick and
        /// `menuClear_Click` sets it back to 0.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Rows of the timer grid, bound to `u_dgTimer` in the constructor.
        /// `dgTimer_InitializingNewItem` fills in the values of each new row.
        /// </summary>
        ObservableCollection<TimerData> _custdata;
        /// <summary>
        /// The four series hold CH1/CH2 output voltage and current. `menuClear_Click` replaces
        /// these instances, so the graphs must be rebuilt by `ChanneVoltagePlotterRun` before they
        /// show the new, empty series.
        /// </summary>
        ObservableDataSource<Point> _dataSource = new ObservableDataSource<Point>();
        ObservableDataSource<Point> _dataSource2 = new ObservableDataSource<Point>();
        ObservableDataSource<Point> _dataSourceCurrentCH1 = new ObservableDataSource<Point>();
        ObservableDataSource<Point> _dataSourceCurrentCH2 = new ObservableDataSource<Point>();
        PerformanceCounter _cpuPerformance = new PerformanceCounter();
        /// <summary>
        /// Ticks on the UI thread. Once Run is chosen it calls `AnimatedPlot` every second, until
        /// Clear or close stops it.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// The graph handles are kept so that Run and Clear can take the exact graphs they added
        /// back out of the plotters.
        /// </summary>
        LineGraph _graphCH1 = new LineGraph();
        LineGraph _graphCH2 = new LineGraph();
        LineGraph _graphCurrentCH1 = new LineGraph();
        LineGraph _graphCurrentCH2 = new LineGraph();

        /// <summary>
        /// `System.Timers.Timer` raises Elapsed on thread-pool threads, which is why the handlers
        /// below reach the UI only through the Dispatcher.
        /// </summary>
        private Timer _timeUpdateView;
        private Timer _timeReadOut;
        private Timer _timerResetTips;

        /// <summary>
        /// Commands put here are drained by `Thread_CheckStatus`, which sends each one twice.
        /// </summary>
        Queue<string> _cmdQueue = new Queue<string>();
        /// <summary>
        /// Every device command and query in this window goes through this single object, cast from
        /// the application-wide `SGCOM`.
        /// </summary>
        private uci_utp3303c _COM = App.SGCOM as uci_utp3303c;
        /// <summary>
        /// Loop flag for `Thread_CheckStatus`. `OnClosed` clears it so the loop ends after its
        /// current pass.
        /// </summary>
        private bool _isUpdate = true;
        #region private
        DevData _devData = new DevData();
        private delegate void Thread_UpdateView();
        /// <summary>
        /// Holds the accepted value of each up-down control. `HandleSetValue` consults it through
        /// `IsValid` before a new value is sent, and it is updated after every successful set or
        /// sync.
        /// </summary>
        private HistoryRecoder<DoubleUpDown> _DictHistory = new HistoryRecoder<DoubleUpDown>(1);
        /// <summary>
        /// Maps each set button to its input control, its readout text block, its warning threshold
        /// and its unit. `GetUIBinding` and `UpdateUI_Setting` search it by input control instead
        /// of by button.
        /// </summary>
        private Dictionary<Button, UIBinding> _DictBtnDUP;
        private CMD _cmdConfig;
        /// <summary>
        /// The memory-recall menu items. `_menuMX_Click` unchecks all but the clicked one.
        /// </summary>
        private List<MenuItem> _MX;
        /// <summary>
        /// `_threadStatus` is written by the read-out timer on a pool thread and by
        /// `SyncDevice_Status`. `UpdateView` reads it on the UI thread. `_timerStatus` only ever
        /// receives the beep and lock bytes that `SyncDevice` reads.
        /// </summary>
        AllStatus _threadStatus = new AllStatus { Status = 0, Beep = 0, Lock = 0 };
        AllStatus _timerStatus = new AllStatus { Status = 0, Beep = 0, Lock = 0 };
        /// <summary>
        /// Shown in a protection readout when its query fails during `SyncDevice`.
        /// </summary>
        private readonly string _InvalidData = "--";
        #endregion private

        #region public
        /// <summary>
        /// Set from the selected tab's Tag. The fit, copy and save menu handlers act on the plotter
        /// of this tab, and do nothing on the other tabs.
        /// </summary>
        public TabItems CurSelTabItem { get; set; }
        public bool IsSyncDone { get; set; }
        #endregion public

        //Constructor
        public PowerApp()
        {
            InitializeComponent();
            this.DataContext = this;
            _custdata = new ObservableCollection<TimerData>();
            // The grid is bound and its row events are hooked before any rows exist, so every row
            // gets a 1-based header from the start.
            u_dgTimer.ItemsSource = _custdata;
            u_dgTimer.RowEditEnding += dgTimer_RowEditEnding;
            u_dgTimer.InitializingNewItem += dgTimer_InitializingNewItem;
            u_dgTimer.UnloadingRow += dgTimer_UnloadingRow;
            u_dgTimer.LoadingRow += dgTimer_LoadingRow;
            // Each tab carries its enum value in Tag so `TabControl_SelectionChanged` can cast it
            // straight back.
            CurSelTabItem = TabItems.PropSetting;
            u_tabSetting.Tag = TabItems.PropSetting;
            u_tabVoltageWaveform.Tag = TabItems.VoltageWaveform;
            u_tabCurrentWaveform.Tag = TabItems.CurrentWaveform;
            u_tabTimer.Tag = TabItems.Timer;
            // Restores the screenshot folders saved by `menuSaveScreenshot_Click` on an earlier
            // run.
            u_selectFolderScreenShotVOL.Path = Settings.Default.P3KC_VOL_WAV_SAVE_DIR;
            u_selectFolderScreenShotCurrent.Path = Settings.Default.P3KC_CURRENT_WAV_SAVE_DIR;

            // The device name is matched case-insensitively and sets the input limits; any other
            // name keeps the limits defined in XAML. Both models get 31 V set and 32 V OVP limits.
            // They differ only in current: 3.1 A set and 3.2 A OCP against 5.1 A and 5.2 A.
            if (string.Compare(ucicom.DeviceName, AppSetting.DevNames.UTP_3303C, true) == 0)
            {
                u_propCH1Current.Maximum = 3.1;
                u_propCH2Current.Maximum = 3.1;

                u_propCH1Voltage.Maximum = 31;
                u_propCH2Voltage.Maximum = 31;

                u_propCH1OVP.Maximum = 32;
                u_propCH2OVP.Maximum = 32;

                u_propCH1OCP.Maximum = 3.2;
                u_propCH2OCP.Maximum = 3.2;
            }
            else if (string.Compare(ucicom.DeviceName, AppSetting.DevNames.UTP_3305C, true) == 0)
            {
                u_propCH1Current.Maximum = 5.1;
                u_propCH2Current.Maximum = 5.1;

                u_propCH1Voltage.Maximum = 31;
                u_propCH2Voltage.Maximum = 31;

                u_propCH1OVP.Maximum = 32;
                u_propCH2OVP.Maximum = 32;

                u_propCH1OCP.Maximum = 5.2;
                u_propCH2OCP.Maximum = 5.2;
            }
            // Order matters: `CreateModel` builds the maps and command strings that `SyncDevice`
            // uses. `SwitchControlMode` sends LOCK based on the menu state. Polling starts before
            // the first full sync.
            CreateModel();
            SwitchControlMode();
            CreateUpdateThread();
            SyncDevice();
        }

        void CreateModel()
        {            
            // These thresholds are stored per binding as `ErrorSub` and passed to `IsValid` in
            // `HandleSetValue`. Voltage controls share one threshold and current controls the
            // other.
            var errSubV = Settings.Default.P3KC_WARNING_SUB_VOL;
            var errSubC = Settings.Default.P3KC_WARNING_SUB_CURRENT;
            _DictBtnDUP = new Dictionary<Button, UIBinding>()
            {
                {u_btnVSET1, new UIBinding(){ SetUI = u_propCH1Voltage, UpdateUI = u_tbCH1Voltage, ErrorSub = errSubV, Unit="V"}}, //V
                {u_btnISET1, new UIBinding(){ SetUI = u_propCH1Current, UpdateUI = u_tbCH1Current, ErrorSub = errSubC, Unit="A"}}, //A
                {u_btnOVP1, new UIBinding(){  SetUI = u_propCH1OVP,     UpdateUI = u_tbCH1OVP,     ErrorSub = errSubV, Unit="V"}}, //V
                {u_btnOCP1, new UIBinding(){  SetUI = u_propCH1OCP,     UpdateUI = u_tbCH1OCP,     ErrorSub = errSubC, Unit="A"}}, //A
                {u_btnVSET2, new UIBinding(){ SetUI = u_propCH2Voltage, UpdateUI = u_tbCH2Voltage, ErrorSub = errSubV, Unit="V"}}, //V
                {u_btnISET2, new UIBinding(){ SetUI = u_propCH2Current, UpdateUI = u_tbCH2Current, ErrorSub = errSubC, Unit="A"}}, //A
                {u_btnOVP2, new UIBinding(){  SetUI = u_propCH2OVP,     UpdateUI = u_tbCH2OVP,     ErrorSub = errSubV, Unit="V"}}, //V
                {u_btnOCP2, new UIBinding(){  SetUI = u_propCH2OCP,     UpdateUI = u_tbCH2OCP,     ErrorSub = errSubC, Unit="A"}}, //A
            };
            // Each up-down control is registered before `SyncDevice` records history for it
            // through `AddKeyHistory`.
            _DictHistory.AddKey(u_propCH1Voltage);
            _DictHistory.AddKey(u_propCH1Current);
            _DictHistory.AddKey(u_propCH1OVP);
            _DictHistory.AddKey(u_propCH1OCP);
            _DictHistory.AddKey(u_propCH2Voltage);
            _DictHistory.AddKey(u_propCH2Current);
            _DictHistory.AddKey(u_propCH2OVP);
            _DictHistory.AddKey(u_propCH2OCP);


            // Command words are read from settings once. `SyncDevice` appends the channel digit
            // and "?" to the query prefixes, and `_menuBeep_Click` appends the beep values to
            // "BEEP".
            _cmdConfig = new CMD()
            {
                Beep_OFF = Settings.Default.P3KC_Beep_OFF,
                Beep_ON = Settings.Default.P3KC_Beep_ON,
                OVPSET = Settings.Default.P3KC_OVPSET,
                OVPSET_Query = Settings.Default.P3KC_OVPSET_Query,
                OCPSET = Settings.Default.P3KC_OCPSET,
                OCPSET_Query = Settings.Default.P3KC_OCPSET_Query,
            };

            _MX = new List<MenuItem>() { u_menuM1, u_menuM2, u_menuM3, u_menuM4, u_menuM5 };
        }
        /// <summary>
        /// Readings are polled every 1000 ms and repainted every 500 ms, so each reading shows on
        /// about two refreshes. The tip timer is one-shot and stays off until `SetTips` arms it.
        /// </summary>
        void CreateUpdateThread()
        {
            _timeReadOut = new Timer(1000);
            _timeReadOut.AutoReset = true;
            _timeReadOut.Elapsed += new ElapsedEventHandler(_timer_read_out_Elapsed);
            _timeReadOut.Enabled = true;

            _timeUpdateView = new Timer(500);
            _timeUpdateView.AutoReset = true;
            _timeUpdateView.Elapsed += new ElapsedEventHandler(timer_update_view_Elapsed);
            _timeUpdateView.Enabled = true;

            _timerResetTips = new Timer(2000);
            _timerResetTips.AutoReset = false;
            _timerResetTips.Elapsed += new ElapsedEventHandler(_timer_reset_tips_Elapsed);
            _timerResetTips.Enabled = false;
        }

        void _timer_reset_tips_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs off the UI thread, so the text block is cleared through its Dispatcher.
            // Only the text is reset; the color is left as it was.
            u_tbTips.Dispatcher.BeginInvoke(new Action(OnUpdateTips));
        }
        private void OnUpdateTips()
        {
            u_tbTips.Text = "";
        }

        /// <summary>
        /// Each reading is stored only when its query succeeds, so a failed query leaves the last
        /// good value in `_threadStatus` and on screen. The status byte is read last, after all
        /// four readings.
        /// </summary>
        void _timer_read_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            int timeout = 50;            
            double valueCH = 0;
            if (_COM.QueryValue("VOUT1?", timeout, out valueCH, 1))
            {
                _threadStatus.CH1_VOUT = valueCH;
            }
            if (_COM.QueryValue("IOUT1?", timeout, out valueCH, 1))
            {
                _threadStatus.CH1_IOUT = valueCH;
            }
            if (_COM.QueryValue("VOUT2?", timeout, out valueCH, 1))
            {
                _threadStatus.CH2_VOUT = valueCH;
            }
            if (_COM.QueryValue("IOUT2?", timeout, out valueCH, 1))
            {
                _threadStatus.CH2_IOUT = valueCH;
            }
            SyncDevice_Status();
        }

        /// <summary>
        /// Returns 0 when the query fails; _threadStatus stays unchanged on failure.
        /// </summary>
        private byte SyncDevice_Status(int timeout = 50)
        {
            byte status = 0;
            if (_COM.QueryValue("STATUS?", timeout, ref status))
            {
                _threadStatus.Status = status;
                // The track mode is decoded from the same byte that is stored, so `Status` and
                // `Status_Track` always come from one reply.
                _threadStatus.Status_Track = GetTrackMode(status);                
            }
            return status;
        }

        /// <summary>
        /// The tracking mode sits in bits 2–3 of the status byte. For 0x95, (0x95 &gt;&gt; 2) &amp;
        /// 3 = 1 → Serial, and 2 gives Parallel. Both 0 and the unused value 3 fall to Independent.
        /// </summary>
        private TrackMode GetTrackMode(byte status)
        {
            int tracking = (status >> 2) & 0x03;
            switch (tracking)
            {
                case (int)TrackMode.Serial:
                    return TrackMode.Serial;
                case (int)TrackMode.Parallel:
                    return TrackMode.Parallel;
                default: return TrackMode.Independent;
            }
        }

        void timer_update_view_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Render priority has the readouts repainted ahead of lower-priority dispatcher work.
            this.Dispatcher.BeginInvoke(new Thread_UpdateView(UpdateView), System.Windows.Threading.DispatcherPriority.Render, null);
        }

        /// <summary>
        /// Loops until `_isUpdate` is cleared. Each pass drains the queue, sending each command
        /// twice, then sleeps 50 ms after a drain or 500 ms when idle. It then reads the status
        /// byte, storing only `Status` and not `Status_Track`.
        /// </summary>
        public void Thread_CheckStatus()
        {
            while (_isUpdate)
            {
                Console.WriteLine("...");
                if (_cmdQueue.Count > 0)
                {
                    while (_cmdQueue.Count > 0)
                    {
                        Console.WriteLine(" _cmd_queue.Count  = {0}", _cmdQueue.Count);
                        string cmd = _cmdQueue.Dequeue();
                        _COM.SetParam(cmd, 3);
                        _COM.SetParam(cmd, 3);
                    }
                    Thread.Sleep(50);
                }
                else
                {
                    Thread.Sleep(500);
                }

                int timeout = 50;
                byte status = 0;
                if (_COM.QueryValue("STATUS?", timeout, ref status))
                {
                    _threadStatus.Status = status;
                }
            }
        }

        /// <summary>
        /// Shows the latest polled values: voltages with two decimals and currents with three, for
        /// example 5.1234 → "5.12" and 0.1 → "0.100".
        /// </summary>
        void UpdateView()
        {
            SyncStatus_UI(_threadStatus.Status);            

            u_tbCH1VOut.Text = string.Format("{0:f2}", _threadStatus.CH1_VOUT);
            u_tbCH1IOut.Text = string.Format("{0:f3}", _threadStatus.CH1_IOUT);

            u_tbCH2VOut.Text = string.Format("{0:f2}", _threadStatus.CH2_VOUT);
            u_tbCH2IOut.Text = string.Format("{0:f3}", _threadStatus.CH2_IOUT);
        }

        #region Event Handler
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// _isUpdate is cleared and the timers stopped first so the polling stops. LOCK0 is sent
        /// twice before the window closes to hand the device back to local control.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _isUpdate = false;
            _timeReadOut.Stop();
            _timeUpdateView.Stop();
            _timer.Stop();
            _COM.SetParam(string.Format("LOCK0"), 3);
            _COM.SetParam(string.Format("LOCK0"), 3);            
            base.OnClosed(e);
        }

        /// <summary>
        /// Renumbers the row headers 1-based after an edit. `ContainerFromIndex` returns null for
        /// rows that have not been generated, and those are skipped. Any exception for a row is
        /// swallowed so the loop goes on.
        /// </summary>
        private void dgTimer_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (u_dgTimer.Items != null)
            {
                for (int i = 0; i < u_dgTimer.Items.Count; i++)
                {
                    try
                    {
                        DataGridRow r = u_dgTimer.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                        if (r != null)
                        {
                            r.Header = (i + 1).ToString();
                        }
                    }
                    catch
                    {                                            
                    }
                }
            }
        }

        /// <summary>
        /// A new row starts at 3 V, 1 A and a time of 10.
        /// </summary>
        private void dgTimer_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            var timerData = e.NewItem as TimerData;
            timerData.Voltage = 3;
            timerData.Current = 1;
            timerData.Time = 10;
        }

        private void dgTimer_UnloadingRow(object sender, DataGridRowEventArgs e)
        {            
            // The unloading row is first given a header from its own index. Then every generated
            // row is renumbered, so the headers stay consecutive after a delete.
            dgTimer_LoadingRow(sender, e);
            if (u_dgTimer.Items != null)
            {
                for (int i=0;i<u_dgTimer.Items.Count;i++)
                {
                    try
                    {
                        DataGridRow r = u_dgTimer.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                        if (r != null)
                        {
                            r.Header = (i + 1).ToString();
                        }
                    }
                    catch 
                    {                        
                    }
                }
            }
        }

        private void dgTimer_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // `GetIndex` is 0-based, so the first row is headed 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
        #endregion Event Handler

        # region Chart values excetue
        /// <summary>
        /// Appends one point to each of the four series at x = index, from the values last polled
        /// into `_threadStatus`. `AppendAsync` posts each append to this Dispatcher. After Clear
        /// and Run, the third tick plots at x = 2.
        /// </summary>
        void AnimatedPlot(Object sender, EventArgs e)
        {
            // The counter's properties are assigned on every tick; no value is taken from it here.
            _cpuPerformance.CategoryName = "Processor";
            _cpuPerformance.CounterName = "% Processor Time";
            _cpuPerformance.InstanceName = "_Total";
            double x = index;
            double y = 0;
            double y2 = 0;
            y = _threadStatus.CH1_VOUT;
            y2 = _threadStatus.CH2_VOUT;
            Point point = new Point(x, y);
            Point point2 = new Point(x, y2);
            _dataSource.AppendAsync(this.Dispatcher, point);
            _dataSource2.AppendAsync(this.Dispatcher, point2);

            y = _threadStatus.CH1_IOUT;
            y2 = _threadStatus.CH2_IOUT;
            Point point3 = new Point(x, y);
            Point point4 = new Point(x, y2);            
            _dataSourceCurrentCH1.AppendAsync(this.Dispatcher, point3);
            _dataSourceCurrentCH2.AppendAsync(this.Dispatcher, point4);

            index++;
        }
        /// <summary>
        /// The old graphs are removed before new ones are added, and Tick is detached before it is
        /// attached. Pressing Run again then neither doubles the lines nor doubles the sampling
        /// rate. The sample index goes on; Clear restarts it at 0.
        /// </summary>
        private void ChanneVoltagePlotterRun(ChartPlotter sender)
        {

            u_plotterHistory.Children.Remove(_graphCH1);
            u_plotterHistory.Children.Remove(_graphCH2);

            _graphCH1 = u_plotterHistory.AddLineGraph(
                _dataSource,
                Colors.BlueViolet,
                2,
                "CH1"
            );
            _graphCH2 = u_plotterHistory.AddLineGraph(
                _dataSource2,
                Colors.GreenYellow,
                2,
                "CH2"
            );
            u_plotterCurrent.Children.Remove(_graphCurrentCH1);
            u_plotterCurrent.Children.Remove(_graphCurrentCH2);
            _graphCurrentCH1 = u_plotterCurrent.AddLineGraph(
                _dataSourceCurrentCH1,
                Colors.BlueViolet,
                2,
                "CH1"
            );
            _graphCurrentCH2 = u_plotterCurrent.AddLineGraph(
                _dataSourceCurrentCH2,
                Colors.GreenYellow,
                2,
                "CH2"
            );
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick -= new EventHandler(AnimatedPlot);
            _timer.Tick += new EventHandler(AnimatedPlot);
            _timer.IsEnabled = true;

            // Rescales both plotters so the rebuilt lines fit the visible area.
            u_plotterHistory.Viewport.FitToView();
            u_plotterCurrent.Viewport.FitToView();
        }

        /// <summary>
        /// Each menu action below works only on the waveform tab that is selected; on other tabs it
        /// does nothing.
        /// </summary>
        private void menuFitToView_Click(object sender, RoutedEventArgs e)
        {
            switch (CurSelTabItem)
            {
                case TabItems.VoltageWaveform:
                    u_plotterHistory.Viewport.FitToView();
                    break;
                case TabItems.CurrentWaveform:
                    u_plotterCurrent.Viewport.FitToView();
                    break;
            }
        }

        private void menuCopyScreenshot_Click(object sender, RoutedEventArgs e)
        {
            switch (CurSelTabItem)
            {
                case TabItems.VoltageWaveform:
                    u_plotterHistory.CopyScreenshotToClipboard();
                    break;
                case TabItems.CurrentWaveform:
                    u_plotterCurrent.CopyScreenshotToClipboard();
                    break;
            }
        }

        /// <summary>
        /// A folder must be chosen first. The file name comes from
        /// `AppSetting.GetScreenshotFilePath` with a "_V.png" or "_A.png" suffix. The folder is
        /// persisted only after `SaveScreenshot` returns, so a save that throws leaves the stored
        /// folder unchanged.
        /// </summary>
        private void menuSaveScreenshot_Click(object sender, RoutedEventArgs e)
        {
            string path;
            switch (CurSelTabItem)
            {                
                case TabItems.VoltageWaveform:
                    if (string.IsNullOrEmpty(u_selectFolderScreenShotVOL.Path))
                    {
                        // The tip is shown and the method returns without saving.
                        this.SetTips("请先选择存储路径！", 3000, true);
                        return;
                    }
                    path = AppSetting.GetScreenshotFilePath(u_selectFolderScreenShotVOL.Path, "_V.png");
                    u_plotterHistory.SaveScreenshot(path);
                    Settings.Default.P3KC_VOL_WAV_SAVE_DIR = u_selectFolderScreenShotVOL.Path;
                    Settings.Default.Save();
                    break;
                case TabItems.CurrentWaveform:
                    if (string.IsNullOrEmpty(u_selectFolderScreenShotCurrent.Path))
                    {
                        this.SetTips("请先选择存储路径！", 3000, true);
                        return;
                    }
                    path = AppSetting.GetScreenshotFilePath(u_selectFolderScreenShotCurrent.Path, "_A.png");
                    u_plotterCurrent.SaveScreenshot(path);
                    Settings.Default.P3KC_CURRENT_WAV_SAVE_DIR = u_selectFolderScreenShotCurrent.Path;
                    Settings.Default.Save();
                    break;
            }
        }
        /// <summary>
        /// The graphs are removed and the data sources replaced, so the next Run starts with empty
        /// series at sample 0. Clear also closes _cpuPerformance.
        /// </summary>
        private void menuClear_Click(object sender, RoutedEventArgs e)
        {
            // Sampling stops here and starts again only on the next Run, which attaches new graphs
            // to the fresh sources below.
            _timer.Stop();
            index = 0;
            u_plotterHistory.Children.Remove(_graphCH1);
            u_plotterHistory.Children.Remove(_graphCH2);
            _dataSource = new ObservableDataSource<Point>();
            _dataSource2 = new ObservableDataSource<Point>();
            _cpuPerformance.Close();
            u_plotterCurrent.Children.Remove(_graphCurrentCH1);
            u_plotterCurrent.Children.Remove(_graphCurrentCH2);
            _dataSourceCurrentCH1 = new ObservableDataSource<Point>();
            _dataSourceCurrentCH2 = new ObservableDataSource<Point>();

        }
        private void menuRun_Click(object sender, RoutedEventArgs e)
        {
            // The argument is not used by `ChanneVoltagePlotterRun`.
            this.ChanneVoltagePlotterRun(sender as ChartPlotter);
        }
        #endregion Chart values excetue

        # region private

        /// <summary>
        /// Runs entirely on the UI thread with a wait cursor, issuing a long series of queries with
        /// 50 ms timeouts. Each successful set-point query updates the input, its readout and the
        /// history. Failed set-point queries leave the controls as they were, but failed protection
        /// queries show "--". Status, beep, lock and the track-mode UI are synced last.
        /// </summary>
        private void SyncDevice()
        {            
            SetTips(Virtual_Console.Properties.Resources.P_TIPS_SYNCING, 3000, true);
            this.Cursor = Cursors.Wait;
            int timeout = 50;
            double value = 0;
            bool isOk = false;
            // VSET1 is queried three times, and only the last call's result and value are used.
            isOk = _COM.QueryValue("VSET1?", timeout, out value, 2);
            isOk = _COM.QueryValue("VSET1?", timeout, out value, 2);
            isOk = _COM.QueryValue("VSET1?", timeout, out value, 2);
            if (isOk)
            {
                u_propCH1Voltage.Text = string.Format("{0:f2}", value);
                u_tbCH1Voltage.Text = u_propCH1Voltage.Text;
                _DictHistory.AddKeyHistory(u_propCH1Voltage, value);
            }
            isOk = _COM.QueryValue("ISET1?", timeout, out value);
            if (isOk)
            {
                u_propCH1Current.Text = string.Format("{0:f3}", value);
                u_tbCH1Current.Text = u_propCH1Current.Text;
                _DictHistory.AddKeyHistory(u_propCH1Current, value);
            }

            isOk = _COM.QueryValue("VSET2?", timeout, out value);
            if (isOk)
            {
                u_propCH2Voltage.Text = string.Format("{0:f2}", value);
                u_tbCH2Voltage.Text = u_propCH2Voltage.Text;
                _DictHistory.AddKeyHistory(u_propCH2Voltage, value);
            }
            isOk = _COM.QueryValue("ISET2?", timeout, out value);
            if (isOk)
            {
                u_propCH2Current.Text = string.Format("{0:f3}", value);
                u_tbCH2Current.Text = u_propCH2Current.Text;
                _DictHistory.AddKeyHistory(u_propCH2Current, value);
            }
            // The query is the setting's OVP prefix followed by "1?" or "2?". On success the
            // readout gets a trailing "V" (or "A" for OCP), which the set-point readouts do not
            // get.
            isOk = _COM.QueryValue(_cmdConfig.OVPSET_Query + "1?", timeout, out value);
            if (isOk)
            {
                u_propCH1OVP.Text = string.Format("{0:f2}", value);
                u_tbCH1OVP.Text = u_propCH1OVP.Text + "V";
                _DictHistory.AddKeyHistory(u_propCH1OVP, value);
            }
            else
            {
                u_tbCH1OVP.Text = _InvalidData;
            }
            isOk = _COM.QueryValue(_cmdConfig.OCPSET_Query + "1?", timeout, out value);
            if (isOk)
            {
                u_propCH1OCP.Text = string.Format("{0:f3}", value);
                u_tbCH1OCP.Text = u_propCH1OCP.Text + "A";
                _DictHistory.AddKeyHistory(u_propCH1OCP, value);
            }
            else
            {
                u_tbCH1OCP.Text = _InvalidData;
            }

            isOk = _COM.QueryValue(_cmdConfig.OVPSET_Query + "2?", timeout, out value);
            if (isOk)
            {
                u_propCH2OVP.Text = string.Format("{0:f2}", value);
                u_tbCH2OVP.Text = u_propCH2OVP.Text + "V";
                _DictHistory.AddKeyHistory(u_propCH2OVP, value);
            }
            else
            {
                u_tbCH2OVP.Text = _InvalidData;
            }
            isOk = _COM.QueryValue(_cmdConfig.OCPSET_Query + "2?", timeout, out value);
            if (isOk)
            {
                u_propCH2OCP.Text = string.Format("{0:f3}", value);
                u_tbCH2OCP.Text = u_propCH2OCP.Text + "A";
                _DictHistory.AddKeyHistory(u_propCH2OCP, value);
            }
            else
            {
                u_tbCH2OCP.Text = _InvalidData;
            }

            // update measurement value
            isOk = _COM.QueryValue("VOUT1?", timeout, out value);
            if (isOk)
            {
                u_tbCH1VOut.Text = string.Format("{0:f3}", value);
            }
            isOk = _COM.QueryValue("VOUT2?", timeout, out value);
            if (isOk)
            {
                u_tbCH2VOut.Text = string.Format("{0:f3}", value);
            }
            isOk = _COM.QueryValue("IOUT1?", timeout, out value);
            if (isOk)
            {
                u_tbCH1IOut.Text = string.Format("{0:f3}", value);
            }
            isOk = _COM.QueryValue("IOUT2?", timeout, out value);
            if (isOk)
            {
                u_tbCH2IOut.Text = string.Format("{0:f3}", value);
            }

            Console.WriteLine("VSET1? : {0}; ISET1? : {1}; VSET2? : {2}; ISET2? : {3};", u_propCH1Voltage.Text, u_propCH1Current.Text, u_propCH2Voltage.Text, u_propCH2Current.Text);
            // `SyncDevice_Status` must run before `SyncTrackMode_UI`, which reads the
            // `Status_Track` it sets.
            SyncDevice_Status();
            // Beep and lock go into _timerStatus; the status shown is the one SyncDevice_Status
            // just read into _threadStatus.
            _COM.QueryValue("BEEP?", timeout, ref _timerStatus.Beep);
            _COM.QueryValue("LOCK?", timeout, ref _timerStatus.Lock);
            SyncStatus_UI(_threadStatus.Status);
            SyncStatus_Beep_UI(_timerStatus.Beep);
            SyncTrackMode_UI();
            SetTips(Virtual_Console.Properties.Resources.P_TIPS_SYNC_DONE);
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Bit layout of the status byte: bit 0 is CH1 and bit 1 is CH2 (1 = CV, 0 = CC), bits 2–3
        /// are tracking, bit 4 is OVP and bit 5 is OCP. For 0x95: CH1 CV, CH2 CC, Serial, OVP on,
        /// OCP off.
        /// </summary>
        private void SyncStatus_UI(byte status)
        {
            _ccCH1.Text = (status & 0x01) == 1 ? "CV" : "CC";
            _ccCH2.Text = ((status >> 1) & 0x01) == 1 ? "CV" : "CC";            
            var track = GetTrackMode(status);
            u_serialSwitch.IsChecked = track == TrackMode.Serial;
            u_parallelSwitch.IsChecked = track == TrackMode.Parallel;
            u_ovpSwitch.IsChecked = (status >> 4 & 0x01) == 1;
            u_ocpSwitch.IsChecked = (status >> 5 & 0x01) == 1;
            bool opf = (status >> 6 & 0x01) == 1;
            bool on = (status >> 7 & 0x01) == 1;
            // The output toggle is checked only when bits 6 and 7 are both set. For 0x95 bit 7 is
            // set but bit 6 is not, so it stays unchecked.
            u_channel_output.IsChecked = (opf && on == true) ? true : false;
        }

        private void SyncStatus_Beep_UI(byte status)
        {
            // The beep byte is compared as its decimal text with the `Beep_ON` setting, so a byte
            // of 1 matches only a setting of exactly "1".
            u_menuBeep.IsChecked = _cmdConfig.Beep_ON.CompareTo(status.ToString()) == 0 ? true : false;
        }

        private void SyncStatus_Lock_UI(byte status)
        {
        }

        /// <summary>
        /// Builds the title as the display name, then "{USB}" or "{COM}", then the header of the
        /// checked control-mode menu in braces. An unknown link type adds nothing, and no checked
        /// mode gives "{}".
        /// </summary>
        private void SetTitle()
        {
            Title = AppSetting.DevParams.DisplayName;
            switch (AppSetting.DevParams.COMType)
            {
                case COMType.USB:
                    Title += "{USB}";
                    break;
                case COMType.Serial:
                    Title += "{COM}";
                    break;
            }
            Title += "{";
            if (u_menuLocal.IsChecked)
            {
                Title += u_menuLocal.Header;
            }
            else if (u_menuRemote.IsChecked)
            {
                Title += u_menuRemote.Header;
            }
            Title += "}";
        }       
        private void UpdateUI_Setting(DoubleUpDown s, string text)
        {
            // Null text or control is ignored. Otherwise every binding whose input is `s` gets the
            // text in its readout.
            if (text == null) return;
            if (s == null) return;
            foreach (var item in _DictBtnDUP)
            {
                if (item.Value.SetUI == s)
                {
                    if (item.Value.UpdateUI != null)
                    {
                        item.Value.UpdateUI.Text = text;
                    }
                }
            }
        }
        private void SwitchControlMode()
        {
            // Local sends LOCK0 and Remote sends LOCK1. If neither menu is checked, code stays 0
            // and LOCK0 is sent. The title is rebuilt afterwards to show the mode.
            int code = 0;
            if (u_menuLocal.IsChecked)
            {
                code = (int)ControlMode.Local;
            }
            else if (u_menuRemote.IsChecked)
            {
                code = (int)ControlMode.Remote;
            }
            _COM.SetParam(string.Format("LOCK{0}", code), 3);
            SetTitle();
        }
        /// <summary>
        /// Only the serial and parallel switches change `code`. Checking one sets its `TrackMode`
        /// value (Serial 1, Parallel 2) and unchecks the other. Unchecking either sends 0
        /// (Independent). For any other toggle, the 1/0 from the caller is kept.
        /// </summary>
        private void FitSwitchCode(ToggleButton s, ref int code)
        {
            if (s == u_parallelSwitch)
            {
                if (s.IsChecked == true)
                {
                    code = (int)TrackMode.Parallel;
                    u_serialSwitch.IsChecked = s.IsChecked == null ? null : !s.IsChecked.Value;
                }
                else
                {
                    code = (int)TrackMode.Independent;
                }
            }
            else if (s == u_serialSwitch)
            {
                if (s.IsChecked == true)
                {
                    code = (int)TrackMode.Serial;
                    u_parallelSwitch.IsChecked = s.IsChecked == null ? null : !s.IsChecked.Value;
                }
                else
                {
                    code = (int)TrackMode.Independent;
                }
            }
        }
        private bool GetUIBinding(DoubleUpDown s, out UIBinding uiBinding)
        {
            // On a miss the out value is a default binding with null controls, so callers must
            // check the return value before using it.
            uiBinding = new UIBinding();
            if (s == null) return false;
            foreach(var item in _DictBtnDUP)
            {
                if (item.Value.SetUI == s)
                {
                    uiBinding = item.Value;
                    return true;
                }
            }
            return false;
        }
        private string GetFormatString(DoubleUpDown s, double v)
        {
            // Only the exact format strings "F3" and "F2" are matched; any other gives null, and
            // callers then leave the text alone.
            if (s.FormatString.CompareTo("F3") == 0)
            {
                return string.Format("{0:f3}", v);
            }
            else if (s.FormatString.CompareTo("F2") == 0)
            {
                return string.Format("{0:f2}", v);
            }
            return null;
        }
        /// <summary>
        /// Flow: find the binding, and check the new value against history, asking the user when it
        /// is out of line. Then send `Tag:Text`, record the value and read it back to confirm. On
        /// success, refresh the readout and mirror CH2 to CH1 in serial or parallel mode.
        /// </summary>
        private void HandleSetValue(DoubleUpDown s)
        {
            if (string.IsNullOrEmpty(s.Text))
            {
                return;
            }        
            // An exception in the set-and-verify path is shown as a red tip.
            try
            {                
                UIBinding uiBinding;
                if (!GetUIBinding(s, out uiBinding))
                {
                    return;
                }
                double v = 0;                
                // Text that does not parse leaves `v` at 0, and that 0 is what `IsValid` checks.
                double.TryParse(s.Text, out v);
                double cv;
                if (!_DictHistory.IsValid(s, v, uiBinding.ErrorSub, out cv))
                {
                    // The dialog shows the old value, the new value and their distance, each with
                    // the unit; with cv = 5 and v = 12 it reports 7 V. Answering No puts the old
                    // value back in the control and sends nothing.
                    if (System.Windows.MessageBox.Show(string.Format(Virtual_Console.Properties.Resources.P_TIPS_SET_WARNING, cv,uiBinding.Unit,v, uiBinding.Unit, Math.Abs(v-cv), uiBinding.Unit), Virtual_Console.Properties.Resources.P_TIPS_TITLE_WARNING, MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        var fs = GetFormatString(s, cv); 
                        if(fs!=null)
                        {
                            s.Text = fs;
                        }
                        return;
                    }
                }
                // With Tag "VSET1" and text "12.00" the command is "VSET1:12.00". Because `Text`
                // is a string, the f2 specifier does not reformat it, and the text goes out as
                // typed.
                bool isOk = _COM.SetParam(string.Format("{0}:{1:f2}", s.Tag, s.Text));
                if (isOk == true
                    )
                {
                    // History records the value once the device accepts the command, before the
                    // read-back, so a failed check still leaves the new value in history.
                    _DictHistory.AddKeyHistory(s, v);
                    #region check
                    double checkV = 0;
                    double.TryParse(s.Text, out v);
                    // The read-back uses `Tag` plus "?" with a 100 ms timeout and needs exact
                    // equality. "12.00" parsed as 12 matches a reply of 12, but a reply of 12.001
                    // is reported as failed.
                    if (_COM.QueryValue(s.Tag as string + "?", 100, out checkV, 1))
                    {
                        if (v != checkV)
                        {
                            SetTips(Virtual_Console.Properties.Resources.TIPS_EXECUTE_FAILED,3000).Foreground = Brushes.Red;
                        }
                        else
                        {
                            SetTips(Virtual_Console.Properties.Resources.TIPS_EXECUTE_SUCCESSES, 3000).Foreground = Brushes.Green;
                            UpdateUI_Setting(s, GetFormatString(s, checkV));
                            Para_Ser_Mode_UIUpdate(s);
                        }
                    }
                    else
                    {
                        // This message is set directly, not through `SetTips`, so no auto-clear is
                        // armed for it.
                        u_tbTips.Text = "回读数据失败！";
                        u_tbTips.Foreground = Brushes.Red;
                    }
                    #endregion check   
                }                
            }
            catch (Exception ex)
            {
                SetTips(ex.Message, 3000).Foreground = Brushes.Red;
            }
        }
        private void Para_Ser_Mode_UIUpdate(DoubleUpDown s)
        {            
            // In serial or parallel mode CH2 is the main channel. Its confirmed readout text is
            // copied into both the CH2 and the CH1 input, and recorded in history for both. Only
            // the CH2 voltage and current controls trigger this.
            if (_threadStatus.Status_Track == TrackMode.Independent) return;
            
            double v = 0;
            DoubleUpDown upds = u_propCH1Voltage;
            if (s == u_propCH2Voltage)
            {
                string txt = u_tbCH2Voltage.Text;
                double.TryParse(txt, out v);
                u_propCH2Voltage.Text = txt;
                _DictHistory.AddKeyHistory(u_propCH2Voltage, v);
                _DictHistory.AddKeyHistory(upds, v);
                upds.Text = s.Text;
                UpdateUI_Setting(upds, s.Text);
            }
            else if (s == u_propCH2Current)
            {
                upds = u_propCH1Current;
                string txt = u_tbCH2Current.Text;
                double.TryParse(txt, out v);
                u_propCH2Current.Text = txt;
                _DictHistory.AddKeyHistory(u_propCH2Current, v);
                _DictHistory.AddKeyHistory(upds, v);
                upds.Text = s.Text;
                UpdateUI_Setting(upds, s.Text);
            }
        }

        /// <summary>
        /// Arms the one-shot clear timer with the given delay, so a newer tip restarts the
        /// countdown. The text block is returned so callers can set its color.
        /// </summary>
        private TextBlock SetTips(string msg, int delayToClear = 3000, bool isAutoClear = true)
        {
            u_tbTips.Text = msg;
            if (isAutoClear)
            {                
                _timerResetTips.Interval = delayToClear;
                _timerResetTips.Enabled = true;
            }
            return u_tbTips;
        }
        #endregion  private

        #region UI Event Handler        
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabCtrl = sender as TabControl;
            var item = tabCtrl.SelectedItem as TabItem;
            if (item != null)
            {
                // The Tag holds a `TabItems` value set in the constructor.
                CurSelTabItem = (TabItems)item.Tag;
            }
        }

        private void SyncTrackMode_UI()
        {
            // CH1 controls are enabled only in independent mode. In serial or parallel mode they
            // are disabled and a tip says CH2 leads.
            u_groupCH1.IsEnabled = _threadStatus.Status_Track == TrackMode.Independent;
            if (u_groupCH1.IsEnabled == false)
            {
                SetTips(Virtual_Console.Properties.Resources.P_TIPS_CH2_AS_MAIN, 3000, true);
            }
        }
        /// <summary>
        /// After a successful set, the device gets 200 ms to apply the change before the status
        /// byte is read back. That keeps the toggles in line with the device's real state instead
        /// of the click; if the read fails, the last status read is shown.
        /// </summary>
        private void TgButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleButton ts = sender as ToggleButton;
            this.Cursor = Cursors.Wait;
            // A checked toggle sends 1 and an unchecked one 0, before `FitSwitchCode` adjusts the
            // code for the tracking switches. The command is the toggle's `Tag` followed by that
            // digit.
            int code = ts.IsChecked == true ? 1 : 0;
            FitSwitchCode(ts, ref code);
            bool isOk = _COM.SetParam(string.Format("{0}{1}", ts.Tag, code));
            if (isOk)
            {
                Thread.Sleep(200);
                SyncDevice_Status();
                SyncStatus_UI(_threadStatus.Status);
            }
            // This runs even when the set failed, using whatever `Status_Track` was last read.
            if (ts == u_serialSwitch || ts == u_parallelSwitch)
            {
                SyncTrackMode_UI();
                Para_Ser_Mode_UIUpdate(u_propCH2Voltage);
                Para_Ser_Mode_UIUpdate(u_propCH2Current);
            }
            this.Cursor = Cursors.Arrow;
        }

        private void stp_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                // Marking these commands handled stops copy, cut and paste in the element this
                // handler is attached to.
                e.Handled = true;
            }
        }

        private void _menuRemote_Click(object sender, RoutedEventArgs e)
        {
            // The device is synced before `SwitchControlMode` sends LOCK1, and only then do the
            // polling timers resume.
            this.Cursor = Cursors.Wait;
            u_menuRemote.IsChecked = true;
            u_menuLocal.IsChecked = false;
            SyncDevice();
            SwitchControlMode();
            _timeReadOut.Enabled = true;
            _timeUpdateView.Enabled = true;
            this.Cursor = Cursors.Arrow;
         }

        private void _menuLocal_Click(object sender, RoutedEventArgs e)
        {
            u_menuRemote.IsChecked = false;
            u_menuLocal.IsChecked = true;
            // LOCK0 is sent and both polling timers stop, so readouts freeze until Remote is
            // chosen again.
            SwitchControlMode();
            _timeReadOut.Enabled = false;
            _timeUpdateView.Enabled = false;
            SetTips(Virtual_Console.Properties.Resources.P_TIPS_LOCAL, 5000, true);
        }

        private void _menuBeep_Click(object sender, RoutedEventArgs e)
        {
            // The command is "BEEP" followed by the on or off setting, chosen from the menu's
            // checked state when the click arrives.
            string cmd = "BEEP" + (u_menuBeep.IsChecked ? _cmdConfig.Beep_ON : _cmdConfig.Beep_OFF);
            _COM.SetParam(cmd);
        }

        private void _menuMX_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            // Sends "RCL" followed by the item's Tag, unchecks every other memory item, then runs
            // a full `SyncDevice` so the controls show the recalled settings.
            _COM.SetParam(string.Format("RCL{0}",item.Tag));
            foreach(var i in _MX)
            {
                if(i!=item)
                {
                    i.IsChecked = false;
                }
            }
            this.Cursor = Cursors.Wait;
            SyncDevice();
            SetTips("同步完毕！");
            this.Cursor = Cursors.Arrow;
        }

        #region Prop Setting
        private void _btnCMD_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            if (bt == null) return;
            try
            {                
                // The dictionary indexer throws for a button that has no binding. That exception,
                // and any other from the set path, is swallowed here.
                DoubleUpDown s = _DictBtnDUP[bt].SetUI;
                if (s == null) return;
                HandleSetValue(s);
            }
            catch (Exception)
            {
            }
        }
        private void _prop_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Return key commits a value; other keys are left to the control.
            if (e.Key != Key.Return) return;
            DoubleUpDown s = sender as DoubleUpDown;
            if (s == null) return;
            HandleSetValue(s);
        }
        private void ValueChanged(object sender, RoutedEventArgs e)
        {            
        }

        #endregion Prop Setting

        #endregion UI Event Handler   

        private class MyData
        {
            public MyData(string name, object value)
            {
                this.MyName = name;
                this.MyValue = value;
            }
            public string MyName { get; set; }
            public object MyValue { get; set; }
        }
        /// <summary>
        /// One row of the timer grid. `IsChecked` starts true, and `Voltage`, `Current` and `Time`
        /// get 3, 1 and 10 from `dgTimer_InitializingNewItem`.
        /// </summary>
        public class TimerData
        {
            public TimerData()
            {
                IsChecked = true;
            }
            public bool IsChecked { get; set; }
            public int Count { get; set; }
            public double Voltage { get; set; }
            public double Current { get; set; }
            public double Time { get; set; }
        }
        /// <summary>
        /// Stored in each tab's Tag and read back into `CurSelTabItem`.
        /// </summary>
        public enum TabItems
        {
            PropSetting = 0,
            VoltageWaveform = 1,
            CurrentWaveform = 2,
            Timer = 3,
        }
        public class DevData
        {
            public double VSet_CH1 { get; set; }
            public double ISet_CH1 { get; set; }
        }        
        /// <summary>
        /// Command strings taken from settings in `CreateModel`.
        /// </summary>
        private struct CMD
        {
            public string OVPSET;
            public string OVPSET_Query;
            public string OCPSET;
            public string OCPSET_Query;
            public string Beep_ON;
            public string Beep_OFF;
        }
        /// <summary>
        /// Shared state between the polling timers and the UI. `Status` holds the raw status byte
        /// decoded in `SyncStatus_UI`, and `Status_Track` is its tracking field.
        /// </summary>
        private class AllStatus
        {
            public byte Status;
            public byte Beep;
            public byte Lock;
            public double CH1_VSET;
            public double CH1_ISET;
            public double CH1_VOUT;
            public double CH1_IOUT;
            public double CH2_VOUT;
            public double CH2_IOUT;
            public TrackMode Status_Track;
        }
        /// <summary>
        /// The values match the tracking field in bits 2–3 of the status byte and the digit that
        /// `FitSwitchCode` sends after a tracking switch's tag.
        /// </summary>
        private enum TrackMode
        {
            Independent = 0, //独立
            Serial = 1, //串联
            Parallel = 2, //并联
        }
        /// <summary>
        /// The digit of the LOCK command: LOCK0 hands the front panel back, LOCK1 locks it.
        /// </summary>
        private enum ControlMode
        {
            Local = 0,
            Remote = 1,
        }
        /// <summary>
        /// `SetUI` is where a value is typed and `UpdateUI` shows the confirmed value. `ErrorSub`
        /// is passed to `IsValid`, and `Unit` is used in the warning dialog.
        /// </summary>
        private struct UIBinding
        {
            public DoubleUpDown SetUI;
            public TextBlock UpdateUI;
            public double ErrorSub;
            public string Unit;            
        }
    }
}
