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
    }
}
