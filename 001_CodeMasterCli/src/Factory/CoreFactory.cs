/*
 * Appends the CodeRepeatCfg getter and setter to the caller's lists, one entry each, and keeps
 * whatever the lists already hold.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 核心工厂
    /// </summary>
    public class CoreFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetCodeRepeatCfg);
            SetConfigList.Add(ComponentSDKManager.SetCodeRepeatCfg);
        }
    }
}
