using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.Helper
{
    /// <summary>
    /// A node of a <see cref="TreeGridList"/>: wraps one item (<see cref="Tag"/>) of the view model's tree,
    /// knows its parent and children and whether its rows are shown.
    /// </summary>
    public class TreeNode : INotifyPropertyChanged
    {
        private readonly ObservableCollection<TreeNode> children = new ObservableCollection<TreeNode>();
        private INotifyCollectionChanged childrenSource;
        private bool isExpanded;
        private bool isSelected;
        private bool hasChildren;

        public TreeNode(TreeGridList tree, object tag)
        {
            Tree = tree;
            Tag = tag;
            Nodes = new ReadOnlyCollection<TreeNode>(children);
            // Adding a node through Children sets its Parent; a node removed from Children keeps
            // its old Parent.
            children.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (TreeNode child in e.NewItems)
                        child.Parent = this;
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TreeGridList Tree { get; }

        public object Tag { get; }

        public TreeNode Parent { get; private set; }

        public Collection<TreeNode> Children => children;

        public ReadOnlyCollection<TreeNode> Nodes { get; }

        /// <summary>Depth below the invisible root, which has -1.</summary>
        public int Level => Parent == null ? -1 : Parent.Level + 1;

        /// <summary>The next sibling, or null for the last child.</summary>
        public TreeNode NextNode
        {
            get
            {
                if (Parent == null)
                    return null;
                int index = Parent.children.IndexOf(this);
                // A node that is no longer in its parent's list gets -1 from IndexOf and so has no
                // next node.
                return index >= 0 && index + 1 < Parent.children.Count ? Parent.children[index + 1] : null;
            }
        }

        public bool HasChildren
        {
            get { return hasChildren; }
            set { hasChildren = value; OnPropertyChanged(nameof(HasChildren)); OnPropertyChanged(nameof(IsExpandable)); }
        }

        public bool IsExpandedOnce { get; set; }

        /// <summary>True while the node may have children that are not known yet, or has some.</summary>
        public bool IsExpandable => (HasChildren && !IsExpandedOnce) || children.Count > 0;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // The backing field is not set here; the new state comes only from the tree, so
                // without a tree nothing changes. Both notifications are raised even when the
                // value is unchanged.
                Tree?.SetIsExpanded(this, value);
                OnPropertyChanged(nameof(IsExpanded));
                OnPropertyChanged(nameof(IsExpandable));
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { if (isSelected != value) { isSelected = value; OnPropertyChanged(nameof(IsSelected)); } }
        }

        /// <summary>Sets the expanded state without touching the rows of the tree.</summary>
        public void AssignIsExpanded(bool value)
        {
            // No notification is raised and no rows are added or removed.
            isExpanded = value;
        }

        /// <summary>The descendants whose rows are shown, in row order.</summary>
        public IEnumerable<TreeNode> AllVisibleChildren
        {
            get
            {
                // A collapsed node hides its whole subtree, even children that are themselves
                // expanded.
                if (!isExpanded)
                    yield break;
                foreach (TreeNode child in children)
                {
                    yield return child;
                    foreach (TreeNode grandChild in child.AllVisibleChildren)
                        yield return grandChild;
                }
            }
        }

        /// <summary>
        /// The visible subtree is walked again on every read.
        /// </summary>
        public int VisibleChildrenCount => AllVisibleChildren.Count();

        /// <summary>The view model's child collection; its changes are followed in the rows of the tree.</summary>
        public INotifyCollectionChanged ChildrenSource
        {
            get { return childrenSource; }
            set
            {
                // The old source is unhooked first, so it cannot keep calling this node after a
                // switch.
                if (childrenSource != null)
                    childrenSource.CollectionChanged -= ChildrenSourceChanged;
                childrenSource = value;
                if (childrenSource != null)
                    childrenSource.CollectionChanged += ChildrenSourceChanged;
            }
        }

        public void EventHandlerCleanup()
        {
            // Unhooks the handler so the view model's collection stops reaching this node.
            ChildrenSource = null;
        }

        private void ChildrenSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Without a tree every change is ignored, including the IsExpandable notification at
            // the end.
            if (Tree == null)
                return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // A collapsed node only records that children exist; their nodes and rows come
                    // when it is expanded.
                    if (e.NewItems != null && isExpanded)
                    {
                        int rowIndex = Tree.Rows.IndexOf(this);
                        for (int i = 0; i < e.NewItems.Count; i++)
                            Tree.InsertNewNode(this, e.NewItems[i], rowIndex, e.NewStartingIndex + i);
                    }
                    else
                    {
                        HasChildren = true;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        for (int i = e.OldItems.Count - 1; i >= 0; i--)
                        {
                            // Nodes are matched by Equals on Tag; with equal tags only the first
                            // matching node is found each time.
                            TreeNode child = children.FirstOrDefault(c => Equals(c.Tag, e.OldItems[i]));
                            // An item that never got a node, for example under a collapsed parent,
                            // is skipped.
                            if (child == null)
                                continue;
                            if (isExpanded)
                                Tree.DropChildrenRows(child, true);
                            children.Remove(child);
                        }
                    }
                    break;
                default:
                    // Replace, Move and Reset rebuild the children from the source instead of
                    // patching them.
                    if (isExpanded)
                    {
                        Tree.DropChildrenRows(this, false);
                        children.Clear();
                        Tree.CreateChildrenNodes(this);
                    }
                    else
                    {
                        children.Clear();
                        // Clearing the flag makes IsExpandable true again if HasChildren is set,
                        // so the next expand reloads the children.
                        IsExpandedOnce = false;
                    }
                    break;
            }
            // Raised for every action, since the child count or HasChildren may have changed.
            OnPropertyChanged(nameof(IsExpandable));
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
