/*
 * Hosts the plugin's settings form inside a host window and saves the settings through the serial
 * protocol object. The constructor binds the form to the protocol's BussinessParam, fills the unit
 * lists and merges the shared language dictionary. Window_Loaded re-parents the window under the
 * host handle. Save_Click runs SaveConfigs on a worker thread and reports the result back on the
 * UI thread through the host's callback. Mouse-ups on the root grid notify the host through the
 * callback set by SetActivedCallback. The converters at the end translate stored unit numbers and
 * port names to and from what the controls show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Markup;
using PriteNex.Common;
using HIK.Toolkit.WPF.CustomControls;
using IPluginProtocol;
using PluginUserControl.UserControls;

namespace SerialOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Native handle of the host window, stored as an int and turned into an IntPtr in
        /// Window_Loaded when the window is re-parented.
        /// </summary>
        private int _parentHandle;
        private SerialProtocol _protocol;
        /// <summary>
        /// The item order matches the converters below, where 0 reads as "kg" and any other number
        /// as "g"; the volume list likewise pairs 0 with "mm".
        /// </summary>
        private List<string> _weightUnitList = new List<string> { "kg", "g" };
        private List<string> _volumeUnitList = new List<string> { "mm", "cm" };
        private ResourceDictionary m_CurResourceDictionary = new ResourceDictionary();
        private IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog;
        IPluginProtocol.WindowActivedCallback _activedCallback;

        public ConfigWindow(SerialProtocol serialProtocol, int parentHandle, IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            try
            {
                // InitializeComponent must run first, since Init and SwitchLanguage touch named
                // controls that exist only after it; any exception here is only logged, so the
                // caller still gets a window that may be only partly set up.
                InitializeComponent();
                _protocol = serialProtocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;
                Init();
                gridRoot.MouseLeftButtonUp += gridRoot_MouseLeftButtonUp;
                SwitchLanguage(serialProtocol.Language);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}]config window create error", ex.Message);
            }
        }

        public void SwitchLanguage(LanguageTypeEnum language)
        {
            // The enum reaches the two custom controls as its int value, while the window's own
            // strings come from the shared dictionary below, which this method re-merges but does
            // not reload: it holds whatever language LanguageResources.MergeResource last loaded.
            templateExControl.LanguageEx = (int)language;
            codeSplitControl.LanguageEx = (int)language;
            // Clearing first keeps a single language dictionary merged, so repeated calls do not
            // stack dictionaries.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }

        private void Init()
        {
            try
            {
                weightUnitComboBox.ItemsSource = _weightUnitList;
                volumeUnitComboBox.ItemsSource = _volumeUnitList;

                // Bindings in the XAML resolve against the protocol's BussinessParam object.
                this.DataContext = _protocol.BussinessParam;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        #region 控件事件

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The HWND exists by the Loaded event, so WindowInteropHelper.Handle is non-zero
                // here; the window is then made a child of the host handle and maximized.
                IntPtr parent = new IntPtr(_parentHandle);
                WindowInteropHelper helper = new WindowInteropHelper(this);
                IPluginProtocol.Win32Utils.SetParent(helper.Handle, parent);
                this.WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_protocol != null)
                {
                    // The button stays disabled while the save runs on a worker thread, so a
                    // second click cannot start a parallel SaveConfigs.
                    btnSave.IsEnabled = false;

                    Task.Run(delegate ()
                    {
                        // Stays false if SaveConfigs throws, so the host is told the save failed.
                        bool isSucess = false;
                        try
                        {
                            isSucess = _protocol.SaveConfigs();
                        }
                        catch (Exception ex)
                        {
                            SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
                        }

                        // The button and the callback are reached through the Dispatcher because
                        // WPF elements may only be touched on the UI thread; the button is
                        // re-enabled whether the save succeeded or not.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            btnSave.IsEnabled = true;

                            if (showSaveResultDialog != null)
                            {
                                showSaveResultDialog(isSucess);
                            }
                        }));
                    });
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        public void SetActivedCallback(IPluginProtocol.WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        /// <summary>
        /// Each left mouse-up that reaches the grid notifies the host through the callback set by
        /// SetActivedCallback; with no callback set, nothing happens.
        /// </summary>
        private void gridRoot_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }

        #endregion
    }

    [ValueConversion(typeof(string), typeof(VOLUME_UNIT))]
    public class VolumeUnitToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed int or the cast throws; 0 gives "mm", and any other
            // number, negatives included, gives "cm".
            int val = (int)value;
            if (val != 0)
            {
                return "cm";
            }

            return "mm";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = (string)value;

            // Only the exact string "mm" maps back to 0; every other string, such as "MM" or an
            // empty one, becomes 1.
            return strValue == "mm" ? 0 : 1;
        }
    }

    [ValueConversion(typeof(string), typeof(WEIGHT_UNIT))]
    public class WeightUnitToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same scheme as the volume converter: 0 is "kg" and any other int is "g", and only
            // the exact "kg" converts back to 0.
            int val = (int)value;
            if (val != 0)
            {
                return "g";
            }

            return "kg";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = (string)value;

            return strValue == "kg" ? 0 : 1;
        }
    }

    public class IntToComPortConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string com = "";

            try
            {
                string comPort = (string)value;
                // Example: "COM5" keeps "5" and yields 5.0 as a double.
                com = comPort.Substring(3, comPort.Length - 3); //去掉前面的"COM"，得到com口号
                return (double)int.Parse(com);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }

            // A null name, one shorter than three characters or one without a number only logs,
            // and the box keeps its value.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string com = "";

            double result = (double)value;
            // Math.Round uses banker's rounding by default: 4.6 gives "COM5", but 4.5 gives "COM4"
            // and 5.5 gives "COM6".
            int resultorder = (int)(Math.Round(result, 0)); //四舍五入

            try
            {
                com = "COM" + resultorder.ToString();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }

            return com;
        }
    }
}
