/*
 * Keeps a shortcut to an executable in the current user's Startup folder in line with an on/off
 * setting. ResetAutoRunStatus finds the .lnk files there whose target matches the executable path,
 * ignoring case. When the setting is on, it keeps exactly one such shortcut, deleting extras or
 * creating one if none exist. When the setting is off, it deletes them all. Shortcuts are read and
 * written through the Windows Script Host COM objects, and failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WshShell = IWshRuntimeLibrary.WshShell;
using IWshShortcut = IWshRuntimeLibrary.IWshShortcut;

namespace CodeMasterCli.Utils
{
    class AutoRunUtils
    {
        /// <summary>
        /// 根据相关开机自启动的配置信息重置系统端的开机自启动信息
        /// </summary>
        /// <param name="isAutoRun">是否设置开机自动启动</param>
        /// <param name="quickName">快捷方式的名称</param>
        /// <param name="appFullPath">应用程序的具体位置</param>
        public void ResetAutoRunStatus(bool isAutoRun, string quickName, string appFullPath)
        {
            try
            {
                string autoRunQuickFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);

                // The path is lowercased here because GetQuickFromFolder lowercases each shortcut
                // target and compares the two with Equals.
                List<string> quickRelatedList = GetQuickFromFolder(autoRunQuickFolder, appFullPath.ToLower());



                if (isAutoRun)
                {
                    // Example: three matching shortcuts keep index 0 and delete indexes 1 and 2.
                    // Exactly one match changes nothing.
                    if (quickRelatedList.Count >= 2)
                    {
                        for (int i = 1; i < quickRelatedList.Count; i++)
                        {
                            DeleteShortcut(quickRelatedList[i]);
                        }
                    }
                    else if (quickRelatedList.Count < 1)
                    {
                        // CreateShortcut's true/false result is not checked here; its own failures
                        // are logged inside it.
                        CreateShortcut(autoRunQuickFolder, quickName, appFullPath);
                    }
                }
                else
                {
                    // When the setting is off, every match is removed, including the first.
                    for (int i = 0; i < quickRelatedList.Count; i++)
                    {
                        DeleteShortcut(quickRelatedList[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                SingleInstance<Logger>.GetInstance().log.Error("set auto run failed.");
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="directory">快捷方式所在的目录</param>
        /// <param name="shortcutName">快捷方式的名称</param>
        /// <param name="targetPath">目标文件位置([eg:d:\文档.txt]或应用程序地址([e.g: D:\app\PSI.exe]))</param>
        /// <param name="desc">描述清单</param>
        /// <param name="iconLocation">桌面图标位置,为空时使用应用程序地址作为图表地址(eg:d:\icon.ico)</param>
        /// <returns>true为创建成功，false为创建失败</returns>
        private bool CreateShortcut(string directory, string shortcutName, string targetPath, string desc = null, string iconLocation = null)
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                string shortcutPath = Path.Combine(directory, $"{shortcutName}.lnk");
                WshShell shell = new WshShell();
                IWshShortcut shortcut = ((IWshShortcut)shell.CreateShortcut(shortcutPath));
                shortcut.TargetPath = targetPath;//指定目标路径
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath); //设置起始位置
                shortcut.WindowStyle = 1; //设置运行方式，默认为常规窗口
                shortcut.Description = desc;//设置备注
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;//设置图标路径
                shortcut.Save();//保存快捷方式
                return true;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 获得快捷方式对应的路径信息
        /// </summary>
        /// <param name="directory"></param>
        /// <returns>快捷方式中所对应的路径信息</returns>
        private List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            List<string> quickPathList = new List<string>();

            string[] files = System.IO.Directory.GetFiles(directory, "*.lnk");
            if (files == null || files.Length < 1)
            {
                return quickPathList;
            }
            foreach (var item in files)
            {
                string path = GetAppPathFromQuick(item);
                if (path.ToLower().Equals(targetPath))
                {
                    quickPathList.Add(item);
                }
            }
            return quickPathList;
        }

        /// <summary>
        /// WshShell.CreateShortcut on an existing .lnk loads it, so TargetPath reads the stored
        /// target. A missing file yields an empty string, which matches no non-empty path.
        /// </summary>
        private string GetAppPathFromQuick(string shortcutPath)
        {
            if (File.Exists(shortcutPath))
            {
                WshShell shell = new WshShell();
                IWshShortcut shortcut = ((IWshShortcut)shell.CreateShortcut(shortcutPath));
                return shortcut.TargetPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// 删除快捷方式
        /// </summary>
        /// <param name="path">快捷方式的路径</param>
        private void DeleteShortcut(string path)
        {
            // The directory branch is taken only when the attributes are exactly Directory with no
            // other flags; every other value goes to File.Delete.
            FileAttributes attr = File.GetAttributes(path);
            if (attr == FileAttributes.Directory)
            {
                Directory.Delete(path, true);
            }
            else
            {
                File.Delete(path);
            }
        }
    }
}
