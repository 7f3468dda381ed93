/*
 * Registers the getter and setter for component 20008's DASServerClientParam. Each goes at the end
 * of the caller's list, so the two lists stay aligned entry by entry.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// DASClient组件工厂
    /// </summary>
    public class DASClientFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.GetDASServerClientParam);

            SetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.SetDASServerClientParam);
        }
    }
}
