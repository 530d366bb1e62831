/*
 * Adds the reporting settings and the chart-connection settings to TriggerGroup. Each setting is a
 * property whose setter sends every accepted change through the undo/redo history. A setter
 * ignores an unchanged value, asks a validating hook (backed by a cancelable event) whether to go
 * ahead, and builds a MeasurementCommand holding the old value, the new value and undo and redo
 * delegates. It applies the change between a before-change hook and a changed hook, and only then
 * appends the command to UndoRedoManager.Instance. The undo and redo delegates repeat the same
 * hook, write, hook sequence, so listeners get the same notifications whether a value comes from
 * the setter or from history. The two collection properties also move the
 * CollectionChanged_SetUnsavedChanges handler from the outgoing collection to the incoming one.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;
    using System.Xml.Serialization;

    public partial class TriggerGroup : ScopeMemberContainerBase
    {
        #region Property ReportingTriggerConfigAlias


        /// <summary>
        /// Alias of the report configuration whose generation this group triggers; the property
        /// grid offers values through ConfigAliasConverter, and RefreshProperties.All makes the
        /// grid re-read every property after an edit.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [DisplayName("Report Name")]
        [Description("Name of the Report to trigger report generation")]
        [ResourceCategory("Reporting")]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.ConfigAliasConverter))]
        public string ReportingTriggerConfigAlias
        {
            get
            {
                return _ReportingTriggerConfigAlias;
            }
            set
            {
                // Assigning the current value again does nothing: no events, no command and no
                // history entry; two nulls also compare equal here, so a null-to-null set returns
                // early.
                if (_ReportingTriggerConfigAlias == value)
                    return;

                // The description lists the new value first and the old one second; for example,
                // with Title "TG1", old alias "A" and new alias "B" it reads
                // "TG1.ReportingTriggerConfigAlias <B->A>".
                var cmd = new MeasurementCommand(string.Format("{0}.ReportingTriggerConfigAlias <{1}->{2}>", this.Title, value, _ReportingTriggerConfigAlias), this.Namespace);
                // A rejected value leaves the field untouched and appends nothing to history,
                // although the command object has already been built by this point.
                if (OnReportingTriggerConfigAliasValidating(value))
                {
                    cmd.PreValue = _ReportingTriggerConfigAlias;
                    cmd.SetValue = value;

                    // Undo and redo receive the stored PreValue or SetValue as object and cast it
                    // back; they call the same before and after hooks as a live edit, so
                    // subscribers see identical notification sequences.
                    cmd.UndoAction = delegate(object preVal) { OnBeforeReportingTriggerConfigAliasChanged(); _ReportingTriggerConfigAlias = (string)preVal; OnReportingTriggerConfigAliasChanged(); };
                    cmd.RedoAction = delegate(object setVal) { OnBeforeReportingTriggerConfigAliasChanged(); _ReportingTriggerConfigAlias = (string)setVal; OnReportingTriggerConfigAliasChanged(); };

                    // The order matters: PropertyChanging has to fire while the old value is still
                    // in the field, and PropertyChanged only after the new value is stored.
                    OnBeforeReportingTriggerConfigAliasChanged();
                    _ReportingTriggerConfigAlias = value;
                    OnReportingTriggerConfigAliasChanged();

                    // The command is appended only after the change has been applied, so history
                    // holds only changes that really happened; undoing it restores PreValue
                    // through UndoAction.
                    UndoRedoManager.Instance.Append(cmd);
                }
            }
        }

        /// <summary>
        /// Returns false when a subscriber sets Cancel on the ValidatingEventArgs; with no
        /// subscribers the value is accepted. All handlers of the multicast event share one args
        /// object, so a later handler can overwrite the Cancel set by an earlier one.
        /// </summary>
        protected internal virtual bool OnReportingTriggerConfigAliasValidating(string value)
        {
            var e = new ValidatingEventArgs(value);
            ReportingTriggerConfigAliasValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReportingTriggerConfigAliasValidating;

        /// <summary>
        /// Runs before every write, whether from the setter, undo or redo, while the field still
        /// holds the outgoing value.
        /// </summary>
        protected internal virtual void OnBeforeReportingTriggerConfigAliasChanged()
        {
            this.RaisePropertyChanging("ReportingTriggerConfigAlias");
        }

        public event EventHandler ReportingTriggerConfigAliasChanged;

        /// <summary>
        /// Raises the property-specific event before the general PropertyChanged notification, so
        /// ReportingTriggerConfigAliasChanged handlers run first and already see the new value.
        /// </summary>
        protected internal virtual void OnReportingTriggerConfigAliasChanged()
        {
            ReportingTriggerConfigAliasChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ReportingTriggerConfigAlias", true);
        }
        #endregion

        #region Property IncludeTriggerWindow

        /// <summary>
        /// Backing value for IncludeTriggerWindow; false until something assigns it.
        /// </summary>
        private bool _IncludeTriggerWindow;

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.Reportingconfig.IncludeTriggerWindow")]
        

        [ResourceDescription("TriggerGroup.Reportingconfig.IncludeTriggerWindow")]
        

        [ResourceCategory("Reporting")]
        public bool IncludeTriggerWindow
        {
            get
            {
                return _IncludeTriggerWindow;
            }
            set
            {
                if (_IncludeTriggerWindow == value)
                    return;

                // Bools format as True and False, so a change from false to true gives a
                // description ending in "<True->False>".
                var cmd = new MeasurementCommand(string.Format("{0}.IncludeTriggerWindow <{1}->{2}>", this.Title, value, _IncludeTriggerWindow), this.Namespace);
                // Validation runs after the command is built; returning false here drops the
                // command without touching the field or raising any change events.
                if (OnIncludeTriggerWindowValidating(value))
                {
                    cmd.PreValue = _IncludeTriggerWindow;
                    cmd.SetValue = value;

                    cmd.UndoAction = delegate(object preVal) { OnBeforeIncludeTriggerWindowChanged(); _IncludeTriggerWindow = (bool)preVal; OnIncludeTriggerWindowChanged(); };
                    cmd.RedoAction = delegate(object setVal) { OnBeforeIncludeTriggerWindowChanged(); _IncludeTriggerWindow = (bool)setVal; OnIncludeTriggerWindowChanged(); };

                    OnBeforeIncludeTriggerWindowChanged();
                    _IncludeTriggerWindow = value;
                    OnIncludeTriggerWindowChanged();

                    // Appended last, so an exception thrown by a change handler leaves the field
                    // already updated but nothing recorded in history.
                    UndoRedoManager.Instance.Append(cmd);
                }
            }
        }

        /// <summary>
        /// Same cancel logic as OnReportingTriggerConfigAliasValidating, with the bool boxed into
        /// the event args.
        /// </summary>
        protected internal virtual bool OnIncludeTriggerWindowValidating(bool value)
        {
            var e = new ValidatingEventArgs(value);
            IncludeTriggerWindowValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> IncludeTriggerWindowValidating;

        protected internal virtual void OnBeforeIncludeTriggerWindowChanged()
        {
            this.RaisePropertyChanging("IncludeTriggerWindow");
        }

        public event EventHandler IncludeTriggerWindowChanged;

        /// <summary>
        /// Called after the field is written by the setter, undo or redo alike; the specific event
        /// fires before PropertyChanged.
        /// </summary>
        protected internal virtual void OnIncludeTriggerWindowChanged()
        {
            IncludeTriggerWindowChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("IncludeTriggerWindow", true);
        }
        #endregion

        #region Property IncludeMarkerWindow

        /// <summary>
        /// Backing value for IncludeMarkerWindow; false until assigned.
        /// </summary>
        private bool _IncludeMarkerWindow;

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.Reportingconfig.IncludeMarkerWindow")]
        

        [ResourceDescription("TriggerGroup.Reportingconfig.IncludeMarkerWindow")]
        

        [ResourceCategory("Reporting")]
        public bool IncludeMarkerWindow
        {
            get
            {
                return _IncludeMarkerWindow;
            }
            set
            {
                if (_IncludeMarkerWindow == value)
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.IncludeMarkerWindow <{1}->{2}>", this.Title, value, _IncludeMarkerWindow), this.Namespace);
                // A subscriber to IncludeMarkerWindowValidating can veto the change; the field,
                // events and history then stay as they were.
                if (OnIncludeMarkerWindowValidating(value))
                {
                    cmd.PreValue = _IncludeMarkerWindow;
                    cmd.SetValue = value;

                    cmd.UndoAction = delegate(object preVal) { OnBeforeIncludeMarkerWindowChanged(); _IncludeMarkerWindow = (bool)preVal; OnIncludeMarkerWindowChanged(); };
                    cmd.RedoAction = delegate(object setVal) { OnBeforeIncludeMarkerWindowChanged(); _IncludeMarkerWindow = (bool)setVal; OnIncludeMarkerWindowChanged(); };

                    OnBeforeIncludeMarkerWindowChanged();
                    _IncludeMarkerWindow = value;
                    OnIncludeMarkerWindowChanged();

                    // Undoing this entry restores the previous bool through UndoAction, which
                    // raises the same changing and changed notifications as this setter.
                    UndoRedoManager.Instance.Append(cmd);
                }
            }
        }

        protected internal virtual bool OnIncludeMarkerWindowValidating(bool value)
        {
            var e = new ValidatingEventArgs(value);
            IncludeMarkerWindowValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> IncludeMarkerWindowValidating;

        protected internal virtual void OnBeforeIncludeMarkerWindowChanged()
        {
            this.RaisePropertyChanging("IncludeMarkerWindow");
        }

        public event EventHandler IncludeMarkerWindowChanged;

        protected internal virtual void OnIncludeMarkerWindowChanged()
        {
            IncludeMarkerWindowChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("IncludeMarkerWindow", true);
        }
        #endregion

        #region Property IncludeCommentWindow

        /// <summary>
        /// Backing value for IncludeCommentWindow; false until assigned.
        /// </summary>
        private bool _IncludeCommentWindow;

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.Reportingconfig.IncludeCommentWindow")]
        

        [ResourceDescription("TriggerGroup.Reportingconfig.IncludeCommentWindow")]
        

        [ResourceCategory("Reporting")]
        public bool IncludeCommentWindow
        {
            get
            {
                return _IncludeCommentWindow;
            }
            set
            {
                // Unlike the properties above, validation runs before the command is built, so a
                // rejected value costs no allocation; the visible result is the same: no change,
                // no events, no history entry.
                if (_IncludeCommentWindow == value || !OnIncludeCommentWindowValidating(value))
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.IncludeCommentWindow <{1}->{2}>", this.Title, value, _IncludeCommentWindow), this.Namespace);
                cmd.PreValue = _IncludeCommentWindow;
                cmd.SetValue = value;

                cmd.UndoAction = delegate(object preVal) { OnBeforeIncludeCommentWindowChanged(); _IncludeCommentWindow = (bool)preVal; OnIncludeCommentWindowChanged(); };
                cmd.RedoAction = delegate(object setVal) { OnBeforeIncludeCommentWindowChanged(); _IncludeCommentWindow = (bool)setVal; OnIncludeCommentWindowChanged(); };

                OnBeforeIncludeCommentWindowChanged();
                _IncludeCommentWindow = value;
                OnIncludeCommentWindowChanged();

                UndoRedoManager.Instance.Append(cmd);
            }
        }

        /// <summary>
        /// Passes the event and the value to RaiseValidationEvent and returns its verdict
        /// unchanged.
        /// </summary>
        protected internal virtual bool OnIncludeCommentWindowValidating(bool value)
        {
            return RaiseValidationEvent(IncludeCommentWindowValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> IncludeCommentWindowValidating;

        protected internal virtual void OnBeforeIncludeCommentWindowChanged()
        {
            this.RaisePropertyChanging("IncludeCommentWindow");
        }

        public event EventHandler IncludeCommentWindowChanged;

        protected internal virtual void OnIncludeCommentWindowChanged()
        {
            // Hands the changed event to the three-argument RaisePropertyChanged overload instead
            // of invoking it here as the earlier properties do.
            this.RaisePropertyChanged("IncludeCommentWindow", IncludeCommentWindowChanged, true);
        }
        #endregion

        #region Property ReportChartBackground

        private ReportChartBackground _ReportChartBackground;

        /// <summary>
        /// The grid converts and lists values through ReportChartBackgroundConverter;
        /// RefreshProperties.All re-reads the other properties after an edit.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [DisplayName("Chart Background")]
        [Description("")]
        [ResourceCategory("Reporting")]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.ReportChartBackgroundConverter))]
        public ReportChartBackground ReportChartBackground
        {
            get
            {
                return _ReportChartBackground;
            }
            set
            {
                if (_ReportChartBackground == value)
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.ReportChartBackground <{1}->{2}>", this.Title, value, _ReportChartBackground), this.Namespace);
                // Validation follows the same pattern as the earlier reporting properties: the
                // command is built first and discarded if a subscriber cancels.
                if (OnReportChartBackgroundValidating(value))
                {
                    cmd.PreValue = _ReportChartBackground;
                    cmd.SetValue = value;

                    // The casts back to ReportChartBackground rely on PreValue and SetValue having
                    // been filled from this same property just above.
                    cmd.UndoAction = delegate(object preVal) { OnBeforeReportChartBackgroundChanged(); _ReportChartBackground = (ReportChartBackground)preVal; OnReportChartBackgroundChanged(); };
                    cmd.RedoAction = delegate(object setVal) { OnBeforeReportChartBackgroundChanged(); _ReportChartBackground = (ReportChartBackground)setVal; OnReportChartBackgroundChanged(); };

                    OnBeforeReportChartBackgroundChanged();
                    _ReportChartBackground = value;
                    OnReportChartBackgroundChanged();

                    UndoRedoManager.Instance.Append(cmd);
                }
            }
        }

        protected internal virtual bool OnReportChartBackgroundValidating(ReportChartBackground value)
        {
            var e = new ValidatingEventArgs(value);
            ReportChartBackgroundValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReportChartBackgroundValidating;

        protected internal virtual void OnBeforeReportChartBackgroundChanged()
        {
            this.RaisePropertyChanging("ReportChartBackground");
        }

        public event EventHandler ReportChartBackgroundChanged;

        protected internal virtual void OnReportChartBackgroundChanged()
        {
            ReportChartBackgroundChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ReportChartBackground", true);
        }
        #endregion

        #region Property ReportingTimeMode

        /// <summary>
        /// Backing value for ReportingTimeMode; the grid shows it through
        /// TriggerExportTimeModesConverter.
        /// </summary>
        private TriggerExportTimeModes _ReportingTimeMode;

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.Reporting.TimeRangeMode")]
        

        [ResourceDescription("TriggerGroup.Reporting.TimeRangeMode")]
        

        [ResourceCategory("Reporting")]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.TriggerExportTimeModesConverter))]
        public TriggerExportTimeModes ReportingTimeMode
        {
            get
            {
                return _ReportingTimeMode;
            }
            set
            {
                if (_ReportingTimeMode == value)
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.ReportingTimeMode <{1}->{2}>", this.Title, value, _ReportingTimeMode), this.Namespace);
                // A cancelled mode leaves ReportingTimeRange and every other setting unchanged,
                // because this setter writes only its own field.
                if (OnReportingTimeModeValidating(value))
                {
                    cmd.PreValue = _ReportingTimeMode;
                    cmd.SetValue = value;

                    cmd.UndoAction = delegate(object preVal) { OnBeforeReportingTimeModeChanged(); _ReportingTimeMode = (TriggerExportTimeModes)preVal; OnReportingTimeModeChanged(); };
                    cmd.RedoAction = delegate(object setVal) { OnBeforeReportingTimeModeChanged(); _ReportingTimeMode = (TriggerExportTimeModes)setVal; OnReportingTimeModeChanged(); };

                    OnBeforeReportingTimeModeChanged();
                    _ReportingTimeMode = value;
                    OnReportingTimeModeChanged();

                    UndoRedoManager.Instance.Append(cmd);
                }
            }
        }

        protected internal virtual bool OnReportingTimeModeValidating(TriggerExportTimeModes value)
        {
            var e = new ValidatingEventArgs(value);
            ReportingTimeModeValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReportingTimeModeValidating;

        protected internal virtual void OnBeforeReportingTimeModeChanged()
        {
            this.RaisePropertyChanging("ReportingTimeMode");
        }

        public event EventHandler ReportingTimeModeChanged;

        /// <summary>
        /// Undo and redo call this hook as well, so the extra step below also runs when history
        /// changes the mode.
        /// </summary>
        protected internal virtual void OnReportingTimeModeChanged()
        {
            ReportingTimeModeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ReportingTimeMode", true);
            // This is the only changed hook in this file that also calls
            // OnPropertyAttributesChanged, and it does so after both change notifications have
            // been raised.
            this.OnPropertyAttributesChanged();
        }
        #endregion

        #region Property ReportingTimeRange

        /// <summary>
        /// Backing value for ReportingTimeRange, held as a long and shown in the grid through
        /// TimeSpanConverter7; it starts at zero.
        /// </summary>
        private long _ReportingTimeRange;

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.ReportingTimeRange")]

        [ResourceDescription("TriggerGroup.ReportingTimeRange")]

        [ResourceCategory("Reporting")]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.TimeSpanConverter7))]
        public long ReportingTimeRange
        {
            get
            {
                return _ReportingTimeRange;
            }
            set
            {
                if (_ReportingTimeRange == value)
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.ReportingTimeRange <{1}->{2}>", this.Title, value, _ReportingTimeRange), this.Namespace);
                // Range values are not limited here; any long that passes the validating event is
                // stored, including zero and negative numbers.
                if (OnReportingTimeRangeValidating(value))
                {
                    cmd.PreValue = _ReportingTimeRange;
                    cmd.SetValue = value;

                    cmd.UndoAction = delegate(object preVal) { OnBeforeReportingTimeRangeChanged(); _ReportingTimeRange = (long)preVal; OnReportingTimeRangeChanged(); };
                    cmd.RedoAction = delegate(object setVal) { OnBeforeReportingTimeRangeChanged(); _ReportingTimeRange = (long)setVal; OnReportingTimeRangeChanged(); };

                    OnBeforeReportingTimeRangeChanged();
                    _ReportingTimeRange = value;
                    OnReportingTimeRangeChanged();

                    UndoRedoManager.Instance.Append(cmd);
                }
            }
        }

        /// <summary>
        /// A subscriber to ReportingTimeRangeValidating is the only place where a range value can
        /// be refused before it is stored.
        /// </summary>
        protected internal virtual bool OnReportingTimeRangeValidating(long value)
        {
            var e = new ValidatingEventArgs(value);
            ReportingTimeRangeValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReportingTimeRangeValidating;

        protected internal virtual void OnBeforeReportingTimeRangeChanged()
        {
            this.RaisePropertyChanging("ReportingTimeRange");
        }

        public event EventHandler ReportingTimeRangeChanged;

        protected internal virtual void OnReportingTimeRangeChanged()
        {
            ReportingTimeRangeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ReportingTimeRange", true);
        }
        #endregion

        #region Property ConnectedCharts

        /// <summary>
        /// Charts linked to this group; null until a collection is assigned. While it is not null,
        /// the current collection carries the CollectionChanged_SetUnsavedChanges handler.
        /// </summary>
        private ObservableValidateCollection<Chart> _ConnectedCharts;

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing these Chart references;
        /// DisconnectedChartGuids below has no such attribute.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.ConnectedCharts")]
        

        [ResourceDescription("TriggerGroup.ConnectedCharts")]
        

        [ResourceCategory("Trigger Group")]
        [XmlIgnore]
        [TypeConverter(typeof(ChartConverter))]
        public ObservableValidateCollection<Chart> ConnectedCharts
        {
            get
            {
                return _ConnectedCharts;
            }
            set
            {
                // Changing the current collection in place never reaches this setter; such edits
                // show up only through the collection's own CollectionChanged event.
                if (_ConnectedCharts == value || !OnConnectedChartsValidating(value))
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.ConnectedCharts <{1}->{2}>", this.Title, value, _ConnectedCharts), this.Namespace);
                cmd.PreValue = _ConnectedCharts;
                cmd.SetValue = value;

                cmd.UndoAction = delegate(object preVal) { OnBeforeConnectedChartsChanged(); _ConnectedCharts = (ObservableValidateCollection<Chart>)preVal; OnConnectedChartsChanged(); };
                // Redo repeats the setter's null check, because the before-change hook
                // dereferences ConnectedCharts to detach the handler.
                cmd.RedoAction = delegate(object setVal) { if (_ConnectedCharts != null) OnBeforeConnectedChartsChanged(); _ConnectedCharts = (ObservableValidateCollection<Chart>)setVal; OnConnectedChartsChanged(); };

                // When the field is null there is nothing to detach, so the before hook is
                // skipped; a first assignment therefore raises neither
                // BeforeConnectedChartsChanged nor PropertyChanging.
                if (_ConnectedCharts != null) OnBeforeConnectedChartsChanged();
                _ConnectedCharts = value;
                OnConnectedChartsChanged();

                UndoRedoManager.Instance.Append(cmd);
            }
        }

        /// <summary>
        /// Hands the proposed collection, which may be null, to RaiseValidationEvent together with
        /// ConnectedChartsValidating.
        /// </summary>
        protected internal virtual bool OnConnectedChartsValidating(ObservableValidateCollection<Chart> value)
        {
            return RaiseValidationEvent(ConnectedChartsValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> ConnectedChartsValidating;

        /// <summary>
        /// Fires while the outgoing collection is still in the field, before its handler is
        /// removed.
        /// </summary>
        public event EventHandler BeforeConnectedChartsChanged;

        protected internal virtual void OnBeforeConnectedChartsChanged()
        {
            BeforeConnectedChartsChanged?.Invoke(this, EventArgs.Empty);
            // Detaching from the outgoing collection stops a replaced collection from still
            // reaching CollectionChanged_SetUnsavedChanges, and stops duplicate subscriptions when
            // undo and redo swap the same instances back in.
            this.ConnectedCharts.CollectionChanged -= CollectionChanged_SetUnsavedChanges;
            this.RaisePropertyChanging("ConnectedCharts");
        }

        public event EventHandler ConnectedChartsChanged;

        protected internal virtual void OnConnectedChartsChanged()
        {
            // Passes false as the last argument, where every other property in this file passes
            // true.
            this.RaisePropertyChanged("ConnectedCharts", ConnectedChartsChanged, false);
            // A null assignment leaves nothing to subscribe to; the next non-null assignment
            // attaches the handler.
            if (this.ConnectedCharts != null) 
                this.ConnectedCharts.CollectionChanged += CollectionChanged_SetUnsavedChanges;
        }

        #endregion

        #region Property DisconnectedChartGuids

        /// <summary>
        /// GUIDs kept alongside ConnectedCharts; null until assigned, and while it is not null it
        /// carries the same CollectionChanged_SetUnsavedChanges handler.
        /// </summary>
        private ObservableValidateCollection<Guid> _DisconnectedChartGuids;

        /// <summary>
        /// Hidden from the property grid by Browsable(false); with no XmlIgnore it is still a
        /// public read-write property that XmlSerializer includes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public ObservableValidateCollection<Guid> DisconnectedChartGuids
        {
            get
            {
                return _DisconnectedChartGuids;
            }
            set
            {
                if (_DisconnectedChartGuids == value || !OnDisconnectedChartGuidsValidating(value))
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.DisconnectedChartGuids <{1}->{2}>", this.Title, value, _DisconnectedChartGuids), this.Namespace);
                cmd.PreValue = _DisconnectedChartGuids;
                cmd.SetValue = value;

                cmd.UndoAction = delegate(object preVal) { OnBeforeDisconnectedChartGuidsChanged(); _DisconnectedChartGuids = (ObservableValidateCollection<Guid>)preVal; OnDisconnectedChartGuidsChanged(); };
                // Redo checks for null before the before hook for the same reason as
                // ConnectedCharts: that hook dereferences DisconnectedChartGuids.
                cmd.RedoAction = delegate(object setVal) { if (_DisconnectedChartGuids != null) OnBeforeDisconnectedChartGuidsChanged(); _DisconnectedChartGuids = (ObservableValidateCollection<Guid>)setVal; OnDisconnectedChartGuidsChanged(); };

                // Skipped on a first assignment from null, so no
                // BeforeDisconnectedChartGuidsChanged or PropertyChanging is raised then.
                if (_DisconnectedChartGuids != null) OnBeforeDisconnectedChartGuidsChanged();
                _DisconnectedChartGuids = value;
                OnDisconnectedChartGuidsChanged();

                UndoRedoManager.Instance.Append(cmd);
            }
        }

        protected internal virtual bool OnDisconnectedChartGuidsValidating(ObservableValidateCollection<Guid> value)
        {
            return RaiseValidationEvent(DisconnectedChartGuidsValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> DisconnectedChartGuidsValidating;

        public event EventHandler BeforeDisconnectedChartGuidsChanged;

        /// <summary>
        /// Raises PropertyChanging before detaching the handler, the reverse of the order in
        /// OnBeforeConnectedChartsChanged; both steps finish before the field is replaced.
        /// </summary>
        protected internal virtual void OnBeforeDisconnectedChartGuidsChanged()
        {
            BeforeDisconnectedChartGuidsChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanging("DisconnectedChartGuids");
            this.DisconnectedChartGuids.CollectionChanged -= CollectionChanged_SetUnsavedChanges;
        }

        public event EventHandler DisconnectedChartGuidsChanged;

        protected internal virtual void OnDisconnectedChartGuidsChanged()
        {
            // Hands the changed event to the three-argument RaisePropertyChanged overload, then
            // attaches the handler to the new collection when one was assigned.
            this.RaisePropertyChanged("DisconnectedChartGuids", DisconnectedChartGuidsChanged, true);
            if (this.DisconnectedChartGuids != null) 
                this.DisconnectedChartGuids.CollectionChanged += CollectionChanged_SetUnsavedChanges;
        }
        #endregion

        #region Property SubSaveOnlyConnectedCharts

        /// <summary>
        /// Backing value for SubSaveOnlyConnectedCharts; false until assigned.
        /// </summary>
        private bool _SubSaveOnlyConnectedCharts;

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.SubSaveOnlyConnectedCharts")]
        

        [ResourceDescription("TriggerGroup.SubSaveOnlyConnectedCharts")]
        

        [ResourceCategory("Trigger Group")]
        public bool SubSaveOnlyConnectedCharts
        {
            get
            {
                return _SubSaveOnlyConnectedCharts;
            }
            set
            {
                // Validation comes before the command is built, as in IncludeCommentWindow, so a
                // vetoed value allocates nothing and records nothing.
                if (_SubSaveOnlyConnectedCharts == value || !OnSubSaveOnlyConnectedChartsValidating(value))
                    return;

                var cmd = new MeasurementCommand(string.Format("{0}.SubSaveOnlyConnectedCharts <{1}->{2}>", this.Title, value, _SubSaveOnlyConnectedCharts), this.Namespace);
                cmd.PreValue = _SubSaveOnlyConnectedCharts;
                cmd.SetValue = value;

                cmd.UndoAction = delegate(object preVal) { OnBeforeSubSaveOnlyConnectedChartsChanged(); _SubSaveOnlyConnectedCharts = (bool)preVal; OnSubSaveOnlyConnectedChartsChanged(); };
                cmd.RedoAction = delegate(object setVal) { OnBeforeSubSaveOnlyConnectedChartsChanged(); _SubSaveOnlyConnectedCharts = (bool)setVal; OnSubSaveOnlyConnectedChartsChanged(); };

                OnBeforeSubSaveOnlyConnectedChartsChanged();
                _SubSaveOnlyConnectedCharts = value;
                OnSubSaveOnlyConnectedChartsChanged();

                UndoRedoManager.Instance.Append(cmd);
            }
        }

        /// <summary>
        /// Returns RaiseValidationEvent's result for SubSaveOnlyConnectedChartsValidating without
        /// changing it.
        /// </summary>
        protected internal virtual bool OnSubSaveOnlyConnectedChartsValidating(bool value)
        {
            return RaiseValidationEvent(SubSaveOnlyConnectedChartsValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> SubSaveOnlyConnectedChartsValidating;

        protected internal virtual void OnBeforeSubSaveOnlyConnectedChartsChanged()
        {
            this.RaisePropertyChanging("SubSaveOnlyConnectedCharts");
        }

        public event EventHandler SubSaveOnlyConnectedChartsChanged;

        protected internal virtual void OnSubSaveOnlyConnectedChartsChanged()
        {
            // Undo and redo reach this hook too, so SubSaveOnlyConnectedChartsChanged is handed on
            // for every applied change, whether from the setter or from history.
            this.RaisePropertyChanged("SubSaveOnlyConnectedCharts", SubSaveOnlyConnectedChartsChanged, true);
        }
        #endregion
    }
}
