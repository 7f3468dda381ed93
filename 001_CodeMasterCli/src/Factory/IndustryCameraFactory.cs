/*
 * Fills only the camera and algorithm lists and leaves the component-level lists to the base
 * class's empty method. The camera lists get the IndustryCameraConfig pair. All getters here take
 * a string argument as well as returning one.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
namespace CodeMasterCli.Factory
{
    public class IndustryCameraFactory : BaseFactory
    {
        public override void GetCameraConfigList(List<Func<string, string>> GetCameraConfigList, List<Func<string, string>> SetCameraConfigList)
        {
            GetCameraConfigList.Add(ComponentSDKManager.GetIndustryCameraConfig);
            SetCameraConfigList.Add(ComponentSDKManager.SetIndustryCameraConfig);
        }

        /// <summary>
        /// Three algorithm pairs, CodeAlgorithmConfig, MaxSameCodeNum and CodeStableCount, are
        /// added in the same order to both lists.
        /// </summary>
        public override void GetAlgorithmConfigList(List<Func<string, string>> GetAlgorithmConfigList, List<Func<string, string>> SetAlgorithmConfigList)
        {
            GetAlgorithmConfigList.Add(ComponentSDKManager.GetIndustryCodeAlgorithmConfig);
            GetAlgorithmConfigList.Add(ComponentSDKManager.GetIndustryMaxSameCodeNum);
            GetAlgorithmConfigList.Add(ComponentSDKManager.GetIndustryCodeStableCount);

            SetAlgorithmConfigList.Add(ComponentSDKManager.SetIndustryCodeAlgorithmConfig);
            SetAlgorithmConfigList.Add(ComponentSDKManager.SetIndustryMaxSameCodeNum);
            SetAlgorithmConfigList.Add(ComponentSDKManager.SetIndustryCodeStableCount);
        }
    }
}
