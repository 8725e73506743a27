using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using uci;
using Virtual_Console.Model;

namespace Virtual_Console
{
    /// <summary>
    /// Base of the signal-generator panel windows (MainWindow, View.PanelUTG4000A): keys go to the
    /// instrument through PanelVM, and the window offers the screen mirror's shared commands
    /// (screenshot, copy, the More window).
    /// </summary>
    public class CtrlPanelWnd : Window
    {
        /// <summary>
        /// How LocateFile shows a file.
        /// </summary>
        public enum StartMode
        {
            /// <summary>
            /// An Explorer window on the file's folder with the file selected.
            /// </summary>
            Explorer,
        }

        private readonly PanelViewModel _panelVM;
        private readonly Dictionary<object, SGKey> _uiElements = new Dictionary<object, SGKey>();

        public CtrlPanelWnd(PanelViewModel viewPanel)
        {
            _panelVM = viewPanel;
        }

        /// <summary>
        /// App handles it like SGCOM's own device changes; those reach App through SGCOM, even
        /// after a removal closed it, so the window raises none of its own.
        /// </summary>
        public event EventHandler<DevChangeArgs> DeviceChangeEvent;

        public PanelViewModel PanelVM
        {
            get { return _panelVM; }
        }

        /// <summary>
        /// The panel's buttons and the key each one sends, filled by the derived window.
        /// </summary>
        public Dictionary<object, SGKey> UIElements
        {
            get { return _uiElements; }
        }

        /// <summary>
        /// Called once the window is built; the base shows the first screen.
        /// </summary>
        public virtual void InitWindow()
        {
            UpdateView();
        }

        /// <summary>
        /// A shortcut key was pressed: as PanelViewModel.WndPreviewKeyDown does, every key but More
        /// goes to the instrument; More opens the More window and Power also closes the panel.
        /// </summary>
        public virtual void OnKeyboardDown(SGKey key)
        {
            if (key == SGKey.None)
                return;
            if (key == SGKey.More)
            {
                OnShowMoreWnd();
                return;
            }
            OnClickKey(key);
            if (key == SGKey.Power)
                CloseWnd();
        }

        public void OnClickKey(SGKey key)
        {
            PanelVM.OnClickKey(key);
        }

        /// <summary>
        /// Sends a device key name such as "F1" or "AF3".
        /// </summary>
        public void OnClickKey(string key)
        {
            PanelVM.OnClickKey(key);
        }

        /// <summary>
        /// Reads the instrument's screen into the mirror. Any thread may call it: the read is
        /// serialised by PanelVM and the bitmap is drawn on its own thread.
        /// </summary>
        public void UpdateView()
        {
            PanelVM.UpdateDeviceScreenView();
        }

        /// <summary>
        /// Stops the panel's timers from working and closes the window, which ends the program.
        /// </summary>
        public void CloseWnd()
        {
            PanelVM.IsReadyToExitApp = true;
            Close();
        }

        /// <summary>
        /// Saves the instrument's screen as a .bmp in AppSetting.ScreenShotDir and tells the user
        /// the outcome. Returns the file's path, or empty when no folder is set or the capture
        /// failed.
        /// </summary>
        public string CaptureScreenToFile()
        {
            if (string.IsNullOrEmpty(AppSetting.ScreenShotDir))
            {
                ShowMessage(Properties.Resources.STR_TIPS_SAVEDIR_EMPTY_CAPTURESCREEN, Properties.Resources.STR_TITLE_TIPS, MessageType.Information);
                return string.Empty;
            }

            string path = AppSetting.GetScreenshotFilePath(AppSetting.ScreenShotDir, ".bmp");
            if (PanelVM.IsConnectError || !App.SGCOM.CaptureScreen(path))
            {
                ShowMessage(Properties.Resources.STR_TIPS_CAPSCREEN_FAILED, Properties.Resources.STR_TITLE_ERROR, MessageType.Error);
                return string.Empty;
            }
            ShowMessage(Properties.Resources.STR_TIPS_CAPSCREEN_OK, string.Empty, MessageType.Normal);
            return path;
        }

        /// <summary>
        /// Shows the file as mode says (Explorer is the only mode).
        /// </summary>
        public void LocateFile(string path, StartMode mode)
        {
            Process.Start("explorer.exe", string.Format("/select,\"{0}\"", path));
        }

        /// <summary>
        /// Opens the More window over this one; the screenshot folder chosen there becomes the one
        /// CaptureScreenToFile uses when it closes.
        /// </summary>
        protected void OnShowMoreWnd()
        {
            MoreOperWindow moreWnd = new MoreOperWindow(PanelVM);
            moreWnd.Owner = this;
            moreWnd.UpdateScreen += (sender, e) => UpdateView();
            moreWnd.ShowDialog();
        }

        protected void OnBtnMinWnd_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Tells the user something; the panels override it with their message bar.
        /// </summary>
        public virtual void ShowMessage(string message, string caption, MessageType type)
        {
            MessageBoxImage image = MessageBoxImage.Information;
            if (type == MessageType.Warning)
                image = MessageBoxImage.Warning;
            else if (type == MessageType.Error)
                image = MessageBoxImage.Error;
            MessageBox.Show(this, message, caption, MessageBoxButton.OK, image);
        }

        /// <summary>
        /// Puts the picture an Image shows (the screen mirror) on the clipboard.
        /// </summary>
        public void CopyImageToClipboard(Image image)
        {
            BitmapSource source = image.Source as BitmapSource;
            if (source != null)
                Clipboard.SetImage(source);
        }

        #region Keyboard
        /// <summary>
        /// Hooked here, after the derived window's XAML has attached its own handlers, so a window
        /// that handles PreviewKeyDown itself (MainWindow marks every key handled) keeps it.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            PreviewKeyDown += OnWndPreviewKeyDown;
        }

        /// <summary>
        /// A key with no shortcut is left to the focused control.
        /// </summary>
        private void OnWndPreviewKeyDown(object sender, KeyEventArgs e)
        {
            SGKey key = KeyManager.AnalyseKeyBoardInput(e);
            if (key == SGKey.None)
                return;
            OnKeyboardDown(key);
            e.Handled = true;
        }
        #endregion
    }
}
