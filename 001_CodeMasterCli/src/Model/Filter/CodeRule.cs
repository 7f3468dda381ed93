/*
 * A filter rule with a name, a regex, a user-defined flag, a UI description and an enabled state.
 * It is serialized opt-in, so only members marked JsonProperty reach JSON and the callback field
 * does not. Only name and enable raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.Output;
using CodeMasterCli.Model.ResourcesManger;
using Newtonsoft.Json;

namespace CodeMasterCli.Model.Filter
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CodeRule : ModelBase
    {
        private string _name;

        [JsonProperty]
        public string name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged("name");
            }
        }


        [JsonProperty]
        public string regex { get; set; }

        [JsonProperty]
        public bool userDefine { get; set; }  //用户是否自定义规则

        [JsonProperty]
        public UIControl ui { get; set; }

        /// <summary>
        /// Defaults to true, so JSON without an enable member leaves the rule enabled.
        /// </summary>
        private bool _enable = true;
        [JsonProperty]
        public bool enable
        {
            get => _enable;
            set
            {
                _enable = value;
                RaisePropertyChanged("enable");

                // The callback fires after PropertyChanged on every set, even when the value is
                // unchanged.
                if (this.EnableChangedAction != null)
                {
                    this.EnableChangedAction();
                }
               
            }
        }

        public Action EnableChangedAction;

    }

    public struct CodeRules
    {
        public List<CodeRule> coderules { get; set; }
    }
}
