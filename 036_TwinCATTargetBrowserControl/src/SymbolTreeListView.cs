using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// A list that shows symbols as a tree: expanding a row inserts the rows of its sub-symbols
    /// below it, collapsing removes them again.
    /// </summary>
    public class SymbolTreeListView : ListView
    {
        /// <summary>
        /// The flat list shown. An expanded row's descendants follow it directly, each with a
        /// greater Level, and collapsing relies on this order.
        /// </summary>
        private readonly ObservableList<SymbolTreeItem> _rows = new ObservableList<SymbolTreeItem>();
        private ReadOnlyCollection<ISymbol> _symbols;
        private string _filter = "";

        public SymbolTreeListView()
        {
            ItemsSource = _rows;
        }

        public ReadOnlyCollection<ISymbol> Symbols
        {
            get { return _symbols; }
            // Every set rebuilds the rows from the top level, so all expansion is lost.
            set { _symbols = value; Fill(); }
        }

        /// <summary>
        /// Only top-level symbols whose path contains this text (any case) are shown.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            // Null becomes "", which every path contains, so all top-level symbols show.
            set { _filter = value ?? ""; Fill(); }
        }

        public List<ISymbol> SelectedSymbols
        {
            get { return SelectedItems.Cast<SymbolTreeItem>().Select(i => i.Symbol).ToList(); }
            set
            {
                SelectedItems.Clear();
                // Only rows now in the list can be selected, so symbols under collapsed or
                // filtered-out rows are skipped. The ToList snapshot is taken before SelectedItems
                // changes.
                foreach (SymbolTreeItem row in _rows.Where(r => value != null && value.Contains(r.Symbol)).ToList())
                    SelectedItems.Add(row);
            }
        }

        private void Fill()
        {
            _rows.Clear();
            if (_symbols == null)
                return;
            _rows.InsertRange(0, _symbols
                .Where(s => (s.InstancePath ?? "").ToUpperInvariant().Contains(_filter.ToUpperInvariant()))
                .Select(s => new SymbolTreeItem(s, 0, this)));
        }

        internal void OnExpandedChanged(SymbolTreeItem item)
        {
            int index = _rows.IndexOf(item);
            // A row no longer in the list, for example one dropped by Fill, is ignored.
            if (index < 0)
                return;
            if (item.IsExpanded)
            {
                // Only direct sub-symbols are inserted, each collapsed and one level deeper.
                _rows.InsertRange(index + 1, item.Symbol.SubSymbols.Select(s => new SymbolTreeItem(s, item.Level + 1, this)));
            }
            else
            {
                int count = 0;
                // Counts every following row deeper than the item, including expanded
                // grandchildren, up to the next row at its level or shallower. For example, an
                // item at level 0 with the next rows at levels 1, 2, 1, 0 gives a count of 3.
                while (index + 1 + count < _rows.Count && _rows[index + 1 + count].Level > item.Level)
                    count++;
                _rows.RemoveRange(index + 1, count);
            }
        }
    }

    /// <summary>
    /// A row of the tree list: a symbol at its depth.
    /// </summary>
    public class SymbolTreeItem : ModelBase
    {
        private readonly SymbolTreeListView _owner;
        private bool _isExpanded;

        internal SymbolTreeItem(ISymbol symbol, int level, SymbolTreeListView owner)
        {
            Symbol = symbol;
            Level = level;
            _owner = owner;
        }

        public ISymbol Symbol { get; private set; }

        public int Level { get; private set; }

        public bool CanExpand
        {
            get { return Symbol.SubSymbols != null && Symbol.SubSymbols.Count > 0; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Leaves never change state, and setting the same value does nothing, so the owner
                // hears only of real changes and never inserts the sub-rows twice.
                if (_isExpanded != value && CanExpand)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                    _owner.OnExpandedChanged(this);
                }
            }
        }
    }
}
