/*
 * Shows a two-column grid in which a check box and nine text boxes are bound two-way to the
 * RollWeightParas that Init sets as DataContext. Init keeps the config, copies its values into
 * _original as the baseline and then binds. Until Init runs, the page reports no change, DoSave
 * returns false and RollBack does nothing. DoSave lets the config save itself, moves the baseline
 * and hands the config to OutputManger. RollBack copies the baseline back.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CodeMasterCli.Pages.ConfigPages
{
    /// <summary>
    /// 卷重设置页面: edits WindowsManger.RollWeightConfig in place. Saving writes the file and
    /// reopens the roll-weight output with the new settings; RollBack restores the values of the
    /// last save (or of Init).
    /// </summary>
    public class RollWeightUserControl : UserControlBase
    {
        /// <summary>
        /// Each name serves as both the binding path and the label key suffix: "Rate" binds Rate
        /// and takes its label from rollWeightPageRate. A new field also needs entries in
        /// IsPageChanaged and CopyTo.
        /// </summary>
        private static readonly string[] _textFields = { "ComNum", "Rate", "DelayTime", "Weight", "ContinueTime", "ForewordStartData", "ForewordEndData", "RollbackStartData", "RollbackEndData" };

        private RollWeightParas _config;
        /// <summary>
        /// The baseline is a separate, never bound instance, so edits typed in the UI do not reach
        /// it.
        /// </summary>
        private RollWeightParas _original = new RollWeightParas();
        private Window _parentWindow;
        private readonly Grid _grid = new Grid();

        public RollWeightUserControl()
        {
            _grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(200) });
            // The check box is added first, so it takes row 0 and the text fields take rows 1 to
            // 9.
            AddRow("rollWeightPageIsEnable", new CheckBox() { VerticalAlignment = VerticalAlignment.Center }, CheckBox.IsCheckedProperty, "IsEnable");
            foreach (string field in _textFields)
            {
                AddRow("rollWeightPage" + field, new TextBox() { Height = 28, VerticalContentAlignment = VerticalAlignment.Center }, TextBox.TextProperty, field);
            }
            Content = _grid;
        }

        public void Init(RollWeightParas config, Window parentWindow)
        {
            _config = config;
            _parentWindow = parentWindow;
            // The values are copied rather than the reference kept, so the baseline does not
            // follow later edits.
            CopyTo(_config, _original);
            DataContext = _config;
        }

        public bool IsPageChanaged
        {
            get
            {
                // The same ten fields that CopyTo copies are compared one by one; any single
                // difference marks the page as changed.
                return _config != null && (_config.IsEnable != _original.IsEnable || _config.ComNum != _original.ComNum || _config.Rate != _original.Rate
                    || _config.DelayTime != _original.DelayTime || _config.Weight != _original.Weight || _config.ContinueTime != _original.ContinueTime
                    || _config.ForewordStartData != _original.ForewordStartData || _config.ForewordEndData != _original.ForewordEndData
                    || _config.RollbackStartData != _original.RollbackStartData || _config.RollbackEndData != _original.RollbackEndData);
            }
        }

        public override bool Chanaged()
        {
            return IsPageChanaged;
        }

        public bool DoSave()
        {
            // If saving fails, the baseline stays as it was, so the page still reports its edits
            // as unsaved. The null check also keeps Save from being called before Init.
            if (_config == null || !_config.Save())
            {
                return false;
            }
            // The baseline is moved only after a successful save, and before the output is set up
            // again with the new values.
            CopyTo(_config, _original);
            SingleInstance<OutputManger>.GetInstance().InitRollWeightConfig(_config);
            return true;
        }

        public void RollBack()
        {
            if (_config == null)
            {
                return;
            }
            // The baseline is written into the same bound object rather than replacing it, so
            // every holder of _config sees the restored values.
            CopyTo(_original, _config);
            // The config raises no change notification, so the bindings are read again.
            DataContext = null;
            DataContext = _config;
        }

        private void AddRow(string labelKey, FrameworkElement editor, DependencyProperty property, string path)
        {
            // The new row's index is the row count before it is added, so rows stack in call
            // order.
            int row = _grid.RowDefinitions.Count;
            _grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });
            TextBlock label = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 16, 0) };
            label.SetResourceReference(TextBlock.TextProperty, labelKey);
            Grid.SetRow(label, row);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            // Updating on PropertyChanged writes each change, keystroke by keystroke, into the
            // config, so IsPageChanaged sees edits before focus leaves the box.
            editor.SetBinding(property, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            _grid.Children.Add(label);
            _grid.Children.Add(editor);
        }

        private static void CopyTo(RollWeightParas from, RollWeightParas to)
        {
            to.IsEnable = from.IsEnable;
            to.ComNum = from.ComNum;
            to.Rate = from.Rate;
            to.DelayTime = from.DelayTime;
            to.Weight = from.Weight;
            to.ContinueTime = from.ContinueTime;
            to.ForewordStartData = from.ForewordStartData;
            to.ForewordEndData = from.ForewordEndData;
            to.RollbackStartData = from.RollbackStartData;
            to.RollbackEndData = from.RollbackEndData;
        }
    }
}
