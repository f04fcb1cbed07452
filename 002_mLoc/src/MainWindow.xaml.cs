/*
 * A WPF main window that gathers the settings for a modification-localization run and writes them
 * as a key = value parameter file. It can also fill the controls from search-engine configuration
 * files or from a previously saved parameter file, and then start Localization.exe with the saved
 * file. candidateModList, which is bound to candidateModListBox, holds the modifications not yet
 * chosen; selected items move from it into the fixed or variable list boxes and move back when
 * removed. The target list and the specificity list are kept limited to names that appear among
 * the variable modifications. strModDBFilePath records which modification database fed the
 * candidate list, and isUseOpenSearch mirrors the search-mode choice that many writers and
 * validators check. Changing the engine resets all modification state, so loaders set the engine
 * first and the modifications after it. A run or save always calls IsInputFull and then
 * IsInputValid before SaveParameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.CodeDom;
using Microsoft.CSharp;
using Microsoft.Win32;
using System.IO.Compression;
using System.Collections;
using System.Runtime.Remoting.Lifetime;

namespace mLoc
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Also used as the fallback text written by GetMinimumModificationNumber.
        /// </summary>
        private const int DefaultMinModNumber = 5;
        #region properties

        // contains string element
        ArrayList candidateModList { get; set; }
        #endregion

        /// <summary>
        /// Shared signature of the candidate-modification loaders, so a handler can choose
        /// LoadPFind3CandidateModList, LoadMSFraggerCandidateModList or LoadPTMinerCandidateModList
        /// by engine index and call the chosen one once a file is picked. A null or empty result is
        /// treated as a failed load.
        /// </summary>
        private delegate ArrayList LoadSearchEngineCandidateModList(string strFilename);
        /// <summary>
        /// Shared signature of the configuration loaders that fill controls straight from a file
        /// and report their progress in a message box instead of returning a value.
        /// </summary>
        private delegate void LoadSearchEngineParam(string strFilename);
        /// <summary>
        /// Shared signature of the summary readers; each returns raw "Name[Site]" strings, which
        /// buttonLoadTargetModification_Click turns into target names and specificities.
        /// </summary>
        private delegate ArrayList LoadTargetModSpeci(string strFilename);

        #region GUI callbacks

        /// <summary>
        /// initialize control values
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region basic settings

            // Start-up defaults: FDR control, localization, prior probability and annotation all
            // begin switched on, so a save made before any change writes 1 for each of these
            // flags.
            this.enableFDRFilterCheckBox.IsChecked = true;
            this.minimumModNumberTextBox.Text = DefaultMinModNumber.ToString();
            this.isLocalized.IsChecked = true;
            this.UsingPriorProbCheckBox.IsChecked = true;
            this.isAnnotated.IsEnabled = true;
            this.isAnnotated.IsChecked = true;
            #endregion

            #region select modification

            // The start-up candidate list comes from unimod.txt in the working directory. It is
            // sorted before binding, and ApplyDataBinding sorts it again after every move so the
            // list box stays alphabetical.
            this.candidateModList = LoadInitialCandidateModList();
            this.candidateModList.Sort();
            this.candidateModListBox.ItemsSource = this.candidateModList;
            #endregion

            #region ComboBox related controls
            // Engine index 0 is the pFind 3 entry, as the switch in
            // searchEngineComboBox_SelectionChanged shows. Search mode 2 is the third mode, the
            // Open-pFind one, which that handler offers only for pFind 3.
            this.searchEngineComboBox.SelectedIndex = 0;
            this.searchModeComboBox.SelectedIndex = 2;
            this.fragMethodComboBox.SelectedIndex = 0;
            this.peptideTolUnitComboBox.SelectedIndex = 0;
            // Index 1 is the unit the loaders choose when a file flags ppm with 1. Precursor
            // tolerance therefore starts in ppm, while the fragment and peptide tolerances start
            // at index 0.
            this.precursorTolUnitComboBox.SelectedIndex = 1;
            this.fragmentTolUnitComboBox.SelectedIndex = 0;
            // Index 0 is the format toolbar_load_Click selects for a saved dataset_format of MGF.
            this.MSFileFormatComboBox.SelectedIndex = 0; 
            #endregion
        }

        /// <summary>
        /// get candidation modification list from a file
        /// </summary>
        private ArrayList LoadInitialCandidateModList()
        {
            // Reads unimod.txt from the current working directory. It has the same layout as a
            // PTMiner modification list: the first line is a header and is skipped; every other
            // line contributes its second tab-separated column, for example the "Phospho (S)"
            // style text shown in the candidate list. A blank line or a line with no tab is
            // skipped.
            return LoadPTMinerCandidateModList("unimod.txt");
        }

        #endregion
        #region constructor
        /// <summary>
        /// Builds the controls declared in the XAML; all the control fields used below exist only
        /// after this call.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
        #endregion
        #region save parameter to file
        /// <summary>
        /// get search engine
        /// </summary>
        private string GetSearchEngine()
        {
            // The engine's display text is written as it is. toolbar_load_Click and IsInputValid
            // compare this same text (upper-cased in the loader), so the combo box item texts and
            // those switch cases must stay identical.
            return "search_result_format = " + searchEngineComboBox.Text + "\r\n";
        }

        /// <summary>
        /// write out parameter list for main program
        /// </summary>
        public void SaveParameters(string path)
        {
            // Builds the whole file in memory as one string in sections [Search], [Fdr],
            // [Localization], [Annotation] and [Output], and writes it in a single WriteLine.
            // Every Get helper returns "key = value\r\n" text, and the '#' lines are help text
            // that the loaders skip. Optional keys are written only when the flags read at the top
            // allow them, and toolbar_load_Click reads them back under the same conditions.
            StreamWriter sw = null;
            try
            {
                // File.CreateText replaces any file already at the path, so a repeated save to the
                // same name overwrites it.
                sw = File.CreateText(path);
                // isUseOpenSearch is true only for search mode 1. Mode 2 (Open-pFind) therefore
                // follows the closed-search branches below: it gets no peptide tolerance, no
                // minimum modification number, and it does get target modifications.
                bool isOpenSearch = isUseOpenSearch; 
                bool isFdrControl = this.enableFDRFilterCheckBox.IsChecked == true;
                bool isLocalization = this.isLocalized.IsChecked == true;
                bool isAnnotation = this.isAnnotated.IsChecked == true;

                string localParams = "";
                localParams += "[Search]\r\n";
                localParams += "# pFind 3 (.spectra),pFind 2.8 (.txt),MSFragger (.pepXML),Sequest (.txt) and PTMiner (.txt)\r\n";
                localParams += GetSearchEngine();
                // Only pFind 3 offers three search modes, so the help line that explains the
                // open_search value depends on the engine.
                if (searchEngineComboBox.SelectedIndex == 0)
                {
                    localParams += "#0 = closed search, 1 = open search (large tolerance), 2 = open search (Open-pFind)\r\n"; 
                }
                else
                {
                    localParams += "#0 = closed search, 1 = open search\r\n";
                }
                localParams += GetSearchMode();
                // precursor_matching_tolerance and its type are written only for mode 1.
                // LoadPTMinerParamList and toolbar_load_Click require these keys only in that
                // mode.
                if (isOpenSearch)
                {
                    localParams += "\r\n# # peptide_tol and peptide_tol_type\r\n";
                    localParams += "# peptide_tol_type MUST be 0 = Da\r\n";
                    localParams += GetPeptideToleranceAndUnit();
                }
                localParams += "#0 = CID/HCD, 1 = ETD\r\n";
                localParams += GetFragmentationMethod();
                localParams += "\r\n# the four parameters refer to spectrum precision\r\n";
                localParams += "# 0 = Da, 1 = PPM\r\n";
                localParams += GetPrecursorTolerance();
                localParams += GetFragmentTolerance();
                // strModDBFilePath is set only after a successful database load and cleared on
                // failure or a change of engine, so this line appears only when a custom database
                // is actually in use.
                if (strModDBFilePath != null)
                {
                    localParams += "\r\n# path of the modification database of search engine\r\n";
                    localParams += GetModificationDatabase();
                }
                localParams += "\r\n# fixed modifications in peptide identification process\r\n";
                localParams += GetFixedModifcation();
                localParams += "\r\n# variable modifications in peptide identification process\r\n";
                localParams += GetVariableModification();
                localParams += "\r\n# dataset\r\n";
                localParams += "# now only support mgf format\r\n";
                // The dataset and identification lists are written as a count followed by keys
                // numbered from 1; the loaders read exactly that many numbered keys.
                localParams += GetMSDataSet();
                localParams += "\r\n# peptide identification results\r\n";
                localParams += GetPeptideIdentification();



                // A section header line starts with '[', which every loader here skips, so only
                // the key lines matter when reading the file back.
                localParams += "\r\n[Fdr]\r\n";
                localParams += "# do fdr control or not. 0=No, 1=Yes\r\n";
                localParams += GetEnablingFDRControl();
                // Decoy tag, threshold and both FDR methods are written only with FDR control on.
                // toolbar_load_Click reads them only when is_fdr_control is not "0".
                if (isFdrControl)
                {
                    localParams += "\r\n# decoy tag\r\n";
                    localParams += GetDecoyType();
                    localParams += "\r\n# fdr threshold\r\n";
                    localParams += GetFDRThreshold();
                    localParams += "\r\n# fdr method, global=1,separate=2,transferred=3\r\n";
                    localParams += GetFDRMethod();
                    localParams += "\r\n# fdr estimate method, decoy/target=1, (decoy+1)/target=2\r\n";
                    localParams += GetTDMethod();
                }

                localParams += "\r\n[Localization]";
                localParams += "\r\n# do localization or not. 0=No, 1=Yes\r\n";
                localParams += GetEnablingLocalization();
                // With localization off, only is_localized = 0 is written for this section, and
                // toolbar_load_Click then restores defaults instead of reading the other
                // localization keys.
                if (isLocalization)
                {
                    // min_mod_number appears only in open search (mode 1); the loader reads it
                    // back only in that mode too.
                    if (isOpenSearch)
                    {
                        localParams += "\r\n# the minimum number of modifications\r\n";
                        localParams += GetMinimumModificationNumber();
                    }
                    localParams += "\r\n# use the prior probability or not.  0=No, 1=Yes\r\n";
                    localParams += GetIsUsingPriorProbability();
                    localParams += "\r\n# the method to filter localization results\r\n";
                    localParams += "# 0 = probability, 1 = flr\r\n";
                    localParams += GetFilterMethod();
                    localParams += "\r\n# filter threshold\r\n";
                    localParams += GetFilterThreshold();
                    // Target modifications with their sites are written for mode 0 and mode 2
                    // only. In open search the localization engine gets no target list.
                    if (!isOpenSearch)
                    {
                        // For every engine other than pFind 3, an extra help line notes that the
                        // following target list applies to closed search.
                        if (searchEngineComboBox.SelectedIndex != 0)
                        {
                            localParams += "\r\n# Only for closed search\r\n";
                        }
                        localParams += "# specified modifications and candidate amino acids to be localized\r\n";
                        localParams += "# [ and ] for protein N-/C- termini,n and c for peptide N-/C- termini.\r\n";
                        localParams += "# Syntax: <modification name> <candidate amino acid>\r\n";
                        localParams += GetLocalizingModification();
                    }
                }


                localParams += "\r\n[Annotation]";
                localParams += "\r\n# do annotation or not. 0=No, 1=Yes\r\n";
                localParams += GetEnablingAnnotation();
                // protein_database is always written, even with annotation off; unchecking
                // annotation clears the text box, so the value is then empty.
                localParams += "protein_database = "+this.protein_database_textbox.Text+"\r\n";

                localParams += "\r\n[Output]";
                localParams += "\r\n# output path\r\n";
                // The [Output] section holds only the output folder, with a trailing backslash
                // added by GetOutputPath.
                localParams += GetOutputPath();

                // WriteLine adds one more line break after the final "\r\n", which leaves a blank
                // last line that the loaders skip.
                sw.WriteLine(localParams);
            }
            catch (IOException e)
            {
                // Only IOException is reported here; any other exception type passes on to the
                // caller, which for runMLocButton_Click is its catch-all handler.
                System.Windows.MessageBox.Show("An IOException has been thrown!\n" + e.Message);
            }
            finally
            {
                // The writer is closed on both the success and the failure path, so the file
                // handle is released before a run reads the file.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        private string GetEnablingAnnotation()
        {
            // BoolToYesOrNo turns the check state into "1" or "0"; an unset (null) IsChecked
            // compares unequal to true and becomes "0".
            string strEnablingAnnotation = this.BoolToYesOrNo(this.isAnnotated.IsChecked == true);
            return "is_annotated = " + strEnablingAnnotation + "\r\n";
        }

        private string GetFilterThreshold()
        {
            // The text is written unparsed; IsInputValid has already required a number in [0, 1]
            // while localization is on.
            return "filter_threshold = " + this.filterThresholdTextBox.Text + "\r\n";
        }

        private string GetFilterMethod()
        {
            // The method is chosen from the visible text, not the index. "Probability" gives 0 and
            // "FLR" gives 1. Any other text shows a message and still writes 0.
            string localMethod = this.filterMethod.Text;
            int iLocalMethod = 0;
            if (localMethod == "Probability")
            {
                iLocalMethod = 0;
            }
            else if (localMethod == "FLR")
            {
                iLocalMethod = 1;
            }
            else
            {
                System.Windows.MessageBox.Show("Wrong Filter Method.");
            }
            return "filter_method = " + iLocalMethod.ToString() + "\r\n";
        }

        private string GetEnablingLocalization()
        {
            string strEnablingLocalization = this.BoolToYesOrNo(this.isLocalized.IsChecked == true);
            return "is_localized = " + strEnablingLocalization + "\r\n";
        }

        private string GetVariableModification()
        {
            // Entries are numbered from 1 in list order after the count. For example, the items
            // "Oxidation (M)" and "Phospho (S)" produce var_mod_number = 2, var_mod_1 = Oxidation
            // (M) and var_mod_2 = Phospho (S).
            int ii = 0;
            string strVariableMods = "";
            foreach (string line in VariableModListBox.Items)
            {
                ii++;
                strVariableMods += "var_mod_" + ii.ToString() + " = " + line + "\r\n";
            }
            return "var_mod_number = " + ii.ToString() + "\r\n" + strVariableMods;
        }

        private string GetIsUsingPriorProbability()
        {
            string strUsingPriorProbb = this.BoolToYesOrNo(this.UsingPriorProbCheckBox.IsChecked == true);
            return "use_prior = " + strUsingPriorProbb + "\r\n";
        }

        /// <summary>
        /// The parameter file uses "1" and "0" for its yes/no keys, and the loaders compare against
        /// these exact strings.
        /// </summary>
        private string BoolToYesOrNo(bool isYes)
        {
            if (isYes)
            {
                return "1";
            }
            return "0";
        }

        /// <summary>
        /// Non-integer text falls back to DefaultMinModNumber. Negative
        /// integers are written through unchanged here; IsInputValid rejects them before a save.
        /// </summary>
        private string GetMinimumModificationNumber()
        {
            int minModNum;
            string strMinModuNumber = this.minimumModNumberTextBox.Text;
            // Example: "3.5" or an empty box fails int.TryParse, so "5" is written. "-2" parses
            // and is written as it is.
            if (!int.TryParse(this.minimumModNumberTextBox.Text, out minModNum))
            {
                strMinModuNumber = DefaultMinModNumber.ToString();
            }
            return "min_mod_number = " + strMinModuNumber + "\r\n";
        }

        private string GetOutputPath()
        {
            string localOutputPath = this.outputFilePathTextBox.Text;
            // Example: "D:\out" becomes "D:\out\". The loader for pFind 3 builds the summary path
            // by plain concatenation, so folder values here are expected to end with the
            // separator. An empty box stays empty.
            if (localOutputPath.Length != 0 && !localOutputPath.EndsWith("\\"))
            {
                localOutputPath += "\\";
            }
            return "output = " + localOutputPath + "\r\n";
        }

        private string GetTDMethod()
        {
            string strTDMethod = "";
            // Combo index 0 is written as 1 and index 1 as 2, matching the help line in the file.
            // Any other index, such as -1 with nothing selected, leaves the value empty.
            switch (this.fdrTDMethodComboBox.SelectedIndex)
            {
                case 0:
                    strTDMethod = "1";
                    break;
                case 1:
                    strTDMethod = "2";
                    break;
            }

            return "target_decoy_method = " + strTDMethod + "\r\n";
        }

        private string GetFDRMethod()
        {
            string strFDRMethod = "";
            // Indexes 0 to 2 map to methods 1 to 3 (global, separate, transferred);
            // toolbar_load_Click maps them back the same way. No selection writes an empty value.
            switch (this.fdrMethodComboBox.SelectedIndex)
            {
                case 0:
                    strFDRMethod = "1";
                    break;
                case 1:
                    strFDRMethod = "2";
                    break;
                case 2:
                    strFDRMethod = "3";
                    break;
            }
            return "fdr_method = " + strFDRMethod + "\r\n";
        }

        private string GetFDRThreshold()
        {
            // The box holds a percentage and the file holds a fraction. "1" is written as 0.01.
            // Anything above 100, such as "150", is capped at "1". Text that does not parse, or a
            // negative number, falls back to "0.01". toolbar_load_Click multiplies by 100 to
            // reverse this.
            string strThreshhold = this.fdrThresholdTextBox.Text;
            double dThreshhold;
            if (!double.TryParse(strThreshhold, out dThreshhold) || dThreshhold < 0)
            {
                strThreshhold = "0.01";
            }
            else if (dThreshhold > 100)
            {
                strThreshhold = "1";
            }
            else
            {
                strThreshhold = (dThreshhold / 100).ToString();
            }
            return "fdr_threshold = " + strThreshhold + "\r\n";
        }

        private string GetDecoyType()
        {

            // The tag is written unchecked; searchEngineComboBox_SelectionChanged sets a default
            // per engine, such as "REV_" for pFind 3.
            string strDecoyTag = decoyTagsTextBox.Text;
            return "decoy_tag = " + strDecoyTag + "\r\n";
        }

        private string GetEnablingFDRControl()
        {
            string strEnableFdrControl = this.BoolToYesOrNo(enableFDRFilterCheckBox.IsChecked == true);
            return "is_fdr_control = " + strEnableFdrControl + "\r\n";
            
        }

        private string GetPeptideIdentification()
        {
            // The identification format reuses the engine's display text, the same text written as
            // search_result_format.
            string identResultFormat = this.searchEngineComboBox.Text;
            string identResultFileNumber, identResultFileNames;
            int ii;

            identResultFileNumber = this.identFileListBox.Items.Count.ToString();
            identResultFileNames = "";
            foreach (string line in this.identFileListBox.Items)
            {
                // Each number comes from the file's first position in the list.
                // AddSpecificFormatFileListToListBox refuses duplicates, so the numbers run 1, 2,
                // 3 without gaps.
                ii = this.identFileListBox.Items.IndexOf(line) + 1;
                identResultFileNames += "pep_ident_filename_" + ii.ToString() + " = " + line + "\r\n";
            }
            return "pep_ident_format = " + identResultFormat +
                "\r\npep_ident_number = " + identResultFileNumber +
                "\r\n" + identResultFileNames;
        }

        private string GetMSDataSet()
        {
            string msFileFormat = this.MSFileFormatComboBox.Text;
            string msFileNumber, msFileNames;
            int ii;

            msFileNumber = this.msFileListBox.Items.Count.ToString();
            msFileNames = "";
            foreach (string line in this.msFileListBox.Items)
            {
                // Same numbering scheme as the identification files: count first, then
                // dataset_filename_1 onwards in list order.
                ii = this.msFileListBox.Items.IndexOf(line) + 1;
                msFileNames += "dataset_filename_" + ii.ToString() + " = " + line + "\r\n";
            }
            return "dataset_format = " + msFileFormat + "\r\n" +
                "dataset_number = " + msFileNumber + "\r\n" +
                msFileNames;
        }

        /// <summary>
        /// Converts each specificity entry "Name (site site ...)" into the compact form "Name
        /// sites" that GetTargetModSpec expands again on load. Example: "Phospho (S T
        /// ProteinN-termY AnyN-term)" is split at spaces. The leading "(" and trailing ")" are
        /// trimmed, "ProteinN-termY" becomes "[Y", and the bare "AnyN-term" becomes "n*". The
        /// result written is "target_mod_1 = Phospho ST[Yn*".
        /// </summary>
        private string GetLocalizingModification()
        {
            int iCount = 0;
            string result = "";
            foreach (string localModConstraint in this.modSpecificity.Items)
            {
                iCount++;
                // The name is everything before the first space, and each later piece is one site;
                // '\r' and '\n' are split off as well so stray line breaks do not join sites.
                string[] items = localModConstraint.Split(new char[] { ' ', '\r', '\n' });
                string strMod = items[0];
                strMod += " ";
                // Only the first and last pieces carry the brackets. For an entry with a single
                // site, both trims act on the same piece, so "(S)" becomes "S".
                items[1] = items[1].TrimStart(new char[] { '(' });
                items[items.Length - 1] = items[items.Length - 1].TrimEnd(new char[] { ')' });

                for (int x = 1; x < items.Length; x++)
                {
                    // A terminus on its own means any residue there, written with '*'.
                    // GetTargetModSpec later removes every '*', restoring the bare terminus name.
                    if (items[x] == "ProteinN-term")
                    {
                        items[x] = "[*";
                    }
                    else if (items[x] == "ProteinC-term")
                    {
                        items[x] = "]*";
                    }
                    else if (items[x] == "AnyN-term")
                    {
                        items[x] = "n*";
                    }
                    else if (items[x] == "AnyC-term")
                    {
                        items[x] = "c*";
                    }
                    else
                    {
                        // A terminus joined to a residue keeps the residue after its one-character
                        // marker, for example "AnyC-termK" becomes "cK".
                        items[x] = items[x].Replace("ProteinN-term", "[");
                        items[x] = items[x].Replace("ProteinC-term", "]");
                        items[x] = items[x].Replace("AnyN-term", "n");
                        items[x] = items[x].Replace("AnyC-term", "c");
                    }
                    strMod = strMod + items[x];
                }
                result = result + "target_mod_" + iCount.ToString() + " = " + strMod + "\r\n";
            }
            return "target_mod_number = " + iCount.ToString() + "\r\n" + result;
        }

        private string GetFixedModifcation()
        {
            int iCount = 0;
            string result = "";
            // Same layout as the variable list: fixed_mod_number first, then fixed_mod_1 onwards
            // in list order.
            foreach (string line in this.FixedModListBox.Items)
            {
                iCount++;
                result = result + "fixed_mod_" + iCount.ToString() + " = " + line + "\r\n";
            }
            return "fixed_mod_number = " + iCount.ToString() + "\r\n" + result;
        }

        private string GetFragmentTolerance()
        {
            string strFragUnit = "0";

            string strFragTol = fragmentTolTextBox.Text;
            string strUnit = this.fragmentTolUnitComboBox.Text;
            // The unit flag is 0 (Da) unless the combo text is exactly "PPM".
            if (strUnit == "PPM")
            {
                strFragUnit = "1";
            }

            double dTol;
            // A value that does not parse falls back to "0.05"; a value that parses is written as
            // typed, not reformatted, so "20" stays "20".
            if (!double.TryParse(this.fragmentTolTextBox.Text, out dTol))
            {
                strFragTol = "0.05";
            }

            return "fragment_tol = " + strFragTol + "\r\n" +
                "fragment_tol_type = " + strFragUnit + "\r\n";
        }

        private string GetPrecursorTolerance()
        {
            string strPrecursorUnit = "0";
            string strPrecursorTol = this.precursorTolTextBox.Text;
            string strUnit = this.precursorTolUnitComboBox.Text;
            if (strUnit == "PPM")
            {
                strPrecursorUnit = "1";
            }

            double dTol;
            // Same rule as the fragment tolerance, with "0.01" as the fallback value.
            if (!double.TryParse(this.precursorTolTextBox.Text, out dTol))
            {
                strPrecursorTol = "0.01";
            }

            return "precursor_tol = " + strPrecursorTol + "\r\n" +
                "precursor_tol_type = " + strPrecursorUnit + "\r\n";
        }

        private string GetPeptideToleranceAndUnit()
        {
            // No numeric fallback is applied here; IsInputValid already requires a positive number
            // in open search, the only mode that calls this.
            string peptideTol = this.peptideTolTextBox.Text;
            string peptideToleranceType = "0";
            string unit = this.peptideTolUnitComboBox.Text;
            if (unit == "PPM")
            {
                peptideToleranceType = "1";
            }
            return "precursor_matching_tolerance = " + peptideTol + "\r\n" +
                "precursor_matching_tolerance_type = " + peptideToleranceType + "\r\n";
        }

        private string GetSearchMode()
        {
            // The raw mode index is written, so 0, 1 or 2. toolbar_load_Click switches on the same
            // three strings.
            return "open_search = " + this.searchModeComboBox.SelectedIndex + "\r\n";
        }

        private string GetFragmentationMethod()
        {
            string localModeStr = "0";
            string localModeStr2 = this.fragMethodComboBox.Text;
            // Only the text "ETD" gives 1; every other fragmentation choice is written as 0
            // (CID/HCD).
            if (localModeStr2 == "ETD")
            {
                localModeStr = "1";
            }
            return "fragmentation_method = " + localModeStr + "\r\n";
        }
        #endregion
        #region load param list

        /// load modification list from a file; this function is only for pFind 3
        private ArrayList LoadPFind3CandidateModList(string strFilename)
        {
            // Reads a pFind 3 modification ini file. Each line starting with "name" holds
            // "Name[Site] ..." after '=', and it becomes "Name (Site)". Example: "Phospho[S] ..."
            // gives "Phospho (S)". A missing file returns null, which callers treat like an empty
            // result.
            ArrayList newCandidateModList = new ArrayList();
            if (!File.Exists(strFilename))
                return null;

            using (StreamReader sr = new StreamReader(strFilename))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Only the entries starting with "name" carry modification names; the other
                    // lines of the ini are skipped.
                    if (line == "" || line.Substring(0, 4) != "name") continue;
                    // The value between the first and second '=' is cut at its first space,
                    // leaving only the "Name[Site]" token.
                    string strMod = line.Split(new Char[] { '=' })[1].Split(new Char[] { ' ' })[0];
                    int i = strMod.LastIndexOf('[');
                    // for glycan modification
                    if (strMod.Contains("])"))
                    {
                        int iMid = strMod.IndexOf("](");
                        string head = strMod.Substring(0, iMid);
                        head = head.Substring(0, head.LastIndexOf('['));
                        string middle = strMod.Substring(iMid + 2, strMod.LastIndexOf('[') - iMid - 2);
                        string end = strMod.Substring(strMod.LastIndexOf('[') + 1, strMod.Count() - strMod.LastIndexOf('[') - 3);
                        strMod = head + "(" + middle + ")[" + end + "]";
                    }

                    i = strMod.LastIndexOf('[');


                    // The site text is what lies between the last '[' and the closing ']'; for
                    // "Acetyl[ProteinN-term]" this is "ProteinN-term".
                    string strModName = strMod.Substring(0, i);
                    string strModRestype = strMod.Substring(i + 1, strMod.Count() - i - 2);
                    // "Any" sites get a space after "Any"; a 9-character site is a bare terminus.
                    // Example: "AnyN-term" becomes "Any N-term". The longer form also separates
                    // the residue: "AnyN-termK" becomes "Any N-term K".
                    if (strModRestype.Count() > 3 && strModRestype.Substring(0, 3) == "Any")
                    {
                        if (strModRestype.Count() == 9)
                        {
                            strMod = strModName + " (" + strModRestype.Insert(3, " ") + ")";
                        }
                        else
                        {
                            strMod = strModName + " (" + strModRestype.Insert(3, " ").Insert(10, " ") + ")";
                        }
                    }
                    else if (strModRestype.Count() > 3 && strModRestype.Substring(0, 3) == "Pro")
                    {
                        if (strModRestype.Count() == 13)
                        {
                            strMod = strModName + " (" + strModRestype.Insert(7, " ") + ")";
                        }
                        else
                        {
                            strMod = strModName + " (" + strModRestype.Insert(7, " ").Insert(14, " ") + ")";
                        }
                    }
                    else
                    {
                        // A plain residue site is used as it is, giving for example "Oxidation
                        // (M)".
                        strMod = strModName + " (" + strModRestype + ")";
                    }
                    newCandidateModList.Add(strMod);
                }
            }
            return newCandidateModList;
        }

        /// <summary>
        /// Reads an MSFragger parameter file. Text after '#' is dropped, and only lines starting
        /// with "add_" (fixed masses) or "vari" (variable modifications) are used. Each entry
        /// becomes "mass (site)", using the same texts as LoadMSFraggerParamList so that a reloaded
        /// task can find its modifications here. A missing file returns null.
        /// </summary>
        private ArrayList LoadMSFraggerCandidateModList(string strFilename)
        {
            ArrayList newCandidateModList = new ArrayList();
            if (!File.Exists(strFilename))
                return null;

            using (StreamReader sr = new StreamReader(strFilename))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {

                    if (line.IndexOf('#') != -1)
                    {
                        line = line.Substring(0, line.IndexOf('#'));
                    }
                    if (line == "") continue;


                    // The first four characters decide whether a line is a modification entry;
                    // every other parameter line is skipped.
                    if (!(line.Substring(0, 4) == "add_" || line.Substring(0, 4) == "vari")) continue;
                    String[] split = line.Split(new Char[] { '=' });

                    split[0] = split[0].Trim();
                    split[1] = split[1].Trim();
                    // A variable line such as "variable_mod_01 = 15.9949 STY 3" is split at spaces
                    // into mass, residues and the rest. Each residue character produces its own
                    // entry, so this example yields "15.9949 (S)", "15.9949 (T)" and "15.9949
                    // (Y)".
                    if (line.Substring(0, 13) == "variable_mod_")
                    {
                        split = split[1].Split(new Char[] { ' ' });
                        for (int x = 0; x < split[1].Length; x++)
                        {
                            string strMod = split[0];
                            // A terminus marker ('[', ']', 'n', 'c') consumes the next character
                            // too. '^' or '*' there means any residue, so "[^" gives "(Protein
                            // N-term)", while "nQ" gives "(Any N-termQ)", with no space before the
                            // residue.
                            if (split[1][x] == '[')
                            {
                                x++;
                                strMod += " (Protein N-term";
                                if (split[1][x] == '^' || split[1][x] == '*')
                                {
                                    strMod += ")";
                                }
                                else
                                {
                                    strMod += split[1][x] + ")";
                                }
                            }
                            else if (split[1][x] == ']')
                            {
                                x++;
                                strMod += " (Protein C-term";
                                if (split[1][x] == '^' || split[1][x] == '*')
                                {
                                    strMod += ")";
                                }
                                else
                                {
                                    strMod += split[1][x] + ")";
                                }
                            }
                            else if (split[1][x] == 'n')
                            {
                                x++;
                                strMod += " (Any N-term";
                                if (split[1][x] == '^' || split[1][x] == '*')
                                {
                                    strMod += ")";
                                }
                                else
                                {
                                    strMod += split[1][x] + ")";
                                }
                            }
                            else if (split[1][x] == 'c')
                            {
                                x++;
                                strMod += " (Any C-term";
                                if (split[1][x] == '^' || split[1][x] == '*')
                                {
                                    strMod += ")";
                                }
                                else
                                {
                                    strMod += split[1][x] + ")";
                                }
                            }
                            else
                            {
                                strMod += " (" + split[1][x] + ")";
                            }
                            newCandidateModList.Add(strMod);
                        }
                    }
                    else
                    {
                        String[] split2 = line.Split(new Char[] { '=' });
                        split2[0] = split2[0].Trim();
                        split2[1] = split2[1].Trim();
                        String strMod;
                        // Each fixed-mass key maps to one site. The exact text "0.000000" marks an
                        // unused mass, and such a line adds nothing.
                        if (split2[0] == "add_Cterm_peptide")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (Any C-term)";
                        }
                        else if (split2[0] == "add_Nterm_peptide")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (Any N-term)";
                        }
                        else if (split2[0] == "add_Cterm_protein")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (Protein C-term)";
                        }
                        else if (split2[0] == "add_Nterm_protein")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (Protein N-term)";
                        }
                        else if (split2[0] == "add_G_glycine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (G)";
                        }
                        else if (split2[0] == "add_A_alanine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (A)";
                        }
                        else if (split2[0] == "add_S_serine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (S)";
                        }
                        else if (split2[0] == "add_P_proline")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (P)";
                        }
                        else if (split2[0] == "add_V_valine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (V)";
                        }
                        else if (split2[0] == "add_T_threonine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (T)";
                        }
                        else if (split2[0] == "add_C_cysteine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (C)";
                        }
                        else if (split2[0] == "add_L_leucine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (L)";
                        }
                        else if (split2[0] == "add_I_isoleucine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (I)";
                        }
                        else if (split2[0] == "add_N_asparagine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (N)";
                        }
                        else if (split2[0] == "add_D_aspartic_acid")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (D)";
                        }
                        else if (split2[0] == "add_Q_glutamine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (Q)";
                        }
                        else if (split2[0] == "add_K_lysine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (K)";
                        }
                        else if (split2[0] == "add_E_glutamic_acid")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (E)";
                        }
                        else if (split2[0] == "add_M_methionine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (M)";
                        }
                        else if (split2[0] == "add_H_histidine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (H)";
                        }
                        else if (split2[0] == "add_F_phenylalanine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (F)";
                        }
                        else if (split2[0] == "add_R_arginine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (R)";
                        }
                        else if (split2[0] == "add_Y_tyrosine")
                        {
                            if (split2[1] == "0.000000")
                                continue;
                            else
                                strMod = split2[1] + " (Y)";
                        }
                        else
                        {
                            // The final branch accepts only the tryptophan key; any other "add_"
                            // key not listed above is skipped.
                            if (split2[0] != "add_W_tryptophan" || split2[1] == "0.000000")
                                continue;
                            strMod = split2[1] + " (W)";
                        }

                        newCandidateModList.Add(strMod);
                    }

                }
            }

            return newCandidateModList;
        }

        /// <summary>
        /// get candidation modification list from files of pTMiner, pFind 2.8 & Sequest
        /// </summary>
        private ArrayList LoadPTMinerCandidateModList(string strFilename)
        {
            // There is no existence check here, so a missing file surfaces as an exception from
            // the StreamReader constructor instead of a null return.
            ArrayList newCandidateModList = new ArrayList();

            using (StreamReader sr = new StreamReader(strFilename))
            {
                // The header line is read and discarded before the loop.
                String line = sr.ReadLine(); //first line
                while ((line = sr.ReadLine()) != null)
                {
                    // A blank line or a line with no tab has no second column and is skipped.
                    string[] split = line.Split(new Char[] { '\t' });
                    if (split.Length < 2) continue;
                    newCandidateModList.Add(split[1]);
                }
            }
            return newCandidateModList;
        }

        /// <summary>
        /// load modification database of search engine from file
        /// </summary>
        private void browseModificationDBPathButton_Click(object sender, RoutedEventArgs e)
        {
            // Chooses the dialog caption, file extension and loader by engine index.
            // searchEngineComboBox_SelectionChanged enables this button only for pFind 3 (index 0)
            // and the engine's own format (index 5).
            string strCaption;
            string strExtension;
            LoadSearchEngineCandidateModList methodLoadSearchEngineCandidateModList;
            int typeIndex = this.searchEngineComboBox.SelectedIndex;
            if (typeIndex == 0)//pFind 3
            {
                strCaption = "pFind 3 Mod Database";
                strExtension = "ini";
                methodLoadSearchEngineCandidateModList = new LoadSearchEngineCandidateModList(LoadPFind3CandidateModList);
            }
            else if (typeIndex == 1) //pFind 2.8
            {
                strCaption = "pFind 2.8 Mod Database";
                strExtension = "";
                methodLoadSearchEngineCandidateModList = new LoadSearchEngineCandidateModList(LoadPTMinerCandidateModList);
            }
            else if (typeIndex == 2) //MSFagger
            {
                strCaption = "MSFragger Mod Database";
                strExtension = "";
                methodLoadSearchEngineCandidateModList = new LoadSearchEngineCandidateModList(LoadPTMinerCandidateModList);
            }
            else if (typeIndex == 3)
            {
                strCaption = "Comet Mod Database";
                strExtension = "";
                methodLoadSearchEngineCandidateModList = new LoadSearchEngineCandidateModList(LoadPTMinerCandidateModList);
            }
            else if (typeIndex == 4) //Sequest
            {
                strCaption = "Sequest Mod Database";
                strExtension = "";
                methodLoadSearchEngineCandidateModList = new LoadSearchEngineCandidateModList(LoadPTMinerCandidateModList);
            }
            else
            {
                strCaption = "PTMiner Mod Database";
                strExtension = "txt";
                methodLoadSearchEngineCandidateModList = new LoadSearchEngineCandidateModList(LoadPTMinerCandidateModList);
            }

            OpenFileDialog open = new OpenFileDialog();
            open.Multiselect = false;
            // The filter is "caption|*.ext"; for pFind 3 this lists .ini files.
            open.Filter = strCaption + "|*." + strExtension;
            bool? result = open.ShowDialog();
            // ShowDialog returns true only when a file was chosen; on cancel nothing changes.
            if ((bool)result)
            {
                // Multiselect is off, so this loop runs at most once.
                foreach (string strFilename in open.FileNames)
                {
                    this.candidateModList.Clear();
                    this.candidateModList = methodLoadSearchEngineCandidateModList(strFilename);
                    // A null or empty result is reported as a failure, and the handler stops
                    // without recording a database path.
                    if (candidateModList == null || candidateModList.Count == 0)
                    {
                        System.Windows.MessageBox.Show("Failed to load modification database, nothing has been loaded, please try again!");
                        return;
                    }
                    else
                    {
                        // On success the path is kept for SaveParameters, and the fixed and
                        // variable lists are cleared because they referred to the previous
                        // database. DeleteTargetAndSpecificities then prunes the targets against
                        // the now empty variable list, which empties them as well.
                        this.strModDBFilePath = strFilename;
                        this.candidateModList.Sort();
                        this.candidateModListBox.ItemsSource = candidateModList;
                        this.FixedModListBox.Items.Clear();
                        this.VariableModListBox.Items.Clear();
                        this.DeleteTargetAndSpecificities();
                    }
                }
            }
        }

        private string GetModificationDatabase()
        {
            // Called only when strModDBFilePath is not null, so the value is the path of a
            // database that loaded at least one modification.
            return "modification_database = " + this.strModDBFilePath + "\r\n";
        }
        /// <summary>
        /// Null means the default unimod.txt list is in use. It is set after a successful database
        /// or configuration load and reset by an engine change or a failed load.
        /// </summary>
        private string strModDBFilePath;
        #endregion

        #region Fixed Modification & Variable Modification callbacks

        private void AddFixedModification_Click(object sender, RoutedEventArgs e)
        {
            // AddSelectedMod moves the selected candidates into the fixed list and takes them out
            // of the candidate list, so a modification is never offered twice.
            AddSelectedMod(this.FixedModListBox);
        }

        private void RomoveFixedModification_Click(object sender, RoutedEventArgs e)
        {
            // Removed fixed modifications go back to the candidate list; targets are not involved
            // because they derive only from variable modifications.
            RemoveSelectedMod(this.FixedModListBox);
        }

        private void AddVariableModification_Click(object sender, RoutedEventArgs e)
        {
            AddSelectedMod(this.VariableModListBox);
        }

        private void RemoveVariableModification_Click(object sender, RoutedEventArgs e)
        {
            // After removal the targets are pruned, because a target modification must still have
            // at least one variable entry.
            RemoveSelectedMod(this.VariableModListBox);          
            this.DeleteTargetAndSpecificities();
        }

        /// <summary>
        /// Keeps targetMod and modSpecificity in step with VariableModListBox. A map from each
        /// variable modification name to its sites is built, then only targets whose name is still
        /// a key are kept (sorted), and only specificity entries for such names are kept, in their
        /// original order.
        /// </summary>
        private void DeleteTargetAndSpecificities()
        {
            Dictionary<string, string> modSites = new Dictionary<string, string>();
            foreach (string line in VariableModListBox.Items)
            {
                if (line != null)
                {
                    // LastIndexOf finds the site bracket even when the name has parentheses of its
                    // own. Example: "Hex(1) (N)" splits into the name "Hex(1)" and the site "N",
                    // because only " (" with a space marks the site.
                    int leftBracket = line.LastIndexOf(" (");
                    int rightBracket = line.LastIndexOf(")");
                    string mod_name = line.Substring(0, leftBracket);
                    string sites = line.Substring(leftBracket + 2, rightBracket - leftBracket - 2);
                    // Several variable entries of one name merge their sites. Example: "Phospho
                    // (S)" and "Phospho (T)" give Phospho with "S T".
                    if (modSites.ContainsKey(mod_name))
                    {
                        modSites[mod_name] = modSites[mod_name] + " " + sites;
                    }
                    else
                    {
                        modSites.Add(mod_name, sites);
                    }
                }
            }

            ArrayList keyList = new ArrayList();
            foreach (string item in targetMod.Items)
            {
                if (modSites.Keys.Contains(item))
                {
                    keyList.Add(item);
                }
            }
            keyList.Sort();
            targetMod.Items.Clear();
            foreach (string item in keyList)
            {
                targetMod.Items.Add(item);
            }

            Dictionary<string, string> modTargetSpec = new Dictionary<string, string>();
            foreach (string item in modSpecificity.Items)
            {
                if (item != null)
                {
                    // An entry without " (" is a target with no sites chosen yet; it keeps an
                    // empty site text. Each name may appear only once in modSpecificity, because
                    // Dictionary.Add throws on a repeated key.
                    if (item.IndexOf(" (") == -1)
                    {
                        modTargetSpec.Add(item, "");
                    }
                    else
                    {
                        int leftBracket = item.LastIndexOf(" (");
                        string mod_name = item.Substring(0, leftBracket);
                        // The kept site text still starts with " (", so joining the name and this
                        // text below gives back the original entry exactly.
                        string sites = item.Substring(leftBracket, item.Length - leftBracket);
                        modTargetSpec.Add(mod_name, sites);
                    }
                }
            }

            Dictionary<string, string> modSpec = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> kvp in modTargetSpec)
            {
                if (modSites.ContainsKey(kvp.Key))
                {
                    modSpec.Add(kvp.Key, kvp.Value);
                }
            }

            modSpecificity.Items.Clear();

            foreach (KeyValuePair<string, string> kvp in modSpec)
            {
                modSpecificity.Items.Add(kvp.Key + kvp.Value);
            }
        }

        /// <summary>
        /// load configuration file of pFind 3
        /// </summary>
        private void LoadPFind3ParamList(string strFilename)
        {
            // Reads a pFind 3 .cfg file of key = value lines and fills the tolerance, spectra,
            // database, modification and protein database controls. It adds a line to strInfo for
            // each step and shows the summary at the end. If any of the twelve required keys is
            // missing, it only shows a message and returns. Its caller has already cleared the
            // modification lists.
            string strInfo = null;
            using (StreamReader sr = new StreamReader(strFilename))
            {
                string line;
                string[] split;
                ArrayList al;
                string item;
                int i;
                Dictionary<string, string> dicParam = new Dictionary<string, string>();
                string strKey, strValue, strCompare;
                string[] strItem = { "mstol", "mstolppm", "msmstol", "msmstolppm", "msmstype", "msmsnum", "msmspath1", "modpath", "outputpath", "selectmod", "fixmod", "fastapath" };
                bool flag;


                while ((line = sr.ReadLine()) != null)
                {
                    strCompare = line.Trim(new char[] { '\r', '\n', '\t', ' ' });
                    // Blank lines, '#' comments, '[' section headers and lines without '=' are
                    // skipped. The first-character check is reached only when the trimmed line is
                    // non-empty.
                    if (strCompare.Equals(string.Empty) || strCompare.Substring(0, 1) == "#" || strCompare.Substring(0, 1) == "[" || strCompare.IndexOf('=') == -1) continue;
                    split = strCompare.Split(new Char[] { '=' });
                    strKey = split[0].Trim(new char[] { '\r', '\n', '\t', ' ' });
                    strValue = split[1].Trim(new char[] { '\r', '\n', '\t', ' ' });
                    // Keys must be unique: a repeated key makes Dictionary.Add throw, and the
                    // exception leaves this method.
                    dicParam.Add(strKey, strValue);
                }

                foreach (string str in strItem)
                {
                    if (!dicParam.Keys.Contains(str))
                    {
                        System.Windows.MessageBox.Show("Please check the configuration file!\n" + strFilename + " doesn't contain the necessary key \"" + str + "\"");
                        return;
                    }
                }

                // In open search (mode 1) the pFind tolerance fills the precursor matching
                // tolerance; in the other modes it fills the instrument precursor tolerance.
                if (searchModeComboBox.SelectedIndex == 1) // Open Search
                {
                    peptideTolTextBox.Text = dicParam["mstol"];
                    strInfo += "precursor matching tolerance: value ";
                }
                else
                {
                    precursorTolTextBox.Text = dicParam["mstol"];
                    strInfo += "precursor tolerance: value ";
                }
                // mstolppm "1" selects unit index 1 (ppm) on whichever tolerance box received the
                // value; anything else selects index 0 (Da).
                if (dicParam["mstolppm"] == "1")
                {
                    if (searchModeComboBox.SelectedIndex == 1)
                    {
                        peptideTolUnitComboBox.SelectedIndex = 1;
                    }
                    else
                    {
                        precursorTolUnitComboBox.SelectedIndex = 1;
                    }
                }
                else
                {
                    if (searchModeComboBox.SelectedIndex == 1)
                    {
                        peptideTolUnitComboBox.SelectedIndex = 0;
                    }
                    else
                    {
                        precursorTolUnitComboBox.SelectedIndex = 0;
                    }
                }
                strInfo += "and type successfully loaded.\r\n";
                strInfo += "fragment tolerance: value ";
                fragmentTolTextBox.Text = dicParam["msmstol"];
                if (dicParam["msmstolppm"] == "1")
                {
                    fragmentTolUnitComboBox.SelectedIndex = 1;
                }
                else
                {
                    fragmentTolUnitComboBox.SelectedIndex = 0; 
                }
                strInfo += "and type successfully loaded.\r\n";
                strInfo += "MS/MS spectra: ";
                // Only MGF spectra are accepted; any other msmstype only adds a message asking for
                // conversion.
                if (dicParam["msmstype"].ToUpper() == "MGF")
                {
                    msFileListBox.Items.Clear();

                    int num;
                    if (!int.TryParse(dicParam["msmsnum"], out num))
                    {
                        strInfo += "Unrecognized number of mgf files, unable to load mgf file!\r\n";
                    }
                    else if (num > 1)
                    {
                        flag = true;
                        string strCombinedMgfFileName = null;
                        // All msmspath1 to msmspathN files must exist before any merging starts;
                        // one missing file cancels the merge.
                        for (int iPath = 1; iPath <= num; iPath++)
                        {
                            if (!File.Exists(dicParam["msmspath" + iPath.ToString()]))
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (flag == true)
                        {
                            string strTempDir = Directory.GetCurrentDirectory() + "\\temp";
                            // The merged file goes to a temp folder under the working directory
                            // and is named with a timestamp down to milliseconds, so repeated
                            // loads do not collide.
                            strCombinedMgfFileName = strTempDir + "\\combined" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".mgf";
                            bool combined = true;
                            try
                            {
                                Directory.CreateDirectory(strTempDir);
                                // A space, CR and LF follow each copied file, so the next file's
                                // first line starts on a new line even when a file does not end
                                // with a line break.
                                byte[] lineEnd = new byte[] { (byte)' ', (byte)'\r', (byte)'\n' };
                                using (FileStream output = new FileStream(strCombinedMgfFileName, FileMode.Create, FileAccess.Write))
                                {
                                    for (int iPath = 1; iPath <= num; iPath++)
                                    {
                                        using (FileStream input = File.OpenRead(dicParam["msmspath" + iPath.ToString()]))
                                        {
                                            input.CopyTo(output);
                                        }
                                        output.Write(lineEnd, 0, lineEnd.Length);
                                    }
                                }
                            }
                            catch (IOException)
                            {
                                combined = false;
                            }
                            catch (UnauthorizedAccessException)
                            {
                                combined = false;
                            }
                            if (combined)
                            {
                                msFileListBox.Items.Add(strCombinedMgfFileName);
                                strInfo += "combined .mgf file successfully loaded.\r\n";
                            }
                            else
                            {
                                strInfo += "Invalid .mgf file path, unable to load .mgf file!\r\n";
                            }
                        }
                        else
                        {
                            strInfo += "Invalid .mgf file path, unable to load .mgf file!\r\n";
                        }
                    }
                    else if (num == 1)
                    {
                        // With a single file, its path is listed directly without any copying.
                        msFileListBox.Items.Add(dicParam["msmspath1"]);
                        strInfo += "the .mgf file successfully loaded.\r\n";
                    }
                    else
                    {
                        strInfo += "The number of .mgf file paths is invalid!\r\n";
                    }
                }
                else
                {
                    strInfo = strInfo + "PTMiner only supports MGF file, please convert " + dicParam["msmstype"] + " into one MGF file!\r\n";
                }

                strInfo += "Modification database: ";
                candidateModList.Clear();
                // The candidate list is replaced with the database named by modpath. An empty or
                // missing database falls back to unimod.txt and leaves no database path recorded.
                candidateModList = LoadPFind3CandidateModList(dicParam["modpath"]);
                if (candidateModList == null || candidateModList.Count == 0)
                {
                    this.strModDBFilePath = null;
                    strInfo += "Failed to load modification database, nothing has been loaded!\r\n";
                    candidateModList = LoadInitialCandidateModList();
                }
                else
                {
                    this.strModDBFilePath = dicParam["modpath"];
                    strInfo += "successfully loaded.\r\n";
                }

                // The new list object is rebound before modifications are moved out of it. Fixed
                // and variable lists are cleared, and targets are pruned to match.
                this.ApplyDataBinding();
                FixedModListBox.Items.Clear();
                VariableModListBox.Items.Clear();
                DeleteTargetAndSpecificities();
                // In Open-pFind mode (2) the variable modifications come from pFind.summary in the
                // output folder. The path is built by plain concatenation, so outputpath must end
                // with a separator.
                if (searchModeComboBox.SelectedIndex == 2)
                {
                    strInfo += "Variable modification: ";
                    string strSummary = dicParam["outputpath"] + "pFind.summary";
                    if (!File.Exists(strSummary))
                    {
                        strInfo = strInfo + "Unable to open " + strSummary + "\r\n";
                    }
                    else
                    {
                        targetMod.Items.Clear();
                        modSpecificity.Items.Clear();
                        ArrayList alNames = LoadPFind3TargetModSpeci(strSummary);
                        if (alNames == null || alNames.Count == 0)
                        {
                            strInfo += "Failed to load variable modification from pFind.summary!\r\n";
                        }
                        else
                        {
                            string modAscii = null;
                            flag = true;
                            // Each summary name "Name[Site]" is converted by the length of its
                            // site text: 1 is a residue, 9 a bare "Any" terminus, 10 such a
                            // terminus with a residue, 13 a bare "Protein" terminus and 14 with a
                            // residue. Example: "Oxidation[M]" gives "Oxidation (M)". Any other
                            // length stops the loop with an "Unexpected modification" line.
                            for (int iName = 0; iName < alNames.Count; iName++)
                            {
                                string name = alNames[iName].ToString();
                                if (name.Contains("])"))
                                {
                                    int iMid = name.IndexOf("](");
                                    string head = name.Substring(0, iMid);
                                    head = head.Substring(0, head.LastIndexOf('['));
                                    string middle = name.Substring(iMid + 2, name.LastIndexOf('[') - iMid - 2);
                                    string end = name.Substring(name.LastIndexOf('[') + 1, name.Count() - name.LastIndexOf('[') - 3);
                                    name = head + "(" + middle + ")[" + end + "]";
                                }
                                i = name.LastIndexOf('[');
                                string modName = name.Substring(0, i);
                                int j = name.Count() - i - 2;
                                if (j == 1)
                                {
                                    modAscii = modName + " (" + name.Substring(i + 1, 1) + ")";
                                }
                                else if (j == 9)
                                {
                                    modAscii = modName + " (" + name.Substring(i + 1, name.Count() - i - 2).Insert(3, " ") + ")";
                                }
                                else if (j == 10)
                                {
                                    modAscii = modName + " (" + name.Substring(i + 1, name.Count() - i - 2).Insert(3, " ").Insert(10, " ") + ")";
                                }
                                else if (j == 13)
                                {
                                    modAscii = modName + " (" + name.Substring(i + 1, name.Count() - i - 2).Insert(7, " ") + ")";
                                }
                                else if (j == 14)
                                {
                                    modAscii = modName + " (" + name.Substring(i + 1, name.Count() - i - 2).Insert(7, " ").Insert(14, " ") + ")";
                                }
                                else
                                {
                                    strInfo = strInfo + "Unexpected modification " + name;
                                    flag = false;
                                }
                                if (!flag) break;
                                this.VariableModListBox.Items.Add(modAscii);
                                // Each imported modification must exist in the candidate list and
                                // is removed from it, keeping the candidate and variable lists
                                // disjoint. The first unknown name stops the import with an
                                // "Unsupported modification" line.
                                if (!candidateModList.Contains(modAscii))
                                {
                                    strInfo = strInfo + "Unsupported modification " + modAscii + " has been imported, please check the modification database!\r\n";
                                    flag = false;
                                    break;
                                }
                                else
                                {
                                    candidateModList.Remove(modAscii);
                                }
                            }
                            if (flag)
                            {
                                strInfo += "successfully loaded.\r\n";
                            }
                        }


                    }
                }
                else
                {
                    strInfo += "Variable modification: ";
                    string strSelectMod = dicParam["selectmod"];
                    // selectmod lists names separated by ';'. They are sorted before conversion,
                    // and empty pieces, such as those left by a trailing ';', are skipped.
                    split = strSelectMod.Split(new Char[] { ';' });
                    al = new ArrayList(split);
                    al.Sort();
                    flag = true;
                    foreach (string str in al)
                    {
                        if (str == "") continue;
                        item = str;
                        if (str.Contains("])"))
                        {
                            int iMid = str.IndexOf("](");
                            string head = str.Substring(0, iMid);
                            head = head.Substring(0, head.LastIndexOf('['));
                            string middle = str.Substring(iMid + 2, str.LastIndexOf('[') - iMid - 2);
                            string end = str.Substring(str.LastIndexOf('[') + 1, str.Count() - str.LastIndexOf('[') - 3);
                            item = head + "(" + middle + ")[" + end + "]";
                        }
                        i = item.LastIndexOf('[');
                        string tmp = item.Substring(0, i);
                        int j = item.Count() - i - 2;
                        if (j == 1)
                        {
                            item = tmp + " (" + item.Substring(i + 1, 1) + ")";
                        }
                        else if (j == 9)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(3, " ") + ")";
                        }
                        else if (j == 10)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(3, " ").Insert(10, " ") + ")";
                        }
                        else if (j == 13)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(7, " ") + ")";
                        }
                        else if (j == 14)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(7, " ").Insert(14, " ") + ")";
                        }
                        else
                        {
                            strInfo = strInfo + "Unexpected modification " + item + "\r\n";
                            flag = false;
                        }
                        if (!flag) break;
                        this.VariableModListBox.Items.Add(item);
                        if (!candidateModList.Contains(item))
                        {
                            strInfo = strInfo + "Unsupported modification " + item + " has been imported, please check the modification database!\r\n";
                            flag = false;
                            break;
                        }
                        else
                        {
                            candidateModList.Remove(item);
                        }
                    }
                    if (flag)
                    {
                        strInfo += "successfully loaded.\r\n";
                    }




                    // Fixed modifications of the pFind 3 configuration are converted with the same
                    // length rule but placed in the variable list, as the "convert to variable
                    // modification" message reports.
                    strInfo += "Fixed modification: ";
                    flag = true;
                    strSelectMod = dicParam["fixmod"];
                    split = strSelectMod.Split(new Char[] { ';' });
                    al = new ArrayList(split);
                    al.Sort();
                    foreach (string str in al)
                    {
                        if (str == "") continue;
                        item = str;
                        if (str.Contains("])"))
                        {
                            int iMid = str.IndexOf("](");
                            string head = str.Substring(0, iMid);
                            head = head.Substring(0, head.LastIndexOf('['));
                            string middle = str.Substring(iMid + 2, str.LastIndexOf('[') - iMid - 2);
                            string end = str.Substring(str.LastIndexOf('[') + 1, str.Count() - str.LastIndexOf('[') - 3);
                            item = head + "(" + middle + ")[" + end + "]";
                        }
                        i = item.LastIndexOf('[');
                        string tmp = item.Substring(0, i);
                        int j = item.Count() - i - 2;
                        if (j == 1)
                        {
                            item = tmp + " (" + item.Substring(i + 1, 1) + ")";
                        }
                        else if (j == 9)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(3, " ") + ")";
                        }
                        else if (j == 10)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(3, " ").Insert(10, " ") + ")";
                        }
                        else if (j == 13)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(7, " ") + ")";
                        }
                        else if (j == 14)
                        {
                            item = tmp + " (" + item.Substring(i + 1, item.Count() - i - 2).Insert(7, " ").Insert(14, " ") + ")";
                        }
                        else
                        {
                            strInfo = strInfo + "Unexpected modification " + item + "\r\n";
                            flag = false;
                        }
                        if (!flag) break;
                        this.VariableModListBox.Items.Add(item);
                        if (!candidateModList.Contains(item))
                        {
                            strInfo = strInfo + "Unsupported modification " + item + " has been imported, please check the modification database!\r\n";
                            flag = false;
                            break;
                        }
                        else
                        {
                            candidateModList.Remove(item);
                        }
                    }
                    if (flag)
                    {
                        strInfo += "successfully convert to variable modification.\r\n";
                    }
                }
                // fastapath is taken over only when annotation is both enabled and checked;
                // otherwise the protein database box is left alone.
                if (isAnnotated.IsEnabled)
                {
                    if (this.isAnnotated.IsChecked == true)
                    {
                        this.protein_database_textbox.Text = dicParam["fastapath"];
                        strInfo = strInfo + "Protein database: successfully loaded.\r\n";
                    }
                }

            }
            // strInfo starts as null; C# string concatenation treats null as empty, so the summary
            // holds only the appended lines.
            MessageBox.Show(strInfo);
        }

        /// <summary>
        /// load configuration file of MSFragger
        /// </summary>
        private void LoadMSFraggerParamList(string strFilename)
        {
            // Reads an MSFragger params file and fills tolerances, fixed modifications, variable
            // modifications, and in closed search also targets with specificities. Comments after
            // '#' are stripped and lines without '=' are skipped. There is no required-key check:
            // every key read below must be present, or the dictionary indexer throws
            // KeyNotFoundException.
            string strInfo = null;
            using (StreamReader sr = new StreamReader(strFilename))
            {
                string line;
                string[] split;
                Dictionary<string, string> dicParam = new Dictionary<string, string>();
                string strKey, strValue, strCompare;
                while ((line = sr.ReadLine()) != null)
                {
                    strCompare = line.Trim(new char[] { '\r', '\n', '\t', ' ' });
                    if (strCompare.IndexOf('#') != -1)
                    {
                        strCompare = strCompare.Substring(0, strCompare.IndexOf('#'));
                    }
                    if (strCompare.Equals(string.Empty) || strCompare.IndexOf('=') == -1) continue;
                    split = strCompare.Split(new Char[] { '=' });
                    strKey = split[0].Trim(new char[] { '\r', '\n', '\t', ' ' });
                    strValue = split[1].Trim(new char[] { '\r', '\n', '\t', ' ' });
                    dicParam.Add(strKey, strValue);

                }

                if (searchModeComboBox.SelectedIndex == 1)
                {
                    // A precursor_mass_units of "1" (ppm) is refused for the open-search matching
                    // tolerance, which this window writes only in Da.
                    if (dicParam["precursor_mass_units"] == "1")
                    {
                        strInfo += "precursor matching tolerance: failed, only supports Da.\r\n";
                    }
                    else
                    {
                        double paramLower, paramUpper;
                        paramUpper = Double.Parse(dicParam["precursor_mass_upper"]);
                        paramLower = Double.Parse(dicParam["precursor_mass_lower"]);
                        // The wider side of the mass window becomes the tolerance text. Example:
                        // lower -150 and upper 500 give 500, while lower -500 and upper 100 give
                        // "-500", copied as written.
                        if (Math.Abs(paramLower) > Math.Abs(paramUpper))
                        {
                            peptideTolTextBox.Text = dicParam["precursor_mass_lower"];
                        }
                        else
                        {
                            peptideTolTextBox.Text = dicParam["precursor_mass_upper"];

                        }
                        peptideTolUnitComboBox.SelectedIndex = 0;
                        strInfo += "precursor matching tolerance: value and type successfully loaded.\r\n";
                    }

                    // In open search, precursor_true_tolerance with its own unit flag fills the
                    // instrument precursor tolerance.
                    precursorTolTextBox.Text = dicParam["precursor_true_tolerance"];
                    if (dicParam["precursor_true_units"] == "1")
                    {
                        precursorTolUnitComboBox.SelectedIndex = 1;
                    }
                    else
                    {
                        precursorTolUnitComboBox.SelectedIndex = 0;
                    }
                    strInfo += "precursor tolerance: value and type successfully loaded.\r\n";
                }
                else
                {
                    // In the other modes, the mass window itself is used as the precursor
                    // tolerance, with its unit flag.
                    double paramLower, paramUpper;
                    paramUpper = Double.Parse(dicParam["precursor_mass_upper"]);
                    paramLower = Double.Parse(dicParam["precursor_mass_lower"]);
                    if (Math.Abs(paramLower) > Math.Abs(paramUpper))
                    {
                        precursorTolTextBox.Text = dicParam["precursor_mass_lower"];
                    }
                    else
                    {
                        precursorTolTextBox.Text = dicParam["precursor_mass_upper"];
                    }
                    if (dicParam["precursor_mass_units"] == "1")
                    {
                        precursorTolUnitComboBox.SelectedIndex = 1;
                    }
                    else
                    {
                        precursorTolUnitComboBox.SelectedIndex = 0;
                    }
                    strInfo += "precursor tolerance: value and type successfully loaded.\r\n";
                }

                fragmentTolTextBox.Text = dicParam["fragment_mass_tolerance"];
                if (dicParam["fragment_mass_units"] == "1")
                {
                    fragmentTolUnitComboBox.SelectedIndex = 1;
                }
                else
                {
                    fragmentTolUnitComboBox.SelectedIndex = 0;
                }
                strInfo += "fragment tolerance: value and type successfully loaded.\r\n";

                // The candidate list is emptied and not reloaded. Instead, the params file itself
                // becomes the modification database, so a saved and reloaded task rebuilds its
                // candidates from it through LoadMSFraggerCandidateModList.
                candidateModList.Clear();
                this.ApplyDataBinding();
                FixedModListBox.Items.Clear();
                VariableModListBox.Items.Clear();
                targetMod.Items.Clear();
                modSpecificity.Items.Clear();

                this.strModDBFilePath = strFilename;
                string strModName;
                // Every add_ key whose mass is not exactly "0.000000" becomes a fixed modification
                // "mass (site)". This is the same text LoadMSFraggerCandidateModList produces, so
                // a reload can match and remove it.
                if (dicParam["add_Cterm_peptide"] != "0.000000")
                {
                    strModName = dicParam["add_Cterm_peptide"] + " (Any C-term)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_Nterm_peptide"] != "0.000000")
                {
                    strModName = dicParam["add_Nterm_peptide"] + " (Any N-term)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_Cterm_protein"] != "0.000000")
                {
                    strModName = dicParam["add_Cterm_protein"] + " (Protein C-term)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_Nterm_protein"] != "0.000000")
                {
                    strModName = dicParam["add_Nterm_protein"] + " (Protein N-term)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_G_glycine"] != "0.000000")
                {
                    strModName = dicParam["add_G_glycine"] + " (G)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_A_alanine"] != "0.000000")
                {
                    strModName = dicParam["add_A_alanine"] + " (A)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_S_serine"] != "0.000000")
                {
                    strModName = dicParam["add_S_serine"] + " (S)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_P_proline"] != "0.000000")
                {
                    strModName = dicParam["add_P_proline"] + " (P)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_V_valine"] != "0.000000")
                {
                    strModName = dicParam["add_V_valine"] + " (V)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_T_threonine"] != "0.000000")
                {
                    strModName = dicParam["add_T_threonine"] + " (T)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_C_cysteine"] != "0.000000")
                {
                    strModName = dicParam["add_C_cysteine"] + " (C)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_L_leucine"] != "0.000000")
                {
                    strModName = dicParam["add_L_leucine"] + " (L)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_I_isoleucine"] != "0.000000")
                {
                    strModName = dicParam["add_I_isoleucine"] + " (I)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_N_asparagine"] != "0.000000")
                {
                    strModName = dicParam["add_N_asparagine"] + " (N)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_D_aspartic_acid"] != "0.000000")
                {
                    strModName = dicParam["add_D_aspartic_acid"] + " (D)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_Q_glutamine"] != "0.000000")
                {
                    strModName = dicParam["add_Q_glutamine"] + " (Q)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_K_lysine"] != "0.000000")
                {
                    strModName = dicParam["add_K_lysine"] + " (K)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_E_glutamic_acid"] != "0.000000")
                {
                    strModName = dicParam["add_E_glutamic_acid"] + " (E)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_M_methionine"] != "0.000000")
                {
                    strModName = dicParam["add_M_methionine"] + " (M)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_H_histidine"] != "0.000000")
                {
                    strModName = dicParam["add_H_histidine"] + " (H)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_F_phenylalanine"] != "0.000000")
                {
                    strModName = dicParam["add_F_phenylalanine"] + " (F)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_R_arginine"] != "0.000000")
                {
                    strModName = dicParam["add_R_arginine"] + " (R)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_Y_tyrosine"] != "0.000000")
                {
                    strModName = dicParam["add_Y_tyrosine"] + " (Y)";
                    FixedModListBox.Items.Add(strModName);
                }

                if (dicParam["add_W_tryptophan"] != "0.000000")
                {
                    strModName = dicParam["add_W_tryptophan"] + " (W)";
                    FixedModListBox.Items.Add(strModName);
                }
                strInfo += "Fixed modification: successfully loaded.\r\n";

                string[] SelectedMOD;

                // Only the numbered keys variable_mod_01 to variable_mod_16 are looked for; absent
                // ones are skipped.
                foreach (string str in new string[] {"01","02","03","04","05","06","07","08","09","10","11","12","13","14","15","16" })
                {
                    if (dicParam.ContainsKey("variable_mod_"+str))
                    {
                        SelectedMOD = dicParam["variable_mod_"+str].Split(new Char[] { ' ' });   
                        // Same character walk as in LoadMSFraggerCandidateModList: terminus
                        // markers take the following character, '^' or '*' meaning any residue,
                        // and every other character is one residue entry.
                        for (int k = 0; k < SelectedMOD[1].Length; k++)
                        {
                            string strTmp = SelectedMOD[0];
                            if (SelectedMOD[1][k] == '[')
                            {
                                k++;
                                strTmp += " (" + "Protein N-term";
                                if (SelectedMOD[1][k] == '^' || SelectedMOD[1][k] == '*')
                                {
                                    strTmp += ")";
                                }
                                else
                                {
                                    strTmp += SelectedMOD[1][k] + ")";
                                }
                            }
                            else if (SelectedMOD[1][k] == ']')
                            {
                                k++;
                                strTmp += " (" + "Protein C-term";
                                if (SelectedMOD[1][k] == '^' || SelectedMOD[1][k] == '*')
                                {
                                    strTmp += ")";
                                }
                                else
                                {
                                    strTmp += SelectedMOD[1][k] + ")";
                                }
                            }
                            else if (SelectedMOD[1][k] == 'n')
                            {
                                k++;
                                strTmp += " (" + "Any N-term";
                                if (SelectedMOD[1][k] == '^' || SelectedMOD[1][k] == '*')
                                {
                                    strTmp += ")";
                                }
                                else
                                {
                                    strTmp += SelectedMOD[1][k] + ")";
                                }
                            }
                            else if (SelectedMOD[1][k] == 'c')
                            {
                                k++;
                                strTmp += " (" + "Any C-term";
                                if (SelectedMOD[1][k] == '^' || SelectedMOD[1][k] == '*')
                                {
                                    strTmp += ")";
                                }
                                else
                                {
                                    strTmp += SelectedMOD[1][k] + ")";
                                }
                            }
                            else
                            {
                                strTmp += " (" + SelectedMOD[1][k] + ")";
                            }
                            this.VariableModListBox.Items.Add(strTmp);
                        }

                        //variable mods for operation
                        if (searchModeComboBox.SelectedIndex == 0 && !targetMod.Items.Contains(SelectedMOD[0]))
                        {
                            // In closed search (mode 0) each variable modification mass also
                            // becomes a target, once, with every residue and terminus listed as a
                            // possible site.
                            targetMod.Items.Add(SelectedMOD[0]);
                            modSpecificity.Items.Add(SelectedMOD[0] + " (A AnyC-term AnyC-termA AnyC-termC AnyC-termD AnyC-termE AnyC-termF AnyC-termG AnyC-termH AnyC-termI AnyC-termK AnyC-termL AnyC-termM AnyC-termN AnyC-termP AnyC-termQ AnyC-termR AnyC-termS AnyC-termT AnyC-termV AnyC-termW AnyC-termY AnyN-term AnyN-termA AnyN-termC AnyN-termD AnyN-termE AnyN-termF AnyN-termG AnyN-termH AnyN-termI AnyN-termK AnyN-termL AnyN-termM AnyN-termN AnyN-termP AnyN-termQ AnyN-termR AnyN-termS AnyN-termT AnyN-termV AnyN-termW AnyN-termY C D E F G H I K L M N P ProteinC-term ProteinC-termA ProteinC-termC ProteinC-termD ProteinC-termE ProteinC-termF ProteinC-termG ProteinC-termH ProteinC-termI ProteinC-termK ProteinC-termL ProteinC-termM ProteinC-termN ProteinC-termP ProteinC-termQ ProteinC-termR ProteinC-termS ProteinC-termT ProteinC-termV ProteinC-termW ProteinC-termY ProteinN-term ProteinN-termA ProteinN-termC ProteinN-termD ProteinN-termE ProteinN-termF ProteinN-termG ProteinN-termH ProteinN-termI ProteinN-termK ProteinN-termL ProteinN-termM ProteinN-termN ProteinN-termP ProteinN-termQ ProteinN-termR ProteinN-termS ProteinN-termT ProteinN-termV ProteinN-termW ProteinN-termY Q R S T V W Y)");
                        }
                    }
                    
                }
                strInfo += "Variable modification: successfully loaded.\r\n";


                if (searchModeComboBox.SelectedIndex == 0)
                {
                    strInfo += "Target modifications and their specificities: successfully loaded.\r\n";
                }
                if (searchModeComboBox.SelectedIndex == 1)
                {
                    // Only in open search is database_name taken as the protein database.
                    protein_database_textbox.Text = dicParam["database_name"];
                    strInfo += "Protein database: successfully loaded.\r\n";
                }

            }
            MessageBox.Show(strInfo);
        }

        /// <summary>
        /// load configuration file of pFind 2.8, Comet, Sequest and the engine's own (.txt), in the
        /// key = value layout that SaveParameters writes
        /// </summary>
        private void LoadPTMinerParamList(string strFilename)
        {
            // Reads a file in the key = value layout that SaveParameters writes and restores
            // tolerances plus the fixed and variable modifications. It requires the tolerance keys
            // and both modification counts, and in open search also the matching-tolerance keys. A
            // missing key shows a message and returns before any control changes.
            string strInfo = null;
            using (StreamReader sr = new StreamReader(strFilename))
            {
                string line;
                string[] split;
                Dictionary<string, string> dicParam = new Dictionary<string, string>();
                string strKey, strValue, strCompare;
                ArrayList strItem = new ArrayList(new string[] { "precursor_tol", "precursor_tol_type", "fragment_tol", "fragment_tol_type", "fixed_mod_number", "var_mod_number" });
                // The matching-tolerance keys are required only in open search, because
                // SaveParameters writes them only in that mode.
                if (searchModeComboBox.SelectedIndex == 1) // Open Search
                {
                    strItem.Add("precursor_matching_tolerance");
                    strItem.Add("precursor_matching_tolerance_type");
                }

                while ((line = sr.ReadLine()) != null)
                {
                    strCompare = line.Trim(new char[] { '\r', '\n', '\t', ' ' });
                    if (strCompare.Equals(string.Empty) || strCompare.Substring(0, 1) == "#" || strCompare.Substring(0, 1) == "[" || strCompare.IndexOf('=') == -1) continue;
                    split = strCompare.Split(new Char[] { '=' });
                    strKey = split[0].Trim(new char[] { '\r', '\n', '\t', ' ' });
                    strValue = split[1].Trim(new char[] { '\r', '\n', '\t', ' ' });
                    dicParam.Add(strKey, strValue);
                }

                foreach (string str in strItem)
                {
                    if (!dicParam.Keys.Contains(str))
                    {
                        System.Windows.MessageBox.Show("Please check the configuration file!\n" + strFilename + " doesn't contain the necessary key \"" + str + "\"");
                        return;
                    }
                }

                precursorTolTextBox.Text = dicParam["precursor_tol"];
                // Any type value other than "1" selects index 0 (Da).
                precursorTolUnitComboBox.SelectedIndex = dicParam["precursor_tol_type"] == "1" ? 1 : 0;
                strInfo += "precursor tolerance: value and type successfully loaded.\r\n";
                fragmentTolTextBox.Text = dicParam["fragment_tol"];
                fragmentTolUnitComboBox.SelectedIndex = dicParam["fragment_tol_type"] == "1" ? 1 : 0;
                strInfo += "fragment tolerance: value and type successfully loaded.\r\n";
                if (searchModeComboBox.SelectedIndex == 1)
                {
                    peptideTolTextBox.Text = dicParam["precursor_matching_tolerance"];
                    peptideTolUnitComboBox.SelectedIndex = dicParam["precursor_matching_tolerance_type"] == "1" ? 1 : 0;
                    strInfo += "precursor matching tolerance: value and type successfully loaded.\r\n";
                }

                // As in toolbar_load_Click, each modification is taken out of the candidate list so
                // that none appears on both sides.
                int iFixedNum = Convert.ToInt32(dicParam["fixed_mod_number"]);
                // The keys fixed_mod_1 to fixed_mod_N must all exist for the count given, because
                // the dictionary indexer throws on a missing number.
                for (int kk = 1; kk <= iFixedNum; kk++)
                {
                    FixedModListBox.Items.Add(dicParam["fixed_mod_" + kk]);
                    candidateModList.Remove(dicParam["fixed_mod_" + kk]);
                }
                strInfo += "Fixed modification: successfully loaded.\r\n";
                int iVarNum = Convert.ToInt32(dicParam["var_mod_number"]);
                for (int kk = 1; kk <= iVarNum; kk++)
                {
                    VariableModListBox.Items.Add(dicParam["var_mod_" + kk]);
                    candidateModList.Remove(dicParam["var_mod_" + kk]);
                }
                strInfo += "Variable modification: successfully loaded.\r\n";
            }
            MessageBox.Show(strInfo);
        }

        /// <summary>
        /// load configuration file of pFind 3 & pTMiner
        /// </summary>
        private void buttonAutomaticLoadParam_Click(object sender, RoutedEventArgs e)
        {
            // The tolerance boxes are emptied first, so any value the chosen loader does not set
            // stays empty and IsInputFull reports it before a run.
            peptideTolTextBox.Text = "";
            precursorTolTextBox.Text = "";
            fragmentTolTextBox.Text = "";

            string strCaption;
            string strExtension;
            LoadSearchEngineParam methodLoadSearchEngineParaParamList;
            int typeIndex = searchEngineComboBox.SelectedIndex;
            // Caption, extension and loader depend on the engine.
            // searchEngineComboBox_SelectionChanged enables this button only for pFind 3 (index 0)
            // and MSFragger (index 2).
            if (typeIndex == 0)
                //pFind 3
                {
                    strCaption = "pFind 3 configuration file";
                    strExtension = "cfg";
                    methodLoadSearchEngineParaParamList = new LoadSearchEngineParam(LoadPFind3ParamList);
                }
            else if (typeIndex == 1)
                //pFind 2.8
                {
                    strCaption = "pFind 2.8 configuration";
                    strExtension = "";
                    methodLoadSearchEngineParaParamList = new LoadSearchEngineParam(LoadPTMinerParamList);
                }
            else if (typeIndex == 2)
                //MSFagger
                {
                    strCaption = "MSFragger configuration";
                    strExtension = "params";
                    methodLoadSearchEngineParaParamList = new LoadSearchEngineParam(LoadMSFraggerParamList);
                }
            else if (typeIndex == 3)
                //Comat
                {
                    strCaption = "Comet configuration";
                    strExtension = "";
                    methodLoadSearchEngineParaParamList = new LoadSearchEngineParam(LoadPTMinerParamList);
                }
            else if (typeIndex == 4)
                //Sequest
                {
                    strCaption = "Sequest configuration";
                    strExtension = "";
                    methodLoadSearchEngineParaParamList = new LoadSearchEngineParam(LoadPTMinerParamList);
                }
            else
                {
                    strCaption = "PTMiner configuration";
                    strExtension = "txt";
                    methodLoadSearchEngineParaParamList = new LoadSearchEngineParam(LoadPTMinerParamList);
                }

            OpenFileDialog open = new OpenFileDialog();
            open.Multiselect = false;
            open.Filter = strCaption+"|*."+strExtension;
            bool? result = open.ShowDialog();
            if ((bool)result)
            {
                foreach (string strFilename in open.FileNames)
                {
                    // The modification, target and specificity lists are cleared before the loader
                    // runs, so the loaded file decides their contents.
                    FixedModListBox.Items.Clear();
                    VariableModListBox.Items.Clear();
                    targetMod.Items.Clear();
                    modSpecificity.Items.Clear();

                    methodLoadSearchEngineParaParamList(strFilename);
                    // The loaders change or replace candidateModList, so the binding is refreshed
                    // afterwards.
                    this.ApplyDataBinding();
                    this.searchParamTextBox.Text = strFilename;
                }
                
            }
        }

        #endregion

        #region modification operation callbacks

        /// <summary>
        /// Moves the selected candidates into the given list. The new items are merged with that
        /// list's current items, sorted and re-added, and the candidate list is rebound. Nothing
        /// happens when no candidate is selected (SelectedIndex -1).
        /// </summary>
        private void AddSelectedMod(ListBox targetModListBox)
        {
            if (this.candidateModListBox.SelectedIndex != -1)
            {
                ArrayList tmpList = new ArrayList();
                // Each selected modification is removed from candidateModList, so it cannot be
                // added to the fixed and the variable list at the same time.
                foreach (string strMod in this.candidateModListBox.SelectedItems)
                {
                    tmpList.Add(strMod);
                    if (candidateModList != null)
                    {
                        candidateModList.Remove(strMod);
                    }
                }
                if (targetModListBox != null)
                {
                    foreach (string strMod in targetModListBox.Items)
                    {
                        tmpList.Add(strMod);
                    }
                }
                // The target list is rebuilt from the merged, sorted copy instead of inserting in
                // place, which keeps it in alphabetical order.
                targetModListBox.Items.Clear();
                tmpList.Sort();
                foreach (string strMod in tmpList)
                {
                    targetModListBox.Items.Add(strMod);
                }
                ApplyDataBinding();
            }

        }

        /// <summary>
        /// Returns the selected modifications of a list to the candidate list, which is sorted and
        /// rebound.
        /// </summary>
        private void RemoveSelectedMod(ListBox sourceModListBox)
        {
            ArrayList deletedItems = new ArrayList();
            // The selection is copied into deletedItems first, because removing items from the
            // list box changes SelectedItems while it is being enumerated.
            foreach (string strMod in sourceModListBox.SelectedItems)
            {
                candidateModList.Add(strMod);
                deletedItems.Add(strMod);
            }
            candidateModList.Sort();
            foreach (string strMod in deletedItems)
            {
                sourceModListBox.Items.Remove(strMod);
            }
            ApplyDataBinding();

        }

        /// <summary>
        /// ArrayList sends no change notifications, so setting ItemsSource to null and back forces
        /// the list box to show the current contents, including a replaced list object.
        /// </summary>
        private void ApplyDataBinding()
        {
            this.candidateModList.Sort();
            this.candidateModListBox.ItemsSource = null;
            this.candidateModListBox.ItemsSource = this.candidateModList;
        }
        #endregion

        #region file browsing callbacks
        private void browseMSFileButton_Click(object sender, RoutedEventArgs e)
        {
            string strPrefix = "MS/MS Spectra";
            string formatText = this.MSFileFormatComboBox.Text;

            // The dialog filter takes its extension from the chosen MS file format text.
            AddSpecificFormatFileListToListBox(strPrefix, formatText, this.msFileListBox);
        }

        /// <summary>
        /// Opens a multi-select file dialog filtered to "prefix|*.format" and appends each chosen
        /// path that the list does not already hold, so every path appears at most once.
        /// </summary>
        private void AddSpecificFormatFileListToListBox(string prefix, string formatText, ListBox fileListBox)
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Multiselect = true;
            open.Filter = prefix + "|*." + formatText;
            bool? result = open.ShowDialog();
            if ((bool)result)
            {
                foreach (string fileName in open.FileNames)
                {
                    if (fileListBox.Items.IndexOf(fileName) == -1)
                    {
                        fileListBox.Items.Add(fileName);
                    }
                }
            }
        }

        private void browseIdentFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "Identification File|*";
            bool? result = open.ShowDialog();
            if ((bool)result)
            {
                string strFileName = open.FileName;
            }
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog; only an OK result replaces the output path text.
        /// </summary>
        private void browseOutputPathButton_Click(object sender, RoutedEventArgs e)
        {
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = "Select the directory that you want to use as the output folder";
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string strOutput = fbd.SelectedPath;
                outputFilePathTextBox.Text = strOutput;
            }

        }
        #endregion

        #region run PTMiner
        /// <summary>
        /// Run order: IsInputFull, then IsInputValid, then a save dialog and SaveParameters, then
        /// Localization.exe is started with the saved file. Each check shows its first message and
        /// stops; cancelling the save dialog also stops.
        /// </summary>
        private void runMLocButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string warn_msg = IsInputFull();

                if (warn_msg.Length > 0)
                {
                    this.ShowWarning(warn_msg);
                    return;
                }

                warn_msg = IsInputValid();
                if (warn_msg.Length > 0)
                {
                    this.ShowWarning(warn_msg);
                    return;
                }

                // Same trailing-backslash rule as GetOutputPath, so the save dialog opens inside
                // the output folder.
                string localOutputPath = this.outputFilePathTextBox.Text;
                if (localOutputPath.Length != 0 && !localOutputPath.EndsWith("\\"))
                {
                    localOutputPath += "\\";
                }

                #region save parameter


                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.InitialDirectory = localOutputPath;
                saveFileDialog.Filter = "PTMiner parameter|*.param";

                bool? result = saveFileDialog.ShowDialog();
                if ((bool)result)
                {
                    this.SaveParameters(saveFileDialog.FileName);
                }
                else
                {
                    // Cancelled: nothing is saved, so the engine is not started.
                    return;
                }
                #endregion

                DisableParameterInput();

                #region run PTMiner



                // process to be executed, Localization.exe
                loadMLocProcess = new Process();

                mLocExeFilePath = "Localization.exe";
                // The executable name passes through ConvertToLiteral, which wraps it in quotes.
                // The parameter file path is quoted by hand so that a path containing spaces
                // arrives as a single argument.
                ProcessStartInfo startInfo = new ProcessStartInfo(ConvertToLiteral(mLocExeFilePath), "\"" + saveFileDialog.FileName + "\"");

                startInfo.CreateNoWindow = false;
                // UseShellExecute must be false for standard error to be redirected below.
                startInfo.UseShellExecute = false;
                loadMLocProcess.StartInfo = startInfo;


                // 消息重定向
                loadMLocProcess.StartInfo.RedirectStandardError = true;

                // Start throws if Localization.exe cannot be found or started; the catch below
                // shows that message.
                loadMLocProcess.Start();

                // reads all characters 
                string output = loadMLocProcess.StandardError.ReadToEnd();

                // Everything the process wrote to standard error is shown in one message box.
                MessageBox.Show(output);
                #endregion
            }
            catch (Exception exception)
            {
                System.Windows.MessageBox.Show("ERROR RUNNING THE PROGRAM.\n" + exception.Message);
            }
        }

        /// <summary>
        /// Shows the message in a modal WarningWindow, so the calling handler waits until it is
        /// closed.
        /// </summary>
        private void ShowWarning(string warn_msg)
        {
            WarningWindow warningWindow = new WarningWindow();
            warningWindow.warning_msg_label.Content = warn_msg;
            warningWindow.ShowDialog();
        }

        /// <summary>
        /// Returns the message for the first required input that is missing, checked in the order
        /// below, or an empty string when all are present. Callers treat any non-empty result as a
        /// reason to stop.
        /// </summary>
        private string IsInputFull()
        {
            string warn_msg = "";
            if (this.msFileListBox.Items.IsEmpty)
            {
                warn_msg = "There are no \"MS/MS Spectra\" specified. Please add them first!";
                return warn_msg;
            }

            if (this.identFileListBox.Items.IsEmpty)
            {
                warn_msg = "There are no \"Identification Files\". Please add them first!";
                return warn_msg;
            }

            // The precursor matching tolerance is required only in open search (mode 1).
            if (this.searchModeComboBox.SelectedIndex == 1 && this.peptideTolTextBox.Text == "")
            {
                warn_msg = "There is no \"Precursor Matching Tolerance\". Please specify it first!";
                return warn_msg;
            }

            if (this.precursorTolTextBox.Text == "")
            {
                warn_msg = "There is no \"Precursor\" in \"Instrument Mass Precision (Tolerance)\". Please specify it first!";
                return warn_msg;
            }

            if (this.fragmentTolTextBox.Text == "")
            {
                warn_msg = "There is no \"Fragment\" in \"Instrument Mass Precision (Tolerance)\". Please specify it first!";
                return warn_msg;
            }

            // The target and specificity checks apply only while those controls are enabled.
            // searchModeComboBox_SelectionChanged and the localization handlers disable them in
            // open search and when localization is off.
            if(this.targetMod.IsEnabled)
            {
                if (this.targetMod.Items.IsEmpty)
                {
                    warn_msg = "There is no \"Target Modifications\". Please specify them first!";
                    return warn_msg;
                }
            }

            bool flag = true;
            if(this.modSpecificity.IsEnabled)
            {
                if (this.modSpecificity.Items.IsEmpty)
                {
                    flag = false;
                }
                else
                {
                    foreach (string item in this.modSpecificity.Items)
                    {
                        // An entry without "(" is a target with no sites chosen, which counts as a
                        // missing specificity.
                        if (-1 == item.IndexOf("("))
                        {
                            flag = false;
                            break;
                        }
                    }
                }
            }

            if (!flag)
            {
                warn_msg = "There is no \"Target Modification Specificities\". Please specify them first!";
                return warn_msg;
            }
            // The protein database is required only when annotation is both enabled and checked.
            if(this.isAnnotated.IsEnabled)
            {
                if(this.isAnnotated.IsChecked == true)
                {
                    if (this.protein_database_textbox.Text == "")
                    {
                        warn_msg = "There is no \"Protein Database\". Please specify it first!";
                        return warn_msg;
                    }
                }
            }


            if (this.outputFilePathTextBox.Text == "")
            {
                warn_msg = "There is no \"Output\" folder path. Please specify it first!";
                return warn_msg;
            }

            return warn_msg;
        }

        /// <summary>
        /// Checks that numeric inputs parse and lie in range, and returns the first problem found
        /// or an empty string. Tolerances must be above 0. The FDR threshold is a percentage in [0,
        /// 100]. The filter threshold must lie in [0, 1]. The minimum modification number must be
        /// at least 0 in open search.
        /// </summary>
        private string IsInputValid()
        {
            string warn_msg = "";
            double num;

            #region Search Tab basic
            // The matching tolerance is checked only in open search, where SaveParameters writes
            // it.
            if (this.isUseOpenSearch)
            {
                if (double.TryParse(this.peptideTolTextBox.Text, out num))
                {
                    if (num <= 0)
                    {
                        warn_msg = "The \"Precursor Matching Tolerance\" in \"General Setting\" section should be >0!";
                        return warn_msg;
                    }
                }
                else
                {
                    warn_msg = "The \"Precursor Matching Tolerance\" in \"General Setting\" section is invalid!";
                    return warn_msg;
                }
            }

            if (double.TryParse(this.precursorTolTextBox.Text, out num))
            {
                if (num <= 0)
                {
                    warn_msg = "The \"Precursor\" in \"Instrument Mass Precision (Tolerance)\" section should be >0!";
                    return warn_msg;
                }
            }
            else
            {
                warn_msg = "The \"Precursor\" in \"Instrument Mass Precision (Tolerance)\" section is invalid!";
                return warn_msg;
            }

            if (double.TryParse(this.fragmentTolTextBox.Text, out num))
            {
                if (num <= 0)
                {
                    warn_msg = "The \"Fragment\" in \"Instrument Mass Precision (Tolerance)\" section should be >0!";
                    return warn_msg;
                }
            }
            else
            {
                warn_msg = "The \"Fragment\" in \"Instrument Mass Precision (Tolerance)\" section is invalid!";
                return warn_msg;
            }
            #endregion

            #region FDR option

            // Decoy tag and FDR threshold are checked only with FDR control on, matching what
            // SaveParameters writes.
            if (this.enableFDRFilterCheckBox.IsChecked == true)
            {
                if (this.decoyTagsTextBox.Text == "")
                {
                    warn_msg = "Please specify \"Decoy Tag\" in \"FDR Filter\" section first!";
                    return warn_msg;
                }
            }

            if (this.enableFDRFilterCheckBox.IsChecked == true)
            {
                // The box holds a percentage, so values from 0 to 100 pass; GetFDRThreshold
                // divides by 100 when saving.
                if (double.TryParse(this.fdrThresholdTextBox.Text, out num))
                {
                    if ((num < 0)||(num > 100))
                    {
                        warn_msg = "The \"FDR Threshold\" in \"Localizaiton\" section should be within [0,1]!";
                        return warn_msg;
                    }
                }
                else
                {
                    warn_msg = "The \"FDR Threshold\" in \"Localizaiton\" section is invalid!";
                    return warn_msg;
                }
            }
            #endregion

            #region Output setting

            int iNum;
            if (this.isLocalized.IsChecked == true)
            {
                // The minimum modification number is checked only in open search with localization
                // on, the only case in which it is saved.
                if (this.isUseOpenSearch)
                {
                    if (int.TryParse(this.minimumModNumberTextBox.Text, out iNum))
                    {
                        if (iNum < 0)
                        {
                            warn_msg = "The \"Min Modification Number\" in \"Localization\" section should >=0!";
                            return warn_msg;
                        }
                    }
                    else
                    {
                        warn_msg = "The \"Min Modification Number\" in \"Localization\" section is invalid!";
                        return warn_msg;
                    }
                }
            }

            if (this.isLocalized.IsChecked == true)
            {
                if (double.TryParse(this.filterThresholdTextBox.Text, out num))
                {
                    if ((num < 0) || (num > 1))
                    {
                        warn_msg = "The \"Filter Threshold\" in \"Localization\" section should be within [0,1]!";
                        return warn_msg;
                    }
                }
                else
                {
                    warn_msg = "The \"Filter Threshold\" in \"Localization\" section is invalid!";
                    return warn_msg;
                }
            }

            #endregion

            #region pFind 3

            // With pFind 3 selected, more than one spectra file is refused. The engine is matched
            // by its display text, which must equal this literal.
            if(this.searchEngineComboBox.Text == "pFind 3 (.spectra)" && this.msFileListBox.Items.Count >1)
            {
                warn_msg = "For pFind3 only one mgf file is supported, please use the FilesMerger tool to combine your multiple mgf files into one.";
                return warn_msg;
            }
            #endregion

            return warn_msg;
        }

        /// <summary>
        /// Disable parameter input interface
        /// </summary>
        private void DisableParameterInput()
        {

        }

        /// <summary>
        /// Holds the last started Localization.exe process.
        /// </summary>
        public Process loadMLocProcess { get; set; }

        /// <summary>
        /// Turns a string into its C# source literal through the CodeDOM C# provider. Example:
        /// Localization.exe becomes "Localization.exe", with surrounding quotes, and any quote or
        /// backslash inside would be escaped.
        /// </summary>
        private static string ConvertToLiteral(string input)
        {
            string returnedVar = string.Empty;

            using (var stringWriter = new StringWriter())
            {
                using (var provider = new CSharpCodeProvider())
                {
                    var expression = new CodePrimitiveExpression(input);
                    provider.GenerateCodeFromExpression(expression, stringWriter, null);
                    returnedVar = stringWriter.ToString();
                }
            }
            return returnedVar;
        }
        /// <summary>
        /// Set to "Localization.exe" before each run, a name resolved the way Process.Start
        /// resolves program names when shell execution is off.
        /// </summary>
        public string mLocExeFilePath { get; set; }
        #endregion

        /// <summary>
        /// Adapts the window to the selected engine: the identification file extension, the default
        /// decoy tag and the engine-specific buttons. It also rebuilds the search-mode list, with
        /// three modes for pFind 3 and two otherwise. Every engine change resets the candidate list
        /// to unimod.txt and forgets the database path. It also clears the fixed, variable, target
        /// and specificity lists and the configuration path.
        /// </summary>
        private void searchEngineComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ArrayList item = new ArrayList();
            item.Add("Closed Search");
            item.Add("Open Search");

            // Update the State (can be enable or disable) of related controls
            switch (this.searchEngineComboBox.SelectedIndex)
            {
                case 0: // pFind 3
                    this.identFileFormatTextBox.Text = "spectra";
                    this.decoyTagsTextBox.Text = "REV_";
                    this.browseModificationDBPathButton.IsEnabled = true;
                    this.searchParamTextBox.IsEnabled = true;
                    this.buttonAutomaticLoadParam.IsEnabled = true;

                    item.Clear();
                    item.Add("Closed Search");
                    item.Add("Open Search (large tolerance)");
                    item.Add("Open Search (Open-pFind)");

                    break;
                case 1: // pFind 2.8
                    this.identFileFormatTextBox.Text = "txt";
                    this.decoyTagsTextBox.Text = "REVERSE_";
                    this.browseModificationDBPathButton.IsEnabled = false;
                    this.searchParamTextBox.IsEnabled = false;
                    this.buttonAutomaticLoadParam.IsEnabled = false;
                    break;
                case 2: // MSFragger                    
                    this.identFileFormatTextBox.Text = "pepXML";            
                    this.decoyTagsTextBox.Text = "REVERSE_";
                    this.browseModificationDBPathButton.IsEnabled = false;
                    this.searchParamTextBox.IsEnabled = true;
                    this.buttonAutomaticLoadParam.IsEnabled = true;
                    break;
                case 3: // Comet 
                    this.identFileFormatTextBox.Text = "pep.xml";
                    this.decoyTagsTextBox.Text = "rev_";
                    this.browseModificationDBPathButton.IsEnabled = false;
                    this.searchParamTextBox.IsEnabled = false;
                    this.buttonAutomaticLoadParam.IsEnabled = false;
                    break;
                case 4: // Sequest
                    this.identFileFormatTextBox.Text = "txt";
                    this.decoyTagsTextBox.Text = "REVERSE_";
                    this.browseModificationDBPathButton.IsEnabled = false;
                    this.searchParamTextBox.IsEnabled = false;
                    this.buttonAutomaticLoadParam.IsEnabled = false;
                    break;
                case 5: //pTMiner
                    this.identFileFormatTextBox.Text = "txt";
                    this.decoyTagsTextBox.Text = "REVERSE_";
                    this.browseModificationDBPathButton.IsEnabled = true;
                    this.searchParamTextBox.IsEnabled = false;
                    this.buttonAutomaticLoadParam.IsEnabled = false;
                    break;
            }

            // The extension box is only for display; users cannot edit it.
            this.identFileFormatTextBox.IsEnabled = false;
            // The mode list is reattached through null so the combo box shows the new ArrayList.
            this.searchModeComboBox.ItemsSource = null;
            this.searchModeComboBox.ItemsSource = item;
            // pFind 3 starts in Open-pFind mode (index 2); the other engines start in open search
            // (index 1).
            if (this.searchEngineComboBox.SelectedIndex == 0)
            {
                this.searchModeComboBox.SelectedIndex = 2;
            }
            else
            {
                this.searchModeComboBox.SelectedIndex = 1;
            }

            //update the candidate modification list
            candidateModList = LoadInitialCandidateModList();
            this.strModDBFilePath = null;
            this.ApplyDataBinding();
            this.FixedModListBox.Items.Clear();
            this.VariableModListBox.Items.Clear();
            this.searchParamTextBox.Text = "";
            this.targetMod.Items.Clear();
            this.modSpecificity.Items.Clear();
        }

        private void searchModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only index 1 counts as open search. For pFind 3 that is "Open Search (large
            // tolerance)", and Open-pFind (index 2) is handled like closed search throughout.
            this.isUseOpenSearch = this.searchModeComboBox.SelectedIndex == 1 ? true : false;

            SetToleranceSettingControlState(isUseOpenSearch);
            SetLocalizationDefaultParameter(isUseOpenSearch);

            #region Output part
            // The minimum modification number and annotation are available only in open search
            // with localization on; annotation is also ticked or cleared to match.
            this.minimumModNumberTextBox.IsEnabled = isUseOpenSearch && (this.isLocalized.IsChecked == true) ? true : false;
            this.isAnnotated.IsEnabled = isUseOpenSearch && (this.isLocalized.IsChecked == true) ? true : false;
            this.isAnnotated.IsChecked = isUseOpenSearch && (this.isLocalized.IsChecked == true) ? true : false;
            #endregion

            // Target modifications and their specificities can be edited only outside open search.
            // Loading top-N targets from a summary additionally requires pFind 3.
            this.targetMod.IsEnabled = !isUseOpenSearch;
            this.targetModEdit.IsEnabled = !isUseOpenSearch;
            this.modSpecificity.IsEnabled = !isUseOpenSearch;
            this.modSpecificityEdit.IsEnabled = !isUseOpenSearch;
            this.tbTopNTargetModification.IsEnabled = !isUseOpenSearch && this.searchEngineComboBox.SelectedIndex == 0;
            this.buttonLoadTargetModification.IsEnabled = !isUseOpenSearch && this.searchEngineComboBox.SelectedIndex == 0;
        }

        /// <summary>
        /// set Tolerance part
        /// </summary>
        /// <param name="isUseOpenSearch"></param>
        private void SetToleranceSettingControlState(bool isUseOpenSearch)
        {
            // The precursor matching tolerance and its unit are used only in open search, so they
            // are enabled only then.
            this.peptideTolTextBox.IsEnabled = isUseOpenSearch;
            this.peptideTolUnitComboBox.IsEnabled = isUseOpenSearch;
        }

        /// <summary>
        /// assign some default parameters
        /// </summary>
        /// <param name="isUseOpenSearch"></param>
        private void SetLocalizationDefaultParameter(bool isUseOpenSearch)
        {
            // Open search defaults to prior probability on, filter method index 1 (restored from
            // filter_method 1, FLR) and threshold 0.05. The other modes default to prior off,
            // index 0 (probability) and threshold 0.5.
            if (isUseOpenSearch)
            {
                this.UsingPriorProbCheckBox.IsChecked = true;
                this.filterMethod.SelectedIndex = 1;
                this.filterThresholdTextBox.Text = "0.05";
            }
            else
            {
                this.UsingPriorProbCheckBox.IsChecked = false;
                this.filterMethod.SelectedIndex = 0;
                this.filterThresholdTextBox.Text = "0.5";
            }
        }

        /// <summary>
        /// set varible modification
        /// </summary>
        /// <param name="isUseOpenSearch"></param>
        private void SetVariableModificationState(bool isUseOpenSearch)
        {
            // The variable-modification add and remove buttons and the list itself are enabled
            // only outside open search.
            this.AddVariableModification.IsEnabled = !isUseOpenSearch;
            this.RemoveVariableModification.IsEnabled = !isUseOpenSearch;
            this.VariableModListBox.IsEnabled = !isUseOpenSearch;
        }

        /// <summary>
        /// Written only by searchModeComboBox_SelectionChanged; read by SaveParameters and
        /// IsInputValid.
        /// </summary>
        private bool isUseOpenSearch { get; set; }

        private void addIdentFileButton_Click(object sender, RoutedEventArgs e)
        {
            string strPrfix = "Identification Files";
            // The extension comes from the box the engine handler fills, for example "pepXML" for
            // MSFragger.
            string formatText = this.identFileFormatTextBox.Text;
            AddSpecificFormatFileListToListBox(strPrfix, formatText, this.identFileListBox);
        }

        private void removeIdentFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Removing the current SelectedItem changes the selection, so the loop repeats until
            // nothing is selected.
            while (this.identFileListBox.SelectedItems.Count > 0)
            {
                this.identFileListBox.Items.Remove(this.identFileListBox.SelectedItem);
            }
        }

        private void clearIdentFileButton_Click(object sender, RoutedEventArgs e)
        {
            this.identFileListBox.Items.Clear();
        }

        private void addMsFileButton_Click(object sender, RoutedEventArgs e)
        {
            string strPrfix = "MS/MS Spectra";
            string formatText = this.MSFileFormatComboBox.Text;
            AddSpecificFormatFileListToListBox(strPrfix, formatText, this.msFileListBox);
        }

        private void removeMsFileButton_Click(object sender, RoutedEventArgs e)
        {
            while (this.msFileListBox.SelectedItems.Count > 0)
            {
                this.msFileListBox.Items.Remove(this.msFileListBox.SelectedItem);
            }
        }

        private void clearMsFileButton_Click(object sender, RoutedEventArgs e)
        {
            this.msFileListBox.Items.Clear();
        }

        private void enableFDRFilterCheckBo_unchecked(object sender, RoutedEventArgs e)
        {
            // With FDR control off, every FDR input is disabled; SaveParameters then writes only
            // is_fdr_control = 0.
            decoyTagsTextBox.IsEnabled = false;
            fdrThresholdTextBox.IsEnabled = false;
            fdrMethodComboBox.IsEnabled = false;
            fdrTDMethodComboBox.IsEnabled = false;
        }

        private void enableFDRFilterCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            decoyTagsTextBox.IsEnabled = true;
            fdrThresholdTextBox.IsEnabled = true;
            fdrMethodComboBox.IsEnabled = true;
            fdrTDMethodComboBox.IsEnabled = true;
        }

        private void isLocalized_Checked(object sender, RoutedEventArgs e)
        {
            // Annotation and the minimum modification number are offered only in open search (mode
            // 1). Prior probability is switched back on whenever localization is switched on.
            this.isAnnotated.IsEnabled = (this.searchModeComboBox.SelectedIndex == 1) ? true : false;
            this.isAnnotated.IsChecked = (this.searchModeComboBox.SelectedIndex == 1) ? true : false;

            this.UsingPriorProbCheckBox.IsChecked = true;
            this.minimumModNumberTextBox.IsEnabled = (this.searchModeComboBox.SelectedIndex == 1) ? true : false;
            this.UsingPriorProbCheckBox.IsEnabled = true;
            this.filterMethod.IsEnabled = true;
            this.filterThresholdTextBox.IsEnabled = true;
            // Outside open search the target and specificity lists become editable again. Loading
            // targets from a summary is allowed only for pFind 3.
            if (this.searchModeComboBox.SelectedIndex != 1)
            {
                this.targetMod.IsEnabled = true;
                this.modSpecificity.IsEnabled = true;
                this.buttonLoadTargetModification.IsEnabled = this.searchEngineComboBox.SelectedIndex == 0;
            }         
        }

        private void isLocalized_Unchecked(object sender, RoutedEventArgs e)
        {
            // With localization off, every localization option is disabled, including the target
            // lists; IsInputFull skips them because they are disabled.
            this.isAnnotated.IsEnabled = false;
            this.isAnnotated.IsChecked = false;

            this.UsingPriorProbCheckBox.IsChecked = false;
            this.minimumModNumberTextBox.IsEnabled = false;
            this.UsingPriorProbCheckBox.IsEnabled = false;
            this.filterMethod.IsEnabled = false;
            this.filterThresholdTextBox.IsEnabled = false;
            this.targetMod.IsEnabled = false;
            this.modSpecificity.IsEnabled = false;
            buttonLoadTargetModification.IsEnabled = false;
        }

        private void targetModEdit_Click(object sender, RoutedEventArgs e)
        {
            // Opens TargetModWindow with each distinct variable modification name, placed on its
            // target side if already a target and on the other side otherwise. After OK, the
            // targets become the chosen names. Specificity entries are rebuilt: a name that was
            // already a target keeps its sites, while a new target gets a bare name, which
            // IsInputFull reports as missing specificity.
            TargetModWindow targetModsWindow = new TargetModWindow();

            ArrayList varModList = new ArrayList();
            Dictionary<string, string> modSites = new Dictionary<string, string>();

            // The same name and site split as in DeleteTargetAndSpecificities, so several entries
            // of one name give one window item.
            foreach (string line in this.VariableModListBox.Items)
            {
                if (line != null)
                {
                    int leftBracket = line.LastIndexOf(" (");
                    int rightBracket = line.LastIndexOf(")");
                    string mod_name = line.Substring(0, leftBracket);
                    string sites = line.Substring(leftBracket + 2, rightBracket - leftBracket - 2);
                    if (modSites.ContainsKey(mod_name))
                    {
                        modSites[mod_name] = modSites[mod_name] + " " + sites;
                    }
                    else
                    {
                        modSites.Add(mod_name, sites);
                    }
                }
            }

            foreach (string mod_name in modSites.Keys)
            {
                varModList.Add(mod_name);
            }

            bool isTarget = false;

            foreach (string mod_name in varModList)
            {
                isTarget = false;
                foreach (string item in this.targetMod.Items)
                {
                    if (mod_name == item)
                    {
                        isTarget = true;
                        break;
                    }
                }

                if (isTarget)
                {
                    targetModsWindow.targetModList.Items.Add(mod_name);
                }
                else
                {
                    targetModsWindow.varModList.Items.Add(mod_name);
                }
            }

            targetModsWindow.ShowDialog();
            // Without OK, the targets and specificities stay unchanged.
            if (targetModsWindow.selectOK)
            {
                this.targetMod.Items.Clear();
                if (targetModsWindow.selectTargetMods.Count > 0)
                {
                    foreach (string item in targetModsWindow.selectTargetMods)
                    {
                        this.targetMod.Items.Add(item);
                    }
                }

                Dictionary<string, string> modTargetSpec = new Dictionary<string, string>();
                foreach (string item in this.modSpecificity.Items)
                {
                    if (item != null)
                    {
                        if (item.IndexOf(" (") == -1)
                        {
                            modTargetSpec.Add(item, "");
                        }
                        else
                        {
                            int leftBracket = item.LastIndexOf(" (");
                            string mod_name = item.Substring(0, leftBracket);
                            string sites = item.Substring(leftBracket, item.Length - leftBracket);
                            modTargetSpec.Add(mod_name, sites);
                        }
                    }
                }

                this.modSpecificity.Items.Clear();
                if (targetMod != null)
                {
                    foreach (string item in targetMod.Items)
                    {
                        if (item != null)
                        {
                            if (modTargetSpec.ContainsKey(item))
                            {
                                this.modSpecificity.Items.Add(item + modTargetSpec[item]);
                            }
                            else
                            {
                                this.modSpecificity.Items.Add(item);
                            }
                        }
                    }
                }
            }
        }

        private void modSpecificityEdit_Click(object sender, RoutedEventArgs e)
        {
            // Passes each specificity entry to TargetModSiteSpecificityWindow as a name with its
            // list of sites; an entry without " (" gets an empty list. After OK, the entries are
            // rebuilt with sorted sites and in sorted order. Example: Phospho with T and S chosen
            // becomes "Phospho (S T)", and a name with no sites stays bare.
            TargetModSiteSpecificityWindow targetModSpecificityWindow = new TargetModSiteSpecificityWindow();
            ArrayList matchedList;
            int leftBracket, rightBracket;
            string modName, modSite;

            foreach (string item in modSpecificity.Items)
            {
                matchedList = new ArrayList();
                if (item.IndexOf(" (") == -1)
                {
                    targetModSpecificityWindow.Mod_Speci.Add(item, matchedList);
                }
                else
                {

                    leftBracket = item.LastIndexOf(" (");
                    rightBracket = item.LastIndexOf(")");
                    modName = item.Substring(0, leftBracket);
                    modSite = item.Substring(leftBracket + 2, rightBracket - leftBracket - 2);
                    // Splitting at single spaces can leave empty pieces, which are dropped.
                    string[] items = modSite.Split(new char[] { ' ' });
                    foreach (string name in items)
                    {
                        if (name.Length > 0)
                        {
                            matchedList.Add(name);
                        }
                    }
                    targetModSpecificityWindow.Mod_Speci.Add(modName, matchedList);
                }
            }

            targetModSpecificityWindow.ShowDialog();

            ArrayList strSource = new ArrayList();
            if (targetModSpecificityWindow.selectOK == true)
            {
                this.modSpecificity.Items.Clear();
                foreach (KeyValuePair<string, ArrayList> kvp in targetModSpecificityWindow.Mod_Speci)
                {
                    if (kvp.Value.Count == 0)
                    {
                        strSource.Add(kvp.Key);
                    }
                    else
                    {
                        string str = kvp.Key+" (";
                        kvp.Value.Sort();
                        foreach (string value in kvp.Value)
                        {
                            if (value != null)
                            {
                                str += value;
                                str += " ";
                            }
                        }
                        // TrimEnd removes the space left after the last site before the closing
                        // bracket.
                        str = str.TrimEnd();
                        str += ")";
                        strSource.Add(str);
                    }
                }
                strSource.Sort();
                foreach (string str in strSource)
                {
                    this.modSpecificity.Items.Add(str);
                }
            }
            
        }
        /// <summary>
        /// Runs the same two checks as a run and writes the parameter file, but does not start
        /// Localization.exe; cancelling the dialog writes nothing.
        /// </summary>
        private void toolbar_save_Click(object sender, RoutedEventArgs e)
        {
            string warn_msg = IsInputFull();
            if (warn_msg.Length > 0)
            {
                this.ShowWarning(warn_msg);
                return;
            }

            warn_msg = IsInputValid();
            if (warn_msg.Length > 0)
            {
                this.ShowWarning(warn_msg);
                return;
            }

            string localOutputPath = outputFilePathTextBox.Text;
            if (localOutputPath.Length != 0 && !localOutputPath.EndsWith("\\"))
            {
                localOutputPath += "\\";
            }

            #region save parameter

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = localOutputPath;
            saveFileDialog.Filter = "PTMiner parameter|*.param";

            bool? result = saveFileDialog.ShowDialog();
            if ((bool)result)
            {
                this.SaveParameters(saveFileDialog.FileName);
            }
            #endregion
        }
        private void toolbar_exist_Click(object sender, RoutedEventArgs e)
        {
            // The main window closes only after the user confirms with Yes.
            MessageBoxResult r = MessageBox.Show("Do you really want to exit?", "", MessageBoxButton.YesNo);
            if (r == MessageBoxResult.Yes)
            {
                System.Windows.Application.Current.MainWindow.Close();
            }
        }

        private void toolbar_about_Click(object sender, RoutedEventArgs e)
        {
            // The about window is modal.
            AboutWindow about = new AboutWindow();
            about.ShowDialog();
        }

        private void candidateModListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void toolbar_home_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a web address hands it to the system's default handler.
            Process.Start("http://ptm-lab.example/software/PTMiner/PTMiner.html");
        }

        private void toolbar_load_Click(object sender, RoutedEventArgs e)
        {
            // Restores every control from a parameter file in the SaveParameters layout. The
            // engine comes first, because its change handler clears modifications. Then come mode
            // and tolerances, then the modification database and candidate list, then the fixed
            // and variable modifications, datasets, identification files, FDR, localization with
            // targets, annotation and output. Keys that SaveParameters always writes are read
            // without checks, so a file lacking one throws KeyNotFoundException out of this
            // handler.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            ArrayList content = new ArrayList();
            
            openFileDialog.DefaultExt = ".param";
            openFileDialog.Filter = "PTMiner task | *.param|All files (*.*)|*.*";
            
            bool? result = openFileDialog.ShowDialog();

            if ((bool)result)
            {
                using (StreamReader sr = new StreamReader(openFileDialog.FileName))
                {
                    string line;
                    while((line = sr.ReadLine()) != null)
                    {
                        content.Add(line);
                    }

                    Dictionary<string, string> para_record = new Dictionary<string, string>();


                    string strKey, strValue, strCompare;
                    string[] split;
                    bool flag;
                    LoadSearchEngineCandidateModList methodLoadSearchEngineCandidateModList;

                    foreach (string eachLine in content)
                    {
                        strCompare = eachLine.Trim(new char[] { '\r', '\n', '\t', ' ' });
                        // Same line filter as the other loaders: blank, '#' and '[' lines and
                        // lines without '=' are ignored. Only the text between the first and
                        // second '=' becomes the value.
                        if (strCompare.Equals(string.Empty) || strCompare.Substring(0, 1) == "#" || strCompare.Substring(0, 1) == "[" || strCompare.IndexOf('=') == -1) continue;
                        split = strCompare.Split(new Char[] { '=' });
                        strKey = split[0].Trim(new char[] { '\r', '\n', '\t', ' ' });
                        strValue = split[1].Trim(new char[] { '\r', '\n', '\t', ' ' });
                        para_record.Add(strKey, strValue);
                    }

                    // The saved engine text is matched in upper case; unknown text leaves the
                    // engine selection as it is.
                    switch (para_record["search_result_format"].ToUpper())
                    {
                        case "PFIND 3 (.SPECTRA)":
                            this.searchEngineComboBox.SelectedIndex = 0;
                            break;
                        case "PFIND 2.8 (.TXT)":
                            this.searchEngineComboBox.SelectedIndex = 1;
                            break;
                        case "MSFRAGGER (.PEPXML)":
                            this.searchEngineComboBox.SelectedIndex = 2;
                            break;
                        case "COMET (.PEP.XML)":
                            this.searchEngineComboBox.SelectedIndex = 3;
                            break;
                        case "SEQUEST (.TXT)":
                            this.searchEngineComboBox.SelectedIndex = 4;
                            break;
                        case "PTMINER (.TXT)":
                            this.searchEngineComboBox.SelectedIndex = 5;
                            break;
                    }

                    // Modes 0 and 2 clear the matching tolerance and turn annotation off. Mode 1
                    // restores the matching tolerance, which SaveParameters writes only in that
                    // mode. Every mode clears the targets, which are restored later.
                    switch (para_record["open_search"])
                    {
                        case "0":
                            this.searchModeComboBox.SelectedIndex = 0;
                            this.peptideTolTextBox.Text = ""; 
                            this.targetMod.Items.Clear();
                            this.modSpecificity.Items.Clear();
                            this.minimumModNumberTextBox.IsEnabled = false;
                            this.isAnnotated.IsEnabled = false;
                            this.isAnnotated.IsChecked = false;
                            break;
                        case "1":
                            this.searchModeComboBox.SelectedIndex = 1;
                            this.targetMod.Items.Clear();
                            this.modSpecificity.Items.Clear();

                            this.peptideTolTextBox.Text = para_record["precursor_matching_tolerance"];
                            switch (para_record["precursor_matching_tolerance_type"])
                            {
                                case "0":
                                    this.peptideTolUnitComboBox.SelectedIndex = 0;
                                    break;
                                case "1":
                                    this.peptideTolUnitComboBox.SelectedIndex = 1;
                                    break;
                            }
                            break;
                        case "2":
                            this.searchModeComboBox.SelectedIndex = 2;
                            this.peptideTolTextBox.Text = "";
                            this.targetMod.Items.Clear();
                            this.modSpecificity.Items.Clear();
                            this.minimumModNumberTextBox.IsEnabled = false;
                            this.isAnnotated.IsEnabled = false;
                            this.isAnnotated.IsChecked = false;
                            break;
                    }

                    // fragmentation_method is optional here, so files without it keep the current
                    // choice.
                    if (para_record.ContainsKey("fragmentation_method"))
                    {
                        switch (para_record["fragmentation_method"])
                        {
                            case "0":
                                this.fragMethodComboBox.SelectedIndex = 0;
                                break;
                            case "1":
                                this.fragMethodComboBox.SelectedIndex = 1;
                                break;
                        }
                    }

                    this.precursorTolTextBox.Text = para_record["precursor_tol"];
                    switch (para_record["precursor_tol_type"])
                    {
                        case "0":
                            this.precursorTolUnitComboBox.SelectedIndex = 0;
                            break;
                        case "1":
                            this.precursorTolUnitComboBox.SelectedIndex = 1;
                            break;
                    }

                    this.fragmentTolTextBox.Text = para_record["fragment_tol"];
                    switch (para_record["fragment_tol_type"])
                    {
                        case "0":
                            this.fragmentTolUnitComboBox.SelectedIndex = 0;
                            break;
                        case "1":
                            this.fragmentTolUnitComboBox.SelectedIndex = 1;
                            break;
                    }

                    // The database path is reset and set again only if the saved database loads.
                    // pFind 2.8, Comet and Sequest always use unimod.txt, whatever database the
                    // file names.
                    strModDBFilePath = null;
                    flag = false;
                    if (para_record.ContainsKey("modification_database"))
                    {
                        switch (this.searchEngineComboBox.SelectedIndex)
                        {
                            case 0:
                                // pFind 3
                                methodLoadSearchEngineCandidateModList =
                                    new LoadSearchEngineCandidateModList(LoadPFind3CandidateModList);
                                candidateModList = methodLoadSearchEngineCandidateModList(para_record["modification_database"]);
                                break;
                            case 1:
                                // pFind 2.8
                                candidateModList = LoadInitialCandidateModList();
                                break;
                            case 2:
                                // MSFragger
                                methodLoadSearchEngineCandidateModList =
                                    new LoadSearchEngineCandidateModList(LoadMSFraggerCandidateModList);
                                candidateModList = methodLoadSearchEngineCandidateModList(para_record["modification_database"]);
                                break;
                            case 3:
                                // Comet
                                candidateModList = LoadInitialCandidateModList();
                                break;
                            case 4:
                                // Sequest
                                candidateModList = LoadInitialCandidateModList();
                                break;
                            default:
                                // pTMiner
                                methodLoadSearchEngineCandidateModList =
                                    new LoadSearchEngineCandidateModList(LoadPTMinerCandidateModList);
                                candidateModList = methodLoadSearchEngineCandidateModList(para_record["modification_database"]);
                                break;
                        }

                        // On failure the default list is used and flag stays false. Fixed,
                        // variable and target modifications are then not restored, since they
                        // might not exist in the default list.
                        if (candidateModList == null || candidateModList.Count == 0)
                        {
                            System.Windows.MessageBox.Show("Failed to load the modification database of " +
                                                           "search engine, the default modification database has " +
                                                           "been loaded!");
                            candidateModList = LoadInitialCandidateModList();
                        }
                        else
                        {
                            this.strModDBFilePath = para_record["modification_database"];
                            flag = true;
                        }
                    }
                    else
                    {
                        candidateModList = LoadInitialCandidateModList();
                        // Without a modification_database key, the default list counts as a valid
                        // source and the saved modifications are restored against it.
                        flag = true;
                    }
                    candidateModList.Sort();
                    this.candidateModListBox.ItemsSource = candidateModList;

                    if (flag)
                    {
                        // Each saved fixed modification is removed from the candidate list and
                        // shown sorted. fixed_mod_1 to fixed_mod_N must all be present for the
                        // saved count.
                        int iFixedNum = Convert.ToInt32(para_record["fixed_mod_number"]);
                        this.FixedModListBox.Items.Clear();
                        if (iFixedNum > 0)
                        {
                            ArrayList fixedList = new ArrayList();
                            for (int kk = 0; kk < iFixedNum; kk++)
                            {
                                fixedList.Add(para_record["fixed_mod_" + (kk + 1)]);
                                if (candidateModList != null)
                                {
                                    candidateModList.Remove(para_record["fixed_mod_" + (kk + 1)]);
                                }
                            }
                            fixedList.Sort();
                            foreach (string strMod in fixedList)
                            {
                                this.FixedModListBox.Items.Add(strMod);
                            }
                        }

                        // Variable modifications follow the same rule: moved out of the candidates
                        // and shown sorted.
                        int iVarNum = Convert.ToInt32(para_record["var_mod_number"]);
                        this.VariableModListBox.Items.Clear();
                        if (iVarNum > 0)
                        {
                            ArrayList tmpVarList = new ArrayList();
                            for (int kk = 0; kk < iVarNum; kk++)
                            {
                                tmpVarList.Add(para_record["var_mod_" + (kk + 1)]);
                                if (candidateModList != null)
                                {
                                    candidateModList.Remove(para_record["var_mod_" + (kk + 1)]);
                                }
                            }
                            tmpVarList.Sort();
                            foreach (string strMod in tmpVarList)
                            {
                                this.VariableModListBox.Items.Add(strMod);
                            }
                        }
                    }

                    // An unknown dataset format leaves the format selection unchanged; the file
                    // paths below are restored anyway.
                    switch (para_record["dataset_format"].ToUpper())
                    {
                        case "MGF":
                            this.MSFileFormatComboBox.SelectedIndex = 0;
                            break;
                        case "MZXML":
                            this.MSFileFormatComboBox.SelectedIndex = 1;
                            break;
                        case "MZML":
                            this.MSFileFormatComboBox.SelectedIndex = 2;
                            break;
                    }

                    int iDataSetNum = Convert.ToInt32(para_record["dataset_number"]);
                    this.msFileListBox.Items.Clear();
                    if (iDataSetNum > 0)
                    {
                        ArrayList tmpDSList = new ArrayList();
                        for (int kk = 0; kk < iDataSetNum; kk++)
                        {
                            tmpDSList.Add(para_record["dataset_filename_" + (kk + 1)]);
                        }

                        foreach (string strMod in tmpDSList)
                        {
                            this.msFileListBox.Items.Add(strMod);
                        }
                    }
                    // The identification extension is chosen from the saved format text; all three
                    // ".txt" formats share "txt".
                    switch (para_record["pep_ident_format"].ToUpper())
                    {
                        case "PFIND 3 (.SPECTRA)":
                            this.identFileFormatTextBox.Text = "spectra";
                            break;
                        case "PTMINER (.TXT)":
                            this.identFileFormatTextBox.Text = "txt";
                            break;
                        case "PFIND 2.8 (.TXT)":
                            this.identFileFormatTextBox.Text = "txt";
                            break;
                        case "MSFRAGGER (.PEPXML)":
                            this.identFileFormatTextBox.Text = "pepXML";
                            break;
                        case "COMET (.PEP.XML)":
                            this.identFileFormatTextBox.Text = "pep.xml";
                            break;
                        case "SEQUEST (.TXT)":
                            this.identFileFormatTextBox.Text = "txt";
                            break;
                    }
                    this.identFileFormatTextBox.IsEnabled = false;

                    int iIdentNum = Convert.ToInt32(para_record["pep_ident_number"]);
                    this.identFileListBox.Items.Clear();
                    if (iIdentNum > 0)
                    {
                        ArrayList tmpList = new ArrayList();
                        for (int kk = 0; kk < iIdentNum; kk++)
                        {
                            tmpList.Add(para_record["pep_ident_filename_" + (kk + 1)]);
                        }

                        foreach (string strMod in tmpList)
                        {
                            this.identFileListBox.Items.Add(strMod);
                        }
                    }
                    // A saved file with FDR off restores the defaults: tag "REVERSE_", threshold 1
                    // (percent) and the first method of each combo.
                    if (para_record["is_fdr_control"] == "0")
                    {
                        this.enableFDRFilterCheckBox.IsChecked = false;
                        this.decoyTagsTextBox.Text = "REVERSE_";
                        this.fdrThresholdTextBox.Text = "1";
                        this.fdrMethodComboBox.SelectedIndex = 0;
                        this.fdrTDMethodComboBox.SelectedIndex = 0;
                    }
                    else
                    {
                        this.enableFDRFilterCheckBox.IsChecked = true;
                        this.decoyTagsTextBox.IsEnabled = true;
                        this.fdrThresholdTextBox.IsEnabled = true;
                        this.fdrMethodComboBox.IsEnabled = true;
                        this.fdrTDMethodComboBox.IsEnabled = true;

                        // The saved fraction is turned back into the percentage the box holds.
                        // Example: 0.01 becomes 1, undoing GetFDRThreshold.
                        double fdrThreshold = Convert.ToDouble(para_record["fdr_threshold"]) * 100;
                        para_record["fdr_threshold"] = fdrThreshold.ToString();

                        this.decoyTagsTextBox.Text = para_record["decoy_tag"];
                        this.fdrThresholdTextBox.Text = para_record["fdr_threshold"];
                        switch (para_record["fdr_method"])
                        {
                            case "1":
                                this.fdrMethodComboBox.SelectedIndex = 0;
                                break;
                            case "2":
                                this.fdrMethodComboBox.SelectedIndex = 1;
                                break;
                            case "3":
                                this.fdrMethodComboBox.SelectedIndex = 2;
                                break;
                        }

                        // target_decoy_method is optional, so files without it keep the current
                        // choice.
                        if (para_record.ContainsKey("target_decoy_method"))
                        {
                            switch (para_record["target_decoy_method"])
                            {
                                case "1":
                                    this.fdrTDMethodComboBox.SelectedIndex = 0;
                                    break;
                                case "2":
                                    this.fdrTDMethodComboBox.SelectedIndex = 1;
                                    break;
                            }
                        }
                    }

                    // With localization off, the defaults are restored instead of reading the
                    // localization keys, which SaveParameters does not write in that case.
                    if (para_record["is_localized"] == "0")
                    {
                        this.isLocalized.IsChecked = false;
                        this.minimumModNumberTextBox.Text = DefaultMinModNumber.ToString();
                        this.filterMethod.SelectedIndex = 0;
                        this.filterThresholdTextBox.Text = "0.99";
                        this.minimumModNumberTextBox.IsEnabled = false;
                        this.isAnnotated.IsEnabled = false;

                    }
                    else
                    {
                        this.isLocalized.IsChecked = true;
                        // min_mod_number is read only in open search, the only mode in which it is
                        // saved.
                        if (this.searchModeComboBox.SelectedIndex == 1)
                        {
                            this.minimumModNumberTextBox.Text = para_record["min_mod_number"];
                        }

                        switch (para_record["use_prior"])
                        {
                            case "0":
                                this.UsingPriorProbCheckBox.IsChecked = false;
                                break;
                            case "1":
                                this.UsingPriorProbCheckBox.IsChecked = true;
                                break;
                        }

                        switch (para_record["filter_method"])
                        {
                            case "0":
                                this.filterMethod.SelectedIndex = 0;
                                break;
                            case "1":
                                this.filterMethod.SelectedIndex = 1;
                                break;
                        }

                        this.filterThresholdTextBox.Text = para_record["filter_threshold"];
                        // Targets are restored only outside open search and only when the saved
                        // modifications were restored (flag). Each saved target line is split into
                        // the name before its first space and a specificity entry built by
                        // GetTargetModSpec.
                        if (this.searchModeComboBox.SelectedIndex != 1)
                        {
                            if (flag)
                            {
                                int iSiteNum = Convert.ToInt32(para_record["target_mod_number"]);
                                if (iSiteNum > 0)
                                {
                                    ArrayList tmpList = new ArrayList();
                                    for (int kk = 0; kk < iSiteNum; kk++)
                                    {
                                        tmpList.Add(para_record["target_mod_" + (kk + 1)]);
                                    }

                                    foreach (string strMod in tmpList)
                                    {
                                        int first_space_index = strMod.IndexOf(" ");
                                        this.targetMod.Items.Add(strMod.Substring(0, first_space_index));
                                        this.modSpecificity.Items.Add(this.GetTargetModSpec(strMod));
                                    }
                                }
                            }
                        }

                        // A saved is_annotated of 1 is accepted only in open search with
                        // localization on; otherwise a warning is shown and annotation is
                        // disabled.
                        switch (para_record["is_annotated"])
                        {
                            case "0":
                                this.isAnnotated.IsChecked = false;
                                break;
                            case "1":
                                if (this.searchModeComboBox.SelectedIndex == 1 && this.isLocalized.IsChecked == true)
                                {
                                    this.isAnnotated.IsChecked = true;
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("Annotation is NOT allowed!", "Warning");
                                    this.isAnnotated.IsEnabled = false;
                                    this.isAnnotated.IsChecked = false;
                                }
                                break;
                        }

                        this.minimumModNumberTextBox.IsEnabled = (this.searchModeComboBox.SelectedIndex == 1) ? true : false;
                        this.UsingPriorProbCheckBox.IsEnabled = true;
                        this.filterMethod.IsEnabled = true;
                        this.filterThresholdTextBox.IsEnabled = true;
                        this.isAnnotated.IsEnabled = (this.searchModeComboBox.SelectedIndex == 1) ? true : false;
                    }

                    // The protein database path is restored only when annotation is enabled and
                    // checked; otherwise the box is cleared and disabled.
                    if (this.isAnnotated.IsEnabled && this.isAnnotated.IsChecked == true)
                    {
                        this.protein_database_textbox.IsEnabled = true;
                        this.adddatabaseButton.IsEnabled = true;
                        this.protein_database_textbox.Text = para_record["protein_database"];
                    }
                    else
                    {
                        this.protein_database_textbox.Text = "";
                        this.protein_database_textbox.IsEnabled = false;
                        this.adddatabaseButton.IsEnabled = false;
                    }

                    this.outputFilePathTextBox.Text = para_record["output"];
                }
            }
        }

        /// <summary>
        /// Reverses GetLocalizingModification. Example: "Phospho ST[Yn*" becomes "Phospho (S T
        /// ProteinN-termY AnyN-term)". '[', ']', 'n' and 'c' mark termini and always take the next
        /// character as their residue. Each other character is one residue. Every '*' is finally
        /// removed, so "n*" becomes a bare "AnyN-term".
        /// </summary>
        private string GetTargetModSpec(string item)
        {
            string modSpec;
            try
            {
                int space_position = item.IndexOf(" ");
                modSpec = item.Substring(0, space_position);
                modSpec += " (";
                string modStr = item.Substring(space_position + 1, item.Length - space_position - 1);

                for (int ii = 0; ii < modStr.Length; ii++)
                {
                    switch (modStr[ii])
                    {
                        case '[':
                            modSpec += "ProteinN-term";
                            modSpec += modStr[ii + 1];
                            modSpec += " ";
                            ii++;
                            break;
                        case ']':
                            modSpec += "ProteinC-term";
                            modSpec += modStr[ii + 1];
                            modSpec += " ";
                            ii++;
                            break;
                        case 'n':
                            modSpec += "AnyN-term";
                            modSpec += modStr[ii + 1];
                            modSpec += " ";
                            ii++;
                            break;
                        case 'c':
                            modSpec += "AnyC-term";
                            modSpec += modStr[ii + 1];
                            modSpec += " ";
                            ii++;
                            break;
                        case '\\':
                        default:
                            modSpec += modStr[ii];
                            modSpec += " ";
                            break;
                    }
                }

                // The space left after the last site is removed before the closing bracket.
                modSpec = modSpec.Substring(0, modSpec.Length - 1);
                modSpec += ")";

                modSpec = modSpec.Replace("*", "");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return modSpec;
        }

        private void adddatabaseButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a single-file dialog filtered to .fasta; the chosen path replaces the protein
            // database text.
            string strCaption = "Protein Database Files";
            string strExtension = "fasta";

            OpenFileDialog open = new OpenFileDialog();
            open.Multiselect = false;
            open.Filter = strCaption + "|*." + strExtension;
            bool? result = open.ShowDialog();
            if ((bool)result)
            {
                foreach (string strFilename in open.FileNames)
                {
                    protein_database_textbox.Text = strFilename;
                }
            }
        }

        private void isAnnotated_Checked(object sender, RoutedEventArgs e)
        {
            // Checking annotation makes the protein database box and its browse button usable.
            protein_database_textbox.IsEnabled = true;
            adddatabaseButton.IsEnabled = true;
        }

        private void isAnnotated_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears the path, so SaveParameters then writes an empty protein_database
            // value.
            protein_database_textbox.IsEnabled = false;
            protein_database_textbox.Text = "";
            adddatabaseButton.IsEnabled = false;
        }

        #region load top n targets
        private void buttonLoadTargetModification_Click(object sender, RoutedEventArgs e)
        {
            // Loads targets from a search summary. Each "Name[Site]" is reduced to its name, and
            // each distinct name, in file order, becomes a target with every residue and terminus
            // as a possible site. Only the first N names are used, N taken from
            // tbTopNTargetModification. Example: Phospho[S], Phospho[T] and Oxidation[M] with N =
            // 1 give only Phospho. The pFind 3 reader handles index 0, and the simple
            // tab-separated reader handles every other engine.
            string strCaption;
            string strExtension;
            LoadTargetModSpeci LTMS;
            int engineIndex = searchEngineComboBox.SelectedIndex;
            if (engineIndex == 0)//pFind 3
            {
                strCaption = "pFind 3 Summary";
                strExtension = "summary";
                LTMS = LoadPFind3TargetModSpeci;
            }
            else if (engineIndex == 1) //pFind 2.8                
            {
                strCaption = "pFind 2.8 Summary";
                strExtension = "";
                LTMS = LoadPTMinerTargetModSpeci;
            }
            else if (engineIndex == 2)//MSFrgger
            {
                strCaption = "MSFragger Summary";
                strExtension = "";
                LTMS = LoadPTMinerTargetModSpeci;
            }
            else if (engineIndex == 3)//Comet
            {
                strCaption = "Comet Summary";
                strExtension = "";
                LTMS = LoadPTMinerTargetModSpeci;
            }
            else if (engineIndex == 4) //Sequest
            {
                strCaption = "Sequest Summary";
                strExtension = "";
                LTMS = LoadPTMinerTargetModSpeci;
            }
            else
            {
                strCaption = "PTMiner Summary";
                strExtension = "";
                LTMS = LoadPTMinerTargetModSpeci;
            }

            OpenFileDialog open = new OpenFileDialog();
            open.Multiselect = false;
            open.Filter = strCaption + "|*." + strExtension;
            bool? result = open.ShowDialog();
            if ((bool)result)
            {
                foreach (string strFilename in open.FileNames)
                {
                    // The targets are cleared before reading, so a failed load leaves them empty.
                    this.targetMod.Items.Clear();
                    this.modSpecificity.Items.Clear();
                    ArrayList alNames = LTMS(strFilename);
                    if (alNames == null || alNames.Count == 0)
                    {
                        System.Windows.MessageBox.Show("Failed to load target modification, nothing has been loaded, please try again!");
                        return;
                    }
                    else
                    {
                        #region write var mod and specificity

                        ArrayList modNameList = new ArrayList();
                        ArrayList modSpeciList = new ArrayList();

                        for (int i = 0; i < alNames.Count; i++)
                        {
                            

                            string name = alNames[i].ToString();

                            // Same nested-bracket rewrite as in LoadPFind3CandidateModList, so the
                            // name is cut at the correct '['.
                            if (name.Contains("])"))
                            {
                                int iMid = name.IndexOf("](");
                                string head = name.Substring(0, iMid);
                                head = head.Substring(0, head.LastIndexOf('['));
                                string middle = name.Substring(iMid + 2, name.LastIndexOf('[') - iMid - 2);
                                string end = name.Substring(name.LastIndexOf('[') + 1, name.Count() - name.LastIndexOf('[') - 3);
                                name = head + "(" + middle + ")[" + end + "]";
                            }

                            int iStart = name.LastIndexOf('[');
                            string modName = name.Substring(0, iStart);
                            string modSpeci = modName + " (A AnyC-term AnyC-termA AnyC-termC AnyC-termD AnyC-termE AnyC-termF AnyC-termG AnyC-termH AnyC-termI AnyC-termK AnyC-termL AnyC-termM AnyC-termN AnyC-termP AnyC-termQ AnyC-termR AnyC-termS AnyC-termT AnyC-termV AnyC-termW AnyC-termY AnyN-term AnyN-termA AnyN-termC AnyN-termD AnyN-termE AnyN-termF AnyN-termG AnyN-termH AnyN-termI AnyN-termK AnyN-termL AnyN-termM AnyN-termN AnyN-termP AnyN-termQ AnyN-termR AnyN-termS AnyN-termT AnyN-termV AnyN-termW AnyN-termY C D E F G H I K L M N P ProteinC-term ProteinC-termA ProteinC-termC ProteinC-termD ProteinC-termE ProteinC-termF ProteinC-termG ProteinC-termH ProteinC-termI ProteinC-termK ProteinC-termL ProteinC-termM ProteinC-termN ProteinC-termP ProteinC-termQ ProteinC-termR ProteinC-termS ProteinC-termT ProteinC-termV ProteinC-termW ProteinC-termY ProteinN-term ProteinN-termA ProteinN-termC ProteinN-termD ProteinN-termE ProteinN-termF ProteinN-termG ProteinN-termH ProteinN-termI ProteinN-termK ProteinN-termL ProteinN-termM ProteinN-termN ProteinN-termP ProteinN-termQ ProteinN-termR ProteinN-termS ProteinN-termT ProteinN-termV ProteinN-termW ProteinN-termY Q R S T V W Y)";

                            // Only the first occurrence of each name is kept, so the order of the
                            // summary decides the top-N ranking.
                            if (!modNameList.Contains(modName))
                            {
                                modNameList.Add(modName);
                                modSpeciList.Add(modSpeci);
                            }
                        }

                        int topN;
                        // Text that does not parse, or a number larger than the count of distinct
                        // names, loads all of them. Zero or a negative number loads none.
                        if (!int.TryParse(this.tbTopNTargetModification.Text, out topN) || topN > modNameList.Count)
                        {
                            topN = modNameList.Count;
                        }
                        for (int ii = 0; ii < topN; ii++)
                        {
                            this.targetMod.Items.Add(modNameList[ii]);
                            this.modSpecificity.Items.Add(modSpeciList[ii]);
                        }
                        #endregion  
                    }
                }
            }

        }

        /// <summary>
        /// get candidation var mod & specificity list from pfind summary
        /// </summary>
        private ArrayList LoadPFind3TargetModSpeci(string strFilename)
        {
            // Reads a pFind 3 summary: it searches for the exact tab-separated header line, then
            // takes the first field of each following line until a dash line or end of file,
            // skipping blank lines. Only the first such table is read. Without the header the list
            // is empty, which the callers report as a failure.
            ArrayList newVarList = new ArrayList();
            using (StreamReader sr = new StreamReader(strFilename))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line == "Name\t#Spectra\t#Sites\tFrequency")
                    {
                        line = sr.ReadLine();
                        while (line != "------------------" && line != null)
                        {
                            if (line == "")
                            {
                                line = sr.ReadLine(); continue;
                            }
                            String[] split = line.Split(new Char[] { '\t' });
                            newVarList.Add(split[0]);
                            line = sr.ReadLine();
                        }
                        break;
                    }
                }
            }
            return newVarList;
        }

        /// <summary>
        /// get candidation var mod & specificity list from a summary of pFind 2.8, MSFragger, Comet,
        /// Sequest or the engine itself: a header line, then one tab-separated line per modification
        /// whose first field is "Name[Site]"
        /// </summary>
        private ArrayList LoadPTMinerTargetModSpeci(string strFilename)
        {
            // Returns the first tab-separated field of every non-empty line after the header.
            ArrayList newVarList = new ArrayList();
            using (StreamReader sr = new StreamReader(strFilename))
            {
                String line = sr.ReadLine(); //first line
                while ((line = sr.ReadLine()) != null)
                {
                    // Blank lines are skipped so they do not add empty names.
                    if (line == "") continue;
                    newVarList.Add(line.Split(new Char[] { '\t' })[0]);
                }
            }
            return newVarList;
        }
        #endregion
    }
}
