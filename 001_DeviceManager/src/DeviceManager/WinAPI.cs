using System;
using System.Runtime.InteropServices;

namespace DeviceManager
{
    /// <summary>
    /// The user32 functions the main window uses to bring a started program forward.
    /// </summary>
    public static class WinAPI
    {
        /// <summary>
        /// ShowWindow command that restores a minimised window.
        /// </summary>
        public const int SW_RESTORE = 9;

        /// <summary>
        /// Return values of WM_NCHITTEST.
        /// </summary>
        public enum WindowNCHitPos
        {
            HTCAPTION = 2,
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);
    }
}
