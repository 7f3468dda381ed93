namespace PriteNexServerWPF.Utils
{
    /// <summary>
    /// JSON body for an upload status message; field names become the JSON keys.
    /// </summary>
    public class UploadStatusMsg
    {
        /// <summary>
        /// 融合结果流水号
        /// </summary>
        public string FusionResultIndex;

        /// <summary>
        /// 上传状态，1:上传失败，2:上传成功
        /// </summary>
        public int UploadStatus;

        /// <summary>
        /// 上传描述
        /// </summary>
        public string UploadDescription;
    }
}
