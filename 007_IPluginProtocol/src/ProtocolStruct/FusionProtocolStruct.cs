/*
 * Data shapes passed between the fusion process and plugins: trigger details, bindable key/value
 * templates, plugin message envelopes, and the FusionResult aggregate that gathers per-camera
 * barcodes, weight, volume, panorama images, OCR and RGBD data for one package. The result classes
 * have helper methods that walk the nested code lists and keep only entries whose status is
 * exactly "OK" and whose trimmed value is non-empty, returning them as a list or as a
 * separator-joined string. Exceptions inside those helpers are logged through the shared logger,
 * and whatever was built before the failure is returned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PriteNex.Common;
using IPluginProtocol;

namespace ProtocolStruct
{
    public class TriggerInfo
    {
        public string TriggerCmd;        //触发指令
        public long   PackageId;         //包裹ID
        public long   Time;              //时间戳
        public string FusionGuid;        //融合GUID
        public string CarCode;		     //运单条码
        public string OtherInfo;         //其他信息
    }

    /// <summary>
    /// Key/value entry for data binding; each setter stores the value and then raises
    /// PropertyChanged with the property's name, even when the new value equals the old one. All
    /// four strings start empty rather than null.
    /// </summary>
    public class KeyValueTemple : ModelBase
    {
        private string _key     = "";
        private string _value   = "";
        private string _id      = "";
        private string _valueType = "";

        public string Key
        {
            set { this._key = value; this.RaisePropertyChanged("Key"); }
            get { return this._key; }
        }

        public string Value
        {
            set { this._value = value; this.RaisePropertyChanged("Value"); }
            get { return this._value; }
        }

        public string ID
        {
            set { this._id = value; this.RaisePropertyChanged("ID"); }
            get { return this._id; }
        }

        public string ValueType
        {
            set { this._valueType = value; this.RaisePropertyChanged("ValueType"); }
            get { return this._valueType; }
        }
    }


    /// <summary>
    /// Wrapper around a list of key/value templates; the list starts empty.
    /// </summary>
    public class KeyValueTempleManger
    {
        public List<KeyValueTemple> ListKeyValueTemple = new List<KeyValueTemple>();
    }

    /// <summary>
    /// Same shape as KeyValueTempleManger, with its list named for header entries.
    /// </summary>
    public class HeaderKeyValueTempleManger
    {
        public List<KeyValueTemple> ListHeaderKeyValueTemple = new List<KeyValueTemple>();
    }

    public class CTransparent
    {
        public string Body;
    }

    public class CSetSortPort
    {
        public string SortPort;
    }

    public class CGetSortPort
    {
        public FusionResult FusionResult;
        public string SortPort;
    }

    /// <summary>
    /// Pairs a full multi-camera barcode result set with a single status string.
    /// </summary>
    public class CCheckCode
    {
        public CodeResultsStruct CodeInfo;

        public string CodeStatus;
    }

    /// <summary>
    /// Carries a list of preview key/value pairs, each built with the nested CPreviewParam
    /// constructor; the list starts empty.
    /// </summary>
    public class CUpdatePreview
    {
        public List<CPreviewParam> PreviewArray = new List<CPreviewParam>();

        public CUpdatePreview()
        {
        }

        public class CPreviewParam
        {
            public string PreviewKey;

            public string PreviewValue;

            /// <summary>
            /// This is CPreviewParam's only constructor, so every pair is created with both its key
            /// and its value.
            /// </summary>
            public CPreviewParam(String key, String value)
            {
                this.PreviewKey = key;

                this.PreviewValue = value;
            }
        }
    }

     /// <summary>
     /// Message is typed as object, so it can hold any payload; MessageType is a separate string
     /// sent alongside it.
     /// </summary>
     public class CPluginMessage
    {
        public string MessageType;
        public object Message;
    }

    public class PluginCallbackMessage
    {
        public string PluginGuid;
        public CPluginMessage PluginMessage;
    }

    /// <summary>
    /// RealtimeInfoBody and MessageInfoBody have the same shape as PluginMessageBody: a plugin GUID
    /// plus a PluginMessage.
    /// </summary>
    public class RealtimeInfoBody
    {
        public string PluginGuid;
        public PluginMessage PluginMessage;
    }

    public class MessageInfoBody
    {
        public string PluginGuid;
        public PluginMessage PluginMessage;
    }

    /// <summary>
    /// Package summary that holds weight, dimensions, volume and date as strings, alongside the
    /// full FusionResult they may come from.
    /// </summary>
    public class CPackageInfo
    {
        public FusionResult FusionResult;
        public string CodeInfo;     //条码值
        public string WeightInfo;   //重量
        public string LengthInfo;   //长
        public string WidthInfo;    //宽
        public string HeightInfo;   //高
        public string VolumeInfo;   //体积
        public string DateInfo;     //时间
    }

    //单个条码
    public class ResultInfoBody
    {
        public string PluginGuid;           //插件Guid
        public string FormatString;         // 尺寸系数
        public string DateInfo;             // 时间
        public CPackageInfo PackageInfo;    // 包裹信息
    }

    /// <summary>
    /// Four integer points, (X1,Y1) through (X4,Y4), locating a barcode; PkgPositionStruct below
    /// uses the same layout for a package.
    /// </summary>
    public class CodePositionStruct
    {
        public int X1;
        public int Y1;
        public int X2;
        public int Y2;
        public int X3;
        public int Y3;
        public int X4;
        public int Y4;
    }

    public class PkgPositionStruct
    {
        public int X1;
        public int Y1;
        public int X2;
        public int Y2;
        public int X3;
        public int Y3;
        public int X4;
        public int Y4;
    }

    /// <summary>
    /// One decoded barcode. CodeValue and CodeStatus start empty rather than null, which the
    /// helpers rely on when they call Trim and compare the status with "OK"; a null CodeValue
    /// assigned later makes Trim throw there. The two position objects stay null until assigned.
    /// </summary>
    public class CodeResult
    {
        public string CodeValue = "";
        public string CodeStatus = "";
        public int Angle;
        public int BarType;
        public CodePositionStruct CodePosition;
        public PkgPositionStruct PackagePosition;
    }

    public class WaybillResult
    {
        public CodePositionStruct CodePosition;
    }

    /// <summary>
    /// OCR output. Both lists are null until assigned, and the helpers treat a null OcrResult as
    /// empty.
    /// </summary>
    public class OcrResultsStruct//识别结果
    {
        public IList<CodeResult> OcrResult;
        public IList<WaybillResult> WaybillResult;

        /// <summary>
        /// Collects the trimmed values of entries whose status equals "OK" (ordinal and
        /// case-sensitive) and whose trimmed value is non-empty, in list order; duplicates are
        /// kept.
        /// </summary>
        public IList<string> GetAllOcrList()
        {
            List<string> strCodeValues = new List<string>();

            try
            {
                if(this.OcrResult!=null)
                { 
                foreach (CodeResult codeResult in this.OcrResult)
                {
                    // A null CodeValue throws here; the catch logs it and the values gathered
                    // before that entry are returned.
                    String tempCodeValue = codeResult.CodeValue.Trim();
                        if ((String.Equals("OK", codeResult.CodeStatus)) &&
                          !String.IsNullOrEmpty(tempCodeValue))
                    {
                        strCodeValues.Add(tempCodeValue);
                    }
                }
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return strCodeValues;
        }

        /// <summary>
        /// Joins the same values GetAllOcrList accepts, separated by strSplit. Each value is
        /// appended with the separator after it, and the final separator is cut off afterwards:
        /// "A1" and "B2" with "," build "A1,B2," and end as "A1,B2".
        /// </summary>
        public string GetAllOcrString(string strSplit)
        {
            String stringValue = "";

            try
            {
                if(this.OcrResult!=null)
                {
                foreach (CodeResult codeResult in this.OcrResult)
                {
                    String tempCodeValue = codeResult.CodeValue.Trim();

                    if ((tempCodeValue != "") && (String.Equals("OK", codeResult.CodeStatus)))
                    {
                        stringValue += tempCodeValue;

                        stringValue += strSplit;
                    }
                }
                }
                // Skipped when nothing matched, or when strSplit is null or empty, because then no
                // trailing separator was appended.
                if (stringValue.Length > 0 && !string.IsNullOrEmpty(strSplit))
                {
                    // The separator was appended last, so its last occurrence starts exactly its
                    // own length from the end, and Remove drops only that trailing copy, even when
                    // a code contains the separator text.
                    stringValue = stringValue.Remove(stringValue.LastIndexOf(strSplit));
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return stringValue;
        }
    }

    /// <summary>
    /// Barcode results from one camera, with that camera's name and serial number plus image paths,
    /// sizes and types. The strings start empty; CodeResult is null until assigned.
    /// </summary>
    public class CodeResultsList
    {
        public IList<CodeResult> CodeResult;

        public string CodeImg = "";
        public int ImgType;
        public int ImgHeight;
        public int ImgWidth;

        public string CutoutImg = "";

        public string OverImg = "";       // 全景大图路径
        public int    OverImgType;   // 全景大图类型
        public int    OverImgHeight = 0;     // 全景大图高
        public int    OverImgWidth = 0;      // 全景大图宽

        public string SerialNumber = "";     //相机序列号
        public string CameraName = "";      //相机名称

        public string OriImgPath = "";       //未切图片本地路径
        public string CutImgPath = "";       //已切图片本地路径

        public string OriUploadPath = "";    //未切图片上传路径
        public string CutUploadPath = "";    //已切图片上传路径

        /// <summary>
        /// Same filtering as GetAllOcrList, applied to this one camera's CodeResult list.
        /// </summary>
        public IList<string> GetCodeList()
        {
            List<string> strCodeValues = new List<string>();

            try
            {
                if (this.CodeResult != null)
                {
                    foreach (CodeResult codeResult in this.CodeResult)
                    {
                        String tempCodeValue = codeResult.CodeValue.Trim();

                        if ((String.Equals("OK", codeResult.CodeStatus)) && !String.IsNullOrEmpty(tempCodeValue))
                        {
                            strCodeValues.Add(tempCodeValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return strCodeValues;
        }
    }

    /// <summary>
    /// Barcode results across cameras, one CodeResultsList each. The read helpers skip a null outer
    /// or inner list, while SetCodeValueStatus and GetCodeValueStatus walk the lists directly, so a
    /// null there throws into their catch blocks.
    /// </summary>
    public class CodeResultsStruct
    {
        public IList<CodeResultsList> CodeResults;

        /// <summary>
        /// Flattens the accepted codes camera by camera, in list order, so a code read by two
        /// cameras appears twice.
        /// </summary>
        public IList<string> GetAllCodeList()
        {
            List<string> strCodeValues = new List<string>();

            try
            {
                if (this.CodeResults != null)
                {
                    foreach (CodeResultsList codeList in CodeResults)
                    {
                        if (codeList.CodeResult != null)
                        {
                            foreach (CodeResult codeResult in codeList.CodeResult)
                            {
                                String tempCodeValue = codeResult.CodeValue.Trim();

                                if ((String.Equals("OK", codeResult.CodeStatus)) && !String.IsNullOrEmpty(tempCodeValue))
                                {
                                    strCodeValues.Add(tempCodeValue);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return strCodeValues;
        }

        /// <summary>
        /// Same walk and filter as GetAllCodeList, joined with strSplit; the trailing separator is
        /// removed the same way as in GetAllOcrString.
        /// </summary>
        public string GetAllCodeString(string strSplit)
        {
            String stringValue = "";

            try
            {
                if (this.CodeResults != null)
                {
                    foreach (CodeResultsList codeList in CodeResults)
                    {
                        if (codeList.CodeResult != null)
                        {
                            foreach (CodeResult codeResult in codeList.CodeResult)
                            {
                                String tempCodeValue = codeResult.CodeValue.Trim();

                                if ((tempCodeValue != "") && (String.Equals("OK", codeResult.CodeStatus)))
                                {
                                    stringValue += tempCodeValue;

                                    stringValue += strSplit;
                                }
                            }
                        }
                    }
                }
                if (stringValue.Length > 0 && !string.IsNullOrEmpty(strSplit))
                {
                    stringValue = stringValue.Remove(stringValue.LastIndexOf(strSplit));
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return stringValue;
        }

        /// <summary>
        /// Writes the camera's name once per accepted code, not once per camera: cameras C1 with
        /// two OK codes and C2 with one give "C1,C1,C2" for ",". Since it uses the same walk and
        /// filter, its entries line up position by position with GetAllCodeString(strSplit).
        /// </summary>
        public string GetAlCameraNameString(string strSplit)
        {
            String tempStringValue = "";

            try
            {
                if (this.CodeResults != null)
                {
                    foreach (CodeResultsList codeList in CodeResults)
                    {
                        if (codeList.CodeResult != null)
                        {
                            foreach (CodeResult codeResult in codeList.CodeResult)
                            {
                                String tempCodeValue = codeResult.CodeValue.Trim();

                                if ((tempCodeValue != "") && (String.Equals("OK", codeResult.CodeStatus)))
                                {
                                    // A null CameraName adds nothing, but the separator is still
                                    // appended, which keeps positions aligned with the code
                                    // string.
                                    tempStringValue += codeList.CameraName;

                                    tempStringValue += strSplit;
                                }
                            }
                        }
                    }
                }
                if (tempStringValue.Length > 0 && !string.IsNullOrEmpty(strSplit))
                {
                    tempStringValue = tempStringValue.Remove(tempStringValue.LastIndexOf(strSplit));
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return tempStringValue;
        }
        //增加结果分割信息
        public string GetAllCodeString(string codeBefore, string codeAfter, string codeSplit)
        {
            String stringValue = "";

            try
            {
                if (this.CodeResults != null)
                {
                    foreach (CodeResultsList codeList in CodeResults)
                    {
                        if (codeList.CodeResult != null)
                        {
                            foreach (CodeResult codeResult in codeList.CodeResult)
                            {
                                // This overload uses the value untrimmed, both in the output and
                                // in the emptiness test, so a whitespace-only value with status OK
                                // is included, and a null value does not throw here.
                                String tempCodeValue = codeResult.CodeValue;

                                if ((tempCodeValue != "") && (String.Equals("OK", codeResult.CodeStatus)))
                                {
                                    stringValue += codeBefore;
                                    stringValue += tempCodeValue;
                                    stringValue += codeAfter;
                                    stringValue += codeSplit;
                                }
                            }
                        }
                    }
                }
                if (stringValue.Length > 0 && !string.IsNullOrEmpty(codeSplit))
                {
                    stringValue = stringValue.Remove(stringValue.LastIndexOf(codeSplit));
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return stringValue;
        }

        /// <summary>
        /// Sets strStatus on every entry whose untrimmed value equals strCodeValue exactly, across
        /// all cameras, so duplicates all change. If a null list or value throws partway, the catch
        /// logs it and the entries already updated keep the new status.
        /// </summary>
        public void SetCodeValueStatus(string strCodeValue, string strStatus)
        {
            try
            {
                foreach (CodeResultsList codeList in CodeResults)
                {
                    foreach (CodeResult codeResult in codeList.CodeResult)
                    {
                        if (codeResult.CodeValue.Equals(strCodeValue))
                        {
                            codeResult.CodeStatus = strStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }
        }

        /// <summary>
        /// Returns the status of the first exact match in camera order. If nothing matches, or a
        /// null list or value throws first, it returns an empty string, so an empty result cannot
        /// tell a missing code from one whose status is empty.
        /// </summary>
        public string GetCodeValueStatus(string strCodeValue)
        {
            try
            {
                foreach (CodeResultsList codeList in CodeResults)
                {
                    foreach (CodeResult codeResult in codeList.CodeResult)
                    {
                        if (codeResult.CodeValue.Equals(strCodeValue))
                        {
                            return codeResult.CodeStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.GetInstance().log("PriteNexBase").Error(ex);
            }

            return "";
        }
    }

    /// <summary>
    /// Panorama image details for one camera; type, height and width start at fixed defaults
    /// (0x0190, 512, 704) rather than zero, unlike the matching fields in CodeResultsList.
    /// </summary>
    public class OverImageResult
    {
        public string OverImg       = "";       // 全景大图路径
        public int    OverImgType   = 0x0190;   // 全景大图类型
        public int    OverImgHeight = 512;      // 全景大图高
        public int    OverImgWidth  = 704;      // 全景大图宽

        public string CameraName = "";
        public string SerialNumber = "";

        public string PanoImgPath     = "";     // 全景大图本地路径
        public string UploadPath      = "";     // 全景大图上传路径
    }

    /// <summary>
    /// DataValid starts true and stays so unless something clears it.
    /// </summary>
    public class WeightResult
    {
        public float WeightValue = 0;
        public bool DataValid = true;
    }

    /// <summary>
    /// One 3D point; VolumeResult keeps separate lists of these for package points and depth
    /// points.
    /// </summary>
    public class PackageOutline
    {
        public double X;
        public double Y;
        public double Z;
    }

    /// <summary>
    /// A volume measurement with the camera and the colour and depth image details behind it.
    /// Numbers start at zero, strings empty, point lists empty and DataValid true.
    /// </summary>
    public class VolumeResult
    {
        public double Length     = 0;
        public double Width      = 0;
        public double Height     = 0;
        public double VolumeValue = 0;

        public string CameraName = "";
        public string CameraSerial = "";

        public int    ImageWidth = 0;
        public int    ImageHeight = 0;

        public int    RgbImageType = 0;
        public string RgbImage = "";
        public string RgbImagePath = "";         //彩色图本地路径
        public string RgbImageUploadPath = "";   //彩色图的上传路径

        public int    DepthImageType = 0;
        public string DepthImage = "";
        public string DepthImagePath = "";       //深度图本地路径
        public string DepthImageUploadPath = ""; //深度图的上传路径

        public List<PackageOutline> PackagePoint = new List<PackageOutline>();
        public List<PackageOutline> PackageDepthPoint = new List<PackageOutline>();

        public bool DataValid = true;
    }

    public class RGBPosition
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Measurements for one package, with its outline as integer points both in the colour image
    /// and in world coordinates; both lists start empty.
    /// </summary>
    public class RgbdResult
    {
        public double Length = 0;
        public double Width = 0;
        public double Height = 0;
        public double VolumeValue = 0;
        public int Overlop = 0;
        public int Classify = 0;
        public List<RGBPosition> PackageRgbPosition = new List<RGBPosition>();
        public List<RGBPosition> PackageRgbWorldPosition = new List<RGBPosition>();
    }

    /// <summary>
    /// One RGBD capture: camera and image details, overall Overlop and Classify values, and one
    /// RgbdResult per package in PackagesInfo.
    /// </summary>
    public class RgbdResults
    {
        public string CameraName = "";
        public string CameraSerial = "";

        public int ImageWidth = 0;
        public int ImageHeight = 0;

        public int RgbImageType = 0;
        public string RgbImage = "";
        public string RgbImagePath = "";
        public string RgbImageUploadPath = "";

        public int DepthImageType = 0;
        public string DepthImage = "";
        public string DepthImagePath = "";
        public string DepthImageUploadPath = "";

        public int Overlop = 0;
        public int Classify = 0;
        public string ClassifyStr = "";
        public string EdpMsg = "";
        public List<RgbdResult> PackagesInfo = new List<RgbdResult>();
    }

    public class FusionResultImage
    {
        public string CameraName = "";
        public string SerialNumber = "";
    }

   /// <summary>
   /// 对应结果文件FusionResult
   /// </summary>
    public class FusionResult
    {
        public int DataState = 0;                                   //数据状态（EFusionInfoState）
        public string FusionResultIndex = "";                       //插件结果文件名（FusionResult文件名，不含.xml）
        public bool OnePackage = false;                             //是否单件包裹
        public string FusionState = "";                             //融合状态（MissingImage）
        public CodeResultsStruct CodeInfo = new CodeResultsStruct();                   //多相机条码信息
        public WeightResult WeightInfo = new WeightResult();                  //重量信息
        public VolumeResult VolumeInfo = new VolumeResult();                  //体积信息
        public OverImageResult OverImageInfo = new OverImageResult();               //全景大图信息
        public OverImageResult RgbdOverImageInfo = new OverImageResult();           //RGBD全景大图信息
        public long FusionTime = 0;                                 //结果文件生成时间
        public long TriggerStartTime = 0;       // 单相机触发时间
        public CodeResultsStruct CameraFrameData = new CodeResultsStruct();
        public string CarCode = "";                                 //CarCode
        public string RFID = "";                                    //RFID
        public string OtherInfo = "";                               //OtherInfo
        public uint PackageId = 0;                                  //包裹ID 
        public string Sort = "";                                    //分拣口
        public PkgPositionStruct PackageWorldPosition;             //世界坐标
        public FusionResultImage FusionResultImage = new FusionResultImage();       // 图像信息  
        //ocr
        public CodeResultsStruct AllCodeInfo = new CodeResultsStruct();   //多相机条码信息，含非OK条码
        public OcrResultsStruct OcrInfo = new OcrResultsStruct();     //ocr识别结果
        public RgbdResults RgbdInfo = new RgbdResults();        //rgbd信息
    }
}
