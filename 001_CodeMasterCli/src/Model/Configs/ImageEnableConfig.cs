namespace CodeMasterCli.Model.Configs
{
    public class ImageEnableConfig
    {
        public bool saveOriImgStatus;
        public bool saveCutImgStatus;
        public bool saveOverImgStatus;
    }
}
