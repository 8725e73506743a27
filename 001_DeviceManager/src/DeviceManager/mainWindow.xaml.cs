/*
 * Lists measurement devices found over LAN, USB and serial ports in a tree and starts helper
 * programs for a chosen device. The constructor builds one shared context menu per device kind and
 * registers a native device-change callback. It then starts a query through QueryNodes, which
 * reports back through RefreshTree to fill the tree. A menu click reads the AppType tag of the
 * item and the COMNode of the tree item the menu was opened on, then RunProc starts the matching
 * program or brings an already started one to the front. Started processes are recorded in
 * _ProcList and closed when the window closes.
 */
namespace DeviceManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using DeviceManager.ViewModel;
    using System.Runtime.InteropServices;
    using DeviceManager.View;
    using DeviceManager.Properties;
    using DeviceManager.Model;
    using System.Timers;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.IO;
    


    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MainWindow : BaseWindow
    {
        /// <summary>
        /// Window message asked for the hit-test area under the cursor; WndProc answers it.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        /// <summary>
        /// Four context menus, one per device kind, each shared by every tree item of that kind;
        /// the tree item that opened a menu is found at click time through its placement target.
        /// </summary>
        private ContextMenu _ContextMenu_SG;
        private ContextMenu _ContextMenu_DSO;
        private ContextMenu _ContextMenu_COM;
        private ContextMenu _ContextMenu_Power;
        private IconItem _ItemWaveAnalysis;
        private IconItem _ItemARBEditor;


        /// <summary>
        /// Holds the launch paths of the helper programs; Load is called in the constructor before
        /// any launch reads a path.
        /// </summary>
        private Module _Module = new Module();
        /// <summary>
        /// One entry per process this window started and saw still running, used to find it again
        /// by process ID and device address and to close it on exit.
        /// </summary>
        private List<ProcArgs> _ProcList = new List<ProcArgs>();
        private QueryNodes _QueryImp;
        private Timer _TimerShowProcessbar;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable for as long as the
        /// window lives; a delegate held only by native code could be collected by the garbage
        /// collector.
        /// </summary>
        protected uci.UCIInterop.uciNotify _COMNotify;

        public IconItem ItemWaveAnalysis
        {
            get
            {
                return _ItemWaveAnalysis;
            }
            set
            {
                // Only a different instance is stored; the setter raises no change notification.
                if (value != _ItemWaveAnalysis)
                    _ItemWaveAnalysis = value;
            }
        }

        public IconItem ItemARBEditor
        {
            get
            {
                return _ItemARBEditor;
            }
            set
            {
                // Same rule as ItemWaveAnalysis: only a different instance replaces the stored
                // one.
                if (value != _ItemARBEditor)
                    _ItemARBEditor = value;
            }
        }


        public MainWindow()
        {
            InitializeComponent();
            // QueryNodes gets the window and, right after, the callback it calls when a query
            // ends; RefreshNodes must be set before the first query at the end of this
            // constructor.
            _QueryImp = new QueryNodes(this);
            _QueryImp.RefreshNodes = RefreshTree;
            // Each category node carries its QueryClass in Tag; OnQuery and menuQueryAll_Click
            // cast that Tag back, so these four assignments must stay in place.
            u_treeQueryAll.Tag = QueryClass.All;
            u_treeUSB.Tag = QueryClass.USB;
            u_treeLAN.Tag = QueryClass.LAN;
            u_treeCOM.Tag = QueryClass.COM;
            //初始化菜单
            _ContextMenu_SG = new ContextMenu();
            _ContextMenu_DSO = new ContextMenu();
            _ContextMenu_COM = new ContextMenu();
            _ContextMenu_Power = new ContextMenu();
            //制作信号发生器的上下文菜单
            _ContextMenu_SG.Items.Add(new MenuItem
            {
                Header = DeviceManager.Properties.Resources.MENU_RUN_VIRTUAL_CONTROL_PANEL,
                IsEnabled = true,
                Tag = AppType.Panel
            });
            // Each menu item carries its AppType in Tag, which menuRunApp_Click casts back to pick
            // the program to start.
            _ContextMenu_SG.Items.Add(new MenuItem
            {
                Header = DeviceManager.Properties.Resources.MENU_RUN_ARB_EDITOR,
                Tag = AppType.ARBEditor,
            });
            // Wires every item added above to menuRunApp_Click, so items must be added to a menu
            // before this call.
            AddContextMenuItem_Handler(_ContextMenu_SG);
            //制作示波器的上下文菜单
            _ContextMenu_DSO.Items.Add(new MenuItem
            {
                Header = DeviceManager.Properties.Resources.MENU_RUN_DSO_CONTROLLER,
                Tag = AppType.ControlApp,
            });
            _ContextMenu_DSO.Items.Add(new MenuItem
            {
                Header = DeviceManager.Properties.Resources.MENU_RUN_WAVE_ANALYSIS,
                Tag = AppType.WaveAnalysis,
            });
            AddContextMenuItem_Handler(_ContextMenu_DSO);
            //制作串口设备的上下文菜单
            _ContextMenu_COM.Items.Add(new MenuItem
            {
                Header = DeviceManager.Properties.Resources.MENU_RUN_VIRTUAL_CONTROL_PANEL,
                IsEnabled = true,
                Tag = AppType.Panel
            });
            AddContextMenuItem_Handler(_ContextMenu_COM);
            //制作电源的上下文菜单
            _ContextMenu_Power.Items.Add(new MenuItem
            {
                Header = DeviceManager.Properties.Resources.MENU_RUN_VIRTUAL_CONTROL_PANEL,
                IsEnabled = true,
                Tag = AppType.Panel
            });
            AddContextMenuItem_Handler(_ContextMenu_Power);
            
            // A single 100 ms shot, since AutoReset is false; it fires once per Start.
            _TimerShowProcessbar = new Timer(100);
            _TimerShowProcessbar.Elapsed += _TimerShowProcessbar_Elapsed;
            _TimerShowProcessbar.AutoReset = false;
            _Module.Load();
            //init items
            _ItemWaveAnalysis = new IconItem();
            _ItemWaveAnalysis.DisplayName = DeviceManager.Properties.Resources.APP_NAME_WA;
            _ItemWaveAnalysis.Description = DeviceManager.Properties.Resources.APP_TIPS_WA;
            _ItemWaveAnalysis.Icon = "../Image/wa.png";
            _ItemARBEditor = new IconItem();
            _ItemARBEditor.DisplayName = DeviceManager.Properties.Resources.APP_NAME_EDIT_ARB;
            _ItemARBEditor.Description = DeviceManager.Properties.Resources.APP_TIPS_ARB;
            _ItemARBEditor.Icon = "../Image/arb.png";
            // The window is its own binding source, so the XAML can bind to ItemWaveAnalysis and
            // ItemARBEditor.
            this.DataContext = this;

            //监听回调
            u_treeQueryAll.IsSelected = true;
            Title = string.Format("{0} {1}", AppSetting.CompanyName, DeviceManager.Properties.Resources.TITLE_MAIN_WND);
            // The attribute string is passed to UCI before the notify callback is registered.
            uci.UCIInterop.SetAttribute(uci.UCIInterop.InvalidSession, "devchange:1;", null, 0);
            _COMNotify = new uci.UCIInterop.uciNotify(uciNotify);
            uci.UCIInterop.SetNotify(_COMNotify);
            // First query on all categories at start-up; the result arrives later through
            // RefreshTree.
            OnQueryNodes(QueryClass.All);
        }

        private void AddContextMenuItem_Handler(ContextMenu cm)
        {
            // A null or empty menu is skipped; items that are not MenuItem, such as separators,
            // get no handler.
            if (cm == null || cm.Items.Count == 0)
                return;
            foreach (var item in cm.Items)
            {
                if (item is MenuItem)
                {
                    (item as MenuItem).Click += menuRunApp_Click;
                }  
            }
        }

        /// <summary>
        /// Appends a MenuItem with only a header; its Tag stays null.
        /// </summary>
        private void AddContextMenuItem(ContextMenu cm, string header)
        {
            MenuItem menuitem = new MenuItem
            {
                Header = header,
            };
            menuitem.Click += menuRunApp_Click;
            cm.Items.Add(menuitem);
        }

        private void _TimerShowProcessbar_Elapsed(object sender, ElapsedEventArgs e)
        {
        }

        private void menuRunApp_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("click:" + sender.ToString());
            MenuItem item = sender as MenuItem;
            // Tag must hold an AppType; every item built in the constructor sets one.
            AppType appType = (AppType)item.Tag;
            Console.WriteLine("Run App : {0}", appType);
            // The menu item's parent is its ContextMenu, and that menu's placement target is the
            // TreeViewItem that opened it, which tells the handler which device was clicked.
            UIElement uiElement = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
            Console.WriteLine(uiElement.ToString());
            TreeViewItem contentControl = uiElement as TreeViewItem;
            Console.WriteLine("Item header : {0} tag : {1}", contentControl.Header, contentControl.Tag);
            // Only device nodes carry a COMNode in Tag; items created by ConfigCOMPort have no Tag
            // and leave here without action.
            COMNode node = contentControl.Tag as COMNode;
            if (node == null)
                return;
            string launchAppPath = null;
            // CommandWnd and Setting open dialogs and return at once; the other cases only choose
            // a path that is checked and launched below.
            switch (appType)
            {
                case AppType.Panel:
                    launchAppPath = _Module.PathVirtualCtrlPanel;
                    break;
                case AppType.ControlApp:
                    launchAppPath = _Module.PathDSOCtrlApp;
                    break;
                case AppType.CommandWnd:
                    CommandWnd commandWnd = new CommandWnd(node.COMInfo.UCIAddr);
                    commandWnd.ShowDialog();
                    return;
                case AppType.ARBEditor:
                    launchAppPath = _Module.PathARBEditor;
                    break;
                case AppType.WaveAnalysis:
                    launchAppPath = _Module.PathWaveAnalysisApp;
                    break;
                case AppType.Setting:
                    {
                        ConfigCOMPort();
                        return;
                    }                    
            }
            // A missing or null path shows an error instead of starting a process.
            if (File.Exists(launchAppPath) == false)
            {
                MessageBox.Show(DeviceManager.Properties.Resources.ERR_LAUNCH_APP_PATH_ERR);
                return;
            }
            // A device without a reported name is treated as one no program can drive.
            if (string.IsNullOrEmpty(node.COMInfo.Name))
            {
                System.Windows.MessageBox.Show(DeviceManager.Properties.Resources.TIPS_RUN_UNSUPPORT_DEVICE);
                return;
            }
            else
            {
                RunProc(node, launchAppPath, appType);
            }


        }

        /// <summary>
        /// Starts the program at path for node, or brings forward the instance this window already
        /// started for the same device. Only Panel and ControlApp get device arguments: UCI
        /// address, device name, display name and, if set, the sale way. Errors from starting the
        /// process are shown in a message box instead of being thrown.
        /// </summary>
        private void RunProc(COMNode node, string path, AppType appType)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(path);
                switch (appType)//init start info
                {
                    case AppType.Panel:
                    case AppType.ControlApp:
                        // Each value is one argument, quoted as needed, so a name or display name
                        // may contain spaces; an empty sale way is left out, as before.
                        info.ArgumentList.Add(node.COMInfo.UCIAddr);
                        info.ArgumentList.Add(node.COMInfo.Name);
                        info.ArgumentList.Add(node.DisplayName);
                        if (!string.IsNullOrEmpty(node.SaleWay))
                            info.ArgumentList.Add(node.SaleWay);
                        break;
                    case AppType.CommandWnd:
                        break;
                    case AppType.ARBEditor:
                        break;
                    case AppType.WaveAnalysis:
                        break;
                }
                // Running processes are found by file name without extension, e.g. a path ending
                // in Panel.exe gives "Panel".
                string procName = System.IO.Path.GetFileNameWithoutExtension(info.FileName);
                //查找相应的进程，如果有就不再打开
                Process[] procList = Process.GetProcessesByName(procName);
                foreach (Process p in procList)//查找进程
                {
                    // A running process counts as ours for this device only if a recorded entry
                    // has its ID and the same USB address and LAN IP, so the same program may run
                    // once per device.
                    int index = _ProcList.FindIndex(_args =>
                                                        {
                                                            return _args.ProcessID == p.Id
                                                                && _args.NodeDescriptor.USB.Addr == node.COMInfo.USB.Addr
                                                                && _args.NodeDescriptor.LAN.IP == node.COMInfo.LAN.IP;
                                                        });
                    if (index >= 0)//如果找到则转为activte状态并结束函数
                    {
                        SetProcTopmostByID(procName, p.Id);
                        return;
                    }
                }
                //如果没有找到，就打开一个新的进程
                Process proc = Process.Start(info);
                // A process still running after one second is recorded; one that exits within that
                // second is reported as failed and not recorded. This call blocks the UI thread
                // for up to a second.
                if (!proc.WaitForExit(1000) && !proc.HasExited)
                {
                    Console.WriteLine("启动成功");
                    _ProcList.Add(new ProcArgs(path, proc.ProcessName, proc.Id, node.COMInfo));
                }
                else
                {
                    Console.WriteLine("启动失败");
                }
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message);                
            }
            catch (Win32Exception ex2)
            {
                MessageBox.Show(ex2.Message);
            }
            catch (FileNotFoundException ex3)
            {
                MessageBox.Show(ex3.Message);
            }

        }

        /// <summary>
        /// Closes every process this window started (a recorded name and ID), leaving same-named
        /// ones started elsewhere, then forgets all entries.
        /// </summary>
        private void CloseAllProc()
        {
            // Each recorded name is looked up again and only the process with the recorded ID is
            // asked to close its main window; the Process handle is then released.
            foreach (ProcArgs args in _ProcList)
            {
                Process[] procList = Process.GetProcessesByName(args.ProcName);
                foreach (Process p in procList)//关闭所有的子进程
                {
                    if (p.Id != args.ProcessID)
                        continue;
                    p.CloseMainWindow();
                    p.Close();
                }
            }
            _ProcList.Clear();
        }

        /// <summary>
        /// Brings forward the first process with this name other than this program itself,
        /// restoring it first if minimized.
        /// </summary>
        private void SetProcTopmostByName(string procName)
        {
            //获取当前进程
            Process currentProc = Process.GetCurrentProcess();
            foreach (Process p in Process.GetProcessesByName(procName))
            {
                if (currentProc.Id != p.Id)
                {
                    IntPtr ip = p.MainWindowHandle;
                    if (WinAPI.IsIconic(ip))
                    {
                        WinAPI.ShowWindowAsync(ip, WinAPI.SW_RESTORE);
                    }
                    WinAPI.SetForegroundWindow(ip);
                    return;
                }
            }
        }

        /// <summary>
        /// Same as SetProcTopmostByName but picks the process by ID; nothing happens if no process
        /// has that name and ID.
        /// </summary>
        private void SetProcTopmostByID(string procName, int ID)
        {
            foreach (Process p in Process.GetProcessesByName(procName))
            {
                if (p.Id == ID)
                {
                    IntPtr ip = p.MainWindowHandle;
                    if (WinAPI.IsIconic(ip))
                    {
                        WinAPI.ShowWindowAsync(ip, WinAPI.SW_RESTORE);
                    }
                    WinAPI.SetForegroundWindow(ip);
                    return;
                }
            }
        }

        /// <summary>
        /// Window-procedure hook: a hit test in the top band of the window is answered as caption,
        /// so the window can be dragged by that area; any other message returns zero and stays
        /// unhandled.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_NCHITTEST)
            {
                // WM_NCHITTEST packs screen X in the low 16 bits and Y in the high 16 bits of
                // lParam, e.g. 0x00C80064 gives X=100, Y=200.
                // Both are signed, as on a monitor left of or above the primary one.
                int X = (short)(lParam.ToInt32() & 0xFFFF);

                // The shift leaves the high word; the cast to short keeps its sign, e.g. 0xFFF6
                // becomes -10.
                int Y = (short)(lParam.ToInt32() >> 16);

                System.Windows.Point screenPoint = new System.Windows.Point(X, Y);

                // PointFromScreen turns screen pixels into window coordinates before the band
                // check.
                if (IsOnTitleBar(this.PointFromScreen(screenPoint)))
                {
                    handled = true;

                    return new IntPtr((int)WinAPI.WindowNCHitPos.HTCAPTION);
                }
            }
            return IntPtr.Zero;
        }


        private bool IsOnTitleBar(System.Windows.Point p)
        {
            // Top 100 units of the window, Y from 0 up to but not including 100; e.g. Y = 50 is in
            // the band, Y = 100 is not.
            return p.Y >= 0 && p.Y < 100;
        }

        /// <summary>
        /// Shared by the Query button and F5: queries the selected category node, or asks the user
        /// to select a node first.
        /// </summary>
        private void OnQuery()
        {
            TreeViewItem item = u_tree.SelectedItem as TreeViewItem;
            if (item == null)
            {
                MessageBox.Show(DeviceManager.Properties.Resources.TIPS_CHOOSE_QUERY_NODE_FIRST);
                return;
            }
            // The same four category nodes the Query button is enabled for.
            if (item != u_treeQueryAll &&
                item != u_treeLAN &&
                item != u_treeUSB &&
                item != u_treeCOM)
                return;
            // Tag holds the QueryClass set in the constructor.
            OnQueryNodes((QueryClass)item.Tag);
        }

        private void btnQueryNodes_Click(object sender, RoutedEventArgs e)
        {
            OnQuery();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            if (treeView == null)
                return;
            TreeViewItem item = treeView.SelectedItem as TreeViewItem;
            if (item == null)
                return;
            // The Query button is enabled only while one of the four category nodes is selected;
            // device nodes disable it.
            u_btnQueryNodes.IsEnabled = item == u_treeQueryAll ||
                                item == u_treeLAN ||
                                item == u_treeUSB ||
                                item == u_treeCOM;
        }

        private void menuQueryAll_Click(object sender, RoutedEventArgs e)
        {
            UIElement uiElement = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
            Console.WriteLine(uiElement.ToString());
            TreeViewItem contentControl = uiElement as TreeViewItem;
            // The menu must open on a category node, whose Tag holds a QueryClass; a device node's
            // Tag holds a COMNode.
            QueryClass query = (QueryClass)contentControl.Tag;
            Console.WriteLine("Item header : {0} tag : {1}", contentControl.Header, query);
            OnQueryNodes(query);
        }

        private void menuAddDevice_LAN_Click(object sender, RoutedEventArgs e)
        {
            // The dialog takes the main window's size and is centred on it; ShowDialog blocks
            // until it closes.
            AddLANDeviceWnd wnd = new AddLANDeviceWnd
            {
                Owner = this,
                Height = Height,
                Width = Width,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            wnd.ShowDialog();

        }

        /// <summary>
        /// Empties the categories about to be queried and resets their headers to the bare name,
        /// removing counts from an earlier result; All resets all three.
        /// </summary>
        private void ClearTreeItems(QueryClass queryType)
        {
            switch (queryType)
            {
                case QueryClass.All:
                    {
                        u_treeLAN.Header = "LAN";
                        u_treeUSB.Header = "USB";
                        u_treeCOM.Header = "COM";
                        u_treeLAN.Items.Clear();
                        u_treeUSB.Items.Clear();
                        u_treeCOM.Items.Clear();
                    }
                    break;
                case QueryClass.LAN:
                    {
                        u_treeLAN.Header = "LAN";
                        u_treeLAN.Items.Clear();
                    }
                    break;
                case QueryClass.USB:
                    {
                        u_treeUSB.Header = "USB";
                        u_treeUSB.Items.Clear();
                    }
                    break;
                case QueryClass.COM:
                    {
                        u_treeCOM.Header = "COM";
                        u_treeCOM.Items.Clear();
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears the chosen categories and starts the query; while it runs the wait cursor is
        /// shown and the Query button is disabled, and RefreshTree undoes both when QueryNodes
        /// reports back. Any other QueryClass only resets the status line and the controls.
        /// </summary>
        private void OnQueryNodes(QueryClass queryType)
        {

            tips.Text = DeviceManager.Properties.Resources.TIPS_QUERY_DEVICES;
            ClearTreeItems(queryType);
            if (queryType == QueryClass.All ||
                queryType == QueryClass.LAN ||
                queryType == QueryClass.USB ||
                queryType == QueryClass.COM)
            {
                _QueryImp.Run(queryType);
                waitCursor.Visibility = Visibility.Visible;
                u_btnQueryNodes.IsEnabled = false;
            }
            else
            {
                waitCursor.Visibility = Visibility.Hidden;
                u_btnQueryNodes.IsEnabled = true;
                tips.Text = " ";
            }


        }

        /// <summary>
        /// Builds the status line from the flags of the finished query, e.g. LAN and USB flags with
        /// counts 2 and 1 give "&lt;found text&gt;:LAN(2) USB(1) ".
        /// </summary>
        private void ShowQueryResult(ref QueryArgs args)
        {
            tips.Text = "";
            tips.Text = string.Format("{0}:", DeviceManager.Properties.Resources.TIPS_QUERY_FOUND);

            // QueryTypeFlags is a bit set; a category is listed only if its QueryClass bit is set,
            // even with a count of zero.
            if ((args.QueryTypeFlags & (int)QueryClass.LAN) == (int)QueryClass.LAN)
            {
                tips.Text += string.Format("LAN({0}) ", args.LANCount);
            }
            if ((args.QueryTypeFlags & (int)QueryClass.USB) == (int)QueryClass.USB)
            {
                tips.Text += string.Format("USB({0}) ", args.USBCount);
            }
        }

        /// <summary>
        /// Invoked by QueryNodes when a query finishes; the status line shows the counts found.
        /// Serial ports are refreshed first, because the return on zero USB and LAN results would
        /// otherwise skip them.
        /// </summary>
        private void RefreshTree(ref QueryArgs args)
        {
            ShowQueryResult(ref args);
            //刷新所有的串口
            RefreshTree_UART();
            // No USB or LAN result: only the controls are restored and the LAN and USB subtrees
            // keep what ClearTreeItems left.
            if (args.USBCount + args.LANCount == 0)
            {
                waitCursor.Visibility = Visibility.Hidden;
                u_btnQueryNodes.IsEnabled = true;
                return;
            }
            // A category with results is cleared again and its header shows the count, e.g.
            // "LAN(3)".
            if (args.LANCount != 0)
            {
                u_treeLAN.Items.Clear();
                u_treeLAN.Header = string.Format("LAN({0})", args.LANCount);
            }
            if (args.USBCount != 0)
            {
                u_treeUSB.Items.Clear();
                u_treeUSB.Header = string.Format("USB({0})", args.USBCount);
            }
            //刷新其他设备
            foreach (COMNode node in _QueryImp.Nodes)
            {
                TreeViewItem item = new TreeViewItem();
                item.Tag = node;
                ItemCollection ic = null;
                // The header is opened here and closed after the serial number and busy marks are
                // appended below.
                switch (node.COMInfo.Type)
                {
                    case uci.QueryNodeType.UCI_LAN:
                        {
                            item.Header = string.Format("{0} ({1}:{2}",
                                            node.DisplayName, node.COMInfo.LAN.IP, node.COMInfo.LAN.Port);
                            ic = u_treeLAN.Items;
                        }
                        break;

                    case uci.QueryNodeType.UCI_USB:
                        {
                            // PID and VID are written as four hex digits, e.g. display name "DS1",
                            // PID 1, VID 255, address 3, serial "X9", busy gives "DS1
                            // (0x0001:0x00ff:3:X9:Busy)".
                            item.Header = string.Format("{0} (0x{1:x4}:0x{2:x4}:{3}",
                                            node.DisplayName,
                                            node.COMInfo.USB.PID,
                                            node.COMInfo.USB.VID,
                                            node.COMInfo.USB.Addr);
                            ic = u_treeUSB.Items;
                            Console.WriteLine(node.COMInfo.UCIAddr);
                        }
                        break;

                }
                if (ic != null)
                {
                    if (!string.IsNullOrEmpty(node.COMInfo.SN))
                        item.Header += string.Format(":{0}", node.COMInfo.SN);
                    if (node.COMInfo.Status == (int)uci.UciStatus.Busy)
                        item.Header += ":Busy";
                    item.Header += ")";
                }


                // The device type is matched ignoring case: "DSO" and "UPO" share the oscilloscope
                // menu, "SG" gets the signal-generator menu and "POWER" the power-supply menu;
                // other types get no menu.
                if (string.Compare(node.COMInfo.DevType, "DSO", true) == 0 ||
                    string.Compare(node.COMInfo.DevType, "UPO", true) == 0)
                {
                    item.ContextMenu = _ContextMenu_DSO;
                }
                else if (string.Compare(node.COMInfo.DevType, "SG", true) == 0)
                {
                    item.ContextMenu = _ContextMenu_SG;
                }
                else if (string.Compare(node.COMInfo.DevType, "POWER", true) == 0)
                {
                    item.ContextMenu = _ContextMenu_Power;
                }
                ic.Add(item);

            }
            //隐藏进度条，并取消
            waitCursor.Visibility = Visibility.Hidden;
            u_btnQueryNodes.IsEnabled = true;
        }

        /// <summary>
        /// Rebuilds the COM subtree from QueryUART on each refresh; with no ports the header is
        /// plain "COM".
        /// </summary>
        private void RefreshTree_UART()
        {
            u_treeCOM.Items.Clear();
            if (_QueryImp.QueryUART.Count > 0)
            {
                u_treeCOM.Header = string.Format("COM({0})", _QueryImp.QueryUART.Count);
            }
            else
            {
                u_treeCOM.Header = "COM";
            }
            foreach (COMNode node in _QueryImp.QueryUART)
            {
                TreeViewItem item = new TreeViewItem();
                item.Tag = node;
                // Serial nodes show Dispr as header and all share the serial-port menu.
                item.Header = node.Dispr;
                item.ContextMenu = _ContextMenu_COM;
                u_treeCOM.Items.Add(item);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every process this window started is asked to close before the window closes.
            CloseAllProc();          
        }

        /// <summary>
        /// Switches between the device tree with its Query and Cancel buttons and the panel of
        /// application icons; the More button's text and tooltip follow the current view.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {           
            if(u_itemsWnd.Visibility == Visibility.Visible)
            {
                u_itemsWnd.Visibility = Visibility.Hidden;
                u_tree.Visibility = Visibility.Visible;
                u_btnCancel.Visibility = Visibility.Visible;                
                u_btnQueryNodes.Visibility = Visibility.Visible;
                u_btnMore.Content = DeviceManager.Properties.Resources.BTN_NAME_MORE;
                u_btnMore.ToolTip = DeviceManager.Properties.Resources.Tips_Btn_More;
            }
            else
            {
                u_itemsWnd.Visibility = Visibility.Visible;
                u_tree.Visibility = Visibility.Hidden;
                // Collapsed, not Hidden, so the hidden buttons give up their layout space.
                u_btnCancel.Visibility = Visibility.Collapsed;               
                u_btnQueryNodes.Visibility = Visibility.Collapsed;
                u_btnMore.Content = DeviceManager.Properties.Resources.BTN_NAME_MORE_RETURN;
                u_btnMore.ToolTip = null;
            }
        }

        private void itemWa_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("WA");
            try
            {
                // Starts the wave-analysis program maximized, with no device arguments and no
                // entry in _ProcList.
                Process.Start(new ProcessStartInfo(_Module.PathWaveAnalysisApp){WindowStyle = ProcessWindowStyle.Maximized});
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void itemARB_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("ARB");
            try
            {
                // Starts the ARB editor maximized, like the wave-analysis item, and it is not
                // recorded either.
                Process.Start(new ProcessStartInfo(_Module.PathARBEditor) {WindowStyle = ProcessWindowStyle.Maximized});
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the serial-port dialog modally; on OK a node with the chosen setting as header and
        /// the serial-port menu is added to the COM subtree.
        /// </summary>
        private void ConfigCOMPort()
        {
            AddNewCOM cc = new AddNewCOM();
            cc.Owner = this;
            cc.ShowDialog();
            if (cc.IsOK)
            {
                TreeViewItem comItem = new TreeViewItem();
                comItem.Header = cc.Setting;
                comItem.ContextMenu = _ContextMenu_COM;
                u_treeCOM.Items.Add(comItem);
            }
        }

        private void menuCOM_Create_Click(object sender, RoutedEventArgs e)
        {
            ConfigCOMPort();
        }
        
        /// <summary>
        /// Callback registered with UCI in the constructor; returns 0 for every message.
        /// </summary>
        public int uciNotify(ref uci.UCIMSG msg)
        {
            // Reserved holds UTF-16 text cut at the first NUL, e.g. chars 'A', 'B', 0 give "AB";
            // with no NUL the whole buffer is used.
            char[] tmp = System.Text.Encoding.Unicode.GetChars(msg.Reserved);
            int i = 0;
            for (; i < tmp.Length; i++)
                if (tmp[i] == 0)
                    break;
            string reserved = new string(tmp, 0, i);

            switch (msg.Message)
            {
                case uci.UCIWPARAM.DUR_DEVCHANGE_UPDATE:
                    // BeginInvoke queues the USB query on the window's dispatcher thread, since
                    // OnQueryNodes changes WPF controls that only that thread may touch.
                    Dispatcher.BeginInvoke(new Action(() => OnQueryNodes(QueryClass.USB)));
                    break;

                case uci.UCIWPARAM.DUR_DEVCHANGE_INSERT:
                    break;


            }
            return 0;
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow about = new AboutWindow();
            about.ShowDialog();
        }

        private void BaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 takes the same path as the Query button, including the check for a selected
            // category node.
            if (e.Key == Key.F5)
            {
                OnQuery();
            }
        }
    }
}
