using System;
using System.IO;
using DeviceManager.Properties;

namespace DeviceManager.Model
{
    /// <summary>
    /// Paths of the programs the main window starts. Each lies beside this program unless the
    /// program's settings (DeviceManager.dll.config) give another path.
    /// </summary>
    public class Module
    {
        #region File names
        /// <summary>
        /// The virtual control panel (project 002_VirtualConsole).
        /// </summary>
        public const string VirtualCtrlPanelFile = "SG Virtual Control Panel.exe";
        public const string DSOCtrlAppFile = "OscMeter.exe";
        public const string ARBEditorFile = "EditArb.exe";
        public const string WaveAnalysisAppFile = "WaveAnalysis.exe";
        #endregion

        public string PathVirtualCtrlPanel { get; private set; }
        public string PathDSOCtrlApp { get; private set; }
        public string PathARBEditor { get; private set; }
        public string PathWaveAnalysisApp { get; private set; }

        /// <summary>
        /// Reads the paths; an empty setting means the file beside this program.
        /// </summary>
        public void Load()
        {
            Settings settings = Settings.Default;
            PathVirtualCtrlPanel = PathOf(settings.PathVirtualCtrlPanel, VirtualCtrlPanelFile);
            PathDSOCtrlApp = PathOf(settings.PathDSOCtrlApp, DSOCtrlAppFile);
            PathARBEditor = PathOf(settings.PathARBEditor, ARBEditorFile);
            PathWaveAnalysisApp = PathOf(settings.PathWaveAnalysisApp, WaveAnalysisAppFile);
        }

        private static string PathOf(string setting, string fileName)
        {
            if (!string.IsNullOrEmpty(setting))
                return setting;
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }
    }
}
