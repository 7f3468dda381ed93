namespace CodeMasterCli.Model.CameraConfig
{
    /// <summary>
    /// Pairs a camera's serial and name with an int preview handle.
    /// </summary>
    public class CameraHandle
    {
        public string cameraSerial;
        public string cameraName;
        public int previewHandle;
        /// <summary>
        /// The camera channel rendered, as in CameraInfo.channelNum; 1 unless a caller names one.
        /// </summary>
        public int channelNum = 1;

        public CameraHandle()
        {
        }

        public CameraHandle(string cameraSerial, int previewHandle, int channelNum)
        {
            this.cameraSerial = cameraSerial;
            this.previewHandle = previewHandle;
            this.channelNum = channelNum;
        }
    }
}
