/*
 * Provides the shared view-model logic for a tree-shaped parameter grid. Its rows are
 * ParaViewModel items, nested through their ParaViewModelItems collections and matched everywhere
 * by their Index strings. Commands built in the constructor route user actions to recursive
 * helpers: expanding or collapsing a TreeNode subtree, toggling column visibility, sorting by a
 * clicked column header and moving keyboard focus down. Sorting runs between StoreItemsForView and
 * ResumeStoredItems, which record expanded, Info and selected state by Index and apply it again
 * afterwards. Derived classes supply the per-column sort and react to selection changes through
 * SelectedTreeNodesChanged. Each column toggled by showGridColumn has a Visibility and Width
 * property pair; the width reads 0 while the column is not visible and at least 50 while it is.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Image = System.Windows.Controls.Image;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// T must derive from ParaViewModel so the recursive helpers can walk ParaViewModelItems and
    /// match rows by Index. The class fills Helper.ITree through GetItems and leaves the column
    /// sort and the reaction to selection changes to derived classes.
    /// </summary>
    public abstract class ParalistBaseViewModel<T> : ConnectivityBaseViewModel, Helper.ITree where T : ParaViewModel
    {
        #region public interface

        /// <summary>
        /// Passes a null parent and an empty name to the main constructor, so every command is
        /// still created for this form.
        /// </summary>
        public ParalistBaseViewModel() : this(null, "") { }

        #endregion public interface

        #region consctructors
        /// <summary>
        /// Wires each command to its private handler. The commands that use their parameter check
        /// its type first, so a binding that passes another kind of object does nothing instead of
        /// throwing.
        /// </summary>
        public ParalistBaseViewModel(DMBaseViewModel parentVM, string name)
            : base(parentVM, name)
        {
            // Expands the whole subtree under the TreeNode given as the command parameter; a null
            // or non-TreeNode parameter is ignored.
            this.ExpandAllItemsCommand = new RelayCommand(p =>
            {
                if (p != null && p is TreeNode)
                {
                    expandAllItems(p as TreeNode, true);
                }
            });

            // Runs the same walk as ExpandAllItemsCommand but sets IsExpanded to false on every
            // node reached.
            this.DeExpandAllItemsCommand = new RelayCommand(p =>
            {
                if (p != null && p is TreeNode)
                {
                    expandAllItems(p as TreeNode, false);
                }
            });

            // The parameter is the column key used by showGridColumn; for example "MinValue" flips
            // MenueItemMinValueGridColumVisibility between Visible and Collapsed.
            this.ShowGridColumnCommand = new RelayCommand(
                (p) =>
                {
                    if (p != null && p is string)
                        showGridColumn(p as string);
                });

            // The parameter is handed to sortBy unchecked; sortBy itself accepts only a
            // GridViewColumnHeader that has a Tag and is not the padding header.
            this.SortRowCommand = new RelayCommand(p =>
            {
                sortBy(p);
            });

            // The command parameter is not used; setting the trigger to true moves keyboard focus
            // down one element.
            this.KeyPressMoveToNextTextBoxCommand = new RelayCommand(p =>
            {
                this.KeyPressMoveToNextTextBoxTrigger = true;
            });
        }

        #endregion

        #region properties

        /// <summary>
        /// Holds the top-level rows only; nested rows live in each row's own ParaViewModelItems.
        /// </summary>
        private SortableObservableCollection<T> paraViewModelItems = new SortableObservableCollection<T>();
        /// <summary>
        /// Browsable(false) keeps the collection out of property grids. The setter replaces the
        /// whole collection with change notification through SetProperty.
        /// </summary>
        [Browsable(false)]
        public virtual SortableObservableCollection<T> ParaViewModelItems
        {
            get { return paraViewModelItems; }
            set { SetProperty(ref paraViewModelItems, value); }
        }
        #endregion


        #region collection expand/ collapse
        public ICommand ExpandAllItemsCommand { private set; get; }
        public ICommand DeExpandAllItemsCommand { private set; get; }

        /// <summary>
        /// Set to true by expandAllItems and ResumeStoredItems before they change IsExpanded, and
        /// set back to false in their finally blocks. Other code reads it only through
        /// CanIgnoreExpandedEvent.
        /// </summary>
        private bool canIgnoreExpandedEvent = false;
        public bool CanIgnoreExpandedEvent
        {
            get { return canIgnoreExpandedEvent; }
        }
        /// <summary>
        /// Depth-first walk over a TreeNode subtree. A null node does nothing. A node changes its
        /// own IsExpanded only when its Level is 0 or more, so a node at level -1 stays as it is
        /// while all its descendants still change. The cursor and the flag are reset in finally, so
        /// an exception thrown by a property setter does not leave the wait cursor in place.
        /// </summary>
        public void expandAllItems(TreeNode node, bool value)
        {
            // Saved so the previous override cursor, which may be null, is put back. In a
            // recursive call this saved value is the wait cursor set by the outer call, so only
            // the outermost call restores the original cursor.
            System.Windows.Input.Cursor c = Mouse.OverrideCursor;
            this.canIgnoreExpandedEvent = true;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (node != null)
                {
                    // Level -1 is the only negative level this check has to handle in practice;
                    // any node below level 0 keeps its current expansion.
                    if (node.Level > -1)
                    {
                        node.IsExpanded = value;
                    }
                    // Every child is visited at every depth, so the cost grows with the size of
                    // the whole subtree, not just with the number of direct children.
                    for (int i = 0; i < node.Children.Count; i++)
                    {
                        this.expandAllItems(node.Children[i], value);
                    }
                }
            }
            finally
            {
                this.canIgnoreExpandedEvent = false;
                Mouse.OverrideCursor = c;
            }

        }
        #endregion

        #region expand state, item info and selections

        /// <summary>
        /// Records filled by StoreItemsForView and consumed by ResumeStoredItems. All three are
        /// keyed by ParaViewModel.Index, so they still match after the same rows are reordered.
        /// They stay null until StoreItemsForView first runs, and the set helpers return early on a
        /// null list.
        /// </summary>
        List<string> expandedItems;
        List<Tuple<string, string>> itemsWithError;
        List<string> selectedItems;
        /// <summary>
        /// Replaces all three lists with new ones and then records state for every row at every
        /// depth. It must run before ResumeStoredItems; otherwise the resume finds null or already
        /// used lists and only calls SelectedTreeNodesChanged.
        /// </summary>
        protected void StoreItemsForView(SortableObservableCollection<T> collection)
        {
            this.expandedItems = new List<string>();
            this.itemsWithError = new List<Tuple<string, string>>();
            this.selectedItems = new List<string>();

            foreach (T paraVM in collection)
            {
                this.storeItems(paraVM);
            }
        }
        /// <summary>
        /// Pre-order walk. For each row it adds the Index if the row is expanded, adds the Index
        /// and Info pair if Info has text, and adds the Index if the row is selected. It then
        /// recurses into the child rows. Two rows that share an Index each add their own entry.
        /// </summary>
        private void storeItems(ParaViewModel vm)
        {
            if (vm.IsExpanded)
            {
                this.expandedItems.Add(vm.Index);
            }
            // Null and empty Info both count as no message, so only rows with Info text get their
            // Info set again on resume.
            if (vm.Info != null && vm.Info != String.Empty)
            {
                this.itemsWithError.Add(new Tuple<string, string>(vm.Index, vm.Info));
            }
            if (vm.IsSelected)
            {
                this.selectedItems.Add(vm.Index);
            }
            foreach (ParaViewModel paravm in vm.ParaViewModelItems)
            {
                this.storeItems(paravm);
            }
        }
        /// <summary>
        /// Applies the recorded state to each top-level row and its descendants, then calls
        /// SelectedTreeNodesChanged once so the derived class sees the restored selection. Entries
        /// are removed from the lists as they match, so a second call without a new
        /// StoreItemsForView does not apply them again.
        /// </summary>
        protected void ResumeStoredItems(SortableObservableCollection<T> collection)
        {
            // The flag is raised before any IsExpanded change below and cleared in finally, even
            // if a setter throws.
            this.canIgnoreExpandedEvent = true;
            try
            {
                foreach (T paraVM in collection)
                {
                    this.setExpandedItems(paraVM, this.expandedItems);
                    this.setItemsWithErrorInfo(paraVM, this.itemsWithError);
                    this.setSelectedItems(paraVM, this.selectedItems);
                }
                this.SelectedTreeNodesChanged();
            }
            finally
            {
                this.canIgnoreExpandedEvent = false;
            }
        }
        /// <summary>
        /// Each matched Index is removed from the list, so an entry goes to the first row with that
        /// Index in depth-first order. If two rows shared an Index, the record holds two entries
        /// and both rows are restored. Once the list is empty, each further call returns at once,
        /// which skips the rest of the tree.
        /// </summary>
        private void setExpandedItems(ParaViewModel paravm, List<string> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            // Contains and Remove compare strings by value, so a row matches whenever its Index
            // text equals a recorded one.
            if (list.Contains(paravm.Index))
            {
                list.Remove(paravm.Index);
                // A row that is already expanded has OnIsExpandedChanged called directly instead
                // of being assigned true again. A collapsed row is expanded through the IsExpanded
                // setter.
                if (paravm.IsExpanded)
                {
                    paravm.OnIsExpandedChanged();
                }
                else
                {
                    paravm.IsExpanded = true;
                }
            }
            for (int i = 0; i < paravm.ParaViewModelItems.Count; i++)
            {
                this.setExpandedItems(paravm.ParaViewModelItems[i], list);
            }
        }
        /// <summary>
        /// Restores Info text by Index and removes the matched pair, stopping once the list is
        /// empty, like setExpandedItems. Example: with the record [("2","range error")], the row
        /// whose Index is "2" gets Info "range error" and the list becomes empty. Rows with no
        /// match keep their current Info.
        /// </summary>
        private void setItemsWithErrorInfo(ParaViewModel paravm, List<Tuple<string, string>> list)
        {
            if (list == null || list.Count < 1)
            {
                return;
            }
            // FindIndex returns the position of the first pair with this Index, or -1 when none
            // matches.
            int index = list.FindIndex(p => p.Item1.Equals(paravm.Index));
            if (index >= 0)
            {
                paravm.Info = list[index].Item2;
                // Tuple equality compares both items, so this removes the first equal pair, which
                // is the one FindIndex just found.
                list.Remove(list[index]);
            }
            for (int i = 0; i < paravm.ParaViewModelItems.Count; i++)
            {
                this.setItemsWithErrorInfo(paravm.ParaViewModelItems[i], list);
            }
        }
        /// <summary>
        /// Only ever sets IsSelected to true; rows missing from the record keep whatever selection
        /// they already had.
        /// </summary>
        private void setSelectedItems(ParaViewModel paravm, List<string> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            if (list.Contains(paravm.Index))
            {
                list.Remove(paravm.Index);
                paravm.IsSelected = true;
            }
            for (int i = 0; i < paravm.ParaViewModelItems.Count; i++)
            {
                this.setSelectedItems(paravm.ParaViewModelItems[i], list);
            }
        }

        /// <summary>
        /// Raw selection handed over by the view. Each element is expected to be a TreeNode.
        /// </summary>
        protected IList selTreeNodes;
        /// <summary>
        /// Mirrors the view's selection onto the rows. The setter collects the distinct Index of
        /// each selected node whose Tag is a ParaViewModel, then walks all rows and sets IsSelected
        /// to whether the row's Index is in that set. A null or empty selection skips the walk and
        /// leaves IsSelected unchanged, but SelectedTreeNodesChanged is still called.
        /// </summary>
        public IList SelectedTreeNodes
        {
            get { return this.selTreeNodes; }
            set
            {
                this.selTreeNodes = value;
                this.OnPropertyChanged("SelectedTreeNodes");

                // The whole walk depends on this check. Clearing the selection therefore does not
                // deselect rows through this path.
                if (this.selTreeNodes != null && this.selTreeNodes.Count > 0)
                {
                    //create a list of indices to test if the indexed item should be selected
                    List<string> vms = new List<string>();
                    // Each element is cast to TreeNode, so an element of another type throws
                    // InvalidCastException. Nodes whose Tag is not a ParaViewModel add nothing.
                    foreach (object o in this.selTreeNodes)
                    {
                        // multi selected multi tree nodes could not been used by the element index
                        if (((TreeNode)o).Tag is ParaViewModel vm && (!vms.Contains(vm.Index)))
                        {
                            vms.Add(vm.Index);
                        }
                    }

                    //iterate over all ParaViewModel treeitems and set SelTreeNodes slected/unslected item
                    this.ParaViewModelItems.ForEach(vm =>
                    {
                        vm.IsSelected = vms.Contains(vm.Index);
                        vms.Remove(vm.Index);
                        foreach (ParaViewModel paravm in vm.ParaViewModelItems)
                        {
                            this.SelectChildrenParamViewModel(paravm, vms);
                        }
                    });
                }
                this.SelectedTreeNodesChanged();
            }
        }
        /// <summary>
        /// Called at the end of every SelectedTreeNodes assignment and of ResumeStoredItems;
        /// derived classes react to the current selection here.
        /// </summary>
        protected abstract void SelectedTreeNodesChanged();

        /// <summary>
        /// Applies the same rule as the top-level walk: set IsSelected from membership in
        /// aSelection, remove the Index, then recurse into the children.
        /// </summary>
        private void SelectChildrenParamViewModel(ParaViewModel para, List<string> aSelection)
        {
            para.IsSelected = aSelection.Contains(para.Index);
            aSelection.Remove(para.Index);
            foreach (ParaViewModel subpara in para.ParaViewModelItems)
            {
                this.SelectChildrenParamViewModel(subpara, aSelection);
            }
        }
        #endregion

        #region GridView focus
        /// <summary>
        /// Its handler sets KeyPressMoveToNextTextBoxTrigger to true.
        /// </summary>
        public ICommand KeyPressMoveToNextTextBoxCommand { get; set; }
        /// <summary>
        /// Write-only trigger. Setting it to true asks the element with keyboard focus to move
        /// focus to the next element below it. Setting false, or having no focused UIElement, does
        /// nothing. No value is stored, so each true assignment repeats the move.
        /// </summary>
        public bool KeyPressMoveToNextTextBoxTrigger
        {
            set
            {
                if (value)
                {
                    if (Keyboard.FocusedElement is UIElement focus)
                    {
                        focus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    }
                }
            }
        }
        #endregion

        #region helper
        /// <summary>
        /// Shows a message box owned by the main window. The text holds the row's Index and Name
        /// when o is a T, and a fixed text otherwise.
        /// </summary>
        private void showHelp(object o)
        {
            if (o != null && o is T)
            {
                T vm = o as T;
                MessageBox.Show(Application.Current.MainWindow, vm.Index + ",     " + vm.Name + Environment.NewLine + "wait for further information...");
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "no element selected");
            }
        }
        #endregion

        #region sorting
        public ICommand SortRowCommand { get; set; }
        /// <summary>
        /// The previous sort's header and direction; together they decide whether the next click on
        /// the same header flips the order.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        /// <summary>
        /// Holds the sorted column's Tag followed by "Up" or "Down", for example "NameUp", with
        /// change notification.
        /// </summary>
        private string sortedID;
        public string SortedID
        {
            get { return sortedID; }
            set { SetProperty(ref sortedID, value); }
        }
        /// <summary>
        /// Clicks toggle the direction per header. A new header, or the same header after a
        /// descending sort, sorts ascending; the same header after an ascending sort sorts
        /// descending. Example: clicking Name three times gives NameUp, NameDown, NameUp, while
        /// Name then Access gives NameUp then AccessUp. Because _lastHeaderClicked starts null, the
        /// first click always sorts ascending.
        /// </summary>
        private void sortBy(object o)
        {
            // The padding header fills space beyond the last column and is not a sortable column,
            // so clicks on it and on headers without a Tag are ignored.
            if (o is GridViewColumnHeader header && header.Tag != null && header.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                if (header != _lastHeaderClicked || _lastDirection == ListSortDirection.Descending)
                {
                    direction = ListSortDirection.Ascending;
                    SortedID = header.Tag.ToString() + "Up";
                }
                else
                {
                    direction = ListSortDirection.Descending;
                    SortedID = header.Tag.ToString() + "Down";
                }

                // The order store, sort, resume must stay as it is. The record is keyed by Index,
                // so expansion, Info text and selection are applied again after the rows move.
                this.StoreItemsForView(this.ParaViewModelItems);
                this.sort(header.Tag.ToString(), direction);
                this.ResumeStoredItems(this.ParaViewModelItems);

                // When the header changes, the previous column's HeaderTemplate is cleared, so
                // only the header just clicked can keep a template.
                if (_lastHeaderClicked != null && _lastHeaderClicked != header)
                {
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }
                _lastHeaderClicked = header;
                _lastDirection = direction;
            }
        }
        /// <summary>
        /// Implemented by derived classes. The header argument is the clicked column's Tag
        /// converted to a string.
        /// </summary>
        protected abstract void sort(string header, ListSortDirection direction);

        /// <summary>
        /// Sorts one level ascending or descending with func as the key, then recurses into each
        /// row's children. Rows stay under their parent, and every level is ordered by the same
        /// key. A null or empty level ends that branch.
        /// </summary>
        protected void sort<TKey>(SortableObservableCollection<ParaViewModel> list, Func<ParaViewModel, TKey> func, ListSortDirection direction)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            if (direction == ListSortDirection.Ascending)
            {
                list.Sort(func);
            }
            else
            {
                list.SortDescending(func);
            }
            for (int i = 0; i < list.Count; i++)
            {
                this.sort(list[i].ParaViewModelItems, func, direction);
            }
        }
        #endregion

        #region GridViewColumn Visibility
        /// <summary>
        /// The image is fetched from PictureDb under the key "Check" on every read.
        /// </summary>
        public ImageSource CheckSymbol
        {
            get { return PictureDb.GetXamlPic("Check"); }
        }
        public ICommand ShowGridColumnCommand { get; set; }

        /// <summary>
        /// Toggles the column named by p: Visible becomes Collapsed, and any other state, including
        /// Hidden, becomes Visible. The key "SetValue" drives the SetValueUnit properties. An
        /// unknown key changes nothing.
        /// </summary>
        private void showGridColumn(string p)
        {
            switch (p)
            {
                case "Name":
                    if (this.MenueItemNameGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemNameGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemNameGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "ActValue":
                    if (this.MenueItemActValueGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemActValueGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemActValueGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case"SetValue":
                    if (this.MenueItemSetValueUnitGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemSetValueUnitGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemSetValueUnitGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "DefaultValue":
                    if (this.MenueItemDefaultValueGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemDefaultValueGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemDefaultValueGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "MinValue":
                    if (this.MenueItemMinValueGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemMinValueGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemMinValueGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "MaxValue":
                    if (this.MenueItemMaxValueGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemMaxValueGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemMaxValueGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "Access":
                    if (this.MenueItemAccessGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemAccessGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemAccessGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "BitSize":
                    if (this.MenueItemBitSizeGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemBitSizeGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemBitSizeGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "BitOffset":
                    if (this.MenueItemBitOffsetGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemBitOffsetGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemBitOffsetGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "DataType":
                    if (this.MenueItemDataTypeGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemDataTypeGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemDataTypeGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "OldValue":
                    if (this.MenueItemOldValueGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemOldValueGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemOldValueGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "NewValue":
                    if (this.MenueItemNewValueGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemNewValueGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemNewValueGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "ScalingOffline":
                    if (this.MenueItemScalingOfflineGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemScalingOfflineGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemScalingOfflineGridColumVisibility = Visibility.Visible;
                    }
                    break;
                case "ScalingOnline":
                    if (this.MenueItemScalingOnlineGridColumVisibility == Visibility.Visible)
                    {
                        this.MenueItemScalingOnlineGridColumVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.MenueItemScalingOnlineGridColumVisibility = Visibility.Visible;
                    }
                    break;
            }
        }

        /// <summary>
        /// Name column, visible at start. Each Visibility setter raises the matching Width change
        /// only when SetProperty reports a new value, so the bound width is read again and yields 0
        /// or the stored width.
        /// </summary>
        private Visibility menueItemNameGridColumVisibility = Visibility.Visible;
        public Visibility MenueItemNameGridColumVisibility
        {
            get { return this.menueItemNameGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemNameGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemNameGridColumWidth");
                }
            }
        }
        /// <summary>
        /// Stored width, starting at 300, which stays in place while the column is hidden.
        /// </summary>
        private double menueItemNameGridColumWidth = 300;
        public double MenueItemNameGridColumWidth
        {
            // Visible: the stored width, raised to at least 50; not visible: 0. Example: stored 30
            // reads 50, stored 300 reads 300, and a collapsed column reads 0.
            get { return (this.MenueItemNameGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemNameGridColumWidth, 50) : 0; }
            set
            {
                // Writes are ignored while the column is Collapsed, so a 0 written back then does
                // not replace the width used when the column is shown again. Values below 50 are
                // stored as given and only raised to 50 when read.
                if (this.menueItemNameGridColumWidth != value && this.menueItemNameGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemNameGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemNameGridColumWidth");
                }
            }
        }
        /// <summary>
        /// ActValue column, visible at start with a stored width of 160; it follows the same rules
        /// as the Name pair.
        /// </summary>
        private Visibility menueItemActValueGridColumVisibility = Visibility.Visible;
        public Visibility MenueItemActValueGridColumVisibility
        {
            get { return this.menueItemActValueGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemActValueGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemActValueGridColumWidth");
                }
            }
        }
        private double menueItemActValueGridColumWidth = 160;
        public double MenueItemActValueGridColumWidth
        {
            get { return (this.MenueItemActValueGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemActValueGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemActValueGridColumWidth != value && this.menueItemActValueGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemActValueGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemActValueGridColumWidth");
                }
            }
        }
        /// <summary>
        /// Toggled by the "SetValue" key in showGridColumn; visible at start with a stored width of
        /// 160.
        /// </summary>
        private Visibility menueItemSetValueUnitGridColumVisibility = Visibility.Visible;
        public Visibility MenueItemSetValueUnitGridColumVisibility
        {
            get { return this.menueItemSetValueUnitGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemSetValueUnitGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemSetValueUnitGridColumWidth");
                }
            }
        }

        private double menueItemSetValueUnitGridColumWidth = 160;
        public double MenueItemSetValueUnitGridColumWidth
        {
            get { return (this.MenueItemSetValueUnitGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemSetValueUnitGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemSetValueUnitGridColumWidth != value && this.menueItemSetValueUnitGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemSetValueUnitGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemSetValueUnitGridColumWidth");
                }
            }
        }

        /// <summary>
        /// DefaultValue column, collapsed at start, so its width reads 0 until it is shown. Its
        /// stored 70 is above the 50 floor and is then returned unchanged.
        /// </summary>
        private Visibility menueItemDefaultValueGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemDefaultValueGridColumVisibility
        {
            get { return this.menueItemDefaultValueGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemDefaultValueGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemDefaultValueGridColumWidth");
                }
            }
        }
        private double menueItemDefaultValueGridColumWidth = 70;
        public double MenueItemDefaultValueGridColumWidth
        {
            get { return (this.MenueItemDefaultValueGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemDefaultValueGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemDefaultValueGridColumWidth != value && this.menueItemDefaultValueGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemDefaultValueGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemDefaultValueGridColumWidth");
                }
            }
        }
        /// <summary>
        /// MinValue column, collapsed at start with a stored width of 70; the getter and setter
        /// follow the same rules as the Name pair.
        /// </summary>
        private Visibility menueItemMinValueGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemMinValueGridColumVisibility
        {
            get { return this.menueItemMinValueGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemMinValueGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemMinValueGridColumWidth");
                }
            }
        }
        private double menueItemMinValueGridColumWidth = 70;
        public double MenueItemMinValueGridColumWidth
        {
            get { return (this.MenueItemMinValueGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemMinValueGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemMinValueGridColumWidth != value && this.menueItemMinValueGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemMinValueGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemMinValueGridColumWidth");
                }
            }
        }
        /// <summary>
        /// MaxValue column, collapsed at start with a stored width of 70.
        /// </summary>
        private Visibility menueItemMaxValueGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemMaxValueGridColumVisibility
        {
            get { return this.menueItemMaxValueGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemMaxValueGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemMaxValueGridColumWidth");
                }
            }
        }
        private double menueItemMaxValueGridColumWidth = 70;
        public double MenueItemMaxValueGridColumWidth
        {
            get { return (this.MenueItemMaxValueGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemMaxValueGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemMaxValueGridColumWidth != value && this.menueItemMaxValueGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemMaxValueGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemMaxValueGridColumWidth");
                }
            }
        }
        /// <summary>
        /// Access column, collapsed at start with a stored width of 70.
        /// </summary>
        private Visibility menueItemAccessGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemAccessGridColumVisibility
        {
            get { return this.menueItemAccessGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemAccessGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemAccessGridColumWidth");
                }
            }
        }
        private double menueItemAccessGridColumWidth = 70;
        public double MenueItemAccessGridColumWidth
        {
            get { return (this.MenueItemAccessGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemAccessGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemAccessGridColumWidth != value && this.menueItemAccessGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemAccessGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemAccessGridColumWidth");
                }
            }
        }
        /// <summary>
        /// BitSize column, collapsed at start with a stored width of 70.
        /// </summary>
        private Visibility menueItemBitSizeGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemBitSizeGridColumVisibility
        {
            get { return this.menueItemBitSizeGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemBitSizeGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemBitSizeGridColumWidth");
                }
            }
        }
        private double menueItemBitSizeGridColumWidth = 70;
        public double MenueItemBitSizeGridColumWidth
        {
            get { return (this.MenueItemBitSizeGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemBitSizeGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemBitSizeGridColumWidth != value && this.menueItemBitSizeGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemBitSizeGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemBitSizeGridColumWidth");
                }
            }
        }
        /// <summary>
        /// BitOffset column, collapsed at start with a stored width of 70.
        /// </summary>
        private Visibility menueItemBitOffsetGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemBitOffsetGridColumVisibility
        {
            get { return this.menueItemBitOffsetGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemBitOffsetGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemBitOffsetGridColumWidth");
                }
            }
        }
        private double menueItemBitOffsetGridColumWidth = 70;
        public double MenueItemBitOffsetGridColumWidth
        {
            get { return (this.MenueItemBitOffsetGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemBitOffsetGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemBitOffsetGridColumWidth != value && this.menueItemBitOffsetGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemBitOffsetGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemBitOffsetGridColumWidth");
                }
            }
        }
        /// <summary>
        /// DataType column, collapsed at start with a stored width of 70.
        /// </summary>
        private Visibility menueItemDataTypeGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemDataTypeGridColumVisibility
        {
            get { return this.menueItemDataTypeGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemDataTypeGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemDataTypeGridColumWidth");
                }
            }
        }
        private double menueItemDataTypeGridColumWidth = 70;
        public double MenueItemDataTypeGridColumWidth
        {
            get { return (this.MenueItemDataTypeGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemDataTypeGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemDataTypeGridColumWidth != value && this.menueItemDataTypeGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemDataTypeGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemDataTypeGridColumWidth");
                }
            }
        }
        /// <summary>
        /// OldValue column, collapsed at start with a stored width of 70.
        /// </summary>
        private Visibility menueItemOldValueGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemOldValueGridColumVisibility
        {
            get { return this.menueItemOldValueGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemOldValueGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemOldValueGridColumWidth");
                }
            }
        }
        private double menueItemOldValueGridColumWidth = 70;
        public double MenueItemOldValueGridColumWidth
        {
            get { return (this.MenueItemOldValueGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemOldValueGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemOldValueGridColumWidth != value && this.menueItemOldValueGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemOldValueGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemOldValueGridColumWidth");
                }
            }
        }
        /// <summary>
        /// NewValue column, collapsed at start with a stored width of 70.
        /// </summary>
        private Visibility menueItemNewValueGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemNewValueGridColumVisibility
        {
            get { return this.menueItemNewValueGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemNewValueGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemNewValueGridColumWidth");
                }
            }
        }
        private double menueItemNewValueGridColumWidth = 70;
        public double MenueItemNewValueGridColumWidth
        {
            get { return (this.MenueItemNewValueGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemNewValueGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemNewValueGridColumWidth != value && this.menueItemNewValueGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemNewValueGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemNewValueGridColumWidth");
                }
            }
        }
        /// <summary>
        /// ScalingOnline column, collapsed at start with a stored width of 160.
        /// </summary>
        private Visibility menueItemScalingOnlineGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemScalingOnlineGridColumVisibility
        {
            get { return this.menueItemScalingOnlineGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemScalingOnlineGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemScalingOnlineGridColumWidth");
                }
            }
        }
        private double menueItemScalingOnlineGridColumWidth = 160;
        public double MenueItemScalingOnlineGridColumWidth
        {
            // Reads the visibility field instead of the property; since the property returns that
            // field, the result is the same.
            get { return (this.menueItemScalingOnlineGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemScalingOnlineGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemScalingOnlineGridColumWidth != value && this.menueItemScalingOnlineGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemScalingOnlineGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemScalingOnlineGridColumWidth");
                }
            }
        }
        /// <summary>
        /// ScalingOffline column, collapsed at start with a stored width of 160; its width getter
        /// also reads the field directly.
        /// </summary>
        private Visibility menueItemScalingOfflineGridColumVisibility = Visibility.Collapsed;
        public Visibility MenueItemScalingOfflineGridColumVisibility
        {
            get { return this.menueItemScalingOfflineGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemScalingOfflineGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemScalingOfflineGridColumWidth");
                }
            }
        }
        private double menueItemScalingOfflineGridColumWidth = 160;
        public double MenueItemScalingOfflineGridColumWidth
        {
            get { return (this.menueItemScalingOfflineGridColumVisibility == System.Windows.Visibility.Visible) ? Math.Max(this.menueItemScalingOfflineGridColumWidth, 50) : 0; }
            set
            {
                if (this.menueItemScalingOfflineGridColumWidth != value && this.menueItemScalingOfflineGridColumVisibility != System.Windows.Visibility.Collapsed)
                {
                    this.menueItemScalingOfflineGridColumWidth = value;
                    this.OnPropertyChanged("MenueItemScalingOfflineGridColumWidth");
                }
            }
        }
        #endregion

        #region ITree
        /// <summary>
        /// Helper.ITree entry point. It returns the top-level rows, or null instead of an empty
        /// sequence when the collection is null or has no rows, so callers must check for null.
        /// </summary>
        public IEnumerable GetItems()
        {
            return ((this.ParaViewModelItems != null) && (this.ParaViewModelItems.Count > 0)) ? this.ParaViewModelItems : null;
        }
        #endregion

        #region scroll position

        private double fScrollPosition = 0;

        /// <summary>
        /// Stores the scroll offset with change notification, starting at 0.
        /// </summary>
        public double ScrollPosition
        {
            get { return this.fScrollPosition; }
            set { SetProperty(ref fScrollPosition, value); }
        }

        #endregion
    }
}
