namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using TwinCAT.Measurement.Scope.API.Export;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// Shows a time held in 100 ns ticks (a long) as days, hours, minutes, seconds and fraction,
    /// and reads such a text back. Negative times keep their sign.
    /// </summary>
    public class TicksTimeSpanConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is long ticks)
            {
                string text = TimeNDateConversions.TimeToDHMSF(TimeSpan.FromTicks(Math.Abs(ticks)));
                return ticks < 0 ? "-" + text : text;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim();
                bool negative = text.StartsWith("-");
                if (TimeNDateConversions.TryParseTimespan(negative ? text.Substring(1) : text, out TimeSpan ts))
                {
                    return negative ? -ts.Ticks : ts.Ticks;
                }

                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is no time span.", text));
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The display width of a chart, in 100 ns ticks.
    /// </summary>
    public class TimeSpanConverter1 : TicksTimeSpanConverter
    {
    }

    /// <summary>
    /// The pre- and post-trigger times and the sub save length of a trigger group, in 100 ns ticks.
    /// </summary>
    public class TimeSpanConverter2 : TicksTimeSpanConverter
    {
    }

    /// <summary>
    /// The time offset of an acquisition, in 100 ns ticks.
    /// </summary>
    public class TimeSpanConverter3 : TicksTimeSpanConverter
    {
    }

    /// <summary>
    /// A sample time held in 100 ns ticks (a uint), shown in milliseconds.
    /// </summary>
    public class TimeSpanConverter4 : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is uint sampleTime)
            {
                return sampleTime.ToSampleTimeString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim();
                if (text.EndsWith("ms", StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Substring(0, text.Length - 2).Trim();
                }

                if (double.TryParse(text, NumberStyles.Float, culture ?? CultureInfo.CurrentCulture, out double ms) && ms >= 0)
                {
                    return (uint)Math.Round(ms * TimeSpan.TicksPerMillisecond);
                }

                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is no sample time in ms.", text));
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The time shift of a channel and the time offset of a trigger, in 100 ns ticks.
    /// </summary>
    public class TimeSpanConverter5 : TicksTimeSpanConverter
    {
    }
}
