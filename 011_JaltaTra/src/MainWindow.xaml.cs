/*
 * Drives a license activation window: it reads the local key state through the native monitor,
 * lets the user either activate online with a product key or load an offline license file, and can
 * export the host's key or fingerprint data to a file. The constructor fills the soft key ID and
 * the language and process path from the external JSON parameter before any handler runs. The tab
 * handlers set _bIsOnline, which UpdateBtnActiveStatus and Activate_Click use to choose between
 * product key and license file. On a zero result from activation the window starts the process at
 * _strProcessPath and closes.
 */
using JaltaTra.Utils;
using JaltaTra.Model;
using JaltaTra.Model.ResourcesManger;
using JaltaTra.Model.MVDEncMonitor;
using JaltaTra.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace JaltaTra
{
    public partial class MainWindow
    {
        #region private field
        /// <summary>
        /// Online status
        /// </summary>
        private bool _bIsOnline;
        /// <summary>
        /// Weather got the softkey ID
        /// </summary>
        private bool _bIsHasKey = false;    // false--not get the softkey ID
        /// <summary>
        /// Softkey ID
        /// </summary>
        private string _strSoftKeyId = "";
        /// <summary>
        /// Process path
        /// </summary>
        private string _strProcessPath = "";
        /// <summary>
        /// Offline license path
        /// </summary>
        private string _activeFilePath = "";
        #endregion

        #region structure constructor
        public MainWindow()
        {
            InitializeComponent();

            // Get basic information
            SingleInstance<MVDEncMonitorUtil>.GetInstance().GetKeyInfo();  
            // GetAdminKey only reads what the GetKeyInfo call just above cached, so the two calls
            // must stay in this order; an empty ID here later makes CollectBtn_Click collect a new
            // fingerprint instead of data for an existing soft key.
            _strSoftKeyId = SingleInstance<MVDEncMonitorUtil>.GetInstance().GetAdminKey();

            //判断是否有外部传入的信息
            string strExternal = (Application.Current as App).ExternalParameter;
            SingleInstance<Logger>.GetInstance().log.Warn(strExternal);
            // The external parameter is JSON. App leaves it "" when none is given, which gives a
            // null object and skips the language and process path setup below.
            CExternalParameter jsonInfo = JsonConvert.DeserializeObject<CExternalParameter>(strExternal) as CExternalParameter;
            int language = 0;
            if (jsonInfo != null)
            {
                _strProcessPath = jsonInfo.ProcessPath;
                // The language value is converted to an int and cast to LanguageTypeEnum, so it
                // must be numeric text or a number that Convert.ToInt32 accepts.
                language = Convert.ToInt32(jsonInfo.Language);
                SingleInstance<LanguageResources>.GetInstance().MergeResource((LanguageTypeEnum)language);
            }
        }
        #endregion

        #region active
        /// <summary>
        /// Reports its outcome only through nRet, which Activate_Click then maps to a message with
        /// EncConstants.GetError; the local codes -4, -5 and -6 are set before the native call is
        /// reached, and any other value comes from the native activation.
        /// </summary>
        private void ActiveOnLine(string strProductKey, ref int nRet)
        {
            if (!CheckProductKey(strProductKey))
            {
                nRet = -4;    // invalid product key
                SingleInstance<Logger>.GetInstance().log.Info("ProductKeyError");
                return;
            }

            // check network
            int nNetState = 0;
            if (!MVDEncMonitor.InternetGetConnectedState(out nNetState, 0))
            {
                nRet = -5;    // no network connection
                return;
            }

            // Returning here leaves nRet as the caller set it, which is -1 from Activate_Click, so
            // the attempt is shown as a failure.
            if (_bIsHasKey && string.IsNullOrEmpty(_strSoftKeyId)) return;

            string strKeyId = _strSoftKeyId;
            IntPtr pdKeyID = IntPtr.Zero;
            // With no soft key ID the native call gets IntPtr.Zero instead of a key pointer;
            // otherwise the ID is copied to unmanaged memory as ANSI text.
            if (!string.IsNullOrEmpty(strKeyId))
            {
                pdKeyID = Marshal.StringToHGlobalAnsi(strKeyId);
            }

            // The activation URL is read from the language resource table rather than being fixed
            // in code.
            string strActivateUrl = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("encOnlineActivateURL");

            // active 
            if (IsSoftEncryptRteExist())
            {
                nRet = MVDEncMonitor.MVD_OnlineActivition(strProductKey, strActivateUrl, IntPtr.Zero, pdKeyID);
            }
            else
            {
                SingleInstance<Logger>.GetInstance().log.Error("driver error!");
                nRet = -6;    // encryption runtime not running
                return;
            }

            if (0 != nRet)
            {
                var data = new byte[512];
                // The native call fills the 512-byte buffer with the last error text, which is
                // only logged; the caller still sees the nonzero nRet.
                MVDEncMonitor.MVD_GetLastErrorMsg(data);
                string strErr = Encoding.Default.GetString(data).Trim();
                SingleInstance<Logger>.GetInstance().log.Info(strErr);
                return;
            }
        }

        /// <summary>
        /// Reads the whole license file as text and hands it to the native update call; a missing
        /// or unreadable file throws, and the exception reaches the catch in Activate_Click.
        /// </summary>
        private void ActiveOffLine(string strLicensePath, ref int nRet)
        {
            string strLicense = File.ReadAllText(strLicensePath);
            nRet = MVDEncMonitor.MVD_UpdateLicenseInfo(strLicense);
        }
        #endregion

        #region Function
        /// <summary>
        /// Accepts only digits, lowercase a to z and '-', so "ab-12" passes while "Ab" or an empty
        /// or blank string fails.
        /// </summary>
        private static bool IsProperKeyWord(string _string)
        {
            if (string.IsNullOrWhiteSpace(_string))
            {
                return false;
            }
            else
            {
                foreach (var c in _string)
                {
                    if ((c < '0' || c > '9') && (c < 'a' || c > 'z') && (c != '-'))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private static bool IsProperEmail(string _string)
        {
            if (string.IsNullOrWhiteSpace(_string))
            {
                return false;
            }
            else
            {
                foreach (var c in _string)
                {
                    if ((c < '0' || c > '9') && (c < 'a' || c > 'z') && (c < 'A' || c > 'Z') && (c != '@') && (c != '.') && (c != '_'))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Undoes the text added by the first change of a paste: it removes AddedLength characters
        /// at the change's offset and puts the caret there; an empty change array throws on
        /// change[0].
        /// </summary>
        private void DelPasteText(TextBox tb, TextChange[] change)
        {
            if (tb.Text.Length < change[0].AddedLength)
            {
                return;
            }
            int pos = change[0].Offset;
            tb.Text = tb.Text.Remove(pos, change[0].AddedLength);
            tb.Select(pos, 0);
        }

        /// <summary>
        /// Requires exactly four dashes at indexes 8, 13, 18 and 23, an 8-4-4-4 layout such as
        /// "XXXXXXXX-XXXX-XXXX-XXXX-..."; the length after index 23 is not checked, and a string
        /// with four dashes but fewer than 24 characters makes ElementAt throw.
        /// </summary>
        private bool CheckProductKey(string strKey)
        {
            int nCount = 0;
            foreach (char ch in strKey.ToList())
            {
                if (ch == '-')
                {
                    nCount++;
                }
            }

            if ((nCount == 4) &&
                (strKey.ElementAt(8) == '-') &&
                (strKey.ElementAt(13) == '-') &&
                (strKey.ElementAt(18) == '-') &&
                (strKey.ElementAt(23) == '-'))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Turns a day of the year into month and day by subtracting month lengths in turn.
        /// Example, not leap, nDays 60: 60-31=29, 29-28=1, then 1-31 is negative, so month 3, day
        /// 1. In a leap year 60-31=29, 29-29=0, so month 2, day 29.
        /// </summary>
        private void GetMonthAndDay(bool bLeapYear, int nDays, ref int nMonth, ref int nDay)
        {
            int nTempDays = 0;
            int[] nMonthDay;
            if (bLeapYear)    //leap year
            {
                nMonthDay = new int[] { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            }
            else
            {
                nMonthDay = new int[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            }

            for (int i = 0; i < 12; i++)
            {
                nTempDays = nDays - nMonthDay[i];
                if (nTempDays <= 0)
                {
                    nMonth = i + 1;
                    // A zero remainder means the day is the last of that month, so nDay takes the
                    // month length; if nDays exceeds the year's days the loop ends without setting
                    // nMonth or nDay.
                    if (nTempDays == 0)
                    {
                        nDay = nMonthDay[i];
                    }
                    else
                    {
                        nDay = nDays;
                    }
                    break;
                }
                else
                {
                    nDays = nTempDays;
                    continue;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the index of the first zero byte, or the array length when there is none, so the
        /// native text is cut at its NUL terminator.
        /// </summary>
        private int GetByteLen(byte[] byteArray)
        {
            int nLen = 0;
            for (; nLen < byteArray.Length; nLen++)
            {
                if (0 == byteArray[nLen])
                {
                    break;
                }
            }
            return nLen;
        }

        private int GetKeyInfo(AUTH_INFO_OCCASION enOccasion, string strFileName)
        {
            MVD_ENC_INFO_CMD_TYPE enCmd = MVD_ENC_INFO_CMD_TYPE.MVD_INFO_CMD_UNDEFINE;
            MVD_ENC_INFO_SCOPE_TYPE enScope = MVD_ENC_INFO_SCOPE_TYPE.MVD_INFO_SCOPE_UNDEFINE;
            string strKeyID = "";

            // AUTH_KEY_LIST and AUTH_KEY_JUDGY both ask for the keys reachable on the local host;
            // the old-key case asks for update data for the stored soft key ID, and the new-key
            // case for the host fingerprint. Other values keep the undefined command and scope and
            // are still passed to the native call.
            switch (enOccasion)
            {
                case AUTH_INFO_OCCASION.AUTH_KEY_LIST:
                case AUTH_INFO_OCCASION.AUTH_KEY_JUDGY:
                    enCmd = MVD_ENC_INFO_CMD_TYPE.MVD_INFO_CMD_ACCESSIBLE_KEYS;
                    enScope = MVD_ENC_INFO_SCOPE_TYPE.MVD_INFO_SCOPE_LOCALHOST;
                    break;

                case AUTH_INFO_OCCASION.AUTH_COLLECT_OLD_KEY:
                    enCmd = MVD_ENC_INFO_CMD_TYPE.MVD_INFO_CMD_UPDATE_C2V;
                    enScope = MVD_ENC_INFO_SCOPE_TYPE.MVD_INFO_SCOPE_SPECIFIED_KEYID;
                    strKeyID = _strSoftKeyId;
                    break;

                case AUTH_INFO_OCCASION.AUTH_COLLECT_NEW_KEY:
                    enCmd = MVD_ENC_INFO_CMD_TYPE.MVD_INFO_CMD_FINGERPRINT;
                    enScope = MVD_ENC_INFO_SCOPE_TYPE.MVD_INFO_SCOPE_LOCALHOST;
                    break;

                default:
                    break;
            }

            byte[] bInfoBuf = new byte[1024];
            UInt32 nInfolen = 1024;
            int nRet = MVDEncMonitor.MVD_GetInfo(enCmd, enScope, strKeyID, bInfoBuf, ref nInfolen);
            // retry with the required buffer size
            if (nRet != 0 && nRet == unchecked((int)0x8014000C))
            {
                // The code relies on the first call having written the needed length into
                // nInfolen; the extra byte keeps room for a terminating zero that GetByteLen stops
                // at.
                bInfoBuf = new byte[nInfolen + 1];
                nRet = MVDEncMonitor.MVD_GetInfo(enCmd, enScope, strKeyID, bInfoBuf, ref nInfolen);
            }
            if (nRet == 0)
            {
                // The file is written only on success, as UTF-8 text up to the first zero byte; on
                // failure nothing is written and the native code is returned.
                File.WriteAllText(strFileName, Encoding.UTF8.GetString(bInfoBuf, 0, GetByteLen(bInfoBuf)));
            }

            return nRet;
        }

        private bool IsSoftEncryptRteExist()
        {
            // Returns true only when processes with both names are running; the names are given
            // without the .exe extension, as GetProcessesByName expects.
            if (Process.GetProcessesByName("hasplms").ToList().Count > 0 && Process.GetProcessesByName("hasplmv").ToList().Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsEmailValid(string email)
        {
            // Requires word characters before and after '@', a dot before the last part, and
            // allows '-', '+', '.' and apostrophe between word runs, ignoring case.
            return Regex.IsMatch(email, "^\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Starts _strProcessPath directly, without the shell and with no console window; an empty
        /// path makes Process.Start throw, which Activate_Click catches and only logs.
        /// </summary>
        private void StartProcess()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = _strProcessPath;
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            Process.Start(startInfo);
        }

        private void UpdateBtnActiveStatus()
        {
            try
            {
                // Online mode needs a non-empty product key, offline mode needs a chosen license
                // file; _bIsOnline starts false, so the offline rule holds until the online tab is
                // clicked.
                if (_bIsOnline)
                {
                    if (String.IsNullOrEmpty(ProductKeyText.Text))
                    {
                        SaveButton.IsEnabled = false;
                    }
                    else
                    {
                        SaveButton.IsEnabled = true;
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(_activeFilePath))
                    {
                        SaveButton.IsEnabled = false;
                    }
                    else
                    {
                        SaveButton.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        #region event
        /// <summary>
        /// Offline tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabItemOffLine_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _bIsOnline = false;
            UpdateBtnActiveStatus();
        }

        /// <summary>
        /// online tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabItemOnLine_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _bIsOnline = true;
            UpdateBtnActiveStatus();
        }

        /// <summary>
        /// Close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is only valid while the left button is down, hence the check.
                this.DragMove();
            }
        }

        /// <summary>
        /// Offline active
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpLoadBtn_Click(object sender, RoutedEventArgs e)
        {
            // The handler already runs on the UI thread, so Dispatcher.Invoke runs the body right
            // away.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    string strFile = "";
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.RestoreDirectory = false;
                    dlg.Filter = "(*.v2c) | *.v2c";
                    // Show Dialog box
                    if (dlg.ShowDialog() == true)
                    {
                        strFile = dlg.FileName;
                        if (string.IsNullOrWhiteSpace(strFile) == false)
                        {

                            string strSuffix = strFile.Substring(strFile.LastIndexOf('.') + 1);
                            // The suffix check is case-sensitive, so only "v2c" and "V2C" pass and
                            // a name such as "x.V2c" is rejected with the upload-failed message.
                            if ((strSuffix != "v2c" && strSuffix != "V2C"))
                            {
                                string strfailed = SingleInstance<LanguageResources>.GetInstance().GetResource("encUploadFailed").ToString();
                                MessageWindow winError = new MessageWindow(strfailed, false);
                                winError.ShowDialog(this);
                                return;
                            }
                            
                            // _activeFilePath drives the Save button state, while
                            // LicensePathText.Text is what Activate_Click later reads as the
                            // license path.
                            _activeFilePath = strFile;
                            LicensePathText.Text = strFile;
                            LicensePathText.ToolTip = strFile;
                            UpdateBtnActiveStatus();
                        }
                    }

                }
                catch
                {
                    string strfailed = SingleInstance<LanguageResources>.GetInstance().GetResource("encUploadFailed").ToString();
                    MessageWindow winError1 = new MessageWindow(strfailed, false);
                    winError1.ShowDialog(this);
                }
            });
        }

        /// <summary>
        /// Collect monitor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CollectBtn_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                int nRet = 0;
                try
                {
                    // 0 means a soft key ID was found at startup and its update data is collected;
                    // 1 means none was found and the host fingerprint is collected instead.
                    int nClassify = string.IsNullOrEmpty(_strSoftKeyId) ? 1 : 0;

                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "(*.c2v)|*.c2v";
                    dlg.RestoreDirectory = false;
                    if (dlg.ShowDialog() == true)
                    {
                        CollectstatusText.Text = SingleInstance<LanguageResources>.GetInstance().GetResource("encCollecting").ToString();
                        CollectImage.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_loading1.png"));

                        string strFileName = dlg.FileName;
                        if (File.Exists(strFileName))
                        {
                            FileInfo fileInfo = new FileInfo(strFileName);
                            // File.Delete throws on a read-only file, so the attribute is reset to
                            // Normal before deleting.
                            if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            {
                                fileInfo.Attributes = FileAttributes.Normal;
                            }
                            File.Delete(strFileName);
                        }
                        string strPathName = System.IO.Path.GetDirectoryName(strFileName);
                        // A bare file name has an empty directory part and is skipped; otherwise a
                        // missing folder is created so the native result can be written.
                        if (!String.IsNullOrEmpty(strPathName) && !Directory.Exists(strPathName))
                        {
                            Directory.CreateDirectory(strPathName);
                        }

                        if (nClassify == 0)
                        {
                            nRet = GetKeyInfo(AUTH_INFO_OCCASION.AUTH_COLLECT_OLD_KEY, strFileName);
                        }
                        else if (nClassify == 1)
                        {
                            nRet = GetKeyInfo(AUTH_INFO_OCCASION.AUTH_COLLECT_NEW_KEY, strFileName);
                        }

                        // A zero code from GetKeyInfo means the file was written; any nonzero
                        // code, or an exception from the file steps, shows the failed text and
                        // error icon.
                        if (0 == nRet)
                        {
                            CollectstatusText.Text = SingleInstance<LanguageResources>.GetInstance().GetResource("encCollected").ToString();
                            CollectImage.Source = CollectImage.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_ok1.png"));
                            string strfailed = SingleInstance<LanguageResources>.GetInstance().GetResource("encCollected").ToString();
                            MessageWindow winerrorMessage = new MessageWindow(strfailed, false);
                            winerrorMessage.ShowDialog(this);

                            SingleInstance<Logger>.GetInstance().log.Info("Collect success");
                        }
                        else
                        {
                            CollectstatusText.Text = SingleInstance<LanguageResources>.GetInstance().GetResource("encCollectFailed").ToString(); 
                            CollectImage.Source = CollectImage.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_error.png"));
                            string strfailed = SingleInstance<LanguageResources>.GetInstance().GetResource("encCollectFailed").ToString();
                            MessageWindow winerror = new MessageWindow(strfailed, false);
                            winerror.ShowDialog(this);

                            SingleInstance<Logger>.GetInstance().log.Info("Collect failed");
                        }
                    }
                }
                catch
                {
                    CollectstatusText.Text = SingleInstance<LanguageResources>.GetInstance().GetResource("encCollectFailed").ToString(); 
                    CollectImage.Source = CollectImage.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_error.png"));
                    string strfailed = SingleInstance<LanguageResources>.GetInstance().GetResource("encCollectFailed").ToString();
                    MessageWindow winerror1 = new MessageWindow(strfailed, false);
                    winerror1.ShowDialog(this);
                    SingleInstance<Logger>.GetInstance().log.Info("Collect error");
                }
            });
        }

        /// <summary>
        /// Active
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            // Starts at -1 so that a path that returns without setting nRet counts as a failure.
            int nRet = -1;    
            try
            {
                // input productkey
                string strProductKey = ProductKeyText.Text;
                bool bOnLine = _bIsOnline;
                // Offline activation uses the text box path, which UpLoadBtn_Click sets together
                // with _activeFilePath.
                string strLicensePath = LicensePathText.Text;

                if (bOnLine)
                {
                    ActiveOnLine(strProductKey, ref nRet);
                }
                else
                {
                    ActiveOffLine(strLicensePath, ref nRet);
                }
                if (0 == nRet)
                {
                    string strsucc = SingleInstance<LanguageResources>.GetInstance().GetResource("encSuccess").ToString();
                    MessageWindow activesuccessWin = new MessageWindow(strsucc, false);
                    activesuccessWin.ShowDialog(this);

                    // A failed process start is only logged, so the window still closes after a
                    // successful activation.
                    try
                    {
                        this.StartProcess();
                    }
                    catch (Exception)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("[path={0}]start process failed", _strProcessPath);
                    }
                       
                    this.Close();
                }
                else    
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={0}] Activate failed", nRet);
                    // Nonzero codes, both the local negative ones and native ones, are turned into
                    // message text by EncConstants.GetError.
                    string strERR = EncConstants.GetError(nRet);
                    MessageWindow winerror = new MessageWindow(strERR, false);
                    winerror.ShowDialog(this);
                }
            }
            catch (Exception error)
            {
                // Any exception from either activation path, such as an unreadable license file or
                // a malformed product key, ends here with the generic error text.
                string strfailed = SingleInstance<LanguageResources>.GetInstance().GetResource("encError").ToString();
                MessageWindow winError = new MessageWindow(strfailed, false);
                winError.ShowDialog(this);
                SingleInstance<Logger>.GetInstance().log.InfoFormat("Activate failed:{0}", error.Message);
            }
        }

        /// <summary>
        /// Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TextBox_Changed(object sender, TextChangedEventArgs e)
        {
            // Each change of the product key box re-evaluates whether Save is enabled.
            UpdateBtnActiveStatus();
        }
        #endregion
    }
}
