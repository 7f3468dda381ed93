/*
 * Appends ten getters and ten setters for the image-saving settings. The order runs OriImgConfig,
 * CutImgConfig, OverImgConfig, RgbdOverImgConfig, DelImgConfig, WatermarkConfig, FtpConfig,
 * ImageQuality, TrainImageCfg, SaveImgDateType in both lists. So index 0 is OriImgConfig in each
 * and index 9 is SaveImgDateType. A new setting has to go at the same position in both lists to
 * keep getters and setters paired.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Factory
{
    /// <summary>
    /// 保存图片工厂
    /// </summary>
    public class SaveImageFactory : BaseFactory
    {
        public override void GetConfigList(List<Func<string>> GetConfigList, List<Func<string, string>> SetConfigList)
        {
            GetConfigList.Add(ComponentSDKManager.GetOriImgConfig);
            GetConfigList.Add(ComponentSDKManager.GetCutImgConfig);
            GetConfigList.Add(ComponentSDKManager.GetOverImgConfig);
            GetConfigList.Add(ComponentSDKManager.GetRgbdOverImgConfig);
            GetConfigList.Add(ComponentSDKManager.GetDelImgConfig);
            GetConfigList.Add(ComponentSDKManager.GetWatermarkConfig);
            GetConfigList.Add(ComponentSDKManager.GetFtpConfig);
            GetConfigList.Add(ComponentSDKManager.GetImageQuality);
            GetConfigList.Add(ComponentSDKManager.GetTrainImageCfg);
            GetConfigList.Add(ComponentSDKManager.GetSaveImgDateType);

            SetConfigList.Add(ComponentSDKManager.SetOriImgConfig);
            SetConfigList.Add(ComponentSDKManager.SetCutImgConfig);
            SetConfigList.Add(ComponentSDKManager.SetOverImgConfig);
            SetConfigList.Add(ComponentSDKManager.SetRgbdOverImgConfig);
            SetConfigList.Add(ComponentSDKManager.SetDelImgConfig);
            SetConfigList.Add(ComponentSDKManager.SetWatermarkConfig);
            SetConfigList.Add(ComponentSDKManager.SetFtpConfig);
            SetConfigList.Add(ComponentSDKManager.SetImageQuality);
            SetConfigList.Add(ComponentSDKManager.SetTrainImageCfg);
            SetConfigList.Add(ComponentSDKManager.SetSaveImgDateType);
        }
    }
}
