/*
 * Reduces a selection of hierarchy nodes to those that have no selected ancestor. Each node is
 * paired with its root-first chain of parents, and the pairs are kept sorted deepest first. Each
 * entry is then checked against the shallower entries after it and is dropped when one of them is
 * its ancestor. The result keeps this depth order, not the input order.
 */
using System;
using System.Collections.Generic;

using Microsoft.VisualStudio.Project;

namespace Privalix.TwinCAT.XAE.Vsx.ProjectBase
{
    /// <summary>
    /// This class filters a list of selected nodes when there is one node that is the ancestor of other nodes
    /// </summary>
    /// <example>
    /// NestedProject_1
    ///  +--NestedProject_1_1
    /// NestedProject_2   <---------
    ///  +--NestedProject_1_1
    ///  +--NestedProject_1_2
    /// 
    /// If the nodes marked by <------ are selected in the hierarchy the method GetNodesWithoutChilds() will give back only the NestedProject_2 node.
    /// </example>
    public class SelectedNodesFilter
    {
        #region methods
        /// <summary>
        /// Empty input gives an empty list. For example, selecting A, A's child B and C sorts them
        /// as B, A, C; B finds A at its Ancestors[1] and is removed, which leaves A, C.
        /// </summary>
        public IList<HierarchyNode> GetNodesWithoutChilds(IList<HierarchyNode> selectedNodes)
        {
            List<HierarchyNode> result = new List<HierarchyNode>();
            List<NodeWithAncestors> sortedList = new List<NodeWithAncestors>();
            foreach (HierarchyNode currentNode in selectedNodes)
            {
                AddSortedToList(currentNode, sortedList);
            }

            for (int index = 0; index < sortedList.Count; index++)
            {
                for (int innerIndex = index + 1; innerIndex < sortedList.Count; innerIndex++)
                {
                    // Only strictly shallower entries can be ancestors, and entries of equal depth
                    // are never compared, so a node given twice stays in the result twice.
                    if (sortedList[innerIndex].Ancestors.Count < sortedList[index].Ancestors.Count)
                    { 
                        // Ancestors is root-first, so index k holds the ancestor at depth k, and a
                        // node with k ancestors sits at depth k; this tests whether the later
                        // entry is this node's ancestor.
                        if (sortedList[innerIndex].Node == sortedList[index].Ancestors[sortedList[innerIndex].Ancestors.Count])
                        {
                            sortedList.RemoveAt(index);
                            // Stepping back offsets the loop's increment, so the entry that shifts
                            // into this slot is checked next.
                            index--;
                            break;
                        }
                    }
                }
            }


            foreach (NodeWithAncestors node in sortedList)
            {
                result.Add(node.Node);
            }
            return result;
        }
        #endregion
        #region helpers
        /// <summary>
        /// Follows Parent links until it reaches a node without one; inserting at the front makes
        /// the list root-first, and a root node yields an empty list.
        /// </summary>
        private AncestorList CollectAncestors(HierarchyNode node)
        { 
            AncestorList ancestors = new AncestorList();
            while (node.Parent != null)
            {
                ancestors.Insert(0, node.Parent);
                node = node.Parent;
            }
            return ancestors;
        }

        /// <summary>
        /// Inserts before the first entry that has fewer ancestors, so the list stays sorted
        /// deepest first and entries of equal depth keep their arrival order.
        /// </summary>
        private void AddSortedToList(HierarchyNode node, List<NodeWithAncestors> sortedList)
        {
            NodeWithAncestors tmpNode = new NodeWithAncestors(node, CollectAncestors(node));

            for (int i = 0; i < sortedList.Count; i++)
            {
                if (sortedList[i].Ancestors.Count < tmpNode.Ancestors.Count)
                {
                    sortedList.Insert(i, tmpNode);
                    return;
                }
            }
            sortedList.Add(tmpNode);
        }
#endregion
    }

    internal class AncestorList : List<HierarchyNode>
    { }

    internal class NodeWithAncestors
    {
        private HierarchyNode _node;
        private AncestorList _ancestors;

        public NodeWithAncestors(HierarchyNode node, AncestorList ancestors)
        {
            _node = node;
            _ancestors = ancestors;
        }

        public HierarchyNode Node
        {
            get { return _node; }
        }

        public AncestorList Ancestors
        {
            get { return _ancestors; }
        }

        }


}
