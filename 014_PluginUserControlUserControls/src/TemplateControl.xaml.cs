/*
 * Provides a panel that raises AddTemplateEvent with the trimmed content of the ButtonEx that
 * triggered AddDataTemplate, leaving subscribers to decide what to do with the template text. It
 * also exposes three boolean dependency properties for binding, each defaulting to true. The code
 * shown here never reads them itself.
 */
using HIK.Toolkit.WPF.CustomControls;
using PluginUserControl.UserControls;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;


namespace PluginUserControl.UserControls
{
    /// <summary>
    /// Subscribers receive the trimmed button content as strTemplate.
    /// </summary>
    public delegate void AddTemplate(string strTemplate);
    /// <summary>
    /// TemplateControl.xaml 的交互逻辑
    /// </summary>
    public partial class TemplateControl : UserControlBase
    {
        #region DependencyProperty
        /// <summary>
        /// This and the next two properties default to true and have no coerce or change callbacks,
        /// so values are stored as given.
        /// </summary>
        public static readonly DependencyProperty DataTemplateEnableProperty =
            DependencyProperty.Register("DataTemplateEnable",
                                        typeof(bool),
                                        typeof(TemplateControl),
                                        new PropertyMetadata(true));

        public static readonly DependencyProperty BinaryEnableProperty = DependencyProperty.Register("BinaryEnable",
                                                                                                    typeof(bool),
                                                                                                    typeof(TemplateControl),
                                                                                                    new PropertyMetadata(
                                                                                                        true));

        public static readonly DependencyProperty KeyboardEventEnableProperty =
            DependencyProperty.Register("KeyboardEventEnable",
                                        typeof(bool),
                                        typeof(TemplateControl),
                                        new PropertyMetadata(true));

        public bool DataTemplateEnable
        {
            get { return (bool)GetValue(DataTemplateEnableProperty); }
            set { SetValue(DataTemplateEnableProperty, value); }
        }

        public bool BinaryEnable
        {
            get { return (bool)GetValue(BinaryEnableProperty); }
            set { SetValue(BinaryEnableProperty, value); }
        }

        public bool KeyboardEventEnable
        {
            get { return (bool)GetValue(KeyboardEventEnableProperty); }
            set { SetValue(KeyboardEventEnableProperty, value); }
        }
        #endregion

        /// <summary>
        /// Raised only from AddDataTemplate; if no handler is attached, the template text is
        /// discarded.
        /// </summary>
        public event AddTemplate AddTemplateEvent;

        public TemplateControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 添加数据模板
        /// </summary>
        private void AddDataTemplate(object sender, RoutedEventArgs e)
        {
            // The sender is cast with as ButtonEx, and its Content is converted with ToString and
            // trimmed, so content " abc " is passed on as "abc".
            ButtonEx currentButton = sender as ButtonEx;
            string template = currentButton.Content.ToString().Trim();

            // The null check skips raising the event when nobody has subscribed.
            if (AddTemplateEvent != null)
            {
                AddTemplateEvent(template);
            }
        }
    }
}
