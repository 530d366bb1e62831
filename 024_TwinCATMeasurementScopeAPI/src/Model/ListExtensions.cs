/*
 * Flattens a container tree into a single sequence.
 */
using System.Collections.Generic;
using System.Linq;
namespace TwinCAT.Measurement.Scope.API.Model
{
    internal static class ListExtensions
    {
        /// <summary>
        /// Yields the source containers first, then each one's nested containers at every depth.
        /// The recursion builds the Concat chain eagerly, but the elements are produced lazily.
        /// </summary>
        internal static IEnumerable<ScopeMemberContainerBase> GetSubContainers(this IEnumerable<ScopeMemberContainerBase> source)
        {
            // init with the initial sequence
            var result = source;
            foreach (var item in source)
            {
                result = result.Concat(item.SubMember.OfType<ScopeMemberContainerBase>().GetSubContainers());
            }
            return result;
        }
    }
}
