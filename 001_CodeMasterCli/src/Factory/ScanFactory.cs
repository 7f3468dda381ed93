/*
 * Appends the ScanPanoramaCfg getter and setter to the caller's lists. Nothing else is overridden,
 * so the camera and algorithm lists stay as given.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 全景条码工厂
    /// </summary>
    public class ScanFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetScanPanoramaCfg);

            SetConfigList.Add(ComponentSDKManager.SetScanPanoramaCfg);
        }
    }
}
