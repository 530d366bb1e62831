/*
 * Resolves the objects a property-grid type descriptor context is editing into measurement
 * members, then derives channels, charts, axis groups, acquisitions and projects from them.
 * GetMember unwraps the context instance, and every other method builds on that sequence. Channels
 * and charts are found by searching the charts of the project that ProjectTable holds under each
 * member's Namespace, and acquisitions come from that project's data pool. The sequences are lazy,
 * so GetMember runs again on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    internal static class IContextExtensions
    {
        internal static IEnumerable<MeasurementMemberBase> GetMember(this ITypeDescriptorContext context)
        {
            return GetMember(context.Instance);
        }

        /// <summary>
        /// The checks run in order, so an object that is a MeasurementMemberBase is yielded as is,
        /// even if it also implements the later interfaces. Null and any other type yield nothing.
        /// </summary>
        private static IEnumerable<MeasurementMemberBase> GetMember(object o)
        {
            if (o is MeasurementMemberBase)
                yield return o as MeasurementMemberBase;
            else if (o is IBaseNodeProperties)
                yield return (o as IBaseNodeProperties).Node.Element;
            else if (o is ICustomTypeDescriptor)
            {
                // Recurses on the owner the descriptor reports, so nested wrappers are unwrapped
                // until a member is reached.
                foreach (var instance in GetMember((o as ICustomTypeDescriptor).GetPropertyOwner(null)))
                    yield return instance;
            }
            else if (o is object[])
            {
                // An array, as from a multi-selection, is flattened: each item is unwrapped on its
                // own and its members are yielded in array order.
                foreach (var item in (o as object[]))
                {
                    foreach (var instance in GetMember(item))
                        yield return instance;
                }
            }
        }

        internal static IEnumerable<Channel> GetChannels(this ITypeDescriptorContext context)
        {
            foreach (var member in context.GetMember())
            {
                // Members that neither are nor lie in a channel are dropped, so the result can be
                // shorter than GetMember.
                var prop = GetChannel(member);
                if (prop != null)
                    yield return prop;
            }
        }

        internal static bool AnyChannel(this ITypeDescriptorContext context, Func<Channel, bool> predicate)
        {
            return context.GetChannels().Any(predicate);
        }

        internal static AxisGroup GetAxisGroup(this ITypeDescriptorContext context)
        {
            // Null when no selected object is an AxisGroup, and only the first one is returned.
            return context.GetMember().OfType<AxisGroup>().FirstOrDefault();
        }

        internal static IEnumerable<Chart> GetCharts(this ITypeDescriptorContext context)
        {
            foreach (var member in context.GetMember())
            {
                var prop = GetChart(member);
                if (prop != null)
                    yield return prop;
            }
        }

        internal static bool AnyChart(this ITypeDescriptorContext context, Func<Chart, bool> predicate)
        {
            return context.GetCharts().Any(predicate);
        }

        internal static IEnumerable<Acquisition> GetAcquisitions(this ITypeDescriptorContext context, Func<Acquisition, MeasurementMemberBase, bool> Func = null)
        {
            if (Func == null)
            {
                Func = (Acquisition x, MeasurementMemberBase y) => { return true; };
            }

            // Keeps one representative member per Namespace, in first-seen order; for example,
            // members from A, A and B give two entries.
            var projects = context.GetMember().GroupBy(x => x.Namespace).Select(x => x.First()).ToList();
            if (projects.Count > 0)
            {
                var acquisitions = GetAcquisitions(projects[0]);
                var acquisitionsList = projects.Select(x => GetAcquisitions(x)).ToList();
                // Run over all Acquisitions and find all, who are present in all contexts.
                // Moreover the filter must accept these acquisitions for every member in the context.
                foreach (var acq in acquisitions)
                {
                    // Keeps acq only if every namespace's data pool contains it; with namespaces A
                    // and B, an acquisition of A that is absent from B's list is skipped.
                    if (!acquisitionsList.Any(x => !x.Contains(acq)))
                    {
                        // The filter must then accept acq paired with each selected member, not
                        // just with the namespace representatives.
                        if (!context.GetMember().Any(x => !Func(acq, x)))
                        {
                            yield return acq;
                        }
                    }
                }
            }
        }

        internal static IEnumerable<Chart> GetAllCharts(this ITypeDescriptorContext context)
        {
            var projects = context.GetMember().GroupBy(x => x.Namespace).Select(x => x.First()).ToList();
            // Charts are listed only when all members share one namespace; a mixed or empty
            // selection yields nothing.
            if (projects.Count != 1)
                yield break;
            var project = ProjectTable.Instance[projects[0].Namespace];
            foreach (var item in ((MeasurementMemberContainerBase)project).SubMember.OfType<Chart>())
                yield return item;
        }

        internal static IEnumerable<ScopeProjectBase> GetScopeProjects(this ITypeDescriptorContext context)
        {
            foreach (var item in context.GetMember().Select(x => x.Namespace).Distinct())
            {
                var project = ProjectTable.Instance[item];
                if (project != null)
                    yield return project;
            }
        }

        // Private methods
        private static Channel GetChannel(MeasurementMemberBase member)
        {
            if (member is Channel)
                return member as Channel;
            // Requires a project registered under the member's Namespace, and returns the first
            // channel in any chart's axis groups for which Contains(member, true) holds.
            foreach (var chart in ((MeasurementMemberContainerBase)ProjectTable.Instance[member.Namespace]).SubMember.OfType<Chart>())
            {
                foreach (var channel in chart.AxisGroups.SelectMany(x => x.SubMember.OfType<Channel>()))
                {
                    if (channel.Contains(member, true))
                        return channel;
                }
            }
            return null;
        }

        private static Chart GetChart(MeasurementMemberBase member)
        {
            if (member is Chart)
                return member as Chart;
            foreach (var chart in ((MeasurementMemberContainerBase)ProjectTable.Instance[member.Namespace]).SubMember.OfType<Chart>())
            {
                // Returns the first chart, in project order, whose Contains(member, true) holds,
                // or null if there is none.
                if (chart.Contains(member, true))
                    return chart;
            }
            return null;
        }

        private static List<Acquisition> GetAcquisitions(MeasurementMemberBase member)
        {
            // Like GetChannel, this requires the namespace to be registered; it returns a new list
            // on each call.
            return ProjectTable.Instance[member.Namespace].DataPool.SubMember.OfType<Acquisition>().ToList();
        }
    }
}
