/*
 * Shows a titled status panel for a module. It exposes two dependency properties, Title and
 * ModuleStatus, with no change callbacks, so any display logic lives in the bound XAML.
 */
using CodeMasterCli.Model.WindowsModule;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// WeightModuleStatus.xaml 的交互逻辑
    /// </summary>
    public partial class WeightModuleStatusControl : UserControl
    {
        /// <summary>
        /// Empty PropertyMetadata gives null as the default for both properties.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
           DependencyProperty.Register("Title", typeof(string), typeof(WeightModuleStatusControl), new PropertyMetadata());

        public static readonly DependencyProperty ModuleStatusProperty =
           DependencyProperty.Register("ModuleStatus", typeof(ModuleStatusShow), typeof(WeightModuleStatusControl), new PropertyMetadata());

        public WeightModuleStatusControl()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ModuleStatusShow ModuleStatus
        {
            get { return (ModuleStatusShow)GetValue(ModuleStatusProperty); }
            set { SetValue(ModuleStatusProperty, value); }
        }
    }
}
