/*
 * Holds the startup list presetting rows for the confirm dialog as a sortable tree, along with
 * column layout state for the grid that shows them. RefreshView rebuilds the rows from
 * ProbeUnitPresettings, creating one PresettingItemViewModel per startup list item, each over a
 * new ParaViewModel for the channel. sortBy handles header clicks: it remembers the last header
 * and direction to toggle the sort order and reports the current state in SortedID. The name and
 * set value column widths are tied to their visibility properties, so a column that is not visible
 * reports width 0 and a visible one reports at least 50.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class StartuplistPresettingViewModel : ObservableObject, ITree
    {
        private string sortedID;
        private GridViewColumnHeader _lastHeaderClicked;
        /// <summary>
        /// Defaults to Ascending. The first click on any header sorts ascending, because that
        /// header differs from the still-null last header.
        /// </summary>
        private ListSortDirection _lastDirection;

        private Visibility menueItemNameGridColumVisibility;
        private Visibility menueItemSetValueUnitGridColumVisibility;
        /// <summary>
        /// Clears the rows before rebuilding, so they never accumulate across calls. presettings
        /// and its startup list must be non-null.
        /// </summary>
        public void RefreshView(ProbeUnitPresettings presettings, int nChn)
        {
            ItemViewModels.Clear();
            foreach (var item in presettings.StartuplistItemPresettingList)
            {
                PresettingItemViewModel presettingItemViewModel = new PresettingItemViewModel();
                presettingItemViewModel.Init(item, new ParaViewModel(item.Parameter, nChn, true));
                ItemViewModels.Add(presettingItemViewModel);
            }
        }
        SortableObservableCollection<PresettingItemViewModel> itemViewModels = new SortableObservableCollection<PresettingItemViewModel>();
        public virtual SortableObservableCollection<PresettingItemViewModel> ItemViewModels
        {
            get { return itemViewModels; }
            set { SetProperty(ref itemViewModels, value); }
        }

        public IEnumerable GetItems()
        {
            if (ItemViewModels == null || ItemViewModels.Count <= 0)
            {
                return null;
            }
            return ItemViewModels;
        }
        public ICommand SortRowCommand { get; set; }
        public string SortedID
        {
            get { return sortedID; }
            set { SetProperty(ref sortedID, value); }
        }

        /// <summary>
        /// Ignores anything that is not a header, and ignores the padding header. A new header, or
        /// the same header after a descending sort, sorts ascending; the same header after an
        /// ascending sort sorts descending. For example, clicking Name twice sets SortedID to
        /// NameUp and then NameDown.
        /// </summary>
        private void sortBy(object o)
        {
            GridViewColumnHeader header = o as GridViewColumnHeader;
            if (header != null && header.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
                if (header != _lastHeaderClicked || _lastDirection == ListSortDirection.Descending)
                {
                    direction = ListSortDirection.Ascending;
                    SortedID = header.Content?.ToString() + "Up";
                }
                else
                {
                    direction = ListSortDirection.Descending;
                    SortedID = header.Content?.ToString() + "Down";
                }
                // Requires the header to have content. Only the header texts Index and Name lead
                // to a sort.
                sort(header.Content.ToString(), direction);

                // When a different header is clicked, the previous header's template is cleared,
                // so only the current header keeps a custom template.
                if (_lastHeaderClicked != null && _lastHeaderClicked != header)
                {
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }
                _lastHeaderClicked = header;
                _lastDirection = direction;
            }

        }

        /// <summary>
        /// Collects the rows' ParaVM references into a new list and sorts it, by SortIndex for
        /// Index and by Name for Name. Any other header text does nothing.
        /// </summary>
        protected void sort(string header, ListSortDirection direction)
        {
            if (header == "Index")
            {
                SortableObservableCollection<ParaViewModel> list = new SortableObservableCollection<ParaViewModel>();
                foreach (var item in ItemViewModels)
                {
                    list.Add(item.ParaVM);
                }
                sort(list, vm => vm.SortIndex, direction);
            }
            else if (header == "Name")
            {
                SortableObservableCollection<ParaViewModel> list = new SortableObservableCollection<ParaViewModel>();
                foreach (var item in ItemViewModels)
                {
                    list.Add(item.ParaVM);
                }
                sort(list, vm => vm.Name, direction);
            }
        }

        /// <summary>
        /// Sorts one level, then recurses into each item's ParaViewModelItems with the same key and
        /// direction, so nested items are ordered the same way at every depth. A null or empty list
        /// ends the recursion.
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
                sort(list[i].ParaViewModelItems, func, direction);
            }

        }
        #region menuItem
        public Visibility MenueItemNameGridColumVisibility
        {
            get { return menueItemNameGridColumVisibility; }
            set
            {
                // A visibility change also raises a change for the width, because the width getter
                // depends on visibility.
                if (SetProperty(ref menueItemNameGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemNameGridColumWidth");
                }
            }
        }
        /// <summary>
        /// Stored width, default 300. The getter raises it to at least 50 while visible, so a
        /// stored 30 reads as 50.
        /// </summary>
        double menueItemNameGridColumWidth = 300;
        public double MenueItemNameGridColumWidth
        {
            get
            {
                // Any visibility other than Visible, including Hidden, reports a width of 0.
                if (MenueItemNameGridColumVisibility == Visibility.Visible)
                {
                    return menueItemNameGridColumWidth < 50 ? 50 : menueItemNameGridColumWidth;
                }
                return 0;
            }
            set
            {
                // Writes are dropped while the column is Collapsed, keeping the stored width for
                // when it returns. Writes while Hidden are stored.
                if (menueItemNameGridColumWidth == value || MenueItemNameGridColumVisibility == Visibility.Collapsed)
                {
                    return;
                }
                menueItemNameGridColumWidth = value;
                this.OnPropertyChanged("MenueItemNameGridColumWidth");
            }
        }
        /// <summary>
        /// Default width 160 for the set value and unit column, which follows the same minimum and
        /// visibility rules as the name column.
        /// </summary>
        double menueItemSetValueUnitGridColumWidth = 160;

        public Visibility MenueItemSetValueUnitGridColumVisibility
        {
            get { return menueItemSetValueUnitGridColumVisibility; }
            set
            {
                if (SetProperty(ref menueItemSetValueUnitGridColumVisibility, value))
                {
                    RaisePropertyChanged("MenueItemSetValueUnitGridColumWidth");
                }
            }
        }
        public double MenueItemSetValueUnitGridColumWidth
        {
            get
            {
                if (MenueItemSetValueUnitGridColumVisibility == Visibility.Visible)
                {
                    return menueItemSetValueUnitGridColumWidth < 50 ? 50 : menueItemSetValueUnitGridColumWidth;
                }
                return 0;
            }
            set
            {
                if (menueItemSetValueUnitGridColumWidth == value || MenueItemSetValueUnitGridColumVisibility == Visibility.Collapsed)
                {
                    return;
                }
                menueItemSetValueUnitGridColumWidth = value;
                this.OnPropertyChanged("MenueItemSetValueUnitGridColumWidth");
            }
        }
        #endregion
    }
}
