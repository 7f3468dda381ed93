using CodeMasterCli.UserControls;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CodeMasterCli.Pages.ConfigPages
{
    /// <summary>
    /// 组件参数配置页面: one AutoLayoutControl per get/set pair of a factory's list, stacked in list
    /// order. Save, Back, InitOriginalJTokens and Reload apply to every control; the page counts as
    /// changed when any control does.
    /// </summary>
    public class AutoLayoutPageControl : UserControlBase
    {
        private readonly List<AutoLayoutControl> _autoLayoutControls = new List<AutoLayoutControl>();
        private readonly StackPanel _panel = new StackPanel();

        /// <summary>
        /// Set by ConfigWindow once the baselines were taken on the first visit of the tab.
        /// </summary>
        public bool IsOriginalJTokensInit { get; set; }

        public bool IsPageChanaged
        {
            get
            {
                foreach (AutoLayoutControl control in _autoLayoutControls)
                {
                    if (control.IsContentChanaged)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Component config. isSaveImage marks the image saving component, whose controls show
        /// their first label in bold. A switch that changes which settings apply (module enable)
        /// rebuilds the whole page. enablePalletConfig needs nothing extra here: the pallet
        /// settings come in the component's own config list.
        /// </summary>
        public AutoLayoutPageControl(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList, bool enablePalletConfig, bool isSaveImage)
        {
            Content = _panel;
            for (int i = 0; i < GetConfigList.Count && i < SetConfigList.Count; i++)
            {
                Add(new AutoLayoutControl(GetConfigList[i], SetConfigList[i], Reload, isSaveImage));
            }
        }

        /// <summary>
        /// Config of one camera.
        /// </summary>
        public AutoLayoutPageControl(List<Func<string, string>> GetConfigList, List<Func<string, string>> SetConfigList, string cameraSerial, string cameraName)
        {
            Content = _panel;
            for (int i = 0; i < GetConfigList.Count && i < SetConfigList.Count; i++)
            {
                Add(new AutoLayoutControl(GetConfigList[i], SetConfigList[i], cameraSerial, cameraName));
            }
        }

        /// <summary>
        /// Config of one camera that can also be sent to all cameras (allCameraSerial).
        /// </summary>
        public AutoLayoutPageControl(List<Func<string, string>> GetConfigList, List<Func<string, string>> SetConfigList, string cameraSerial, string cameraName, string allCameraSerial)
        {
            Content = _panel;
            for (int i = 0; i < GetConfigList.Count && i < SetConfigList.Count; i++)
            {
                Add(new AutoLayoutControl(GetConfigList[i], SetConfigList[i], cameraSerial, cameraName, allCameraSerial));
            }
        }

        public override bool Chanaged()
        {
            return IsPageChanaged;
        }

        /// <summary>
        /// 保存: true only when every control saved.
        /// </summary>
        public bool Save()
        {
            bool isOk = true;
            foreach (AutoLayoutControl control in _autoLayoutControls)
            {
                isOk &= control.Save();
            }
            return isOk;
        }

        /// <summary>
        /// 放弃修改
        /// </summary>
        public void Back()
        {
            foreach (AutoLayoutControl control in _autoLayoutControls)
            {
                control.Back();
            }
        }

        /// <summary>
        /// 记录当前配置为原始值
        /// </summary>
        public void InitOriginalJTokens()
        {
            foreach (AutoLayoutControl control in _autoLayoutControls)
            {
                control.InitOriginalJToken();
            }
        }

        /// <summary>
        /// 重新读取配置并刷新
        /// </summary>
        public void Reload()
        {
            foreach (AutoLayoutControl control in _autoLayoutControls)
            {
                control.ReloadControls();
            }
        }

        private void Add(AutoLayoutControl control)
        {
            _autoLayoutControls.Add(control);
            _panel.Children.Add(control);
        }
    }
}
