/*
 * An edit form for six software-info fields, bound through _infoShow as the DataContext. The
 * constructor starts a background thread that fetches the stored info with ComponentCoreUtils and
 * copies it into _infoShow on the UI thread. Saving copies the bound values into a new entity on
 * another background thread and calls SetSoftwareInfo. It then returns to the UI thread to show
 * the result tip and re-enable the save button.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.Show;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// SoftInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SoftInfoWindow
    {
        private SoftwareInfoShow _infoShow = new SoftwareInfoShow();

        public SoftInfoWindow()
        {
            InitializeComponent();
            // The bindings read and write this object, so Save sees whatever the user typed.
            this.DataContext = _infoShow;
            // Loading runs off the UI thread; IsBackground keeps the thread from holding the
            // process open after exit.
            new Thread(Init) { IsBackground = true }.Start();
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) this.DragMove();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so that a second click cannot start a parallel save; it is re-enabled only
            // after SetSoftwareInfo returns, and if an exception is caught the button stays
            // disabled.
            btnSave.IsEnabled = false;
            new Thread(Save) { IsBackground = true }.Start();

        }

        private void Init()
        {
            try
            {
                ComponentCoreUtils util = new ComponentCoreUtils();
                var infoMsg = util.GetSoftwareInfo();
                // When nothing is returned, the fields keep their current values and no error is
                // logged.
                if (infoMsg == null || infoMsg.SoftwareInfo == null) return;
                // Property changes that drive the bindings are applied on the window's dispatcher
                // thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _infoShow.SystemCode = infoMsg.SoftwareInfo.systemCode;
                    _infoShow.ProjectId = infoMsg.SoftwareInfo.projectId;
                    _infoShow.Name = infoMsg.SoftwareInfo.name;
                    _infoShow.Custom = infoMsg.SoftwareInfo.custom;
                    _infoShow.UserName = infoMsg.SoftwareInfo.userName;
                    _infoShow.ProjectAddress = infoMsg.SoftwareInfo.projectAddress;
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        private void Save()
        {
            try
            {
                // A fresh entity is built from the bound values, so a field the user cleared is
                // saved as it stands.
                SoftwareInfoEntity info = new SoftwareInfoEntity();
                info.SoftwareInfo = new SoftwareInfo();
                info.SoftwareInfo.systemCode = _infoShow.SystemCode;
                info.SoftwareInfo.projectId = _infoShow.ProjectId;
                info.SoftwareInfo.name = _infoShow.Name;
                info.SoftwareInfo.custom = _infoShow.Custom;
                info.SoftwareInfo.userName = _infoShow.UserName;
                info.SoftwareInfo.projectAddress = _infoShow.ProjectAddress;
                ComponentCoreUtils util = new ComponentCoreUtils();
                bool isSucess = util.SetSoftwareInfo(info);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The tip reports the boolean from SetSoftwareInfo; the window itself is
                    // passed along with it.
                    SingleInstance<CommonHelper>.GetInstance().SaveResultTip(isSucess, this);
                    btnSave.IsEnabled = true;
                }));

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }
    }
}
