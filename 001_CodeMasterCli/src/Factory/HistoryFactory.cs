/*
 * Registers the pair that reads and writes MaxSaveTime on component 20002 through
 * ComponentUtils.ComponentManager.ComponentSDKManager. It appends one getter and one setter.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 操作历史工厂
    /// </summary>
    public class HistoryFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.GetMaxSaveTime);

            SetConfigList.Add(ComponentUtils.ComponentManager.ComponentSDKManager.SetMaxSaveTime);
        }
    }
}
