namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using TwinCAT.Measurement;
    using TwinCAT.Measurement.Scope;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Scope2.Tools;
    using ButtonsEnabled = TwinCAT.Scope2.Communications.ButtonsEnabled;

    /// <summary>
    /// Class TimeConverter.
    /// Implements the <see cref="IValueConverter" />
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class TimeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The source must be a boxed long holding a Windows file time, counted in
            // 100-nanosecond ticks since 1601. An int or a DateTime gives null.
            if (value is long)
            {
                long time = (long)value;

                string type = parameter as string;

                if(type != null)
                {
                    switch (type)
                    {                        
                        // The parameter string selects the format and must match one of these
                        // cases exactly, including case; any other parameter gives null.
                        case "DateHMSms":
                            {
                                return TimeNDateConversions.DateToDMYHMSF(time);
                            }
                        case "Date":
                            {
                                // FromFileTime converts to local time, so the date shown depends
                                // on the machine's time zone.
                                DateTime date = DateTime.FromFileTime(time);
                                return date.ToLongDateString();
                            }
                        case "HMSms":
                            {
                                return TimeNDateConversions.DateToHMSFmy(time);
                            }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public Object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strTime = value as string;

            if (strTime != null)
            {
                if (targetType == typeof(long))
                {
                    string type = parameter as string;

                    // Only the "DateHMSms" format can be parsed back; the date-only and time-only
                    // displays are one-way.
                    if (type != null && type.Equals("DateHMSms"))
                    {
                        DateTime date;
                        if (TimeNDateConversions.TryParseDate(strTime, out date))
                        {
                            // ToFileTime treats the parsed value as local time unless its Kind
                            // says otherwise, mirroring the local conversion used for display.
                            return date.ToFileTime();
                        }
                    }
                }
            }

            // An unparsable string or an unsupported parameter writes 0 to the source rather than
            // leaving the old value. This resets the bound time to the file-time epoch.
            return 0;
        }
    }

    /// <summary>
    /// Class TimePositionConverter.
    /// Implements the <see cref="IMultiValueConverter" />
    /// </summary>
    /// <seealso cref="IMultiValueConverter" />
    public class TimePositionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the specified values.
        /// </summary>
        /// <param name="values">The values, which to convert.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object.</returns>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly two bindings: values[0] is the start time and values[1] is the
            // current position, both file-time longs. Any other count, or a non-long such as
            // DependencyProperty.UnsetValue during loading, gives an empty string.
            if (values.Length == 2)
            {
                long startTime, posTime;

                object value = values[0];
                if (value is long)
                {
                    startTime = (long)value;

                    value = values[1];
                    if (value is long)
                    {
                        posTime = (long)value;
                        long diffTime = posTime - startTime;
                        // A position before the start is clamped to zero, so the offset never
                        // shows as negative.
                        if (diffTime < 0)
                        {
                            diffTime = 0;
                        }

                        // The difference is read as a UTC file time so it stays a pure duration
                        // with no time-zone shift. For example, 15,000,000 ticks is 1.5 s after
                        // 1601-01-01 00:00 and is shown as a 00:00:01.5 offset.
                        string offsetTime = TimeNDateConversions.DateToHMSFmy(DateTime.FromFileTimeUtc(diffTime));
                        return "Pos: " + offsetTime;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object[].</returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Class TimeStipVisibilityConverter.
    /// Implements the <see cref="IValueConverter" />
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class TimeStipVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps a TimesEnabled flag set to the visibility of one time field, which is named by
            // the converter parameter.
            if ((value is TimesEnabled) )
            {
                TimesEnabled time = (TimesEnabled)value;

                string param = parameter as string;

                if (param != null && targetType == typeof(System.Windows.Visibility))
                {
                    // NONE and ALL are checked before the parameter, so they hide or show every
                    // field regardless of which name is passed.
                    if(time == TimesEnabled.None)
                    {
                        return System.Windows.Visibility.Collapsed;
                    }


                    if(time == TimesEnabled.All)
                    {
                        return System.Windows.Visibility.Visible;
                    }


                    // Each name checks that its own flag bit is set. Names are case-sensitive, and
                    // an unknown name falls through to Visible.
                    if (param.Equals("Time"))
                    {
                        return ((time & TimesEnabled.AbsTimeLabel) == TimesEnabled.AbsTimeLabel) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("Date"))
                    {
                        return ((time & TimesEnabled.DateLabel) == TimesEnabled.DateLabel) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("EndTime"))
                    {
                        return ((time & TimesEnabled.EndTimeLabel) == TimesEnabled.EndTimeLabel) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("Position"))
                    {
                        return ((time & TimesEnabled.PositionLabel) == TimesEnabled.PositionLabel) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("StartTime"))
                    {
                        return ((time & TimesEnabled.StartTimeLabel) == TimesEnabled.StartTimeLabel) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("Splitter1"))
                    {
                        return ((time & TimesEnabled.Splitter1) == TimesEnabled.Splitter1) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("Splitter2"))
                    {
                        return ((time & TimesEnabled.Splitter2) == TimesEnabled.Splitter2) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("Splitter3"))
                    {
                        return ((time & TimesEnabled.Splitter3) == TimesEnabled.Splitter3) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else if (param.Equals("Splitter4"))
                    {
                        return ((time & TimesEnabled.Splitter4) == TimesEnabled.Splitter4) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                }
            }

            // Any input that cannot be evaluated leaves the element visible rather than hiding it.
            return System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object.</returns>
        public Object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }
    }

    /// <summary>
    /// Class ToolStripConverter.
    /// Implements the <see cref="IValueConverter" />
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class ToolStripConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ButtonsEnabled)
            {
                ButtonsEnabled buttons = (ButtonsEnabled)value;

                string param = parameter as string;

                if (param != null)
                {
                    // A double target, typically Opacity, dims disabled buttons to 0.4 instead of
                    // hiding them. NONE and ALL get no shortcut here; each bit is tested directly.
                    if (targetType == typeof(double))
                    {
                        double lowAlpha  = 0.4;
                        double fullAlpha = 1.0;

                        if (param.Equals("Start"))
                        {
                            return ((buttons & ButtonsEnabled.RunButton) == ButtonsEnabled.RunButton) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("Pause"))
                        {
                            return ((buttons & ButtonsEnabled.PauseButton) == ButtonsEnabled.PauseButton) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("BigBack"))
                        {
                            return ((buttons & ButtonsEnabled.ScrollBackBig) == ButtonsEnabled.ScrollBackBig) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("Back"))
                        {
                            return ((buttons & ButtonsEnabled.ScrollBackSmall) == ButtonsEnabled.ScrollBackSmall) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("Next"))
                        {
                            return ((buttons & ButtonsEnabled.ScrollForwardSmall) == ButtonsEnabled.ScrollForwardSmall) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("BigNext"))
                        {
                            return ((buttons & ButtonsEnabled.ScrollForwardBig) == ButtonsEnabled.ScrollForwardBig) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("Position"))
                        {
                            return ((buttons & ButtonsEnabled.PositionTextBox) == ButtonsEnabled.PositionTextBox) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("Timeline"))
                        {
                            return ((buttons & ButtonsEnabled.TimelineButton) == ButtonsEnabled.TimelineButton) ? fullAlpha : lowAlpha;
                        }
                        else if (param.Equals("CopyClipboard"))
                        {
                            return ((buttons & ButtonsEnabled.CopyToClipboard) == ButtonsEnabled.CopyToClipboard) ? fullAlpha : lowAlpha;
                        }
                    }
                    else if (targetType == typeof(bool) || targetType == typeof(object))
                    {
                        // NONE and ALL short-circuit the bool result before the name is looked at,
                        // so even an unknown name gives false or true in those cases.
                        if (buttons == ButtonsEnabled.None)
                        {
                            return false;
                        }


                        if (buttons == ButtonsEnabled.All)
                        {
                            return true;
                        }


                        if (param.Equals("Start"))
                        {
                            return (buttons & ButtonsEnabled.RunButton) == ButtonsEnabled.RunButton;
                        }
                        else if (param.Equals("Pause"))
                        {
                            return (buttons & ButtonsEnabled.PauseButton) == ButtonsEnabled.PauseButton;
                        }
                        else if (param.Equals("BigBack"))
                        {
                            return (buttons & ButtonsEnabled.ScrollBackBig) == ButtonsEnabled.ScrollBackBig;
                        }
                        else if (param.Equals("Back"))
                        {
                            return (buttons & ButtonsEnabled.ScrollBackSmall) == ButtonsEnabled.ScrollBackSmall;
                        }
                        else if (param.Equals("Next"))
                        {
                            return (buttons & ButtonsEnabled.ScrollForwardSmall) == ButtonsEnabled.ScrollForwardSmall;
                        }
                        else if (param.Equals("BigNext"))
                        {
                            return (buttons & ButtonsEnabled.ScrollForwardBig) == ButtonsEnabled.ScrollForwardBig;
                        }
                        else if (param.Equals("Position"))
                        {
                            return (buttons & ButtonsEnabled.PositionTextBox) == ButtonsEnabled.PositionTextBox;
                        }
                        else if (param.Equals("Timeline"))
                        {
                            return ((buttons & ButtonsEnabled.TimelineButton) == ButtonsEnabled.TimelineButton);
                        }
                        else if (param.Equals("CopyClipboard"))
                        {
                            return ((buttons & ButtonsEnabled.CopyToClipboard) == ButtonsEnabled.CopyToClipboard);
                        }
                    }
                }
            }

            // An unknown name, a null parameter or an unsupported target type returns null, which
            // WPF treats as the target's null value and not as false.
            return null;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object.</returns>
        public Object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always reports true, whatever the value, so a two-way binding does not change the
            // button flags.
            return true;
        }
    }
}
