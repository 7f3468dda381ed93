/*
 * Wraps a ResultCode under a field named result.
 */
namespace CodeMasterCli.Model.CameraConfig
{
    public class SetResult
    {
        public ResultCode result;
    }
}
