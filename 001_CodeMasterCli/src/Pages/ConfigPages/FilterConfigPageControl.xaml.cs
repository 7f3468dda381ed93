/*
 * Edits the code-check rules kept in a JSON file under the user profile, together with an embedded
 * repeat-settings sub-page and the TCP server settings. The constructor reads the working rule
 * file twice: once into an observable list bound to the list box, and once into a snapshot list.
 * Each rule edit rewrites the file right away on a pool thread through DoSave. SaveFilterRule
 * later makes the live list the new snapshot, and BackFilterRule restores the snapshot and writes
 * it back. TCP and repeat values are edited on a private copy of the shared FilterConfig and
 * copied back only on save. After rule edits, and on each keystroke in the test box, the typed
 * code is checked against the enabled rules.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.Filter;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace CodeMasterCli.Pages.ConfigPages
{
    /// <summary>
    /// FilterConfigPageControl.xaml 的交互逻辑
    /// </summary>
    public partial class FilterConfigPageControl : CodeMasterCli.UserControls.UserControlBase
    {
        #region 变量
        /// <summary>
        /// Path of the working rule file. DoSave writes here, an imported file is copied here, and
        /// export copies from here.
        /// </summary>
        public string m_strLoadedFileName;
        /// <summary>
        /// Rules as last committed. SaveOrBackFilterRule serializes this list and the live list to
        /// JSON and compares the strings to decide whether anything needs committing or restoring.
        /// </summary>
        public List<CodeRule> m_originallFilterRules = new List<CodeRule>();
        /// <summary>
        /// Live rules shown in the list box. Each rule's EnableChangedAction is set to
        /// RuleEnableChanged, so toggling one rule refreshes the select-all box, rechecks the test
        /// code and queues a save.
        /// </summary>
        public ObservableCollection<CodeRule> m_lFilterRules = new ObservableCollection<CodeRule>();
        /// <summary>
        /// Repeat-settings sub-page created at runtime in InitRepeatConfigContent. Save, discard,
        /// reload and change detection for those settings are passed on to it.
        /// </summary>
        AutoLayoutPageControl currentAutoLayoutPageControl;
        public bool isOriginalJTokensInit = false;
        /// <summary>
        /// Private copy of the shared FilterConfig, bound to the TCP panel. Edits stay here until
        /// SaveTcpConfig copies the four fields back.
        /// </summary>
        private TcpFilterConfig _filterConfig;
        public bool IsPageChanaged
        {
            get
            {
                // Compares each of the four TCP and repeat fields with the shared config, then
                // asks the sub-page. Rule-list edits are not counted here, because they are
                // written to the file as they happen.
                if (_filterConfig.IsTcpServerEnable != SingleInstance<WindowsManger>.GetInstance().FilterConfig.IsTcpServerEnable ||
                   _filterConfig.TcpServerPort != SingleInstance<WindowsManger>.GetInstance().FilterConfig.TcpServerPort||
                   _filterConfig.RepeatCount != SingleInstance<WindowsManger>.GetInstance().FilterConfig.RepeatCount ||
                   _filterConfig.RepeatTime != SingleInstance<WindowsManger>.GetInstance().FilterConfig.RepeatTime ||
                    currentAutoLayoutPageControl.IsPageChanaged)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reports the same result as IsPageChanaged.
        /// </summary>
        public override bool Chanaged()
        {
            return IsPageChanaged;
        }
        #endregion
        #region 构造函数
        public FilterConfigPageControl(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            InitializeComponent();

            string userProFile = Environment.GetEnvironmentVariable("USERPROFILE");
            // The working file sits at a fixed path under the profile folder from USERPROFILE.
            m_strLoadedFileName = string.Format("{0}\\CodePlatform\\Configs\\CMDwsSystemService\\coderule.json", userProFile);
            // The argument equals m_strLoadedFileName, so SelectFilterFile only fills the live
            // list and skips its copy step. LoadOriginallFilterRules then fills the snapshot from
            // the same file, so both lists start out equal.
            SelectFilterFile(m_strLoadedFileName);
            LoadOriginallFilterRules(m_strLoadedFileName);

            // Binds only after the list is filled; ChangeRuleCheckedState then sets the select-all
            // box to match.
            listBoxFilterRulesM.ItemsSource = m_lFilterRules;
            ChangeRuleCheckedState();

            // Must run before InitOriginalJTokens, which calls into the
            // currentAutoLayoutPageControl that this call creates.
            InitRepeatConfigContent(GetConfigList, SetConfigList);

            InitOriginalJTokens();

            // Edits go to a copy so the shared config is unchanged until SaveTcpConfig. The change
            // handlers are attached last, after the DataContext is set.
            _filterConfig = SingleInstance<WindowsManger>.GetInstance().FilterConfig.Copy();
            stackPanelTcpServer.DataContext = _filterConfig;
            switchTcpServer.Checked += SwitchTcpServer_Checked;
            switchTcpServer.Unchecked += SwitchTcpServer_Unchecked;
            numbericPort.OnValueChanged += numbericPort_OnValueChanged;
            numbericRepeatCount.OnValueChanged += numbericRepeat_OnValueChanged;
            numbericRepeatTime.OnValueChanged += numbericRepeat_OnValueChanged;
        }
        #endregion
        
        #region 保存或放弃

        /// <summary>
        /// 保存复检规则
        /// </summary>
        /// <returns></returns>
        public bool SaveFilterRule()
        {
            try
            {
                SingleInstance<WindowsManger>.GetInstance().SendMsgToDebugInfo(DebugInfoTypeEnum.Operation, "Save filtering rule.");
                // With true, this only updates the snapshot; the rule file itself was already
                // written by DoSave after each edit.
                SaveOrBackFilterRule(true);
                bool bRes = SaveRepeatConfig();
                // &= does not short-circuit, so the TCP settings are saved even if the repeat save
                // failed. The result is true only when both succeed.
                bRes &= SaveTcpConfig();
                return bRes;
            }
            catch (Exception e)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(e.ToString());
                // Any exception from the steps above makes the whole save report false.
                return false;
            }
        }

        /// <summary>
        /// 保存案例配置(重复码，盒包条等)
        /// </summary>
        /// <returns></returns>
        private bool SaveRepeatConfig()
        {
            // Calls the sub-page's InitOriginalJTokens before its Save, keeping that order.
            InitOriginalJTokens();
            return currentAutoLayoutPageControl.Save();
        }

        /// <summary>
        /// 放弃复检规则修改
        /// </summary>
        public void BackFilterRule()
        {
            try
            {
                // Restores in a fixed order: rules, then the sub-page, then the TCP settings.
                SaveOrBackFilterRule(false);
                BackRepeatConfig();
                BackTcpConfig();
            }
            catch (Exception e)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// 保存或放弃复检规则修改
        /// </summary>
        /// <param name="isSave"></param>
        private void SaveOrBackFilterRule(bool isSave)
        {
            // Both lists go through the same JsonHelper serializer, so any difference in a
            // serialized field, in the rule count or in the order makes the strings differ.
            string listBoxFilterRulesStr = SingleInstance<JsonHelper>.GetInstance().SerializeObject<ObservableCollection<CodeRule>>(m_lFilterRules);
            string originallFilterRulesStr = SingleInstance<JsonHelper>.GetInstance().SerializeObject<List<CodeRule>>(m_originallFilterRules);
            if (listBoxFilterRulesStr != originallFilterRulesStr)
            {
                if (isSave)
                {
                    // The snapshot is rebuilt from the serialized text, not shared by reference,
                    // so later edits to live rule objects do not change it.
                    m_originallFilterRules = SingleInstance<JsonHelper>.GetInstance().DeserializeObject<List<CodeRule>>(listBoxFilterRulesStr);
                }
                else
                {
                    // This replaces the collection object, so the restored rules get the enable
                    // callback again and ReloadFilterRule binds the list box to them.
                    m_lFilterRules = SingleInstance<JsonHelper>.GetInstance().DeserializeObject<ObservableCollection<CodeRule>>(originallFilterRulesStr);
                    foreach (CodeRule rule in m_lFilterRules)
                    {
                        rule.EnableChangedAction = RuleEnableChanged;
                    }
                    ReloadFilterRule();
                    // Live edits had already been written to the file, so the restored rules are
                    // written back through DoSave on a pool thread.
                    System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
                }
            }
        }

        /// <summary>
        /// 保存TCP源配置
        /// </summary>
        /// <returns></returns>
        private bool SaveTcpConfig()
        {
            try
            {
                // Copies each of the four edited fields into the shared config and returns the
                // result of its Save. An exception is logged and reported as false.
                var cfg = SingleInstance<WindowsManger>.GetInstance().FilterConfig;
                cfg.IsTcpServerEnable = _filterConfig.IsTcpServerEnable;
                cfg.TcpServerPort = _filterConfig.TcpServerPort;
                cfg.RepeatCount = _filterConfig.RepeatCount;
                cfg.RepeatTime = _filterConfig.RepeatTime;
                return SingleInstance<WindowsManger>.GetInstance().FilterConfig.Save();
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 放弃重复码、盒包条的修改
        /// </summary>
        private void BackRepeatConfig()
        {
            currentAutoLayoutPageControl.Back();
        }

        private void BackTcpConfig()
        {
            // Copies the committed values back into the bound copy. ResetTcpInfo(true) then
            // reapplies them to TcpFilterManager and shows a dialog if that fails.
            _filterConfig.IsTcpServerEnable = SingleInstance<WindowsManger>.GetInstance().FilterConfig.IsTcpServerEnable;
            _filterConfig.TcpServerPort = SingleInstance<WindowsManger>.GetInstance().FilterConfig.TcpServerPort;
            _filterConfig.RepeatCount = SingleInstance<WindowsManger>.GetInstance().FilterConfig.RepeatCount;
            _filterConfig.RepeatTime = SingleInstance<WindowsManger>.GetInstance().FilterConfig.RepeatTime;
            ResetTcpInfo(true);
        }
        #endregion

        #region 重置复检规则和重复码、盒包条
        public void ReloadFilterRule()
        {
            // Rebinding is needed because a discard replaces the m_lFilterRules object, and the
            // list box would otherwise keep showing the old collection.
            listBoxFilterRulesM.ItemsSource = m_lFilterRules;
            ChangeRuleCheckedState();
        }

        public void ReloadRepeatConfig()
        {
            currentAutoLayoutPageControl.Reload();
        }

        public void InitOriginalJTokens()
        {
            currentAutoLayoutPageControl.InitOriginalJTokens();
        }
        #endregion

        #region 初始化复检配置界面
        /// <summary>
        /// 因为XAML的原因,所以这里的重复码记忆功能是实例化出来,动态加载到XAML里面去。
        /// </summary>
        /// <param name="GetConfigList">返回cfg数据</param>
        /// <param name="SetConfigList">保存cfg数据</param>
        public void InitRepeatConfigContent(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            try
            {
                SingleInstance<Utils.Logger>.GetInstance().log.InfoFormat("init Repeat Config.[cfg cnt={0}]", GetConfigList.Count);
                // The sub-page gets a 128-unit left margin and a new Auto-height row. Because it
                // is added with no Grid.Row set, WPF puts it in row 0. Failures here are logged,
                // and the field is left unassigned.
                currentAutoLayoutPageControl = new AutoLayoutPageControl(GetConfigList, SetConfigList, false, false);
                currentAutoLayoutPageControl.Margin = new Thickness(128, 0, 0, 0);
                RowDefinition rowSetting1 = new RowDefinition();
                rowSetting1.Height = GridLength.Auto;
                gridRepeatConfig.RowDefinitions.Add(rowSetting1);
                gridRepeatConfig.Children.Add(currentAutoLayoutPageControl);
            }
            catch (Exception e)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(e.ToString());
            }
        }
        #endregion

        #region 加载规则文件
        /// <summary>
        /// 加载复检规则文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Title = (string)(SingleInstance<LanguageResources>.GetInstance().GetResource("filterPageRuleSelectFile"));
            dialog.Filter = "*.json|*.json";
            // Only one .json file can be chosen. Nothing happens if the dialog is cancelled.
            if (dialog.ShowDialog() == true)
            {
                // SelectFilterFile both parses the chosen file into the live list and copies its
                // text over the working file. If it returns false, a message is shown and the
                // snapshot is left as it was.
                if(!SelectFilterFile(dialog.FileName))
                {
                    MessageWindow tmp = new MessageWindow(string.Format("{0}\n", (string)SingleInstance<LanguageResources>.GetInstance().GetResource("filterPageLoadFailed")), false);
                    DialogHelper.ShowDialog(tmp);
                    return;
                }
                // Reloads the snapshot from the working file, which now holds the imported text.
                // The import therefore becomes the new baseline, and a later discard restores the
                // imported rules rather than the earlier ones.
                LoadOriginallFilterRules(m_strLoadedFileName);
                ChangeRuleCheckedState();
            }
        }
        /// <summary>
        /// 打开规则文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool SelectFilterFile(string fileName)
        {
            // Returns false when no working path is set.
            if (string.IsNullOrEmpty(m_strLoadedFileName))
            {
                return false;
            }
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    string sFileJson = sr.ReadToEnd();
                    // A file whose coderules list is missing is rejected before the live list is
                    // cleared, so the current rules stay in place. A parse exception also leaves
                    // the list as it was and is logged.
                    CodeRules rules = Newtonsoft.Json.JsonConvert.DeserializeObject<CodeRules>(sFileJson);
                    if(null == rules.coderules)
                    {
                        return false;
                    }

                    m_lFilterRules.Clear();

                    foreach (CodeRule rule in rules.coderules)
                    {
                        rule.EnableChangedAction = RuleEnableChanged;
                        m_lFilterRules.Add(rule);
                    }
                    // Rechecks the test code against the newly loaded rules.
                    CheckedRuleCodeValidCheck(textCode.Text);
                }
                // Creates an empty working file if none exists. When the source is a different
                // file, its raw text is then written over the working file through
                // SystemInfo.SaveConfig.
                if (!File.Exists(m_strLoadedFileName))
                {
                    File.Create(m_strLoadedFileName).Close();
                }
                if (m_strLoadedFileName != fileName)
                {
                    SystemInfo.SaveConfig(m_strLoadedFileName, File.ReadAllText(fileName));
                }
                return true;
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// 加载规则副本
        /// </summary>
        /// <param name="fileName"></param>
        private void LoadOriginallFilterRules(string fileName)
        {
            if (string.IsNullOrEmpty(m_strLoadedFileName))
            {
                return;
            }
            try
            {
                // Reads the working file at m_strLoadedFileName. An empty file leaves the snapshot
                // unchanged, and read or parse errors are only logged.
                using (StreamReader sr = new StreamReader(m_strLoadedFileName))
                {
                    string sFileJson = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(sFileJson))
                    {
                        CodeRules rules = Newtonsoft.Json.JsonConvert.DeserializeObject<CodeRules>(sFileJson);

                        m_originallFilterRules.Clear();

                        foreach (CodeRule rule in rules.coderules)
                        {
                            m_originallFilterRules.Add(rule);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(e);
            }
        }
        #endregion

        #region 复检规则操作
        /// <summary>
        /// 条码校验
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckedRuleCodeValidCheck(textCode.Text);
        }

        /// <summary>
        /// 移除选中项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The context-menu remove acts on the selected row. An index of -1 means nothing is
            // selected, so nothing is removed or saved, but the test code is still rechecked.
            int nIndex = listBoxFilterRulesM.SelectedIndex;
            if (-1 != nIndex)
            {
                m_lFilterRules.RemoveAt(nIndex);
                System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
            }
            CheckedRuleCodeValidCheck(textCode.Text);
        }

        /// <summary>
        /// Runs as each rule's EnableChangedAction when that rule's enable flag changes.
        /// </summary>
        private void RuleEnableChanged()
        {
            ChangeRuleCheckedState();
            CheckedRuleCodeValidCheck(textCode.Text);
            System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
        }

        /// <summary>
        /// 新建规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAddFilterRule_Click(object sender, RoutedEventArgs e)
        {
            // A null argument opens the dialog for a new rule. m_lFilterRule stays null when
            // nothing is created, and then only the recheck runs.
            FilterRuleConfigControl newRuleControl = new FilterRuleConfigControl(null);
            DialogHelper.ShowDialog(newRuleControl);
            if (newRuleControl.m_lFilterRule != null)
            {
                if (string.IsNullOrEmpty(newRuleControl.m_lFilterRule.name))
                {
                    //因为语言切换，需要重新获取
                    string sDefaultName = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("filterPageNullName");
                    // GetDefaultRuleName returns one more than the highest numeric suffix after
                    // the prefix, or 0 when no name starts with it. With existing names "Rule" and
                    // "Rule2" it returns 3, giving "Rule3". With no matches the new name is
                    // "Rule1".
                    int nNumber = GetDefaultRuleName(sDefaultName);

                    newRuleControl.m_lFilterRule.name = sDefaultName + ((nNumber == 0) ? "1" : nNumber.ToString());
                }
                else
                {
                    int nNumber = GetDefaultRuleName(newRuleControl.m_lFilterRule.name);
                    // A typed name that clashes gets a suffix. With an existing rule "A", the
                    // result is 1, giving "A1". If no name starts with "A", the typed name is kept
                    // as is.
                    if (nNumber > 0)
                    {
                        newRuleControl.m_lFilterRule.name += nNumber.ToString();
                    }
                }
                // The callback is set before the rule is added, so toggling it later behaves like
                // the loaded rules.
                newRuleControl.m_lFilterRule.EnableChangedAction = RuleEnableChanged;
                m_lFilterRules.Add(newRuleControl.m_lFilterRule);
                ChangeRuleCheckedState();

                System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
            }
            CheckedRuleCodeValidCheck(textCode.Text);
        }

        /// <summary>
        /// 设置规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOperation_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the row whose button was pressed, which need not be the selected row.
            CodeRule rule = (sender as FrameworkElement)?.DataContext as CodeRule;
            // The dialog edits the rule object in place. A save is queued whether or not anything
            // changed.
            if (null == rule)
            {
                return;
            }
            FilterRuleConfigControl operationRuleControl = new FilterRuleConfigControl(rule);
            DialogHelper.ShowDialog(operationRuleControl);

            System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
            CheckedRuleCodeValidCheck(textCode.Text);
        }

        /// <summary>
        /// 删除规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            CodeRule rule = (sender as FrameworkElement)?.DataContext as CodeRule;
            if (null == rule)
            {
                return;
            }
            // Removes by reference, so the pressed row is removed even when another row is
            // selected.
            m_lFilterRules.Remove(rule);
            System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
        }


        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void allRuleCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            foreach (CodeRule rule in m_lFilterRules)
            {
                // Sets every rule, then queues one DoSave after the loop.
                rule.enable = true;
            }
            System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
        }

        /// <summary>
        /// 全不选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void allRuleCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (CodeRule rule in m_lFilterRules)
            {
                // Clears every rule, then queues one DoSave after the loop.
                rule.enable = false;
            }
            System.Threading.ThreadPool.QueueUserWorkItem(DoSave);
        }

        /// <summary>
        /// 存储复检规则文件
        /// </summary>
        /// <param name="obj"></param>
        public void DoSave(object obj)
        {
            try
            {
                // Builds the file body from the live list in its current order, indented JSON
                // under a coderules field.
                CodeRules jsonCodeRules = default(CodeRules);
                jsonCodeRules.coderules = new List<CodeRule>();
                foreach (CodeRule rule in m_lFilterRules)
                {
                    jsonCodeRules.coderules.Add(rule);
                }

                if (string.IsNullOrEmpty(m_strLoadedFileName))
                {
                    // With no path set, the save falls back to the relative name "default.json".
                    m_strLoadedFileName = "default.json";
                }
                // The write is marshalled to the UI thread with Invoke, which blocks this pool
                // thread until it finishes. Any exception leads to the failure dialog below.
                this.Dispatcher.Invoke(() =>
                {
                    SystemInfo.SaveConfig(m_strLoadedFileName, JsonConvert.SerializeObject(jsonCodeRules, Formatting.Indented));
                });
            }
            catch
            {
                // DoSave runs on a pool thread, so the message window is built on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageWindow tmp = new MessageWindow(string.Format("{0}", (string)SingleInstance<LanguageResources>.GetInstance().GetResource("filterPageSaveFailed")), false);
                    DialogHelper.ShowDialog(tmp);
                }));
            }
        }

        /// <summary>
        /// 逐条扫描筛选出第一个校验证通过的规则，如果有则刷新统一显示验证通过，若无文锦刷新显示验证不通过，没有验证项支持通过
        /// </summary>
        /// <param name="strCode"></param>
        private void CheckedRuleCodeValidCheck(string strCode)
        {
            // The code passes when the first enabled rule whose regex passes CodeValidCheck is
            // found, or when no rule is enabled. For example, with two enabled rules where only
            // the second matches, ruleCount is 2 and the result is a pass. Disabled rules are
            // skipped and not counted.
            bool bPassCheck = false;
            int ruleCount = 0;
            foreach (CodeRule rule in m_lFilterRules)
            {
                if (rule.enable)
                {
                    ruleCount++;
                    // A pattern the Regex constructor rejects leaves regex null, so the rule
                    // does not match.
                    Regex regex = null;
                    try
                    {
                        regex = new Regex(rule.regex);
                    }
                    catch (ArgumentException)
                    {
                    }
                    if (CodeValidCheck(regex, textCode.Text))
                    {
                        ResultLabel.Content = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("filterPagePass");
                        ResultLabel.Foreground = new SolidColorBrush(Color.FromRgb(0x04, 0xA8, 0x3E));
                        codeResaultImage.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_popup_ok.png"));
                        bPassCheck = true;
                        break;
                    }
                }
            }
            // No enabled rules, including an empty list, counts as a pass.
            if (0 == ruleCount)
            {
                bPassCheck = true;
            }
            if (bPassCheck)
            {
                ResultLabel.Content = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("filterPagePass");
                ResultLabel.Foreground = new SolidColorBrush(Color.FromRgb(0x04, 0xA8, 0x3E));
                codeResaultImage.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_popup_ok.png"));
            }
            else
            {
                ResultLabel.Content = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("filterPageNotPass");
                codeResaultImage.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_popup_error.png"));
                ResultLabel.Foreground = new SolidColorBrush(Color.FromRgb(0xE8, 0x00, 0x00));
            }
        }

        /// <summary>
        /// 正则信息校验
        /// </summary>
        /// <param name="regex"></param>
        /// <param name="strCode"></param>
        /// <returns></returns>
        private bool CodeValidCheck(Regex regex, string strCode)
        {
            if (null == regex)
            {
                return false;
            }
            // The result depends on the match count. One match always passes, because a match is a
            // substring of the input. Two matches pass only if one of them is empty. Zero, or
            // three or more, fail. For example, \d* on "12" gives "12" and "", so it passes, while
            // on "ab" it gives three empty matches, so it fails.
            MatchCollection matchResult = regex.Matches(strCode);
            if (2 == matchResult.Count)
            {
                if (("" == matchResult[0].Value) || ("" == matchResult[1].Value))
                {
                    return true;
                }
            }
            else if (1 == matchResult.Count)
            {
                if (strCode.Contains(matchResult[0].Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 刷新复检规则选中状态
        /// </summary>
        private void ChangeRuleCheckedState()
        {
            // An empty list leaves bCheckAllState true, so the select-all box shows as checked.
            bool bCheckAllState = true;
            foreach (CodeRule rule in m_lFilterRules)
            {
                if (false == rule.enable)
                {
                    bCheckAllState = false;
                    break;
                }
            }

            if (bCheckAllState == true)
            {
                // The handler is detached while IsChecked is set in code. Otherwise this sync
                // would set every rule and queue a DoSave.
                allRuleCheckBox.Checked -= allRuleCheckBox_Checked;
                allRuleCheckBox.IsChecked = true;
                allRuleCheckBox.Checked += allRuleCheckBox_Checked;
            }
            else
            {
                // The same guard applies when unchecking, so a single disabled rule does not clear
                // all the others.
                allRuleCheckBox.Unchecked -= allRuleCheckBox_Unchecked;
                allRuleCheckBox.IsChecked = false;
                allRuleCheckBox.Unchecked += allRuleCheckBox_Unchecked;
            }
        }

        /// <summary>
        /// 获取默认规则名  XXX1  XXX2 XXX3...
        /// </summary>
        /// <param name="noName"></param>
        /// <returns></returns>
        private int GetDefaultRuleName(string noName)
        {
            int nDefaultRuleName = 0;
            int nNumberIndex = 0;
            foreach (CodeRule rule in this.m_lFilterRules)
            {
                // int.TryParse leaves 0 for a suffix that is empty or not a number. For prefix
                // "Rule", the names "Rule" and "RuleX" both count as 0, so the result is 1.
                nNumberIndex = 0;
                if (rule.name.StartsWith(noName))
                {
                    string k = rule.name.Substring(noName.Length);
                    int.TryParse(k, out nNumberIndex);
                    // >= lets a suffix of 0 still raise the result to 1 from its starting value of
                    // 0.
                    if (nNumberIndex >= nDefaultRuleName)
                    {
                        nDefaultRuleName = nNumberIndex + 1;
                    }
                }
            }
            return nDefaultRuleName;
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.DefaultExt = "json";
                dialog.Title = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("filterPageRuleExport");
                dialog.Filter = "json(*.json) | *.json";
                // The suggested file name is the current time in yyyyMMddHHmmss format plus .json.
                dialog.FileName = string.Format("{0}.json", DateTime.Now.ToString("yyyyMMddHHmmss"));

                if (dialog.ShowDialog() == true)
                {
                    //选中的路径
                    string destinationFilePath = dialog.FileName;
                    if (string.IsNullOrEmpty(destinationFilePath))
                    {
                        return;
                    }
                    //源文件路径
                    string sourcePath = m_strLoadedFileName;
                    // Exports the working file as it is on disk and overwrites the destination. If
                    // the working file does not exist, nothing is copied and no message appears.
                    if (File.Exists(sourcePath))
                    {
                        File.Copy(sourcePath, destinationFilePath, true);
                        MessageWindow messageWindow = new MessageWindow(SingleInstance<LanguageResources>.GetInstance().GetResourceStr("filterPageExportSucced"), false);
                        DialogHelper.ShowDialog(messageWindow);
                    }
                }
            }
            catch(Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                MessageWindow messageWindow = new MessageWindow(SingleInstance<LanguageResources>.GetInstance().GetResourceStr("filterPageExportFailed"), false);
                DialogHelper.ShowDialog(messageWindow);
            }
        }
        #endregion

        #region TcpServer
        private void SwitchTcpServer_Checked(object sender, RoutedEventArgs e)
        {
            // Turning the server on shows the settings grid and reapplies the settings with an
            // error dialog. Turning it off hides the grid, and failures are not shown.
            _filterConfig.IsTcpServerEnable = true;
            gridTcpServerConfig.Visibility = Visibility.Visible;
            ResetTcpInfo(true);
        }

        private void SwitchTcpServer_Unchecked(object sender, RoutedEventArgs e)
        {
            _filterConfig.IsTcpServerEnable = false;
            gridTcpServerConfig.Visibility = Visibility.Collapsed;
            ResetTcpInfo(false);
        }

        private void numbericPort_OnValueChanged(object sender, RoutedEventArgs e)
        {
            // A port change is applied to TcpFilterManager right away, before any save.
            ResetTcpInfo(true);
        }


        private void numbericRepeat_OnValueChanged(object sender, RoutedEventArgs e)
        {
            // Repeat count and time are pushed to TcpFilterManager live, with no result checked.
            // They reach the shared config only through SaveTcpConfig.
            SingleInstance<WindowsManger>.GetInstance().TcpFilterManager.RefreshRepeatInfo(_filterConfig.RepeatCount, _filterConfig.RepeatTime);
        }

        private void ResetTcpInfo(bool showMsg)
        {
            // A nonzero code from RefreshTcpInfo means failure. The dialog is shown only when
            // showMsg is true.
            var code =  SingleInstance<WindowsManger>.GetInstance().TcpFilterManager.RefreshTcpInfo(_filterConfig);
            if (code != 0)
            {
                if (showMsg)
                {
                    var msg = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("filterPageInitTcpFailed");
                    SaveResultDialog reloadDialog = new SaveResultDialog(() => { SingleInstance<CommonHelper>.GetInstance().SaveLoadDialogExistTime(); }, msg, false);
                    ConfigWindow configWin = (Window.GetWindow(this) as ConfigWindow);
                    Window window = configWin;
                    // The dialog is owned by the ConfigWindow that hosts this page. If there is
                    // none, or it is closing, the main window is used instead.
                    if ((null == configWin) || configWin.IsClosing)
                    {
                        window = SingleInstance<WindowsManger>.GetInstance().m_wMain;
                    }
                    DialogHelper.Show(reloadDialog, window);
                }
            }
        }
        #endregion
    }
}
