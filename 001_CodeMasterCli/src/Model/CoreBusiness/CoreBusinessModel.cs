/*
 * Plain data shapes with public fields: one result wrapper holds a list of components, each with
 * an id, a name, enable and needStart flags and a list of ability values; another wrapper holds a
 * single rule path.
 */
using System.Collections.Generic;

namespace CodeMasterCli.Model.CoreBusiness
{
    public class Ability
    {
        public string value;
    }
    public class ComponentListModel
    {
        public List<ComponentModel> ComponentList;
    }
    public class ComponentListModelResult
    {
        public ComponentListModel result;
    }
    public class ComponentModel
    {
        public int id;
        public string name;
        public bool enable;
        public bool needStart;
        public List<Ability> ability;
    }
    class RuleFilterPathResultModel
    {
        public RuleFilterPathModel result;
    }
    public class RuleFilterPathModel
    {
        public string rulePath;
    }
}
