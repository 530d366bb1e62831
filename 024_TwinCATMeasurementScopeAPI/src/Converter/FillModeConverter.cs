/*
 * Maps GraphFillMode values to localized friendly names and back by position in the enum. It
 * offers, as the only choices, the modes that every chart in the context supports. When the
 * context has charts, None leads the list and the shared modes follow. With no charts, every enum
 * value is offered. Unknown input maps to None, and an unknown value maps to the first friendly
 * name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Provides a string converter for the machine-readable <see cref="GraphFillMode"/> items
    /// </summary>
    public class FillModeConverter : TypeConverter    {
        /// <summary>
        /// Every GraphFillMode value in Enum.GetValues order; this is the list offered when the
        /// context has no charts.
        /// </summary>
        private static readonly ReadOnlyCollection<GraphFillMode>
            ALL_FILLMODES = Enum.GetValues(typeof(GraphFillMode))
                .OfType<GraphFillMode>()
                .ToList().AsReadOnly();

        /// <summary>
        /// Entry i names the i-th value from Enum.GetValues, so the order and count of this array
        /// must follow the enum.
        /// </summary>
        private readonly string[] FriendlyNames = { Resource.FillModeConverter_FriendlyNames_None, Resource.FillModeConverter_FriendlyNames_Vertical_Zero, Resource.FillModeConverter_FriendlyNames_Horizontal_Zero, Resource.FillModeConverter_FriendlyNames_Center, Resource.FillModeConverter_FriendlyNames_Left, Resource.FillModeConverter_FriendlyNames_Right, Resource.FillModeConverter_FriendlyNames_Top, Resource.FillModeConverter_FriendlyNames_Bottom, Resource.FillModeConverter_FriendlyNames_Source };

        public FillModeConverter()
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        /// <summary>
        /// Exclusive: the grid only accepts entries from the list.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var ci = context.GetCharts().ToList();

            var standardValues = GetStandardValues(ci);

            return new StandardValuesCollection(standardValues);
        }

        private ReadOnlyCollection<GraphFillMode> GetStandardValues(List<Chart> charts)
        {
            if (charts.Count == 0)
                return ALL_FILLMODES;

            var standardValues = new List<GraphFillMode>() { GraphFillMode.None };

            var fillModesPerChart = charts.Select(x => x.GetSupportedFillModes());
            // Intersect keeps only the modes every chart supports. Example: charts supporting
            // {FromTop, FromBottom} and {FromBottom, FromHorizontalZero} give None, FromBottom. A
            // single chart's list is taken as is.
            standardValues.AddRange(fillModesPerChart.Aggregate(Enumerable.Intersect));

            return standardValues.AsReadOnly();
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is GraphFillMode valueasfm)
            {
                var i = 0;
                // Walks the enum in the same order as FriendlyNames to find the value's index.
                foreach (GraphFillMode val in Enum.GetValues(typeof(GraphFillMode)))
                {
                    if (valueasfm == val)
                    {
                        return FriendlyNames[i];
                    }
                    i++;
                }
            }
            // Values that are not a GraphFillMode get the first friendly name.
            return FriendlyNames[0];
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            if (value is string strValue && !string.IsNullOrEmpty(strValue))
            {
                var i = 0;
                foreach (GraphFillMode val in Enum.GetValues(typeof(GraphFillMode)))
                {
                    // Names match ignoring case. Empty, unknown or non-string input falls through
                    // to None.
                    if (string.Equals(strValue, FriendlyNames[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return val;
                    }
                    i++;
                }
            }
            return GraphFillMode.None;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
    }
}
