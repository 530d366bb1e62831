/*
 * COM-visible wrappers for automation tree items. TreeItemCollection is a list exposed through the
 * collection interface with count, enumeration and index access. TreeItemIterator adapts a
 * sequence of hierarchy nodes into the tree items they carry, converting each node lazily as it is
 * enumerated.
 */
using System.Runtime.InteropServices;
using TCatSysManagerLib;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio.Project;

namespace TwinCAT.XAE.Automation
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ITcTreeItemCollection))]
    public class TreeItemCollection : ITcTreeItemCollection
    {
        List<ITcSmTreeItem> _list = new List<ITcSmTreeItem>();

        public TreeItemCollection()
        { }

        public TreeItemCollection(IEnumerable<ITcSmTreeItem> coll)
        {
            AddRange(coll);
        }

        public void Add(ITcSmTreeItem treeItem)
        {
            _list.Add(treeItem);
        }

        public void AddRange(IEnumerable<ITcSmTreeItem> coll)
        {
            _list.AddRange(coll);
        }

        #region ITcTreeItemCollection Members
        public int Count
        {
            get { return _list.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public ITcSmTreeItem7 this[object vIndex]
        {
            // Items are stored as ITcSmTreeItem but returned as ITcSmTreeItem7, so every item read
            // through the indexer must implement that interface. The index must be a boxed int and
            // is zero-based.
            get { return (ITcSmTreeItem7)_list[(int)vIndex]; }
        }
        #endregion ITcTreeItemCollection Members
    }

    
    /// <summary>
    /// Implements a very simple "skeleton" for an enumerable, ie. class
    /// which supports iteration using "foreach", and nothing else.
    /// </summary>
    public class TreeItemIterator : IEnumerable<ITcSmTreeItem6>
    {
        IEnumerable<HierarchyNode> _internal;

        internal TreeItemIterator(IEnumerable<HierarchyNode> coll)
        {
            _internal = coll;
        }

        public IEnumerator<ITcSmTreeItem6> GetEnumerator()
        {
            // Nothing is converted until enumeration, and each foreach walks the source sequence
            // again. Every node must implement ITcHierarchyNode, or the cast throws at that point.
            foreach(var node in _internal)
            {
                yield return ((ITcHierarchyNode)node).SysManTreeItem;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
