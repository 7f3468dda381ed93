using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.Show;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace CodeMasterCli.Model.WindowsModule
{
    /// <summary>
    /// Notified with the line-scan cleaning module status: 0 not enabled, 1 normal, 2 abnormal.
    /// </summary>
    public delegate void LineScanCleaningStatusChanged(int status);

    /// <summary>
    /// 状态栏中一个模块的状态. A camera row counts its cameras and how many are online; a weight or
    /// PLC row keeps the module status (0 not enabled, 1 normal, other abnormal). Must be changed on
    /// the UI thread, since the status bar binds it.
    /// </summary>
    public class ModuleStatusShow : ModelBase
    {
        public bool IsCamera { get; private set; }

        public ObservableCollection<CameraStatusShow> CameraCollection { get; private set; }

        private int _onlineCount;
        public int OnlineCount
        {
            get { return _onlineCount; }
            private set { _onlineCount = value; RaisePropertyChanged("OnlineCount"); }
        }

        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            private set { _totalCount = value; RaisePropertyChanged("TotalCount"); }
        }

        private int _moduleStatus;
        public int ModuleStatus
        {
            get { return _moduleStatus; }
            private set { _moduleStatus = value; RaisePropertyChanged("ModuleStatus"); }
        }

        /// <summary>
        /// Green when every camera is online (or the module is normal), red otherwise.
        /// </summary>
        private Brush _color = Brushes.Red;
        public Brush Color
        {
            get { return _color; }
            private set { _color = value; RaisePropertyChanged("Color"); }
        }

        public ModuleStatusShow(bool isCamera)
        {
            IsCamera = isCamera;
            CameraCollection = new ObservableCollection<CameraStatusShow>();
        }

        /// <summary>
        /// 刷新相机汇总, after CameraCollection was changed.
        /// </summary>
        public void UpdateCameraStatus()
        {
            int online = 0;
            foreach (CameraStatusShow camera in CameraCollection)
            {
                if (camera.IsOnline)
                {
                    online++;
                }
            }
            OnlineCount = online;
            TotalCount = CameraCollection.Count;
            Color = (online == CameraCollection.Count && online > 0) ? Brushes.Green : Brushes.Red;
        }

        /// <summary>
        /// 按相机状态消息重建列表. A camera is online when its status is "OK".
        /// </summary>
        public void UpdateCameraStatus(List<CameraStatusEntity> list, int cameraType)
        {
            CameraCollection.Clear();
            if (list != null)
            {
                foreach (CameraStatusEntity entity in list)
                {
                    CameraStatusShow camera = new CameraStatusShow();
                    camera.CameraName = entity.CameraName;
                    camera.SerialNumber = entity.CameraSerial;
                    camera.CameraType = cameraType;
                    camera.IsOnline = "OK".Equals(entity.CameraStatus);
                    CameraCollection.Add(camera);
                }
            }
            UpdateCameraStatus();
        }

        public void UpdateWeightStatus(int status)
        {
            ModuleStatus = status;
            Color = status == 1 ? Brushes.Green : Brushes.Red;
        }
    }
}
