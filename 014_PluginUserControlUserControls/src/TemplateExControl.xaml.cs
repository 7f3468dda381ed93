/*
 * Text editor control that lets the user build a data string in textBoxData, insert template
 * snippets at the last caret position, and preview the formatted result. A child templateControl
 * raises AddTemplateEvent with snippet text. AddTemplate splices that text into Value at
 * m_nLastFocusIndex, which LostFocus_Event keeps updated from the caret. DataPreview builds a
 * fresh DataFormat from the split and delimiter properties and the template text box, then formats
 * the data text. It shows the result as plain text or through String2Binary, depending on
 * checkBoxShowType. btnTemplate_Click shows or hides the snippet panel and swaps its fold icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using PluginUserControl;

namespace PluginUserControl.UserControls
{
    /// <summary>
    /// TemplateExControl.xaml 的交互逻辑
    /// </summary>
    public partial class TemplateExControl : UserControlBase
    {
        public static readonly DependencyProperty CodeTemplateProperty =
            DependencyProperty.Register("CodeTemplate", typeof(string), typeof(TemplateExControl), new PropertyMetadata(string.Empty));
        public string CodeTemplate
        {
            get { return (string)GetValue(CodeTemplateProperty); }
            set { SetValue(CodeTemplateProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(TemplateExControl), new PropertyMetadata(string.Empty));
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty DataTemplateEnableProperty =
            DependencyProperty.Register("DataTemplateEnable", typeof(bool), typeof(TemplateExControl), new PropertyMetadata(true));
        public bool DataTemplateEnable
        {
            get { return (bool)GetValue(DataTemplateEnableProperty); }
            set { SetValue(DataTemplateEnableProperty, value); }
        }
        public static readonly DependencyProperty BinaryEnableProperty =
            DependencyProperty.Register("BinaryEnable", typeof(bool), typeof(TemplateExControl), new PropertyMetadata(true));
        public bool BinaryEnable
        {
            get { return (bool)GetValue(BinaryEnableProperty); }
            set { SetValue(BinaryEnableProperty, value); }
        }

        public static readonly DependencyProperty KeyboardEventEnableProperty =
            DependencyProperty.Register("KeyboardEventEnable", typeof(bool), typeof(TemplateExControl), new PropertyMetadata(true));
        public bool KeyboardEventEnable
        {
            get { return (bool)GetValue(KeyboardEventEnableProperty); }
            set { SetValue(KeyboardEventEnableProperty, value); }
        }

        /// <summary>
        /// Passed as the first argument to DataFormat.SetCodeParas in DataPreview, together with
        /// the three delimiters and CustomNoread below; defaults to 0.
        /// </summary>
        public static readonly DependencyProperty SplitTypeProperty =
            DependencyProperty.Register("SplitType", typeof(int), typeof(TemplateExControl), new PropertyMetadata(0));
        public int SplitType
        {
            get { return (int)GetValue(SplitTypeProperty); }
            set { SetValue(SplitTypeProperty, value); }
        }

        public static readonly DependencyProperty FrontDelimiterProperty =
            DependencyProperty.Register("FrontDelimiter", typeof(string), typeof(TemplateExControl), new PropertyMetadata(string.Empty));
        public string FrontDelimiter
        {
            get { return (string)GetValue(FrontDelimiterProperty); }
            set { SetValue(FrontDelimiterProperty, value); }
        }

        public static readonly DependencyProperty BackDelimiterProperty =
           DependencyProperty.Register("BackDelimiter", typeof(string), typeof(TemplateExControl), new PropertyMetadata(string.Empty));
        public string BackDelimiter
        {
            get { return (string)GetValue(BackDelimiterProperty); }
            set { SetValue(BackDelimiterProperty, value); }
        }

        public static readonly DependencyProperty MiddleDelimiterProperty =
           DependencyProperty.Register("MiddleDelimiter", typeof(string), typeof(TemplateExControl), new PropertyMetadata(string.Empty));
        public string MiddleDelimiter
        {
            get { return (string)GetValue(MiddleDelimiterProperty); }
            set { SetValue(MiddleDelimiterProperty, value); }
        }

        /// <summary>
        /// Last argument to SetCodeParas; like the three delimiter properties it defaults to an
        /// empty string.
        /// </summary>
        public static readonly DependencyProperty CustomNoreadProperty =
           DependencyProperty.Register("CustomNoread", typeof(string), typeof(TemplateExControl), new PropertyMetadata(string.Empty));
        public string CustomNoread
        {
            get { return (string)GetValue(CustomNoreadProperty); }
            set { SetValue(CustomNoreadProperty, value); }
        }


        /// <summary>
        /// Caret offset into Value where the next snippet goes. It is set from
        /// textBoxData.SelectionStart on lost focus and moved past each inserted snippet. It starts
        /// at 0, so before the first lost focus a snippet lands at the start of a non-empty Value.
        /// </summary>
        private int m_nLastFocusIndex;

        /// <summary>
        /// Pack URIs into the PluginUserControl assembly's resources; fold is shown while the
        /// snippet panel is open, unfold while it is collapsed.
        /// </summary>
        private string _foldimage = @"pack://application:,,,/PluginUserControl;component/Images/fold.png";
        private string _unfoldimage = @"pack://application:,,,/PluginUserControl;component/Images/unfold.png";

        public TemplateExControl()
        {
            InitializeComponent();

            // Subscribes to the child control's snippet event so every snippet it raises reaches
            // AddTemplate.
            templateControl.AddTemplateEvent += new AddTemplate(AddTemplate);
        }

        private void AddTemplate(string strContent)
        {
            // Inserts only when the offset lies strictly inside Value; an offset equal to the
            // length, or an empty Value, falls through to appending, which yields the same text as
            // inserting at the end.
            if (m_nLastFocusIndex >= 0 && Value.Length > m_nLastFocusIndex)
            {
                // Example: Value "abcd", offset 2, snippet "XY" gives "abXYcd" and moves the
                // offset to 4, so consecutive snippets keep their order.
                Value = Value.Insert(m_nLastFocusIndex, strContent);
                m_nLastFocusIndex = m_nLastFocusIndex + strContent.Length;
            }
            else
            {
                // After appending, the offset points at the new end of Value and the text box
                // caret is moved to the end of its text.
                Value = Value + strContent;
                m_nLastFocusIndex = Value.Length;
                textBoxData.SelectionStart = textBoxData.Text.Length;
            }
        }

        private void btnTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (templateControl.Visibility == Visibility.Collapsed)
            {
                templateControl.Visibility = Visibility.Visible;
                // Hover and pressed icons share one BitmapImage instance, separate from the one
                // used for the normal icon.
                btnTemplate.Icon = new BitmapImage(new Uri(_foldimage));
                btnTemplate.HoverIcon = btnTemplate.PressedIcon = new BitmapImage(new Uri(_foldimage));
            }
            else
            {
                templateControl.Visibility = Visibility.Collapsed;
                btnTemplate.Icon = new BitmapImage(new Uri(_unfoldimage));
                btnTemplate.HoverIcon = btnTemplate.PressedIcon = new BitmapImage(new Uri(_unfoldimage));
            }
        }

        private void checkBoxShowType_Checked(object sender, RoutedEventArgs e)
        {
            DataPreview();
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            // Only reveals the sample grid and never hides it, so repeated clicks just refresh the
            // preview.
            if (gridSample.Visibility == Visibility.Collapsed)
            {
                gridSample.Visibility = Visibility.Visible;
            }
            DataPreview();
        }

        private void DataPreview()
        {
            // A new DataFormat is built for each preview, so no settings carry over between calls.
            // The parameters are set and FormatToList is called, then the template is set, all
            // before FormatData runs.
            DataFormat tempFormat = new DataFormat();
            tempFormat.SetCodeParas(SplitType, FrontDelimiter, BackDelimiter, MiddleDelimiter, CustomNoread);
            tempFormat.FormatToList();
            tempFormat.SetCodeTemplate(textboxCodeTmeplate.Text);
            String strData = tempFormat.FormatData(textBoxData.Text);
            // An unchecked box shows the formatted text as it is. A checked box, or a null state
            // in three-state mode, shows the String2Binary form.
            if (!(checkBoxShowType.IsChecked ?? true))
            {
                textSample.Text = strData;
            }
            else
            {
                textSample.Text = tempFormat.String2Binary(strData);
            }
        }

        private void LostFocus_Event(object sender, RoutedEventArgs e)
        {
            // Remembers textBoxData's caret so the next snippet is inserted where the user left
            // off.
            m_nLastFocusIndex = textBoxData.SelectionStart;
        }
    }

}
