using CodeMasterCli.Model.ComponentMsg;

namespace CodeMasterCli.Model.Enums
{
    /// <summary>
    /// Factories asked for by purpose rather than by component id. System is the history component,
    /// whose factory serves the record keeping settings of the general page.
    /// </summary>
    public enum FactoryType
    {
        System = ModuleIdEnum.ModuleHistory,
    }
}
