/*
 * Collects an MS-GF+ .tsv result file, one or more mod .txt files and an output path, then runs
 * PSMConvertCore.exe with them as quoted arguments and waits for it to exit. The browse and list
 * handlers only fill the text boxes and the list box, and the launch handler reads those controls
 * back. The back button returns to the previous page in the navigation journal.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Win32;

namespace PSMConvert
{
    /// <summary>
    /// PageMSGF.xaml 的交互逻辑
    /// </summary>
    public partial class PageMSGF : Page
    {
        public PageMSGF()
        {
            InitializeComponent();
        }

        private void btnBrowseTsv_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.Filter = "MS-GF+ result file|*.tsv";
            // Cancelling the dialog leaves the earlier path in place, because the text box is set
            // only when ShowDialog returns true.
            if (fileDialog.ShowDialog() == true)
                tbPathTsv.Text = fileDialog.FileName;
        }

        private void btnBrowseMods_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Filter = "MS-GF+ mod file|*.txt";
            if (fileDialog.ShowDialog() == true)
            {
                string[] fileNames = fileDialog.FileNames;
                foreach (string s in fileNames)
                {
                    // IndexOf compares whole path strings, so picking the same file twice keeps a
                    // single entry.
                    if (lbModFileList.Items.IndexOf(s) == -1)
                        lbModFileList.Items.Add(s);
                }
            }
        }

        private void btnRemoveMods_Click(object sender, RoutedEventArgs e)
        {
            // Removing the current SelectedItem also drops it from the selection, so with three
            // items selected the loop runs three times and then stops.
            while (lbModFileList.SelectedItems.Count > 0)
                lbModFileList.Items.Remove(lbModFileList.SelectedItem);
        }

        private void btnClearMods_Click(object sender, RoutedEventArgs e)
        {
            lbModFileList.Items.Clear();
        }

        private void btnBrowseOutput_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();

            fileDialog.Filter = "PTMiner|*.txt";

            if (fileDialog.ShowDialog() == true)
                tbPathOutput.Text = fileDialog.FileName;
        }

        private void btnBackChoose_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GetNavigationService(this).GoBack();
        }

        private void btnLaunchConvertMSGF_Click(object sender, RoutedEventArgs e)
        {
            if (tbPathTsv.Text.Trim() == "")
            {
                MessageBox.Show("MS-GF+ result file (.tsv) is not selected.");
                return;
            }
            if (lbModFileList.Items.Count == 0)
            {
                MessageBox.Show("MS-GF+ mod file (.txt) is not selected.");
                return;
            }
            if (tbPathOutput.Text.Trim() == "")
            {
                MessageBox.Show("Output File is empty");
                return;
            }

            // The mode name comes first, then the .tsv path, then each mod path, and the output
            // path last. For example, a.tsv with m1.txt and m2.txt gives "MSGF (.tsv)" "a.tsv"
            // "m1.txt" "m2.txt" "o.txt".
            string CMDArgs = "\"MSGF (.tsv)\" \"" + tbPathTsv.Text + "\" ";
            foreach(string v in lbModFileList.Items)
            {
                CMDArgs += "\"" + v + "\" ";
            }
            CMDArgs += "\"" + tbPathOutput.Text + "\"";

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

            // Stderr is read to its end before WaitForExit so the child cannot stall on a full
            // pipe. Both calls block the UI thread until the converter exits.
            string exceptionStr = p.StandardError.ReadToEnd();
            p.WaitForExit();
            p.Close();

            // Success is judged only by empty stderr. The exit code is never read.
            if (exceptionStr != "")
                MessageBox.Show(exceptionStr);
            else
                MessageBox.Show("Finished!");
        }
    }
}
