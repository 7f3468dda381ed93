/*
 * Dialog that edits a code-filter rule, which is a name plus a regex. The regex is either composed
 * from checkboxes, text boxes and range sliders, or typed by hand when the self-defined box is
 * checked. Each control change calls ResetRuleText, which joins lookahead fragments from the
 * Get*Rule helpers into the rule box and snapshots the control states into m_ConfigUi through
 * SaveUIInfo. textRule_TextChanged compiles each new rule text and records whether it is valid.
 * SaveButton_Click refuses invalid text and otherwise writes the name, regex, userDefine and ui
 * into m_lFilterRule, which the caller reads after the window closes.
 */
using CodeMasterCli.Model.Filter;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// FilterRuleConfigControl.xaml 的交互逻辑
    /// </summary>
    public partial class FilterRuleConfigControl : Window
    {
        /// <summary>
        /// Last compiled rule, and whether the current rule text compiled; both are set by
        /// textRule_TextChanged on each edit, and m_bRegexValid gates saving.
        /// </summary>
        private Regex m_Regex = null;
        private bool m_bRegexValid = false;
        /// <summary>
        /// Snapshot of the generator controls, refreshed by SaveUIInfo and attached to the rule on
        /// save only when the rule is not user-defined.
        /// </summary>
        private UIControl m_ConfigUi;
        /// <summary>
        /// Rule text as loaded or as last generated from the controls; saving compares the rule box
        /// against it to decide whether the rule still comes from the controls.
        /// </summary>
        private string m_strConfigRegex;
        /// <summary>
        /// Stays false until the constructor ends, so Checked and TextChanged events raised while
        /// the controls are loaded do not regenerate and overwrite the loaded regex.
        /// </summary>
        private bool m_bInit;
        /// <summary>
        /// Result of the dialog: a rule passed in is edited in place on save, and for a new rule it
        /// stays null unless the user saves.
        /// </summary>
        public CodeRule m_lFilterRule = null;

        /// <summary>
        /// 两种方式：
        /// a.传入新的null后，走新增规则流程；
        /// b.传入旧的rule,走修改规则流程；
        /// </summary>
        public FilterRuleConfigControl(CodeRule codeRule)
        {
            InitializeComponent();

            // 初始化控件
            m_Regex = null;
            m_bRegexValid = false;

            if (codeRule != null)
            {
                m_lFilterRule = codeRule;

                // 勾选. A user-defined rule, or one saved without ui, starts from default controls.
                m_ConfigUi = codeRule.ui ?? new UIControl();
                textRuleName.Text = codeRule.name;

                // A user-defined rule only ticks the self-defined box; the generator controls keep
                // their XAML defaults.
                if (codeRule.userDefine)
                {
                    SelfRuleCheckBox.IsChecked = true;
                }
                else
                {
                    // 初始化控件，上一次保存
                    InitCodeRuleUI(m_ConfigUi);
                }

                // 记录规则完整字符串
                textRule.Text = codeRule.regex;
            }
            else
            {
                // 默认参数
                textRule.Text = "(^[0-9a-zA-Z]{0,100}$)";
                // A new rule snapshots the default control states, so m_ConfigUi is filled even if
                // nothing is changed before saving.
                m_ConfigUi = new UIControl();
                SaveUIInfo();
            }

            // Baseline for the save-time comparison; ResetRuleText replaces it each time it
            // regenerates the rule.
            m_strConfigRegex = textRule.Text;

            // 事件绑定
            this.rangeSliderCustomCodeLength.MinOrMaxValueChangedEvent += ResetRuleText;
            // Moving either thumb of any of the three range sliders regenerates the rule.
            this.rangeInclude.MinOrMaxValueChangedEvent += ResetRuleText;
            this.rangeExclude.MinOrMaxValueChangedEvent += ResetRuleText;

            // The rule box is editable only while the self-defined box is checked; otherwise its
            // text comes only from ResetRuleText.
            textRule.IsReadOnly = (SelfRuleCheckBox.IsChecked.GetValueOrDefault() && SelfRuleCheckBox.IsChecked.HasValue) ? false : true;

            // 初始化
            m_bInit = true;
        }

        private void GenButton_Click(object sender, RoutedEventArgs e)
        {
            // 刷新规则表达式
            this.ResetRuleText();
        }

        private void textRule_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 检测正则表达式合法性
            string rule = textRule.Text;
            try
            {
                m_Regex = new Regex(rule);
                m_bRegexValid = true;

                // An empty pattern also compiles, so blank text shows as legal here and is caught
                // separately on save.
                CodeResultLabel.Content = (string)LanguageResources.GetInstance().GetResource("filterPageLegal");
                CodeResultLabel.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
            }
            catch (Exception)
            {
                m_bRegexValid = false;

                CodeResultLabel.Content = (string)LanguageResources.GetInstance().GetResource("filterPageUnlegal");
                CodeResultLabel.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.OrangeRed);
            }
            
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            
        }

        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only allowed while the left button is down; focus is moved to tmpFocus
            // before the drag starts.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                tmpFocus.Focus();
                DragMove();
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Text made only of spaces is rejected even though it compiles.
            if (m_bRegexValid == false || textRule.Text.Trim(' ').Length == 0)
            {
                MessageWindow window = new MessageWindow(string.Format("{0}",
                    (string)LanguageResources.GetInstance().GetResource("filterPageExpressionError")),false);
                DialogHelper.ShowDialog(window);
                return;
            }

            // A new rule object is created only here, on a successful save, so cancelling a
            // new-rule dialog leaves m_lFilterRule null.
            if (m_lFilterRule == null)
            {
                m_lFilterRule = new CodeRule();
            }

            string ruleName = this.textRuleName.Text;
            m_lFilterRule.name = ruleName;
            m_lFilterRule.regex = textRule.Text;
                
            // 注意，如果用户删除了之前自生成的规则，需要清空ui data
            if (!(SelfRuleCheckBox.IsChecked.GetValueOrDefault() && SelfRuleCheckBox.IsChecked.HasValue)
                && textRule.Text == m_strConfigRegex)
            {
                // 恢复配置文件设定的regex
                m_lFilterRule.userDefine = false;
                m_lFilterRule.ui = m_ConfigUi;
            }
            else
            {
                // Reached when the self-defined box is checked or the text no longer equals the
                // last generated rule, for example after a hand edit followed by unchecking the
                // box; ui is not reassigned in this branch.
                m_lFilterRule.userDefine = true;
            }
            
            // No dialog result is set; the caller reads m_lFilterRule after the window closes.
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This text handler and the ones below it only regenerate the rule; ResetRuleText ignores
        /// them until construction is done.
        /// </summary>
        private void textCodeStart_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void textCodeEnd_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void textCodeInclude_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void textCodeEx_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void NumberRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void CharRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void CharOrNumRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void CodeRuleCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.ResetRuleText();
        }

        private void InitCodeRuleUI(UIControl ui)
        {
            #region 初始化界面UI

            // The fields map one-to-one to what SaveUIInfo writes, so a saved snapshot restores
            // the same control state.
            CodeRuleCheckBox.IsChecked = ui.blength;
            CodeStartCheckBox.IsChecked = ui.bstartwith;
            CodeEndCheckBox.IsChecked = ui.bendwith;
            CodeIncludeCheckBox.IsChecked = ui.binclude;
            CodeExCheckBox.IsChecked = ui.bexclude;
            CharOrNumCheckBox.IsChecked = ui.bother;
            SelfRuleCheckBox.IsChecked = false; // 一定是录入规则进来

            // 长度范围
            rangeSliderCustomCodeLength.MinValue = ui.minLen;
            rangeSliderCustomCodeLength.MaxValue = ui.maxLen;

            // 起始字符
            textCodeStart.Text = ui.startwith;

            // 结束字符
            textCodeEnd.Text = ui.endwith;

            // 包含字符
            textCodeInclude.Text = ui.include;
            rangeInclude.MaxValue = ui.include_end;
            rangeInclude.MinValue = ui.include_start;

            // 排除字符
            textCodeEx.Text = ui.exclude;
            rangeExclude.MaxValue = ui.exclude_end;
            rangeExclude.MinValue = ui.exclude_start;

            // 字符和数字混合
            if (ui.other == 0)
            {
                // other encodes the radio choice: 0 for digits, 1 for letters, 2 for letters or
                // digits; any other value leaves the radios unchanged.
                this.NumberRadioButton.IsChecked = true;
            }
            else if (1 == ui.other)
            {
                this.CharRadioButton.IsChecked = true;
            }
            else if (2 == ui.other)
            {
                this.CharOrNumRadioButton.IsChecked = true;
            }
            #endregion
        }

        /// <summary>
        /// 重置规则字符串
        /// </summary>
        private void ResetRuleText()
        {
            // Skips the calls raised while the constructor fills the controls.
            if (!m_bInit)
                return;

            // All fragments except the final length group are zero-width lookaheads, so every
            // enabled condition must hold at once. With digits only, start "12" and length 4 to 8,
            // the result is "(?=^\d+$)(?=^(12).*)(^.{4,8}$)", which matches "123456" but not
            // "12a4".
            StringBuilder builder = new StringBuilder();

            // 【数字 或 字符 或 数字和字符】
            builder.Append(this.GetOther());

            // 【排除的规则：正则取反】
            builder.Append(GetExcludeRule(this.CodeExCheckBox.IsChecked.GetValueOrDefault() && this.CodeExCheckBox.IsChecked.HasValue,
                this.textCodeEx.Text));

            // 【包含的规则】
            builder.Append(GetIncludeRule(this.CodeIncludeCheckBox.IsChecked.GetValueOrDefault() && this.CodeIncludeCheckBox.IsChecked.HasValue,
                textCodeInclude.Text));

            // 【起始的规则】
            builder.Append(GetStartRule(this.CodeStartCheckBox.IsChecked.GetValueOrDefault() && this.CodeStartCheckBox.IsChecked.HasValue,
                textCodeStart.Text));

            // 【结尾的规则】
            builder.Append(GetEndRule(this.CodeEndCheckBox.IsChecked.GetValueOrDefault() && this.CodeEndCheckBox.IsChecked.HasValue,
                this.textCodeEnd.Text));

            // 【最短、最长规则】
            builder.Append(GetRangeRule(rangeSliderCustomCodeLength.MinValue, rangeSliderCustomCodeLength.MaxValue));
            // A changed text raises textRule_TextChanged, which revalidates the generated pattern.
            textRule.Text = builder.ToString();

            // 保存配置的规则
            m_strConfigRegex = this.textRule.Text;

            // 保存UI配置
            this.SaveUIInfo();
        }

        private string GetRangeRule(double minValue, double maxValue)
        {
            if (this.CodeRuleCheckBox.IsChecked.GetValueOrDefault() && this.CodeRuleCheckBox.IsChecked.HasValue)
            {
                // Doubled braces are literal in string.Format, so min 4 and max 8 give
                // "(^.{4,8}$)", an anchored length check; with the box unchecked, "(.*)" accepts
                // any length.
                return string.Format("(^.{{{0},{1}}}$)", minValue, maxValue);
            }

            return "(.*)";
        }

        private string ReplaceSpecialChar(string str)
        {
            // 常用特殊的字符
            // ().*+?^${}|
            string sret = str.Replace("\\", "\\\\").Replace("$", "\\$")
                    .Replace("(", "\\(")
                    .Replace(")", "\\)")
                    .Replace("*", "\\*")
                    .Replace("+", "\\+")
                    .Replace(".", "\\.")
                    .Replace("[", "\\[")
                    .Replace("?", "\\?")
                    .Replace("^", "\\^")
                    .Replace("{", "\\{")
                    .Replace("|", "\\|");
            return sret;
        }
                
        /// <summary>
        /// 排除的规则：正则取反
        /// </summary>
        private string GetExcludeRule(bool isChecked, string text)
        {
            StringBuilder builder = new StringBuilder("");
            if (isChecked && !string.IsNullOrEmpty(text))
            {
                string textReplace = ReplaceSpecialChar(text);
                // Each ';'-separated entry becomes its own negative lookahead, so a code is
                // rejected if any one entry matches.
                string[] array = textReplace.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string arrEle in array)
                {
                    string range = "*";
                    // With both slider values above zero, the entry is tied to a position window.
                    // Min 2, max 6 and entry "ab" give max = 6 - 2 = 4 and "^(?!.{1,4}ab)", which
                    // means "ab" preceded by 1 to 4 characters. Otherwise ".*" forbids the entry
                    // anywhere. arrEle is the escaped text, so added backslashes count in its
                    // length, and a negative max is clamped to 0.
                    if (this.rangeExclude.MinValue > 0 && this.rangeExclude.MaxValue > 0)
                    {
                        // 最小变化了 【代表字符串最小长度】
                        // 最大变化了【代表字符串最大长度】
                        double max = this.rangeExclude.MaxValue - arrEle.Length;
                        range = string.Format("{{{0},{1}}}", this.rangeExclude.MinValue - 1, max < 0 ? 0 : max);
                    }
                    builder.Append(string.Format("^(?!.{0}{1})", range, arrEle));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// 包含的规则
        /// </summary>
        private string GetIncludeRule(bool isChecked, string text)
        {
            StringBuilder builder = new StringBuilder("");
            if (isChecked && !string.IsNullOrEmpty(text))
            {
                string textReplace = ReplaceSpecialChar(text);
                // Entries become positive lookaheads that must all match; the window arithmetic is
                // the same as for exclusion, but this fragment carries no ^ anchor.
                string[] array = textReplace.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string arrEle in array)
                {
                    string range = "*";
                    if (this.rangeInclude.MinValue > 0 && this.rangeInclude.MaxValue > 0)
                    {
                        // 最小变化了 【代表字符串最小长度】
                        // 最大变化了【代表字符串最大长度】
                        double max = rangeInclude.MaxValue - arrEle.Length;

                        range = string.Format("{{{0},{1}}}", rangeInclude.MinValue - 1, max < 0 ? 0 : max);
                    }

                    builder.Append(string.Format("(?=.{0}{1})", range, arrEle));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// 起始的规则
        /// </summary>
        private string GetStartRule(bool isChecked, string text)
        {
            StringBuilder builder = new StringBuilder("");
            if (isChecked && !string.IsNullOrEmpty(text))
            {
                // Produces "(?=^(alternatives).*)", so the code must begin with one of the
                // entries.
                builder.Append("(?=^(");

                // Entries become alternatives, so "ab;cd" gives "(?=^(ab|cd).*)". Empty entries
                // are dropped, as in the include and exclude rules, since an empty alternative
                // would accept every code.
                string[] array = ReplaceSpecialChar(text).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < array.Length; i++)
                {
                    if (i == 0)
                    {
                        builder.AppendFormat("{0}", array[i]);
                    }
                    else
                    {
                        builder.AppendFormat("|{0}", array[i]);
                    }
                }

                builder.Append(").*)");
            }

            return builder.ToString();
        }

        /// <summary>
        /// 结尾的规则
        /// </summary>
        private string GetEndRule(bool isChecked, string text)
        {
            StringBuilder builder = new StringBuilder("");
            if(isChecked && !string.IsNullOrEmpty(text))
            {
                // Produces "(?=.*(alternatives)$)", so the code must end with one of the entries;
                // "x;y" gives "(?=.*(x|y)$)".
                builder.Append("(?=.*(");
                
                string[] array = ReplaceSpecialChar(text).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < array.Length; i++ )
                {
                    if (i == 0)
                    {
                        builder.AppendFormat("{0}", array[i]);
                    }
                    else
                    {
                        builder.AppendFormat("|{0}", array[i]);
                    }
                }

                builder.Append(")$)");
            }

            return builder.ToString();
        }

        /// <summary>
        /// 其他规则
        /// </summary>
        private string GetOther()
        {
            string textOther = "";
            // Adds a character-class lookahead only when the mixed-type box is checked; if no
            // radio button is checked, it adds nothing.
            if(this.CharOrNumCheckBox.IsChecked.GetValueOrDefault() && this.CharOrNumCheckBox.IsChecked.HasValue)
            {
                if (this.NumberRadioButton.IsChecked.GetValueOrDefault() && this.NumberRadioButton.IsChecked.HasValue)  // 纯数字
                {
                    textOther = @"(?=^\d+$)";
                }
                else if (this.CharRadioButton.IsChecked.GetValueOrDefault() && this.CharRadioButton.IsChecked.HasValue) // 纯字母
                {
                    textOther = "(?=^[a-zA-Z]+$)";
                }
                else if(this.CharOrNumRadioButton.IsChecked.GetValueOrDefault() && this.CharOrNumRadioButton.IsChecked.HasValue)  // 字母加数字
                {
                    textOther = "(?=^[0-9a-zA-Z]+$)";
                }
            }

            return textOther;
        }

        /// <summary>
        /// 保存UI界面信息用于下一次界面显示
        /// </summary>
        private void SaveUIInfo()
        {
            #region 保存界面UI

            // Each checkbox is stored as true only when it is checked, not when it is unchecked or
            // indeterminate.
            m_ConfigUi.blength = CodeRuleCheckBox.IsChecked.GetValueOrDefault() && CodeRuleCheckBox.IsChecked.HasValue;
            m_ConfigUi.bstartwith = CodeStartCheckBox.IsChecked.GetValueOrDefault() && CodeStartCheckBox.IsChecked.HasValue;
            m_ConfigUi.bendwith = CodeEndCheckBox.IsChecked.GetValueOrDefault() && CodeEndCheckBox.IsChecked.HasValue;
            m_ConfigUi.binclude = CodeIncludeCheckBox.IsChecked.GetValueOrDefault() && CodeIncludeCheckBox.IsChecked.HasValue;
            m_ConfigUi.bexclude = CodeExCheckBox.IsChecked.GetValueOrDefault() && CodeExCheckBox.IsChecked.HasValue; ;
            m_ConfigUi.bother = CharOrNumCheckBox.IsChecked.GetValueOrDefault() && CharOrNumCheckBox.IsChecked.HasValue; ;
            m_ConfigUi.buserdefine = SelfRuleCheckBox.IsChecked.GetValueOrDefault() && SelfRuleCheckBox.IsChecked.HasValue;

            // Slider values are cast to int, which drops any fraction before they are stored.
            m_ConfigUi.minLen = (int)rangeSliderCustomCodeLength.MinValue;
            m_ConfigUi.maxLen = (int)rangeSliderCustomCodeLength.MaxValue;

            m_ConfigUi.startwith = textCodeStart.Text;
            m_ConfigUi.endwith = textCodeEnd.Text;
            m_ConfigUi.include = textCodeInclude.Text;
            m_ConfigUi.include_start = (int)rangeInclude.MinValue;
            m_ConfigUi.include_end = (int)rangeInclude.MaxValue;
            m_ConfigUi.exclude = textCodeEx.Text;
            m_ConfigUi.exclude_start = (int)rangeExclude.MinValue;
            m_ConfigUi.exclude_end = (int)rangeExclude.MaxValue;

            // Digits map to 0 and letters to 1; everything else, including no radio checked, maps
            // to 2.
            m_ConfigUi.other =
                this.NumberRadioButton.IsChecked.GetValueOrDefault() &&
                this.NumberRadioButton.IsChecked.HasValue ? 0 :
                ((this.CharRadioButton.IsChecked.GetValueOrDefault() && this.CharRadioButton.IsChecked.HasValue) ? 1 : 2);

            #endregion
        }

        private void SelfRuleCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Snapshots the controls, then unlocks the rule box only if the box ended up checked;
            // the generated text stays as the starting point for hand edits.
            this.SaveUIInfo();
            textRule.IsReadOnly = (this.SelfRuleCheckBox.IsChecked.GetValueOrDefault() && this.SelfRuleCheckBox.IsChecked.HasValue) ? false : true;
        }


    }
}
