/*
 * Hosts a configuration page's ScrollViewer in row 0 of a grid beside a shared save button. On
 * click, the handler checks the viewer's current content against five page types in turn and calls
 * the matching page's save method. It passes the result to CommonHelper.SaveResultTip, and only
 * the filter page's tip also gets the owner window. Content of any other type makes the button do
 * nothing, and exceptions are logged without a tip.
 */
using System;
using HIK.Toolkit.WPF.CustomControls;
using System.Windows;
using System.Windows.Controls;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.Enums;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.Model.WindowsModule;

namespace CodeMasterCli.Pages.ConfigPages
{
    /// <summary>
    /// ConfigPageAndStatusBarControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigPageAndStatusBarControl : UserControl
    {
        /// <summary>
        /// Used only as the owner for the filter page's save tip.
        /// </summary>
        private Window _pWindow;

        private ScrollViewer scrollViewer;
        /// <summary>
        /// Setting this changes which viewer SaveButton_Click inspects; the grid keeps the child
        /// added in the constructor.
        /// </summary>
        public ScrollViewer ScrollViewer 
        {
            get { return scrollViewer; }
            set { scrollViewer = value; }
        }

        public ConfigPageAndStatusBarControl(ScrollViewer scrollViewer,Window pWindow)
        {
            InitializeComponent();

            _pWindow = pWindow;
  
            // Places the viewer in the grid's first row, above the rest of the layout.
            scrollViewer.SetValue(Grid.RowProperty, 0);
            this.scrollViewer = scrollViewer;
  
            gridConfigPageAndStatusBar.Children?.Add(scrollViewer);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The checks go in a fixed order, and only the first type that matches is saved.
                if (scrollViewer != null)
                {
                    if(scrollViewer.Content is AutoLayoutPageControl)
                    {
                        var autoLayoutPageControl = (scrollViewer.Content as AutoLayoutPageControl);
                        if(autoLayoutPageControl.Save())
                        {
                            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(true);

                        }
                        else
                        {
                            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(false);

                        }

                    }
                    else if( scrollViewer.Content is FilterConfigPageControl)
                    {
                        // SaveFilterRule's result drives the tip, which is shown over _pWindow.
                        bool bSaved = (scrollViewer.Content as FilterConfigPageControl).SaveFilterRule();
                        if (bSaved)
                        {
                            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(true, _pWindow);
                        }
                        else
                        {
                            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(false, _pWindow);
                        }

                    }
                    else if(scrollViewer.Content is PackageTrackPageControl)
                    {
                        PackageTrackPageControl packageTrackPageControl = scrollViewer.Content as PackageTrackPageControl;
                        if( packageTrackPageControl.SavePackageTrackConfig())
                        {
                            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(true);

                        }
                        else
                        {
                            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(false);

                        }
                        
                    }
                    else if (scrollViewer.Content is CommonUserControl)
                    {
                        // CommonUserControl.Save logs its own failures and returns false, so a
                        // failed save still shows a failure tip here.
                        SingleInstance<CommonHelper>.GetInstance().SaveResultTip((scrollViewer.Content as CommonUserControl).Save());
                    }
                    else if(scrollViewer.Content is RollWeightUserControl)
                    {
                        // Roll-weight pages use DoSave rather than Save.
                        SingleInstance<CommonHelper>.GetInstance().SaveResultTip((scrollViewer.Content as RollWeightUserControl).DoSave());
                    }
                }

            }
            catch (Exception ex)
            {
                // Logs the full exception text; no tip is shown in this case.
                SingleInstance<Logger>.GetInstance().log.Error(ex.ToString());
            }
        }
    }
}
