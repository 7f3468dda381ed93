/*
 * Plain data holder carrying five text descriptors of a camera to add.
 */
namespace CodeMasterCli.Model.CameraConfig
{
    public class AddCameraModel
    {
        public string cameraSerial;
        public string cameraName;
        public string cameraModel;
        public string cameraVersion;
        public string cameraType;
    }
}
