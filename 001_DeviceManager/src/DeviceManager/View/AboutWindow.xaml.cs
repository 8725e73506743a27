using System.Windows;

namespace DeviceManager.View
{
    /// <summary>
    /// Shows the program's name, version and copyright; its button closes it (IsCancel).
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            u_txtCompany.Text = AppSetting.CompanyName;
        }
    }
}
