/*
 * Wraps a VolAlgTypeModel under a field named result.
 */
namespace CodeMasterCli.Model.CameraConfig.VolCamera
{
    public class VolAlgTypeResult
    {
        public VolAlgTypeModel result;
    }
}
