using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio.Project;

namespace TwinCAT.XAE.Automation
{
    /// <summary>
    /// Used to iterate over child nodes with early exit support.
    /// </summary>
    public class HierarchyNodeChildIterator : IEnumerable<HierarchyNode>
    {
        /// <summary>
        /// Creates a new <typeparamref name="HierarchyNodeChildIterator"/>.
        /// </summary>
        /// <param name="parent">The parent node to iterator children of.</param>
        public HierarchyNodeChildIterator(HierarchyNode parent)
        {
            _parent = parent;
        }

        HierarchyNode _parent;
        #region IEnumerable<HierarchyNode> Members

        /// <summary>
        /// Gets a value to iterate the child nodes.
        /// </summary>
        public IEnumerator<HierarchyNode> GetEnumerator()
        {
            // Nothing runs until enumeration starts, so FirstChild is read fresh each time and a
            // childless node yields nothing.
            HierarchyNode child = _parent.FirstChild;
            while (child != null)
            {
                yield return child;
                // NextSibling is read only after the caller resumes, so stopping early never
                // touches later siblings; a child moved or removed while paused changes what comes
                // next.
                child = child.NextSibling;
            }
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Forwards to the generic enumerator so both interfaces walk the same sequence.
            return GetEnumerator();
        }
        #endregion
    }
}
