/*
 * Lists module names, each with an integer status code.
 */
using System.Collections.Generic;

namespace CodeMasterCli.Model.ComponentMsg
{
    public class ModuleStatusInfo
    {
        public List<ModuleStatusEntity> ModuleStatus;
    }

    public class ModuleStatusEntity
    {
        public string moduleName;
        public int moduleStatus;
    }

}
