/*
 * Takes MaxQuant's msms.txt, its peptides.txt and an output path from three text boxes, checks
 * that none is blank, and passes them to PSMConvertCore.exe in that order. Whatever the converter
 * writes to stderr is then shown to the user. The browse buttons only fill the text boxes, and the
 * back button returns to the previous page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Win32;

namespace PSMConvert
{
    /// <summary>
    /// PageMaxQuant.xaml 的交互逻辑
    /// </summary>
    public partial class PageMaxQuant : Page
    {
        public PageMaxQuant()
        {
            InitializeComponent();
        }

        private void btnBackChoose_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GetNavigationService(this).GoBack();
        }

        private void btnLaunchConvertMaxQuant_Click(object sender, RoutedEventArgs e)
        {
            if (tbPathMsms.Text.Trim() == "")
            {
                MessageBox.Show("msms.txt is not selected.");
                return;
            }
            if (tbPathPeptides.Text.Trim() == "")
            {
                MessageBox.Show("peptides.txt is not selected.");
                return;
            }
            if (tbPathOutput.Text.Trim() == "")
            {
                MessageBox.Show("Output File is empty");
                return;
            }

            // There are exactly four arguments, with the mode word unquoted because it has no
            // space: MaxQuant "x\msms.txt" "x\peptides.txt" "out.txt".
            string CMDArgs = "MaxQuant \"" + tbPathMsms.Text + "\" \"" + tbPathPeptides.Text + "\" \"" + tbPathOutput.Text + "\"";

            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = "PSMConvertCore.exe";
            p.StartInfo.Arguments = CMDArgs;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = false;
            p.StartInfo.RedirectStandardError = true;
            // Stdout is not redirected and a window is allowed, so the converter's own console
            // output appears in a separate window. Only stderr is captured.
            p.StartInfo.CreateNoWindow = false;
            try
            {
                p.Start();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Start throws Win32Exception when the executable cannot be launched, for example
                // when it is not found. Its message is shown and nothing further runs.
                MessageBox.Show(ex.Message);
                return;
            }

            // The stream is read to its end before waiting, so the child's stderr pipe cannot fill
            // and block it. Until the converter exits, the UI does not respond.
            string exceptionStr = p.StandardError.ReadToEnd();
            p.WaitForExit();
            p.Close();

            // Anything on stderr, even a warning, is reported instead of "Finished!".
            if (exceptionStr != "")
                MessageBox.Show(exceptionStr);
            else
                MessageBox.Show("Finished!");
        }

        private void btnBrowseMsms_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.Filter = "MS/MS file|*.txt";
            if (fileDialog.ShowDialog() == true)
                tbPathMsms.Text = fileDialog.FileName;
        }

        private void btnBrowsePeptides_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.Filter = "Peptides file|*.txt";
            if (fileDialog.ShowDialog() == true)
                tbPathPeptides.Text = fileDialog.FileName;
        }

        private void btnBrowseOutput_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();

            fileDialog.Filter = "PTMiner file|*.txt";

            if (fileDialog.ShowDialog() == true)
                tbPathOutput.Text = fileDialog.FileName;
        }
    }
}
