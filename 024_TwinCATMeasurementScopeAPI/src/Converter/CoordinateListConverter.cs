/*
 * Turns a list of 2-D points into text of the form "(x | y); (x | y)" and parses such text back
 * into a PointsCollection of ShapeXYPoint. Semicolons separate points and vertical bars separate
 * components; parentheses only decorate and are blanked before parsing. Parsing first checks that
 * every point has as many components as the first one, then requires that number to be exactly
 * two.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using static TwinCAT.Measurement.Scope.API.Properties.Resource;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Provides an list of coordinates of the observed property
    /// </summary>
    public class CoordinateListConverter : TypeConverter
    {
        /// <summary>
        /// Type-Conversion if the destination type is a string
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        /// <summary>
        /// Type-Conversion if the source-type is a string
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        /// <summary>
        /// Conversio of a collection of coordinate-pairs to a single string
        /// </summary>
        /// <param name="context">context information</param>
        /// <param name="culture">current culture</param>
        /// <param name="value">current value</param>
        /// <param name="destinationType">type of conversion</param>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            // Raw double arrays are written only when a context is present; without one this
            // branch is skipped and the result is empty. Example: [[1, 2], [3, 4]] gives "(1 | 2);
            // (3 | 4)", with numbers formatted in the current culture.
            if (value is List<double[]> && context != null)
            {
                for (var i = 0; i < (value as List<double[]>).Count; i++)
                {
                    sb.Append("(");
                    for (var j = 0; j < (value as List<double[]>)[i].Length; j++)
                    {
                        sb.Append((value as List<double[]>).ElementAt(i)[j]);
                        if (j + 1 < (value as List<double[]>)[i].Length)
                        {
                            sb.Append(" | ");
                        }
                    }
                    sb.Append(")");
                    if (i + 1 < (value as List<double[]>).Count)
                    {
                        sb.Append("; ");
                    }
                }
            }
            else if (value is ObservableCollection<ShapeXYPoint> scopePoints)
            {
                bool first = true;
                foreach (ShapeXYPoint point in scopePoints)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append("; ");
                    }
                    sb.Append(point.ToString());
                }
            }
            // Any other value type yields an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Conversion of a single string into the required format of an observed property
        /// </summary>
        /// <param name="context">context information</param>
        /// <param name="culture">current culture</param>
        /// <param name="value">inputted value</param>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value is string && context != null)
            {
                var pointList = new List<double[]>();
                var parts = (value as string).Split(';');
                // Holds the component count of the first point; zero means no part has been read
                // yet.
                int dimensionLength = 0;
                foreach (var item in parts)
                {
                    // The first part only sets the expected count, and each later part must have
                    // the same number of bars. Example: "(1 | 2); (3)" gives 2 and then 1, and
                    // throws.
                    if (dimensionLength == 0)
                    {
                        dimensionLength = item.Count(x => x == '|') + 1;
                        continue;
                    }
                    else if (dimensionLength != item.Count(x => x == '|') + 1)
                    {
                        throw new FormatException(CoordinateListConverter_ConvertFrom_Could_not_parse_this_string_to_points_);
                    }
                }
                for (var i = 0; i < parts.Count(); i++)
                {
                    //Daten für jeden Punkt aufteilen
                    parts[i] = parts[i].Replace('(', ' ');
                    parts[i] = parts[i].Replace(')', ' ');
                    String[] trippleParts = parts[i].Split('|');
                    var point = new double[dimensionLength];
                    for (var j = 0; j < trippleParts.Count(); j++)
                    {
                        trippleParts[j] = trippleParts[j].Trim();
                        // The parse result is not checked, so a component that does not parse is
                        // stored as 0; "(a | 2)" becomes [0, 2].
                        double.TryParse(trippleParts[j], out (point[j]));
                    }
                    // Applied after the consistency check. An empty input gives one part with one
                    // component and throws here.
                    if (point.Length != 2)
                    {
                        throw new FormatException(CoordinateListConverter_ConvertFrom_Could_not_parse_this_string_to_points_);
                    }
                    pointList.Add(point);
                }
                // Each two-element array becomes a ShapeXYPoint, and the result is a
                // PointsCollection rather than the raw List<double[]>.
                return new PointsCollection(pointList.Select(x => new ShapeXYPoint(x)));
            }
            else
            {
                // Non-string input, or a call without a context, is rejected with the same format
                // error.
                throw new FormatException(CoordinateListConverter_ConvertFrom_Could_not_parse_this_string_to_points_);
            }
        }
    }
}
