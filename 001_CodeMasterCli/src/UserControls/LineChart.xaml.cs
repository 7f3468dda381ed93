/*
 * Draws a scrolling line chart of the latest values, at most _pointCountX of them, spread evenly
 * across the width and scaled so the largest value seen reaches the top. Each PointEntity in
 * _listValue is mirrored at the same index by a point in _myPolyline. From those points come a
 * filled _myPolygon down to the baseline, a marker on the latest point and centred time labels in
 * gridShowTime. SizeChanged recomputes size, step and scale and redraws everything. AddPoint
 * rebuilds all points on a new maximum, or else appends one point and shifts the rest left once
 * the window is full.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using CodeMasterCli.Utils;
using System.Windows.Input;
using System.Diagnostics;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for LineChart.xaml
    /// </summary>
    public partial class LineChart : UserControl
    {

        #region 属性

        [Description("折线颜色"), Browsable(true), Category("Appreance")]
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(LineChart), new PropertyMetadata(Brushes.Red));
        public Brush Stroke
        {
            set { SetValue(StrokeProperty, value); }
            get { return (Brush)GetValue(StrokeProperty); }
        }


        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(LineChart), new PropertyMetadata(1.0));
        public double StrokeThickness
        {
            set { SetValue(StrokeThicknessProperty, value); }
            get { return (double)GetValue(StrokeThicknessProperty); }
        }


        [Browsable(true), Category("Appreance"), Description("折线颜色透明度")]
        public static readonly DependencyProperty LineOpacityProperty = DependencyProperty.Register("LineOpacity", typeof(double), typeof(LineChart), new PropertyMetadata(1.0));
        public double LineOpacity
        {
            set { SetValue(LineOpacityProperty, value); }
            get { return (double)GetValue(LineOpacityProperty); }
        }


        public static readonly DependencyProperty BackOpacityProperty = DependencyProperty.Register("BackOpacity", typeof(double), typeof(LineChart), new PropertyMetadata(1.0));

        public double BackOpacity
        {
            set { SetValue(BackOpacityProperty, value); }
            get { return (double)GetValue(BackOpacityProperty); }
        }
        #endregion

        private const int _margin = 6;
        private int _pointCountX = 100;
        /// <summary>
        /// The plotting area is the control width and gridChart height minus 6 pixels per side,
        /// which is why every computed coordinate adds 6.
        /// </summary>
        private double _chartWidth = 100;
        private double _chartHeight = 100;
        /// <summary>
        /// Horizontal pixels between neighbouring samples; it stays 10 until the first SizeChanged.
        /// </summary>
        private double _step = 10;
        /// <summary>
        /// _maxY starts at double.MinValue and only grows until Clear resets it; _minY stays 0, so
        /// the scale spans 0 to _maxY.
        /// </summary>
        private double _maxY = double.MinValue;
        private double _minY = 0;
        /// <summary>
        /// Hover tolerance in pixels, applied separately to the X and the Y distance.
        /// </summary>
        private double _deviation = 5;
        private double _scalePolyLine = 1;
        private double _deviationValue = Math.Pow(0.1, 6);
        private double _controlWidth = 100;

        List<PointEntity> _listValue = new List<PointEntity>();

        /// <summary>
        /// Shared by all grid lines: 4 units drawn, 2 skipped, in multiples of the stroke
        /// thickness.
        /// </summary>
        private DoubleCollection _dashArray = new DoubleCollection() { 4, 2 };

        public LineChart()
        {
            InitializeComponent();

            this.SizeChanged += new SizeChangedEventHandler(Control_SizeChanged);
            this.MouseMove += new System.Windows.Input.MouseEventHandler(Control_MouseMove);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(Control_MouseLeave);
        }

        void Control_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            try
            {
                // A point qualifies only if both its X and Y distance are within _deviation, and
                // the smallest straight-line distance among those wins. E.g. 3 pixels right and 4
                // up gives distance 5 and qualifies; 6 pixels right does not.
                Point point = e.GetPosition(this);

                int showIndex = -1;
                double deviationTemp = double.MaxValue;
                PointCollection points = _myPolyline.Points;
                for (int i = 0; i < points.Count; i++)
                {
                    double v = Math.Abs(point.X - points[i].X);
                    if (v > _deviation)
                    {
                        continue;
                    }
                    double h = Math.Abs(point.Y - points[i].Y);
                    if (h > _deviation)
                    {
                        continue;
                    }

                    double value = Math.Sqrt(v * v + h * h);
                    if (value < deviationTemp)
                    {
                        deviationTemp = value;
                        showIndex = i;
                    }
                }

                if (showIndex < 0)
                {
                    _stackPanelTip.Visibility = Visibility.Collapsed;
                    return;
                }

                // The tip goes 6 pixels right of the point, with its width measured from the Tip
                // text plus 20, and flips to the left side if it would pass the chart's right
                // edge. Indexing _listValue relies on its alignment with the polyline.
                double tipX = points[showIndex].X + 6;
                double tipW = CalcTextWidth(_textBlockTip, _listValue[showIndex].Tip) + 20;
                if (tipX + tipW > _chartWidth)
                {
                    tipX = points[showIndex].X - tipW - 6;
                }

                // The tip sits its own Height plus 6 above the point, and moves below the point
                // when that would cross the top.
                double tipY = points[showIndex].Y - _stackPanelTip.Height - 6;
                if (tipY < 0)
                {
                    tipY = points[showIndex].Y + 6;
                }

                _stackPanelTip.Margin = new Thickness(tipX, tipY, 0, 0);
                _stackPanelTip.Visibility = Visibility.Visible;
                _textBlockTip.Text = _listValue[showIndex].Tip;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                Debug.Assert(false, "Control_MouseMove");
            }
        }

        void Control_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _stackPanelTip.Visibility = Visibility.Collapsed;
        }

        void Control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // The scale and new _step must be set before ReCalcPoints places points, and the
                // old step is kept for ResetTimeTipStation. E.g. width 612 gives _chartWidth 600,
                // and with 100 points _step is 600 / 99 ≈ 6.06.
                _controlWidth = e.NewSize.Width;
                _chartWidth = e.NewSize.Width - 12;
                _chartHeight = gridChart.ActualHeight - 12;

                CalcPolyLineScale(_chartHeight, _maxY, _minY);

                double stepOri = _step;
                _step = _chartWidth / (_pointCountX - 1);
                RefreshLines();
                ReCalcPoints();
                ResetTimeTipStation(stepOri, _step);
                RefreshChart(_myPolyline.Points,true);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                Debug.Assert(false, "Control_SizeChanged");
            }
        }

        /// <summary>
        /// 设置X轴坐标点的个数
        /// </summary>
        /// <param name="pointCount">点个数</param>
        public void SetXAxisPointCount(int pointCount)
        {
            // Only stores the count; the step follows at the next SizeChanged, and trimming at the
            // next AddPoint.
            _pointCountX = pointCount;
        }

        /// <summary>
        /// 增加一个数据
        /// </summary>
        /// <param name="entity">数据</param>
        public void AddPoint(PointEntity entity)
        {
            try
            {
                _listValue.Add(entity);
                bool bTrimmed = _listValue.Count > _pointCountX;

                // Oldest entries leave both lists together to keep indexes aligned. The polyline
                // does not hold the new sample yet, so each removal drops its oldest drawn point.
                while (_listValue.Count > _pointCountX)
                {
                    _listValue.RemoveAt(0);
                    _myPolyline.Points.RemoveAt(0);
                }

                // A new maximum changes the scale, so every point is recomputed from _listValue,
                // which already holds the new sample. The first sample after construction or Clear
                // always takes this branch, and RefreshChart then makes the marker visible.
                if (_maxY < entity.Value)
                {
                    if (bTrimmed)
                    {
                        MoveTimeTip();
                    }
                    _maxY = entity.Value;
                    CalcPolyLineScale(_chartHeight, _maxY, _minY);
                    ReCalcPoints();
                    RefreshChart(_myPolyline.Points,false);

                    if (entity.IsShowTime)
                    {
                        AddTime(entity.Time, _myPolyline.Points.Last().X);
                    }
                }
                else
                {
                    // The scale is unchanged, so only the new point is placed.
                    AppendPoint(entity, bTrimmed);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                Debug.Assert(false, "AddPoint");
            }
        }

        public void Clear()
        {
            try
            {
                _listValue.Clear();
                _myPolyline.Points.Clear();
                _myPolygon.Points.Clear();
                gridShowTime.Children.Clear();
                _maxY = double.MinValue;
                _gridLatest.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void AppendPoint(PointEntity entity, bool bTrimmed)
        {
            // The new sample is last, so its X is (count - 1) * _step + 6, the right end when the
            // window is full.
            Point point = CalcPoint(_listValue.Count - 1, entity.Value);

            int pointCountNow = _myPolyline.Points.Count;
            // A point was trimmed: every existing point moves one step left to make room at the
            // right end.
            if (bTrimmed)
            {
                for (int i = pointCountNow - 1; i >= 0; i--)
                {
                    // Point is a value type, so the moved copy is written back by removing and
                    // inserting at the same index.
                    Point p = _myPolyline.Points[i];
                    p.X -= _step;
                    _myPolyline.Points.RemoveAt(i);
                    _myPolyline.Points.Insert(i, p);
                }
                MoveTimeTip();
            }
            _myPolyline.Points.Add(point);
            // Rebuilds the fill and moves the marker; its visibility is not changed here.
            ResetPolygon(_myPolyline.Points);
            _gridLatest.Margin = new Thickness(point.X - 6, 0, 0, 0);
            _pointLatest.Margin = new Thickness(0, point.Y - 6, 0, 0);

            if (entity.IsShowTime)
            {
                AddTime(entity.Time, point.X);
            }
        }

        private void ResetPolygon(PointCollection lstPoint)
        {
            // Builds a closed outline from the baseline under the first sample, through all
            // samples, to the baseline under the last sample, and back to the start. An empty
            // collection leaves the polygon empty, and one sample gives four points.
            Point start = new Point();
            _myPolygon.Points.Clear();
            for (int i = 0; i < lstPoint.Count; i++)
            {
                if (i == 0)
                {
                    double startY = _chartHeight + 6;
                    start = new Point(lstPoint[i].X, startY);
                    _myPolygon.Points.Add(start);
                }

                _myPolygon.Points.Add(lstPoint[i]);

                if (lstPoint.Count - 1 == i)
                {
                    double endY = _chartHeight + 6;
                    _myPolygon.Points.Add(new Point(lstPoint[i].X, endY));
                    _myPolygon.Points.Add(start);
                }
            }
        }

        private void ReCalcPoints()
        {
            _myPolyline.Points.Clear();
            for (int i = 0; i < _listValue.Count; i++)
            {
                Point point = CalcPoint(i, _listValue[i].Value);
                _myPolyline.Points.Add(point);
            }
            ResetPolygon(_myPolyline.Points);
        }

        private Point CalcPoint(int indexX, double valueY)
        {
            // E.g. with _chartHeight 200 and scale 4, value 50 gives Y = 200 - 200 + 6 = 6, the
            // top, and value 0 gives 206, the baseline.
            return new Point()
            {
                Y = _chartHeight - _scalePolyLine * valueY + 6,
                X = indexX * _step + 6
            };
        }

        private void CalcPolyLineScale(double polyLineHeight, double maxY, double minY)
        {
            // E.g. 200 / (50 - 0) = 4. While _maxY is still double.MinValue, or the height is
            // tiny, the scale falls back to 1.
            _scalePolyLine =
                (maxY > _deviationValue && polyLineHeight > _deviationValue) ?
                polyLineHeight / (maxY - minY) : 1;
        }

        private void RefreshChart(PointCollection listPoints,bool flagChangeSize)
        {
            // With no points the marker goes to the left edge at full control height.
            double aY = this.ActualHeight;
            double aX = 0;
            if (listPoints.Count > 0)
            {
                Point point = listPoints.Last();
                aY = point.Y;
                aX = point.X;
            }
            // A resize only stretches the marker line to the new height, while a data update shows
            // the marker.
            if (flagChangeSize)
            {
                _lineLatest.Y1 = 6;
                _lineLatest.Y2 = _chartHeight + 6;
            }
            else
            {
                _gridLatest.Visibility = Visibility.Visible;
            }
            _gridLatest.Margin = new Thickness(aX - 6, 0, 0, 0);
            _pointLatest.Margin = new Thickness(0, aY - 6, 0, 0);
        }

        private void RefreshLines()
        {
            if (gridLines.Children != null)
            {
                gridLines.Children.Clear();
            }

            // Six dashed lines make five bands, e.g. height 200 gives lines at 0, 40, 80, 120, 160
            // and 200, each as wide as the control.
            double areaHeight = _chartHeight / 5;
            for (int i = 0; i <= 5; i++)
            {
                Line line = new Line();
                line.X1 = 0;
                line.X2 = _controlWidth;
                line.Y1 = line.Y2 = i * areaHeight;
                line.StrokeDashArray = _dashArray;
                line.StrokeThickness = 1;

                if (this.Resources != null && this.Resources["lineBrush"] != null)
                {
                    line.Stroke = (Brush)this.Resources["lineBrush"];
                }
                if (gridLines.Children != null)
                {
                    gridLines.Children.Add(line);
                }
            }
        }

        private void MoveTimeTip()
        {
            if (gridShowTime.Children != null)
            {
                // Iterating backwards lets RemoveAt drop a label without skipping the next one.
                // Each label shifts one step left with the points and is removed once its left
                // edge reaches 0.
                for (int i = gridShowTime.Children.Count - 1; i >= 0; i--)
                {
                    System.Windows.Controls.TextBlock tb = gridShowTime.Children[i] as System.Windows.Controls.TextBlock;
                    if (tb != null)
                    {
                        tb.Margin = new Thickness(tb.Margin.Left - _step, 0, 0, 0);
                        if (tb.Margin.Left <= 0)
                        {
                            gridShowTime.Children.RemoveAt(i);
                        }
                    }
                }
            }
        }

        private void AddTime(string time, double valueX)
        {
            System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
            tb.Text = time;
            tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            tb.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            tb.Foreground = Brushes.White;
            tb.FontSize = 10;
            tb.Opacity = 0.5;

            double width = CalcTextWidth(tb, time);
            width = width / 2;
            // Subtracting half the measured width centres the label under the sample.
            tb.Margin = new Thickness(valueX - width, 0, 0, 0);

            if (gridShowTime.Children != null)
            {
                gridShowTime.Children.Add(tb);
            }
        }

        private void ResetTimeTipStation(double stepOri, double stepNow)
        {
            if (gridShowTime.Children != null)
            {
                foreach (FrameworkElement ctr in gridShowTime.Children)
                {
                    if (ctr != null)
                    {
                        // Converts the margin to a centre relative to the chart origin, scales it
                        // by the step ratio and converts it back. E.g. step 5 to 10, Margin.Left
                        // 50 and ActualWidth 20 give 60 - 6 = 54, then 108, then 108 - 10 + 6 =
                        // 104.
                        double valueCtrOri = ctr.Margin.Left + ctr.ActualWidth / 2 - 6;
                        double valueCtrNow = (valueCtrOri) * (stepNow / stepOri) - ctr.ActualWidth / 2 + 6;
                        ctr.Margin = new Thickness(valueCtrNow, 0, 0, 0);
                    }
                }
            }
        }

        private double CalcTextWidth(System.Windows.Controls.TextBlock tb, string str)
        {
            // Measures the rendered width of str with the TextBlock's font and the current
            // culture, without touching the layout.
            Typeface typeface = new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch);
            FormattedText formattedText = new FormattedText(str, System.Threading.Thread.CurrentThread.CurrentCulture, tb.FlowDirection, typeface, tb.FontSize, tb.Foreground);
            return formattedText.Width;
        }
    }

    /// <summary>
    /// Value sets the height, Tip is shown on hover, and Time becomes an axis label only when
    /// IsShowTime is set.
    /// </summary>
    public class PointEntity
    {
        public double Value;
        public string Tip;
        public string Time;
        public bool IsShowTime;
    }
}
