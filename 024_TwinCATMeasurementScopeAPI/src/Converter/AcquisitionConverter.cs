/*
 * Converts between acquisitions and their names for a property editor and offers an exclusive list
 * of acquisitions the edited member may use. GetStandardValues, ConvertTo and ConvertFrom all get
 * candidates from context.GetAcquisitions filtered by IsPossibleAcquisition. That filter checks
 * namespace, data type, Sequence state and visibility, then applies interpreter-specific rules
 * through CheckAcquisitionInterpreter and GetChannels. Conversion from text yields a Guid, while
 * the standard values are Acquisition objects or null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class AcquisitionConverter : TypeConverter
    {
        /// <summary>
        /// Filters run in order and the first failing one rejects. The method is virtual, so
        /// derived converters can replace it.
        /// </summary>
        protected virtual bool IsPossibleAcquisition(Model.Acquisition acq, MeasurementMemberBase Member)
        {
            // Acquisitions must be in the same namespace
            if (acq.Namespace != Member.Namespace)
            {
                return false;
            }

            // No arrays are allowed
            if (DataTypeConverter.IsDynamicSizeType(acq.DataType))
            {
                return false;
            }

            // Sequence Filter for properties
            if (acq is Sequence && Member.ProjectState != (int)ScopeViewState.Properties)
            {
                return false;
            }

            // Hidden Acquisition
            if (acq.VSHierarchySettings != HierarchyVisibility.Visible)
            {
                return false;
            }

            // Event flag of analytics acquisitions
            bool isEvent;
            // Only AnalyticsOutAcquisition carries an event flag. It is passed on as TriggerOnly.
            if (acq is AnalyticsOutAcquisition analytics)
            {
                isEvent = analytics.IsEvent;
            }
            else
            {
                isEvent = false;
            }

            // An interpreter is checked directly. A container is checked through its first
            // interpreter sub-member. Anything else is accepted at this point.
            if (Member is AcquisitionInterpreter acqInter)
            {
                return CheckAcquisitionInterpreter(acq, acqInter, isEvent);
            }
            else if (Member is MeasurementMemberContainerBase tempCont)
            {
                AcquisitionInterpreter ip = tempCont.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();

                if (ip != null)
                {
                    return CheckAcquisitionInterpreter(acq, ip, isEvent);
                }
            }

            return true;
        }

        /// <summary>
        /// Rejects array acquisitions without forced oversampling when the interpreter is connected
        /// to any ChannelTriggerSet in the trigger modules.
        /// </summary>
        bool CheckAcquisitionInterpreter(Model.Acquisition acq, AcquisitionInterpreter interpreter, bool TriggerOnly)
        {
            // Acquisition is referenced in trigger element
            Model.ScopeProjectBase proj = ProjectTable.Instance[interpreter.Namespace];
            if (proj.SubMember.OfType<Model.TriggerModule>().Any())
            {
                foreach (Model.ChannelTriggerSet set in proj.SubMember.OfType<Model.TriggerModule>().SelectMany(m => m.SubMember.OfType<Model.TriggerGroup>().SelectMany(x =>
                x.SubMember.OfType<Model.ChannelTriggerSet>())))
                {
                    if (set.ConnectedAcquisitionInterpreter == interpreter && acq.IsArray && !acq.ForceOversampling)
                    {
                        return false;
                    }
                }
            }


            // The loop body returns on its first pass, so only the first channel counts. With no
            // channel the result is true. Example: in an ArrayBar chart an array acquisition
            // without oversampling gives true, and a scalar gives false.
            foreach (Model.Channel chan in GetChannels(interpreter, proj))
            {
                // AnalyticsAcquisition
                if (TriggerOnly)
                {
                    return false;
                }

                // Chart Type Filter
                if (InteractionHelper.GetChartType(interpreter) == ChartType.ArrayBar)
                {
                    return acq.IsArray && !acq.ForceOversampling;
                }

                // Acquisition array Filter
                if (acq.IsArray && !acq.ForceOversampling)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Yields channels from chart axis groups that contain the interpreter directly or whose
        /// dynamic style conditions reference it.
        /// </summary>
        System.Collections.Generic.IEnumerable<Model.Channel> GetChannels(Model.AcquisitionInterpreter interpreter, Model.ScopeProjectBase Proj)
        {
            foreach (Model.Channel chan in Proj.SubMember.OfType<Model.Chart>().SelectMany(x => x.AxisGroups.SelectMany(y => y.SubMember.OfType<Model.Channel>())))
            {
                if (!chan.Contains(interpreter, false))
                {
                    if (chan.DynamicStyles == null)
                    {
                        continue;
                    }

                    if (!chan.DynamicStyles.Conditions.Any(x => x.ReferenceAcquisitionInterpreter == interpreter))
                    {
                        continue;
                    }
                }
                yield return chan;
            }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive: only listed entries can be chosen.
            return true;
        }


        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The null entry stands for "no acquisition", which ConvertTo shows as an empty
            // string.
            List<Model.Acquisition> acqs = new List<Model.Acquisition>() { null };
            acqs.AddRange(context.GetAcquisitions(IsPossibleAcquisition));
            return new StandardValuesCollection(acqs.ToArray());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value is Model.Acquisition && context != null)
            {
                return (value as Model.Acquisition).Name;
            }

            if (value is Guid guid)
            {
                // The Guid is resolved only among acquisitions that pass the filter, so one that
                // no longer qualifies shows as empty.
                if (destinationType == typeof(string) && context != null)
                {
                    Model.Acquisition possibleAcq = context.GetAcquisitions(IsPossibleAcquisition).FirstOrDefault(x => x.Guid == guid);

                    if (possibleAcq == null)
                    {
                        return string.Empty;
                    }
                    return possibleAcq.Name;
                }
            }

            return string.Empty;
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string name && context != null)
            {
                // The first case-sensitive name match wins. No match gives Guid.Empty, while
                // non-string input or a missing context gives null.
                Model.Acquisition possibleAcq = context.GetAcquisitions(IsPossibleAcquisition).FirstOrDefault(x => x.Name.Equals(name));

                if (possibleAcq == null)
                {
                    return Guid.Empty;
                }
                return possibleAcq.Guid;
            }

            return null;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }
    }
}
