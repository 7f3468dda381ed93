/*
 * Data shapes and integer code tables shared by the message dispatcher and the UI.
 * ComponentMsgTypeEnum and ModuleIdEnum are classes of int constants rather than enums, so they
 * compare directly with the raw ints the SDK delivers, as in HandleMsgInfo's switch and its SrcId
 * checks. The other classes hold component lists, return codes, barcode results, log entries and
 * solution configurations, with no behaviour apart from ComponentRetInfo.IsValid.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    using System;
    using System.Collections.Generic;
  

    /// <summary>
    /// /组件信息
    /// </summary>
    public class ComponentInfoList
    {
        /// <summary>
        /// Null until assigned; nothing here creates the list.
        /// </summary>
        public List<ComponentInfo> ComponentList { get; set; }
    }

    public class ComponentInfo
    {
        /// <summary>
        /// Lower-case members, unlike the other classes; they are kept as they stand.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
        public bool enable { get; set; }
        public bool needStart { get; set; }
    }

    /// <summary>
    /// Constants rather than an enum, so any int from the SDK can be compared without a cast, and
    /// values that no constant names stay ordinary ints. Being const, they can serve as switch case
    /// labels.
    /// </summary>
    public class ComponentMsgTypeEnum
    {
        public const int LogRealTime = 1101;

        public const int WeightInfo = 5008;

        public const int VolumeInfo = 5009;

        public const int FusionResult = 5505;

        public const int SupplyCode = 6005;

        public const int CameraStatus = 8001;

        public const int WeightModuleStatus = 8002;

        public const int UploadStatus = 5011;

        /// <summary>
        /// Same value as ConfigWindowClose below.
        /// </summary>
        public const int CloseModuleConfig = 21001;

        public const int ImageSaveStatus = 9001;

        public const int HistoryExportResult = 5012;

        public const int IndustrialSDKVersion = 2101;

        public const int SmartSDKVersion = 2102;

        public const int VolumeSDKVersion = 2103;

        public const int SaveImageResult = 5007;

        public const int GatewayPluginStatus = 7001;

        public const int ImportCalibrationFileSuc = 9002;

        /// <summary>
        /// These two values and the 1010, 20002 and 20003 codes have no case in HandleMsgInfo, so
        /// they fall to its default branch.
        /// </summary>
        public const int SetImageRender = 10003;

        public const int SetEnlargeImageRender = 10004;

        public const int ProcessCmd = 6003;

        public const int ComponentStarted = 1007;

        public const int ComponentRegistChanged = 1008;

        public const int DWSComponentRegistChanged = 1010;

        /// <summary>
        /// Shares 20002 with TopMostChange below.
        /// </summary>
        public const int SoftTopMostStatus = 20002;

        public const int SwitchLanguageInfo = 20003;

        public const int SoftAuthorizationInfo = 1009;


        /// <summary>
        /// Two constants here duplicate earlier values, 20002 and 21001, so one switch cannot use
        /// both names of a pair as case labels without a duplicate-label compile error.
        /// </summary>
        public const int ShowComponent = 1006;
        public const int CloseComponent = 1004;
        public const int TopMostChange = 20002;
        public const int ConfigWindowClose = 21001;   //配置窗体关闭推出进程
    }


    /// <summary>
    /// Wraps a reply whose only checked content is a numeric error code.
    /// </summary>
    public class ComponentRetInfo
    {
        public ResultInfo result;

        public bool IsValid()
        {
            // False when result is null or errorCode is anything but 0; for example errorCode 5
            // gives false and errorCode 0 gives true.
            return (result != null) && (result.errorCode == 0);
        }
    }

    public class ResultInfo
    {
        /// <summary>
        /// long rather than int, so codes beyond the int range still fit.
        /// </summary>
        public long errorCode;
    }

        //模块ID
        public class ModuleIdEnum
        {
            //UI组件
            public const int ModuleUI = 10001;

            //核心组件
            public const int ModuleCore = 20005;

            //历史组件
            public const int ModuleHistory = 20002;

            //图片保存组件
            public const int ModuleSaveImage = 20003;

            //数据协议网关ID
            public const int ModuleGateway = 10003;

            //DAS服务对接组件
            public const int ModuleDASServerClient = 20008;

            //扫码融合算法
            public const int ModuleScanFusion = 30001;

            //静态条码计量融合算法
            public const int ModuleStaticFusion = 30002;

            //动态重量内容融合算法（PLC控制）
            public const int ModulePLCFusion = 30003;

            //动态内容融合算法（集成条码、重量、体积、图片一体）
            public const int ModuleDynamicFusion = 30004;

            //工业相机组件
            public const int ModuleIndustrialCamera = 40001;

            //智能相机组件
            public const int ModuleSmartCamera = 40002;

            //体积相机组件
            public const int ModuleVolMeasureCamera = 41001;

            //重量组件
            public const int ModuleWeight = 42001;

            //重量模块PLC组件
            public const int ModuleWeightPLC = 42002;

            //件控模块PLC组件
            public const int ModulePackagePLC = 43001;

            //部标PLC组件
            public const int ModuleHIKPackagePLC = 43002;

            //全景识别工业相机组件
            public const int ModulePanoramicIndustrialCamera = 44001;

            //全景识别NVR相机组件
            public const int ModulePanoramicNVRCamera = 44002;
            //线扫清洗模块组件
            public const int ModuleLineScanCleaning = 45002;
            //件程追踪
            public const int ModulePackageTrack = 45001;
        }

        /// <summary>
        /// Top level of a barcode result: one CodeResultList per image.
        /// </summary>
        public class CodeInfo
        {
            /// <summary>
            /// 条码结果集
            /// </summary>
            public IList<CodeResultList> CodeResults { get; set; }
        }

        /// <summary>
        /// Pairs the decoded barcodes from one image with the full image and a cropped image, each
        /// carrying its own format and size values.
        /// </summary>
        public class CodeResultList
        {
            /// <summary>
            /// 条码结果集
            /// </summary>
            public IList<CodeResult> CodeResult { get; set; }

            /// <summary>
            /// 整图
            /// </summary>
            public string CodeImg { get; set; }

            /// <summary>
            /// 整图-图片格式
            /// </summary>
            public int ImgType { get; set; }

            /// <summary>
            /// 整图-高
            /// </summary>
            public int ImgHeight { get; set; }

            /// <summary>
            /// 整图-宽
            /// </summary>
            public int ImgWidth { get; set; }

            /// <summary>
            /// 条码截图
            /// </summary>
            public string CutImg { get; set; }

            /// <summary>
            /// 条码截图-图片格式
            /// </summary>
            public int CutImgType { get; set; }

            /// <summary>
            /// 条码截图-高
            /// </summary>
            public int CutImgHeight { get; set; }

            /// <summary>
            /// 条码截图-宽
            /// </summary>
            public int CutImgWidth { get; set; }

            /// <summary>
            /// 相机名字
            /// </summary>
            public string CameraName { get; set; }

            /// <summary>
            /// 相机序列号
            /// </summary>
            public string SerialNumber { get; set; }
            /// <summary>
            /// 关联码垛
            /// </summary>
            public int PackageId { get; set; }
        }

        /// <summary>
        /// One decoded barcode with its angle, position, value and status text.
        /// </summary>
        public class CodeResult
        {
            /// <summary>
            /// 角度
            /// </summary>
            public int Angle { get; set; }

            /// <summary>
            /// 条码位置
            /// </summary>
            public CodePosition CodePosition { get; set; }

            /// <summary>
            /// 条码值
            /// </summary>
            public string CodeValue { get; set; }

            /// <summary>
            /// 条码状态
            /// </summary>
            public string CodeStatus { get; set; }
        }

     

        /// <summary>
        /// Four coordinate pairs, X1 with Y1 through X4 with Y4, stored as separate ints.
        /// </summary>
        public class CodePosition
        {
            public int X1 { get; set; }

            public int X2 { get; set; }

            public int X3 { get; set; }

            public int X4 { get; set; }

            public int Y1 { get; set; }

            public int Y2 { get; set; }

            public int Y3 { get; set; }

            public int Y4 { get; set; }
        }

        /// <summary>
        /// Full-image data alone, with the same size and camera fields as CodeResultList but no
        /// barcodes.
        /// </summary>
        public class OverImageInfo
        {
            /// <summary>
            /// 整图
            /// </summary>
            public string OverImg { get; set; }

            /// <summary>
            /// 整图-图片格式
            /// </summary>
            public int OverImgType { get; set; }

            /// <summary>
            /// 整图-高
            /// </summary>
            public int OverImgHeight { get; set; }

            /// <summary>
            /// 整图-宽
            /// </summary>
            public int OverImgWidth { get; set; }

            /// <summary>
            /// 相机名字
            /// </summary>
            public string CameraName { get; set; }

            /// <summary>
            /// 相机序列号
            /// </summary>
            public string SerialNumber { get; set; }

        }
       
    /// <summary>
    /// 条码坐标
    /// </summary>
    public class PackagePoint
    {
        #region 属性
        /// <summary>
        /// X坐标
        /// </summary>
        public int X { get;  set; }

        /// <summary>
        /// Y坐标
        /// </summary>
        public int Y { get;  set; }

        /// <summary>
        /// Z坐标
        /// </summary>
        public int Z { get;  set; }
        #endregion
    }
    /// <summary>
    /// Type and MsgCode are plain ints with no constants defined here.
    /// </summary>
    public class LogInfo
        {

            /// <summary>
            /// 返回信息
            /// </summary>
            public string Msg { get; set; }

            /// <summary>
            /// 返回信息
            /// </summary>
            public int MsgCode { get; set; }

            /// <summary>
            /// 类型
            /// </summary>
            public int Type { get; set; }

            /// <summary>
            /// 异常信息
            /// </summary>
            public string ExMsg { get; set; }

        }

    /// <summary>
    /// Wrapper whose single field holds the solution configuration.
    /// </summary>
    public class SolutionInfos
    {
        public SolutionConfig SolutionConfig;
    }



    public class SolutionConfig
    {
        /// <summary>
        /// Public field beside a property list; it names a solution that SolutionList may or may
        /// not contain, and nothing here checks that.
        /// </summary>
        public string currentSolName;
        public List<Solution> SolutionList { get; set; }
    }

    /// <summary>
    /// Display switches for one solution plus the components it uses.
    /// </summary>
    public class Solution
    {

        public string name { get; set; }
        public string description { get; set; }
        public string fusionStyle { get; set; }
        public string previewModel { get; set; }
        public bool showCode { get; set; }
        public bool showWeight { get; set; }
        public bool showVolume { get; set; }
        public bool showCodeRate { get; set; }
        /// <summary>
        /// A public field, not a property, and null until assigned.
        /// </summary>
        public List<Component> components;
    }

    public class Component
    {
        /// <summary>
        /// A component is represented only by this string.
        /// </summary>
        public string value { get; set; }
    }

}
