/*
 * Drives a three-channel bench supply from a WPF window by sending text commands over the shared
 * connection `_COM` and decoding a binary status reply. Two 500 ms System.Timers timers split the
 * work. One queries "SYNC?" on a pool thread into the shared `_threadStatus` snapshot, and the
 * other posts UpdateView to the dispatcher to render that snapshot. After Run, a one-second
 * DispatcherTimer appends the same snapshot to nine plot series. Controls carry a CommandTag in
 * their Tag, and HandleCommand turns the enum description plus the chosen view-model item into a
 * set command, then queries it back to report success. SyncDevice reloads setpoints, system
 * options and the timer and delayer tables; it runs at start-up, on switching to remote, after a
 * key menu and after reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;
using Virtual_Console.DataAccess;
using System.ComponentModel;
using Virtual_Console.Model;
using System.Windows.Threading;
using System.Diagnostics;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Virtual_Console.Properties;
using Virtual_Console.TinyMVVM;
using SelectFile;

namespace Virtual_Console.View
{
    public partial class PanelUTP3305S : Window
    {
        /// <summary>
        /// Each tab stores one of these values in its Tag in the constructor.
        /// TabControl_SelectionChanged casts that Tag back, so every TabItem must have one set or
        /// the cast throws. Only the three waveform values change what the plot menu handlers do.
        /// </summary>
        public enum TabItems
        {
            PropSetting = 0,
            VoltageWaveform = 1,
            CurrentWaveform,
            PowerWaveform,
            Timer,
            Delayer,
            Storage
        }
        /// <summary>
        /// Read by the fit, copy and save screenshot menu handlers to pick a plotter. On any tab
        /// other than the three waveform tabs, those handlers do nothing.
        /// </summary>
        public TabItems CurSelTabItem { get; set; }
        /// <summary>
        /// Cleared at the start of SyncDevice and set to that method's result when it ends, so it
        /// stays false while a full sync is running.
        /// </summary>
        public bool IsSyncDone { get; set; }
        /// <summary>
        /// Channel values for the two-bit field at bits 13–14 of the status word; GetCHSelect maps
        /// the unused code 3 to CH1.
        /// </summary>
        private enum CHSelect
        {
            CH1 = 0,
            CH2,
            CH3,
        }
        /// <summary>
        /// Tracking modes for bits 2–3 of the status word; see GetTrackMode for how each code maps,
        /// with Independent as the fallback.
        /// </summary>
        private enum TrackMode
        {
            Independent = 0,
            Serial,
            Parallel,
        }
        /// <summary>
        /// Each member's EnumDescription is a command header: HandleCommand sends "header param" to
        /// set it and "header?" to read it back. E_TIMERCHSEL and E_DELAYERCHSEL share
        /// ":INSTrument", and E_TimerStorage and E_DelayStorage share ":STORage:TYPE". A channel
        /// chosen on the timer tab therefore changes the same device setting as the delayer tab.
        /// </summary>
        public enum CommandTag
        {
            [EnumDescription(":OUTPut1")]
            E_CH1SW,
            [EnumDescription(":OUTPut1:TRACK")]
            E_CH1TrackSW,
            [EnumDescription(":OUTPut2")]
            E_CH2SW,
            [EnumDescription(":OUTPut2:TRACK")]
            E_CH2TrackSW,
            [EnumDescription(":OUTPut3")]
            E_CH3SW,
            [EnumDescription(":SOURce3:VOLTage")]
            E_CH3VOUT,
            [EnumDescription(":SYSTem:SLEEP")]
            E_AutoLock,
            [EnumDescription(":SYSTem:OTP")]
            E_OTP,
            [EnumDescription(":SYSTem:LANGuage")]
            E_Language,
            [EnumDescription(":SYSTem:BRIGhtness")]
            E_Brightness,
            [EnumDescription(":SYSTem:COMMunicate:LAN:DHCP")]
            E_IPMode,
            [EnumDescription(":INSTrument")]
            E_TIMERCHSEL,
            [EnumDescription(":TIMEr:ENDState")]
            E_TIMERENDSTATE,
            [EnumDescription(":TIMEr")]
            E_TIMERSW,
            [EnumDescription(":INSTrument")]
            E_DELAYERCHSEL,
            [EnumDescription(":DELAY:ENDState")]
            E_DELAYERENDSTATE,
            [EnumDescription(":DELAY")]
            E_DELAYERSW,
            [EnumDescription(":DELAY:STOP")]
            E_DELAYERSTOPWHEN,
            [EnumDescription(":SYSTem:COMMunicate:LAN:IPADdress")]
            E_IP,
            [EnumDescription(":SYSTem:COMMunicate:LAN:SMASK")]
            E_SubMask,
            [EnumDescription(":SYSTem:COMMunicate:LAN:GATEway")]
            E_GateWay,
            [EnumDescription(":TIMEr:PARAS")]
            E_TimerGroups,
            [EnumDescription(":TIMEr:CYCLes")]
            E_TimerCycles,
            [EnumDescription(":TIMEr:GROups")]
            E_TimerRang,
            [EnumDescription(":DELAY:PARAS")]
            E_DelayerGroups,
            [EnumDescription(":DELAY:CYCLes")]
            E_DelayerCycles,
            [EnumDescription(":DELAY:GROups")]
            E_DelayerRang,
            [EnumDescription(":STORage:TYPE")]
            E_TimerStorage,
            [EnumDescription(":STORage:TYPE")]
            E_DelayStorage,
        }
        /// <summary>
        /// Snapshot written field by field on a pool thread by _timer_read_out_Elapsed and read on
        /// the dispatcher by UpdateView, AnimatedPlot and the tracking logic. No lock guards it, so
        /// a reader can see values from two different polls mixed together.
        /// </summary>
        private class AllStatus
        {
            /// <summary>
            /// Packed status word, read from bytes 95–98 of the reply. SyncStatus_UI decodes it:
            /// bits 0 and 1 are CC for CH1 and CH2, bits 2–3 the tracking mode, bits 4–6 the three
            /// output switches, bits 13–14 the selected channel, bits 15–16 the track switches, bit
            /// 17 remote and bit 18 the beeper.
            /// </summary>
            public uint Status;
            public double CH1_VOUT;
            public double CH1_IOUT;
            public double CH1_POUT;
            public double CH2_VOUT;
            public double CH2_IOUT;
            public double CH2_POUT;
            public double CH3_VOUT;
            public double CH3_IOUT;
            public double CH3_POUT;
            public double CH1_VSET;
            public double CH1_ISET;
            public double CH1_PSET;
            public double CH2_VSET;
            public double CH2_ISET;
            public double CH2_PSET;
            public double CH3_VSET;
            public double CH3_ISET;
            public double CH3_PSET;
            public double CH1_OVP;
            public double CH1_OCP;
            public double CH2_OVP;
            public double CH2_OCP;
            /// <summary>
            /// Derived from Status by GetTrackMode on each successful poll. Para_Ser_Mode_UIUpdate
            /// uses it to decide whether CH1 mirrors CH2.
            /// </summary>
            public TrackMode Status_Track;
        }
        /// <summary>
        /// Ties a setpoint editor to the text block that shows the device readback. ErrorSub is the
        /// largest change from the last accepted value allowed before HandleSetValue asks for
        /// confirmation, and Unit is inserted into that warning text.
        /// </summary>
        private struct UIBinding
        {
            public Xceed.Wpf.Toolkit.DoubleUpDown SetUI;
            public TextBlock UpdateUI;
            public double ErrorSub;
            public string Unit;
        }
        private PerformanceCounter _cpuPerformance = new PerformanceCounter();
        /// <summary>
        /// The nine sources hold the voltage, current and power points of CH1–CH3. menuClear_Click
        /// replaces them with new empty instances, so any graph built earlier keeps drawing the old
        /// data until ChannelPlotterRun binds new graphs.
        /// </summary>
        private ObservableDataSource<Point> _dataSource = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSource2 = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSource3 = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSourceCurrentCH1 = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSourceCurrentCH2 = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSourceCurrentCH3 = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSourcePowerCH1 = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSourcePowerCH2 = new ObservableDataSource<Point>();
        private ObservableDataSource<Point> _dataSourcePowerCH3 = new ObservableDataSource<Point>();

        /// <summary>
        /// Ticks on the UI thread once per second after Run and calls AnimatedPlot. Stopped by
        /// Clear and when the window closes.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Held so ChannelPlotterRun and menuClear_Click can remove the previous line from its
        /// plotter before adding a new one; without the removal each Run would stack another line
        /// and legend entry.
        /// </summary>
        private LineGraph _graphCH1 = new LineGraph();
        private LineGraph _graphCH2 = new LineGraph();
        private LineGraph _graphCH3 = new LineGraph();
        private LineGraph _graphCurrentCH1 = new LineGraph();
        private LineGraph _graphCurrentCH2 = new LineGraph();
        private LineGraph _graphCurrentCH3 = new LineGraph();
        private LineGraph _graphPowerCH1 = new LineGraph();
        private LineGraph _graphPowerCH2 = new LineGraph();
        private LineGraph _graphPowerCH3 = new LineGraph();
        /// <summary>
        /// The X coordinate of the next plotted point, one per plot tick. It is reset to 0 each
        /// time the plot is cleared, so a second Run goes on after the points already drawn.
        /// </summary>
        private int index = 0;

        /// <summary>
        /// The application-wide connection cast to this device's class. SetParam sends one command
        /// line, and QueryValue sends one and fills an out value or buffer, returning whether it
        /// got a reply.
        /// </summary>
        private uci_utp3305s _COM = App.SGCOM as uci_utp3305s;
        /// <summary>
        /// Remembers the last accepted value of each setpoint editor. HandleSetValue calls IsValid
        /// against it before sending, and AddKeyHistory updates it after a send, a sync or a
        /// tracking mirror.
        /// </summary>
        private HistoryRecoder<Xceed.Wpf.Toolkit.DoubleUpDown> _DictHistory = new HistoryRecoder<Xceed.Wpf.Toolkit.DoubleUpDown>(1);
        /// <summary>
        /// Built in CreateModel and keyed by each Set button. GetUIBinding and UpdateUI_Setting
        /// search it by editor instead, with a linear scan over its eight entries.
        /// </summary>
        private Dictionary<Button, UIBinding> _DictBtnDUP;
        /// <summary>
        /// Status starts at 0, so an UpdateView before the first reply shows both channels as CV,
        /// tracking as independent and every switch at the first entry of its list.
        /// </summary>
        private AllStatus _threadStatus = new AllStatus() { Status = 0 };
        /// <summary>
        /// Posts UpdateView to the dispatcher every 500 ms; stopped in local mode, during reset and
        /// on close.
        /// </summary>
        private System.Timers.Timer _timeUpdateView;
        /// <summary>
        /// Polls "SYNC?" every 500 ms on a pool thread and fills _threadStatus; it is enabled and
        /// disabled together with _timeUpdateView.
        /// </summary>
        private System.Timers.Timer _timeReadOut;
        /// <summary>
        /// One-shot timer that clears the tip text; SetTips re-arms it with the delay passed in.
        /// </summary>
        private System.Timers.Timer _timerResetTips;
        /// <summary>
        /// Placeholder shown in the four protection readback blocks until the first UpdateView
        /// writes real values over it.
        /// </summary>
        private readonly string _InvalidData = "--";
        /// <summary>
        /// Current limit that the constructor sets from the model name before CreateTimerModel
        /// copies it into every timer row; names that match no model keep 5.2.
        /// </summary>
        private double MaxCurrentVal = 5.2;
        private SettingItemViewModel _settingViewModel;
        private TimerItemViewModel _timerViewModel;
        private DelayerItemViewModel _delayerViewModel;
        private StorageItemViewModel _storageViewModel;
        /// <summary>
        /// The key menu items, which _menuMX_Click treats as a radio group by unchecking every item
        /// other than the one clicked.
        /// </summary>
        private List<MenuItem> _MX = new List<MenuItem>();
        /// <summary>
        /// The most recent storage dialog. FileLoad uses it as the owner of its wait box, and it
        /// stays null until a storage listing succeeds.
        /// </summary>
        private FileList fl = null;
        /// <summary>
        /// The order of steps matters. The tags and limits come first, then the view models are
        /// built, then the lock command is sent and the title set. Polling starts after that, and
        /// the sync thread comes last, because UpdateView and SyncDevice both write into the view
        /// models created by CreateViewModel.
        /// </summary>
        public PanelUTP3305S()
        {
            InitializeComponent();
            CurSelTabItem = TabItems.PropSetting;
            u_tabSetting.Tag = TabItems.PropSetting;
            u_tabVoltageWaveform.Tag = TabItems.VoltageWaveform;
            u_tabCurrentWaveform.Tag = TabItems.CurrentWaveform;
            u_tabPowerWaveform.Tag = TabItems.PowerWaveform;
            u_tabTimer.Tag = TabItems.Timer;
            u_tabDelayer.Tag = TabItems.Delayer;
            u_tabStorage.Tag = TabItems.Storage;
            u_selectFolderScreenShotVOL.Path = Virtual_Console.Properties.Settings.Default.P3KC_VOL_WAV_SAVE_DIR;
            u_selectFolderScreenShotCurrent.Path = Virtual_Console.Properties.Settings.Default.P3KC_CURRENT_WAV_SAVE_DIR;
            u_selectFolderScreenShotPower.Path = Virtual_Console.Properties.Settings.Default.P3KC_POWER_WAV_SAVE_DIR;
            // Model names are matched as substrings. Each OCP maximum is 1.1 times its current
            // maximum: 5.2 × 1.1 = 5.72 and 3.2 × 1.1 = 3.52. Any other name leaves the current
            // and OCP maxima as the XAML sets them.
            string name = AppSetting.DevParams.DisplayName;
            if (name.Contains("P3305S") ||
                name.Contains("P8305Z"))
            {
                u_propCH1Current.Maximum = 5.2;
                u_propCH2Current.Maximum = 5.2;
                u_propCH1OCP.Maximum = 5.72;
                u_propCH2OCP.Maximum = 5.72;
                MaxCurrentVal = 5.2;
            }
            else if (name.Contains("P8303Z") ||
                     name.Contains("P3303S"))
            {
                u_propCH1Current.Maximum = 3.2;
                u_propCH2Current.Maximum = 3.2;
                u_propCH1OCP.Maximum = 3.52;
                u_propCH2OCP.Maximum = 3.52;
                MaxCurrentVal = 3.2;
            }
            // Voltage limits do not depend on the model, and the OVP maximum follows the same 1.1
            // ratio: 32 × 1.1 = 35.2.
            u_propCH1Voltage.Maximum = 32;
            u_propCH2Voltage.Maximum = 32;
            u_propCH1OVP.Maximum = 35.2;
            u_propCH2OVP.Maximum = 35.2;
            uci.COMType type = AppSetting.DevParams.COMType;
            // Over LAN, the IP mode combo box and the address group are disabled, so the network
            // settings cannot be edited from this window.
            if (type == uci.COMType.LAN)
            {
                u_comboxIPMode.IsEnabled = false;
                u_groupIPSet.IsEnabled = false;
            }
            // CreateModel must run before any control event fires, because
            // ComboBox_SelectionChanged and Button_Click cast Tag to CommandTag. CreateViewModel
            // must run before CreateUpdateThread, because the first UpdateView calls
            // SyncStatus_UI, which writes into the setting, timer and delayer view models.
            CreateModel();
            CreateViewModel();
            SwitchControlMode();
            CreateUpdateThread();
            CreateSyncThread();
        }
        private void CreateModel()
        {
            // The two warning thresholds come from user settings. Each binding below takes the
            // voltage or current threshold that matches its unit.
            double errorThreshold_voltage = Settings.Default.P3KC_WARNING_SUB_VOL;
            double errorThreshold_current = Settings.Default.P3KC_WARNING_SUB_CURRENT;
            _DictBtnDUP = new Dictionary<Button, UIBinding>()
            {
                {u_btnVSET1,new UIBinding(){SetUI=u_propCH1Voltage,UpdateUI=u_tbCH1Voltage,ErrorSub=errorThreshold_voltage,Unit="V"}},
                {u_btnISET1,new UIBinding(){SetUI=u_propCH1Current,UpdateUI=u_tbCH1Current,ErrorSub=errorThreshold_current,Unit="A"}},
                {u_btnOVP1, new UIBinding(){SetUI=u_propCH1OVP,UpdateUI=u_tbCH1OVP,ErrorSub=errorThreshold_voltage,Unit="V"}},
                {u_btnOCP1, new UIBinding(){SetUI=u_propCH1OCP,UpdateUI=u_tbCH1OCP,ErrorSub=errorThreshold_current,Unit="A"}},
                {u_btnVSET2,new UIBinding(){SetUI=u_propCH2Voltage,UpdateUI=u_tbCH2Voltage,ErrorSub=errorThreshold_voltage,Unit="V"}},
                {u_btnISET2,new UIBinding(){SetUI=u_propCH2Current,UpdateUI=u_tbCH2Current,ErrorSub=errorThreshold_current,Unit="A"}},
                {u_btnOVP2, new UIBinding(){SetUI=u_propCH2OVP,UpdateUI=u_tbCH2OVP,ErrorSub=errorThreshold_voltage,Unit="V"}},
                {u_btnOCP2, new UIBinding(){SetUI=u_propCH2OCP,UpdateUI=u_tbCH2OCP,ErrorSub=errorThreshold_current,Unit="A"}},
            };
            // Tags link combo boxes and buttons to their commands. ComboBox_SelectionChanged and
            // Button_Click return early for controls whose Tag is null.
            u_comboxCH1SW.Tag = CommandTag.E_CH1SW;
            u_comboxCH1TrackSW.Tag = CommandTag.E_CH1TrackSW;
            u_comboxCH2SW.Tag = CommandTag.E_CH2SW;
            u_comboxCH2TrackSW.Tag = CommandTag.E_CH2TrackSW;
            u_comboxCH3SW.Tag = CommandTag.E_CH3SW;
            u_comboxCH3VOUT.Tag = CommandTag.E_CH3VOUT;
            u_comboxAutoLock.Tag = CommandTag.E_AutoLock;
            u_comboxOTP.Tag = CommandTag.E_OTP;
            u_comboxLanguage.Tag = CommandTag.E_Language;
            u_comboxBrightness.Tag = CommandTag.E_Brightness;
            u_comboxIPMode.Tag = CommandTag.E_IPMode;
            u_comboxTimerCHSelect.Tag = CommandTag.E_TIMERCHSEL;
            u_comboxTimerEndState.Tag = CommandTag.E_TIMERENDSTATE;
            u_comboxTimerSW.Tag = CommandTag.E_TIMERSW;
            u_comboxDelayerCHSelect.Tag = CommandTag.E_DELAYERCHSEL;
            u_comboxDelayerSW.Tag = CommandTag.E_DELAYERSW;
            u_comboxDelayerEndState.Tag = CommandTag.E_DELAYERENDSTATE;
            u_comboxDelayerStopWhen.Tag = CommandTag.E_DELAYERSTOPWHEN;
            u_btnIP.Tag = CommandTag.E_IP;
            u_btnSubNetMask.Tag = CommandTag.E_SubMask;
            u_btnGateWay.Tag = CommandTag.E_GateWay;
            u_btnTimerAllSET.Tag = CommandTag.E_TimerGroups;
            u_btnTimerCycles.Tag = CommandTag.E_TimerCycles;
            u_btnTimerRang.Tag = CommandTag.E_TimerRang;
            u_btnDelayerAllSET.Tag = CommandTag.E_DelayerGroups;
            u_btnDelayerCycles.Tag = CommandTag.E_DelayerCycles;
            u_btnDelayerRang.Tag = CommandTag.E_DelayerRang;
            u_btnTimerStorage.Tag = CommandTag.E_TimerStorage;
            u_btnDelayerStorage.Tag = CommandTag.E_DelayStorage;
            // Registers each setpoint editor with the history so that IsValid and AddKeyHistory
            // have an entry for it; SyncDevice later seeds these entries with device values.
            _DictHistory.AddKey(u_propCH1Voltage);
            _DictHistory.AddKey(u_propCH1Current);
            _DictHistory.AddKey(u_propCH1OVP);
            _DictHistory.AddKey(u_propCH1OCP);
            _DictHistory.AddKey(u_propCH2Voltage);
            _DictHistory.AddKey(u_propCH2Current);
            _DictHistory.AddKey(u_propCH2OVP);
            _DictHistory.AddKey(u_propCH2OCP);
            // The protection readback blocks get the placeholder text until real values arrive.
            u_tbCH1OVP.Text = _InvalidData;
            u_tbCH1OCP.Text = _InvalidData;
            u_tbCH2OVP.Text = _InvalidData;
            u_tbCH2OCP.Text = _InvalidData;
        }
        private void CreateViewModel()
        {
            // Order does not matter among these four, but all of them must finish before
            // SyncDevice or SyncStatus_UI runs.
            CreateSettingModel();
            CreateTimerModel();
            CreateDelayerModel();
            CreateStorageModel();
        }
        private void CreateSettingModel()
        {
            // The IP, mask and gateway sub-models are handed to their own panels as DataContext,
            // while the whole setting model backs the setting tab.
            _settingViewModel = new SettingItemViewModel();
            IP.DataContext = _settingViewModel.IP;
            SubNetMask.DataContext = _settingViewModel.SubNetMask;
            GateWay.DataContext = _settingViewModel.GateWay;
            u_tabSetting.DataContext = _settingViewModel;
        }
        /// <summary>
        /// _index is the 1-based row number supplied by the row's command, so row 3 reads
        /// _timerdata[2]. The voltage is first snapped for CH3, then fields are written with up to
        /// three decimals and the time rounded to a whole number. For example, 3.3 V, 1.25 A and
        /// 10.4 s on row 3 give ":TIMEr:PARAmeter 3,3.3,1.25,10".
        /// </summary>
        public void TimerParamSet(int _index)
        {
            int index_model_cal = _index - 1;
            string cmd = string.Empty;
            HandleCH3TimerVoltage(_timerViewModel._timerdata[index_model_cal]);
            cmd = string.Format(":TIMEr:PARAmeter {0},{1:0.###},{2:0.###},{3:0}\r\n", 
                            _index,
                            _timerViewModel._timerdata[index_model_cal].Voltage,
                            _timerViewModel._timerdata[index_model_cal].Current,
                            _timerViewModel._timerdata[index_model_cal].Time);
            _COM.SetParam(cmd);
        }
        /// <summary>
        /// Binds the timer grid and gives each row its current limit from MaxCurrentVal, so the
        /// constructor must set MaxCurrentVal before this runs. Each row's command calls
        /// TimerParamSet with that row's number.
        /// </summary>
        private void CreateTimerModel()
        {
            _timerViewModel = new TimerItemViewModel();
            u_tabTimer.DataContext = _timerViewModel;
            u_dgTimer.DataContext = _timerViewModel._timerdata;
            u_dgTimer.LoadingRow += dgTimer_LoadingRow;
            u_dgTimer.ItemsSource = _timerViewModel._timerdata;
            foreach (var item in _timerViewModel._timerdata)
            {
                item.MaxCurrent = MaxCurrentVal;
                item.ExecuteComand = new RelayCommandT<int>(TimerParamSet);
            }
        }
        /// <summary>
        /// Also uses a 1-based row number. The time is rounded to a whole number and the last field
        /// is the Code of the row's selected output, so row 2 with Time 7.6 sends ":DELAY:PARAmeter
        /// 2,8,&lt;code&gt;".
        /// </summary>
        public void DelayerParamSet(int _index)
        {
            int index_model_cal = _index - 1;
            string cmd = string.Empty;
            cmd = string.Format(":DELAY:PARAmeter {0},{1:0},{2}\r\n",
                            _index,
                            _delayerViewModel._delayerdata[index_model_cal].Time,
                            _delayerViewModel._delayerdata[index_model_cal].OutputSel.Code);
            _COM.SetParam(cmd);
        }
        /// <summary>
        /// Reuses dgTimer_LoadingRow so the delayer rows get 1-based headers too.
        /// </summary>
        private void CreateDelayerModel()
        {
            _delayerViewModel = new DelayerItemViewModel();
            u_tabDelayer.DataContext = _delayerViewModel;
            u_dgDelyer.DataContext = _delayerViewModel._delayerdata;
            u_dgDelyer.LoadingRow += dgTimer_LoadingRow;
            u_dgDelyer.ItemsSource = _delayerViewModel._delayerdata;
            foreach (var item in _delayerViewModel._delayerdata)
            {
                item.ExecuteComand = new RelayCommandT<int>(DelayerParamSet);
            }
        }
        /// <summary>
        /// Decodes the row's info word into the device's file and folder numbers, shows the old and
        /// new names, and on OK sends the rename. The same decoding is repeated in FileSave and
        /// FileLoad.
        /// </summary>
        public void FileRename(uint _info)
        {
            uint index_file = 0;
            uint index_folder = 0;
            uint m_channel = 0;
            uint m_fileType = 0;
            uint m_index;
            // Bits 9–10 hold the channel (1–3 as set by SyncFileList), bit 8 the type (0 timer, 1
            // delayer), and the low byte the 1-based row position.
            m_channel = ((_info >> 9) & 3);
            m_fileType = ((_info >> 8) & 1);
            m_index = (_info & 0xff); 
            // Timer files. CH3 uses the row number directly in folder 3. Other channels fill
            // folders of five: row 7 gives 7 % 5 = 2 and 7 / 5 + 1 = 2, so file 2 in folder 2.
            if (m_fileType == 0)
            {
                if (m_channel == 3)
                {
                    index_file = m_index;
                    index_folder = 3;
                }
                else
                {
                    // An exact multiple of five is the last file of the previous folder: row 10
                    // gives file 5, folder 2, not file 0, folder 3.
                    if (m_index % 5 == 0)
                    {
                        index_file = 5;
                        index_folder = m_index / 5;
                    }
                    else
                    {
                        index_file = m_index % 5;
                        index_folder = m_index / 5 + 1;
                    }
                }
            }
            else
            {
                // Delayer files. Rows 1–7 fill folders of four: row 6 gives file 2, folder 2, and
                // row 4 gives file 4, folder 1. Rows 8 and above go to folder 3.
                if (m_index < 8)
                {
                    if (m_index % 4 == 0)
                    {
                        index_file = 4;
                        index_folder = m_index / 4;
                    }
                    else
                    {
                        index_file = m_index % 4;
                        index_folder = m_index / 4 + 1;
                    }
                }
                else
                {
                    // Row 8 gives 8 % 8 + 1 = 1 and row 9 gives 2, each in folder 3.
                    index_file = m_index % 8 + 1;
                    index_folder = 3;
                }
            }
            // A low byte of 0 has no row, so nothing is shown or sent.
            if(m_index > 0)
            {
                string strTips = string.Format("{0} [{1}]-->[{2}]", 
                                                Properties.Resources.TIPS_FILERENAME, 
                                                _storageViewModel._storagedata[(int)m_index - 1].History_FileName + _storageViewModel._storagedata[(int)m_index - 1].FileSuffix,
                                                _storageViewModel._storagedata[(int)m_index - 1].FileName + _storageViewModel._storagedata[(int)m_index - 1].FileSuffix);
                // The prompt shows the name last confirmed on the device, then the edited name,
                // each with its suffix.
                MessageBoxResult mbresult = MessageBox.Show(strTips, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (mbresult == MessageBoxResult.OK)
                {
                    // On OK the device name is changed and the edit becomes the new confirmed
                    // name. On Cancel the row's name reverts to the last confirmed one.
                    _COM.SetParam(string.Format(":STORage:REName {0},{1},{2}\r\n", index_file, index_folder, _storageViewModel._storagedata[(int)m_index - 1].FileName));
                    _storageViewModel._storagedata[(int)m_index - 1].History_FileName = _storageViewModel._storagedata[(int)m_index - 1].FileName;
                }
                else
                {
                    _storageViewModel._storagedata[(int)m_index - 1].FileName = _storageViewModel._storagedata[(int)m_index - 1].History_FileName;
                }
            }
        }
        /// <summary>
        /// Uses the same decoding as FileRename. On OK it renames first, then selects the location
        /// and saves, so the saved file carries the edited name. Cancel leaves the edited name in
        /// the row.
        /// </summary>
        public void FileSave(uint _info)
        {
            uint index_file = 0;
            uint index_folder = 0;
            uint m_channel = 0;
            uint m_fileType = 0;
            uint m_index;
            m_channel = ((_info >> 9) & 3);
            m_fileType = ((_info >> 8) & 1);
            m_index = (_info & 0xff);
            if (m_fileType == 0)
            {
                if (m_channel == 3)
                {
                    index_file = m_index;
                    index_folder = 3;
                }
                else
                {
                    if (m_index % 5 == 0)
                    {
                        index_file = 5;
                        index_folder = m_index / 5;
                    }
                    else
                    {
                        index_file = m_index % 5;
                        index_folder = m_index / 5 + 1;
                    }
                }
            }
            else
            {
                if (m_index < 8)
                {
                    if (m_index % 4 == 0)
                    {
                        index_file = 4;
                        index_folder = m_index / 4;
                    }
                    else
                    {
                        index_file = m_index % 4;
                        index_folder = m_index / 4 + 1;
                    }
                }
                else
                {
                    index_file = m_index % 8 + 1;
                    index_folder = 3;
                }
            }
            if(m_index > 0)
            {
                string strTips = string.Format(Properties.Resources.TIPS_FILESAVE, index_file, index_folder, _storageViewModel._storagedata[(int)m_index - 1].FileName + _storageViewModel._storagedata[(int)m_index - 1].FileSuffix);
                MessageBoxResult mbresult = MessageBox.Show(strTips, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (mbresult == MessageBoxResult.OK)
                {
                    // The order is rename, then ":STORage:LOCation", then ":STORage:SAVE"; the
                    // location must be set before the save command.
                    _COM.SetParam(string.Format(":STORage:REName {0},{1},{2}\r\n", index_file, index_folder, _storageViewModel._storagedata[(int)m_index - 1].FileName));
                    _storageViewModel._storagedata[(int)m_index - 1].History_FileName = _storageViewModel._storagedata[(int)m_index - 1].FileName;
                    _COM.SetParam(string.Format(":STORage:LOCation {0},{1}\r\n", index_file, index_folder));
                    _COM.SetParam(":STORage:SAVE\r\n");
                }
            }
        }
        /// <summary>
        /// Uses the same decoding as FileRename. On OK it selects the location and loads the file.
        /// It then re-reads the timer or delayer table, chosen by the type bit, so the grid shows
        /// the loaded parameters.
        /// </summary>
        public void FileLoad(uint _info)
        {
            uint index_file = 0;
            uint index_folder = 0;
            uint m_channel = 0;
            uint m_fileType = 0;
            uint m_index;
            m_channel = ((_info >> 9) & 3);
            m_fileType = ((_info >> 8) & 1);
            m_index = (_info & 0xff);
            if (m_fileType == 0)
            {
                if (m_channel == 3)
                {
                    index_file = m_index;
                    index_folder = 3;
                }
                else
                {
                    if (m_index % 5 == 0)
                    {
                        index_file = 5;
                        index_folder = m_index / 5;
                    }
                    else
                    {
                        index_file = m_index % 5;
                        index_folder = m_index / 5 + 1;
                    }
                }
            }
            else
            {
                if (m_index < 8)
                {
                    if (m_index % 4 == 0)
                    {
                        index_file = 4;
                        index_folder = m_index / 4;
                    }
                    else
                    {
                        index_file = m_index % 4;
                        index_folder = m_index / 4 + 1;
                    }
                }
                else
                {
                    index_file = m_index % 8 + 1;
                    index_folder = 3;
                }
            }
            if(m_index > 0)
            {
                string strTips = string.Format(Properties.Resources.TIPS_FILELOAD, index_file, index_folder, _storageViewModel._storagedata[(int)m_index - 1].FileName + _storageViewModel._storagedata[(int)m_index - 1].FileSuffix);
                MessageBoxResult mbresult = MessageBox.Show(strTips, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (mbresult == MessageBoxResult.OK)
                {
                    _COM.SetParam(string.Format(":STORage:LOCation {0},{1}\r\n", index_file, index_folder));
                    _COM.SetParam(":STORage:LOAD\r\n");
                    // The type bit picks the table to refresh. The wait box is owned by the
                    // storage dialog and waits one second before querying.
                    switch(m_fileType)
                    {
                        case 0:
                            WaitBox.Show(fl, () =>
                            {
                                Thread.Sleep(1000);
                                SyncTimer();
                            }, Properties.Resources.P_TIPS_SYNCING);
                            break;
                        case 1:
                            WaitBox.Show(fl, () =>
                            {
                                Thread.Sleep(1000);
                                SyncDelayer();
                            }, Properties.Resources.P_TIPS_SYNCING);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the timer and delayer grids, the storage rows are created later, by
        /// HandleCommand, when a storage list is fetched.
        /// </summary>
        private void CreateStorageModel()
        {
            _storageViewModel = new StorageItemViewModel();
            u_tabStorage.DataContext = _storageViewModel;
            u_dgStorage.DataContext = _storageViewModel._storagedata;
            u_dgStorage.ItemsSource = _storageViewModel._storagedata;
            u_dgStorage.LoadingRow += dgTimer_LoadingRow;
        }
        /// <summary>
        /// Queues a full sync on the dispatcher inside a wait box and reports a failed sync in a
        /// message box. BeginInvoke returns at once, so the startup thread only posts work and
        /// ends. When u_Rst_Click calls this, its own code after the call runs before the sync
        /// does.
        /// </summary>
        private void SyncHandle()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                WaitBox.Show(this, () =>
                {
                    if (!SyncDevice())
                    {
                        MessageBox.Show(Properties.Resources.P_TIPS_SYNC_FAIL);
                    }
                }, Properties.Resources.P_TIPS_SYNCING);
            }));
        }
        /// <summary>
        /// The thread does nothing but post SyncHandle's work to the dispatcher, where the sync
        /// itself runs.
        /// </summary>
        private void CreateSyncThread()
        {
            System.Threading.Thread thread = new System.Threading.Thread(SyncHandle);
            thread.Start();
        }
        /// <summary>
        /// Both 500 ms timers repeat, and their Elapsed handlers run on pool threads, which is why
        /// the view update is posted to the dispatcher. The tips timer fires once and stays off
        /// until SetTips arms it.
        /// </summary>
        private void CreateUpdateThread()
        {
            _timeReadOut = new System.Timers.Timer(500);
            _timeReadOut.AutoReset = true;
            _timeReadOut.Elapsed += new System.Timers.ElapsedEventHandler(_timer_read_out_Elapsed);
            _timeReadOut.Enabled = true;
            _timeUpdateView = new System.Timers.Timer(500);
            _timeUpdateView.AutoReset = true;
            _timeUpdateView.Elapsed += new System.Timers.ElapsedEventHandler(timer_update_view_Elapsed);
            _timeUpdateView.Enabled = true;
            _timerResetTips = new System.Timers.Timer(2000);
            _timerResetTips.AutoReset = false;
            _timerResetTips.Elapsed += new System.Timers.ElapsedEventHandler(_timer_reset_tips_Elapsed);
            _timerResetTips.Enabled = false;
        }
        /// <summary>
        /// Elapsed runs on a pool thread, so clearing the tip is posted to the text block's
        /// dispatcher.
        /// </summary>
        void _timer_reset_tips_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            u_tbTips.Dispatcher.BeginInvoke(new Action(OnUpdateTips));
        }
        void OnUpdateTips()
        {
            u_tbTips.Text = "";
        }
        /// <summary>
        /// Reads a 99-byte reply into _threadStatus. There are 22 floats at 4-byte steps from
        /// offset 0 to 84, then the status word at offset 95. Offsets 0–32 are the output voltage,
        /// current and power of each channel, 36–68 the set values, and 72–84 OVP and OCP for CH1
        /// and CH2. On a failed query the previous values stay.
        /// </summary>
        void _timer_read_out_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            byte[] outAry = new byte[99];
            bool b = _COM.QueryValue("SYNC?\r\n", 500, outAry);
            if (b)
            {
                _threadStatus.CH1_VOUT = BitConverter.ToSingle(outAry, 0);
                _threadStatus.CH1_IOUT = BitConverter.ToSingle(outAry, 4);
                _threadStatus.CH1_POUT = BitConverter.ToSingle(outAry, 8);
                _threadStatus.CH2_VOUT = BitConverter.ToSingle(outAry, 12);
                _threadStatus.CH2_IOUT = BitConverter.ToSingle(outAry, 16);
                _threadStatus.CH2_POUT = BitConverter.ToSingle(outAry, 20);
                _threadStatus.CH3_VOUT = BitConverter.ToSingle(outAry, 24);
                _threadStatus.CH3_IOUT = BitConverter.ToSingle(outAry, 28);
                _threadStatus.CH3_POUT = BitConverter.ToSingle(outAry, 32);
                _threadStatus.CH1_VSET = BitConverter.ToSingle(outAry, 36);
                _threadStatus.CH1_ISET = BitConverter.ToSingle(outAry, 40);
                _threadStatus.CH1_PSET = BitConverter.ToSingle(outAry, 44);
                _threadStatus.CH2_VSET = BitConverter.ToSingle(outAry, 48);
                _threadStatus.CH2_ISET = BitConverter.ToSingle(outAry, 52);
                _threadStatus.CH2_PSET = BitConverter.ToSingle(outAry, 56);
                _threadStatus.CH3_VSET = BitConverter.ToSingle(outAry, 60);
                _threadStatus.CH3_ISET = BitConverter.ToSingle(outAry, 64);
                _threadStatus.CH3_PSET = BitConverter.ToSingle(outAry, 68);
                _threadStatus.CH1_OVP = BitConverter.ToSingle(outAry, 72);
                _threadStatus.CH1_OCP = BitConverter.ToSingle(outAry, 76);
                _threadStatus.CH2_OVP = BitConverter.ToSingle(outAry, 80);
                _threadStatus.CH2_OCP = BitConverter.ToSingle(outAry, 84);
                // The status word takes the last four bytes, 95–98; bytes 88–94 are not read.
                _threadStatus.Status = BitConverter.ToUInt32(outAry, 95);
                _threadStatus.Status_Track = GetTrackMode(_threadStatus.Status);
            }
        }
        /// <summary>
        /// Takes bits 2–3 of the status word. For example, 0x8 gives 2 (Serial), 0xC gives 3
        /// (Parallel), and 0x0 or 0x4 gives Independent.
        /// </summary>
        private TrackMode GetTrackMode(uint status)
        {
            uint m_tracking_status = (status >> 2) & 0x03;
            switch (m_tracking_status)
            {
                case 2:
                    {
                        return TrackMode.Serial;
                    }
                case 3:
                    {
                        return TrackMode.Parallel;
                    }
                case 1:
                default:
                    {
                        return TrackMode.Independent;
                    }
            }
        }
        /// <summary>
        /// Takes bits 13–14 of the status word. For example, 0x2000 gives 1, which is CH2; code 3
        /// falls back to CH1.
        /// </summary>
        private CHSelect GetCHSelect(uint status)
        {
            uint m_instrument_status = (status >> 13) & 0x03;
            switch (m_instrument_status)
            {
                case 0:
                    {
                        return CHSelect.CH1;
                    }
                case 1:
                    {
                        return CHSelect.CH2;
                    }
                case 2:
                    {
                        return CHSelect.CH3;
                    }
                default:
                    {
                        return CHSelect.CH1;
                    }
            }
        }
        private delegate void Thread_UpdateView();
        /// <summary>
        /// Runs on a pool thread and posts UpdateView at Render priority without waiting. If the UI
        /// is busy, several updates can queue up.
        /// </summary>
        void timer_update_view_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Thread_UpdateView(UpdateView), DispatcherPriority.Render, null);
        }
        /// <summary>
        /// Applies the status bits first, then writes 22 values with three decimals: outputs and
        /// set values for all three channels, plus OVP and OCP for CH1 and CH2. It overwrites the
        /// readback blocks that HandleSetValue also writes, so a mismatch lasts at most one tick.
        /// </summary>
        void UpdateView()
        {
            SyncStatus_UI(_threadStatus.Status);
            u_tbCH1VOut.Text = string.Format("{0:f3}", _threadStatus.CH1_VOUT);
            u_tbCH1IOut.Text = string.Format("{0:f3}", _threadStatus.CH1_IOUT);

            u_tbCH1POut.Text = string.Format("{0:f3}", _threadStatus.CH1_POUT);
            u_tbCH2VOut.Text = string.Format("{0:f3}", _threadStatus.CH2_VOUT);
            u_tbCH2IOut.Text = string.Format("{0:f3}", _threadStatus.CH2_IOUT);
            u_tbCH2POut.Text = string.Format("{0:f3}", _threadStatus.CH2_POUT);
            u_tbCH3VOut.Text = string.Format("{0:f3}", _threadStatus.CH3_VOUT);
            u_tbCH3IOut.Text = string.Format("{0:f3}", _threadStatus.CH3_IOUT);
            u_tbCH3POut.Text = string.Format("{0:f3}", _threadStatus.CH3_POUT);
            u_tbCH1Voltage.Text = string.Format("{0:f3}", _threadStatus.CH1_VSET);
            u_tbCH1Current.Text = string.Format("{0:f3}", _threadStatus.CH1_ISET);
            u_tbCH1Power.Text = string.Format("{0:f3}", _threadStatus.CH1_PSET);
            u_tbCH2Voltage.Text = string.Format("{0:f3}", _threadStatus.CH2_VSET);
            u_tbCH2Current.Text = string.Format("{0:f3}", _threadStatus.CH2_ISET);
            u_tbCH2Power.Text = string.Format("{0:f3}", _threadStatus.CH2_PSET);
            u_tbCH3Voltage.Text = string.Format("{0:f3}", _threadStatus.CH3_VSET);
            u_tbCH3Current.Text = string.Format("{0:f3}", _threadStatus.CH3_ISET);
            u_tbCH3Power.Text = string.Format("{0:f3}", _threadStatus.CH3_PSET);
            u_tbCH1OVP.Text = string.Format("{0:f3}", _threadStatus.CH1_OVP);
            u_tbCH1OCP.Text = string.Format("{0:f3}", _threadStatus.CH1_OCP);
            u_tbCH2OVP.Text = string.Format("{0:f3}", _threadStatus.CH2_OVP);
            u_tbCH2OCP.Text = string.Format("{0:f3}", _threadStatus.CH2_OCP);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        protected override void OnClosed(EventArgs e)
        {
            // The polling and plot timers stop, then the front panel is unlocked. The command is
            // sent twice in a row.
            _timeReadOut.Stop();
            _timeUpdateView.Stop();
            _timer.Stop();
            _COM.SetParam(string.Format(":SYSTem:LOCK OFF\r\n"));
            _COM.SetParam(string.Format(":SYSTem:LOCK OFF\r\n"));
            base.OnClosed(e);
        }
        /// <summary>
        /// Renumbers the timer grid's row headers 1..n. ContainerFromIndex returns null for rows
        /// that are not realized, so only visible rows change, and any exception is ignored.
        /// </summary>
        void dgTimer_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (u_dgTimer.Items != null)
            {
                for (int i = 0; i < u_dgTimer.Items.Count; i++)
                {
                    try
                    {
                        DataGridRow row = u_dgTimer.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                        if (row != null)
                        {
                            row.Header = (i + 1).ToString();
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Gives a row added in the grid default values of 3 V, 1 A and a time of 10.
        /// </summary>
        void dgTimer_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            TimerItemViewModel.TimerData td = e.NewItem as TimerItemViewModel.TimerData;
            td.Voltage = 3;
            td.Current = 1;
            td.Time = 10;
        }
        /// <summary>
        /// Reuses the loading handler for the row being unloaded, then renumbers every realized row
        /// of the timer grid so the headers stay in sequence after rows go away.
        /// </summary>
        void dgTimer_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            dgTimer_LoadingRow(sender, e);
            if (u_dgTimer.Items != null)
            {
                for (int i = 0; i < u_dgTimer.Items.Count; i++)
                {
                    try
                    {
                        DataGridRow row = u_dgTimer.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                        if (row != null)
                        {
                            row.Header = (i + 1).ToString();
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Shared by the timer, delayer and storage grids: each header is the row's 1-based
        /// position.
        /// </summary>
        void dgTimer_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = (e.Row.GetIndex() + 1);
        }
        /// <summary>
        /// Called once per tick. Each of the nine series gets a point at X = index, built from the
        /// current snapshot's voltage, current and power for each channel. AppendAsync adds the
        /// points through the window's dispatcher, and index then moves on by one, so the fifth
        /// tick after a clear plots at X = 4.
        /// </summary>
        void AnimatedPlot(object sender, EventArgs e)
        {
            _cpuPerformance.CategoryName = "Processor";
            _cpuPerformance.CounterName = "% Processor Time";
            _cpuPerformance.InstanceName = "_Total";

            
            double X = index;
            double Y1 = 0;
            double Y2 = 0;
            double Y3 = 0;
            Y1 = _threadStatus.CH1_VOUT;
            Y2 = _threadStatus.CH2_VOUT;
            Y3 = _threadStatus.CH3_VOUT;

            var Point1 = new Point(X, Y1);
            var Point2 = new Point(X, Y2);
            var Point3 = new Point(X, Y3);

            _dataSource.AppendAsync(this.Dispatcher, Point1);
            _dataSource2.AppendAsync(this.Dispatcher, Point2);
            _dataSource3.AppendAsync(this.Dispatcher, Point3);

            Y1 = _threadStatus.CH1_IOUT;
            Y2 = _threadStatus.CH2_IOUT;
            Y3 = _threadStatus.CH3_IOUT;

            var PointCurrentCH1 = new Point(X, Y1);
            var PointCurrentCH2 = new Point(X, Y2);
            var PointCurrentCH3 = new Point(X, Y3);

            _dataSourceCurrentCH1.AppendAsync(this.Dispatcher, PointCurrentCH1);
            _dataSourceCurrentCH2.AppendAsync(this.Dispatcher, PointCurrentCH2);
            _dataSourceCurrentCH3.AppendAsync(this.Dispatcher, PointCurrentCH3);

            Y1 = _threadStatus.CH1_POUT;
            Y2 = _threadStatus.CH2_POUT;
            Y3 = _threadStatus.CH3_POUT;

            var PointPowerCH1 = new Point(X, Y1);
            var PointPowerCH2 = new Point(X, Y2);
            var PointPowerCH3 = new Point(X, Y3);

            _dataSourcePowerCH1.AppendAsync(this.Dispatcher, PointPowerCH1);
            _dataSourcePowerCH2.AppendAsync(this.Dispatcher, PointPowerCH2);
            _dataSourcePowerCH3.AppendAsync(this.Dispatcher, PointPowerCH3);
            index++;
        }
        /// <summary>
        /// Removes any lines from a previous Run and binds new ones to the current sources; CH1,
        /// CH2 and CH3 use the same three colours on every plotter. The tick handler is detached
        /// before being attached, so pressing Run twice still adds one point per second rather than
        /// two.
        /// </summary>
        private void ChannelPlotterRun(ChartPlotter sender)
        {
            u_plotterHistory.Children.Remove(_graphCH1);
            u_plotterHistory.Children.Remove(_graphCH2);
            u_plotterHistory.Children.Remove(_graphCH3);
            _graphCH1 = u_plotterHistory.AddLineGraph(_dataSource, Colors.BlueViolet, 2, "CH1");
            _graphCH2 = u_plotterHistory.AddLineGraph(_dataSource2, Colors.GreenYellow, 2, "CH2");
            _graphCH3 = u_plotterHistory.AddLineGraph(_dataSource3, Colors.DarkBlue, 2, "CH3");

            u_plotterCurrent.Children.Remove(_graphCurrentCH1);
            u_plotterCurrent.Children.Remove(_graphCurrentCH2);
            u_plotterCurrent.Children.Remove(_graphCurrentCH3);
            _graphCurrentCH1 = u_plotterCurrent.AddLineGraph(_dataSourceCurrentCH1, Colors.BlueViolet, 2, "CH1");
            _graphCurrentCH2 = u_plotterCurrent.AddLineGraph(_dataSourceCurrentCH2, Colors.GreenYellow, 2, "CH2");
            _graphCurrentCH3 = u_plotterCurrent.AddLineGraph(_dataSourceCurrentCH3, Colors.DarkBlue, 2, "CH3");

            u_plotterPower.Children.Remove(_graphPowerCH1);
            u_plotterPower.Children.Remove(_graphPowerCH2);
            u_plotterPower.Children.Remove(_graphPowerCH3);
            _graphPowerCH1 = u_plotterPower.AddLineGraph(_dataSourcePowerCH1, Colors.BlueViolet, 2, "CH1");
            _graphPowerCH2 = u_plotterPower.AddLineGraph(_dataSourcePowerCH2, Colors.GreenYellow, 2, "CH2");
            _graphPowerCH3 = u_plotterPower.AddLineGraph(_dataSourcePowerCH3, Colors.DarkBlue, 2, "CH3");
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick -= AnimatedPlot;
            _timer.Tick += AnimatedPlot;
            _timer.IsEnabled = true;
            // Rescales all three plotters once to fit their current data.
            u_plotterHistory.Viewport.FitToView();
            u_plotterCurrent.Viewport.FitToView();
            u_plotterPower.Viewport.FitToView();
        }
        /// <summary>
        /// Only acts on a waveform tab; any other selected tab is ignored.
        /// </summary>
        private void menuFitToView_Click(object sender, RoutedEventArgs e)
        {
            switch(CurSelTabItem)
            {
                case TabItems.VoltageWaveform:
                    u_plotterHistory.Viewport.FitToView();
                    break;
                case TabItems.CurrentWaveform:
                    u_plotterCurrent.Viewport.FitToView();
                    break;
                case TabItems.PowerWaveform:
                    u_plotterPower.Viewport.FitToView();
                    break;
                default:
                    break;
            }
        }
        private void menuCopyScreenshot_Click(object sender, RoutedEventArgs e)
        {
            switch(CurSelTabItem)
            {
                case TabItems.VoltageWaveform:
                    u_plotterHistory.CopyScreenshotToClipboard();
                    break;
                case TabItems.CurrentWaveform:
                    u_plotterCurrent.CopyScreenshotToClipboard();
                    break;
                case TabItems.PowerWaveform:
                    u_plotterPower.CopyScreenshotToClipboard();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Needs a folder chosen on the current waveform tab; otherwise it shows a three-second tip
        /// and returns. The file path comes from AppSetting with a _V, _A or _W suffix, and the
        /// folder is saved to settings only after the screenshot is written.
        /// </summary>
        private void menuSaveScreenshot_Click(object sender, RoutedEventArgs e)
        {
            switch (CurSelTabItem)
            {
                case TabItems.VoltageWaveform:
                    {
                        if (string.IsNullOrEmpty(u_selectFolderScreenShotVOL.Path))
                        {
                            SetTips("请先选择存储路径！", 3000, true);
                            return;
                        }
                        string ScreenShotFile = AppSetting.GetScreenshotFilePath(u_selectFolderScreenShotVOL.Path, "_V.png");
                        u_plotterHistory.SaveScreenshot(ScreenShotFile);
                        Virtual_Console.Properties.Settings.Default.P3KC_VOL_WAV_SAVE_DIR = u_selectFolderScreenShotVOL.Path;
                        Virtual_Console.Properties.Settings.Default.Save();
                        break;
                    }
                case TabItems.CurrentWaveform:
                    {
                        if (string.IsNullOrEmpty(u_selectFolderScreenShotCurrent.Path))
                        {
                            SetTips("请先选择存储路径！", 3000, true);
                            return;
                        }
                        string ScreenShotFile = AppSetting.GetScreenshotFilePath(u_selectFolderScreenShotCurrent.Path, "_A.png");
                        u_plotterCurrent.SaveScreenshot(ScreenShotFile);
                        Virtual_Console.Properties.Settings.Default.P3KC_CURRENT_WAV_SAVE_DIR = u_selectFolderScreenShotCurrent.Path;
                        Virtual_Console.Properties.Settings.Default.Save();
                        break;
                    }
                case TabItems.PowerWaveform:
                    {
                        if (string.IsNullOrEmpty(u_selectFolderScreenShotPower.Path))
                        {
                            SetTips("请先选择存储路径！", 3000, true);
                            return;
                        }
                        string ScreenShotFile = AppSetting.GetScreenshotFilePath(u_selectFolderScreenShotPower.Path, "_W.png");
                        u_plotterPower.SaveScreenshot(ScreenShotFile);
                        Virtual_Console.Properties.Settings.Default.P3KC_POWER_WAV_SAVE_DIR = u_selectFolderScreenShotPower.Path;
                        Virtual_Console.Properties.Settings.Default.Save();
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Stops the tick and replaces the data sources with empty ones, starting X at 0 again. The
        /// old graphs are removed, so Run must be pressed to bind new graphs to the new sources.
        /// </summary>
        private void menuClear_Click(object sender, RoutedEventArgs e)
        {
            _timer.Stop();
            index = 0;
            u_plotterHistory.Children.Remove(_graphCH1);
            u_plotterHistory.Children.Remove(_graphCH2);
            u_plotterHistory.Children.Remove(_graphCH3);
            _dataSource = new ObservableDataSource<Point>();
            _dataSource2 = new ObservableDataSource<Point>();
            _dataSource3 = new ObservableDataSource<Point>();
            u_plotterCurrent.Children.Remove(_graphCurrentCH1);
            u_plotterCurrent.Children.Remove(_graphCurrentCH2);
            u_plotterCurrent.Children.Remove(_graphCurrentCH3);
            _dataSourceCurrentCH1 = new ObservableDataSource<Point>();
            _dataSourceCurrentCH2 = new ObservableDataSource<Point>();
            _dataSourceCurrentCH3 = new ObservableDataSource<Point>();
            u_plotterPower.Children.Remove(_graphPowerCH1);
            u_plotterPower.Children.Remove(_graphPowerCH2);
            u_plotterPower.Children.Remove(_graphPowerCH3);
            _dataSourcePowerCH1 = new ObservableDataSource<Point>();
            _dataSourcePowerCH2 = new ObservableDataSource<Point>();
            _dataSourcePowerCH3 = new ObservableDataSource<Point>();
            _cpuPerformance.Close();
        }
        private void menuRun_Click(object sender, RoutedEventArgs e)
        {
            ChannelPlotterRun(sender as ChartPlotter);
        }
        /// <summary>
        /// Runs a fresh "SYNC?" with the same layout as the read-out poll. The set values and
        /// protections seed the setting view model and the history, so the next HandleSetValue
        /// compares against device values. The result of that query is not kept, and bStatus ends
        /// up as SyncDelayer's result alone.
        /// </summary>
        private bool SyncDevice()
        {
            bool bStatus = false;
            double temp = 0;
            byte[] rspAry = new byte[99];

            IsSyncDone = false;

            bStatus = _COM.QueryValue("SYNC?\r\n", 500, rspAry);
            if (bStatus)
            {
                // Offsets 36 and 40 hold CH1's set voltage and current, 72 and 76 its OVP and OCP,
                // and 48, 52, 80 and 84 the same four values for CH2.
                temp = BitConverter.ToSingle(rspAry, 36);
                _settingViewModel.Voltage_CH1 = temp;
                _DictHistory.AddKeyHistory(u_propCH1Voltage, temp);
                temp = BitConverter.ToSingle(rspAry, 40);
                _settingViewModel.Current_CH1 = temp;
                _DictHistory.AddKeyHistory(u_propCH1Current, temp);
                temp = BitConverter.ToSingle(rspAry, 72);
                _settingViewModel.OVP_CH1 = temp;
                _DictHistory.AddKeyHistory(u_propCH1OVP, temp);
                temp = BitConverter.ToSingle(rspAry, 76);
                _settingViewModel.OCP_CH1 = temp;
                _DictHistory.AddKeyHistory(u_propCH1OCP, temp);
                temp = BitConverter.ToSingle(rspAry, 48);
                _settingViewModel.Voltage_CH2 = temp;
                _DictHistory.AddKeyHistory(u_propCH2Voltage, temp);
                temp = BitConverter.ToSingle(rspAry, 52);
                _settingViewModel.Current_CH2 = temp;
                _DictHistory.AddKeyHistory(u_propCH2Current, temp);
                temp = BitConverter.ToSingle(rspAry, 80);
                _settingViewModel.OVP_CH2 = temp;
                _DictHistory.AddKeyHistory(u_propCH2OVP, temp);
                temp = BitConverter.ToSingle(rspAry, 84);
                _settingViewModel.OCP_CH2 = temp;
                _DictHistory.AddKeyHistory(u_propCH2OCP, temp);
                // CH3 only offers fixed voltages. The combo box entry whose numeric code, narrowed
                // to float like the reply, equals the set value at offset 60 is selected. A value
                // with no matching code leaves the selection unchanged.
                temp = BitConverter.ToSingle(rspAry, 60);
                double itemp;
                foreach (var stuff in _settingViewModel.LocationSource_CH3Output)
                {
                    itemp = 0;
                    if (double.TryParse(stuff.Code, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out itemp))
                    {
                        if ((float)itemp == (float)temp)
                            _settingViewModel.SelectLocation_CH3Output = stuff;
                    }
                }
                // The status word at offset 95 gives the selected channel in bits 13–14. For
                // example, 0x4000 gives index 2, so both the timer and the delayer tabs select the
                // third entry of their channel lists.
                uint sta = BitConverter.ToUInt32(rspAry, 95);
                {
                    int index_model_cal = (int)((sta>>13)&0x03);
                    _timerViewModel.SelectLocation_CHSel = _timerViewModel.LocationSource_CHSel[index_model_cal];
                    _delayerViewModel.SelectLocation_CHSel = _delayerViewModel.LocationSource_CHSel[index_model_cal];
                }
            }
            // Each later step overwrites bStatus, so the return value and IsSyncDone depend only
            // on SyncDelayer, the last step.
            bStatus = SyncUtility();
            bStatus = SyncTimer();
            bStatus = SyncDelayer();

            IsSyncDone = bStatus;
            
            return bStatus;
        }
        /// <summary>
        /// Queries five system options and selects the list item whose Code equals the reply,
        /// ignoring case. If several items match, the last one wins; a reply with no match leaves
        /// the selection as it was. The return value reflects only the final IP mode query.
        /// </summary>
        private bool SyncUtility()
        {
            bool bStatus = true;
            double temp = 0;
            string stemp = string.Empty;
            string cmd = string.Empty;
            cmd = EnumHelper.GetDescription(CommandTag.E_AutoLock);
            bStatus = _COM.QueryValue(string.Format("{0}?\r\n",cmd), 500, out stemp);
            if (bStatus)
            {
                foreach (var stuff in _settingViewModel.LocationSource_AutoLock)
                {
                    if (stemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _settingViewModel.SelectLocation_AutoLock = stuff;
                    }
                }
            }
            cmd = EnumHelper.GetDescription(CommandTag.E_OTP);
            bStatus = _COM.QueryValue(string.Format("{0}?\r\n", cmd), 500, out stemp);
            if (bStatus)
            {
                foreach (var stuff in _settingViewModel.LocationSource_SW)
                {
                    if (stemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _settingViewModel.SelectLocation_OTP = stuff;
                    }
                }
            }
            cmd = EnumHelper.GetDescription(CommandTag.E_Language);
            bStatus = _COM.QueryValue(string.Format("{0}?\r\n", cmd), 500, out stemp);
            if (bStatus)
            {
                foreach (var stuff in _settingViewModel.LocationSource_Language)
                {
                    if (stemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _settingViewModel.SelectLocation_Language = stuff;
                    }
                }
            }
            cmd = EnumHelper.GetDescription(CommandTag.E_Brightness);
            // Brightness comes back as a number and is matched to the item whose Code c satisfies
            // c − 20 < reply ≤ c. For example, a reply of 45 selects an item coded 60, because 40
            // < 45 ≤ 60.
            bStatus = _COM.QueryValue(string.Format("{0}?\r\n", cmd), 500, out temp);
            if (bStatus)
            {
                foreach (var stuff in _settingViewModel.LocationSource_Brightness)
                {
                    double itemp = 0;
                    if (double.TryParse(stuff.Code, out itemp))
                    {
                        if (temp > itemp - 20 && temp <= itemp)
                        {
                            _settingViewModel.SelectLocation_Brightness = stuff;
                        }
                    }
                }
            }
            cmd = EnumHelper.GetDescription(CommandTag.E_IPMode);
            bStatus = _COM.QueryValue(string.Format("{0}?\r\n", cmd), 500, out stemp);
            if (bStatus)
            {
                foreach (var stuff in _settingViewModel.LocationSource_IPMode)
                {
                    if (stemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _settingViewModel.SelectLocation_IPMode = stuff;
                        // Selecting the IP mode item with ID 2 expands the address panel and reads
                        // the address, mask and gateway from the device.
                        if (stuff.ID == 2)
                        {
                            _settingViewModel.IP_Expanded = true;
                            _settingViewModel.IP_Visible = Visibility.Visible;
                            SyncIPAddress();
                        }
                    }
                }
            }
            return bStatus;
        }
        /// <summary>
        /// Reads rows 1–10 of the timer table in one reply, separated by ';' with each row as
        /// "voltage,current,time". The first character of the reply is dropped before splitting. A
        /// row count that differs from the grid returns false at once and skips every later query
        /// here.
        /// </summary>
        private bool SyncTimer()
        {
            bool bStatus = true;
            int itemp;
            double dtemp;
            string strtemp = string.Empty;
            string[] strArray;
            bStatus = _COM.QueryValue(":TIMEr:PARAmeter? 1,10\r\n", 500, out strtemp);
            if (bStatus)
            {
                strArray = strtemp.Substring(1, strtemp.Length - 1).Split(';');
                if (strArray.Length != _timerViewModel._timerdata.Count)
                    return false;
                for (int i = 0; i < strArray.Length; ++i)
                {
                    string[] str = strArray[i].Split(',');
                    // Fields are parsed with the invariant culture; a field that fails to parse
                    // keeps the row's old value. For example, "5,1.5,30" sets 5 V, 1.5 A and 30.
                    if (double.TryParse(str[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dtemp))
                    {
                        _timerViewModel._timerdata[i].Voltage = dtemp;
                    }
                    if (double.TryParse(str[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dtemp))
                    {
                        _timerViewModel._timerdata[i].Current = dtemp;
                    }
                    if (double.TryParse(str[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dtemp))
                    {
                        _timerViewModel._timerdata[i].Time = dtemp;
                    }
                    // Re-evaluated for each row, so the current column follows the currently
                    // selected channel.
                    HandleCH3TimerCurrent(_timerViewModel._timerdata[i]);
                }
            }
            bStatus = _COM.QueryValue(":TIMEr:CYCLes?\r\n", 500, out dtemp);
            if (bStatus)
            {
                // The cycle count is truncated to an integer, so a reply of 3.9 becomes 3.
                _timerViewModel.Cycles = (int)dtemp;
            }
            // The reply is "min,max" for the group range; a part that fails to parse leaves its
            // value unchanged.
            bStatus = _COM.QueryValue(":TIMEr:GROups?\r\n", 500, out strtemp);
            if (bStatus)
            {
                strArray = strtemp.Split(',');
                if (int.TryParse(strArray[0], out itemp))
                {
                    _timerViewModel.RangMin = itemp;
                }
                if (int.TryParse(strArray[1], out itemp))
                {
                    _timerViewModel.RangMax = itemp;
                }
            }
            bStatus = _COM.QueryValue(":TIMEr:ENDState?\r\n", 500, out strtemp);
            if (bStatus)
            {
                foreach (var stuff in _timerViewModel.LocationSource_EndState)
                {
                    if (strtemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _timerViewModel.SelectLocation_EndState = stuff;
                    }
                }
            }
            bStatus = _COM.QueryValue(":TIMEr?\r\n", 500, out strtemp);
            if (bStatus)
            {
                foreach (var stuff in _timerViewModel.LocationSource_SW)
                {
                    if (strtemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _timerViewModel.SelectLocation_TimerSW = stuff;
                    }
                }
            }
            // The return reflects only the last query, ":TIMEr?", as bStatus is overwritten at
            // each step.
            return bStatus;
        }
        /// <summary>
        /// Works like SyncTimer for the delayer. Each row is "time,code", and the code picks the
        /// matching item from that row's own SelectionList. It also reads the stop condition.
        /// </summary>
        private bool SyncDelayer()
        {
            bool bStatus = false;
            int itemp;
            double dtemp;
            string strtemp = string.Empty;
            string[] strArray;
            // A reply whose row count differs from the grid returns false before the cycle, range,
            // end state, switch and stop queries run.
            bStatus = _COM.QueryValue(":DELAY:PARAmeter? 1,10\r\n", 500, out strtemp);
            if (bStatus)
            {
                strArray = strtemp.Substring(1, strtemp.Length - 1).Split(';');
                if (strArray.Length != _delayerViewModel._delayerdata.Count)
                    return false;
                for (int i = 0; i < strArray.Length; ++i)
                {
                    string[] str = strArray[i].Split(',');
                    if (double.TryParse(str[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dtemp))
                    {
                        _delayerViewModel._delayerdata[i].Time = dtemp;
                    }
                    foreach(var stuff in _delayerViewModel._delayerdata[i].SelectionList)
                    {
                        if(str[1].Equals(stuff.Code,StringComparison.OrdinalIgnoreCase))
                            _delayerViewModel._delayerdata[i].OutputSel = stuff;
                    }
                }
            }
            bStatus = _COM.QueryValue(":DELAY:CYCLes?\r\n", 500, out dtemp);
            if (bStatus)
            {
                _delayerViewModel.Cycles = (int)dtemp;
            }
            bStatus = _COM.QueryValue(":DELAY:GROups?\r\n", 500, out strtemp);
            if (bStatus)
            {
                strArray = strtemp.Split(',');
                if (int.TryParse(strArray[0], out itemp))
                {
                    _delayerViewModel.RangMin = itemp;
                }
                if (int.TryParse(strArray[1], out itemp))
                {
                    _delayerViewModel.RangMax = itemp;
                }
            }
            bStatus = _COM.QueryValue(":DELAY:ENDState?\r\n", 500, out strtemp);
            if (bStatus)
            {
                foreach (var stuff in _delayerViewModel.LocationSource_EndState)
                {
                    if (strtemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _delayerViewModel.SelectLocation_EndState = stuff;
                    }
                }
            }
            bStatus = _COM.QueryValue(":DELAY?\r\n", 500, out strtemp);
            if (bStatus)
            {
                foreach (var stuff in _delayerViewModel.LocationSource_SW)
                {
                    if (strtemp.Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _delayerViewModel.SelectLocation_DelayerSW = stuff;
                    }
                }
            }
            // The stop reply is "type" or "type,value"; the value is only parsed when both parts
            // are present.
            bStatus = _COM.QueryValue(":DELAY:STOP?\r\n", 500, out strtemp);
            if (bStatus)
            {
                strArray = strtemp.Split(',');
                foreach (var stuff in _delayerViewModel.LocationSource_StopWhenType)
                {
                    if (strArray[0].Equals(stuff.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _delayerViewModel.SelectLocation_StopWhenType = stuff;
                    }
                }
                if(strArray.Length == 2)
                {
                    if(double.TryParse(strArray[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dtemp))
                    {
                        _delayerViewModel.StopWhenVar = dtemp;
                    }
                }
            }
            return bStatus;
        }
        /// <summary>
        /// Reads the address, mask and gateway as dotted text and stores each of the four parts as
        /// a string, without checking them. A reply that does not split into exactly four parts
        /// leaves the fields as they were. The return reflects only the gateway query.
        /// </summary>
        private bool SyncIPAddress()
        {
            bool bStatus = false;
            string strtemp = string.Empty;
            string[] strArray;
            bStatus = _COM.QueryValue(":SYSTem:COMMunicate:LAN:IPADdress?\r\n", 500, out strtemp);
            if(bStatus)
            {
                strArray = strtemp.Split('.');
                if(strArray.Length == 4)
                {
                    _settingViewModel.IP.Field1 = strArray[0];
                    _settingViewModel.IP.Field2 = strArray[1];
                    _settingViewModel.IP.Field3 = strArray[2];
                    _settingViewModel.IP.Field4 = strArray[3];
                }
            }
            bStatus = _COM.QueryValue(":SYSTem:COMMunicate:LAN:SMASK?\r\n", 500, out strtemp);
            if (bStatus)
            {
                strArray = strtemp.Split('.');
                if (strArray.Length == 4)
                {
                    _settingViewModel.SubNetMask.Field1 = strArray[0];
                    _settingViewModel.SubNetMask.Field2 = strArray[1];
                    _settingViewModel.SubNetMask.Field3 = strArray[2];
                    _settingViewModel.SubNetMask.Field4 = strArray[3];
                }
            }
            bStatus = _COM.QueryValue(":SYSTem:COMMunicate:LAN:GATEway?\r\n", 500, out strtemp);
            if (bStatus)
            {
                strArray = strtemp.Split('.');
                if (strArray.Length == 4)
                {
                    _settingViewModel.GateWay.Field1 = strArray[0];
                    _settingViewModel.GateWay.Field2 = strArray[1];
                    _settingViewModel.GateWay.Field3 = strArray[2];
                    _settingViewModel.GateWay.Field4 = strArray[3];
                }
            }
            return bStatus;
        }
        /// <summary>
        /// Builds the info word later given to each storage row. The channel goes into bits 9–10
        /// (0x200, 0x400, 0x600 for CH1–CH3) and the type into bit 8 (clear for TIMER, set for
        /// DELAY). If a query fails, those bits stay 0. The return reflects only the file list
        /// query.
        /// </summary>
        private bool SyncFileList(out string[] strArray,out uint info)
        {
            bool bStatus = true;
            string strtemp = string.Empty;
            info = 0;
            strArray = null;
            bStatus = _COM.QueryValue(":INSTrument?\r\n", 500, out strtemp);
            if (bStatus)
            {
                if(strtemp.Equals("CH1",StringComparison.OrdinalIgnoreCase))
                {
                    info |= 0x200;
                }
                else if (strtemp.Equals("CH2",StringComparison.OrdinalIgnoreCase))
                {
                    info |= 0x400;
                }
                else if (strtemp.Equals("CH3", StringComparison.OrdinalIgnoreCase))
                {
                    info |= 0x600;
                }
            }
            bStatus = _COM.QueryValue(":STORage:TYPE?\r\n", 500, out strtemp);
            if (bStatus)
            {
                if (strtemp.Equals("TIMER", StringComparison.OrdinalIgnoreCase))
                {
                    info &= ~(0x100u);
                }
                else if (strtemp.Equals("DELAY", StringComparison.OrdinalIgnoreCase))
                {
                    info |= 0x100;
                }
            }
            bStatus = _COM.QueryValue(":STORage:RENFILElist?\r\n", 500, out strtemp);
            if (bStatus)
            {
                // The list is split on ';' and the last element is dropped, which removes the
                // empty part left after a trailing separator.
                strArray = strtemp.Substring(0).Split(';');
                List<string> nList = new List<string>(strArray);
                nList.RemoveAt(nList.Count - 1);
                // For the timer list, CH3 drops the first ten names, and CH1 or CH2 drop the five
                // names at positions 10–14. The delayer list is kept whole. These positions set
                // the row numbers that FileRename decodes.
                if(((info >> 8) & 1) == 0)
                {
                    if (((info >> 9) & 3) == 3)
                    {
                        nList.RemoveRange(0, 10);
                    }
                    else
                    {
                        nList.RemoveRange(10, 5);
                    }
                }
                strArray = nList.ToArray();
            }
            return bStatus;
        }
        /// <summary>
        /// Runs every 500 ms from UpdateView and sets the mode labels, switches and combo
        /// selections from the device state. These programmatic selections do not send commands,
        /// because ComboBox_SelectionChanged only acts while a drop-down is open.
        /// </summary>
        private void SyncStatus_UI(uint status)
        {
            if ((status & 1) == 1)
                _ccCH1.Text = "CC";
            else
                _ccCH1.Text = "CV";
            if (((status >> 1) & 1) == 1)
                _ccCH2.Text = "CC";
            else
                _ccCH2.Text = "CV";

            TrackMode m_tracking_status = GetTrackMode(status);

            u_serialSwitch.IsChecked = m_tracking_status == TrackMode.Serial;
            u_parallelSwitch.IsChecked = m_tracking_status == TrackMode.Parallel;

            int m_chanel_ch1 = (int)((status >> 4) & 0x01);
            int m_chanel_ch2 = (int)((status >> 5) & 0x01);
            int m_chanel_ch3 = (int)((status >> 6) & 0x01);
            int m_ch1_track = (int)((status >> 15) & 0x01);
            int m_ch2_track = (int)((status >> 16) & 0x01);
            int m_instrument_status = (int)((status >> 13) & 0x03);
            // The timer and delay running bits sit at 7 and 10 plus the selected channel field.
            // For example, with the channel field at 2 (CH3), bit 9 is the timer bit and bit 12
            // the delay bit.
            int m_timer_status = (int)((status >> (7 + m_instrument_status)) & 0x01);
            int m_delay_status = (int)((status >> (10 + m_instrument_status)) & 0x01);

            // When CH1 tracks, CH2's values are copied from the snapshot and its group is locked;
            // when CH2 tracks, it is the other way round. Otherwise both groups are editable.
            if(m_ch1_track == 1)
            {
                _settingViewModel.Voltage_CH2 = _threadStatus.CH2_VSET;
                _settingViewModel.Current_CH2 = _threadStatus.CH2_ISET;
                _settingViewModel.OVP_CH2 = _threadStatus.CH2_OVP;
                _settingViewModel.OCP_CH2 = _threadStatus.CH2_OCP;
                u_groupCH1.IsEnabled = true;
                u_groupCH2.IsEnabled = false;
            }
            else if(m_ch2_track == 1)
            {
                _settingViewModel.Voltage_CH1 = _threadStatus.CH1_VSET;
                _settingViewModel.Current_CH1 = _threadStatus.CH1_ISET;
                _settingViewModel.OVP_CH1 = _threadStatus.CH1_OVP;
                _settingViewModel.OCP_CH1 = _threadStatus.CH1_OCP;
                u_groupCH1.IsEnabled = false;
                u_groupCH2.IsEnabled = true;
            }
            else
            {
                u_groupCH1.IsEnabled = true;
                u_groupCH2.IsEnabled = true;
            }

            // Each switch list is indexed by its bit, so entry 0 must be the off state and entry 1
            // the on state.
            _settingViewModel.SelectLocation_CH1SW = _settingViewModel.LocationSource_SW[m_chanel_ch1];
            _settingViewModel.SelectLocation_CH2SW = _settingViewModel.LocationSource_SW[m_chanel_ch2];
            _settingViewModel.SelectLocation_CH3SW = _settingViewModel.LocationSource_SW[m_chanel_ch3];
            _settingViewModel.SelectLocation_CH1Track = _settingViewModel.LocationSource_SW[m_ch1_track];
            _settingViewModel.SelectLocation_CH2Track = _settingViewModel.LocationSource_SW[m_ch2_track];
            _timerViewModel.SelectLocation_TimerSW = _timerViewModel.LocationSource_SW[m_timer_status];
            _delayerViewModel.SelectLocation_DelayerSW = _delayerViewModel.LocationSource_SW[m_delay_status];

            // The all-outputs toggle shows checked only when all three output bits are set.
            u_channel_output.IsChecked = m_chanel_ch1 == 1 && m_chanel_ch2 == 1 && m_chanel_ch3 == 1;
            u_menuBeep.IsChecked = ((status >> 18) & 0x01) == 1;
            u_menuRemote.IsChecked = ((status >> 17) & 0x01) == 1;
            u_menuLocal.IsChecked = ((status >> 17) & 0x01) == 0;
        }
        /// <summary>
        /// Produces the display name followed by "{USB}" or "{COM}" (LAN adds nothing), then the
        /// header of the checked Local or Remote menu in braces; if neither is checked the braces
        /// are empty.
        /// </summary>
        private void SetTitle()
        {
            Title = AppSetting.DevParams.DisplayName;
            switch (AppSetting.DevParams.COMType)
            {
                case uci.COMType.USB: { Title += ("{" + uci.COMType.USB.ToString() + "}"); break; }
                case uci.COMType.COM: { Title += ("{" + uci.COMType.COM.ToString() + "}"); break; }
                default: break;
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
        /// <summary>
        /// Writes text into the readback block of every binding whose editor is s. A null text is
        /// skipped, and GetFormatString returns null for formats other than F3 and F2.
        /// </summary>
        private void UpdateUI_Setting(Xceed.Wpf.Toolkit.DoubleUpDown s,string text)
        {
            if (text == null || s == null)
                return;
            foreach (var item in _DictBtnDUP)
            {
                if (item.Value.SetUI == s && item.Value.UpdateUI != null)
                {
                    item.Value.UpdateUI.Text = text;
                }
            }
        }
        /// <summary>
        /// Local sends "LOCK OFF" and Remote sends "LOCK ON". With neither menu checked, the
        /// command goes out with an empty argument. The title is then rebuilt to show the mode.
        /// </summary>
        private void SwitchControlMode()
        {
            string strMode = "";
            if (u_menuLocal.IsChecked)
            {
                strMode = "OFF";
            }
            else if (u_menuRemote.IsChecked)
            {
                strMode = "ON";
            }
            _COM.SetParam(string.Format(":SYSTem:LOCK {0}\r\n", strMode));
            SetTitle();
        }
        /// <summary>
        /// Serial and parallel exclude each other: checking one unchecks the other on screen.
        /// Unchecking either sends "NOMAL", spelled as it stands. Any other toggle leaves code
        /// unchanged.
        /// </summary>
        private void FitSwitchCode(ToggleButton s, ref string code)
        {
            if (s == u_parallelSwitch)
            {
                if (s.IsChecked == true)
                {
                    code = "PARA";
                    u_serialSwitch.IsChecked = !s.IsChecked;
                }
                else
                {
                    code =  "NOMAL";
                }
            }
            else if (s == u_serialSwitch)
            {
                if (s.IsChecked == true)
                {
                    code =  "SER";
                    u_parallelSwitch.IsChecked = !s.IsChecked;
                }
                else
                {
                    code =  "NOMAL";
                }
            }
        }
        /// <summary>
        /// Returns the first binding whose editor is s, or false with a default binding when s is
        /// null or not in the table.
        /// </summary>
        private bool GetUIBinding(Xceed.Wpf.Toolkit.DoubleUpDown s,out UIBinding uiBinding)
        {
            uiBinding = default(UIBinding);
            if (s == null)
                return false;
            foreach (var item in _DictBtnDUP)
            {
                if (item.Value.SetUI == s)
                {
                    uiBinding = item.Value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Formats v with three or two decimals to match the editor's F3 or F2 format. Any other
        /// format gives null, which callers treat as "leave the text as is".
        /// </summary>
        private string GetFormatString(Xceed.Wpf.Toolkit.DoubleUpDown s,double v)
        {
            if (s.FormatString.CompareTo("F3") == 0)
                return string.Format("{0:f3}",v);
            else if(s.FormatString.CompareTo("F2")==0)
                return string.Format("{0:f2}", v);
            return null;
        }
        /// <summary>
        /// "V" for the voltage and OVP editors, "A" for the current and OCP editors, and empty for
        /// anything else.
        /// </summary>
        private string GetSetUnit(Xceed.Wpf.Toolkit.DoubleUpDown s)
        {
            string unit = string.Empty;
            if (s == u_propCH1Voltage || s == u_propCH1OVP || s == u_propCH2Voltage || s == u_propCH2OVP)
            {
                unit = "V";
            }
            else if (s == u_propCH1Current || s == u_propCH1OCP || s == u_propCH2Current || s == u_propCH2OCP)
            {
                unit = "A";
            }
            return unit;
        }
        /// <summary>
        /// After a voltage or current is set, re-reads the matching OVP or OCP from the device. The
        /// protection editor's Tag is the command header, and the value read is stored into the
        /// view model.
        /// </summary>
        public void OVP_OCPSync(Xceed.Wpf.Toolkit.DoubleUpDown s)
        {
            double itemp = 0;
            if (s == u_propCH1Voltage)
            {
                _COM.QueryValue(u_propCH1OVP.Tag as string + "?\r\n", 500, out itemp);
                _settingViewModel.OVP_CH1 = itemp;
            }
            else if (s == u_propCH1Current)
            {
                _COM.QueryValue(u_propCH1OCP.Tag as string + "?\r\n", 500, out itemp);
                _settingViewModel.OCP_CH1 = itemp;
            }
            else if (s == u_propCH2Voltage)
            {
                _COM.QueryValue(u_propCH2OVP.Tag as string + "?\r\n", 500, out itemp);
                _settingViewModel.OVP_CH2 = itemp;
            }
            else if (s == u_propCH2Current)
            {
                _COM.QueryValue(u_propCH2OCP.Tag as string + "?\r\n", 500, out itemp);
                _settingViewModel.OCP_CH2 = itemp;
            }
        }
        /// <summary>
        /// Keeps each protection at least 1.1 times its setpoint, using the view-model values
        /// rather than the editor text. For example, CH1 at 10 V with OVP 10.5 is rejected, since
        /// 10.5 &lt; 11. CH1 at 30 V with OVP 32 is also rejected, since 32 / 1.1 ≈ 29.09 &lt; 30.
        /// On rejection a message is shown and the edited value is re-read from the device.
        /// </summary>
        public bool OVP_OCPIsValid(Xceed.Wpf.Toolkit.DoubleUpDown s)
        {
            double itemp = 0;
            if (s == u_propCH1OVP)
            {
                if (_settingViewModel.OVP_CH1 < (_settingViewModel.Voltage_CH1 * 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OVP_IS_VALID);
                    _COM.QueryValue(u_propCH1OVP.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.OVP_CH1 = itemp;
                    return false;
                }
            }
            else if (s == u_propCH1OCP)
            {
                if (_settingViewModel.OCP_CH1 < (_settingViewModel.Current_CH1 * 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OCP_IS_VALID);
                    _COM.QueryValue(u_propCH1OCP.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.OCP_CH1 = itemp;
                    return false;
                }

            }
            else if (s == u_propCH2OVP)
            {
                if (_settingViewModel.OVP_CH2 < (_settingViewModel.Voltage_CH2 * 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OVP_IS_VALID);
                    _COM.QueryValue(u_propCH2OVP.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.OVP_CH2 = itemp;
                    return false;
                }
            }
            else if (s == u_propCH2OCP)
            {
                if (_settingViewModel.OCP_CH2 < (_settingViewModel.Current_CH2 * 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OCP_IS_VALID);
                    _COM.QueryValue(u_propCH2OCP.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.OCP_CH2 = itemp;
                    return false;
                }
            }
            else if (s == u_propCH1Voltage)
            {
                if (_settingViewModel.Voltage_CH1 > (_settingViewModel.OVP_CH1 / 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OVP_IS_VALID);
                    _COM.QueryValue(u_propCH1Voltage.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.Voltage_CH1 = itemp;
                    return false;
                }
            }
            else if (s == u_propCH1Current)
            {
                if (_settingViewModel.Current_CH1 > (_settingViewModel.OCP_CH1 / 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OCP_IS_VALID);
                    _COM.QueryValue(u_propCH1Current.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.Current_CH1 = itemp;
                    return false;
                }

            }
            else if (s == u_propCH2Voltage)
            {
                if (_settingViewModel.Voltage_CH2 > (_settingViewModel.OVP_CH2 / 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OVP_IS_VALID);
                    _COM.QueryValue(u_propCH2Voltage.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.Voltage_CH2 = itemp;
                    return false;
                }
            }
            else if (s == u_propCH2Current)
            {
                if (_settingViewModel.Current_CH2 > (_settingViewModel.OCP_CH2 / 1.1))
                {
                    MessageBox.Show(Properties.Resources.TIPS_OCP_IS_VALID);
                    _COM.QueryValue(u_propCH2Current.Tag as string + "?\r\n", 500, out itemp);
                    _settingViewModel.Current_CH2 = itemp;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The full path for applying one setpoint. Empty text, or an editor with no binding, does
        /// nothing. The history check, then the protection check, must pass before "&lt;Tag&gt;
        /// &lt;value&gt;" is sent with up to three decimals. On a successful send the value is
        /// recorded and read back, and success or failure is shown. The protection is then re-read
        /// whether or not the send worked. Any exception ends the method silently.
        /// </summary>
        private void HandleSetValue(Xceed.Wpf.Toolkit.DoubleUpDown s) 
        {
            if (string.IsNullOrEmpty(s.Text))
                return;
            try
            {
                UIBinding b;
                if (!GetUIBinding(s, out b))
                    return;
                double dvalue = 0.0;
                double valueInDevice = 0.0;
                double.TryParse(s.Text, out dvalue);
                // A change larger than ErrorSub from the last accepted value asks Yes/No. No puts
                // the device's value back in the editor and sends nothing.
                if (!_DictHistory.IsValid(s, dvalue, b.ErrorSub, out valueInDevice))
                {
                    if (MessageBox.Show(string.Format(Properties.Resources.P_TIPS_SET_WARNING,valueInDevice,b.Unit,dvalue,b.Unit,Math.Abs(dvalue-valueInDevice),b.Unit),Properties.Resources.P_TIPS_TITLE_WARNING, MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        string strText = GetFormatString(s, valueInDevice);
                        if (strText != null)
                            s.Text = strText;
                        return;
                    }
                }
                if (!OVP_OCPIsValid(s))
                    return;
                bool ret = _COM.SetParam(string.Format("{0} {1:0.###}\r\n",s.Tag,s.Value));
                if(ret)
                {
                    _DictHistory.AddKeyHistory(s, dvalue);
                    double dvalue2 = 0;
                    double.TryParse(s.Text, out dvalue);
                    if (_COM.QueryValue(s.Tag as string + "?\r\n", 500, out dvalue2))
                    {
                        // The read-back value must equal the typed value exactly. A match reports
                        // success, refreshes the readback block and mirrors the value to CH1 when
                        // tracking; a mismatch shows a red tip.
                        if (dvalue != dvalue2)
                        {
                            SetTips(Properties.Resources.TIPS_EXECUTE_FAILED).Foreground = Brushes.Red;
                        }
                        else
                        {
                            SetTips(Properties.Resources.TIPS_EXECUTE_SUCCESSES).Foreground = Brushes.Green;
                            UpdateUI_Setting(s, GetFormatString(s, dvalue2));
                            Para_Ser_Mode_UIUpdate(s);
                        }
                    }
                    else
                    {
                        // Set directly rather than through SetTips, so this tip is not cleared
                        // automatically.
                        u_tbTips.Text = "回读数据失败！";
                        u_tbTips.Foreground = Brushes.Red;
                    }
                }
                OVP_OCPSync(s);
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Only acts in serial or parallel mode, based on the last poll. A CH2 voltage or current
        /// is copied from CH2's readback into both CH2's and CH1's editors and readbacks, and
        /// recorded in both histories. Any other editor is ignored.
        /// </summary>
        private void Para_Ser_Mode_UIUpdate(Xceed.Wpf.Toolkit.DoubleUpDown s)
        {
            if (_threadStatus.Status_Track == TrackMode.Independent)
                return;
            double dvalue = 0;
            Xceed.Wpf.Toolkit.DoubleUpDown u = u_propCH1Voltage;
            if (s == u_propCH2Voltage)
            {
                string strText = u_tbCH2Voltage.Text;
                double.TryParse(strText, out dvalue);
                u_propCH2Voltage.Text = strText;
                _DictHistory.AddKeyHistory(u_propCH2Voltage, dvalue);
                _DictHistory.AddKeyHistory(u, dvalue);
                u.Text = (string)s.Text.Clone();
                UpdateUI_Setting(u, s.Text);
            }
            else if (s == u_propCH2Current)
            {
                u = u_propCH1Current;
                string strText = u_tbCH2Current.Text;
                double.TryParse(strText, out dvalue);
                u_propCH2Current.Text = strText;
                _DictHistory.AddKeyHistory(u_propCH2Current, dvalue);
                _DictHistory.AddKeyHistory(u, dvalue);
                u.Text = (string)s.Text.Clone();
                UpdateUI_Setting(u, s.Text);
            }
            return;
        }
        /// <summary>
        /// Shows msg and returns the block so the caller can set a colour. OnUpdateTips only clears
        /// the text, so a later tip keeps whatever colour was set last. When isAutoClear is true,
        /// the one-shot timer is re-armed with delayToClear.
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
        /// <summary>
        /// SelectionChanged bubbles up from combo boxes and grids inside the tabs. The Source check
        /// keeps those events from changing CurSelTabItem.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                TabControl tab = sender as TabControl;
                TabItem ti = tab.SelectedItem as TabItem;
                if (ti != null)
                {
                    CurSelTabItem = (TabItems)ti.Tag;
                }
            }
        }
        /// <summary>
        /// The all-outputs toggle sends its Tag alone, while serial and parallel send the Tag plus
        /// the code from FitSwitchCode. A successful send waits one second on the UI thread. The
        /// read-out timer keeps polling on its own thread meanwhile, so the tracking state used
        /// next may already show the change.
        /// </summary>
        private void TgButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleButton s = sender as ToggleButton;
            Cursor = Cursors.Wait;
            string code = string.Empty;
            bool ret = false;
            if (s == u_channel_output)
            {
                ret = _COM.SetParam(string.Format("{0}\r\n", s.Tag, code));
                if (ret)
                {
                    Thread.Sleep(1000);
                }
            }
            else if(s == u_parallelSwitch || s == u_serialSwitch)
            {
                FitSwitchCode(s, ref code);
                ret = _COM.SetParam(string.Format("{0} {1}\r\n", s.Tag,code));
                if (ret)
                {
                    Thread.Sleep(1000);
                }
                // CH2 stays editable only in independent mode; otherwise a tip says CH1 is the
                // main channel, and CH2's values are mirrored into CH1.
                u_groupCH2.IsEnabled = GetTrackMode(_threadStatus.Status)==TrackMode.Independent;
                if(!u_groupCH2.IsEnabled)
                    SetTips(Properties.Resources.P_TIPS_CH1_AS_MAIN, 3000, true);
                Para_Ser_Mode_UIUpdate(u_propCH2Voltage);
                Para_Ser_Mode_UIUpdate(u_propCH2Current);
            }
            Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Cancels copy, cut and paste on the element this handler is attached to.
        /// </summary>
        private void stp_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == System.Windows.Input.ApplicationCommands.Copy ||
                e.Command == System.Windows.Input.ApplicationCommands.Cut ||
                e.Command == System.Windows.Input.ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Runs the full sync on the UI thread, blocking it, before locking the panel with "LOCK
        /// ON" and restarting both polling timers.
        /// </summary>
        private void _menuRemote_Click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;
            u_menuRemote.IsChecked = true;
            u_menuLocal.IsChecked = false;
            SyncDevice();
            SwitchControlMode();
            _timeReadOut.Enabled = true;
            _timeUpdateView.Enabled = true;
            Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Unlocks the front panel and stops both polling timers, so the readings freeze until
        /// remote is chosen again.
        /// </summary>
        private void _menuLocal_Click(object sender, RoutedEventArgs e)
        {
            u_menuRemote.IsChecked = false;
            u_menuLocal.IsChecked = true;
            SwitchControlMode();
            _timeReadOut.Enabled = false;
            _timeUpdateView.Enabled = false;
            SetTips(Properties.Resources.P_TIPS_LOCAL, 5000, true);
        }
        /// <summary>
        /// The menu item has already toggled when Click runs, so IsChecked is the new state to
        /// send.
        /// </summary>
        private void _menuBeep_Click(object sender, RoutedEventArgs e)
        {
            string cmd = ":SYSTem:BEEPer " + (u_menuBeep.IsChecked  == true ? "ON" : "OFF")+"\r\n";
            _COM.SetParam(cmd);
        }
        /// <summary>
        /// Sends the key command from the item's Tag twice, unchecks the other key items, then runs
        /// a full sync on the UI thread and shows a tip.
        /// </summary>
        private void _menuMX_Click(object sender, RoutedEventArgs e)
        {
            MenuItem s = sender as MenuItem;
            _COM.SetParam(string.Format(":KEY:{0}\r\n", s.Tag));
            _COM.SetParam(string.Format(":KEY:{0}\r\n", s.Tag));
            foreach (MenuItem item in _MX)
            {
                if (item != s)
                {
                    item.IsChecked = false;
                }
            }
            Cursor = Cursors.Wait;
            SyncDevice();
            SetTips("同步完毕！", 3000, true);
            Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// A button missing from the binding table throws on the dictionary lookup; the catch turns
        /// that into a silent return.
        /// </summary>
        private void _btnCMD_Click(object sender, RoutedEventArgs e)
        {
            Button s = sender as Button;
            if (s == null)
                return;
            try
            {
                Xceed.Wpf.Toolkit.DoubleUpDown dp = _DictBtnDUP[s].SetUI;
                if (dp == null)
                    return;
                HandleSetValue(dp);
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Pressing Enter in a setpoint editor applies it the same way as its Set button.
        /// </summary>
        private void _prop_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;
            Xceed.Wpf.Toolkit.DoubleUpDown s = sender as Xceed.Wpf.Toolkit.DoubleUpDown;
            if (s == null)
                return;
            HandleSetValue(s);
        }
        /// <summary>
        /// Builds "&lt;header&gt; &lt;param&gt;" from the tag's description and the selected
        /// view-model item, then sends it. Every tag except the two group uploads is then queried
        /// back and counted as successful only if the reply equals param, ignoring case. The
        /// storage tags then fetch the file list and open the dialog.
        /// </summary>
        private void HandleCommand(CommandTag tag)
        {
            string cmd = string.Empty;
            string param = string.Empty;
            string info = string.Empty;
            string attach = string.Empty;
            string desc = EnumHelper.GetDescription(tag);
            switch (tag)
            {
                case CommandTag.E_CH1SW:
                    param = _settingViewModel.SelectLocation_CH1SW.Code;
                    break;
                case CommandTag.E_CH1TrackSW:
                    param = _settingViewModel.SelectLocation_CH1Track.Code;
                    break;
                case CommandTag.E_CH2SW:
                    param = _settingViewModel.SelectLocation_CH2SW.Code;
                    break;
                case CommandTag.E_CH2TrackSW:
                    param = _settingViewModel.SelectLocation_CH2Track.Code;
                    break;
                case CommandTag.E_CH3SW:
                    param = _settingViewModel.SelectLocation_CH3SW.Code;
                    break;
                case CommandTag.E_CH3VOUT:
                    param = _settingViewModel.SelectLocation_CH3Output.Code;
                    break;
                case CommandTag.E_AutoLock:
                    param = _settingViewModel.SelectLocation_AutoLock.Code;
                    break;
                case CommandTag.E_OTP:
                    param = _settingViewModel.SelectLocation_OTP.Code;
                    break;
                case CommandTag.E_Language:
                    param = _settingViewModel.SelectLocation_Language.Code;
                    break;
                case CommandTag.E_Brightness:
                    param = _settingViewModel.SelectLocation_Brightness.Code;
                    break;
                case CommandTag.E_IPMode:
                    param = _settingViewModel.SelectLocation_IPMode.Code;
                    break;
                case CommandTag.E_TIMERCHSEL:
                    param = _timerViewModel.SelectLocation_CHSel.Code;
                    break;
                case CommandTag.E_DELAYERCHSEL:
                    param = _delayerViewModel.SelectLocation_CHSel.Code;
                    break;
                case CommandTag.E_TIMERENDSTATE:
                    param = _timerViewModel.SelectLocation_EndState.Code;
                    break;
                case CommandTag.E_TIMERSW:
                    param = _timerViewModel.SelectLocation_TimerSW.Code;
                    // Turning the timer on asks first, and Cancel returns before anything is sent.
                    // The combo box keeps the new choice until the next poll resets it from the
                    // status word.
                    if (_timerViewModel.SelectLocation_TimerSW.Info == "ON")
                    {
                        if (MessageBox.Show(Properties.Resources.TIPS_ENABLE_TIMER, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                            return;
                    }
                    break;
                case CommandTag.E_DELAYERENDSTATE:
                    param = _delayerViewModel.SelectLocation_EndState.Code;
                    break;
                case CommandTag.E_DELAYERSW:
                    param = _delayerViewModel.SelectLocation_DelayerSW.Code;
                    if (_delayerViewModel.SelectLocation_DelayerSW.Info == "ON")
                    {
                        if (MessageBox.Show(Properties.Resources.TIPS_ENABLE_DELAYER, Properties.Resources.TIPS_SCROL_MSG_TYPE_TIPS, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                            return;
                    }
                    break;
                case CommandTag.E_DELAYERSTOPWHEN:
                    // Sends "<type code>,<value>" with up to three decimals; a value of 2.5
                    // becomes "<code>,2.5".
                    param = string.Format("{0},{1:0.###}", _delayerViewModel.SelectLocation_StopWhenType.Code, _delayerViewModel.StopWhenVar);
                    break;
                case CommandTag.E_IP:
                    // Address fields are joined with dots and quoted, as "\"a.b.c.d\""; the mask
                    // and gateway below use the same form.
                    param = string.Format("\"{0}.{1}.{2}.{3}\"", _settingViewModel.IP.Field1, _settingViewModel.IP.Field2, _settingViewModel.IP.Field3, _settingViewModel.IP.Field4);
                    break;
                case CommandTag.E_SubMask:
                    param = string.Format("\"{0}.{1}.{2}.{3}\"", _settingViewModel.SubNetMask.Field1, _settingViewModel.SubNetMask.Field2, _settingViewModel.SubNetMask.Field3, _settingViewModel.SubNetMask.Field4);
                    break;
                case CommandTag.E_GateWay:
                    param = string.Format("\"{0}.{1}.{2}.{3}\"", _settingViewModel.GateWay.Field1, _settingViewModel.GateWay.Field2, _settingViewModel.GateWay.Field3, _settingViewModel.GateWay.Field4);
                    break;
                case CommandTag.E_TimerCycles:
                    param = string.Format("{0}", _timerViewModel.Cycles);
                    break;
                // Joins every checked row as "index,voltage,current,time" separated by '&' and
                // wraps the result in quotes. For example, rows 1 and 3 give
                // "\"1,5,1,10&3,3.3,0.5,20\"". CH3 voltages are snapped first, and with no row
                // checked nothing is sent.
                case CommandTag.E_TimerGroups:
                    for (int i = 0; i < _timerViewModel._timerdata.Count; ++i)
                    {
                        if (_timerViewModel._timerdata[i].IsChecked)
                        {
                            HandleCH3TimerVoltage(_timerViewModel._timerdata[i]);
                            attach += string.Format("{0},{1:0.###},{2:0.###},{3:0}&",
                                                        _timerViewModel._timerdata[i].Index,
                                                        _timerViewModel._timerdata[i].Voltage,
                                                        _timerViewModel._timerdata[i].Current,
                                                        _timerViewModel._timerdata[i].Time);
                        }
                    }
                    if (attach == string.Empty)
                        return;
                    attach = attach.TrimEnd('&');
                    param = string.Format("\"{0}\"", attach);
                    break;
                case CommandTag.E_TimerRang:
                    param = string.Format("{0},{1}", _timerViewModel.RangMin, _timerViewModel.RangMax);
                    break;
                case CommandTag.E_DelayerCycles:
                    param = string.Format("{0}", _delayerViewModel.Cycles);
                    break;
                // Joins every checked delayer row as "index,time,code" separated by '&', with the
                // time rounded to a whole number; with no row checked nothing is sent.
                case CommandTag.E_DelayerGroups:
                    for (int i = 0; i < _delayerViewModel._delayerdata.Count; ++i)
                    {
                        if (_delayerViewModel._delayerdata[i].IsChecked)
                        {
                            attach += string.Format("{0},{1:0},{2}&",
                                                        _delayerViewModel._delayerdata[i].Index,
                                                        _delayerViewModel._delayerdata[i].Time,
                                                        _delayerViewModel._delayerdata[i].OutputSel.Code);
                        }
                    }
                    if (attach == string.Empty)
                        return;
                    attach = attach.TrimEnd('&');
                    param = string.Format("\"{0}\"", attach);
                    break;
                case CommandTag.E_DelayerRang:
                    param = string.Format("{0},{1}", _delayerViewModel.RangMin, _delayerViewModel.RangMax);
                    break;
                // attach is reused here as the list title shown in the storage dialog, and the
                // parameter selects the TIMER or DELAY file type.
                case CommandTag.E_TimerStorage:
                    attach = Properties.Resources.P_TIMER_FILELIST;
                    param = string.Format("{0}","TIMER");
                    break;
                case CommandTag.E_DelayStorage:
                    attach = Properties.Resources.P_DELAYER_FILELIST;
                    param = string.Format("{0}", "DELAY");
                    break;
                default:
                    break;
            }
            cmd = string.Format("{0} {1}\r\n", desc, param);
            _COM.SetParam(cmd);
            // The group uploads are not read back, so they show no success or failure tip.
            if (tag != CommandTag.E_DelayerGroups && tag != CommandTag.E_TimerGroups)
            {
                cmd = string.Format("{0}?\r\n", desc);
                _COM.QueryValue(cmd, 500, out info);
                // Compares the reply text with exactly what was sent, so a reply in any other
                // spelling counts as a failure.
                if (param.Equals(info, StringComparison.OrdinalIgnoreCase))
                {
                    switch (tag)
                    {
                        // The timer and delayer tables depend on the channel, so changing the
                        // channel reloads the matching table inside a wait box.
                        case CommandTag.E_TIMERCHSEL:
                            WaitBox.Show(this, () =>
                            {
                                SyncTimer();
                            }, Properties.Resources.P_TIPS_SYNCING);
                            break;
                        case CommandTag.E_DELAYERCHSEL:
                            WaitBox.Show(this, () =>
                            {
                                SyncDelayer();
                            }, Properties.Resources.P_TIPS_SYNCING);
                            break;
                        case CommandTag.E_IPMode:
                            // An IP mode reply of "0" shows the address panel and reads the
                            // addresses, and "1" hides it.
                            if (info.Equals("0", StringComparison.OrdinalIgnoreCase))
                            {
                                _settingViewModel.IP_Visible = Visibility.Visible;
                                _settingViewModel.IP_Expanded = true;
                                WaitBox.Show(this, () =>
                                {
                                    SyncIPAddress();
                                }, Properties.Resources.P_TIPS_SYNCING);
                            }
                            else if (info.Equals("1", StringComparison.OrdinalIgnoreCase))
                            {
                                _settingViewModel.IP_Visible = Visibility.Hidden;
                                _settingViewModel.IP_Expanded = false;
                            }
                            break;
                        default:
                            break;
                    }
                    SetTips(Properties.Resources.TIPS_EXECUTE_SUCCESSES).Foreground = Brushes.Green;
                }
                else
                {
                    SetTips(Properties.Resources.TIPS_EXECUTE_FAILED).Foreground = Brushes.Red;
                }
            }
            // Runs after the storage type has been sent. The list is read inside a wait box, and
            // each name becomes a row whose command calls FileRename, FileSave or FileLoad with
            // that row's info word.
            if(tag == CommandTag.E_TimerStorage || tag == CommandTag.E_DelayStorage)
            {
                bool ret = false;
                uint fileInfo = 0;
                string[] strArray = null;
                WaitBox.Show(this, () =>
                {
                    ret = SyncFileList(out strArray, out fileInfo);
                }, Properties.Resources.P_TIPS_SYNCING);
                if (ret)
                {
                    _storageViewModel._storagedata.Clear();
                    for (uint i = 0; i < strArray.Length; ++i)
                    {
                        // Keeps the high byte (channel and type bits) and puts the row's 1-based
                        // position in the low byte. For example, a CH2 delayer list has 0x500, so
                        // its third name gets 0x503.
                        fileInfo &= (0xff00);
                        fileInfo |= (i + 1);
                        // Each name is split on '.' into a name and a suffix. A name that is
                        // empty, or made only of NUL characters, is shown as "_".
                        string[] strArray1 = strArray[i].Split('.');
                        if(strArray1[0].Trim(new char[]{'\0'}) == string.Empty)
                        {
                            strArray1[0] = "_";
                        }
                        _storageViewModel._storagedata.Add(new StorageItemViewModel.StorageData()
                        {
                            StorageInfo = fileInfo,
                            FileName = strArray1[0],
                            History_FileName = strArray1[0],
                            FileSuffix = "." + strArray1[1],
                        });
                    }
                    foreach (var item in _storageViewModel._storagedata)
                    {
                        item.ExecuteComandRename = new RelayCommandT<uint>(FileRename);
                        item.ExecuteComandSave = new RelayCommandT<uint>(FileSave);
                        item.ExecuteComandLoad = new RelayCommandT<uint>(FileLoad);
                    }
                    fl = new FileList();
                    // The title is "CH<n> <list title>", with n taken from bits 9–10 of the first
                    // row's info word.
                    fl.Title = string.Format("CH{0} {1}",(_storageViewModel._storagedata[0].StorageInfo >> 9) & 0x03,attach);
                    fl.DataContext = _storageViewModel;
                    fl.u_dgStorage.DataContext = _storageViewModel._storagedata;
                    fl.u_dgStorage.ItemsSource = _storageViewModel._storagedata;
                    // ShowDialog blocks until the storage dialog closes; rename, save and load run
                    // from its rows meanwhile.
                    fl.ShowDialog();
                }
                else
                {
                    MessageBox.Show(Properties.Resources.P_TIPS_SYNC_FAIL);
                }
            };
        }
        /// <summary>
        /// CH3's current cannot be set in the timer table, so its current column is disabled
        /// whenever the timer channel is CH3.
        /// </summary>
        private void HandleCH3TimerCurrent(TimerItemViewModel.TimerData td)
        {
            if (_timerViewModel.SelectLocation_CHSel.Code == "CH3")
            {
                td.CurrentIsEnabled = false;
            }
            else
            {
                td.CurrentIsEnabled = true;
            }
        }
        /// <summary>
        /// For CH3 the voltage snaps to 2.5, 3.3 or 5 and the row itself is updated. For example, 6
        /// becomes 5, 3.0 becomes 2.5 and 4.2 becomes 3.3, while exactly 3.3 or 5 stays as it is.
        /// </summary>
        private void HandleCH3TimerVoltage(TimerItemViewModel.TimerData td)
        {
            if(_timerViewModel.SelectLocation_CHSel.Code == "CH3")
            {
                if(td.Voltage > 5)
                {
                    td.Voltage = 5;
                }
                else if(td.Voltage < 3.3)
                {
                    td.Voltage = 2.5;
                }
                else if(td.Voltage > 3.3 && td.Voltage < 5)
                {
                    td.Voltage = 3.3;
                }
            }
        }
        /// <summary>
        /// The sender's name decides which table's rows are all unchecked; other check boxes do
        /// nothing here.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox s = sender as CheckBox;
            if (s.Name == "TimerCheckAll")
            {
                foreach (var item in _timerViewModel._timerdata)
                {
                    item.IsChecked = false;
                }
            }
            else if(s.Name == "DelayerCheckAll")
            {
                foreach (var item in _delayerViewModel._delayerdata)
                {
                    item.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// The sender's name decides which table's rows are all checked; other check boxes do
        /// nothing here.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox s = sender as CheckBox;
            if (s.Name == "TimerCheckAll")
            {
                foreach (var item in _timerViewModel._timerdata)
                {
                    item.IsChecked = true;
                }
            }
            else if(s.Name == "DelayerCheckAll")
            {
                foreach (var item in _delayerViewModel._delayerdata)
                {
                    item.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Flips the output choice of every delayer row between the first and second entries of its
        /// list, whichever box was clicked. A row whose choice has ID 1 moves to entry 1, and any
        /// other moves to entry 0.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            foreach (var stuff in _delayerViewModel._delayerdata)
            {
                if (stuff.OutputSel != null)
                {
                    stuff.OutputSel = stuff.OutputSel.ID == 1 ? stuff.SelectionList[1] : stuff.SelectionList[0];
                }
            }
        }
        /// <summary>
        /// Only acts while the drop-down is open. Selections set by SyncDevice or by the 500 ms
        /// SyncStatus_UI are therefore not sent back to the device.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox s = sender as ComboBox;
            if (s == null || s.Tag == null || !s.IsDropDownOpen)
                return;
            CommandTag tag = (CommandTag)s.Tag;
            HandleCommand(tag);
        }
        /// <summary>
        /// Buttons carrying a CommandTag in Tag send that command; a button without a Tag is
        /// ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button s = sender as Button;
            if (s == null || s.Tag == null)
                return;
            CommandTag tag = (CommandTag)s.Tag;
            HandleCommand(tag);
        }
        /// <summary>
        /// After confirmation, stops all three timers, sends "*RST" and waits 15 seconds in a wait
        /// box. It then queues a full sync and restarts the timers. SyncHandle only posts the sync,
        /// so polling resumes before the sync runs, and the restarted tips timer clears the tip
        /// after its last interval.
        /// </summary>
        private void u_Rst_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Properties.Resources.TIPS_RESET, Properties.Resources.STR_TITLE_TIPS, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                return;
            _timeUpdateView.Stop();
            _timeReadOut.Stop();
            _timerResetTips.Stop();

            _timeUpdateView.Enabled = false;
            _timeReadOut.Enabled = false;
            _timerResetTips.Enabled = false;
            _COM.SetParam("*RST\r\n");
            WaitBox.Show(this, () => { Thread.Sleep(15000); }, Properties.Resources.TIPS_RSTTING);

            SyncHandle();

            _timeUpdateView.Enabled = true;
            _timeReadOut.Enabled = true;
            _timerResetTips.Enabled = true;
            _timeUpdateView.Start();
            _timeReadOut.Start();
            _timerResetTips.Start();
        }
    }
}
