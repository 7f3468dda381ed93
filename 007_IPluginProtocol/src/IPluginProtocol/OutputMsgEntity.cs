/*
 * Plain data shapes for one outgoing package message: an ID, a timestamp, the package ID, a list
 * of barcode values, and weight and volume parts, with dimensions in centimetres.
 */
using System.Collections.Generic;

namespace IPluginProtocol
{
    public class OutputMsgEntity
    {
        public string uuid;							// 雪花ID
        public string time;							// 消息时间戳
        public uint packageId;						// 包裹ID
        /// <summary>
        /// Starts empty rather than null, so codes can be added without creating the list first.
        /// </summary>
        public List<CodeInfo> codeList = new List<CodeInfo>();
        public WeightInfo weightInfo;
        public VolumeInfo volumeInfo;
    }

    public class CodeInfo
    {
        public string codeValue;					// 条码值
    }

    public class WeightInfo
    {
        public float weightValue;					// 重量
    }

    public class VolumeInfo
    {
        public double length;						// 长: cm
        public double width;						// 宽: cm
        public double height;						// 高: cm
        public double volumeValue;					// 体积: cm*cm*cm
    }
}
