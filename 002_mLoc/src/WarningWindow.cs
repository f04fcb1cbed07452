/*
 * Code-behind for a warning dialog that loads its XAML layout and closes itself when the OK button
 * is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace mLoc
{
    /// <summary>
    /// WarningWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WarningWindow : Window
    {
        public WarningWindow()
        {
            InitializeComponent();
        }

        private void ok_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
