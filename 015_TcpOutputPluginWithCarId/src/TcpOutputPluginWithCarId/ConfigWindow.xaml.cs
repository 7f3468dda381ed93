/*
 * Provides a settings window that a TCP output plugin shows inside a host window, plus the text
 * formatting that builds the outgoing message. The window binds its controls to the protocol's
 * business parameters, reparents itself under the host handle once loaded, and saves through the
 * protocol on a background thread. DataFormat fills a template's {token} placeholders from a
 * fusion result and the current time, and turns {0xNN} tokens into characters. When the car-id
 * output type is 1, it also turns the car id into raw bytes. SingleInstance hands out one lazily
 * created object per type, used for the car-id settings and for the language dictionary the window
 * merges into its resources.
 */
using HIK.Toolkit.WPF.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using PriteNex.Common;
using IPluginProtocol;
using System.Threading.Tasks;
using System.Globalization;
using static PluginUserControl.UserControls.CodeCfgControl;
using static PluginUserControl.UserControls.TemplateExControl;
using PluginUserControl.UserControls;
using Newtonsoft.Json;

namespace TcpOutputPluginWithCarId
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Native handle of the host window, kept as an int and turned into an IntPtr only in
        /// Window_Loaded, where the window gets its own handle.
        /// </summary>
        private int _parentHandle;

        private TcpProtocol _protocol = null;

        private ShowSaveResultDialogCallback showSaveResultDialog = null;

        private WindowActivedCallback _activedCallback = null;

        /// <summary>
        /// The list order matters: index 0 and 1 match the 0 and 1 that WeightUnitToTextConverter
        /// and VolumeUnitToTextConverter map to and from.
        /// </summary>
        List<string> _weightUnitList = new List<string> { "kg", "g" };
        List<string> _volumeUnitList = new List<string> { "mm", "cm" };

        /// <summary>
        /// Init runs before SwitchLanguage and before the grid handler is attached. An exception at
        /// any step skips the remaining steps and is only logged, so the window can still be
        /// returned half set up.
        /// </summary>
        public ConfigWindow(TcpProtocol tcpProtocol, int parentHandle, ShowSaveResultDialogCallback showResult)
        {
            try
            {
                InitializeComponent();
                _protocol = tcpProtocol;
                _parentHandle = parentHandle;
                this.showSaveResultDialog = showResult;
                Init();
                gridRoot.MouseLeftButtonUp += gridRoot_MouseLeftButtonUp;
                SwitchLanguage(tcpProtocol.Language);
            }
            catch (Exception exception)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[err={0}]config window create error", exception.Message);
            }
        }

        /// <summary>
        /// The language value goes only to the two custom controls. The merged dictionary is
        /// whatever LanguageResources last loaded through MergeResource. Clearing first keeps
        /// repeated calls from stacking dictionaries.
        /// </summary>
        public void SwitchLanguage(LanguageTypeEnum language)
        {
            templateExControl.LanguageEx = (int)language;
            codeSplitControl.LanguageEx = (int)language;
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }

        /// <summary>
        /// Setting DataContext to the business parameters makes every XAML binding in the window
        /// read and write those parameters directly.
        /// </summary>
        private void Init()
        {
            try
            {
                weightUnitComboBox.ItemsSource = _weightUnitList;
                volumeUnitComboBox.ItemsSource = _volumeUnitList;
                this.DataContext = _protocol.BussinessParam;

                
            }
            catch (Exception exception)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(exception);
            }
        }

        /// <summary>
        /// The reparenting waits for Loaded because WindowInteropHelper.Handle is only usable once
        /// the window's native handle has been created.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var parentHandle = new System.IntPtr(_parentHandle);
                WindowInteropHelper helper = new WindowInteropHelper(this);
                var hSetParentId = Win32Utils.SetParent(helper.Handle, parentHandle);
                //资源配置界面全屏显示
                this.WindowState = WindowState.Maximized;
            }
            catch (Exception exception)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(exception);
            }
        }

        /// <summary>
        /// The button stays disabled while SaveConfigs runs on a thread-pool thread, so a second
        /// click cannot start an overlapping save. The result is marshalled back with
        /// Dispatcher.Invoke because WPF controls may only be touched on the UI thread.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null == _protocol)
                {
                    return;
                }

                btnSave.IsEnabled = false;
                Task.Run(() =>
                {
                    var isSucess = _protocol.SaveConfigs();

                    this.Dispatcher.Invoke(() =>
                   {
                       btnSave.IsEnabled = true;
                       if (null != showSaveResultDialog)
                       {
                           showSaveResultDialog(isSucess);
                       }
                   });
                });
            }
            catch (Exception exception)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(exception);
            }
        }

        /// <summary>
        /// May be set after construction. Until it is set, a mouse-up on the root grid does
        /// nothing.
        /// </summary>
        public void SetActivedCallback(WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        private void gridRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (null != _activedCallback)
            {
                _activedCallback();
            }
        }



        private void btnTemplate_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// These handlers show or hide the output-config and function panels to match the enable
        /// and disable choices.
        /// </summary>
        private void CheckUnEnable_Click(object sender, RoutedEventArgs e)
        {
            DockOutputConfig.Visibility = Visibility.Collapsed;
        }

        private void CheckEnable_Click(object sender, RoutedEventArgs e)
        {
            DockOutputConfig.Visibility = Visibility.Visible;
        }

        private void FuctionCheckUnEnable_Click(object sender, RoutedEventArgs e)
        {
            DockFutionEnable.Visibility = Visibility.Collapsed;
        }

        private void FuctionCheckEnable_Click(object sender, RoutedEventArgs e)
        {
            DockFutionEnable.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Left-pads short hex input to two characters. For example, "A" becomes "0A" and an empty
        /// box becomes "00". Text that is already two or more characters is left as typed,
        /// surrounding spaces included.
        /// </summary>
        private void HexInput_LostFocus(object sender, RoutedEventArgs e)
        {
            var input = sender as TextBox;
            if (null != input)
            {
                if (input.Text.Trim().Length < 2)
                {
                    input.Text = input.Text.Trim().PadLeft(2, '0');
                }

            }
        }

    }

    [ValueConversion(typeof(string), typeof(VOLUME_UNIT))]
    public class VolumeUnitToTextConverter : IValueConverter
    {
        /// <summary>
        /// Any stored value other than 0 shows as "cm". A non-int value makes the cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (int) value;
            return val == 0 ? "mm" : "cm";
        }

        /// <summary>
        /// Only "mm" maps back to 0. Every other string, including null, maps to 1.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (string) value;
            return val == "mm" ? 0 : 1;
        }
    }

    [ValueConversion(typeof(string), typeof(WEIGHT_UNIT))]
    public class WeightUnitToTextConverter : IValueConverter
    {
        /// <summary>
        /// Mirrors the volume converter: 0 shows as "kg" and any other int as "g". ConvertBack
        /// sends "kg" to 0 and everything else to 1.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (int) value;
            return val == 0 ? "kg" : "g";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (string) value;
            return val == "kg" ? 0 : 1;
        }
    }

    /// <summary>
    /// Binds a group of radio buttons to one integer setting, with each button's ConverterParameter
    /// holding the value it stands for. For example, a stored value of 2 checks only the button
    /// whose parameter is "2".
    /// </summary>
    [ValueConversion(typeof(bool), typeof(CodeSplitType))]
    public class CodeSplitTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int val = (int) value;
            return val == int.Parse(parameter.ToString());
        }

        /// <summary>
        /// Only a checked button writes its parameter value back. An unchecked one returns null
        /// instead of a value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag = (bool) value;
            if (flag == false)
            {
                return null;
            }
            return int.Parse(parameter.ToString());
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    class Bool2VisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Visible maps to true. Hidden, Collapsed, or a value that fails the cast all give false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Visibility variable = (Visibility) value;
                if (variable == Visibility.Visible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null or non-bool value throws on the cast and lands in the catch, so it shows as
        /// Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Boolean variable = (Boolean) value;
                if (variable == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            catch(Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }

    class DataFormat
    {
        /// <summary>
        /// Each {token} key is replaced everywhere it appears in the template. Tokens the template
        /// does not use are simply never matched.
        /// </summary>
        public string FormatData(ProtocolStruct.FusionResult fusionResult, string code, string data)
        {           
            Dictionary<string, string> param = new Dictionary<string, string>();

            param.Clear();

            param["{code}"] = code;
            param["{weight}"] = fusionResult.WeightInfo.WeightValue.ToString();
            param["{volume}"] = fusionResult.VolumeInfo.VolumeValue.ToString();
            param["{length}"] = fusionResult.VolumeInfo.Length.ToString();
            param["{width}"] = fusionResult.VolumeInfo.Width.ToString();
            param["{height}"] = fusionResult.VolumeInfo.Height.ToString();

            // Unix-epoch seconds in UTC. Convert.ToInt64 rounds the fractional seconds to the
            // nearest whole number rather than truncating.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            param["{timestamp}"] = Convert.ToInt64(ts.TotalSeconds).ToString();

            // {time1} and {time2} differ only in the date separator. Both use local time.
            param["{time1}"] = FormatDateTime(DateTime.Now, "-");
            param["{time2}"] = FormatDateTime(DateTime.Now, "/");
            param["{guid}"] = fusionResult.FusionResultIndex;

            // An empty or "0" car code falls back to the configured default id. In output type 1,
            // each space-separated part of the default is wrapped, so a default of "01 A2" becomes
            // "[0x01][0xA2]".
            if (string.IsNullOrEmpty(fusionResult.CarCode)  || fusionResult.CarCode == "0")
            {
                if (SingleInstance<ProcessCarId>.GetInstance().OutputType == 1)
                {
                    var carCodeIdList = SingleInstance<ProcessCarId>.GetInstance().DefaultCarId.Split(' ');
                    fusionResult.CarCode = string.Empty;
                    foreach (var item in carCodeIdList)
                    {
                        fusionResult.CarCode = fusionResult.CarCode + "[0x" + item + "]";
                    }
                }
                else
                {
                    fusionResult.CarCode = SingleInstance<ProcessCarId>.GetInstance().DefaultCarId;
                }
            }
            else
            {
                // In output type 1, a numeric car code becomes its low two bytes, high byte first.
                // For example, "300" is 0x012C and gives "[0x01][0x2C]". Only the low 16 bits
                // survive, and non-numeric codes pass through unchanged. Square brackets keep
                // these pieces out of FormatBinary's brace pattern; FormatOutputCarId turns them
                // back into braces.
                if(SingleInstance<ProcessCarId>.GetInstance().OutputType == 1)
                {
                    int carId = 0; 
                    if (int.TryParse(fusionResult.CarCode, out carId))
                    {
                        byte high = (byte)((carId >> 8) & 0xFF);
                        byte low = (byte)(carId & 0xFF);
                        fusionResult.CarCode = "[0x" + high.ToString("X2") + "][0x" + low.ToString("X2") + "]";
                    }
                }              
            }

            param["{carid}"] = fusionResult.CarCode;

            // A null template makes Replace throw, which is caught here, so the method returns an
            // empty string.
            try
            {
                foreach (var item in param)
                {
                    data = data.Replace(item.Key, item.Value);
                }
            }
            catch (Exception e)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(e);
                data = "";
            }

            return data;
        }

        /// <summary>
        /// Turns each {0xNN} token into the single character with that code point. For example,
        /// {0x0D} becomes character 13. The match is case-insensitive, so {0X0d} also counts.
        /// </summary>
        public string FormatBinary(string data)
        {
            try
            {
                Regex pattern = new Regex(@"{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                MatchCollection mc = pattern.Matches(data);
                for (int i=0; i<mc.Count; i++)
                {
                    // Characters 3 and 4 of the match are the two hex digits after "{0x".
                    string s = mc[i].Value.Substring(3, 2);
                    string s1 = char.ConvertFromUtf32(Convert.ToInt32(s, 16));
                    // Each replacement removes every copy of that token at once, so later matches
                    // of the same text find nothing left to replace.
                    data = Regex.Replace(data, mc[i].Value, s1, RegexOptions.IgnoreCase);
                }
                return data;
            }
            catch (Exception e)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(e);
                return "";
            }
        }
        //输出时处理车牌数据
        public byte[] FormatOutputCarId(string data)
        {
            try
            {
                // Outside output type 1 the whole text is encoded with Encoding.Default, whose
                // code page depends on the runtime and system.
                if (SingleInstance<ProcessCarId>.GetInstance().OutputType != 1)
                {
                    return System.Text.Encoding.Default.GetBytes(data);
                }
                // Every square bracket in the text becomes a brace, not only those around the car
                // id.
                data = data.Replace('[', '{');
                data = data.Replace(']', '}');
                Regex pattern = new Regex(@"{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                MatchCollection mc = pattern.Matches(data);
                byte[] carIdByte = null;
                string carIdHexStr = string.Empty;
                for (int i = 0; i < mc.Count; i++)
                {
                    // Collects the hex pairs, space-separated. For "[0x01][0x2C]" this builds "01
                    // 2C", which is then handed to ProcessCarId.HexStringToByteArray.
                    carIdHexStr = carIdHexStr + mc[i].Value.Substring(3, 2) + " ";
                }
                carIdByte = ProcessCarId.HexStringToByteArray(carIdHexStr.TrimEnd(' '));

                string[] splitStrs = data.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
                // Raw car-id bytes are spliced in only when the text splits into more than two
                // pieces. Only the text before the first token and after the last token is kept
                // around the id bytes, so any text between tokens is dropped. With two or fewer
                // pieces, the literal "{0x..}" text is sent as characters.
                if (splitStrs.Count() > 2 && mc.Count > 0)
                {
                    // Example: "AB{0x01}{0x2C}CD" splits into four pieces, so the output is the
                    // bytes of "AB", then the car-id bytes, then the bytes of "CD".
                    List<byte> ls = new List<byte>();
                    Match lastMatch = mc[mc.Count - 1];
                    ls.AddRange(Encoding.Default.GetBytes(data.Substring(0, mc[0].Index)));
                    ls.AddRange(carIdByte);
                    ls.AddRange(Encoding.Default.GetBytes(data.Substring(lastMatch.Index + lastMatch.Length)));
                    return ls.ToArray();
                }
                else
                {
                    return System.Text.Encoding.Default.GetBytes(data);
                }
            }
            catch (Exception exception)
            {
                // On any failure the text is sent as encoded characters, matching the non-binary
                // path.
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(exception);
                return System.Text.Encoding.Default.GetBytes(data);
            }
        }

        /// <summary>
        /// Gives year, separator, month, separator, day, then hours, minutes and seconds on a
        /// 24-hour clock, with every part except the year padded to two digits.
        /// </summary>
        private string FormatDateTime(DateTime dt, string separate)
        {
            return string.Format("{0}{6}{1}{6}{2} {3}:{4}:{5}",
                                dt.Year, dt.Month.ToString().PadLeft(2, '0'), dt.Day.ToString().PadLeft(2, '0'),
                                dt.Hour.ToString().PadLeft(2, '0'), dt.Minute.ToString().PadLeft(2, '0'), dt.Second.ToString().PadLeft(2, '0'),
                                separate);
        }
    }


    /// <summary>
    /// Each closed type T gets its own static Instance, created on first use. The second null check
    /// inside the lock stops two threads that both saw null from each creating one.
    /// </summary>
    public class SingleInstance<T> where T : class, new()
    {
        private static readonly object _lock = new object();
        private static T Instance;

        public static T GetInstance()
        {
            if (null == Instance)
            {
                lock (_lock)
                {
                    if (null == Instance)
                    {
                        Instance = new T();
                    }
                }
            }
            return Instance;
        }
    }
    
    /// <summary>
    /// Deriving from SingleInstance&lt;LanguageResources&gt; lets
    /// SingleInstance&lt;LanguageResources&gt;.GetInstance() return one shared dictionary holder.
    /// Unqualified SingleInstance in this namespace resolves to the class declared here rather than
    /// the imported one.
    /// </summary>
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        private string _languageEn = @"pack://application:,,,/TcpOutputPluginWithCarId;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = @"pack://application:,,,/TcpOutputPluginWithCarId;component/Languages/StringResource.zh_CN.xaml";
        private string _languageCorean = @"pack://application:,,,/TcpOutputPluginWithCarId;component/Languages/StringResource.corean.xaml";
        private string _languageTraditional = @"pack://application:,,,/TcpOutputPluginWithCarId;component/Languages/StringResource.traditional.xaml";
        private string _languageVietnam = @"pack://application:,,,/TcpOutputPluginWithCarId;component/Languages/StringResource.vietnam.xaml";
        private ResourceDictionary _resourceDictionary = new ResourceDictionary();

        public ResourceDictionary ResourceDic
        {
            get { return _resourceDictionary; }
        }

        /// <summary>
        /// English is the fallback for any language the switch does not list. If setting Source
        /// fails, the error is logged and the dictionary keeps its previous contents.
        /// </summary>
        public void MergeResource(LanguageTypeEnum type)
        {
            try
            {
                string path = _languageEn;
                switch (type)
                {
                    case LanguageTypeEnum.zh_CN:
                        path = _languageZh;
                        break;
                    case LanguageTypeEnum.en_US:
                        path = _languageEn;
                        break;
                    case LanguageTypeEnum.corean:
                        path = _languageCorean;
                        break;
                    case LanguageTypeEnum.traditional:
                        path = _languageTraditional;
                        break;
                    case LanguageTypeEnum.vietnam:
                        path = _languageVietnam;
                        break;
                }
                _resourceDictionary.Source = new Uri(path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception exception)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(exception);
            }
        }

        /// <summary>
        /// A missing key returns the key itself, so callers always get something to display instead
        /// of null.
        /// </summary>
        public object GetResource(string resourceName)
        {
            if (!_resourceDictionary.Contains(resourceName))
            {
                return resourceName;
            }
            else
            {
                return _resourceDictionary[resourceName];
            }
        }
    }
}
