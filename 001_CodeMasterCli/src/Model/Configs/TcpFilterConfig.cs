/*
 * Keeps TCP server settings as bindable properties and persists them as child elements of a Config
 * XML root. Init stores the path and loads whatever values the file provides. Save rebuilds a
 * document from the current fields and writes it to that stored path, so it depends on Init having
 * run. Copy yields an instance with the same four values but without the path.
 */
using System;
using System.Xml;
using System.IO;
using CodeMasterCli.Utils;using CodeMasterCli.Model.ResourcesManger;

namespace CodeMasterCli.Model.Configs
{
    public class TcpFilterConfig : ModelBase
    {
        /// <summary>
        /// Stored before the existence check, so Save still has a destination when no file was
        /// found to load.
        /// </summary>
        private string _path;
        private bool _isTcpServerEnable;
        public bool IsTcpServerEnable
        {
            get { return _isTcpServerEnable; }
            set
            {
                _isTcpServerEnable = value;
                RaisePropertyChanged("IsTcpServerEnable");
            }
        }

        /// <summary>
        /// The defaults (port 20030, repeat count 1000, repeat time 600) stay in effect when the
        /// file or its Config node is absent.
        /// </summary>
        private int _tcpServerPort = 20030;
        public int TcpServerPort
        {
            get { return _tcpServerPort; }
            set
            {
                _tcpServerPort = value;
                RaisePropertyChanged("TcpServerPort");
            }
        }

        private int _repeatCount = 1000;
        public int RepeatCount
        {
            get { return _repeatCount; }
            set
            {
                _repeatCount = value;
                RaisePropertyChanged("RepeatCount");
            }
        }
        private int _repeatTime = 600;
        public int RepeatTime
        {
            get { return _repeatTime; }
            set
            {
                _repeatTime = value;
                RaisePropertyChanged("RepeatTime");
            }
        }

        public void Init(string path)
        {
            try
            {
                _path = path;
                if (!File.Exists(path))
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("{0} is not exist", path);
                    return;
                }

                var doc = new XmlDocument();
                doc.Load(path);
                var configNode = doc.SelectSingleNode("Config");
                if (configNode == null)
                {
                    return;
                }

                // Fields are assigned directly, bypassing the setters, so loading raises no
                // PropertyChanged; each reader gets the current field as its default argument.
                _isTcpServerEnable = configNode.ReadParaBool("IsTcpServerEnable", _isTcpServerEnable);
                _tcpServerPort = configNode.ReadParaInt("TcpServerPort", _tcpServerPort);
                _repeatCount = configNode.ReadParaInt("RepeatCount", _repeatCount);
                _repeatTime = configNode.ReadParaInt("RepeatTime", _repeatTime);

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public bool Save()
        {
            try
            {
                var doc = new XmlDocument();
                var configNode = doc.GetOrCreateNode(doc, "Config");


                // The flag is written as "1" or "0".
                CommonFunctionUtils.WritePara(doc, configNode, "IsTcpServerEnable", _isTcpServerEnable ? "1" : "0");
                CommonFunctionUtils.WritePara(doc, configNode, "TcpServerPort", _tcpServerPort.ToString());
                CommonFunctionUtils.WritePara(doc, configNode, "RepeatCount", _repeatCount.ToString());
                CommonFunctionUtils.WritePara(doc, configNode, "RepeatTime", _repeatTime.ToString());


                // Only a -1 from SaveConfig counts as failure; any other return value is reported
                // as success.
                if (-1 == SystemInfo.SaveConfig(_path, doc))
                {
                    SingleInstance<Logger>.GetInstance().log.Error("Save TcpFilterConfig failed.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Assigns through the setters, so the copy raises PropertyChanged for each property; _path
        /// is not copied and stays null until Init runs on the copy.
        /// </summary>
        public TcpFilterConfig Copy()
        {
            return new TcpFilterConfig()
            {
                IsTcpServerEnable = _isTcpServerEnable,
                TcpServerPort = _tcpServerPort,
                RepeatCount = _repeatCount,
                RepeatTime = _repeatTime
            };
        }

    }
}
