/*
 * Implements a three-dimensional chart whose channels each combine up to three acquisitions for X,
 * Y and Z. The chart has three undoable settings: MaxResolution, UsePointZoom and UseDefaultOrbit.
 * Each setter validates the value, raises a changing notice, assigns the field, runs the changed
 * hook and then appends a MeasurementCommand whose undo and redo replay the same hooks.
 * MaxResolution and the sample times of enabled acquisitions set an upper bound on DisplayWidth,
 * both when the resolution changes and when a new width is validated. Acquisitions and
 * interpreters are grouped in threes, added axis groups get X, Y and Z axes, and PreferredSendTime
 * is forwarded to the current DisplayGroupChart.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using TCMS = Scope2.ScopeClient;
    using System.Linq;
    using ProjectBase;
    using Scope2.Communications;
    using Scope2.ScopeClient;
    using Scope2.Tools;
    using Properties;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

    public class XYZChart : ConnectableChart
    {
        /// <summary>
        /// Backing field for MaxResolution, which counts data points. It starts at 0, so the
        /// constructor's assignment of 120000 counts as a change.
        /// </summary>
        private uint _maxResolution;
        public XYZChart()
        {
            // Written to the field directly, so it skips the ActiveMouseMode property logic.
            // OnLiveChanged later picks the mode from the live state.
            _activeMouseMode = MouseModes.PANNING_XY;

            // This goes through the property setter, so it runs validation and the change hooks
            // and appends an undo command, like any user edit.
            MaxResolution = 120000;
            Name = Resource.XYZChart_XYZChart_XYZ_Chart;
            IsFileBased = false;
            FilePath = string.Empty;
            HelpString = "ScopeView_XYZChart";
            // Also goes through the setter; the field starts false, so this is recorded as a
            // change and raises its events.
            UseDefaultOrbit = true;
        }

        /// <summary>
        /// Adds nothing beyond the base copy constructor. This class's three setting fields are
        /// copied in _SetCopy.
        /// </summary>
        public XYZChart(XYZChart Chart)
            : base(Chart)
        {

        }

        /// <summary>
        /// Gets the master button
        /// </summary>
        protected override ButtonsEnabled MasterButtons => ButtonsEnabled.AllXYZMaster;

        /// <summary>
        /// Gets the sub buttons
        /// </summary>
        protected override ButtonsEnabled Buttons => ButtonsEnabled.AllXYZ;

        protected override string ChannelHelpString
        {
            get { return "ScopeView_XYZChannel"; }
        }

        protected override string AxisHelpString
        {
            get { return "ScopeView_XYZAxis"; }
        }
        protected override scopeDisplayModes _DisplayMode => scopeDisplayModes.XYZ;

        /// <summary>
        /// Used as the stride of 3 when acquisitions and interpreters are grouped into channels.
        /// </summary>
        public override int ChannelDimensions => 3;

        private protected override VisibleChartStyleProperties ChartStyleProperties => VisibleChartStyleProperties.MissingGradiantBackGround;

        /// <summary>
        /// Gets the TE1300-chart type
        /// </summary>
        [Browsable(false)]
        public override ChartType ChartType => TwinCAT.Measurement.Scope.API.ChartType.XYZ;

        /// <summary>
        /// Upper limit on data points across the display. OnMaxResolutionChanged and
        /// OnDisplayWidthValidating use it to cap DisplayWidth.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Common", null)]
        [ResourceDisplayName("XYZChart.MaxDataPoints", null)]
        [ResourceDescription("XYZChart.MaxDataPoints", null)]
        [Browsable(true)]
        [ReadOnly(false)]
        public uint MaxResolution
        {
            get
            {
                return _maxResolution;
            }
            set
            {
                // Assigning the current value does nothing and adds no undo entry.
                if (_maxResolution != value)
                {
                    // The description puts the new value first and the old one second. The command
                    // is built before validation but is only stored if validation passes.
                    var command = new MeasurementCommand(string.Format("{0}.MaxResolution <{1}->{2}>", Title, value, _maxResolution), Namespace);
                    // A rejected value leaves the field unchanged and appends nothing to the undo
                    // history.
                    if (OnMaxResolutionValidating(value))
                    {
                        command.PreValue = _maxResolution;
                        command.SetValue = value;
                        // Undo and redo run the same before and after hooks as a normal set, so
                        // the display width is clamped again on every replay.
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeMaxResolutionChanged();
                            this._maxResolution = (uint)preVal;
                            this.OnMaxResolutionChanged();
                            return;
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeMaxResolutionChanged();
                            this._maxResolution = (uint)setVal;
                            this.OnMaxResolutionChanged();
                            return;
                        };

                        // The order matters. The changing notice goes before the assignment, and
                        // OnMaxResolutionChanged reads the new MaxResolution to clamp the width.
                        // Only then is the command recorded.
                        OnBeforeMaxResolutionChanged();
                        _maxResolution = value;
                        OnMaxResolutionChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }


        /// <summary>
        /// Raises the OnMaxResolutionValidating event.
        /// </summary>
        /// <remarks>
        /// This method is raised for validating the value of MaxResolution.
        /// </remarks>
        protected internal virtual bool OnMaxResolutionValidating(uint value)
        {
            // Values 0 and 1 are rejected before any handler sees them.
            if (value < 2)
            {
                return false;
            }

            // Subscribers can veto the value by setting Cancel on the shared event args.
            var e = new ValidatingEventArgs(value);
            if (MaxResolutionValidating != null)
            {
                MaxResolutionValidating(this, e);
            }
            return !e.Cancel;
        }

        /// <summary>
        /// Occurs after MaxResolution is validated.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> MaxResolutionValidating;

        /// <summary>
        /// Send time passed on to DisplayGroupChart. It is set through PreferredSendTime and is not
        /// undoable.
        /// </summary>
        private long _preferredSendTime;

        /// <summary>
        /// Marks the beginning of changing Max Resolution so the status for saved can be updated.
        /// </summary>
        protected internal virtual void OnBeforeMaxResolutionChanged()
        {
            this.RaisePropertyChanging("MaxResolution");
        }

        /// <summary>
        /// Occurs after Max Resolution changed.
        /// </summary>
        public event EventHandler MaxResolutionChanged;

        /// <summary>
        /// Raises the OnMaxResolutionChanged event.
        /// </summary>
        /// <remarks>
        /// This method is raised for updating the Max Resolution.
        /// </remarks>
        protected internal virtual void OnMaxResolutionChanged()
        {
            // Fallback of 10000 used when no enabled channel holds any acquisition.
            uint sampleTime = 10000;
            if (this.AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Any())
            {
                // The smallest sample time among the acquisitions of all enabled channels sets the
                // tightest width limit.
                sampleTime = this.AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Min(x => x.SampleTime);
            }
            // Example: MaxResolution 120000 and sample time 10000 give a limit of 1,200,000,000;
            // any wider DisplayWidth is cut down to it. The product is computed as long so it
            // can't wrap in 32 bits.
            if (this.DisplayWidth > ((long)this.MaxResolution * sampleTime))
            {
                this.DisplayWidth = (long)this.MaxResolution * sampleTime;
            }
            else
            {
                // When the width is already within the limit, the parameterless SetDisplayWidth
                // recomputes it instead.
                this.SetDisplayWidth();
            }

            if (MaxResolutionChanged != null)
            {
                MaxResolutionChanged(this, System.EventArgs.Empty);
            }
            // The typed event fires first, then the generic property notification.
            RaisePropertyChanged("MaxResolution");
        }

        private bool _UsePointZoom;

        /// <summary>
        /// Hidden from the property grid, but it follows the same validate, notify and undo pattern
        /// as MaxResolution.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [Visible(false)]
        [ReadOnly(false)]
        public bool UsePointZoom
        {
            get
            {
                return _UsePointZoom;
            }
            set
            {
                if (_UsePointZoom != value)
                {
                    // Same command flow as MaxResolution, without a range check: any bool passes
                    // unless a handler cancels.
                    var command = new MeasurementCommand(string.Format("{0}.UsePointZoom <{1}->{2}>", Title, value, _UsePointZoom), Namespace);
                    if (OnUsePointZoomValidating(value))
                    {
                        command.PreValue = _UsePointZoom;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeUsePointZoomChanged();
                            this._UsePointZoom = (bool)preVal;
                            this.OnUsePointZoomChanged();
                            return;
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeUsePointZoomChanged();
                            this._UsePointZoom = (bool)setVal;
                            this.OnUsePointZoomChanged();
                            return;
                        };

                        OnBeforeUsePointZoomChanged();
                        _UsePointZoom = value;
                        OnUsePointZoomChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the OnUsePointZoomValidating event.
        /// </summary>
        /// <remarks>
        /// This method is raised for validating the value of UsePointZoom.
        /// </remarks>
        protected internal virtual bool OnUsePointZoomValidating(bool value)
        {
            // Only subscribers can reject the value.
            var e = new ValidatingEventArgs(value);
            if (UsePointZoomValidating != null)
            {
                UsePointZoomValidating(this, e);
            }
            return !e.Cancel;
        }

        /// <summary>
        /// Occurs after UsePointZoom is validated.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> UsePointZoomValidating;


        /// <summary>
        /// Marks the beginning of changing Use Point Zoom so the status for saved can be updated.
        /// </summary>
        protected internal virtual void OnBeforeUsePointZoomChanged()
        {
            this.RaisePropertyChanging("UsePointZoom");
        }

        /// <summary>
        /// Occurs after Use Point Zoom changed.
        /// </summary>
        public event EventHandler UsePointZoomChanged;

        /// <summary>
        /// Raises the OnUsePointZoomChanged event.
        /// </summary>
        /// <remarks>
        /// This method is raised for updating the Use Point Zoom.
        /// </remarks>
        protected internal virtual void OnUsePointZoomChanged()
        {
            if (UsePointZoomChanged != null)
            {
                UsePointZoomChanged(this, System.EventArgs.Empty);
            }
            RaisePropertyChanged("UsePointZoom");
        }

        /// <summary>
        /// Backing field for UseDefaultOrbit. The constructor sets it to true through the property.
        /// </summary>
        private bool _UseDefaultOrbit;

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [Visible(false)]
        [ReadOnly(false)]
        public bool UseDefaultOrbit
        {
            get
            {
                return _UseDefaultOrbit;
            }
            set
            {
                if (_UseDefaultOrbit != value)
                {
                    // Same validate, notify and record sequence as the other two settings.
                    var command = new MeasurementCommand(string.Format("{0}.UseDefaultOrbit <{1}->{2}>", Title, value, _UseDefaultOrbit), Namespace);
                    if (OnUseDefaultOrbitValidating(value))
                    {
                        command.PreValue = _UseDefaultOrbit;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            this.OnBeforeUseDefaultOrbitChanged();
                            this._UseDefaultOrbit = (bool)preVal;
                            this.OnUseDefaultOrbitChanged();
                            return;
                        };
                        command.RedoAction = (setVal) =>
                        {
                            this.OnBeforeUseDefaultOrbitChanged();
                            this._UseDefaultOrbit = (bool)setVal;
                            this.OnUseDefaultOrbitChanged();
                            return;
                        };

                        OnBeforeUseDefaultOrbitChanged();
                        _UseDefaultOrbit = value;
                        OnUseDefaultOrbitChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the OnUseDefaultOrbitValidating event.
        /// </summary>
        /// <remarks>
        /// This method is raised for validating the value of UseDefaultOrbit.
        /// </remarks>
        protected internal virtual bool OnUseDefaultOrbitValidating(bool value)
        {
            // Like UsePointZoom, there is no built-in restriction; only a handler's Cancel rejects
            // the value.
            var e = new ValidatingEventArgs(value);
            if (UseDefaultOrbitValidating != null)
            {
                UseDefaultOrbitValidating(this, e);
            }
            return !e.Cancel;
        }

        /// <summary>
        /// Occurs after UseDefaultOrbit is validated.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> UseDefaultOrbitValidating;


        /// <summary>
        /// Marks the beginning of changing Use Default Orbit so the status for saved can be updated.
        /// </summary>
        protected internal virtual void OnBeforeUseDefaultOrbitChanged()
        {
            this.RaisePropertyChanging("UseDefaultOrbit");
        }

        /// <summary>
        /// Occurs after Use Default Orbit changed.
        /// </summary>
        public event EventHandler UseDefaultOrbitChanged;

        /// <summary>
        /// Raises the OnUseDefaultOrbitChanged event.
        /// </summary>
        /// <remarks>
        /// This method is raised for updating the Use Default Orbit.
        /// </remarks>
        protected internal virtual void OnUseDefaultOrbitChanged()
        {
            if (UseDefaultOrbitChanged != null)
            {
                UseDefaultOrbitChanged(this, System.EventArgs.Empty);
            }
            RaisePropertyChanged("UseDefaultOrbit");
        }

        protected override bool CanContainsImageMarker => false;

        /// <summary>
        /// Changes reach DisplayGroupChart only when the value actually differs.
        /// </summary>
        internal long PreferredSendTime
        {
            get
            {
                return _preferredSendTime;
            }

            set
            {
                if (_preferredSendTime != value)
                {
                    _preferredSendTime = value;
                    PreferredSendTimeChanged();
                }
            }
        }

        /// <summary>
        /// Does nothing while no DisplayGroupChart exists. OnDisplayGroupChartChanged pushes the
        /// value once one is assigned.
        /// </summary>
        internal void PreferredSendTimeChanged()
        {
            if (DisplayGroupChart != null)
            {
                DisplayGroupChart.Preferred_send_time = PreferredSendTime;
            }
        }

        public override bool CanContainsChartLayer => false;

        /// <summary>
        /// Walks the list in steps of three. Example: 7 acquisitions give groups (0,1,2) and
        /// (3,4,5) as three-member ranges, then index 6 alone through AddMember. With 8, the last
        /// group is the pair (6,7).
        /// </summary>
        protected override void _AddAcquisitionsToMultipleAxis(List<Acquisition> acquisitions)
        {
            for (int i = 0; i < acquisitions.Count; i += this.ChannelDimensions)
            {
                if (i + 2 < acquisitions.Count)
                {
                    AddMemberRange(acquisitions[i], acquisitions[i + 1], acquisitions[i + 2]);
                }
                else if (i + 1 < acquisitions.Count)
                {
                    AddMemberRange(acquisitions[i], acquisitions[i + 1]);
                }
                else
                {
                    AddMember(acquisitions[i]);
                }
            }
        }

        /// <summary>
        /// Stores the time as the preferred send time, which forwards it to DisplayGroupChart, and
        /// always reports false.
        /// </summary>
        internal override bool RefreshHistoricRefreshTimes(long time)
        {
            this.PreferredSendTime = time;
            return false;
        }

        /// <summary>
        /// Starts from the current DisplayWidth. A display group may adjust it through
        /// SetXYDisplayWidth with MaxResolution as the limit. With a null group the width comes
        /// back unchanged.
        /// </summary>
        protected override long SetDisplayWidth(DisplayGroup displayGroup)
        {
            long sampleTime = DisplayWidth;

            if (displayGroup != null)
            {
                sampleTime = displayGroup.SetXYDisplayWidth(sampleTime, this.MaxResolution);
            }
            return sampleTime;
        }

        protected internal override void OnDisplayWidthChanged()
        {
            base.OnDisplayWidthChanged();
        }
        /// <summary>
        /// Frames go to the channel as XY data, together with the display group's
        /// samples-per-display count.
        /// </summary>
        protected override void AddDataToChannel(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, Channel channel)
        {
            channel.AddXYData(new AddDataXYEventArgs(frame, direction, clearDisplay, displayStartTime, displayEndTime, this.DisplayGroupChart.SamplesPerDisplay));
        }

        /// <summary>
        /// Same forwarding as AddDataToChannel, but for a channel layer.
        /// </summary>
        protected override void AddDataToChannelLayer(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, ChannelLayer channelLayer)
        {
            channelLayer.AddXYData(new AddDataXYEventArgs(frame, direction, clearDisplay, displayStartTime, displayEndTime, this.DisplayGroupChart.SamplesPerDisplay));
        }

        /// <summary>
        /// After the base checks, each axis group is validated in XYZ display mode.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            foreach (var ag in SubMember.OfType<AxisGroup>())
            {
                ag.Validate(ScopeDisplayModes.XYZ);
            }
        }

        /// <summary>
        /// A channel is accepted only if it validates in XYZ display mode.
        /// </summary>
        protected internal override bool TryValidate(Channel ch)
        {
            return ch.TryValidate(ScopeDisplayModes.XYZ);
        }
        /// <summary>
        /// The base validation runs first, and its rejection stops the method here.
        /// </summary>
        protected internal override bool OnDisplayWidthValidating(long value)
        {
            if (!base.OnDisplayWidthValidating(value))
            {
                return false;
            }

            // Both bounds default to 10000 when no enabled channel has acquisitions.
            uint minSampleTime = 10000;
            uint maxSampleTime = 10000;
            if (this.AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Any())
            {
                minSampleTime = this.AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Min(x => x.SampleTime);
                maxSampleTime = this.AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Max(x => x.SampleTime);
            }

            // Example: sample times 1000 and 5000 with MaxResolution 120000. The minimum width is
            // 10000, so a request of 8000 sets DisplayWidth to 10000. The maximum is 120,000,000,
            // so larger requests raise a warning and are set to that maximum. In both cases the
            // method returns false, because the correction is written directly.
            if (value < (maxSampleTime * 2))
            {
                DisplayWidth = maxSampleTime * 2;
                return false;
            }
            else if (value > (long)((long)MaxResolution * minSampleTime))
            {
                RaiseMessage(String.Format(Resource.XYZChart_OnDisplayWidthValidating_New_DisplayWidth_is_bigger_than_maximal_resolution_of__0__and_is_changed_to___1_, Name, TimeNDateConversions.TimeToDHMSF(new TimeSpan((long)MaxResolution * minSampleTime))), MessageEventArgs.MessageType.Warning);
                DisplayWidth = ((long)MaxResolution * minSampleTime);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Mouse interaction is switched off while live.
        /// </summary>
        protected internal override void OnLiveChanged()
        {
            base.OnLiveChanged();
            if (Live)
            {
                this.ActiveMouseMode = MouseModes.NONE;
            }
            else
            {
                // A missing ZoomStyle counts as YZoom enabled, which gives two-axis panning. Only
                // an explicit false limits panning to X.
                if (ZoomStyle?.YZoom ?? true)
                {
                    this.ActiveMouseMode = MouseModes.PANNING_XY;
                }
                else
                {
                    this.ActiveMouseMode = MouseModes.PANNING_X;
                }
            }
        }

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
        }
        /// <summary>
        /// Prepares each added member by type before the base handling runs.
        /// </summary>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            if (Added is ChannelStyle addedChannelStyle)
            {
                // Guarantees that a channel style has at least one SeriesStyle before the cap
                // style is added.
                if (!addedChannelStyle.Any<SeriesStyle>())
                {
                    addedChannelStyle.AddMember(new SeriesStyle());
                }
                AddCapStyle(addedChannelStyle);
            }
            else if (Added is AxisGroup ag)
            {
                // Each missing X, Y or Z value axis is added. Axes that already exist are kept, so
                // repeated adds don't create duplicates.
                ag.DefaultGridDivisions = 4;
                if (!ag.SubMember.OfType<Axis>().Any(x => x.Orientation == AxisOrientation.X))
                {
                    ag.AddMember(new ValueAxis { Orientation = AxisOrientation.X });
                }
                if (!ag.SubMember.OfType<Axis>().Any(x => x.Orientation == AxisOrientation.Y))
                {
                    ag.AddMember(new ValueAxis { Orientation = AxisOrientation.Y });
                }
                if (!ag.SubMember.OfType<Axis>().Any(x => x.Orientation == AxisOrientation.Z))
                {
                    ag.AddMember(new ValueAxis { Orientation = AxisOrientation.Z });
                }
            }
            else if (Added is Channel ch)
            {
                // Limits a channel to three interpreters, one per dimension.
                ch.MaxInterpreterCount = ChannelDimensions;
            }
            else if (Added is AxisStyle style)
            {
                style.ShowXYZStyleOnly = true;
            }
            // The base handler runs after the type-specific setup.
            base.OnSubMemberAdded(Added);
            if (Added is AxisGroup axisGroup)
            {
                // Set after the base call, so this is the value left once base handling has
                // finished.
                axisGroup.CanShowTitle = false;
            }
        }

        protected override void AddChartMenuStyle(ChartStyle style)
        {
            style.AddMember(new ChartMenuXYZStyle());
        }

        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);
        }

        /// <summary>
        /// Copies the interpreters into a list for indexed access. The method yields one Channel
        /// per group of three and fills the missing Y or Z with null. Example: 5 interpreters give
        /// (0,1,2) and (3,4,null). Channels are created lazily as the result is enumerated.
        /// </summary>
        protected override IEnumerable<Channel> CreateChannels(IEnumerable<AcquisitionInterpreter> Interpreter)
        {
            List<AcquisitionInterpreter> acq = new List<AcquisitionInterpreter>(Interpreter);

            for(int i = 0; i < acq.Count;i+=ChannelDimensions)
            {
                if (i + 2 < acq.Count)
                {
                    yield return new Channel(acq[i], acq[i + 1], acq[i + 2]);
                }

                else if (i + 1 < acq.Count)
                {
                    yield return new Channel(acq[i], acq[i + 1], null);
                }
                else
                {
                    yield return new Channel(acq[i], null, null);
                }
            }
        }

        protected override void Bind(Channel channel, bool ShouldSetDisplayWidth = true)
        {
            // A channel is bound only if it has client channels for X, Y and Z. Otherwise it stays
            // unbound and its display width is not set.
            if (channel.HasClientChannel(DataUsage.X, DataUsage.Y, DataUsage.Z))
            {
                base.Bind(channel, ShouldSetDisplayWidth);
            }
        }

        /// <summary>
        /// Copies the backing fields directly, so no validation, events or undo commands take
        /// place. A source that is not an XYZChart only gets the base copy.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            XYZChart Org = org as XYZChart;
            if (Org != null)
            {
                _maxResolution = Org._maxResolution;
                _UsePointZoom = Org._UsePointZoom;
                _UseDefaultOrbit = Org._UseDefaultOrbit;
            }
        }

        protected override void CreateIcon()
        {
            Icon = Resource.ChartXYZ;
        }

        /// <summary>
        /// A newly assigned DisplayGroupChart receives the stored preferred send time, which covers
        /// values set while none existed.
        /// </summary>
        internal override void OnDisplayGroupChartChanged()
        {
            base.OnDisplayGroupChartChanged();

            if (DisplayGroupChart != null)
            {
                DisplayGroupChart.Preferred_send_time = this.PreferredSendTime;
            }
        }

        /// <summary>
        /// Adds horizontal-zero, bottom and top fill modes to those of the base chart.
        /// </summary>
        protected internal override IEnumerable<GraphFillMode> GetSupportedFillModes()
        {
            return new List<GraphFillMode>(base.GetSupportedFillModes()) { GraphFillMode.FromHorizontalZero, GraphFillMode.FromBottom, GraphFillMode.FromTop };
        }
    }
}
