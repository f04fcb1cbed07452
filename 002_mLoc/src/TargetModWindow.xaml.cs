/*
 * Lets the user choose target modifications by moving names between two list boxes. Selecting a
 * name in varModList moves it to targetModList, and both boxes are re-sorted. The Delete and Clear
 * buttons move names back. On OK, the names in targetModList are copied into selectTargetMods and
 * selectOK is set; the caller reads both after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;

namespace mLoc
{
    /// <summary>
	/// TargetModWindow.xaml
	/// </summary>
	public partial class TargetModWindow : Window
    {
        public TargetModWindow()
        {
            this.InitializeComponent();
        }
        //Modified list
		public ArrayList selectTargetMods = new ArrayList();
        public bool selectOK = false;

        /// <summary>
        /// Event processing for selecting items in the varMod list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void varModList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Read before any change so that the RemoveAt below removes the item that was just
            // copied.
            int index = this.varModList.SelectedIndex;
            this.targetModList.Items.Add(this.varModList.SelectedItem);
            // Rebuilds the target box in sorted order and drops any null entry.
            System.Collections.ArrayList tmpList = new System.Collections.ArrayList();
            foreach (string j in this.targetModList.Items)
            {
				if (j != null)
				{
					tmpList.Add(j);
				}
            }
            tmpList.Sort();
            this.targetModList.Items.Clear();
            foreach (var j in tmpList)
            {
				if (j != null)
				{
					this.targetModList.Items.Add(j);
				}
            }

            // Only the RemoveAt depends on this check; the brace block below re-sorts varModList
            // on every call.
            if ((index >= 0) && index < this.varModList.Items.Count)
                this.varModList.Items.RemoveAt(index);
            {
                System.Collections.ArrayList tmpList1 = new System.Collections.ArrayList();
                foreach (string str in this.varModList.Items)
                {
					if (str != null)
					{
						tmpList1.Add(str);
					}
                }
                tmpList1.Sort();
                this.varModList.Items.Clear();
                foreach (string str in tmpList1)
                {
                    this.varModList.Items.Add(str);
                }
            }
        }

        /// <summary>
        /// Delete button processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            ArrayList tmpArr = new ArrayList();
            // Names are collected before removal so targetModList does not change while its
            // SelectedItems is enumerated. Returned names are appended to varModList unsorted
            // until the next selection re-sorts it.
            foreach (string j in this.targetModList.SelectedItems)
            {
                this.varModList.Items.Add(j);
                tmpArr.Add(j);
            }
            foreach (var j in tmpArr)
            {
                this.targetModList.Items.Remove(j);
            }
        }

        /// <summary>
        /// OK button processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.selectOK = true;

            // With an empty target list, selectOK is still set and selectTargetMods stays empty.
            if (this.targetModList.Items.Count > 0)
            {
                foreach (string j in this.targetModList.Items)
                {
                    this.selectTargetMods.Add(j);
                }
            }
            this.Close();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cancel button processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clear button processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns every target name to varModList, unsorted, then empties the target box.
            foreach (string j in this.targetModList.Items)
            {
                this.varModList.Items.Add(j);
            }
            this.targetModList.Items.Clear();
        }
    }
}
