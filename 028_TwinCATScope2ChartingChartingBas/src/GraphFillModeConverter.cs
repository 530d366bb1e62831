/*
 * A property-grid converter that shows GraphFillMode values under readable names and limits the
 * drop-down to one of two fixed subsets. The subset depends on whether the edited object's text
 * contains "XYChannelNodeProperties". Text and enum are paired by position: the i-th value from
 * Enum.GetValues matches FriendlyNames[i]. Enum.GetValues returns values sorted by their
 * underlying value, so the name order must follow that numeric order.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Converter for graph fill mode.
    /// Converts GraphFillMode back and forth between string and GraphFillMode.
    /// </summary>
    public class GraphFillModeConverter : EnumConverter
    {
        #region FriendlyNames

        /// <summary>
        /// This array needs one entry per GraphFillMode value, in ascending numeric order. Too few
        /// entries makes ConvertTo or ConvertFrom throw IndexOutOfRangeException; a wrong order
        /// returns or accepts the wrong name.
        /// </summary>
        private string[] FriendlyNames = new string[]{
            "None",
            "Vertical Zero",
            "Horizontal Zero",
            "Center",
            "Left",
            "Right",
            "Top",
            "Bottom",
            "Source",
            "First"
            };

        #endregion

        #region ctor

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public GraphFillModeConverter()
            : base(typeof(GraphFillMode))
        {
            // The subset offered when the edited instance is XY channel properties.
            svc = new StandardValuesCollection(
                new GraphFillMode[] { GraphFillMode.None, 
                    GraphFillMode.FromCenter,
                    GraphFillMode.FromSource});
            // The subset offered for every other edited instance.
            svc2 = new StandardValuesCollection(
                new GraphFillMode[] { GraphFillMode.None, 
                    GraphFillMode.FromHorizontalZero,
                    GraphFillMode.FromBottom,
                    GraphFillMode.FromTop});
        }

        #endregion

        #region public methods

        /// <summary>
        /// Overrided GetStandardValuesSupported method.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Overrided GetStandardValuesExclusive method.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the grid offers only the listed values, with no free-text entry.
            return true;
        }

        /// <summary>
        /// Overrided GetStandardValues method.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // This matches on the instance's ToString text. A null context or instance throws
            // NullReferenceException.
            if (context.Instance.ToString().Contains("XYChannelNodeProperties")) return (svc);
            return (svc2);
        }

        /// <summary>
        /// Overrided ConvertTo method.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // destinationType is ignored, so the result is always a friendly name string.
            if (value is TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode)
            {
                int i = 0;
                foreach (GraphFillMode x in Enum.GetValues(typeof(TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode)))
                {
                    if (((TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode)value) == x)
                    {
                        return FriendlyNames[i];
                    }
                    i++;
                }
            }
            // Anything that is not a GraphFillMode, or an unmatched value, displays as the first
            // name.
            return FriendlyNames[0];
        }

        /// <summary>
        /// Overrided ConvertFrom method.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The match is exact and case-sensitive. Null, empty, non-string or unknown text all
            // become GraphFillMode.None.
            if ((value is string) && (!string.IsNullOrEmpty((string)value)))
            {
                string str = (string)value;
                int i = 0;
                foreach (GraphFillMode x in Enum.GetValues(typeof(TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode)))
                {
                    if (str == FriendlyNames[i])
                    {
                        return x;
                    }
                    i++;
                }
            }
            return GraphFillMode.None;
        }

        /// <summary>
        /// Overrided CanConvertFrom method.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings can be converted into a fill mode.
            if (sourceType == typeof(string))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overrided CanConvertTo method.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if ((destinationType == typeof(TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode)) ||
                (destinationType == typeof(string)))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region private fields

        private StandardValuesCollection svc;
        private StandardValuesCollection svc2;

        #endregion
    }
}
