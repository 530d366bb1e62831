using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Converts one coordinate according to <see cref="ShapeXYPoint"/>
    /// </summary>
    public class CoordinateConverter : TypeConverter
    {
        /// <summary>
        /// Type conversion if the destination type is a string
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        /// <summary>
        /// Type conversion if the source type is a string
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        /// <summary>
        /// Converts a coordinate pair as value-input, to a 'normalized' string 
        /// </summary>
        /// <param name="context">context information</param>
        /// <param name="culture">current found culture</param>
        /// <param name="value">raw inputvalue</param>
        /// <param name="destinationType">requested type of conversion</param>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null value shows as an empty cell instead of throwing.
            if (value == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            // Without a context, or for a non-array value, the result is an empty string. Example:
            // {1.5, 2} becomes "(1.5 | 2)" under the current thread culture.
            if (value is double[] && context != null)
            {
                sb.Append("(");
                for (var i = 0; i < (value as double[]).Length; i++)
                {
                    sb.Append((value as double[])[i]);
                    if (i + 1 < (value as double[]).Length)
                    {
                        sb.Append(" | ");
                    }
                }
                sb.Append(")");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts user-input to the required format of the property.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value is string && context != null)
            {
                // Brackets become spaces and are trimmed away, so "(1 | 2)" and "1|2" parse alike.
                var parts = (value as string).Replace('(', ' ').Replace(')', ' ').Split('|');
                var point = new double[parts.Length];
                for (var i = 0; i < parts.Count(); i++)
                {
                    parts[i] = parts[i].Trim();
                    // Parsing uses the current culture, so the decimal separator must match the
                    // one ConvertTo writes.
                    if (!double.TryParse(parts[i], out point[i]))
                    {
                        throw new FormatException(Properties.Resource.CoordinateConverter_ConvertFrom_Could_not_parse_this_string_to_a_coordinate_);
                    }
                }
                // Only pairs are accepted. "(1 | 2 | 3)" parses but is rejected here.
                if (point.Length != 2)
                {
                    throw new FormatException(Properties.Resource.CoordinateConverter_ConvertFrom_Could_not_parse_this_string_to_a_coordinate_);
                }
                return point;
            }
            else
            {

                throw new FormatException(Properties.Resource.CoordinateConverter_ConvertFrom_Could_not_parse_this_string_to_a_coordinate_);
            }

        }
    }
}
