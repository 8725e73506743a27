/*
 * A WPF window that offers two ARB load modes and the channels CH1 and CH2, with starting
 * selections restored from saved settings. It binds to itself once loaded and shows a tip line
 * that a one-shot timer clears three seconds after the latest tip.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Virtual_Console.Properties;


namespace Virtual_Console.View.UTG900
{
	/// <summary>
	/// DownloadWave.xaml 的交互逻辑
	/// </summary>
	public partial class DownloadWave : Window
	{
		public string[] ARBLoadMode { get; set; }
		public string[] ARBLoad_Channel { get; set; }
		public Virtual_Console.TinyMVVM.RelayCommandT DownloadComand { get; set; }
		public Virtual_Console.TinyMVVM.RelayCommandT UpdateComand { get; set; }
		public int ARBLoadModeIndex { get; set; }
		public int ARBLoadChannelIndex { get; set; }
		System.Timers.Timer timerTips;
		public DownloadWave()
		{
			InitializeComponent();

            ARBLoadMode = new string[] { Virtual_Console.Properties.Resources.ARB_LOAD_AS_CARRIER, Virtual_Console.Properties.Resources.ARB_LOAD_AS_MODULATE };
			ARBLoad_Channel = new string[] { "CH1", "CH2" };
            // Both saved indices pick from two-element arrays, so only 0 and 1 select an entry.
            ARBLoadModeIndex = Settings.Default.ARBLoadModeIndex;
            ARBLoadChannelIndex = Settings.Default.ARBLoadChannelIndex;
			// Bound once loaded, so the commands its host sets after construction are read.
			Loaded += delegate { DataContext = this; };


			timerTips = new System.Timers.Timer(3000);
			timerTips.Elapsed += new System.Timers.ElapsedEventHandler(timerTips_Elapsed);
			// With AutoReset off, the timer fires once per enable and then stops.
			timerTips.AutoReset = false;
		}
		void timerTips_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed runs off the UI thread, so the clearing is posted to the window's
			// dispatcher.
			this.Dispatcher.BeginInvoke(new ThreadClearTips(() =>
				{
					Tips.Text = string.Empty;
				}), System.Windows.Threading.DispatcherPriority.Normal, null);
		}
		delegate void ThreadClearTips();
		public void ShowTips(string tips)
		{
			// Disabling before re-enabling restarts the countdown, so a tip shown two seconds into
			// another still stays three seconds.
			timerTips.Enabled = false;
			Tips.Text = tips;
			timerTips.Enabled = true;
		}
	}

	public class DownloadParam
	{
		public int CH;
		public int Mode;
		public string Path;
	}
}
