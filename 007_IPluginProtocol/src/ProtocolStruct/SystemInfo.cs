using System;
using System.IO;
using System.Xml;

namespace ProtocolStruct
{
    public static class SystemInfo
    {
        /// <summary>
        /// Makes sure the folder of a config file exists before it is read or saved.
        /// </summary>
        public static void InitConfigString(string cfgPath)
        {
            string dir = Path.GetDirectoryName(cfgPath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// 保存配置文件, 0 ok, -1 fail
        /// </summary>
        public static int SaveConfig(string path, XmlDocument doc)
        {
            try
            {
                InitConfigString(path);
                doc.Save(path);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
