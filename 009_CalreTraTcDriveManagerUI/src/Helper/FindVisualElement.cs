using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.Helper
{
    /// <summary>
    /// Walks the visual tree: the nearest parent, the first child or all children of a type.
    /// </summary>
    public static class FindVisualElement
    {
        /// <summary>
        /// The first element of type T below the element (depth first), or null.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return getChildByType<T>(parent);
        }

        /// <summary>
        /// The element itself or its nearest visual parent of type T, or null.
        /// </summary>
        public static T getParentByType<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
                child = VisualTreeHelper.GetParent(child);
            return child as T;
        }

        /// <summary>
        /// The first element of type T below the element (depth first), or null.
        /// </summary>
        public static T getChildByType<T>(DependencyObject parent) where T : DependencyObject
        {
            foreach (T child in getAllChildrenByType<T>(parent))
                return child;
            return null;
        }

        /// <summary>
        /// All elements of type T below the element, in visual-tree order (depth first).
        /// </summary>
        public static IEnumerable<T> getAllChildrenByType<T>(DependencyObject parent) where T : DependencyObject
        {
            int count = parent == null ? 0 : VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    yield return found;
                foreach (T grandChild in getAllChildrenByType<T>(child))
                    yield return grandChild;
            }
        }
    }
}
