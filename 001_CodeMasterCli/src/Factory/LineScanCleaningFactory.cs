/*
 * Adds the SerialParam getter and setter to the caller's lists. The class is internal, so it can
 * be created only inside this assembly.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 线扫包裹清洗组件工厂
    /// </summary>
    internal class LineScanCleaningFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetSerialParam);
            SetConfigList.Add(ComponentSDKManager.SetSerialParam);
        }
    }
}
