/*
 * Fills the camera lists with five pairs, each taking and returning a string: MainCameraConfig,
 * then SmartCameraConfig, SmartRunModel, SmartTriggerCfg and SmartCutImage. Both lists use this
 * order, so positions line up. The component and algorithm lists keep the base class's empty
 * behavior.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 智能相机工厂
    /// </summary>
    public class SmartCameraFactory : BaseFactory
    {
        public override void GetCameraConfigList(List<Func<string, string>> GetCameraConfigList, List<Func<string, string>> SetCameraConfigList)
        {
            GetCameraConfigList.Add(ComponentSDKManager.GetMainCameraConfig);
            GetCameraConfigList.Add(ComponentSDKManager.GetSmartCameraConfig);
            GetCameraConfigList.Add(ComponentSDKManager.GetSmartRunModel);
            GetCameraConfigList.Add(ComponentSDKManager.GetSmartTriggerCfg);
            GetCameraConfigList.Add(ComponentSDKManager.GetSmartCutImage);

            SetCameraConfigList.Add(ComponentSDKManager.SetMainCameraConfig);
            SetCameraConfigList.Add(ComponentSDKManager.SetSmartCameraConfig);
            SetCameraConfigList.Add(ComponentSDKManager.SetSmartRunModel);
            SetCameraConfigList.Add(ComponentSDKManager.SetSmartTriggerCfg);
            SetCameraConfigList.Add(ComponentSDKManager.SetSmartCutImage);
        }
    }
}
