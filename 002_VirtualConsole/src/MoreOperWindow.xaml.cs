/*
 * Options window that shows the program version, loads and saves user settings, captures a device
 * screenshot to a .bmp file, and sends an ARB file to the instrument. The ARB transfer runs on a
 * worker thread. Progress events from App.SGCOM.FileTranfer are posted through the Dispatcher to
 * UI_FileProc, which drives the progress bar and shows the final result tip. Tips clear themselves
 * four seconds after the last one is shown. Closing the window saves the settings. If a transfer
 * is still showing progress, closing asks first and sets a cancel flag, which the progress handler
 * hands back to the sender.
 */
using Virtual_Console.Model;
using Virtual_Console.DataAccess;
using System.Timers;
using System.Windows.Threading;
using Virtual_Console.View;
using Virtual_Console.Properties;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using System.Windows.Input;
using System.Reflection;
using System.Threading;
using System.IO;
using uci;
namespace Virtual_Console
{
    /// <summary>
    /// MoreOperWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MoreOperWindow : Window
    {
        /// <summary>
        /// Signature used to post ClearTips to the UI thread, because the timer raises Elapsed on a
        /// pool thread.
        /// </summary>
        private delegate void ThreadClearTips();
        /// <summary>
        /// One-shot tip timer. ShowTips restarts it, so each new tip gets a full four seconds
        /// before it is cleared.
        /// </summary>
        System.Timers.Timer _timerTips;
        PanelViewModel _panelVM;
        public MoreOperWindow(PanelViewModel vm)
        {
            InitializeComponent();
            try
            {
                Assembly currentAssem = Assembly.GetExecutingAssembly();
                AssemblyName currentAssemName = currentAssem.GetName();
                Version ver = currentAssemName.Version;
                u_textBlockVerInfo.Text = Virtual_Console.Properties.Resources.CURRENT_VERSION+ver.ToString();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            _panelVM = vm;
            ARBLoadMode = new string[] { Virtual_Console.Properties.Resources.ARB_LOAD_AS_CARRIER, Virtual_Console.Properties.Resources.ARB_LOAD_AS_MODULATE };
            // The saved index picks the load mode shown. Any value of 2 or more falls back to 0,
            // the carrier entry.
            ARBLoadModeIndex = Virtual_Console.Properties.Settings.Default.ARBLoadModeIndex;
            if (ARBLoadModeIndex >= ARBLoadMode.Length)
            {
                ARBLoadModeIndex = 0;
            }

            ARBLoad_Channel = new string[] { "CH1", "CH2" };
            // The saved index selects one of these two names. btnDownLoadARB_Click maps the chosen
            // name to a channel number.
            ARBLoad_Channel_Index = Virtual_Console.Properties.Settings.Default.ARBLoadChannelIndex;

            u_selectFolderScreenShot.Path = Virtual_Console.Properties.Settings.Default.ScreenShotDirPath;
            u_selectfileARB.Path = Virtual_Console.Properties.Settings.Default.LastARBFilePath;

            AutoConnect = Virtual_Console.Properties.Settings.Default.AUTO_CONNECT;
            // The window binds to its own properties, which raise no change notice, so it is bound
            // once they are filled; AutoConnect forwards to the panel view model.
            this.DataContext = this;

            _timerTips = new System.Timers.Timer(4000);
            _timerTips.Elapsed += new ElapsedEventHandler(_timerTips_Elapsed);
            // With AutoReset off, Elapsed fires once per Start instead of repeating every four
            // seconds.
            _timerTips.AutoReset = false;

            // The channel chooser is shown only for these six built-in device names, compared
            // without regard to case. Every other device gets CH_ALL at download time.
            if (String.Compare(AppSetting.DevParams.BuildInName,AppSetting.DevNames.SG_UTG4162A,true)==0
                || String.Compare(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4122A, true) == 0
                || String.Compare(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4102A, true) == 0
                || String.Compare(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4082A, true) == 0
                || String.Compare(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2025A_NEW, true) == 0
                || String.Compare(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2000B, true) == 0
                )
            {
                u_tbItemNameCH.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                u_tbItemNameCH.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The channel content item follows its name item, so both are shown or both are
            // collapsed.
            u_tbItemCH.Visibility = u_tbItemNameCH.Visibility;
        }

        public string[] ARBLoadMode { get; set; }
        public int ARBLoadModeIndex { get; set; }

        public string[] ARBLoad_Channel { get; set; }
        public int ARBLoad_Channel_Index { get; set; }

        /// <summary>
        /// Raised from the transfer worker thread after a successful ARB write, not on the UI
        /// thread.
        /// </summary>
        public event EventHandler UpdateScreen;
        public bool AutoConnect
        {
            get
            {
                return _panelVM.AutoConnect;
            }
            set
            {
                _panelVM.AutoConnect = value;
            }
        }

        public string ScreenShotSavPath
        {
            get { return u_selectFolderScreenShot.Path; }
        }

        #region=================事件处理================
        private void _timerTips_Elapsed(object sender, ElapsedEventArgs e)
        {
            Console.WriteLine("Tips timer elapsed...");
            // The timer callback runs off the UI thread, so clearing the tip text is posted to the
            // window's Dispatcher.
            this.Dispatcher.BeginInvoke(new ThreadClearTips(ClearTips), DispatcherPriority.Normal, null);
        }
        private void UpdateScreenView()
        {
            if (this.UpdateScreen != null)
            {
                UpdateScreen(this, new EventArgs());
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ClearTips()
        {
            tbTips.Text = String.Empty;
        }

        private void btnCaptureScreenShot_Click(object sender, RoutedEventArgs e)
        {
            // Screenshots are refused while the panel reports a connection error or AppSetting
            // says the link is down.
            if (this._panelVM.IsConnectError || AppSetting.IsConnectedOK()!=true)
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_CONNECT_BREAK_FUN_DISABLE);
                return;
            }

            // The chosen folder is stored in the view model before the empty check, so even an
            // empty path is stored there.
            _panelVM.ScreenShotSaveDir = u_selectFolderScreenShot.Path;
            string dirPath = u_selectFolderScreenShot.Path;
            if (dirPath == String.Empty)
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_PATH_EMPTY);
                return;
            }

            string filePath = AppSetting.GetScreenshotFilePath(dirPath, ".bmp");

            bool r = false;
            // This capture runs synchronously on the UI thread. Its true or false result decides
            // the success or failure tip.
            r = App.SGCOM.CaptureScreen(filePath);

            ShowCMDResult(r, Virtual_Console.Properties.Resources.TIPS_OPER_CAPTURE_SCREEN);
        }

        /// <summary>
        /// Device error text from the last ARB write. It is set on the worker thread and read by
        /// UI_FileProc.
        /// </summary>
        string _lastUCIError;
        private void btnDownLoadARB_Click(object sender, RoutedEventArgs e)
        {
            if (this._panelVM.IsConnectError || AppSetting.IsConnectedOK() != true)
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_CONNECT_BREAK_FUN_DISABLE);
                return;
            }

