/*
 * Wraps a ResultInfo under a field named result.
 */
namespace CodeMasterCli.Model.ComponentMsg.Calibration
{
    public class CalibrationResult
    {
        public ResultInfo result;
    }
}
