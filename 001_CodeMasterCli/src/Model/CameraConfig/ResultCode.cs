/*
 * Holds a numeric error code as a 64-bit long.
 */
namespace CodeMasterCli.Model.CameraConfig
{
    public class ResultCode
    {
        public long errorCode;
    }
}
