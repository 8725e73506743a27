using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace DeviceManager.View
{
    /// <summary>
    /// Lets the user choose a serial port and its settings.
    /// </summary>
    public partial class AddNewCOM : Window
    {
        public AddNewCOM()
        {
            InitializeComponent();
            u_cbPort.ItemsSource = SerialPort.GetPortNames();
            u_cbPort.SelectedIndex = 0;
        }

        /// <summary>
        /// True when the user closed the window with OK and a port was chosen.
        /// </summary>
        public bool IsOK { get; private set; }

        /// <summary>
        /// The chosen port and settings, e.g. "COM3 (9600,8,None,1)".
        /// </summary>
        public string Setting { get; private set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (u_cbPort.SelectedItem == null)
                return;
            Setting = string.Format("{0} ({1},{2},{3},{4})",
                u_cbPort.SelectedItem,
                ((ComboBoxItem)u_cbBaudRate.SelectedItem).Content,
                ((ComboBoxItem)u_cbDataBit.SelectedItem).Content,
                ((ComboBoxItem)u_cbParity.SelectedItem).Content,
                ((ComboBoxItem)u_cbStopBit.SelectedItem).Content);
            IsOK = true;
            Close();
        }
    }
}
