/*
 * Base node for a lazily loaded, filterable tree. Each node keeps its parent and an observable
 * child list, and a single shared placeholder child marks a node whose real children are not
 * loaded yet. Setting IsExpanded opens every ancestor and, on first use, swaps the placeholder for
 * whatever the derived LoadChildren adds. FilteredChildren passes the current filter text down to
 * each child and keeps children whose text matches it, with 'X' matching any character. Two
 * recursive searches collect descendants of a given type or find the selected one.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

using Privalix.TcDriveUICommon.ViewModels;

    public class TreeViewItemViewModel : ObservableObject
    {
        readonly ObservableCollection<TreeViewItemViewModel> _children;
        readonly TreeViewItemViewModel _parent;
        bool _isExpanded;
        bool _isSelected;

        CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// One placeholder shared by all trees and recognised by reference. It is built with the
        /// private constructor, so its own Children is null.
        /// </summary>
        static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        string childrenFilter = string.Empty;

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren = false)
        {
            this._parent = parent;
            this._children = new ObservableCollection<TreeViewItemViewModel>();
            // A lazy node starts with the placeholder as its only child, so HasDummyChild stays
            // true until the node is first expanded.
            if (lazyLoadChildren)
            {
                this._children.Add(DummyChild);
            }
        }

        private TreeViewItemViewModel()
        {
        }

        public CultureInfo Culture
        {
            get { return culture; }
            set { culture = value; }
        }

        public string Text { get; set; }

        string info;
        public string Info
        {
            get { return info; }
            set
            {
                // HasInfo is raised only when SetProperty reports that the value actually changed.
                if (this.SetProperty(ref info, value, "Info"))
                {
                    this.RaisePropertyChanged("HasInfo");
                }

            }
        }

        public bool HasInfo
        {
            get
            {
                return !string.IsNullOrEmpty(Info);
            }
        }

        bool isErrInfo;
        public bool IsErrInfo
        {
            get
            {
                return isErrInfo;
            }
            set
            {
                this.SetProperty(ref isErrInfo, value, "IsErrInfo");
            }
        }

        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get
            {
                return _children;
            }
        }

        /// <summary>
        /// Evaluated each time it is enumerated, and assigns the filter to every child it visits so
        /// deeper levels filter with the same text. Children with no text or no parent, including
        /// the placeholder, always pass. Otherwise the comparison is upper-cased and character by
        /// character, with 'X' on either side matching anything. For example, filter "ELX" keeps
        /// "EL7031" and filter "EK" drops it. A filter longer than the text is cut to the text
        /// length, so filter "EL7031A" keeps a child named "EL70".
        /// </summary>
        public IEnumerable<TreeViewItemViewModel> FilteredChildren
        {
            get
            {
                return this._children.Where(
                    vm =>
                    {
                        vm.ChildrenFilter = childrenFilter;
                        if (string.IsNullOrEmpty(childrenFilter) || string.IsNullOrEmpty(vm.Text) || vm.Parent == null)
                        {
                            return true;
                        }

                        string str = vm.Text.ToUpper();
                        string filter = childrenFilter.ToUpper();
                        if (filter.Length > str.Length)
                        {
                            filter = filter.Substring(0, str.Length);
                        }

                        for (int i = 0; i < filter.Length; i++)
                        {
                            if (str[i].Equals('X') || filter[i].Equals('X'))
                            {
                                continue;
                            }
                            if (!str[i].Equals(filter[i]))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    );
            }
        }

        /// <summary>
        /// Write-only. Raising FilteredChildren makes bound views enumerate the list again, which
        /// in turn pushes the filter one level further down.
        /// </summary>
        public string ChildrenFilter
        {
            set
            {
                childrenFilter = value;
                this.OnPropertyChanged("FilteredChildren");
                this.OnPropertyChanged("HasDummyChild");
            }
        }

        public bool HasDummyChild
        {
            get
            {
                // True only for an unloaded lazy node, where the placeholder is the sole child.
                return this.Children.Count == 1 && this.Children[0] == DummyChild;
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            // Expanding sets the parent's IsExpanded, which repeats up to the root; collapsing
            // does not propagate. The placeholder swap is not tied to the new value, so setting
            // false on an unloaded node also loads its children.
            set
            {
                this.SetProperty(ref _isExpanded, value, "IsExpanded");
            
                if (_isExpanded && _parent != null)
                {
                    _parent.IsExpanded = true;
                }

                if (this.HasDummyChild)
                {
                    this.Children.Remove(DummyChild);
                    this.LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                this.SetProperty(ref _isSelected, value, "IsSelected");
            }
        }

        private bool isEnabled=true;
        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                this.SetProperty(ref this.isEnabled, value, "IsEnabled");
            }
        }

        /// <summary>
        /// Called after the placeholder is removed, once per lazy node; the default adds nothing,
        /// leaving the node with no children.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Depth-first search. A child of type T is collected and not searched further, so T nodes
        /// nested under another T are skipped; other children are searched recursively. A null list
        /// is created on entry.
        /// </summary>
        public void LookupTargetChildren<T>(ref List<T> targetTypeChildren) where T : TreeViewItemViewModel
        {
            if (targetTypeChildren == null)
            {
                targetTypeChildren = new List<T>();
            }
            if (this.Children != null && this.Children.Count > 0)
            {
                foreach (TreeViewItemViewModel item in this.Children)
                {
                    if (item is T)
                    {
                        targetTypeChildren.Add((T)item);
                    }
                    else
                    {
                        item.LookupTargetChildren<T>(ref targetTypeChildren);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once when a result is already present, which also cuts short the deeper calls
        /// once something is found. Only selected children of type T are taken, and unselected T
        /// children are not searched inside.
        /// </summary>
        public void GetSelectedTargetType<T>(ref T selTargetType) where T : TreeViewItemViewModel
        {
            if (selTargetType!=null)
            {
                return;
            }
            if (this.Children != null)
            {
                foreach (TreeViewItemViewModel item in this.Children)
                {
                    if (item is T)
                    {
                        if (item.IsSelected)
                        {
                            selTargetType = (T)item;
                            return;
                        } 
                    }
                    else
                    {
                        item.GetSelectedTargetType<T>(ref selTargetType);
                    }
                }
            }
        }
    }
}
