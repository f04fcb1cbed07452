/*
 * Lets the user pick a search engine and navigates to a new page for that converter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PSMConvert
{
    /// <summary>
    /// PageSelect.xaml 的交互逻辑
    /// </summary>
    public partial class PageSelect : Page
    {
        public PageSelect()
        {
            InitializeComponent();
        }

        private void btnConfirmChoose_Click(object sender, RoutedEventArgs e)
        {
            // Indexes 0 to 3 map to MaxQuant, MS-GF+, pFind 3 .spectra and pFind 3 .qry.res. Any
            // other index, such as -1 with nothing selected, does nothing.
            switch(cbSearchEngine.SelectedIndex)
            {
                case 0:
                    NavigationService.GetNavigationService(this).Navigate(new PageMaxQuant());
                    break;
                case 1:
                    NavigationService.GetNavigationService(this).Navigate(new PageMSGF());
                    break;
                case 2:
                    NavigationService.GetNavigationService(this).Navigate(new PagePFind3());
                    break;
                case 3:
                    NavigationService.GetNavigationService(this).Navigate(new PagePFind3Intermediate());
                    break;
            }
        }
    }
}
