/*
 * Shows localized save and import result dialogs and wait dialogs through DialogHelper. The result
 * dialogs are given SaveLoadDialogExistTime, a three-second sleep, together with the message and a
 * success flag. The wait dialogs are kept in fields. The camera variant returns the string the
 * dialog reports after DialogHelper.ShowDialog returns.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Windows;
using log4net;
using System;
using System.Threading;
using System.Windows;

namespace CodeMasterCli.Utils
{
    public class CommonHelper : SingleInstance<CommonHelper>
    {
        /// <summary>
        /// 请等待加载窗口
        /// </summary>
        private LoadDialogEx normalLoadDialog;

        /// <summary>
        /// 请等待加载窗口
        /// </summary>
        public LoadDialogEx NormalLoadDialog
        {
            get { return normalLoadDialog; }
            set { normalLoadDialog = value; }
        }
        /// <summary>
        /// Replaced on each call to the camera ShowWaitWindow and read back only within that call.
        /// </summary>
        private LoadDialogEx cameraLoadDialog;

        /// <summary>
        /// Picks the success or failure text from the language resources. The window argument is
        /// passed on to DialogHelper.Show, and errors are logged instead of thrown.
        /// </summary>
        public void SaveResultTip(bool isSuccess, Window window = null)
        {
            try
            {
                string tip = String.Empty;
                if (isSuccess)
                {
                    ////保存成功
                    tip = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("sysSettingPageSaveSuccess");
                }
                else
                {
                    ////保存失败
                    tip = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("sysSettingPageSaveFailed");
                }

                var content = new SaveResultDialog(SaveLoadDialogExistTime, tip, isSuccess);
                DialogHelper.Show(content, window);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Same as the other overload, but it shows the caller's message instead of a resource
        /// string.
        /// </summary>
        public void SaveResultTip(bool isSuccess,string strMsg, Window window)
        {
            try
            {
                var content = new SaveResultDialog(SaveLoadDialogExistTime, strMsg, isSuccess);
                DialogHelper.Show(content, window);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void SaveLoadDialogExistTime()
        {          
            // Blocks the calling thread for 3000 ms.
            Thread.Sleep(3000);            
        }

        public void ImportResultTip(bool isSuccess)
        {
            try
            {
                var tip = string.Empty;
                // flag always equals isSuccess. This method passes null as the owner window and
                // logs only the exception message.
                bool flag = true;
                if (isSuccess)
                {
                    ////导入成功
                    tip = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("PackageTrackPageImportSuccess");
                }
                else
                {
                   //// 导入失败
                    tip = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("PackageTrackPageImportFail");
                    flag = false;
                }

                var content = new SaveResultDialog(SaveLoadDialogExistTime, tip, flag);
                DialogHelper.Show(content, null);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.Message);
            }
        }
        
        /// <summary>
        /// 打开等待窗口
        /// </summary>
        public void ShowWaitWindow(string strMsg, Action callBack)
        {
            // Overwrites normalLoadDialog, so NormalLoadDialog returns the most recently opened
            // wait dialog.
            normalLoadDialog = new LoadDialogEx(callBack, strMsg);
            DialogHelper.ShowDialog(normalLoadDialog);
        }

        /// <summary>
        /// 摄像机打开等待窗口
        /// </summary>
        public string ShowWaitWindow(Func<int, string, string, int, string> cameraCallBack, int componentId,
                                   string methodName, string cameraSerial, int timeOut, string strMsg)
        {
            // The SDK callback and its arguments go to the dialog. The returned string is whatever
            // GetResult reports once DialogHelper.ShowDialog has returned.
            cameraLoadDialog = new LoadDialogEx(cameraCallBack, componentId, methodName, cameraSerial, timeOut, strMsg);
            DialogHelper.ShowDialog(cameraLoadDialog);

            return cameraLoadDialog.GetResult();
        }
    }
}
