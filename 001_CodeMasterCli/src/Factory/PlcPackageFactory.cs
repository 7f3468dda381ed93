/*
 * Registers the ModuleEnableStatus and ProtocolParam accessors for component 43001, getters and
 * setters in the same order. The fully qualified name ties them to the class under
 * ComponentUtils.ComponentManager.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// PlcPackage工厂
    /// </summary>
    public class PlcPackageFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.GetModuleEnableStatus);
            GetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.GetProtocolParam);

            SetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.SetModuleEnableStatus);
            SetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.SetProtocolParam);
        }
    }
}
