/*
 * Holds the image paths gathered for one fusion result: the result's index and data, plus one
 * detail entry per image, each with local, FTP and serial-number fields for the plain, Cut, Over
 * and Rgb variants.
 */
using ProtocolStruct;
using System.Collections.Generic;

namespace IPluginProtocol
{
    public class ImagePathInfo
    {
        public string FusionResultIndex;
        public FusionResult FusionResultInfo;
        public List<ImagePathInfoDetail> ImgList = new List<ImagePathInfoDetail>();
    }

    public class ImagePathInfoDetail
    {
        public string ImgPath;
        public string ImgFtpPath;
        public string ImgSerialNum;
        /// <summary>
        /// Defaults to -1 rather than 0 until a type is assigned.
        /// </summary>
        public int    ImgType = -1;

        public string CutImgPath;
        public string CutFtpImgPath;
        public string CutImgSerialNum;

        public string OverImgPath;
        public string OverFtpImgPath;
        public string OverImgSerialNum;

        public string RgbImgPath;
        public string RgbFtpImgPath;
        public string RgbImgSerialNum;
    }
}
