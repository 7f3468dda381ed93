/*
 * Holds the parameters of one named section of an XML settings file and moves them between the
 * file and memory. Init stores the file path and section name, then reads each child value through
 * CommonFunctionUtils, but only when the file, its Config root and that section all exist. Save
 * loads the file again, writes every field into that section and saves it. Init must run first,
 * because it is the only place _path and _solName are set.
 */
using System;
using System.Xml;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.Configs
{
    /// <summary>
    /// A plain holder: its setters only store values and raise no change notifications.
    /// </summary>
    public class RollWeightParas
    {
        #region Private
        private String _path;
        /// <summary>
        /// _solName names the element under Config that holds this set of values; both Init and
        /// Save use it.
        /// </summary>
        private string _solName;

        private bool _isEnable = false;
        /// <summary>
        /// ComNum is the only numeric field. Every other value is kept as text and written back
        /// unparsed.
        /// </summary>
        private int _comNum = 5;
        private string _rate = "9600";
        private string _delayTime = "10";
        private string _weight = "1.23";
        private string _continueTime = "300";

        /// <summary>
        /// These defaults are held as plain text and are not parsed or checked anywhere in this
        /// class.
        /// </summary>
        private string _forewordStartData = "FF FF";
        private string _forewordEndData = "EE EE";
        private string _rollbackStartData = "FF EE";
        private string _rollbackEndData = "FF EE";
        #endregion
        #region Public
        public int ComNum
        {
            get { return _comNum; }
            set { _comNum = value; }
        }
        public string Rate
        {
            get { return _rate; }
            set { _rate = value; }
        }

        public string DelayTime
        {
            get { return _delayTime; }
            set { _delayTime = value; }
        }

        public string Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        public string ContinueTime
        {
            get { return _continueTime; }
            set { _continueTime = value; }
        }

        public string ForewordStartData
        {
            get { return _forewordStartData; }
            set { _forewordStartData = value; }
        }

        public string ForewordEndData
        {
            get { return _forewordEndData; }
            set { _forewordEndData = value; }
        }

        public string RollbackStartData
        {
            get { return _rollbackStartData; }
            set { _rollbackStartData = value; }
        }

        public string RollbackEndData
        {
            get { return _rollbackEndData; }
            set { _rollbackEndData = value; }
        }

        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                
            }
        }
        #endregion

        /// <summary>
        /// path and solName are stored before any check, so even when Init returns early, a later
        /// Save still writes to that path and section.
        /// </summary>
        public void Init(string path, string solName)
        {
            try
            {
                _path = path;
                _solName = solName;
                if (!System.IO.File.Exists(path))
                {
                    // Only a missing file is logged. A missing root or section returns below
                    // without a log entry, leaving every field at its current value.
                    Logger.GetInstance().log.WarnFormat("{0} is not exist",path);
                    return;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                XmlNode rootNode = xmlDoc.SelectSingleNode("Config");
                if (rootNode == null)
                {
                    return;
                }
                XmlNode configNode = rootNode.SelectSingleNode(solName);
                if (configNode == null)
                {
                    return;
                }
                // Each read passes the field's current value as the default argument, including
                // the ComNum text below.
                _isEnable = CommonFunctionUtils.ReadParaBool(configNode, "IsEnable", _isEnable);
                // Int32.TryParse sets comNum to 0 when the text is not a whole number, so a bad
                // ComNum becomes 0, not 5.
                int comNum = 5;
                Int32.TryParse(CommonFunctionUtils.ReadParaStr(configNode, "ComNum", _comNum.ToString()), out comNum);
                _comNum = comNum;
                _rate = CommonFunctionUtils.ReadParaStr(configNode, "Rate", _rate);
                _delayTime = CommonFunctionUtils.ReadParaStr(configNode, "DelayTime", _delayTime);
                _weight = CommonFunctionUtils.ReadParaStr(configNode, "Weight", _weight);
                _continueTime = CommonFunctionUtils.ReadParaStr(configNode, "ContinueTime", _continueTime);

                _forewordStartData = CommonFunctionUtils.ReadParaStr(configNode, "ForewordStartData", _forewordStartData);
                _forewordEndData = CommonFunctionUtils.ReadParaStr(configNode, "ForewordEndData", _forewordEndData);
                _rollbackStartData = CommonFunctionUtils.ReadParaStr(configNode, "RollbackStartData", _rollbackStartData);
                _rollbackEndData = CommonFunctionUtils.ReadParaStr(configNode, "RollbackEndData", _rollbackEndData);
            }
            catch (Exception ex)
            {
                // An exception, such as malformed XML from Load, is logged and stops the reading.
                // Fields read before it keep their new values; later ones keep their old values.
                Logger.GetInstance().log.ErrorFormat("Init roll weight config:{0}", ex.Message);
            }
        }

        public bool Save()
        {
            try
            {
                // The existing file is loaded first, so other sections under Config are kept and
                // only this section is written.
                XmlDocument xmlDoc = new XmlDocument();
                if (System.IO.File.Exists(_path))
                {
                    xmlDoc.Load(_path);
                }

                XmlNode rootNode = CommonFunctionUtils.GetOrCreateNode(xmlDoc, xmlDoc, "Config");
                // Save relies on _solName having been set by Init; this is the same section Init
                // read from.
                XmlNode dataNode = CommonFunctionUtils.GetOrCreateNode(xmlDoc, rootNode, _solName);
                // IsEnable is written as "1" or "0", and ComNum through int.ToString. All other
                // values are written exactly as stored.
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "IsEnable", _isEnable ? "1" : "0");
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "ComNum", _comNum.ToString());
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "Rate", _rate);
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "DelayTime", _delayTime);
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "Weight", _weight);
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "ContinueTime", _continueTime);
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "ForewordStartData", _forewordStartData);
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "ForewordEndData", _forewordEndData);
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "RollbackStartData", _rollbackStartData);
                CommonFunctionUtils.WritePara(xmlDoc, dataNode, "RollbackEndData", _rollbackEndData);
                // The file is written only after every field has been placed in the tree, so an
                // earlier exception leaves the file unchanged and Save returns false.
                xmlDoc.Save(_path);
                return true;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().log.ErrorFormat("Save roll weight config:{0}", ex.Message);
            }
            // Failures are reported only through this return value and the log entry.
            return false;
        }
    }
}
