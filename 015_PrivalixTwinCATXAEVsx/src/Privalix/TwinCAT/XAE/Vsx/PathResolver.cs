namespace Privalix.TwinCAT.XAE.Vsx {
  using System;
  using Microsoft.VisualStudio.Project;

  /// <summary>
  /// Finds nodes below a parent by a path of captions, one per level.
  /// </summary>
  public class PathResolver {


    /// <summary>
    /// FindChild
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="relativePath"></param>
    /// <param name="separator"></param>
    /// <returns></returns>
    public static HierarchyNode FindChild(HierarchyNode parent, string relativePath, char[] separator) {
      HierarchyNodeChildIterator it = new HierarchyNodeChildIterator(parent);
      StringComparer comp = StringComparer.OrdinalIgnoreCase;
      // An empty path gives one empty name, which then matches only a child with an empty caption.
      string[] names = relativePath.Split(separator);
      return FindChild(parent, names, 0);
    }

    public static HierarchyNode FindChild(HierarchyNode parent, string relativePath) {
      // '^' is the default separator between caption levels.
      char[] separator = { '^' };
      return PathResolver.FindChild(parent, relativePath, separator);
    }

    /// <summary>
    /// Searches recursively below parent for a child node
    /// with a certain caption ordered by a *relative path*
    /// The relative path is captured in the name array<br/>
    /// Generic function passing on the results from itself
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="names"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private static HierarchyNode FindChild(HierarchyNode parent, string[] names, int index) {

      if(parent == null)
        throw new ArgumentNullException("parent");
      if(names == null)
        throw new ArgumentNullException("names");
      // Guards the recursion; the public callers always start at 0, and Split never returns an
      // empty array.
      if(index >= names.Length)
        throw new ArgumentOutOfRangeException("index");

      HierarchyNodeChildIterator parentIterator = new HierarchyNodeChildIterator(parent);
      StringComparer comp = StringComparer.OrdinalIgnoreCase;

      foreach(HierarchyNode node in parentIterator) {
        // Nodes considered equal (==) if only at their respective hierarchy level equal
        if(comp.Compare(node.Caption,
          names[index]) == 0) {
          HierarchyNode ret;

          // Search children further, if name specification requires it
          if(index < names.Length - 1) {
            // The prefix increment also changes the local index; harmless here only because the
            // loop returns right after.
            ret = FindChild(node, names, ++index);
          }
          else {
            ret = node;
          }
          return ret;
        }
      }

      return null;
    }

  }
}
