/*
 * WPF converter that reads a column width from the language resources, using the converter
 * parameter as the resource key.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Windows
{
    [ValueConversion(typeof(DataGridLength), typeof(string))]
    class StringToDataGridLength:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string key = parameter.ToString();
                string strwidth = (string)SingleInstance<CodeMasterCli.Model.ResourcesManger.LanguageResources>.GetInstance().GetResource(key);
                // The resource text is parsed as a double with the current culture and used as a
                // pixel width. A null parameter, a missing key or non-numeric text all fall back
                // to 160.
                double width = double.Parse(strwidth);
                DataGridLength dataGridLength = new DataGridLength(width);
                return dataGridLength;
            }
            catch (System.Exception ex)
            {
                return new DataGridLength(160);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ArgumentNullException();
        }
    }
}
