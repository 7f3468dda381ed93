/*
 * Shapes for an enumerated camera list: EnumCameraModelResult wraps EnumCameraModelList, whose
 * entries carry the same five descriptors as AddCameraModel under PascalCase field names.
 */
using System.Collections.Generic;

namespace CodeMasterCli.Model.CameraConfig
{
    public class EnumCameraModel
    {
        public string CameraSerial;
        public string CameraName;
        public string CameraModel;
        public string CameraVersion;
        public string CameraType;
    }

    public class EnumCameraModelList
    {
        public List<EnumCameraModel> CameraList;
    }

    public class EnumCameraModelResult
    {
        public EnumCameraModelList result;
    }
}
