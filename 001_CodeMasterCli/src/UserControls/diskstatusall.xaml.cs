/*
 * Reads every drive's used and total size on a timer thread and formats them in GiB. The results
 * are then handed to the UI thread. There the first drive updates FirstDisk and the rest fill the
 * popup list. OtherDisks summarizes the rest as normal, or as abnormal together with the number of
 * drives more than 80% full. Init must be called to start the timer and DeInit stops it. m_lock is
 * taken around the popup collection and the first-disk fields.
 */
using CodeMasterCli.Model.DiskInfo;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for DiskStatusAll.xaml
    /// </summary>
    public partial class DiskStatusAll : UserControl
    {
        /// <summary>
        /// Bytes per GiB. 1024*1024*1024 = 1073741824 fits within int range, so the constant
        /// expression does not overflow before it becomes a long.
        /// </summary>
        private const long _step = 1024 * 1024 * 1024;

        /// <summary>
        /// The lock is static, so it is shared by every DiskStatusAll instance.
        /// </summary>
        private static Object m_lock = new Object();
        private System.Threading.Timer _timer;

        private ObservableCollection<DiskSpace> _otherDiskCollection = new ObservableCollection<DiskSpace>();
        /// <summary>
        /// The dispatched update copies values into this existing object instead of replacing it,
        /// so a reference obtained from FirstDisk stays current.
        /// </summary>
        private DiskSpace _firstDisk = new DiskSpace();
        private DiskSpace _otherDisks = new DiskSpace();

        public DiskSpace FirstDisk
        {
            get 
            {             
                lock (m_lock)
                {
                    return _firstDisk;
                }
            }           
        }

        public DiskSpace OtherDisks
        {
            get { return _otherDisks; }          
        }

        public DiskStatusAll()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            try
            {
                // The OtherDisks name is set once from a localized string, and each timer run
                // updates only its text and colour.
                _otherDisks.StrDiskName = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("mainPageOthers");
              
                
                lock (m_lock)
                {
                    listViewPopup.ItemsSource = _otherDiskCollection;
                }
                // The first reading comes after 1000 ms and then repeats every 180000 ms (3
                // minutes). The callback runs on a thread-pool thread, not the UI thread.
                _timer = new System.Threading.Timer(GetHardDiskSpace, null, 1000, 3 * 60 * 1000);             
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public void DeInit()
        {
            try
            {
                if (_timer != null)
                {
                    // -1 is Timeout.Infinite, so no further callbacks are scheduled before
                    // disposal. A callback already running can still finish and queue its UI
                    // update.
                    _timer.Change(-1, -1); // 停执行
                    _timer.Dispose(); // 释放资源
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 获取硬盘容量信息，每隔3分钟刷一次
        /// </summary>
        private void GetHardDiskSpace(Object state)
        {
            try
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();

                // Without a current Application there is no dispatcher to queue the update on, so
                // the run stops here.
                if (Application.Current == null)
                {
                    return;
                }

                List<DiskSpace> lstDiskSpace = new List<DiskSpace>();
                foreach (DriveInfo d in allDrives)
                {
                    // Each drive has its own try block, so a drive whose size cannot be read, such
                    // as one that is not ready, is logged and skipped while the others are still
                    // reported.
                    try
                    {
                        // Trace: with TotalSize 500 GiB and 100 GiB free, used is 400, total is
                        // 500 and percent is 0.8, which gives no warning because the test is
                        // strictly greater than 0.8. A zero-size drive gives NaN, which also gives
                        // no warning.
                        var usedSpace = (double)(d.TotalSize - d.AvailableFreeSpace) / _step;
                        var totalSpace = (double)d.TotalSize / _step;
                        var percent = (float)usedSpace / (float)totalSpace;
                        var index = d.Name.IndexOf(":");
                        // "C:\" becomes "C". A name with no colon, or one that begins with a
                        // colon, is kept whole.
                        var diskName = index > 0 ? d.Name.Substring(0, index) : d.Name;
                        var diskSpace = new DiskSpace() { StrDiskName = diskName, Warning = percent > 0.8 };
                        // "f1" followed by trimming turns 400.0 into "400" and 465.76 into
                        // "465.8", so the text reads, for example, "400G/465.8G".
                        diskSpace.StrDiskSpace = string.Format("{0}G/{1}G", usedSpace.ToString("f1").TrimEnd('0').TrimEnd('.'), totalSpace.ToString("f1").TrimEnd('0').TrimEnd('.'));
                        lstDiskSpace.Add(diskSpace);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("[diskName={1}] {0}", ex.Message, d.Name);
                    }                   
                }

                #region 回调主线程刷新界面
                // The collection and the FirstDisk fields are changed only inside this queued
                // delegate, that is, on the UI thread. The timer thread never touches them.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>  // 界面异步更新
                {
                    try
                    {
                        var exceptionCount = 0;
                        lock (m_lock)
                        {
                            _otherDiskCollection.Clear();
                            var index = 0;
                            foreach (var item in lstDiskSpace)
                            {
                                // The first drive in GetDrives order goes to FirstDisk, and its
                                // warning is not added to exceptionCount.
                                if (index == 0)
                                {
                                    _firstDisk.StrDiskName = item.StrDiskName;
                                    _firstDisk.Warning = item.Warning;
                                    _firstDisk.StrDiskSpace = item.StrDiskSpace;
                                }
                                else
                                {
                                    _otherDiskCollection.Add(item);
                                    if (item.Warning)
                                    {
                                        exceptionCount++;
                                    }
                                }

                                index++;
                            }
                        }

                        // Called after the lock is released; it changes only _otherDisks, which
                        // the lock does not guard.
                        UpdateOthersDiskText(exceptionCount);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("UpdateDiskInfo:{0}", ex.Message);
                    }
                }));
                #endregion
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void AddDisk()
        {
        }

        private void UpdateOthersDiskText(int exceptionCount)
        {
            // With no warnings the summary shows a localized "normal" text in green. Otherwise it
            // shows a localized "abnormal" text with the count in brackets, in red.
            if (exceptionCount == 0)
            {
                _otherDisks.StrDiskSpace = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("mainPageNormal");
                _otherDisks.StrDiskSpaceColor = "#FF00B73E";
            }
            else
            {
                _otherDisks.StrDiskSpace = string.Format("{0}({1})", SingleInstance<LanguageResources>.GetInstance().GetResourceStr("mainPageAbnormal"), exceptionCount);
                _otherDisks.StrDiskSpaceColor = "#FFE80000";
            }
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            popDisplayDisks.IsOpen = true;
        }

        private void Preview_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            popDisplayDisks.IsOpen = true;
        }

        private void othersScrollViewer_ScrollChanged(Object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // When the list needs a horizontal scroll bar, the stackPanelOthers view is shown
            // instead of scrollViewerOthers. Hidden keeps the stack panel's layout space, while
            // Collapsed removes the scroll viewer from layout.
            if (scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                scrollViewerOthers.Visibility = Visibility.Collapsed;
                stackPanelOthers.Visibility = Visibility.Visible;
            }
            else
            {
                scrollViewerOthers.Visibility = Visibility.Visible;
                stackPanelOthers.Visibility = Visibility.Hidden;
            }
        }

    }


}
