/*
 * Holds one package's scan result as display-ready strings for a WPF list. It is filled from a
 * FusionResult plus the id, barcode, upload status, sort port, time, background and images given
 * by the caller. The main constructor scales weight by the shared config's WeightRate, dimensions
 * by VolRate and volume by VolRate cubed, then trims the formatted numbers. It also translates the
 * comma-separated fusion state keys through the language resources and keeps the source
 * FusionResult beside the derived strings. Only UploadStatus, WeightInfo, LengthInfo, WidthInfo,
 * HeightInfo and VolumeInfo raise PropertyChanged, so later changes to any other property do not
 * reach bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CodeMasterCli.Model.JsonDataStruct;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.WindowsModule;

namespace CodeMasterCli.Pages.MainPage
{
    /// <summary>
    /// 单个包裹信息
    /// </summary>
    public class OnePackageInfo : INotifyPropertyChanged
    {
        #region 必要属性
        /// <summary>
        /// PropertyChanged委托
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region 变量
        string _volumeInfoTrimStr = ".0";
        private string sortPort = "";
        private string uploadStatus = "";
        private string id = "";
        private string codeInfo = "";
        private string backColor = "";
        /// <summary>
        /// Numeric texts start as "0", so an instance made with the parameterless constructor still
        /// shows a number in each measurement column.
        /// </summary>
        private string weightInfo = "0";
        private string lengthInfo = "0";
        private string widthInfo = "0";
        private string heightInfo = "0";
        private string volumeInfo = "0";
        private string dateInfo = "";//时间
        /// <summary>
        /// Overwritten by the constructor's dateTime argument; it keeps the creation moment only
        /// when the parameterless constructor is used.
        /// </summary>
        private DateTime time = DateTime.Now;
        private double weightRate;
        private double volRate;
        /// <summary>
        /// Holds the same list instance the caller passed in, so later changes to that list show
        /// here as well.
        /// </summary>
        public List<CodeMasterCli.Model.JsonDataStruct.ImageListResult> m_lPackageImg;
        public String Guid;
        #endregion
        #region 构造
        /// <summary>
        /// Leaves every field at its initializer: measurements "0", other texts empty, and
        /// FusionResult and the image list null.
        /// </summary>
        public OnePackageInfo()
        { }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="fusionResult">融合结果，根据融合结果补充单个包裹信息</param>
        public OnePackageInfo(string id, string code, FusionResult fusionResult, string uploadStatus, string sortPort, DateTime dateTime, string backGround, List<ImageListResult> PackageImg)
        {
            this.ID = id;
            this.CodeInfo = code;
            this.BackGround = backGround;
            // Both rates are read once from the shared config here, so changing the config later
            // does not rescale packages already built.
            weightRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
            // Formats to three decimals, then strips trailing zeros and then the dot: 1.5 gives
            // "1.500" and then "1.5", 2 gives "2.000", "2." and then "2", and 0 gives "0".
            string weightStr = (fusionResult.WeightInfo.WeightValue * weightRate).ToString("#0.000").TrimEnd('0');
            this.WeightInfo = weightStr.TrimEnd('.');
            volRate = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolRate;
            // Volume is formatted here unscaled, so VolumeInfo briefly
            // holds the raw value and raises a PropertyChanged for it.
            string volStr = (fusionResult.VolumeInfo.VolumeValue).ToString("#0.000").TrimEnd('0');
            this.VolumeInfo = volStr.TrimEnd('.');
            // Dimensions are first stored unscaled in the backing fields, bypassing the setters,
            // and are scaled further down.
            this.lengthInfo = fusionResult.VolumeInfo.Length.ToString();
            this.widthInfo = fusionResult.VolumeInfo.Width.ToString();
            this.heightInfo = fusionResult.VolumeInfo.Height.ToString();

            // Volume is cubic, so the linear rate is applied three times: a VolumeValue of 1000
            // with VolRate 0.1 gives roughly 1.
            double volume = Convert.ToDouble(fusionResult.VolumeInfo.VolumeValue) * volRate * volRate * volRate;
            // With a rate of exactly 1 the value is truncated to a whole number, so 123.9 becomes
            // "123"; otherwise three decimals are kept and trailing zeros are stripped.
            if (volRate == 1)
            {
                this.VolumeInfo = ((int)volume).ToString();
            }
            else
            {
                this.VolumeInfo = volume.ToString("#0.000").TrimEnd('0');
            }
            // Removes a dot left by TrimEnd('0'): "1.000" trims to "1.", which splits into "1" and
            // "", so the final character is dropped to give "1".
            if (VolumeInfo.Split('.').Length > 1)
            {
                if (string.IsNullOrEmpty(VolumeInfo.Split('.')[1]))
                {
                    this.VolumeInfo = this.VolumeInfo.Substring(0, this.VolumeInfo.Length - 1);
                }
            }
            // Each dimension is parsed back from its text and multiplied by the linear rate, so
            // 300 with 0.1 gives about 30. Default ToString is used with no fixed decimals, and
            // writing the fields directly raises no PropertyChanged.
            this.lengthInfo = (Convert.ToDouble(lengthInfo) * volRate).ToString();
            this.widthInfo = (Convert.ToDouble(widthInfo) * volRate).ToString();
            this.heightInfo = (Convert.ToDouble(heightInfo) * volRate).ToString();

            this.time = dateTime;
            // DateInfo comes from the fusion result's own FusionTime, while Time keeps the
            // dateTime argument, so the two can differ.
            this.DateInfo = CommonFunctionUtils.ConvertIntToDateTime(fusionResult.FusionTime);
            this.SortPort = sortPort;
            this.UploadStatus = uploadStatus;
            this.Guid = fusionResult.FusionResultIndex;
            this.m_lPackageImg = PackageImg;
            this._fusionResult = fusionResult;

            // Each non-empty comma-separated key is looked up in the language resources and the
            // texts are rejoined with commas, so "a,,b" makes two lookups joined by one comma. An
            // empty or null state leaves FunsionState null.
            if (!string.IsNullOrEmpty(fusionResult.FusionState))
            {
                string fr = "";
                foreach (string state in fusionResult.FusionState.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    fr += string.Format("{0},", SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResourceStr(state));
                }
                // Trim removes the comma appended after the last translated entry.
                this.FunsionState = fr.Trim(',');
            }
        }
        #endregion
        #region 上传状态
        /// <summary>
        /// 描述:分拣口
        /// </summary>
        /// <returns></returns>
        public string SortPort
        {
            get { return sortPort; }
            set
            {
                sortPort = value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged, unlike SortPort, so the upload status can change after the row
        /// is shown and the view follows it.
        /// </summary>
        public string UploadStatus
        {
            get { return uploadStatus; }
            set
            {
                uploadStatus = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("UploadStatus"));
            }
        }
        #endregion
        #region ID
        /// <summary>
        /// 描述:编号
        /// </summary>
        /// <returns></returns>
        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        #endregion
        #region 条码
        /// <summary>
        /// 描述:扫描到的条码信息
        /// </summary>
        /// <returns></returns>
        public string CodeInfo
        {
            get { return codeInfo; }
            set { codeInfo = value; }
        }
        #endregion
        #region 背景颜色
        public string BackGround
        {
            get { return backColor; }
            set { backColor = value; }
        }
        #endregion
        #region 重量
        /// <summary>
        /// 描述:包裹重量
        /// </summary>
        /// <returns></returns>
        public string WeightInfo
        {
            get { return weightInfo; }
            set
            {
                weightInfo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("WeightInfo"));
            }
        }
        #endregion
        #region 长
        /// <summary>
        /// 描述:包裹长
        /// </summary>
        /// <returns></returns>
        public string LengthInfo
        {
            get { return lengthInfo; }
            set
            {
                lengthInfo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("LengthInfo"));
            }
        }
        #endregion
        #region 宽
        /// <summary>
        /// 描述:包裹宽
        /// </summary>
        /// <returns></returns>
        public string WidthInfo
        {
            get { return widthInfo; }
            set
            {
                widthInfo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("WidthInfo"));
            }
        }
        #endregion
        #region 高
        /// <summary>
        /// 描述:包裹高
        /// </summary>
        /// <returns></returns>
        public string HeightInfo
        {
            get { return heightInfo; }
            set
            {
                heightInfo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("HeightInfo"));
            }
        }
        #endregion
        #region 体积
        /// <summary>
        /// 描述:包裹体积
        /// </summary>
        /// <returns></returns>
        public string VolumeInfo
        {
            get { return volumeInfo; }
            set
            {
                volumeInfo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("VolumeInfo"));
            }
        }
        #endregion
        #region 日期
        /// <summary>
        /// 描述:包裹收货日期
        /// </summary>
        /// <returns></returns>
        public string DateInfo
        {
            get { return dateInfo; }
            set { dateInfo = value; }
        }
        #endregion

        /// <summary>
        ///融合状态
        /// </summary>
        public string FunsionState { get; set; }
        #region 时间
        /// <summary>
        /// 包裹的某一属性发生变化（重量变化、体积变化或条码变化）的时间
        /// </summary>
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }
        #endregion

        //融合结果
        private FusionResult _fusionResult;
        /// <summary>
        /// The FusionResult this instance was built from, kept so other code can reach its raw
        /// fields; replacing it does not recompute the display strings.
        /// </summary>
        public FusionResult FusionResult
        {
            get { return _fusionResult; }
            set { _fusionResult = value; }
        }
    }
}
