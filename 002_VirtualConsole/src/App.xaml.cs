/*
 * Starts the virtual console and keeps its connection to one device. The command line supplies the
 * connection address, the built-in device name and the display name, and these go into
 * AppSetting.DevParams. Startup then brings another running process of the same name to the
 * foreground, sets the UI culture from the current user's registry, and opens the device
 * connection before it chooses and shows a panel window. The built-in name decides the device type
 * and class, and the class picks which ucisgcom subclass is stored in the static SGCOM, which
 * later reads, writes, reconnects and the exit handler all share. Device insert and remove
 * notifications drive reconnects and disconnects, and OnExit closes the connection and releases
 * the interop layer.
 */
using System;
using System.Text;
using System.Windows;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using uci;
using System.Diagnostics;
using Virtual_Console.DataAccess;
using Virtual_Console.View;
using Virtual_Console.Model;
using VisaService;

namespace Virtual_Console
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// These user32 imports are used only by SetProcTopmost, to restore and activate the main
        /// window of another process of the same name.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// The steps run in a fixed order. The arguments must fill AppSetting.DevParams before
        /// BuildConnect reads them, and the connection must be open before CreateView builds panels
        /// that work through SGCOM. If the connection fails, its status code r becomes the
        /// application's exit code. Any exception in these steps is shown in a message box and ends
        /// the application.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);
                HandleStartupArgs(e);
                SetProcTopmost();
                SetLanguage();

                // r receives the UCI status of the last Open attempt. It stays 0 when BuildConnect
                // returns before opening, as it does for an unsupported type or on the UTG900
                // path.
                int r = 0;
                if (!BuildConnect(out r))
                {
                    System.Windows.Application.Current.Shutdown(r);
                    return;
                }

                AppSetting.ScreenShotDir = Virtual_Console.Properties.Settings.Default.ScreenShotDirPath;

                // IsUTP330XC also matches the UTG900 name, so neither the power-supply names nor
                // UTG900 get key maps built here.
                if (!this.IsUTP330XC(AppSetting.DevParams.BuildInName))
                {
                    KeyManager.CreateMaps(AppSetting.DevParams.BuildInName);
                }

                this.CreateView();

                // CreateView creates _screenViewPanel only for the UTG2000A-style and
                // UTG4000A-style names. Every other window skips the display name, the timer-based
                // connection check and the ReConnect hook.
                if (this._screenViewPanel != null)
                {
                    this._screenViewPanel.DeviceDisplayName = AppSetting.DevParams.DisplayName;
                    this._screenViewPanel.EnableCheckConnect(AppSetting.EnableTimerCheckConnect);
                    // A reconnect raised by the panel calls ReConnectDevice(false), so a failure
                    // shows no message box.
                    this._screenViewPanel.ReConnect += new EventHandler(_screenViewPanel_ReConnect);
                }

                this._Window.Closed += new EventHandler(window_Closed);
                this._Window.Show();
            }
            catch (Exception exp)
            {
                MessageBox.Show("Startup Error:" + exp.Message);
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// At least three arguments are expected: the connection address, the built-in name and the
        /// display name. An optional fourth argument is stored as SaleWay. For example, the
        /// arguments "A N D" set ConnectAddr to A, BuildInName to N and DisplayName to D, and leave
        /// SaleWay unchanged.
        /// </summary>
        private void HandleStartupArgs(StartupEventArgs e)
        {
            if (e.Args.Length < 3)
            {
                MessageBox.Show(Virtual_Console.Properties.Resources.STR_INVALID_START_ARGS);
                System.Windows.Application.Current.Shutdown();
                return;
            }
            if (e.Args.Length > 0)
            {
                AppSetting.DevParams.ConnectAddr = e.Args[0];
                AppSetting.DevParams.BuildInName = e.Args[1];
                AppSetting.DevParams.DisplayName = e.Args[2];
                if (e.Args.Length > 3)
                {
                    AppSetting.DevParams.SaleWay = e.Args[3];
                }
                // Only the first three arguments are echoed to the console; SaleWay is not
                // printed.
                string startLog = "Args[0]: " + AppSetting.DevParams.ConnectAddr + "\r\nArgs[1] : " + AppSetting.DevParams.BuildInName + "\r\nArgs[2] : " + AppSetting.DevParams.DisplayName;
                Console.WriteLine(startLog);
            }
        }

        /// <summary>
        /// Lists the processes that share this process's name and skips its own Id. The first other
        /// match found has its main window restored if it is minimized and then activated, and the
        /// loop ends there. Startup of this instance continues afterwards either way.
        /// </summary>
        private void SetProcTopmost()
        {
            Process current = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcesses();
            Process[] procs1 = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);

            foreach (Process p in procs1)
            {
                if (current.Id == p.Id)
                    continue;

                IntPtr hWnd = p.MainWindowHandle;

                // 9 is the Win32 SW_RESTORE show command, which brings back a minimized window
                // before it is put in the foreground.
                if (IsIconic(hWnd))
                    ShowWindowAsync(hWnd, 9);

                SetForegroundWindow(hWnd);
                return;
            }
        }

        /// <summary>
        /// Both the thread's formatting culture and its UI culture come from the same registry
        /// value, and that language is also passed to the UCI layer. For example, "en-US" produces
        /// the attribute string "lang:en-US;devchange:1;".
        /// </summary>
        private void SetLanguage()
        {
            string lang = this.LoadUILanguage();
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);

            // The attribute is sent with UCIInterop.InvalidSession as the session handle, since
            // SetLanguage runs before BuildConnect opens anything.
            UCIInterop.SetAttribute(UCIInterop.InvalidSession, string.Format("lang:{0};devchange:1;", lang), null, 0);
        }

        /// <summary>
        /// If the registry key or the LANG value is missing, OpenSubKey or GetValue returns null,
        /// and the dereference that follows throws. The catch then falls back to "en-US" and writes
        /// the exception message to the console.
        /// </summary>
        private string LoadUILanguage()
        {
            string lang = null;
            try
            {
                RegistryKey rootKey = Registry.CurrentUser;
                using (RegistryKey language = rootKey.OpenSubKey(@"Software\TIM\GB", false))
                {
                    lang = language.GetValue("LANG").ToString();
                }
            }
            catch (Exception exp)
            {
                lang = "en-US";
                Console.WriteLine(exp.Message);
            }
            return lang;
        }

        /// <summary>
        /// Sends the identification query and keeps the reply text up to its first '%' as the
        /// device name. If that name differs from DisplayName, SGCOM is closed and false is
        /// returned. A reply of zero or fewer bytes counts as a match, and a null SGCOM returns
        /// false.
        /// </summary>
        private bool QueryConnectDeviceType()
        {
            if (SGCOM == null)
            {
                return false;
            }

            // The reply can use at most the 54 bytes of this buffer.
            byte[] buf = new byte[54];
            int count = SGCOM.Read("IDN?;", buf, 1000);
            if (count > 0)
            {
                string outStr = Encoding.ASCII.GetString(buf, 0, count);
                string name = outStr.Split(new char[] { '%' })[0];
                if (AppSetting.DevParams.DisplayName.CompareTo(name) != 0)
                {
                    SGCOM.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Derives the device type and class, creates the matching SGCOM instance and opens it with
        /// one retry. It then subscribes to device changes, sends the "local:2" command, parses the
        /// connection and USB tags, and sets timing values. ReConnectDevice calls it again later.
        /// When isNeedShowResult is false, every failure is reported only through the return value
        /// and r.
        /// </summary>
        private bool BuildConnect(out int r, bool isNeedShowResult = true)
        {
            r = 0;

            // The built-in name is given to ucicom before type detection and before any instance
            // is created.
            ucicom.DeviceName = AppSetting.DevParams.BuildInName;
            if (!this.AnalysisDeviceType())
            {
                if (isNeedShowResult)
                {
                    System.Windows.MessageBox.Show(Virtual_Console.Properties.Resources.STR_START_UNSUPPORT_DEV_TYPE);
                }
                return false;
            }

            // Each call assigns a new instance to SGCOM, so the event subscription below is
            // attached to the new object. The UTG900 class does not use SGCOM at all and returns
            // from inside this switch.
            switch (AppSetting.DevParams.DeviceClass)
            {
                case DeviceClassType.UTG2000A:
                case DeviceClassType.UTG1000A:
                case DeviceClassType.UTG6000B:
                    SGCOM = new uci_utg2025a();
                    break;
                case DeviceClassType.UTG4000A:
                    SGCOM = new uci_utg4162a();
                    break;
                case DeviceClassType.UTP330XC:
                    SGCOM = new uci_utp3303c();
                    break;
                case DeviceClassType.UTP3305S:
                    SGCOM = new uci_utp3305s();
                    break;
                case DeviceClassType.UTG900:
                    // The text between "[VISA:" and the next "]" becomes the VISA address, and
                    // adding 6 skips the tag itself. For example, "…[VISA:X]…" gives "X". With no
                    // closing bracket, visaAddress stays empty.
                    string visaAddress = string.Empty;
                    int startIndex = AppSetting.DevParams.ConnectAddr.IndexOf("[VISA:", 0);
                    if (startIndex != -1)
                    {
                        startIndex += 6;
                    }
                    int endIndex = AppSetting.DevParams.ConnectAddr.IndexOf("]", startIndex);
                    if (endIndex != -1)
                    {
                        visaAddress = AppSetting.DevParams.ConnectAddr.Substring(startIndex, endIndex - startIndex);
                    }
                    // This must run before the next line replaces ConnectAddr, because the "[T:"
                    // tag exists only in the original address string.
                    AnalysisCOMType();
                    AppSetting.DevParams.ConnectAddr = visaAddress;
                    // The VISA helper is created only to test that the address can be opened, and
                    // it is destroyed again at once. On success true is returned and SGCOM keeps
                    // whatever it held before. The UTG900 panel later receives the bare address
                    // from ConnectAddr.
                    VisaService.VisaService visaService = new VisaService.VisaService();
                    VisaHelper visaHelper = visaService.AddVisaHelper(visaAddress);
                    if (visaHelper == null)
                    {
                        return false;
                    }
                    else
                    {
                        visaService.DestroyVisaHelper(visaAddress);
                        return true;
                    }
            }

            // Open is tried up to twice, each time with 2000 as the timeout and with a 2-second
            // pause between the attempts. r holds the result of the second attempt whenever the
            // first one fails.
            try
            {
                r = SGCOM.Open(AppSetting.DevParams.ConnectAddr, 2000);
                if (UCIInterop.UCIError(r))
                {
                    Thread.Sleep(2000);
                    r = SGCOM.Open(AppSetting.DevParams.ConnectAddr, 2000);
                }
                if (UCIInterop.UCIError(r))
                {
                    if (isNeedShowResult)
                    {
                        // The message shows the resource text, the status code r and the interop
                        // layer's last error text.
                        System.Windows.MessageBox.Show(string.Format("{0}({1}) : {2}", Virtual_Console.Properties.Resources.STR_CONNECT_ERROR, r, UCIInterop.GetLastError()), "Pane");
                    }
                    return false;
                }

                // The handler is attached only after a successful open, so device insert and
                // remove events can reach SGCOM_DeviceChangeEvent.
                SGCOM.DeviceChangeEvent += new EventHandler<DevChangeArgs>(SGCOM_DeviceChangeEvent);
                SGCOM.Write("local:2", 1000);

                // The COM type must be known first, because AnalysisUSBDevice returns at once
                // unless the type is USB.
                AnalysisCOMType();
                AnalysisUSBDevice();

                // Timing values are changed only for the types listed here, and every other type
                // keeps what AppSetting already holds. UTG2025A_NEW and UTG2000B get a 50 click
                // interval on both USB and TCPIP, and on TCPIP they also get 100 for key and
                // capture. A reconnect applies these values again.
                switch (AppSetting.DevParams.Type)
                {
                    case DeviceType.UTG1000A:
                        AppSetting.TimeSpan_UpdateView = 500;
                        break;
                    case DeviceType.UTG2025A:
                    case DeviceType.UTG2062A:
                        AppSetting.TimeSpan_Key_And_Capture = 100;
                        break;
                    case DeviceType.UTG2025A_NEW:
                    case DeviceType.UTG2000B:
                        switch (AppSetting.DevParams.COMType)
                        {
                            case COMType.USB:
                                AppSetting.TimeSpan_Click = 50;
                                break;
                            case COMType.TCPIP:
                                AppSetting.TimeSpan_Click = 50;
                                AppSetting.TimeSpan_Key_And_Capture = 100;
                                break;
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                if (isNeedShowResult)
                {
                    System.Windows.MessageBox.Show(exp.Message);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// A case-insensitive match against five names: UTP_3305C, UTP_3303C, UTP_330XC, UTP_3305S
        /// and SG_UTG900.
        /// </summary>
        private bool IsUTP330XC(string name)
        {
            if (string.Compare(name, AppSetting.DevNames.UTP_3305C, true) == 0 ||
                string.Compare(name, AppSetting.DevNames.UTP_3303C, true) == 0 ||
                string.Compare(name, AppSetting.DevNames.UTP_330XC, true) == 0 ||
                string.Compare(name, AppSetting.DevNames.UTP_3305S, true) == 0 ||
                string.Compare(name, AppSetting.DevNames.SG_UTG900, true) == 0)
            {
                return true;
            }
            return false;
        }

        private bool IsNameEqual(string name, string typeName)
        {
            return string.Compare(name, typeName, true) == 0;
        }

        /// <summary>
        /// Maps the built-in name to DeviceType using case-insensitive comparisons, then maps
        /// DeviceType to DeviceClass. When no name matches, Type keeps whatever value it held
        /// before, and the switch works from that value. The default branch still accepts any name
        /// that IsUTP330XC matches as a UTP330XC class, and otherwise it returns false, which
        /// BuildConnect reports as an unsupported device.
        /// </summary>
        private bool AnalysisDeviceType()
        {
            if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4162A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG4162A;
            }

            if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4122A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG4122A;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4102A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG4102A;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4082A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG4082A;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG4000A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG4000A_X;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2122A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG2122A;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2062A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG2062A;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2025A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG2025A;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2025A_NEW))
            {
                AppSetting.DevParams.Type = DeviceType.UTG2025A_NEW;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG1000A))
            {
                AppSetting.DevParams.Type = DeviceType.UTG1000A;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG6000B))
            {
                AppSetting.DevParams.Type = DeviceType.UTG6000B;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG2000B))
            {
                AppSetting.DevParams.Type = DeviceType.UTG2000B;
            }

            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.UTP_3303C))
            {
                AppSetting.DevParams.Type = DeviceType.UTP3303C;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.UTP_3305C))
            {
                AppSetting.DevParams.Type = DeviceType.UTP3305C;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.UTP_3305S))
            {
                AppSetting.DevParams.Type = DeviceType.UTP3305S;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG1000L))
            {
                AppSetting.DevParams.Type = DeviceType.UTG1000L;
            }
            else if (this.IsNameEqual(AppSetting.DevParams.BuildInName, AppSetting.DevNames.SG_UTG900))
            {
                AppSetting.DevParams.Type = DeviceType.UTG900;
            }


            // Several device types share one class; for example, every UTG2xxx variant and
            // UTG2000B map to UTG2000A, and that class decides which SGCOM subclass BuildConnect
            // creates.
            switch (AppSetting.DevParams.Type)
            {
                case DeviceType.UTG2025A:
                case DeviceType.UTG2025A_NEW:
                case DeviceType.UTG2062A:
                case DeviceType.UTG2122A:
                case DeviceType.UTG2000B:
                    AppSetting.DevParams.DeviceClass = DeviceClassType.UTG2000A;
                    break;
                case DeviceType.UTG1000A:
                case DeviceType.UTG1000L:
                    AppSetting.DevParams.DeviceClass = DeviceClassType.UTG1000A;
                    break;
                case DeviceType.UTG6000B:
                    AppSetting.DevParams.DeviceClass = DeviceClassType.UTG6000B;
                    break;
                case DeviceType.UTG4162A:
                case DeviceType.UTG4122A:
                case DeviceType.UTG4102A:
                case DeviceType.UTG4082A:
                case DeviceType.UTG4000A_X:
                    AppSetting.DevParams.DeviceClass = DeviceClassType.UTG4000A;
                    break;
                case DeviceType.UTP3303C:
                case DeviceType.UTP3305C:
                    AppSetting.DevParams.DeviceClass = DeviceClassType.UTP330XC;
                    break;
                case DeviceType.UTP3305S:
                    AppSetting.DevParams.DeviceClass = DeviceClassType.UTP3305S;
                    break;
                case DeviceType.UTG900:
                    AppSetting.DevParams.DeviceClass = DeviceClassType.UTG900;
                    break;
                default:
                    if (this.IsUTP330XC(AppSetting.DevParams.BuildInName))
                    {
                        AppSetting.DevParams.DeviceClass = DeviceClassType.UTP330XC;
                    }
                    else
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Takes the text between "[T:" and the next "]" and sets COMType for "usb", "TCPIP" or
        /// "COM", ignoring case. For example, "[T:tcpip]" gives TCPIP. Any other text, or no
        /// closing bracket, leaves COMType unchanged.
        /// </summary>
        private void AnalysisCOMType()
        {
            int startIndex = AppSetting.DevParams.ConnectAddr.IndexOf("[T:", 0);
            if (startIndex != -1)
            {
                startIndex += 3;
            }
            int endIndex = AppSetting.DevParams.ConnectAddr.IndexOf("]", startIndex);
            if (endIndex != -1)
            {
                string strCOMType = AppSetting.DevParams.ConnectAddr.Substring(startIndex, endIndex - startIndex);
                if (string.Compare(strCOMType, "usb", true) == 0)
                {
                    AppSetting.DevParams.COMType = COMType.USB;
                    return;
                }
                if (string.Compare(strCOMType, "TCPIP", true) == 0)
                {
                    AppSetting.DevParams.COMType = COMType.TCPIP;
                    return;
                }
                if (string.Compare(strCOMType, "COM", true) == 0)
                {
                    AppSetting.DevParams.COMType = COMType.COM;
                    return;
                }
            }
        }

        /// <summary>
        /// For USB connections only, the hex digits after "[PID:0x" and after "[VID:0x", up to the
        /// next "]", are parsed in base 16. For example, "[PID:0x1A2B]" gives 6699.
        /// SGCOM_DeviceChangeEvent later uses these ids to ignore other USB devices.
        /// </summary>
        private void AnalysisUSBDevice()
        {
            if (AppSetting.DevParams.COMType != COMType.USB)
            {
                return;
            }

            string[] subStrList = null;
            subStrList = AppSetting.DevParams.ConnectAddr.Split(new string[] { "[PID:0x" }, StringSplitOptions.RemoveEmptyEntries);
            if (subStrList.Length > 1)
            {
                int offset = subStrList[1].IndexOf(']');
                AppSetting.USBDevice.USBPID = Convert.ToInt32(subStrList[1].Substring(0, offset), 16);
            }
            subStrList = AppSetting.DevParams.ConnectAddr.Split(new string[] { "[VID:0x" }, StringSplitOptions.RemoveEmptyEntries);
            if (subStrList.Length > 1)
            {
                int offset = subStrList[1].IndexOf(']');
                AppSetting.USBDevice.USBVID = Convert.ToInt32(subStrList[1].Substring(0, offset), 16);
            }
        }

        /// <summary>
        /// For a panel view, it reconnects only when AutoConnect is on, records a failure in
        /// IsConnectError, and restarts the panel on success. For the UTG1000L view model, it
        /// always reconnects with messages shown and hands the new SGCOM to the view model as
        /// uci_utg2025a, which is null if SGCOM is another type. Any other window does nothing
        /// here.
        /// </summary>
        private void ReConnectDevice(bool isNeedShowMsgBox = true)
        {
            if (this._screenViewPanel != null)
            {
                if (this._screenViewPanel.AutoConnect)
                {
                    int r = 0;
                    this._screenViewPanel.IsConnectError = !BuildConnect(out r, isNeedShowMsgBox);
                    if (!this._screenViewPanel.IsConnectError)
                    {
                        this._screenViewPanel.Start();
                    }
                }
            }
            else if(this._utg1000LviewModel!=null)
            {
                int r = 0;
                BuildConnect(out r, true);

                this._utg1000LviewModel._COM = SGCOM as uci_utg2025a;
            }
        }

        /// <summary>
        /// This handler is attached both to SGCOM and to any CtrlPanelWnd window. On a USB
        /// connection, events whose PID or VID differ from the parsed ids are ignored; on other
        /// connection types, every event is acted on.
        /// </summary>
        private void SGCOM_DeviceChangeEvent(object sender, DevChangeArgs e)
        {
            if (AppSetting.DevParams.COMType == COMType.USB)
            {
                if (e.PID != AppSetting.USBDevice.USBPID || e.VID != AppSetting.USBDevice.USBVID)
                {
                    return;
                }
            }
            switch (e.Event)
            {
                case USBChangeEvent.Inserted:
                    this.ReConnectDevice();
                    // As after the timer's reconnect: the windows take up the new session.
                    if (this._screenViewPanel != null && !this._screenViewPanel.IsConnectError)
                    {
                        this._screenViewPanel.InitView();
                    }
                    break;
                case USBChangeEvent.Removed:
                    // On removal, a panel view disconnects through its view model, the UTG1000L
                    // view closes SGCOM directly, and other windows only see the message.
                    MessageBox.Show("Removed");
                    if (this._screenViewPanel != null)
                    {
                        this._screenViewPanel.Disconnect();
                    }
                    else if(this._utg1000LviewModel!=null)
                    {
                        SGCOM.Close();
                    }

                    // Blocks the calling thread for one second after every removal before the
                    // handler returns.
                    Thread.Sleep(1000);
                    break;
                default: break;
            }
        }

        void _screenViewPanel_ReConnect(object sender, EventArgs e)
        {
            this.ReConnectDevice(false);
        }

        /// <summary>
        /// Chooses the window by exact, case-sensitive CompareTo on the built-in name, unlike the
        /// case-insensitive matching in AnalysisDeviceType. So a name that differs only in letter
        /// case may pass detection but still reach the unsupported branch here.
        /// </summary>
        private void CreateView()
        {
            string strName = AppSetting.DevParams.BuildInName;
            if (strName.CompareTo(AppSetting.DevNames.SG_UTG2062A) == 0 ||
                strName.CompareTo(AppSetting.DevNames.SG_UTG2025A) == 0 ||
                strName.CompareTo(AppSetting.DevNames.SG_UTG1000A) == 0 ||
                strName.CompareTo(AppSetting.DevNames.SG_UTG6000B) == 0 ||
                strName.CompareTo(AppSetting.DevNames.SG_UTG2025A_NEW) == 0 ||
                strName.CompareTo(AppSetting.DevNames.SG_UTG2122A) == 0 ||
                strName.CompareTo(AppSetting.DevNames.SG_UTG2000B) == 0)
            {
                // 391734 equals 480 × 272 × 3 + 54, the size of a 24-bit bitmap of the 480×272
                // panel plus 54 header bytes. The same formula gives 1152054 for 800×480 below.
                ucisgcom.BitmapFileSize = 391734;
                // UTG1000A, UTG2025A_NEW and UTG2000B deliver 32-bit pixels; the other names in
                // this group use 24-bit pixels.
                if (strName.CompareTo(AppSetting.DevNames.SG_UTG1000A) == 0 ||
                    strName.CompareTo(AppSetting.DevNames.SG_UTG2025A_NEW) == 0 ||
                    strName.CompareTo(AppSetting.DevNames.SG_UTG2000B) == 0)
                {
                    this._screenViewPanel = new PanelViewModel(480, 272, PixelFormats.Bgr32, SG_COM_LIB.DataAccess.ImageFormat.Pixels);
                }
                else
                {
                    this._screenViewPanel = new PanelViewModel(480, 272, PixelFormats.Bgr24, SG_COM_LIB.DataAccess.ImageFormat.Pixels);
                }

                MainWindow wnd = new MainWindow(_screenViewPanel);
                wnd.InitWindow();
                this._Window = wnd;
            }
            else if (strName.CompareTo(AppSetting.DevNames.SG_UTG4162A) == 0 ||
                     strName.CompareTo(AppSetting.DevNames.SG_UTG4122A) == 0 ||
                     strName.CompareTo(AppSetting.DevNames.SG_UTG4102A) == 0 ||
                     strName.CompareTo(AppSetting.DevNames.SG_UTG4082A) == 0 ||
                     strName.CompareTo(AppSetting.DevNames.SG_UTG4000A) == 0)
            {
                ucisgcom.BitmapFileSize = 1152054;
                this._screenViewPanel = new PanelViewModel(800, 480, PixelFormats.Bgr32, SG_COM_LIB.DataAccess.ImageFormat.Pixels);
                PanelUTG4000A wnd = new PanelUTG4000A(this._screenViewPanel, strName);
                wnd.InitWindow();
                this._Window = wnd;
            }
            else if (strName.CompareTo(AppSetting.DevNames.SG_UTG1000L) == 0)
            {
                // UTG1000L gets its own view model and no PanelViewModel, so ReConnectDevice and
                // the removal handling take the view-model branch for it.
                this._utg1000LviewModel = new UTG1000LViewModel();
                this._Window = new PanelUTG1000L(this._utg1000LviewModel);
            }
            else if (strName.CompareTo(AppSetting.DevNames.SG_UTG900) == 0)
            {
                // By this point ConnectAddr holds only the bare VISA address, because BuildConnect
                // replaced it.
                this._Window = new View.UTG900.PanelView(AppSetting.DevParams.ConnectAddr);
            }
            else if (this.IsUTP330XC(strName))
            {
                if (string.Compare(strName, AppSetting.DevNames.UTP_3305S, true) == 0)
                {
                    this._Window = new PanelUTP3305S();
                }
                else
                {
                    this._Window = new PowerApp();
                }
            }
            else
            {
                // An unsupported name leaves _Window null and creates no view model.
                System.Windows.MessageBox.Show(Virtual_Console.Properties.Resources.STR_START_UNSUPPORT_DEV_TYPE);
            }

            if (this._Window != null)
            {
                // Windows derived from CtrlPanelWnd raise their own device change events, which
                // are routed to the same handler as SGCOM's.
                var ctrl = this._Window as CtrlPanelWnd;
                if (ctrl != null)
                {
                    ctrl.DeviceChangeEvent += new EventHandler<DevChangeArgs>(SGCOM_DeviceChangeEvent);
                }
            }
        }
        private void window_Closed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// At most one of _screenViewPanel and _utg1000LviewModel is set, and which one decides the
        /// branch taken in ReConnectDevice and SGCOM_DeviceChangeEvent.
        /// </summary>
        private Window _Window;
        private PanelViewModel _screenViewPanel;
        private UTG1000LViewModel _utg1000LviewModel;
        /// <summary>
        /// The one connection shared by the whole application; BuildConnect replaces it on each
        /// connect and reconnect, and OnExit closes it.
        /// </summary>
        private static ucisgcom _sgcom;
        public static ucisgcom SGCOM
        {
            get { return _sgcom; }
            set { _sgcom = value; }
        }

        /// <summary>
        /// Shutdown Event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(System.Windows.ExitEventArgs e)
        {
            // SGCOM stays null when startup failed before a device class was chosen, or on the
            // UTG900 path, so the close only runs when an instance was created.
            if (SGCOM != null)
            {
                SGCOM.Close();
            }

            // The interop instance is released after the connection is closed and before the base
            // shutdown runs.
            UCIInterop.ExInstance();
            base.OnExit(e);
        }
    }
}
