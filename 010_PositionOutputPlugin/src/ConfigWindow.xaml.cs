/*
 * Hosts the plugin's settings window inside a host window identified by a raw handle, showing the
 * protocol's business parameters through data binding. The constructor stores the protocol, handle
 * and result callback, binds the data and applies the shared language dictionary. Once loaded, the
 * window re-parents itself into the host and maximizes. Saving runs `SaveConfigs` on a worker
 * thread, then returns to the UI thread to re-enable the button and report the result. A left
 * mouse release on the root grid calls the callback registered through `SetActivedCallback`.
 */
using PriteNex.Common;
using HIK.Toolkit.WPF.CustomControls;
using IPluginProtocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace PositionOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        #region var

        private int _parentHandle = 0;

        private PositionProtocol _protocol = null;
        
        /// <summary>
        /// The order matters: index 0 is "kg" and index 1 is "g", the same mapping
        /// `WeightUnitToTextConverter` uses for the integer unit.
        /// </summary>
        private List<string> _weightUnitList = new List<string>() { "kg", "g" };
        
        private ShowSaveResultDialogCallback showSaveResultDialog;

        private WindowActivedCallback _activedCallback;
        #endregion

        public ConfigWindow(PositionProtocol positionProtocol, int parentHandle, ShowSaveResultDialogCallback showResult)
        {
            try
            {
                InitializeComponent();

                _protocol = positionProtocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;

                // The parameters are bound before the language is applied. If any step throws,
                // only the message is logged, and the window can be left partly set up.
                Init();

                gridRoot.MouseLeftButtonUp += gridRoot_MouseLeftButtonUp;

                SwitchLanguage(positionProtocol.Language);
            }
            catch(Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}]config window create error", ec.Message);
            }
           
            
        }

        #region public 

        /// <summary>
        /// This method does not load a language. The window shows whatever the shared
        /// `LanguageResources` dictionary holds at the time, so `MergeResource` has to run first
        /// for the strings to change; `language` only sets `LanguageEx` on `codeSplitControl`.
        /// Clearing first keeps repeated calls from stacking dictionaries.
        /// </summary>
        public void SwitchLanguage(LanguageTypeEnum language)
        {
            codeSplitControl.LanguageEx = (int)language;

            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }
        #endregion

        #region private

        private void Init()
        {
            try
            {
                weightUnitComboBox.ItemsSource = _weightUnitList;

                // XAML bindings without their own source resolve against `BussinessParam`, so
                // edits go straight into the protocol's parameter object that `SaveConfigs` later
                // persists.
                this.DataContext = _protocol.BussinessParam;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The host handle arrives as an int and is widened to a pointer here. The window's
                // own handle exists by the time `Loaded` fires, and it is then passed with the
                // host handle to `Win32Utils.SetParent`. Maximizing afterwards makes the window
                // fill its new parent.
                IntPtr hHandle = new IntPtr(_parentHandle);
                var wndHelper = new WindowInteropHelper(this);
                Win32Utils.SetParent(wndHelper.Handle, hHandle);
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            catch (Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_protocol != null)
                {
                    // Disabling the button stops a second save from starting while one is still
                    // running on the worker thread.
                    btnSave.IsEnabled = false;
                    System.Threading.Tasks.Task.Run(()=> {
                        // This stays false if `SaveConfigs` throws, so a failed save is reported
                        // the same way as a false return.
                        bool isSucess = false;
                        try
                        {
                            isSucess = _protocol.SaveConfigs();
                        }
                        catch (Exception ec)
                        {
                            SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);
                        }

                        // UI controls can only be touched on their own thread, so re-enabling the
                        // button and showing the result dialog are marshalled back through the
                        // Dispatcher. `Invoke` blocks the worker until this has run.
                        this.Dispatcher.Invoke(() =>
                        { 
                            btnSave.IsEnabled = true;
                            if (showSaveResultDialog != null)
                            {
                                showSaveResultDialog.Invoke(isSucess);
                            }
                        });
                    });
                }
            }
            catch(Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);
            }
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        /// <summary>
        /// Lets the host learn that the embedded window was clicked. Nothing happens until
        /// `SetActivedCallback` has supplied a delegate.
        /// </summary>
        private void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }
        #endregion
    }
}
