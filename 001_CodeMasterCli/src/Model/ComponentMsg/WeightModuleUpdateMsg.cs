/*
 * Reports a module name with its integer status.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    public class WeightModuleUpdateMsg
    {
        public string ModuleName;
        public int ModuleStatus;
    }
}
