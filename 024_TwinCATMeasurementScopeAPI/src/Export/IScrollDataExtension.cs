/*
 * Provides depth-first helpers over trees of IScrollData nodes. They collect every node of a given
 * type, find the node that follows a given one, and find the collection that directly holds a
 * node. Each helper recurses through the Children of every node.
 */
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Extensibility.Interop;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal static class IScrollDataExtension
    {
        internal static IEnumerable<T> GetAllScrollData<T>(this IEnumerable<IScrollData> scrollDatas) where T : IScrollData
        {
            foreach (T scrollData in scrollDatas.SelectMany(x => x.GetAllScrollData<T>()))
            {
                yield return scrollData;
            }

        }

        /// <summary>
        /// A node of type T is yielded without looking into its children. For example, asking for
        /// channel nodes from a chart node descends through its axis nodes to the channel nodes
        /// below them.
        /// </summary>
        internal static IEnumerable<T> GetAllScrollData<T>(this IScrollData scrollData) where T : IScrollData
        {
            if (scrollData is T)
            {
                T scrollDataT = (T)scrollData;
                yield return scrollDataT;
            }
            else
            {
                foreach (T scrollDataT in scrollData.Children.GetAllScrollData<T>())
                {
                    yield return scrollDataT;
                }
            }

        }

        internal static IScrollData GetNextScrollData(this IEnumerable<IScrollData> list, IScrollData Element)
        {
            bool Hit = false;

            return list.GetNextScrollData(Element, ref Hit);
        }

        /// <summary>
        /// Hit is shared by reference across the recursion, so after the element matches at any
        /// depth, the next entry visited at any level is returned. For the list [A[a1, a2], B],
        /// element a2 yields B and element A also yields B, because the element's own children are
        /// skipped. The result is null when the element is last or absent.
        /// </summary>
        internal static IScrollData GetNextScrollData(this IEnumerable<IScrollData> list, IScrollData Element, ref bool Hit)
        {
            foreach (var entry in list)
            {
                if (Hit)
                {
                    return entry;
                }
                if (entry == Element)
                {
                    // Element gefunden, deshalb im nächsten Element beenden
                    Hit = true;
                    continue;
                }
                IScrollData hit = entry.Children.GetNextScrollData(Element, ref Hit);
                // A null result alone does not stop the loop. If Hit is already set, the next
                // entry at this level is returned on the following iteration.
                if (hit != null)
                {
                    return hit;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the collection itself, not a node, and checks the given list before searching
        /// depth-first through children. The result is null when the element is not found.
        /// </summary>
        internal static IScrollDataCollection GetParent(this IScrollDataCollection BaseList, IScrollData Element)
        {
            if (BaseList.Contains(Element))
            {
                // Base Liste enthält das gesuchte Element
                return BaseList;
            }
            foreach (var entry in BaseList)
            {
                IScrollDataCollection parent = entry.Children.GetParent(Element);
                if (parent != null)
                {
                    return parent;
                }
            }
            return null;
        }
    }
}
