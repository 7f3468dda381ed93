using CodeMasterCli.ViewModel;

namespace CodeMasterCli.Pages
{
    /// <summary>
    /// 普通预览主页面 (solution previewModel "0"). It shows the same live view as the DWS page;
    /// weight, volume and read rate appear as the solution's flags say.
    /// </summary>
    public class NormalMainPage : DWSMainPage
    {
        public NormalMainPage(MainPageViewModel viewModel, bool showWeight, bool showVolume, bool showCodeRate)
            : base(viewModel, showWeight, showVolume, showCodeRate)
        {
        }
    }
}
