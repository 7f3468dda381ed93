/*
 * Lists the plugins from the gateway config, lets the user enable or disable each one and pick the
 * client's status plugin, and hosts the selected plugin's own configuration UI inside a Windows
 * Forms panel. Each shown plugin gets its own panel, created on first display and disposed when
 * the plugin is disabled; only the current one is visible. Leaving a plugin, by selecting another,
 * disabling it or closing the window, first offers to save its changes, except during the
 * code-driven selections fenced by _isRefreshing. Enabling, disabling or picking the status plugin
 * updates the plugin manager, saves the config file and notifies the client.
 */
using IPluginProtocol;
using Newtonsoft.Json.Linq;
using PriteNex.Common;
using PriteNexServerWPF.Model;
using PriteNexServerWPF.Utils;
using ProtocolStruct;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PriteNexServerWPF.View
{
    /// <summary>
    /// 网关配置窗口: enables/disables the plugins and hosts the chosen plugin's own config UI
    /// (SetConfigHandle into a native panel). Created once by GatewayServerManager and hidden, not
    /// closed, until the gateway exits.
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Backs listPlugins.ItemsSource; replaced on every RefreshConfig, and PluginEnable_Click
        /// updates its PluginDesc objects in place.
        /// </summary>
        private List<PluginDesc> _pluginsDesc = new List<PluginDesc>();

        /// <summary>
        /// 当前展示配置的插件
        /// </summary>
        private string _currentPlugin = string.Empty;

        /// <summary>
        /// One native panel per plugin, so each plugin's config window keeps its own parent.
        /// </summary>
        private Dictionary<string, System.Windows.Forms.Panel> _dicPanels = new Dictionary<string, System.Windows.Forms.Panel>();

        /// <summary>
        /// Set while the selection is changed by code, so no save prompt is shown.
        /// </summary>
        private bool _isRefreshing = false;

        public ConfigWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 刷新配置: re-reads the plugins and shows the current (or shown-status, or first) one.
        /// </summary>
        public int RefreshConfig()
        {
            try
            {
                _pluginsDesc = SingleInstance<CGatewayConfig>.GetInstance().GetPluginDescription();
                textNoPlugin.Visibility = _pluginsDesc.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

                // Order of choice: the plugin shown before, else the client's show-status plugin,
                // else the first; with no plugins select is null, and ShowPluginConfig then hides
                // both the host and the hint.
                PluginDesc select = _pluginsDesc.FirstOrDefault(t => t.PluginModuleName == _currentPlugin)
                    ?? _pluginsDesc.FirstOrDefault(t => t.PluginModuleName == SingleInstance<CPluginManger>.GetInstance().ShowStatusPlugin)
                    ?? _pluginsDesc.FirstOrDefault();

                // Fenced so that assigning ItemsSource and SelectedItem does not run the save
                // prompt in ListPlugins_SelectionChanged.
                _isRefreshing = true;
                listPlugins.ItemsSource = _pluginsDesc;
                listPlugins.SelectedItem = select;
                _isRefreshing = false;

                btnTopMost.IsChecked = this.Topmost;
                // Called here because the SelectionChanged handler returned early during the
                // fenced update.
                ShowPluginConfig(select);
                return 0;
            }
            catch (Exception ex)
            {
                _isRefreshing = false;
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 刷新置顶按钮状态
        /// </summary>
        public void ResetTopMostStatus(bool isTopMost)
        {
            btnTopMost.IsChecked = isTopMost;
        }

        /// <summary>
        /// 切换插件名称语言
        /// </summary>
        public void SwitchPluginDescLanguage(LanguageTypeEnum language)
        {
            // Refreshing re-renders the items, so PluginNameConverter runs again and reads the
            // current language from LanguageResources.
            listPlugins.Items.Refresh();
        }

        /// <summary>
        /// 插件保存结果提示 (the plugins' ShowSaveResultDialogCallback)
        /// </summary>
        public void ShowSaveResultDialog(bool isSuccess)
        {
            // Invoke runs the body on the window's UI thread and blocks the calling thread until
            // it has finished, so a plugin callback on another thread can reach the window.
            this.Dispatcher.Invoke(new Action(() =>
            {
                string title = (string)SingleInstance<LanguageResources>.GetInstance().GetResource(isSuccess ? "gwSaveSuccess" : "gwSaveFailed");
                SaveResultDialog dialog = new SaveResultDialog(() => Thread.Sleep(1500), title, isSuccess);
                dialog.Owner = this;
                // Show is modeless and the window is its owner, so the dialog stays above the
                // window without blocking it.
                dialog.Show();
            }));
        }

        /// <summary>
        /// Hosts the plugin's config UI in its own panel; a plugin that is not loaded shows a hint.
        /// </summary>
        private void ShowPluginConfig(PluginDesc desc)
        {
            _currentPlugin = null == desc ? string.Empty : desc.PluginModuleName;
            // GetPlugin gives null for a plugin that is not loaded, which shows the disabled hint;
            // a null desc hides both the host and the hint.
            PluginInterface plugin = null == desc ? null : SingleInstance<CPluginManger>.GetInstance().GetPlugin(desc.PluginModuleName);
            if (null == plugin)
            {
                configHost.Visibility = Visibility.Collapsed;
                textPluginDisabled.Visibility = null == desc ? Visibility.Collapsed : Visibility.Visible;
                return;
            }

            textPluginDisabled.Visibility = Visibility.Collapsed;
            configHost.Visibility = Visibility.Visible;

            System.Windows.Forms.Panel panel;
            // A panel is created the first time a plugin is shown and is added to configPanel;
            // later displays of that plugin reuse it.
            if (!_dicPanels.TryGetValue(desc.PluginModuleName, out panel))
            {
                panel = new System.Windows.Forms.Panel();
                panel.Dock = System.Windows.Forms.DockStyle.Fill;
                configPanel.Controls.Add(panel);
                _dicPanels[desc.PluginModuleName] = panel;
            }
            // Afterwards exactly one panel, this plugin's, is visible.
            foreach (System.Windows.Forms.Panel item in _dicPanels.Values)
            {
                item.Visible = item == panel;
            }
            panel.BringToFront();

            // Called on every display, passing the panel's native handle and ShowSaveResultDialog
            // as the save-result callback; a nonzero result is only logged, and the panel stays
            // visible.
            int ret = plugin.SetConfigHandle(panel.Handle.ToInt32(), ShowSaveResultDialog);
            if (0 != ret)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).ErrorFormat("[plugin={0}][ret={1}] set config handle failed.", desc.PluginModuleName, ret);
            }
        }

        /// <summary>
        /// 配置未保存时询问是否保存
        /// </summary>
        private void CheckConfigsChanged(string pluginName)
        {
            // Only plugins that implement PluginConfigsInterface are checked; an empty or unloaded
            // name gives null and no prompt.
            PluginConfigsInterface plugin = SingleInstance<CPluginManger>.GetInstance().GetPlugin(pluginName) as PluginConfigsInterface;
            if (null == plugin || !plugin.IsConfigsChanged())
            {
                return;
            }

            // The back action is null, so declining leaves the plugin's unsaved changes in place;
            // saving shows a success or failure dialog based on what SaveConfigs returns.
            ConfigSaveTipWindow tipWindow = new ConfigSaveTipWindow(() => ShowSaveResultDialog(plugin.SaveConfigs()), null);
            tipWindow.Owner = this;
            // ShowDialog is modal, so the caller's next step (switching, unloading or hiding)
            // waits for the answer.
            tipWindow.ShowDialog();
        }

        private void ListPlugins_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isRefreshing)
            {
                return;
            }

            PluginDesc desc = listPlugins.SelectedItem as PluginDesc;
            // Reselecting the shown plugin does nothing; a cleared selection (null desc) still
            // prompts and then hides the config area.
            if (null != desc && desc.PluginModuleName == _currentPlugin)
            {
                return;
            }

            // The outgoing plugin gets its prompt before the new one is shown.
            CheckConfigsChanged(_currentPlugin);
            ShowPluginConfig(desc);
        }

        /// <summary>
        /// 启用或停用插件: loads/unloads it, saves the gateway config and tells the client.
        /// </summary>
        private void PluginEnable_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            PluginDesc desc = checkBox?.DataContext as PluginDesc;
            if (null == desc)
            {
                return;
            }

            try
            {
                bool enable = checkBox.IsChecked == true;
                string name = desc.PluginModuleName;
                if (enable)
                {
                    int ret = SingleInstance<CPluginManger>.GetInstance().LoadPlugin(name);
                    // PLUGIN_ALREADY_LOAD counts as success; any other error unticks the box,
                    // shows the failure dialog and leaves the config unchanged.
                    if (0 != ret && (int)PluginMangerError.PLUGIN_ALREADY_LOAD != ret)
                    {
                        checkBox.IsChecked = false;
                        ShowSaveResultDialog(false);
                        return;
                    }
                }
                else
                {
                    // Prompts before unloading, while the plugin can still save its changes.
                    CheckConfigsChanged(name);
                    SingleInstance<CPluginManger>.GetInstance().UnLoadPlugin(name);
                    System.Windows.Forms.Panel panel;
                    // The panel is removed and disposed, so a later enable builds a new one for
                    // the reloaded plugin.
                    if (_dicPanels.TryGetValue(name, out panel))
                    {
                        _dicPanels.Remove(name);
                        configPanel.Controls.Remove(panel);
                        panel.Dispose();
                    }
                }

                desc.PluginEnable = enable;
                CGatewayConfig gatewayConfig = SingleInstance<CGatewayConfig>.GetInstance();
                gatewayConfig.SetPluginEnable(name, enable);
                // The output and show-status plugins are applied again from GatewayInfo after
                // SetPluginEnable, so the plugin manager matches what is saved.
                SingleInstance<CPluginManger>.GetInstance().SetOutputPlugin(gatewayConfig.GatewayInfo.OutputStatusPlugin);
                SingleInstance<CPluginManger>.GetInstance().SetShowStatusPlugin(gatewayConfig.GatewayInfo.ShowStatusPlugin);
                gatewayConfig.SaveConfigFile();
                SingleInstance<GatewayServerManager>.GetInstance().PostIsPluginEnable();

                listPlugins.Items.Refresh();
                // The clicked plugin becomes the selection without a save prompt and is shown; for
                // a disabled plugin that means the hint.
                _isRefreshing = true;
                listPlugins.SelectedItem = desc;
                _isRefreshing = false;
                ShowPluginConfig(desc);
            }
            catch (Exception ex)
            {
                _isRefreshing = false;
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 选择展示状态插件: the chosen enabled plugin shows its status in the client and posts its
        /// outcome to it; the choice is saved and the client sends its panel handle again (7001).
        /// </summary>
        private void ShowStatus_Click(object sender, RoutedEventArgs e)
        {
            PluginDesc desc = (sender as FrameworkElement)?.DataContext as PluginDesc;
            try
            {
                // Only enabled plugins can be chosen; otherwise nothing changes except the list
                // refresh below.
                if (null != desc && desc.PluginEnable)
                {
                    GatewayServerManager manager = SingleInstance<GatewayServerManager>.GetInstance();
                    JObject body = new JObject();
                    body["pluginName"] = manager.GetPluginNameByLanguage(desc, SingleInstance<LanguageResources>.GetInstance().CurrentLanguage);
                    // The body carries the plugin's name in the current language and -1 as
                    // previewHandle, for SetShowStatusPlugin to parse.
                    body["previewHandle"] = -1;
                    manager.SetShowStatusPlugin(body.ToString());
                    // The change took effect only if the manager now reports this plugin as the
                    // show-status plugin; then the output-status plugin follows it, the config is
                    // saved and the client is notified.
                    if (desc.PluginModuleName == SingleInstance<CPluginManger>.GetInstance().ShowStatusPlugin)
                    {
                        CGatewayConfig gatewayConfig = SingleInstance<CGatewayConfig>.GetInstance();
                        gatewayConfig.GatewayInfo.OutputStatusPlugin = desc.PluginModuleName;
                        SingleInstance<CPluginManger>.GetInstance().SetOutputPlugin(desc.PluginModuleName);
                        gatewayConfig.SaveConfigFile();
                        manager.PostIsPluginEnable();
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
            // Runs in every case, so ShowStatusPluginConverter evaluates each item again and the
            // list shows the actual show-status plugin.
            listPlugins.Items.Refresh();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnTopMost_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked may be null; only true makes the window topmost.
            this.Topmost = btnTopMost.IsChecked == true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Goes through Window_Closing, which hides the window instead of closing it unless the
            // gateway is exiting.
            this.Close();
        }

        /// <summary>
        /// Closing only hides the window (it is reused) until the gateway exits.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // During exit the window closes without a save prompt.
            if (GatewayServerManager.IsExit)
            {
                return;
            }

            CheckConfigsChanged(_currentPlugin);
            // Cancelling keeps the window object alive for reuse, and Hide removes it from view.
            e.Cancel = true;
            this.Hide();
        }
    }

    /// <summary>
    /// True for the PluginDesc of the plugin whose status the client shows.
    /// </summary>
    public class ShowStatusPluginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PluginDesc desc = value as PluginDesc;
            // Compares the exact module name with the plugin manager's current show-status plugin;
            // any value that is not a PluginDesc gives false.
            return null != desc && desc.PluginModuleName == SingleInstance<CPluginManger>.GetInstance().ShowStatusPlugin;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; any write back through this converter throws.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A PluginDesc shown by its name in the current language (module name when that is empty).
    /// </summary>
    public class PluginNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PluginDesc desc = value as PluginDesc;
            if (null == desc)
            {
                // Any value that is not a PluginDesc shows as empty text.
                return string.Empty;
            }

            string name = SingleInstance<GatewayServerManager>.GetInstance().GetPluginNameByLanguage(desc,
                SingleInstance<LanguageResources>.GetInstance().CurrentLanguage);
            // Falls back to the module name when there is no name for the current language.
            return string.IsNullOrEmpty(name) ? desc.PluginModuleName : name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
