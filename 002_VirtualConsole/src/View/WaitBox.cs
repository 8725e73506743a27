using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Virtual_Console.View
{
    /// <summary>
    /// Runs a piece of work off the UI thread while a modal wait window (spinner and text) keeps
    /// the user from touching the panel.
    /// </summary>
    public static class WaitBox
    {
        /// <summary>
        /// Returns when work has finished, so the caller can read what work set. The window is
        /// centred on owner while owner is open; a closed or null owner only centres it on the
        /// screen. An exception thrown by work is thrown again here.
        /// </summary>
        public static void Show(Window owner, Action work, string text)
        {
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(16);
            WaitCursor cursor = new WaitCursor();
            cursor.Width = 40;
            cursor.Height = 40;
            panel.Children.Add(cursor);
            TextBlock tips = new TextBlock();
            tips.Text = text;
            tips.Margin = new Thickness(0, 10, 0, 0);
            tips.HorizontalAlignment = HorizontalAlignment.Center;
            panel.Children.Add(tips);

            Window box = new Window();
            box.Content = panel;
            box.WindowStyle = WindowStyle.ToolWindow;
            box.ResizeMode = ResizeMode.NoResize;
            box.SizeToContent = SizeToContent.WidthAndHeight;
            box.ShowInTaskbar = false;
            if (owner != null && owner.IsLoaded)
            {
                box.Owner = owner;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // The user cannot close the box while work runs; only the end of work closes it.
            bool done = false;
            box.Closing += (s, e) => e.Cancel = !done;

            // A close posted before ShowDialog starts its loop still runs inside that loop.
            Task task = Task.Run(work);
            task.ContinueWith(t => box.Dispatcher.BeginInvoke(new Action(() =>
            {
                done = true;
                box.Close();
            })));
            box.ShowDialog();
            task.GetAwaiter().GetResult();
        }
    }
}
