/*
 * Defines three scope model objects saved with a file suffix. The first maps array indices
 * linearly to displayed values. The second holds a pair of min/max display flags. The third builds
 * acquisition display names from chosen segments of their dotted full name. Every editable
 * property follows one pattern: the new value goes to a validating event, then a changing
 * notification is raised, the field is stored, a changed notification is raised, and a
 * MeasurementCommand with undo and redo delegates is appended to the shared UndoRedoManager. Undo
 * and redo replay the notifications but skip validation and record nothing new. The _SetCopy
 * overrides write fields directly, so copying creates no undo history.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Utilities;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Maps each array index i to the displayed value i * ScaleFactor + Offset. MinIndex and
    /// MaxIndex are computed views of the first and last mapped values, and editing either one
    /// solves for a new ScaleFactor and Offset. ArrayLength is set by callers and is excluded from
    /// XML, while ScaleFactor, Offset and Orientation are persisted and undoable.
    /// </summary>
    public class IndexScaling : ScopeMemberBase
    {
        /// <summary>
        /// Number of elements being scaled. Changing it discards the cached index table so the
        /// table is rebuilt at the new length.
        /// </summary>
        private int _ArrayLength;
        /// <summary>
        /// Lazily built table of the indices 0..ArrayLength-1. Null means it must be rebuilt on the
        /// next read.
        /// </summary>
        private long[] _ArrayIndicees;
        /// <summary>
        /// Slope of the index-to-value mapping; set to 1.0 by the default constructor.
        /// </summary>
        private double _ScaleFactor;
        /// <summary>
        /// Intercept of the index-to-value mapping; stays 0 until set.
        /// </summary>
        private double _Offset;
        private AxisOrientation _Orientation;

        /// <summary>
        /// Assigning ScaleFactor = 1.0 goes through the undoable setter because the field starts at
        /// 0. A new instance therefore already raises change notifications and appends one command.
        /// Orientation takes that path only if X differs from the field's default value.
        /// </summary>
        public IndexScaling()
            : base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.File | HierarchyVisibility.ToolView;

            this.ScaleFactor = 1.0;
            this.Orientation = AxisOrientation.X;

            this.Title = TwinCAT.Measurement.Scope.API.Properties.Resource.IndexScaling_IndexScaling_Index_Scaling;
            // Same style-file suffix as MinMaxStyle.
            this.Suffix = ".svstyle";
        }

        /// <summary>
        /// The body is empty, so any state taken from org comes from the base constructor.
        /// </summary>
        public IndexScaling(IndexScaling org)
            : base(org)
        { }

        #region Index

        [Browsable(false)]
        [XmlIgnore]
        public int ArrayLength
        {
            get { return _ArrayLength; }
            set
            {
                // Only a real change clears the cache. Reassigning the same length keeps the
                // existing table.
                if (_ArrayLength != value)
                {
                    _ArrayLength = value;
                    _ArrayIndicees = null;
                }
            }
        }

        [Browsable(false)]
        public long[] ArrayIndiecees
        {
            get
            {
                // Built on the first read after construction or after a length change. For
                // example, ArrayLength 4 gives {0, 1, 2, 3}. Length 0 gives an empty array, which
                // MinIndex and MaxIndex treat as having no data.
                if (_ArrayIndicees == null)
                {
                    _ArrayIndicees = new long[this.ArrayLength];
                    for (int i = 0; i < this.ArrayLength; i++)
                    {
                        _ArrayIndicees[i] = (long)(i);
                    }
                }
                return _ArrayIndicees;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("IndexScaling.DisplayIndexMin", null)]
        [ResourceDescription("IndexScaling.DisplayIndexMin", null)]
        [ResourceCategory("Index-Scaling", null)] // resource category name
        [XmlIgnore] // do not persist in styles file.
        public double MinIndex
        {
            get
            {
                // Returns 0.0 for an empty table instead of indexing into it.
                if (this.ArrayIndiecees.Length == 0)
                {
                    return 0.0;
                }

                // The table is only built here and its first entry is always 0, so this value
                // equals Offset.
                return (double)(this.ArrayIndiecees[0]) * this.ScaleFactor + this.Offset;
            }
            set
            {
                // Solves for the line through (A0, new min) and (An, current max), so the max end
                // stays where it is. Example: ArrayLength 11, scale 1, offset 0 gives An=10,
                // Bn=10, A0=0. Setting the min to 5 gives dA=10, nScale=0.5 and nOffset=5, so the
                // values become 5 and 10. An empty table makes the setter do nothing.
                if (this.MinIndex != value && this.ArrayIndiecees.Length != 0)
                {
                    double An = this.ArrayIndiecees[this.ArrayLength - 1];
                    double Bn = this.MaxIndex;
                    double A0 = this.ArrayIndiecees[0];
                    double B0 = value;

                    // With the table built as 0..n-1, dA equals ArrayLength - 1.
                    double dA = An - A0;
                    double nScale = (Bn - B0) / dA;
                    double nOffset = B0 - A0 * nScale;

                    // These are two separate undoable setters, so one min edit produces two
                    // commands and two rounds of notifications. ScaleFactorChanged listeners see
                    // the new slope still paired with the old offset.
                    this.ScaleFactor = nScale;
                    this.Offset = nOffset;
                }
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("IndexScaling.DisplayIndexMax", null)]
        [ResourceDescription("IndexScaling.DisplayIndexMax", null)]
        [ResourceCategory("Index-Scaling", null)] // resource category name
        [XmlIgnore] // do not persist in styles file.
        public double MaxIndex
        {
            get
            {
                if (this.ArrayIndiecees.Length == 0)
                {
                    return 0.0;
                }

                return (double)(this.ArrayIndiecees[this.ArrayLength - 1]) * this.ScaleFactor + this.Offset;
            }
            set
            {
                // Mirrors the MinIndex setter but keeps the min end fixed. Example: ArrayLength
                // 11, scale 1, offset 0, setting the max to 20 gives An=10, Bn=20, A0=0, B0=0, so
                // nScale=2 and nOffset=0. The values then run 0..20.
                if (this.MaxIndex != value && this.ArrayIndiecees.Length != 0)
                {
                    double An = this.ArrayIndiecees[this.ArrayLength - 1];
                    double Bn = value;
                    double A0 = this.ArrayIndiecees[0];
                    double B0 = this.MinIndex;

                    double dA = An - A0;
                    double nScale = (Bn - B0) / dA;
                    double nOffset = B0 - A0 * nScale;

                    this.ScaleFactor = nScale;
                    this.Offset = nOffset;
                }
            }
        }
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("IndexScaling.Scalefactor(i)", null)]
        [ResourceDescription("IndexScaling.Scalefactor(i)", null)]
        [ResourceCategory("Index-Scaling", null)] // resource category name
        public double ScaleFactor
        {
            get { return _ScaleFactor; }
            set
            {
                // The equality guard keeps a repeated assignment from raising events or recording
                // an empty command.
                if (_ScaleFactor != value)
                {
                    // The description puts the new value first and the old value second.
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.ScaleFactor <{1}->{2}>", this.Title, value, _ScaleFactor), this.Namespace);
                    // If a ScaleFactorValidating handler cancels, nothing is stored, no
                    // notification is raised and the command is dropped.
                    if (this.OnScaleFactorValidating(value))
                    {
                        cmd.PreValue = _ScaleFactor;

                        cmd.SetValue = value;
                        // Undo and redo restore the stored value with the same notifications but
                        // without validation and without appending another command.
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeScaleFactorChanged();
                            _ScaleFactor = (double)preVal;
                            this.OnScaleFactorChanged();
                        };

                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeScaleFactorChanged();
                            _ScaleFactor = (double)setVal;
                            this.OnScaleFactorChanged();
                        };

                        // Order matters. Changing is raised before the store, changed after it,
                        // and the command is appended last. Listeners have already seen the new
                        // value when the command is recorded.
                        this.OnBeforeScaleFactorChanged();
                        _ScaleFactor = value;
                        this.OnScaleFactorChanged();

                        // Append command
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> ScaleFactorValidating;
        /// <summary>
        /// Returns true when there are no subscribers. Any handler that sets Cancel vetoes the
        /// change.
        /// </summary>
        protected internal virtual bool OnScaleFactorValidating(double value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.ScaleFactorValidating != null)
            {
                this.ScaleFactorValidating(this, e);
            }
            return !e.Cancel;
        }

        protected internal virtual void OnBeforeScaleFactorChanged()
        {
            this.RaisePropertyChanging("ScaleFactor");
        }

        [field: NonSerialized]
        public event EventHandler ScaleFactorChanged;
        /// <summary>
        /// The dedicated event fires before the general property-changed notification.
        /// </summary>
        protected internal virtual void OnScaleFactorChanged()
        {
            if (this.ScaleFactorChanged != null)
            {
                this.ScaleFactorChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ScaleFactor", true);
        }

        /// <summary>
        /// Intercept of the mapping. Edits use the same validate, notify and record sequence as
        /// ScaleFactor, and MinIndex and MaxIndex edits also write it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("IndexScaling.Offset(i)", null)]
        [ResourceDescription("IndexScaling.Offset(i)", null)]
        [ResourceCategory("Index-Scaling", null)] // resource category name
        public double Offset
        {
            get { return _Offset; }
            set
            {
                if (_Offset != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.Offset <{1}->{2}>", this.Title, value, _Offset), this.Namespace);
                    if (this.OnOffsetValidating(value))
                    {
                        cmd.PreValue = _Offset;

                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeOffsetChanged();
                            _Offset = (double)preVal;
                            this.OnOffsetChanged();
                        };

                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeOffsetChanged();
                            _Offset = (double)setVal;
                            this.OnOffsetChanged();
                        };

                        this.OnBeforeOffsetChanged();
                        _Offset = value;
                        this.OnOffsetChanged();

                        // Append command
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> OffsetValidating;
        /// <summary>
        /// Same veto rule as OnScaleFactorValidating: with no subscribers the change is accepted.
        /// </summary>
        protected internal virtual bool OnOffsetValidating(double value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.OffsetValidating != null)
            {
                this.OffsetValidating(this, e);
            }
            return !e.Cancel;
        }

        protected internal virtual void OnBeforeOffsetChanged()
        {
            this.RaisePropertyChanging("Offset");
        }

        [field: NonSerialized]
        public event EventHandler OffsetChanged;
        protected internal virtual void OnOffsetChanged()
        {
            if (this.OffsetChanged != null)
            {
                this.OffsetChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("Offset", true);
        }

        /// <summary>
        /// Hidden from the property browser but still persisted and undoable through the same
        /// setter pattern.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [ResourceDisplayName("IndexScaling.Orientatio", null)]
        [ResourceDescription("IndexScaling.Orientatio", null)]
        [ResourceCategory("Index-Scaling", null)] // resource category name
        public AxisOrientation Orientation
        {
            get { return _Orientation; }
            set
            {
                if (_Orientation != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.Orientation <{1}->{2}>", this.Title, value, _Orientation), this.Namespace);
                    if (this.OnOrientationValidating(value))
                    {
                        cmd.PreValue = _Orientation;

                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeOrientationChanged();
                            _Orientation = (AxisOrientation)preVal;
                            this.OnOrientationChanged();
                        };

                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeOrientationChanged();
                            _Orientation = (AxisOrientation)setVal;
                            this.OnOrientationChanged();
                        };

                        this.OnBeforeOrientationChanged();
                        _Orientation = value;
                        this.OnOrientationChanged();

                        // Append command
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> OrientationValidating;
        protected internal virtual bool OnOrientationValidating(AxisOrientation value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.OrientationValidating != null)
            {
                this.OrientationValidating(this, e);
            }
            return !e.Cancel;
        }

        protected internal virtual void OnBeforeOrientationChanged()
        {
            this.RaisePropertyChanging("Orientation");
        }

        [field: NonSerialized]
        public event EventHandler OrientationChanged;
        protected internal virtual void OnOrientationChanged()
        {
            if (this.OrientationChanged != null)
            {
                this.OrientationChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("Orientation", true);
        }

        #endregion

        #region copy and update

        /// <summary>
        /// Copies fields directly, bypassing the setters, so no validation, no events and no undo
        /// commands occur. ArrayLength is copied here even though it is not written to XML.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is IndexScaling)
            {
                IndexScaling o = (IndexScaling)org;
                _Offset = o.Offset;
                _ScaleFactor = o.ScaleFactor;
                _Orientation = o.Orientation;
                _ArrayLength = o.ArrayLength;
            }
        }

        /// <summary>
        /// Hides the inherited DisplayColor property from the property browser for this style.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Disable/hide specific properties
            this.SetBrowsable(false, "DisplayColor");
        }
        #endregion

    }

    /// <summary>
    /// MinMaxStyle fpr TE
    /// </summary>
    public class MinMaxStyle : ScopeMemberBase
    {
        /// <summary>
        /// ShowMin and ShowMax are independent display flags, each with its own validate, notify
        /// and undo path.
        /// </summary>
        private bool _ShowMin;
        private bool _ShowMax;

        /// <summary>
        /// Both flags already default to false, so these assignments hit the equality guard and
        /// record no command. This type sets Name from resources, whereas IndexScaling sets Title.
        /// </summary>
        public MinMaxStyle()
            : base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.File | HierarchyVisibility.ToolView;


            this.ShowMin = false;
            this.ShowMax = false;

            this.Suffix = ".svstyle";
            this.Name = TwinCAT.Measurement.Scope.API.Properties.Resource.MinMaxStyle_MinMaxStyle_Min_Max_Style;
        }

        public MinMaxStyle(MinMaxStyle org)
            : base(org)
        { }

        #region Min

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("MinMaxStyle.ShowMin", null)]
        [ResourceDescription("MinMaxStyle.ShowMin", null)]
        [ResourceCategory("Min/Max", null)] // resource category name
        public bool ShowMin
        {
            get { return _ShowMin; }
            set
            {
                // Same sequence as the IndexScaling setters: the command is built first, then
                // validation, notifications and Append.
                if (_ShowMin != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.ShowMin <{1}->{2}>", this.Title, value, _ShowMin), this.Namespace);
                    if (this.OnShowMinValidating(value))
                    {
                        cmd.PreValue = _ShowMin;

                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeShowMinChanged();
                            _ShowMin = (bool)preVal;
                            this.OnShowMinChanged();
                        };

                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeShowMinChanged();
                            _ShowMin = (bool)setVal;
                            this.OnShowMinChanged();
                        };

                        this.OnBeforeShowMinChanged();
                        _ShowMin = value;
                        this.OnShowMinChanged();

                        // Append command
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> ShowMinValidating;
        /// <summary>
        /// Returns true unless a ShowMinValidating handler sets Cancel.
        /// </summary>
        protected internal virtual bool OnShowMinValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.ShowMinValidating != null)
            {
                this.ShowMinValidating(this, e);
            }
            return !e.Cancel;
        }

        protected internal virtual void OnBeforeShowMinChanged()
        {
            this.RaisePropertyChanging("ShowMin");
        }

        [field: NonSerialized]
        public event EventHandler ShowMinChanged;
        /// <summary>
        /// Also re-runs UpdatePropertyAttributes so browsable state is refreshed after each toggle.
        /// Undo and redo call this method too, so they refresh it as well.
        /// </summary>
        protected internal virtual void OnShowMinChanged()
        {
            if (this.ShowMinChanged != null)
            {
                this.ShowMinChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ShowMin", true);
            // Additionally make properties with no ... atrribute browseable=false.
            this.UpdatePropertyAttributes();
        }

        #endregion

        #region Max

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("MinMaxStyle.ShowMax", null)]
        [ResourceDescription("MinMaxStyle.ShowMax", null)]
        [ResourceCategory("Min/Max", null)] // resource category name
        public bool ShowMax
        {
            get { return _ShowMax; }
            set
            {
                if (_ShowMax != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.ShowMax <{1}->{2}>", this.Title, value, _ShowMax), this.Namespace);
                    if (this.OnShowMaxValidating(value))
                    {
                        cmd.PreValue = _ShowMax;

                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeShowMaxChanged();
                            _ShowMax = (bool)preVal;
                            this.OnShowMaxChanged();
                        };

                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeShowMaxChanged();
                            _ShowMax = (bool)setVal;
                            this.OnShowMaxChanged();
                        };

                        this.OnBeforeShowMaxChanged();
                        _ShowMax = value;
                        this.OnShowMaxChanged();

                        // Append command
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> ShowMaxValidating;
        /// <summary>
        /// Returns true unless a ShowMaxValidating handler sets Cancel.
        /// </summary>
        protected internal virtual bool OnShowMaxValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this.ShowMaxValidating != null)
            {
                this.ShowMaxValidating(this, e);
            }
            return !e.Cancel;
        }

        protected internal virtual void OnBeforeShowMaxChanged()
        {
            this.RaisePropertyChanging("ShowMax");
        }

        [field: NonSerialized]
        public event EventHandler ShowMaxChanged;
        /// <summary>
        /// Like OnShowMinChanged, this refreshes property attributes after the event and the
        /// property-changed notification.
        /// </summary>
        protected internal virtual void OnShowMaxChanged()
        {
            if (this.ShowMaxChanged != null)
            {
                this.ShowMaxChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ShowMax", true);
            // Additionally make properties with no ... atrribute browseable=false.
            this.UpdatePropertyAttributes();
        }

        #endregion

        #region copy and update

        /// <summary>
        /// Copies both flags straight into the fields, so the copy raises no events and records no
        /// undo history.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is MinMaxStyle)
            {
                MinMaxStyle o = (MinMaxStyle)org;
                _ShowMax = o.ShowMax;
                _ShowMin = o.ShowMin;
            }
        }

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Disable/hide specific properties
            this.SetBrowsable(false, "DisplayColor");
        }
        #endregion

    }

    /// <summary>
    /// Holds the naming rule applied to acquisitions (UsedNameType) and which dotted name segments
    /// to keep (DetailLevel). It is saved with the ".nri" suffix and builds acquisition display
    /// names from these settings.
    /// </summary>
    public class NameRelationInfo : ScopeMemberBase
    {
        private NameType _UsedNameType;
        /// <summary>
        /// Segment positions counted from the end of the full name: 0 is the last segment, 1 the
        /// one before it, and so on.
        /// </summary>
        private int[] _DetailLevel;


        /// <summary>
        /// DetailLevel = new int[1] passes the setter because the field starts null. A command is
        /// appended and change notifications fire. The result {0} keeps only the last name segment
        /// once DetailLevel naming is chosen.
        /// </summary>
        public NameRelationInfo()
            : base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.File;

            this.UsedNameType = NameType.Acquisition;
            this.DetailLevel = new int[1];

            this.Suffix = ".nri";
        }

        public NameRelationInfo(NameRelationInfo nameRelationSetter)
            : base(nameRelationSetter)
        { }

        #region UsedNameType
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public NameType UsedNameType
        {
            get
            {
                return _UsedNameType;
            }
            set
            {
                if (_UsedNameType != value)
                {
                    // Unlike the style classes, validation runs here before the command is
                    // created, so a vetoed change builds no command.
                    if (this.OnUsedNameTypeValidating(value))
                    {
                        MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.UsedNameType <{1}->{2}>", this.Title, value, _UsedNameType), this.Namespace);
                        cmd.PreValue = _UsedNameType;

                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeUsedNameTypeChanged();
                            _UsedNameType = (NameType)preVal;
                            this.OnUsedNameTypeChanged();
                        };

                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeUsedNameTypeChanged();
                            _UsedNameType = (NameType)setVal;
                            this.OnUsedNameTypeChanged();
                        };
                 
                        this.OnBeforeUsedNameTypeChanged();
                        _UsedNameType = value;
                        this.OnUsedNameTypeChanged();

                        // Append command
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> UsedNameTypeValidating;
        protected internal virtual bool OnUsedNameTypeValidating(NameType value)
        {
            // Delegates the event call and veto check to the base helper RaiseValidationEvent.
            return this.RaiseValidationEvent(this.UsedNameTypeValidating, value);
        }

        protected internal virtual void OnBeforeUsedNameTypeChanged()
        {
            this.RaisePropertyChanging("UsedNameType");
        }

        [field: NonSerialized]
        public event EventHandler UsedNameTypeChanged;
        protected internal virtual void OnUsedNameTypeChanged()
        {
            // The base helper receives the dedicated event together with the property name, so a
            // single call raises both notifications.
            this.RaisePropertyChanged("UsedNameType", this.UsedNameTypeChanged, true);
        }
        #endregion

        #region DetailLevel
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public int[] DetailLevel
        {
            get
            {
                return _DetailLevel;
            }
            set
            {
                // This is a reference comparison. A new array with equal contents still counts as
                // a change, while editing the current array in place bypasses the setter and its
                // notifications entirely.
                if (_DetailLevel != value)
                {
                    if (this.OnDetailLevelValidating(value))
                    {
                        MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.DetailLevel <{1}->{2}>", this.Title, value, _DetailLevel), this.Namespace);
                        cmd.PreValue = _DetailLevel;

                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeDetailLevelChanged();
                            _DetailLevel = (int[])preVal;
                            this.OnDetailLevelChanged();
                        };

                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeDetailLevelChanged();
                            _DetailLevel = (int[])setVal;
                            this.OnDetailLevelChanged();
                        };

                        // On the first assignment, when the old value is null, the changing
                        // notification is skipped but the changed notification still fires.
                        if (_DetailLevel != null)
                        {
                            this.OnBeforeDetailLevelChanged();
                        }
                        _DetailLevel = value;
                        this.OnDetailLevelChanged();

                        // Append command
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> DetailLevelValidating;
        protected internal virtual bool OnDetailLevelValidating(int[] value)
        {
            return this.RaiseValidationEvent(this.DetailLevelValidating, value);
        }

        protected internal virtual void OnBeforeDetailLevelChanged()
        {
            this.RaisePropertyChanging("DetailLevel");
        }

        [field: NonSerialized]
        public event EventHandler DetailLevelChanged;
        protected internal virtual void OnDetailLevelChanged()
        {
            this.RaisePropertyChanged("DetailLevel", this.DetailLevelChanged, true);
        }
        #endregion


        #region copy and update

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            NameRelationInfo nameRelationInfo = org as NameRelationInfo;
            if (nameRelationInfo != null)
            {
                _UsedNameType = nameRelationInfo.UsedNameType;
                // ToArray gives the copy its own array, so in-place edits to one instance do not
                // show in the other. A null DetailLevel stays null.
                _DetailLevel = nameRelationInfo.DetailLevel?.ToArray();
            }
        }
        #endregion

        #region naming
        /// <summary>
        /// Gets the name that is generated from the acquisition and UsedNameType.
        /// </summary>
        /// <param name="acquisition"></param>
        /// <returns></returns>
        internal string GetGeneratedAcquisitionName(Acquisition acquisition)
        {
            return GetGeneratedAcquisitionName(acquisition, this.UsedNameType);
        }

        /// <summary>
        /// Gets the name that is generated from the acquisition and the given NameType.
        /// </summary>
        /// <param name="acquisition"></param>
        /// <param name="nameType"></param>
        /// <returns></returns>
        internal string GetGeneratedAcquisitionName(Acquisition acquisition, NameType nameType)
        {
            // A null acquisition yields an empty name rather than an exception.
            if (acquisition == null)
                return string.Empty;

            string generatedName;
            // Falls back to acquisition.Name whenever detail naming is not selected or cannot be
            // built.
            if (TryGenerateDetailName(acquisition, nameType, out generatedName))
            {
                return generatedName;
            }
            else
            {
                return acquisition.Name;
            }
        }


        private bool TryGenerateDetailName(Acquisition acquisition, NameType nameType, out string genName)
        {
            genName = string.Empty;
            // Detail naming applies only when the DetailLevel name type is requested and at least
            // one level is set. An empty level array falls back to the plain name.
            if (nameType == NameType.DetailLevel && this.DetailLevel != null && this.DetailLevel.Any())
            {
                StringBuilder newAcqName = new StringBuilder();
                // aquisition fullName
                string fullName = acquisition.GetFullName();
                if (string.IsNullOrEmpty(fullName))
                {
                    return false;
                }

                // detail name levels
                string[] detailNames = fullName.Split('.');
                if (detailNames == null || detailNames.Length == 0)
                {
                    return false;
                }

                // order detail level last to first
                var depthLevels = this.DetailLevel.OrderBy(x => x).ToArray();
                for (int i = this.DetailLevel.Length - 1; i >= 0; i--)
                {
                    // A level deeper than the name is skipped. For example, level 5 on "A.B" gives
                    // index -4. Duplicate levels repeat their segment.
                    int validatedLevel = (detailNames.Length - 1) - depthLevels[i];
                    if (validatedLevel >= 0)
                    {
                        newAcqName.Append(detailNames[validatedLevel]);
                        // The separator depends on the loop position rather than on whether a
                        // later segment will be written.
                        if (i > 0)
                        {
                            newAcqName.Append(".");
                        }
                    }
                }

                // True is returned even when every level was skipped, so the result can be an
                // empty string instead of the fallback name.
                genName = newAcqName.ToString();
                return true;
            }

            return false;
        }

        #endregion

        protected override void ReadXmlProperty(System.Xml.XmlReader reader, System.Reflection.PropertyInfo pInfo, string name)
        {
            // Integer array properties such as DetailLevel are read as "Int32" elements and
            // assigned by reflection. The assignment passes through the property setter, so it is
            // validated and recorded like a user edit. All other properties use the base reader.
            if (pInfo.PropertyType == typeof(int[]))   // Arrays of int elements
            {
                pInfo.SetValue(this, this.ReadXmlArrayProperty<int>(reader, pInfo, "Int32"), null);
            }
            else
            {
                // Invoke base functionality
                base.ReadXmlProperty(reader, pInfo, name);
            }
        }

        /// <summary>
        /// Returns true for an exact match or for expected followed by " (n)" with an integer n.
        /// Example: expected "Scope" and current "Scope (3)" gives the substring from 7 with length
        /// 9-5-3=1, which is "3", so the result is true. "Scope ()" gives an empty substring and
        /// returns false.
        /// </summary>
        internal static bool nameIsExpected(string currentName, string expected)
        {
            try
            {
                if (currentName == expected || (currentName.StartsWith(expected + " (") && currentName.EndsWith(")")
                    && int.TryParse(currentName.Substring(expected.Length + 2, currentName.Length - expected.Length - 3), out int dummy)))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // A null currentName with a non-null expected throws inside the check and ends up
                // here as false.
                return false;
            }
        }

        /// <summary>
        /// Sets the DetailLevel to the value.
        /// Clears all other set levels.
        /// </summary>
        /// <param name="nameDetailLevel"></param>
        internal void SetDetailLevel(int nameDetailLevel)
        {
            // Builds the consecutive levels 0..nameDetailLevel-1. For example, 3 gives {0, 1, 2},
            // which turns "A.B.C.D" into "B.C.D". Zero or a negative count gives an empty array,
            // so names fall back to acquisition.Name.
            List<int> newDetailLevel = new List<int>();
            for (int i = 0; i < nameDetailLevel; i++)
            {
                newDetailLevel.Add(i);
            }

            // Always assigns a new array, so the setter records a command even when the contents
            // are unchanged.
            this.DetailLevel = newDetailLevel.ToArray();
        }
    }
}
