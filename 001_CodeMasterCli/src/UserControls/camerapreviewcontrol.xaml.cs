/*
 * Shows up to four camera previews in a 2x2 grid of equal cells, and hides cells by setting the
 * second row or column to zero size according to the camera count. The constructor creates the
 * four panels, subscribes to their handle-change and full-view events, records their handles in
 * panel order, builds the grid and applies the count. Full view empties the grid and puts one
 * panel alone in it. Restoring rebuilds the grid and applies the stored count again. When a
 * panel's handle changes, every handle is read again and the list is passed to PreviewUpdateEvent
 * subscribers.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// The list holds one handle per panel in the same order as the panels: index 0 top-left, 1
    /// top-right, 2 bottom-left, 3 bottom-right.
    /// </summary>
    public delegate void PreviewUpdate(List<int> lstHandle);
    /// <summary>
    /// Interaction logic for CameraPreviewControl.xaml
    /// </summary>
    public partial class CameraPreviewControl : UserControl
    {

        #region Properties  属性
        /// <summary>
        /// Starts at 1 from the property metadata. SetCameraLocation overwrites it, and
        /// ResetCameraNumber and SetCameraLocation read it as the previous count before that
        /// happens.
        /// </summary>
        public int CameraNumber
        {
            get { return (int)GetValue(CameraNumberProperty); }
            set  {   SetValue(CameraNumberProperty, value);  }
        }

        //  Using a DependencyProperty as the backing store for CameraNumber.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CameraNumberProperty = DependencyProperty.Register("CameraNumber", typeof(int), typeof(CameraPreviewControl), new PropertyMetadata(1));
        public event PreviewUpdate PreviewUpdateEvent;
        /// <summary>
        /// false：未变化，true：变化
        /// </summary>
        public bool CameraCountChanged
        {
            // Describes only the most recent SetCameraLocation call: true when the count passed in
            // differed from the stored CameraNumber.
            get { return _bCountChanged; }
        }

        #endregion

        #region Private Fields  私有字段
        // 是否处于最大化显示
        private bool _bFullViewFlag;

        // 摄像头个数是否发生变化
        private bool _bCountChanged;

        // 最大化时缓存的 SinglePreviewUserControl
        private SinglePreviewUserControl _singlePreview;

        // 预览窗体集合  
        private List<SinglePreviewUserControl> _lstCameraPreview = new List<SinglePreviewUserControl>();

        // 预览窗体Handle集合 
        private List<int> _lstHandles = new List<int>();

        // 初始的Grid
        private Grid _originalGrid = new Grid();
        #endregion


        /// <summary>
        /// Rows, columns and children must all be removed, because GridReInit appends two new rows
        /// and two new columns on every call and indexes them from 0.
        /// </summary>
        private void Clear()
        {
            _originalGrid.RowDefinitions.Clear();
            _originalGrid.ColumnDefinitions.Clear();
            _originalGrid.Children.Clear();
        }


        public CameraPreviewControl()
        {
            try
            {
                this.InitializeComponent();

                // Four panels, one for each cell of the 2x2 grid; GridReInit places them in
                // row-major order by their position in this list.
                _lstCameraPreview.Add(new SinglePreviewUserControl());
                _lstCameraPreview.Add(new SinglePreviewUserControl());
                _lstCameraPreview.Add(new SinglePreviewUserControl());
                _lstCameraPreview.Add(new SinglePreviewUserControl());

                // _originalGrid is the only child added to rootGrid, so every later layout change
                // rebuilds this inner grid.
                rootGrid.Children.Add(_originalGrid);

                for (int i = 0; i < _lstCameraPreview.Count; i++)
                {
                    _lstCameraPreview[i].HandleChangedEvent += HandleChanged;
                    _lstCameraPreview[i].FullViewEvent += FullView;
                    // Handles are read once here so that GetHandles has a value before any
                    // HandleChanged event is raised.
                    _lstHandles.Add(_lstCameraPreview[i].GetHandle());
                }


                // GridReInit must run before SetCameraLocation, which indexes RowDefinitions[1]
                // and ColumnDefinitions[1].
                GridReInit();
                // CameraNumber still holds its default of 1 here, so no count change is detected,
                // no panel is refreshed, and only the top-left cell is visible.
                SetCameraLocation(CameraNumber);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }


        /// <summary>
        /// 初始化布局
        /// </summary>
        private void GridReInit()
        {
            try
            {
                _originalGrid.RowDefinitions.Add(new RowDefinition());
                _originalGrid.RowDefinitions.Add(new RowDefinition());
                _originalGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                _originalGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);


                _originalGrid.ColumnDefinitions.Add(new ColumnDefinition());
                _originalGrid.ColumnDefinitions.Add(new ColumnDefinition());
                _originalGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                _originalGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);


                int nIndex = 0;
                // Row-major placement: nIndex 0 goes to (0,0), 1 to (0,1), 2 to (1,0) and 3 to
                // (1,1).
                for (int i = 0; i < _originalGrid.RowDefinitions.Count; i++)
                {
                    for (int j = 0; j < _originalGrid.ColumnDefinitions.Count; j++)
                    {
                        if (nIndex < _lstCameraPreview.Count)
                        {
                            _originalGrid.Children.Add(_lstCameraPreview[nIndex]);
                            _lstCameraPreview[nIndex].HorizontalAlignment = HorizontalAlignment.Stretch;
                            _lstCameraPreview[nIndex].VerticalAlignment = VerticalAlignment.Stretch;
                            _lstCameraPreview[nIndex].SetValue(Grid.RowProperty, i);
                            _lstCameraPreview[nIndex].SetValue(Grid.ColumnProperty, j);
                        }
                        nIndex++;
                    }
                }

                ResetMargin(_originalGrid.RowDefinitions.Count, _originalGrid.ColumnDefinitions.Count);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void ResetMargin(int nRow, int nCol)
        {
            try
            {
                int nIndex = 0;
                for (int i = 0; i < nRow; i++)
                {
                    for (int j = 0; j < nCol; j++)
                    {
                        if (nIndex < _lstCameraPreview.Count)
                        {
                            // Only inner edges get a gap, so no panel has space against the outer
                            // border. For example, panel 3 at (1,1) gets Thickness(2,3,0,0) and
                            // panel 0 gets none.
                            int nLeft = j > 0 ? 2 : 0;
                            int nRight = 0;
                            int nTop = i > 0 ? 3 : 0;
                            int nBottom = 0;
                            _lstCameraPreview[nIndex].Margin = new Thickness(nLeft, nTop, nRight, nBottom);
                        }
                        nIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }


        //bFlag:true 最大化显示  bFlag:false 还原布局
        private void FullView(SinglePreviewUserControl singlePreviewUserControl, bool bFlag)
        {
            try
            {
                // When maximizing, only the chosen panel goes back into the emptied grid, and its
                // margin is set to zero. The other panels stay in _lstCameraPreview and keep their
                // event subscriptions.
                _singlePreview = singlePreviewUserControl;
                Clear();
                if (bFlag)
                {
                    _originalGrid.Children.Add(_singlePreview);
                    _singlePreview.Margin = new Thickness(0, 0, 0, 0);
                    // While this flag is set, SetCameraLocation stores the count but skips the
                    // layout, because Clear has removed the row and column definitions it would
                    // index.
                    _bFullViewFlag = true;
                }
                else
                {
                    _bFullViewFlag = false;
                    // On restore the panel passed in plays no part in the layout: all four panels
                    // are placed again, and ResetMargin gives them their usual margins.
                    GridReInit();
                    // The stored count is passed back in, so _bCountChanged becomes false and no
                    // panel is refreshed.
                    SetCameraLocation(CameraNumber);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }


        // 预览窗体Handle变化时，重新获取Handle并通知
        private void HandleChanged()
        {
            // The existing list is refilled rather than replaced, so the reference returned by
            // GetHandles stays current.
            _lstHandles.Clear();
            for (int i = 0; i < _lstCameraPreview.Count; i++)
            {
                _lstHandles.Add(_lstCameraPreview[i].GetHandle());
            }

            if (PreviewUpdateEvent != null)
            {
                PreviewUpdateEvent(_lstHandles);
            }
        }


        public void ResetCameraNumber(int nCameraNumber)
        {
            // With one camera the full-view toggle is turned off by unsubscribing each panel.
            // Removing a handler that is not attached has no effect.
            if (nCameraNumber == 1)
            {
                for (int i = 0; i < _lstCameraPreview.Count; i++)
                {
                    _lstCameraPreview[i].FullViewEvent -= FullView;
                }
            }
            else if (CameraNumber == 1)
            {
                for (int i = 0; i < _lstCameraPreview.Count; i++)
                {
                    _lstCameraPreview[i].FullViewEvent += FullView;
                }
            }

            SetCameraLocation(nCameraNumber);
        }

        /// <summary>
        /// 设置摄像头布局
        /// </summary>
        /// <param name="nCameraNumber"></param>
        private void SetCameraLocation(int nCameraNumber)
        {
            try
            {
                // Compared before the overwrite on the next line; otherwise the change could never
                // be seen.
                _bCountChanged = !(CameraNumber == nCameraNumber);
                CameraNumber = nCameraNumber;

                if (_bFullViewFlag)
                {
                    return;
                }

                // Trace: a count of 1 hides row 1 and column 1, leaving panel 0. A count of 2
                // shows column 1, giving panels 0 and 1. A count of 3 or more shows all four
                // cells.
                _originalGrid.RowDefinitions[1].Height = nCameraNumber > 2 ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
                _originalGrid.ColumnDefinitions[1].Width = nCameraNumber > 1 ? new GridLength(1, GridUnitType.Star) : new GridLength(0);

                // Panels are refreshed only when the count actually differs from the stored one.
                if (_bCountChanged)
                {
                    for (int i = 0; i < _lstCameraPreview.Count; i++)
                    {
                        _lstCameraPreview[i].Refrush();
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void SetCameraName(int nIndex, string strCameraName)
        {
            try
            {
                // Indexes outside 0 to 3 are ignored without logging.
                if ((nIndex < _lstCameraPreview.Count) && (nIndex >= 0))
                {
                    _lstCameraPreview[nIndex].CameraName = strCameraName;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public List<int> GetHandles()
        {
            // Returns the internal list itself, so callers see later refreshes, and any change
            // they make alters the control's own list.
            return _lstHandles;
        }

        public void SetCameraSize(int nIndex, int nWidth, int nHeight)
        {
            try
            {
                // A zero width or height is ignored. A negative nIndex passes the check below, and
                // the resulting list exception is caught and logged.
                if (nWidth == 0 || nHeight == 0)
                {
                    return;
                }

                if (nIndex < _lstCameraPreview.Count)
                {
                    _lstCameraPreview[nIndex].SetCameraWidthAndHeight(nWidth, nHeight);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void UpdateDefImg()
        {
            for (int i = 0; i < _lstCameraPreview.Count; i++)
            {
                _lstCameraPreview[i].UpdateDefImg();
            }
        }        
    }
}
