/*
 * Lets the user pick one of a component's cameras, watch its live preview and edit its settings,
 * and asks whether to save or roll back when the selection changes or the window closes. Loading
 * fetches the camera list from ComponentSDKManager as JSON, adds one radio button for each camera
 * with status "OK", and selects the first. The preview's picture-box handle then goes to
 * CameraHandler, and an AutoLayoutPageControl is built from the factory's getter and setter
 * delegates. currentRadioButton is the shared state that every load reads, so it must be set
 * before the video and config are loaded. Saving or rolling back resets the remembered main-camera
 * serial, and closing reports the current main camera through the refreshMainCameraIcon callback.
 */
namespace CodeMasterCli.Windows
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.IO;
    using System.Windows.Controls;
    using CodeMasterCli.Utils;
    using CodeMasterCli.Factory;
    using CodeMasterCli.Model.CameraConfig;
    using CodeMasterCli.Model.ResourcesManger;
    using WindowsFormsHost = System.Windows.Forms.Integration.WindowsFormsHost;
    using CodeMasterCli.Model.ImageDisplay;
    using CodeMasterCli.Pages.ConfigPages;

    /// <summary>
    /// CameraConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraConfigWindow : Window
    {
        /// <summary>
        /// 一屏显示radioButton个数
        /// </summary>
        private const int canShowRadioButtonCount = 5;

        /// <summary>
        /// 当前组建Id
        /// </summary>
        private int componentId;

        /// <summary>
        /// 刷新主相机Icon
        /// </summary>
        private Action<string> refreshMainCameraIcon;

        /// <summary>
        /// 存储radioButton集合
        /// </summary>
        private List<RadioButton> radioButtonList = new List<RadioButton>();

        /// <summary>
        /// radioButton显示集合开始位置
        /// </summary>
        private int radioButtonStartIndex;

        /// <summary>
        /// 当前选中的相机信息
        /// </summary>
        private RadioButton currentRadioButton;

        /// <summary>
        /// 所有相机信息
        /// </summary>
        private CameraModelResult cameraModelResult;

        /// <summary>
        /// 主相机
        /// </summary>
        private CameraModel mainCameraModel;

        /// <summary>
        /// Getter delegates for the selected camera's settings. The component's factory clears and
        /// refills them on each InitConfigContent, and they are then passed to the
        /// AutoLayoutPageControl.
        /// </summary>
        private List<Func<string, string>> GetConfigList = new List<Func<string, string>>();

        /// <summary>
        /// Setter delegates, filled by the same factory call as GetConfigList and passed with it to
        /// the page control.
        /// </summary>
        private List<Func<string, string>> SetConfigList = new List<Func<string, string>>();

        /// <summary>
        /// 原始主相机序列号
        /// </summary>
        private string originalMainCameraSerial;

        /// <summary>
        /// 当前自动布局控件
        /// </summary>
        private AutoLayoutPageControl currentAutoLayoutPageControl;

        /// <summary>
        /// 当前主相机序列号
        /// </summary>
        private string currentMainCameraSerial;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CameraConfigWindow(int componentId, Action<string> refreshMainCameraIcon)
        {
            // InitializeComponent must run first because InitAllContent uses named XAML elements
            // such as radioButtonDockPanel, picView and gridCameraConfig.
            this.InitializeComponent();
            this.componentId = componentId;
            this.refreshMainCameraIcon = refreshMainCameraIcon;
            InitAllContent();
        }

        /// <summary>
        /// 初始化页面所有内容
        /// </summary>
        private void InitAllContent()
        {
            // The camera list has to be loaded first, since the buttons, the preview size and the
            // original main-camera serial are all read from it.
            InitCameraModelList();
            // Captured here and reset only by a save; SaveTip compares it with
            // currentMainCameraSerial to decide whether a prompt is needed.
            originalMainCameraSerial = this.mainCameraModel == null ? string.Empty : this.mainCameraModel.cameraSerial;
            // Selecting the first button sets currentRadioButton, which both following loads
            // depend on. With no "OK" camera, the video area keeps the no-video image and no
            // config page is built.
            InitRadioButtonListContent();
            InitVideoContent();
            InitConfigContent();
        }

        /// <summary>
        /// Asks the SDK for the component's cameras, logs the raw JSON and deserializes it; the
        /// main camera is the first entry whose mainCamera flag is true. If the result or its
        /// result part is null, mainCameraModel keeps whatever it held before, and
        /// currentMainCameraSerial follows it, becoming empty when it is null. It is also called on
        /// rollback and on closing to re-read which camera is main.
        /// </summary>
        private void InitCameraModelList()
        {
            string cameraList = ComponentSDKManager.GetCameraList(componentId);
            SingleInstance<Logger>.GetInstance().log.Info("InitCameraModelList:GetCameraList Is " + cameraList);
            this.cameraModelResult = SingleInstance<JsonHelper>.GetInstance().DeserializeObject<CameraModelResult>(cameraList);
            if (cameraModelResult != null && cameraModelResult.result != null)
            {
                this.mainCameraModel = cameraModelResult.result.CameraList.Find(n => n.mainCamera == true);
            }
            currentMainCameraSerial = this.mainCameraModel == null ? string.Empty : this.mainCameraModel.cameraSerial;
        }

        /// <summary>
        /// 初始化radioButtonXaml列表中数据
        /// </summary>
        private void InitRadioButtonListContent()
        {
            try
            {
                if (this.radioButtonDockPanel.Children != null)
                {
                    // Keeps only the arrow panel, the last child; camera buttons are inserted before it.
                    this.radioButtonDockPanel.Children.RemoveRange(0, this.radioButtonDockPanel.Children.Count - 1);
                }
                // The buttons are rebuilt from scratch, so the list is cleared together with the
                // panel to keep radioButtonList matching what is shown.
                radioButtonList.Clear();
                foreach (var item in this.cameraModelResult.result.CameraList)
                {
                    // Cameras with any other status get no button but stay in cameraModelResult,
                    // so lookups by serial still find them.
                    if (item.cameraStatus == "OK")
                    {
                        CreateRadioButton(item.cameraSerial, item.cameraName);
                    }
                }
                // Paging restarts at the first button after a rebuild.
                radioButtonStartIndex = 0;
                if (radioButtonList.Count > 0)
                {
                    // currentRadioButton is assigned before IsChecked so the Checked handler sees
                    // the same serial and skips a reload. At first load
                    // currentAutoLayoutPageControl is still null, so no save prompt appears
                    // either.
                    this.currentRadioButton = radioButtonList[0];
                    this.currentRadioButton.IsChecked = true;
                    ReloadRadioButtonListShow();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 初始化相机配置里的视频数据
        /// </summary>
        private void InitVideoContent()
        {
            // The placeholder is drawn first, so the picture box shows it whenever the checks
            // below keep the video from starting.
            SetNoVideoImg();
            if (this.currentRadioButton != null && currentRadioButton.Tag != null && currentRadioButton.Content != null && this.cameraModelResult != null && this.cameraModelResult.result != null && this.cameraModelResult.result.CameraList != null)
            {
                CameraModel cameraModel = cameraModelResult.result.CameraList.Find(n => n.cameraSerial == this.currentRadioButton.Tag.ToString());
                if (cameraModel != null)
                {
                    // Here the preview area is a fixed 330 by 247.5 box rather than the host's
                    // measured size, and the host is fitted inside it to the camera's aspect
                    // ratio.
                    SetCameraWidthAndHeight(cameraModel.CameraWidth, cameraModel.CameraHeight, 330, 247.5, this.picViewHost);
                }
                // The WinForms picture box handle is passed as an int so CameraHandler can target
                // that window, along with the serial, the name and the whole camera list.
                SingleInstance<CameraHandler>.GetInstance().InitVideoContent(componentId, currentRadioButton.Tag.ToString(), currentRadioButton.Content.ToString(), this.picView.Handle.ToInt32(), this.cameraModelResult);
            }
        }

        /// <summary>
        /// Fits the WindowsFormsHost inside the given box while keeping the camera's aspect ratio,
        /// on the UI thread through Dispatcher.Invoke. With the 330 by 247.5 box (ratio 1.333), a
        /// 1920 by 1080 camera (ratio 1.778) is wider, so the width stays 330 and the height
        /// becomes 330 / 1.778 ≈ 185.6. A 1280 by 1024 camera (ratio 1.25) is narrower, so the
        /// height stays 247.5 and the width becomes 1.25 × 247.5 ≈ 309.4. When only the box has a
        /// zero side, nothing changes.
        /// </summary>
        private void SetCameraWidthAndHeight(double cameraWidth, double cameraHeight, double gridActualWidth, double gridActualHeight, WindowsFormsHost wFH)
        {
            this.Dispatcher.Invoke(() =>
            {
                //如果相机的宽高都不等于0，并且grid的宽高都不等于0.那么此时需要根据比例来设置相机预览图片显示的大小
                if (gridActualWidth != 0 && gridActualHeight != 0 && cameraWidth != 0 && cameraHeight != 0)
                {
                    //Grid的宽高比
                    double actualWidthHeightRatio = gridActualWidth / gridActualHeight;
                    //相机的宽高比
                    double cameraWidthHeightRatio = cameraWidth / cameraHeight;
                    //如果grid的宽高比大于相机宽高，那么按照高度来缩放
                    if (actualWidthHeightRatio > cameraWidthHeightRatio)
                    {
                        wFH.Width = cameraWidthHeightRatio * gridActualHeight;
                        wFH.Height = gridActualHeight;
                    }//否则，按宽度来缩放
                    else
                    {
                        wFH.Width = gridActualWidth;
                        wFH.Height = gridActualWidth / cameraWidthHeightRatio;
                    }
                }
                else
                {
                    //相机的宽或者高有一个等于0，此时不进行视频显示，判断当前控件宽和高不等于0就设置为grid显示的宽或者高
                    if (cameraWidth == 0 || cameraHeight == 0)
                    {
                        if (gridActualWidth > 0)
                        {
                            wFH.Width = gridActualWidth;
                        }
                        if (gridActualHeight > 0)
                        {
                            wFH.Height = gridActualHeight;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 初始化相机配置里的参数数据
        /// </summary>
        private void InitConfigContent()
        {
            try
            {
                // Without a selected camera no page is built, and any earlier page stays in the
                // grid.
                if (currentRadioButton == null)
                {
                    return;
                }
                // The factory is looked up per component. If none is found, the delegate lists
                // keep their previous contents and the page is still built from them.
                BaseFactory factory = SingleInstance<FactoryContext>.GetInstance().GetFactory(this.componentId);
                if (factory != null)
                {
                    GetConfigList.Clear();
                    SetConfigList.Clear();
                    factory.GetCameraConfigList(this.GetConfigList, this.SetConfigList);
                }
                string cameraSerial = string.Empty;
                string cameraName = string.Empty;
                if (this.currentRadioButton.Tag != null)
                {
                    cameraSerial = currentRadioButton.Tag.ToString();
                }
                if (this.currentRadioButton.Content != null)
                {
                    cameraName = currentRadioButton.Content.ToString();
                }
                // A fresh page control is created on each call, and the old one is removed from
                // the grid below.
                currentAutoLayoutPageControl = new AutoLayoutPageControl(this.GetConfigList, this.SetConfigList, cameraSerial, cameraName);
                if (gridCameraConfig.Children.Count > 0)
                {
                    // Both children and row definitions are cleared, so the grid always holds
                    // exactly one Auto-height row with the page in row 0.
                    this.gridCameraConfig.Children.RemoveRange(0, this.gridCameraConfig.Children.Count);
                    this.gridCameraConfig.RowDefinitions.RemoveRange(0, gridCameraConfig.RowDefinitions.Count);
                }
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = GridLength.Auto;
                this.gridCameraConfig.RowDefinitions.Add(rowDefinition);
                currentAutoLayoutPageControl.SetValue(Grid.RowProperty, 0);
                currentAutoLayoutPageControl.Margin = new Thickness(32, -5, 0, 0);
                this.gridCameraConfig.Children.Add(currentAutoLayoutPageControl);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 只有无视频图片
        /// </summary>
        private void SetNoVideoImg()
        {
            // The language resource supplies the image file name. The file is read from
            // Resources/Img under the grandparent of the current working directory, so the result
            // depends on where the process was started.
            string imagePath = SingleInstance<LanguageResources>.GetInstance().GetResource("CameraNoVideo").ToString();
            string absolutePath = Directory.GetParent(Environment.CurrentDirectory).Parent.FullName + "/Resources/Img/" + imagePath;
            this.picView.Image = DisplayImage.GetImageFromFile(absolutePath);
        }

        #region RadioButton相关

        /// <summary>
        /// 创建RadioButton
        /// </summary>
        /// <param name="cameraSerial">相机序列号</param>
        /// <param name="cameraName">相机名称</param>
        private void CreateRadioButton(string cameraSerial, string cameraName)
        {
            // The rest of the window identifies a camera by comparing the Tag strings of these
            // buttons, not the button objects.
            RadioButton radioButtonItem = new RadioButton();
            if (Application.Current != null && Application.Current.Resources != null)
            {
                radioButtonItem.Style = Application.Current.Resources["CameraBtnStyle"] as System.Windows.Style;
            }
            // Both handlers are attached to every button, so a selection change raises Unchecked
            // on the old button, which may show the save prompt, and Checked on the new one, which
            // reloads.
            radioButtonItem.Unchecked += RadioButton_Unchecked;
            radioButtonItem.Checked += RadioButton_Checked;
            //绑定相机显示名称
            radioButtonItem.Content = cameraName;
            //绑定序列号
            radioButtonItem.Tag = cameraSerial;
            //加入到XAML文件中
            this.radioButtonDockPanel.Children.Insert(this.radioButtonDockPanel.Children.Count - 1, radioButtonItem);
            //加入到当前窗体的RadioButton集合中
            radioButtonList.Add(radioButtonItem);
        }

        /// <summary>
        /// 重新加载显示RadioButton集合并且右上角的两个按钮能否点击
        /// </summary>
        private void ReloadRadioButtonListShow()
        {
            // Shows at most canShowRadioButtonCount buttons, starting at radioButtonStartIndex,
            // and enables each arrow only when there is more to scroll in that direction.
            try
            {
                //大于一屏显示的数量就显示按钮，否则按钮隐藏
                if (radioButtonList.Count > canShowRadioButtonCount)
                {
                    this.BtnLeftRightDockPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    this.BtnLeftRightDockPanel.Visibility = Visibility.Collapsed;
                }

                //将所有的RadioButton隐藏
                for (int i = 0; i < radioButtonList.Count; i++)
                {
                    radioButtonList[i].Visibility = Visibility.Collapsed;
                }
                //一屏相机按钮显示个数
                int endIndex = radioButtonList.Count - radioButtonStartIndex > canShowRadioButtonCount ? radioButtonStartIndex + canShowRadioButtonCount : radioButtonList.Count;
                // Example with 7 buttons: start 0 gives endIndex 5, shows buttons 0–4, disables
                // left and enables right because 0 + 5 < 7. Start 2 gives endIndex 7, shows
                // buttons 2–6, enables left and disables right because 2 + 5 ≥ 7.
                for (int i = radioButtonStartIndex; i < endIndex; i++)
                {
                    radioButtonList[i].Visibility = Visibility.Visible;
                }

                //一屏显示的RadioButton是第一个就让左箭头不能点击，否则能点击
                if (radioButtonStartIndex == 0)
                {
                    this.BtnLeftMove.IsEnabled = false;
                }
                else
                {
                    this.BtnLeftMove.IsEnabled = true;
                }

                //判断RadioButton集合显示到最后一个了就让右箭头不能点击，否则能点击
                if (radioButtonStartIndex + canShowRadioButtonCount >= radioButtonList.Count)
                {
                    this.BtnRightMove.IsEnabled = false;
                }
                else
                {
                    this.BtnRightMove.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// RadioButton被反选时提示是否需要保存，如果需要保存并且保存失败，回退两个参数
        /// </summary>
        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            SaveTip();
        }

        /// <summary>
        /// Opens the modal prompt only when a page exists and either its IsPageChanaged flag is set
        /// or the main-camera serial differs from the one captured at load or at the last save. The
        /// prompt's Save runs SaveCameraConfigPage and its Back runs BackCameraConfigPage. The
        /// close button uses this as well.
        /// </summary>
        private void SaveTip()
        {
            if (this.currentAutoLayoutPageControl != null)
            {
                if (currentAutoLayoutPageControl.IsPageChanaged || originalMainCameraSerial != currentMainCameraSerial)
                {
                    ConfigSaveTipWindow configSaveTipWindow = new ConfigSaveTipWindow(new Action(SaveCameraConfigPage), new Action(BackCameraConfigPage));
                    DialogHelper.ShowDialog(configSaveTipWindow, this);
                }
            }
        }

        /// <summary>
        /// RadioButton选中时根据是否选中当前的RadioButton判断是否重新加载相机参数
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Buttons are compared by serial (Tag) rather than by reference, so re-checking the
            // current camera neither rebuilds the page nor restarts the video. The config page is
            // built before the video is re-initialized.
            RadioButton btn = sender as RadioButton;
            if (btn != null && btn.Tag != null && currentRadioButton != null && currentRadioButton.Tag != null)
            {
                if (btn.Tag.ToString() != currentRadioButton.Tag.ToString())
                {
                    this.currentRadioButton = btn;
                    InitConfigContent();
                    InitVideoContent();
                }
            }
        }

        #endregion

        #region 保存相机配置信息
        /// <summary>
        /// 保存并弹出保存结果提示
        /// </summary>
        private void SaveCameraConfigPage()
        {
            // SaveCameraConfig runs first, and its result decides which tip CommonHelper shows.
            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(SaveCameraConfig(), null);
        }

        /// <summary>
        /// 不保存回退两个参数
        /// </summary>
        private void BackCameraConfigPage()
        {
            BackCameraConfig();
        }
        #endregion

        /// <summary>
        /// 保存页面配置
        /// </summary>
        private bool SaveCameraConfig()
        {
            // Re-reads the main camera from the last loaded list and makes it the new baseline, so
            // a later SaveTip no longer prompts about the main camera. The result is false when no
            // page exists, otherwise it is the page's own Save result.
            currentMainCameraSerial = this.mainCameraModel == null ? string.Empty : this.mainCameraModel.cameraSerial;
            this.originalMainCameraSerial = currentMainCameraSerial;
            return currentAutoLayoutPageControl != null && currentAutoLayoutPageControl.Save();
        }

        /// <summary>
        /// 回退配置
        /// </summary>
        private void BackCameraConfig()
        {
            // The rollback runs in this order: the SDK is told to make the original camera main
            // again, the list is reloaded so mainCameraModel reflects that, and only then does the
            // page discard its edits. It is reached only through the prompt, which SaveTip opens
            // only when currentAutoLayoutPageControl is non-null.
            currentMainCameraSerial = originalMainCameraSerial;
            SetMainCamera(originalMainCameraSerial);
            InitCameraModelList();
            currentAutoLayoutPageControl.Back();
        }

        #region 按钮事件
        /// <summary>
        /// 左移动按钮
        /// </summary>
        private void BtnLeftMove_Click(object sender, RoutedEventArgs e)
        {
            // There is no bounds check here; ReloadRadioButtonListShow disables this arrow at
            // index 0, which keeps the index from going negative.
            radioButtonStartIndex--;
            ReloadRadioButtonListShow();
        }

        /// <summary>
        /// 右移动按钮
        /// </summary>
        private void BtnRightMove_Click(object sender, RoutedEventArgs e)
        {
            // Likewise, the right arrow is disabled once the last button is visible, so the index
            // stays at most Count - canShowRadioButtonCount.
            radioButtonStartIndex++;
            ReloadRadioButtonListShow();
        }

        /// <summary>
        /// 视频框双击放大方法
        /// </summary>
        private void picView_DoubleClick(object sender, EventArgs e)
        {
            // Passes InitVideoContent as the large window's close callback, so the video is
            // re-initialized on this window's picture box when the large window closes.
            if (this.currentRadioButton != null && currentRadioButton.Tag != null && currentRadioButton.Content != null)
            {
                string cameraSerial = currentRadioButton.Tag.ToString();
                string cameraName = currentRadioButton.Content.ToString();
                CameraLargeVideoWindow cameraLargeVideoWindow = new Windows.CameraLargeVideoWindow(componentId, cameraSerial, cameraName, cameraModelResult, InitVideoContent);
                DialogHelper.ShowDialog(cameraLargeVideoWindow);
            }
        }

        /// <summary>
        /// 怕页面自动滚动，所以重写滑轮滚动方法
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Moves focus to the scroll viewer itself on each wheel event. The event is not marked
            // handled, so scrolling still goes ahead.
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.Focus();
            }
        }
        #endregion

        #region 设置主相机
        private bool SetMainCamera(string cameraSerial)
        {
            // The serial is sent as a one-field JSON object through Newtonsoft, and the method
            // returns the bool that DeserializeResultData derives from the SDK's reply.
            CameraSerialModel cameraModel = new CameraSerialModel();
            cameraModel.cameraSerial = cameraSerial;
            string sendJson = Newtonsoft.Json.JsonConvert.SerializeObject(cameraModel);
            string cameraConfigCode = ComponentSDKManager.SetMainCamera(sendJson);
            return SingleInstance<JsonHelper>.GetInstance().DeserializeResultData(cameraConfigCode);
        }
        #endregion

        /// <summary>
        /// 关闭窗口刷新主相机
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The list is reloaded so the callback receives the main camera as the SDK now reports
            // it, or an empty string when no main camera is known.
            InitCameraModelList();
            if (this.mainCameraModel != null)
            {
                if (this.refreshMainCameraIcon != null)
                {
                    this.refreshMainCameraIcon(this.mainCameraModel.cameraSerial);
                }
            }
            else
            {
                if (this.refreshMainCameraIcon != null)
                {
                    this.refreshMainCameraIcon(string.Empty);
                }
            }
        }

        /// <summary>
        /// 拖动窗口
        /// </summary>
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Focus is moved to tmpFocus before DragMove, which holds the mouse until the left
                // button is released.
                this.tmpFocus.Focus();
                this.DragMove();
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void CloseBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Focus is moved off the editors first. Because the save prompt is modal, any save or
            // rollback finishes before the server is notified and the window closes, which then
            // runs Window_Closing.
            this.GetFocusBox.Focus();
            SaveTip();
            ComponentSDKManager.SendCloseMessageToServer();
            this.Close();
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        private void SaveButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Uses the same focus move as the close button, then saves directly without showing
            // the prompt.
            this.GetFocusBox.Focus();
            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(SaveCameraConfig(), null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
