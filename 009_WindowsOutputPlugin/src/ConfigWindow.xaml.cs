/*
 * Hosts the settings screen for the Windows output plugin inside a host window whose handle is
 * passed in. The constructor binds the unit combo boxes to fixed two-item lists and sets the data
 * context to the protocol's business parameters. Save runs the protocol's SaveConfigs on a
 * thread-pool task and marshals the result back to the UI thread, where it re-enables the button
 * and reports the outcome through a callback. A left click on the root grid raises an activation
 * callback registered with SetActivedCallback. The two converters map the integer unit fields to
 * and from the text shown in the combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using PriteNex.Common;
using IPluginProtocol;
using PluginUserControl.UserControls;
using HIK.Toolkit.WPF.CustomControls;

namespace WindowsOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Raw Win32 handle of the host window; Window_Loaded reparents this window under it.
        /// </summary>
        private int _parentHandle;

        private WindowsProtocol _protocol;

        /// <summary>
        /// Display order matters: index 0 is "kg", which matches WeightUnitToTextConverter mapping
        /// 0 to "kg".
        /// </summary>
        private List<string> _weightUnitList = new List<string>(){"kg", "g"};

        /// <summary>
        /// Index 0 is "mm", which matches VolumeUnitToTextConverter mapping 0 to "mm".
        /// </summary>
        private List<string> _volumeUnitList = new List<string>(){"mm", "cm"};

        /// <summary>
        /// Optional; Save_Click skips the call when it is null.
        /// </summary>
        private IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog;

        /// <summary>
        /// Optional; stays null until SetActivedCallback is called, and clicks are ignored while it
        /// is null.
        /// </summary>
        private IPluginProtocol.WindowActivedCallback _activedCallback;

        /// <summary>
        /// 主窗口构造函数
        /// </summary>
        /// <param name="windowsProtocol">配置</param>
        /// <param name="parentHandle">插件窗口handle</param>
        /// <param name="showResult">显示保存结果</param>
        public ConfigWindow(WindowsProtocol windowsProtocol, int parentHandle, IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            try
            {
                // Must run first, because Init and SwitchLanguage touch named controls that only
                // exist after the XAML is loaded.
                InitializeComponent();
                _protocol = windowsProtocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;
                Init();
                gridRoot.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(gridRoot_MouseLeftButtonUp);
                SwitchLanguage(windowsProtocol.Language);
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so the caller still gets a window that may
                // be only partly set up. Only the exception message is logged.
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").ErrorFormat("[err={0}]config window create error", e.Message);
            }
        }

        /// <summary>
        /// Does not load a language itself. It merges whatever the shared LanguageResources
        /// dictionary holds, so MergeResource must already have been called with the wanted
        /// language. The window's merged dictionaries are cleared first, so repeated calls do not
        /// stack copies.
        /// </summary>
        public void SwitchLanguage(IPluginProtocol.LanguageTypeEnum language)
        {
            codeSplitControl.LanguageEx = (int)language;
            Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            try
            {
                // The combo boxes get the fixed unit strings. Their selection is turned back into
                // the 0/1 model values by the converters below.
                weightUnitComboBox.ItemsSource = _weightUnitList;
                volumeUnitComboBox.ItemsSource = _volumeUnitList;
                // All XAML bindings in the window resolve against this object, so edits go
                // straight into the protocol's parameters before Save is pressed.
                this.DataContext = _protocol.BussinessParam;
            }
            catch(Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(e);
            }
        }

        /// <summary>
        /// 窗口加载之后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handle arrives as an int, so it is widened to an IntPtr for the Win32 call.
                IntPtr parentPtr = new IntPtr(_parentHandle);
                WindowInteropHelper helper = new WindowInteropHelper(this);
                // Makes the host window the parent. Maximizing afterwards then fills the host's
                // area instead of the screen.
                Win32Utils.SetParent(helper.Handle, parentPtr);
                WindowState = WindowState.Maximized;
            }
            catch(Exception exc)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(exc);
            }
        }

        /// <summary>
        /// 保存按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Action save = null;
            try
            {
                if (_protocol != null)
                {
                    // Disabled until the background save reports back, which stops a second click
                    // from starting an overlapping save.
                    btnSave.IsEnabled = false;
                    if(save == null)
                    {
                        save = delegate()
                        {
                            // Stays false if SaveConfigs throws, so the result callback is told
                            // the save failed.
                            bool isSucess = false;
                            try
                            {
                                isSucess = _protocol.SaveConfigs();
                            }
                            catch (Exception exp)
                            {
                                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(exp);
                            }
                            // The task runs off the UI thread, so touching the button and calling
                            // the dialog callback must go through the dispatcher. Invoke blocks
                            // the worker until the UI work is done.
                            Dispatcher.Invoke(new Action(delegate
                            {
                                btnSave.IsEnabled = true;
                                if (showSaveResultDialog != null)
                                {
                                    showSaveResultDialog(isSucess);
                                }
                            }));
                        };
                    }
                    // Runs the save on the thread pool so the UI stays responsive during a slow
                    // save.
                    Task.Run(save);
                }
            }
            catch (Exception exp)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(exp);
            }
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        /// <summary>
        /// Wired in the constructor rather than in XAML. It forwards any left-button release on the
        /// root grid to the host as an activation signal.
        /// </summary>
        private void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(_activedCallback != null)
            {
                _activedCallback();
            }
        }
    }

    /// <summary>
    /// Converts the integer VolumeUnit to combo-box text and back: 0 becomes "mm" and any other
    /// value becomes "cm".
    /// </summary>
    [ValueConversion(typeof(string), typeof(VOLUME_UNIT))]
    public class VolumeUnitToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes directly to int, so a bound value of any other type throws
            // InvalidCastException.
            int unit = (int)value;
            if (unit != 0)
            {
                return "cm";
            }
            return "mm";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string content = (string)value;
            // Only the exact string "mm" maps to 0. Anything else, such as "cm", null or "", maps
            // to 1.
            return content == "mm" ? 0 : 1;
        }
    }

    /// <summary>
    /// The same scheme for WeightUnit: 0 becomes "kg" and any nonzero value becomes "g".
    /// </summary>
    [ValueConversion(typeof(string), typeof(WEIGHT_UNIT))]
    public class WeightUnitToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int unit = (int)value;
            if (unit != 0)
            {
                return "g";
            }
            return "kg";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string content = (string)value;
            // Only the exact string "kg" maps back to 0. Every other string, or null, maps to 1.
            return content == "kg" ? 0 : 1;
        }
    }
}
