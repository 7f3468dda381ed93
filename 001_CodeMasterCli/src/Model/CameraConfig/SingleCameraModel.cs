/*
 * Bindable row model for one camera in a list, exposing selection state, identity, type and status
 * text, and two Visibility switches. Every setter stores the new value and then raises
 * PropertyChanged through ModelBase, naming the property as a string literal. No setter checks for
 * equality, so assigning the same value again still notifies bound controls. Nothing here links
 * the Visibility properties to the other fields; callers set them directly.
 */
using System.Windows;

namespace CodeMasterCli.Model.CameraConfig
{
    public class SingleCameraModel : ModelBase
    {
        private bool _isChecked;
        /// <summary>
        /// 相机是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Raised after the store, so handlers that read IsChecked already see the new
                // value.
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        private string _cameraName;
        /// <summary>
        /// 相机名称
        /// </summary>
        public string CameraName
        {
            get { return _cameraName; }
            set
            {
                _cameraName = value;
                // This string must stay identical to the property name; a mismatch leaves bindings
                // on CameraName stale without raising any error.
                RaisePropertyChanged("CameraName");
            }
        }

        private string _cameraSerial;
        /// <summary>
        /// 相机序列号
        /// </summary>
        public string CameraSerial
        {
            get { return _cameraSerial; }
            set
            {
                _cameraSerial = value;
                RaisePropertyChanged("CameraSerial");
            }
        }

        private string _cameraModel;
        /// <summary>
        /// 相机型号
        /// </summary>
        public string CameraModel
        {
            get { return _cameraModel; }
            set
            {
                _cameraModel = value;
                RaisePropertyChanged("CameraModel");
            }
        }

        private string _cameraVersion;
        /// <summary>
        /// 相机版本
        /// </summary>
        public string CameraVersion
        {
            get { return _cameraVersion; }
            set
            {
                _cameraVersion = value;
                RaisePropertyChanged("CameraVersion");
            }
        }

        private string _cameraType;
        /// <summary>
        /// 相机类型
        /// </summary>
        public string CameraType
        {
            get { return _cameraType; }
            set
            {
                _cameraType = value;
                RaisePropertyChanged("CameraType");
            }
        }

        private string _cameraStatus;
        /// <summary>
        /// 相机状态
        /// </summary>
        public string CameraStatus
        {
            get { return _cameraStatus; }
            set
            {
                // Stored as free text; nothing here compares it with ConstModel.CameraStatusOK.
                _cameraStatus = value;
                RaisePropertyChanged("CameraStatus");
            }
        }

        /// <summary>
        /// Held as Visibility rather than bool, so callers choose Visible, Hidden or Collapsed
        /// themselves.
        /// </summary>
        private Visibility _mainCameraVisible;
        /// <summary>
        /// 主副相机显示
        /// </summary>
        public Visibility MainCameraVisible
        {
            get { return _mainCameraVisible; }
            set
            {
                _mainCameraVisible = value;
                RaisePropertyChanged("MainCameraVisible");
            }
        }

        /// <summary>
        /// Like MainCameraVisible, independent of CameraType; changing CameraType does not update
        /// it.
        /// </summary>
        private Visibility _volCameraTypeVisible;
        /// <summary>
        /// 体积相机类型显示
        /// </summary>
        public Visibility VolCameraTypeVisible
        {
            get { return _volCameraTypeVisible; }
            set
            {
                _volCameraTypeVisible = value;
                RaisePropertyChanged("VolCameraTypeVisible");
            }
        }
    }
}
