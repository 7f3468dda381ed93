/*
 * Appends five Static getters and then the five matching setters: PanoramaCfg, WeightConfig,
 * VolumeConfig, FusionTimeConfig and FusionMinCodeNum. Both lists use the same order, so one index
 * names the same setting in each. Entries already in the lists are kept.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 静态工厂
    /// </summary>
    public class StaticFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetStaticPanoramaCfg);
            GetConfigList.Add(ComponentSDKManager.GetStaticWeightConfig);
            GetConfigList.Add(ComponentSDKManager.GetStaticVolumeConfig);
            GetConfigList.Add(ComponentSDKManager.GetStaticFusionTimeConfig);
            GetConfigList.Add(ComponentSDKManager.GetStaticFusionMinCodeNum);


            SetConfigList.Add(ComponentSDKManager.SetStaticPanoramaCfg);
            SetConfigList.Add(ComponentSDKManager.SetStaticWeightConfig);
            SetConfigList.Add(ComponentSDKManager.SetStaticVolumeConfig);
            SetConfigList.Add(ComponentSDKManager.SetStaticFusionTimeConfig);
            SetConfigList.Add(ComponentSDKManager.SetStaticFusionMinCodeNum);
        }
    }
}
