/*
 * Bindable description of one plugin, holding the same name, description, type, serial number and
 * version entries that PluginDescriptionConfig reads. Only PluginEnable raises PropertyChanged;
 * the others are plain auto-properties, so a bound view is not notified when they change.
 */
using IPluginProtocol;

namespace ProtocolStruct
{
    public class PluginDesc : ModelBase
    {
        private bool _pluginEnable;

        /// <summary>
        /// A new description starts disabled, whereas a new PluginInfo starts enabled.
        /// </summary>
        public PluginDesc()
        {
            _pluginEnable = false;
        }

        public string PluginModuleName { get; set; }

        public string PluginVersion { get; set; }

        public string PluginSerialNum { get; set; }

        public string PluginType { get; set; }

        public string PluginNameCh { get; set; }

        public string PluginNameEn { get; set; }

        public string PluginNameCorean { get; set; }

        public string PluginNameTraditional { get; set; }

        public string PluginNameVietnam { get; set; }

        public string PluginDescriptionCh { get; set; }

        public string PluginDescriptionEn { get; set; }

        public string PluginDescriptionCorean { get; set; }

        public string PluginDescriptionTraditional { get; set; }

        public string PluginDescriptionVietnam { get; set; }

        public bool PluginEnable
        {
            get { return _pluginEnable; }
            set { _pluginEnable = value; this.RaisePropertyChanged("PluginEnable"); }
        }
    }
}
