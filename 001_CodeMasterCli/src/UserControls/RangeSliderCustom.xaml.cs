/*
 * Implements a two-thumb range slider: two Thumbs on a canvas pick MinValue and MaxValue out of
 * the span Minimum to Maximum, which is spread over RangeBarWidth pixels. Drags and bar clicks go
 * through UpdateThumbStation, which stores the thumb's Canvas.Left, and then ChangeValueRange,
 * which turns both stored positions into rounded values and writes MinValue and MaxValue. Each
 * write passes a coerce callback that clamps it against its neighbouring bound, then
 * ValueChangedCallback, which maps the values back to thumb positions, redraws PART_RangePath and
 * raises MinOrMaxValueChangedEvent. The thumb references are null between DragStarted and
 * DragCompleted, which keeps that callback from moving thumbs mid-drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using CodeMasterCli.Utils;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// RangeSliderCustom.xaml 的交互逻辑
    /// </summary>
    public partial class RangeSliderCustom : UserControl
    {
        #region private member
        
        //手拖动Thumb
        //首次拖动时，存储两个Thumb对应的坐标
        public MinOrMaxValueChanged MinOrMaxValueChangedEvent;
        /// <summary>
        /// _leftX and _rightX are the Canvas.Left values that ChangeValueRange reads:
        /// UpdateThumbStation writes them by thumb name, while ValueChangedCallback writes them as
        /// the lower and upper position.
        /// </summary>
        private double _leftX = 0;  //左端Thumb的X坐标
        private double _rightX = 0; //右端Thumb的X坐标

        //左右两端对应的Thumb
        private Thumb _leftThumb = null;
        /// <summary>
        /// _leftThumb and _rightThumb name whichever thumb currently lies further left or right.
        /// They start as the PART thumbs, are null during a drag and are reassigned by position
        /// when it ends; ValueChangedCallback places thumbs only through them.
        /// </summary>
        private Thumb _rightThumb = null;    

        //User Drag Thumb Above SlideBar
        private Thumb _currentThumb = null;

        #region Dependency Propertys

        #region RangeBar and Thumb Color

        /// <summary>
        /// 选中区间的颜色
        /// </summary>
        public static readonly DependencyProperty RangeColorProperty =
            DependencyProperty.Register("RangeColor", typeof(Brush), typeof(RangeSliderCustom), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// 拖动时选中区间的颜色
        /// </summary>
        public static readonly DependencyProperty SelectedRangeColorProperty =
            DependencyProperty.Register("SelectedRangeColor", typeof(Brush), typeof(RangeSliderCustom), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        /// <summary>
        /// 滑标的颜色
        /// </summary>
        public static readonly DependencyProperty SelectorColorProperty =
            DependencyProperty.Register("SelectorColor", typeof(Brush), typeof(RangeSliderCustom), new PropertyMetadata(new SolidColorBrush(Colors.Blue)));

        #endregion

      
        /// <summary>
        /// 滑块条的长度
        /// </summary>
        public static readonly DependencyProperty RangeBarWidthProperty =
            DependencyProperty.Register("RangeBarWidth", typeof(double), typeof(RangeSliderCustom), new PropertyMetadata((double)332, ValueChangedCallback));

        /// <summary>
        /// 最小值
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(RangeSliderCustom), new PropertyMetadata((double)0, ValueChangedCallback, CoerceMinValue));

        /// <summary>
        /// 最大值
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(RangeSliderCustom), new PropertyMetadata((double)0, ValueChangedCallback, CoerceMaxValue));

        /// <summary>
        /// 滑块长度对应的最小值
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSliderCustom), new PropertyMetadata((double)0, ValueChangedCallback, CoerceMinimum));

        /// <summary>
        /// 滑块长度对应的最大值
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSliderCustom), new PropertyMetadata((double)0, ValueChangedCallback, CoerceMaximum));

        /// <summary>
        /// 刻度的频率
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register("TickFrequency", typeof(double), typeof(RangeSliderCustom), new PropertyMetadata((double)1));

       
        /// <summary>
        /// IsChecked defaults to true; changing it shows or collapses PART_GridContainerName
        /// through IsCheckedChangedCallback.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(RangeSliderCustom), new PropertyMetadata(true, IsCheckedChangedCallback));
        #endregion

        #region Wrapper

        /// <summary>
        /// 滑块长度
        /// </summary>
        public double RangeBarWidth
        {
            get
            {
                return (double)GetValue(RangeBarWidthProperty);
            }
            set
            {
                SetValue(RangeBarWidthProperty, value);
            }
        }
       
        /// <summary>
        /// 最小值
        /// </summary>
        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }
            set
            {
                // The assignment passes CoerceMinValue, so the stored value may differ from the
                // one given; read the property back instead of reusing the input.
                SetValue(MinValueProperty, value);
            }
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public double MaxValue
        {
            get
            {
                return (double)GetValue(MaxValueProperty);
            }
            set
            {
                // CoerceMaxValue raises the value to MinValue and caps it at Maximum, so while
                // Maximum is still at its default 0, every MaxValue assigned here is stored as 0.
                SetValue(MaxValueProperty, value);
            }
        }

        /// <summary>
        /// 滑块长度对应的最小值
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }
            set
            {
                // CoerceMinimum caps this at the current Maximum, so when widening the span, set
                // Maximum first: with Maximum still 0, assigning Minimum 10 stores 0. The workable
                // order is Maximum, Minimum, MaxValue, MinValue.
                SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// 滑块长度对应的最大值
        /// </summary>
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// 刻度的频率
        /// </summary>
        public double TickFrequency
        {
            get
            {
                return (double)GetValue(TickFrequencyProperty);
            }
            set
            {
                SetValue(TickFrequencyProperty, value);
            }
        }

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }
        #endregion
        #endregion
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public RangeSliderCustom()
        {
            // InitializeComponent assigns the named XAML fields, so the PART thumbs can only be
            // read after it.
            InitializeComponent();

            // Until the first drag, PART_LeftThumb is taken as the left one, so value changes can
            // position both thumbs.
            _leftThumb = this.PART_LeftThumb;
            _rightThumb = this.PART_RightThumb;
        }
        /// <summary>
        /// 拖动Thumb时根据偏移改变滑块
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                // The dragged thumb's new Left is its current Canvas.Left plus the horizontal
                // change reported for this step.
                Thumb thumb = e.Source as Thumb;
                // 在left的基础上加上水平偏移
                double left = Canvas.GetLeft(thumb) + e.HorizontalChange;

                // A thumb is 10 wide, so a Left of -5 puts its centre at bar coordinate 0. A step
                // outside the range is dropped and the thumb stays put. The canvas Width is bound
                // to RangeBarWidth.
                if (left < -5 || left > PART_CanvasThumb.Width - 5)
                {
                    return;
                }

                // Storing the position also recomputes MinValue and MaxValue, so the values change
                // continuously while dragging.
                UpdateThumbStation(thumb, left);
            }
            catch (Exception exc)
            {
                // A failing step is logged and dropped; the drag itself goes on.
                SingleInstance<Logger>.GetInstance().log.Error(exc.ToString());
            }
        }

        /// <summary>
        /// 拖动开始，清空左右Thumb
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // With both references null, ValueChangedCallback neither moves thumbs nor rewrites
            // _leftX and _rightX. The dragged thumb therefore keeps its exact pixel position
            // instead of jumping to the position of the rounded value on every step.
            _leftThumb = null;
            _rightThumb = null;
        }

        /// <summary>
        /// 拖动完成，进行左右thumb位置切换
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            
            // Thumbs may have crossed during the drag, so the roles are reassigned by Canvas.Left;
            // on equal positions PART_LeftThumb stays the left one. Thumbs are not snapped to
            // their rounded values here; that happens on the next ValueChangedCallback.
            if (Canvas.GetLeft(PART_LeftThumb) <= Canvas.GetLeft(PART_RightThumb))
            {
                _leftThumb = PART_LeftThumb;
                _rightThumb = PART_RightThumb;
            }
            else
            {
                _leftThumb = PART_RightThumb;
                _rightThumb = PART_LeftThumb;
            }

            // Once a drag has completed, bar clicks move this last-dragged thumb rather than the
            // nearer one; nothing here sets it back to null.
            _currentThumb = sender as Thumb;
        }

        /// <summary>
        /// 点击滑块槽鼠标抬起
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void Bar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The click's X relative to PART_CanvasBar is handed unchanged to
                // UpdateThumbStation as the new Canvas.Left.
                Point pointUp = e.GetPosition(PART_CanvasBar);

                if(null != _currentThumb)
                {
                    UpdateThumbStation(_currentThumb, pointUp.X);
                }
                else
                {
                    // 计算离左边Thumb的距离
                    double leftOffset = Math.Abs(pointUp.X - Canvas.GetLeft(PART_LeftThumb));
                    // 计算离右边Thumb的距离
                    double rightOffset = Math.Abs(pointUp.X - Canvas.GetLeft(PART_RightThumb));

                    // Move the thumb that is closer to the mouse
                    if (leftOffset > rightOffset)
                    {
                        UpdateThumbStation(PART_RightThumb, pointUp.X);
                    }
                    else
                    {
                        // Distances are taken to each thumb's Left, and equal distances land here,
                        // so ties move PART_LeftThumb: with thumbs at 78 and 244, a click at 161
                        // is 83 away from both.
                        UpdateThumbStation(PART_LeftThumb, pointUp.X);
                    }
                }
            }
            catch (Exception exc)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exc.ToString());
            }
        }

        // 根据左右thumb位置的偏移值修改控件的最小和最大值
        private void ChangeValueRange(double leftX, double rightX)
        {
            // 左右坐标颠倒时交换后重新计算
            if (leftX > rightX)
            {
                // The swap lets thumbs cross: PART_LeftThumb dragged to 300 while PART_RightThumb
                // sits at 244 takes MinValue from 244 and MaxValue from 300.
                ChangeValueRange(rightX, leftX);
                return;
            }

            // 设置显示区间的最小值  滑块对应的最小值(self.Minimum)+滑块长度(self.Maximum - self.Minimum)*（滑块移动坐标 + 右边偏移量）/ 滑块的总长度
            double minValue = ConvertStationToValue(leftX);
            // MinValue is written before MaxValue. Each write runs its coerce callback against the
            // other's current value and then ValueChangedCallback, so one thumb move can raise
            // MinOrMaxValueChangedEvent twice. A move that leaves both rounded values unchanged
            // writes nothing and raises nothing.
            if (minValue != this.MinValue)
            {
                this.MinValue = minValue;
            }

            // 设置显示区间的最大值
            double maxValue = ConvertStationToValue(rightX);
            if (maxValue != this.MaxValue)
            {
                this.MaxValue = maxValue;
            }
        }

        /// <summary>
        /// 把坐标转换成数值
        /// </summary>
        /// <param name="valueX">坐标</param>
        /// <returns>数值</returns>
        private double ConvertStationToValue(double valueX)
        {
            // Guards the division by RangeBarWidth below; with no positive width, every position
            // maps to 0.
            if (RangeBarWidth <= 0)
            {
                return 0;
            }
            // 滑块对应的最小值(self.Minimum)+滑块长度(self.Maximum - self.Minimum)*（滑块移动坐标 + 右边偏移量）/ 滑块的总长度
            double value = Minimum + ((Maximum - Minimum) * (valueX + 5) / RangeBarWidth);
            // Adding 5 turns a Left into the thumb centre. With Minimum 0, Maximum 100 and
            // RangeBarWidth 332, Left -5 gives 0, 161 gives 100 * 166 / 332 = 50 and 327 gives
            // 100. Math.Round rounds halves to even by default, so 2.5 becomes 2.
            return Math.Round(value,0);
        }

        // 重新设置圆圈的坐标 并  判断是最大值的改变还是最小值的改变调用的函数
        private void UpdateThumbStation(Thumb thumb, double valueX)
        {
            if (null == thumb)
            {
                return;
            }

            // The thumb moves first; its XAML Name then picks which stored coordinate to update,
            // so a thumb with any other name moves without changing the values.
            Canvas.SetLeft(thumb, valueX);
            if (thumb.Name == "PART_LeftThumb")
            {
                this._leftX = valueX;
                // Both stored coordinates are passed, so the untouched thumb's last stored
                // position still supplies the other bound.
                this.ChangeValueRange(this._leftX, this._rightX);
                //min changed
            }
            else if (thumb.Name == "PART_RightThumb")
            {
                this._rightX = valueX;
                this.ChangeValueRange(this._leftX, this._rightX);
                //max changed
            }
        }
        #region Dependency Property Value Changed event

        /// <summary>
        /// MinValue,MaxValue和 RangeBarWidth的值改变后的事件，主要是用来改变Path
        /// </summary>
        /// <param name="dependencyObject">The source of the event</param>
        /// <param name="args">The arguments</param>
        //后面是定义的回调函数
        private static void ValueChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                // Registered for RangeBarWidth, MinValue, MaxValue, Minimum and Maximum; it
                // ignores which one changed and rebuilds thumb positions and the highlight from
                // the current values.
                RangeSliderCustom instance = (RangeSliderCustom)dependencyObject;
                double xWithValue = 0;
                double leftX = 0;
                double diff = instance.Maximum - instance.Minimum;

                // 最大值和最小值之差不大于0
                if (diff <= 0)
                {
                    // 左滑和右滑x坐标更改为 滑块的长度/2
                    xWithValue = instance.RangeBarWidth;

                    // In this branch leftX stays 0, so the highlight runs from 5 across the full
                    // width, and _leftX and _rightX keep their old values.
                    ResetThumbStation(instance._leftThumb, instance.RangeBarWidth / 2, instance._rightThumb, instance.RangeBarWidth / 2);
                }
                else
                {
                    // 得到Path对象的长度      滑块长度 * （最大值 - 最小值） / 最大值 - 最小值
                    xWithValue = instance.RangeBarWidth * (instance.MaxValue - instance.MinValue) / (diff);
                    // 得到Path对左边的偏移       滑块长度 * （最小值 - 最小滑块值） / 最大值 - 最小值
                    leftX = instance.RangeBarWidth * (instance.MinValue - instance.Minimum) / (diff) - 5;

                    // Outside a drag, the stored coordinates are resynchronised to the lower and
                    // upper value positions, so the next click or drag starts from them; during a
                    // drag they are left alone.
                    if (null != instance._leftThumb)
                    {
                        instance._leftX = leftX;
                        instance._rightX = leftX + xWithValue;
                    }
                    
                    // This inverts ConvertStationToValue: with RangeBarWidth 332, Minimum 0,
                    // Maximum 100, MinValue 25 and MaxValue 75, xWithValue is 166 and leftX is 83
                    // - 5 = 78. The thumbs sit at 78 and 244, and the highlight rectangle is (83,
                    // 0, 166, 6).
                    ResetThumbStation(instance._leftThumb, leftX, instance._rightThumb, leftX + xWithValue);
                }

               
                // 重新设置Path数据，实现拖动的变化
                
                instance.PART_RangePath.Data = xWithValue != 0 ? new RectangleGeometry(new Rect(leftX + 5, 0, xWithValue, 6)) : null;
                // Equal MinValue and MaxValue give zero width, which clears the path above.
                // Subscribers are called with no arguments after the layout work, including during
                // drags, so the new range must be read from the control's properties.
                if (null != (instance).MinOrMaxValueChangedEvent)
                {
                    (instance).MinOrMaxValueChangedEvent();
                }
            }
            catch (Exception e)
            {
                // An exception stops the update before the event, so subscribers are not told
                // about that change.
                SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
            }
        }

        /// <summary>
        /// 重置Thumb的位置
        /// </summary>
        /// <param name="leftThumb">左边的Thumb</param>
        /// <param name="leftX">左边Thumb的X坐标</param>
        /// <param name="rightThumb">右边的Thumb</param>
        /// <param name="rightX">右边Thumb的X坐标</param>
        private static void ResetThumbStation(Thumb leftThumb, double leftX, Thumb rightThumb, double rightX)
        {
            // Either thumb may be null, as during a drag; a null one keeps its position.
            if (null != leftThumb)
            {
                Canvas.SetLeft(leftThumb, leftX);
            }
            if (null != rightThumb)
            {
                Canvas.SetLeft(rightThumb, rightX);
            }
        }
        

        /// <summary>
        /// 矫正Minimum值
        /// </summary>
        /// <param name="d">依赖属性对象</param>
        /// <param name="value">Minimum的值</param>
        /// <returns>矫正Minimum值</returns>
        private static object CoerceMinimum(DependencyObject d, object value)
        {
            // 需要调整依赖对象的MinValue
            RangeSliderCustom instance = d as RangeSliderCustom;
            // 如果值大于Maximum则将Minimum的值设置为Maximum值
            if (null != instance)
            {
                try
                {
                    double coersedDoubleValue = (double)value;
                    // Minimum is capped at the current Maximum: with Maximum 100, a requested 150
                    // is stored as 100.
                    if (coersedDoubleValue > instance.Maximum)
                    {
                        coersedDoubleValue = instance.Maximum;
                    }

                    // 如果MinValue小于coersedDoubleValue则将coersedDoubleValue值赋值给MinValue
                    if (instance.MinValue < coersedDoubleValue)
                    {
                        // Raising MinValue here runs CoerceMinValue and ValueChangedCallback for
                        // it at once, nested inside this coercion of Minimum.
                        instance.MinValue = coersedDoubleValue;
                    }
                    return coersedDoubleValue;
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
                    // On failure, the current Minimum is returned, so the assignment has no
                    // effect.
                    return null == instance ? 0 : instance.Minimum;
                }
            }
            return 0;
        }

        /// <summary>
        /// 矫正Maximum值
        /// </summary>
        /// <param name="d">依赖属性的对象</param>
        /// <param name="value">Maximum的值</param>
        /// <returns>矫正的Maximum的值</returns>
        private static object CoerceMaximum(DependencyObject d, object value)
        {
            // 需要调整的依赖对象的MaxValue
            RangeSliderCustom instance = d as RangeSliderCustom;
            if (null != instance)
            {
                try
                {
                    // 如果值小于Minimum则将Maximum的值设置为Minimum值
                    double coersedDoubleValue = (double)value;
                    // Mirror of CoerceMinimum: Maximum is raised to at least Minimum, so Minimum
                    // 20 and a requested 10 store 20, and MaxValue is then lowered to fit under
                    // it.
                    if (coersedDoubleValue < instance.Minimum)
                    {
                        coersedDoubleValue = instance.Minimum;
                    }

                    // 如果MaxValue大于coersedDoubleValue则将coersedDoubleValue赋值给MaxValue
                    if (instance.MaxValue > coersedDoubleValue)
                    {
                        instance.MaxValue = coersedDoubleValue;
                    }
                    return coersedDoubleValue;
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
                    // On failure, the current Maximum is kept.
                    return null == instance ? 0 : instance.Maximum;
                }
            }
            return 0;
        }


        /// <summary>
        /// 矫正MinValue值
        /// </summary>
        /// <param name="d">依赖属性的对象</param>
        /// <param name="value">MinValue的值</param>
        /// <returns>矫正的MinValue值</returns>
        private static object CoerceMinValue(DependencyObject d, object value)
        {
            // 需要调整的依赖对象的MinValue
            RangeSliderCustom instance = d as RangeSliderCustom;
            if (null != instance)
            {
                try
                {
                    // 如果值大于MaxValue则将MinValue的值设置为MaxValue值
                    double coersedDoubleValue = (double)value;
                    // The MaxValue cap is applied before the Minimum floor, so if MaxValue lies
                    // below Minimum, the floor wins: MaxValue 5, Minimum 10 and a requested 8
                    // become 5, then 10.
                    if (coersedDoubleValue > instance.MaxValue)
                    {
                        coersedDoubleValue = instance.MaxValue;
                    }
                    // 如果值小于Minimum则将MinValue的值设置为Minimum值
                    if (coersedDoubleValue < instance.Minimum)
                    {
                        coersedDoubleValue = instance.Minimum;
                    }
                    return coersedDoubleValue;
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
                    // On failure, the current MinValue is kept.
                    return null == instance ? 0 : instance.MinValue;
                }
            }
            return 0;
        }

        /// <summary>
        /// 矫正MaxValue值
        /// </summary>
        /// <param name="d">依赖属性的对象</param>
        /// <param name="value">MaxValue的值</param>
        /// <returns>矫正的MaxValue的值</returns>
        private static object CoerceMaxValue(DependencyObject d, object value)
        {
            // 需要调整的依赖对象的MaxValue
            RangeSliderCustom instance = d as RangeSliderCustom;
            if (null != instance)
            {
                try
                {
                    // 如果值小于MinValue则将MaxValue的值设置为MinValue值
                    double coersedDoubleValue = (double)value;
                    // MaxValue is raised to MinValue first and then capped at Maximum, so Maximum
                    // wins a conflict: MinValue 50, Maximum 40 and a requested 30 become 50, then
                    // 40.
                    if (coersedDoubleValue < instance.MinValue)
                    {
                        coersedDoubleValue = instance.MinValue;
                    }
                    // 如果值大于Maximum则将MaxValue的值设置为Maximum值
                    if (coersedDoubleValue > instance.Maximum)
                    {
                        coersedDoubleValue = instance.Maximum;
                    }
                    return coersedDoubleValue;
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
                    return null == instance ? 0 : instance.MaxValue;
                }
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// 对IsChecked属性改变进行监听
        /// </summary>
        /// <param name="dependencyObject">The source of the event</param>
        /// <param name="args">The arguments</param>
        //后面是定义的回调函数
        private static void IsCheckedChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                RangeSliderCustom instance = (RangeSliderCustom)dependencyObject;
                // Collapsed also removes the grid from layout, unlike Hidden.
                if (instance.IsChecked)
                {
                    // 显示控件
                    instance.PART_GridContainerName.Visibility = Visibility.Visible;
                }
                else
                {
                    // 隐藏控件
                    instance.PART_GridContainerName.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
            }
        }
    }        
}
