using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows;
using CodeMasterCli.Model.CoreBusiness;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// Thin wrappers over the native component SDK. Each call is chosen by a component id plus a
    /// method name. The same name, such as GetPanoramaCfg, reaches a different component (30001,
    /// 30002, 30003, 30004 or 45001) depending on the id. Results are the SDK's JSON text, or
    /// string.Empty when the call fails or throws. Callers therefore cannot tell a failure from an
    /// empty reply.
    /// </summary>
    public class ComponentSDKManager
    {
        /// <summary>
        /// get max save num
        /// </summary>
        /// <returns></returns>
        public static string GetMaxSaveNum()
        {
            return GetConfig(20002, "GetMaxSaveNum");
        }

        /// <summary>
        /// set max save num
        /// </summary>
        /// <returns></returns>
        public static string SetMaxSaveNum(string strConfig)
        {
            return SetConfig(20002, "SetMaxSaveNum", strConfig);
        }

        /// <summary>
        /// get component list
        /// </summary>
        /// <returns></returns>
        public static string GetComponentList()
        {
            return GetAllCompInfo();
        }
        /// <summary>
        /// Gets the rule filter path.
        /// </summary>
        /// <returns></returns>
        public static string GetRuleFilterPath()
        {
            return GetConfig(20005, "GetRuleFilterPath");
        }
        /// <summary>
        /// get code repeat config
        /// </summary>
        /// <returns></returns>
        public static string GetCodeRepeatCfg()
        {
            return GetConfig(20005, "GetCodeRepeatCfg");
        }
        /// <summary>
        /// set code repeat config
        /// </summary>
        /// <returns></returns>
        public static string SetCodeRepeatCfg(string strConfig)
        {
            return SetConfig(20005, "SetCodeRepeatCfg", strConfig);
        }
        /// <summary>
        /// get code filter server config
        /// </summary>
        /// <returns></returns>
        public static string GetFilterServerCfg()
        {
            return GetConfig(20005, "GetFilterServerCfg");
        }

        /// <summary>
        /// set code filter server config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetFilterServerCfg(string strConfig)
        {
            return SetConfig(20005, "SetFilterServerCfg", strConfig);
        }

        /// <summary>
        /// get panorama scan config
        /// </summary>
        /// <returns></returns>
        public static string GetScanPanoramaCfg()
        {
            return GetConfig(30001, "GetPanoramaCfg");
        }

        /// <summary>
        /// set panorama scan config  
        /// </summary>
        /// <param name="strPanoramaConfig"></param>
        /// <returns></returns>
        public static string SetScanPanoramaCfg(string strPanoramaConfig)
        {
            return SetConfig(30001, "SetPanoramaCfg", strPanoramaConfig);
        }

        /// <summary>
        /// get panorama track config  
        /// </summary>
        /// <returns></returns>
        public static string GetPackageTrackPanoramaCfg()
        {
            return GetConfig(45001, "GetPanoramaCfg");
        }

        /// <summary>
        /// set panorama track config  
        /// </summary>
        /// <param name="strPanoramaConfig"></param>
        /// <returns></returns>
        public static string SetPackageTrackPanoramaCfg(string strPanoramaConfig)
        {
            return SetConfig(45001, "SetPanoramaCfg", strPanoramaConfig);
        }

        /// <summary>
        /// import Calibration picture Path
        /// </summary>
        /// <param name="strFilePathConfig"></param>
        /// <returns></returns>
        public static string ImportCalibrationFile(string strFilePathConfig)
        {
            // The import goes through the write path on component 45001. The file path JSON is the
            // input and the timeout is the default 1000 ms.
            return SetConfig(45001, "ImportCalibrationFile", strFilePathConfig);
        }

        /// <summary>
        /// get weight module config
        /// </summary>
        /// <returns></returns>
        public static string GetWeightModuleCfg()
        {
            return GetConfig(42001, "GetWeightModuleCfg");
        }

        /// <summary>
        /// set weight module config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetWeightModuleCfg(string strConfig)
        {
            return SetConfig(42001, "SetWeightModuleCfg", strConfig);
        }

        /// <summary>
        /// get serial config
        /// </summary>
        /// <returns></returns>
        public static string GetSerialConfig()
        {
            return GetConfig(42001, "GetSerialConfig");
        }

        /// <summary>
        /// set serial config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetSerialConfig(string strConfig)
        {
            return SetConfig(42001, "SetSerialConfig", strConfig);
        } 
        /// <summary>
        /// get weight config
        /// </summary>
        /// <returns></returns>
        public static string GetWeightConfig()
        {
            return GetConfig(42001, "GetWeightConfig");
        }

        /// <summary>
        /// set weight config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetWeightConfig(string strConfig)
        {
            return SetConfig(42001, "SetWeightConfig", strConfig);
        }

        /// <summary>
        /// Gets the range of the weight.
        /// </summary>
        /// <returns></returns>
        public static string GetWeightRange()
        {
            return GetConfig(42001, "GetWeightRange");
        }

        /// <summary>
        /// Sets the range of the weight.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetWeightRange(string strConfig)
        {
            return SetConfig(42001, "SetWeightRange", strConfig);
        }

        /// <summary>
        /// get fixed weight
        /// </summary>
        /// <returns></returns>
        public static string GetFixedWeight()
        {
            return GetConfig(42001, "GetFixedWeight");
        }

        /// <summary>
        /// set fixed weight
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetFixedWeight(string strConfig)
        {
            return SetConfig(42001, "SetFixedWeight", strConfig);
        }

        /// <summary>
        /// get vir config
        /// </summary>
        /// <returns></returns>
        public static string GetVirConfig()
        {
            return GetConfig(42001, "GetVirConfig");
        }

        /// <summary>
        /// set vir config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetVirConfig(string strConfig)
        {
            return SetConfig(42001, "SetVirConfig", strConfig);
        }

        /// <summary>
        /// get module enable status
        /// </summary>
        /// <returns></returns>
        public static string GetModuleEnableStatus()
        {
            return GetConfig(42002, "GetModuleEnableStatus");
        }

        /// <summary>
        /// set module enable status
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetModuleEnableStatus(string strConfig)
        {
            return SetConfig(42002, "SetModuleEnableStatus", strConfig);
        }
        /// <summary>
        /// get protocol param
        /// </summary>
        /// <returns></returns>
        public static string GetProtocolParam()
        {
            return GetConfig(42002, "GetProtocolParam");
        }

        /// <summary>
        /// set protocol param
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetProtocolParam(string strConfig)
        {
            return SetConfig(42002, "SetProtocolParam", strConfig);
        }
        /// <summary>
        /// get ori image config
        /// </summary>
        /// <returns></returns>
        public static string GetOriImgConfig()
        {
            return GetConfig(20003, "GetOriImgConfig");
        }

        /// <summary>
        /// set ori image config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetOriImgConfig(string strConfig)
        {
            return SetConfig(20003, "SetOriImgConfig", strConfig);
        }
        /// <summary>
        /// get cut image config
        /// </summary>
        /// <returns></returns>
        public static string GetCutImgConfig()
        {
            return GetConfig(20003, "GetCutImgConfig");
        }

        /// <summary>
        /// set cut image config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetCutImgConfig(string strConfig)
        {
            return SetConfig(20003, "SetCutImgConfig", strConfig);
        }
        /// <summary>
        /// get overlap image config
        /// </summary>
        /// <returns></returns>
        public static string GetOverImgConfig()
        {
            return GetConfig(20003, "GetOverImgConfig");
        }

        /// <summary>
        /// set overlap image config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetOverImgConfig(string strConfig)
        {
            return SetConfig(20003, "SetOverImgConfig", strConfig);
        }
        /// <summary>
        /// Gets the rgb d overlap image configuration.
        /// </summary>
        /// <returns></returns>
        public static string GetRgbdOverImgConfig()
        {
            return GetConfig(20003, "GetRgbdOverImgConfig");
        }
        /// <summary>
        /// Sets the rgb d overlap image configuration.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetRgbdOverImgConfig(string strConfig)
        {
            return SetConfig(20003, "SetRgbdOverImgConfig", strConfig);
        }
        /// <summary>
        /// get is path by time status
        /// </summary>
        /// <returns></returns>
        public static string GetPathbyTimeStatus()
        {
            return GetConfig(20003, "GetPathbyTimeStatus");
        }

        /// <summary>
        /// set is path by time status
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetPathbyTimeStatus(string strConfig)
        {
            return SetConfig(20003, "SetPathbyTimeStatus", strConfig);
        }

        /// <summary>
        /// get delete image config
        /// </summary>
        /// <returns></returns>
        public static string GetDelImgConfig()
        {
            return GetConfig(20003, "GetDelImgConfig");
        }

        /// <summary>
        /// set delete image config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetDelImgConfig(string strConfig)
        {
            return SetConfig(20003, "SetDelImgConfig", strConfig);
        }
        /// <summary>
        /// get watermark config
        /// </summary>
        /// <returns></returns>
        public static string GetWatermarkConfig()
        {
            return GetConfig(20003, "GetWatermarkConfig");
        }
        /// <summary>
        /// set watermark config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetWatermarkConfig(string strConfig)
        {
            return SetConfig(20003, "SetWatermarkConfig", strConfig);
        }

        /// <summary>
        /// get ftp config
        /// </summary>
        /// <returns></returns>
        public static string GetFtpConfig()
        {
            return GetConfig(20003, "GetFtpConfig");
        }

        /// <summary>
        /// set ftp config
        /// </summary>
        /// <returns></returns>
        public static string SetFtpConfig(string strConfig)
        {
            return SetConfig(20003, "SetFtpConfig", strConfig);
        }
        /// <summary>
        /// get picture Transmission Rate Config
        /// </summary>
        /// <returns></returns>
        public static string GetImageQuality()
        {
            return GetConfig(20003, "GetImageQuality");
        }
        /// <summary>
        /// set picture Transmission Rate Config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetImageQuality(string strConfig)
        {
            return SetConfig(20003, "SetImageQuality", strConfig);
        }

        /// <summary>
        /// get sample image config
        /// </summary>
        /// <returns></returns>
        public static string GetTrainImageCfg()
        {
            return GetConfig(20003, "GetTrainImageCfg");
        }

        /// <summary>
        /// set sample image config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetTrainImageCfg(string strConfig)
        {
            return SetConfig(20003, "SetTrainImageCfg", strConfig);
        }
        /// <summary>
        /// get whether save image config
        /// </summary>
        /// <returns></returns>
        public static string GetSaveImgDateType()
        {
            return GetConfig(20003, "GetSaveImgDateType");
        }
        /// <summary>
        /// set whether save image config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetSaveImgDateType(string strConfig)
        {
            return SetConfig(20003, "SetSaveImgDateType", strConfig);
        }

        #region Dynamic View
        /// <summary>
        /// Gets the dynamic panorama configuration.
        /// 动态组件-读取全景相机配置信息
        /// </summary>
        /// <returns></returns>
        public static string GetDynamicPanoramaCfg()
        {
            return GetConfig(30004, "GetPanoramaCfg");
        }

        /// <summary>
        /// Sets the dynamic panorama configuration.
        /// 动态组件-设置全景相机配置信息
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetDynamicPanoramaCfg(string strConfig)
        {
            return SetConfig(30004, "SetPanoramaCfg", strConfig);
        }

        /// <summary>
        /// Gets the dynamic weight configuration.
        /// 动态组件-读取重力模块配置信息
        /// </summary>
        /// <returns></returns>
        public static string GetDynamicWeightConfig()
        {
            return GetConfig(30004, "GetWeightConfig");
        }
        /// <summary>
        /// Sets the dynamic weight configuration.
        /// 动态组件-设置重力模块配置信息
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetDynamicWeightConfig(string strConfig)
        {
            return SetConfig(30004, "SetWeightConfig", strConfig);
        }

        /// <summary>
        /// Gets the dynamic volume configuration.
        /// 动态组件-读取体积相机配置信息
        /// </summary>
        /// <returns></returns>
        public static string GetDynamicVolumeConfig()
        {
            return GetConfig(30004, "GetVolumeConfig");
        }
        /// <summary>
        /// Sets the dynamic volume configuration.
        /// 动态组件-设置体积相机配置信息
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetDynamicVolumeConfig(string strConfig)
        {
            return SetConfig(30004, "SetVolumeConfig", strConfig);
        }

        /// <summary>
        /// Gets the dynamic fusion time range.
        /// 动态组件-获取融合时间
        /// </summary>
        /// <returns></returns>
        public static string GetDynamicFusionTimeRange()
        {
            // Fusion method names are not shared between components. 30004 uses GetFusionTimeRange
            // and GetMinCodeNum, 30002 uses GetFusionTimeConfig and GetMinCodeNumConfig, and 30003
            // uses GetFusionTimeCfg. Each name must match its own component id.
            return GetConfig(30004, "GetFusionTimeRange");
        }
        /// <summary>
        /// Sets the dynamic fusion time range.
        /// 动态组件-设置融合时间
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetDynamicFusionTimeRange(string strConfig)
        {
            return SetConfig(30004, "SetFusionTimeRange", strConfig);
        }

        /// <summary>
        /// Gets the dynamic fusion mode.
        /// 动态组件-获取融合方式
        /// </summary>
        /// <returns></returns>
        public static string GetDynamicFusionMode()
        {
            return GetConfig(30004, "GetFusionMode");
        }

        /// <summary>
        /// Sets the dynamic fusion mode.
        /// 动态组件-设置融合方式
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetDynamicFusionMode(string strConfig)
        {
            return SetConfig(30004, "SetFusionMode", strConfig);
        }

        /// <summary>
        /// Gets the dynamic minimum code number.
        /// 动态组件-获取最小融合条码个数
        /// </summary>
        /// <returns></returns>
        public static string GetDynamicMinCodeNum()
        {
            return GetConfig(30004, "GetMinCodeNum");
        }

        /// <summary>
        /// Sets the dynamic minimum code number.
        /// 动态组件-设置最小融合条码个数
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetDynamicMinCodeNum(string strConfig)
        {
            return SetConfig(30004, "SetMinCodeNum", strConfig);
        }

        /// <summary>
        /// Gets the code filter server configuration.
        /// </summary>
        /// <returns></returns>
        public static string GetCodeFilterServerConfig()
        {
            return GetConfig(30004, "GetCodeFilterServerConfig");
        }

        /// <summary>
        /// Sets the code filter server configuration.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetCodeFilterServerConfig(string strConfig)
        {
            return SetConfig(30004, "SetCodeFilterServerConfig", strConfig);
        }

        #endregion
        #region Static Weight View

        /// <summary>
        /// 静态重量组件-读取全景相机配置信息
        /// Gets the static panorama configuration.
        /// </summary>
        /// <returns></returns>
        public static string GetStaticPanoramaCfg()
        {
            return GetConfig(30002, "GetPanoramaCfg");
        }
        /// <summary>
        /// 静态重量组件-设置全景相机配置信息
        /// Sets the static panorama configuration.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetStaticPanoramaCfg(string strConfig)
        {
            return SetConfig(30002, "SetPanoramaCfg", strConfig);
        }
        /// <summary>
        /// 静态重量组件-读取重力模块配置信息
        /// Gets the static weight configuration.
        /// </summary>
        /// <returns></returns>
        public static string GetStaticWeightConfig()
        {
            return GetConfig(30002, "GetWeightConfig");
        }
        /// <summary>
        /// 静态重量组件-设置重力模块配置信息
        /// Sets the static weight configuration.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetStaticWeightConfig(string strConfig)
        {
            return SetConfig(30002, "SetWeightConfig", strConfig);
        }
        /// <summary>
        /// 静态重量组件-读取体积相机配置信息
        /// Gets the static volume configuration.
        /// </summary>
        /// <returns></returns>
        public static string GetStaticVolumeConfig()
        {
            return GetConfig(30002, "GetVolumeConfig");
        }
        /// <summary>
        /// 静态重量组件-设置体积相机配置信息
        /// Sets the static volume configuration.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetStaticVolumeConfig(string strConfig)
        {
            return SetConfig(30002, "SetVolumeConfig", strConfig);
        }

        /// <summary>
        /// 静态重量组件-获取单据融合时间
        /// Gets the static fusion time configuration.
        /// </summary>
        /// <returns></returns>
        public static string GetStaticFusionTimeConfig()
        {
            // This name differs from GetFusionTimeRange on 30004 and GetFusionTimeCfg on 30003,
            // although the purpose is alike.
            return GetConfig(30002, "GetFusionTimeConfig");
        }
        /// <summary>
        /// 静态重量组件-设置单据融合时间
        /// Sets the static fusion time configuration.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetStaticFusionTimeConfig(string strConfig)
        {
            return SetConfig(30002, "SetFusionTimeConfig", strConfig);
        }

        /// <summary>
        /// 静态重量组件-获取最小融合条码个数
        /// Gets the static fusion minimum code number.
        /// </summary>
        /// <returns></returns>
        public static string GetStaticFusionMinCodeNum()
        {
            // Component 30002 uses the Config-suffixed name; 30004 uses plain GetMinCodeNum.
            return GetConfig(30002, "GetMinCodeNumConfig");
        }
        /// <summary>
        /// 静态重量组件-设置最小融合条码个数
        /// Sets the static fusion minimum code number.
        /// </summary>
        /// <param name="strConfig">The string configuration.</param>
        /// <returns></returns>
        public static string SetStaticFusionMinCodeNum(string strConfig)
        {
            return SetConfig(30002, "SetMinCodeNumConfig", strConfig);
        }
        #endregion
        #region Dynamic Weight View

        /// <summary>
        /// 动态重量组件-读取全景相机配置信息
        /// </summary>
        /// <returns></returns>
        public static string GetDWSPLCPanoramaCfg()
        {
            return GetConfig(30003, "GetPanoramaCfg");
        }

        /// <summary>
        /// 动态重量组件-设置全景相机配置信息
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetDWSPLCPanoramaCfg(string strConfig)
        {
            return SetConfig(30003, "SetPanoramaCfg", strConfig);
        }

        /// <summary>
        /// 动态重量组件-读取重力模块配置信息
        /// </summary>
        /// <returns></returns>
        public static string GetDWSPLCWeightConfig()
        {
            return GetConfig(30003, "GetWeightConfig");
        }

        /// <summary>
        /// 动态重量组件-设置重力模块配置信息
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetDWSPLCWeightConfig(string strConfig)
        {
            return SetConfig(30003, "SetWeightConfig", strConfig);
        }

        /// <summary>
        /// 动态重量组件-读取体积相机配置信息
        /// </summary>
        /// <returns></returns>
        public static string GetDWSPLCVolumeConfig()
        {
            return GetConfig(30003, "GetVolumeConfig");
        }

        /// <summary>
        /// 动态重量组件-设置体积相机配置信息
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetDWSPLCVolumeConfig(string strConfig)
        {
            return SetConfig(30003, "SetVolumeConfig", strConfig);
        }

        /// <summary>
        /// 动态重量组件-获取单据融合时间
        /// </summary>
        /// <returns></returns>
        public static string GetDWSPLCFusionTimeConfig()
        {
            // Component 30003 spells this GetFusionTimeCfg, not GetFusionTimeConfig as on 30002.
            return GetConfig(30003, "GetFusionTimeCfg");
        }
        /// <summary>
        /// 动态重量组件-设置单据融合时间
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetDWSPLCFusionTimeConfig(string strConfig)
        {
            return SetConfig(30003, "SetFusionTimeCfg", strConfig);
        }

        /// <summary>
        /// 动态重量组件-获取融合方式
        /// </summary>
        /// <returns></returns>
        public static string GetDWSPLCFusionMode()
        {
            return GetConfig(30003, "GetFusionMode");
        }

        /// <summary>
        /// 动态重量组件-设置融合方式
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetDWSPLCFusionMode(string strConfig)
        {
            return SetConfig(30003, "SetFusionMode", strConfig);
        }
        #endregion
        #region Industry|Interpreter|Volume|Panoramic Camera 
        /// <summary>
        /// get main camera config
        /// </summary>
        /// <returns></returns>
        public static string GetMainCameraConfig(string cameraSerial)
        {
            // Camera reads pass the camera serial as the SDK input and wait up to 5000 ms. See
            // GetCameraConfig.
            return GetCameraConfig(40002, "GetMainCameraConfig", cameraSerial);
        }

        /// <summary>
        /// set main camera config
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetMainCameraConfig(string strConfig)
        {
            // Camera writes pass SetConfig, its arguments and a 5000 ms timeout to ShowWaitWindow.
            // The last argument is the wait text, which is read once when the type is initialised.
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 40002, "SetMainCameraConfig", strConfig, 5000, strSettinCameraMsg);
        }

        /// <summary>
        /// get smart camera config
        /// </summary>
        /// <returns></returns>
        public static string GetSmartCameraConfig(string cameraSerial)
        {
            // Same component as GetMainCameraConfig but a different SDK method name.
            return GetCameraConfig(40002, "GetCameraConfig", cameraSerial);
        }

        /// <summary>
        /// set smart camera config
        /// Kernel add shield execption，return result not run status，so App add show and close wait window
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetSmartCameraConfig(string strConfig)
        {
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 40002, "SetCameraConfig", strConfig, 5000, strSettinCameraMsg);
        }

        /// <summary>
        /// set main camera
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetMainCamera(string strConfig)
        {
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 40002, "SetMainCamera", strConfig, 5000, strSettinCameraMsg);
        }

        /// <summary>
        /// get smart run model
        /// </summary>
        /// <returns></returns>
        public static string GetSmartRunModel(string cameraSerial)
        {
            return GetCameraConfig(40002, "GetRunModel", cameraSerial);
        }

        /// <summary>
        /// set smart run model
        /// Kernel add shield execption，return result not run status，so App add show and close wait window
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetSmartRunModel(string strConfig)
        {
            // Uses the run-model wait text instead of the camera text. Each setter picks the
            // message for the setting it changes.
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 40002, "SetRunModel", strConfig, 5000, strSettingRunModelMsg);
        }

        /// <summary>
        /// get smart trigger
        /// </summary>
        /// <returns></returns>
        public static string GetSmartTriggerCfg(string cameraSerial)
        {
            return GetCameraConfig(40002, "GetTriggerCfg", cameraSerial);
        }

        /// <summary>
        /// set smart trigger
        /// Kernel add shield execption，return result not run status，so App add show and close wait window
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetSmartTriggerCfg(string strConfig)
        {
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 40002, "SetTriggerCfg", strConfig, 5000, strSettingTriggerMsg);
        }

        /// <summary>
        /// get smart cut image config
        /// </summary>
        /// <returns></returns>
        public static string GetSmartCutImage(string cameraSerial)
        {
            return GetCameraConfig(40002, "GetCutImage", cameraSerial);
        }

        /// <summary>
        /// SetSmartCutImage
        /// </summary>
        /// <returns></returns>
        public static string SetSmartCutImage(string strConfig)
        {
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 40002, "SetCutImage", strConfig, 5000, strSettingCutImageMsg);
        }

        /// <summary>
        /// get industry camera config
        /// </summary>
        /// <returns></returns>
        public static string GetIndustryCameraConfig(string cameraSerial)
        {
            return GetCameraConfig(40001, "GetCameraConfig", cameraSerial);
        }

        /// <summary>
        /// set industry camera config
        /// Kernel add shield execption，return result not run status，so App add show and close wait window
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetIndustryCameraConfig(string strConfig)
        {
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 40001, "SetCameraConfig", strConfig, 5000, strSettinCameraMsg);
        }

        /// <summary>
        /// get pano camera config
        /// </summary>
        /// <returns></returns>
        public static string GetPanoCameraConfig(string cameraSerial)
        {
            return GetCameraConfig(44001, "GetCameraConfig", cameraSerial);
        }

        /// <summary>
        /// set pano camera config
        /// Kernel add shield execption，return result not run status，so App add show and close wait window
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetPanoCameraConfig(string strConfig)
        {
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 44001, "SetCameraConfig", strConfig, 5000, strSettinCameraMsg);
        }
        /// <summary>
        /// get pano image config
        /// </summary>
        /// <returns></returns>
        public static string GetPanoImgConfig(string cameraSerial)
        {
            return GetCameraConfig(44001, "GetPanoImgConfig", cameraSerial);
        }
        /// <summary>
        /// set pano image config
        /// Kernel add shield execption，return result not run status，so App add show and close wait window
        /// </summary>
        /// <returns></returns>
        public static string SetPanoImgConfig(string strConfig)
        {
            return SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(SetConfig, 44001, "SetPanoImgConfig", strConfig, 5000, strSettingPanoImgMsg);
        }
        #endregion
        #region 相机属性设置
        /// <summary>
        /// 列举相机列表
        /// </summary>
        /// <param name="componentId"></param>
        /// <returns></returns>
        public static string EnumCameraList(int componentId)
        {
            // Enumeration sends no input and gets 5000 ms instead of the 1000 ms default.
            return GetConfig(componentId, "EnumCameraList", 5000);
        }

        /// <summary>
        /// 获取相机列表
        /// </summary>
        /// <param name="componentId"></param>
        /// <returns></returns>
        public static string GetCameraList(int componentId)
        {
            // The SDK is called only for ids in CameraComponentIdList. Any other id returns
            // string.Empty without a call. That list starts null in ConfigHelper and this check
            // sits outside any try, so the list must be assigned before the first call.
            if (SingleInstance<ConfigHelper>.GetInstance().CameraComponentIdList.Contains(componentId))
            {
                return GetConfig(componentId, "GetCameraList");
            }

            return string.Empty;
        }

        /// <summary>
        /// 添加相机
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string AddCamera(int componentId, string strConfig)
        {
            // Add, delete and render-handle calls use a 5000 ms timeout and no wait window. They
            // run directly on the caller's thread for up to that long.
            return SetConfig(componentId, "AddCamera", strConfig, 5000);
        }

        /// <summary>
        /// 删除相机
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string DelCamera(int componentId, string strConfig)
        {
            return SetConfig(componentId, "DelCamera", strConfig, 5000);
        }

        /// <summary>
        /// 绑定显示窗体
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetCameraRenderHandle(int componentId, string strConfig)
        {
            return SetConfig(componentId, "SetRenderHandle", strConfig, 5000);
        }

        #endregion

        #region 新加方法

        public static string GetIndustryCodeAlgorithmConfig(string cameraSerial)
        {
            return GetCameraConfig(40001, "GetCodeAlgorithmConfig", cameraSerial);
        }

        public static string SetIndustryCodeAlgorithmConfig(string strConfig)
        {
            // Writes with a 5000 ms timeout and no wait window, unlike SetIndustryCameraConfig on
            // the same component.
            return SetConfig(40001, "SetCodeAlgorithmConfig", strConfig, 5000);
        }

        public static string GetIndustryMaxSameCodeNum(string cameraSerial)
        {
            return GetConfig(40001, "GetMaxSameCodeNum", 5000);
        }

        public static string SetIndustryMaxSameCodeNum(string strConfig)
        {
            return SetConfig(40001, "SetMaxSameCodeNum", strConfig, 5000);
        }

        public static string GetIndustryCodeStableCount(string cameraSerial)
        {
            return GetConfig(40001, "GetCodeStableCount", 5000);
        }

        public static string SetIndustryCodeStableCount(string strConfig)
        {
            return SetConfig(40001, "SetCodeStableCount", strConfig, 5000);
        }

        public static string GetVolAlgType(string cameraSerial)
        {
            return GetCameraConfig(41001, "GetVolAlgType", cameraSerial);
        }
        public static string SetVolAlgType(string strConfig)
        {
            return SetConfig(41001, "SetVolAlgType", strConfig, 5000);
        }

        #endregion

        #region Serial Port

        /// <summary>
        /// get serial param
        /// </summary>
        /// <returns></returns>
        public static string GetSerialParam()
        {
            return GetConfig(45002, "GetSerialParam");
        }

        /// <summary>
        /// set serial param
        /// </summary>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        public static string SetSerialParam(string strConfig)
        {
            return SetConfig(45002, "SetSerialParam", strConfig);
        }

        #endregion
        #region 公共方法

        /// <summary>
        /// get config
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        private static string GetConfig(int componentId, string methodName, int timeOut = 1000)
        {
            // Read path with no input payload. On success it returns the decoded reply. On a
            // non-zero SDK code or an exception it logs and returns string.Empty. timeOut goes
            // straight to the SDK; it is 1000 ms unless the caller passes more.
            try
            {
                int nJsonLen = 0;
                // A one-byte array is passed with length 0. The SDK receives a non-null buffer but
                // is told there is no input.
                byte[] JsonInBuf = new byte[1];
                IntPtr pJSONOut = new IntPtr();
                // res is the SDK return code, and only 0 counts as success. On success pJSONOut
                // points at nJsonLen reply bytes, which are copied out straight away.
                int res = CMComponentSDKUtils.CMGetDstComponentInfo(componentId, methodName, JsonInBuf, 0, ref pJSONOut, ref nJsonLen, timeOut);
                if (res == 0)
                {
                    // Exactly nJsonLen bytes are copied and decoded as UTF-8. A length of 0 gives
                    // an empty string, the same value returned on failure.
                    byte[] bBuffer = new byte[nJsonLen];
                    Marshal.Copy(pJSONOut, bBuffer, 0, nJsonLen);
                    string result = Encoding.UTF8.GetString(bBuffer);
                    // Every successful read logs its full reply at Info level.
                    SingleInstance<Logger>.GetInstance().log.InfoFormat("[Method={0},ComponentId={1},Result={2}] Call CMGetDstComponentInfo Interface", methodName, componentId, result);
                    return result;
                }
                SingleInstance<Logger>.GetInstance().log.Error($"[Method={methodName},ComponentId={componentId},Result={res}] Call CMGetDstComponentInfo Interface Failed");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(string.Format("[Method={0},ComponentId={1}] Call CMGetDstComponentInfo Interface Error", methodName, componentId));
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Gest all component information
        /// </summary>
        /// <returns></returns>
        private static string GetAllCompInfo()
        {
            // Same copy-and-decode steps as GetConfig, but this SDK call takes neither a component
            // id nor a timeout.
            try
            {
                int nJsonLen = 0;
                var pJSONOut = new IntPtr();
                int res = CMComponentSDKUtils.CMComponentAllCompInfo(ref pJSONOut, ref nJsonLen);
                if (res == 0)
                {
                    byte[] bBuffer = new byte[nJsonLen];
                    Marshal.Copy(pJSONOut, bBuffer, 0, nJsonLen);
                    string result = Encoding.UTF8.GetString(bBuffer);
                    SingleInstance<Logger>.GetInstance().log.InfoFormat("[Result={0}] Call CMComponentAllCompInfo Interface", result);
                    return result;
                }
                SingleInstance<Logger>.GetInstance().log.Error($"[Result={res}] Call CMComponentAllCompInfo Interface Failed");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// get camera config by camera serial
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="methodName"></param>
        /// <param name="cameraSerial"></param>
        /// <returns></returns>
        private static string GetCameraConfig(int componentId, string methodName, string cameraSerial)
        {
            // Camera reads reuse the write path. The serial travels as the input payload, each
            // read shows in the debug window as an Operation, and the timeout is 5000 ms.
            return SetConfig(componentId, methodName, cameraSerial, 5000);
        }

        /// <summary>
        /// set config
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="methodName"></param>
        /// <param name="strConfig"></param>
        /// <returns></returns>
        private static string SetConfig(int componentId, string methodName, string strConfig, int timeOut = 1000)
        {
            // Write path. The operation is sent to the debug window before the SDK call, so it
            // shows even when the call fails. A successful reply is returned without being logged.
            // A failure logs the full strConfig.
            try
            {
                // Uses the numeric id when the component is not in DicComponentInfo.
                string componentName = GetComponentNameById(componentId);
                string content = string.Format("[componentName={0},method={1}]:{2}", componentName, methodName, strConfig);
                SingleInstance<WindowsManger>.GetInstance().SendMsgToDebugInfo(DebugInfoTypeEnum.Operation, content);

                int nJsonLen = 0;
                int InputBufferLen = 0;
                IntPtr pJSONOut = new IntPtr();
                byte[] JsonInBuf;
                // A null or empty config sends the same one-byte buffer with length 0 as
                // GetConfig.
                if (string.IsNullOrEmpty(strConfig))
                {
                    JsonInBuf = new byte[1];
                }
                else
                {
                    JsonInBuf = Encoding.UTF8.GetBytes(strConfig);
                    // The length passed is the UTF-8 byte count, not the character count. For
                    // example, "ä" is one character but two bytes.
                    InputBufferLen = JsonInBuf.Length;
                }

                int res = CMComponentSDKUtils.CMGetDstComponentInfo(componentId, methodName, JsonInBuf, InputBufferLen, ref pJSONOut, ref nJsonLen, timeOut);
                if (res == 0)
                {
                    byte[] bBuffer = new byte[nJsonLen];
                    Marshal.Copy(pJSONOut, bBuffer, 0, nJsonLen);
                    return Encoding.UTF8.GetString(bBuffer);
                }
                SingleInstance<Logger>.GetInstance().log.Error($" [Method={methodName},ComponentId={componentId},Result={res},Parameter={strConfig}] Call CMGetDstComponentInfo Interface Fail");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(string.Format("[Method={0},ComponentId={1},Parameter={2}] Call CMGetDstComponentInfo Interface Error", methodName, componentId, strConfig));
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// send close message to server
        /// use CMPostMessageToServer InterFace replace Websocket
        /// </summary>
        /// <returns></returns>
        public static string SendCloseMessageToServer()
        {
            try
            {
                // Sends 21001 with an empty payload. A failure is only logged; the method returns
                // string.Empty in every case.
                int res = CMComponentSDKUtils.CMPostMessageToServer(21001, string.Empty, 0);
                if (res != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.Error($"[Result={res}] Call CMPostMessageToServer Interface Failed");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error($"Call CMPostMessageToServer Interface Error");
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the component by identifier.
        /// </summary>
        /// <param name="componentId">The component identifier.</param>
        /// <returns></returns>
        private static string GetComponentNameById(int componentId)
        {
            try
            {
                // Linear scan of DicComponentInfo; the first entry whose key equals the id
                // supplies the name. An exception is logged and the id text is returned instead.
                foreach (var item in SingleInstance<WindowsManger>.GetInstance().DicComponentInfo)
                {
                    if (item.Key == componentId)
                    {
                        return item.Value.name;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            // An unknown id comes back as its decimal text, so 40002 becomes "40002".
            return componentId.ToString();
        }

        #endregion

        #region i18n

        /// <summary>
        /// These texts are read once, when the class is initialised, and reused for every later
        /// wait window. A language change after that does not update them. If reading any of them
        /// throws, the type initialiser fails and every member of this class throws
        /// TypeInitializationException.
        /// </summary>
        private static string strSettinCameraMsg = SingleInstance<LanguageResources>.GetInstance().GetResource("SettingCameraConfig").ToString();

        private static string strSettingRunModelMsg = SingleInstance<LanguageResources>.GetInstance().GetResource("SettingRunModelConfig").ToString();
        private static string strSettingTriggerMsg = SingleInstance<LanguageResources>.GetInstance().GetResource("SettingTriggerConfig").ToString();
        private static string strSettingCutImageMsg = SingleInstance<LanguageResources>.GetInstance().GetResource("SettingCutImageConfig").ToString();
        private static string strSettingPanoImgMsg = SingleInstance<LanguageResources>.GetInstance().GetResource("SettingPanoImgConfig").ToString();
        #endregion
    }
}
