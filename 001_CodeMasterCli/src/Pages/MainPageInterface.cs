using CodeMasterCli.Model.JsonDataStruct;

namespace CodeMasterCli.Pages
{
    /// <summary>
    /// 主页面接口: what WindowsManger and MainWindow call on the main page in view. Each page
    /// registers itself with WindowsManger.SetCurrentMainPage.
    /// </summary>
    public interface MainPageInterface
    {
        void SetStartFusion(string strBody);
        void SetResultInfo(FusionResult fusionResult);
        void UpdateMainPageDisplay();
        void UpdateHistoryImage(string strBody);
        void SetWndHandle();
        int GetPreviewHandle();
        void SupplyCode();
        void UpdateCameraOffsetList();
        void UpdateCameraWidthHeight(string strCameraInfo);
        void UpdateGatewayVisible(bool flag);
        void SetImageHandle();
        void SwitchLanguage();
    }
}
