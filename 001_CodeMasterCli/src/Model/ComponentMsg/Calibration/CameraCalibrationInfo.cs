/*
 * Calibration offset shapes. CameraCalibrationInfo flattens the X and Y value, min and max into
 * plain fields, while CameraOffset nests them as typed objects per camera serial. offsetR reuses
 * OffsetY, whose fields match OffsetX's.
 */
namespace CodeMasterCli.Model.ComponentMsg.Calibration
{
    public class CameraCalibrationInfo
    {
        public string cameraSerial;
        public string cameraName;

        public float offsetXValue;
        public float offsetXMin;
        public float offsetXMax;

        public float offsetYValue;
        public float offsetYMin;
        public float offsetYMax;
    }

    public class OffsetY
    {
        public float value;
        public string type;
        public float min;
        public float max;
    }

    public class OffsetX
    {
        public float value;
        public string type;
        public float min;
        public float max;
    }

    public class CameraOffset
    {
        public string cameraSerial;
        public OffsetX offsetX;
        public OffsetY offsetY;
        public OffsetY offsetR;
    }


}
