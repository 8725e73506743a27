using System.Globalization;
using System.Threading;
using System.Windows;

namespace DeviceManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The culture of the settings is applied before the main window (StartupUri) is loaded,
        /// so its texts come from the resources of that culture.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            CultureInfo culture = new CultureInfo(DeviceManager.Properties.Settings.Default.Culture);
            Thread.CurrentThread.CurrentUICulture = culture;
            DeviceManager.Properties.Resources.Culture = culture;
            base.OnStartup(e);
        }
    }
}
