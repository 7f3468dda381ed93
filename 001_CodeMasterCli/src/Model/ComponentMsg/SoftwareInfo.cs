/*
 * SoftwareInfoEntity wraps one SoftwareInfo, which carries six string properties: codes, names, a
 * user name and a project location.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    public class SoftwareInfoEntity
    {
        public SoftwareInfo SoftwareInfo { get; set; }
    }

    public class SoftwareInfo
    {
        public string systemCode { get; set; }
        public string projectId { get; set; }
        public string name { get; set; }
        public string custom { get; set; }
        public string userName { get; set; }
        public string projectAddress { get; set; }
    }
}
