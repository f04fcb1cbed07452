/*
 * Lets the user edit, for each modification, the positions where it may occur, using two list
 * boxes: the left box holds positions not yet allowed and the right box holds allowed ones. The
 * caller fills Mod_Speci before the window loads. Window_Loaded then puts every generated position
 * missing from a modification's list into the private Mod_NotSpeci. Choosing a modification fills
 * both boxes from these two dictionaries, and each move handler changes a box and the matching
 * dictionary entry together. After the window closes, the caller reads selectOK and the edited
 * Mod_Speci.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace mLoc
{
    /// <summary>
    /// TargetModSiteSpecificityWindow.xaml
    /// </summary>
	public partial class TargetModSiteSpecificityWindow : Window
    {
        /// <summary>
        /// constructor
        /// </summary>
        public TargetModSiteSpecificityWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Modification-specificity candidate list
        /// </summary>
        public Dictionary<string, ArrayList> Mod_Speci = new Dictionary<string, ArrayList>();
        /// <summary>
        /// Alternative modification-specificity list
        /// </summary>
        private Dictionary<string, ArrayList> Mod_NotSpeci = new Dictionary<string, ArrayList>();
        /// <summary>
        /// Returns true if the OK button is selected
        /// </summary>
        public bool selectOK = false;

        /// <summary>
		/// Loaded processing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keys are listed in dictionary enumeration order, not sorted.
            foreach (KeyValuePair<string, ArrayList> s in Mod_Speci)
            {
                this.variableModListBox.Items.Add(s.Key);
            }

            // Builds every position the window can offer: 20 residues, then 4 terminus prefixes
            // joined to each residue (80 entries such as "AnyN-termK"), then the 4 bare termini,
            // 104 in all.
            ArrayList totalPosArr = new ArrayList();
            {
				string[] AA = { "A", "C", "D", "E", "F", "G", "H", "I", "K", "L", "M", "N", "P", "Q", "R", "S", "T", "V", "W", "Y" };
				string[] NC = { "ProteinN-term", "ProteinC-term", "AnyN-term", "AnyC-term", "Anywhere" };
                for (int j = 0; j < AA.Length; ++j)
                {
                    totalPosArr.Add(AA[j]);
                }
				// NC.Length - 1 stops before the last entry, so "Anywhere" is never joined to a
				// residue nor listed on its own.
				for (int i = 0; i < NC.Length - 1; ++i)
                {
					for (int j = 0; j < AA.Length; ++j)
                    {
						totalPosArr.Add(NC[i] + AA[j]);
                    }
                }
                for (int i = 0; i < NC.Length - 1; ++i)
                {
                    totalPosArr.Add(NC[i]);
                }
                foreach (KeyValuePair<string, ArrayList> kvp in Mod_Speci)
                {
                    ArrayList tmpArrNotSpeci = new ArrayList();
                    foreach (string pos in totalPosArr)
                    {
                        // Contains uses string equality, so a stored position counts as allowed
                        // only if it matches the generated text exactly.
                        if (!kvp.Value.Contains(pos))
                        {
                            tmpArrNotSpeci.Add(pos);
                        }
                    }
                    tmpArrNotSpeci.Sort();
                    // Dictionary.Add throws on a repeated key, so this fill can run only once per
                    // window instance.
                    Mod_NotSpeci.Add(kvp.Key, tmpArrNotSpeci);
                }
            }
        }

        /// <summary>
        /// Handling SelectionChanged events in modSpecificityList
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void modSpecificityList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Removing the selected item from this box at the end of the handler raises
            // SelectionChanged again with nothing selected; this check ends that nested call.
            if (this.modSpecificityList.SelectedItem == null)
            {
                return;
            }
            // Assumes a modification is selected; the left box is only filled after one is chosen,
            // so an item here implies a selection.
            string mod = this.variableModListBox.SelectedItem.ToString();
            int selectItemIndex = this.modSpecificityList.SelectedIndex;

            // Rebuilds the right box as a sorted copy with the new item added, e.g. [K, S] plus T
            // gives [K, S, T].
            ArrayList newList = new ArrayList();
            foreach (string i in selectModspecificityList.Items)
            {
                newList.Add(i);
            }
            newList.Add(this.modSpecificityList.SelectedItem);
            newList.Sort();
            this.selectModspecificityList.Items.Clear();
            foreach (string i in newList)
            {
                this.selectModspecificityList.Items.Add(i);
            }
            // The dictionary updates read SelectedItem, so they must run before the item is
            // removed from the box below, which clears the selection.
            Mod_Speci[mod].Add(this.modSpecificityList.SelectedItem);
            if ((selectItemIndex >= 0) && selectItemIndex < this.modSpecificityList.Items.Count)
            {
                Mod_NotSpeci[mod].Remove(this.modSpecificityList.SelectedItem);
                this.modSpecificityList.Items.Remove(this.modSpecificityList.SelectedItem);
            }
        }

        /// <summary>
		/// Handling SelectionChanged events in variableModSpecificityList
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void variableModListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads both boxes from the dictionaries for the newly chosen modification, skipping
            // null entries.
            string mod = this.variableModListBox.SelectedItem.ToString();
            this.modSpecificityList.Items.Clear();
            foreach (var  pos in Mod_NotSpeci[mod])
            {
                if (pos != null)
                {
                    this.modSpecificityList.Items.Add(pos);
                }
            }
            this.selectModspecificityList.Items.Clear();
            foreach (var pos in Mod_Speci[mod])
            {
                if (pos != null)
                {
                    this.selectModspecificityList.Items.Add(pos);
                }
            }
            // "All positions" shows as checked only when no position is left unselected.
            if (this.modSpecificityList.Items.Count == 0)
            {
                this.all_pos.IsChecked = true;
            }
            else
            {
                this.all_pos.IsChecked = false;
            }

            // Indexed by letter minus 'A'. The entries preset to true are B, J, O, U, X and Z,
            // which AA in Window_Loaded never produces, so the result is true only when all 20
            // residues in AA are allowed.
            bool[] is_Selected = new bool[26] { false, true, false, false, false, false, false, false, false, true, false, false, false, false, true, false, false, false, false, false, true, false, false, true, false, true };
            foreach (string pos in Mod_Speci[mod])
            {
                // Only one-letter positions are residues; terminus entries are longer and are
                // ignored here. For "K", 'K' - 65 = 10.
                if (pos != null && pos.Length == 1)
                {
                    is_Selected[pos[0] - 65] = true;
                }
            }
            bool tmp = true;
            for (int j = 0; j < 26; ++j)
            {
                tmp = tmp && is_Selected[j];
            }
            this.all_amino_acid.IsChecked = tmp;

        }

        /// <summary>
		/// Cancel button event processing
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event arguments</param>
		private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// OK button event processing
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.selectOK = true;
            this.Close();
        }

        //Delete button
        /// <summary>
		/// Delete button event handler
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event arguments</param>
		private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.variableModListBox.SelectedItem == null)
            {
                return;
            }
            // Selected items are collected first because they are removed from the box later, and
            // that box cannot change while its SelectedItems is being enumerated.
            ArrayList tmpArr = new ArrayList();
            foreach (string i in this.selectModspecificityList.SelectedItems)
            {
                Mod_NotSpeci[this.variableModListBox.SelectedItem.ToString()].Add(i);
                tmpArr.Add(i);
            }
            Mod_NotSpeci[this.variableModListBox.SelectedItem.ToString()].Sort();
            // The left box is refilled from the sorted dictionary list rather than appended to, so
            // it keeps sorted order.
            this.modSpecificityList.Items.Clear();
            foreach (var j in Mod_NotSpeci[this.variableModListBox.SelectedItem.ToString()])
            {
                this.modSpecificityList.Items.Add(j);
            }

            foreach (string j in tmpArr)
            {
                this.selectModspecificityList.Items.Remove(j);
                Mod_Speci[this.variableModListBox.SelectedItem.ToString()].Remove(j);
                // Removing any position breaks "All positions"; only removing a residue breaks
                // "All amino acids".
                this.all_pos.IsChecked = false;
                if (j.Length == 1)
                {
                    this.all_amino_acid.IsChecked = false;
                }
            }
        }

        //Clear button
        /// <summary>
		/// Clear button event handling
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event arguments</param>
		private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.variableModListBox.SelectedItem == null)
            {
                return;
            }
            // Moves every allowed position back: Mod_NotSpeci gains all of them and is re-sorted
            // before it refills the left box.
            ArrayList tmpArr = new ArrayList();
            foreach (string i in this.selectModspecificityList.Items)
            {
                Mod_NotSpeci[this.variableModListBox.SelectedItem.ToString()].Add(i);
                tmpArr.Add(i);
            }
            Mod_NotSpeci[this.variableModListBox.SelectedItem.ToString()].Sort();
            this.modSpecificityList.Items.Clear();
            foreach (var j in Mod_NotSpeci[this.variableModListBox.SelectedItem.ToString()])
            {
                this.modSpecificityList.Items.Add(j);
            }

            this.selectModspecificityList.Items.Clear();
            Mod_Speci[this.variableModListBox.SelectedItem.ToString()].Clear();
            // Both boxes are cleared because no position is allowed any more.
            this.all_pos.IsChecked = false;
            this.all_amino_acid.IsChecked = false;
        }

        //Checked, Unchecked
        /// <summary>
		/// Event handling when known Post modification specificity list all Checked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void all_pos_Click(object sender, RoutedEventArgs e)
        {
            // Click fires after the check box toggles, so IsChecked already holds the new state.
            if (this.all_pos.IsChecked == true)
            {
                this.all_pos_Checked();
            }
            else
            {
                this.all_pos_Unchecked();
            }
        }
        /// <summary>
        /// When all_pos is selected, ListBox
        /// </summary>
        private void all_pos_Checked()
        {
            if(this.variableModListBox.SelectedItem==null)
            {
                MessageBox.Show("Please select one modification first!", "Warning");
                // Unticks the box again so it does not show as checked with no modification to
                // apply it to.
                this.all_pos.IsChecked = false;
                return;
            }
            string mod = this.variableModListBox.SelectedItem.ToString();
            // Merges both boxes and sorts the result, then moves every position into the right box
            // and Mod_Speci, leaving Mod_NotSpeci empty.
            var tmpArr = new System.Collections.ArrayList();
            foreach(var j in this.selectModspecificityList.Items)
            {
                tmpArr.Add(j);
            }
            foreach(var j in this.modSpecificityList.Items)
            {
                tmpArr.Add(j);
            }
            tmpArr.Sort();
            this.selectModspecificityList.Items.Clear();
            this.modSpecificityList.Items.Clear();
            Mod_NotSpeci[mod].Clear();
            Mod_Speci[mod].Clear();
            foreach (var j in tmpArr)
            {
                this.selectModspecificityList.Items.Add(j);
                Mod_Speci[mod].Add(j);
            }
        }
        /// <summary>
        /// When all_pos is not checked, Listbox Specificity
        /// </summary>
        private void all_pos_Unchecked()
        {
            if(this.variableModListBox.SelectedItem==null)
            {
                return;
            }
            string mod = this.variableModListBox.SelectedItem.ToString();
            // Mirror of all_pos_Checked: the merged, sorted positions all go to the left box and
            // Mod_NotSpeci, leaving Mod_Speci empty.
            var tmpArr = new System.Collections.ArrayList();
            foreach(var j in this.selectModspecificityList.Items)
            {
                tmpArr.Add(j);
            }
            foreach(var j in this.modSpecificityList.Items)
            {
                tmpArr.Add(j);
            }
            tmpArr.Sort();
            this.modSpecificityList.Items.Clear();
            this.selectModspecificityList.Items.Clear();
            Mod_Speci[mod].Clear();
            Mod_NotSpeci[mod].Clear();
            foreach(var j in tmpArr)
            {
                this.modSpecificityList.Items.Add(j);
                Mod_NotSpeci[mod].Add(j);
            }
        }
        //Handling events when the known Post-modification specificity list Checked all-amino-acid-site
        /// <summary>
        /// Event handling when the known modification specific list Checked all-amino-acid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void all_amino_acid_Click(object sender, RoutedEventArgs e)
        {
            // As with all_pos, IsChecked already holds the toggled state.
            if (this.all_amino_acid.IsChecked == true)
            {
                this.all_amino_acid_Checked();
            }
            else
            {
                this.all_amino_acid_Unchecked();
            }
        }
        //When the all-amino-acid-site is checked, all one-letter amino acids in the known modification specificity list are moved to the right list
        private void all_amino_acid_Checked()
        {
            if (this.variableModListBox.SelectedItem == null)
            {
                MessageBox.Show("Please select one modification first!", "Warning");
                this.all_amino_acid.IsChecked = false;
                return;
            }
            string mod = this.variableModListBox.SelectedItem.ToString();

            // Single-letter entries are the residues, while terminus positions such as
            // "AnyN-termK" stay in the left box. They are gathered first because the box cannot
            // change while it is enumerated.
            ArrayList tmpArr = new ArrayList();

            foreach (string j in this.modSpecificityList.Items)
            {
                if (j.Length == 1)
                {
                    tmpArr.Add(j);
                }
            }


            foreach (var j in tmpArr)
            {
                this.modSpecificityList.Items.Remove(j);
                Mod_Speci[mod].Add(j);
                Mod_NotSpeci[mod].Remove(j);
            }
            Mod_Speci[mod].Sort();
            Mod_NotSpeci[mod].Sort();
            // tmpArr still holds the moved residues; adding the existing right items and sorting
            // gives the merged list, e.g. moved [A, C] plus existing [AnyN-term] sort to [A,
            // AnyN-term, C].
            foreach (var j in this.selectModspecificityList.Items)
            {
                tmpArr.Add(j);
            }
            tmpArr.Sort();
            this.selectModspecificityList.Items.Clear();
            foreach (var j in tmpArr)
            {
                this.selectModspecificityList.Items.Add(j);
            }
        }
        //When the all-amino-acid-site is unchecked, move the list of one-letter amino acids on the right to the list on the left
        private void all_amino_acid_Unchecked()
        {
            if (this.variableModListBox.SelectedItem == null)
            {
                return;
            }
            string mod = this.variableModListBox.SelectedItem.ToString();
            // Mirror of all_amino_acid_Checked: single-letter entries leave the right box and
            // Mod_Speci and join Mod_NotSpeci.
            ArrayList tmpArr = new ArrayList();

            foreach (string j in this.selectModspecificityList.Items)
            {
                if (j.Length == 1)
                {
                    tmpArr.Add(j);
                }
            }


            foreach (var j in tmpArr)
            {
                this.selectModspecificityList.Items.Remove(j);
                Mod_Speci[mod].Remove(j);
                Mod_NotSpeci[mod].Add(j);
            }
            Mod_Speci[mod].Sort();
            Mod_NotSpeci[mod].Sort();
            // tmpArr holds the returned residues; adding the remaining left items and sorting
            // rebuilds the left box in order.
            foreach (var j in this.modSpecificityList.Items)
            {
                tmpArr.Add(j);
            }
            tmpArr.Sort();
            this.modSpecificityList.Items.Clear();
            foreach (var j in tmpArr)
            {
                this.modSpecificityList.Items.Add(j);
            }
        }
    }
}
