/*
 * Builds a parameter editing grid from a JSON configuration fetched through caller-supplied
 * delegates, and sends every edit straight back through a setter delegate. The fetched reply is
 * narrowed to the first member of its "result" object, a wrapper property whose value holds one
 * descriptor object per parameter. Each descriptor's "type" picks the editor for one grid row.
 * Edit handlers change the matching field inside currentJToken in place, serialize the whole token
 * and pass it to SetConfig, which adds a cameraSerial member when a camera number is known.
 * originalJToken is a separate snapshot that IsContentChanaged, Save and Back compare against or
 * restore. Grid rebuilds are queued on the application dispatcher, so they always run on the UI
 * thread.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.CameraConfig;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using HIK.Toolkit.WPF.CustomControls;
using HIK.Toolkit.WPF.UserControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// AutoLayoutControl.xaml 的交互逻辑
    /// </summary>
    public partial class AutoLayoutControl : UserControlBase
    {
        /// <summary>
        /// Camera serial used for camera-specific configuration. It is the request parameter for
        /// GetCameraConfigFunc and becomes the cameraSerial member in SetConfig; when it is null or
        /// empty and allCameraNo is also empty, no cameraSerial member is sent.
        /// </summary>
        private string cameraNo;
        private string cameraName;
        /// <summary>
        /// When non-empty, this value replaces cameraNo as the cameraSerial member of every request
        /// sent by SetConfig. Configuration is still read with cameraNo.
        /// </summary>
        private string allCameraNo;
        /// <summary>
        /// Baseline snapshot for change detection. The camera constructors, InitOriginalJToken and
        /// Save set it. IsContentChanaged and Back compare against it. While it is null,
        /// IsContentChanaged reports false and Back does nothing.
        /// </summary>
        private JToken originalJToken;
        /// <summary>
        /// Working copy that every edit handler changes in place and serializes. Each reload or
        /// GetCurrentJToken call replaces it. GetTextBoxOldValue and GetCurrentJObjectStr expect it
        /// to be non-null, with a first child object holding the parameter properties.
        /// </summary>
        private JToken currentJToken;
        /// <summary>
        /// 获取json配置的方法
        /// </summary>
        private Func<string> GetConfigFunc;
        /// <summary>
        /// 获取相机json配置的方法
        /// </summary>
        private Func<string, string> GetCameraConfigFunc;
        /// <summary>
        /// 设置json配置的方法
        /// </summary>
        private Func<string, string> SetConfigFunc;
        /// <summary>
        /// 重新刷新页面的方法
        /// </summary>
        private Action ReloadAutoLayoutPage;
        /// <summary>
        /// 是否是保存图片
        /// </summary>
        private bool isSaveImage;

        /// <summary>
        /// Set to true only by ChangeMainCameraConfirm, and reset to false before each main-camera
        /// confirmation prompt. It decides whether the checkbox change is kept or reverted.
        /// </summary>
        private bool _changeMainCameraFlag = false;
        /// <summary>
        /// Maps localized combo box item text back to the raw enum value that is sent. Only the
        /// first mapping for a given localized text is kept, and the dictionary is never cleared,
        /// so entries outlive rebuilds.
        /// </summary>
        private Dictionary<string, string> enzhDic = new Dictionary<string, string>();
        /// <summary>
        /// Last known non-empty text per parameter key for string and IP editors. It is used to
        /// restore a field the user emptied. An entry is added once per key and survives reloads,
        /// and TextBox_TextChanged keeps it current afterwards.
        /// </summary>
        private Dictionary<string, string> textBoxOldValueDic = new Dictionary<string, string>();

        /// <summary>
        /// 配置内容是否改变(未修改有false)
        /// </summary>
        public bool IsContentChanaged
        {
            // Reading this property refetches the configuration and replaces currentJToken, so it
            // has the side effect of discarding any locally modified working token.
            get
            {
                currentJToken = GetCurrentJToken();
                // With no baseline or no fetched configuration, nothing can be compared, so the
                // property reports no change.
                if (currentJToken == null || originalJToken == null)
                {
                    return false;
                }
                // The comparison is on the formatted JSON text. Two tokens with the same values
                // but a different member order therefore count as changed.
                return originalJToken.ToString() != currentJToken.ToString();
            }
        }

        /// <summary>
        /// Every public constructor chains here, so the XAML tree and the setter delegate exist
        /// before any fetching or control building starts.
        /// </summary>
        private AutoLayoutControl(Func<string, string> SetConfigFunc)
        {
            this.InitializeComponent();

            this.SetConfigFunc = SetConfigFunc;
        }

        /// <summary>
        /// Only stores the getter. The grid stays empty until ReloadControls is called, and no
        /// baseline exists until InitOriginalJToken is called.
        /// </summary>
        public AutoLayoutControl(Func<string> GetConfigFunc, Func<string, string> SetConfigFunc, bool isSaveImage = false) : this(SetConfigFunc)
        {
            this.GetConfigFunc = GetConfigFunc;
        }

        /// <summary>
        /// Builds the grid at once, but takes no baseline. IsContentChanaged stays false until
        /// InitOriginalJToken sets originalJToken.
        /// </summary>
        public AutoLayoutControl(Func<string> GetConfigFunc, Func<string, string> SetConfigFunc, Action ReloadAutoLayoutPage, bool isSaveImage = false) : this(SetConfigFunc)
        {
            this.GetConfigFunc = GetConfigFunc;
            this.ReloadAutoLayoutPage = ReloadAutoLayoutPage;
            this.isSaveImage = isSaveImage;

            // Queues the first rebuild. The getter is called inside the queued action, not during
            // construction.
            ReloadControls();
        }

        /// <summary>
        /// 相机的配置
        /// </summary>
        /// <param name="GetCameraConfigFunc"></param>
        /// <param name="SetConfigFunc"></param>
        /// <param name="cameraNo"></param>
        /// <param name="cameraName"></param>
        public AutoLayoutControl(Func<string, string> GetCameraConfigFunc, Func<string, string> SetConfigFunc, string cameraNo, string cameraName) : this(SetConfigFunc)
        {
            // Camera mode: GetConfigFunc stays null, so GetCurrentJToken and ReloadControls take
            // the GetCameraConfigFunc branch for this instance.
            this.GetCameraConfigFunc = GetCameraConfigFunc;
            this.cameraNo = cameraNo;
            this.cameraName = cameraName;

            // The baseline is taken before the grid is built. The first read and the reload in
            // ReloadControls are two separate fetches.
            originalJToken = GetCameraJToken(this.cameraNo);

            ReloadControls();
        }
        /// <summary>
        /// All-cameras variant. It reads one camera's configuration through cameraNo but sends
        /// edits tagged with allCameraNo, as chosen in SetConfig.
        /// </summary>
        public AutoLayoutControl(Func<string, string> GetCameraConfigFunc, Func<string, string> SetConfigFunc, string cameraNo, string cameraName, string allCameraNo)
            : this(SetConfigFunc)
        {
            this.GetCameraConfigFunc = GetCameraConfigFunc;
            this.cameraNo = cameraNo;
            this.cameraName = cameraName;
            this.allCameraNo = allCameraNo;

            // The baseline comes from cameraNo, not from allCameraNo.
            originalJToken = GetCameraJToken(this.cameraNo);

            // ReloadControls only queues its work on the application dispatcher. This thread
            // therefore just posts the rebuild and ends, and the controls are still created on the
            // UI thread.
            System.Threading.Thread thread = new System.Threading.Thread(ReloadControls);
            thread.Start();
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public bool Save()
        {
            // Every edit has already been sent when it happened. Save therefore refetches the live
            // state, makes it the new baseline and sends it once more. It returns true whatever
            // SetConfig reports.
            currentJToken = GetCurrentJToken();
            // The deep clone keeps the baseline separate from the working token, which later edits
            // change in place.
            originalJToken = currentJToken == null ? null : currentJToken.DeepClone(); ;
            //从内存中保存到机器
            string strCurrentJObject = JsonConvert.SerializeObject(originalJToken);
            SetConfig(strCurrentJObject);
            return true;
        }
        /// <summary>
        /// 取消保存
        /// </summary>
        public void Back()
        {
            // Uses the cached working token without refetching. A resend happens only when its
            // text differs from the baseline.
            if (originalJToken != null && currentJToken != null)
            {
                if (originalJToken.ToString() != currentJToken.ToString())
                {
                    //重置配置
                    currentJToken = originalJToken.DeepClone();
                    string strCurrentJObject = JsonConvert.SerializeObject(currentJToken);
                    SetConfig(strCurrentJObject);
                }
            }
        }

        public void InitOriginalJToken()
        {
            // Reads only through GetConfigFunc. For an instance built with a camera getter,
            // GetJToken returns null and the baseline becomes null.
            originalJToken = GetJToken();
        }

        /// <summary>
        /// 获取当前的JToken配置
        /// </summary>
        /// <returns></returns>
        private JToken GetCurrentJToken()
        {
            // The general getter takes priority over the camera getter. When neither delegate is
            // set, the cached currentJToken is returned unchanged.
            if (GetConfigFunc != null)
            {
                currentJToken = GetJToken();
            }
            else if (GetCameraConfigFunc != null)
            {
                currentJToken = GetCameraJToken(cameraNo);
            }
            return currentJToken;
        }

        /// <summary>
        /// Expects a reply such as {"result":{"group":{"param":{"type":..,"value":..}}}} and
        /// returns result's first child. For an object that child is the "group" property, which
        /// CreateControls then opens. A null reply, a missing "result" or an empty "result" yields
        /// null.
        /// </summary>
        private JToken GetJToken()
        {
            if (GetConfigFunc != null)
            {
                string configStr = GetConfigFunc();

                // The cast requires the reply to be a JSON object. Exceptions from here are not
                // caught in this method; callers such as ReloadControls log them.
                JObject configJObject = (JObject)JsonConvert.DeserializeObject(configStr);
                if (configJObject == null)
                {
                    return null;
                }

                if (configJObject["result"] != null)
                {
                    if (configJObject["result"].First != null)
                    {
                        return configJObject["result"].First;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取相机配置的JToken
        /// </summary>
        /// <param name="cameraNo"></param>
        /// <returns></returns>
        private JToken GetCameraJToken(string cameraNo)
        {
            // Unlike GetJToken, this path logs any exception and returns null. A bad camera reply
            // therefore leaves an empty grid instead of an error reaching the caller.
            try
            {

                if (GetCameraConfigFunc != null)
                {
                    // The request body is the serialized CameraSerialModel, with cameraSerial
                    // holding the requested serial.
                    CameraSerialModel cameraSerialModel = new CameraSerialModel();
                    cameraSerialModel.cameraSerial = cameraNo;
                    string configStr = GetCameraConfigFunc(JsonConvert.SerializeObject(cameraSerialModel));

                    JObject configJObject = (JObject)JsonConvert.DeserializeObject(configStr);
                    if (configJObject == null)
                    {
                        return null;
                    }

                    // Same narrowing as GetJToken: the first child of "result" is the wrapper
                    // property read by CreateControls.
                    if (configJObject["result"] != null)
                    {
                        if (configJObject["result"].First != null)
                        {
                            return configJObject["result"].First;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
            return null;

        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public void ReloadControls()
        {
            // Queued with BeginInvoke so that any thread may call this, including the worker
            // thread started by the all-cameras constructor. The refetch also runs on the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Both the children and the row definitions are cleared so that the rebuilt
                    // rows start again at index 0.
                    gridAutoLayout.Children.RemoveRange(0, gridAutoLayout.Children.Count);
                    gridAutoLayout.RowDefinitions.Clear();

                    // Mirrors GetCurrentJToken: the general getter first, then the camera getter.
                    // The freshly fetched token becomes the working copy that later edits change.
                    if (GetConfigFunc != null)
                    {
                        currentJToken = GetJToken();
                        CreateControls(currentJToken);
                    }
                    else if (GetCameraConfigFunc != null)
                    {
                        currentJToken = GetCameraJToken(cameraNo);
                        CreateControls(currentJToken);
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
                }
            }));
        }

        private void CreateControls(JToken jToken)
        {
            // A second BeginInvoke, so controls are added in a later dispatcher pass than the
            // clearing in ReloadControls. Both still run on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {

                    if (jToken != null)
                    {
                        //顶层的json配置，{}括起来的
                        var jToken2 = jToken.Children().First().Children();
                        // i is the grid row index. It grows only for property children, so the
                        // rows stay contiguous.
                        int i = 0;
                        // Only the first row's label can be bold, and CreateLabel applies bold
                        // only when isSaveImage is set.
                        bool isBold = true;
                       
                        string type;
                        string key;
                        foreach (var childJTokenItem in jToken2)
                        {
                            // Read before the property check. A descriptor without "type" makes
                            // GetJPropertyValue throw, which stops the whole loop; the exception
                            // is logged and later rows are not built.
                            type = GetJPropertyValue(childJTokenItem, "type");
                            if (childJTokenItem is JProperty)
                            {
                                key = (childJTokenItem as JProperty).Name;

                                RowDefinition rowDefinition = new RowDefinition();
                                // Rows are 44 px high. A "checkbox" group gets 96 px, except for
                                // "ftpType", which keeps 44 px and is laid out with three columns
                                // in CreateCheckBoxsControl.
                                int rowDefaultHeight = 44;
                                if (type == "checkbox" && key != "ftpType")
                                {
                                    rowDefaultHeight = 96;
                                }
                                rowDefinition.Height = new GridLength(rowDefaultHeight);
                                gridAutoLayout.RowDefinitions.Add(rowDefinition);

                                // A checkboxButton row shows the camera name in the label column.
                                // Its localized key becomes the checkbox caption instead.
                                if (type == "checkboxButton")
                                {
                                    CreateCameraNameLabel(gridAutoLayout, i);
                                }
                                else
                                {
                                    CreateLabel(gridAutoLayout, key, i, isBold);
                                }
                                isBold = false;

                                // Labels go to the default column 0 and editors to column 2. A
                                // type not listed here still gets a row and a label, but no
                                // editor.
                                switch (type)
                                {
                                    case "enum":
                                        CreateComboBox(gridAutoLayout, key, childJTokenItem, i);
                                        break;
                                    case "bool":
                                        CreateCheckbox(gridAutoLayout, key, GetJPropertyValue(childJTokenItem, "value"), i);
                                        break;
                                    case "checkboxButton":
                                        CreateCheckboxButton(gridAutoLayout, key, GetJPropertyValue(childJTokenItem, "value"), i);
                                        break;
                                    // int, float and double share one builder, which picks the
                                    // bounds rounding, the step and the handlers from the type
                                    // string.
                                    case "int":
                                        CreateNumericControl(gridAutoLayout, key, childJTokenItem, i, type);
                                        break;
                                    case "float":
                                        CreateNumericControl(gridAutoLayout, key, childJTokenItem, i, type);
                                        break;
                                    case "double":
                                        CreateNumericControl(gridAutoLayout, key, childJTokenItem, i, type);
                                        break;
                                    case "string":
                                        CreateTextBox(gridAutoLayout, key, childJTokenItem, GetJPropertyValue(childJTokenItem, "value"), i);
                                        break;
                                    case "intRange":
                                        CreateRangeControl(gridAutoLayout, key, childJTokenItem, i, type);
                                        break;
                                    case "floatRange":
                                        CreateRangeControl(gridAutoLayout, key, childJTokenItem, i, type);
                                        break;
                                    // Group switches: the whole "values"/"value" pair is handed to
                                    // CheckBoxsControl, which reports changes through
                                    // ModuleCheckBox_CheckStatusChanged.
                                    case "checkbox":
                                        CreateCheckBoxsControl(gridAutoLayout, key, childJTokenItem, i);
                                        break;
                                    case "filePath":
                                        CreateFilePathControl(gridAutoLayout, key, childJTokenItem, i);
                                        break;
                                    case "ip":
                                        CreateIpControl(gridAutoLayout, key, childJTokenItem, GetJPropertyValue(childJTokenItem, "value"), i);
                                        break;
                                    default:
                                        break;
                                }

                                i++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());

                }
            }));

        }

        /// <summary>
        /// Values() on a parameter property enumerates the members of its descriptor object, and
        /// the one with the given name is picked. A missing name makes First throw. A JSON true
        /// comes back as the text "True".
        /// </summary>
        private string GetJPropertyValue(JToken jToken, string jPropertyName)
        {
            var jProperty = jToken.Values().Cast<JProperty>().Where(n => n.Name == jPropertyName).First();
            return jProperty.Value.ToString();
        }
        /// <summary>
        /// 获取当前json的对象字符串
        /// </summary>
        /// <returns></returns>
        private string GetCurrentJObjectStr(string jPropertyName, object value, string setKey)
        {
            // Changes the field inside currentJToken in place and then serializes the whole
            // working token. The change stays in currentJToken whether or not the send succeeds,
            // until the next reload replaces the token.
            SetJPropertyValue(currentJToken.Children().First().Children(), jPropertyName, value, setKey);
            return JsonConvert.SerializeObject(currentJToken);
        }

        private void SetJPropertyValue(JEnumerable<JToken> jTokens, string jPropertyName, object value, string setKey)
        {
            // Picks the first parameter with the given name and, inside its descriptor, the first
            // member named setKey ("value", "leftValue" or "rightValue"). A missing name throws.
            var jProperty = jTokens.Cast<JProperty>().Where(n => n.Name == jPropertyName).First();
            var jValueProperty = jProperty.Values().Cast<JProperty>().Where(n => n.Name == setKey).First();

            SetValue(jValueProperty, value);
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="jValueProperty"></param>
        /// <param name="value"></param>
        private void SetValue(JProperty jValueProperty, object value)
        {
            // The runtime type name decides the JSON kind: float, bool and int stay numeric or
            // boolean. Anything else, such as the strings from text boxes and combo boxes, is
            // stored as its ToString text.
            if (value.GetType().Name == "Single")
            {
                jValueProperty.Value = (float)value;
            }
            else if (value.GetType().Name == "Boolean")
            {
                jValueProperty.Value = (bool)value;
            }
            else if (value.GetType().Name == "Int32")
            {
                jValueProperty.Value = (int)value;
            }
            else
            {
                jValueProperty.Value = value.ToString();
            }
        }

        #region 设置int型数字控件的值

        /// <summary>
        /// The sender's Tag holds the parameter key, set on the inner text boxes by
        /// CreateNumericControl and CreateRangeControl. Other senders, or a missing Tag, are
        /// ignored.
        /// </summary>
        private void SetIntNumericTextBoxValue(object sender, string setKey)
        {
            var tb = sender as TextBox;
            if (tb != null && tb.Tag != null)
            {
                string jPropertyName = tb.Tag.ToString();
                string value = tb.Text;
                // Unparseable text becomes 0 through ConvertToInt. For example, "abc" or "12.5" is
                // sent as 0.
                SetIntNumericTextBoxValue(jPropertyName, ConvertToInt(value), setKey);
            }
        }
        private void SetIntNumericTextBoxValue(string jPropertyName, int value, string setKey)
        {
            // The comparison is against the value stored in the working token. For example, stored
            // 5 and typed "5" send nothing, which also stops the repeated calls from LostFocus,
            // Enter and ValueChanged.
            string oldValue = GetTextBoxOldValue(jPropertyName, setKey);
            if (oldValue == value.ToString())
            {
                return;
            }
            string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, setKey);
            var issuccess = SetConfig(strCurrentJObject);
            // After a successful send, only the two trigger-time keys rebuild the grid, so the
            // values shown for them come back fresh from the configuration.
            if (issuccess)
            {
                if (jPropertyName == "startTriggerTime" || jPropertyName == "endTriggerTime")//触发时间
                {
                    ReloadControls();
                }
            }
        }

        #endregion

        #region 发送float型数字控件的值

        /// <summary>
        /// Same key lookup as the int variant. Text that does not parse as float becomes 0.
        /// </summary>
        private void SendFloatNumericTextBoxValue(object sender, string setKey)
        {
            var tb = sender as TextBox;
            if (tb != null && tb.Tag != null)
            {
                string jPropertyName = tb.Tag.ToString();
                string value = tb.Text;
                SendFloatNumericTextBoxValue(jPropertyName, ConvertToFloat(value), setKey);
            }
        }
        private void SendFloatNumericTextBoxValue(string jPropertyName, float value, string setKey)
        {
            // The stored text is read before rounding, so double.Parse needs a numeric stored
            // value. A non-numeric value throws out of this method.
            string oldValue = GetTextBoxOldValue(jPropertyName, setKey);

            //根据显示的精度进行四舍五入运算，保证输入的数字和显示的数字进行相同的精度
            var multiple = "0.001"; //Multiple of the increment relative to the Precision
            // "0.001" splits into "0" and "001", so decimals is 3 and the stored old value is
            // rounded to three decimals. For example, 1.23456 becomes 1.235 before it is compared
            // with the typed value.
            var multipleStr = multiple.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            int decimals = multipleStr.Length > 1 ? multipleStr[1].Length : 0;
            oldValue = Math.Round(double.Parse(oldValue), decimals).ToString();

            // Both sides are compared as text. For example, stored "3" rounds to "3" and 3f prints
            // "3", so nothing is sent.
            if (oldValue == value.ToString())
            {
                return;
            }
            string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, setKey);
            var issuccess = SetConfig(strCurrentJObject);
            if (issuccess)
            {
                // As in the int path, only the trigger-time keys force a rebuild after a
                // successful send.
                if (jPropertyName == "startTriggerTime" || jPropertyName == "endTriggerTime")//触发时间
                {
                    ReloadControls();
                }
            }
        }


        #endregion


        #region 发送文件路径的值

        /// <summary>
        /// Unchanged paths are not sent. No rebuild follows a send, so the editor keeps the text
        /// the user chose.
        /// </summary>
        private void SendFilePathControlValue(string jPropertyName, string value, string setKey)
        {
            string oldValue = GetTextBoxOldValue(jPropertyName, setKey);
            if (oldValue == value)
            {
                return;
            }
            string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, setKey);
            SetConfig(strCurrentJObject);
        }
        #endregion

        /// <summary>
        /// 获取TextBox中保存的旧值
        /// </summary>
        /// <returns></returns>
        private string GetTextBoxOldValue(string jPropertyName, string setKey)
        {
            // Despite the name, this reads the value stored in currentJToken, not
            // textBoxOldValueDic. After a successful edit the stored value equals the new one, so
            // a repeated send of the same text is skipped.
            var jTokens = currentJToken.Children().First().Children();
            var jProperty = jTokens.Cast<JProperty>().Where(n => n.Name == jPropertyName).First();
            // Stored values come back as text, so numeric callers compare against their own
            // value's ToString output.
            return jProperty.Values().Cast<JProperty>().Where(n => n.Name == setKey).First().Value.ToString();
        }

        /// <summary>
        /// 下发配置
        /// </summary>
        /// <param name="strCurrentJObject"></param>
        private bool SetConfig(string strCurrentJObject)
        {
            // The argument is a serialized property fragment, such as "group":{...}. Wrapping it
            // in braces, after an optional cameraSerial member, turns it into one JSON object. For
            // example, it becomes {"cameraSerial":"X","group":{...}}.
            try
            {
                if (string.IsNullOrEmpty(allCameraNo))//不是全部相机
                {
                    //无值则为""
                    //如果cameraNo为null，则表示已取消选中相机
                    if (string.IsNullOrEmpty(cameraNo))
                    {
                        // Without any camera number, the fragment is only wrapped, and no
                        // cameraSerial member is added.
                        strCurrentJObject = "{" + strCurrentJObject + "}";
                    }
                    else
                    {
                        strCurrentJObject = "{\"cameraSerial\":\"" + cameraNo + "\"," + strCurrentJObject + "}";
                    }
                }
                else //全部相机
                {//添加 全部相机的transport Key
                    strCurrentJObject = "{\"cameraSerial\":\"" + allCameraNo + "\"," + strCurrentJObject + "}";
                }


                // The setter's reply must be a JSON object. Success means result.errorCode exists
                // and equals 0. A missing errorCode, a non-zero errorCode or a null reply is
                // logged with the delegate's method name and returns false.
                string result = SetConfigFunc(strCurrentJObject);
                JObject jObject = (JObject)JsonConvert.DeserializeObject(result);
                if (jObject == null || jObject["result"] == null || jObject["result"]["errorCode"] == null || (float)jObject["result"]["errorCode"] != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(string.Format("[Method={0},Result={1}] Set Method Failed", SetConfigFunc.Method.ToString(), result));
                    return false;
                }

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// A failed parse returns 0, and so does a null or empty string.
        /// </summary>
        private int ConvertToInt(string value)
        {
            int temp = 0;
            int.TryParse(value, out temp);
            return temp;
        }

        /// <summary>
        /// A failed parse returns 0f, so a descriptor with a non-numeric "min" or "max" gives a
        /// bound of 0.
        /// </summary>
        private float ConvertToFloat(string value)
        {
            float temp = 0;
            float.TryParse(value, out temp);
            return temp;
        }

        /// <summary>
        /// bool.TryParse ignores case, so "True" and "false" parse. Text such as "1" gives false.
        /// </summary>
        private bool ConvertToBool(string value)
        {
            bool temp = false;
            bool.TryParse(value, out temp);
            return temp;
        }

        #region 加载label

        /// <summary>
        /// The key is looked up in the language resources. If no resource exists, ToString throws;
        /// the exception is logged and the row has no label, while its editor is still created.
        /// </summary>
        private void CreateLabel(Grid grid, string text, int rowIndex, bool isBold)
        {
            try
            {
                TextBlock label = new TextBlock();
                // Bold is applied only in save-image mode and only to the row flagged by
                // CreateControls.
                if (isSaveImage)
                {
                    if (isBold)
                    {
                        label.FontWeight = FontWeights.Bold;
                    }
                }

                label.Text = SingleInstance<LanguageResources>.GetInstance().GetResource(text).ToString();

                label.SetValue(Grid.RowProperty, rowIndex);
                label.VerticalAlignment = VerticalAlignment.Center;

                if (this.Resources != null)
                {
                    // The label style comes from this control's own resources, not from the
                    // application's resources, unlike the editors.
                    label.Style = this.Resources["ParamKeyTBStyle"] as Style;
                }

                label.TextTrimming = TextTrimming.CharacterEllipsis;
                label.ToolTip = label.Text;
                grid.Children.Add(label);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// 显示相机名称
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="rowIndex"></param>
        private void CreateCameraNameLabel(Grid grid, int rowIndex)
        {
            // Shows cameraName in place of a localized key and is always bold, regardless of
            // isSaveImage.
            try
            {
                TextBlock label = new TextBlock();
                label.FontWeight = FontWeights.Bold;

                label.Text = cameraName;
                label.SetValue(Grid.RowProperty, rowIndex);
                label.VerticalAlignment = VerticalAlignment.Center;

                if (this.Resources != null)
                {
                    label.Style = this.Resources["ParamKeyTBStyle"] as Style;
                }

                label.TextTrimming = TextTrimming.CharacterEllipsis;
                label.ToolTip = label.Text;
                grid.Children.Add(label);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 加载combobox

        /// <summary>
        /// Fills the drop-down from the comma-separated "values" field and shows the current
        /// "value" by matching its display text.
        /// </summary>
        private void CreateComboBox(Grid grid, string key, JToken jToken, int rowIndex)
        {
            try
            {
                ComboBox comboBox = new ComboBox();
                comboBox.SetValue(Grid.RowProperty, rowIndex);
                comboBox.SetValue(Grid.ColumnProperty, 2);
                comboBox.HorizontalAlignment = HorizontalAlignment.Left;
                comboBox.VerticalAlignment = VerticalAlignment.Center;
                comboBox.Width = 182;
                comboBox.Height = 32;

                if (Application.Current != null && Application.Current.Resources != null)
                {
                    comboBox.Style = Application.Current.Resources["ComboBoxStyle"] as System.Windows.Style;
                }

                comboBox.SelectionChanged += ComboBox_SelectionChanged;

                // For example, "values" of "Auto, Manual" gives the items "Auto" and "Manual"
                // after trimming. Each item is localized when a resource exists.
                var dropMenuValues = GetJPropertyValue(jToken, "values").Split(new char[] { ',' }).ToList();
                string value = string.Empty;
                object tmpLanguageValue = null;
                foreach (var item in dropMenuValues)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    value = item.Trim();
                    tmpLanguageValue = SingleInstance<LanguageResources>.GetInstance().GetResource(value);
                    if (tmpLanguageValue == null)
                    {
                        comboBoxItem.Content = value;
                    }
                    else
                    {
                        comboBoxItem.Content = tmpLanguageValue.ToString();

                        // Remembers which raw value a localized text stands for, so
                        // ComboBox_SelectionChanged can send the raw value.
                        if (!enzhDic.ContainsKey(tmpLanguageValue.ToString()))
                        {
                            enzhDic.Add(tmpLanguageValue.ToString(), value);
                        }
                    }
                    comboBoxItem.Content = tmpLanguageValue == null ? value : tmpLanguageValue.ToString();
                    if (comboBox.Items != null)
                    {
                        comboBox.Items.Add(comboBoxItem);
                    }
                }
                {
                    // The current value is localized the same way as the items, so assigning Text
                    // selects the matching entry.
                    string enumValue = GetJPropertyValue(jToken, "value");
                    value = enumValue;
                    tmpLanguageValue = SingleInstance<LanguageResources>.GetInstance().GetResource(value);
                    comboBox.Text = tmpLanguageValue == null ? value : tmpLanguageValue.ToString();

                    comboBox.Tag = key;
                    grid.Children.Add(comboBox);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 加载bool控件

        /// <summary>
        /// JSON true reaches here as "True", which ConvertToBool turns into checked. IsChecked is
        /// set before the handlers are attached, so the initial state triggers no send.
        /// </summary>
        private void CreateCheckbox(Grid grid, string key, string value, int rowIndex)
        {
            try
            {
                var checkbox = new CheckBox();
                checkbox.SetValue(Grid.RowProperty, rowIndex);
                checkbox.SetValue(Grid.ColumnProperty, 2);
                checkbox.HorizontalAlignment = HorizontalAlignment.Left;
                checkbox.VerticalAlignment = VerticalAlignment.Center;
                checkbox.Width = 50;
                checkbox.Height = 32;
                checkbox.IsChecked = ConvertToBool(value);
                checkbox.Tag = key;

                if (Application.Current != null && Application.Current.Resources != null)
                {
                    checkbox.Style = Application.Current.Resources["chkBullet"] as System.Windows.Style;
                }

                checkbox.Checked += CheckBox_CheckStatusChanged;
                checkbox.Unchecked += CheckBox_CheckStatusChanged;
                grid.Children.Add(checkbox);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 加载checkboxButton控件
        /// <summary>
        /// The caption is the localized key. A key with no resource throws and is logged, and then
        /// no checkbox is added for that row.
        /// </summary>
        private void CreateCheckboxButton(Grid grid, string key, string value, int rowIndex)
        {
            try
            {
                var checkbox = new CheckBox();
                checkbox.Content = SingleInstance<LanguageResources>.GetInstance().GetResource(key).ToString();
                checkbox.SetValue(Grid.RowProperty, rowIndex);
                checkbox.SetValue(Grid.ColumnProperty, 2);
                checkbox.HorizontalAlignment = HorizontalAlignment.Left;
                checkbox.VerticalAlignment = VerticalAlignment.Center;
                checkbox.Width = 150;
                checkbox.Height = 32;
                // As with the plain checkbox, the initial state is set before subscribing, so it
                // raises no handler.
                checkbox.IsChecked = ConvertToBool(value);
                checkbox.Tag = key;

                if (Application.Current != null && Application.Current.Resources != null)
                {
                    checkbox.Style = Application.Current.Resources["CommonChechBox3"] as System.Windows.Style;
                }

                checkbox.Checked += CheckBoxButton_CheckStatusChanged;
                checkbox.Unchecked += CheckBoxButton_CheckStatusChanged;
                grid.Children.Add(checkbox);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }
        #endregion

        #region 加载数字控件

        /// <summary>
        /// The "int" type gets whole-number bounds and a step of 1. "float" gets bounds and value
        /// rounded to 2 decimals with a step of 0.01. Any other type handled here, in practice
        /// "double", gets 3 decimals and 0.001.
        /// </summary>
        private void CreateNumericControl(Grid grid, string key, JToken jToken, int rowIndex, string typeValue)
        {
            try
            {
                var numericControl = new NumericControl();
                numericControl.SetValue(Grid.RowProperty, rowIndex);
                numericControl.SetValue(Grid.ColumnProperty, 2);
                numericControl.HorizontalAlignment = HorizontalAlignment.Left;
                numericControl.VerticalAlignment = VerticalAlignment.Center;
                numericControl.Width = 182;
                numericControl.Height = 32;
                if (typeValue == "int")
                {
                    numericControl.MinValue = ConvertToInt(GetJPropertyValue(jToken, "min"));
                    numericControl.MaxValue = ConvertToInt(GetJPropertyValue(jToken, "max"));
                    numericControl.Increment = 1;
                    numericControl.Value = ConvertToInt(GetJPropertyValue(jToken, "value"));

                    numericControl.ValueText.LostFocus += IntNumericTextBox_LostFocus;
                    numericControl.ValueText.KeyDown += IntNumericTextBox_KeyDown;
                    numericControl.ValueChanged += IntNumericValueChanged;
                }

                else if (typeValue == "float")
                {
                    // For example, a float "max" of 10.456 is shown as 10.46.
                    numericControl.MinValue = Math.Round(ConvertToFloat(GetJPropertyValue(jToken, "min")), 2);
                    numericControl.MaxValue = Math.Round(ConvertToFloat(GetJPropertyValue(jToken, "max")), 2);
                    numericControl.Increment = 0.01;
                    numericControl.Value = Math.Round(ConvertToFloat(GetJPropertyValue(jToken, "value")), 2);

                    numericControl.ValueText.LostFocus += FloatNumericTextBox_LostFocus;
                    numericControl.ValueText.KeyDown += FloatNumericTextBox_KeyDown;
                    numericControl.ValueChanged += FloatNumericValueChanged;
                }
                else
                {
                    numericControl.MinValue = Math.Round(ConvertToFloat(GetJPropertyValue(jToken, "min")), 3);
                    numericControl.MaxValue = Math.Round(ConvertToFloat(GetJPropertyValue(jToken, "max")), 3);
                    numericControl.Increment = 0.001;
                    numericControl.Value = Math.Round(ConvertToFloat(GetJPropertyValue(jToken, "value")), 3);

                    // The double path shares the float handlers, which compare at three decimals.
                    numericControl.ValueText.LostFocus += FloatNumericTextBox_LostFocus;
                    numericControl.ValueText.KeyDown += FloatNumericTextBox_KeyDown;
                    numericControl.ValueChanged += FloatNumericValueChanged;
                }
                numericControl.Tag = key;
                // Handlers read Tag from the inner text box that raises the event, so the key is
                // set on both the control and ValueText.
                numericControl.ValueText.Tag = key;
                grid.Children.Add(numericControl);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 加载字符串/IP字符串框

        /// <summary>
        /// Creates a text editor for "string" parameters. The shown text is the descriptor's
        /// "value", and its key is remembered for restoring an emptied field.
        /// </summary>
        private void CreateTextBox(Grid grid, string key, JToken jToken, string text, int rowIndex)
        {
            try
            {
                var textbox = new TextBox();
                textbox.Text = text;
                textbox.Tag = key;

                textbox.Width = 182;
                textbox.SetValue(Grid.RowProperty, rowIndex);

                textbox.SetValue(Grid.ColumnProperty, 2);
                textbox.VerticalAlignment = VerticalAlignment.Center;
                textbox.HorizontalAlignment = HorizontalAlignment.Left;

                if (Application.Current != null && Application.Current.Resources != null)
                {
                    textbox.Style = Application.Current.Resources["CommonTextBoxStyle"] as System.Windows.Style;
                }

                // Only the first text per key is recorded here. Later rebuilds do not overwrite
                // it, and TextBox_TextChanged keeps it updated instead.
                if (!textBoxOldValueDic.ContainsKey(key))
                {
                    textBoxOldValueDic.Add(key, text);
                }

                if (key == "inString" || key == "iDentifier")//输入框内容是用作识别字符，禁用输入法
                {
                    // Input method editors are turned off for these two keys, so only direct
                    // keyboard characters reach them.
                    InputMethod.SetIsInputMethodEnabled(textbox, false);
                }
                // "max" becomes the character limit. A missing or unparseable value gives 0, which
                // a WPF TextBox treats as no limit.
                textbox.MaxLength = ConvertToInt(GetJPropertyValue(jToken, "max"));
                textbox.TextChanged += TextBox_TextChanged;
                textbox.LostFocus += TextBox_LostFocus;
                textbox.KeyDown += TextBox_KeyDown;

                grid.Children.Add(textbox);

            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// IP editor: the initial address is stored for restoring an emptied value, and changes
        /// arrive through IpValueChangedEvent.
        /// </summary>
        private void CreateIpControl(Grid grid, string key, JToken jToken, string text, int rowIndex)
        {
            try
            {
                var textBoxIP = new TextBoxIP();
                textBoxIP.Value = text;
                textBoxIP.FontSize = 14;
                textBoxIP.Tag = key;
                textBoxIP.Height = 32;
                textBoxIP.Width = 182;
                textBoxIP.SetValue(Grid.RowProperty, rowIndex);
                textBoxIP.SetValue(Grid.ColumnProperty, 2);
                textBoxIP.VerticalAlignment = VerticalAlignment.Center;
                textBoxIP.HorizontalAlignment = HorizontalAlignment.Left;

                if (!textBoxOldValueDic.ContainsKey(key))
                {
                    textBoxOldValueDic.Add(key, text);
                }

                textBoxIP.IpValueChangedEvent += TextBoxIPValueChanged;
                grid.Children.Add(textBoxIP);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 加载范围框控件

        /// <summary>
        /// Both halves share the same "min"/"max" bounds and step. They start from "leftValue" and
        /// "rightValue", and each half routes to handlers that pass its own setKey.
        /// </summary>
        private void CreateRangeControl(Grid grid, string key, JToken jToken, int rowIndex, string typeValue)
        {
            try
            {
                var rangeControl = new RangeControl();
                rangeControl.SetValue(Grid.RowProperty, rowIndex);
                rangeControl.SetValue(Grid.ColumnProperty, 2);
                rangeControl.HorizontalAlignment = HorizontalAlignment.Left;
                rangeControl.VerticalAlignment = VerticalAlignment.Center;
                rangeControl.Height = 32;
                if (typeValue == "intRange")
                {
                    rangeControl.LeftMinValue = ConvertToInt(GetJPropertyValue(jToken, "min"));
                    rangeControl.LeftMaxValue = ConvertToInt(GetJPropertyValue(jToken, "max"));

                    rangeControl.RightMinValue = ConvertToInt(GetJPropertyValue(jToken, "min"));
                    rangeControl.RightMaxValue = ConvertToInt(GetJPropertyValue(jToken, "max"));

                    rangeControl.Increment = 1;
                    rangeControl.LeftValue = ConvertToInt(GetJPropertyValue(jToken, "leftValue"));
                    rangeControl.RightValue = ConvertToInt(GetJPropertyValue(jToken, "rightValue"));

                    rangeControl.LeftNumericControl.ValueText.LostFocus += IntRangeLeftTextBox_LostFocus;
                    rangeControl.LeftNumericControl.ValueText.KeyDown += IntRangeLeftTextBox_KeyDown;
                    rangeControl.LeftNumericControl.ValueChanged += IntRangeLeftValueChanged;

                    rangeControl.RightNumericControl.ValueText.LostFocus += IntRangeRightTextBox_LostFocus;
                    rangeControl.RightNumericControl.ValueText.KeyDown += IntRangeRightTextBox_KeyDown;
                    rangeControl.RightNumericControl.ValueChanged += IntRangeRightValueChanged;
                }
                else
                {
                    // The float range does not round its bounds or values, unlike the single float
                    // editor, but uses the same 0.01 step.
                    rangeControl.LeftMinValue = ConvertToFloat(GetJPropertyValue(jToken, "min"));
                    rangeControl.LeftMaxValue = ConvertToFloat(GetJPropertyValue(jToken, "max"));

                    rangeControl.RightMinValue = ConvertToFloat(GetJPropertyValue(jToken, "min"));
                    rangeControl.RightMaxValue = ConvertToFloat(GetJPropertyValue(jToken, "max"));

                    rangeControl.Increment = 0.01;
                    rangeControl.LeftValue = ConvertToFloat(GetJPropertyValue(jToken, "leftValue"));
                    rangeControl.RightValue = ConvertToFloat(GetJPropertyValue(jToken, "rightValue"));

                    rangeControl.LeftNumericControl.ValueText.LostFocus += FloatRangeLeftTextBox_LostFocus;
                    rangeControl.LeftNumericControl.ValueText.KeyDown += FloatRangeLeftTextBox_KeyDown;
                    rangeControl.LeftNumericControl.ValueChanged += FloatRangeLeftValueChanged;

                    rangeControl.RightNumericControl.ValueText.LostFocus += FloatRangeRightTextBox_LostFocus;
                    rangeControl.RightNumericControl.ValueText.KeyDown += FloatRangeRightTextBox_KeyDown;
                    rangeControl.RightNumericControl.ValueChanged += FloatRangeRightValueChanged;
                }
                // Both inner text boxes carry the same key. The handler subscribed to each side
                // supplies leftValue or rightValue.
                rangeControl.LeftNumericControl.ValueText.Tag = key;
                rangeControl.RightNumericControl.ValueText.Tag = key;
                grid.Children.Add(rangeControl);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 加载开关组控件

        /// <summary>
        /// Hands the raw "values" and "value" text to CheckBoxsControl together with the change
        /// callback. It uses three columns for ftpType and two otherwise.
        /// </summary>
        private void CreateCheckBoxsControl(Grid grid, string key, JToken jToken, int rowIndex)
        {
            try
            {
                string values = GetJPropertyValue(jToken, "values");
                string value = GetJPropertyValue(jToken, "value");
                int columnCount = (key == "ftpType") ? 3 : 2;
                var moduleGroupControl = new CheckBoxsControl(values, value, ModuleCheckBox_CheckStatusChanged, columnCount);
                moduleGroupControl.SetValue(Grid.RowProperty, rowIndex);
                moduleGroupControl.SetValue(Grid.ColumnProperty, 2);
                moduleGroupControl.HorizontalAlignment = HorizontalAlignment.Left;
                moduleGroupControl.VerticalAlignment = VerticalAlignment.Center;
                moduleGroupControl.Tag = key;
                grid.Children.Add(moduleGroupControl);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 加载文件路径框控件

        /// <summary>
        /// An empty "fileNames" gives OpenFileType "2" with the "max" length limit. Otherwise
        /// OpenFileType is "3" and a file filter is built from the names.
        /// </summary>
        private void CreateFilePathControl(Grid grid, string key, JToken jToken, int rowIndex)
        {
            try
            {
                var filePathControl = new TextBOXANDButtonUserControl();
                filePathControl.SetValue(Grid.RowProperty, rowIndex);
                filePathControl.SetValue(Grid.ColumnProperty, 2);
                filePathControl.HorizontalAlignment = HorizontalAlignment.Left;
                filePathControl.VerticalAlignment = VerticalAlignment.Center;
                filePathControl.Width = 182;
                filePathControl.Height = 32;
                string fileNames = GetJPropertyValue(jToken, "fileNames");
                if (string.IsNullOrEmpty(fileNames))
                {
                    filePathControl.OpenFileType = "2";
                    filePathControl.MaxLength= ConvertToInt(GetJPropertyValue(jToken, "max"));
                }
                else
                {
                    filePathControl.OpenFileType = "3";
                    // Each name becomes a filter pair. For example, "a.bin,b.cfg" gives
                    // "a.bin|a.bin|b.cfg|b.cfg".
                    var fileNameArr = fileNames.Split(',');
                    foreach (var fileName in fileNameArr)
                    {
                        filePathControl.FileFilter = string.Format("{0}{1}{2}", filePathControl.FileFilter, string.IsNullOrEmpty(filePathControl.FileFilter) ? string.Empty : "|", string.Format("{0}|{1}", fileName, fileName));
                    }
                }
                // The key is set on ValueText because FilePathControlValueChanged reads Tag from a
                // TextBox sender.
                filePathControl.ValueText.Tag = key;
                filePathControl.Value = GetJPropertyValue(jToken, "value");
                filePathControl.ValueChanged += FilePathControlValueChanged;
                grid.Children.Add(filePathControl);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }

        #endregion

        #region 下拉框事件

        /// <summary>
        /// Sends the selected item's raw value and, on success, rebuilds the grid. There is no
        /// comparison with the stored value, so any selection change is sent.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                object tag = comboBox.Tag;
                if (tag != null)
                {
                    string jPropertyName = tag.ToString();
                    if (comboBox.SelectedItem != null)
                    {
                        var comboBoxItem = comboBox.SelectedItem as ComboBoxItem;
                        if (comboBoxItem != null && comboBoxItem.Content != null)
                        {
                            string value = comboBoxItem.Content.ToString();
                            string enValue = string.Empty;
                            // Localized texts are translated back through enzhDic. Items shown in
                            // raw form are already the value to send.
                            if (enzhDic.TryGetValue(value, out enValue))
                            {
                                value = enValue;
                            }
                            string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, "value");
                            if (SetConfig(strCurrentJObject))
                            {
                                ReloadControls();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 开关事件

        /// <summary>
        /// IsChecked.Value assumes a two-state checkbox. After a successful send, the three listed
        /// keys reload the whole page when a page reload action exists; otherwise only this grid is
        /// rebuilt.
        /// </summary>
        private void CheckBox_CheckStatusChanged(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null && checkbox.Tag != null)
            {
                string jPropertyName = checkbox.Tag.ToString();
                bool value = checkbox.IsChecked.Value;
                string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, "value");
                if (SetConfig(strCurrentJObject))
                {
                    if (ReloadAutoLayoutPage != null)
                    {
                        if (jPropertyName == "weightModuleEnable" || jPropertyName == "fixedWeightEnable" || jPropertyName == "enableStatus")
                        {
                            ReloadAutoLayoutPage();
                            return;
                        }
                        ReloadControls();
                        return;
                    }
                    ReloadControls();
                }
            }
        }

        private void CheckBoxButton_CheckStatusChanged(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null && checkbox.Tag != null)
            {
                string jPropertyName = checkbox.Tag.ToString();
                bool value = checkbox.IsChecked.Value;
                // Changing the main camera needs confirmation in a modal dialog. The flag is
                // cleared first, so only a confirmation given during this call lets the change
                // through.
                if (jPropertyName == "mianCamera")//主相机切换需确认
                {
                    _changeMainCameraFlag = false;
                    string message = SingleInstance<LanguageResources>.GetInstance().GetResourceStr(value ? "SetMainCameraConfirm" : "CancelMainCameraConfirm");
                    // Only the OK button (DialogResult true) confirms and sets the flag.
                    var confirmWindow = new Windows.MessageWindow(message, true);
                    DialogHelper.ShowDialog(confirmWindow, Window.GetWindow(this));
                    if (confirmWindow.DialogResult == true)
                    {
                        ChangeMainCameraConfirm();
                    }
                    // On cancel, the handlers are detached while the checkbox is reverted.
                    // Otherwise the revert would raise this handler again, with another prompt and
                    // a send.
                    if (!_changeMainCameraFlag)
                    {
                        //取消则恢复原状态
                        checkbox.Checked -= CheckBoxButton_CheckStatusChanged;
                        checkbox.Unchecked -= CheckBoxButton_CheckStatusChanged;
                        checkbox.IsChecked = !value;
                        checkbox.Checked += CheckBoxButton_CheckStatusChanged;
                        checkbox.Unchecked += CheckBoxButton_CheckStatusChanged;
                        return;
                    }
                }
                // The main camera key after confirmation, or any other key, is sent the same way
                // as a plain checkbox, with the same reload rules.
                string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, "value");
                if (SetConfig(strCurrentJObject))
                {
                    if (ReloadAutoLayoutPage != null)
                    {
                        if (jPropertyName == "weightModuleEnable" || jPropertyName == "fixedWeightEnable" || jPropertyName == "enableStatus")
                        {
                            ReloadAutoLayoutPage();
                            return;
                        }
                        ReloadControls();
                        return;
                    }
                    ReloadControls();
                }
            }
        }

        /// <summary>
        /// Called only after the dialog returns true. It marks the main-camera change as confirmed
        /// for CheckBoxButton_CheckStatusChanged.
        /// </summary>
        private void ChangeMainCameraConfirm()
        {
            _changeMainCameraFlag = true;
        }

        /// <summary>
        /// Callback from CheckBoxsControl with the group's key and its new value text. The value is
        /// sent unchanged, and the grid is rebuilt on success.
        /// </summary>
        private void ModuleCheckBox_CheckStatusChanged(string jPropertyName, string value)
        {
            string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, "value");
            if (SetConfig(strCurrentJObject))
            {
                ReloadControls();
            }
        }

        #endregion

        #region 字符串/IP框事件

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            // Empty text is not recorded, so the last non-empty value stays available for
            // TextBox_LostFocus to restore.
            if (textbox != null && textbox.Tag != null && !string.IsNullOrEmpty(textbox.Text) && textBoxOldValueDic.ContainsKey(textbox.Tag.ToString()))
            {
                // Keeps the stored entry in step with every non-empty edit of the box.
                textBoxOldValueDic[textbox.Tag.ToString()] = textbox.Text;
            }
        }

        /// <summary>
        /// Enter sends at once. The later LostFocus call finds the same text already stored in
        /// currentJToken and sends nothing.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SendTextBoxValue(sender);
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as TextBox;
            // An emptied box is refilled from textBoxOldValueDic and the caret moved to the end
            // before sending. The restored text equals the stored value, so usually nothing is
            // sent.
            if (textbox != null && string.IsNullOrEmpty(textbox.Text))
            {
                //为空时恢复旧值
                string oldValue = string.Empty;
                if (textbox.Tag != null && textBoxOldValueDic.TryGetValue(textbox.Tag.ToString(), out oldValue))
                {
                    textbox.Text = oldValue;
                    textbox.SelectionStart = textbox.Text.Length;
                }
            }
            SendTextBoxValue(sender);
        }

        /// <summary>
        /// Restores an emptied address from textBoxOldValueDic, then sends only when the address
        /// differs from the value stored in the working token.
        /// </summary>
        private void TextBoxIPValueChanged(object sender)
        {
            var textBoxIP = sender as TextBoxIP;
            if (textBoxIP != null && textBoxIP.Tag != null)
            {
                if (string.IsNullOrEmpty(textBoxIP.Value))
                {
                    string oldIpValue = string.Empty;
                    if (textBoxOldValueDic.TryGetValue(textBoxIP.Tag.ToString(), out oldIpValue))
                    {
                        textBoxIP.Value = oldIpValue;
                    }
                }
                string jPropertyName = textBoxIP.Tag.ToString();
                string oldValue = GetTextBoxOldValue(jPropertyName, "value");
                string value = textBoxIP.Value;
                if (oldValue == value)
                {
                    return;
                }
                string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, "value");
                SetConfig(strCurrentJObject);
            }
        }

        /// <summary>
        /// Shared by Enter and focus loss. It sends the text only when it differs from the stored
        /// value and does not rebuild the grid afterwards.
        /// </summary>
        private void SendTextBoxValue(object sender)
        {
            var textbox = sender as TextBox;
            if (textbox != null && textbox.Tag != null)
            {
                string jPropertyName = textbox.Tag.ToString();
                string oldValue = GetTextBoxOldValue(jPropertyName, "value");
                string value = textbox.Text;
                if (oldValue == value)
                {
                    return;
                }
                string strCurrentJObject = GetCurrentJObjectStr(jPropertyName, value, "value");
                SetConfig(strCurrentJObject);
            }
        }

        #endregion

        #region 数字控件事件

        /// <summary>
        /// Focus loss, Enter and ValueChanged all go through the same method. Its comparison with
        /// the stored value keeps the repeated triggers from sending twice.
        /// </summary>
        private void IntNumericTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetIntNumericTextBoxValue(sender, "value");
        }

        private void IntNumericTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SetIntNumericTextBoxValue(sender, "value");
            }
        }

        /// <summary>
        /// The float editors, and the double editors too, route here with "value" as the field to
        /// set.
        /// </summary>
        private void FloatNumericTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SendFloatNumericTextBoxValue(sender, "value");
        }

        private void FloatNumericTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SendFloatNumericTextBoxValue(sender, "value");
            }
        }

        /// <summary>
        /// Handlers for the control's own ValueChanged event, passing "value" as the field to
        /// update.
        /// </summary>
        private void IntNumericValueChanged(object sender)
        {
            SetIntNumericTextBoxValue(sender, "value");
        }

        private void FloatNumericValueChanged(object sender)
        {
            SendFloatNumericTextBoxValue(sender, "value");
        }

        #endregion

        #region 文件路径控件事件

        /// <summary>
        /// Acts only when the sender is a TextBox carrying the key Tag, as ValueText does; other
        /// senders are ignored.
        /// </summary>
        private void FilePathControlValueChanged(object sender)
        {
            var textbox = sender as TextBox;
            if (textbox != null && textbox.Tag != null)
            {
                SendFilePathControlValue(textbox.Tag.ToString(), textbox.Text, "value");
            }
        }

        #endregion

        #region 范围控件事件

        /// <summary>
        /// Left half of an int range: every trigger writes "leftValue" of the tagged parameter.
        /// </summary>
        private void IntRangeLeftTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetIntNumericTextBoxValue(sender, "leftValue");
        }

        private void IntRangeLeftTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SetIntNumericTextBoxValue(sender, "leftValue");
            }
        }

        /// <summary>
        /// Right half of an int range writes "rightValue".
        /// </summary>
        private void IntRangeRightTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetIntNumericTextBoxValue(sender, "rightValue");
        }

        private void IntRangeRightTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SetIntNumericTextBoxValue(sender, "rightValue");
            }
        }

        /// <summary>
        /// Float range halves use the float path, so comparisons are rounded to three decimals.
        /// </summary>
        private void FloatRangeLeftTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SendFloatNumericTextBoxValue(sender, "leftValue");
        }

        private void FloatRangeLeftTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SendFloatNumericTextBoxValue(sender, "leftValue");
            }
        }

        private void FloatRangeRightTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SendFloatNumericTextBoxValue(sender, "rightValue");
        }

        private void FloatRangeRightTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SendFloatNumericTextBoxValue(sender, "rightValue");
            }
        }

        /// <summary>
        /// Range ValueChanged events map to the same setters, each with its own side's key.
        /// </summary>
        private void IntRangeLeftValueChanged(object sender)
        {
            SetIntNumericTextBoxValue(sender, "leftValue");
        }

        private void IntRangeRightValueChanged(object sender)
        {
            SetIntNumericTextBoxValue(sender, "rightValue");
        }

        private void FloatRangeLeftValueChanged(object sender)
        {
            SendFloatNumericTextBoxValue(sender, "leftValue");
        }

        private void FloatRangeRightValueChanged(object sender)
        {
            SendFloatNumericTextBoxValue(sender, "rightValue");
        }

        #endregion
    }
}
