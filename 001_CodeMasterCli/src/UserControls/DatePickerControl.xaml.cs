/*
 * A WPF date picker with a popup calendar and buttons that step the shown month or year.
 * SelectedDate is a dependency property: its coercion refuses dates after DisplayDateEnd with a
 * modal message, and its change callback asks SelectedDataChagnedHandle to approve the new date,
 * restoring the old one on refusal. DisplayDate sets which month the popup shows. Its CLR setter
 * enables the next buttons, pulls future dates back to now and rewrites the YearAndMonth header in
 * the current UI language. The popup resyncs DisplayDate to SelectedDate when it opens and closes
 * itself after a pick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;

namespace CodeMasterCli.UserControls
{
    public partial class DatePickerControl : UserControl
    {
        /// <summary>
        /// A handler returns false to veto the new date; the control then puts the previous date
        /// back.
        /// </summary>
        public delegate bool SelectedDateChangedEventHandler(DateTime selectedDateTime);
        /// <summary>
        /// A single delegate field, not an event, so assigning it replaces any earlier handler;
        /// while it is null every date that passes coercion is accepted.
        /// </summary>
        public SelectedDateChangedEventHandler SelectedDataChagnedHandle;
        /// <summary>
        /// DateTime.Now in this metadata is evaluated once when the static field is initialized, so
        /// every instance shares that moment as its default. Coercion runs before the change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(DatePickerControl), new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(SelectedDateChanged), new CoerceValueCallback(CoerceCurrentValue)));

        public static readonly DependencyProperty YearAndMonthProperty = DependencyProperty.Register("YearAndMonth", typeof(string), typeof(DatePickerControl));
        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register("DisplayDate", typeof(DateTime), typeof(DatePickerControl));
        public static readonly DependencyProperty DisplayDateStartProperty = DependencyProperty.Register("DisplayDateStart", typeof(DateTime), typeof(DatePickerControl));
        public static readonly DependencyProperty DisplayDateEndProperty = DependencyProperty.Register("DisplayDateEnd", typeof(DateTime), typeof(DatePickerControl),new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty WaterMarkProperty = DependencyProperty.Register("WaterMark", typeof(string), typeof(DatePickerControl));

        /// <summary>
        /// Returning the current SelectedDate makes a rejected value leave the date unchanged. The
        /// message is modal, so coercion blocks until the dialog closes; non-DateTime values pass
        /// through as given.
        /// </summary>
        private static object CoerceCurrentValue(DependencyObject d, object value)
        {
            DatePickerControl _this = d as DatePickerControl;

            if (_this != null && value is DateTime)
            {
                DateTime dt = (DateTime)value;
                if (dt > _this.DisplayDateEnd)
                {
                    string error = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageTimeError");
                    MessageWindow mw = new MessageWindow(error, false);
                    DialogHelper.ShowDialog(mw);
                    return _this.SelectedDate;
                }
                return dt;
            }
            return value;
        }
        private static void SelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                DatePickerControl _this = d as DatePickerControl;
                if (_this != null && _this.SelectedDataChagnedHandle != null && e.NewValue is DateTime)
                {
                    DateTime dt = (DateTime)e.NewValue;
                    // On a veto, setting the old value runs coercion and this callback again with
                    // the roles swapped, so the handler is asked once more, this time about the
                    // old date.
                    if (!_this.SelectedDataChagnedHandle(dt))
                    {
                        _this.SelectedDate = (DateTime)e.OldValue;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }
        public string YearAndMonth
        {
            get { return (string)GetValue(YearAndMonthProperty); }
            set { SetValue(YearAndMonthProperty, value); }
        }
        /// <summary>
        /// The checks below live in the CLR setter, so they run only when code assigns DisplayDate,
        /// not when WPF sets the dependency property directly, for example through a binding.
        /// </summary>
        public DateTime DisplayDate
        {
            get { return (DateTime)GetValue(DisplayDateProperty); }
            set
            {
                btnNextYear.IsEnabled = value.Year < DateTime.Now.Year ? true : false;
                // Next-month stays enabled for an earlier year or an earlier month. Otherwise it
                // is disabled, and a date later than now is pulled back to now.
                if (value.Year < DateTime.Now.Year || value.Month < DateTime.Now.Month)
                {
                    btnNextMonth.IsEnabled = true;
                }
                else
                {
                    btnNextMonth.IsEnabled = false;
                    if (value > DateTime.Now)
                    {
                        value = DateTime.Now;
                    }
                }
                SetValue(DisplayDateProperty, value);
                FormatYearAndMonth(value);
            }
        }
        public DateTime DisplayDateStart
        {
            get { return (DateTime)GetValue(DisplayDateStartProperty); }
            // Setting DisplayDateStart or DisplayDateEnd in code also rewrites the header with
            // that date, so the header shows whichever of the three dates was set last.
            set { SetValue(DisplayDateStartProperty, value); FormatYearAndMonth(value); }
        }
        public DateTime DisplayDateEnd
        {
            get { return (DateTime)GetValue(DisplayDateEndProperty); }
            set { SetValue(DisplayDateEndProperty, value); FormatYearAndMonth(value); }
        }
        public string WaterMark
        {
            get { return (string)GetValue(WaterMarkProperty); }
            set { SetValue(WaterMarkProperty, value); }
        }

        

        public DatePickerControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the setter touches btnNextYear and
            // btnNextMonth, which exist only once the XAML is loaded.
            DisplayDate = DateTime.Today;
        }

        /// <summary>
        /// Each arrow steps DisplayDate through its setter, so the next-button checks and the
        /// pull-back to now apply to every click.
        /// </summary>
        private void PreYear_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddYears(-1);
        }

        private void PreMonth_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddMonths(-1);
        }

        private void NextMonth_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddMonths(1);
        }

        private void NextYear_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddYears(1);
        }

        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            Calendar calendar = sender as Calendar;
            if (calendar == null)
            {
                return;
            }
           
            // The handler is detached while DisplayDate changes, so a SelectedDatesChanged raised
            // by the calendar during that change does not re-enter this method; it is reattached
            // before the popup closes.
            calendar.SelectedDatesChanged -= new EventHandler<SelectionChangedEventArgs>(Calendar_SelectedDatesChanged);
            DisplayDate = SelectedDate;
            calendar.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(Calendar_SelectedDatesChanged);
            PopupCalender.IsOpen = false;
        }

        private void PopupCalender_Opened(object sender, EventArgs e)
        {
            DisplayDate = this.SelectedDate;
        }

        private void Calendar_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releases the mouse capture the calendar may keep after a click, so the next click
            // elsewhere goes straight to its target.
            System.Windows.Input.Mouse.Capture(null);
        }

        private void FormatYearAndMonth(DateTime dt)
        {
            try
            {
                // Chinese shows the year and month with the characters 年 and 月. The other
                // languages use the culture's abbreviated month name followed by the four-digit
                // year, with en-GB as the fallback.
                switch (SingleInstance<LanguageResources>.GetInstance().CurrentLanguage)
                {
                    case LanguageResources.LanguageTypeEnum.zh_CN:
                        YearAndMonth = string.Format("{0}年{1}月", dt.Year, dt.Month);
                        break;
                    case LanguageResources.LanguageTypeEnum.corean:
                        YearAndMonth = dt.ToString("MMM, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("ko-KR"));
                        break;
                    case LanguageResources.LanguageTypeEnum.traditional:
                        YearAndMonth = dt.ToString("MMM, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("zh-TW"));
                        break;
                    case LanguageResources.LanguageTypeEnum.en_Us:
                        YearAndMonth = dt.ToString("MMM, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                        break;
                    default:
                        YearAndMonth = dt.ToString("MMM, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                        break;
                }
            }
            catch (Exception e1)
            {
                // If a culture cannot be created or formatting fails, the header falls back to an
                // unpadded "year-month" text, so month 3 ends in "-3".
                SingleInstance<Logger>.GetInstance().log.Error(e1);
                YearAndMonth =string.Format("{0}-{1}", dt.Year, dt.Month);
            }
        }
    }
}
