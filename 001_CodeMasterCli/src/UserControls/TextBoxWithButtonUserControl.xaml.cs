/*
 * Wraps a text box and a browse button: the button fills Value with a file's contents, a folder
 * path or a file path, depending on OpenFileType, then raises ButtonClick. Value is also set from
 * the typed text when the box loses focus. Each change of Value or of the text re-measures the
 * text with FormattedText. Text wider than the available space is flowed right-to-left, which
 * right-aligns it; text that fits is flowed left-to-right. The two measuring routines differ: the
 * Value callback compares against the inner box's Width, while TextChanged compares against the
 * control's Width minus 32.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Grid = System.Windows.Controls.Grid;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for TextBoxWithButtonUserControl.xaml
    /// </summary>
    public partial class TextBoxWithButtonUserControl : UserControl
    {
        /// <summary>
        /// Only the strings "1", "2" and "3" pick a dialog in OpenButton_Click; any other value
        /// opens nothing, but ButtonClick is still raised. The default "1" reads the chosen file's
        /// text into Value.
        /// </summary>
        public static readonly DependencyProperty OpenFileTypeProperty =
            DependencyProperty.Register("OpenFileType", typeof(string), typeof(TextBoxWithButtonUserControl),
                                        new PropertyMetadata("1"));

        /// <summary>
        /// Passed to OpenFileDialog.Filter as is; null or empty falls back to the all-files filter
        /// "(*.*)|*.*".
        /// </summary>
        public static readonly DependencyProperty FileFilterProperty =
            DependencyProperty.Register("FileFilter", typeof(string), typeof(TextBoxWithButtonUserControl));

        /// <summary>
        /// The callback only adjusts the inner box's flow direction; it does not copy the new value
        /// into the box.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(TextBoxWithButtonUserControl),
                                        new PropertyMetadata("", ValueChangedPropertyChangedCallback));

        public static readonly DependencyProperty IsReadOnlyProperty =
           DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextBoxWithButtonUserControl),
                                       new PropertyMetadata(false));

        public TextBoxWithButtonUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The flow direction is forced to RightToLeft before measuring, so the FormattedText is
        /// built with that direction.
        /// </summary>
        private static void ValueChangedPropertyChangedCallback(DependencyObject dependencyObject,
                                                                DependencyPropertyChangedEventArgs args)
        {
            var control = dependencyObject as TextBoxWithButtonUserControl;
            if (control == null)
            {
                return;
            }
            TextBox txtExpression = control.ValueText;
            txtExpression.FlowDirection = FlowDirection.RightToLeft;
            var typeface = new Typeface(txtExpression.FontFamily, txtExpression.FontStyle, txtExpression.FontWeight,
                                     txtExpression.FontStretch);
            var formattedText = new FormattedText(txtExpression.Text,
                                                  System.Threading.Thread.CurrentThread.CurrentCulture,
                                                  txtExpression.FlowDirection, typeface, txtExpression.FontSize,
                                                  txtExpression.Foreground);
            // Compares against the inner TextBox's own Width. If that Width is unset (NaN), the
            // comparison is false and the text goes LeftToRight.
            if (formattedText.Width > txtExpression.Width)
            {
                txtExpression.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                txtExpression.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// 打开文件的类型 文件=1 文件夹=2
        /// </summary>
        public string OpenFileType
        {
            get { return (string)GetValue(OpenFileTypeProperty); }
            set { SetValue(OpenFileTypeProperty, value); }
        }

        /// <summary>
        /// 文件筛选
        /// </summary>
        public string FileFilter
        {
            get { return (string)GetValue(FileFilterProperty); }
            set { SetValue(FileFilterProperty, value); }
        }

        /// <summary>
        /// 文本框中的值
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Pushes the typed text into Value, which runs the Value callback, then measures again
        /// against the control width. If either step throws, Value is reset to an empty string.
        /// </summary>
        private void ValueText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                Value = ValueText.Text;
                TextChanged();
            }
            catch (Exception)
            {
                Value = "";
            }
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            if (OpenFileType == "1")
            {
                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog
                {
                    Multiselect = false,
                    Title = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("TextBoxUserControlOpenFile"),
                    Filter = string.IsNullOrEmpty(FileFilter) ? "(*.*)|*.*" : FileFilter
                };
                bool? dialogResult = ofd.ShowDialog();
                // Continues only when the dialog returned true; both false and null skip the read.
                if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                {
                    // Value receives the file's whole text, decoded as GB2312, not its path. Mode
                    // "3" is the one that stores the path.
                    using (var sr = new System.IO.StreamReader(ofd.FileName, Encoding.GetEncoding("GB2312")))
                    {
                        Value = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            else if (OpenFileType == "2")
            {
                using (var folder = new System.Windows.Forms.FolderBrowserDialog())
                {
                    folder.Description = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("TextBoxUserControlSelectPath");
                    if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Value = folder.SelectedPath;
                    }
                }
            }
            else if (OpenFileType == "3")
            {
                // 选择文件
                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog
                {
                    Multiselect = false,
                    Title = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("TextBoxUserControlSelectFile"),
                    Filter = string.IsNullOrEmpty(FileFilter) ? "(*.*)|*.*" : FileFilter
                };
                bool? dialogResult = ofd.ShowDialog();
                if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                {
                    Value = ofd.FileName;
                }
            }
            // Raised after every click, whether or not a dialog was confirmed.
            var newEventArgs = new RoutedEventArgs(ButtonClickEvent, this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Bubbles, so handlers on ancestor elements also receive the click, with this control as
        /// the source.
        /// </summary>
        public static readonly RoutedEvent ButtonClickEvent = EventManager.RegisterRoutedEvent("ButtonClickEvent",
        RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(TextBoxWithButtonUserControl));

        public event RoutedEventHandler ButtonClick
        {
            add { AddHandler(ButtonClickEvent, value); }
            remove { RemoveHandler(ButtonClickEvent, value); }
        }

        /// <summary>
        /// Example: with Width 300 and text measuring 280 px, 280 &gt; 268 gives RightToLeft. If
        /// Width is NaN, then NaN - 32 stays NaN and the text is LeftToRight.
        /// </summary>
        private void TextChanged()
        {
            TextBox txtExpression = ValueText;
            var typeface = new Typeface(txtExpression.FontFamily, txtExpression.FontStyle, txtExpression.FontWeight,
                                     txtExpression.FontStretch);
            var formattedText = new FormattedText(txtExpression.Text,
                                                  System.Threading.Thread.CurrentThread.CurrentCulture,
                                                  txtExpression.FlowDirection, typeface, txtExpression.FontSize,
                                                  txtExpression.Foreground);
            if (formattedText.Width > Width - 32)
            {
                ValueText.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                ValueText.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Runs on every edit, so the flow direction follows the text while the user types, before
        /// Value is updated on LostFocus.
        /// </summary>
        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged();
        }
    }
}
