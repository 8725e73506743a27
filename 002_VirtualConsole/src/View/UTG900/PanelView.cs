using System;
using System.IO;
using Virtual_Console.TinyMVVM;
using VisaService;

namespace Virtual_Console.View.UTG900
{
    /// <summary>
    /// The UTG900 window: the DownloadWave dialog for one VISA address. Its two commands send the
    /// chosen ARB file, or the chosen .bin file, to the instrument as one definite-length block.
    /// </summary>
    public class PanelView : DownloadWave
    {
        /// <summary>
        /// Header of an ARB file message: the channel number, then how it is loaded.
        /// </summary>
        private const string ARBHeader = "CH{0}:ARB:{1}";
        /// <summary>
        /// Header of a .bin file message.
        /// </summary>
        private const string BinHeader = "SYSTEM:UPDATE";

        private readonly string _visaAddress;
        private readonly VisaService.VisaService _visaService = new VisaService.VisaService();

        public PanelView(string visaAddress)
        {
            _visaAddress = visaAddress;
            Title = visaAddress;
            DownloadComand = new RelayCommandT(DownloadARB);
            UpdateComand = new RelayCommandT(DownloadBin);
            Closed += delegate { _visaService.DestroyVisaHelper(_visaAddress); };
        }

        private void DownloadARB()
        {
            // Indices follow the ARBLoad_Channel and ARBLoadMode lists: CH1/CH2, carrier/modulate.
            DownloadParam param = new DownloadParam { CH = ARBLoadChannelIndex, Mode = ARBLoadModeIndex, Path = u_selectfileARB.Path };
            SendFile(String.Format(ARBHeader, param.CH + 1, param.Mode == 0 ? "CARRIER" : "MODULATE"), param.Path);
        }

        private void DownloadBin()
        {
            SendFile(BinHeader, u_selectfilebin.Path);
        }

        /// <summary>
        /// The session is opened on first use; after a failed write it is closed, so the next
        /// try opens it again.
        /// </summary>
        private void SendFile(string header, string path)
        {
            if (path == String.Empty)
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_CHOOSE_FILE_FIRST);
                return;
            }
            if (!File.Exists(path))
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_FILE_NO_EXIST);
                return;
            }
            VisaHelper helper = _visaService.AddVisaHelper(_visaAddress);
            if (helper == null)
            {
                ShowTips(Virtual_Console.Properties.Resources.TIPS_CONNECT_BREAK_FUN_DISABLE);
                return;
            }
            bool isSuccess = helper.WriteBlock(header, File.ReadAllBytes(path)) >= 0;
            if (!isSuccess)
            {
                _visaService.DestroyVisaHelper(_visaAddress);
            }
            ShowTips(Path.GetFileName(path) + ": " + (isSuccess ? Virtual_Console.Properties.Resources.TIPS_EXECUTE_SUCCESSES : Virtual_Console.Properties.Resources.TIPS_EXECUTE_FAILED));
        }
    }
}
