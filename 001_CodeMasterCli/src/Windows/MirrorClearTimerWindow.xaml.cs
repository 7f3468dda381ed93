/*
 * Edits the regular-cleaning schedule. On load it reads the current parameters into the Enable and
 * Time dependency properties; Save writes them back into the same parameter object, stores it and
 * reports the result through a shared tip.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Utils;
using System.Windows;

namespace CodeMasterCli.Windows
{
    public partial class MirrorClearTimerWindow : Window
    {
        /// <summary>
        /// Registered as dependency properties, which WPF bindings and styles can target; Time
        /// starts empty and Enable false until Window_Loaded fills them.
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
             DependencyProperty.Register("Time", typeof(string), typeof(MirrorClearTimerWindow),
             new PropertyMetadata(""));

        public string Time
        {
            get { return (string)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public static readonly DependencyProperty EnableProperty =
             DependencyProperty.Register("Enable", typeof(bool), typeof(MirrorClearTimerWindow),
             new PropertyMetadata(false));

        public bool Enable
        {
            get { return (bool)GetValue(EnableProperty); }
            set { SetValue(EnableProperty, value); }
        }

        private ComponentCoreUtils _unit = new ComponentCoreUtils();
        private MirrorClearParas _mirrorClearParas = new MirrorClearParas();

        public MirrorClearTimerWindow()
        {
            InitializeComponent();
        }

  

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Replaces the default instance, so saving writes back the fetched object and any
            // fields not edited here keep their loaded values.
            _mirrorClearParas = _unit.GetRegularCleaningParam();
            Enable = _mirrorClearParas.RegularCleaningConfig.cleaningEnable.value;
            Time = _mirrorClearParas.RegularCleaningConfig.cleaningTime.value;
        }

        private void ButtonEx_Click(object sender, RoutedEventArgs e)
        {
            _mirrorClearParas.RegularCleaningConfig.cleaningEnable.value = Enable;
            _mirrorClearParas.RegularCleaningConfig.cleaningTime.value = Time;
            bool res = _unit.SetRegularCleaningParam(_mirrorClearParas);
            // The window stays open after saving, whatever the result; only cancel or close
            // dismiss it.
            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(res, this);
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
