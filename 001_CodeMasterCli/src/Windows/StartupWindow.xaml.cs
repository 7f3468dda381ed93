/*
 * A dialog for choosing a solution. The constructor records the current solution name, chooses how
 * to center the window, and builds one tile per solution in gridSolution. Tiles call
 * ChangeDescription to show or hide the description panel and SelectSolution to record the choice
 * and close the window. After it closes, the caller reads GetSelectSol, which is empty if the
 * close image was used, and IsSelectSolNameEqual to learn whether the same solution was picked
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.Show;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// StartupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StartupWindow
    {
        /// <summary>
        /// Starts as the current name and is replaced by a tile choice, or by the empty string on
        /// close.
        /// </summary>
        private string _selectSolName;
        /// <summary>
        /// Stays false unless a tile is clicked whose name matches the name held before the click.
        /// </summary>
        private bool _isSelectSolNameEqual;
        public StartupWindow(string solutionNameCur, List<Solution> solutionList, bool haveOwner)
        {
            InitializeComponent();
            _selectSolName = solutionNameCur;
            if (haveOwner)
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Init(solutionList);
        }

        private void Init(List<Solution> solutionList)
        {
            try
            {
                // Tiles take columns 1 upward, with column 0 left as it is. Inserting at index i
                // needs at least i existing column definitions, and each insert keeps that true
                // for the next tile. Example: three solutions fill columns 1, 2 and 3.
                int i = 1; // 默认是一
                foreach (Solution item in solutionList)
                {
                    SolutionItemShow solutionItem = new SolutionItemShow();
                    solutionItem.NameOriginal = item.name;
                    // Name and Description are looked up as resource keys for display, while
                    // NameOriginal keeps the raw name used for matching and selection.
                    solutionItem.Name = SingleInstance<LanguageResources>.GetInstance().GetResourceStr(item.name);
                    solutionItem.Description = SingleInstance<LanguageResources>.GetInstance().GetResourceStr(item.description);
                    // Only the entry whose raw name equals the current solution starts out
                    // selected.
                    solutionItem.IsSelected = (item.name.Equals(_selectSolName)); // 选中的方案名
                    SolutionItemControl solutionItemCtrl = new SolutionItemControl();
                    solutionItemCtrl.ItemSource = solutionItem;
                    solutionItemCtrl.SetValue(Grid.ColumnProperty, i);
                    solutionItemCtrl.Width = 120;
                    // The tile holds these two delegates and calls back into this window through
                    // them.
                    solutionItemCtrl.ChangeDescription = ChangeDescription;
                    solutionItemCtrl.SelectSolution = SelectSolution;
                    this.gridSolution.ColumnDefinitions.Insert(i, new ColumnDefinition());
                    if (this.gridSolution.Children != null)
                        this.gridSolution.Children.Add(solutionItemCtrl);
                    i++;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public string GetSelectSol()
        {
            return _selectSolName;
        }
        public bool IsSelectSolNameEqual()
        {
            return _isSelectSolNameEqual;
        }
        private void closeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The empty string tells the caller the dialog was dismissed without a choice.
            this._selectSolName = "";
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single press on the grid itself starts DragMove, so tiles and the close image get their clicks.
            if (e.ClickCount == 1 && e.OriginalSource == sender)
            {
                this.DragMove();
            }
        }
        private void ChangeDescription(bool showFlag, string solName, string solDesc)
        {
            gridDisplayDes.Visibility = showFlag ? Visibility.Visible : Visibility.Collapsed;
            textDesHeader.Text = solName;
            textDesBody.Text = solDesc;
        }
        private void SelectSolution(string solName)
        {
            // The comparison must come before the overwrite: with current "A", clicking "A" gives
            // true and clicking "B" gives false.
            _isSelectSolNameEqual = solName == _selectSolName;
            _selectSolName = solName;
            this.Close();
        }
    }
}
