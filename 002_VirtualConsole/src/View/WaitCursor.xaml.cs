/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Virtual_Console.View {
  /// <summary>
  /// WaitCursor.xaml 的交互逻辑
  /// </summary>
  public partial class WaitCursor : UserControl {
    public WaitCursor() {
      InitializeComponent();
    }
  }
}
