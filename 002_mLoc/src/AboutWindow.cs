/*
 * Code-behind for the about dialog: the constructor loads the XAML layout, one button closes the
 * window and a hyperlink opens a fixed web page.
 */
using System.Windows;
using System.Windows.Controls;

namespace mLoc
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ValsaVia_HyperLink_Click(object sender, RoutedEventArgs e)
        {
            // The page opens in a separate process; the dialog stays open afterwards.
            System.Diagnostics.Process.Start("http://research-lab.example/software/PTMiner/PTMiner.html");
        }
    }
}
