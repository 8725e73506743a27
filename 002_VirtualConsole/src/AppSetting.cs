/*
 * Holds the application's global settings as static members: device name strings, feature flags,
 * interval values, the USB IDs, and the current device's parameters. The connection check is
 * passed on to App.SGCOM. A debug log is written only when a file named debug.debug is in the
 * current directory; the log file is created on the first entry. Screenshot file paths are built
 * from the current device's DisplayName and the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Virtual_Console {
  public abstract class AppSetting {
    /// <summary>
    /// Each field links a model to a short name string. Some names differ only by a trailing
    /// asterisk, for example DDS25M and DDS25M*.
    /// </summary>
    public class DevNames {
      public static string SG_UTG2062A = "DDS60M";
      public static string SG_UTG2025A = "DDS25M";
      public static string SG_UTG2025A_NEW = "DDS25M*";
      public static string SG_UTG1000A = "DDSFG";
      public static string SG_UTG6000B = "DDSFG-2";
      public static string SG_UTG1000L = "AWG-L";
      public static string SG_UTG900 = "PUTG900";
      public static string SG_UTG4162A = "DDS160M";
      public static string SG_UTG4122A = "DDS120M";
      public static string SG_UTG2122A = "DDS120M*";
      public static string SG_UTG4102A = "DDS100M";
      public static string SG_UTG4082A = "DDS80M";
      public static string SG_UTG4000A = "AWG-C";
      public static string SG_UTG2000B = "AWG-B";
      public static string DSO_2102CM = "DSO2000M";
      public static string UTP_330XC = "P330XC";
      public static string UTP_3303C = "P3303C";
      public static string UTP_3305C = "P3305C";
      public static string UTP_3305S = "P3305S";
    }

    public static bool IsConnectedOK() { return App.SGCOM.IsConnectedOK(); }

    public static void AppendLog(string format, params object[] args) {
      // The flag is set once, when the class's static fields are first set up, so creating
      // debug.debug later in the run has no effect.
      if(IsEnableOutputLog == false) return;

      if(LOG == null) {
        // Date parts are not padded, so 2024-03-07 09:05:04 gives "applog_202437954_.txt". The
        // file is created once and holds every later entry of the run.
        LOG = new Virtual_Console.Control.LogFile(string.Format("applog_{0}{1}{2}{3}{4}{5}_.txt"
          , DateTime.Now.Year
          , DateTime.Now.Month
          , DateTime.Now.Day
          , DateTime.Now.Hour
          , DateTime.Now.Minute
          , DateTime.Now.Second));
      }
      LOG.Append(string.Format(format, args));
    }

    public static string GetScreenshotFilePath(string dir, string fileExt = ".bmp") {
      DateTime dt = DateTime.Now;
      // The date and time are padded, down to the millisecond: 2024-03-07 09:05:04.030 gives
      // "20240307_090504030". A null DisplayName becomes empty text.
      string fn = string.Format("ScreenShot_{0}_{1}{2:D2}{3:D2}_{4:D2}{5:D2}{6:D2}{7:D3}"
          , DevParams.DisplayName
          , dt.Year
          , dt.Month
          , dt.Day
          , dt.Hour
          , dt.Minute
          , dt.Second
          , dt.Millisecond);
      fn += fileExt;
      // ScreenShotDir starts empty, and Path.Combine("", fn) returns just fn, a path relative to
      // the current directory.
      return System.IO.Path.Combine(dir, fn);
    }

    public class USBDev {
      public int USBPID;
      public int USBVID;
    }

    public static bool IsReleaseVer = true;
    public static bool EnableLogWndConnect = true;
    public static bool EnableTimerCheckConnect = true;
    public static bool EnableTimer_ShowConnectStatus = true;
    public static bool EnableTimer_BackgroundUpdateView = true;
    public static int TimeSpan_Click = 50;
    public static int TimeSpan_Key_And_Capture = 100;
    public static int TimeSpan_UpdateView = 1000;
    public static bool IsUCIVer = true;
    public static USBDev USBDevice = new USBDev();
    public static string ScreenShotDir = string.Empty;
    public static DeviceParams DevParams = new DeviceParams();

    private static Virtual_Console.Control.LogFile LOG = null;
    /// <summary>
    /// Path checked once, relative to the working directory when the class is first used.
    /// </summary>
    private static bool IsEnableOutputLog = File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "debug.debug"));

    public static Dictionary<string, string> DisplayNameDict { get; set; }
  }
}
