/*
 * Converts a duration held as a long count of whole seconds to and from a
 * "days:hours:minutes:seconds" string for property editing. ConvertTo goes through
 * TimeSpan.FromSeconds and prints each field at least two digits wide. Days are taken from
 * TotalDays, so they are not capped. ConvertFrom splits the text on colons and adds the four
 * fields back up into seconds. Values that are not a long, and strings without exactly four
 * fields, go to the base TypeConverter.
 */
namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
#region Publics

    /// <summary>
    /// Format is d:h:m:s
    /// </summary>
    public class TimeSpanConverter6 : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is long)
            {
                long lValue = (long)value;

                // Example: 90061 seconds is 1 day, 1 hour, 1 minute and 1 second, printed as
                // "01:01:01:01".
                TimeSpan Ts = TimeSpan.FromSeconds(lValue);

                // Days come from the floor of TotalDays because Hours stops at 23; D2 only pads,
                // so 123 days print as "123".
                return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}",
                    (int)Math.Floor(Ts.TotalDays), Ts.Hours, Ts.Minutes, Ts.Seconds);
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
                // try to split the entered string into the four time fields
                string[] Ts = stringValue.Split(':');
                // A field that fails to parse adds nothing rather than failing, so "01:xx:00:05"
                // reads as one day and five seconds. Fields are added, not range-checked, so
                // "0:0:90:0" gives 5400 seconds.
                TimeSpan ret = new TimeSpan();

                // if the array does not contain four fields all is lost
                if (Ts.Length == 4)
                {
                    int out_value;
                    // parse days
                    if (int.TryParse(Ts[0], out out_value))
                    {
                        ret = ret.Add(new TimeSpan(out_value, 0, 0, 0, 0));
                    }

                    // parse hours
                    if (int.TryParse(Ts[1], out out_value))
                    {
                        ret = ret.Add(new TimeSpan(0, out_value, 0, 0, 0));
                    }

                    // parse minutes
                    if (int.TryParse(Ts[2], out out_value))
                    {
                        ret = ret.Add(new TimeSpan(0, 0, out_value, 0, 0));
                    }

                    // parse seconds
                    if (int.TryParse(Ts[3], out out_value))
                    {
                        ret = ret.Add(new TimeSpan(0, 0, 0, out_value, 0));
                    }

                    // The result is a long of seconds, the same unit ConvertTo expects, so a value
                    // that is shown and re-entered unchanged keeps its value.
                    return Convert.ToInt64(ret.TotalSeconds);
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

#endregion
}
