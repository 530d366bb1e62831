using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Input;
using System.Dynamic;
using System.Drawing.Imaging;
using System.Windows.Interop;
using CalreTra.TcDriveManagerUI.ViewModels;
using CalreTra.TcDriveManagerUI.Helper;
using System.Windows.Threading;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.Helper
{
    /// <summary>
    /// ListView to display nodes like in treeview
    /// </summary>
    public partial class TreeGridList : ListView, ITree, INotifyPropertyChanged
    {
        private ITree viewmodel;
        public static readonly DependencyProperty VisibleNodesProperty = DependencyProperty.Register("VisibleNodes",
            typeof(IList), typeof(TreeGridList), new PropertyMetadata());
        public static readonly DependencyProperty ScrollPositionProperty = DependencyProperty.Register("ScrollPosition",
            typeof(double), typeof(TreeGridList), new PropertyMetadata());
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems",
typeof(IList), typeof(TreeGridList), new PropertyMetadata());
        private bool isScrollViewerloaded = false;

        /// <summary>
        /// All rows of the treegridlist
        /// </summary> 
        public SortableObservableCollection<TreeNode> Rows { get; private set; }

        /// <summary>
        /// Container view model
        /// </summary>
        public ITree ViewModel
        {
            get { return viewmodel; }
            set
            {
                if (viewmodel != value)
                {
                    viewmodel = value;
                    // Root and Rows are emptied before the rebuild, so no rows from the previous
                    // view model survive.
                    Root.Children.Clear();
                    Rows.Clear();
                    CreateChildrenNodes(Root);
                    // Expansion and selection are copied from the view model only after the
                    // top-level nodes exist, because checkPropertiesOnVM may expand nodes and
                    // insert rows below them.
                    for (int i = 0; i < Root.Children.Count; i++)
                    {
                        checkPropertiesOnVM(Root.Children[i]);
                    }
                    // If no ScrollViewer is found yet, no scroll notifications are hooked.
                    AddNotificationForVisibleNodes();
                }
            }
        }

        /// <summary>
        /// Root node
        /// </summary>
        public TreeNode Root { get; private set; }

        /// <summary>
        /// Children of the derived from root node
        /// </summary>
        public ReadOnlyCollection<TreeNode> Nodes => Root.Nodes;

        /// <summary>
        /// Not visible until container scrolled to them
        /// </summary>
        public TreeNode PendingFocusNode { get; set; }

        /// <summary>
        /// Gets and sets the selected nodes.
        /// </summary>
        public ICollection<TreeNode> SelectedNodes
        {
            get
            {
                // Returns null rather than an empty array when nothing is selected, and a copied
                // array otherwise.
                if (SelectedItem != null)
                {
                    return SelectedItems.Cast<TreeNode>().ToArray();
                }

                return null;
            }
        }

        /// <summary>
        /// Contains the nodes which are visible on the screen.
        /// </summary>
        public IList VisibleNodes
        {
            get { return (IList)base.GetValue(VisibleNodesProperty); }
            set { base.SetValue(VisibleNodesProperty, value); }
        }

        /// <summary>
        /// Position of vertical scroller
        /// </summary>
        public double ScrollPosition
        {
            get { return (double)GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }

        /// <summary>
        /// Selected rows
        /// </summary>
        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Constructor for treegridlist
        /// </summary>
        public TreeGridList()
        {
            Rows = new SortableObservableCollection<TreeNode>();
            Root = new TreeNode(this, null);
            // Root is expanded but never added to Rows, so its children appear as top-level rows.
            Root.IsExpanded = true;
            this.ItemsSource = Rows;
            // This handler applies focus to PendingFocusNode once its container has been
            // generated.
            this.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
            this.DataContextChanged += TreeGridList_DataContextChanged;
        }

        /// <summary>
        /// When data context is changed, clean up eventually registered events in order to free resources and create
        /// new tree for new view model
        /// </summary>
        /// <param name="sender">Sender of the datacontext change event</param>
        /// <param name="e">Event args</param>
        private void TreeGridList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                // Remove old events here
                if (e.OldValue != null && e.OldValue is ITree)
                {
                    // Cleanup must run before the ViewModel setter clears Root.Children, because
                    // it walks that list.
                    treeGridListEventCleanup(Root);
                }

                // Add new events here
                if (e.NewValue is ITree newTree)
                {
                    ViewModel = newTree;
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // base.SelectedItems is always the same list instance, so only the first assignment
            // changes the property value. Later calls set an equal value.
            SelectedItems = base.SelectedItems;
        }

        /// <summary>
        /// Cleanup treegrid list viewmodel event handlers
        /// </summary>
        public void treeGridListEventCleanup(TreeNode node)
        {
            node.EventHandlerCleanup();
            for (int i = 0; i < node.Children.Count; i++)
            {
                // Check child nodes for event cleanup
                treeGridListEventCleanup(node.Children[i]);
            }
        }

        /// <summary>
        /// Set focus of the pending node
        /// </summary>
        private void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                if (PendingFocusNode != null)
                {
                    // The pending node is cleared even when no container exists for it, so that
                    // focus request is dropped.
                    TreeGridListItem container = ItemContainerGenerator.ContainerFromItem(PendingFocusNode) as TreeGridListItem;
                    container?.Focus();
                    PendingFocusNode = null;
                }
            }
        }

        /// <summary>
        /// Adds scrolled top and height changed event to scrollViewer
        /// </summary>
        private void AddNotificationForVisibleNodes()
        {
            //Get the scroll viewer when it is loaded
            var scrollViewer = FindVisualElement.GetVisualChild<ScrollViewer>(this);

            if (scrollViewer == null && !IsLoaded)
            {
                // The template is not applied yet, so the notifications are hooked once the control has loaded.
                RoutedEventHandler onLoaded = null;
                onLoaded = (s, e) =>
                {
                    Loaded -= onLoaded;
                    AddNotificationForVisibleNodes();
                };
                Loaded += onLoaded;
            }

            if (scrollViewer != null)
            {
                if (scrollViewer.IsLoaded)
                {
                    // Loaded has already been raised, so the visible nodes are computed now.
                    isScrollViewerloaded = true;
                    UpdateVisibleNodes(scrollViewer);
                }
                scrollViewer.Loaded += (s, e) =>
                {
                    // The flag is set first because UpdateVisibleNodes does nothing until it is
                    // true.
                    isScrollViewerloaded = true;
                    UpdateVisibleNodes(scrollViewer);
                    // This restores the offset saved from earlier scrolling.
                    scrollViewer.ScrollToVerticalOffset(ScrollPosition);
                };

                // Find the scroll bar
                var verticalScrollBar = scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer) as ScrollBar;
                if (verticalScrollBar != null)
                {
                    // Whether it scroll or the selected height changes, it has to be updated
                    verticalScrollBar.ValueChanged += (s, e) =>
                    {
                        UpdateVisibleNodes(scrollViewer);
                        // The offset is stored so the Loaded handler can restore it.
                        ScrollPosition = scrollViewer.VerticalOffset;
                    };
                    // A size change alters how many rows fit, so the visible set is recomputed
                    // without a scroll.
                    verticalScrollBar.SizeChanged += (s, e) => UpdateVisibleNodes(scrollViewer);
                }
            }
        }

        /// <summary>
        /// Set VisbleNodes in sourcecode to trigger binding
        /// </summary>
        private void UpdateVisibleNodes(ScrollViewer scrollViewer)
        {
            if (isScrollViewerloaded)
            {
                // The code reads VerticalOffset and ViewportHeight as row counts. For example, an
                // offset of 12.4 and a viewport of 9.6 give a start of 12, a count of 10 and an
                // end of 22, which FindRowIndex then turns into indexes into Rows.
                var startingRowPosition = (int)Math.Floor(scrollViewer.VerticalOffset);
                var visibleItemCount = (int)Math.Ceiling(scrollViewer.ViewportHeight);
                var endRowPosition = startingRowPosition + visibleItemCount;

                var start = FindRowIndex(startingRowPosition);
                var end = FindRowIndex(endRowPosition);
                IList visibleItems = new List<TreeNode>();

                // Both ends are inclusive, so start 12 and end 22 yield 11 rows.
                for (var i = 0; i < Rows.Count; i++)
                {
                    if (i >= start && i <= end)
                    {
                        visibleItems.Add(Rows[i]);
                    }
                }

                VisibleNodes = visibleItems;
            }
        }

        /// <summary>
        /// Compare target row with view port values to get height
        /// </summary>
        private int FindRowIndex(int nVisibleItemTarget)
        {
            // If the target is never reached, the result stays the last row.
            var returnIndex = Rows.Count - 1;
            var nVisibleItemCount = 0;
            for (var i = 0; i < Rows.Count; i++)
            {
                if (CheckAndCountRealRow(Rows[i], ref nVisibleItemCount, nVisibleItemTarget))
                {
                    returnIndex = i;
                    break;
                }
            }
            return returnIndex;
        }

        /// <summary>
        /// Increase item count for visible nodes
        /// </summary>
        private bool CheckAndCountRealRow(TreeNode treenode, ref int nVisibleItemCount, int nVisibleItemTarget)
        {
            // An expanded node that has children is not counted itself; only its descendants are.
            // Leaf or collapsed nodes each add one to the count.
            if (treenode.HasChildren && treenode.IsExpanded)
            {
                foreach (var item in treenode.Children)
                {
                    if (CheckAndCountRealRow(item, ref nVisibleItemCount, nVisibleItemTarget))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // This returns true on the target-th counted node (1-based). Targets 0 and 1 both
                // stop at the first counted node, and a target of 3 stops at the third.
                if (nVisibleItemCount + 1 < nVisibleItemTarget)
                {
                    nVisibleItemCount++;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Create container item for visual treenode, that is TreeGridListItem
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeGridListItem();
        }

        /// <summary>
        /// If item is an instance of TreeGridListItem, use it as container item
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already TreeGridListItem instances get no generated wrapper.
            return item is TreeGridListItem;
        }

        /// <summary>
        /// Connect a new container with a new corresponding ViewModel object
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            TreeGridListItem ListViewItem = element as TreeGridListItem;
            TreeNode node = item as TreeNode;

            if (ListViewItem != null && node != null)
            {
                ListViewItem.Node = item as TreeNode;
                // The base receives the view model object instead of the TreeNode, so the
                // container's content comes from Tag while Node keeps the tree node.
                base.PrepareContainerForItemOverride(element, node.Tag);
            }
        }

        /// <summary>
        /// Set expanded state of a tree node
        /// </summary>
        public void SetIsExpanded(TreeNode node, bool value)
        {
            if (value != node.IsExpanded)
            {
                if (value)
                {
                    // The first expansion builds child nodes from the view model. Later expansions
                    // reuse the existing child nodes and only reinsert their rows.
                    if (!node.IsExpandedOnce)
                    {
                        node.IsExpandedOnce = true;
                        node.AssignIsExpanded(value);
                        CreateChildrenNodes(node);
                    }
                    else
                    {
                        node.AssignIsExpanded(value);
                        CreateChildrenRows(node);
                    }
                }
                else
                {
                    // Rows are dropped while the node is still marked expanded, so
                    // VisibleChildrenCount is read in that state before the flag is cleared.
                    DropChildrenRows(node, false);
                    node.AssignIsExpanded(value);
                }
            }
        }

        /// <summary>
        /// Create children node in treegrid list
        /// </summary>
        public void CreateChildrenNodes(TreeNode node)
        {
            var children = GetChildren(node);

            if (children != null)
            {
                // Root is never in Rows, so n is -1 for it and its children are inserted from row
                // 0. Only direct children get rows here, placed right after their parent.
                var n = Rows.IndexOf(node);
                // This is null when the source does not raise collection changes.
                node.ChildrenSource = children as INotifyCollectionChanged;

                foreach (var item in children)
                {
                    TreeNode child = new TreeNode(this, item);
                    child.HasChildren = HasChildren(child);
                    node.Children.Add(child);
                }

                Rows.InsertRange(n + 1, node.Children);
            }
        }

        /// <summary>
        /// Check Treenode stat on viewmodel
        /// </summary>
        public void checkPropertiesOnVM(TreeNode node)
        {
            if (node.Tag != null)
            {
                // Handling of expandable IdeParaServices
                var ExpandableViewModel = node.Tag as IExpandableViewModel;
                if (ExpandableViewModel != null)
                {
                    // Set expanded state
                    if (ExpandableViewModel.IsExpanded != node.IsExpanded)
                    {
                        SetIsExpanded(node, ExpandableViewModel.IsExpanded);
                    }
                }

                // Highlight selected IdeParaServices
                var vmParam = node.Tag as ParaViewModel;
                if (vmParam != null)
                {
                    node.IsSelected = vmParam.IsSelected;
                    if (node.IsSelected)
                    {
                        // The node is added to the list's own selection, and the bindable property
                        // is set to that same list.
                        base.SelectedItems.Add(node);
                        SelectedItems = base.SelectedItems;
                    }
                }

                // Only nodes with a Tag are descended into, and Children holds only nodes already
                // created by expansion.
                for (int i = 0; i < node.Children.Count; i++)
                {
                    // Check child nodes for changed properties
                    checkPropertiesOnVM(node.Children[i]);
                }
            }
        }


        /// <summary>
        /// Property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoke property changed callback
        /// </summary>
        /// <param name="name">Property name to call</param>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void CreateChildrenRows(TreeNode node)
        {
            var index = Rows.IndexOf(node);

            // Root has no row, so for Root its children are inserted from row 0. Any other node
            // that is absent from Rows, such as one under a collapsed ancestor, gets no rows.
            if (index >= 0 || node == Root)
            {
                // The array snapshot is taken before inserting, so the insertion cannot alter the
                // sequence being read.
                var rows = node.AllVisibleChildren.ToArray();
                Rows.InsertRange(index + 1, rows);
            }
        }

        /// <summary>
        /// Drop children row and clean up their event handlers
        /// </summary>
        public void DropChildrenRows(TreeNode node, bool removeParent)
        {
            var index = Rows.IndexOf(node);

            if (index >= 0 || node == Root)
            {
                // If the node sits at row 5 with 3 visible children, removeParent false drops rows
                // 6 to 8 and true drops rows 5 to 8. For Root, the index is -1, so dropping starts
                // at row 0.
                var count = node.VisibleChildrenCount;
                if (removeParent)
                {
                    count++;
                }
                else
                {
                    index++;
                }
                for (int i = index; i < index + count; i++)
                {
                    try
                    {
                        // Do some error handling here, because sometimes the event handlers
                        // are removed, but the object does still exist
                        Rows[i].EventHandlerCleanup();
                    }
                    catch (Exception)
                    {
                        // do nothing here, because it sometimes throws ArgumentOutOfRangeEexceptin for some nodes
                    }
                }
                Rows.RemoveRange(index, count);
            }
        }

        /// <summary>
        /// TreeNode childrens
        /// </summary>
        private IEnumerable GetChildren(TreeNode treenode)
        {
            if (treenode == Root)
            {
                if (ViewModel == null)
                {
                    return null;
                }

                return ViewModel.GetItems();
            }

            // Only ITree tags can supply children, so any other tag yields a leaf.
            if (treenode.Tag == null || !(treenode.Tag is ITree))
            {
                return null;
            }

            return (treenode.Tag as ITree).GetItems();
        }

        private bool HasChildren(TreeNode treenode)
        {
            if (treenode == Root)
            {
                // Root always reports children, whatever the view model holds.
                return true;
            }

            // Any non-null GetItems result counts as having children, even an empty one.
            return treenode.Tag != null &&
                   treenode.Tag is ITree &&
                   (treenode.Tag as ITree).GetItems() != null;
        }

        /// <summary>
        /// Inserts node to tree
        /// </summary>
        public void InsertNewNode(TreeNode parent, object tag, int rowIndex, int index)
        {
            TreeNode inserteNode = new TreeNode(this, tag);
            if (index >= 0 && index < parent.Children.Count)
            {
                parent.Children.Insert(index, inserteNode);
            }
            else
            {
                // Index is invalid, add it to the end
                index = parent.Children.Count;
                parent.Children.Add(inserteNode);

            }
            IEnumerable children = GetChildren(inserteNode);
            inserteNode.ChildrenSource = children as INotifyCollectionChanged;
            inserteNode.HasChildren = HasChildren(inserteNode);
            // rowIndex is taken as the parent's row, and each earlier sibling takes its own row
            // plus the rows of its visible descendants.
            Rows.Insert(rowIndex + 1 + parent.Children.Take(index).Sum(sibling => 1 + sibling.VisibleChildrenCount), inserteNode);
        }
    }


    /// <summary>
    /// Derived Listview item to create an TreeGridList based on an ListView
    /// </summary>
    public class TreeGridListItem : ListViewItem, INotifyPropertyChanged
    {
        private TreeNode node;

        /// <summary>
        /// Treenode of the IdeParaServices
        /// </summary>
        public TreeNode Node
        {
            get { return node; }
            set { node = value; OnPropertyChanged("Node"); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TreeGridListItem()
        {
        }

        /// <summary>
        /// Set nodes state to item state on select
        /// </summary>
        protected override void OnSelected(RoutedEventArgs e)
        {
            if (node != null)
            {
                // The base handler runs only when a node is attached.
                base.OnSelected(e);
                node.IsSelected = IsSelected;
            }

            // The Selected event is always marked handled here, even when there is no node.
            e.Handled = true;
        }

        /// <summary>
        /// Set nodes state to item state on unselect
        /// </summary>
        protected override void OnUnselected(RoutedEventArgs e)
        {
            if (node != null)
            {
                base.OnUnselected(e);
                node.IsSelected = IsSelected;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Change focus on key hit
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Node != null)
            {
                switch (e.Key)
                {
                    case Key.Right:
                        {
                            e.Handled = true;

                            // Right expands a collapsed node and keeps focus on it. A second Right
                            // moves focus to the first child, if any.
                            if (!Node.IsExpanded)
                            {
                                Node.IsExpanded = true;
                                ChangeFocus(Node);
                            }
                            else
                            {
                                if (Node.Children.Count > 0)
                                {
                                    ChangeFocus(Node.Children[0]);
                                }
                            }
                            break;
                        }
                    case Key.Left:
                        {
                            e.Handled = true;

                            // Left on a non-expandable or collapsed node moves focus to the
                            // parent.
                            if (Node.IsExpanded && Node.IsExpandable)
                            {
                                Node.IsExpanded = false;
                                ChangeFocus(Node);
                            }
                            else
                            {
                                ChangeFocus(Node.Parent);
                            }
                            break;
                        }
                    case Key.Add:
                        {
                            // Add and Subtract are left unhandled on non-expandable nodes, so the
                            // base ListViewItem still receives them.
                            if (Node.IsExpandable)
                            {
                                e.Handled = true;
                                Node.IsExpanded = true;
                                ChangeFocus(Node);
                            }
                            break;
                        }
                    case Key.Subtract:
                        {
                            if (Node.IsExpandable)
                            {
                                e.Handled = true;
                                Node.IsExpanded = false;
                                ChangeFocus(Node);
                            }
                            break;
                        }
                }
            }

            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        private void ChangeFocus(TreeNode node)
        {
            var tree = node.Tree;
            if (tree != null)
            {
                var container = tree.ItemContainerGenerator.ContainerFromItem(node) as TreeGridListItem;
                if (container != null)
                {
                    container.Focus();
                }
                else
                {
                    // After an expand or collapse the container may not exist yet.
                    // ItemContainerGeneratorStatusChanged focuses it once containers are
                    // generated.
                    tree.PendingFocusNode = node;
                }
            }
        }

        /// <summary>
        /// Propety changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoke property changed event
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
