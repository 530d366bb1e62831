/*
 * Snaps and checks index-marker positions against the sample grid of the related channels. A
 * channel either has an attached position style with one fixed position, or has acquisition
 * interpreters whose first IndexScaling maps array index i to offset + i * scale factor.
 * GetNearestPosition picks the grid point or fixed position closest to a requested value.
 * ValidateIndexMarkerPosition accepts or cancels a proposed value with IsScaledIndex and exact
 * comparisons, then falls back to GetNearestPosition of the marker's set value. GetMarkerValue
 * goes the other way, turning a marker position into an array index to read a sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model
{
    internal static class IndexMarkerPosHelper
    {
        internal static double GetNearestPosition(double position, IEnumerable<Channel> channels)
        {
            // Both start at long.MaxValue, meaning no candidate yet. lastPos carries across
            // interpreters and channels, so a later grid's snap only replaces it when that snap is
            // closer than the earlier candidate.
            double lastPos = long.MaxValue;
            double resultPos = long.MaxValue;
            bool changePos = false;

            // Get position from channel with index style (non array elements)
            // & get position from channel with scaling interpreter (array element)
            foreach (var channel in channels)
            {
                ChartPositionStyle cps = channel.GetAttachedPositionStyle();
                // non array elements
                if (cps != null)
                {
                    // Fixed positions compete with the best result so far by absolute distance
                    // only.
                    if (Math.Abs(cps.Position - position) < Math.Abs(resultPos - position))
                    {
                        resultPos = cps.Position;
                    }
                    changePos = true;
                }
                // array elements
                else
                {
                    foreach (AcquisitionInterpreter ai in channel.GetSubMember<AcquisitionInterpreter>(x => x.Acquisition != null))
                    {
                        // Interpreters without an IndexScaling are skipped and do not set
                        // changePos.
                        IndexScaling ix = ai.SubMember.OfType<IndexScaling>().FirstOrDefault();
                        {
                            if (ix != null)
                            {
                                var factor = ix.ScaleFactor;
                                var offset = ix.Offset;
                                // Requests before the first sample or after the last one (index
                                // ArrayLength - 1) are clamped to that end point.
                                if (position <= offset)
                                {
                                    lastPos = offset;
                                }
                                else if (position > ((ai.Acquisition.ArrayLength - 1) * factor + offset))
                                {
                                    lastPos = (ai.Acquisition.ArrayLength - 1) * factor + offset;
                                }
                                else
                                {
                                    // Distance back to the previous sample. For example, offset 0,
                                    // factor 2 and ArrayLength 5 give the grid 0..8, and position
                                    // 4.6 gives curPos 0.6.
                                    var curPos = ((position - offset) % (0x1L * factor));

                                    // A position exactly on a sample of any grid ends the search
                                    // at once and is returned unchanged.
                                    if (curPos == 0)
                                        return position;

                                    // Distance forward to the next sample, factor - curPos, which
                                    // is 1.4 in the example, so the lower sample wins and lastPos
                                    // becomes 4.
                                    var forther = (position - curPos + 1 * factor) - position;
                                    // A snap must be closer than this distance to the earlier
                                    // candidate, otherwise lastPos keeps its old value.
                                    var labstThreshold = position - lastPos;


                                    if (labstThreshold < 0)
                                        labstThreshold *= -1;

                                    if ((curPos <= forther && curPos < labstThreshold) &&
                                        (position - curPos >= offset && position - curPos <= (ai.Acquisition.ArrayLength - 1) * factor + offset)
                                        )
                                    {
                                        lastPos = position - curPos;
                                    }
                                    else if ((forther < curPos && forther < labstThreshold) &&
                                        (position - forther >= offset && position - forther <= (ai.Acquisition.ArrayLength - 1) * factor + offset)
                                        )
                                    {
                                        lastPos = position + forther;
                                    }
                                }

                                // The first grid result is taken as is; later ones replace
                                // resultPos only when strictly closer.
                                if (resultPos == long.MaxValue)
                                    resultPos = lastPos;
                                else if (Math.Abs((position - resultPos)) > Math.Abs(position - lastPos))
                                    resultPos = lastPos;
                                changePos = true;
                            }
                        }
                    }
                }
            }

            // If no channel had a position style or a scaled interpreter, the request is returned
            // unchanged.
            return changePos ? resultPos : position;
        }

        /// <summary>
        /// Decides e.Cancel, and e.Value must hold a boxed double because of the casts below. The
        /// first interpreter or position style that matches accepts the value at once, and each
        /// non-match sets Cancel. If nothing is inspected, Cancel keeps its incoming value.
        /// </summary>
        internal static void ValidateIndexMarkerPosition(IEnumerable<Channel> relatedChannels, Marker indexMarker, ValidatingEventArgs e)
        {
            var ValidtionEventArgs = e;
            foreach (var channel in relatedChannels)
            {
                foreach (AcquisitionInterpreter ai in channel.GetSubMember<AcquisitionInterpreter>().Where(x => x.Acquisition != null && x.Acquisition.IsArray))
                {
                    IndexScaling ix = ai.FirstOrDefault<IndexScaling>();
                    if (IsScaledIndex((double)ValidtionEventArgs.Value, ix, ai.Acquisition.ArrayLength))
                    {
                        ValidtionEventArgs.Cancel = false;
                        return;
                    }
                    else
                    {
                        ValidtionEventArgs.Cancel = true;
                    }
                }

                ChartPositionStyle cps = channel.GetAttachedPositionStyle();
                if (cps != null)
                {
                    if (cps.Position == Convert.ToDouble(ValidtionEventArgs.Value))
                    {
                        ValidtionEventArgs.Cancel = false;
                        return;
                    }
                    else
                    {
                        ValidtionEventArgs.Cancel = true;
                    }
                }
            }

            // A value rejected so far is still accepted when it equals the snapped form of the
            // marker's set position.
            if (ValidtionEventArgs.Cancel && indexMarker.SetPositionValue.HasValue &&
                (double)ValidtionEventArgs.Value == GetNearestPosition(indexMarker.SetPositionValue.Value, relatedChannels))
            {
                ValidtionEventArgs.Cancel = false;
                return;
            }
        }

        /// <summary>
        /// Returns true only inside [offset, offset + factor * (ArrayLength - 1)] with an exact
        /// floating-point remainder of zero. For example, offset 1, factor 0.5 and ArrayLength 4
        /// accept 2 but reject 2.2 and 3.
        /// </summary>
        internal static bool IsScaledIndex(double value, IndexScaling scaling, int ArrayLength)
        {
            if (scaling == null)
                return false;

            if (value < scaling.Offset)
                return false;
            if (value > (scaling.ScaleFactor * (ArrayLength - 1) + scaling.Offset))
                return false;

            if ((value - scaling.Offset) % scaling.ScaleFactor == 0)
                return true;

            return false;
        }

        /// <summary>
        /// With an X-oriented IndexScaling the position becomes the index (position - offset) /
        /// factor. For example, offset 10, factor 2 and position 15 give 2.5, which reads element
        /// 2.
        /// </summary>
        internal static object GetMarkerValue(Marker marker, AcquisitionInterpreter acquisitionInterpreter, object value)
        {
            // The marker position is truncated to an integer index after scaling.
            double ix = marker.Position;
            IndexScaling scaling = acquisitionInterpreter.SubMember.OfType<IndexScaling>().FirstOrDefault();
            if (scaling != null && scaling.Orientation == AxisOrientation.X)
            {
                ix -= scaling.Offset;
                ix /= scaling.ScaleFactor;
            }

            Array array = value as Array;
            if (array != null)
            {
                // Out-of-range indexes yield a boxed int 0 instead of an exception. The ix < 0
                // test also catches fractions between -1 and 0, which the cast would truncate to
                // 0.
                if (ix < 0)
                    return 0;
                if (ix >= array.Length)
                    return 0;

                return array.GetValue((int)ix);
            }

            // Non-array values go to DataTypeConverter.Select with the acquisition's data type and
            // the truncated index.
            return DataTypeConverter.Select(acquisitionInterpreter.Acquisition.DataType, value, (int)ix);
        }
    }
}
