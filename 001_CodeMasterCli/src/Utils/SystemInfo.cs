using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 配置文件保存与系统资源（内存、CPU）查询
    /// </summary>
    public static class SystemInfo
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class MEMORYSTATUSEX
        {
            public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);

        private const double _gb = 1024d * 1024d * 1024d;

        /// <summary>
        /// Created on first use; its first reading is 0, later readings cover the time since the
        /// previous one.
        /// </summary>
        private static PerformanceCounter _cpuCounter;

        /// <summary>
        /// 保存配置文件. Creates the folder when missing. Returns 0 on success and -1 on failure.
        /// </summary>
        public static int SaveConfig(string path, XmlDocument doc)
        {
            try
            {
                CreateFolder(path);
                doc.Save(path);
                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// Writes the text as UTF-8, replacing the file. Returns 0 on success and -1 on failure.
        /// </summary>
        public static int SaveConfig(string path, string text)
        {
            try
            {
                CreateFolder(path);
                File.WriteAllText(path, text, Encoding.UTF8);
                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// The document as indented XML text, for logging.
        /// </summary>
        public static string ConvertXmlToString(XmlDocument doc)
        {
            using (StringWriter writer = new StringWriter())
            using (XmlTextWriter xmlWriter = new XmlTextWriter(writer) { Formatting = Formatting.Indented })
            {
                doc.WriteTo(xmlWriter);
                xmlWriter.Flush();
                return writer.ToString();
            }
        }

        /// <summary>
        /// 物理内存总量(GB)
        /// </summary>
        public static double GetTotalMemory()
        {
            MEMORYSTATUSEX status = new MEMORYSTATUSEX();
            return GlobalMemoryStatusEx(status) ? status.ullTotalPhys / _gb : 0;
        }

        /// <summary>
        /// 可用物理内存(GB)
        /// </summary>
        public static double GetAvailMemory()
        {
            MEMORYSTATUSEX status = new MEMORYSTATUSEX();
            return GlobalMemoryStatusEx(status) ? status.ullAvailPhys / _gb : 0;
        }

        /// <summary>
        /// At most the given number of decimals, trailing zeros dropped: 7.8125 with 3 gives
        /// "7.813", 75 gives "75".
        /// </summary>
        public static string FormatSize(double value, int decimals)
        {
            return Math.Round(value, decimals).ToString("0." + new string('#', decimals));
        }

        /// <summary>
        /// CPU使用率(%), 0..100
        /// </summary>
        public static int DoGetCpuUsage()
        {
            if (_cpuCounter == null)
            {
                _cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
            }
            return (int)Math.Round(_cpuCounter.NextValue());
        }

        private static void CreateFolder(string path)
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }
}
