/*
 * Edits the HTTP output plugin's settings in a WPF window. Init reloads three key/value template
 * lists (body, header and params) from the protocol's XML-backed managers into observable
 * collections bound to list boxes. It also binds the business parameters as the DataContext, then
 * shows or hides panels by upload type, Params/Body mode and data type. Each template button
 * records its selected row index and opens a popup, and the template controls' AddTemplate events
 * append text to that recorded row. Save copies the three collections back into the managers on a
 * worker thread, calls SaveConfigs, then re-enables the button and reports the result on the UI
 * thread.
 */
using HIK.Toolkit.WPF.CustomControls;
using IPluginProtocol;
using Newtonsoft.Json;
using ProtocolStruct;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using PriteNex.Common;

namespace HttpOutputPlugin
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Native handle of the host window; Window_Loaded makes it this window's parent.
        /// </summary>
        int _parentHandle;
        private HttpProtocol _protocol;
        /// <summary>
        /// Receives the save result; it is null-checked before each call, so a host may pass null.
        /// </summary>
        private IPluginProtocol.ShowSaveResultDialogCallback showSaveResultDialog = null;
        /// <summary>
        /// Fixed choices that Init assigns as ItemsSource of the weight, volume and encryption
        /// combo boxes.
        /// </summary>
        List<string> _weightUnitList = new List<string>() { "kg", "g" };
        List<string> _volumeUnitList = new List<string>() { "mm", "cm" };
        List<string> _encryptMethodList = new List<string>() { "MD5" };
        List<string> _encryptResultEncodeList = new List<string>() { "Base64", "UpperCase", "LowerCase","None" };
        /// <summary>
        /// Set through SetActivedCallback and invoked on a left-button release over gridRoot.
        /// </summary>
        IPluginProtocol.WindowActivedCallback _activedCallback; // 每次弹出，配置程序发送这个消息，来确定父窗口。  
        /// <summary>
        /// Row index captured by btnTemple_Click and read by AddTemplate. While it is -1, because
        /// no template button was clicked or no row was selected, the indexer in AddTemplate throws
        /// and the catch only logs it.
        /// </summary>
        int m_nCurrentSelectIndex = -1;
        int m_nCurrentSelectIndexHeader = -1;
        int m_nCurrentSelectIndexParams = -1;
        UIElement m_CurPopupSender = null;

        /// <summary>
        /// Working copies bound to the three list boxes. They hold the same KeyValueTemple objects
        /// as the managers' lists, because Init adds the references and KeyValueTemple is a class,
        /// as the ID assignments through the indexer require.
        /// </summary>
        ObservableCollection<KeyValueTemple> m_cKeyValueTemple = new ObservableCollection<KeyValueTemple>();
        ObservableCollection<KeyValueTemple> m_cKeyValueTempleHeader = new ObservableCollection<KeyValueTemple>();
        ObservableCollection<KeyValueTemple> m_cKeyValueTempleParams = new ObservableCollection<KeyValueTemple>();

        /// <summary>
        /// Builds the window for a protocol whose configuration it edits, a host window handle and
        /// an optional save-result callback.
        /// </summary>
        public ConfigWindow(HttpProtocol httpProtocol, int parentHandle, IPluginProtocol.ShowSaveResultDialogCallback showResult)
        {
            try
            {
                InitializeComponent();
                _protocol = httpProtocol;
                _parentHandle = parentHandle;
                this.showSaveResultDialog = showResult;
 
                // Init must run after InitializeComponent, because it sets properties on the named
                // controls that InitializeComponent creates.
                this.Init();
                this.gridRoot.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(gridRoot_MouseLeftButtonUp); 
                // Wires the three template controls to their own list, so each appends text only
                // to the row recorded for that list.
                TemplateControlF.AddTemplateEvent += new PluginUserControl.UserControls.AddTemplate(AddTemplate);
                TemplateControlFHeader.AddTemplateEvent += new PluginUserControl.UserControls.AddTemplate(AddTemplateHeader);
                TemplateControlFParams.AddTemplateEvent += new PluginUserControl.UserControls.AddTemplate(AddTemplateParams);
                //根据语言显示界面
                SwitchLanguage(httpProtocol.Language);
            }
            catch (Exception ex)
            {
                // Any failure in these steps is only logged, so the caller still gets a window,
                // possibly without data or event wiring.
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]config window create error", ex.Message);
            }
        }
        //添加已有的模板内容到自定义模板的文本中
        private void AddTemplate(string strContent)
        {
            try
            {
                // Builds a replacement item rather than editing in place. RemoveAt followed by
                // Insert at the same index makes the ObservableCollection raise change
                // notifications, so the list box regenerates that row showing the new Value. For
                // example, Value "code=" with strContent "{id}" becomes "code={id}".
                KeyValueTemple newKeyValueItem = new KeyValueTemple();
                newKeyValueItem.Value = m_cKeyValueTemple[m_nCurrentSelectIndex].Value;
                newKeyValueItem.Key = m_cKeyValueTemple[m_nCurrentSelectIndex].Key;
                newKeyValueItem.ID = m_cKeyValueTemple[m_nCurrentSelectIndex].ID;
                newKeyValueItem.ValueType = m_cKeyValueTemple[m_nCurrentSelectIndex].ValueType;

                m_cKeyValueTemple.RemoveAt(m_nCurrentSelectIndex);
                newKeyValueItem.Value += strContent;
                m_cKeyValueTemple.Insert(m_nCurrentSelectIndex, newKeyValueItem);
                // Forces layout so the container for the regenerated row exists before
                // ContainerFromIndex asks for it.
                listBoxDataTemplateKeyValue.UpdateLayout();

                // The container can be null when the row has not been generated; the text is still
                // appended, but focus does not move.
                DependencyObject depObj = listBoxDataTemplateKeyValue.ItemContainerGenerator.ContainerFromIndex(m_nCurrentSelectIndex);
                if (null != depObj)
                {
                    // The first ContentPresenter below the container is the one that hosts the
                    // row's data template, so FindName below searches inside it.
                    ContentPresenter present = FindVisualChild<ContentPresenter>(depObj);
                    if (null == present)
                    {
                        return;
                    }
                    DataTemplate template = present.ContentTemplate;
                    // If the template has no element named "TextBoxValue", the cast yields null
                    // and Focus throws; the catch logs it after the text has already been
                    // appended.
                    HIK.Toolkit.WPF.CustomControls.TextBoxEx textBox_name = (HIK.Toolkit.WPF.CustomControls.TextBoxEx)(template.FindName("TextBoxValue", present));
                    textBox_name.Focus();
                    // Puts the caret after the appended text so typing continues at the end.
                    textBox_name.SelectionStart = textBox_name.Text.Length;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]MergeResource error", ex.Message);
            }
        }
        //添加已有的模板内容到自定义模板的文本中
        private void AddTemplateHeader(string strContent)
        {
            try
            {
                // Same steps as AddTemplate, applied to the header list and
                // m_nCurrentSelectIndexHeader. Only Value, Key and ID are copied, so any other
                // property of the replacement keeps its default value.
                KeyValueTemple newKeyValueItem = new KeyValueTemple();

                newKeyValueItem.Value = m_cKeyValueTempleHeader[m_nCurrentSelectIndexHeader].Value;
                newKeyValueItem.Key = m_cKeyValueTempleHeader[m_nCurrentSelectIndexHeader].Key;
                newKeyValueItem.ID = m_cKeyValueTempleHeader[m_nCurrentSelectIndexHeader].ID;
                m_cKeyValueTempleHeader.RemoveAt(m_nCurrentSelectIndexHeader);
                newKeyValueItem.Value += strContent;
                m_cKeyValueTempleHeader.Insert(m_nCurrentSelectIndexHeader, newKeyValueItem);
                listBoxDataTemplateKeyValueHeader.UpdateLayout();

                DependencyObject depObj = listBoxDataTemplateKeyValueHeader.ItemContainerGenerator.ContainerFromIndex(m_nCurrentSelectIndexHeader);
                if (null != depObj)
                {

                    ContentPresenter present = FindVisualChild<ContentPresenter>(depObj);
                    if (null == present)
                    {
                        return;
                    }

                    DataTemplate template = present.ContentTemplate;
                    HIK.Toolkit.WPF.CustomControls.TextBoxEx textBox_name = (HIK.Toolkit.WPF.CustomControls.TextBoxEx)(template.FindName("TextBoxValue", present));
                    textBox_name.Focus();
                    textBox_name.SelectionStart = textBox_name.Text.Length;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]MergeResource error", ex.Message);
            }
        }
        //添加已有的模板内容到自定义模板的文本中
        private void AddTemplateParams(string strContent)
        {
            try
            {
                // Same steps as AddTemplate, applied to the params list and
                // m_nCurrentSelectIndexParams, also copying only Value, Key and ID.
                KeyValueTemple newKeyValueItem = new KeyValueTemple();

                newKeyValueItem.Value = m_cKeyValueTempleParams[m_nCurrentSelectIndexParams].Value;
                newKeyValueItem.Key = m_cKeyValueTempleParams[m_nCurrentSelectIndexParams].Key;
                newKeyValueItem.ID = m_cKeyValueTempleParams[m_nCurrentSelectIndexParams].ID;
                m_cKeyValueTempleParams.RemoveAt(m_nCurrentSelectIndexParams);
                newKeyValueItem.Value += strContent;
                m_cKeyValueTempleParams.Insert(m_nCurrentSelectIndexParams, newKeyValueItem);
                listBoxDataTemplateKeyValueParams.UpdateLayout();

                DependencyObject depObj = listBoxDataTemplateKeyValueParams.ItemContainerGenerator.ContainerFromIndex(m_nCurrentSelectIndexParams);
                if (null != depObj)
                {
                    ContentPresenter present = FindVisualChild<ContentPresenter>(depObj);
                    if (null == present)
                    {
                        return;
                    }
                    DataTemplate template = present.ContentTemplate;
                    HIK.Toolkit.WPF.CustomControls.TextBoxEx textBox_name = (HIK.Toolkit.WPF.CustomControls.TextBoxEx)(template.FindName("TextBoxValue", present));
                    textBox_name.Focus();
                    textBox_name.SelectionStart = textBox_name.Text.Length;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]MergeResource error", ex.Message);
            }
        }
        /// <summary>
        /// Passes the language to the two custom controls, then rebuilds the merged dictionaries.
        /// Every dictionary whose Source does not contain "HttpCombox.xaml" is dropped, and the
        /// shared LanguageResources dictionary is appended last.
        /// </summary>
        public void SwitchLanguage(LanguageTypeEnum language)
        {
            templateExControl.LanguageEx = (int)language;
            codeSplitControl.LanguageEx = (int)language;
            // Walks backwards so that RemoveAt does not shift indices that are still to be
            // visited. A merged dictionary without a Source makes the check below throw.
            for (int i = this.Resources.MergedDictionaries.Count - 1; i >= 0; i--)
            {
                ResourceDictionary resourceDictionary = this.Resources.MergedDictionaries[i];
                //移除除了XAML其它字典资源
                if (!resourceDictionary.Source.OriginalString.Contains("HttpCombox.xaml"))
                {
                    this.Resources.MergedDictionaries.RemoveAt(i);
                }
            }
            //添加对应的语言资源字典
            this.Resources.MergedDictionaries.Add(SingleInstance<LanguageResources>.GetInstance().ResourceDic);
        }
       
        /// <summary>
        /// Reloads the three managers, so each time it runs the window shows what is stored rather
        /// than earlier unsaved edits.
        /// </summary>
        private void Init()
        {
            try
            {
                _protocol.ReloadKeyValueTempleMangerXML();
                _protocol.ReloadHeaderKeyValueTempleMangerXML();
                _protocol.ReloadParamsKeyValueTempleMangerXML();
                // 初始化模板管理器
                m_cKeyValueTemple.Clear();
                // Clear comes first so that calling Init again does not duplicate rows.
                _protocol.m_cKeyValueTempleManger.ListKeyValueTemple.ForEach(
                   (item) =>
                   {
                       m_cKeyValueTemple.Add(item);
                   }
                    );
                listBoxDataTemplateKeyValue.ItemsSource = m_cKeyValueTemple;

                m_cKeyValueTempleHeader.Clear();
                _protocol.m_cHeaderKeyValueTempleManger.ListKeyValueTemple.ForEach(
                 (item) =>
                 {
                     m_cKeyValueTempleHeader.Add(item);
                 }
                  );
                listBoxDataTemplateKeyValueHeader.ItemsSource = m_cKeyValueTempleHeader;

                m_cKeyValueTempleParams.Clear();
                _protocol.m_cParamsKeyValueTempleManger.ListKeyValueTemple.ForEach(
                 (item) =>
                 {
                     m_cKeyValueTempleParams.Add(item);
                 }
                  );
                listBoxDataTemplateKeyValueParams.ItemsSource = m_cKeyValueTempleParams;

                weightUnitComboBox.ItemsSource = _weightUnitList;
                volumeUnitComboBox.ItemsSource = _volumeUnitList;

                encryptMethodComboBox.ItemsSource = _encryptMethodList;
                encryptResultEncodeComboBox.ItemsSource = _encryptResultEncodeList;

                // XAML bindings read and write BussinessParam directly, so fields bound there
                // change the protocol object before Save is pressed.
                this.DataContext = _protocol.BussinessParam;
                // The radios show the saved Params/Body mode and data type; their Click handlers
                // write them back.
                RadioParam.IsChecked = _protocol.BussinessParam.ModelSelect == (int)MODEL_SELECT.PARAMS;
                RadioBody.IsChecked = _protocol.BussinessParam.ModelSelect == (int)MODEL_SELECT.BODY;
                RadioButtonJson.IsChecked = _protocol.BussinessParam.DataType == (int)DATA_TYPE.JSON;
                RadioButtonText2.IsChecked = _protocol.BussinessParam.DataType == (int)DATA_TYPE.TEXT;
                RadioButtonurlEncode.IsChecked = _protocol.BussinessParam.DataType == (int)DATA_TYPE.UNLECODE;
                RadioButtonFormData.IsChecked = _protocol.BussinessParam.DataType == (int)DATA_TYPE.FORM_DATA;
                // UploadType 0 shows the panel that matches mode and data type. For example, Body
                // mode with TEXT collapses the key/value list and shows GridModelTemple, while
                // Body mode with JSON does the reverse. Other UploadType values leave the
                // visibilities as the XAML sets them.
                if (_protocol.BussinessParam.UploadType == 0)
                {
                    if (_protocol.BussinessParam.ModelSelect == (int)MODEL_SELECT.PARAMS)
                    {
                        StackPanelKeyValueParams.Visibility = Visibility.Visible;
                        StackPanelKeyValue.Visibility = Visibility.Collapsed;
                        GridModelTemple.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        StackPanelKeyValueParams.Visibility = Visibility.Collapsed;
                        if (_protocol.BussinessParam.DataType == (int)DATA_TYPE.FORM_DATA || _protocol.BussinessParam.DataType == (int)DATA_TYPE.JSON || _protocol.BussinessParam.DataType == (int)DATA_TYPE.UNLECODE)
                        {
                            this.StackPanelKeyValue.Visibility = Visibility.Visible;
                            this.GridModelTemple.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
                            this.GridModelTemple.Visibility = Visibility.Visible;
                        }
                    }
                }
                else if (_protocol.BussinessParam.UploadType == 1)
                {
                    // Matches httpModelSelectChanged for index 1: the radio group is hidden and
                    // only the params list is shown; GridModelTemple keeps its current visibility.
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
        /// Runs once the window's native handle exists. It reparents the window into the host
        /// handle and then maximizes it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //主窗口工具栏为主窗口父窗口
                IntPtr pIParent = new IntPtr(_parentHandle);
                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);

                Win32Utils.SetParent(windowInteropHelper.Handle, pIParent);
                    WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }
        }

        /// <summary>
        /// Disables Save until the worker finishes, so the copy-and-save sequence cannot run twice
        /// at once. Nothing happens when _protocol is null.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_protocol != null )
                {
                    btnSave.IsEnabled = false;
                    Task.Run(() =>
                     {  
                        // Stays false when SaveConfigs throws, so the callback then reports
                        // failure.
                        bool isSucess = false;
                        // Each manager list is cleared and refilled from its collection in current
                        // order before SaveConfigs runs; rows deleted in the window therefore
                        // disappear from the saved data.
                        _protocol.m_cKeyValueTempleManger.ListKeyValueTemple.Clear();
                        foreach (KeyValueTemple item in m_cKeyValueTemple)
                        {
                            _protocol.m_cKeyValueTempleManger.ListKeyValueTemple.Add(item);
                        } 

                        _protocol.m_cHeaderKeyValueTempleManger.ListKeyValueTemple.Clear();
                        foreach (KeyValueTemple item in m_cKeyValueTempleHeader)
                        {
                            _protocol.m_cHeaderKeyValueTempleManger.ListKeyValueTemple.Add(item);
                        }

                        _protocol.m_cParamsKeyValueTempleManger.ListKeyValueTemple.Clear();
                        foreach (KeyValueTemple item in m_cKeyValueTempleParams)
                        {
                            _protocol.m_cParamsKeyValueTempleManger.ListKeyValueTemple.Add(item);
                        }

                        try
                        {
                            isSucess = _protocol.SaveConfigs();
                        }
                        catch(Exception ex)
                        { 
                            SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                        }
                        // Invoke marshals back to the UI thread, which owns btnSave, and blocks
                        // the worker until the button is re-enabled and the callback has returned.
                        this.Dispatcher.Invoke(new Action(() => {
                            btnSave.IsEnabled = true;
                            if (showSaveResultDialog != null)
                            {
                                showSaveResultDialog(isSucess);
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

        public void SetActivedCallback(IPluginProtocol.WindowActivedCallback func)
        {
            _activedCallback = func;
        }

        /// <summary>
        /// Any left-button release in the root grid calls the host's callback; nothing happens
        /// while none is set.
        /// </summary>
        private void gridRoot_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_activedCallback != null)
            {
                _activedCallback();
            }
        }
        private void btnAddWillCard_Click(object sender, RoutedEventArgs e)
        {
            // IDs are 1-based positions, so a list of three rows gets a new row with ID "4"; the
            // delete handlers renumber the rows to keep this true.
            int cSize = m_cKeyValueTemple.Count + 1;
            m_cKeyValueTemple.Add(new KeyValueTemple() { ID = cSize.ToString(), Key = "", Value = "" }); 
        }

        private void btnAddWillCardHeader_Click(object sender, RoutedEventArgs e)
        {
            int cSize = m_cKeyValueTempleHeader.Count + 1;
            m_cKeyValueTempleHeader.Add(new KeyValueTemple() { ID = cSize.ToString(), Key = "", Value = "" }); 
        }

        private void btnAddWillCardParams_Click(object sender, RoutedEventArgs e)
        {
            int cSize = m_cKeyValueTempleParams.Count + 1;
            m_cKeyValueTempleParams.Add(new KeyValueTemple() { ID = cSize.ToString(), Key = "", Value = "" }); 
        }

        private void btnDeleteWillcard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection, SelectedIndex is -1, so RemoveAt throws, nothing is removed
                // and the catch logs it.
                m_cKeyValueTemple.RemoveAt(listBoxDataTemplateKeyValue.SelectedIndex);
                int iSize = m_cKeyValueTemple.Count;
                // Renumbers the remaining rows; deleting the second of rows "1","2","3","4" leaves
                // IDs "1","2","3".
                for (int i = 0; i < iSize; i++)
                {
                    m_cKeyValueTemple[i].ID = (i + 1).ToString();
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("btnDeleteWillcard:{0}", ex.Message);
            }
        }
        private void btnDeleteWillcardHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same delete-and-renumber steps for the header list.
                m_cKeyValueTempleHeader.RemoveAt(listBoxDataTemplateKeyValueHeader.SelectedIndex);

                int iSize = m_cKeyValueTempleHeader.Count;
                for (int i = 0; i < iSize; i++)
                {
                    m_cKeyValueTempleHeader[i].ID = (i + 1).ToString();
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("btnDeleteWillcard:{0}", ex.Message);
            }
        }

        private void btnDeleteWillcardParams_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same delete-and-renumber steps for the params list.
                m_cKeyValueTempleParams.RemoveAt(listBoxDataTemplateKeyValueParams.SelectedIndex);
                int iSize = m_cKeyValueTempleParams.Count;
                for (int i = 0; i < iSize; i++)
                {
                    m_cKeyValueTempleParams[i].ID = (i + 1).ToString();
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("btnDeleteWillcard:{0}", ex.Message);
            }
        }

        //用于显示模板内容的弹出窗体，展示自定义模板中的测试内容
        private void btnTemple_Click(object sender, RoutedEventArgs e)
        {
            // Records which row AddTemplate will append to. The popup stays open while the user
            // picks, and a later selection change does not update this index.
            m_nCurrentSelectIndex = listBoxDataTemplateKeyValue.SelectedIndex;
            popDisplayKeyValue.PlacementTarget = sender as UIElement;
            // Closing and reopening an open popup makes it reposition at the new PlacementTarget
            // when another row's button is clicked.
            if (popDisplayKeyValue.IsOpen)
            {
                popDisplayKeyValue.IsOpen = false;
                popDisplayKeyValue.IsOpen = true;
            }
            else
            {
                popDisplayKeyValue.IsOpen = true;
            }
        }

        //用于显示模板内容的弹出窗体，展示自定义模板中的测试内容
        private void btnTempleHeader_Click(object sender, RoutedEventArgs e)
        {
            // Records the header row for AddTemplateHeader; the popup is reopened the same way as
            // in btnTemple_Click.
            m_nCurrentSelectIndexHeader = listBoxDataTemplateKeyValueHeader.SelectedIndex;
            popDisplayKeyValueHeader.PlacementTarget = sender as UIElement;
            if (popDisplayKeyValueHeader.IsOpen)
            {
                popDisplayKeyValueHeader.IsOpen = false;
                popDisplayKeyValueHeader.IsOpen = true;
            }
            else
            {
                popDisplayKeyValueHeader.IsOpen = true;
            }
        }

        //用于显示模板内容的弹出窗体，展示自定义模板中的测试内容
        private void btnTempleParams_Click(object sender, RoutedEventArgs e)
        {
            // Records the params row for AddTemplateParams; the popup is reopened the same way as
            // in btnTemple_Click.
            m_nCurrentSelectIndexParams = listBoxDataTemplateKeyValueParams.SelectedIndex;
            popDisplayKeyValueParams.PlacementTarget = sender as UIElement;
            if (popDisplayKeyValueParams.IsOpen)
            {
                popDisplayKeyValueParams.IsOpen = false;
                popDisplayKeyValueParams.IsOpen = true;
            }
            else
            {
                popDisplayKeyValueParams.IsOpen = true;
            }
        }


        /// <summary>
        /// JSON, form-data and URL-encoded bodies are edited as key/value rows, so each of those
        /// handlers shows StackPanelKeyValue and hides GridModelTemple. The Collapsed check has the
        /// same result as setting Visible directly.
        /// </summary>
        private void RadioJsonClick(object sender, RoutedEventArgs e)
        {
            _protocol.BussinessParam.DataType = (int)DATA_TYPE.JSON;
            if (this.StackPanelKeyValue.Visibility == Visibility.Collapsed)
            {
                this.StackPanelKeyValue.Visibility = Visibility.Visible;
            }
            this.GridModelTemple.Visibility = Visibility.Collapsed;
        }

        private void RadioButtonText(object sender, RoutedEventArgs e)
        {
            // TEXT is the only data type edited in the free-text template grid.
            _protocol.BussinessParam.DataType = (int)DATA_TYPE.TEXT;
            this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
            this.GridModelTemple.Visibility = Visibility.Visible;
        }
        private void RadioFormDataClick(object sender, RoutedEventArgs e)
        {
            _protocol.BussinessParam.DataType = (int)DATA_TYPE.FORM_DATA;
            if (this.StackPanelKeyValue.Visibility == Visibility.Collapsed)
            {
                this.StackPanelKeyValue.Visibility = Visibility.Visible;
            }
            this.GridModelTemple.Visibility = Visibility.Collapsed;
        }

        private void RadiourlEncodeClick(object sender, RoutedEventArgs e)
        {
            _protocol.BussinessParam.DataType = (int)DATA_TYPE.UNLECODE;
            if (this.StackPanelKeyValue.Visibility == Visibility.Collapsed)
            {
                this.StackPanelKeyValue.Visibility = Visibility.Visible;
            } 
            this.GridModelTemple.Visibility = Visibility.Collapsed;
        }

        private void RadioParamClick(object sender, RoutedEventArgs e)
        {
            // Params mode shows only the params list, whatever data type is selected.
            _protocol.BussinessParam.ModelSelect = (int)MODEL_SELECT.PARAMS;
            this.StackPanelKeyValueParams.Visibility = Visibility.Visible;
            this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
            this.GridModelTemple.Visibility = Visibility.Collapsed;
        }
        private void RadioBodyClick(object sender, RoutedEventArgs e)
        {
            // Body mode picks its panel from the data-type radios: TEXT uses the template grid,
            // and any other type uses the key/value list.
            _protocol.BussinessParam.ModelSelect = (int)MODEL_SELECT.BODY;
            this.StackPanelKeyValueParams.Visibility = Visibility.Collapsed;
            if(this.RadioButtonText2.IsChecked == true)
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
        private void URLTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            string strUrl = TextBoxURL.Text;
            Regex reg = new Regex("^http.*", RegexOptions.IgnoreCase);
            MatchCollection matchArray = reg.Matches(strUrl);
            if (matchArray.Count == 0)
            {
                // The tip text comes from the active language dictionary under the key
                // "HttpURLTips". Show does not block, so focus moves on while the message is
                // displayed.
                MessageWindow win = new MessageWindow((string)(this.Resources["HttpURLTips"]), true);
                if (this != null)
                {
                    win.Owner = this;
                }
                win.Show();
                win.Owner = null;
            }
        }
        private void ScrollViewerExMouseWheelEvent(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Any scroll change closes the body popup so it does not stay anchored to a row that
            // has moved; the header and params popups are not closed here.
            this.popDisplayKeyValue.IsOpen = false;
        }

        private void httpModelSelectChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 shows only the params list, the same layout Init uses for UploadType 1.
            if (ComboBoxHttpModelSelect.SelectedIndex == 1)
            {
                this.gridRadiobuttonConfig.Visibility = Visibility.Collapsed;
                this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
                this.GridModelTemple.Visibility = Visibility.Collapsed;
                this.StackPanelKeyValueParams.Visibility = Visibility.Visible;
            }
            else if (ComboBoxHttpModelSelect.SelectedIndex == 0)
            {
                this.gridRadiobuttonConfig.Visibility = Visibility.Visible;
                // With index 0, a key/value body type shows the key/value list. A TEXT body shows
                // the template grid, and Params mode leaves the panels as they are.
                if (RadioBody.IsChecked == true)
                {
                    if (RadioButtonFormData.IsChecked == true || RadioButtonJson.IsChecked == true || RadioButtonurlEncode.IsChecked == true)
                    {
                        this.StackPanelKeyValue.Visibility = Visibility.Visible;
                        this.GridModelTemple.Visibility = Visibility.Collapsed;
                        this.StackPanelKeyValueParams.Visibility = Visibility.Collapsed;
                        return;
                    }
                }

                if (RadioBody.IsChecked == true)
                {
                    if (RadioButtonText2.IsChecked == true)
                    {
                        this.StackPanelKeyValue.Visibility = Visibility.Collapsed;
                        this.StackPanelKeyValueParams.Visibility = Visibility.Collapsed;
                        this.GridModelTemple.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// match. It returns null when no descendant has the type. For example, in
        /// Container→Border→ContentPresenter it returns the ContentPresenter.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
                where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (null != child && child is childItem)
                {
                    return (childItem)child;
                }

                childItem childOfChild = FindVisualChild<childItem>(child);
                if (null != childOfChild)
                {
                    return childOfChild;
                }
            }
            return null;
        }
    }
}
