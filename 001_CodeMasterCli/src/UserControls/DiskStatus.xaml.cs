/*
 * A user control that displays a DiskSpace value supplied through its DiskInfo dependency
 * property.
 */
using CodeMasterCli.Model.DiskInfo;

using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// DiskStatus.xaml 的交互逻辑
    /// </summary>
    public partial class DiskStatus : UserControl
    {
        /// <summary>
        /// Registered without metadata, so DiskInfo is null until a binding or the caller sets it.
        /// </summary>
        public static readonly DependencyProperty DiskInfoProperty =
            DependencyProperty.Register("DiskInfo", typeof(DiskSpace), typeof(DiskStatus));

        public DiskSpace DiskInfo
        {
            get { return (DiskSpace)GetValue(DiskInfoProperty); }
            set { SetValue(DiskInfoProperty, value); }
        }

        public DiskStatus()
        {
            InitializeComponent();
        }

    }
}
