/*
 * Holds a camera control model for data binding.
 */
using CodeMasterCli.Model.CameraConfig;

namespace CodeMasterCli.ViewModel
{
    public class CameraControlViewModel
    {
        public CameraControlModel CameraControl { get; set; }
    }
}
