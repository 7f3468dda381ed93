/*
 * Builds a grid of check boxes from a comma-separated list of keys, placing nRow boxes in each
 * row. A box starts checked when its key appears in a second comma-separated list. Each box shows
 * a localized label for its key and keeps the raw key in its Tag. On every check or uncheck, the
 * callback receives this control's own Tag text and the keys of all checked boxes, joined with
 * commas in grid child order.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Show checkboxes for select criteria
    /// </summary>
    public partial class CheckBoxsControl : UserControl
    {
        private Action<string, string> CheckStatusChanged;

        /// <summary>
        /// Initialize the contorl
        /// </summary>
        /// <param name="values">support mutiple values like "b1,b2,b3"</param>
        public CheckBoxsControl(string values, string selectValues, Action<string, string> CheckStatusChanged, int nRow = 2)
        {
            InitializeComponent();
            this.CheckStatusChanged = CheckStatusChanged;

            InitCheckBoxs(values, selectValues, nRow);
        }

        private void InitCheckBoxs(string values, string selectValues, int nRow = 2)
        {
            // Split keeps empty entries, so "a,,b" gives three keys, one of them empty. A null
            // values or selectValues throws here, and the exception passes to the caller.
            List<string> lstValues = values.Split(',').ToList();
            List<string> lstSelectValues = selectValues.Split(',').ToList();

            int index = 0;
            foreach (var value in lstValues)
            {
                // nRow acts as the number of columns. With nRow 2 and "a,b,c", one 32-pixel row is
                // added for a and one for c, giving a at (0,0), b at (0,1) and c at (1,0).
                if (index % nRow == 0)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    rowDefinition.Height = new GridLength(32);
                    gridCheckBoxs.RowDefinitions.Add(rowDefinition);
                }
                int nRowIndex = (index ) / nRow;
                int nColumnIndex = index % nRow;

                // Matching is exact and case-sensitive. Find returns null when the key is absent,
                // and an empty key never counts as checked because IsNullOrEmpty rejects it.
                var isChecked = !string.IsNullOrEmpty(lstSelectValues.Find(n => n == value));
                CreateCheckbox(gridCheckBoxs, value, isChecked, nRowIndex, nColumnIndex);

                index++;
            }
        }

        private void CreateCheckbox(Grid grid, string key, bool isChecked, int rowIndex, int columnIndex)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Content = SingleInstance<LanguageResources>.GetInstance().GetResource(key);
            checkBox.SetValue(Grid.RowProperty, rowIndex);
            checkBox.SetValue(Grid.ColumnProperty, columnIndex);
            checkBox.HorizontalAlignment = HorizontalAlignment.Left;
            checkBox.VerticalAlignment = VerticalAlignment.Center;
            checkBox.IsChecked = isChecked;
            // The key, not the localized label, goes into the Tag, and GetSelectedValues reads it
            // from there.
            checkBox.Tag = key;
            if (Application.Current != null && Application.Current.Resources != null)
            {
                checkBox.Style = Application.Current.Resources["CommonChechBox"] as System.Windows.Style;
            }

            // Both state changes share one handler, so the callback fires on every toggle with the
            // full current selection.
            checkBox.Checked += CheckBox_CheckStatusChanged;
            checkBox.Unchecked += CheckBox_CheckStatusChanged;
            grid.Children.Add(checkBox);
        }

        private void CheckBox_CheckStatusChanged(object sender, RoutedEventArgs e)
        {
            // Reads the Tag of this CheckBoxsControl, not of the box that raised the event. When
            // the control has no Tag, no callback is made.
            if (Tag != null)
            {
                var value = Tag.ToString();
                var selectValues = GetSelectedValues();
                if (CheckStatusChanged != null)
                {
                    CheckStatusChanged(value, selectValues);
                }
            }
        }

        /// <summary>
        /// Get the selected values
        /// </summary>
        /// <returns></returns>
        private string GetSelectedValues()
        {
            string value = string.Empty;
            foreach (var item in gridCheckBoxs.Children)
            {
                if (item is CheckBox)
                {
                    var checkBox = item as CheckBox;
                    if (checkBox.IsChecked.Value && checkBox.Tag != null)
                    {
                        // Each checked key gets a comma in front, so checking a and c builds
                        // ",a,c". The step below then removes the leading comma to give "a,c".
                        // With nothing checked the result is an empty string.
                        value = string.Format("{0},{1}", value, checkBox.Tag.ToString());
                    }
                }
            }

            if (!string.IsNullOrEmpty(value))
            {
                value = value.Remove(0, 1);
            }

            return value;
        }
    }
}
