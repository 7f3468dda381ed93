using CodeMasterCli.Model.WindowsModule;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 软加密/加密狗授权入口. Init is the start gate: it passes only when the licence in use says it
    /// is valid, and it fails closed when the licence DLLs are missing (their wrappers then return
    /// false or -1).
    /// </summary>
    public class SoftEncryptUtils
    {
        /// <summary>
        /// Name handed to the external dongle's CM_GetLicense and feature id handed to the soft
        /// licence's CM_Init. They belong to the maker's licence set-up; a wrong value makes the
        /// check refuse, never pass.
        /// </summary>
        private const string DongleName = "CodeMaster";
        private const int FeatureId = 0;

        /// <summary>
        /// 授权激活工具 (011), started from the client's folder.
        /// </summary>
        private const string ActivationExeName = "JaltaTra.exe";

        private bool _isDongleAvailable = false;
        private bool _isSoftDogInited = false;

        /// <summary>
        /// 初始化授权. A dongle, burned-in (CM_GetBurnParam) or external (CM_GetLicense), is checked
        /// first and must report a running state. Without one, the time-limited soft licence is
        /// used, but only when the installer's DogType chose soft encryption
        /// (WindowsManger.IsSoftEncrypt); it must initialise and have days left.
        /// </summary>
        public bool Init()
        {
            try
            {
                _isDongleAvailable = DonEncDllUtils.GetBurnParam() || DonEncDllUtils.GetLicense(DongleName);
                if (_isDongleAvailable)
                {
                    bool dogState = DonEncDllUtils.DoCheckDogState();
                    SingleInstance<Logger>.GetInstance().log.InfoFormat("[dogType={0},state={1}] dongle found.", DonEncDllUtils.CurDogType, dogState);
                    return dogState;
                }

                if (!WindowsManger.IsSoftEncrypt)
                {
                    SingleInstance<Logger>.GetInstance().log.Error("No dongle found.");
                    return false;
                }

                int ret = SoftDogDetectDllUtils.CMInit(FeatureId);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={0}] Init soft licence failed.", ret);
                    return false;
                }
                _isSoftDogInited = true;
                WindowsManger.IsUseSoftEncrypt = true;

                int days = SoftDogDetectDllUtils.CMGetEncTime();
                if (days <= 0)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[days={0}] Soft licence expired.", days);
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
        /// 反初始化授权. Only the soft licence holds a session to release.
        /// </summary>
        public void DeInit()
        {
            if (_isSoftDogInited)
            {
                SoftDogDetectDllUtils.CMDeInit();
                _isSoftDogInited = false;
            }
        }

        /// <summary>
        /// True when Init found a dongle; MainWindow then polls its state.
        /// </summary>
        public bool IsDongleAvailable()
        {
            return _isDongleAvailable;
        }

        /// <summary>
        /// 打开授权激活工具. Its first argument is the JSON {ProcessPath, Language}: the client it
        /// restarts after a successful activation and the UI language number.
        /// </summary>
        public void ShowAuthActivationExe()
        {
            try
            {
                string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ActivationExeName);
                if (!File.Exists(exePath))
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("[path={0}] is not exist.", exePath);
                    return;
                }
                JObject param = new JObject();
                param["ProcessPath"] = Process.GetCurrentProcess().MainModule.FileName;
                param["Language"] = WindowsManger.Language.ToString();
                string json = param.ToString(Newtonsoft.Json.Formatting.None);

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = exePath;
                // One quoted argument; the quotes inside the JSON are escaped for the command line.
                startInfo.Arguments = "\"" + json.Replace("\"", "\\\"") + "\"";
                startInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
