using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.PackageTrack;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.Pages.ConfigPages
{
    /// <summary>
    /// 包裹追踪配置页面 (component 45001): its parameters and the import of a calibration file.
    /// The component reports a finished import with message 9002, which refreshes the camera
    /// offsets on the main page.
    /// </summary>
    public class PackageTrackPageControl : UserControlBase
    {
        private readonly AutoLayoutPageControl _autoLayoutPageControl;

        public PackageTrackPageControl(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            StackPanel panel = new StackPanel();
            Button importButton = new Button() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 16), Padding = new Thickness(12, 4, 12, 4) };
            importButton.SetResourceReference(ContentProperty, "PackageTrackPageImport");
            importButton.Click += ImportButton_Click;
            panel.Children.Add(importButton);

            _autoLayoutPageControl = new AutoLayoutPageControl(GetConfigList, SetConfigList, false, false);
            // The baseline is taken now, so Back and the change check compare with the state when
            // the page was opened.
            _autoLayoutPageControl.InitOriginalJTokens();
            panel.Children.Add(_autoLayoutPageControl);
            Content = panel;
        }

        public override bool Chanaged()
        {
            return _autoLayoutPageControl.IsPageChanaged;
        }

        public bool SavePackageTrackConfig()
        {
            return _autoLayoutPageControl.Save();
        }

        public void BackPackageTrackConfig()
        {
            _autoLayoutPageControl.Back();
        }

        /// <summary>
        /// 导入标定文件: the component reads the chosen file itself.
        /// </summary>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                if (dialog.ShowDialog(Window.GetWindow(this)) != true)
                {
                    return;
                }
                FilePathModel filePath = new FilePathModel() { filePath = dialog.FileName };
                string recv = ComponentSDKManager.ImportCalibrationFile(JsonConvert.SerializeObject(filePath));
                ComponentRetInfo ret = string.IsNullOrEmpty(recv) ? null : JsonConvert.DeserializeObject<ComponentRetInfo>(recv);
                SingleInstance<CommonHelper>.GetInstance().ImportResultTip(ret != null && ret.IsValid());
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                SingleInstance<CommonHelper>.GetInstance().ImportResultTip(false);
            }
        }
    }
}
