/*
 * Converts marker bandwidth values, showing them in seconds while storing them as long TimeSpan
 * ticks when the marker sits on a time axis. CalcSeconds makes that choice from the first marker
 * in the context and the time axes of its parent axis group. Otherwise ConvertTo defers to the
 * base converter and ConvertFrom returns a plain double.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    internal class BandwidthTimeConverter : TypeConverter
    {
        /// <summary>
        /// Handles a single Marker, node properties wrapping a Marker, or an object array of either
        /// (multi-selection). Anything else yields an empty array.
        /// </summary>
        Model.Marker[] GetMarker(ITypeDescriptorContext context)
        {
            if (context.Instance is Model.Marker)
            {
                return new Model.Marker[] { context.Instance as Model.Marker };
            }
            else if (context.Instance is IBaseNodeProperties props)
            {
                Model.Marker p = props.Node.Element as Model.Marker;
                if (p != null)
                {
                    return new Model.Marker[] { p };
                }
            }
            else if (context.Instance is object[] modArr)
            {
                List<Model.Marker> res = new List<Model.Marker>();

                foreach (object obj in modArr)
                {
                    if (obj is Model.Marker temp)
                    {
                        res.Add(temp);
                    }
                    else if (obj is IBaseNodeProperties props2)
                    {
                        Model.Marker temp2 = props2.Node.Element as Model.Marker;
                        if (temp2 != null)
                        {
                            res.Add(temp2);
                        }
                    }
                }

                return res.ToArray();
            }
            return new Model.Marker[0];
        }

        /// <summary>
        /// Searches axis groups directly under charts, through their marker containers. Returns
        /// null when the marker is not found.
        /// </summary>
        Model.AxisGroup GetParentAxisGroup(Model.Marker marker, Model.ScopeProjectBase scopeProject)
        {
            foreach (Model.AxisGroup axisGroup in scopeProject.SubMember.OfType<Model.Chart>().SelectMany(x => x.SubMember.OfType<Model.AxisGroup>()))
            {
                if (axisGroup.SubMember.OfType<Model.MarkerContainer>().SelectMany(x => x.SubMember.OfType<Model.Marker>()).Contains(marker))
                {
                    return axisGroup;
                }
            }
            return null;
        }

        bool CalcSeconds(ITypeDescriptorContext context)
        {
            Model.Marker[] Marker = GetMarker(context);
            // With several markers selected, only the first decides the unit.
            if (Marker.Length > 0)
            {
                Model.Marker firstMarker = Marker[0];
                // First need to get the parents chart to check its BandwidthTime Mode
                Model.AxisGroup axisGroup = GetParentAxisGroup(firstMarker, ProjectTable.Instance[firstMarker.Namespace]);

                //Return if BandwidthMode is Time
                if (firstMarker.AttachToAxis)
                {
                    Model.TimeAxis tempAxis = null;
                    // A vertical marker needs an X time axis and a horizontal one a Y time axis.
                    // Other orientations leave tempAxis null, giving false.
                    switch (firstMarker.Orientation)
                    {
                        case CursorAlignment.Vertical:
                            tempAxis = axisGroup.SubMember.OfType<Model.TimeAxis>().Where(x => x.Orientation == AxisOrientation.X).FirstOrDefault();
                            break;
                        case CursorAlignment.Horizontal:
                            tempAxis = axisGroup.SubMember.OfType<Model.TimeAxis>().Where(x => x.Orientation == AxisOrientation.Y).FirstOrDefault();
                            break;
                        default:
                            break;
                    }
                    return tempAxis != null;
                }
            }
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
                return null;

            if (context == null)
                return null;

            // convert to second
            if (CalcSeconds(context) && long.TryParse(value.ToString(), out long val))
            {
                // Ticks are 100 ns, so 15000000 becomes "1.5".
                TimeSpan span = new TimeSpan(val);
                return span.TotalSeconds.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string str)
            {
                // Parsing uses the current culture.
                if (double.TryParse(str, out double temp))
                {
                    if (CalcSeconds(context))
                    {
                        // Seconds are multiplied into ticks, so "1.5" becomes 15000000L, and the
                        // cast drops fractions of a tick.
                        return (long)(temp * 10000000);
                    }
                    else
                    {
                        // Without a time axis the value stays a double, not a long.
                        return temp;
                    }
                }
                // Unparsable text becomes 0 rather than an error.
                return 0L;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
