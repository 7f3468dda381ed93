/*
 * Pairs a camera serial with its AlgorithmType descriptor.
 */
namespace CodeMasterCli.Model.CameraConfig.VolCamera
{
    public class VolAlgTypeModel
    {
        public string cameraSerial;
        public AlgorithmType algorithmType;
    }
}
