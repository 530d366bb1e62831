/*
 * Provides LINQ helpers over measurement members. One sorts members into display order. The others
 * flatten the direct sub-members of a given type from a set of containers. These are lazy
 * iterators, so nothing is read until the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using TcBase = TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    public static class IEnumerableExtension
    {
        /// <summary>
        /// The members in the order they are shown: by sort priority, then by name.
        /// </summary>
        public static IEnumerable<T> OrderBySortPrioAndName<T>(this IEnumerable<T> members) where T : TcBase.MeasurementMemberBase
        {
            // OrderBy is stable and breaks ties in priority by name with the current culture. The
            // order of equally prioritised names can therefore depend on the thread's culture.
            return members.OrderBy(x => x.SortPriority).ThenBy(x => x.Name, System.StringComparer.CurrentCulture);
        }

        /// <summary>
        /// Goes only one level deep: it yields each container's direct sub-members of type T, in
        /// container order, and does not recurse.
        /// </summary>
        internal static IEnumerable<T> GetSubMember<T>(this IEnumerable<TcBase.MeasurementMemberContainerBase> List) where T : TcBase.MeasurementMemberBase
        {
            foreach (TcBase.MeasurementMemberContainerBase mmcb in List)
            {
                foreach (T member in mmcb.SubMember.OfType<T>())
                {
                    yield return member;
                }
            }
        }

        /// <summary>
        /// Accepts a mixed sequence. Members that are not containers are skipped by OfType before
        /// their sub-members are read.
        /// </summary>
        internal static IEnumerable<T> GetSubMember<T>(this IEnumerable<TcBase.MeasurementMemberBase> List) where T : TcBase.MeasurementMemberBase
        {
            foreach (TcBase.MeasurementMemberContainerBase mmcb in List.OfType<TcBase.MeasurementMemberContainerBase>())
            {
                foreach (T member in mmcb.SubMember.OfType<T>())
                {
                    yield return member;
                }
            }
        }
    }
}
