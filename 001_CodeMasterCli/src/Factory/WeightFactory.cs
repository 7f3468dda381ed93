/*
 * Registers ComponentSDKManager's configuration accessors with the caller's two lists by
 * overriding BaseFactory.GetConfigList. Six getters are appended to the first list and six setters
 * to the second. Both lists use the same section order (module config, fixed weight, serial,
 * weight config, range, Vir config), so a getter and its setter sit at the same offset from where
 * appending began.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    public class WeightFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {  
            GetConfigList.Add(ComponentSDKManager.GetWeightModuleCfg);
            GetConfigList.Add(ComponentSDKManager.GetFixedWeight);
            GetConfigList.Add(ComponentSDKManager.GetSerialConfig);
            GetConfigList.Add(ComponentSDKManager.GetWeightConfig);
            GetConfigList.Add(ComponentSDKManager.GetWeightRange);
            GetConfigList.Add(ComponentSDKManager.GetVirConfig);

            SetConfigList.Add(ComponentSDKManager.SetWeightModuleCfg);
            SetConfigList.Add(ComponentSDKManager.SetFixedWeight);
            SetConfigList.Add(ComponentSDKManager.SetSerialConfig);
            SetConfigList.Add(ComponentSDKManager.SetWeightConfig);
            SetConfigList.Add(ComponentSDKManager.SetWeightRange);
            SetConfigList.Add(ComponentSDKManager.SetVirConfig);
        }
    }
}
