/*
 * Builds a list of pFind .qry.res intermediate files and an output path, then runs
 * PSMConvertCore.exe in "pFind 3 (.qry.res)" mode with every listed file. It shows whatever the
 * converter writes to stderr, or "Finished!" when stderr is empty. The list can be added to,
 * pruned or cleared before launch, and the back button returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PSMConvert
{
    /// <summary>
    /// PagePFind3Intermediate.xaml 的交互逻辑
    /// </summary>
    public partial class PagePFind3Intermediate : Page
    {
        public PagePFind3Intermediate()
        {
            InitializeComponent();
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

        private void btnLaunchConvertpFind3Intermediate_Click(object sender, RoutedEventArgs e)
        {
            // At least one result file must be listed. The output path is also required.
            if (lbPathPFindResult.Items.Count == 0)
            {
                MessageBox.Show("pFind.spectra is not selected.");
                return;
            }
            if (tbPathOutput.Text.Trim() == "")
            {
                MessageBox.Show("Output File is empty");
                return;
            }

            // Each listed file becomes its own quoted argument, in list order, followed by the
            // output path. For example, r1 and r2 give "pFind 3 (.qry.res)" "r1.qry.res"
            // "r2.qry.res"  "o.txt".
            string CMDArgs = "\"pFind 3 (.qry.res)\" ";
            foreach (string spectra in lbPathPFindResult.Items)
                CMDArgs += "\"" + spectra + "\" ";
            CMDArgs += " \"" + tbPathOutput.Text + "\"";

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

            // Reading stderr fully before waiting keeps the child from blocking on a full pipe.
            // Meanwhile the UI thread is blocked.
            string exceptionStr = p.StandardError.ReadToEnd();
            p.WaitForExit();
            p.Close();

            if (exceptionStr != "")
                MessageBox.Show(exceptionStr);
            else
                MessageBox.Show("Finished!");
        }

        private void btnBrowseResults_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Filter = "pFind intermediate file|*.qry.res";
            if (fileDialog.ShowDialog() == true)
            {
                string[] fileNames = fileDialog.FileNames;
                foreach (string s in fileNames)
                {
                    // An exact path-string match skips files that are already listed.
                    if (lbPathPFindResult.Items.IndexOf(s) == -1)
                        lbPathPFindResult.Items.Add(s);
                }
            }
        }

        private void btnRemoveResults_Click(object sender, RoutedEventArgs e)
        {
            // Each pass removes the first selected item, which also leaves the selection, so the
            // loop ends once nothing is selected.
            while (lbPathPFindResult.SelectedItems.Count > 0)
                lbPathPFindResult.Items.Remove(lbPathPFindResult.SelectedItem);
        }

        private void btnClearResults_Click(object sender, RoutedEventArgs e)
        {
            lbPathPFindResult.Items.Clear();
        }
    }
}
