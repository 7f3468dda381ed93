/*
 * One window serves three admin-password flows, chosen by the constructor's mode: setting a
 * password, logging in, and removing it. The constructor shows the header and input panel for that
 * mode. The save button then validates the input through the shared core utility object, updates
 * its IsLogin and HaveSetPassword flags, refreshes the menu page's display and closes. Any failed
 * check leaves the window open with a localized tip so the user can retry, and exceptions are
 * logged rather than surfaced.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using HIK.Toolkit.WPF.CustomControls;
using CodeMasterCli.Pages.MenuPage;
using CodeMasterCli.ComponentUtils;
using System.Security.Cryptography;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Selects which panel the constructor shows and which branch btnSave_Click runs.
        /// </summary>
        public enum LoginType
        {
            SET_PASSWD,
            LOGIN_ADMIN,
            CANCEL_PASSWD
        };
        private LoginType m_eType;
        private CodeMasterMenuPage m_cMenuPage;
        /// <summary>
        /// Passed in by the caller, so the flag changes made here land on the caller's instance.
        /// </summary>
        private ComponentCoreUtils _coreUtils;
        public LoginWindow(LoginType eType, CodeMasterMenuPage cMenuPage, ComponentCoreUtils coreUtils)
        {
            InitializeComponent();

            try
            {
                m_eType = eType;
                m_cMenuPage = cMenuPage;
                _coreUtils = coreUtils;
                if (eType == LoginType.SET_PASSWD)
                {
                    textHeader.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPageAdminPawSetting") as string;
                    panelSetPasswd.Visibility = Visibility.Visible;
                    // Only the set-password mode may resize: the localized resources can supply a
                    // wider width, and an empty or missing value keeps the XAML width.
                    string strWidth = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPageSetPasswordWidth") as string;
                    if (!string.IsNullOrEmpty(strWidth))
                    {
                        this.Width = double.Parse(strWidth);
                    }
                }
                else if (eType == LoginType.LOGIN_ADMIN)
                {
                    textHeader.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPageAdminLoad") as string;
                    panelLoginPasswd.Visibility = Visibility.Visible;
                }
                else if (eType == LoginType.CANCEL_PASSWD)
                {
                    textHeader.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPageAdminPawCanel") as string;
                    panelCancelPasswd.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // A failure while loading resources is only logged; the window still opens with
                // whatever had been set before the exception.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            
        }

        private string EncodePasswd(string strPasswd)
        {
            using (SHA256 sha256 = new SHA256CryptoServiceProvider())
            {
                byte[] input = Encoding.Unicode.GetBytes(strPasswd);
                byte[] outPutBytes = sha256.ComputeHash(input);
                return Encoding.Default.GetString(outPutBytes);
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_eType == LoginType.SET_PASSWD)
                {
                    // Mismatch is checked before emptiness, so two empty boxes pass this test and
                    // reach the empty-password message.
                    if (textPasswd.Password != textPasswdConfirm.Password)
                    {
                        textTip.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPagePasswordUnlike") as string;
                        return;
                    }
                    else if (textPasswd.Password == "")
                    {
                        textTip.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPagePasswordNull") as string;
                        return;
                    }

                    if (!_coreUtils.SetPassword(textPasswd.Password))
                    {
                        textTip.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPageSettingPasswordError") as string;
                        return;
                    }
                    m_cMenuPage.SetPasswdDisplay();
                    // The login flag is cleared; in this window only the LOGIN_ADMIN branch sets
                    // it back to true.
                    _coreUtils.IsLogin = false;
                    _coreUtils.HaveSetPassword = true;
                    Close();
                }
                else if (m_eType == LoginType.LOGIN_ADMIN)
                {
                    // A wrong password only shows a tip; the window stays open for another attempt
                    // and IsLogin is untouched.
                    if(!_coreUtils.CheckPassword(textLoginPasswd.Password))
                    {
                        textTip.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPagePasswordError") as string;
                        return;
                    }
                    
                    _coreUtils.IsLogin = true;
                    m_cMenuPage.SetLoginPasswdDisplay();
                    
                    Close();
                }
                else if (m_eType == LoginType.CANCEL_PASSWD)
                {
                    // Removal requires the current password first, so the protection can't be
                    // dropped without knowing it.
                    if(!_coreUtils.CheckPassword(textCancelPasswd.Password))
                    {
                        textTip.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPagePasswordError") as string;
                        return;
                    }

              
                    // Removal is stored as an empty password through the same SetPassword call
                    // used for setting one.
                    if (!_coreUtils.SetPassword(""))
                    {
                        textTip.Text = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("loginPageCancelPasswordError") as string;
                        return;

                    }
                    
                    // The display and flag change only after the store succeeded, so a failed
                    // removal leaves HaveSetPassword as it was.
                    m_cMenuPage.SetCancelPasswdHide();
                    _coreUtils.HaveSetPassword = false;
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the core utility or the menu page are logged and the window
                // stays open.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
