/*
 * Holds bindable filter and display state: code text, weight and length ranges with increments, an
 * upload-status choice, a start and end time, three integer counters, column header texts, column
 * and image visibility flags, and the rows as PacketData. Properties that call ModelBase's
 * RaisePropertyChanged announce changes; the visibility, width and ShowPackageInfo setters only
 * store. The constructor fills the upload-status choices from language resources, in the order
 * GetSelectedUploadStatus relies on to turn the selected index into a filter code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.DataBase
{
    public class HistoryWindowModel : ModelBase
    {
        private int _pageIndexCur;
        private int _allNum;
        private int _pageCount;

        /// <summary>
        /// Starts empty and non-null. ObservableCollection announces item changes itself, but
        /// assigning a new collection through PacketDatas raises no notification.
        /// </summary>
        private ObservableCollection<PacketData> m_lData = new ObservableCollection<PacketData>();
        private string _code;

        private double _minWeight;
        private double _weightMinValue;
        /// <summary>
        /// Defaults are MinWeight 0 and MaxWeight 1000; WeightMinValue, WeightMaxValue and
        /// WeightIncrement start at 0. No setter compares these values, so a minimum above a
        /// maximum is stored as given.
        /// </summary>
        private double _maxWeight = 1000d;
        private double _weightMaxValue;
        private double _weightIncrement;

        private double _minLength;
        private double _lengthMinValue;
        /// <summary>
        /// Length counterpart of the weight values: MinLength 0 and MaxLength 10000, with
        /// LengthMinValue, LengthMaxValue and LengthIncrement starting at 0 and likewise unchecked.
        /// </summary>
        private double _maxLength = 10000d;
        private double _lengthMaxValue;
        private double _lengthIncrement;

        /// <summary>
        /// The image visibility flags start Collapsed. SaveRawImageEnable, SaveCutImageEnable and
        /// SaveOverImageEnable write them without notification, so a change after the view has read
        /// them is not announced.
        /// </summary>
        private Visibility _saveRowImageEnable = Visibility.Collapsed;
        private Visibility _saveCutImageEnable = Visibility.Collapsed;
        private Visibility _saveOverImageEnable = Visibility.Collapsed;

        private bool _showPackageInfo;

        /// <summary>
        /// The column visibility flags also start Collapsed and have store-only setters.
        /// </summary>
        private Visibility _outWeight = Visibility.Collapsed;
        private Visibility _outVolume = Visibility.Collapsed;
        private Visibility _outSort = Visibility.Collapsed;
        private Visibility _outUploadStatus = Visibility.Collapsed;

        /// <summary>
        /// Filled once by the constructor with four localized texts. The getter exposes the list
        /// itself, so adding or reordering entries shifts the index mapping in
        /// GetSelectedUploadStatus.
        /// </summary>
        private List<string> _uploadStatusList = new List<string>();
        private int _uploadStatusSelectedIndex;
        /// <summary>
        /// The constructor sets both times to the same DateTime.Now, giving an empty range until
        /// they are changed.
        /// </summary>
        private DateTime _startTime;

        private DateTime _endTime;

        /// <summary>
        /// The three width values are stored without notification.
        /// </summary>
        private double _originalWidth;

        private double _cutWidth;

        private double _panoramaWidth;

        /// <summary>
        /// Header texts raise notifications, so changing them later updates bound headers.
        /// </summary>
        private string _weightHeader;
        private string _lengthHeader;
        private string _widthHeader;
        private string _heightHeader;

        private string _volumeHeader;


        /// <summary>
        /// Store-only, unlike Code: no change notification is raised.
        /// </summary>
        public bool ShowPackageInfo
        {
            get
            {
                return _showPackageInfo;
            }

            set
            {
                _showPackageInfo = value;
            }
        }

        public string Code
        {
            get
            {
                return _code;
            }

            // The literal must match the property name exactly, or bindings to Code are not
            // refreshed.
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }
        public double MinWeight
        {
            get { return _minWeight; }
            set { _minWeight = value; RaisePropertyChanged("MinWeight"); }
        }
        public double WeightMinValue
        {
            get
            {
                return _weightMinValue;
            }

            set
            {
                _weightMinValue = value;
                RaisePropertyChanged("WeightMinValue");
            }
        }
        public double MaxWeight
        {
            get { return _maxWeight; }
            set { _maxWeight = value; RaisePropertyChanged("MaxWeight"); }
        }
        public double WeightMaxValue
        {
            get
            {
                return _weightMaxValue;
            }

            set
            {
                _weightMaxValue = value;
                RaisePropertyChanged("WeightMaxValue");
            }
        }
        /// <summary>
        /// An increment of 0 or below is stored as is.
        /// </summary>
        public double WeightIncrement
        {
            get
            {
                return _weightIncrement;
            }

            set
            {
                _weightIncrement = value;
                RaisePropertyChanged("WeightIncrement");
            }
        }

        public double MinLength
        {
            get { return _minLength; }
            set { _minLength = value; RaisePropertyChanged("MinLength"); }
        }
        public double LengthMinValue
        {
            get
            {
                return _lengthMinValue;
            }

            set
            {
                _lengthMinValue = value;
                RaisePropertyChanged("LengthMinValue");
            }
        }
        public double MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; RaisePropertyChanged("MaxLength"); }
        }
        public double LengthMaxValue
        {
            get
            {
                return _lengthMaxValue;
            }

            set
            {
                _lengthMaxValue = value;
                RaisePropertyChanged("LengthMaxValue");
            }
        }

        public double LengthIncrement
        {
            get
            {
                return _lengthIncrement;
            }

            set
            {
                _lengthIncrement = value;
                RaisePropertyChanged("LengthIncrement");
            }
        }

        public Visibility OutWeight
        {
            get
            {
                return _outWeight;
            }

            set
            {
                _outWeight = value;
            }
        }

        public Visibility OutVolume
        {
            get
            {
                return _outVolume;
            }

            set
            {
                _outVolume = value;
            }
        }

        public Visibility OutSort
        {
            get
            {
                return _outSort;
            }

            set
            {
                _outSort = value;
            }
        }

        public Visibility OutUploadStatus
        {
            get
            {
                return _outUploadStatus;
            }

            set
            {
                _outUploadStatus = value;
            }
        }

        public List<string> UploadStatusList
        {
            get
            {
                return _uploadStatusList;
            }
        }

        /// <summary>
        /// Accepts any int; GetSelectedUploadStatus maps values outside 0 to 3 to the same result
        /// as 0.
        /// </summary>
        public int UploadStatusSelectedIndex
        {
            get
            {
                return _uploadStatusSelectedIndex;
            }

            set
            {
                _uploadStatusSelectedIndex = value;
                RaisePropertyChanged("UploadStatusSelectedIndex");
            }
        }

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }

            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        /// <summary>
        /// Not checked against StartTime, so a reversed range is stored as given.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }

            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public Visibility SaveRawImageEnable
        {
            get
            {
                return _saveRowImageEnable;
            }

            set
            {
                _saveRowImageEnable = value;
            }
        }

        public Visibility SaveCutImageEnable
        {
            get
            {
                return _saveCutImageEnable;
            }

            set
            {
                _saveCutImageEnable = value;
            }
        }

        public Visibility SaveOverImageEnable
        {
            get
            {
                return _saveOverImageEnable;
            }

            set
            {
                _saveOverImageEnable = value;
            }
        }

        public string WeightHeader
        {
            get
            {
                return _weightHeader;
            }

            set
            {
                _weightHeader = value;
                RaisePropertyChanged("WeightHeader");
            }
        }

        public string LengthHeader
        {
            get
            {
                return _lengthHeader;
            }

            set
            {
                _lengthHeader = value;
                RaisePropertyChanged("LengthHeader");
            }
        }

        public string WidthHeader
        {
            get
            {
                return _widthHeader;
            }

            set
            {
                _widthHeader = value;
                RaisePropertyChanged("WidthHeader");
            }
        }

        public string HeightHeader
        {
            get
            {
                return _heightHeader;
            }

            set
            {
                _heightHeader = value;
                RaisePropertyChanged("HeightHeader");
            }
        }

        public string VolumeHeader
        {
            get
            {
                return _volumeHeader;
            }

            set
            {
                _volumeHeader = value;
                RaisePropertyChanged("VolumeHeader");
            }
        }

        /// <summary>
        /// PageIndexCur, PageCount and AllNum notify on change, but this class does not keep
        /// PageIndexCur within PageCount.
        /// </summary>
        public int PageIndexCur
        {
            get
            {
                return _pageIndexCur;
            }

            set
            {
                _pageIndexCur = value;
                RaisePropertyChanged("PageIndexCur");
            }
        }

        public int PageCount
        {
            get
            {
                return _pageCount;
            }

            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }

        public int AllNum
        {
            get
            {
                return _allNum;
            }

            set
            {
                _allNum = value;
                RaisePropertyChanged("AllNum");
            }
        }

        public ObservableCollection<PacketData> PacketDatas
        {
            get { return m_lData; }
            set { m_lData = value; }
        }

        public double OriginalWidth
        {
            get
            {
                return _originalWidth;
            }

            set
            {
                _originalWidth = value;
            }
        }

        public double CutWidth
        {
            get
            {
                return _cutWidth;
            }

            set
            {
                _cutWidth = value;
            }
        }

        public double PanoramaWidth
        {
            get
            {
                return _panoramaWidth;
            }

            set
            {
                _panoramaWidth = value;
            }
        }

        /// <summary>
        /// The order of these four entries defines indices 0 to 3 for GetSelectedUploadStatus;
        /// changing the order requires changing the switch as well.
        /// </summary>
        public HistoryWindowModel()
        {
            _uploadStatusList.Add(SingleInstance<LanguageResources>.GetInstance().GetResourceStr("historyPageAll"));
            _uploadStatusList.Add(SingleInstance<LanguageResources>.GetInstance().GetResourceStr("historyPageUpload"));
            _uploadStatusList.Add(SingleInstance<LanguageResources>.GetInstance().GetResourceStr("historyPageUnupload"));
            _uploadStatusList.Add(SingleInstance<LanguageResources>.GetInstance().GetResourceStr("historyPageUnuploadFailed"));

            // The chained assignment writes the fields directly, so no StartTime or EndTime
            // notification is raised during construction.
            _startTime = _endTime = DateTime.Now;
        }

        /// <summary>
        /// Maps the selected index to a status code string, and the codes are not in index order.
        /// Example: index 2 returns "0" and index 3 returns "1". Index 0, or any out-of-range index
        /// such as -1 or 7, falls through default to "".
        /// </summary>
        public string GetSelectedUploadStatus()
        {
            switch (_uploadStatusSelectedIndex)
            {
                //全部
                default:
                case 0:
                    return "";

                //已上传
                case 1:
                    return "2";

                //未上传
                case 2:
                    return "0";

                //上传失败
                case 3:
                    return "1";
            }


        }

    }
}
