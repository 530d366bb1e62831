/*
 * Holds the editable list of filter rows for a record list and evaluates those rows against
 * records. Construction builds the tag-name list from five built-in names plus every tag name
 * found on the records, then seeds one first row and wires add, reset and remove commands; reset
 * and remove both leave at least one row in place. The shared _tagNames list is copied into each
 * FilterElementVM, and AddTagName, RemoveTagName and SetTagNames keep the rows' copies in step
 * with it. Apply filters records lazily by folding each row's match result with its AND or OR
 * connection, and Eval compares values as strings, dates or numbers.
 */
namespace TwinCAT.TargetBrowser.Control
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using TwinCAT.TargetBrowser.Definition;
    using TwinCAT.TargetBrowser.Utilities;

    internal class FilterDesignerVM : ModelBase
    {
        #region ### CONSTRUCTION ################################################################
        public FilterDesignerVM()
            : this(new List<RecordVM>())
        {
        }

        public FilterDesignerVM(IEnumerable<RecordVM> records)
        {
            // Colors are set before any row exists, so only the designer brushes are made here;
            // the first row takes ForegroundColor through its constructor below.
            SetColors(new TargetBrowserColors());
            // _filterElements is still empty here, so SetTagNames only fills the master list; the
            // first row copies that list when it is created.
            SetTagNames(records);

            // The list is always empty at this point, so exactly one row marked as first is added
            // and then selected.
            if (FilterElements.Count == 0)
            {
                FilterElements.Add(new FilterElementVM(_tagNames, ForegroundColor.Color, true));
            }
            SelectedIndex = 0;
            SelectedItem = FilterElements[0];

            AddFilterCmd = new RelayCommand(o =>
            {
                FilterElements.Add(new FilterElementVM(_tagNames, ForegroundColor.Color, false));
            });

            ResetFilterCmd = new RelayCommand(o =>
            {
                ResetElements();
            });

            RemoveFilterCmd = new RelayCommand(o =>
            {
                // A negative index means nothing is selected, so there is nothing to remove.
                if (SelectedIndex < 0)
                {
                    return;
                }
                if (SelectedIndex == 0 && FilterElements.Count == 0)
                {
                    return;
                }

                // After the removal, an empty list gets a fresh first row, and if the old head was
                // removed the new head gets the AND connection at combo position 0. The new
                // selection is the row above the removed one, or 0. Example: removing position 3
                // selects 2, while removing position 1 or 0 selects 0.
                var index = SelectedIndex;
                FilterElements.RemoveAt(SelectedIndex);
                if (FilterElements.Count == 0)
                {
                    FilterElements.Add(new FilterElementVM(_tagNames, ForegroundColor.Color, true));
                    index = 0;
                }
                else if (index == 0)
                {
                    FilterElements[0].Connection = ConnectionType.AND;
                    FilterElements[0].ConnectionIndex = 0;
                }
                SelectedIndex = index > 1 ? index - 1 : 0;
                SelectedItem = FilterElements[SelectedIndex];
            });

            // Subscribed only after the first row is added, so that add does not run the handler
            // and the lone row keeps its default EnabledRemoveBtn of false.
            _filterElements.CollectionChanged += _filterElements_CollectionChanged;
        }

        #endregion ### CONSTRUCTION ##############################################################        

        #region ### FIELDS ######################################################################
        /// <summary>
        /// Master tag-name list, passed to each row's constructor and SetTagNames; rows copy its
        /// items into their own collections.
        /// </summary>
        private List<String> _tagNames = new List<String>();
        private TargetBrowserColors _colors = new TargetBrowserColors();
        private SolidColorBrush _foregroundColor;
        private SolidColorBrush _backgroundColor;
        private SolidColorBrush _controlDarkColor;
        private SolidColorBrush _controlLightColor;
        /// <summary>
        /// Rows in display and evaluation order; Apply folds them front to back.
        /// </summary>
        private ObservableCollection<FilterElementVM> _filterElements = new ObservableCollection<FilterElementVM>();
        private ICommand _addFilterCmd;
        private ICommand _resetFilterCmd;
        private ICommand _removeFilterCmd;
        /// <summary>
        /// SelectedIndex and SelectedItem are stored separately; the commands and ResetElements set
        /// both together so they name the same row.
        /// </summary>
        private int _selectedIndex;
        private FilterElementVM _selectedItem;
        #endregion ### FIELDS ###################################################################        

        #region ### PROPERTIES ##################################################################

        /// <summary>
        /// Gets or sets the color of the foreground.
        /// </summary>
        /// <value>
        /// The color of the foreground.
        /// </value>
        public SolidColorBrush ForegroundColor
        {
            get
            {
                return this._foregroundColor;
            }

            set
            {
                // Brushes are compared by reference, so a new brush of the same color still raises
                // the change; every SetColors call creates new brushes and so raises it.
                if (this._foregroundColor != value)
                {
                    this._foregroundColor = value;
                    this.RaisePropertyChanged("ForegroundColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        public SolidColorBrush BackgroundColor
        {
            get
            {
                return this._backgroundColor;
            }

            set
            {
                if (this._backgroundColor != value)
                {
                    this._backgroundColor = value;
                    this.RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the control dark.
        /// </summary>
        /// <value>
        /// The color of the control dark.
        /// </value>
        public SolidColorBrush ControlDarkColor
        {
            get
            {
                return this._controlDarkColor;
            }
            set
            {
                if (this._controlDarkColor != value)
                {
                    this._controlDarkColor = value;
                    this.RaisePropertyChanged("ControlDarkColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the control light.
        /// </summary>
        /// <value>
        /// The color of the control light.
        /// </value>
        public SolidColorBrush ControlLightColor
        {
            get
            {
                return this._controlLightColor;
            }

            set
            {
                if (this._controlLightColor != value)
                {
                    this._controlLightColor = value;
                    this.RaisePropertyChanged("ControlLightColor");
                }
            }
        }

        /// <summary>
        /// list of all tag names found in records
        /// </summary>
        public ReadOnlyCollection<String> TagNames
        {
            get
            {
                // Returns a read-only wrapper over the live master list, so later additions and
                // removals show through it but callers cannot edit it.
                return _tagNames.AsReadOnly();
            }
        }

        /// <summary>
        /// list of all filter parameter
        /// </summary>
        public ObservableCollection<FilterElementVM> FilterElements
        {
            get
            {
                return _filterElements;
            }
        }

        /// <summary>
        /// selected index of a selected item
        /// </summary>
        public Int32 SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    RaisePropertyChanged("SelectedIndex");
                }
            }
        }

        /// <summary>
        /// selected item
        /// </summary>
        public FilterElementVM SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    RaisePropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// command for adding a new filter
        /// </summary>
        public ICommand AddFilterCmd
        {
            get
            {
                return _addFilterCmd;
            }
            set
            {
                // The command setters raise no change notification; the constructor assigns all
                // three once.
                if (value != _addFilterCmd)
                {
                    _addFilterCmd = value;
                }
            }
        }

        /// <summary>
        /// command for removing a filter
        /// </summary>
        public ICommand RemoveFilterCmd
        {
            get
            {
                return _removeFilterCmd;
            }
            set
            {
                if (value != _removeFilterCmd)
                {
                    _removeFilterCmd = value;
                }
            }
        }

        /// <summary>
        /// command for clearing all filter parameter
        /// </summary>
        public ICommand ResetFilterCmd
        {
            get
            {
                return _resetFilterCmd;
            }

            set
            {
                if (value != _resetFilterCmd)
                {
                    _resetFilterCmd = value;
                }
            }
        }

        #endregion ### PROPERTIES ###############################################################        

        #region ### PUBLIC FUNCTIONS ############################################################
        /// <summary>
        /// Changes the colors to the desired colors.
        /// </summary>
        /// <param name="colors"></param>
        public void SetColors(TargetBrowserColors colors)
        {
            // A null argument leaves all colors unchanged.
            if (colors == null)
            {
                return;
            }

            this.ForegroundColor = new SolidColorBrush(colors.TextColor);
            this.BackgroundColor = new SolidColorBrush(colors.BackgroundColor);
            this.ControlDarkColor = new SolidColorBrush(colors.ControlDarkBackground);
            this.ControlLightColor = new SolidColorBrush(colors.ControlLightBackground);

            // Pushes the new text brush to every existing row; a row whose value is flagged red
            // keeps that flag, as FilterElementVM.TextColor decides.
            foreach (var element in FilterElements)
            {
                element.TextColor = ForegroundColor;
            }
        }

        /// <summary>
        /// clears all filter parameter
        /// </summary>
        public void ResetElements()
        {
            // Rows are removed one at a time, and each removal raises CollectionChanged. The list
            // is then refilled with a single first row, which is selected, so the designer never
            // stays empty.
            while (_filterElements.Count > 0)
            {
                _filterElements.Remove(_filterElements[0]);
            }
            FilterElements.Add(new FilterElementVM(_tagNames, ForegroundColor.Color, true));
            SelectedIndex = 0;
            SelectedItem = FilterElements[0];
        }

        /// <summary>
        /// adds a new tag name to the tag list
        /// </summary>
        public void AddTagName(string name)
        {
            // Duplicate names are ignored. A new name is appended to the master list and to the
            // end of each row's list that does not already offer it.
            if (_tagNames.Find(x => x == name) == null)
            {
                _tagNames.Add(name);
                foreach (var element in _filterElements)
                {
                    var result = from element_name in element.TagNames
                                 where element_name == name
                                 select element_name;
                    if (result.Count() == 0)
                    {
                        element.TagNames.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// removes a tag name from the tag list
        /// </summary>
        public void RemoveTagName(string name)
        {
            // Unknown names are ignored. A row loses the name only when it holds exactly one copy;
            // the row's selected TagName is not changed.
            string item = _tagNames.Find(x => x == name);
            if (item != null)
            {
                _tagNames.Remove(item);
                foreach (var element in _filterElements)
                {
                    var tags = from element_name in element.TagNames
                               where element_name == name
                               select element_name;

                    if (tags.Count() == 1)
                    {
                        element.TagNames.Remove(tags.First());
                    }
                }
            }
        }

        /// <summary>
        /// set all tag names from a record list
        /// </summary>
        public void SetTagNames(IEnumerable<RecordVM> records)
        {
            // Rebuilt from scratch in a fixed order: the five built-in names first, then record
            // tag names in the order they are first met, each kept once. Example: records tagged
            // "Line","Shift" and "Line","Alarm" give Name, StartTime, EndTime, StartDate, EndDate,
            // Line, Shift, Alarm.
            _tagNames.Clear();
            _tagNames.Add("Name");
            _tagNames.Add("StartTime");
            _tagNames.Add("EndTime");
            _tagNames.Add("StartDate");
            _tagNames.Add("EndDate");

            if (records != null)
            {
                foreach (var record in records)
                {
                    foreach (var tag in record.Tags)
                    {
                        if (_tagNames.Find(x => x == tag.Name) == null)
                        {
                            _tagNames.Add(tag.Name);
                        }
                    }
                }
            }

            // Each row then gets a new copy and is moved to the first name, "Name". A row already
            // on "Name" keeps its value, while a row on any other tag switches and has its
            // TagValue reset to "Record0".
            foreach (var element in _filterElements)
            {
                element.SetTagNames(_tagNames);
            }
        }

        /// <summary>
        /// applies all filter parameter to the list
        /// </summary>
        public IEnumerable<RecordVM> Apply(ObservableCollection<RecordVM> records)
        {
            // Deferred query: nothing runs until it is enumerated, and each enumeration evaluates
            // the rows as they stand at that moment.
            return (from x in records
                    where Apply(x)
                    select x);
        }
        #endregion ### PUBLIC FUNCTIONS ##########################################################

        #region ### PRIVATE FUNCTIONS ###########################################################
        /// <summary>
        /// apply all filters to a record
        /// </summary>
        private bool Apply(RecordVM record)
        {
            // Starts at true and folds the rows in list order without precedence. Example: rows A
            // AND, B OR, C AND with outcomes false, true, false give true&false=false, then
            // false|true=true, then true&false=false. A first row set to OR leaves the start value
            // true whatever its own outcome.
            bool result = true;

            foreach (var element in _filterElements)
            {
                bool element_succeeded = false;
                if (element.TagName == "Name")
                {
                    // "Name" matches if either Name or Name2 of the record passes.
                    if (Eval(record.Name, element.TagValue, element.Operation) || Eval(record.Name2, element.TagValue, element.Operation))
                    {
                        element_succeeded = true;
                    }
                }
                else if (element.TagName == "ID")
                {
                    if (Eval(record.ID.ToString(), element.TagValue, element.Operation))
                    {
                        element_succeeded = true;
                    }
                }
                else if (element.TagName == "StartTime")
                {
                    if (Eval(record.StartTime.ToString(), element.TagValue, element.Operation))
                    {
                        element_succeeded = true;
                    }
                }
                else if (element.TagName == "EndTime")
                {
                    if (Eval(record.EndTime.ToString(), element.TagValue, element.Operation))
                    {
                        element_succeeded = true;
                    }
                }
                else if (element.TagName == "StartDate")
                {
                    // Date rows compare the short-date strings of the record time and the row's
                    // SelectedDate; TagValue is not used for them.
                    if (Eval(record.StartTime.ToShortDateString(), element.SelectedDate.ToShortDateString(), element.Operation))
                    {
                        element_succeeded = true;
                    }
                }
                else if (element.TagName == "EndDate")
                {
                    if (Eval(record.EndTime.ToShortDateString(), element.SelectedDate.ToShortDateString(), element.Operation))
                    {
                        element_succeeded = true;
                    }
                }

                // Record tags are checked as well, even after a built-in name matched, so a tag
                // carrying a built-in name can also make the row pass; the first passing tag ends
                // the search.
                foreach (var tag in record.Tags)
                {
                    if (element.TagName.Equals(tag.Name))
                    {
                        if (Eval(tag.Value, element.TagValue, element.Operation))
                        {
                            element_succeeded = true;
                            break;
                        }
                    }
                }

                if (element.Connection == ConnectionType.AND)
                {
                    result &= element_succeeded;
                }
                else
                {
                    result |= element_succeeded;
                }
            }
            return result;
        }

        /// <summary>
        /// evaluates a LHS and a RHS for a given operator
        /// </summary>
        private bool Eval(string lhs, string rhs, OperationType op)
        {
            // Both sides are lowercased and trimmed, so string operations ignore case and outer
            // spaces; both must be non-null, since ToLower is called on them. Example: " Record1 "
            // CONTAINS "rec" is true.
            String sLhs = lhs.ToLower().Trim();
            String sRhs = rhs.ToLower().Trim();

            // string compare
            if (op == OperationType.EQ)
            {
                return sLhs.Equals(sRhs);
            }
            if (op == OperationType.NE)
            {
                return !sLhs.Equals(sRhs);
            }
            if (op == OperationType.CONTAINS)
            {
                return sLhs.Contains(sRhs);
            }

            // number or date compare
            DateTime lhsDateTime;
            DateTime rhsDateTime;
            // Ordering operators try dates first, so a pair that parses as dates never reaches the
            // number comparison.
            if (DateTime.TryParse(sLhs, out lhsDateTime) &&
                DateTime.TryParse(sRhs, out rhsDateTime))
            {
                if (op == OperationType.GE)
                    return lhsDateTime >= rhsDateTime;
                if (op == OperationType.GT)
                    return lhsDateTime > rhsDateTime;
                if (op == OperationType.LE)
                    return lhsDateTime <= rhsDateTime;
                if (op == OperationType.LT)
                    return lhsDateTime < rhsDateTime;
            }
            else
            {
                // either one LHS or RHS value is not a date
                double lhsNumber = 0;
                double rhsNumber = 0;
                // Numbers are tried only when the date parse fails for either side. If neither
                // parse works for both sides, or op is none of GE, GT, LE and LT, the method falls
                // through to false.
                if (Double.TryParse(sLhs, out lhsNumber) && Double.TryParse(sRhs, out rhsNumber))
                {
                    if (op == OperationType.GE)
                        return lhsNumber >= rhsNumber;
                    if (op == OperationType.GT)
                        return lhsNumber > rhsNumber;
                    if (op == OperationType.LE)
                        return lhsNumber <= rhsNumber;
                    if (op == OperationType.LT)
                        return lhsNumber < rhsNumber;
                }
            }

            // compare not possible
            return false;
        }

        /// <summary>
        /// updates the enabled state of the remove buttons
        /// </summary>
        private void _filterElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A lone row cannot be removed, and with two or more rows every row is enabled. Going
            // from two rows to one disables the remaining row's button; while ResetElements
            // empties the list, the loop finds nothing to change.
            if (this.FilterElements.Count == 1)
            {
                this.FilterElements[0].EnabledRemoveBtn = false;
            }
            else
            {
                foreach (var element in this.FilterElements)
                {
                    element.EnabledRemoveBtn = true;
                }
            }
        }

        #endregion ### PRIVATE FUNCTIONS #########################################################
    }
}
