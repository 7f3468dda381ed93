/*
 * Starts and stops a local Redis server and a component service, and registers or unregisters the
 * component through CMComponentSDKUtils. Init hands redis-server and its config file to
 * ProcessHelper, starts the service, starts message listening, then initializes and registers the
 * component, returning only that last step's result. DeInit stops the service when
 * _bNeedStopServer is set, then shuts Redis down by running redis-cli through a cmd session.
 * DeInitComponentSDK is static and is not called by DeInit, so callers invoke it on their own.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Model;

namespace CodeMasterCli.ComponentUtils
{
    public class CMComponentServerUtils
    {
        public bool Init(ref string strMsg)
        {
            SingleInstance<Logger>.GetInstance().log.Debug("Start Service Begin.");

            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The Redis folder sits under the fourth ancestor of the application base directory;
            // the chained Parent calls need at least four ancestor levels, or a null Parent
            // throws.
            string strRedisServerPath = string.Format(@"{0}\Redis\redis-server.exe", di.Parent.Parent.Parent.Parent.FullName);
            string strRedisConf = string.Format(@"{0}\Redis\redis.windows.conf", di.Parent.Parent.Parent.Parent.FullName);
            SingleInstance<ProcessHelper>.GetInstance().PullProcess(strRedisServerPath, "redis-server", strRedisConf, true);

            // A failed service start is only logged, and Init carries on.
            if (!CMComponentSDKUtils.CMStartService("codemaster", "CMComponentService.exe"))
            {
                SingleInstance<Logger>.GetInstance().log.Error("start service failed.");
            }
            //开启监听消息线程
            SingleInstance<WindowsManger>.GetInstance().StartListenMsg();

            SingleInstance<Logger>.GetInstance().log.Debug("Start Service End.");

            // Init's return value reflects only component initialization and registration, not the
            // Redis or service start.
            return InitComponentSDK();
        }

        public void DeInit()
        {
            SingleInstance<Logger>.GetInstance().log.Debug("Stop Service Begin.");

            // Failure to stop the service is logged and does not stop the Redis shutdown below.
            if (_bNeedStopServer && !CMComponentSDKUtils.CMStopService())
            {
                SingleInstance<Logger>.GetInstance().log.Error("stop service failed.");
            }

            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            List<string> arrCmd = new List<string>();
            // Both commands go to one cmd session, so the cd applies to the redis-cli call; the
            // quotes keep paths with spaces intact.
            arrCmd.Add(string.Format("cd \"{0}\\Redis\"", di.Parent.Parent.Parent.Parent.FullName));
            arrCmd.Add(string.Format("redis-cli.exe shutdown"));
            RunCmd(arrCmd);

            SingleInstance<Logger>.GetInstance().log.Debug("Stop Service End.");
        }

        /// <summary>
        /// Returns false when CMComponentInit returns non-zero, when all registration attempts
        /// fail, or when any call throws; registration is attempted only after a zero init result.
        /// </summary>
        private bool InitComponentSDK()
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.Debug("Regist Component Begin.");
                int nRet = CMComponentSDKUtils.CMComponentInit();
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(string.Format("[ret={0}] Init Component Failed!", nRet));
                    return false;
                }
                int nReTry = 10;
                // Set to non-zero so the loop runs at least once; registration is retried back to
                // back, up to 10 calls, until one returns 0.
                nRet = -1;
                while (nRet != 0 && nReTry > 0)
                {
                    nRet = CMComponentSDKUtils.CMComponentRegister();
                    nReTry--;
                }
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(string.Format("[ret={0}] Regist Component Failed!", nRet));
                    return false;
                }
                SingleInstance<Logger>.GetInstance().log.Debug("Regist Component End.");

                return true;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Decides whether DeInit asks the SDK to stop the service; starts as true.
        /// </summary>
        private bool _bNeedStopServer = true;
        /// <summary>
        /// Unregisters, then deinitializes even if unregistering failed; non-zero results are
        /// logged at Debug level and not returned.
        /// </summary>
        public static void DeInitComponentSDK()
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.Debug("UnRegister Component");
                int nRet = CMComponentSDKUtils.CMComponentUnRegister();
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(string.Format("[ret={0}] UnRegister Component Failed", nRet));
                }

                nRet = CMComponentSDKUtils.CMComponentDeInit();
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.Debug(string.Format("[ret={0}] DeInit Component Failed", nRet));
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void RunCmd(List<string> arrCmd)
        {
            Process ps = null;
            try
            {
                ps = new Process();
                ps.StartInfo.CreateNoWindow = true;
                ps.StartInfo.FileName = "cmd.exe";
                ps.StartInfo.UseShellExecute = false;
                ps.StartInfo.RedirectStandardError = true;
                ps.StartInfo.RedirectStandardInput = true;
                ps.StartInfo.RedirectStandardOutput = true;
                ps.Start();
                foreach (var iter in arrCmd)
                {
                    ps.StandardInput.WriteLine(iter);
                }
                // The trailing exit ends the cmd process so WaitForExit can return.
                ps.StandardInput.WriteLine("exit");
                ps.StandardInput.AutoFlush = true;
                ps.WaitForExit();
                ps.Close();
                SingleInstance<Logger>.GetInstance().log.Info("cmd end.");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                // ps is null here when the Process constructor itself threw.
                if (ps != null)
                {
                    ps.Close();
                }
            }
        }
    }
}
