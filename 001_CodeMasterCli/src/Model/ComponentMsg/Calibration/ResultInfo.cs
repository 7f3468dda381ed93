/*
 * Holds the CalibrationConfig carried inside CalibrationResult.
 */
namespace CodeMasterCli.Model.ComponentMsg.Calibration
{
    public class ResultInfo
    {
        public CalibrationConfig CalibrationConfig;
    }

}
