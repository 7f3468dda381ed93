/*
 * Carries an authorization message and a day count.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    public class SoftAuthorizationInfo
    {
        public string Msg { get; set; }
        public int Days { get; set; }
    }
}
