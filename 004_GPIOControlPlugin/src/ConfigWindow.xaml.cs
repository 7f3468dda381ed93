/*
 * Shows a WPF configuration window embedded in a native parent window, binds it to the GPIO
 * protocol's business parameters and saves them on request. The constructor stores the protocol,
 * parent handle and save-result callback, then sets the data context and language resources. Once
 * loaded, the window reparents itself under the parent handle and maximizes to fill it. Saving
 * runs SaveConfigs on a worker thread and reports back on the UI thread, and left clicks on the
 * root grid tell the host through an optional activation callback.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace GPIOControlPlugin
{
    public partial class ConfigWindow : Window
    {
        private List<string> _weightUnitList = new List<string>() { "kg", "g" };
        private List<string> _volumeUnitList = new List<string>() { "mm", "cm" };

        public ConfigWindow(GPIOProtocol gpioProtocol, int parentHandle, IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            // Any failure here is only logged, so the window can still be shown with its bindings
            // or language resources not applied.
            try
            {
                this.InitializeComponent();
                this._protocol = gpioProtocol;
                this._parentHandle = parentHandle;
                showSaveResultDialog = showResult;

                Init();

                this.gridRoot.MouseLeftButtonUp += gridRoot_MouseLeftButtonUp;

                SwitchLanguage(gpioProtocol.Language);
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").ErrorFormat("[err={0}]config window create error", ex.Message);
            }
        }
        /// <summary>
        /// 界面语言切换
        /// </summary>
        public void SwitchLanguage(LanguageTypeEnum language)
        {
            // Clearing first keeps repeated calls from stacking copies of the shared resource
            // dictionary.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }

        private void Init()
        {
            try
            {
                // Bindings in the XAML resolve against the protocol's live parameter object, so
                // edits change it in place before any save.
                DataContext = _protocol.BussinessParam;
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The native handle of this window exists by the time Loaded fires, so reparenting
                // is done here rather than in the constructor.
                IntPtr ptrOwner = new IntPtr(this._parentHandle);
                WindowInteropHelper interopHelper = new WindowInteropHelper(this);
                IPluginProtocol.Win32Utils.SetParent(interopHelper.Handle, ptrOwner);

                this.WindowState = System.Windows.WindowState.Maximized;
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(ex);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._protocol != null)
                {
                    // Disabling the button stops a second save from starting while one is still
                    // running on the worker thread.
                    btnSave.IsEnabled = false;
                    Task.Run(() =>
                    {
                        bool isSucess = false;
                        try
                        {
                            // An exception leaves isSucess false, so the host is told the save
                            // failed.
                            isSucess = this._protocol.SaveConfigs();
                        }
                        catch (System.Exception ex)
                        {
                            SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(ex);
                        }
                        // UI controls may only be touched on the dispatcher thread, so re-enabling
                        // and reporting are marshalled back here.
                        this.Dispatcher.Invoke(new Action(() => {

                            btnSave.IsEnabled = true;
                            if (showSaveResultDialog != null)
                            {
                                showSaveResultDialog(isSucess);
                            }
                        }));
                    });
                    
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexGPIOPlugin").Error(ex);
            }
        }

        private int _parentHandle;
        private GPIOProtocol _protocol;
        private IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog;
        public void SetActivedCallback(IPluginProtocol.WindowActivedCallback func)
        {
            // Passing null turns off the click notification.
            _activedCallback = func;
        }
        private IPluginProtocol.WindowActivedCallback _activedCallback;
        private void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }
    }
}
