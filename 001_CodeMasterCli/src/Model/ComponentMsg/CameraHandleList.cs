using CodeMasterCli.Model.CameraConfig;
using System.Collections.Generic;

namespace CodeMasterCli.Model.ComponentMsg
{
    /// <summary>
    /// Body of the core's "SetRenderHandle": the camera type and, per camera, the window its preview
    /// is rendered into.
    /// </summary>
    public class CameraHandleList
    {
        public int cameraType;
        public List<CameraHandle> CameraList = new List<CameraHandle>();
    }
}
