using System.Windows;

namespace DeviceManager
{
    /// <summary>
    /// Base of the program's main window (the XAML root <c>local:BaseWindow</c>).
    /// </summary>
    public class BaseWindow : Window
    {
        public BaseWindow()
        {
        }
    }
}
