/*
 * Provides the settings window for the HTTP output plugin, which is embedded inside a host window
 * identified by a native handle. The constructor stores the protocol, the handle and the
 * save-result callback. Init then binds the config grid to the protocol's business parameters, so
 * edits write straight into that object. When the window loads, it is reparented into the host and
 * maximized to fill it. Saving runs the protocol's SaveConfigs on a worker thread and reports the
 * outcome back on the UI thread, while mouse releases on the root grid call an activation callback
 * the host may register through SetActivedCallback.
 */
using PriteNex.Common;
using HIK.Toolkit.WPF.CustomControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace StandardHttpOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Native handle of the host window, kept as an int and widened to IntPtr only when
        /// Window_Loaded reparents this window.
        /// </summary>
        int _parentHandle;
        HttpProtocol _protocol;
        /// <summary>
        /// 是否保存成功回调委托
        /// </summary>
        IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog;
        /// <summary>
        /// 获得焦点回调委托
        /// </summary>
        IPluginProtocol.WindowActivedCallback _activedCallback;
        public ConfigWindow(HttpProtocol protocol, int parentHandle, IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            try
            {
                InitializeComponent();
                _protocol = protocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;

                Init();

                gridRoot.MouseLeftButtonUp += gridRoot_MouseLeftButtonUp;

                // Replaces the window's resource dictionary with the shared language resources,
                // after InitializeComponent and Init have already run.
                Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexStandardHttpPlugin").ErrorFormat("[err={0}]config window create error", ex.Message);
            }
        }

        private void Init()
        {
            try
            {
                // Only English changes the button caption; every other language keeps the caption
                // defined in the markup.
                if (_protocol.Language == IPluginProtocol.LanguageTypeEnum.en_US)
                {
                    btnSave.Content = "Save";
                }
                gridConfig.DataContext = _protocol.BussinessParam;
            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded fires after the native window exists, so WindowInteropHelper.Handle is
                // valid here; SetParent then makes the host window the parent, and maximizing
                // fills the host's area.
                var handle = new IntPtr(_parentHandle);
                var wih = new WindowInteropHelper(this);
                IPluginProtocol.Win32Utils.SetParent(wih.Handle, handle);
                WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(ex);
            }
        }

        /// <summary>
        /// 保存配置点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // saveConfigAction is always null at this check because it is a fresh local, so a new
            // delegate is built on each click.
            Action saveConfigAction = null;
            try
            {
                if (null != _protocol)
                {
                    // The button stays disabled until the dispatched continuation below re-enables
                    // it, so a second click cannot start another save while one is running.
                    btnSave.IsEnabled = false;
                    
                    if (null == saveConfigAction)
                    {
                        saveConfigAction = () =>
                        {
                            // Remains false when SaveConfigs throws, so the host is told the save
                            // failed.
                            bool isSucess = false;
                            try
                            {
                                // 因为界面绑定的此对象已经实时修改，直接调用保存配置文件函数
                                isSucess = _protocol.SaveConfigs();
                            }
                            catch (Exception ex)
                            {
                                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(ex);
                            }

                            // This lambda runs on a thread-pool thread, so the button and the host
                            // callback are touched through the UI dispatcher; Invoke blocks the
                            // worker until that UI work finishes.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                btnSave.IsEnabled = true;
                                if (null != showSaveResultDialog)
                                {
                                    showSaveResultDialog(isSucess);
                                }
                            }));
                        };
                    }

                    System.Threading.Tasks.Task.Run(saveConfigAction);
                }

            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(ex);
            }
        }
        ProtocolStruct.PluginParam InitParam(string key, string value)
        {
            var model = new ProtocolStruct.PluginParam();
            model.ParamKey = key;
            model.ParamValue = value;
            return model;
        }

        private void gridRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }
        /// <summary>
        /// This is the handler actually attached in the constructor; the callback may still be
        /// null when the host never called SetActivedCallback.
        /// </summary>
        private void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }

        public void SetActivedCallback(IPluginProtocol.WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        private void textBoxUrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Text.RegularExpressions.Regex checkRegex = new System.Text.RegularExpressions.Regex("^((https|http)?:\\/\\/)[^\\s]+");
            if (checkRegex.IsMatch(textBoxUrl.Text))
            {
                textBoxUrl.Background = System.Windows.Media.Brushes.Transparent;
               
            }
            else
            {
                textBoxUrl.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 250, 250, 0));
            }
        }
    }
}
