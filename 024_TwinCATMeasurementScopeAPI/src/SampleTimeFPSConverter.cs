/*
 * Shows a uint sample time as frames per second and parses typed frames per second back into a
 * sample time. Both directions divide 10000000.0 by the other value, and only string is accepted
 * as source and destination type.
 */
using System.ComponentModel;
using System.Globalization;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts the sample time to FPS vice versa.
    /// </summary>
    public class SampleTimeFPSConverter : TypeConverter
    {
        /// <inheritdoc />
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return typeof(string) == destinationType;
        }
        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (value is uint)
            {
                uint sampleTime = (uint)value;
                // For example, 100000 gives 100.0, shown as "100", and 0 gives positive infinity.
                // ToString uses the current culture, not the culture argument.
                return (10000000.0 / sampleTime).ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return typeof(string) == sourceType;
        }
        /// <inheritdoc />
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string from = value as string;
            double fps;
            if (from != null && double.TryParse(from, out fps))
            {
                // The cast truncates, so "30" gives 333333.33... and is stored as 333333.
                return (uint)(10000000.0 / fps);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
