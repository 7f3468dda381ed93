/*
 * Reports whether a history export succeeded.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    public class HistoryExportMsg
    {
        public bool ExportResult;
    }
}
