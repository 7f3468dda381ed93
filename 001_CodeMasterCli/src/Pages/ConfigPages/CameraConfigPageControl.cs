/*
 * Builds a page with one horizontal row per given component id. Each row holds the component's
 * name, up to two buttons and a text for the main camera. A button is added only when the
 * component's factory from FactoryContext fills the matching get list with at least one entry. If
 * there is no factory, both lists stay empty and the row shows only the name and an empty text.
 * The camera window reports a serial through a callback that fills that row's text.
 */
using CodeMasterCli.Factory;
using CodeMasterCli.Model.CoreBusiness;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.Pages.ConfigPages
{
    /// <summary>
    /// 相机配置页面: one row per enabled camera component, with buttons that open its camera
    /// settings (CameraConfigWindow) and, where the component has them, its algorithm settings
    /// (AlgorithmConfigWindow). The row shows the main camera the camera window reports back.
    /// </summary>
    public class CameraConfigPageControl : ContentControl
    {
        public CameraConfigPageControl(List<int> cameraComponentIds)
        {
            StackPanel panel = new StackPanel();
            // A null id list gives an empty panel rather than an error.
            if (cameraComponentIds != null)
            {
                foreach (int componentId in cameraComponentIds)
                {
                    panel.Children.Add(CreateRow(componentId));
                }
            }
            Content = panel;
        }

        private FrameworkElement CreateRow(int componentId)
        {
            StackPanel row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 16) };
            row.Children.Add(new TextBlock() { Text = GetComponentName(componentId), Width = 200, VerticalAlignment = VerticalAlignment.Center });

            TextBlock mainCamera = new TextBlock() { Width = 200, VerticalAlignment = VerticalAlignment.Center };

            // The factory may be null for an id FactoryContext does not know, so both queries
            // below are guarded.
            BaseFactory factory = SingleInstance<FactoryContext>.GetInstance().GetFactory(componentId);
            List<Func<string, string>> getList = new List<Func<string, string>>();
            List<Func<string, string>> setList = new List<Func<string, string>>();
            if (factory != null)
            {
                // The factory adds getters and setters to the two lists. Only their count is used
                // here; the delegates are not passed to the windows.
                factory.GetCameraConfigList(getList, setList);
            }
            if (getList.Count > 0)
            {
                row.Children.Add(CreateButton("cameraPageCameraConfig", () =>
                {
                    // The callback captures this row's own mainCamera block, so each row's window
                    // writes only into its own text.
                    CameraConfigWindow window = new CameraConfigWindow(componentId, serial =>
                    {
                        // An empty serial means the component has no main camera.
                        mainCamera.Text = string.IsNullOrEmpty(serial) ? string.Empty :
                            string.Format("{0}{1}", SingleInstance<LanguageResources>.GetInstance().GetResourceStr("cameraPageMainCamera"), serial);
                    });
                    DialogHelper.ShowDialog(window, Window.GetWindow(this));
                }));
            }

            // The same lists are reused for the algorithm query. Clearing them keeps the camera
            // entries from counting toward the algorithm button.
            getList.Clear();
            setList.Clear();
            if (factory != null)
            {
                factory.GetAlgorithmConfigList(getList, setList);
            }
            if (getList.Count > 0)
            {
                row.Children.Add(CreateButton("cameraPageAlgorithmConfig", () =>
                {
                    AlgorithmConfigWindow window = new AlgorithmConfigWindow(componentId);
                    DialogHelper.ShowDialog(window, Window.GetWindow(this));
                }));
            }
            // The main camera text is added last, so it appears after whichever buttons exist.
            row.Children.Add(mainCamera);
            return row;
        }

        private Button CreateButton(string textKey, Action open)
        {
            Button button = new Button() { Margin = new Thickness(0, 0, 16, 0), Padding = new Thickness(12, 4, 12, 4) };
            // A resource reference, rather than a fixed string, lets the button caption follow the
            // current resource dictionary, for example after a language switch.
            button.SetResourceReference(ContentProperty, textKey);
            button.Click += (s, e) =>
            {
                // An exception from building or showing a window is logged here and goes no
                // further than this click handler.
                try
                {
                    open();
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            };
            return button;
        }

        /// <summary>
        /// The component's name from the registered component table, translated; the id when the
        /// component is not known.
        /// </summary>
        private static string GetComponentName(int componentId)
        {
            ComponentModel component;
            // The registered name is used as a resource key. An unknown id such as 12 falls
            // through and shows "12".
            if (SingleInstance<WindowsManger>.GetInstance().DicComponentInfo.TryGetValue(componentId, out component) && component != null)
            {
                return SingleInstance<LanguageResources>.GetInstance().GetResourceStr(component.name);
            }
            return componentId.ToString();
        }
    }
}
