/*
 * Holds the per-camera offset list of a calibration configuration.
 */
using System.Collections.Generic;

namespace CodeMasterCli.Model.ComponentMsg.Calibration
{
    public class CalibrationConfig
    {
        public List<CameraOffset> cameraOffsetList;
    }
}
