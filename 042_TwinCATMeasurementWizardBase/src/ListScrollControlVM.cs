using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Extensibility.Interop;

namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// A list (or tree) of entries with one selected point (index in DataList) and, in multiple
    /// selection mode, a set of selected items.
    /// </summary>
    public class ListScrollControlVM : ModelBase
    {
        private int selectedPoint = -1;
        private IScrollData selectedItem;

        public ListScrollControlVM()
        {
            DataList.CollectionChanged += (s, e) =>
            {
                foreach (var removed in e.OldItems?.OfType<IScrollData>() ?? Enumerable.Empty<IScrollData>())
                    SelectedItems.Remove(removed);
                if (selectedPoint >= DataList.Count)
                    SelectedPoint = DataList.Count - 1;
                RaisePropertyChanged(nameof(ListContent));
            };
        }

        public IScrollDataCollection DataList { get; } = new ScrollDataCollection();

        /// <summary>
        /// The entries as shown: the list with the children of the expanded entries.
        /// </summary>
        public IList<ScrollDataBase> ListContent => Flatten(DataList, false).OfType<ScrollDataBase>().ToList();

        public IScrollDataCollection SelectedItems { get; set; } = new ScrollDataCollection();

        public ConversationSelectionMode ConvSelMode { get; set; } = ConversationSelectionMode.SelectSingle;

        public event EventHandler<IntEventArg> SelectedPointChanged;

        public event EventHandler<ScrollDataEventArgs> SelectedItemChanged;

        /// <summary>
        /// Index of the selected entry of DataList (-1: none). A disabled or unselectable entry
        /// cannot be selected.
        /// </summary>
        public int SelectedPoint
        {
            get { return selectedPoint; }
            set
            {
                if (value < -1 || value >= DataList.Count)
                    return;
                if (value >= 0 && DataList[value] is ScrollDataBase entry && (!entry.IsEnabled || !entry.Selectable))
                    return;
                if (selectedPoint == value)
                    return;
                selectedPoint = value;
                RaisePropertyChanged(nameof(SelectedPoint));
                SelectedItem = value >= 0 ? DataList[value] : null;
                SelectedPointChanged?.Invoke(this, new IntEventArg(value));
            }
        }

        /// <summary>
        /// The selected entry, in the list or anywhere in its tree.
        /// </summary>
        public IScrollData SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem == value)
                    return;
                if (selectedItem is ScrollDataBase old)
                    old.IsSelected = false;
                selectedItem = value;
                if (value is ScrollDataBase entry)
                    entry.IsSelected = true;
                if (ConvSelMode == ConversationSelectionMode.SelectSingle)
                    SelectedItems.Clear();
                if (value != null && !SelectedItems.Contains(value))
                    SelectedItems.Add(value);
                int index = value == null ? -1 : DataList.ToList().IndexOf(value);
                if (index != selectedPoint && (index >= 0 || value == null))
                {
                    selectedPoint = index;
                    RaisePropertyChanged(nameof(SelectedPoint));
                }
                RaisePropertyChanged(nameof(SelectedItem));
                SelectedItemChanged?.Invoke(this, new ScrollDataEventArgs(value));
            }
        }

        /// <summary>
        /// Selects an entry of the tree and expands the entries above it.
        /// </summary>
        public void SelectTreeNode(IScrollData node)
        {
            if (node == null)
            {
                SelectedItem = null;
                return;
            }
            var path = new List<IScrollData>();
            if (!FindPath(DataList, node, path))
                return;
            foreach (var parent in path.Take(path.Count - 1).OfType<ScrollDataBase>())
                parent.IsExpanded = true;
            SelectedItem = node;
        }

        /// <summary>
        /// Selects the entries of type T that stand for one of the objects.
        /// </summary>
        public void SelectObjectMember<T>(IEnumerable<object> objects) where T : ScrollDataBase
        {
            var set = new HashSet<object>(objects ?? Enumerable.Empty<object>());
            Select(Flatten(DataList, true).OfType<T>().Where(x => set.Contains(x.DataObject)));
        }

        /// <summary>
        /// Selects the entries of type T that stand for none of the objects.
        /// </summary>
        public void SelectExceptObjectMember<T>(IEnumerable<object> objects) where T : ScrollDataBase
        {
            var set = new HashSet<object>(objects ?? Enumerable.Empty<object>());
            Select(Flatten(DataList, true).OfType<T>().Where(x => !set.Contains(x.DataObject)));
        }

        private void Select(IEnumerable<IScrollData> items)
        {
            SelectedItems.Clear();
            foreach (var item in items)
                SelectedItems.Add(item);
        }

        private static IEnumerable<IScrollData> Flatten(IEnumerable<IScrollData> items, bool all)
        {
            foreach (var item in items)
            {
                yield return item;
                if (item.Children != null && (all || (item as ScrollDataBase)?.IsExpanded == true))
                    foreach (var child in Flatten(item.Children, all))
                        yield return child;
            }
        }

        private static bool FindPath(IEnumerable<IScrollData> items, IScrollData node, List<IScrollData> path)
        {
            foreach (var item in items)
            {
                path.Add(item);
                if (item == node || (item.Children != null && FindPath(item.Children, node, path)))
                    return true;
                path.RemoveAt(path.Count - 1);
            }
            return false;
        }

        /// <summary>
        /// Enables all entries.
        /// </summary>
        public void EnableAll()
        {
            foreach (var entry in DataList.OfType<ScrollDataBase>())
                entry.IsEnabled = true;
        }

        /// <summary>
        /// Disables count entries from start on (fewer where the list ends).
        /// </summary>
        public void DisableRange(int start, int count)
        {
            for (int i = Math.Max(0, start); i < DataList.Count && i - start < count; i++)
                if (DataList[i] is ScrollDataBase entry)
                    entry.IsEnabled = false;
        }
    }
}
