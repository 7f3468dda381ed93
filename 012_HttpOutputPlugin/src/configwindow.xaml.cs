/*
 * Hosts the HTTP output plugin's settings inside a parent window and edits the HttpProtocol passed
 * in. On creation it reloads three key/value template lists from the protocol: body, header and
 * query parameters. It copies each into an observable collection bound to its own list box, and
 * binds the rest of the form to the protocol's BussinessParam. The combo box and radio button
 * handlers write the chosen method, mode and data type back to BussinessParam. They also switch
 * which panel is visible: the body key/value list, the parameter list or the free-text template.
 * Keyword buttons remember the selected row and open a popup, and the picked keyword is appended
 * to that row's Value. Save copies the three collections back into the protocol's managers on a
 * worker task, then reports the outcome through the host's callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using PluginUserControl.UserControls;
using IPluginProtocol;
using PriteNex.Common;
using HIK.Toolkit.WPF.CustomControls;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using System.Windows.Controls;

namespace HttpOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Native handle of the host window; Window_Loaded uses it to re-parent this window.
        /// </summary>
        private int _parentHandle;
        HttpProtocol _protocol;
        /// <summary>
        /// Host callback that receives the save result; it is invoked on the UI thread after
        /// SaveConfigs finishes, and skipped when null.
        /// </summary>
        IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog = null;
        /// <summary>
        /// Set through SetActivedCallback; it stays null until then, so clicks on the root grid are
        /// ignored before the host registers.
        /// </summary>
        IPluginProtocol.WindowActivedCallback _activedCallback = null;

        /// <summary>
        /// 重量单位修改
        /// </summary>
        private List<string> _weightUnitList = new List<string>() { "kg", "g" };

        /// <summary>
        /// 体积单位修改
        /// </summary>
        private List<string> _volumeUnitList = new List<string>() { "mm", "cm" };

        /// <summary>
        /// Items for the encrypt method combo box; the selection itself is stored through bindings
        /// on BussinessParam.
        /// </summary>
        private List<string> _encryptMethodList = new List<string>() { "MD5" };

        /// <summary>
        /// Items for the encrypt result encoding combo box, offered in the order shown.
        /// </summary>
        private List<string> _encryptResultEncodeList = new List<string>() { "Base64", "UpperCase", "LowerCase" };
        UIElement m_CurPopupSender = null; // 使用了新窗体的弹出控件

        #region 模板
        /// <summary>
        /// Row of the body list whose keyword button was clicked last. It is -1 until a click, and
        /// AddTemplate indexes the collection with it.
        /// </summary>
        private int m_nCurrentSelectIndex = -1;

        /// <summary>
        /// Working copy of the body key/value list shown in listBoxDataTemplateKeyValue; it is
        /// written back to the protocol only on Save.
        /// </summary>
        ObservableCollection<ProtocolStruct.KeyValueTemple> m_cKeyValueTemple = new ObservableCollection<ProtocolStruct.KeyValueTemple>();
        #endregion
        #region 模板Header
        /// <summary>
        /// Row of the header list whose keyword button was clicked last; it is -1 until then and is
        /// used by AddTemplateHeader.
        /// </summary>
        private int m_nCurrentSelectIndexHeader = -1;

        /// <summary>
        /// Working copy of the header key/value list shown in listBoxDataTemplateKeyValueHeader.
        /// </summary>
        ObservableCollection<ProtocolStruct.KeyValueTemple> m_cKeyValueTempleHeader = new ObservableCollection<ProtocolStruct.KeyValueTemple>();
        #endregion

        #region 模板Param
        /// <summary>
        /// Row of the parameter list whose keyword button was clicked last; it is -1 until then and
        /// is used by AddTemplateParams.
        /// </summary>
        private int m_nCurrentSelectIndexParams = -1;

        /// <summary>
        /// Working copy of the query parameter list shown in listBoxDataTemplateKeyValueParams.
        /// </summary>
        ObservableCollection<ProtocolStruct.KeyValueTemple> m_cKeyValueTempleParams = new ObservableCollection<ProtocolStruct.KeyValueTemple>();
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="httpProtocol"></param>
        /// <param name="parentHandle">窗体的父句柄</param>
        /// <param name="showResult"></param>
        public ConfigWindow(HttpProtocol httpProtocol,int parentHandle,IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            // Any exception in the steps below is only logged, so the caller still receives a
            // window that may be partly set up.
            try
            {
                InitializeComponent();
                _protocol = httpProtocol;
                _parentHandle = parentHandle;
                showSaveResultDialog = showResult;

                // Init has to run after InitializeComponent, because it sets ItemsSource and
                // visibility on controls created from the XAML.
                Init();                              

                this.gridRoot.MouseLeftButtonUp +=gridRoot_MouseLeftButtonUp;

                // Each of the three keyword pickers reports the chosen keyword to the handler for
                // its own list. That handler appends it to the row remembered by the matching
                // btnTemple*_Click.
                TemplateControlF.AddTemplateEvent += new AddTemplate(AddTemplate);
                TemplateControlFHeader.AddTemplateEvent += new AddTemplate(AddTemplateHeader);
                TemplateControlFParams.AddTemplateEvent += new AddTemplate(AddTemplateParams);
                // Applied last so the language dictionary replaces any that were merged while the
                // XAML loaded.
                SwitchLanguage(httpProtocol.Language);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]config window create error", ex.Message);
            }
        }

        /// <summary>
        /// Http模板中添加模板关键字
        /// </summary>
        /// <param name="strContent"></param>
        private void AddTemplate(string strContent)
        {
            // Whatever goes wrong here is logged, not raised. For example, if no keyword button
            // was clicked, m_nCurrentSelectIndex is still -1 and the indexer throws.
            try
            {               
                // A new item is built with the row's fields copied across, and it replaces the old
                // one by remove and insert. The collection then raises change events and the list
                // box rebuilds that row showing the extended Value.
                ProtocolStruct.KeyValueTemple tmpTemple = new ProtocolStruct.KeyValueTemple();
                tmpTemple.Value = m_cKeyValueTemple[m_nCurrentSelectIndex].Value;
                tmpTemple.Key = m_cKeyValueTemple[m_nCurrentSelectIndex].Key;
                tmpTemple.ID = m_cKeyValueTemple[m_nCurrentSelectIndex].ID;
                tmpTemple.ValueType = m_cKeyValueTemple[m_nCurrentSelectIndex].ValueType;
                m_cKeyValueTemple.RemoveAt(m_nCurrentSelectIndex);
                // Appends rather than replaces. For example, Value "id=" plus keyword "{No}" gives
                // "id={No}".
                tmpTemple.Value += strContent;
                m_cKeyValueTemple.Insert(m_nCurrentSelectIndex, tmpTemple);
                // Forces layout so the container for the replaced row exists before
                // ContainerFromIndex asks for it.
                this.listBoxDataTemplateKeyValue.UpdateLayout();

                // Returns null when no container has been generated for that row, for instance one
                // that is virtualized; the focus step is then skipped.
                DependencyObject listboxTemplateDependency = this.listBoxDataTemplateKeyValue.ItemContainerGenerator.ContainerFromIndex(m_nCurrentSelectIndex);
                if(listboxTemplateDependency!=null)
                {
                    // The row template is applied inside a ContentPresenter, and FindName needs
                    // that presenter to resolve "TextBoxValue" in the DataTemplate.
                    ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(listboxTemplateDependency);
                    if(contentPresenter==null)
                    {
                        return;
                    }
                    DataTemplate myDataTemplate = contentPresenter.ContentTemplate;
                    TextBoxEx tbxContent = (TextBoxEx)myDataTemplate.FindName("TextBoxValue", contentPresenter);
                    tbxContent.Focus();
                    // Puts the caret after the appended keyword, so typing continues at the end of
                    // the value.
                    tbxContent.SelectionStart = tbxContent.Text.Length;
                }  
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]MergeResource error", ex.Message);
            }
        }

        /// <summary>
        /// Same steps as AddTemplate, applied to the header list at m_nCurrentSelectIndexHeader.
        /// The replacement item copies Value, Key and ID.
        /// </summary>
        private void AddTemplateHeader(string strContent)
        {
            try
            {
                ProtocolStruct.KeyValueTemple tmpTemple = new ProtocolStruct.KeyValueTemple();
                tmpTemple.Value = m_cKeyValueTempleHeader[m_nCurrentSelectIndexHeader].Value;
                tmpTemple.Key = m_cKeyValueTempleHeader[m_nCurrentSelectIndexHeader].Key;
                tmpTemple.ID = m_cKeyValueTempleHeader[m_nCurrentSelectIndexHeader].ID;
                m_cKeyValueTempleHeader.RemoveAt(m_nCurrentSelectIndexHeader);
                tmpTemple.Value += strContent;
                m_cKeyValueTempleHeader.Insert(m_nCurrentSelectIndexHeader, tmpTemple);
                this.listBoxDataTemplateKeyValueHeader.UpdateLayout();

                // Finds the regenerated header row so its value box can take focus with the caret
                // at the end.
                DependencyObject listboxTemplateDependency = this.listBoxDataTemplateKeyValueHeader.ItemContainerGenerator.ContainerFromIndex(m_nCurrentSelectIndexHeader);
                if (listboxTemplateDependency != null)
                {
                    ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(listboxTemplateDependency);
                    if (contentPresenter == null)
                    {
                        return;
                    }
                    DataTemplate myDataTemplate = contentPresenter.ContentTemplate;
                    TextBoxEx tbxContent = (TextBoxEx)myDataTemplate.FindName("TextBoxValue", contentPresenter);
                    tbxContent.Focus();
                    tbxContent.SelectionStart = tbxContent.Text.Length;
                }  
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]MergeResource error", ex.Message);
            }
        }

        /// <summary>
        /// Same steps as AddTemplate, applied to the parameter list at m_nCurrentSelectIndexParams.
        /// The replacement item copies Value, Key and ID.
        /// </summary>
        private void AddTemplateParams(string strContent)
        {
            try
            {
                ProtocolStruct.KeyValueTemple tmpTemple = new ProtocolStruct.KeyValueTemple();
                tmpTemple.Value = m_cKeyValueTempleParams[m_nCurrentSelectIndexParams].Value;
                tmpTemple.Key = m_cKeyValueTempleParams[m_nCurrentSelectIndexParams].Key;
                tmpTemple.ID = m_cKeyValueTempleParams[m_nCurrentSelectIndexParams].ID;
                m_cKeyValueTempleParams.RemoveAt(m_nCurrentSelectIndexParams);
                tmpTemple.Value += strContent;
                m_cKeyValueTempleParams.Insert(m_nCurrentSelectIndexParams, tmpTemple);
                this.listBoxDataTemplateKeyValueParams.UpdateLayout();

                // Finds the regenerated parameter row so its value box can take focus with the
                // caret at the end.
                DependencyObject listboxTemplateDependency = this.listBoxDataTemplateKeyValueParams.ItemContainerGenerator.ContainerFromIndex(m_nCurrentSelectIndexParams);
                if(listboxTemplateDependency!=null)
                {
                    ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(listboxTemplateDependency);
                    if(contentPresenter==null)
                    {
                        return;
                    }
                    DataTemplate myDataTemplate = contentPresenter.ContentTemplate;
                    TextBoxEx tbxContent = (TextBoxEx)myDataTemplate.FindName("TextBoxValue", contentPresenter);
                    tbxContent.Focus();
                    tbxContent.SelectionStart = tbxContent.Text.Length;
                } 
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]MergeResource error", ex.Message);
            }
        }


        /// <summary>
        /// Swaps the window's string resources for the shared language dictionary and passes the
        /// language to the two custom controls as an int.
        /// </summary>
        public void SwitchLanguage(IPluginProtocol.LanguageTypeEnum language)
        {
            this.templateExControl.LanguageEx = (int)language;
            this.codeSplitControl.LanguageEx = (int)language;
            // Runs backwards so that RemoveAt does not shift entries that are still to be checked.
            // Only dictionaries whose Source contains "HttpCombox.xaml" are kept; all others are
            // dropped.
            for (int i = Resources.MergedDictionaries.Count - 1; i >= 0;i-- )
            {
                ResourceDictionary dic = Resources.MergedDictionaries[i];
                if(!dic.Source.OriginalString.Contains("HttpCombox.xaml"))
                {
                    Resources.MergedDictionaries.RemoveAt(i);
                }
            }
            // Lookups such as Resources["HttpURLTips"] in URLTextBoxLostFocus resolve against this
            // dictionary afterwards.
            Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            // Any failure is logged and the window is left in whatever state had been reached.
            try
            {
                // Each manager is reloaded from its XML first, so the form shows the saved state
                // rather than unsaved edits left over from a window opened earlier.
                _protocol.ReloadKeyValueTempleMangerXML();
                _protocol.ReloadHeaderKeyValueTempleMangerXML();
                _protocol.ReloadParamsKeyValueTempleMangerXML();

                // Cleared first so a repeated call does not duplicate rows.
                m_cKeyValueTemple.Clear();
                _protocol.m_cKeyValueTempleManger.ListKeyValueTemple.ForEach(tmp =>
                {
                    m_cKeyValueTemple.Add(tmp);
                });
                this.listBoxDataTemplateKeyValue.ItemsSource = m_cKeyValueTemple;

                m_cKeyValueTempleHeader.Clear();
                _protocol.m_cHeaderKeyValueTempleManger.ListKeyValueTemple.ForEach(tmp =>
                {
                    m_cKeyValueTempleHeader.Add(tmp);
                });
                this.listBoxDataTemplateKeyValueHeader.ItemsSource = m_cKeyValueTempleHeader;

                m_cKeyValueTempleParams.Clear();
                _protocol.m_cParamsKeyValueTempleManger.ListKeyValueTemple.ForEach(tmp =>
                {
                    m_cKeyValueTempleParams.Add(tmp);
                });
                this.listBoxDataTemplateKeyValueParams.ItemsSource = m_cKeyValueTempleParams;

                weightUnitComboBox.ItemsSource = this._weightUnitList;
                volumeUnitComboBox.ItemsSource = this._volumeUnitList;

                this.encryptMethodComboBox.ItemsSource =this._encryptMethodList;
                this.encryptResultEncodeComboBox.ItemsSource = this._encryptResultEncodeList;
 
                // Bindings in the XAML without their own source, such as the URL and unit fields,
                // read and write BussinessParam directly.
                this.DataContext = _protocol.BussinessParam;
                // The radios show the saved Params/Body mode and data type; their Click handlers
                // write them back.
                RadioParam.IsChecked = _protocol.BussinessParam.ModelSelect == (int)MODEL_SELECT.PARAMS;
                RadioBody.IsChecked = _protocol.BussinessParam.ModelSelect == (int)MODEL_SELECT.BODY;
                RadioButtonJson.IsChecked = _protocol.BussinessParam.DataType == (int)DATA_TYPE.JSON;
                RadioButtonText2.IsChecked = _protocol.BussinessParam.DataType == (int)DATA_TYPE.TEXT;
                RadioButtonurlEncode.IsChecked = _protocol.BussinessParam.DataType == (int)DATA_TYPE.UNLECODE;
                // The starting layout follows the saved settings. POST with Params mode shows
                // only parameters. Otherwise urlEncode and Json data show the key/value list and
                // any other data type shows the template control.
                if (_protocol.BussinessParam.UploadType == (int)UPLOAD_TYPE.POST)
                {
                    if (_protocol.BussinessParam.ModelSelect == (int)MODEL_SELECT.PARAMS)
                    {
                        StackPanelKeyValueParams.Visibility = Visibility.Visible;
                        StackPanelKeyValue.Visibility = Visibility.Collapsed;
                        this.GridModelTemple.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.StackPanelKeyValueParams.Visibility = Visibility.Collapsed;

                        if (_protocol.BussinessParam.DataType == (int)DATA_TYPE.UNLECODE || _protocol.BussinessParam.DataType == (int)DATA_TYPE.JSON)
                        {
                            StackPanelKeyValue.Visibility = Visibility.Visible;
                            this.GridModelTemple.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            StackPanelKeyValue.Visibility = Visibility.Collapsed;
                            this.GridModelTemple.Visibility = Visibility.Visible;
                        }
                    }                                   
                }
                else if (_protocol.BussinessParam.UploadType == (int)UPLOAD_TYPE.GET)
                {
                    this.gridRadiobuttonConfig.Visibility = Visibility.Collapsed;
                    this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
                    this.StackPanelKeyValueParams.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }
        }

        /// <summary>
        /// 窗体加载时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Errors while re-parenting are logged, and the window then stays a separate top-level
            // window.
            try
            {
                //设置父窗体
                IntPtr hostHandle = new IntPtr(_parentHandle);
                // The native handle exists only once the window has been shown. That is why
                // re-parenting happens in Loaded and not in the constructor.
                var thisWinHandleInfo = new System.Windows.Interop.WindowInteropHelper(this);
                Win32Utils.SetParent(thisWinHandleInfo.Handle, hostHandle);

                // Maximizing after SetParent makes the window fill the host's client area.
                WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }
        }

        /// <summary>
        /// 保存按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when _protocol is null, and the button stays enabled.
            try
            {
                if(this._protocol!= null)
                {
                    // Disabled until the worker reports back, so a second save cannot start while
                    // one is still running.
                    this.btnSave.IsEnabled = false;
                    Task.Run(() =>
                    {
                        bool isSucess = false;
                        // Each manager list is cleared and refilled from the form's collection in
                        // display order. Rows deleted in the form are therefore dropped from the
                        // saved config.
                        _protocol.m_cKeyValueTempleManger.ListKeyValueTemple.Clear();
                        foreach (ProtocolStruct.KeyValueTemple tmp in m_cKeyValueTemple)
                        {
                            _protocol.m_cKeyValueTempleManger.ListKeyValueTemple.Add(tmp);
                        }

                        _protocol.m_cHeaderKeyValueTempleManger.ListKeyValueTemple.Clear();
                        foreach (ProtocolStruct.KeyValueTemple tmp in m_cKeyValueTempleHeader)
                        {
                            _protocol.m_cHeaderKeyValueTempleManger.ListKeyValueTemple.Add(tmp);
                        }

                        _protocol.m_cParamsKeyValueTempleManger.ListKeyValueTemple.Clear();
                        foreach (ProtocolStruct.KeyValueTemple tmp in m_cKeyValueTempleParams)
                        {
                            _protocol.m_cParamsKeyValueTempleManger.ListKeyValueTemple.Add(tmp);
                        }

                        // A failing SaveConfigs is logged and leaves isSucess false, so the host
                        // is still told the save failed.
                        try
                        {
                            isSucess = _protocol.SaveConfigs();
                        }
                        catch (Exception ex)
                        {
                            SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                        }

                        // Marshals back to the UI thread, because the button and the host dialog
                        // must not be touched from the worker task.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.btnSave.IsEnabled = true;
                            if (showSaveResultDialog != null)
                            {
                                showSaveResultDialog.Invoke(isSucess);
                            }
                        }));
                    });
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }
        }

        /// <summary>
        /// Called by the host; the callback is fired on every left-button release over the root
        /// grid.
        /// </summary>
        public void SetActivedCallback(WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        private void gridRoot_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if(_activedCallback!=null)
            {
                _activedCallback();
            }
        }

        /// <summary>
        /// [Http请求]:按钮新建
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddWillCard_Click(object sender, RoutedEventArgs e)
        {
            // IDs are the 1-based position of the row. With 3 rows, the new empty row gets ID "4",
            // and the delete handlers renumber to keep this sequence.
            int nNum = this.m_cKeyValueTemple.Count + 1;
            this.m_cKeyValueTemple.Add(new ProtocolStruct.KeyValueTemple { ID = nNum.ToString(), Key = "", Value = "" });
        }

        /// <summary>
        /// [Http请求Header]:新增一项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddWillCardHeader_Click(object sender, RoutedEventArgs e)
        {
            int nNum = this.m_cKeyValueTempleHeader.Count + 1;
            this.m_cKeyValueTempleHeader.Add(new ProtocolStruct.KeyValueTemple { ID = nNum.ToString(), Key = "", Value = "" });
        }

        /// <summary>
        /// [Http请求Param]:新增一项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddWillCardParams_Click(object sender, RoutedEventArgs e)
        {
            int nNum = this.m_cKeyValueTempleParams.Count + 1;
            this.m_cKeyValueTempleParams.Add(new ProtocolStruct.KeyValueTemple { ID = nNum.ToString(), Key = "", Value = "" });
        }


        /// <summary>
        /// [Http请求]:删除一项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteWillcard_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, SelectedIndex is -1 and RemoveAt throws; the exception is
            // logged and the list is left unchanged.
            try
            {
                this.m_cKeyValueTemple.RemoveAt(this.listBoxDataTemplateKeyValue.SelectedIndex);
                int ncount = this.m_cKeyValueTemple.Count;
                // Renumbers every remaining row. Deleting the middle row of IDs "1","2","3" leaves
                // two rows numbered "1","2".
                for (int i = 0; i < ncount; i++)
                {
                    this.m_cKeyValueTemple[i].ID = (i + 1).ToString();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("btnDeleteWillcard:{0}", ex.Message);
            }
        }


        /// <summary>
        /// [Http请求Header]:删除一项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteWillcardHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same rule as the body list: remove the selected header row, then number the rest
                // 1..n.
                this.m_cKeyValueTempleHeader.RemoveAt(this.listBoxDataTemplateKeyValueHeader.SelectedIndex);
                int ncount = this.m_cKeyValueTempleHeader.Count;
                for (int i = 0; i < ncount; i++)
                {
                    this.m_cKeyValueTempleHeader[i].ID = (i + 1).ToString();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("btnDeleteWillcard:{0}", ex.Message);
            }
        }

        /// <summary>
        /// [Http请求Params]:删除一项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteWillcardParams_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same rule as the body list: remove the selected parameter row, then number the
                // rest 1..n.
                this.m_cKeyValueTempleParams.RemoveAt(this.listBoxDataTemplateKeyValueParams.SelectedIndex);
                int ncount = this.m_cKeyValueTempleParams.Count;
                for (int i = 0; i < ncount; i++)
                {
                    this.m_cKeyValueTempleParams[i].ID = (i + 1).ToString();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("btnDeleteWillcard:{0}", ex.Message);
            }
        }

        /// <summary>
        /// [Http请求]:按钮模板关键字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTemple_Click(object sender, RoutedEventArgs e)
        {
            // The row is recorded before the popup opens; the keyword later picked there is
            // appended to this row by AddTemplate.
            this.m_nCurrentSelectIndex = this.listBoxDataTemplateKeyValue.SelectedIndex;
            this.popDisplayKeyValue.PlacementTarget = (UIElement)sender;
            // If the popup is already open, it is closed and reopened, so it moves to the newly
            // clicked button instead of staying by the old one.
            if (this.popDisplayKeyValue.IsOpen == true)
            {
                this.popDisplayKeyValue.IsOpen = false;
                this.popDisplayKeyValue.IsOpen = true;
            }
            else
            {
                this.popDisplayKeyValue.IsOpen = true;
            }
        }

        /// <summary>
        /// [Http请求Header]:按钮模板关键字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTempleHeader_Click(object sender, RoutedEventArgs e)
        {
            // Records the header row that AddTemplateHeader will extend.
            this.m_nCurrentSelectIndexHeader = this.listBoxDataTemplateKeyValueHeader.SelectedIndex;
            this.popDisplayKeyValueHeader.PlacementTarget = (UIElement)sender;
            if (this.popDisplayKeyValueHeader.IsOpen == true)
            {
                this.popDisplayKeyValueHeader.IsOpen = false;
                this.popDisplayKeyValueHeader.IsOpen = true;
            }
            else
            {
                this.popDisplayKeyValueHeader.IsOpen = true;
            }
        }

        /// <summary>
        /// [Http请求Param]:按钮模板关键字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTempleParams_Click(object sender, RoutedEventArgs e)
        {
            // Records the parameter row that AddTemplateParams will extend.
            this.m_nCurrentSelectIndexParams = this.listBoxDataTemplateKeyValueParams.SelectedIndex;
            this.popDisplayKeyValueParams.PlacementTarget = (UIElement)sender;
            if (this.popDisplayKeyValueParams.IsOpen == true)
            {
                this.popDisplayKeyValueParams.IsOpen = false;
                this.popDisplayKeyValueParams.IsOpen = true;
            }
            else
            {
                this.popDisplayKeyValueParams.IsOpen = true;
            }
        }

        /// <summary>
        /// Http请求选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioJsonClick(object sender,RoutedEventArgs e)
        {
            // The model is written at once; it reaches disk only when Save calls SaveConfigs. Json
            // body data is edited as key/value pairs, so the free template is hidden.
            _protocol.BussinessParam.DataType = (int)DATA_TYPE.JSON;
            this.StackPanelKeyValue.Visibility = Visibility.Visible;
            this.GridModelTemple.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Http请求选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButtonText(object sender,RoutedEventArgs e)
        {
            // Text body data is edited in the free template, so the key/value list is hidden.
            _protocol.BussinessParam.DataType = (int)DATA_TYPE.TEXT;
            this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
            this.GridModelTemple.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Http请求选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadiourlEncodeClick(object sender,RoutedEventArgs e)
        {
            // urlEncode body data is edited as key/value pairs, like Json.
            _protocol.BussinessParam.DataType = (int)DATA_TYPE.UNLECODE;
            if(this.StackPanelKeyValue.Visibility== Visibility.Collapsed)
            {
                this.StackPanelKeyValue.Visibility = Visibility.Visible;
            }
            
            this.GridModelTemple.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Http请求选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioParamClick(object sender,RoutedEventArgs e)
        {
            // Params mode shows only the parameter list and hides both body editors.
            _protocol.BussinessParam.ModelSelect = (int)MODEL_SELECT.PARAMS;
            this.StackPanelKeyValueParams.Visibility = Visibility.Visible;
            this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
            this.GridModelTemple.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Http请求选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioBodyClick(object sender,RoutedEventArgs e)
        {
            // The body editor is chosen from the data type radios: Text shows the template, and
            // Json or urlEncode shows the key/value list.
            _protocol.BussinessParam.ModelSelect = (int)MODEL_SELECT.BODY;
            this.StackPanelKeyValueParams.Visibility = Visibility.Collapsed;

            if (RadioButtonText2.IsChecked==true)
            {
                this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
                this.GridModelTemple.Visibility = Visibility.Visible;
            }
            else
            {
                this.StackPanelKeyValue.Visibility = Visibility.Visible;
                this.GridModelTemple.Visibility = Visibility.Collapsed;
            }
        }

        private void URLTextBoxLostFocus(object sender,RoutedEventArgs e)
        {
            // The check runs when the URL box loses focus and only warns; the text stays as typed.
            string strUrl = this.TextBoxURL.Text;
            Regex pattern = new Regex("^http.*", RegexOptions.IgnoreCase);
            MatchCollection mc = pattern.Matches(strUrl);
            if(mc.Count==0)
            {
                // The tip text comes from the merged language dictionary set in SwitchLanguage.
                MessageWindow messBox = new MessageWindow((string)this.Resources["HttpURLTips"],true);
                if(this!=null)
                {
                    messBox.Owner = this;
                }
                // Show is modeless, so this handler returns at once while the message stays open.
                messBox.Show();
                messBox.Owner = null;
            }
        }

        /// <summary>
        /// Closes the body keyword popup whenever the scroll viewer reports a change, so it is not
        /// left floating away from its row. The header and parameter popups are not closed here.
        /// </summary>
        private void ScrollViewerExMouseWheelEvent(object sender,ScrollChangedEventArgs e)
        {
            this.popDisplayKeyValue.IsOpen = false;
        }

        private void httpModelSelectChanged(object sender,SelectionChangedEventArgs e)
        {
            // Index 1 is the "GET" item and index 0 is the "POST" item, in XAML order. For GET
            // only the parameter list is shown.
            if(this.ComboBoxHttpModelSelect.SelectedIndex == (int)UPLOAD_TYPE.GET)
            {
                this.gridRadiobuttonConfig.Visibility = Visibility.Collapsed;
                this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
                this.GridModelTemple.Visibility = Visibility.Collapsed;
                this.StackPanelKeyValueParams.Visibility = Visibility.Visible;
            }
            else if(this.ComboBoxHttpModelSelect.SelectedIndex == (int)UPLOAD_TYPE.POST)
            {
                this.gridRadiobuttonConfig.Visibility = Visibility.Visible;
                // For POST with Body selected, urlEncode and Json use the key/value list and
                // Text uses the free template. If Param is selected, nothing is changed here.
                if(this.RadioBody.IsChecked==true&&(this.RadioButtonJson.IsChecked == true||this.RadioButtonurlEncode.IsChecked==true))
                {
                    this.StackPanelKeyValue.Visibility = Visibility.Visible;
                    this.GridModelTemple.Visibility = Visibility.Collapsed;
                    this.StackPanelKeyValueParams.Visibility = Visibility.Collapsed;
                }
                else if(this.RadioBody.IsChecked==true && this.RadioButtonText2.IsChecked == true)
                {
                    this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
                    this.StackPanelKeyValueParams.Visibility = Visibility.Collapsed;
                    this.GridModelTemple.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 递归查找子元素
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject     { 
            // Depth-first search: each child is tested before its own children are searched. The
            // first match in that order is returned, or null when the subtree has none.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }
    }
}
