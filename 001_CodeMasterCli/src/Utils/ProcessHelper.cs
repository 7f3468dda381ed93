/*
 * A singleton, through SingleInstance, that starts and stops external processes. ProcessList holds
 * only the processes that PullProcess started. PullProcess and KillProcess first drop entries that
 * have exited. Then they reuse, or kill, entries whose ProcessName matches, which is the file name
 * without ".exe". Errors are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CodeMasterCli.Utils
{
    // 对进程的查看和控制
    public class ProcessHelper : SingleInstance<ProcessHelper>
    {
        public List<Process> ProcessList
        {
            get { return _processList; }

            set { _processList = value; }
        }

        //带异常捕获
        public void DoWithTryCatch(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        //启动升级工具
        //arg：升级配置文件路径 / 回滚标识
        public void StartUpdateToolProcess(string arg)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                string strEntry = AppDomain.CurrentDomain.BaseDirectory;

                // GetParent on the base directory, which ends with a separator, returns that
                // directory. The four Parent steps then go four levels above it, for example
                // "R\a\b\c\d\" gives "R", where UpdateTool\UpdateTool.exe is expected.
                string solutionPath = Directory.GetParent(strEntry).Parent.Parent.Parent.Parent.FullName;
                string startPath = solutionPath + "\\UpdateTool\\UpdateTool.exe";
                SingleInstance<Logger>.GetInstance().log.Debug(startPath);
                if (!File.Exists(startPath))
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("[path={0}] is not exist.", startPath);
                    return;
                }
                startInfo.FileName = startPath;
                startInfo.Arguments = arg;
                startInfo.WorkingDirectory = Path.GetDirectoryName(startPath);
                Process.Start(startInfo);
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        //结束进程
        public void KillProcess(string strName)
        {
            DoWithTryCatch(() =>
            {
                // The loop runs backwards so RemoveAt does not skip the next entry. Exited
                // processes are pruned as well as the matches being killed.
                for (int index = _processList.Count - 1; index >= 0; index--)
                {
                    if (_processList[index].HasExited)
                    {
                        _processList.RemoveAt(index);
                    }
                    else if (_processList[index].ProcessName.Equals(strName))
                    {
                        // Kill is called on every live tracked process with this name, not only
                        // the first.
                        _processList[index].Kill();
                        _processList.RemoveAt(index);
                    }
                }
            });
        }

        //开启进程
        public Process PullProcess(string path, string exeName, string arg = "", bool bCreateNoWindow = false)
        {
            Process pRet = null;
            DoWithTryCatch(() =>
            {
                // The loop runs backwards for the same reason as in KillProcess. If several live
                // entries match, the one with the lowest index is kept, because it is assigned
                // last.
                for (int index = _processList.Count - 1; index >= 0; index--)
                {
                    if (_processList[index].HasExited)
                    {
                        _processList.RemoveAt(index);
                    }
                    else if (_processList[index].ProcessName.Equals(exeName))
                    {
                        // An existing live process is returned instead of starting a new one. In
                        // that case path, arg and bCreateNoWindow are ignored.
                        pRet = _processList[index];
                    }
                }

                if (pRet == null)
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(path);
                    if (!File.Exists(path))
                    {
                        SingleInstance<Logger>.GetInstance().log.WarnFormat("[path={0}] file is not exists.", path);
                        return;
                    }
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.CreateNoWindow = bCreateNoWindow;
                    startInfo.FileName = path;
                    if (!String.IsNullOrEmpty(arg))
                    {
                        // The whole arg is wrapped in quotes, with inner quotes escaped, so the
                        // child receives it as one argument. For example, a "b" becomes "a \"b\"".
                        startInfo.Arguments = String.Format("\"{0}\"", arg.Replace("\"", "\\\""));
                    }
                    // UseShellExecute must be false for CreateNoWindow to take effect. Only a
                    // non-null started process is tracked. A missing file returns from the lambda
                    // and leaves the result null.
                    startInfo.UseShellExecute = false;
                    pRet = Process.Start(startInfo);
                    if (pRet != null)
                    {
                        _processList.Add(pRet);
                    }
                }
            });
            return pRet;
        }

        private List<Process> _processList = new List<Process>();
    };
}
