/*
 * Binds one Acquisition object to a role such as X, Y, Z, Style or Trigger, and turns its raw
 * samples into interpreted values. It applies a bit mask first, then a scale factor combined with
 * the unit's scale, then an offset. Most properties share one setter sequence: skip if unchanged,
 * run a validating hook that subscribers (and for some properties a failed TryDisconnect) can
 * veto, raise changing, store, raise changed, then append an undo command whose undo and redo
 * replay the store without validation. Acquisition and AcquisitionGUID keep each other in step,
 * and attaching an acquisition also takes a reference count, subscribes to its events and may
 * import unit and style settings from it. The remaining overrides carry out drag, copy, move and
 * link requests from the project tree and keep the generated name, icon and property-grid
 * attributes current.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Measurement.ProjectBase;
    using System.Collections.Generic;
    using System.Drawing;
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;
    using System.Xml.Serialization;
    using System.Linq;
    using System.Reflection;
    using TwinCAT.Measurement.Scope.API.Properties;
    using System.Globalization;
    using TwinCAT.TargetBrowser.Utilities.Units;

    /// <summary>
    /// Children are limited to IndexScaling and NameRelationInfo members; an Acquisition handed in
    /// as a child becomes the Acquisition property instead of a sub-member (see _AddMember).
    /// </summary>
    public class AcquisitionInterpreter : ScopeMemberContainerBase, TwinCAT.Measurement.ProjectBase.Interfaces.IHighlightable, IAcquisitionContainer
    {
        #region Fields

        /// <summary>
        /// Cache key for the icon obtained from AcquisitionIconCreator; GetIcon receives it by ref,
        /// and OnBeforeIconChanged hands it to RemoveRef before the icon is replaced. The new
        /// modifier hides an inherited member of the same name.
        /// </summary>
        internal new string IconKey = "";
        /// <summary>
        /// Set to true only while AcquisitionGUIDChanged handlers run. OnAcquisitionChanged reads
        /// it, passes it on in AcquisitionChangedEventArgs and, when true, re-imports unit and
        /// style settings even though the GUID already matches.
        /// </summary>
        private bool RefreshPropertiesFromAcquistion=false;
        /// <summary>
        /// True while this interpreter holds one increment of the current Acquisition's
        /// ReferenceCount. OnAcquisitionChanged increments only when it is false and
        /// OnBeforeAcquisitionChanged decrements only when it is true, so each attach is paired
        /// with one release.
        /// </summary>
        private bool _ReferenceCounted=false;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs the parameterless constructor first so defaults and user settings are in place,
        /// then assigns through the Acquisition setter, which validates, counts the reference,
        /// syncs AcquisitionGUID and records an undo command. An image-typed acquisition is refused
        /// by validation and leaves Acquisition null.
        /// </summary>
        public AcquisitionInterpreter(Acquisition acquisition)
            : this()
        {
            Acquisition = acquisition;
        }

        public AcquisitionInterpreter()
        {
            // Fields are written directly here, bypassing the validating and undoable setters. A
            // scale factor of 1 and a mask with all 64 bits set leave samples unchanged until they
            // are edited.
            _scaleFactor = 1.0;
            _bitMask = UInt64.MaxValue;
            _resultingUnit = new UnitConfiguration();
            // The handler recomputes ScaleResult and OffsetResult whenever the unit's own scale
            // result changes.
            _resultingUnit.UnitScaleResultChanged += new EventHandler(ResultingUnit_UnitScaleResultChanged);

            _usage = DataUsage.Style;
            // Derives ScaleResult and OffsetResult from the defaults just set; this goes through
            // their public setters.
            CalculateScalingAndOffset();
            // Usage is Style at this point, but the sort priority starts at the Y value;
            // OnUsageChanged replaces it with the numeric usage on the first usage change.
            SortPriority = (int)DataUsage.Y;
            Suffix = ".svai";
            Name = "Empty";


            // With user settings enabled, the stored template interpreter is copied over the
            // defaults above via _SetCopy, including mask, offset, scale factor, unit, usage,
            // ShortInfo and HideInHierarchy.
            if (ScopeProjectBase.UseUserSettings)
            {
                _SetCopy(ScopeUserSettings.Instance.AcquisitionInterpreter);
            }

            // Assigned after the template copy, so these values hold at the end of construction
            // whatever the template carried.
            IsFileBased = false;
            FilePath = string.Empty;

            VSHierarchySettings = HierarchyVisibility.Always;
            // Stays false until OnAcquisitionChanged attaches an acquisition, and returns to false
            // when the acquisition is cleared.
            ItemIsRemoveable = false;
        }

        /// <summary>
        /// Delegates entirely to the base copy constructor. This constructor itself does not apply
        /// the defaults of the parameterless one (scale factor, full bit mask, unit and its
        /// subscription, Style usage).
        /// </summary>
        public AcquisitionInterpreter(AcquisitionInterpreter ai)
            : base(ai)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Bookkeeping flag read and written by the acquisition change hooks; it raises no events
        /// and records no undo step.
        /// </summary>
        internal bool ReferenceCounted
        {
            get { return _ReferenceCounted; }
            set 
            {
                if (value != _ReferenceCounted)
                {
                    _ReferenceCounted = value;
                }
            }
        }     

        #endregion

        #region Interface Impl

        /// <summary>
        /// Raised by Highlight with an array holding only this interpreter.
        /// </summary>
        public event EventHandler<HighlightEventArgs> HighlightEvent;

        #endregion

        #region ScopeClientChannel

        /// <summary>
        /// Runtime channel, not serialized and not shown in the grid. Unlike the other editable
        /// properties it records no undo command and has no validating hook; a change runs the
        /// before-hook, assigns, then raises ScopeClientChannelChanged.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)][ResourceCategory("Common", typeof(Resource))][XmlIgnore][Browsable(false)][ReadOnly(true)]
        public ClientChannel ScopeClientChannel
        {
            get { return scopeClientChannel; }
            internal set
            {
                if (scopeClientChannel != value)
                {
                    OnBeforeScopeClientChannelChange();
                    scopeClientChannel = value;
                    OnScopeClientChannelChanged();
                }
            }
        }
        private ClientChannel scopeClientChannel;
        internal event EventHandler BeforeScopeClientChannelChange;
        /// <summary>
        /// Subscribers are told first, while the old channel is still assigned. After that, an old
        /// channel that is a TimeShiftClientChannel is disposed; channels of other types are not
        /// disposed here.
        /// </summary>
        private void OnBeforeScopeClientChannelChange()
        {
            if (BeforeScopeClientChannelChange != null)
                BeforeScopeClientChannelChange(this, EventArgs.Empty);

            if (ScopeClientChannel != null)
            {
                TimeShiftClientChannel tsc = ScopeClientChannel as TimeShiftClientChannel;
                if (tsc != null)
                {
                    tsc.Dispose();
                }
            }
        }

        internal event EventHandler ScopeClientChannelChanged;
        private void OnScopeClientChannelChanged()
        {
            if (ScopeClientChannelChanged != null)
                ScopeClientChannelChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Offset

        /// <summary>
        /// User offset; see CalculateScalingAndOffset for how it enters OffsetResult unscaled.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.Modify")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("AcquisitionInterpreter.Offset", typeof(Resource))]
        [ResourceDescription("AcquisitionInterpreter.Offset")]
        [Localizable(true)]
        public double Offset
        {
            get { return this._offset; }
            set
            {
                if (this._offset != value)
                {
                    // The command is built before validation and simply dropped if validation
                    // fails. Its text lists the new value before the old, e.g. Title.Offset
                    // <30->0> when 0 becomes 30.
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.Offset <{1}->{2}>", this.Title, value, this._offset), this.Namespace);

                    // A veto leaves the field, events and undo history untouched.
                    if (OnOffsetValidating(value))
                    {
                        command.PreValue = this._offset;
                        command.SetValue = value;
                        // PreValue and SetValue are stored as object, so the delegates cast back
                        // to double before replaying.
                        command.UndoAction = delegate(object preVal) { Undo_Offset((double)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_Offset((double)setVal); };

                        // Changing is raised before the store and changed after it, so listeners
                        // see the old value first and the recomputed results last.
                        this.OnBeforeOffsetChanged();
                        this._offset = value;
                        this.OnOffsetChanged();

                        // The command is appended only after the change was applied, so the
                        // history holds applied changes only.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private double _offset;

        /// <summary>
        /// Undo and redo replay the store with the same notifications but skip validation and
        /// append no command, so replaying does not grow the history.
        /// </summary>
        private void Redo_Offset(double value)
        {
            this.OnBeforeOffsetChanged();
            this._offset = value;
            this.OnOffsetChanged();
        }

        /// <summary>
        /// Same replay as Redo_Offset, fed with the previous value.
        /// </summary>
        private void Undo_Offset(double value)
        {
            this.OnBeforeOffsetChanged();
            this._offset = value;
            this.OnOffsetChanged();
        }

        /// <summary>
        /// For a Trigger interpreter the change is allowed only if TryDisconnect succeeds; then
        /// subscribers get a ValidatingEventArgs and may set Cancel. ScaleFactor and ResultingUnit
        /// use the same Trigger rule.
        /// </summary>
        protected internal virtual bool OnOffsetValidating(double value)
        {
            if (Usage == DataUsage.Trigger && !TryDisconnect())
                return false;

            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (OffsetValidating != null)
                OffsetValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> OffsetValidating;

        protected internal virtual void OnBeforeOffsetChanged()
        {
            this.RaisePropertyChanging("Offset");
        }

        public event EventHandler OffsetChanged;

        /// <summary>
        /// Recomputes ScaleResult and OffsetResult before raising OffsetChanged, so handlers
        /// already see the new derived values.
        /// </summary>
        protected internal virtual void OnOffsetChanged()
        {
            this.CalculateScalingAndOffset();

            if (this.OffsetChanged != null)
                this.OffsetChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("Offset", true);
        }

        #endregion

        #region ScaleResult Property
        /// <summary>
        /// Derived value: ScaleFactor times the unit's scale result, written by
        /// CalculateScalingAndOffset. It is not serialized or shown in the grid, and
        /// CalcValue_Scalefactor multiplies samples by it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Style")]
        [Browsable(false)][XmlIgnore]
        public double ScaleResult
        {
            get { return this._scaleResult; }
            set
            {
                if (this._scaleResult != value)
                {
                    // Because CalculateScalingAndOffset writes through this setter, a
                    // recomputation that changes the value also goes through validation and
                    // appends its own undo command.
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ScaleResult <{1}->{2}>", this.Title, value, this._scaleResult), this.Namespace);

                    if (OnScaleResultValidating(value))
                    {
                        command.PreValue = this._scaleResult;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_ScaleResult((double)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_ScaleResult((double)setVal); };

                        this.OnBeforeScaleResultChanged();
                        this._scaleResult = value;
                        this.OnScaleResultChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private double _scaleResult;


        private void Undo_ScaleResult(double preValue)
        {
            this.OnBeforeScaleResultChanged();
            this._scaleResult = preValue;
            this.OnScaleResultChanged();
        }

        private void Redo_ScaleResult(double setValue)
        {
            this.OnBeforeScaleResultChanged();
            this._scaleResult = setValue;
            this.OnScaleResultChanged();
        }

        /// <summary>
        /// No Trigger check here; only subscribers can cancel.
        /// </summary>
        protected internal virtual bool OnScaleResultValidating(double value)
        {
            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.ScaleResultValidating != null)
                this.ScaleResultValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> ScaleResultValidating;

        protected internal virtual void OnBeforeScaleResultChanged()
        {
            this.RaisePropertyChanging("ScaleResult");
        }

        public event EventHandler ScaleResultChanged;

        /// <summary>
        /// Unlike Offset, no recomputation follows: this value is an output of
        /// CalculateScalingAndOffset, not an input.
        /// </summary>
        protected internal virtual void OnScaleResultChanged()
        {
            this.RaisePropertyChanged("ScaleResult", false);
            if (this.ScaleResultChanged != null)
                this.ScaleResultChanged(this, EventArgs.Empty);
        }

        #endregion

        #region OffsetResult Property
        /// <summary>
        /// Derived value: ScaleFactor times the unit's offset result plus Offset. It is written by
        /// CalculateScalingAndOffset and added to samples by CalcValue_Offset.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Style")]
        [Browsable(false)]
        [XmlIgnore]
        public double OffsetResult
        {
            get { return this._offsetResult; }
            set
            {
                if (this._offsetResult != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.OffsetResult <{1}->{2}>", this.Title, value, this._offsetResult), this.Namespace);

                    if (OnOffsetResultValidating(value))
                    {
                        command.PreValue = this._offsetResult;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_OffsetResult((double)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_OffsetResult((double)setVal); };

                        this.OnBeforeOffsetResultChanged();
                        this._offsetResult = value;
                        this.OnOffsetResultChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private double _offsetResult;

        private void Undo_OffsetResult(double preValue)
        {
            this.OnBeforeOffsetResultChanged();
            this._offsetResult = preValue;
            this.OnOffsetResultChanged();
        }

        private void Redo_OffsetResult(double setValue)
        {
            this.OnBeforeOffsetResultChanged();
            this._offsetResult = setValue;
            this.OnOffsetResultChanged();
        }

        /// <summary>
        /// Only subscribers can cancel; the derived values carry no Trigger check.
        /// </summary>
        protected internal virtual bool OnOffsetResultValidating(double value)
        {
            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.OffsetResultValidating != null)
                this.OffsetResultValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> OffsetResultValidating;

        protected internal virtual void OnBeforeOffsetResultChanged()
        {
            this.RaisePropertyChanging("OffsetResult");
        }

        public event EventHandler OffsetResultChanged;

        protected internal virtual void OnOffsetResultChanged()
        {
            this.RaisePropertyChanged("OffsetResult", false);
            if (this.OffsetResultChanged != null)
                this.OffsetResultChanged(this, EventArgs.Empty);
        }

        #endregion

        #region BitMask Property

        /// <summary>
        /// Mask ANDed with integer samples in CalcValue_Bitmask after being cut to the sample
        /// width, and shown in hex via HexConverter. It does not feed CalculateScalingAndOffset, so
        /// a change triggers no recomputation.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.Modify")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("AcquisitionInterpreter.Bitmask")]
        [ResourceDescription("AcquisitionInterpreter.Bitmask")]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.HexConverter))]
        [Visible(true)]
        public UInt64 BitMask
        {
            get { return this._bitMask; }
            set
            {
                if (this._bitMask != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.BitMask <{1}->{2}>", this.Title, value, this._bitMask), this.Namespace);

                    if (OnBitMaskValidating(value))
                    {
                        command.PreValue = this._bitMask;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_BitMask((ulong)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_BitMask((ulong)setVal); };

                        this.OnBeforeBitMaskChanged();
                        this._bitMask = value;
                        this.OnBitMaskChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private UInt64 _bitMask;


        private void Undo_BitMask(ulong preValue)
        {
            this.OnBeforeBitMaskChanged();
            this._bitMask = preValue;
            this.OnBitMaskChanged();
        }

        private void Redo_BitMask(ulong setValue)
        {
            this.OnBeforeBitMaskChanged();
            this._bitMask = setValue;
            this.OnBitMaskChanged();
        }

        /// <summary>
        /// Only subscribers can cancel; there is no Trigger check for the mask.
        /// </summary>
        protected internal virtual bool OnBitMaskValidating(UInt64 value)
        {
            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.BitMaskValidating != null)
                this.BitMaskValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> BitMaskValidating;

        protected internal virtual void OnBeforeBitMaskChanged()
        {
            this.RaisePropertyChanging("BitMask");
        }

        public event EventHandler BitMaskChanged;

        protected internal virtual void OnBitMaskChanged()
        {
            if (this.BitMaskChanged != null)
                this.BitMaskChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("BitMask", true);
        }

        #endregion

        #region ScaleFactor Property

        /// <summary>
        /// Multiplier applied on top of the unit conversion; in CalculateScalingAndOffset it scales
        /// both the unit's scale and the unit's offset.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.Modify")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDescription("AcquisitionInterpreter.Scalefactor")]
        [ResourceDisplayName("AcquisitionInterpreter.Scalefactor")]

        public double ScaleFactor
        {
            get { return this._scaleFactor; }
            set
            {
                if (this._scaleFactor != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ScaleFactor <{1}->{2}>", this.Title, value, this._scaleFactor), this.Namespace);

                    if (OnScaleFactorValidating(value))
                    {
                        command.PreValue = this._scaleFactor;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_ScaleFactor((double)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_ScaleFactor((double)setVal); };

                        this.OnBeforeScaleFactorChanged();
                        this._scaleFactor = value;
                        this.OnScaleFactorChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private double _scaleFactor;


        private void Undo_ScaleFactor(double preValue)
        {
            this.OnBeforeScaleFactorChanged();
            this._scaleFactor = preValue;
            this.OnScaleFactorChanged();
        }

        private void Redo_ScaleFactor(double setValue)
        {
            this.OnBeforeScaleFactorChanged();
            this._scaleFactor = setValue;
            this.OnScaleFactorChanged();
        }

        protected internal virtual bool OnScaleFactorValidating(double value)
        {
            if (Usage == DataUsage.Trigger && !TryDisconnect())
                return false;

            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.ScaleFactorValidating != null)
                this.ScaleFactorValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> ScaleFactorValidating;

        protected internal virtual void OnBeforeScaleFactorChanged()
        {
            this.RaisePropertyChanging("ScaleFactor");
        }

        public event EventHandler ScaleFactorChanged;

        /// <summary>
        /// Recomputes the derived values first, as OnOffsetChanged does.
        /// </summary>
        protected internal virtual void OnScaleFactorChanged()
        {
            this.CalculateScalingAndOffset();

            if (this.ScaleFactorChanged != null)
                this.ScaleFactorChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("ScaleFactor", true);
        }

        #endregion

        #region ResultingUnit Property
        /// <summary>
        /// Target unit; its UnitScaleResult and UnitOffsetResult enter CalculateScalingAndOffset.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.Modify")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("AcquisitionInterpreter.Unit")]
        [ResourceDescription("AcquisitionInterpreter.Unit")]
        [TypeConverter(typeof(Converter.UnitConverter))]
        public UnitConfiguration ResultingUnit
        {
            get { return this._resultingUnit; }
            set
            {
                if (this._resultingUnit != value)
                {
                    // The unit objects' string forms make up the command text.
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ResultingUnit <{1}->{2}>", this.Title, value, this._resultingUnit), this.Namespace);
                    if (OnResultingUnitValidating(value))
                    {
                        command.PreValue = this._resultingUnit;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_ResultingUnit((UnitConfiguration)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_ResultingUnit((UnitConfiguration)setVal); };

                        // Changing is raised only when a unit was present before.
                        if (this._resultingUnit != null)
                            this.OnBeforeResultingUnitChanged();
                        this._resultingUnit = value;
                        this.OnResultingUnitChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        UnitConfiguration _resultingUnit;


        void Undo_ResultingUnit(UnitConfiguration preValue)
        {
            this.OnBeforeResultingUnitChanged();
            this._resultingUnit = preValue;
            this.OnResultingUnitChanged();
        }

        void Redo_ResultingUnit(UnitConfiguration setValue)
        {
            this.OnBeforeResultingUnitChanged();
            this._resultingUnit = setValue;
            this.OnResultingUnitChanged();
        }

        protected internal virtual bool OnResultingUnitValidating(UnitConfiguration value)
        {
            if (Usage == DataUsage.Trigger && !TryDisconnect())
                return false;

            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.ResultingUnitValidating != null)
                this.ResultingUnitValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> ResultingUnitValidating;

        protected internal virtual void OnBeforeResultingUnitChanged()
        {
            this.RaisePropertyChanging("ResultingUnit");
        }

        public event EventHandler ResultingUnitChanged;

        /// <summary>
        /// After recomputing, subscribes to the newly stored unit, so edits made inside that unit
        /// later also trigger a recomputation.
        /// </summary>
        protected internal virtual void OnResultingUnitChanged()
        {
            this.CalculateScalingAndOffset();
            this._resultingUnit.UnitScaleResultChanged += new EventHandler(ResultingUnit_UnitScaleResultChanged);
            if (this.ResultingUnitChanged != null)
                this.ResultingUnitChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("ResultingUnit", true);
        }

        #endregion

        #region Usage Property
        /// <summary>
        /// Role of this interpreter in its channel. It is hidden and read-only in the grid, but
        /// code sets it through the usual undoable setter.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.Common")]
        [Browsable(false)]
        [ReadOnly(true)]
        [ResourceDisplayName("AcquisitionInterpreter.Usage")]
        [ResourceDescription("AcquisitionInterpreter.Usage")]
        public DataUsage Usage
        {
            get { return this._usage; }
            set
            {
                if (this._usage != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.Usage <{1}->{2}>", this.Title, value, this._usage), this.Namespace);

                    if (OnUsageValidating(value))
                    {
                        command.PreValue = this._usage;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_Usage((DataUsage)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_Usage((DataUsage)setVal); };

                        this.OnBeforeUsageChanged();
                        this._usage = value;
                        this.OnUsageChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private DataUsage _usage;


        private void Undo_Usage(DataUsage preValue)
        {
            this.OnBeforeUsageChanged();
            this._usage = preValue;
            this.OnUsageChanged();
        }

        private void Redo_Usage(DataUsage setValue)
        {
            this.OnBeforeUsageChanged();
            this._usage = setValue;
            this.OnUsageChanged();
        }

        protected internal virtual bool OnUsageValidating(DataUsage value)
        {
            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.UsageValidating != null)
                this.UsageValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> UsageValidating;

        protected internal virtual void OnBeforeUsageChanged()
        {
            this.RaisePropertyChanging("Usage");
        }

        public event EventHandler UsageChanged;

        /// <summary>
        /// Re-sorts by the numeric usage, regenerates an automatic name, and turns an IndexScaling
        /// child to the axis opposite the data: X usage gives Y orientation, and every other usage
        /// gives X here. Attributes are refreshed last because UpdatePropertyAttributes picks
        /// categories, suffixes and visibility by usage.
        /// </summary>
        protected internal virtual void OnUsageChanged()
        {
            this.SortPriority = (int)Usage;
            UpdateName();

            IndexScaling iScaling = this.subMember.OfType<IndexScaling>().FirstOrDefault();

            if (iScaling != null)
            {
                iScaling.Orientation = Usage == DataUsage.X ? AxisOrientation.Y : AxisOrientation.X;
            }

            if (this.UsageChanged != null)
                this.UsageChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("Usage", true);
            this.OnPropertyAttributesChanged();

        }

        /// <summary>
        /// Regenerates Name only for a non-Style usage with a NameRelationInfo child whose name
        /// type is not Custom, so a user-chosen name is not overwritten here.
        /// </summary>
        private void UpdateName()
        {
            if (Usage != DataUsage.Style && NameRelationInfo != null && NameRelationInfo.UsedNameType != NameType.Custom)
            {
                this.Name = CreateName();
            }
        }
        private string CreateName()
        {
            return CreateName(NameRelationInfo);
        }
        /// <summary>
        /// Builds a usage prefix plus the generated acquisition name. With Y usage and a generated
        /// name Signal1 the result is Y: Signal1; a null info object or an empty generated name
        /// gives Y: Empty. Style usage returns an empty string.
        /// </summary>
        public string CreateName(NameRelationInfo nameRelationInfo)
        {
            if (Usage != DataUsage.Style)
            {

                string displayString = nameRelationInfo?.GetGeneratedAcquisitionName(Acquisition);

                return string.Format("{0}: {1}", Usage, String.IsNullOrEmpty(displayString) ? "Empty" : displayString);
            }

            return string.Empty;
        }

        #endregion

        #region AcquisitionGUID


        /// <summary>
        /// Persisted link to the acquisition. Acquisition itself is XmlIgnore, so after loading,
        /// RefreshGUIDReferences resolves this GUID back to the object.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionInterpreter.AcquisitionGUID")]
        [ResourceDescription("AcquisitionInterpreter.AcquisitionGUID")]
        [ResourceCategory("Category.Acquisition")]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.AcquisitionConverter))]
        [Visible(true)]

        public Guid AcquisitionGUID
        {
            get { return this._AcquisitionGUID; }
            set
            {
                if (this._AcquisitionGUID != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.AcquisitionGUID <{1}->{2}>", this.Title, value, this._AcquisitionGUID), this.Namespace);

                    if (OnAcquisitionGUIDValidating(value) )
                    {
                        command.PreValue = this._AcquisitionGUID;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_AcquisitionGUID((Guid)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_AcquisitionGUID((Guid)setVal); };

                        this.OnBeforeAcquisitionGUIDChanged();
                        this._AcquisitionGUID = value;
                        this.OnAcquisitionGUIDChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private Guid _AcquisitionGUID;


        private void Undo_AcquisitionGUID(Guid preValue)
        {
            this.OnBeforeAcquisitionGUIDChanged();
            this._AcquisitionGUID = preValue;
            this.OnAcquisitionGUIDChanged();
        }

        private void Redo_AcquisitionGUID(Guid setValue)
        {
            this.OnBeforeAcquisitionGUIDChanged();
            this._AcquisitionGUID = setValue;
            this.OnAcquisitionGUIDChanged();
        }

        protected internal virtual bool OnAcquisitionGUIDValidating(Guid value)
        {
            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.AcquisitionGUIDValidating != null)
                this.AcquisitionGUIDValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> AcquisitionGUIDValidating;

        public event EventHandler BeforeAcquisitionGUIDChanged;
        /// <summary>
        /// Raises the public before-event ahead of property changing, the reverse of the order in
        /// OnBeforeAcquisitionChanged.
        /// </summary>
        protected internal virtual void OnBeforeAcquisitionGUIDChanged()
        {
            if (this.BeforeAcquisitionGUIDChanged != null)
                this.BeforeAcquisitionGUIDChanged(this, EventArgs.Empty);
            this.RaisePropertyChanging("AcquisitionGUID");
        }

        public event EventHandler AcquisitionGUIDChanged;

        /// <summary>
        /// The flag is raised only around the event, so a handler assigning Acquisition makes
        /// OnAcquisitionChanged re-import unit and style settings. An empty GUID then clears
        /// Acquisition. This does not loop: clearing Acquisition sets the GUID to empty, whose
        /// handler assigns null again, and the unchanged-value check in the setter stops there.
        /// </summary>
        protected internal virtual void OnAcquisitionGUIDChanged()
        {
            this.RefreshPropertiesFromAcquistion = true;
            if (this.AcquisitionGUIDChanged != null)
                this.AcquisitionGUIDChanged(this, EventArgs.Empty);
            this.RefreshPropertiesFromAcquistion = false;
            this.RaisePropertyChanged("AcquisitionGUID", true);

            if (this.AcquisitionGUID == Guid.Empty)
                this.Acquisition = null;
        }

        #endregion

        #region Acquisition Property

        /// <summary>
        /// Live acquisition object, not serialized. Undo and redo share UndoRedoAcquistion because
        /// both just store whatever value the command passes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        [XmlIgnore]
        public Acquisition Acquisition
        {
            get { return this._Acquisition; }
            set
            {
                if (this._Acquisition != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.Acquisition <{1}->{2}>", this.Title, value, this._Acquisition ), this.Namespace);

                    if( OnAcquisitionValidating(value) )
                    {
                        command.PreValue = this._Acquisition;
                        command.SetValue = value;
                        command.UndoAction = UndoRedoAcquistion;
                        command.RedoAction = UndoRedoAcquistion;

                        this.OnBeforeAcquisitionChanged();
                        // The previous acquisition is captured after the before-hook has released
                        // it, so OnAcquisitionChanged can compare targets.
                        Acquisition prevAcquisition = this._Acquisition;
                        this._Acquisition = value;
                        this.OnAcquisitionChanged( prevAcquisition );

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private Acquisition _Acquisition;

        /// <summary>
        /// Replays the setter's sequence without validation or a new command. The before-hook still
        /// unsubscribes and releases the reference, and the after-hook attaches the restored
        /// acquisition.
        /// </summary>
        private void UndoRedoAcquistion(object value)
        {
            Acquisition _PrevAcquisition = this._Acquisition;
            this.OnBeforeAcquisitionChanged();
            this._Acquisition = (Acquisition)value;
            this.OnAcquisitionChanged( _PrevAcquisition);
        }

        /// <summary>
        /// Image data types are refused before subscribers are asked; null passes, which is how an
        /// acquisition is detached.
        /// </summary>
        protected internal virtual bool OnAcquisitionValidating(Acquisition value)
        {
            if (value != null && DataTypeConverter.IsImage(value.DataType))
                return false;

            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.AcquisitionValidating != null)
                this.AcquisitionValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> AcquisitionValidating;

        public event EventHandler BeforeAcquisitionChanged;

        /// <summary>
        /// Must run while the field still holds the old acquisition: it removes the four handlers
        /// added by OnAcquisitionChanged and gives back the reference count if this interpreter
        /// holds one. Every setter, undo and redo path passes through here, so handlers do not pile
        /// up on an acquisition.
        /// </summary>
        protected internal virtual void OnBeforeAcquisitionChanged()
        {
            if (this._Acquisition != null)
            {
                this.Acquisition.IconChanged -= Acquisition_IconChanged;
                this.Acquisition.ArrayLengthChanged -= Acq_ArrayLengthChanged;
                this.Acquisition.NameChanged -= Acquisition_NameChanged;
                this.Acquisition.FullNameChanged -= Acquisition_FullNameChanged;

                if (ReferenceCounted)
                {
                    this.Acquisition.ReferenceCount--;
                    ReferenceCounted = false;
                }
            }

            this.RaisePropertyChanging("Acquisition");
            if (this.BeforeAcquisitionChanged != null)
                this.BeforeAcquisitionChanged(this, EventArgs.Empty);
        }

        public event EventHandler AcquisitionChanged;

        /// <summary>
        /// Order of work after the field is replaced: notify listeners, then for null clear the
        /// GUID, make the item non-removable and stop. Otherwise take a reference, import settings
        /// if needed, sync the GUID, update index scaling and name, subscribe to the acquisition's
        /// events and refresh the icon.
        /// </summary>
        protected internal virtual void OnAcquisitionChanged(Acquisition prevAcquisition)
        {
            if (this.AcquisitionChanged != null)
                this.AcquisitionChanged(this, new AcquisitionChangedEventArgs(this.RefreshPropertiesFromAcquistion));

            this.RaisePropertyChanged("Acquisition", true);
            

            // Detaching skips subscription and reference counting because there is nothing to
            // attach to.
            if (this.Acquisition == null)
            {
                this.AcquisitionGUID = Guid.Empty;
                ItemIsRemoveable = false;
                return;
            }

            

            // Guarded by ReferenceCounted so a repeated notification does not count the same
            // interpreter twice.
            if(!ReferenceCounted)
            { 
                this.Acquisition.ReferenceCount++;
                ReferenceCounted = true;
            }

            // Settings are imported only for a different GUID or when forced from
            // OnAcquisitionGUIDChanged. Reattaching the acquisition already named by
            // AcquisitionGUID, as RefreshGUIDReferences does after loading, keeps the saved
            // offset, mask, scale and unit.
            if (this.AcquisitionGUID != this.Acquisition.Guid || this.RefreshPropertiesFromAcquistion)
            {
                // Swapping to an acquisition with the same target keeps the current unit and style
                // values; only a first attach or a new target imports them.
                if (prevAcquisition == null || !prevAcquisition.HasSameTarget(Acquisition))
                {
                    // A RawUnit equal to a default UnitConfiguration is not imported; otherwise a
                    // copy is taken, so the interpreter does not share the acquisition's unit
                    // object.
                    if (this.Acquisition.RawUnit != null && !this.Acquisition.RawUnit.Equals(new UnitConfiguration()))
                    {
                        this.ResultingUnit = this.Acquisition.RawUnit.Copy();
                    }

                    // Applies values encoded in the acquisition's channel style text, each through
                    // its undoable setter.
                    this._tryParseChannelStyleProperties(this.Acquisition.ChannelStyleInformation);
                }

                // Goes through the GUID setter, which records an undo step and raises
                // AcquisitionGUIDChanged; the GUID is non-empty here, so Acquisition is not
                // cleared.
                this.AcquisitionGUID = this.Acquisition.Guid;
            }
            IndexScaling iScaling = this.SubMember.OfType<IndexScaling>().FirstOrDefault();
            UpdateName();

            // The index scaling child takes the acquisition's array length, and
            // Acq_ArrayLengthChanged keeps it current afterwards.
            if (iScaling != null)
                iScaling.ArrayLength = this.Acquisition.ArrayLength;

            // These four subscriptions are the ones removed in OnBeforeAcquisitionChanged.
            this.Acquisition.ArrayLengthChanged += new EventHandler(Acq_ArrayLengthChanged);
            this.Acquisition.IconChanged += new EventHandler(Acquisition_IconChanged);
            this.Acquisition.NameChanged += Acquisition_NameChanged;
            this.Acquisition.FullNameChanged += Acquisition_FullNameChanged;

            this.RefreshIcon(false);

            ItemIsRemoveable = true;

        }

        #endregion

        #region HideInHierarchy

        /// <summary>
        /// Flag copied by _SetCopy; not serialized, and hidden and read-only in the grid.
        /// </summary>
        [ReadOnly(true)][Browsable(false)]
        [XmlIgnore]
        public bool HideInHierarchy
        {
            get { return this._hideInHierarchy; }
            set
            {
                if (this._hideInHierarchy != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.HideInHierarchy <{1}->{2}>", this.Title, value, this._hideInHierarchy ), this.Namespace);

                    if( OnHideInHierarchyValidating(value) )
                    {
                        command.PreValue = this._hideInHierarchy;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_HideInHierarchy((bool)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_HideInHierarchy((bool)setVal); };

                        this.OnBeforeHideInHierarchyChanged();
                        this._hideInHierarchy = value;
                        this.OnHideInHierarchyChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private bool _hideInHierarchy;


        private void Undo_HideInHierarchy(bool preValue)
        {
            this.OnBeforeHideInHierarchyChanged();
            this._hideInHierarchy = preValue;
            this.OnHideInHierarchyChanged();
        }

        private void Redo_HideInHierarchy(bool setValue)
        {
            this.OnBeforeHideInHierarchyChanged();
            this._hideInHierarchy = setValue;
            this.OnHideInHierarchyChanged();
        }

        protected internal virtual bool OnHideInHierarchyValidating(bool value)
        {
            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.HideInHierarchyValidating != null)
                this.HideInHierarchyValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> HideInHierarchyValidating;

        protected internal virtual void OnBeforeHideInHierarchyChanged()
        {
            this.RaisePropertyChanging("HideInHierarchy");
        }

        public event EventHandler HideInHierarchyChanged;

        protected internal virtual void OnHideInHierarchyChanged()
        {
            if (this.HideInHierarchyChanged != null)
                this.HideInHierarchyChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("HideInHierarchy", false);
        }



        #endregion

        #region ShortInfo

        /// <summary>
        /// Short label that UpdatePropertyAttributes uses as category and display suffix for Style
        /// interpreters; a change therefore refreshes property attributes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        [Visible(false)]
        public string ShortInfo
        {
            get { return this._ShortInfo; }
            set
            {
                if (this._ShortInfo != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ShortInfo <{1}->{2}>", this.Title, value, this._ShortInfo ), this.Namespace);

                    if( OnShortInfoValidating(value) )
                    {
                        command.PreValue = this._ShortInfo;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal) { Undo_ShortInfo((string)preVal); };
                        command.RedoAction = delegate(object setVal) { Redo_ShortInfo((string)setVal); };

                        // No changing notification is raised when the old value is null.
                        if( this._ShortInfo != null )
                            this.OnBeforeShortInfoChanged();
                        this._ShortInfo = value;
                        this.OnShortInfoChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        private string _ShortInfo;


        private void Undo_ShortInfo(string preValue)
        {
            this.OnBeforeShortInfoChanged();
            this._ShortInfo = preValue;
            this.OnShortInfoChanged();
        }

        private void Redo_ShortInfo(string setValue)
        {
            this.OnBeforeShortInfoChanged();
            this._ShortInfo = setValue;
            this.OnShortInfoChanged();
        }

        protected internal virtual bool OnShortInfoValidating(string value)
        {
            ProjectBase.ValidatingEventArgs eventArgs = new ProjectBase.ValidatingEventArgs(value);
            if (this.ShortInfoValidating != null)
                this.ShortInfoValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ProjectBase.ValidatingEventArgs> ShortInfoValidating;

        protected internal virtual void OnBeforeShortInfoChanged()
        {
            this.RaisePropertyChanging("ShortInfo");
        }

        public event EventHandler ShortInfoChanged;

        protected internal virtual void OnShortInfoChanged()
        {
            if (this.ShortInfoChanged != null)
                this.ShortInfoChanged(this, EventArgs.Empty);

            this.RaisePropertyChanged("ShortInfo", true);
            this.OnPropertyAttributesChanged();
        }

        #endregion

        #region InterpreterName

        /// <summary>
        /// Name without a leading usage prefix. With Usage Y and Name Y: Signal1, the prefix Y:
        /// matches and Signal1 is returned after trimming; if the usage no longer matches the
        /// prefix, the full name comes back.
        /// </summary>
        internal string NameWithoutUsage
        {
            get
            {
                string usagePrefix = string.Format("{0}:", Usage);
                if (Name.StartsWith(usagePrefix))
                {
                    return Name.Substring(usagePrefix.Length).Trim();
                }
                else
                {
                    return Name;
                }
            }
        }

        /// <summary>
        /// Grid-facing alias of Name with its own converter and display name. It is XmlIgnore, so
        /// only Name is persisted, and UpdatePropertyAttributes hides Name itself.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Visible(true)]
        [DisplayName("Name")]
        [Category("Common")] 
        [TypeConverter(typeof(Converter.NameConverter))]
        [XmlIgnore]
        public string InterpreterName
        {
            get { return Name; }
            set { Name = value; }
        }

        #endregion

        /// <summary>
        /// Optional filter on acquisition GUIDs used when accepting dropped channels;
        /// IsAllowedAcquisition treats a missing filter as allowing every GUID.
        /// </summary>
        internal DelIsAllowedAcquistion _IsAllowedAcquistion {get;set;}
        protected bool IsAllowedAcquisition(Guid guid)
        {
            return _IsAllowedAcquistion?.Invoke(guid) ?? true;
        }

        #region Methods

        /// <summary>
        /// Acts only on an AdsAcquisition, and only if TryDisconnect succeeds. When
        /// ContainsProAnotherInterpreterWithAcq reports another user, the new index group goes into
        /// a recursive clone that replaces this interpreter's acquisition through the undoable
        /// setter, leaving the others untouched. Otherwise the object is changed in place.
        /// </summary>
        internal void SetIdxGroup(uint IdxGroup)
        {
            AdsAcquisition adsAcq = this.Acquisition as AdsAcquisition;
            if (adsAcq != null && TryDisconnect() )
            {
                if (ContainsProAnotherInterpreterWithAcq())
                {
                    AdsAcquisition copy = adsAcq.CloneRecursive() as AdsAcquisition;
                    copy.IndexGroup = IdxGroup;
                    this.Acquisition = copy;
                }
                else
                {
                    adsAcq.IndexGroup = IdxGroup;
                }

            }
        }

        /// <summary>
        /// Same clone-or-modify rule as SetIdxGroup, applied to the index group and index offset
        /// shift.
        /// </summary>
        internal void ChangeIndexGroupNOffset(long IndexGroupOffset, long IndexOffsetOffset)
        {
            AdsAcquisition adsAcq = this.Acquisition as AdsAcquisition;
            if (adsAcq != null && TryDisconnect())
            {
                if (ContainsProAnotherInterpreterWithAcq())
                {
                    AdsAcquisition copy = adsAcq.CloneRecursive() as AdsAcquisition;
                    copy.ChangeIndexGroupNOffset(IndexGroupOffset, IndexOffsetOffset);
                    this.Acquisition = copy;
                }
                else
                {
                    adsAcq.ChangeIndexGroupNOffset(IndexGroupOffset, IndexOffsetOffset);
                }
            }
        }

        /// <summary>
        /// Also requires CheckCanChangeAdsSymbolName. The hint message computes the new symbol with
        /// a plain string Replace: symbol MAIN.a with Replace MAIN and Substitute PRG announces
        /// PRG.a. The change itself follows the clone-or-modify rule of SetIdxGroup.
        /// </summary>
        internal void ChangeAdsSymbolName(string Replace, string Substitute)
        {
            AdsAcquisition adsAcq = this.Acquisition as AdsAcquisition;
            if (adsAcq != null)
            {
                if (adsAcq.CheckCanChangeAdsSymbolName() && TryDisconnect())
                {
                    RaiseMessage(String.Format(Resource.AcquisitionInterpreter_ChangeAdsSymbolName_Ads_Symbol_for_Acquisition___0___will_be_changed_to___1___, adsAcq.Name, adsAcq.SymbolName.Replace(Replace, Substitute)), ProjectBase.MessageEventArgs.MessageType.Hint);
                    if (ContainsProAnotherInterpreterWithAcq())
                    {
                        AdsAcquisition copy = adsAcq.CloneRecursive() as AdsAcquisition;
                        copy.ChangeAdsSymbolName(Replace, Substitute);
                        this.Acquisition = copy;
                    }
                    else
                    {
                        adsAcq.ChangeAdsSymbolName(Replace, Substitute);
                    }
                }
            }
        }

        /// <summary>
        /// Walks what InteractionHelper.GetAcquisitionInterpreters returns for this interpreter's
        /// project and current acquisition, and returns true at the first entry other than this;
        /// false when there is none.
        /// </summary>
        internal bool ContainsProAnotherInterpreterWithAcq()
        {
            foreach (AcquisitionInterpreter item in InteractionHelper.GetAcquisitionInterpreters(ProjectTable.Instance[Namespace], Acquisition))
            {
                if (item != this)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Applies settings encoded in the acquisition's channel style text; null or empty text
        /// does nothing.
        /// </summary>
        private void _tryParseChannelStyleProperties(string attributeText)
        {
            if (!string.IsNullOrEmpty(attributeText))
            {
                // e.g. <Offset:30.00>	<Bitmask:0x0000FFFF>	<Scalefactor:1.50>

                string[] lines = attributeText.Split(new char[] { '<', '>', ',', ';', '&' }, StringSplitOptions.RemoveEmptyEntries);
                // Splitting on angle brackets, commas, semicolons and ampersands turns the example
                // into tokens such as Offset:30.00 and Bitmask:0x0000FFFF. A token without a
                // colon, like the tab between pairs, is skipped, and anything after a second colon
                // is ignored.
                foreach (string line in lines)
                {
                    string[] values = line.Split(':');
                    if (values.Length >= 2)
                    {
                        // Spaces are removed from both sides; other whitespace is kept.
                        string name = values[0].Replace(" ", "");
                        string value = values[1].Replace(" ", "");

                        // X-prefixed aliases are mapped onto the real property names; every other
                        // name passes through unchanged.
                        switch (name)
                        {
                            default: break;
                            case "XOffset":
                                name = "Offset";
                                break;
                            case "XBitMask":
                                name = "BitMask";
                                break;
                            case "XScaleFactor":
                                name = "ScaleFactor";
                                break;
                        }


                        // Case-insensitive lookup of a public instance property, so Bitmask finds
                        // BitMask and Scalefactor finds ScaleFactor. Any writable public property
                        // can be reached this way, not only the three named above.
                        PropertyInfo property = this.GetType().GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                        if (null != property && property.CanWrite)
                        {
                            // A value the converter cannot parse is skipped and the remaining
                            // pairs are still applied.
                            object setValue;
                            // The property type's converter parses the lowercased text with en-US
                            // culture, so 30.00 reads as thirty whatever the machine's culture.
                            try { setValue = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(null, CultureInfo.CreateSpecificCulture("en-US"), value.ToLower()); }
                            catch (Exception) { continue; }
                            // Assignment goes through the public setter, with validation, events
                            // and an undo command.
                            property.SetValue(this, setValue, null);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds two commands to the base list; GoToAcquisition is enabled only while an acquisition
        /// is attached, ApplyFullSymbolName always.
        /// </summary>
        public override TwinCAT.Measurement.ProjectBase.MenuCommand[] GetCommands()
        {
            return new List<TwinCAT.Measurement.ProjectBase.MenuCommand>(base.GetCommands()) 
                { new TwinCAT.Measurement.ProjectBase.MenuCommand("GoToAcquisition", (o) => { }, this.Acquisition != null),
                 new TwinCAT.Measurement.ProjectBase.MenuCommand("ApplyFullSymbolName", (o) => { }, true),
                }.ToArray();
        }


        /// <summary>
        /// Project state decides whether Trigger properties are read-only, so attributes are
        /// refreshed after the base handling.
        /// </summary>
        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();
            this.OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Chooses the drag-and-drop effect for a dropped element; _Copy, _Move and _Link later
        /// carry out the chosen action. Element types not handled below get None.
        /// </summary>
        protected override TwinCAT.Measurement.ProjectBase.InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            switch (Element)
            {
                case string s:
                    {
                        TwinCAT.Measurement.ProjectBase.InteractionType res = TwinCAT.Measurement.ProjectBase.InteractionType.None;
                        // TargetBrowserXML allows Connect only when the scope can be disconnected.
                        // MemberBaseXML allows Connect only for a Channel that has an interpreter
                        // whose GUID is set and accepted by IsAllowedAcquisition.
                        switch (InteractionHelper.GetStringType(s, out TwinCAT.Measurement.ProjectBase.MeasurementMemberBase tg))
                        {
                            case StringType.TargetBrowserXML:
                                res = InteractionHelper.IsDisconnectableState(this) ? TwinCAT.Measurement.ProjectBase.InteractionType.Connect : TwinCAT.Measurement.ProjectBase.InteractionType.None;
                                break;
                            case StringType.MemberBaseXML:
                                if (tg is Channel ch && ch.Any<AcquisitionInterpreter>(x => x.AcquisitionGUID != Guid.Empty && IsAllowedAcquisition(x.AcquisitionGUID)))
                                {
                                    res = TwinCAT.Measurement.ProjectBase.InteractionType.Connect;
                                }
                                break;
                        }

                        // Any Connect is withdrawn when the text carries a vision type.
                        if (res == TwinCAT.Measurement.ProjectBase.InteractionType.Connect && InteractionHelper.ContainsTBStringVisionType(s))
                        {
                            res = TwinCAT.Measurement.ProjectBase.InteractionType.None;
                        }

                        return res;
                    }
                case Sequence seq:
                    {
                        return TwinCAT.Measurement.ProjectBase.InteractionType.None; //AcquistionInterpreter for SequenceROI not possible because is dynamically and unknown amount at development time
                    }
                case Acquisition acq:
                    {
                        // An AnalyticsOutAcquisition from another project is refused, as are
                        // dynamically sized data types.
                        if ((acq is AnalyticsOutAcquisition) && acq.Namespace != Namespace)
                            return InteractionType.None;   // Connect to AnalyticsOut only in own a Project

                        if (DataTypeConverter.IsDynamicSizeType(acq.DataType))
                            return InteractionType.None;

                        // Array shape must match the parent chart: a non-oversampled array needs
                        // an ArrayBar channel, and anything else needs a parent that is not
                        // ArrayBar. A scalar dropped under an ArrayBar channel compares true
                        // against false and returns None.
                        bool arrayAnalogWindowCheck = (acq.IsArray && !acq.ForceOversampling);
                        var ch = InteractionHelper.GetFirstParent(this) as Channel;
                        if ((ch != null && InteractionHelper.GetChartType(ch) == ChartType.ArrayBar) != arrayAnalogWindowCheck)
                        {
                            return TwinCAT.Measurement.ProjectBase.InteractionType.None;
                        }

                        // Same project gives Copy, except under a ChannelTriggerSet when the scope
                        // cannot be disconnected; another project gives Connect only when
                        // disconnectable.
                        if (acq.Namespace==Namespace)
                        {
                            return InteractionHelper.GetFirstParent(this) is ChannelTriggerSet && !ScopeState.IsDisconnectable() ? TwinCAT.Measurement.ProjectBase.InteractionType.None : TwinCAT.Measurement.ProjectBase.InteractionType.Copy;
                        }
                        else
                        {
                            return ScopeState.IsDisconnectable() ? TwinCAT.Measurement.ProjectBase.InteractionType.Connect : TwinCAT.Measurement.ProjectBase.InteractionType.None;
                        }
                    }
                case AcquisitionInterpreter ai:
                    {
                        // Interpreter-to-interpreter drops are decided by InteractionHelper using
                        // the key state.
                        return InteractionHelper.AcquisitionToAcquisition(ai, this, KeyState);
                    }
                default: return TwinCAT.Measurement.ProjectBase.InteractionType.None;
            }
        }

        /// <summary>
        /// Carries out a copy drop. A string element ends the loop once it is handled; an
        /// Acquisition or interpreter element lets the loop continue, so a later element overrides
        /// an earlier one.
        /// </summary>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            foreach (var element in Elements)
            {
                switch (element)
                {
                    case string s:
                        {

                            switch (InteractionHelper.GetStringType(s, out ProjectBase.MeasurementMemberBase tg))
                            {
                                case StringType.TargetBrowserXML:
                                    {
                                        List<Acquisition> acqs = null;
                                        // Parsing errors go to Errorhandler and leave acqs null,
                                        // which skips the assignment.
                                        try { acqs = Acquisition.AcquisitionsFromXml(s, false); } catch (Exception ex) { this.Errorhandler(ex); }
                                        // Image acquisitions are removed; the first remaining one
                                        // is attached after SetForceOversampling has been applied
                                        // to the parsed list.
                                        acqs?.RemoveAll(x=> DataTypeConverter.IsImage(x.DataType));
                                        if (acqs != null && acqs.Count > 0 && this.TryDisconnect())
                                        {
                                            InteractionHelper.SetForceOversampling(acqs, this);
                                            this.Acquisition = acqs.First();
                                            return;
                                        }
                                        break;
                                    }
                                case StringType.MemberBaseXML:
                                    {
                                        if (tg is Channel)
                                        {
                                            // Prefers the channel interpreter with this
                                            // interpreter's usage, else the one with the lowest
                                            // usage value; its settings are copied while this
                                            // usage is kept.
                                            var list = ((Channel)tg).GetSubMember<AcquisitionInterpreter>(x => x.AcquisitionGUID != Guid.Empty && IsAllowedAcquisition(x.AcquisitionGUID)).OrderBy(x => x.Usage).ToList();
                                            var item = list.FirstOrDefault(x => x.Usage == Usage);
                                            if (item == null)
                                                item = list.FirstOrDefault();
                                            if (item != null)
                                                CopyWithoutChangeUsage(item);

                                            
                                        }

                                        break;
                                    }
                            }
                            return;
                        }
                    case Acquisition acq:
                        {
                            if (DataTypeConverter.IsImage(acq.DataType))
                            {
                                break;
                            }

                            // A refused disconnect aborts the remaining elements as well.
                            if (!this.TryDisconnect())
                                return;
                            // A clone is attached, so the dropped acquisition object is not shared
                            // with this interpreter.
                            this.Acquisition = (Acquisition)acq.Clone();
                        }
                        break;
                    case AcquisitionInterpreter ai:
                        {
                            // Disconnecting is needed only when the source interpreter belongs to
                            // another project and has an acquisition.
                            if (ai.Namespace != Namespace && ai.Acquisition!=null)
                            {
                                if (!this.TryDisconnect())
                                    return;
                            }

                            CopyWithoutChangeUsage(ai);
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Handles a dropped interpreter according to the container it came from; other element
        /// types are ignored.
        /// </summary>
        protected override void _Move(ProjectBase.MeasurementMemberContainerBase SourceParent, ProjectBase.MeasurementMemberBase Element, int SortPriorty = -1)
        {
            if (Element is AcquisitionInterpreter ai)
            {
                switch (SourceParent)
                {
                    //Copy AcquisitionInterpreter from a Condition
                    case Condition con:
                        {
                            // If the condition used the moved interpreter as its reference, the
                            // reuse link is cleared before the copy and then pointed at this
                            // interpreter's Guid.
                            if (con.ReferenceAcquisitionInterpreter == ai)
                                con.ReusedAcquisitionOrInterpreter = Guid.Empty;

                            SetCopy(ai);
                            con.ReusedAcquisitionOrInterpreter = Guid;
                            return;
                        }
                    case Channel c1:
                        {
                            // Only a move within this interpreter's own channel is handled: the
                            // two interpreters swap usages, so this X and the moved Y become Y and
                            // X. The moved one is removed and the channel unbound during the swap,
                            // then re-added and re-bound.
                            if (InteractionHelper.GetFirstParent(this) == SourceParent)
                            {
                                c1.Unbind();
                                c1.RemoveMember(Element);
                                var buf = ai.Usage;
                                ai.Usage = Usage;
                                Usage = buf;
                                c1.AddMember(Element);
                                c1.Bind();
                            }
                            return;
                        }
                    //Copy AcquisitionInterpreter from a TriggerSet, which then reuses this one as a Condition does
                    case ChannelTriggerSet cts:
                        {
                            // Same reuse handling as for a Condition, but only when TryDisconnect
                            // succeeds.
                            if (!TryDisconnect())
                                break;

                            if (cts.ConnectedAcquisitionInterpreter == ai)
                                cts.ReusedAcquisitionOrInterpreterGuid = Guid.Empty;

                            SetCopy(ai);
                            cts.ReusedAcquisitionOrInterpreterGuid = Guid;
                            break;
                        }
                }
            }
        }
        protected override void _Move(List<Tuple<ProjectBase.MeasurementMemberContainerBase, ProjectBase.MeasurementMemberBase>> Pairs, bool UseOneParent = false, int SortPriority = -1)
        {
            foreach (var item in Pairs)
            {
                // StartMoving and StopMoving bracket the move in try/finally, so StopMoving runs
                // even if _Move throws.
                try
                {
                    if (item.Item2 != null)
                        item.Item2.StartMoving();

                    _Move(item.Item1, item.Item2);
                    return;
                }
                finally
                {
                    if (item.Item2 != null)
                        item.Item2.StopMoving();
                }
            }
        }

        /// <summary>
        /// Special copy for AI's, need to fix for usage changed issue, each AI can only have 1 type of usage
        /// </summary>
        public override void Copy(List<object> Elements, bool UseOneParent = false, int SortPriority = -1)
        {
            // Extra elements are dropped, so an interpreter takes a single source and keeps a
            // single usage.
            if (Elements.Count > 1)
            {
                base.Copy(new List<object>() { Elements[0] }, UseOneParent, SortPriority);
            }
            else
            {
                base.Copy(Elements, UseOneParent, SortPriority);
            }

        }




        /// <summary>
        /// Links rather than copies: an Acquisition is attached as the same object (images
        /// ignored), and an interpreter makes a parent Condition or ChannelTriggerSet reuse it by
        /// Guid. Processing stops after the first Acquisition or interpreter element.
        /// </summary>
        protected override void _Link(List<object> Elements)
        {
            foreach (var item in Elements)
            {
                switch (item)
                {
                    case Acquisition acq:
                        {
                            if (!DataTypeConverter.IsImage(acq.DataType))
                                this.Acquisition = acq;
                            return;
                        }
                    case AcquisitionInterpreter ai:
                        {
                            switch (InteractionHelper.GetFirstParent(this))
                            {
                                case Condition con:
                                    {
                                        con.ReusedAcquisitionOrInterpreter = ai.Guid;
                                        return;
                                    }
                                case ChannelTriggerSet cts:
                                    {                                    
                                        cts.ReusedAcquisitionOrInterpreterGuid = ai.Guid;
                                        return;
                                    }
                            }
                            return;
                        }
                }
            }
        }

        protected override void OnSubMemberAdded(ProjectBase.MeasurementMemberBase Added)
        {
            if(Added is IndexScaling iScaling)
            {
                // A new IndexScaling gets the acquisition's array length, or 1 without an
                // acquisition.
                iScaling.ArrayLength = this.Acquisition?.ArrayLength ?? 1;

                // X usage orients it along Y and Y usage along X; other usages leave its
                // orientation untouched.
                switch (Usage)
                {
                    case DataUsage.X:
                        iScaling.Orientation = AxisOrientation.Y;
                        break;
                    case DataUsage.Y:
                        iScaling.Orientation = AxisOrientation.X;
                        break;
                }
            }

            base.OnSubMemberAdded(Added);
        }


        /// <summary>
        /// Keeps the IndexScaling child in step with the subscribed acquisition's array length.
        /// </summary>
        private void Acq_ArrayLengthChanged(object sender, EventArgs e)
        {
            if (sender is Acquisition acq)
            {
                IndexScaling iScaling = this.SubMember.OfType<IndexScaling>().FirstOrDefault();
                if (iScaling != null)
                    iScaling.ArrayLength = ((Acquisition)sender).ArrayLength;
            }
        }

        /// <summary>
        /// No acquisition gives a VOID primitive icon, and an acquisition without its own icon
        /// gives none. Otherwise the category is Array for a non-oversampled array with positive
        /// length, else Primitive. Any exception is swallowed and leaves Icon as it was.
        /// </summary>
        protected override void CreateIcon()
        {
            try
            {
                if (Acquisition == null)
                {

                    Icon = AcquisitionIconCreator.Instance.GetIcon(TwinCAT.TargetBrowser.Definition.DataTypeCategory.Primitive, Scope2DataType.VOID, SymbolArea.Local, true, ref IconKey);
                }
                else
                {
                    if (Acquisition.Icon == null)
                        this.Icon = null;
                    else
                        this.Icon = AcquisitionIconCreator.Instance.GetIcon(Acquisition.ForceOversampling == false && Acquisition.ArrayLength > 0 ? TwinCAT.TargetBrowser.Definition.DataTypeCategory.Array : TwinCAT.TargetBrowser.Definition.DataTypeCategory.Primitive, Acquisition.DataType, Acquisition.Area, Acquisition.Enabled, ref IconKey);
                }
            }
            catch { }
        }

        protected override void OnBeforeIconChanged()
        {
            // Releases this interpreter's hold on the cached icon before the base replaces it.
            AcquisitionIconCreator.Instance.RemoveRef(IconKey);
            base.OnBeforeIconChanged();
        }

        /// <summary>
        /// Matches only this interpreter's own Guid; no children are searched.
        /// </summary>
        public override AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            if (Guid == guid)
                return this;

            return null;
        }

        /// <summary>
        /// Adding or removing a NameRelationInfo child attaches or detaches the name handlers
        /// further down.
        /// </summary>
        protected override void OnMemberAdded(ProjectBase.MeasurementMemberBase Added)
        {
            base.OnMemberAdded(Added);
            NameRelationInfo nameRelationInfo = Added as NameRelationInfo;
            if (nameRelationInfo != null)
                NameRelationInfoAdded(nameRelationInfo);
        }

        protected override void OnMemberRemoved(ProjectBase.MeasurementMemberBase Removed)
        {
            base.OnMemberRemoved(Removed);
            NameRelationInfo nameRelationInfo = Removed as NameRelationInfo;
            if (nameRelationInfo != null)
                NameRelationInfoRemoved(nameRelationInfo);
        }

        /// <summary>
        /// A name edited outside cloning or XML reading that differs from the generated one
        /// switches the name type to Custom, which stops UpdateName from overwriting it. Renaming
        /// Y: Signal1 to Speed keeps Speed even when the acquisition is renamed later.
        /// </summary>
        protected override void OnNameChanged()
        {
            base.OnNameChanged();
            if (!OnCloneOrReadXML && (NameRelationInfo != null && NameRelationInfo.UsedNameType != NameType.Custom ) )
            {
                if (!NameRelationInfo.nameIsExpected(Name, CreateName()))
                {
                    NameRelationInfo.UsedNameType = NameType.Custom;
                }
            }
        }

        /// <summary>
        /// Projects saved before ScopeProject._MinSetNameVersion get a NameRelationInfo from
        /// CreateNameRelationInfo.
        /// </summary>
        protected override void UpdateVersion(Version currentVersion, Version actualVersion)
        {
            base.UpdateVersion(currentVersion, actualVersion);
            if (currentVersion < ScopeProject._MinSetNameVersion )
            {
                CreateNameRelationInfo();
            }

        }

        /// <summary>
        /// Rebuilds this icon when the acquisition's icon changes.
        /// </summary>
        private void Acquisition_IconChanged(object sender, EventArgs e)
        {
            this.RefreshIcon(false);
        }
        #endregion

        #region Copy Helper
        /// <summary>
        /// Copy Member from an other AcquisitionInterpreter without change the usage
        /// </summary>
        internal void CopyWithoutChangeUsage(AcquisitionInterpreter acquisitionInterpreter)
        {
            // SetCopy also copies the source's usage, so the previous usage is reassigned
            // afterwards; both assignments are undoable usage changes.
            var lastUsage = Usage;
            SetCopy(acquisitionInterpreter);
            Usage = lastUsage;
        }
        #endregion

        #region _SetCopy Methods

        /// <summary>
        /// Order matters: Acquisition is assigned before the value properties because attaching may
        /// import unit and style settings from it, and the assignments that follow overwrite those
        /// with the source interpreter's values. A Sequence is not cloned; only its GUID is taken.
        /// </summary>
        protected override void _SetCopy(ProjectBase.MeasurementMemberBase org)
        {
            base._SetCopy(org);
            AcquisitionInterpreter acqInter = org as AcquisitionInterpreter;
            if (acqInter != null)
            {
                if (acqInter.Acquisition != null && !(acqInter.Acquisition is Sequence))
                {
                    Acquisition newAcq = (Acquisition)acqInter.Acquisition.Clone();
                    this.Acquisition = newAcq;
                }
                else
                    this.AcquisitionGUID = acqInter.AcquisitionGUID;

                this.BitMask = acqInter.BitMask;
                this.Offset = acqInter.Offset;
                this.ScaleFactor = acqInter.ScaleFactor;
                // The unit is copied so the two interpreters do not share one unit object.
                this.ResultingUnit = acqInter.ResultingUnit.Copy();
                this.Usage = acqInter.Usage;
                this.ShortInfo = acqInter.ShortInfo;
                this.HideInHierarchy = acqInter.HideInHierarchy;
            }
        }

        /// <summary>
        /// After loading or cloning, resolves a stored GUID to the acquisition object in the map
        /// when none is attached. A mapped member that is not an Acquisition yields null and
        /// changes nothing.
        /// </summary>
        protected override void RefreshGUIDReferences(Dictionary<Guid, ProjectBase.MeasurementMemberBase> keyValuePairs)
        {
            base.RefreshGUIDReferences(keyValuePairs);

            if (this.Acquisition == null && AcquisitionGUID != Guid.Empty && keyValuePairs.ContainsKey(this.AcquisitionGUID))
            {
                Acquisition = keyValuePairs[AcquisitionGUID] as Acquisition;
            }
        }
        #endregion _SetCoypy Methods

        /// <summary>
        /// An Acquisition child becomes this interpreter's acquisition rather than a sub-member.
        /// Only IndexScaling and NameRelationInfo are stored as children; anything else throws
        /// WrongChildTypeException.
        /// </summary>
        protected override void _AddMember(ProjectBase.MeasurementMemberBase add)
        {
            Acquisition newAcq = add as Acquisition;
            if (newAcq != null)
            {
                this.Acquisition = newAcq;
                return;
            }

            if (!(add is IndexScaling || add is NameRelationInfo ) )
            {
                throw new WrongChildTypeException(this, add);
            }

            base._AddMember(add);
        }

        #region Calculation
        /// <summary>
        /// ScaleResult is ScaleFactor times the unit scale, and OffsetResult is ScaleFactor times
        /// the unit offset plus Offset. A sample x therefore becomes ScaleFactor*(x*unit scale +
        /// unit offset) + Offset. With ScaleFactor 2, unit scale 1000, unit offset 0 and Offset 5,
        /// ScaleResult is 2000 and OffsetResult 5. Nothing is computed while ResultingUnit is null.
        /// </summary>
        private void CalculateScalingAndOffset()
        {
            if (ResultingUnit != null)
            {
                this.ScaleResult = (ScaleFactor * ResultingUnit.UnitScaleResult);
                this.OffsetResult = ScaleFactor * ResultingUnit.UnitOffsetResult + Offset;
            }
        }

        /// <summary>
        /// Raised by the current unit; recomputes the derived values.
        /// </summary>
        private void ResultingUnit_UnitScaleResultChanged(object sender, EventArgs e)
        {
            this.CalculateScalingAndOffset();
        }
        #endregion

        #region VS Integration
        /// <summary>
        /// Name is always hidden. In hide-in-UI mode the category follows usage (X-Data, Y-Data,
        /// Z-Data) with a suffix like (Y) on display names, and Style uses Modify or its ShortInfo.
        /// Trigger, having no case, gets an empty category and no suffix. Otherwise fixed Modify
        /// and Acquisition categories are used.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            
            this.SetBrowsable(false, "Name");

            if (VSHierarchySettings.IsHideInUI() )
            {
                this.SetBrowsable(false, "InterpreterName");

                string catname = "";
                string displayext = "";
                switch (Usage)
                {
                    case DataUsage.X:
                        catname = "X-Data";
                        this.SetBrowsable(true, "AcquisitionGUID");

                        displayext = string.Format(" ({0})", Usage);
                        break;
                    case DataUsage.Y:
                        catname = "Y-Data";
                        this.SetBrowsable(true, "AcquisitionGUID");
                        displayext = string.Format(" ({0})", Usage);
                        break;
                    case DataUsage.Z:
                        catname = "Z-Data";
                        this.SetBrowsable(true, "AcquisitionGUID");
                        displayext = string.Format(" ({0})", Usage);
                        break;
                    case DataUsage.Style:
                        this.SetBrowsable(false, "AcquisitionGUID");
                        catname = "Modify";
                        if (!String.IsNullOrEmpty(ShortInfo))
                        {
                            displayext = " (" + ShortInfo + ")";
                            catname = ShortInfo;
                        }
                        break;
                }

                this.SetCategory(catname, "ScaleFactor", "Offset", "BitMask", "ResultingUnit", "AcquisitionGUID");
                SetDisplayNames(displayext);
            }
            else
            {
                this.SetCategory("Modify", "ScaleFactor", "Offset", "BitMask", "ResultingUnit");
                this.SetCategory("Acquisition", "AcquisitionGUID");

                this.SetBrowsable(true, "InterpreterName", "AcquisitionGUID");
                SetDisplayNames(string.Empty);
            }


            // The mask is hidden for Style and Trigger interpreters.
            this.SetBrowsable(Usage != DataUsage.Style && Usage != DataUsage.Trigger, "BitMask");

            this.SetBrowsable(false, "DisplayColor", "Comment", "Name");

            // Matches the validators: Trigger values are read-only unless the scope can be
            // disconnected.
            this.SetReadOnly(Usage == DataUsage.Trigger && !ScopeState.IsDisconnectable(), "ResultingUnit", "ScaleFactor", "Offset");
        }

        /// <summary>
        /// Display names are resource keys with a $SUFFIX$ placeholder plus the orientation
        /// extension, e.g. AcquisitionInterpreter.Offset[$SUFFIX$] (Y).
        /// </summary>
        private void SetDisplayNames(string OrientationExtension)
        {
            this.SetDisplayName(@"AcquisitionInterpreter.AcquisitionGUID[$SUFFIX$]" + OrientationExtension, "Acquisition");
            this.SetDisplayName(@"AcquisitionInterpreter.ScaleFactor[$SUFFIX$]" + OrientationExtension, "ScaleFactor");
            this.SetDisplayName(@"AcquisitionInterpreter.Offset[$SUFFIX$]" + OrientationExtension, "Offset");
            this.SetDisplayName(@"AcquisitionInterpreter.Bitmask[$SUFFIX$]" + OrientationExtension, "BitMask");
            this.SetDisplayName(@"AcquisitionInterpreter.Unit[$SUFFIX$]" + OrientationExtension, "ResultingUnit");
        }
        #endregion

        #region IHighlightable
        public void Highlight()
        {
            // Nothing happens without subscribers.
            if (HighlightEvent != null)
            {
                HighlightEvent(this, new HighlightEventArgs(new AcquisitionInterpreter[] { this }));
            }
        }

        #endregion

        #region _InterpretedAcquisitionObject

        /// <summary>
        /// Lets AcquisitionChanged handlers tell a change forced by an AcquisitionGUID change from
        /// an ordinary one.
        /// </summary>
        internal class AcquisitionChangedEventArgs : EventArgs
        {
            public AcquisitionChangedEventArgs( bool RefreshPropertiesFromAcquistion)
            {
                this.RefreshPropertiesFromAcquistion = RefreshPropertiesFromAcquistion;
            }

            public bool RefreshPropertiesFromAcquistion { get; private set; }
        }

        #endregion

        #region GetRealTimeData

        /// <summary>
        /// True for the attached object, or for any acquisition whose Guid equals the stored
        /// AcquisitionGUID, so a link not yet resolved still matches.
        /// </summary>
        internal bool IsInterpretingAcquistion(Acquisition acquisition)
        {
            return this.Acquisition == acquisition || acquisition.Guid == AcquisitionGUID;
        }

        public ClientChannel GetUsedClientChannel()
        {
            // Prefers this interpreter's own channel, then the acquisition's, else null.
            return ScopeClientChannel ?? Acquisition?.ScopeClientChannel;
        }
        #endregion

        #region CalcValue

        /// <summary>
        /// Runs CalcValue and parses its string form as a double; a non-numeric result returns
        /// false with result 0. A true BIT sample with ScaleResult 1 and OffsetResult 0 becomes 1.0
        /// after scaling and 1.0 after the offset, so result is 1.
        /// </summary>
        public bool TryCalcValue(object value,out double result)
        {
            double d;
            bool res = double.TryParse(CalcValue(value).ToString(),out d);
            result = d;
            return res;
        }

        /// <summary>
        /// Applies Bitmask,Scalefactor and Offset to the value
        /// </summary>
        /// <returns>primitive values as object</returns>
        public object CalcValue(object value)
        {
            // Stages run mask, then scale, then offset, each returning its input unchanged when it
            // cannot apply. Types can change between stages: an INT16 sample 100 with ScaleResult
            // 2 leaves scaling as Int32 200. That no longer matches the INT16 case in the offset
            // stage, so with OffsetResult 3 it ends as the double 203.
            return CalcValue_Offset(CalcValue_Scalefactor(CalcValue_Bitmask(value)));
        }

        /// <summary>
        /// Applies Bitmask to the value
        /// </summary>
        /// <returns>primitive values as object</returns>
        private object CalcValue_Bitmask(object value)
        {
            try
            {
                // Only integer types are masked, and only when the boxed value has exactly the
                // type named by the acquisition's DataType. Everything else, including a null
                // value or a missing acquisition, comes back unchanged.
                if (value != null && this.Acquisition != null)
                {
                    switch (this.Acquisition.DataType)
                    {
                        case Scope2DataType.INT16:
                            if (value is Int16)
                            {
                                Int16 v = (Int16)value;
                                // The 64-bit mask is cut to the sample width before the AND: Int16
                                // 0x1234 with BitMask 0xFF00 gives 0x1200. Turning a cut mask into
                                // a signed type relies on unchecked conversion, so 0xFFFF becomes
                                // -1; any exception ends in the unmasked value.
                                return (Int16)(v & (Int16)(this.BitMask & 0xFFFF));
                            }
                            break;
                        case Scope2DataType.INT32:
                            if (value is Int32)
                            {
                                Int32 v = (Int32)value;
                                return v & (Int32)(this.BitMask & 0xFFFFFFFF);
                            }
                            break;
                        case Scope2DataType.INT64:
                            if (value is Int64)
                            {
                                Int64 v = (Int64)value;
                                return v & (Int64)(this.BitMask & 0xFFFFFFFFFFFFFFFF);
                            }
                            break;
                        case Scope2DataType.INT8:
                            if (value is SByte)
                            {
                                SByte v = (SByte)value;
                                return (SByte)(v & (SByte)(this.BitMask & 0xFF));
                            }
                            break;
                        case Scope2DataType.UINT16:
                            if (value is UInt16)
                            {
                                UInt16 v = (UInt16)value;
                                return (UInt16)(v & (UInt16)(this.BitMask & 0xFFFF));
                            }
                            break;
                        case Scope2DataType.UINT32:
                            if (value is UInt32)
                            {
                                UInt32 v = (UInt32)value;
                                return v & (UInt32)(this.BitMask & 0xFFFFFFFF);
                            }
                            break;
                        case Scope2DataType.UINT64:
                            if (value is UInt64)
                            {
                                UInt64 v = (UInt64)value;
                                return v & (UInt64)(this.BitMask & 0xFFFFFFFFFFFFFFFF);
                            }
                            break;
                        case Scope2DataType.UINT8:
                            if (value is Byte)
                            {
                                Byte v = (Byte)value;
                                return (Byte)(v & (Byte)(this.BitMask & 0xFFFF));
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            { }
            return value;
        }

        /// <summary>
        /// Applies ScaleFactor to the value
        /// </summary>
        /// <returns>primitive values as object</returns>
        private object CalcValue_Scalefactor(object value)
        {
            try
            {
                if (value != null && this.Acquisition != null)
                {
                    // A bool becomes 1.0 or 0.0 first, which then takes the double path below.
                    if (value is bool)
                    {
                        bool d = (bool)value;
                        value = d ? 1.0 : 0.0;
                    }

                    double val=0;
                    // An integral ScaleResult keeps integer arithmetic. C# widens Int16, SByte,
                    // UInt16 and Byte products to Int32, so Int16 300 times 200 returns Int32
                    // 60000. A fractional ScaleResult, a negative one for an unsigned type, a BIT
                    // type or a boxed type that does not match DataType falls through to the
                    // double path.
                    if (this.ScaleResult % 1 == 0.0)
                    {
                        switch (this.Acquisition.DataType)
                        {
                            case Scope2DataType.BIT:
                                break;
                            case Scope2DataType.INT16:
                                if (value is Int16)
                                {
                                    Int16 v = (Int16)value;
                                    return v * (Int16)(this.ScaleResult);
                                }
                                break;
                            case Scope2DataType.INT32:
                                if (value is Int32)
                                {
                                    Int32 v = (Int32)value;
                                    return v * (Int32)(this.ScaleResult);
                                }
                                break;
                            case Scope2DataType.INT64:
                                if (value is Int64)
                                {
                                    Int64 v = (Int64)value;
                                    return v * (Int64)(this.ScaleResult);
                                }
                                break;
                            case Scope2DataType.INT8:
                                if (value is SByte)
                                {
                                    SByte v = (SByte)value;
                                    return v * (SByte)(this.ScaleResult);
                                }
                                break;
                            case Scope2DataType.REAL32:
                                if (value is float)
                                {
                                    float v = (float)value;
                                    return v * (float)this.ScaleResult;
                                }
                                break;
                            case Scope2DataType.REAL64:
                                if (value is double)
                                {
                                    double v = (double)value;
                                    return v * (double)this.ScaleResult;
                                }
                                break;
                            case Scope2DataType.UINT16:
                                if (value is UInt16 && this.ScaleResult >= 0)
                                {
                                    UInt16 v = (UInt16)value;
                                    return v * (UInt16)(this.ScaleResult);
                                }
                                break;
                            case Scope2DataType.UINT32:
                                if (value is UInt32 && this.ScaleResult >= 0)
                                {
                                    UInt32 v = (UInt32)value;
                                    return v * (UInt32)(this.ScaleResult);
                                }
                                break;
                            case Scope2DataType.UINT64:
                                if (value is UInt64 && this.ScaleResult >= 0)
                                {
                                    UInt64 v = (UInt64)value;
                                    return v * (UInt64)(this.ScaleResult);
                                }
                                break;
                            case Scope2DataType.UINT8:
                                if (value is Byte && this.ScaleResult >= 0)
                                {
                                    Byte v = (Byte)value;
                                    return v * (Byte)(this.ScaleResult);
                                }
                                break;

                            default:
                                // Data types without a case return the sample unscaled here.
                                return value;
                        }
                    }
                    // Double path: the sample's string form is parsed as double, so UInt16 100
                    // with ScaleResult 0.5 returns the double 50. Text that does not parse returns
                    // the value unchanged.
                    if(double.TryParse(value.ToString(),out val))
                    {
                        return val*(double)this.ScaleResult;
                    }
                }
            }
            catch (Exception)
            { }
            return value;
        }

        /// <summary>
        /// Applies the offset to the value
        /// </summary>
        /// <returns>primitive values as object</returns>
        private object CalcValue_Offset(object value)
        {
            try
            {
                if (value != null && this.Acquisition != null)
                {
                    if (value is bool)
                    {
                        bool d = (bool)value;
                        value = d ? 1.0 : 0.0;
                    }

                    double val;
                    // Same type rules as the scaling stage, with addition instead of
                    // multiplication: UINT8 250 with OffsetResult 10 returns Int32 260, because
                    // byte addition is done in int.
                    if (this.OffsetResult % 1 == 0.0)
                    {
                        switch (this.Acquisition.DataType)
                        {
                            case Scope2DataType.BIT:
                                break;
                            case Scope2DataType.INT16:
                                if (value is Int16)
                                {
                                    Int16 v = (Int16)value;
                                    return v + (Int16)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.INT32:
                                if (value is Int32)
                                {
                                    Int32 v = (Int32)value;
                                    return v + (Int32)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.INT64:
                                if (value is Int64)
                                {
                                    Int64 v = (Int64)value;
                                    return v + (Int64)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.INT8:
                                if (value is SByte)
                                {
                                    SByte v = (SByte)value;
                                    return v + (SByte)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.REAL32:
                                if (value is float)
                                {
                                    float v = (float)value;
                                    return v + (float)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.REAL64:
                                if (value is double)
                                {
                                    double v = (double)value;
                                    return v + (double)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.UINT16:
                                if (value is UInt16 && this.OffsetResult >= 0)
                                {
                                    UInt16 v = (UInt16)value;
                                    return v + (UInt16)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.UINT32:
                                if (value is UInt32 && this.OffsetResult >= 0)
                                {
                                    UInt32 v = (UInt32)value;
                                    return v + (UInt32)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.UINT64:
                                if (value is UInt64 && this.OffsetResult >= 0)
                                {
                                    UInt64 v = (UInt64)value;
                                    return v + (UInt64)this.OffsetResult;
                                }
                                break;
                            case Scope2DataType.UINT8:
                                if (value is Byte && this.OffsetResult >= 0)
                                {
                                    Byte v = (Byte)value;
                                    return v + (Byte)(this.OffsetResult);
                                }
                                break;

                            // Data types without a case return the sample without offset here.
                            default: return value;
                        }
                    }
                    // Fractional offsets and unmatched cases add OffsetResult as double, so 200
                    // with 0.5 gives 200.5.
                    if (double.TryParse(value.ToString(), out val))
                    {
                        return val + (double)this.OffsetResult;
                    }
                }
            }
            catch (Exception)
            {  }
            return value;
        }
        #endregion

        #region NameRelationInfo

        /// <summary>
        /// First NameRelationInfo child, or null when none exists, which disables automatic naming
        /// in UpdateName.
        /// </summary>
        private NameRelationInfo NameRelationInfo
        {
            get { return FirstOrDefault<NameRelationInfo>(); }
        }

        /// <summary>
        /// We Add an NameRelationInfo (ViewModel) to see changes in name and NameRelationInfo
        /// </summary>
        private void NameRelationInfoAdded(NameRelationInfo nameRelationInfo)
        {
            // Subscribes to the info's name-type and detail-level changes and regenerates the name
            // at once.
            if (nameRelationInfo != null)
            {
                nameRelationInfo.UsedNameTypeChanged += NameRelationInfo_UsedNameTypeChanged;
                nameRelationInfo.DetailLevelChanged += NameRelationInfo_DetailLevelChanged;
                UpdateName();
            }
        }

        private void NameRelationInfoRemoved(NameRelationInfo nameRelationInfo)
        {
            // Detaches the handlers added in NameRelationInfoAdded; the current name is left as it
            // is.
            if (nameRelationInfo != null)
            {
                nameRelationInfo.UsedNameTypeChanged -= NameRelationInfo_UsedNameTypeChanged;
                nameRelationInfo.DetailLevelChanged -= NameRelationInfo_DetailLevelChanged;
            }
        }


        /// <summary>
        /// A switch to a non-Custom name type regenerates the name, except while XML is being read.
        /// </summary>
        private void NameRelationInfo_UsedNameTypeChanged(object sender, EventArgs e)
        {
            var nameRelationInfo = sender as NameRelationInfo;
            if (nameRelationInfo != null && nameRelationInfo.UsedNameType != NameType.Custom &&
                onReadXML == false)
            {
                UpdateName();
            }
        }

        /// <summary>
        /// Detail level matters only for the DetailLevel name type.
        /// </summary>
        private void NameRelationInfo_DetailLevelChanged(object sender, EventArgs e)
        {
            var nameRelationInfo = sender as NameRelationInfo;
            if (nameRelationInfo != null && nameRelationInfo.UsedNameType == NameType.DetailLevel)
            {
                UpdateName();
            }
        }


        /// <summary>
        /// The name type starts as Acquisition, so CreateName(ni) yields the generated form. The
        /// current name stays automatic if it equals Empty or that generated name, and is marked
        /// Custom otherwise.
        /// </summary>
        internal void CreateNameRelationInfo()
        {
            // Create NameRelationInfo, set UsedNameType depending on actual name
            NameRelationInfo ni = new NameRelationInfo();
            ni.UsedNameType = NameType.Acquisition;
            ni.UsedNameType = (NameRelationInfo.nameIsExpected(Name, "Empty") ||
                               NameRelationInfo.nameIsExpected(Name, CreateName(ni)))
                            ? NameType.Acquisition
                            : NameType.Custom;
            AddMember(ni);
        }

        /// <summary>
        /// Acquisition renames reach generated names through UpdateName, which still leaves Custom
        /// names alone.
        /// </summary>
        private void Acquisition_NameChanged(object sender, EventArgs e)
        {
            UpdateName();
        }

        private void Acquisition_FullNameChanged(object sender, EventArgs e)
        {
            UpdateName();
        }
        #endregion
    }
}
