/*
 * Lets the user pick a timestamp as a calendar day plus separate hour, minute, second and
 * millisecond values, optionally kept inside a valid range. SelectedDate, a two-way dependency
 * property, is the central value: when it changes, its callback copies its time parts into Hours,
 * Minutes, Seconds and Milliseconds and its value into SelectedDateCalendar. Changing one time
 * part shifts SelectedDate by the difference, while setting the calendar day recombines day and
 * time parts and clamps the result to the range ends when it falls outside. ValidTimeRange limits
 * the calendar's display span and blacks out days beyond it once the calendar is loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Interaction logic for TimestampSelectionUC.xaml
    /// </summary>
    public partial class TimestampSelectionUC : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The default DateTime.Now is evaluated once, when the property is registered, so every
        /// instance without a bound value starts at that same moment; bindings are two-way unless a
        /// binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate",
                                                           typeof(DateTime), typeof(TimestampSelectionUC),
                                                           new FrameworkPropertyMetadata(DateTime.Now,
                                                               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                               SelectedDateChanged));
        public DateTime SelectedDate
        {
            get => (DateTime)GetValue(SelectedDateProperty);
            // Only code that assigns through this wrapper runs OnSelectedDateChanged; bindings and
            // SetValue calls bypass it and reach only SelectedDateChanged, which WPF calls only
            // when the value actually differs.
            set
            {
                var oldValue = SelectedDate;
                SetValue(SelectedDateProperty, value);
                OnSelectedDateChanged(oldValue);
            }
        }

        private static void SelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimestampSelectionUC)d).OnSelectedDateChangedExternal();
        }

        /// <summary>
        /// Each time part is set while SelectedDate already holds the new value, so the shift it
        /// triggers is zero. SelectedDateCalendar is set last, which recombines and, if needed,
        /// clamps.
        /// </summary>
        private void OnSelectedDateChangedExternal()
        {
            this.Hours = this.SelectedDate.Hour;
            this.Minutes = this.SelectedDate.Minute;
            this.Seconds = this.SelectedDate.Second;
            this.Milliseconds = this.SelectedDate.Millisecond;
            this.SelectedDateCalendar = this.SelectedDate;
        }

        private void OnSelectedDateChanged(DateTime oldValue)
        {
            CheckEqualDay(SelectedDate, SelectedDateCalendar);
        }


        /// <summary>
        /// The default null means no limit: DateIsValid accepts every date and SetCalendarRange
        /// does nothing.
        /// </summary>
        public static readonly DependencyProperty ValidTimeRangeProperty =
            DependencyProperty.Register(nameof(ValidTimeRange), typeof(TimeRange), typeof(TimestampSelectionUC), new PropertyMetadata(null, ValidTimeRangeChanged));
        public TimeRange ValidTimeRange
        {
            get => (TimeRange)GetValue(ValidTimeRangeProperty);
            set
            {
                SetValue(ValidTimeRangeProperty, value);
                OnValidTimeRangeChanged();
            }
        }

        private static void ValidTimeRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimestampSelectionUC)d).OnValidTimeRangeChanged();
        }

        private void OnValidTimeRangeChanged()
        {
            this.SetCalendarRange();
        }

        /// <summary>
        /// Plain property without change notification; every assignment, even of an equal value,
        /// recombines the day with the current time parts.
        /// </summary>
        public DateTime SelectedDateCalendar
        {
            get => _selectedDateCalendar;
            set
            {
                _selectedDateCalendar = value;
                OnSelectedDateCalendarChanged();
            }
        }

        /// <summary>
        /// Builds a timestamp from the calendar day and the time parts, e.g. Hours 8 and Minutes 15
        /// give 08:15:00.000 on that day, with Kind Unspecified. In range it becomes SelectedDate.
        /// Otherwise it is clamped with SetValue directly, so the change callback copies the
        /// clamped time parts back and sets SelectedDateCalendar again, which now recombines to the
        /// clamped value and ends the cycle.
        /// </summary>
        private void OnSelectedDateCalendarChanged()
        {
            var selectedDate = this.SelectedDateCalendar;
            var completeTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, this.Hours, this.Minutes, this.Seconds, this.Milliseconds, DateTimeKind.Unspecified);
            if (DateIsValid(completeTime))
            {
                this.SelectedDate =  completeTime;
            }
            else
            {
                // Reaching here implies ValidTimeRange is not null, since DateIsValid returns true
                // for null, and exactly one of the two branches applies.
                if(completeTime < this.ValidTimeRange.StartTime)
                {
                    this.SetValue(TimestampSelectionUC.SelectedDateProperty,  this.ValidTimeRange.StartTime);
                }
                else if(completeTime > this.ValidTimeRange.EndTime)
                {
                    this.SetValue(TimestampSelectionUC.SelectedDateProperty, this.ValidTimeRange.EndTime);
                }
            }
        }

        /// <summary>
        /// After any change of SelectedDate, the four int fields hold its hour, minute, second and
        /// millisecond.
        /// </summary>
        private DateTime _selectedDateCalendar;
        private int _hours;
        private int _minutes;
        private int _seconds;
        private int _milliseconds;

        public int Hours
        {
            get => _hours;
            set
            {
                // The equality check ends the loop when shifting SelectedDate feeds the same hour
                // back through the change callback.
                if (_hours != value)
                {
                    // Stored before OnHoursChanged so the shift is computed from the new value.
                    _hours = value;
                    this.OnHoursChanged();
                    this.RaisePropertyChanged(nameof(this.Hours));
                }
            }
        }

        /// <summary>
        /// Moves SelectedDate by the hour difference, which replaces only the hour: at 10:30, Hours
        /// 7 subtracts 3 hours, giving 07:30. A value outside 0–23 carries over; 25 at 10:30 adds
        /// 15 hours to reach 01:30 the next day, after which the callback sets Hours to 1.
        /// </summary>
        private void OnHoursChanged()
        {
            if (this.Hours >= this.SelectedDate.Hour)
            {
                this.SelectedDate = this.SelectedDate + new TimeSpan(this.Hours - this.SelectedDate.Hour, 0, 0);
            }
            else
            {
                this.SelectedDate = this.SelectedDate - new TimeSpan(this.SelectedDate.Hour - this.Hours, 0, 0);
            }
        }

        public int Minutes
        {
            get => _minutes;
            set
            {
                if (_minutes != value)
                {
                    _minutes = value;
                    this.OnMinutesChanged();
                    this.RaisePropertyChanged(nameof(this.Minutes));
                }
            }
        }

        /// <summary>
        /// Same scheme for minutes: 45 at minute 50 subtracts 5 minutes.
        /// </summary>
        private void OnMinutesChanged()
        {
            if (this.Minutes >= this.SelectedDate.Minute)
            {
                this.SelectedDate = this.SelectedDate + new TimeSpan(0, this.Minutes - this.SelectedDate.Minute, 0);
            }
            else
            {
                this.SelectedDate = this.SelectedDate - new TimeSpan(0, this.SelectedDate.Minute - this.Minutes, 0);
            }
        }

        public int Seconds
        {
            get => _seconds;
            set
            {
                if (_seconds != value)
                {
                    _seconds = value;
                    this.OnSecondsChanged();
                    this.RaisePropertyChanged(nameof(this.Seconds));
                }
            }
        }

        /// <summary>
        /// Same scheme for seconds; values past 59 carry into minutes.
        /// </summary>
        private void OnSecondsChanged()
        {
            if (this.Seconds >= this.SelectedDate.Second)
            {
                this.SelectedDate = this.SelectedDate + new TimeSpan(0, 0, this.Seconds - this.SelectedDate.Second);
            }
            else
            {
                this.SelectedDate = this.SelectedDate - new TimeSpan(0, 0, this.SelectedDate.Second - this.Seconds);
            }
        }

        public int Milliseconds
        {
            get => _milliseconds;
            set
            {
                if (_milliseconds != value)
                {
                    _milliseconds = value;
                    this.OnMillisecondsChanged();
                    this.RaisePropertyChanged(nameof(this.Milliseconds));
                }
            }
        }

        /// <summary>
        /// The five-argument TimeSpan constructor puts the difference in its milliseconds slot.
        /// </summary>
        private void OnMillisecondsChanged()
        {
            if (this.Milliseconds >= this.SelectedDate.Millisecond)
            {
                this.SelectedDate = this.SelectedDate + new TimeSpan(0, 0, 0, 0, this.Milliseconds - this.SelectedDate.Millisecond);
            }
            else
            {
                this.SelectedDate = this.SelectedDate - new TimeSpan(0, 0, 0, 0, this.SelectedDate.Millisecond - this.Milliseconds);
            }
        }

        public event EventHandler Closing;

        public TimestampSelectionUC()
        {
            // Must run before the next line, which uses calendar.
            CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.TargetBrowser.Control", "Controls/RecordWindow/TimestampSelectionUC");
            calendar.Loaded += Calendar_Loaded;
            // Bindings in the markup resolve against this control's own properties.
            DataContext = this;

        }

        public Brush BackgroundColor { get; set; }


        /// <summary>
        /// Only the four time parts raise notifications here; SelectedDateCalendar and
        /// BackgroundColor do not.
        /// </summary>
        protected internal virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only raises Closing; hiding or removing the control is left to the handlers.
        /// </summary>
        public void Close()
        {
            this.Closing?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Both ends are inclusive.
        /// </summary>
        private bool DateIsValid(DateTime date)
        {
            if (ValidTimeRange == null)
            {
                return true;
            }

            return date >= ValidTimeRange.StartTime && date <= ValidTimeRange.EndTime;
        }

        /// <summary>
        /// Does nothing until the calendar is loaded, so Calendar_Loaded calls it again. Display
        /// runs from January 1 two years before the start year to January 1 two years after the end
        /// year. Blackouts run from 31 days before display start to one day before StartTime, and
        /// from one day after EndTime to 31 days past display end.
        /// </summary>
        private void SetCalendarRange()
        {
            if (this.calendar.IsLoaded && this.ValidTimeRange != null)
            {
                this.calendar.DisplayDateStart = new DateTime(ValidTimeRange.StartTime.Year - 2, 1, 1); ;
                this.calendar.DisplayDateEnd = new DateTime(ValidTimeRange.EndTime.Year + 2, 1, 1); ;
                var startOfValidRangge = this.ValidTimeRange.StartTime - new TimeSpan(1, 0, 0, 0);
                var endOfValidRangge = this.ValidTimeRange.EndTime + new TimeSpan(1, 0, 0, 0);

                // Clearing first keeps repeated calls, which come from both the ValidTimeRange
                // setter and its callback, from stacking old ranges.
                this.calendar.BlackoutDates.Clear();
                this.calendar.BlackoutDates.Add(new CalendarDateRange(this.calendar.DisplayDateStart.Value - new TimeSpan(31, 0, 0, 0), startOfValidRangge));
                this.calendar.BlackoutDates.Add(new CalendarDateRange(endOfValidRangge, this.calendar.DisplayDateEnd.Value + new TimeSpan(31, 0, 0, 0)));
            }
        }

        /// <summary>
        /// Compares the calendar day only, ignoring time of day and Kind.
        /// </summary>
        private bool CheckEqualDay(DateTime dt1, DateTime dt2)
        {
            return dt1.Year == dt2.Year && dt1.Month == dt2.Month && dt1.Day == dt2.Day;
        }

        /// <summary>
        /// Applies any range that was set before the calendar loaded, when SetCalendarRange skipped
        /// it.
        /// </summary>
        private void Calendar_Loaded(object sender, RoutedEventArgs e)
        {
            SetCalendarRange();
        }
    }
}
