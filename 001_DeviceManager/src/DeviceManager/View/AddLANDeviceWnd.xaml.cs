using System.Windows;

namespace DeviceManager.View
{
    /// <summary>
    /// Checks a LAN device by its IP address and port: OK asks the device for its name and shows
    /// the reply.
    /// </summary>
    public partial class AddLANDeviceWnd : Window
    {
        public AddLANDeviceWnd()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string addr = string.Format("[T:TCPIP][IP:{0}][PORT:{1}]", u_txtIP.Text.Trim(), u_txtPort.Text.Trim());
            u_txtReply.Text = string.Format("{0}: {1}", addr, CommandWnd.Send(addr, "IDN?;"));
        }
    }
}
