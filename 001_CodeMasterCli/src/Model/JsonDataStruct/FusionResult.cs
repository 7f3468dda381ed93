/*
 * Plain data classes for one result record: an index, a state, a processing time, images, barcode
 * results, weight and volume, plus message and saved-image records. All fields are public so they
 * can be filled one at a time. The nested parts of FusionResult start as fresh empty objects.
 */
using System;
using System.Collections.Generic;


namespace CodeMasterCli.Model.JsonDataStruct
{
    public class MessageInfo
    {
        public int Type = 0;
        public string Msg;
        public string ExMsg;
    }

    public class FusionMessage
    {
        public MessageInfo Message;
    }

    #region 融合结果
    public class FusionResult
    {
        public string FusionResultIndex = "";

        public string FusionState = "";

        /// <summary>
        /// 处理数据时间
        /// </summary>
        public long FusionTime = 0;

        /// <summary>
        /// These start as new objects, so a newly created result can be queried without null
        /// checks; for example, CodeInfo.GetAllCodeList returns an empty list.
        /// </summary>
        public FusionResultImage FusionResultImage = new FusionResultImage();
        public CodeResultsStruct CodeInfo = new CodeResultsStruct();
        public WeightResult WeightInfo = new WeightResult();
        public VolumeResult VolumeInfo = new VolumeResult();

        /// <summary>
        /// 数据状态： 0，数据完整（有效）；-1，数据不完整（无效）
        /// </summary>
        public int DataState = 0;

        public UInt32 PackageId = 0;
    }

    public class ImageListResult
    {
        public string ImgPath;
        public string ImgStatus;
        public string CutImgPath;
        public string CutImgStatus;
        public string OverImgPath;
        public string OverImgStatus;
    }

    public class SaveImageResult
    {
        public string FusionResultIndex;
        /// <summary>
        /// Left null by default, unlike the nested parts of FusionResult.
        /// </summary>
        public List<ImageListResult> ImgList;
    }
    #endregion

    #region 重量结果
    public class WeightResult
    {
        public double WeightValue = 0;
        public double RealWeightValue = 0;

        /// <summary>
        /// 数据采集及结果是否有效
        /// </summary>
        public bool DataValid = true;
    }
    #endregion

    #region 体积结果
    public class VolumeResult
    {
        public double Length = 0;
        public double Width = 0;
        public double Height = 0;
        public double VolumeValue = 0;
        /// <summary>
        /// WeightResult and VolumeResult both start with DataValid true and every number at 0.
        /// </summary>
        public bool DataValid = true;
    }
    #endregion
}
