/*
 * Holds the state shown on the main page: package and no-read counts, barcode text and read rates,
 * weight, dimensions and volume with units and colours, a supplier code, a status image, colour
 * and message, visibility switches for several panels, current and maximum efficiency, and a
 * software expiry time. Each settable property stores the value and then passes its own name to
 * RaisePropertyChanged from ModelBase, with no validation and no check for an unchanged value, so
 * assigning the same value still notifies. Two read-only strings, CodeSize and AllPackageCount,
 * are computed from integer fields, and CodeRateDouble also writes CodeRate. Some start values are
 * looked up from the LanguageResources singleton once, when the object is built.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CodeMasterCli.Model.WindowsModule
{
    public class MainPageModel : ModelBase
    {
        /// <summary>
        /// Public constant string that callers can reference as MainPageModel.NoRead; nothing in
        /// this class reads it.
        /// </summary>
        public const string NoRead = "NoRead";
        private int _noReadPackage;
        private int _allPackage;
        private string _codeInfo;
        private string _realtimeCodeSize = "0";
        /// <summary>
        /// Backing value for both CodeSizeNum and the text property CodeSize.
        /// </summary>
        private int _codeSizeNum;
        private string _codeRate = "0";
        /// <summary>
        /// Starts at 100.0 while the text form _codeRate starts at "0"; the two agree only after
        /// the CodeRateDouble setter has run.
        /// </summary>
        private double _codeRateDouble = 100.0;
        /// <summary>
        /// The resource text is fetched once, at construction, and joined with "0 % ", so a later
        /// language change does not alter this value until CurrentCodeRate is assigned again.
        /// </summary>
        private string _currentCodeRate = (string) SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageRealTimeRate") + "0 % ";
        private string _weightInfo = "0";
        private string _weightUnit = "kg";
        /// <summary>
        /// The weight and volume brushes start with the same grey, RGB 242, 242, 242, and are
        /// separate instances, so replacing one leaves the other as it was.
        /// </summary>
        private SolidColorBrush _weightColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(242, 242, 242));
        private string _length = "0";
        private string _width = "0";
        private string _height = "0";
        private string _volumeInfo = "0";
        private string _volUnit = "mm";
        private SolidColorBrush _volumeColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(242, 242, 242));
        private string _supplyCode = "";
        private Visibility _supplyCodeVisible = Visibility.Collapsed;
        /// <summary>
        /// The image is created from a relative URI when the model is constructed.
        /// </summary>
        private BitmapImage _statusImg = new BitmapImage(new Uri("../../Resources/Img/icon_ok.png", UriKind.RelativeOrAbsolute));
        /// <summary>
        /// BrushConverter parses the hex colour string into a Brush; the result is cast because
        /// ConvertFrom returns object.
        /// </summary>
        private System.Windows.Media.Brush _statusBackColor = (System.Windows.Media.Brush)new BrushConverter().ConvertFrom("#04AB3D");
        private string _statusMsg = (string) SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageStartStatus");
        /// <summary>
        /// The three visibility fields below have no initializer, so they take the enum default
        /// Visibility.Visible, while the supplier code and authorization fields start Collapsed.
        /// </summary>
        private Visibility _weightVisible;
        private Visibility _volumeVisible;
        private Visibility _recognitionRateVisible;
        private double _efficiencyLatest;
        private double _efficiencyMax;
        /// <summary>
        /// Left null until assigned; SoftAuthorizationVisible starts Collapsed.
        /// </summary>
        private string _softAuthorizationTime;
        private Visibility _softAuthorizationVisible = Visibility.Collapsed;

        #region 属性

        /// <summary>
        /// 未读取到条码数量
        /// </summary>
        public int NoReadPackage
        {
            get => _noReadPackage;

            // Every setter below follows this shape: store the field first, then raise the
            // notification, so a handler that reads the property sees the new value.
            set
            {
                _noReadPackage = value;
                RaisePropertyChanged("NoReadPackage");
            }
        }

        /// <summary>
        /// 所过包裹数量
        /// </summary>
        public int AllPackage
        {
            get => _allPackage;

            set
            {
                _allPackage = value;
                RaisePropertyChanged("AllPackage");
            }
        }

        /// <summary>
        /// 条码信息
        /// </summary>
        public string CodeInfo
        {
            get => _codeInfo;

            set
            {
                _codeInfo = value;
                RaisePropertyChanged("CodeInfo");
            }
        }

        /// <summary>
        /// 实时条码个数
        /// </summary>
        public string RealtimeCodeSize
        {
            get => _realtimeCodeSize;

            set
            {
                _realtimeCodeSize = value;
                RaisePropertyChanged("RealtimeCodeSize");
            }
        }

        /// <summary>
        /// 条码数量
        /// </summary>
        public string CodeSize
        {
            // Has no setter and no field of its own; the text is rebuilt from _codeSizeNum each
            // time it is read, for example 12 becomes "12".
            get => _codeSizeNum.ToString();
        }

        public string AllPackageCount
        {
            // Text form of _allPackage, rebuilt on each read; the AllPackage setter raises only
            // the name "AllPackage", and no setter in this class raises this property's name.
            get => _allPackage.ToString();
        }

        public int CodeSizeNum
        {
            get => _codeSizeNum;

            // Raises the name "CodeSize", not "CodeSizeNum", so a binding to CodeSize refreshes
            // when this setter runs, and one bound to CodeSizeNum gets no notification from here.
            set
            {
                _codeSizeNum = value;
                RaisePropertyChanged("CodeSize");
            } 
        }

        /// <summary>
        /// 条码识别率
        /// </summary>
        public string CodeRate
        {
            get => _codeRate;

            set
            {
                _codeRate = value;
                RaisePropertyChanged("CodeRate");
            }
        }


        public double CodeRateDouble
        {
            get => _codeRateDouble;

            set
            {
                _codeRateDouble = value;
                RaisePropertyChanged("CodeRateDouble");
                // Keeps the text rate in step: assigning 98.5 stores 98.5, raises CodeRateDouble,
                // then sets CodeRate to "98.5", which raises CodeRate as well. ToString uses the
                // current culture, so a comma decimal separator gives "98,5".
                CodeRate = value.ToString();
            }
        }

        /// <summary>
        /// 实时条码识别率
        /// </summary>
        public string CurrentCodeRate
        {
            get => _currentCodeRate;

            // Takes the whole display string; no prefix from the language resources is added here,
            // so a caller must build the full text itself.
            set
            {
                _currentCodeRate = value;
                RaisePropertyChanged("CurrentCodeRate");
            }
        }

        /// <summary>
        /// 重量信息
        /// </summary>
        public string WeightInfo
        {
            get => _weightInfo;

            set
            {
                _weightInfo = value;
                RaisePropertyChanged("WeightInfo");
            }
        }

        /// <summary>
        /// 重量单位
        /// </summary>
        public string WeightUnit
        {
            get => _weightUnit;

            set
            {
                _weightUnit = value;
                RaisePropertyChanged("WeightUnit");
            }
        }
        /// <summary>
        /// 重量字体颜色
        /// </summary>
        public SolidColorBrush WeightColor
        {
            get => _weightColor;

            // Replaces the brush instance instead of changing its colour, and raising WeightColor
            // lets bound text pick up the new brush.
            set
            {
                _weightColor = value;
                RaisePropertyChanged("WeightColor");
            }
        }

        /// <summary>
        /// 长度
        /// </summary>
        public string Length
        {
            get => _length;

            set
            {
                _length = value;
                RaisePropertyChanged("Length");
            }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        public string Width
        {
            get => _width;

            set
            {
                _width = value;
                RaisePropertyChanged("Width");
            }
        }
        /// <summary>
        /// 高度
        /// </summary>
        public string Height
        {
            get => _height;

            set
            {
                _height = value;
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// 体积信息
        /// </summary>
        public string VolumeInfo
        {
            get => _volumeInfo;

            set
            {
                _volumeInfo = value;
                RaisePropertyChanged("VolumeInfo");
            }
        }

        /// <summary>
        /// 体积单位
        /// </summary>
        public string VolUnit
        {
            get => _volUnit;

            set
            {
                _volUnit = value;
                RaisePropertyChanged("VolUnit");
            }
        }

        /// <summary>
        /// 体积字体颜色
        /// </summary>
        public SolidColorBrush VolumeColor
        {
            get => _volumeColor;

            set
            {
                _volumeColor = value;
                RaisePropertyChanged("VolumeColor");
            }
        }

        /// <summary>
        /// 供包商代码
        /// </summary>
        public string SupplyCode
        {
            get => _supplyCode;

            set
            {
                _supplyCode = value;
                RaisePropertyChanged("SupplyCode");
            }
        }

        /// <summary>
        /// 供包商可见性
        /// </summary>
        public Visibility SupplyCodeVisible
        {
            // Collapsed removes the element from layout, unlike Hidden, which keeps its space.
            get => _supplyCodeVisible;

            set
            {
                _supplyCodeVisible = value;
                RaisePropertyChanged("SupplyCodeVisible");
            }
        }

        /// <summary>
        /// 状态图片
        /// </summary>
        public BitmapImage StatusImg
        {
            get => _statusImg;

            // A new image is picked up by bindings only through this setter; the image loaded at
            // construction stays in place until it runs.
            set
            {
                _statusImg = value;
                RaisePropertyChanged("StatusImg");
            }
        }

        /// <summary>
        /// 状态背景颜色
        /// </summary>
        public System.Windows.Media.Brush StatusBackColor
        {
            get => _statusBackColor;

            // Typed as the general Brush, unlike the SolidColorBrush used for weight and volume,
            // so any brush type can be assigned.
            set
            {
                _statusBackColor = value;
                RaisePropertyChanged("StatusBackColor");
            }
        }
        /// <summary>
        /// 状态信息
        /// </summary>
        public string StatusMsg
        {
            get => _statusMsg;

            set
            {
                _statusMsg = value;
                RaisePropertyChanged("StatusMsg");
            }
        }

        /// <summary>
        /// 重量的可见性
        /// </summary>
        public Visibility WeightVisible
        {
            get => _weightVisible;

            set
            {
                _weightVisible = value;
                RaisePropertyChanged("WeightVisible");
            }
        }

        /// <summary>
        /// 体积的可见性
        /// </summary>
        public Visibility VolumeVisible
        {
            get => _volumeVisible;

            set
            {
                _volumeVisible = value;
                RaisePropertyChanged("VolumeVisible");
            }
        }
        /// <summary>
        /// 识读率可见性
        /// </summary>
        public Visibility RecognitionRateVisible
        {
            get => _recognitionRateVisible;

            set
            {
                _recognitionRateVisible = value;
                RaisePropertyChanged("RecognitionRateVisible");
            }
        }

        /// <summary>
        /// 当前码率
        /// </summary>
        public double EfficiencyLatest
        {
            get => _efficiencyLatest;

            // A plain double with no range or rounding applied here; the formatting of the value
            // is left to whatever reads it.
            set
            {
                _efficiencyLatest = value;
                RaisePropertyChanged("EfficiencyLatest");
            }
        }

        /// <summary>
        /// 最大码率
        /// </summary>
        public double EfficiencyMax
        {
            get => _efficiencyMax;

            // Stored as given; this class never compares it with EfficiencyLatest, so any maximum
            // is kept by the caller.
            set
            {
                _efficiencyMax = value;
                RaisePropertyChanged("EfficiencyMax");
            }
        }

        /// <summary>
        /// 软件到期时间
        /// </summary>
        public string SoftAuthorizationTime
        {
            get => _softAuthorizationTime;

            // Kept as a string, so this class does no date parsing or checking.
            set
            {
                _softAuthorizationTime = value;
                RaisePropertyChanged("SoftAuthorizationTime");
            }
        }

        /// <summary>
        /// Starts Collapsed and changes only when a caller assigns it; it does not change when
        /// SoftAuthorizationTime is set.
        /// </summary>
        public Visibility SoftAuthorizationVisible
        {
            get => _softAuthorizationVisible;

            set
            {
                _softAuthorizationVisible = value;
                RaisePropertyChanged("SoftAuthorizationVisible");
            }
        }

        #endregion
    }
}
