namespace Privalix.TwinCAT.XAE.Vsx {
  using System.Collections.Generic;
  using Microsoft.VisualStudio.Project;

  /// <summary>
  /// Walks only the direct children of the parent, in sibling order; nothing is walked until
  /// enumeration starts.
  /// </summary>
  public class HierarchyNodeChildIterator : IEnumerable<HierarchyNode> {
    private HierarchyNode _parent;

    /// <summary>
    /// C'tor
    /// </summary>
    /// <param name="parent"></param>
    public HierarchyNodeChildIterator(HierarchyNode parent) {
      _parent = parent;
    }


    #region IEnumerable<HierarchyNode> Members

    /// <summary>
    /// Returns an enumerator that iterates through the direct child nodes of the parent,
    /// starting with the first child and following the sibling chain
    /// </summary>
    /// <returns></returns>
    public IEnumerator<HierarchyNode> GetEnumerator() {
      // The parent is read only when enumeration starts, so a null parent fails there instead of
      // in the constructor.
      HierarchyNode child = _parent.FirstChild;
      while(child != null) {
        yield return child;

        // The next sibling is read after the yield, so changing the tree during enumeration
        // affects which nodes follow.
        child = child.NextSibling;
      }

    }
    #endregion

    #region IEnumerable Members
    System.Collections.IEnumerator
      System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    #endregion
  }
}
