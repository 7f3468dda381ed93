/*
 * Backs the general-settings page: Init keeps the caller's CommonConfig as the baseline, binds the
 * page to a copy, and IsChanged compares the two field by field. Save writes the copy, copies its
 * fields back onto the baseline, derives the unit rates, refreshes weight output, resets
 * auto-start and updates the main page, then saves the embedded record-keeping control. RollBack
 * runs Init again from the baseline and tells the embedded control to go back. The constructor
 * builds that embedded control from key and value delegates supplied by the System factory. Init
 * must run before IsChanged or Save, because both read the configs without a null check.
 */
using System;
using System.Collections.Generic;
using CodeMasterCli.Factory;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.Model.Enums;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using CodeMasterCli.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using HIK.Toolkit.WPF.CustomControls;
using System.Diagnostics;
using System.Collections.Concurrent;


namespace CodeMasterCli.Pages.ConfigPages
{
    /// <summary>
    /// CommonUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class CommonUserControl : UserControlBase
    {
        /// <summary>
        /// Task name passed to ResetAutoRunStatus together with the path of the running executable.
        /// </summary>
        private const string DefaultTaskName = "CodePlatform";
        /// <summary>
        /// Same reference the caller passed to Init, so the field copy-back in Save also updates
        /// the caller's object.
        /// </summary>
        private CommonConfig _configOriginal;
        /// <summary>
        /// Working object bound as DataContext; edits in the view land here until Save copies them
        /// to the baseline.
        /// </summary>
        private CommonConfig _config;

        private AutoLayoutPageControl currentAutoLayoutPageControl;

        /// <summary>
        /// The general settings or the record keeping settings below them.
        /// </summary>
        public bool IsPageChanaged
        {
            // Short-circuits, and treats a missing record-keeping control (left null when
            // InitHistoryConfigContent threw) as unchanged.
            get { return IsChanged() || (currentAutoLayoutPageControl != null && currentAutoLayoutPageControl.IsPageChanaged); }
        }

        public override bool Chanaged()
        {
            return IsPageChanaged;
        }

        
        
        //记录UI原始值
        private bool _isOriginalJTokensInit = false;
        public bool IsOriginalJTokensInit
        {
            get
            {
                return _isOriginalJTokensInit;

            }
            set
            {
                _isOriginalJTokensInit = value;
            }
        }

        System.Windows.Window _parentWindow = null;

        public CommonUserControl()
        {
            InitializeComponent();
            // Builds the record-keeping section before Init, so it exists even if Init is never
            // called.
            InitHistoryConfigContent();
        }


        bool _bShowCodeRate = false;
        public void Init(CommonConfig config, System.Windows.Window window,bool showCodeRate)
        {
            try
            {
                _parentWindow = window;
                _configOriginal = config;

                _bShowCodeRate = showCodeRate;
                checkboxShowCodeRate.Visibility = _bShowCodeRate ? Visibility.Visible : Visibility.Collapsed;
                // The flag is cleared on the caller's object before copying, so baseline and copy
                // agree and IsChanged does not count a hidden option as changed.
                config.ShowRecognitionRate = _bShowCodeRate ? config.ShowRecognitionRate : false;

                // The view binds to the object Copy returns, and IsChanged compares that object
                // against _configOriginal.
                _config = config.Copy();
                this.DataContext = _config;
            }
            catch (Exception ex)
            {
                // Only the message is logged; if the copy fails, _config and DataContext keep
                // whatever they held before.
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("Init Common Config:{0}", ex.Message);
            }
            
        }

        public bool IsChanged()
        {
            // WeightRate and VolRate are not compared, because Save derives them from the unit
            // strings.
            if(
                (_configOriginal.OutSort != _config.OutSort) ||
                (_configOriginal.OutUploadStatus != _config.OutUploadStatus) ||
                (_configOriginal.ShowCutImage != _config.ShowCutImage) ||
                (_configOriginal.ShowRecognitionRate != _config.ShowRecognitionRate) ||
                (_configOriginal.IsToneEnable != _config.IsToneEnable) ||
                (_configOriginal.SuccessTone != _config.SuccessTone) ||
                (_configOriginal.FailedTone != _config.FailedTone)||
                (_configOriginal.WeightUnit != _config.WeightUnit)||
                (_configOriginal.VolUnit != _config.VolUnit)||
                (_configOriginal.ShowPackageInfo != _config.ShowPackageInfo)||
                (_configOriginal.AutoStart != _config.AutoStart)
               )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Run by the constructor. It must succeed before InitOriginalJTokens, Reload or RollBack
        /// are called, because those use currentAutoLayoutPageControl without a null check. The
        /// baseline for RollBack is taken here.
        /// </summary>
        public void InitHistoryConfigContent()
        {
            try
            {
                List<Func<string>> listKeys = new List<Func<string>>();
                List<Func<string, string>> listValues = new List<Func<string, string>>();

                var factory = SingleInstance<FactoryContext>.GetInstance().GetFactory((int)FactoryType.System);
                factory.GetConfigList( listKeys, listValues);

                currentAutoLayoutPageControl = new AutoLayoutPageControl(listKeys, listValues, false, false);
                currentAutoLayoutPageControl.Margin = new Thickness(0, 0, 0, 50);

                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = GridLength.Auto;
                #region Grid.Row="2"
                gridHistoryConfig.RowDefinitions.Add(rowDefinition);
                gridHistoryConfig.Children?.Add(currentAutoLayoutPageControl);
                #endregion
                currentAutoLayoutPageControl.InitOriginalJTokens();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }


        public void InitOriginalJTokens()
        {
            currentAutoLayoutPageControl.InitOriginalJTokens();
        }

        public void Reload()
        {
            currentAutoLayoutPageControl.Reload();
        }

        public bool Save()
        {
            try
            {
                SingleInstance<WindowsManger>.GetInstance().SendMsgToDebugInfo(DebugInfoTypeEnum.Operation, $"Save general settings.");

                // Rates come from the unit strings, e.g. WeightUnit "g" gives 1000 and VolUnit
                // "cm" gives 0.1.
                _config.WeightRate = GetWeightRate();
                _config.VolRate = GetVolRate();
                if (_config.Save())
                {
                    // Read before the copy-back, because afterwards the two units are always
                    // equal.
                    bool weightUnitIfChanged = _configOriginal.WeightUnit != _config.WeightUnit;

                    _configOriginal.ShowPackageInfo = _config.ShowPackageInfo;
                    _configOriginal.OutSort = _config.OutSort;
                   _configOriginal.OutUploadStatus = _config.OutUploadStatus;
                   _configOriginal.ShowCutImage = _config.ShowCutImage;
                   _configOriginal.ShowRecognitionRate = _config.ShowRecognitionRate;
                   _configOriginal.IsToneEnable = _config.IsToneEnable;
                   _configOriginal.SuccessTone = _config.SuccessTone;
                   _configOriginal.FailedTone = _config.FailedTone;
                   _configOriginal.WeightUnit = _config.WeightUnit;
                   _configOriginal.VolUnit = _config.VolUnit;

                    _configOriginal.WeightRate = _config.WeightRate;
                    _configOriginal.VolRate = _config.VolRate;
                   _configOriginal.AutoStart = _config.AutoStart;
                    if(weightUnitIfChanged)
                    {
                        // Weight output is refreshed only when the weight unit changed; a
                        // volume-unit change does not trigger it.
                        SingleInstance<OutputManger>.GetInstance().RefreshWeight();
                    }

                    //开机自启
                    AutoRunUtils autoRunHelper = new AutoRunUtils();
                    // The auto-run setting is reset on each successful save, using the path of the
                    // current process module.
                    string currPath = Process.GetCurrentProcess().MainModule.FileName;
                    autoRunHelper.ResetAutoRunStatus(_configOriginal.AutoStart, DefaultTaskName, currPath);

                    SingleInstance<WindowsManger>.GetInstance().UpdateMainPageView();

                    // The record keeping settings are sent as they are edited; this makes them the
                    // new baseline.
                    return currentAutoLayoutPageControl == null || currentAutoLayoutPageControl.Save();
                }
            }
            catch (Exception ex)
            {
               SingleInstance<Logger>.GetInstance().log.ErrorFormat("Save Common Config:{0}", ex.Message);
            }

            // Reached when _config.Save() returns false or anything throws; an exception before
            // the copy-back leaves the baseline as it was, so IsChanged stays true.
            return false;
        }

        public void RollBack()
        {
            // Re-running Init from the baseline binds a fresh copy, which drops unsaved edits and
            // applies the ShowRecognitionRate rule again.
            this.Init(_configOriginal, _parentWindow, _bShowCodeRate);
            // Restores the record-keeping control to the baseline taken in
            // InitHistoryConfigContent.
            currentAutoLayoutPageControl.Back();
        }

        /// <summary>
        /// "kg" gives 1 and "g" gives 1000; any other string, including a different case such as
        /// "KG", falls through to 1.
        /// </summary>
        private double GetWeightRate()
        {
            double rate = 1;
            if (_config.WeightUnit == "kg")
            {
                rate = 1;
            }
            else if (_config.WeightUnit == "g")
            {
                rate = 1000;
            }

            return rate;
        }

        /// <summary>
        /// "mm" gives 1 and "cm" gives 0.1; any other value, including null, gives 1.
        /// </summary>
        private double GetVolRate()
        {
            double rate = 1;
            if (_config.VolUnit == "mm")
            {
                rate = 1;
            }
            else if (_config.VolUnit == "cm")
            {
                rate = 0.1;
            }

            return rate;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The result is discarded, so this button shows no save tip; the container's save
            // button shows one.
            Save();
        }

        public void SetParent(Window win)
        {
            // Replaces the window that RollBack passes to Init.
            this._parentWindow = win;
        }
    }
}
