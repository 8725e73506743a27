using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace SelectFile
{
    /// <summary>
    /// A path box with a browse button. By default it picks a folder; set IsFolder="False" to pick
    /// a file instead. The box can also be typed into.
    /// </summary>
    public class SelectPathControl : UserControl
    {
        private readonly TextBox _textBox;

        public SelectPathControl()
        {
            IsFolder = true;

            Button browse = new Button();
            browse.Content = "...";
            browse.Width = 30;
            browse.Margin = new Thickness(4, 0, 0, 0);
            browse.Click += OnBrowseClick;
            DockPanel.SetDock(browse, Dock.Right);

            _textBox = new TextBox();
            _textBox.VerticalContentAlignment = VerticalAlignment.Center;

            DockPanel panel = new DockPanel();
            panel.Children.Add(browse);
            panel.Children.Add(_textBox);
            Content = panel;
        }

        /// <summary>
        /// True to pick a folder, false to pick a file.
        /// </summary>
        public bool IsFolder { get; set; }

        /// <summary>
        /// The chosen path; empty when none. Setting null gives empty.
        /// </summary>
        public string Path
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The dialog opens at the current path when it exists; cancelling keeps the path.
        /// </summary>
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            Window owner = Window.GetWindow(this);
            if (IsFolder)
            {
                OpenFolderDialog dlg = new OpenFolderDialog();
                if (Directory.Exists(Path))
                    dlg.InitialDirectory = Path;
                if (dlg.ShowDialog(owner) == true)
                    Path = dlg.FolderName;
            }
            else
            {
                OpenFileDialog dlg = new OpenFileDialog();
                if (File.Exists(Path))
                {
                    dlg.InitialDirectory = System.IO.Path.GetDirectoryName(Path);
                    dlg.FileName = System.IO.Path.GetFileName(Path);
                }
                if (dlg.ShowDialog(owner) == true)
                    Path = dlg.FileName;
            }
        }
    }
}
