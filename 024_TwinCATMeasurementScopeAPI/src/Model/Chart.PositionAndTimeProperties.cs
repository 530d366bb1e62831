/*
 * Holds the time window of a chart and a set of editable chart settings, and keeps the chart's
 * markers, anchor timestamps and data layers in step with that window. Every property setter here
 * ignores a value equal to the current one. It then calls an On...Validating hook, which applies
 * local checks and lets Validating subscribers cancel. Next it calls OnBefore..., which raises
 * PropertyChanging, stores the field, and calls On...Changed, which raises the Changed event and
 * PropertyChanged. The settings below the time properties also record a MeasurementCommand whose
 * undo and redo lambdas replay that same before/store/after sequence. PositionAbsolute and
 * PositionOffset are tied by offset = absolute - StartTime, and EndTime changes move live markers
 * and ask data collectors to redraw.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;

    public abstract partial class Chart : AnchorTimeBase, IRptCloneInformation
    {
        #region Public Properties

        /// <summary>
        /// Absolute position of the chart view, in the same time units as StartTime and EndTime. It
        /// is hidden from the property grid and skipped by XML serialization, so it is runtime
        /// state only.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating")]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public long PositionAbsolute
        {
            get
            {
                return _positionAbsolute;
            }
            set
            {
                // An equal value returns at once, with no validation, no events, no undo entry and
                // no change to IsUpdating.
                if (_positionAbsolute != value)
                {
                    MeasurementMultiCommand cmd = null;
                    // hasEx is handed to EndMultiCommand so the grouped undo command knows whether
                    // the change failed. A value rejected by validation still counts as success
                    // here, because the try block completes.
                    bool hasEx = true;
                    try
                    {

                        if (this.OnPositionAbsoluteValidating(value))
                        {
                            // An undo group is opened only outside display-frame positioning, at
                            // scope state Config or later, when not live, and when both the old
                            // and the new position are non-zero. For example, a move from 0 to
                            // 5000 leaves no undo entry, and neither does scrolling while live.
                            if (!SetPositionBYDisplayFrame && ScopeState >= ScopeViewState.Config && !Live && _positionAbsolute != 0 && value != 0)
                            {
                                cmd = this.AppendPositionCommand(_positionAbsolute, value);
                            }
                            // IsUpdating is raised only for an accepted value, but the finally
                            // block clears it in every case.
                            IsUpdating = true;
                            // OnBeforePositionAbsoluteChanged starts suppressing layer refresh,
                            // and OnPositionAbsoluteChanged ends it, so these two calls must stay
                            // paired around the store.
                            this.OnBeforePositionAbsoluteChanged();
                            _positionAbsolute = value;
                            this.OnPositionAbsoluteChanged();
                        }
                        hasEx = false;
                    }
                    catch (Exception ex)
                    {
                        // The exception goes to Errorhandler and is not rethrown, so the caller's
                        // assignment returns normally.
                        hasEx = true;
                        Errorhandler(ex);
                    }
                    finally
                    {
                        // Only an opened undo group is closed. Closing it makes undo available and
                        // clears redo, as any new edit does.
                        if (cmd != null)
                        {
                            UndoRedoManager.Instance.EndMultiCommand(cmd, hasEx);
                            UndoPossible = true;
                            RedoPossible = false;
                        }
                        IsUpdating = false;
                    }
                }
            }
        }

        /// <summary>
        /// Negative positions are refused before any subscriber is asked, while zero is accepted.
        /// Subscribers veto through args.Cancel.
        /// </summary>
        protected internal virtual bool OnPositionAbsoluteValidating(long value)
        {
            if (value < 0)
            {
                return false;
            }
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (PositionAbsoluteValidating != null)
                this.PositionAbsoluteValidating(this, args);
            return !args.Cancel;

        }

        public event EventHandler<ValidatingEventArgs> PositionAbsoluteValidating;

        /// <summary>
        /// Raises the validating event for a derived class, but the Cancel result is not returned,
        /// so OnPositionAbsoluteValidating raises the event itself.
        /// </summary>
        protected void RaisePositionAbsoluteValidating(ValidatingEventArgs args)
        {
            if (this.PositionAbsoluteValidating != null)
                this.PositionAbsoluteValidating(this, args);
        }

        /// <summary>
        /// Called just before the field is stored. Layer refreshes requested while suppression is
        /// active are only flagged (see UpdateEndTimeRelatedLayers) until OnPositionAbsoluteChanged
        /// ends it.
        /// </summary>
        protected internal virtual void OnBeforePositionAbsoluteChanged()
        {
            this.StartSuppressRefreshLayer();            
            RaisePropertyChanging("PositionAbsolute");
        }

        public event EventHandler PositionAbsoluteChanged;

        /// <summary>
        /// Raises only the Changed event, without the marker, offset and refresh work done in
        /// OnPositionAbsoluteChanged.
        /// </summary>
        protected void RaisePositionAbsoluteChanged()
        {
            if (this.PositionAbsoluteChanged != null)
                this.PositionAbsoluteChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes this chart's current StartTime and EndTime to one anchor-time object.
        /// </summary>
        private void updateAnchorTimestamp_Duration(AnchorTimeBase anchorTimeBase) =>
            anchorTimeBase.UpdateAnchortimestamp_Duration(this.StartTime, this.EndTime);

        /// <summary>
        /// Collects markers from the marker containers directly under the chart and from those
        /// inside each axis group. Time markers are realigned through UpdateTimeMarkerPosition, and
        /// every other marker is placed at the right end of the view. For example, a position of
        /// 10000 with a DisplayWidth of 2000 puts it at 12000.
        /// </summary>
        protected internal virtual void OnPositionAbsoluteChanged()
        {
            var markers = new List<Marker>();
            markers.AddRange(SubMember.OfType<MarkerContainer>()
                .SelectMany(x => x.SubMember.OfType<Marker>()));
            markers.AddRange((this.subMember.OfType<AxisGroup>()
                .SelectMany(x => x.SubMember.OfType<MarkerContainer>()
                .SelectMany(y => y.SubMember.OfType<Marker>()))).ToList());
            // Anchor timestamps are updated before the markers are moved.
            updateAnchorTimestamp();

            foreach (var item in markers)
            {
                var timeMarker = item as TimeMarker;
                if (timeMarker != null)
                {
                    this.UpdateTimeMarkerPosition(timeMarker);
                    continue;
                }
                item.TimePosition = this.PositionAbsolute + this.DisplayWidth;
            }
            
            // Keeps the offset relative to StartTime, e.g. StartTime 1000 and position 4000 give
            // an offset of 3000. The offset setter then writes 3000 + 1000 = 4000 back to
            // PositionAbsolute, which equals the stored value, so the mutual update stops there.
            this.PositionOffset = this.PositionAbsolute - this.StartTime;
            if (this.PositionAbsoluteChanged != null)
            {
                this.PositionAbsoluteChanged(this, EventArgs.Empty);
            }
            // Marker positions are refreshed and PropertyChanged is raised before suppression
            // ends, so the layers refresh once with the final values.
            RefreshMarkerTimePosition();
            RaisePropertyChanged("PositionAbsolute", false);
            EndSuppressRefreshLayer();
        }


        /// <summary>
        /// View position measured from StartTime; assigning it moves PositionAbsolute to offset +
        /// StartTime.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating")]
        [Browsable(false)]
        [XmlIgnore]
        public long PositionOffset
        {
            get
            {
                return _positionOffset;
            }
            set
            {
                // No range check is made here. The derived absolute position still passes through
                // PositionAbsolute's own validation, which refuses results below zero.
                if ((_positionOffset != value) && (this.OnPositionOffsetValidating(value)))
                {
                    this.OnBeforePositionOffsetChanged();
                    _positionOffset = value;
                    this.OnPositionOffsetChanged();
                }
            }
        }

        protected internal virtual bool OnPositionOffsetValidating(long value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.PositionOffsetValidating != null)
            {
                this.PositionOffsetValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> PositionOffsetValidating;

        protected internal virtual void OnBeforePositionOffsetChanged()
        {
            RaisePropertyChanging("PositionOffset");
        }

        public event EventHandler PositionOffsetChanged;

        protected internal virtual void OnPositionOffsetChanged()
        {
            // The offset is stored before this call, so when PositionAbsolute recomputes the
            // offset it finds the same value and does not recurse.
            this.PositionAbsolute = PositionOffset + this.StartTime;
            if (this.PositionOffsetChanged != null)
            {
                this.PositionOffsetChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("PositionOffset", false);
        }

        /// <summary>
        /// Start of the recorded time range. Changing it does not recompute PositionOffset; only
        /// anchor timestamps are refreshed.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating")]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public long StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                if ((_startTime != value) && this.OnStartTimeValidating(value))
                {
                    this.OnBeforeStartTimeChanged();
                    _startTime = value;
                    this.OnStartTimeChanged();
                }
            }
        }

        /// <summary>
        /// Has no local checks; only subscribers can refuse a start time.
        /// </summary>
        protected internal virtual bool OnStartTimeValidating(long value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.StartTimeValidating != null)
            {
                this.StartTimeValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> StartTimeValidating;

        protected internal virtual void OnBeforeStartTimeChanged()
        {
            RaisePropertyChanging("StartTime");
        }

        public event EventHandler StartTimeChanged;

        protected internal virtual void OnStartTimeChanged()
        {
            if (this.StartTimeChanged != null)
            {
                this.StartTimeChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("StartTime", false);
            // Anchor timestamps are updated after subscribers and PropertyChanged, so they read
            // the new StartTime.
            this.updateAllAnchorTimestamps();
        }

        /// <summary>
        /// End of the recorded time range. Besides the usual events, a change moves live markers
        /// and triggers data layer redraws.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating")]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public long EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                if ((_endTime != value) && this.OnEndTimeValidating(value))
                {
                    this.OnBeforeEndTimeChanged();
                    // The old end is kept in _prevEndTime so that UpdateEndTimeRelatedLayers
                    // redraws only the collectors whose range reaches past it.
                    _prevEndTime = _endTime;
                    _endTime = value;
                    this.OnEndTimeChanged();
                }
            }
        }

        protected internal virtual bool OnEndTimeValidating(long value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.EndTimeValidating != null)
            {
                this.EndTimeValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> EndTimeValidating;

        protected internal virtual void OnBeforeEndTimeChanged()
        {
            RaisePropertyChanging("EndTime");
        }

        public event EventHandler EndTimeChanged;

        protected internal virtual void OnEndTimeChanged()
        {
            if (this.EndTimeChanged != null)
            {
                this.EndTimeChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("EndTime", false);
            // While live, each marker in the axis groups' marker containers that is not a
            // TimeMarker follows the new end time.
            if (Live)
            {
                foreach (var item in this.SubMember.OfType<AxisGroup>().
                    SelectMany(x => x.SubMember.OfType<MarkerContainer>().
                    SelectMany(y => y.SubMember.OfType<Marker>().
                    Where(z => z is TimeMarker == false))))
                {
                    item.TimePosition = this.EndTime;
                }
            }
            


            // While live, image markers attached to the axis in the chart-level containers are
            // placed at EndTime when the recorded span is shorter than the view, and are otherwise
            // attached to the end. For example, StartTime 0, EndTime 1500 and DisplayWidth 2000
            // give 1500 < 2000, so TimePosition becomes 1500.
            if (Live)
            {
                foreach (var item in this.SubMember.OfType<MarkerContainer>().
                     SelectMany(x => x.SubMember.OfType<ImageMarker>()).Where(x => x.AttachToAxis))
                {
                    if (this.EndTime - this.StartTime < this.DisplayWidth)
                    {
                        item.TimePosition = this.EndTime;
                    }
                    else
                    {
                        item.AttachToEnd();
                    }
                    
                }

            }
            // Anchor timestamps come first so that the layer update sees them at the new end time.
            this.updateAllAnchorTimestamps();
            this.UpdateEndTimeRelatedLayers();

        }

        /// <summary>
        /// Acts when not live, or when the current view reaches past the new end
        /// (CurrentChartPosition + DisplayWidth &gt; EndTime); otherwise no layer is touched.
        /// </summary>
        private void UpdateEndTimeRelatedLayers()
        {
            
            if ((!Live) || (CurrentChartPosition + this.DisplayWidth > EndTime))
            {
                // The suppression flag is read and the collectors are flagged under
                // RefreshLayerLock, so these steps stay together with other code holding that
                // lock.
                lock(RefreshLayerLock)
                {
                    // While refresh is suppressed, matching collectors are only marked
                    // NeedGetDisplay, and the early return skips the immediate redraw. This branch
                    // tests PositionAbsolute instead of CurrentChartPosition and uses each display
                    // group's VisibleDisplayWidth.
                    if (SuppressRefreshLayer)
                    {
                        bool refreshsignal = (!Live || (PositionAbsolute + DisplayWidth > EndTime));
                        if (refreshsignal)
                        {
                            // A collector is picked when it has a non-live display group and its
                            // anchor plus visible width passes the old end. For example, anchor
                            // 9000, width 2000 and old end 10000 give 11000 > 10000, so it is
                            // picked.
                            foreach (
                                var item in
                                    GetChartLayers()
                                        .GetSubMember<RepeatDataCollector>(
                                            x =>
                                                x.DisplayGroup != null && !x.DisplayGroup.Live && x.AnchorTimestamp + x.DisplayGroup.VisibleDisplayWidth > _prevEndTime)
                                        )
                            {
                                item.NeedGetDisplay = true;
                            }
                        }
                        return;
                    }
                }
                // Without suppression, the same selection, this time using the chart's
                // DisplayWidth, redraws at once through GetDisplay.
                foreach (
                    var item in
                       GetChartLayers()
                            .GetSubMember<RepeatDataCollector>(
                                x => x.DisplayGroup != null && !x.DisplayGroup.Live && x.AnchorTimestamp + this.DisplayWidth > _prevEndTime)
                    )
                {
                    item.GetDisplay();
                }
                
            }
        }
        /// <summary>
        /// Overrides DisplayColor only to change its attributes, so that it shows in the grid under
        /// the Chart.BorderColor resource name; the value is the base one.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Appearance")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("Chart.BorderColor")]
        [Description("")]
        [Visible(true)]
        public override System.Drawing.Color DisplayColor
        {
            get { return base.DisplayColor; }
            set { base.DisplayColor = value; }
        }

        /// <summary>
        /// Undoable setting that is shown in the property grid under Behaviour.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("Chart.AutoStart")]
        [ResourceDescription("Chart.AutoStart")]
        [ResourceCategory("Behaviour")]
        public bool AutoStart
        {
            get
            {
                return _AutoStart;
            }
            set
            {
                if (_AutoStart != value)
                {
                    // The command text lists the title, then the new value, then the old one. It
                    // is built before validation, and the command is dropped if validation
                    // refuses.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.AutoStart <{1}->{2}>", this.Title, value, _AutoStart), Namespace);
                    if (this.OnAutoStartValidating(value))
                    {
                        cmd.PreValue = _AutoStart;
                        cmd.SetValue = value;
                        // The undo and redo lambdas write the field directly and repeat the
                        // before/after hooks, so the events fire again on replay. They skip
                        // validation and append no new command.
                        cmd.UndoAction =
                        (preVal) =>
                        {
                            this.OnBeforeAutoStartChanged();
                            _AutoStart = (bool)preVal;
                            this.OnAutoStartChanged();
                        };

                        cmd.RedoAction =
                        (setVal) =>
                        {
                            this.OnBeforeAutoStartChanged();
                            _AutoStart = (bool)setVal;
                            this.OnAutoStartChanged();
                        };
                        this.OnBeforeAutoStartChanged();
                        _AutoStart = value;
                        this.OnAutoStartChanged();
                        // The command is appended only after the change has been applied and its
                        // events raised.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnAutoStartValidating(bool value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.AutoStartValidating != null)
            {
                this.AutoStartValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoStartValidating;

        protected internal virtual void OnBeforeAutoStartChanged()
        {
            RaisePropertyChanging("AutoStart");
        }

        public event EventHandler AutoStartChanged;

        protected internal virtual void OnAutoStartChanged()
        {
            if (this.AutoStartChanged != null)
            {
                this.AutoStartChanged(this, EventArgs.Empty);
            }
            // Passes true as the second argument, whereas the time properties above pass false.
            RaisePropertyChanged("AutoStart", true);
        }

        /// <summary>
        /// Undoable core setting; CPUConverter supplies how it is shown and edited in the grid.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Common")]
        [ResourceDisplayName("Chart.CPUCore")]
        [ResourceDescription("Chart.CPUCore")]
        [ReadOnly(false)]
        [Browsable(true)]
        [TypeConverter(typeof(CPUConverter))]
        public int AssignedCore
        {
            get
            {
                return _assignedCore;
            }
            set
            {
                if (_assignedCore != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.AssignedCore <{1}->{2}>", this.Title, value, _assignedCore), Namespace);
                    if (this.OnAssignedCoreValidating(value))
                    {
                        cmd.PreValue = _assignedCore;
                        cmd.SetValue = value;
                        cmd.UndoAction =
                        (preVal) =>
                        {
                            this.OnBeforeAssignedCoreChanged();
                            _assignedCore = (int)preVal;
                            this.OnAssignedCoreChanged();
                        };

                        cmd.RedoAction =
                        (setVal) =>
                        {
                            this.OnBeforeAssignedCoreChanged();
                            _assignedCore = (int)setVal;
                            this.OnAssignedCoreChanged();
                        };
                        this.OnBeforeAssignedCoreChanged();
                        _assignedCore = value;
                        this.OnAssignedCoreChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnAssignedCoreValidating(int value)
        {
            // The upper bound is 2 to the power of the processor count, exclusive. With 4
            // processors, 16 and above are refused and 15 passes.
            if (value >= Math.Pow(2, Environment.ProcessorCount))
            {
                return false;
            }
            // Zero and negatives other than -1 are not stored; the property is set to -1 instead,
            // through the setter and its own undo entry. For example, assigning 0 or -5 leaves
            // AssignedCore at -1.
            if ((value != -1) && (value <= 0))
            {
                this.AssignedCore = -1;
                return false;
            }
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.AssignedCoreValidating != null)
            {
                this.AssignedCoreValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AssignedCoreValidating;

        protected internal virtual void OnBeforeAssignedCoreChanged()
        {
            RaisePropertyChanging("AssignedCore");
        }

        public event EventHandler AssignedCoreChanged;

        protected internal virtual void OnAssignedCoreChanged()
        {
            if (this.AssignedCoreChanged != null)
            {
                this.AssignedCoreChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("AssignedCore", true);
        }

        /// <summary>
        /// Guid of the master chart, with Guid.Empty meaning none. It is also written when
        /// CMasterChart changes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]

        [ResourceDisplayName("Chart.MasterChart")]
        [ResourceDescription("Chart.MasterChart")]
    
        [ResourceCategory("Behaviour")]
        [Browsable(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(Converter.MasterChartConverter))]
        public System.Guid MasterChart
        {
            get
            {
                return _masterChart;
            }
            set
            {
                if (_masterChart != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.MasterChart <{1}->{2}>", this.Title, value, _masterChart), Namespace);
                    if (this.OnMasterChartValidating(value))
                    {
                        cmd.PreValue = _masterChart;
                        cmd.SetValue = value;
                        cmd.UndoAction =
                        (preVal) =>
                        {
                            this.OnBeforeMasterChartChanged();
                            _masterChart = (System.Guid)preVal;
                            this.OnMasterChartChanged();
                        };

                        cmd.RedoAction =
                        (setVal) =>
                        {
                            this.OnBeforeMasterChartChanged();
                            _masterChart = (System.Guid)setVal;
                            this.OnMasterChartChanged();
                        };

                        this.OnBeforeMasterChartChanged();
                        _masterChart = value;
                        this.OnMasterChartChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnMasterChartValidating(System.Guid value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.MasterChartValidating != null)
            {
                this.MasterChartValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> MasterChartValidating;

        protected internal virtual void OnBeforeMasterChartChanged()
        {
            RaisePropertyChanging("MasterChart");
        }

        public event EventHandler MasterChartChanged;

        /// <summary>
        /// Besides the events, property attributes and enabled buttons are refreshed, because they
        /// depend on whether a master is set.
        /// </summary>
        protected internal virtual void OnMasterChartChanged()
        {
            if (this.MasterChartChanged != null)
            {
                this.MasterChartChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("MasterChart", true);
            this.OnPropertyAttributesChanged();
            this._RefreshEnabledButtons();
        }



        /// <summary>
        /// Object reference to the master chart, not serialized. Setting it subscribes to the
        /// master's live, display-width and position events and mirrors its Guid into MasterChart.
        /// </summary>
        [XmlIgnore]
        [ReadOnly(false)]
        [Browsable(false)]
        public Chart CMasterChart
        {
            get
            {
                return _cMasterChart;
            }
            set
            {
                if (_cMasterChart != value)
                {
                    // value and _cMasterChart are formatted with the Chart's own string
                    // conversion.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.CMasterChart <{1}->{2}>", this.Title, value, _cMasterChart), Namespace);
                    if (this.OnCMasterChartValidating(value))
                    {
                        cmd.PreValue = _cMasterChart;
                        cmd.SetValue = value;
                        cmd.UndoAction =
                        (preVal) =>
                        {
                            this.OnBeforeCMasterChartChanged();
                            _cMasterChart = (Chart)preVal;
                            this.OnCMasterChartChanged();
                        };

                        cmd.RedoAction =
                        (setVal) =>
                        {
                            this.OnBeforeCMasterChartChanged();
                            _cMasterChart = (Chart)setVal;
                            this.OnCMasterChartChanged();
                        };
                        // The before hook runs only when a master was set, to detach its handlers.
                        // Going from none to a master therefore raises neither PropertyChanging
                        // nor CMasterChartBeforeChanging.
                        if (_cMasterChart != null)
                        {
                            this.OnBeforeCMasterChartChanged();
                        }

                        _cMasterChart = value;
                        this.OnCMasterChartChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnCMasterChartValidating(Chart value)
        {
            // Assigning the chart to itself clears the link through the setter and refuses the
            // value.
            if (value == this)
            {
                this.CMasterChart = null;
                return false;
            }
            // A chart that has a master of its own cannot be chosen as master, which limits links
            // to one level.
            if (value != null && value.MasterChart != Guid.Empty)
            {
                return false;
            }
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.CMasterChartValidating != null)
            {
                this.CMasterChartValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> CMasterChartValidating;

        public event EventHandler CMasterChartBeforeChanging;

        /// <summary>
        /// Handlers are removed while _cMasterChart still refers to the old master, so it stops
        /// driving this chart.
        /// </summary>
        protected internal virtual void OnBeforeCMasterChartChanged()
        {
            if (_cMasterChart != null)
            {
                _cMasterChart.LiveChanged -= new EventHandler(this._cMasterChart_LiveChanged);
                _cMasterChart.DisplayWidthChanged -= new EventHandler(this._cMasterChart_DisplayWidthChanged);
                _cMasterChart.PositionAbsoluteChanged -= new EventHandler(this._cMasterChart_PositionAbsoluteChanged);
            }
            RaisePropertyChanging("CMasterChart");
            if (this.CMasterChartBeforeChanging != null)
            {
                this.CMasterChartBeforeChanging(this, EventArgs.Empty);
            }
        }

        public event EventHandler CMasterChartChanged;

        protected internal virtual void OnCMasterChartChanged()
        {
            if (_cMasterChart != null)
            {
                // The MasterChart setter keeps the Guid in step and records its own undo command.
                this.MasterChart = this.CMasterChart.Guid;

                _cMasterChart.LiveChanged += new EventHandler(this._cMasterChart_LiveChanged);
                _cMasterChart.DisplayWidthChanged += new EventHandler(this._cMasterChart_DisplayWidthChanged);
                _cMasterChart.PositionAbsoluteChanged += new EventHandler(this._cMasterChart_PositionAbsoluteChanged);
                // The handlers are called once right away so this chart takes on the master's
                // current live state, display width and position without waiting for the master to
                // change. The display-width call invokes the master's delegate, which reaches all
                // of its subscribers.
                this._cMasterChart_LiveChanged(_cMasterChart, EventArgs.Empty);
                _cMasterChart.DisplayWidthChanged(_cMasterChart, EventArgs.Empty);
                this._cMasterChart_PositionAbsoluteChanged(_cMasterChart, EventArgs.Empty);
            }
            else
            {
                // Clearing the object reference also clears the Guid.
                this.MasterChart = Guid.Empty;
            }
            if (this.CMasterChartChanged != null)
            {
                this.CMasterChartChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("CMasterChart", true);
        }
        /// <summary>
        /// Undoable default view width; TimeSpanConverter1 shows it as a time span in the grid.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Behaviour")]
        [ResourceDisplayName("Chart.DefaultDisplayWidth")]
        [ResourceDescription("Chart.DefaultDisplayWidth")]
        [TypeConverter(typeof(TimeSpanConverter1))]
        [ReadOnly(false)]
        [Browsable(true)]
        public long DefaultDisplayWidth
        {
            get
            {
                return _defaultDisplayWidth;
            }
            set
            {
                if (_defaultDisplayWidth != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.DefaultDisplayWidth <{1}->{2}>", this.Title, value, _defaultDisplayWidth), Namespace);
                    if (this.OnDefaultDisplayWidthValidating(value))
                    {
                        cmd.PreValue = _defaultDisplayWidth;
                        cmd.SetValue = value;
                        cmd.UndoAction =
                        (preVal) =>
                        {
                            this.OnBeforeDefaultDisplayWidthChanged();
                            _defaultDisplayWidth = (long)preVal;
                            this.OnDefaultDisplayWidthChanged();
                        };

                        cmd.RedoAction =
                        (setVal) =>
                        {
                            this.OnBeforeDefaultDisplayWidthChanged();
                            _defaultDisplayWidth = (long)setVal;
                            this.OnDefaultDisplayWidthChanged();
                        };
                        this.OnBeforeDefaultDisplayWidthChanged();
                        _defaultDisplayWidth = value;
                        this.OnDefaultDisplayWidthChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnDefaultDisplayWidthValidating(long value)
        {
            // Zero is refused; negative values reach the subscribers.
            if (value == 0)
            {
                return false;
            }
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.DefaultDisplayWidthValidating != null)
            {
                this.DefaultDisplayWidthValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> DefaultDisplayWidthValidating;

        protected internal virtual void OnBeforeDefaultDisplayWidthChanged()
        {
            RaisePropertyChanging("DefaultDisplayWidth");
        }

        public event EventHandler DefaultDisplayWidthChanged;

        protected internal virtual void OnDefaultDisplayWidthChanged()
        {
            if (this.DefaultDisplayWidthChanged != null)
            {
                this.DefaultDisplayWidthChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("DefaultDisplayWidth", true);
            // After the notifications, the current DisplayWidth is reset to the new default, so
            // changing the default also changes the view.
            this.DisplayWidth = this.DefaultDisplayWidth;
        }

        #endregion  // Public Properties


        /// <summary>
        /// Undoable switch that is hidden from the property grid.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [ResourceDisplayName("Chart.ShowImageChart")]
        [ResourceDescription("Chart.ShowImageChart")]
        [ResourceCategory("Misc")]
        public bool ShowImageChart
        {
            get
            {
                return _ShowImageChart;
            }
            set
            {
                if (_ShowImageChart != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ShowImageChart <{1}->{2}>", this.Title, value, _ShowImageChart), Namespace);
                    if (this.OnShowImageChartValidating(value))
                    {
                        cmd.PreValue = _ShowImageChart;
                        cmd.SetValue = value;
                        cmd.UndoAction =
                        (preVal) =>
                        {
                            this.OnBeforeShowImageChartChanged();
                            _ShowImageChart = (bool)preVal;
                            this.OnShowImageChartChanged();
                        };

                        cmd.RedoAction =
                        (setVal) =>
                        {
                            this.OnBeforeShowImageChartChanged();
                            _ShowImageChart = (bool)setVal;
                            this.OnShowImageChartChanged();
                        };
                        this.OnBeforeShowImageChartChanged();
                        _ShowImageChart = value;
                        this.OnShowImageChartChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnShowImageChartValidating(bool value)
        {
            // Turning it on is refused when the first chart-level marker container holds no
            // ImageMarker. With no marker container at all, this check is skipped. Turning it off
            // always goes to the subscribers.
            if (value)
            {
                var mc = this.subMember.OfType<MarkerContainer>().FirstOrDefault();
                if (mc != null)
                {
                    if (!mc.SubMember.Any(x => x is ImageMarker))
                    {
                        return false;
                    }
                }
            }
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (this.ShowImageChartValidating != null)
            {
                this.ShowImageChartValidating(this, args);
            }
            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ShowImageChartValidating;

        /// <summary>
        /// A lookup for the name ShowVisionChart resolves to the ShowImageChart property; every
        /// other name is passed to the base unchanged.
        /// </summary>
        protected override PropertyInfo FindProperty(Type type, string propertyName)
        {
            var propname = propertyName;
            switch (propname)
            {
                case "ShowVisionChart":
                    propname = "ShowImageChart";
                    break;
                default:
                    break;
            }
            return base.FindProperty(type, propname);

        }

        protected internal virtual void OnBeforeShowImageChartChanged()
        {
            RaisePropertyChanging("ShowImageChart");
        }

        public event EventHandler ShowImageChartChanged;

        protected internal virtual void OnShowImageChartChanged()
        {
            if (this.ShowImageChartChanged != null)
            {
                this.ShowImageChartChanged(this, EventArgs.Empty);
            }
            // Passes true as the second argument, like the other undoable settings here.
            RaisePropertyChanged("ShowImageChart", true);
        }
    }
}
