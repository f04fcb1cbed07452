/*
 * Gathers a pFind.spectra file, a combined .mgf file and an output path, then runs
 * PSMConvertCore.exe in "pFind 3 (.spectra)" mode and reports its stderr. Only the .mgf file's
 * name, not its full path, reaches the converter. The browse buttons just fill the text boxes, and
 * the back button returns through the navigation journal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PSMConvert
{
    /// <summary>
    /// PagePFind3.xaml 的交互逻辑
    /// </summary>
    public partial class PagePFind3 : Page
    {
        public PagePFind3()
        {
            InitializeComponent();
        }

        private void btnBrowsePFindSpectra_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.Filter = "pFind.spectra file|*.spectra";
            if (fileDialog.ShowDialog() == true)
                tbPathPFindSpectra.Text = fileDialog.FileName;
        }

        private void btnBrowseOutput_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();

            fileDialog.Filter = "PTMiner file|*.txt";

            if (fileDialog.ShowDialog() == true)
                tbPathOutput.Text = fileDialog.FileName;
        }

        private void btnBackChoose_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GetNavigationService(this).GoBack();
        }

        private void btnLaunchConvertpFind3_Click(object sender, RoutedEventArgs e)
        {
            if (tbPathPFindSpectra.Text.Trim() == "")
            {
                MessageBox.Show("pFind.spectra is not selected.");
                return;
            }
            if (tbCombinedMgfFileName.Text.Trim() == "")
            {
                MessageBox.Show("combined mgf is not selected.");
                return;
            }
            if (tbPathOutput.Text.Trim() == "")
            {
                MessageBox.Show("Output File is empty");
                return;
            }

            string mgfFileName = tbCombinedMgfFileName.Text.Trim();
            // This keeps only the text after the last backslash, so "D:\data\combined.mgf" becomes
            // "combined.mgf". A name with no backslash is passed unchanged.
            if (mgfFileName.LastIndexOf("\\") != -1)
                mgfFileName = mgfFileName.Substring(mgfFileName.LastIndexOf("\\") + 1);

            // The order here is mode, spectra path, output path, then mgf name. The output is not
            // the last argument, as it is on the other pages.
            string CMDArgs = "\"pFind 3 (.spectra)\" \"" +
                tbPathPFindSpectra.Text + "\" \"" + tbPathOutput.Text + "\" \"" + mgfFileName + "\"";


            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = "PSMConvertCore.exe";
            p.StartInfo.Arguments = CMDArgs;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = false;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = false;
            try
            {
                p.Start();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            // Stderr is drained before WaitForExit to avoid a full-pipe stall. This blocks the UI
            // thread until the converter exits.
            string exceptionStr = p.StandardError.ReadToEnd();
            p.WaitForExit();
            p.Close();

            // Any stderr text counts as failure. The exit code is never checked.
            if (exceptionStr != "")
                MessageBox.Show(exceptionStr);
            else
                MessageBox.Show("Finished!");
        }

        private void btnBrowseCombinedMgfFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.Filter = "mgf file|*.mgf";
            if (fileDialog.ShowDialog() == true)
                tbCombinedMgfFileName.Text = fileDialog.FileName;    
        }
    }
}
