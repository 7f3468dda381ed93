/*
 * Data shapes for a camera list: CameraModelResult wraps CameraModelList under result, which holds
 * CameraModel entries with identity, status text, a main-camera flag and width and height.
 */
using System.Collections.Generic;

namespace CodeMasterCli.Model.CameraConfig
{
    public class CameraModelList
    {
        public List<CameraModel> CameraList;
    }

    public class CameraModelResult
    {
        public CameraModelList result;
    }

    public class CameraModel
    {
        public string cameraSerial;
        public string cameraName;
        public string cameraModel;
        public string cameraVersion;
        public string cameraStatus;
        public bool mainCamera;
        public int CameraWidth;
        public int CameraHeight;
    }
}
