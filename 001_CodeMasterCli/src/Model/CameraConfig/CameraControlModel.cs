/*
 * Bindable view state for the camera-type display, holding a visibility flag and a type name. Each
 * setter raises PropertyChanged through ModelBase on every assignment, so bound controls refresh.
 */
using System.Windows;

namespace CodeMasterCli.Model.CameraConfig
{
    public class CameraControlModel : ModelBase
    {
        private Visibility _isCameraTypeCheck;
        /// <summary>
        /// 相机类型是否显示处理
        /// </summary>
        public Visibility IsCameraTypeCheck
        {
            get { return _isCameraTypeCheck; }
            set
            {
                _isCameraTypeCheck = value;
                // The literal must match the property name exactly, or bindings never see the
                // change.
                RaisePropertyChanged("IsCameraTypeCheck");
            }
        }

        private string _cameraTypeName;
        /// <summary>
        /// 相机类型名称
        /// </summary>
        public string CameraTypeName
        {
            get { return _cameraTypeName; }
            set
            {
                _cameraTypeName = value;
                RaisePropertyChanged("CameraTypeName");
            }
        }

    }
}
