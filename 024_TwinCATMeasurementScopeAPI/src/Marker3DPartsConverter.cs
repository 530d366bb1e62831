/*
 * Builds a readable label for a Marker3DParts flag combination by joining localized part names
 * with " | ". ConvertTo collapses each fully set group into one group name and otherwise lists the
 * individual parts. Every name passes through AppendString, which adds the separator only after
 * the first entry. Values of any other type go to StringConverter's default handling.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts a <see cref="Marker3DParts"/> to a string.
    /// </summary>
    public class Marker3DPartsConverter : StringConverter
    {
        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // For Marker3DParts input, destinationType is not consulted and a string is always
            // returned.
            if (value is Marker3DParts)
            {
                Marker3DParts styles = (Marker3DParts)value;
                // Zero means no part is shown and gets the invisible label shared with
                // MarkerTypeConverter.
                if (styles == 0)
                {
                    return Properties.Resource.MarkerTypeConverter_ConvertTo_Invisible;
                }
                var stringBuilder = new StringBuilder();
                // When every bit of All is set, only the full label is written and the group
                // checks are skipped.
                if ((styles & Marker3DParts.All) == Marker3DParts.All)
                {
                    this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_ShowFull);
                }
                else
                {
                    // Line group: AllLines yields one group label; otherwise each line part is
                    // named. For example, ShowLineOn2DChart | HighlightDataPoint gives the
                    // line-on-grid text, then " | ", then the data-point text.
                    if ((styles & Marker3DParts.AllLines) == Marker3DParts.AllLines)
                    {
                        this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_AllLines);
                    }
                    else
                    {
                        if ((styles & Marker3DParts.ShowLineOn2DChart) == Marker3DParts.ShowLineOn2DChart)
                        {
                            this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_LineOnGrid);
                        }
                        if ((styles & Marker3DParts.ShowLineTo2DChart) == Marker3DParts.ShowLineTo2DChart)
                        {
                            this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_LineToGrid);
                        }
                    }

                    // The point group is handled the same way, with AllPoints replacing the
                    // individual point names.
                    if ((styles & Marker3DParts.AllPoints) == Marker3DParts.AllPoints)
                    {
                        this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_AllPoints);
                    }
                    else
                    {
                        if ((styles & Marker3DParts.HighlightDataPoint) == Marker3DParts.HighlightDataPoint)
                        {
                            this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_DataPoint);
                        }
                        if ((styles & Marker3DParts.HighlightPointOn2DChart) == Marker3DParts.HighlightPointOn2DChart)
                        {
                            this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_PointOnGrid);
                        }
                    }

                    // The point-on-axis name is added only when neither the line group nor the
                    // point group is complete, so it comes after any individual parts.
                    if ((styles & Marker3DParts.AllLines) != Marker3DParts.AllLines &&
                        (styles & Marker3DParts.AllPoints) != Marker3DParts.AllPoints &&
                        (styles & Marker3DParts.HighlightPointOnAxis) == Marker3DParts.HighlightPointOnAxis)
                    {
                        this.AppendString(stringBuilder, Properties.Resource.Marker3DStyle_PointOnAxis);
                    }
                }
                // A non-zero value with none of the tested bits set yields an empty string.
                return stringBuilder.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// HelperMethod to Make Extend mulitple strings with '|'
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="value"></param>
        private void AppendString(StringBuilder stringBuilder, string value)
        {
            // The separator goes between entries only, never before the first.
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append(" | ");
            }
            stringBuilder.Append(value);
        }
    }
}
