using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Shows a timestamp; a click opens a TimestampSelectionUC through ShowTimestampSelection, and
    /// the date chosen there is taken over when it closes.
    /// </summary>
    public class TimestampTextBoxUC : TextBox
    {
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(nameof(SelectedDate),
            typeof(DateTime), typeof(TimestampTextBoxUC),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TimestampTextBoxUC)d).Text = ((DateTime)e.NewValue).ToString("yyyy-MM-dd HH:mm:ss.fff")));

        public static readonly DependencyProperty ValidTimeRangeProperty = DependencyProperty.Register(nameof(ValidTimeRange),
            typeof(TimeRange), typeof(TimestampTextBoxUC), new PropertyMetadata(null));

        /// <summary>
        /// Raised with the selection control to show; the history view shows it over its records.
        /// </summary>
        public static event TimestampSelectionEventHandler ShowTimestampSelection;

        public TimestampTextBoxUC()
        {
            IsReadOnly = true;
        }

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public TimeRange ValidTimeRange
        {
            get { return (TimeRange)GetValue(ValidTimeRangeProperty); }
            set { SetValue(ValidTimeRangeProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            var selection = new TimestampSelectionUC { ValidTimeRange = ValidTimeRange, SelectedDate = SelectedDate };
            selection.Closing += (s, a) => SelectedDate = selection.SelectedDate;
            ShowTimestampSelection?.Invoke(selection);
        }
    }
}
