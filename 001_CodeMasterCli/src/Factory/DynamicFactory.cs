/*
 * Appends seven getters and their seven setters: the Dynamic PanoramaCfg, WeightConfig,
 * VolumeConfig, FusionTimeRange, FusionMode and MinCodeNum, then CodeFilterServerConfig. Both
 * lists use the same order, so a setting sits at one index in each. A new setting has to go at
 * matching positions in both to keep that pairing.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 动程序组件工厂
    /// </summary>
    public class DynamicFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetDynamicPanoramaCfg);
            GetConfigList.Add(ComponentSDKManager.GetDynamicWeightConfig);
            GetConfigList.Add(ComponentSDKManager.GetDynamicVolumeConfig);
            GetConfigList.Add(ComponentSDKManager.GetDynamicFusionTimeRange);
            GetConfigList.Add(ComponentSDKManager.GetDynamicFusionMode);
            GetConfigList.Add(ComponentSDKManager.GetDynamicMinCodeNum);
            GetConfigList.Add(ComponentSDKManager.GetCodeFilterServerConfig);

            SetConfigList.Add(ComponentSDKManager.SetDynamicPanoramaCfg);
            SetConfigList.Add(ComponentSDKManager.SetDynamicWeightConfig);
            SetConfigList.Add(ComponentSDKManager.SetDynamicVolumeConfig);
            SetConfigList.Add(ComponentSDKManager.SetDynamicFusionTimeRange);
            SetConfigList.Add(ComponentSDKManager.SetDynamicFusionMode);
            SetConfigList.Add(ComponentSDKManager.SetDynamicMinCodeNum);
            SetConfigList.Add(ComponentSDKManager.SetCodeFilterServerConfig);
        }
    }
}
