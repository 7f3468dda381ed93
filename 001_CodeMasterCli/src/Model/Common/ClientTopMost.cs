/*
 * Carries a single flag for whether the client stays top-most.
 */
namespace CodeMasterCli.Model.Common
{
    public class ClientTopMost
    {
        public bool IsTopMost;
    }
}
