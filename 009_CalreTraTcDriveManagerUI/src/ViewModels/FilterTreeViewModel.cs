/*
 * Represents one node of a filter tree and keeps the selection of ancestors and descendants
 * consistent. Selecting a node selects its whole parent chain, and clearing a node clears all its
 * descendants. Selecting a parent does not select its children. Text, Name and IsEnabled notify on
 * change, and Tag carries caller data.
 */
using System;
using System.Collections.ObjectModel;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class FilterTreeViewModel : ObservableObject
    {
        #region Construction
        public FilterTreeViewModel() : this(null) { }
        
        public FilterTreeViewModel(FilterTreeViewModel parent)
        {
            _parent = parent;
            Items = new ObservableCollection<FilterTreeViewModel>();
        }
        #endregion

        #region DataMember
        FilterTreeViewModel _parent;
        string _text = string.Empty;
        string _name = string.Empty;
        bool _isSelected = false;
        bool _enable = true;
        #endregion

        #region Properties
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The equality check stops the recursion. For example, in A > B > C, selecting C
                // selects B and then A, and A and B raise their notifications before C does.
                // Clearing A clears B, which clears C.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    if (_isSelected)
                    {
                        if (_parent != null)
                            _parent.IsSelected = true;
                    }
                    else
                    {
                        if (Items.Count > 0)
                        {
                            foreach (FilterTreeViewModel n in Items)
                            {
                                n.IsSelected = false;
                            }
                        }
                    }                   
                    RaisePropertyChanged("IsSelected");
                    // Runs after the notification, and only on nodes whose
                    // ShouldInvokeIsSelectedAction is true, which is false by default. Nodes
                    // changed by propagation follow the same rule.
                    if (IsSelectedAction != null && ShouldInvokeIsSelectedAction)
                        IsSelectedAction.Invoke();
                }
            }
        }

        bool shouldInvokeIsSelectedAction;
        public bool ShouldInvokeIsSelectedAction
        {
            get { return shouldInvokeIsSelectedAction; }
            set
            {
                shouldInvokeIsSelectedAction = value;
            }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value, "Text"); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }

        public bool IsEnabled
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value, "IsEnabled"); }
        }

        public ObservableCollection<FilterTreeViewModel> Items { get; private set; }
        public Action IsSelectedAction { get; set; }
        public object Tag { get; set; }
        #endregion
    }
}
