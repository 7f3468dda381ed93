using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.ViewModel;

namespace CodeMasterCli.Pages
{
    /// <summary>
    /// 包裹追踪主页面 (solution previewModel "2"): the DWS live view, plus the calibration mode that
    /// survives a switch to the mini view and back through WindowsManger.IsCalibrationMode.
    /// </summary>
    public class PackageTrackMainPage : DWSMainPage
    {
        /// <summary>
        /// 是否处于标定模式
        /// </summary>
        public bool IsCalibrationMode { get; set; }

        public PackageTrackMainPage(MainPageViewModel viewModel, bool showWeight, bool showVolume, bool showCodeRate)
            : base(viewModel, showWeight, showVolume, showCodeRate)
        {
            IsCalibrationMode = WindowsManger.IsCalibrationMode;
        }
    }
}
