/*
 * Fills a borderless version window with the software version string set at startup, the SDK and
 * algorithm versions from the three objects passed to the constructor, and the soft-encryption
 * version with its remaining validity. Each version row is collapsed when its text is empty, and
 * the soft-encryption panel appears only when both soft-encryption flags are set. Mouse handlers
 * provide dragging, hover highlighting and closing.
 */
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// VerionInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VerionInfoWindow : Window
    {
        /// <summary>
        /// A CMGetEncTime result equal to this value is shown as the permanent text instead of a
        /// day count.
        /// </summary>
        private const int _permanent = 9999;

        public VerionInfoWindow(SDKVersionIndustrial industrial, SDKVersionSmart smart, SDKVersionVolume volume)
        {
            InitializeComponent();

            Init(industrial, smart, volume);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="industrial"></param>
        /// <param name="smart"></param>
        /// <param name="volume"></param>
        private void Init(SDKVersionIndustrial industrial, SDKVersionSmart smart, SDKVersionVolume volume)
        {
            try
            {
                textSoftVertion.Text = WindowsManger.SoftVertion;

                // A null argument leaves that group's text and panel visibility untouched.
                if (industrial != null)
                {
                    textIndustrialSDK.Text = industrial.SDKVersion;
                    // Each text is set first and its panel is then collapsed when that text is
                    // null or empty, so a missing version takes no space.
                    ResetTextBlockVisibility(panelIndustrialSDK, industrial.SDKVersion);

                    textIndustrialBcr.Text = industrial.BcrAlgorithmVersion;
                    ResetTextBlockVisibility(panelIndustrialBcr, industrial.BcrAlgorithmVersion);

                    textIndustrialDcr.Text = industrial.DcrAlgorithmVersion;
                    ResetTextBlockVisibility(panelIndustrialDcr, industrial.DcrAlgorithmVersion);
                }

                if (smart != null)
                {
                    textSmartSDK.Text = smart.SDKVersion;
                    ResetTextBlockVisibility(panelSmartSDK, smart.SDKVersion);
                }

                if (volume != null)
                {
                    textVolumeSDK.Text = volume.SDKVersion;
                    ResetTextBlockVisibility(panelVolumeSDK, volume.SDKVersion);

                    textVolumeBinocular.Text = volume.BinocularAlgorithmVersion;
                    ResetTextBlockVisibility(panelVolumeBinocular, volume.BinocularAlgorithmVersion);

                    textVolumeLineLaser.Text = volume.LineLaserAlgorithmVersion;
                    ResetTextBlockVisibility(panelVolumeLineLaser, volume.LineLaserAlgorithmVersion);
                }

                // Both flags must be true; IsSoftEncrypt is the one set from the registry in
                // App.Run. Otherwise the whole soft-encryption panel is collapsed.
                if (WindowsManger.IsSoftEncrypt && WindowsManger.IsUseSoftEncrypt)
                {
                    textSoftEncrypt.Text = WindowsManger.SoftEncryptVersion;
                    textValidPeriod.Text = GetValidPeriod();
                }
                else
                {
                    panelSoftEncrypt.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, so the constructor still completes and the window
                // shows whatever fields were filled before it.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 获取有效期
        /// </summary>
        /// <returns></returns>
        private string GetValidPeriod()
        {
            int day = SoftDogDetectDllUtils.CMGetEncTime();

            if (day == _permanent)
            {
                return SingleInstance<LanguageResources>.GetInstance().GetResourceStr("versionEncryptPermanent");
            }
            else
            {
                // A result of 30 shows 30 followed by the localized day suffix.
                return day.ToString() + SingleInstance<LanguageResources>.GetInstance().GetResourceStr("versionEncryptDay");
            }
        }

        /// <summary>
        /// 窗体移动响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single press starts DragMove; presses counted as part of a double-click are
            // ignored.
            if (e.ClickCount == 1)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 鼠标进入响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is cast to Border, so this handler and the leave handler must be attached
            // to Border elements; enter sets a fixed highlight brush and leave resets it to
            // transparent.
            Border border = (Border)sender;
            border.Background = (Brush)new BrushConverter().ConvertFrom("#99454546");
        }

        /// <summary>
        /// 鼠标离开响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = (Border)sender;
            border.Background = Brushes.Transparent;
        }

        /// <summary>
        /// 按钮响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 重置文本元素可视状态
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="value"></param>
        private void ResetTextBlockVisibility(StackPanel panel,string value)
        {
            // Collapsed frees the row's layout space, unlike Hidden; the else branch sets Visible
            // explicitly, so the result depends only on the value passed.
            if (string.IsNullOrEmpty(value))
            {
                panel.Visibility = Visibility.Collapsed;
            }
            else
            {
                panel.Visibility = Visibility.Visible;
            }
        }
    }
}
