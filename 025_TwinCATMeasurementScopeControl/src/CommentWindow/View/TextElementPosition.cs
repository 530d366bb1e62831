using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    /// <summary>
    /// Finds the element of a document's blocks, list items or inlines that holds a position (the
    /// caret): the first whose content reaches from at or before the position to at or after it.
    /// </summary>
    internal static class TextElementPosition
    {
        public static T ElementAt<T>(this IEnumerable<T> elements, TextPointer position) where T : TextElement
        {
            return elements.FirstOrDefault(x => x.ContentStart.CompareTo(position) <= 0 && x.ContentEnd.CompareTo(position) >= 0);
        }
    }
}
