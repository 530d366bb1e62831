/*
 * Models one filter row: which tag it tests, the operation and connection chosen for it, the value
 * to compare against, and which input controls are visible. Setting TagName runs SetVisibilities,
 * which switches between the date picker and the text box and writes a default TagValue for the
 * chosen tag. Setting TagValue validates the value against the tag's format and colors it red when
 * it fails. The static OperationsEnum and ConnectionsEnum lists pair display strings with enum
 * values and are shared by every row, while IsFirst, fixed at construction, decides whether the
 * row shows its label or its combo box.
 */
namespace TwinCAT.TargetBrowser.Control
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;
    using TwinCAT.TargetBrowser.Utilities;
    using TwinCAT.TargetBrowser.Utilities.Units;

    /// <summary>
    /// Pairs an operator's display text with its OperationType for selection lists.
    /// </summary>
    internal class OperationVM
    {
        public string OperationString { get; set; }
        public OperationType Operation { get; set; }
    }

    /// <summary>
    /// Pairs a connection's display text with its ConnectionType.
    /// </summary>
    internal class ConnectionVM
    {
        public string ConnectionString { get; set; }
        public ConnectionType Connection { get; set; }
    }

    internal class FilterElementVM : ModelBase
    {
        #region ### FIELDS ########################################################################
        /// <summary>
        /// Operation and Connection are stored apart from their index counterparts; no setter in
        /// this class updates one from the other.
        /// </summary>
        private OperationType _operation;
        private ConnectionType _connection;
        private int _tagNameIndex;
        private int _operationIndex;
        private int _connectionIndex;
        /// <summary>
        /// Fixed at construction, since IsFirst has no setter, so a row never switches between
        /// first and non-first.
        /// </summary>
        private bool _isFirst = true;
        private string _tagName = "";
        private string _tagValue = "";
        private DateTime _selectedDate = DateTime.Now;
        /// <summary>
        /// Placeholder brushes, replaced in the constructor.
        /// </summary>
        private SolidColorBrush _textColor = new SolidColorBrush(Colors.Black);
        private SolidColorBrush _tagValueColor = new SolidColorBrush(Colors.Black);
        private Visibility _labelVisiblity;
        /// <summary>
        /// Both start collapsed; SetVisibilities runs in the constructor, so they are settled
        /// before the row is used.
        /// </summary>
        private Visibility _comboBoxVisibility = Visibility.Collapsed;
        private Visibility _datePickerVisibility = Visibility.Collapsed;
        private Visibility _textBoxVisibility;
        private bool _enabledRemoveBtn;
        #endregion ### FIELDS #####################################################################        

        #region ### CONSTRUCTION ##################################################################
        /// <summary>
        /// isFirst is stored first because selecting a tag name below runs SetVisibilities, which
        /// reads it.
        /// </summary>
        public FilterElementVM(List<string> tagNames, Color tagValueColor, bool isFirst = true)
        {
            _isFirst = isFirst;

            // TextColor and TagValueColor end up as separate brushes of the same color: the
            // TextColor setter first points TagValueColor at the text brush, then the next line
            // replaces it.
            TextColor = new SolidColorBrush(tagValueColor);
            TagValueColor = new SolidColorBrush(tagValueColor);

            if (tagNames != null)
            {
                foreach (var item in tagNames)
                {
                    TagNames.Add(item);
                }

                // Choosing the first name goes through the TagName setter, which sets the
                // visibilities and the default TagValue for that tag. With a null or empty list,
                // TagName stays "" and TagValue stays "".
                if (TagNames.Count > 0)
                {
                    TagNameIndex = 0;
                    TagName = TagNames[0];
                }
            }

            // The index fields already start at 0, so these assignments raise no notification;
            // Operation and Connection keep their enum defaults.
            OperationIndex = 0;
            ConnectionIndex = 0;

            // Run again so the visibilities are set even when no tag name was selected above.
            SetVisibilities();
        }
        #endregion ### CONSTRUCTION ################################################################        

        #region ### PROPERTIES ####################################################################
        public bool IsFirst
        {
            get
            {
                return _isFirst;
            }
        }

        /// <summary>
        /// Static getters hand the same shared list to every caller.
        /// </summary>
        public static List<ConnectionVM> ConnectionsEnum
        {
            get
            {
                return _connectionsEnum;
            }
        }

        public static List<OperationVM> OperationsEnum
        {
            get
            {
                return _operationsEnum;
            }
        }

        /// <summary>
        /// Filter columns tag name.
        /// End users describes a column with its name.
        /// </summary>
        public String TagName
        {
            get
            {
                return _tagName;
            }
            set
            {
                if (_tagName != value)
                {
                    _tagName = value;
                    // _tagName is assigned before OnTagNameChanged, so the default TagValue
                    // written by SetVisibilities is validated against the new tag's rules.
                    OnTagNameChanged();
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged event.
        /// </summary>
        protected internal virtual void OnTagNameChanged()
        {
            // Visibility and TagValue notifications go out before the TagName notification.
            SetVisibilities();
            RaisePropertyChanged("TagName");
        }

        /// <summary>
        /// Gets or sets the tag value which is used for filtering.
        /// </summary>
        public string TagValue
        {
            get
            {
                return _tagValue;
            }
            set
            {
                if (_tagValue != value)
                {
                    // The value is stored even when validation fails; failure only turns
                    // TagValueColor red, while success points it back at the current text brush.
                    if (!OnTagValueValidating(value))
                    {
                        TagValueColor = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                        TagValueColor = _textColor;
                    }

                    // _tagValue starts as "" and is null only after null was assigned, in which
                    // case no changing notification is sent.
                    if (_tagValue != null)
                    {
                        OnBeforeTagValueChanged();
                    }
                    _tagValue = value;
                    OnTagValueChanged();
                }
            }
        }

        /// <summary>
        /// Raised when value is validating.
        /// </summary>
        protected internal virtual bool OnTagValueValidating(String value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;

            // Rules by tag: times and dates must parse with DateTime.TryParse, "ID" must parse as
            // Int64, and all other names pass. Example: with TagName "ID", "12a" fails and shows
            // red, while "12" passes.
            if (TagName == "StartTime" || TagName == "EndTime")
            {
                DateTime dt;
                e.Cancel = !DateTime.TryParse(value, out dt);
            }
            else if (TagName == "StartDate" || TagName == "EndDate")
            {
                DateTime dt;
                e.Cancel = !DateTime.TryParse(value, out dt);
            }
            else if (TagName == "ID")
            {
                Int64 lv = 0;
                e.Cancel = !Int64.TryParse(value, out lv);
            }

            // Raises an event
            if (TagValueValidating != null)
            {
                // Subscribers see the preset Cancel and may change it; their final value decides
                // the result.
                TagValueValidating(this, e);
            }

            return !e.Cancel;
        }

        /// <summary>
        /// Occurs when value is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> TagValueValidating;

        /// <summary>
        /// Used to notify observers that the value of the property identified
        /// by propertyName is about to change.
        /// </summary>
        protected internal virtual void OnBeforeTagValueChanged()
        {
            RaisePropertyChanging("TagValue");
        }

        /// <summary>
        /// Occurs when value is changed.
        /// </summary>
        public event EventHandler TagValueChanged;

        /// <summary>
        /// Raises an TagValueChanged event and used to noitfy observers that this
        /// object has changed.
        /// </summary>
        protected internal virtual void OnTagValueChanged()
        {
            // Raises an event
            if (TagValueChanged != null)
            {
                TagValueChanged(this, EventArgs.Empty);
            }

            RaisePropertyChanged("TagValue");
        }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>
        /// The color of the text.
        /// </value>
        public SolidColorBrush TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                if (_textColor != value)
                {
                    _textColor = value;
                    // The red flag on an invalid value survives a text-color change; any other
                    // value color follows the new text brush.
                    if (TagValueColor.Color != Colors.Red)
                    {
                        TagValueColor = _textColor;
                    }
                    RaisePropertyChanged("TextColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the tag value which is used for filtering.
        /// </summary>
        public SolidColorBrush TagValueColor
        {
            get
            {
                return _tagValueColor;
            }

            set
            {
                if (_tagValueColor != value)
                {
                    _tagValueColor = value;
                    RaisePropertyChanged("TagValueColor");
                }
            }
        }

        /// <summary>
        /// tag name ComboBox.SelectedIndex
        /// </summary>        
        public int TagNameIndex
        {
            get
            {
                return _tagNameIndex;
            }
            set
            {
                if (_tagNameIndex != value)
                {
                    _tagNameIndex = value;
                    RaisePropertyChanged("TagNameIndex");
                }
            }
        }

        /// <summary>
        /// Filter column operator.
        /// </summary>
        public ConnectionType Connection
        {
            get
            {
                return _connection;
            }

            set
            {
                if (_connection != value)
                {
                    _connection = value;
                    RaisePropertyChanged("Connection");
                }
            }
        }

        /// <summary>
        /// Gets or sets the connection index within the combo box.
        /// </summary>
        /// <value>
        /// The connection index.
        /// </value>
        public int ConnectionIndex
        {
            get
            {
                return _connectionIndex;
            }
            set
            {
                if (_connectionIndex != value)
                {
                    _connectionIndex = value;
                    RaisePropertyChanged("ConnectionIndex");
                }
            }
        }

        /// <summary>
        /// Filter column operation.
        /// </summary>
        public OperationType Operation
        {
            get
            {
                return _operation;
            }
            set
            {
                if (_operation != value)
                {
                    _operation = value;
                    RaisePropertyChanged("Operation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the operation index within the combo box.
        /// </summary>
        /// <value>
        /// The operation index.
        /// </value>
        public int OperationIndex
        {
            get
            {
                return _operationIndex;
            }
            set
            {
                if (_operationIndex != value)
                {
                    _operationIndex = value;
                    RaisePropertyChanged("OperationIndex");
                }
            }
        }

        /// <summary>
        /// Filter column names.
        /// From this list a column name is selected.
        /// </summary>
        private ObservableCollection<String> _tagNames = new ObservableCollection<string>();
        public ObservableCollection<String> TagNames
        {
            get
            {
                return _tagNames;
            }
            set
            {
                // Replacing the whole collection resets the selection to the first name through
                // OnTagNamesChanged; adding to the existing collection does not.
                if (_tagNames != value)
                {
                    _tagNames = value;
                    OnTagNamesChanged();
                }
            }
        }

        /// <summary>
        /// Raised when TagNames has changed.
        /// </summary>
        protected internal virtual void OnTagNamesChanged()
        {
            // With an empty collection, only the TagNames notification is raised and TagName keeps
            // its old value.
            if (TagNames.Count > 0)
            {
                TagNameIndex = 0;
                TagName = TagNames[0];
            }
            RaisePropertyChanged("TagNames");
        }

        /// <summary>
        /// Filter value date.
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                if (_selectedDate != value)
                {
                    _selectedDate = value;
                    RaisePropertyChanged("SelectedDate");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility if the row is the first row.
        /// </summary>
        /// <value>
        /// The visibility of label.
        /// </value>
        public Visibility LabelVisibility
        {
            get
            {
                return _labelVisiblity;
            }

            set
            {
                if (_labelVisiblity != value)
                {
                    _labelVisiblity = value;
                    RaisePropertyChanged("LabelVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the state if remove button is enabled.
        /// </summary>
        public bool EnabledRemoveBtn
        {
            get
            {
                return _enabledRemoveBtn;
            }

            set
            {
                if (_enabledRemoveBtn != value)
                {
                    _enabledRemoveBtn = value;
                    RaisePropertyChanged("EnabledRemoveBtn");
                }
            }
        }

        /// <summary>
        /// Gets or sets the combo box visibility.
        /// </summary>
        /// <value>
        /// The combo box visibility.
        /// </value>
        public Visibility ComboBoxVisibility
        {
            get
            {
                return _comboBoxVisibility;
            }

            set
            {
                if (_comboBoxVisibility != value)
                {
                    _comboBoxVisibility = value;
                    RaisePropertyChanged("ComboBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the text box visibility.
        /// </summary>
        /// <value>
        /// The text box visibility.
        /// </value>
        public Visibility TextBoxVisibility
        {
            get
            {
                return _textBoxVisibility;
            }
            set
            {
                if (_textBoxVisibility != value)
                {
                    _textBoxVisibility = value;
                    RaisePropertyChanged("TextBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the date picker visibility.
        /// </summary>
        /// <value>
        /// The date picker visibility.
        /// </value>
        public Visibility DatePickerVisibility
        {
            get
            {
                return _datePickerVisibility;
            }

            set
            {
                if (_datePickerVisibility != value)
                {
                    _datePickerVisibility = value;
                    RaisePropertyChanged("DatePickerVisibility");
                }
            }
        }

        #endregion ### PROPERTIES ###################################################################        

        #region ### PUBLIC FUNCTIONS ###################################################################

        /// <summary>
        /// Replaces all tag names.
        /// </summary>
        public void SetTagNames(List<String> tagNames)
        {
            // Assigning an empty collection first runs OnTagNamesChanged while it is still empty,
            // so the first name is selected explicitly after filling. A null list leaves the row
            // with no names and its old TagName.
            TagNames = new ObservableCollection<string>();
            if (tagNames == null)
            {
                return;
            }

            foreach (String item in tagNames)
            {
                TagNames.Add(item);
            }

            // The TagName setter ignores an unchanged value, so a row already on the first name
            // keeps its TagValue; only a real change reruns SetVisibilities.
            if (TagNames.Count > 0)
            {
                TagNameIndex = 0;
                TagName = TagNames[0];
            }
        }

        #endregion ### PUBLIC FUNCTIONS ################################################################        

        #region ### PRIVATE FUNCTIONS ##################################################################

        /// <summary>
        /// Sets the visibility of "two rows".
        /// </summary>
        private void SetVisibilities()
        {
            // The first row shows its label and hides the combo box; other rows do the reverse.
            if (_isFirst)
            {
                LabelVisibility = Visibility.Visible;
                ComboBoxVisibility = Visibility.Collapsed;
            }
            else
            {
                LabelVisibility = Visibility.Collapsed;
                ComboBoxVisibility = Visibility.Visible;
            }

            // Date tags take their value from the date picker, so TagValue is left untouched on
            // this path.
            if (_tagName == "StartDate" || _tagName == "EndDate")
            {
                DatePickerVisibility = Visibility.Visible;
                TextBoxVisibility = Visibility.Collapsed;
                return;
            }
            else
            {
                // Non-date tags show the text box, and each change of tag then overwrites TagValue
                // with a default: the current time in a fixed pattern with the en-US culture for
                // times, "0" for "ID", "Record0" for "Name" or "Alias", and the tag name itself
                // for any other tag.
                DatePickerVisibility = Visibility.Collapsed;
                TextBoxVisibility = Visibility.Visible;
            }

            // initialize time text boxes
            if (_tagName == "StartTime" || _tagName == "EndTime")
            {
                TagValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.CreateSpecificCulture("en-US"));
            }
            else if (_tagName == "ID")
            {
                TagValue = "0";
            }
            else if (_tagName == "Name" || _tagName == "Alias")
            {
                TagValue = "Record0";
            }
            else
            {
                TagValue = _tagName;
            }
        }

        #endregion ### PRIVATE FUNCTIONS ###############################################################

        #region ### ENUMS #######################################################################
        /// <summary>
        /// Shared by all rows. List order fixes the positions, with And at 0, which matches
        /// FilterDesignerVM setting ConnectionIndex 0 together with ConnectionType.AND.
        /// </summary>
        private static readonly List<ConnectionVM> _connectionsEnum = new List<ConnectionVM>
        {
            new ConnectionVM { ConnectionString = "And" , Connection = ConnectionType.AND},
            new ConnectionVM { ConnectionString = "Or" , Connection = ConnectionType.OR},
        };

        /// <summary>
        /// List order fixes each entry's position, with EQ first and CONTAINS last.
        /// </summary>
        private static readonly List<OperationVM> _operationsEnum = new List<OperationVM>
        {
            new OperationVM { OperationString = "==", Operation = OperationType.EQ},
            new OperationVM { OperationString = "!=", Operation = OperationType.NE},
            new OperationVM { OperationString = "<", Operation = OperationType.LT},
            new OperationVM { OperationString = ">", Operation = OperationType.GT},
            new OperationVM { OperationString = "<=", Operation = OperationType.LE},
            new OperationVM { OperationString = ">=", Operation = OperationType.GE},
            new OperationVM { OperationString = "Contains", Operation = OperationType.CONTAINS},
        };
        #endregion ### ENUMS #####################################################################        
    }
}
