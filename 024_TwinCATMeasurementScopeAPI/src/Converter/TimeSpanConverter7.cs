/*
 * Converts a duration held as a long count of TimeSpan ticks (100 ns each) to and from a string.
 * Both formatting and parsing are handed to TimeNDateConversions. Values that are not a long, and
 * inputs that are not strings, go to the base TypeConverter.
 */
namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// shows TimeSpan in d:h:m:s:f convention
    /// </summary>
    public class TimeSpanConverter7 : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is long)
            {
                // The long is read as ticks, unlike TimeSpanConverter6, which reads seconds.
                TimeSpan Ts = new TimeSpan((long)value);

                return TimeNDateConversions.TimeToDHMSF(Ts);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // try to cast input value into string
            string stringValue = value as string;
            if (stringValue != null)
            {
                TimeSpan ts = new TimeSpan(0);

                if (TimeNDateConversions.TryParseTimespan(stringValue, out ts))
                {
                    return ts.Ticks;
                }

                // Any string that TryParseTimespan rejects becomes zero ticks instead of raising
                // an error, so invalid entry resets the duration.
                return (long)0;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
