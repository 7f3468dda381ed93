/*
 * Appends one getter and one setter, for PackageTrackPanoramaCfg, to the caller's lists. The
 * camera and algorithm hooks keep the base class's empty behavior.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 包裹能量追踪组件工厂
    /// </summary>
    public class PackageTrackFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetPackageTrackPanoramaCfg);

            SetConfigList.Add(ComponentSDKManager.SetPackageTrackPanoramaCfg);
        }
    }
}
