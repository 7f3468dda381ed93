/*
 * Pairs a camera name with a serial number, both empty by default.
 */
namespace CodeMasterCli.Model.JsonDataStruct
{
    public class FusionResultImage
    {
        public string CameraName = "";
        public string SerialNumber = "";
    }
}
