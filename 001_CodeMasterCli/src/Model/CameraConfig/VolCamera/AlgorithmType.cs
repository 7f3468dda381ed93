/*
 * Describes one typed setting with value, type and values, all kept as strings.
 */
namespace CodeMasterCli.Model.CameraConfig.VolCamera
{
    public class AlgorithmType
    {
        public string value;
        public string type;
        public string values;
    }
}
