/*
 * Fills only the camera lists: PanoCameraConfig first, then PanoImgConfig, in both lists, so each
 * setter sits at the same index as its getter. The component and algorithm lists are left
 * untouched.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 全景相机工厂
    /// </summary>
    public class PanoCameraFactory : BaseFactory
    {
        public override void GetCameraConfigList(List<Func<string, string>> GetCameraConfigList, List<Func<string, string>> SetCameraConfigList)
        {
            GetCameraConfigList.Add(ComponentSDKManager.GetPanoCameraConfig);
            GetCameraConfigList.Add(ComponentSDKManager.GetPanoImgConfig);

            SetCameraConfigList.Add(ComponentSDKManager.SetPanoCameraConfig);
            SetCameraConfigList.Add(ComponentSDKManager.SetPanoImgConfig);
        }
    }
}
