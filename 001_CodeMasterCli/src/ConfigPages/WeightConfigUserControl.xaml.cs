/*
 * Builds a WPF configuration page holding two AutoLayoutControl rows, one for serial settings and
 * one for weight settings. Each row gets a getter and setter delegate taken from
 * ComponentSDKManager. The constructor assigns the delegates before building the rows, because the
 * rows receive them. Exceptions are logged through the singleton Logger.
 */
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.ConfigPages
{
    public partial class WeightConfigUserControl : UserControl
    {
        /// <summary>
        /// Getter/setter pairs handed to AutoLayoutControl: each getter returns a config string,
        /// and each setter takes a string and returns a string.
        /// </summary>
        Func<string> GetSerialConfig;
        Func<string, string> SetSerialConfig;
        Func<string> GetWeightConfig;
        Func<string, string> SetWeightConfig;
        /// <summary>
        /// Grid row for the next created control; CreateAutoLayoutControl advances it, so the
        /// serial row gets 0 and the weight row gets 1.
        /// </summary>
        int rowIndex = 0;

        private bool _isPageChanaged = false;
        public bool IsPageChanaged
        {
            get
            {
                return _isPageChanaged;
            }
            set
            {
                _isPageChanaged = value;
            }
        }

        public WeightConfigUserControl()
        {
            InitializeComponent();
            // Must run before InitWeightConfigControl, otherwise the rows would be built with null
            // delegates.
            InitConfigFunc();
            InitWeightConfigControl();
        }

        public bool Save()
        {
            return false;
        }

        private bool InitConfigFunc()
        {
            try
            {
                InitGetConfigFunc();
                InitSetConfigFunc();
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.Message);
                return false;
            }
            return true;
        }

        private bool InitGetConfigFunc()
        {
            try
            {
                GetSerialConfig = ComponentSDKManager.GetSerialConfig;
                GetWeightConfig = ComponentSDKManager.GetWeightConfig;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.Message);
            }
            return false;
        }

        private bool InitSetConfigFunc()
        {
            try
            {
                SetSerialConfig = ComponentSDKManager.SetSerialConfig;
                SetWeightConfig = ComponentSDKManager.SetWeightConfig;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.Message);
            }
            return false;
        }

        private bool InitWeightConfigControl()
        {
            try
            {
                // Adding the serial row first puts it above the weight row.
                gridConfig.Children.Add(CreateAutoLayoutControl(GetSerialConfig, SetSerialConfig));
                gridConfig.Children.Add(CreateAutoLayoutControl(GetWeightConfig, SetWeightConfig));
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.Message);
            }
            return false;
        }
        /// <summary>
        /// Each call appends an Auto-height row definition and places the control in column 1 of
        /// the current rowIndex, so the row definitions and rowIndex advance together.
        /// </summary>
        private AutoLayoutControl CreateAutoLayoutControl(Func<string> GetConfig, Func<string, string> SetConfig)
        {
            RowDefinition rowItem = new RowDefinition();
            rowItem.Height = GridLength.Auto;
            gridConfig.RowDefinitions.Add(rowItem);

            AutoLayoutControl configCtrl = new AutoLayoutControl(GetConfig, SetConfig, false);
            configCtrl.SetValue(Grid.RowProperty, rowIndex);
            configCtrl.SetValue(Grid.ColumnProperty, 1);
            configCtrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            configCtrl.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            // Incremented only after the control is placed, so the next call targets the row it is
            // about to add.
            rowIndex++;
            return configCtrl;
        }
    }
}
