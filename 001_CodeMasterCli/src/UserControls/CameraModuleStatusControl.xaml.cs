/*
 * A user control that shows one camera module's status, with a Title and a ModuleStatusShow value
 * that can both be bound through dependency properties. Clicking either the status button or the
 * preview text opens the same popup with the details.
 */
using CodeMasterCli.Model.WindowsModule;

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// CameraModuleStatusControl.xaml 的交互逻辑
    /// </summary>
    public partial class CameraModuleStatusControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and changes trigger no callback.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(String), typeof(CameraModuleStatusControl));

        public String Title
        {
            get { return (String)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Holds the status object that the control's XAML displays; its default is null until it
        /// is bound or set.
        /// </summary>
        public static readonly DependencyProperty CameraStatusProperty =
            DependencyProperty.Register("CameraStatus", typeof(ModuleStatusShow), typeof(CameraModuleStatusControl));

        public ModuleStatusShow CameraStatus
        {
            get { return (ModuleStatusShow)GetValue(CameraStatusProperty); }
            set { SetValue(CameraStatusProperty, value); }
        }

        ObservableCollection<string> _cameraCollection = new ObservableCollection<string>();

        public CameraModuleStatusControl()
        {
            InitializeComponent();
        }

        private void btnCameraStatus_Click(object sender, RoutedEventArgs e)
        {
            // Both handlers only open the popup; closing it is left to the popup itself.
            popDisplayCameraStatus.IsOpen = true;
        }

        private void textCameraStatusPreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            popDisplayCameraStatus.IsOpen = true;
        }
    }
}
