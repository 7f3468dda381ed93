/*
 * Shows a camera picker, the algorithm settings page for the chosen camera and its live video
 * preview, all for one device component. The constructor fills the combo box from the component's
 * camera list, and selecting an entry drives the rest. Each selection change first offers to save
 * unsaved edits on the old page. It then rebuilds the settings control from the factory's getter
 * and setter delegates and restarts the preview for the current serial. The cached camera list
 * result is shared by the video sizing, the preview call and the large-video window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CodeMasterCli.Model.CameraConfig;
using CodeMasterCli.Utils;
using CodeMasterCli.Factory;
using CodeMasterCli.Pages.ConfigPages;
using System.Collections.Generic;
using CodeMasterCli.Model.ImageDisplay;
using CodeMasterCli.Model.ResourcesManger;
using System.IO;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// AlgorithmConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AlgorithmConfigWindow : Window
    {
        /// <summary>
        /// Tag value that marks the combo box entry meaning every camera, as opposed to a real
        /// camera serial.
        /// </summary>
        private const string allCameraSerial = "AllCameras";
        int componentId;
        /// <summary>
        /// Serial and name of the entry that was deselected most recently; the all-cameras entry
        /// reuses them as its working camera.
        /// </summary>
        string previousCameraSerial;
        string previousCameraName;
        string currentCameraSerial;
        /// <summary>
        /// Serial and name of the camera whose settings and video are currently shown.
        /// </summary>
        string currentCameraName;
        CameraModelResult cameraModelResult;
        /// <summary>
        /// The settings page now hosted in row 1 of gridAlgorithmConfig; null until the first
        /// selection, which save and prompt code checks for.
        /// </summary>
        AutoLayoutPageControl currentAutoLayoutPageControl;
        /// <summary>
        /// 相机模块化算法配置窗口
        /// </summary>
        /// <param name="componentId">设备组件编号</param>
        public AlgorithmConfigWindow(int componentId)
        {
            InitializeComponent();
            this.componentId =componentId;
            InitCameraModelList();
        }

        /// <summary>
        /// 初始化相机列表
        /// </summary>
        public void InitCameraModelList()
        {
            // Only cameras reporting status "OK" become entries; each is appended after any items
            // already present, with the name shown and the serial kept in Tag.
            string cameraData = ComponentSDKManager.GetCameraList(componentId);
            cameraModelResult = SingleInstance<JsonHelper>.GetInstance().DeserializeObject<CameraModelResult>(cameraData);
            if (cameraModelResult!=null&&cameraModelResult.result!=null&&cameraModelResult .result.CameraList !=null)
            {
                foreach (CameraModel model in cameraModelResult .result.CameraList )
                {
                    if (model.cameraStatus =="OK" )
                    {
                        ComboBoxItem comboBoxItem = new ComboBoxItem();
                        comboBoxItem.Content =model.cameraName ;
                        comboBoxItem.Tag = model.cameraSerial;
                        if (CameraListComboBox.Items != null)
                        {
                            CameraListComboBox.Items.Add(comboBoxItem);
                        }
                    }
                }
                // Selecting the first item raises the selection-changed handler, so the first page
                // and video load here rather than in the constructor.
                CameraListComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 初始化视频内容
        /// </summary>
        public void InitVideoContent()
        {
            // The placeholder image is set before anything else, so it stays visible if the camera
            // is missing or the stream never starts.
            SetNoVideoImg();
            if (cameraModelResult!=null&& cameraModelResult .result !=null&& cameraModelResult .result .CameraList !=null)
            {
                CameraModel cameraModel=cameraModelResult.result.CameraList.Find(m=>m.cameraSerial==currentCameraSerial );

                if (cameraModel!=null)
                {
                    // 330 by 247.5 is the box the preview is fitted into; the host is only resized
                    // when the serial matches a listed camera.
                    SetCameraWidthAndHeight(cameraModel.CameraWidth, cameraModel.CameraHeight, 330, 247.5, picViewHost );
                }

                SingleInstance<CameraHandler>.GetInstance().InitVideoContent(componentId,currentCameraSerial, currentCameraName, picView.Handle.ToInt32(),cameraModelResult);
            }
        }

        /// <summary>
        /// Fits the Windows Forms host inside the given box while keeping the camera's aspect
        /// ratio. With a 330x247.5 box (ratio 1.333) and a 1920x1080 camera (1.778), the camera is
        /// wider, so width is 330 and height 330/1.778 ≈ 185.6. A 1280x1024 camera (1.25) is
        /// narrower, giving width 1.25*247.5 ≈ 309.4 and height 247.5. If the camera reports a zero
        /// dimension, the host simply takes any positive box size. Dispatcher.Invoke runs the
        /// resizing on the UI thread.
        /// </summary>
        private void SetCameraWidthAndHeight(double cameraWidth, double cameraHeight, double gridActualWidth, double gridActualHeight, System.Windows.Forms.Integration.WindowsFormsHost wFH)
        {
            this.Dispatcher.Invoke(new Action(() => {
                if (gridActualWidth != 0 && gridActualHeight != 0 && cameraWidth != 0 && cameraHeight != 0)
                {
                    double gridWithAndHeight = gridActualWidth / gridActualHeight;
                    double cameraWithAndHeight = cameraWidth / cameraHeight;
                    if (gridWithAndHeight > cameraWithAndHeight)
                    {
                        wFH.Width = cameraWithAndHeight * gridActualHeight;
                        wFH.Height = gridActualHeight;
                    }
                    else
                    {
                        wFH.Width = gridActualWidth;
                        wFH.Height = gridActualWidth / cameraWithAndHeight;
                    }
                }
                else if(cameraWidth==0||cameraHeight==0)
                {
                    if (gridActualWidth>0)
                    {
                        wFH.Width = gridActualWidth;
                    }
                    if (gridActualHeight>0)
                    {
                        wFH.Height = gridActualHeight;
                    }
                }
            }));
        }

        /// <summary>
        /// Rebuilds the settings area: earlier rows and children past index 0 are removed, then one
        /// Auto row is added and the new page goes into row 1. Any exception is logged and leaves
        /// the area as it was at that point.
        /// </summary>
        public void InitConfigContent(string cameraSerial, string cameraName, bool isAllCamera)
        {
            try
            {
                if (SingleInstance<LanguageResources>.GetInstance().CurrentLanguage == LanguageResources.LanguageTypeEnum.zh_CN)
                {
                    // The combo box margin depends on the UI language, Chinese using -2 and every
                    // other language 58.
                    CameraListComboBox.Margin = new Thickness(-2, 0, 0, 0);
                }
                else
                {
                    CameraListComboBox.Margin = new Thickness(58, 0, 0, 0);
                }
                List<Func<string, string>> getAlgorithmConfigDataFuncs = new List<Func<string, string>>();
                List<Func<string, string>> setAlgorithmConfigDataFuncs = new List<Func<string, string>>();

                BaseFactory factory = SingleInstance<FactoryContext>.GetInstance().GetFactory(componentId);
                if (factory != null)
                {
                    // The factory fills both delegate lists; with no factory for this component
                    // the lists stay empty and the page gets no entries.
                    factory.GetAlgorithmConfigList(getAlgorithmConfigDataFuncs, setAlgorithmConfigDataFuncs);
                }

                if (isAllCamera)
                {
                    // The extra allCameraSerial argument is the only difference for the
                    // all-cameras case.
                    currentAutoLayoutPageControl = new AutoLayoutPageControl(getAlgorithmConfigDataFuncs, setAlgorithmConfigDataFuncs, cameraSerial, cameraName, allCameraSerial);
                }
                else
                {
                    currentAutoLayoutPageControl = new AutoLayoutPageControl(getAlgorithmConfigDataFuncs, setAlgorithmConfigDataFuncs, cameraSerial, cameraName);
                }
                //清空原来的内容
                if (gridAlgorithmConfig.Children.Count > 1)
                {
                    gridAlgorithmConfig.Children.RemoveRange(1, gridAlgorithmConfig.Children.Count - 1);
                    gridAlgorithmConfig.RowDefinitions.RemoveRange(1, gridAlgorithmConfig.RowDefinitions.Count - 1);
                }
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = GridLength.Auto;
                gridAlgorithmConfig.RowDefinitions.Add(rowDefinition);
                currentAutoLayoutPageControl.Margin = new Thickness(32, 5, 0, 0);
                currentAutoLayoutPageControl.SetValue(Grid.RowProperty, 1);
                gridAlgorithmConfig.Children.Add(currentAutoLayoutPageControl);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // The save prompt comes before the close message, so edits can still be saved while
            // the connection is open.
            SaveTip();
            ComponentSDKManager.SendCloseMessageToServer();
            this.Close();
        }

        private void SetNoVideoImg()
        {
            string cameraNameNoVideo = SingleInstance<LanguageResources>.GetInstance().GetResource("CameraNoVideo").ToString();
            // The image is loaded from the grandparent of the working directory, under
            // Resources/Img, using a file name taken from the language resources.
            string resourceDir = System.IO.Directory.GetParent(Environment.CurrentDirectory).Parent.FullName + "/Resources/Img/" + cameraNameNoVideo;
            picView.Image = DisplayImage.GetImageFromFile(resourceDir);
        }

        private void SaveTip()
        {
            // Only a page that reports changes triggers the prompt, which is given the save and
            // revert callbacks.
            if (currentAutoLayoutPageControl != null && currentAutoLayoutPageControl.IsPageChanaged)
            {
                ConfigSaveTipWindow configSaveTipWindow = new ConfigSaveTipWindow(SaveCameraConfigPage, BackCameraConfigPage);
                DialogHelper.ShowDialog(configSaveTipWindow, this);
            }
        }

        private  void SaveCameraConfigPage()
        {
               // Reports the save outcome; a missing page counts as a failed save.
               SingleInstance<CommonHelper>.GetInstance().SaveResultTip(SaveCameraConfig(), null);
        }

        private void BackCameraConfigPage()
        {
            BackCameraConfig();
        }
        private bool SaveCameraConfig()
        {
            return currentAutoLayoutPageControl != null && currentAutoLayoutPageControl.Save();
        }

        private void BackCameraConfig()
        {
            // Reached only from the save prompt, which appears only when the page exists.
            currentAutoLayoutPageControl.Back();
        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The outgoing entry is recorded before the prompt, so an all-cameras selection can
            // keep showing the camera that was just left.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0 && e.RemovedItems[0] is ComboBoxItem)
            {
                ComboBoxItem removeComboBoxItem = e.RemovedItems[0] as ComboBoxItem;
                if (removeComboBoxItem != null && removeComboBoxItem.Tag != null)
                {
                    previousCameraSerial = removeComboBoxItem.Tag.ToString();
                    previousCameraName = Convert.ToString(removeComboBoxItem.Content);
                }
            }
            // The prompt runs while currentAutoLayoutPageControl still holds the old camera's
            // page, so saving or reverting acts on that page.
            SaveTip();

            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null && comboBox.SelectedItem != null)
            {
                ComboBoxItem selectedComboBoxItem = comboBox.SelectedItem as ComboBoxItem;
                if (selectedComboBoxItem != null && selectedComboBoxItem.Tag != null)
                {
                    // All cameras: reuse the last deselected camera, or else the entry at index 1
                    // when nothing was selected before. For example, moving from camera A to all
                    // cameras builds the all-cameras page with A's serial and keeps A's video.
                    if (selectedComboBoxItem.Tag.ToString() == allCameraSerial)
                    {
                        // The all-cameras entry is handled only when the list has at least two
                        // entries.
                        if (comboBox.Items != null && comboBox.Items.Count > 1)
                        {
                            ComboBoxItem allComboBoxItem = comboBox.Items[1] as ComboBoxItem;
                            if (string.IsNullOrEmpty(previousCameraSerial))
                            {
                                if (allComboBoxItem != null && allComboBoxItem.Tag != null)
                                {
                                    currentCameraSerial =allComboBoxItem.Tag.ToString();
                                }
                            }
                            else
                            {
                                currentCameraSerial = previousCameraSerial;
                            }

                            if (string.IsNullOrEmpty(previousCameraName))
                            {
                                if (allComboBoxItem != null && allComboBoxItem.Content != null)
                                {
                                    currentCameraName = allComboBoxItem.Content.ToString();
                                }
                            }
                            else
                            {
                                currentCameraName = previousCameraName;
                            }
                            InitConfigContent(currentCameraSerial, currentCameraName,true);
                            InitVideoContent();
                        }
                    }
                    else
                    {
                        if (selectedComboBoxItem.Content != null)
                        {
                            currentCameraSerial = selectedComboBoxItem.Tag.ToString();
                            currentCameraName = selectedComboBoxItem.Content.ToString();
                            InitConfigContent(currentCameraSerial, currentCameraName, false);
                            InitVideoContent();
                        }
                    }
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging starts only on a single click, so double clicks on the border do not move
            // the window.
            if (e.ClickCount == 1)
            {
                DragMove();
            }
        }

        private void picView_DoubleClick(object sender, EventArgs e)
        {
            // InitVideoContent is passed as a callback so the large window can restart this
            // window's preview.
            CameraLargeVideoWindow cameraLargeVideoWindow = new CameraLargeVideoWindow(componentId, currentCameraSerial, currentCameraName, cameraModelResult,InitVideoContent);
            DialogHelper.ShowDialog(cameraLargeVideoWindow);
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // Preview events tunnel down from the root, so focusing here runs before any child
                // under the pointer handles the wheel.
                scrollViewer.Focus();
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves right away without the change prompt and reports the outcome.
            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(SaveCameraConfig(), null);
        }
    }
}
