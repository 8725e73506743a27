/*
 * Code-behind for a window that only loads its XAML-defined layout when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Virtual_Console.View
{
    public partial class FileList : Window
    {
        public FileList()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
