/*
 * Lets a property hold a Guid that points to either an acquisition or an acquisition interpreter,
 * shown as prefixed text. GetStandardValues builds the drop-down: Guid.Empty first, then matching
 * acquisitions from the data pools, then interpreters found by a recursive walk of the project
 * tree. ConvertTo turns a Guid into "Acquisition: name" or "AcqInterpreter: name", and ConvertFrom
 * strips those prefixes and looks the name up again. Every lookup goes through
 * ProjectTable.Instance, keyed by the namespace of the members that CollectMember returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    internal class AcquisitionAndInterpreterConverter : TypeConverter
    {
        /// <summary>
        /// Returning true makes designers offer the list from GetStandardValues as a drop-down.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// The list is not exclusive, so typed text is allowed and ConvertFrom has to parse it.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        MeasurementMemberBase GetMember(ITypeDescriptorContext context)
        {
            MeasurementMemberBase member = context.Instance as MeasurementMemberBase;
            if (member != null)
            {
                return member;
            }
            else
            {
                return ((IBaseNodeProperties)context.Instance).Node.Element;
            }
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<MeasurementMemberBase> res = CollectMember(context);

            // Guid.Empty is always offered first as the "none" choice, and ConvertTo shows it as
            // an empty string.
            List<Guid> guids = new List<Guid>() { Guid.Empty };
            string FirstNameSpace = res.FirstOrDefault()?.Namespace ?? string.Empty;
            // The project is chosen by namespace, so with no members, an empty namespace, or
            // members from different namespaces (for example A and B), only Guid.Empty is offered.
            if (string.IsNullOrEmpty(FirstNameSpace) || res.Any((x) => x.Namespace != FirstNameSpace))
            {
                return new StandardValuesCollection(guids.ToArray());
            }

            Model.ScopeProjectBase proj = ProjectTable.Instance[FirstNameSpace];

            // Only acquisitions directly inside a DataPool at project level are considered.
            // Disabled, image-typed and Sequence acquisitions are dropped before
            // PossibleTriggerAcq runs.
            foreach (Acquisition acq in proj.SubMember.OfType<Model.DataPool>().SelectMany(x => x.SubMember.OfType<Model.Acquisition>().Where(y => y.Enabled && !TwinCAT.Scope2.Communications.DataTypeConverter.IsImage(y.DataType) && !(y is Sequence))))
            {
                if (PossibleTriggerAcq(acq))
                {
                    guids.Add(acq.Guid);
                }
            }
            // Interpreters come after acquisitions, so the order is empty, acquisitions,
            // interpreters.
            guids.AddRange(GetAcquisitionInterpreter(proj).Select(x => x.Guid));

            return new StandardValuesCollection(guids.ToArray());
        }


        /// <summary>
        /// Depth-first walk. The container itself is yielded when it is an interpreter whose
        /// Acquisition is not a Sequence, so an interpreter is only found when the recursion enters
        /// it as a container.
        /// </summary>
        IEnumerable<AcquisitionInterpreter> GetAcquisitionInterpreter(MeasurementMemberContainerBase measurementMemberContainerBase)
        {
            if (measurementMemberContainerBase is AcquisitionInterpreter temp && !(temp.Acquisition is Sequence))
            {
                yield return temp;
            }

            foreach (MeasurementMemberBase member in measurementMemberContainerBase.SubMember)
            {
                // A rejected member prunes its whole subtree.
                if (!CollectInMember(member))
                {
                    continue;
                }
                if (member is MeasurementMemberContainerBase containerBase)
                {
                    foreach (AcquisitionInterpreter ip in GetAcquisitionInterpreter(containerBase))
                    {
                        yield return ip;
                    }
                }
            }
        }

        /// <summary>
        /// Excludes EventChart subtrees and TriggerGroups hidden in the hierarchy and keeps
        /// everything else.
        /// </summary>
        bool CollectInMember(MeasurementMemberBase member)
        {
            if (member is EventChart)
            {
                return false;
            }
            else if (member is TriggerGroup temp && temp.VSHierarchySettings == HierarchyVisibility.Hidden)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the members into a new list so callers can index it and enumerate it more than
        /// once.
        /// </summary>
        protected internal virtual List<MeasurementMemberBase> CollectMember(ITypeDescriptorContext context)
        {
            // Get Measurement Member of Object
            return new List<MeasurementMemberBase>(context.GetMember());
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Without a context there is no project to resolve against.
            if (context == null)
            {
                return string.Empty;
            }

            if (value is Guid guid)
            {
                // Mirrors ConvertFrom, which maps empty text back to Guid.Empty.
                if (guid == Guid.Empty)
                {
                    return string.Empty;
                }

                List<MeasurementMemberBase> res = CollectMember(context);

                // Only the first member's namespace is used here. With no members, value stays a
                // Guid and the method falls through to an empty string.
                if (res.Count > 0)
                {
                    value = ProjectTable.Instance[res[0].Namespace].GetAcquistionOrInterpreter(guid);
                }
            }

            if (value is Model.Acquisition acq)
            {
                // These prefixes must match the ones ConvertFrom recognises and strips.
                return (string.Format("Acquisition: {0}", acq.Name));
            }
            else if (value is AcquisitionInterpreter acqInt)
            {
                return (string.Format("AcqInterpreter: {0}", acqInt.Name));
            }

            return string.Empty;
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string temp)
            {
                // Fix empty text
                if (string.IsNullOrEmpty(temp))
                {
                    return Guid.Empty;
                }

                List<MeasurementMemberBase> res = CollectMember(context);

                string FirstNameSpace = res.FirstOrDefault()?.Namespace ?? string.Empty;
                if (string.IsNullOrEmpty(FirstNameSpace) || res.Any((x) => x.Namespace != FirstNameSpace))
                {
                    return Guid.Empty;
                }

                Model.ScopeProjectBase proj = ProjectTable.Instance[FirstNameSpace];

                // Acquisitions
                if (temp.StartsWith("Acquisition:"))
                {
                    // "Acquisition:" is 12 characters, so 13 also drops the space ConvertTo adds:
                    // "Acquisition: Temp" becomes "Temp".
                    temp = temp.Substring(13);

                    // All data pools are searched, as in GetStandardValues.
                    foreach (Model.Acquisition acq in proj.SubMember.OfType<Model.DataPool>().SelectMany(x => x.SubMember.OfType<Model.Acquisition>()))
                    {
                        if (acq.Name.Equals(temp))
                        {
                            return acq.Guid;
                        }
                    }
                }
                else if (temp.StartsWith("AcqInterpreter:"))
                {
                    // "AcqInterpreter:" is 15 characters, so 16 also skips the following space.
                    temp = temp.Substring(16);

                    foreach (Model.AcquisitionInterpreter acq in GetAcquisitionInterpreter(proj))
                    {
                        if (acq.Name.Equals(temp))
                        {
                            return acq.Guid;
                        }
                    }
                }
            }
            // Reached for non-string input, text without a known prefix, or a name that matches
            // nothing.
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

        /// <summary>
        /// A visible acquisition qualifies only if oversampling is forced or its ArrayLength is 0.
        /// </summary>
        bool PossibleTriggerAcq(Model.Acquisition acq)
        {
            // Hidden Acquisition
            if (acq.VSHierarchySettings != HierarchyVisibility.Visible)
            {
                return false;
            }

            return acq.ForceOversampling || acq.ArrayLength == 0;
        }
    }
}
