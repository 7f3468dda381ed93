/*
 * Internal message holding three image-save flags.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    class ImageSaveEnableMsg
    {
        public bool SaveOriImgStatus;
        public bool SaveCutImgStatus;
        public bool SaveOverImgStatus;
    }
}