            string filePath = u_selectfileARB.Path;
            if (filePath == String.Empty)
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_CHOOSE_FILE_FIRST);
                return;
            }

            if (!File.Exists(filePath))
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_FILE_NO_EXIST);
                return;
            }
            try
            {

                // The mode is chosen by comparing the selected display string with the carrier
                // resource text. Any other entry loads the file as a modulation file.
                uci.ARBWriteMode ARB_Load_Mode = this.ARBLoadMode[ARBLoadModeIndex] == Virtual_Console.Properties.Resources.ARB_LOAD_AS_CARRIER ? uci.ARBWriteMode.ARB_LOAD_CARRIER_FILE : uci.ARBWriteMode.ARB_LOAD_Modulate_FILE;
                // Stays CH_ALL when the selected name is neither "CH1" nor "CH2".
                uci.SGCHNo CH = uci.SGCHNo.CH_ALL;
                if (ARBLoad_Channel[ARBLoad_Channel_Index]=="CH1")
                {
                    CH = uci.SGCHNo.CH1;
                }
                else if (ARBLoad_Channel[ARBLoad_Channel_Index]=="CH2")
                {
                    CH = uci.SGCHNo.CH2;
                }

                Thread thread = new Thread(TranferARBFile);
                ARBParam param = new ARBParam();
                param.Path = u_selectfileARB.Path;
                param.CH = CH;
                param.Mode = ARB_Load_Mode;
                // The handler is attached for this transfer and detached when its write returns;
                // no earlier call's error text is left to show.
                App.SGCOM.FileTranfer += new EventHandler<FileTransferArgs>(SGCOM_FileTranfer);
                _lastUCIError = null;
                thread.Start(param);
            }
            catch (System.Exception ex)
            {
                ShowCMDResult(false, Virtual_Console.Properties.Resources.TIPS_TRANSFER_ARB, ex.Message);
            }            
        }

        /// <summary>
        /// Worker-thread body of a download. It takes the ARBParam built by the click handler and
        /// blocks on WriteARBFile until the write ends or times out.
        /// </summary>
        private void TranferARBFile(object arg)
        {
            ARBParam param = arg as ARBParam;
            // The device time limit is 100000 for the UTG2000B and 30000 for every other device,
            // in whatever unit WriteARBFile uses.
            uint waitTime = (uint)(String.Compare(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2000B, true) == 0 ? 100000 : 30000);
            int r = App.SGCOM.WriteARBFile(param.Path, param.CH, param.Mode, FileMedium.FM_RAM, waitTime);
            // Read right after the write on the same worker thread, so the detail text belongs to
            // this call; UI_FileProc shows it with the result, or nothing if the last progress
            // frame is shown before this line runs.
            _lastUCIError = uci.UCIInterop.GetLastError();
            App.SGCOM.FileTranfer -= new EventHandler<FileTransferArgs>(SGCOM_FileTranfer);
            // On success no result is posted from here. The success tip comes from UI_FileProc
            // when the last progress frame arrives.
            if (r >= 0)
            {
                UpdateScreenView();
                Thread.Sleep(1000);
                return;
            }
            else
            {
                // On failure, null arguments and the negative code are posted. UI_FileProc then
                // takes its failure branch without reading the arguments.
                Thread_UI_FileProc(null, r);
                return;
            }
        }
        /// <summary>
        /// Set by Window_Closing when the user chooses to cancel. Cleared when a new transfer's
        /// first frame arrives.
        /// </summary>
        bool _IsCancelFileTransfer = false;
        private void SGCOM_FileTranfer(object sender, FileTransferArgs e)
        {
            // A progress frame is forwarded with r = 0, so UI_FileProc treats it as progress, not
            // failure.
            Thread_UI_FileProc(e,0);
            // Returning -1 from the event tells the sender to stop the transfer. This is checked
            // once per frame.
            e.Return = _IsCancelFileTransfer ? -1 : 0;
        }
        private delegate void ThreadProcBarProc(FileTransferArgs e,int r);
        private void Thread_UI_FileProc(FileTransferArgs e,int r)
        {
            // BeginInvoke does not wait, so the worker thread keeps transferring while the bar
            // updates.
            this.Dispatcher.BeginInvoke(new ThreadProcBarProc(UI_FileProc), DispatcherPriority.Normal, e,r);
        }
        private void UI_FileProc(FileTransferArgs e, int r)
        {
            bool bExit = false;
            if (r >= 0)
            {
                // FrameCount -1 marks the start of a transfer. It shows the bar, sizes it to
                // FrameSum and clears any earlier cancel request.
                if (e.FrameCount == -1)
                {
                    this.u_procBar.Visibility = Visibility.Visible;
                    this.u_procBar.Maximum = e.FrameSum;
                    _IsCancelFileTransfer = false;
                    return;
                }
                this.u_procBar.Value = e.FrameCount;
                // The transfer counts as finished when the counts meet. For example, with FrameSum
                // 50 the frame with FrameCount 50 ends it.
                bExit = e.FrameCount == e.FrameSum;

            }
            else
            {
                bExit = true;
            }
           
            if (bExit)
            {
                ShowCMDResult((r >= 0), Virtual_Console.Properties.Resources.TIPS_TRANSFER_ARB,_lastUCIError);
                // Hiding the bar also ends the close prompt, because Window_Closing tests the
                // bar's IsVisible.
                this.u_procBar.Visibility = Visibility.Hidden;
            }
        }

        private void ShowTips(string tips)
        {
            tbTips.Text = tips;
            // Stop and then Start restarts the countdown, so an older tip's timer cannot clear
            // this newer tip early.
            _timerTips.Stop();
            _timerTips.Start();
        }
        private void ShowCMDResult(bool r, string cmdDescription,string detailMessage=null)
        {
            // The detail is always wrapped in braces. A null detail shows as "{}", for example
            // "…failed{}".
            ShowTips(cmdDescription + (r ? Virtual_Console.Properties.Resources.TIPS_EXECUTE_SUCCESSES : Virtual_Console.Properties.Resources.TIPS_EXECUTE_FAILED) +"{"+ detailMessage +"}");
        }

        /// <summary>
        /// Persists the current choices to user settings and also pushes the screenshot folder to
        /// AppSetting for other code.
        /// </summary>
        private void OnWndClose(object sender, EventArgs e)
        {
             Virtual_Console.Properties.Settings.Default.ARBLoadModeIndex = ARBLoadModeIndex;
             Virtual_Console.Properties.Settings.Default.ScreenShotDirPath = u_selectFolderScreenShot.Path;
             AppSetting.ScreenShotDir = u_selectFolderScreenShot.Path;
            Virtual_Console.Properties.Settings.Default.LastARBFilePath = u_selectfileARB.Path;
            Virtual_Console.Properties.Settings.Default.AUTO_CONNECT = AutoConnect;
            Virtual_Console.Properties.Settings.Default.ARBLoadChannelIndex = ARBLoad_Channel_Index;
            Virtual_Console.Properties.Settings.Default.Save();
        }

        private void OnPreKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window. This goes through Window_Closing, so a running transfer
            // still asks first.
            if (sender is MoreOperWindow && e.Key == Key.Escape)
            {
                this.Close();
                return;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The window stays open while the progress bar is visible, unless the user answers Yes
            // to cancel. In that case the flag is set and the window closes.
            e.Cancel = u_procBar.IsVisible;
            if (u_procBar.IsVisible)
            {
                if (MessageBox.Show("正在传输文件！ 是否取消？", "文件传输", MessageBoxButton.YesNo)==MessageBoxResult.Yes)
                {
                    _IsCancelFileTransfer=true;
                    e.Cancel = false;
                }               
            }
        }
        #endregion
    }
}
