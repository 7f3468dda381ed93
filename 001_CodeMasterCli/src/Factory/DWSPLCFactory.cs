/*
 * Appends five DWSPLC getters and their five setters to the caller's lists: PanoramaCfg,
 * WeightConfig, VolumeConfig, FusionTimeConfig and FusionMode. Both lists use the same order, so
 * one position names the same setting in each. Existing entries are kept, so a second call adds
 * everything again.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// DWSPLC组件工厂
    /// </summary>
    public class DWSPLCFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetDWSPLCPanoramaCfg);
            GetConfigList.Add(ComponentSDKManager.GetDWSPLCWeightConfig);
            GetConfigList.Add(ComponentSDKManager.GetDWSPLCVolumeConfig);
            GetConfigList.Add(ComponentSDKManager.GetDWSPLCFusionTimeConfig);
            GetConfigList.Add(ComponentSDKManager.GetDWSPLCFusionMode);

            SetConfigList.Add(ComponentSDKManager.SetDWSPLCPanoramaCfg);
            SetConfigList.Add(ComponentSDKManager.SetDWSPLCWeightConfig);
            SetConfigList.Add(ComponentSDKManager.SetDWSPLCVolumeConfig);
            SetConfigList.Add(ComponentSDKManager.SetDWSPLCFusionTimeConfig);
            SetConfigList.Add(ComponentSDKManager.SetDWSPLCFusionMode);
        }
    }
}
