/*
 * Holds the drawing style of a plotted series (marks, line, fill, antialiasing and series type) as
 * a scope project member whose edits are validated, observable and undoable. The eight stored
 * style properties share one setter pattern. An unchanged value is ignored. Otherwise a virtual
 * OnXValidating hook runs its built-in checks and then the XValidating event, whose handlers may
 * cancel. On success the setter raises PropertyChanging, writes the field, raises XChanged and
 * PropertyChanged, and appends a MeasurementCommand whose undo and redo lambdas replay that
 * sequence. _SetCopy clones the values without this machinery, UpdatePropertyAttributes hides
 * properties that do not fit the current SeriesType, and a display color change pulls still-plum
 * mark and fill colors along.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Scope2.Communications;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

    /// <summary>
    /// Represents Series Style information
    /// </summary>
    public class SeriesStyle : ScopeMemberBase
    {
        /// <summary>
        /// Create a new SeriesStyle instance with default values.
        /// </summary>
        public SeriesStyle() 
            :this(true)
        { }
        /// <summary>
        /// Create a new SeriesStyle instance with default values.
        /// </summary>
        public SeriesStyle(bool useUserSettings):base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.Serialize;
            // _MarkState and _MarkSize are written to their fields directly, while the other
            // defaults below go through the property setters. Those setters raise change
            // notifications and, when the value differs from the field and validation passes,
            // append an undo command just like a user edit.
            _MarkState = MarkConfiguration.Auto;
            DisplayColor = Color.Plum;
            // Plum serves as the marker for an unchosen color: UpdateInitColors replaces MarkColor
            // and FillColor with DisplayColor while they still equal plum.
            MarkColor = Color.Plum;
            // Alpha 50 leaves the default fill mostly transparent; FillTransparency reads this
            // alpha back as 50.
            FillColor = Color.FromArgb(50, Color.Plum);
            FillMode = GraphFillMode.None;
            // A width of 2 passes OnLineWidthValidating, which refuses only values below 1.
            LineWidth = 2;
            Antialias = true;
            // MarksOnly is accepted by OnSeriesTypeValidating, which rejects only Stair.
            SeriesType = SeriesTypes.MarksOnly;
            _MarkSize = 2;
            Suffix = ".svstyle";

            Name = Properties.Resource.SeriesStyle_SeriesStyle_Series_Style;
            // The defaults above are replaced by the shared user-settings style only when both the
            // global switch and the constructor argument are true. The parameterless constructor
            // passes true, so passing false keeps the built-in defaults.
            if (ScopeProjectBase.UseUserSettings && useUserSettings)
            {
                // _SetCopy writes fields directly, so this overwrites the defaults without
                // recording undo commands or raising the per-property events.
                this._SetCopy(ScopeUserSettings.Instance.SeriesStyle);
            }
            // Assigned after the user-settings copy, so these values win over anything that copy
            // set.
            IsFileBased = false;
            FilePath = string.Empty;
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        public SeriesStyle(SeriesStyle org) : base(org)
        { }
        /// <summary>
        /// _VisibleSeriesType
        /// </summary>
        bool _VisibleSeriesType = true;
        /// <summary>
        /// Not part of the undo history. When it flips, attributes-changed is signalled because
        /// UpdatePropertyAttributes uses this flag to show or hide SeriesType.
        /// </summary>
        internal bool VisibleSeriesType
        {
            get { return _VisibleSeriesType; }
            set
            {
                // Assigning the current value does nothing, so no attributes-changed signal fires.
                if (value != _VisibleSeriesType)
                {
                    _VisibleSeriesType = value;
                    this.OnPropertyAttributesChanged();
                }
            }
        }


        #region Visual properties

        /// <summary>
        /// if true, the fill mode will not be set to the best value, when to the series graph was dedected
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool PreventAutoFillMode { get; set; }

        #region Mark State

        /// <summary>
        /// _MarkState
        /// </summary>
        MarkConfiguration _MarkState;
        /// <summary>
        /// MarkState
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Visible(true)]
        [ResourceDisplayName("SeriesStyle.MarkState"),
        ResourceDescription("SeriesStyle.MarkState"),
        ResourceCategory("Marks"),
        TypeConverter(typeof(MarkStateConverter))]
        public MarkConfiguration MarkState
        {
            get { return _MarkState; }
            set
            {
                if (_MarkState != value)
                {
                    // The command is built before validation; when validation fails it is
                    // discarded, so the field stays as it was and nothing enters the undo history.
                    var command = new MeasurementCommand($"{this.Title}.MarkState <{value}->{this._MarkState}>", this.Namespace);
                    if (OnMarkStateValidating(value))
                    {
                        // PreValue and SetValue are held as boxed objects, and the lambdas unbox
                        // them with an exact MarkConfiguration cast, so the stored values must be
                        // of exactly that type.
                        command.PreValue = this._MarkState;
                        command.SetValue = value;
                        // Undo and redo repeat the full changing, write, changed sequence, so
                        // listeners see an undo or redo exactly like an ordinary edit.
                        command.UndoAction = preVal =>
                        {
                            OnBeforeMarkStateChanged();
                            _MarkState = (MarkConfiguration) preVal;
                            OnMarkStateChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeMarkStateChanged();
                            _MarkState = (MarkConfiguration) setVal;
                            OnMarkStateChanged();
                        };
                        // The change is applied before Append, so the command enters the history
                        // already executed. Raising PropertyChanging before the write lets its
                        // observers still read the old value.
                        OnBeforeMarkStateChanged();
                        _MarkState = value;
                        OnMarkStateChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnMarkStateValidating
        /// </summary>
        protected internal virtual bool OnMarkStateValidating(MarkConfiguration value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            // Handlers receive the proposed value in ValidatingEventArgs, and any handler that
            // sets Cancel rejects it; with no subscribers the value passes.
            MarkStateValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// MarkStateValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> MarkStateValidating;
        /// <summary>
        /// OnBeforeMarkStateChanged
        /// </summary>
        protected internal virtual void OnBeforeMarkStateChanged()
        {
            // Runs before the field is written, both in the setter and in the undo and redo
            // lambdas.
            this.RaisePropertyChanging(nameof(MarkState));
        }
        /// <summary>
        /// MarkStateChanged
        /// </summary>
        public event EventHandler MarkStateChanged;
        /// <summary>
        /// OnMarkStateChanged
        /// </summary>
        protected internal virtual void OnMarkStateChanged()
        {
            // The specific MarkStateChanged event fires before the general PropertyChanged
            // notification.
            MarkStateChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(MarkState), true);
        }

        #endregion

        #region Mark Size
        /// <summary>
        /// _MarkSize
        /// </summary>
        int _MarkSize;
        /// <summary>
        /// MarkSize
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("SeriesStyle.MarkSize"),
        ResourceDescription("SeriesStyle.MarkSize"),
        ResourceCategory("Marks")]
        public int MarkSize
        {
            get { return _MarkSize; }
            set
            {
                if (_MarkSize != value)
                {
                    // Same undoable pattern as MarkState; a size that fails OnMarkSizeValidating
                    // leaves _MarkSize and the undo history untouched.
                    var command = new MeasurementCommand($"{this.Title}.MarkSize <{value}->{this._MarkSize}>", this.Namespace);
                    if (OnMarkSizeValidating(value))
                    {
                        command.PreValue = this._MarkSize;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeMarkSizeChanged();
                            _MarkSize = (int) preVal;
                            OnMarkSizeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeMarkSizeChanged();
                            _MarkSize = (int) setVal;
                            OnMarkSizeChanged();
                        };
                        // The notification order matches MarkState: changing, write, changed, then
                        // the already-applied command is recorded.
                        OnBeforeMarkSizeChanged();
                        _MarkSize = value;
                        OnMarkSizeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnMarkSizeValidating
        /// </summary>
        protected internal virtual bool OnMarkSizeValidating(int value)
        {
            // The built-in range check runs before the event. A size of 0 or below reports an
            // error through RaiseMessage and returns false without consulting MarkSizeValidating
            // handlers. A size of 1 proceeds to the handlers.
            if (value < 1)
            {
                RaiseMessage(string.Format("{0} could not be < 1", "Mark Size"), MessageEventArgs.MessageType.Error);
                return false;
            }
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            MarkSizeValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// MarkSizeValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> MarkSizeValidating;
        /// <summary>
        /// OnBeforeMarkSizeChanged
        /// </summary>
        protected internal virtual void OnBeforeMarkSizeChanged()
        {
            this.RaisePropertyChanging(nameof(MarkSize));
        }
        /// <summary>
        /// MarkSizeChanged
        /// </summary>
        public event EventHandler MarkSizeChanged;
        /// <summary>
        /// OnMarkSizeChanged
        /// </summary>
        protected internal virtual void OnMarkSizeChanged()
        {
            // Raised on the setter path and on every undo or redo, because the lambdas call this
            // method too.
            MarkSizeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(MarkSize), true);
        }
        #endregion

        #region Mark Color
        /// <summary>
        /// _MarkColor
        /// </summary>
        Color _MarkColor;
        /// <summary>
        /// MarkColor
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("SeriesStyle.MarkColor"),
        ResourceDescription("SeriesStyle.MarkColor"),
        ResourceCategory("Marks")]
        public Color MarkColor
        {
            get { return _MarkColor; }
            set
            {
                // Color equality also compares named-color identity, so Color.Plum and an unnamed
                // color with the same ARGB count as different and produce a recorded change.
                if (_MarkColor != value)
                {
                    var command = new MeasurementCommand($"{this.Title}.MarkColor <{value}->{this._MarkColor}>", this.Namespace);
                    if (OnMarkColorValidating(value))
                    {
                        // The old and new colors are kept in the command so the undo lambda can
                        // restore the exact previous Color, including its alpha.
                        command.PreValue = this._MarkColor;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeMarkColorChanged();
                            _MarkColor = (Color) preVal;
                            OnMarkColorChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeMarkColorChanged();
                            _MarkColor = (Color) setVal;
                            OnMarkColorChanged();
                        };
                        OnBeforeMarkColorChanged();
                        _MarkColor = value;
                        OnMarkColorChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnMarkColorValidating
        /// </summary>
        protected internal virtual bool OnMarkColorValidating(Color value)
        {
            // No built-in restriction applies to mark colors; only a handler that sets Cancel can
            // veto one.
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            MarkColorValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// MarkColorValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> MarkColorValidating;
        /// <summary>
        /// OnBeforeMarkColorChanged
        /// </summary>
        protected internal virtual void OnBeforeMarkColorChanged()
        {
            this.RaisePropertyChanging(nameof(MarkColor));
        }
        /// <summary>
        /// MarkColorChanged
        /// </summary>
        public event EventHandler MarkColorChanged;
        /// <summary>
        /// OnMarkColorChanged
        /// </summary>
        protected internal virtual void OnMarkColorChanged()
        {
            MarkColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(MarkColor), true);
        }
        #endregion

        #region FillMode
        /// <summary>
        /// _FillMode
        /// </summary>
        GraphFillMode _FillMode;
        /// <summary>
        /// FillMode
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("SeriesStyle.FillMode"),
        ResourceDescription("SeriesStyle.FillMode"),
        ResourceCategory("Line"),
        TypeConverter(typeof(FillModeConverter)), Visible(true)]
        public GraphFillMode FillMode
        {
            get { return _FillMode; }
            set
            {
                if (_FillMode != value)
                {
                    // Same undoable pattern as MarkState, applied to the fill mode.
                    var command = new MeasurementCommand($"{this.Title}.FillMode <{value}->{this._FillMode}>", this.Namespace);
                    if (OnFillModeValidating(value))
                    {
                        command.PreValue = this._FillMode;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeFillModeChanged();
                            _FillMode = (GraphFillMode) preVal;
                            OnFillModeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeFillModeChanged();
                            _FillMode = (GraphFillMode) setVal;
                            OnFillModeChanged();
                        };
                        // The fill mode is applied and notified before the command is appended, so
                        // the history only ever holds changes that already took effect.
                        OnBeforeFillModeChanged();
                        _FillMode = value;
                        OnFillModeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnFillModeValidating
        /// </summary>
        protected internal virtual bool OnFillModeValidating(GraphFillMode value)
        {
            // Any GraphFillMode passes unless a FillModeValidating handler sets Cancel.
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            FillModeValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// FillModeValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> FillModeValidating;
        /// <summary>
        /// OnBeforeFillModeChanged
        /// </summary>
        protected internal virtual void OnBeforeFillModeChanged()
        {
            this.RaisePropertyChanging(nameof(FillMode));
        }
        /// <summary>
        /// FillModeChanged
        /// </summary>
        public event EventHandler FillModeChanged;
        /// <summary>
        /// OnFillModeChanged
        /// </summary>
        protected internal virtual void OnFillModeChanged()
        {
            FillModeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(FillMode), true);
        }
        #endregion

        #region FillColor
        /// <summary>
        /// _FillColor
        /// </summary>
        Color _FillColor;
        /// <summary>
        /// FillColor
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("SeriesStyle.FillColor"),
        ResourceDescription("SeriesStyle.FillColor"),
        ResourceCategory("Line"), Visible(true)]
        public Color FillColor
        {
            get { return _FillColor; }
            set
            {
                // This setter is also the path used by FillTransparency and UpdateInitColors, so
                // their changes become undoable FillColor commands with FillColor notifications.
                if (_FillColor != value)
                {
                    var command = new MeasurementCommand($"{this.Title}.FillColor <{value}->{this._FillColor}>", this.Namespace);
                    if (OnFillColorValidating(value))
                    {
                        command.PreValue = this._FillColor;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeFillColorChanged();
                            _FillColor = (Color) preVal;
                            OnFillColorChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeFillColorChanged();
                            _FillColor = (Color) setVal;
                            OnFillColorChanged();
                        };
                        OnBeforeFillColorChanged();
                        _FillColor = value;
                        OnFillColorChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnFillColorValidating
        /// </summary>
        protected internal virtual bool OnFillColorValidating(Color value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            // Any fill color, including a fully transparent one, passes unless a handler cancels
            // it.
            FillColorValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// FillColorValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> FillColorValidating;
        /// <summary>
        /// OnBeforeFillColorChanged
        /// </summary>
        protected internal virtual void OnBeforeFillColorChanged()
        {
            this.RaisePropertyChanging(nameof(FillColor));
        }
        /// <summary>
        /// FillColorChanged
        /// </summary>
        public event EventHandler FillColorChanged;
        /// <summary>
        /// OnFillColorChanged
        /// </summary>
        protected internal virtual void OnFillColorChanged()
        {
            FillColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(FillColor), true);
        }
        #endregion

        #region FillTransperency

        /// <summary>
        /// FillTransparency
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("SeriesStyle.FillTransparency"),
        ResourceDescription("SeriesStyle.FillTransparency"),
        ResourceCategory("Line")]
        [XmlIgnore]
        public int FillTransparency
        {
            // Returns the alpha channel of FillColor, so 255 means opaque and 0 fully transparent.
            // The property has no field of its own and is excluded from XML because FillColor
            // already carries the value.
            get
            { return this.FillColor.A; }
            set
            {
                // Out-of-range input is clamped rather than rejected: 300 becomes 255 and -5
                // becomes 0.
                if (value > 255)
                    value = 255;
                if (value < 0)
                    value = 0;

                if (this.FillColor.A != value)
                {
                    // Only the alpha is swapped and FillColor's RGB is kept: plum at alpha 50 set
                    // to 128 yields plum at alpha 128, recorded as one FillColor change.
                    this.FillColor = Color.FromArgb(value, this.FillColor);
                }
            }
        }

        #endregion

        #region SeriesType
        /// <summary>
        /// _SeriesType
        /// </summary>
        SeriesTypes _SeriesType;
        /// <summary>
        /// SeriesType
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("SeriesStyle.GraphType"),
        ResourceDescription("SeriesStyle.GraphType"),
        ResourceCategory("Line"),
        TypeConverter(typeof(SeriesTypeConverter))]
        public SeriesTypes SeriesType
        {
            get { return _SeriesType; }
            set
            {
                if (_SeriesType != value)
                {
                    // Same undoable pattern as MarkState; a rejected type, such as Stair, leaves
                    // _SeriesType unchanged.
                    var command = new MeasurementCommand($"{this.Title}.SeriesType <{value}->{this._SeriesType}>", this.Namespace);
                    if (OnSeriesTypeValidating(value))
                    {
                        command.PreValue = this._SeriesType;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeSeriesTypeChanged();
                            _SeriesType = (SeriesTypes) preVal;
                            OnSeriesTypeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeSeriesTypeChanged();
                            _SeriesType = (SeriesTypes) setVal;
                            OnSeriesTypeChanged();
                        };
                        // OnSeriesTypeChanged, called here and from undo and redo, also signals
                        // that property attributes changed.
                        OnBeforeSeriesTypeChanged();
                        _SeriesType = value;
                        OnSeriesTypeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnSeriesTypeValidating
        /// </summary>
        protected internal virtual bool OnSeriesTypeValidating(SeriesTypes value)
        {
            // Stair is rejected silently: no error message is raised and SeriesTypeValidating is
            // not invoked.
            if (value == SeriesTypes.Stair)
            {
                return false;
            }

            ValidatingEventArgs args = new ValidatingEventArgs(value);
            SeriesTypeValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// SeriesTypeValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> SeriesTypeValidating;
        /// <summary>
        /// OnBeforeSeriesTypeChanged
        /// </summary>
        protected internal virtual void OnBeforeSeriesTypeChanged()
        {
            this.RaisePropertyChanging(nameof(SeriesType));
        }
        /// <summary>
        /// SeriesTypeChanged
        /// </summary>
        public event EventHandler SeriesTypeChanged;
        /// <summary>
        /// OnSeriesTypeChanged
        /// </summary>
        protected internal virtual void OnSeriesTypeChanged()
        {
            SeriesTypeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(SeriesType), true);

            // UpdatePropertyAttributes decides from SeriesType which properties are browsable, so
            // every type change, including one made by undo or redo, signals that attributes
            // changed.
            this.OnPropertyAttributesChanged();
        }
        #endregion

        #region LineWidth
        /// <summary>
        /// _LineWidth
        /// </summary>
        float _LineWidth;
        /// <summary>
        /// LineWidth
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("SeriesStyle.LineWidth"),
        ResourceDescription("SeriesStyle.LineWidth"),
        ResourceCategory("Line"), Visible(true)]
        public float LineWidth
        {
            get { return _LineWidth; }
            set
            {
                if (_LineWidth != value)
                {
                    // Same undoable pattern as MarkState. The early return uses exact float
                    // equality, so any differing width, however small the difference, goes through
                    // validation.
                    var command = new MeasurementCommand($"{this.Title}.LineWidth <{value}->{this._LineWidth}>", this.Namespace);
                    if (OnLineWidthValidating(value))
                    {
                        command.PreValue = this._LineWidth;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeLineWidthChanged();
                            _LineWidth = (float) preVal;
                            OnLineWidthChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeLineWidthChanged();
                            _LineWidth = (float) setVal;
                            OnLineWidthChanged();
                        };
                        // The width is applied and notified first; Append then records the
                        // already-applied change.
                        OnBeforeLineWidthChanged();
                        _LineWidth = value;
                        OnLineWidthChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnLineWidthValidating
        /// </summary>
        protected internal virtual bool OnLineWidthValidating(float value)
        {
            // Widths below 1, such as 0.5, are refused with an error message before handlers run;
            // exactly 1 is allowed.
            if (value < 1)
            {
                RaiseMessage(string.Format("{0} could not be < 1", "Line Width"), MessageEventArgs.MessageType.Error);
                return false;
            }
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            LineWidthValidating?.Invoke(this, args);
            return !args.Cancel;
        }
        /// <summary>
        /// LineWidthValidating
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LineWidthValidating;
        /// <summary>
        /// OnBeforeLineWidthChanged
        /// </summary>
        protected internal virtual void OnBeforeLineWidthChanged()
        {
            this.RaisePropertyChanging(nameof(LineWidth));
        }
        /// <summary>
        /// LineWidthChanged
        /// </summary>
        public event EventHandler LineWidthChanged;
        /// <summary>
        /// OnLineWidthChanged
        /// </summary>
        protected internal virtual void OnLineWidthChanged()
        {
            LineWidthChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(LineWidth), true);
        }
        #endregion

        #region Antialias
        /// <summary>
        /// _Antialias.
        /// </summary>
        bool _Antialias;
        /// <summary>
        /// Antialias.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("SeriesStyle.Antialias"),
        ResourceDescription("SeriesStyle.Antialias"),
        ResourceCategory("Line")]
        public bool Antialias
        {
            get { return _Antialias; }
            set
            {
                if (_Antialias != value)
                {
                    // Same undoable pattern as MarkState, applied to the antialiasing flag.
                    var command = new MeasurementCommand($"{this.Title}.Antialias <{value}->{this._Antialias}>", this.Namespace);
                    if (OnAntialiasValidating(value))
                    {
                        command.PreValue = this._Antialias;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeAntialiasChanged();
                            _Antialias = (bool) preVal;
                            OnAntialiasChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeAntialiasChanged();
                            _Antialias = (bool) setVal;
                            OnAntialiasChanged();
                        };
                        OnBeforeAntialiasChanged();
                        _Antialias = value;
                        OnAntialiasChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// OnAntialiasValidating.
        /// </summary>
        protected internal virtual bool OnAntialiasValidating(bool value)
        {
            // Both true and false pass unless an AntialiasValidating handler sets Cancel.
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            AntialiasValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// AntialiasValidating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> AntialiasValidating;

        /// <summary>
        /// OnBeforeAntialiasChanged.
        /// </summary>
        protected internal virtual void OnBeforeAntialiasChanged()
        {
            this.RaisePropertyChanging(nameof(Antialias));
        }

        /// <summary>
        /// AntialiasChanged.
        /// </summary>
        public event EventHandler AntialiasChanged;

        /// <summary>
        /// OnAntialiasChanged.
        /// </summary>
        protected internal virtual void OnAntialiasChanged()
        {
            // The specific event fires first, followed by the general PropertyChanged
            // notification.
            AntialiasChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(Antialias), true);
        }
        #endregion
        #endregion

        #region _SetCopy

        /// <summary>
        /// Set all member values from another instance
        /// </summary>
        /// <param name="org">other MeasurementMember Instance</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // A little overhead but it makes sure that we do not skip properties
            // from base classes
            base._SetCopy(org);
            // A source that is not a SeriesStyle contributes only base-class members.
            if (org is SeriesStyle)
            {
                SeriesStyle obj = (SeriesStyle)org;
                // Fields are written directly, bypassing the setters, so no validation, undo
                // commands or per-property events occur. FillTransparency follows automatically
                // because it is FillColor's alpha.
                _MarkSize = obj.MarkSize;
                _MarkState = obj.MarkState;
                _MarkColor = obj.MarkColor;
                _FillMode = obj.FillMode;
                _FillColor = obj.FillColor;
                _Antialias = obj.Antialias;
                _SeriesType = obj.SeriesType;
                _LineWidth = obj.LineWidth;
            }
        }

        #endregion

        #region UpdatePropertyAttributes

        /// <summary>
        /// UpdatePropertyAttributes Method.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // Base attributes are applied first, so the calls below decide the final visibility of
            // this class's properties.
            base.UpdatePropertyAttributes();

            // DisplayColor is hidden for every series style, whatever its type.
            this.SetBrowsable(false, nameof(DisplayColor));

            // Line width and all fill properties are shown only for types other than Bar and Line.
            // With MarksOnly they are visible; with Bar or Line they are hidden.
            this.SetBrowsable((SeriesType != SeriesTypes.Bar) && (SeriesType != SeriesTypes.Line), nameof(LineWidth), nameof(FillMode), nameof(FillColor), nameof(FillTransparency));
            // MarkState is hidden only for Line; a Bar series still shows it.
            this.SetBrowsable(SeriesType != SeriesTypes.Line, nameof(MarkState));

            // The internal VisibleSeriesType flag is the only thing here that can hide SeriesType
            // itself.
            this.SetBrowsable(VisibleSeriesType, nameof(SeriesType));
        }

        #endregion
        #region overrides

        /// <summary>
        /// If the user does not choose specific colors for the fill color and mark color,
        /// set them to the same as the display color was set
        /// </summary>
        protected override void OnDisplayColorChanged()
        {
            // Base handling runs before the mark and fill colors are adjusted.
            base.OnDisplayColorChanged();
            UpdateInitColors();
        }

        /// <summary>
        /// Update mark and fill color with the display color if the user dont want to change it
        /// </summary>
        internal void UpdateInitColors()
        {
            // While MarkColor still equals Color.Plum it is treated as unchosen and replaced by
            // DisplayColor through the undoable setter.
            if (MarkColor == Color.Plum)
            {
                MarkColor = DisplayColor;
            }
            // Both sides are forced to alpha 255, so only RGB is compared and any alpha matches;
            // the default fill of plum at alpha 50 therefore matches. Forcing the alpha also makes
            // both sides unnamed colors, so the comparison is purely by ARGB value.
            if (Color.FromArgb(255, FillColor) == Color.FromArgb(255, Color.Plum))
            {
                // The existing alpha is kept: with DisplayColor red and fill alpha 50, the fill
                // becomes red at alpha 50.
                FillColor = Color.FromArgb(FillColor.A, DisplayColor);
            }
        }

        #endregion
    }
}
