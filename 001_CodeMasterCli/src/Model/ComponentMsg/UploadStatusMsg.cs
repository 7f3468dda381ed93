/*
 * Reports an upload status code and description for one fusion result index.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    public class UploadStatusMsg
    {
        public string FusionResultIndex;
        public int UploadStatus;
        public string UploadDescription;
    }
}
