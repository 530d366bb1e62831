namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Properties;
    using System.Xml.Serialization;

    /// <summary>
    /// Class for axis style
    /// </summary>
    public class AxisStyle : ScopeMemberBase
    {
        /// <summary>
        /// Default diaplay color
        /// </summary>
        public static Color DefaultDisplayColor = Color.DarkSlateGray;

        /// <summary>
        /// Default display color for all grids
        /// </summary>
        public static Color DefaultGridColor = Color.DarkSlateGray;
        /// <summary>
        /// True, if only XYZ style is visible
        /// </summary>
        private bool _ShowXYZStyleOnly;

        /// <summary>
        /// Internal, not serialized and hidden from the property grid. When true, SetDisplayNames
        /// hides SubGridDivisions, SubGrid and GridLineWidth. The setter only reacts to a real
        /// change and then calls OnPropertyAttributesChanged; unlike the public settings it records
        /// no undo command.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal bool ShowXYZStyleOnly
        {
            get
            {
                return this._ShowXYZStyleOnly;
            }
            set
            {
                if (value != this._ShowXYZStyleOnly)
                {
                    this._ShowXYZStyleOnly = value;
                    this.OnPropertyAttributesChanged();
                }
            }
        }

        /// <summary>
        /// True, if Scientific notation of the axis value can be used.
        /// </summary>
        private bool _CanUseScientificNotation = true;

        /// <summary>
        /// Starts as true through its field initializer. UpdatePropertyAttributes uses it only to
        /// decide whether UseScientificNotation is browsable, so turning it off hides that entry
        /// but leaves the stored UseScientificNotation value as it is. A change calls
        /// OnPropertyAttributesChanged and records no undo command.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal bool CanUseScientificNotation
        {
            get
            {
                return this._CanUseScientificNotation;
            }
            set
            {
                if (value != this._CanUseScientificNotation)
                {
                    this._CanUseScientificNotation = value;
                    this.OnPropertyAttributesChanged();
                }
            }
        }

        /// <summary>
        /// Extend category key.
        /// </summary>
        private string _ExtendCatKey;

        /// <summary>
        /// Appended to both category keys built in UpdatePropertyAttributes. The getter turns null
        /// into an empty string, while the setter compares against the raw field, so assigning an
        /// empty string to a null field still counts as a change and triggers
        /// OnPropertyAttributesChanged.
        /// </summary>
        internal string ExtendCatKey
        {
            get
            {
                return this._ExtendCatKey ?? string.Empty;
            }
            set
            {
                if (value != this._ExtendCatKey)
                {
                    this._ExtendCatKey = value;
                    this.OnPropertyAttributesChanged();
                }
            }
        }

        /// <summary>
        /// Orientation
        /// </summary>
        private string _orientation;

        /// <summary>
        /// Prefix of both category keys in UpdatePropertyAttributes; for example Orientation "X"
        /// with an empty ExtendCatKey yields "X[$SUFFIX$]Grid" and "X[$SUFFIX$]Axis". Null reads
        /// back as an empty string, and a change calls OnPropertyAttributesChanged without an undo
        /// command.
        /// </summary>
        internal string Orientation
        {
            get
            {
                return this._orientation ?? string.Empty;
            }
            set
            {
                if (value != this._orientation)
                {
                    this._orientation = value;
                    this.OnPropertyAttributesChanged();
                }
            }
        }

        /// <summary>
        /// Index of orientation
        /// </summary>
        private string _orientationIndex;

        /// <summary>
        /// Placed in parentheses after each display name key in SetDisplayNames, so
        /// OrientationIndex "2" turns "AxisStyle.Visible[$SUFFIX$]" into
        /// "AxisStyle.Visible[$SUFFIX$] (2)". Null reads as an empty string, which gives
        /// "AxisStyle.Visible[$SUFFIX$] ()".
        /// </summary>
        internal string OrientationIndex
        {
            get
            {
                return this._orientationIndex ?? string.Empty;
            }
            set
            {
                if (value != this._orientationIndex)
                {
                    this._orientationIndex = value;
                    this.OnPropertyAttributesChanged();
                }
            }
        }

        /// <summary>
        /// True, if a unit must be allowed
        /// </summary>
        private bool _AllowShowUnit;

        /// <summary>
        /// Controls whether ShowUnit is offered in the property grid; the constructor sets its
        /// field to true directly. Unlike the other internal flags, turning it off also changes a
        /// stored setting.
        /// </summary>
        internal bool AllowShowUnit
        {
            get
            {
                return this._AllowShowUnit;
            }
            set
            {
                if (this._AllowShowUnit != value)
                {
                    this._AllowShowUnit = value;
                    // Reading the property here already sees the new field value. When the flag
                    // goes false, ShowUnit is forced to None through its public setter, so that
                    // change is validated, raises its notifications and lands on the undo stack;
                    // turning the flag back on does not restore the previous ShowUnit. This runs
                    // before OnPropertyAttributesChanged, so the attribute refresh sees None.
                    if (!this.AllowShowUnit)
                    {
                        this.ShowUnit = UseUnitFrom.None;
                    }

                    this.OnPropertyAttributesChanged();
                }
            }
        }

        /// <summary>
        /// True, if grid is visible
        /// </summary>
        private bool _Grid;

        /// <summary>
        /// True, if grid is visible
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Grid")]
        [ResourceDisplayName("AxisStyle.Grid")]
        [ResourceDescription("AxisStyle.Grid")]
        [Browsable(true)]
        [ReadOnly(false)]
        public bool Grid
        {
            get { return _Grid; }
            // Pattern shared by the undoable settings below: an equal value returns at once, so no
            // command, validation or notification happens. Otherwise the value is validated,
            // applied with PropertyChanging before and GridChanged plus PropertyChanged after, and
            // then recorded as a command.
            set
            {
                if (_Grid != value)
                {
                    // The command text carries Title, the property name and both values. Here it
                    // is built before validation, so a rejected value simply leaves the command
                    // unused and nothing is appended.
                    var cmd = new MeasurementCommand(string.Format("{0}.Grid <{1}->{2}>", Title, value, _Grid), Namespace);

                    if (this.OnGridValidating(value))
                    {
                        cmd.PreValue = this._Grid;
                        cmd.SetValue = value;
                        // Undo and redo run the same before-assign-after sequence as a direct
                        // change, with the old and new values boxed in PreValue and SetValue, so
                        // listeners see identical notifications whichever way the value arrives.
                        // They write the field directly, so replaying neither validates again nor
                        // appends another command.
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeGridChanged();
                            this._Grid = (bool)preVal;
                            this.OnGridChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeGridChanged();
                            this._Grid = (bool)setVal;
                            this.OnGridChanged();
                        };

                        // The value is applied before the command is appended, so the command
                        // added here always describes a change already in effect.
                        OnBeforeGridChanged();
                        _Grid = value;
                        this.OnGridChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }

                }
            }
        }

        /// <summary>
        /// Wraps the candidate in ValidatingEventArgs and passes it to the GridValidating
        /// subscribers; the Cancel flag left after all of them run decides. With no subscribers the
        /// value is accepted.
        /// </summary>
        protected internal virtual bool OnGridValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.GridValidating != null)
            {
                this.GridValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> GridValidating;

        /// <summary>
        /// Raised before the field changes, so PropertyChanging listeners can still read the old
        /// value.
        /// </summary>
        protected internal virtual void OnBeforeGridChanged()
        {
            this.RaisePropertyChanging("Grid");
        }

        public event EventHandler GridChanged;

        /// <summary>
        /// The specific GridChanged event fires first, then the generic PropertyChanged for "Grid";
        /// both run after the field already holds the new value.
        /// </summary>
        protected internal virtual void OnGridChanged()
        {
            if (this.GridChanged != null)
            {
                this.GridChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("Grid", true);
        }

        /// <summary>
        /// True, if subgrid is visible
        /// </summary>
        private bool _SubGrid;

        /// <summary>
        /// True, if subgrid is visible
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Grid")]
        [ResourceDisplayName("AxisStyle.SubGrid")]
        [ResourceDescription("AxisStyle.SubGrid")]
        [Visible(true)]
        [ReadOnly(false)]
        public bool SubGrid
        {
            get
            {
                return this._SubGrid;
            }
            // Same undoable pattern as Grid, keyed on "SubGrid"; SetDisplayNames hides this entry
            // while ShowXYZStyleOnly is true, but the value is still stored and copied.
            set
            {
                if (this._SubGrid != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.SubGrid <{1}->{2}>", Title, value, _SubGrid), Namespace);

                    if (this.OnSubGridValidating(value))
                    {
                        cmd.PreValue = this._SubGrid;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeSubGridChanged();
                            this._SubGrid = (bool)preVal;
                            this.OnSubGridChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeSubGridChanged();
                            this._SubGrid = (bool)setVal;
                            this.OnSubGridChanged();
                        };

                        this.OnBeforeSubGridChanged();
                        this._SubGrid = value;
                        this.OnSubGridChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }

                }
            }
        }

        /// <summary>
        /// Accepts any bool unless a SubGridValidating subscriber leaves Cancel set.
        /// </summary>
        protected internal virtual bool OnSubGridValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.SubGridValidating != null)
            {
                this.SubGridValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> SubGridValidating;

        protected internal virtual void OnBeforeSubGridChanged()
        {
            this.RaisePropertyChanging("SubGrid");
        }

        public event EventHandler SubGridChanged;

        protected internal virtual void OnSubGridChanged()
        {
            if (this.SubGridChanged != null)
            {
                this.SubGridChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("SubGrid", true);
        }

        /// <summary>
        /// Grid divisions of main grid
        /// </summary>
        private int _GridDivisions;

        /// <summary>
        /// Grid divisions of main grid
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("AxisStyle.GridDivisions")]
        [ResourceDescription("AxisStyle.GridDivisions")]
        [ResourceCategory("Misc")]
        public int GridDivisions
        {
            get { return _GridDivisions; }
            // Same undoable pattern; OnGridDivisionsValidating replaces values below 1 with 1
            // instead of applying them.
            set
            {
                if (this._GridDivisions != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.GridDivisions <{1}->{2}>", Title, value, _GridDivisions), Namespace);

                    if (this.OnGridDivisionsValidating(value))
                    {
                        cmd.PreValue = this._GridDivisions;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeGridDivisionsChanged();
                            this._GridDivisions = (int)preVal;
                            this.OnGridDivisionsChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeGridDivisionsChanged();
                            this._GridDivisions = (int)setVal;
                            this.OnGridDivisionsChanged();
                        };

                        this.OnBeforeGridDivisionsChanged();
                        _GridDivisions = value;
                        OnGridDivisionsChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Values below 1 are not simply refused. The property is first set to 1 through its own
        /// setter, which validates 1, applies it and records its own undo command; then a warning
        /// names the requested value, and false stops the original value. Example: from 10, setting
        /// 0 leaves GridDivisions at 1 with one undo entry for 10 to 1 when no subscriber cancels.
        /// If the current value is already 1, only the warning appears.
        /// </summary>
        protected internal virtual bool OnGridDivisionsValidating(int value)
        {
            if (value < 1)
            {
                GridDivisions = 1;
                // Formatted after the clamp, so the second placeholder shows the GridDivisions now
                // in effect.
                this.RaiseMessage(string.Format(Resource.AxisStyle_OnGridDivisionsValidating_Value____0____to_small__Grid_Divions_set_to__1_, value, this.GridDivisions), MessageEventArgs.MessageType.Warning);
                return false;
            }

            // Only values of at least 1 reach the subscribers; the nested call with 1 comes
            // through here too and can still be cancelled.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.GridDivisionsValidating != null)
            {
                this.GridDivisionsValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> GridDivisionsValidating;

        protected internal virtual void OnBeforeGridDivisionsChanged()
        {
            this.RaisePropertyChanging("GridDivisions");
        }

        public event EventHandler GridDivisionsChanged;

        protected internal virtual void OnGridDivisionsChanged()
        {
            if (this.GridDivisionsChanged != null)
            {
                this.GridDivisionsChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("GridDivisions", true);
        }

        /// <summary>
        /// Grid divisions of subgrid
        /// </summary>
        private int _SubGridDivisions;

        /// <summary>
        /// Grid divisions of subgrid
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Grid")]
        [ResourceDisplayName("AxisStyle.SubGridDivisions")]
        [Visible(true)]
        [ReadOnly(false)]
        public int SubGridDivisions
        {
            get
            {
                return this._SubGridDivisions;
            }
            // Same undoable pattern, keyed on "SubGridDivisions"; SetDisplayNames hides it while
            // ShowXYZStyleOnly is set.
            set
            {
                if (this._SubGridDivisions != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.SubGridDivisions <{1}->{2}>", Title, value, _SubGridDivisions), Namespace);

                    if (this.OnSubGridDivisionsValidating(value))
                    {
                        cmd.PreValue = this._SubGridDivisions;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeSubGridDivisionsChanged();
                            this._SubGridDivisions = (int)preVal;
                            this.OnSubGridDivisionsChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeSubGridDivisionsChanged();
                            this._SubGridDivisions = (int)setVal;
                            this.OnSubGridDivisionsChanged();
                        };

                        this.OnBeforeSubGridDivisionsChanged();
                        this._SubGridDivisions = value;
                        this.OnSubGridDivisionsChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Same clamp as GridDivisions: a value below 1 sets SubGridDivisions to 1 through the
        /// setter, which records its own undo step, then raises a warning and rejects the requested
        /// value. Example: from 5, setting -3 yields 1.
        /// </summary>
        protected internal virtual bool OnSubGridDivisionsValidating(int value)
        {
            if (value < 1)
            {
                SubGridDivisions = 1;
                this.RaiseMessage(string.Format(Resource.AxisStyle_OnSubGridDivisionsValidating_Value____0____to_small__Sub_Grid_Divisions_set_to__1_, value, this.SubGridDivisions), MessageEventArgs.MessageType.Warning);
                return false;
            }

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.SubGridDivisionsValidating != null)
            {
                this.SubGridDivisionsValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> SubGridDivisionsValidating;

        protected internal virtual void OnBeforeSubGridDivisionsChanged()
        {
            this.RaisePropertyChanging("SubGridDivisions");
        }

        public event EventHandler SubGridDivisionsChanged;

        protected internal virtual void OnSubGridDivisionsChanged()
        {
            if (this.SubGridDivisionsChanged != null)
            {
                this.SubGridDivisionsChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("SubGridDivisions", true);
        }

        /// <summary>
        /// Grid line width
        /// </summary>
        private int _gridLineWidth;

        /// <summary>
        /// Grid line width
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Grid")]
        [ResourceDisplayName("AxisStyle.GridLineWidth")]
        [Visible(true)]
        [ReadOnly(false)]
        public int GridLineWidth
        {
            get
            {
                return this._gridLineWidth;
            }
            // Same undoable pattern; SetDisplayNames hides this entry while ShowXYZStyleOnly is
            // true, but the value is still stored and copied.
            set
            {
                if (this._gridLineWidth != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.GridLineWidth <{1}->{2}>", Title, value, _gridLineWidth), Namespace);

                    if (this.OnGridLineWidthValidating(value))
                    {
                        cmd.PreValue = this._gridLineWidth;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeGridLineWidthChanged();
                            this._gridLineWidth = (int)preVal;
                            this.OnGridLineWidthChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeGridLineWidthChanged();
                            this._gridLineWidth = (int)setVal;
                            this.OnGridLineWidthChanged();
                        };

                        OnBeforeGridLineWidthChanged();
                        this._gridLineWidth = value;
                        this.OnGridLineWidthChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }

                }
            }
        }

        /// <summary>
        /// Clamps like GridDivisions but without a message: a value below 1 sets GridLineWidth to 1
        /// through the setter, recorded as its own undo step, and the request is rejected. From 1,
        /// setting 0 changes nothing at all.
        /// </summary>
        protected internal virtual bool OnGridLineWidthValidating(int value)
        {
            if (value < 1)
            {
                GridLineWidth = 1;
                return false;
            }

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.GridLineWidthValidating != null)
            {
                this.GridLineWidthValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> GridLineWidthValidating;

        protected internal virtual void OnBeforeGridLineWidthChanged()
        {
            this.RaisePropertyChanging("GridLineWidth");
        }

        public event EventHandler GridLineWidthChanged;

        protected internal virtual void OnGridLineWidthChanged()
        {
            if (this.GridLineWidthChanged != null)
            {
                this.GridLineWidthChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("GridLineWidth", true);
        }

        /// <summary>
        /// Color of all grids
        /// </summary>
        private Color _GridColor;

        /// <summary>
        /// Color of all grids
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Grid")]
        [ResourceDisplayName("AxisStyle.GridColor")]
        [ResourceDescription("AxisStyle.GridColor")]
        [Browsable(true)]
        [ReadOnly(false)]
        public Color GridColor
        {
            get { return _GridColor; }
            // Compared with the System.Drawing Color operator, which also looks at name and
            // known-color state, so a named color and an ARGB-built color with the same components
            // count as different and still produce an undo step.
            set
            {
                if (_GridColor != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.GridColor <{1}->{2}>", Title, value, _GridColor), Namespace);

                    if (this.OnGridColorValidating(value))
                    {
                        cmd.PreValue = this._GridColor;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeGridColorChanged();
                            this._GridColor = (Color)preVal;
                            this.OnGridColorChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeGridColorChanged();
                            this._GridColor = (Color)setVal;
                            this.OnGridColorChanged();
                        };

                        OnBeforeGridColorChanged();

                        _GridColor = value;
                        this.OnGridColorChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// No built-in range check; any color passes unless a GridColorValidating subscriber leaves
        /// Cancel set.
        /// </summary>
        protected internal virtual bool OnGridColorValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.GridColorValidating != null)
            {
                this.GridColorValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> GridColorValidating;

        protected internal virtual void OnBeforeGridColorChanged()
        {
            this.RaisePropertyChanging("GridColor");
        }

        public event EventHandler GridColorChanged;

        protected internal virtual void OnGridColorChanged()
        {
            if (this.GridColorChanged != null)
            {
                this.GridColorChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("GridColor", true);
        }

        /// <summary>
        /// Precision of the axis values
        /// </summary>
        private int _Precision;

        /// <summary>
        /// Precision of the axis values
        /// default is set to 6.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("AxisStyle.Precision")]
        [ResourceDescription("AxisStyle.Precision")]
        [ResourceCategory("Misc")]
        public int Precision
        {
            get
            {
                return this._Precision;
            }
            // Same undoable pattern; values outside 3 to 15 are refused by OnPrecisionValidating
            // and leave Precision unchanged.
            set
            {
                if (this._Precision != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.Precision <{1}->{2}>", Title, value, _Precision), Namespace);

                    if (this.OnPrecisionValidating(value))
                    {
                        cmd.PreValue = this._Precision;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforePrecisionChanged();
                            this._Precision = (int)preVal;
                            this.OnPrecisionChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforePrecisionChanged();
                            this._Precision = (int)setVal;
                            this.OnPrecisionChanged();
                        };

                        OnBeforePrecisionChanged();
                        this._Precision = value;
                        this.OnPrecisionChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts 3 through 15 inclusive. Outside that range it raises a warning with the value,
        /// the property name and both bounds, then returns false without clamping, so setting 2 or
        /// 16 keeps the old value (for example 6) and records nothing. Subscribers are consulted
        /// only for in-range values.
        /// </summary>
        protected internal virtual bool OnPrecisionValidating(int value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (value < 3 || value > 15)
            {
                this.RaiseMessage(string.Format(Resource.Message_PropertyValueOutOfRange, value, "Precision", 3, 15), MessageEventArgs.MessageType.Warning);
                return false;
            }

            if (this.PrecisionValidating != null)
            {
                this.PrecisionValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> PrecisionValidating;

        protected internal virtual void OnBeforePrecisionChanged()
        {
            this.RaisePropertyChanging("Precision");
        }

        public event EventHandler PrecisionChanged;

        protected internal virtual void OnPrecisionChanged()
        {
            if (this.PrecisionChanged != null)
            {
                this.PrecisionChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("Precision", true);
        }

        /// <summary>
        /// True, if scientific notation is used.
        /// </summary>
        private bool _UseScientificNotation;

        /// <summary>
        /// True, if scientific notation for data data of axis must be used
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("AxisStyle.UseScientificNotation")]
        [ResourceDescription("AxisStyle.UseScientificNotation")]
        [ResourceCategory("Misc")]
        public bool UseScientificNotation
        {
            get { return this._UseScientificNotation; }
            // Unlike Grid, validation runs before the command is built, so a rejected value
            // creates no command object; the extra braces only form a scope.
            set
            {
                if (this._UseScientificNotation != value)
                {
                    if (this.OnUseScientificNotationValidating(value))
                    {
                        var cmd = new MeasurementCommand(string.Format("{0}.UseScientificNotation <{1}->{2}>", Title, value, _UseScientificNotation), Namespace);
                        {
                            cmd.PreValue = this._UseScientificNotation;
                            cmd.SetValue = value;
                            cmd.UndoAction = delegate(object preVal)
                            {
                                OnBeforeUseScientificNotationChanged();
                                this._UseScientificNotation = (bool)preVal;
                                this.OnUseScientificNotationChanged();
                            };
                            cmd.RedoAction = delegate(object setVal)
                            {
                                OnBeforeUseScientificNotationChanged();
                                this._UseScientificNotation = (bool)setVal;
                                this.OnUseScientificNotationChanged();
                            };

                            OnBeforeUseScientificNotationChanged();
                            this._UseScientificNotation = value;
                            this.OnUseScientificNotationChanged();

                            UndoRedoManager.Instance.Append(cmd);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the RaiseValidationEvent helper with the UseScientificNotationValidating
        /// handler and the candidate value; its result decides whether the setter proceeds. No
        /// built-in rule applies.
        /// </summary>
        protected internal virtual bool OnUseScientificNotationValidating(bool value)
        {
            return this.RaiseValidationEvent(this.UseScientificNotationValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> UseScientificNotationValidating;

        protected internal virtual void OnBeforeUseScientificNotationChanged()
        {
            this.RaisePropertyChanging("UseScientificNotation");
        }

        public event EventHandler UseScientificNotationChanged;

        /// <summary>
        /// Uses the RaisePropertyChanged overload that also receives the
        /// UseScientificNotationChanged handler, instead of invoking the event itself as
        /// OnGridChanged does.
        /// </summary>
        protected internal virtual void OnUseScientificNotationChanged()
        {
            this.RaisePropertyChanged("UseScientificNotation", this.UseScientificNotationChanged, true);
        }

        /// <summary>
        /// How unit is used
        /// </summary>
        private UseUnitFrom _ShowUnit;

        /// <summary>
        /// How unit is used
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Axis")]
        [ResourceDisplayName("AxisStyle.ShowUnit")]
        [ResourceDescription("AxisStyle.ShowUnit")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        public UseUnitFrom ShowUnit
        {
            get { return this._ShowUnit; }
            // Same order as UseScientificNotation: validate first, then build and append the
            // command. AllowShowUnit turning false also drives this setter to None.
            set
            {
                if (this._ShowUnit != value)
                {
                    if (this.OnShowUnitValidating(value))
                    {
                        var cmd = new MeasurementCommand(string.Format("{0}.ShowUnit <{1}->{2}>", Title, (value), _ShowUnit), Namespace);
                        {
                            cmd.PreValue = this._ShowUnit;
                            cmd.SetValue = value;
                            cmd.UndoAction = delegate(object preVal)
                            {
                                OnBeforeShowUnitChanged();
                                this._ShowUnit = (UseUnitFrom)preVal;
                                this.OnShowUnitChanged();
                            };
                            cmd.RedoAction = delegate(object setVal)
                            {
                                OnBeforeShowUnitChanged();
                                this._ShowUnit = (UseUnitFrom)setVal;
                                this.OnShowUnitChanged();
                            };

                            OnBeforeShowUnitChanged();
                            this._ShowUnit = value;
                            this.OnShowUnitChanged();

                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No built-in rule; the outcome comes from RaiseValidationEvent with the
        /// ShowUnitValidating handler.
        /// </summary>
        protected internal virtual bool OnShowUnitValidating(UseUnitFrom value)
        {
            return this.RaiseValidationEvent(this.ShowUnitValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> ShowUnitValidating;

        protected internal virtual void OnBeforeShowUnitChanged()
        {
            this.RaisePropertyChanging("ShowUnit");
        }

        public event EventHandler ShowUnitChanged;

        protected internal virtual void OnShowUnitChanged()
        {
            this.RaisePropertyChanged("ShowUnit", this.ShowUnitChanged, true);
        }

        /// <summary>
        /// How axis name is displayed
        /// </summary>
        private UseTitleFrom _showName;
        /// <summary>
        /// How axis name is displayed
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Axis")]
        [ResourceDisplayName("AxisStyle.ShowTitle")]
        [ResourceDescription("AxisStyle.ShowTitle")]
        [ReadOnly(false)]
        [Browsable(false)]
        public UseTitleFrom ShowName
        {
            get
            {
                return this._showName;
            }
            // Serialized title source behind AxisNameSetter, which is the browsable entry; this
            // property itself is hidden from the grid. The command is built before validation
            // here, as in Grid.
            set
            {
                if (_showName != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.ShowName <{1}->{2}>", Title, value, _showName), Namespace);

                    if (this.OnShowNameValidating(value))
                    {
                        cmd.PreValue = this._showName;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeShowNameChanged();
                            this._showName = (UseTitleFrom)preVal;
                            this.OnShowNameChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeShowNameChanged();
                            this._showName = (UseTitleFrom)setVal;
                            this.OnShowNameChanged();
                        };
                        OnBeforeShowNameChanged();
                        _showName = value;
                        this.OnShowNameChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }

                }
            }
        }

        /// <summary>
        /// Any value that UseTitleFromHelper.IsFromAxis reports as true is refused with no message
        /// and without calling subscribers; only other values reach RaiseValidationEvent.
        /// </summary>
        protected internal virtual bool OnShowNameValidating(UseTitleFrom value)
        {
            if (UseTitleFromHelper.IsFromAxis(value))
            {
                return false;
            }

            return this.RaiseValidationEvent(this.ShowNameValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> ShowNameValidating;

        protected internal virtual void OnBeforeShowNameChanged()
        {
            this.RaisePropertyChanging("ShowName");
        }

        public event EventHandler ShowNameChanged;

        /// <summary>
        /// Besides ShowNameChanged and PropertyChanged, a title source change calls
        /// OnPropertyAttributesChanged, and undo and redo reach this too because their delegates
        /// call this method.
        /// </summary>
        protected internal virtual void OnShowNameChanged()
        {
            if (this.ShowNameChanged != null)
            {
                this.ShowNameChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("ShowName", true);
            this.OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Get/set title source
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Axis")]
        [ResourceDisplayName("AxisStyle.ShowTitle")]
        [ResourceDescription("AxisStyle.ShowTitle")]
        [ReadOnly(false)]
        [Browsable(true)]
        [TypeConverter(typeof(TitleFromAxisWithChannelGuidConverter))]
        [XmlIgnore]
        public object AxisNameSetter
        {
            // Reports a Guid when the title comes from a specific channel, that is ShowName is
            // Channel and ChannelRelatedGuid is not Guid.Empty; otherwise the plain UseTitleFrom
            // value, so readers must handle both types.
            get
            {
                if (this.ShowName == UseTitleFrom.Channel
                    && this.ChannelRelatedGuid != Guid.Empty)
                {
                    return this.ChannelRelatedGuid;
                }

                return this.ShowName;
            }
            // Accepts four shapes and ignores anything else, including null. Each branch goes
            // through the public setters, so one assignment can push two separate undo commands,
            // one for ChannelRelatedGuid and one for ShowName.
            set
            {
                if (value is UseTitleFrom)
                {
                    var titleFrom = (UseTitleFrom)value;
                    // The shared guid is cleared before ShowName changes; because
                    // ColorSourceSetter reads the same ChannelRelatedGuid, choosing a non-channel
                    // title source here also makes ColorSourceSetter report ColorMode instead of a
                    // guid.
                    this.ChannelRelatedGuid = Guid.Empty;
                    this.ShowName = titleFrom;
                }
                else if (value is Guid)
                {
                    var guid = (Guid)value;
                    // A guid selects the Channel title source and then stores the guid, which also
                    // replaces the guid ColorSourceSetter reports while ColorMode is Channel.
                    this.ShowName = UseTitleFrom.Channel;
                    this.ChannelRelatedGuid = guid;
                }
                else if (value is Channel)
                {
                    // A Channel is reduced to its Guid and fed back through this setter, ending in
                    // the Guid branch.
                    this.AxisNameSetter = ((Channel)value).Guid;
                }
                else if (value is int && Enum.IsDefined(typeof(UseTitleFrom), value))
                {
                    // A boxed int is taken only when Enum.IsDefined finds it among the
                    // UseTitleFrom values; unlike the enum branch, this path leaves
                    // ChannelRelatedGuid untouched.
                    this.ShowName = (UseTitleFrom)value;
                }
            }
        }

        /// <summary>
        /// Color mode
        /// </summary>
        private UseColorFrom _ColorMode;

        /// <summary>
        /// Color mode
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public UseColorFrom ColorMode
        {
            get { return this._ColorMode; }
            // Same order as UseScientificNotation, validating before the command is built. Hidden
            // from the grid; ColorSourceSetter is the browsable entry that writes it.
            set
            {
                if (this._ColorMode != value)
                {
                    if (this.OnColorModeValidating(value))
                    {
                        var cmd = new MeasurementCommand(string.Format("{0}.ColorMode <{1}->{2}>", Title, value, _ColorMode), Namespace);
                        {
                            cmd.PreValue = this._ColorMode;
                            cmd.SetValue = value;
                            cmd.UndoAction = delegate(object preVal)
                            {
                                OnBeforeColorModeChanged();
                                this._ColorMode = (UseColorFrom)preVal;
                                this.OnColorModeChanged();
                            };
                            cmd.RedoAction = delegate(object setVal)
                            {
                                OnBeforeColorModeChanged();
                                this._ColorMode = (UseColorFrom)setVal;
                                this.OnColorModeChanged();
                            };

                            OnBeforeColorModeChanged();
                            this._ColorMode = value;
                            this.OnColorModeChanged();

                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }

        protected internal virtual bool OnColorModeValidating(UseColorFrom value)
        {
            return this.RaiseValidationEvent(this.ColorModeValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> ColorModeValidating;

        protected internal virtual void OnBeforeColorModeChanged()
        {
            this.RaisePropertyChanging("ColorMode");
        }

        public event EventHandler ColorModeChanged;

        /// <summary>
        /// After the usual notifications it calls OnPropertyAttributesChanged, since ColorMode
        /// decides in UpdatePropertyAttributes whether DisplayColor is browsable. Switching to
        /// CustomColor then copies DisplayColor into SelectedColor through its undoable setter,
        /// which adds a separate undo entry when the colors differ, also while ColorMode itself is
        /// being undone or redone.
        /// </summary>
        protected internal virtual void OnColorModeChanged()
        {
            this.RaisePropertyChanged("ColorMode", this.ColorModeChanged, true);
            this.OnPropertyAttributesChanged();
            if (ColorMode == UseColorFrom.CustomColor)
            {
                this.SelectedColor = this.DisplayColor;
            }
        }

        /// <summary>
        /// Get/set color source
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Misc")]
        [ResourceDisplayName("AxisStyle.ColorMode")]
        [ResourceDescription("AxisStyle.ColorMode")]
        [Browsable(true)]
        [Visible(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(ColorWithChannelGuidConverter))]
        [XmlIgnore]
        public object ColorSourceSetter
        {
            // Same contract as AxisNameSetter: a Guid when ColorMode is Channel and
            // ChannelRelatedGuid is set, otherwise the UseColorFrom value. Because the guid is
            // shared, a guid set through AxisNameSetter shows up here whenever ColorMode is
            // Channel.
            get
            {
                if (this.ColorMode == UseColorFrom.Channel
                    && this.ChannelRelatedGuid != Guid.Empty)
                {
                    return this.ChannelRelatedGuid;
                }

                return this.ColorMode;
            }
            // Mirrors the AxisNameSetter setter: an enum clears the shared guid and sets
            // ColorMode, a Guid sets ColorMode to Channel and stores it, a Channel recurses with
            // its Guid, a defined int sets ColorMode alone, and other values are ignored. Each
            // step uses the undoable setters, so one assignment can add two undo entries.
            set
            {
                if (value is UseColorFrom)
                {
                    var colorFrom = (UseColorFrom)value;
                    this.ChannelRelatedGuid = Guid.Empty;
                    this.ColorMode = colorFrom;
                }
                else if (value is Guid)
                {
                    var guid = (Guid)value;
                    this.ColorMode = UseColorFrom.Channel;
                    this.ChannelRelatedGuid = guid;
                }
                else if (value is Channel)
                {
                    this.ColorSourceSetter = ((Channel)value).Guid;
                }
                else if (value is int && Enum.IsDefined(typeof(UseColorFrom), value))
                {
                    this.ColorMode = (UseColorFrom)value;
                }
            }
        }

        /// <summary>
        /// Channel guid containing the related color.
        /// </summary>
        private Guid _ChannelRelatedGuid;

        /// <summary>
        /// One guid serves both the title source and the color source and is written by both
        /// AxisNameSetter and ColorSourceSetter; hidden from the grid but copied by _SetCopy.
        /// Guid.Empty makes both object-typed getters report their enum value.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public Guid ChannelRelatedGuid
        {
            get
            {
                return this._ChannelRelatedGuid;
            }
            // Same undoable pattern with validation first; Guid.Empty is an ordinary value here
            // and passes unless a subscriber cancels.
            set
            {
                if (this._ChannelRelatedGuid != value)
                {
                    if (this.OnChannelRelatedGuidValidating(value))
                    {
                        var cmd = new MeasurementCommand(string.Format("{0}.ChannelRelatedGuid <{1}->{2}>", Title, value, _ChannelRelatedGuid), Namespace);
                        {
                            cmd.PreValue = this._ChannelRelatedGuid;
                            cmd.SetValue = value;
                            cmd.UndoAction = delegate(object preVal)
                            {
                                OnBeforeChannelRelatedGuidChanged();
                                this._ChannelRelatedGuid = (Guid)preVal;
                                this.OnChannelRelatedGuidChanged();
                            };
                            cmd.RedoAction = delegate(object setVal)
                            {
                                OnBeforeChannelRelatedGuidChanged();
                                this._ChannelRelatedGuid = (Guid)setVal;
                                this.OnChannelRelatedGuidChanged();
                            };

                            OnBeforeChannelRelatedGuidChanged();
                            this._ChannelRelatedGuid = value;
                            this.OnChannelRelatedGuidChanged();

                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }

        protected internal virtual bool OnChannelRelatedGuidValidating(Guid value)
        {
            return this.RaiseValidationEvent(this.ChannelRelatedGuidValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> ChannelRelatedGuidValidating;

        protected internal virtual void OnBeforeChannelRelatedGuidChanged()
        {
            this.RaisePropertyChanging("ChannelRelatedGuid");
        }

        public event EventHandler ChannelRelatedGuidChanged;

        protected internal virtual void OnChannelRelatedGuidChanged()
        {
            this.RaisePropertyChanged("ChannelRelatedGuid", this.ChannelRelatedGuidChanged, true);
        }

        private Color _SelectedColor;

        /// <summary>
        /// Not serialized and not browsable. It is written from DisplayColor whenever ColorMode is
        /// CustomColor, both when the mode switches and when DisplayColor changes; _SetCopy does
        /// not copy it.
        /// </summary>
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        [XmlIgnore]
        public Color SelectedColor
        {
            get
            {
                return this._SelectedColor;
            }
            set
            {
                if (this._SelectedColor != value)
                {
                    if (this.OnSelectedColorValidating(value))
                    {
                        var cmd = new MeasurementCommand(string.Format("{0}.SelectedColor <{1}->{2}>", Title, value, _SelectedColor), Namespace);
                        {
                            cmd.PreValue = this._SelectedColor;
                            cmd.SetValue = value;
                            cmd.UndoAction = delegate(object preVal)
                            {
                                OnBeforeSelectedColorChanged();
                                this._SelectedColor = (Color)preVal;
                                this.OnSelectedColorChanged();
                            };
                            cmd.RedoAction = delegate(object setVal)
                            {
                                OnBeforeSelectedColorChanged();
                                this._SelectedColor = (Color)setVal;
                                this.OnSelectedColorChanged();
                            };

                            OnBeforeSelectedColorChanged();
                            this._SelectedColor = value;
                            this.OnSelectedColorChanged();

                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }

        protected internal virtual bool OnSelectedColorValidating(Color value)
        {
            return this.RaiseValidationEvent(this.SelectedColorValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> SelectedColorValidating;

        protected internal virtual void OnBeforeSelectedColorChanged()
        {
            this.RaisePropertyChanging("SelectedColor");
        }

        public event EventHandler SelectedColorChanged;

        protected internal virtual void OnSelectedColorChanged()
        {
            // Passes false as the last argument where every other property in this class passes
            // true.
            this.RaisePropertyChanged("SelectedColor", this.SelectedColorChanged, false);
        }

        /// <summary>
        /// Line width
        /// </summary>
        private int _lineWidth;

        /// <summary>
        /// Line width
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Style")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("AxisStyle.Linewidth")]
        [ResourceDescription("AxisStyle.Linewidth")]
        public int LineWidth
        {
            get
            {
                return this._lineWidth;
            }
            // Same undoable pattern for the axis line width, listed in the Axis category by
            // UpdatePropertyAttributes.
            set
            {
                if (this._lineWidth != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.LineWidth <{1}->{2}>", Title, value, _lineWidth), Namespace);

                    if (this.OnLineWidthValidating(value))
                    {
                        cmd.PreValue = this._lineWidth;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeLineWidthChanged();
                            this._lineWidth = (int)preVal;
                            this.OnLineWidthChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeLineWidthChanged();
                            this._lineWidth = (int)setVal;
                            this.OnLineWidthChanged();
                        };

                        OnBeforeLineWidthChanged();
                        this._lineWidth = value;
                        this.OnLineWidthChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Same clamp and warning as GridDivisions: below 1 the setter is called with 1, recorded
        /// as its own undo step, a warning names the requested and resulting width, and the request
        /// is rejected. Example: from 3, setting 0 leaves LineWidth at 1.
        /// </summary>
        protected internal virtual bool OnLineWidthValidating(int value)
        {
            if (value < 1)
            {
                this.LineWidth = 1;
                this.RaiseMessage(string.Format(Resource.AxisStyle_OnLineWidthValidating_Value____0____to_small__Linewidth_set_to__1_, value, this.LineWidth), MessageEventArgs.MessageType.Warning);
                return false;
            }

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.LineWidthValidating != null)
            {
                this.LineWidthValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> LineWidthValidating;

        protected internal virtual void OnBeforeLineWidthChanged()
        {
            this.RaisePropertyChanging("LineWidth");
        }

        public event EventHandler LineWidthChanged;

        protected internal virtual void OnLineWidthChanged()
        {
            if (this.LineWidthChanged != null)
            {
                this.LineWidthChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("LineWidth", true);
        }

        /// <summary>
        /// Display color of the axis
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Appearance")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("AxisStyle.Color")]
        [Description("")]
        [Visible(true)]
        public override Color DisplayColor
        {
            // Adds this class's grid attributes and otherwise forwards to the base property
            // unchanged; changes reach OnDisplayColorChanged below, which keeps SelectedColor in
            // step while ColorMode is CustomColor.
            get { return base.DisplayColor; }
            set { base.DisplayColor = value; }
        }

        private bool _visible;

        /// <summary>
        /// Visible property of all grid and ticks of one axis
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Common")]
        [ResourceDisplayName("AxisStyle.Visible")]
        [ResourceDescription("AxisStyle.Visible")]
        [Browsable(true)]
        [ReadOnly(false)]
        public bool Visible
        {
            get { return _visible; }
            // Same undoable pattern for the flag that shows or hides the axis with its grids and
            // ticks.
            set
            {
                if (_visible != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.Visible <{1}->{2}>", Title, value, _visible), Namespace);

                    if (this.OnVisibleValidating(value))
                    {
                        cmd.PreValue = this._visible;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            OnBeforeVisibleChanged();
                            this._visible = (bool)preVal;
                            this.OnVisibleChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            OnBeforeVisibleChanged();
                            this._visible = (bool)setVal;
                            this.OnVisibleChanged();
                        };

                        OnBeforeVisibleChanged();
                        _visible = value;
                        this.OnVisibleChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }

                }
            }
        }

        /// <summary>
        /// No built-in rule; VisibleValidating subscribers decide through the Cancel flag.
        /// </summary>
        protected internal virtual bool OnVisibleValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.VisibleValidating != null)
            {
                this.VisibleValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> VisibleValidating;

        protected internal virtual void OnBeforeVisibleChanged()
        {
            this.RaisePropertyChanging("Visible");
        }

        public event EventHandler VisibleChanged;

        protected internal virtual void OnVisibleChanged()
        {
            if (this.VisibleChanged != null)
            {
                this.VisibleChanged(this, new EventArgs());
            }

            this.RaisePropertyChanged("Visible", true);
        }

        #region ** Constructor **

        /// <summary>
        /// Create a style
        /// </summary>
        public AxisStyle()
            : base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.SolutionExplorer | HierarchyVisibility.Reference;
            // Goes through the DisplayColor property, unlike the field assignments below. Plum
            // acts as a placeholder: if it is still in place after user settings are applied, it
            // is swapped for DefaultDisplayColor further down.
            this.DisplayColor = Color.Plum;
            // Fields are assigned directly, so these defaults raise no validation, change events
            // or undo commands.
            this._AllowShowUnit = true;
            this._ShowUnit = UseUnitFrom.AllChannels;
            this._Grid = true;
            this._SubGrid = false;
            this._GridDivisions = 10;
            this._SubGridDivisions = 5;
            this._gridLineWidth = 1;
            this._GridColor = Color.Plum;
            this._Precision = 6;
            this._UseScientificNotation = true;
            this._showName = UseTitleFrom.False;
            this._lineWidth = 1;
            this._visible = true;
            this.Suffix = ".svstyle";
            this.Name = TwinCAT.Measurement.Scope.API.Properties.Resource.AxisStyle_AxisStyle_Axis_Style;

            // When ScopeProjectBase.UseUserSettings is set, the stored style from
            // ScopeUserSettings.Instance is copied over the defaults, writing fields directly and
            // then handing the source to the base copy.
            if (ScopeProjectBase.UseUserSettings)
            {
                this._SetCopy(ScopeUserSettings.Instance.AxisStyle);
            }

            // While ScopeProjectBase.InitUserSettings is set the Plum placeholders stay; otherwise
            // any color still equal to Color.Plum is replaced with the static defaults. These
            // replacements use the public setters, so GridColor records an undo command here.
            if (!ScopeProjectBase.InitUserSettings)
            {
                // Color equality also compares name and state, so only a named Plum matches; an
                // ARGB color with the same components would be kept.
                if (DisplayColor == Color.Plum)
                {
                    DisplayColor = AxisStyle.DefaultDisplayColor;
                }
                if (GridColor == Color.Plum)
                {
                    GridColor = AxisStyle.DefaultGridColor;
                }
            }
            // Marks the style as not tied to a file once all settings are in place.
            this.IsFileBased = false;
            this.FilePath = string.Empty;
        }

        /// <summary>
        /// Create an axis style with the given number of grid divisions
        /// </summary>
        internal AxisStyle(int GridDivision)
            : this()
        {
            // Assigns through the public setter after the default constructor ran, so the value is
            // validated: 0 or less becomes 1 with a warning, and any value other than the current
            // one is recorded as an undo command.
            this.GridDivisions = GridDivision;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public AxisStyle(AxisStyle style) : base(style)
        {
        }

        #endregion

        #region ** Implement ISettingsHandler **

        /// <summary>
        /// Set copy
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Copies only the fourteen undoable settings by writing fields, so no validation,
            // events or undo commands occur; the internal layout flags, AllowShowUnit and
            // SelectedColor keep their values. A source that is not an AxisStyle skips this block
            // and only reaches the base copy.
            AxisStyle os = org as AxisStyle;
            if (os != null)
            {
                this._Grid = os.Grid;
                this._SubGrid = os.SubGrid;
                this._GridDivisions = os.GridDivisions;
                this._SubGridDivisions = os.SubGridDivisions;
                this._gridLineWidth = os.GridLineWidth;
                this._GridColor = os.GridColor;
                this._Precision = os.Precision;
                this._UseScientificNotation = os.UseScientificNotation;
                this._showName = os.ShowName;
                this._lineWidth = os.LineWidth;
                this._visible = os.Visible;
                this._ChannelRelatedGuid = os.ChannelRelatedGuid;
                this._ColorMode = os.ColorMode;
                this._ShowUnit = os.ShowUnit;
            }

            // The base copy runs after this class's fields, whatever type org has.
            base._SetCopy(org);
        }

        #endregion

        #region ** Handling of attributes **


        /// <summary>
        /// Update all property attributes
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // Runs the base update first, then adjusts the categories, visibility and display
            // names of this class's properties.
            base.UpdatePropertyAttributes();

            // Groups the grid settings under a category key built from Orientation, the literal
            // [$SUFFIX$] token, "Grid" and ExtendCatKey; with Orientation "Y" and ExtendCatKey "2"
            // the key is "Y[$SUFFIX$]Grid2". The token is passed through as written.
            SetCategory(
                this.Orientation + "[$SUFFIX$]Grid" + this.ExtendCatKey,
                "GridColor",
                "GridLineWidth",
                "Grid",
                "SubGrid",
                "SubGridDivisions",
                "GridDivisions");

            // Axis-level settings share a second key built the same way with "Axis"; the list
            // names the two object-typed setters rather than ShowName and ColorMode.
            SetCategory(
                this.Orientation + "[$SUFFIX$]Axis" + this.ExtendCatKey,
                "LineWidth",
                "AxisNameSetter",
                "Visible",
                "DisplayColor",
                "Precision",
                "UseScientificNotation",
                "ColorSourceSetter",
                "ShowUnit");


            // Each entry is browsable only while its condition holds: scientific notation while
            // CanUseScientificNotation is true, the unit source while AllowShowUnit is true, and
            // the display color only in CustomColor mode. Stored values are not touched.
            this.SetBrowsable(this.CanUseScientificNotation, "UseScientificNotation");
            this.SetBrowsable(this.AllowShowUnit, "ShowUnit");
            this.SetBrowsable(this.ColorMode == UseColorFrom.CustomColor, "DisplayColor");
            this.SetDisplayNames();

        }

        /// <summary>
        /// Set all property names for property listbox.
        /// </summary>
        private void SetDisplayNames()
        {
            // Hides the sub grid and grid line width entries while ShowXYZStyleOnly is true; their
            // values remain stored.
            this.SetBrowsable(!ShowXYZStyleOnly, "SubGridDivisions", "SubGrid", "GridLineWidth");
            // Each display name is a key with the [$SUFFIX$] token and OrientationIndex in
            // parentheses appended, for example "AxisStyle.GridColor[$SUFFIX$] (1)" for index "1".
            this.SetDisplayName("AxisStyle.GridColor[$SUFFIX$] (" + this.OrientationIndex + ")", "GridColor", null);
            this.SetDisplayName("AxisStyle.GridLinewidth[$SUFFIX$] (" + this.OrientationIndex + ")", "GridLineWidth", null);
            this.SetDisplayName("AxisStyle.UseGrid[$SUFFIX$] (" + this.OrientationIndex + ")", "Grid", null);
            this.SetDisplayName("AxisStyle.UseSubgrid[$SUFFIX$] (" + this.OrientationIndex + ")", "SubGrid", null);
            this.SetDisplayName("AxisStyle.SubgridDivisions[$SUFFIX$] (" + this.OrientationIndex + ")", "SubGridDivisions", null);
            this.SetDisplayName("AxisStyle.GridDivisions[$SUFFIX$] (" + this.OrientationIndex + ")", "GridDivisions", null);
            this.SetDisplayName("AxisStyle.Linewidth[$SUFFIX$] (" + this.OrientationIndex + ")", "LineWidth", null);
            // AxisNameSetter and ColorSourceSetter receive the ShowTitle and ColorMode keys, since
            // they are the grid entries that stand for ShowName and ColorMode.
            this.SetDisplayName("AxisStyle.ShowTitle[$SUFFIX$] (" + this.OrientationIndex + ")", "AxisNameSetter", null);
            this.SetDisplayName("AxisStyle.Visible[$SUFFIX$] (" + this.OrientationIndex + ")", "Visible", null);
            // Only DisplayColor passes this object as the third argument; every other call here
            // passes null.
            this.SetDisplayName("AxisStyle.Color[$SUFFIX$] (" + this.OrientationIndex + ")", "DisplayColor", this);
            this.SetDisplayName("AxisStyle.Precision[$SUFFIX$] (" + this.OrientationIndex + ")", "Precision", null);
            this.SetDisplayName("AxisStyle.UseScientificNotation[$SUFFIX$] (" + this.OrientationIndex + ")", "UseScientificNotation", null);
            this.SetDisplayName("AxisStyle.ShowUnit[$SUFFIX$] (" + this.OrientationIndex + ")", "ShowUnit", null);
            this.SetDisplayName("AxisStyle.ColorMode[$SUFFIX$] (" + this.OrientationIndex + ")", "ColorSourceSetter", null);
        }

        /// <summary>
        /// Update ColorSource if necessary.
        /// </summary>
        protected override void OnDisplayColorChanged()
        {
            // Base handling runs first; in CustomColor mode the new DisplayColor is then mirrored
            // into SelectedColor through its undoable setter, the same rule OnColorModeChanged
            // applies when the mode switches.
            base.OnDisplayColorChanged();
            if (ColorMode == UseColorFrom.CustomColor)
            {
                this.SelectedColor = this.DisplayColor;
            }
        }

        #endregion
    }
}
