/*
 * A bindable camera status entry whose IsOnline state drives the colour of its status light. Only
 * Color raises a change notification, through ModelBase.RaisePropertyChanged, so bindings follow
 * the light. Setting IsOnline switches Color between green and red.
 */
namespace CodeMasterCli.Model.Show
{
    using System.Windows.Media;
    /// <summary>
    /// 相机状态（上传需要上报的信息
    /// </summary>
    public class CameraStatusShow: ModelBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string CameraName { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 相机类型
        /// </summary>
        public int CameraType { get; set; }

        /// <summary>
        /// Starts red, which matches IsOnline being false by default.
        /// </summary>
        private Brush _color = Brushes.Red;

        /// <summary>
        /// 状态灯颜
        /// </summary>
        public Brush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                RaisePropertyChanged("Color");
            }
        }

        private bool _isOnline;
        /// <summary>
        /// 在线状态
        /// </summary>
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                // Setting the same value returns early, so a Color assigned directly is left alone
                // until the online state actually changes.
                if (_isOnline == value)
                {
                    return;
                }
                _isOnline = value;
                if (value)
                {
                    Color = Brushes.Green;
                }
                else
                {
                    Color = Brushes.Red;
                }
            }
        }
    }
}
