/*
 * Pairs a text field, ValueText, with a button whose mode string OpenFileType decides what the
 * button puts into the Value dependency property. Mode "1" reads the whole chosen file as text,
 * "2" picks a folder path limited by MaxLength, and "3" picks a file path. Typed edits reach Value
 * only when ValueText loses focus. After a click that throws no exception, ValueChanged is invoked
 * and the bubbling ButtonClick routed event is raised, even if the dialog was cancelled or the
 * mode matches none of the three. An exception is logged and stops both notifications.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// TextBOXANDButtonUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextBOXANDButtonUserControl : UserControl
    {
        public TextBOXANDButtonUserControl()
        {
            InitializeComponent();
        }
        public string OpenFileType
        {
            get { return (string)GetValue(OpenFileTypeProperty); }
            set { SetValue(OpenFileTypeProperty, value); }
        }
        /// <summary>
        /// Defaults to "1", so a control that never sets OpenFileType opens a file and loads its
        /// contents.
        /// </summary>
        public static readonly DependencyProperty OpenFileTypeProperty =
            DependencyProperty.Register("OpenFileType", typeof(string), typeof(TextBOXANDButtonUserControl),
                new PropertyMetadata("1"));

        /// <summary>
        /// MaxLength is a plain CLR property, not a dependency property, so it cannot be a binding
        /// target. It is checked only in folder mode, and at its default of 0 any non-empty
        /// selected path is rejected.
        /// </summary>
        int maxLength=0;
        public int MaxLength
        {
            set
            {
                maxLength = value;
            }
            get
            {
                return maxLength;
            }
        }
        public string FileFilter
        {
            get { return (string)GetValue(FileFilterProperty); }
            set { SetValue(FileFilterProperty, value); }
        }
        public static readonly DependencyProperty FileFilterProperty = DependencyProperty.Register("FileFilter", typeof(string), typeof(TextBOXANDButtonUserControl));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(TextBOXANDButtonUserControl), new PropertyMetadata(""));

        private void ValueText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                    // Value is updated once per focus loss rather than on each keystroke.
                    Value = ValueText.Text;
            }
            catch (Exception )
            {
                Value = "";
            }
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //OpenFileType的默认值为1,所以默认弹出是打开文件的框
                if (OpenFileType == "1")
                {
                    Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
                    op.Multiselect = false;
                    op.Title = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("TextBoxUserControlOpenFile");
                    // An empty FileFilter falls back to a single all-files entry. A non-empty
                    // filter must use the dialog's "label|pattern" pair format, or the assignment
                    // throws and the exception is logged.
                    op.Filter = String.IsNullOrEmpty(FileFilter) ? "(*.*)|*.*" : FileFilter;
                    if (op.ShowDialog() == true)
                    {
                        // Value receives the file's contents, not its path, decoded with the
                        // GB2312 code page.
                        using (StreamReader sr = new StreamReader(op.FileName, Encoding.GetEncoding("GB2312")))
                        {
                            Value = sr.ReadToEnd();
                            sr.Close();
                        }
                    }
                }
                else if (OpenFileType == "2")
                {
                    // OpenFileType值为2，弹出的是选择路径的对话框
                    using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        fbd.Description = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("TextBoxUserControlSelectPath");
                        // The folder tree starts at the computer root.
                        fbd.RootFolder = System.Environment.SpecialFolder.MyComputer;
                        if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // With MaxLength 10, for example, "C:\Projects" (11 characters) shows
                            // the BeyondMaxLength message formatted with 10 and leaves Value
                            // unchanged, while "C:\Work" (7 characters) is stored.
                            if (fbd.SelectedPath.Length > maxLength)
                            {
                                MessageWindow win = new MessageWindow(string.Format((string)SingleInstance<LanguageResources>.GetInstance().GetResource("BeyondMaxLength"), maxLength), false);
                                DialogHelper.ShowDialog(win);
                            }
                            else
                            {
                                Value = fbd.SelectedPath;
                            }
                        }
                    }
                }
                else if (OpenFileType == "3")
                {
                    Microsoft.Win32.OpenFileDialog openfiledialog1 = new Microsoft.Win32.OpenFileDialog();//选择文件
                    openfiledialog1.Multiselect = false;
                    openfiledialog1.Title = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("TextBoxUserControlSelectFile");
                    openfiledialog1.Filter = String.IsNullOrEmpty(FileFilter) ? "(*.*)|*.*" : FileFilter;
                    openfiledialog1.RestoreDirectory = true;
                    // The dialog starts on the desktop and restores the working directory after it
                    // closes; unlike mode "1", Value receives the path.
                    openfiledialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    openfiledialog1.FilterIndex = 1;
                    SingleInstance<Logger>.GetInstance().log.Error(openfiledialog1.InitialDirectory);
                    if (openfiledialog1.ShowDialog() == true)
                    {
                        Value = openfiledialog1.FileName;
                    }
                }
                if (ValueChanged != null)
                {
                    // The argument is the inner TextBox, not the new string, and the call happens
                    // whether or not Value changed.
                    ValueChanged.Invoke(ValueText);
                }

                // Raised with this control as its source; because the event bubbles, ancestors can
                // handle ButtonClick without a reference to the control.
                RoutedEventArgs newEventArgs = new RoutedEventArgs(TextBOXANDButtonUserControl.ButtonClickEvent, this);
                RaiseEvent(newEventArgs);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }
        public event Action<object> ValueChanged;
        public static readonly RoutedEvent ButtonClickEvent
            = EventManager.RegisterRoutedEvent("ButtonClickEvent",
               RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>),
               typeof(TextBOXANDButtonUserControl));
        public event RoutedEventHandler ButtonClick
        {
            add { AddHandler(ButtonClickEvent, value); }
            remove { RemoveHandler(ButtonClickEvent, value); }
        }

    }
}
