/*
 * Holds the list of CameraHandle entries to render.
 */
using System.Collections.Generic;

namespace CodeMasterCli.Model.CameraConfig
{
    public class CameraRenderModel
    {
        public List<CameraHandle> CameraList;
    }
}
