/*
 * Code-behind for a configuration window that edits the protocol's BussinessParam object through
 * data binding and is placed inside a host window given by its handle. The constructor stores the
 * protocol, the host handle and the save-result callback, binds the data context and loads the
 * shared language strings. Window_Loaded then reparents and maximizes the window. Saving runs the
 * protocol's SaveConfigs on a worker thread and reports the result on the UI thread. Selection
 * changes in two combo boxes switch which settings panels and which protocol example text are
 * shown.
 */
using PriteNex.Common;
using HIK.Toolkit.WPF.CustomControls;
using IPluginProtocol;
using PluginUserControl.UserControls;
using ProtocolStruct;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;

namespace TcpOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Native handle of the host window, kept as a 32-bit integer and turned into an IntPtr
        /// when the window loads.
        /// </summary>
        private Int32 _parentHandle = 0;

        private TcpProtocol _protocol = null;

        /// <summary>
        /// Set through SetActivedCallback. It may stay null, and then a mouse-up on the root grid
        /// does nothing.
        /// </summary>
        private WindowActivedCallback _activedCallback = null;

        /// <summary>
        /// Receives SaveConfigs' result after each save. When it is null, no result is shown.
        /// </summary>
        private IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog = null;

        public ConfigWindow(TcpProtocol tcpProtocol, Int32 parentHandle, IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            try
            {
                InitializeComponent();

                _protocol = tcpProtocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;

                // Init must follow the field assignments because it reads _protocol. An exception
                // anywhere in the constructor is only logged, so the caller still gets a window
                // object.
                Init();

                //为了在失去焦点之后，控件的控制还可以生效使用
                gridRoot.MouseLeftButtonUp += gridRoot_MouseLeftButtonUp;

                SwitchLanguage(tcpProtocol.Language);

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[err={0}]config window create error", ex.Message);
            }
        }

        public void SwitchLanguage(LanguageTypeEnum language)
        {
            // Clears the merged dictionaries first, so repeated calls don't stack copies of the
            // shared LanguageResources dictionary.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }

        private void Init()
        {
            try
            {
                // Bindings without an explicit source resolve against BussinessParam. A null
                // _protocol throws here and is logged, and the window is left with no data
                // context.
                this.DataContext = _protocol.BussinessParam;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").Error(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //设置窗体在预览窗口的显示
                IntPtr userControlHWnd = new IntPtr(_parentHandle);
                // The window's native handle exists by the time Loaded fires, so the reparenting
                // is done here and not in the constructor.
                WindowInteropHelper mainWindow = new WindowInteropHelper(this);

                Win32Utils.SetParent(mainWindow.Handle, userControlHWnd);
                WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").Error(ex);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_protocol != null)
                {
                    // The button stays disabled until the save finishes, which stops a second save
                    // from starting while one is running.
                    btnSave.IsEnabled = false;
                    Task.Run((Action)delegate
                    {
                        bool isSucess = _protocol.SaveConfigs();
                        // Controls may only be touched on the UI thread, so the result is
                        // marshalled back through the Dispatcher before the button is re-enabled
                        // and the callback runs.
                        this.Dispatcher.Invoke((Action)delegate
                        {
                            btnSave.IsEnabled = true;
                            if (showSaveResultDialog != null)
                            {
                                showSaveResultDialog(isSucess);
                            }
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").Error(ex);
            }
        }

        /// <summary>
        /// 为了在失去焦点之后，控件的控制还可以生效使用
        /// </summary>
        /// <param name="func"></param>
        public void SetActivedCallback(WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        /// <summary>
        /// Forwards left-button releases on the root grid to the host's callback, so clicks still
        /// reach the host while this embedded window has no focus.
        /// </summary>
        private void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }

        private void ComboBoxProtocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectIndex = ComboBoxProtocol.SelectedIndex;

            // Index 0 shows the serial settings and hides the TCP ones. Any other index does the
            // reverse, including -1 when nothing is selected.
            gridSerialCfg.Visibility = selectIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            gridTcpCfg.Visibility = selectIndex == 0 ? Visibility.Collapsed : Visibility.Visible;

        }

        private void WeightProtocolType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetDisplay(WeightProtocolType.SelectedIndex);
        }

        private void SetDisplay(int nSelectIndex)
        {
            // Only indices 0 to 2 are handled; any other index leaves the panel and the example
            // text unchanged. Only index 0 shows StatusExceptionWeightZero. GetResource returns
            // the key itself when the string is missing, so the text would then read, for example,
            // WeightOneExample.
            switch (nSelectIndex)
            {
                case 0:
                    StatusExceptionWeightZero.Visibility = System.Windows.Visibility.Visible;
                    this.ProtocolExample.Text = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("WeightOneExample");
                    break;
                case 1:
                    this.ProtocolExample.Text = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("WeightTwoExample");
                    StatusExceptionWeightZero.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 2:
                    this.ProtocolExample.Text = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("WeightThreeExample");
                    StatusExceptionWeightZero.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }
    }
}
