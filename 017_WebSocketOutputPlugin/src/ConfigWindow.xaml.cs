/*
 * Shows the WebSocket output plug-in's settings inside a host window. The constructor builds the
 * controls, binds them to the protocol's BussinessParam and applies the language, and
 * Window_Loaded then reparents the window onto the host's native handle. Saving runs the
 * protocol's SaveConfigs on a worker thread and returns to the UI thread to re-enable the button
 * and report the result. The two converters turn the stored int unit codes into the unit names
 * listed in the combo boxes, and back.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Data;
using ProtocolStruct;
using System.Globalization;
using PluginUserControl.UserControls;
using System.Windows.Input;

namespace WebSocketOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        private int _parentHandle = 0;
        private WebSocketProtocol _protocol = null;
        private ShowSaveResultDialogCallback showSaveResultDialog = null;
        private IPluginProtocol.WindowActivedCallback _activedCallback = null;

        private List<string> _weightUnitList = new List<string>() { "kg", "g" };
        private List<string> _volumeUnitList = new List<string>() { "mm", "cm" };

        /// <summary>
        /// InitializeComponent must run before Init and before the event hookup, because both use
        /// named controls. An exception at any step is logged and the remaining steps are skipped,
        /// yet the caller still receives the window.
        /// </summary>
        public ConfigWindow(WebSocketProtocol webSocketProtocol, int parentHandle, ShowSaveResultDialogCallback showResult)
        {
            try
            {
                InitializeComponent();
                _protocol = webSocketProtocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;
                Init();

                this.gridRoot.MouseLeftButtonUp += gridRoot_MouseLeftButtonUp;

                SwitchLanguage(webSocketProtocol.Language);
            }
            catch (Exception expt)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}]config window create error", expt.Message);
            }
        }

        public void SwitchLanguage(LanguageTypeEnum language)
        {
            templateExControl.LanguageEx = (int)language;
            codeSplitControl.LanguageEx = (int)language;
            // Clearing first keeps repeated switches from stacking dictionaries; the one added is
            // the shared singleton, whose content is whatever LanguageResources.MergeResource last
            // loaded.
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }

        private void Init()
        {
            try
            {
                // The list strings are exactly the texts the unit converters return and accept
                // ("kg"/"g", "mm"/"cm").
                weightUnitComboBox.ItemsSource = _weightUnitList;
                volumeUnitComboBox.ItemsSource = _volumeUnitList;

                // 绑定控件与数据，或者数据间的转换与显示
                DataContext = _protocol.BussinessParam;

            }
            catch (Exception expt)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(expt);
            }
        }

        //嵌入主窗口
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reparenting waits for Loaded because the native handle exists only once the
                // window has been created; the window is then maximised inside the host.
                IntPtr main = new IntPtr(_parentHandle);
                WindowInteropHelper self = new WindowInteropHelper(this);
                Win32Utils.SetParent(self.Handle, main);
                this.WindowState = WindowState.Maximized;
            }
            catch (Exception expt)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(expt);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_protocol != null)
                {
                    // Disabling the button keeps a second save from starting while one is running;
                    // it is re-enabled inside Dispatcher.Invoke because WPF controls may only be
                    // touched on their UI thread.
                    btnSave.IsEnabled = false;

                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // Stays false when SaveConfigs throws, so a failed save is still reported,
                        // as false.
                        bool isSucess = false;
                        try
                        {
                            isSucess = _protocol.SaveConfigs();
                        }
                        catch (Exception expt)
                        {
                            SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(expt);
                        }
                        this.Dispatcher.Invoke(() =>
                        {
                            btnSave.IsEnabled = true;
                            showSaveResultDialog?.Invoke(isSucess);
                        });
                    });
                }
            }
            catch (Exception expt)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(expt);
            }
        }

        public void SetActivedCallback(IPluginProtocol.WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any left-button release inside the root grid tells the host the window was
            // activated; with no callback set, the click is ignored.
            if (_activedCallback != null)
                _activedCallback();
        }

        private void btnTemplate_Click(object sender, RoutedEventArgs e)
        {

        }
    }

    [ValueConversion(typeof(string), typeof(WEIGHT_UNIT))]
    public class WeightUnitToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws if value is not a boxed int; 0 gives "kg", and any other number,
            // e.g. 1 or 5, gives "g".
            int WeightUnit = (int)value;

            if (WeightUnit != 0)
            {
                return "g";
            }
            else
            {
                return "kg";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the exact text "kg" maps to 0; "g", any other text and null all map to 1.
            string str = (string)value;
            if (str == "kg")
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }

    [ValueConversion(typeof(string), typeof(VOLUME_UNIT))]
    public class VolumeUnitToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same scheme as the weight converter: 0 gives "mm", and any other number gives "cm".
            int volumeUnit = (int)value;

            if (volumeUnit != 0)
            {
                return "cm";
            }
            else
            {
                return "mm";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the exact text "mm" gives 0; everything else, null included, gives 1.
            string str = (string)value;
            if (str == "mm")
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }

}
