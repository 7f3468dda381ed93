/*
 * Registers ModuleEnableStatus and ProtocolParam getters and setters in matching order. Unlike
 * PlcPackageFactory, it uses the unqualified ComponentSDKManager, resolved through the
 * CodeMasterCli.Utils import.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// PlcWeight工厂
    /// </summary>
    public class PlcWeightFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetModuleEnableStatus);
            GetConfigList.Add(ComponentSDKManager.GetProtocolParam);

            SetConfigList.Add(ComponentSDKManager.SetModuleEnableStatus);
            SetConfigList.Add(ComponentSDKManager.SetProtocolParam);
        }
    }
}
