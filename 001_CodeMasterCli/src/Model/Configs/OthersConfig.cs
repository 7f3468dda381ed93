/*
 * Persists a single language setting to its own XML file. Init records the path and reads Language
 * from the Config root, creating the file from defaults when it is missing. After that, each
 * assignment to Language writes the file immediately.
 */
using System;
using System.Xml;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.Configs
{
    public class OthersConfig : ModelBase
    {
        /// <summary>
        /// Zero until Init reads a stored value.
        /// </summary>
        private int _language;
        /// <summary>
        /// 语言
        /// </summary>
        public int Language
        {
            get { return _language; }
            set
            {
                // Saves on every assignment, even of an unchanged value, and raises no
                // PropertyChanged.
                _language = value;
                Save();
            }
        }

        private string _path;
        public void Init(string path)
        {
            try
            {
                _path = path;

                if (false == System.IO.File.Exists(path))
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("{0} is not exist", path);
                    Save();
                    return;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                XmlNode cfgNode = doc.SelectSingleNode("Config");
                if (null != cfgNode)
                {
                    // Assigned to the field rather than the property, so loading does not trigger
                    // a save.
                    this._language = CommonFunctionUtils.ReadParaInt(cfgNode, "Language", this._language);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Builds a fresh document holding only Config/Language, so anything else in the file is
        /// replaced on each save. CommonConfig.Save, by contrast, loads the existing file first.
        /// </summary>
        private bool Save()
        {
            // 写配置
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlNode cfgNode = CommonFunctionUtils.GetOrCreateNode(doc, doc, "Config");

                CommonFunctionUtils.WritePara(doc, cfgNode, "Language", this._language.ToString());

                bool retVal = true;
                SingleInstance<Logger>.GetInstance().log.DebugFormat("Save OthersConfig:{0}", SystemInfo.ConvertXmlToString(doc));
                if (-1 == SystemInfo.SaveConfig(_path, doc))
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("Save OthersConfig failed.");
                    retVal = false;
                }
                return retVal;
            }
            catch (Exception e_)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e_);
                return false;
            }
        }
    }
}
