/*
 * Camera listing shapes: CameraInfoList holds CameraInfo entries with identity, type, size and a
 * main-camera flag, and CameraTypeEnum names the integer type codes 0 to 2.
 */
using System.Collections.Generic;

namespace CodeMasterCli.Model.ComponentMsg
{
    public class CameraInfoList
    {
        public List<CameraInfo> CameraList { get; set; }
    }

    public class CameraInfo
    {
        public string cameraSerial { get; set; }//相机id
        public string cameraName { get; set; }//相机名称
        public string cameraVersion { get; set; }//相机版本
        public string cameraModel { get; set; }//相机型号
        public string cameraStatus { get; set; }//相机状态
        public string cameraType { get; set; }//相机类型
        public int cameraWidth { get; set; }//相机宽度
        public int cameraHeight { get; set; }//相机高度
        public bool mainCamera { get; set; }//是否主相机
        /// <summary>
        /// A public field, unlike the properties above, starting at 1 for every new instance.
        /// </summary>
        public int channelNum = 1;
    }

    /// <summary>
    /// Plain int constants rather than a C# enum, so nothing restricts which integers are stored
    /// where they are used.
    /// </summary>
    public class CameraTypeEnum
    {
        /// <summary>
        /// 条码相机
        /// </summary>
        public const int CameraCode = 0;
        /// <summary>
        /// 全景相机
        /// </summary>
        public const int CameraPano = 1;
        /// <summary>
        /// 体积测量相机
        /// </summary>
        public const int CameraVol = 2;
    }
}
