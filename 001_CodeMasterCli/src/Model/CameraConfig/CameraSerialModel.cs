/*
 * Carries a single camera serial as its only field.
 */
namespace CodeMasterCli.Model.CameraConfig
{
    public class CameraSerialModel
    {
        public string cameraSerial;
    }
}
