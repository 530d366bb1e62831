/*
 * Configures a chart that plots channels against each other, not against time: each channel takes
 * two acquisitions, one for X and one for Y. Acquisitions and interpreters are grouped in
 * consecutive pairs, and a lone last item is still used. MaxResolution is changed through an
 * undoable command; each change caps or recomputes DisplayWidth from the smallest sample time of
 * the enabled acquisitions. OnDisplayWidthValidating enforces the same upper cap and a lower
 * bound, and replaces a value outside them. Added members are brought into XY form: axes, styles
 * and series types are fixed, and validating handlers are attached that OnSubMemberRemoved
 * detaches again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing.Design;
using System.Drawing;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.ScopeClient;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public class XYChart : ConnectableChart
    {

        public XYChart()
            : base()
        {
            // The mouse mode is set only when the scope state is past CONNECTED, compared by the
            // enum's integer order; otherwise the field keeps the value the base constructor left.
            if ((int)this.ScopeState > (int)ScopeServerState.CONNECTED)
            {
                _activeMouseMode = MouseModes.PANNING_XY;
            }
            // Goes through the property, so this default is validated, runs OnMaxResolutionChanged
            // (which adjusts DisplayWidth) and appends an undo command, because the field starts
            // at 0.
            MaxResolution = 120000u;
            this.Name = TwinCAT.Measurement.Scope.API.Properties.Resource.XYChart_XYChart_XY_Chart;
            base.IsFileBased = false;
            base.FilePath = String.Empty;
            HelpString = "ScopeView_XYChart";
        }
        /// <summary>
        /// Adds nothing beyond the base copy constructor.
        /// </summary>
        public XYChart(XYChart Chart)
            : base(Chart)
        {

        }
        protected override scopeDisplayModes _DisplayMode
        {
            get { return scopeDisplayModes.XY; }
        }

        public override int ChannelDimensions
        {
            // Each channel carries two values per sample, X and Y, which is why acquisitions and
            // interpreters are grouped in pairs below.
            get { return 2; }
        }

        protected override ButtonsEnabled MasterButtons
        {
            get { return ButtonsEnabled.AllXYMaster; }
        }

        protected override ButtonsEnabled Buttons
        {
            get { return ButtonsEnabled.AllXY; }
        }

        protected override string ChannelHelpString
        {
            get { return "ScopeView_XYChannel"; }
        }
        protected override string AxisHelpString
        {
            get { return "ScopeView_XYAxis"; }
        }
        [Browsable(false)]
        public override ChartType ChartType
        {
            get { return ChartType.XY; }
        }
        /// <summary>
        /// Starts at 0, so the first assignment through MaxResolution always counts as a change.
        /// </summary>
        private uint _maxResolution = 0;
        /// <summary>
        /// Maximum count of dataponts in axis-aligned bounding boxes in XY-Charts.
        /// If there are more datapoints than this value, every second datapoint will be deleted until 
        /// the maximum is reached. Then the removing-rate is doubled (Every fourth datapoint is left etc.) until 
        /// the maximum is reached again ... until a maximum removing-rate is reached.
        /// This value must include an uneven number of deketed datapoints between two remaining datapoints
        /// because points always have X and Y-values. (If not, one point would be in upper and other in lower bin, therefore
        /// the rendering would look strange)
        /// </summary>
        [ResourceCategory("Common")]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("XYChart.MaxDataPoints"), ResourceDescription("XYChart.MaxDataPoints")]
        [Browsable(true), ReadOnly(false)]
        public uint MaxResolution
        {
            get
            {
                return _maxResolution;
            }
            set
            {
                if (_maxResolution != value)
                {
                    // The command text lists the new value before the old one, for example
                    // "Chart.MaxResolution <120000->0>". If validation fails, the command is
                    // dropped unused.
                    MeasurementCommand cmd = new MeasurementCommand(
                    String.Format("{0}.MaxResolution <{1}->{2}>", this.Title, value, _maxResolution), base.Namespace);

                    if (OnMaxResolutionValidating(value))
                    {
                        cmd.PreValue = _maxResolution;
                        cmd.SetValue = value;

                        // Undo and redo repeat the same before and after notifications as a direct
                        // set, so the DisplayWidth clamp in OnMaxResolutionChanged is applied
                        // again on each step.
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeMaxResolutionChanged();
                            _maxResolution = (uint)preVal;
                            OnMaxResolutionChanged();
                        };

                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeMaxResolutionChanged();
                            _maxResolution = (uint)setVal;
                            this.OnMaxResolutionChanged();
                        };

                        // Order: a changing notification, then the assignment, then
                        // OnMaxResolutionChanged reads the new value to clamp DisplayWidth, and
                        // only then is the command recorded.
                        OnBeforeMaxResolutionChanged();
                        _maxResolution = value;
                        OnMaxResolutionChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnMaxResolutionValidating(uint value)
        {
            // Values 0 and 1 are refused before any subscriber sees them. A value of 2 or more is
            // accepted unless a MaxResolutionValidating handler sets Cancel.
            if (value < 2) return false;
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            if (MaxResolutionValidating != null)
                MaxResolutionValidating(this, args);
            return !args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> MaxResolutionValidating;

        protected internal virtual void OnBeforeMaxResolutionChanged()
        {
            RaisePropertyChanging("MaxResolution");
        }
        public event EventHandler MaxResolutionChanged;
        protected internal virtual void OnMaxResolutionChanged()
        {
            // Fallback used when no enabled channel has any acquisition.
            uint maxSampleTime = 10000u;
            if (AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Any())
            {
                // Takes the smallest sample time among acquisitions of enabled channels, which
                // gives the tightest upper limit.
                maxSampleTime = AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Select(x => x.SampleTime).Min();
            }

            // Example: MaxResolution 120000 and smallest sample time 10000 give a cap of
            // 1,200,000,000 (120 s if read as TimeSpan ticks, as in the warning below). A wider
            // DisplayWidth is cut to that cap; otherwise the width is recomputed.
            if (DisplayWidth > (long)MaxResolution * maxSampleTime)
            {
                DisplayWidth = (long)MaxResolution * maxSampleTime;
            }
            else
            {
                SetDisplayWidth();
            }
            if (MaxResolutionChanged != null) MaxResolutionChanged(this, EventArgs.Empty);
            RaisePropertyChanged("MaxResolution", true);
        }

        long _preferredSendTime;
        /// <summary>
        /// Set from RefreshHistoricRefreshTimes and forwarded to the display group chart only when
        /// it changes; OnDisplayGroupChartChanged applies it again when that chart is replaced.
        /// </summary>
        internal long PreferredSendTime
        {
            get { return _preferredSendTime; }
            set
            {
                if (_preferredSendTime != value)
                {
                    _preferredSendTime = value;
                    PreferredSendTimeChanged();
                }
            }
        }

        internal void PreferredSendTimeChanged()
        {
            // With no display group chart, the value is only stored until
            // OnDisplayGroupChartChanged applies it.
            if (DisplayGroupChart != null)
            {
                DisplayGroupChart.Preferred_send_time = PreferredSendTime;
            }
        }

        /// <summary>
        /// Returns false if any X or Y zoom or pan button flag is set, and true only when all four
        /// are clear.
        /// </summary>
        private bool ValidateButtonsEnabled(ButtonsEnabled buttons)
        {
            if ((buttons & ButtonsEnabled.ZoomYButton) == ButtonsEnabled.ZoomYButton
                || (buttons & ButtonsEnabled.ZoomXButton) == ButtonsEnabled.ZoomXButton
                || (buttons & ButtonsEnabled.PanYButton) == ButtonsEnabled.PanYButton
                || (buttons & ButtonsEnabled.PanXButton) == ButtonsEnabled.PanXButton)
            {
                return false;
            }
            return true;
        }

        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();
            // Panning is offered only after the scope is past CONNECTED; otherwise interaction is
            // switched off.
            if ((int)this.ScopeState > (int)ScopeServerState.CONNECTED)
            {
                this.ActiveMouseMode = MouseModes.PANNING_XY;
            }
            else
            {
                this.ActiveMouseMode = MouseModes.NONE;
            }
        }


        protected override void CreateIcon()
        {
            this.Icon = TwinCAT.Measurement.Scope.API.Properties.Resource.ChartXY;
        }

        protected override void _AddAcquisitionsToMultipleAxis(List<Acquisition> acquisitions)
        {
            // Example with five acquisitions: (0,1) and (2,3) are added as pairs, and index 4 is
            // added alone.
            for (int ii = 0; ii < acquisitions.Count; ii += 2)
            {
                if (ii + 1 < acquisitions.Count)
                {
                    AddMemberRange(acquisitions[ii], acquisitions[ii + 1]);
                }
                else
                {
                    AddMember(acquisitions[ii]);
                }
            }
        }

        protected override long SetDisplayWidth(DisplayGroup displayGroup)
        {
            long dw = DisplayWidth;
            if (displayGroup != null)
            {
                // The display group adjusts the width against MaxResolution. With a null group,
                // the current DisplayWidth is returned unchanged.
                dw = displayGroup.SetXYDisplayWidth(dw, MaxResolution);
            }
            return dw;
        }

        internal override bool RefreshHistoricRefreshTimes(long time)
        {
            PreferredSendTime = time;
            // Only stores the time, which is passed on to the display group chart; the result is
            // false in every case.
            return false;
        }

        protected internal override void OnDisplayWidthChanged()
        {
            base.OnDisplayWidthChanged();
        }

        protected override void AddDataToChannel(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, Channel channel)
        {
            channel.AddXYData(new AddDataXYEventArgs(frame, direction, clearDisplay, displayStartTime, displayEndTime, DisplayGroupChart.SamplesPerDisplay));
        }

        protected override void AddDataToChannelLayer(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, ChannelLayer channelLayer)
        {
            var sampPerDisp = DisplayGroupChart.SamplesPerDisplay;
            // Finds the chart layer whose Guid matches the channel layer's related layer, then
            // that layer's first RepeatDataCollector; the result is null if either is missing.
            var collector = base.FirstOrDefault<ChartLayer>(x => x.Guid == channelLayer.RelatedChartLayer)?.FirstOrDefault<RepeatDataCollector>();
            if (Live && collector != null)
            {
                // The sample count is scaled down only in live mode, while the collector's anchor
                // is ahead of the chart's anchor and the full graph is not shown.
                if (collector.AnchorTimestamp > AnchorTimestamp && !collector.ShowFullGraph)
                {
                    long timeToProcess = collector.AnchorTimestamp - AnchorTimestamp;
                    // Example: DisplayWidth 1000, collector anchor 250 ahead, gives a factor of
                    // 0.75, so 401 samples per display become ceil(300.75) = 301.
                    double factor = (double)(DisplayWidth - timeToProcess) / DisplayWidth;
                    sampPerDisp = (long)Math.Ceiling((sampPerDisp * factor));
                }
            }
            channelLayer.AddXYData(new AddDataXYEventArgs(frame, direction, clearDisplay, displayStartTime, displayEndTime, sampPerDisp));
        }

        public override void Validate()
        {
            base.Validate();
            foreach (var item in SubMember.OfType<AxisGroup>())
            {
                item.Validate(ScopeDisplayModes.XY);
            }
        }

        protected internal override bool TryValidate(Channel ch)
        {
            return ch.TryValidate(ScopeDisplayModes.XY);
        }
        protected internal override bool OnDisplayWidthValidating(long value)
        {
            if (base.OnDisplayWidthValidating(value) == false) return false;
            // When no enabled acquisition exists, these defaults leave the lower bound at 0 and
            // the upper bound at MaxResolution times 2,000,000,000.
            long maxSampleTime = 2000000000L;
            long minSampleTime = 0;
            if (AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Any())
            {
                // maxSampleTime receives the smallest sample time and minSampleTime the largest;
                // the upper bound uses the first and the lower bound uses twice the second.
                maxSampleTime = AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Select(x => x.SampleTime).Min();
                minSampleTime = AxisGroups.SelectMany(x => x.Channels.Where(y => y.Enabled)).SelectMany(x => x.ContainedAcquisitions).Select(x => x.SampleTime).Max();
            }

            // Example: sample times 10000 and 50000 with MaxResolution 120000 give bounds of
            // 100000 and 1,200,000,000. A request of 80000 makes DisplayWidth 100000 and returns
            // false.
            if (value < (long)(minSampleTime * 2))
            {
                DisplayWidth = (long)(minSampleTime * 2);
                return false;
            }
            else if (value > MaxResolution * maxSampleTime)
            {
                // The warning is raised only once the project state is past CONNECTED; earlier the
                // width is clamped without a message.
                if (this.ProjectState > (int)ScopeServerState.CONNECTED)
                {
                    RaiseMessage(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.XYChart_OnDisplayWidthValidating_New_DisplayWidth_is_bigger_than_maximal_resolution_of__0__and_is_changed_to___1_, this.Name, TimeNDateConversions.TimeToDHMSF(new TimeSpan((long)MaxResolution * (long)maxSampleTime))), MessageEventArgs.MessageType.Warning);
                }
                // A uint times a long gives a long here, so the product is not limited to 32 bits.
                this.DisplayWidth = MaxResolution * maxSampleTime;
                return false;
            }
            return true;
        }

        /// <summary>
        /// In live mode, mouse interaction is off. Otherwise it pans in both directions, unless a
        /// zoom style exists with YZoom off; then it pans only in X. A missing zoom style counts as
        /// YZoom on.
        /// </summary>
        protected internal override void OnLiveChanged()
        {
            base.OnLiveChanged();
            if (Live)
            {
                ActiveMouseMode = MouseModes.NONE;
                return;
            }
            if (ZoomStyle?.YZoom ?? true)
            {
                ActiveMouseMode = MouseModes.PANNING_XY;
            }
            else
            {
                ActiveMouseMode = MouseModes.PANNING_X;
            }
        }


        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
        }

        /// <summary>
        /// Adjusts each added member for XY use before the base handling runs at the end.
        /// </summary>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            if (Added is RoundShape)
            {
                RoundShape rs = Added as RoundShape;

                if (rs.Center == null)
                {
                    // A missing center is replaced by a two-element array, one coordinate for X
                    // and one for Y.
                    rs.Center = new double[2];
                }
            }
            else if (Added is ChartStyle)
            {
                // Adds a ChartZoomStyle only if the chart style has none, so repeated adds do not
                // create duplicates.
                if (!((ChartStyle)Added).SubMember.Any(x => x is ChartZoomStyle))
                {
                    ((ChartStyle)Added).AddMember(new ChartZoomStyle());
                }
            }
            else if (Added is ChannelStyle)
            {
                var chStyle = Added as ChannelStyle;
                // Makes sure the channel style has a SeriesStyle before caps are added to it.
                if (!chStyle.Any<SeriesStyle>())
                {
                    chStyle.AddMember(new SeriesStyle());
                }
                AddCapStyle(chStyle);
            }
            else if (Added is AxisGroup)
            {
                var aGroup = Added as AxisGroup;

                // Each group ends up with one X and one Y value axis and an aspect ratio style;
                // only the missing ones are created.
                if (!aGroup.SubMember.OfType<Axis>().Any(x => x.Orientation == AxisOrientation.X))
                {
                    aGroup.AddMember(new ValueAxis() { Orientation = AxisOrientation.X });
                }
                if (!aGroup.SubMember.OfType<Axis>().Any(x => x.Orientation == AxisOrientation.Y))
                {
                    aGroup.AddMember(new ValueAxis() { Orientation = AxisOrientation.Y });
                }
                if (!aGroup.SubMember.Any(x => x is AspectRatioScalingStyle))
                {
                    aGroup.AddMember(new AspectRatioScalingStyle());
                }
            }
            else if (Added is Channel)
            {
                Channel ch = Added as Channel;
                // Limits a channel to two interpreters, matching its X and Y values.
                ch.MaxInterpreterCount = 2;
            }
            else if (Added is SeriesStyle)
            {
                SeriesStyle style = Added as SeriesStyle;
                // Styles that already hold the horizontal-zero fill or the ExtendedLine type are
                // changed to None and Line. The handlers attached here then cancel any later
                // attempt to set them again.
                if (style.FillMode == GraphFillMode.FromHorizontalZero)
                {
                    style.FillMode = GraphFillMode.None;
                }
                style.FillModeValidating += new EventHandler<ValidatingEventArgs>(SStyle_FillModeValidating);
                if (style.SeriesType == SeriesTypes.ExtendedLine)
                {
                    style.SeriesType = SeriesTypes.Line;
                }
                style.SeriesTypeValidating += new EventHandler<ValidatingEventArgs>(SeriesStyle_SeriesTypeValidating);
            }
            else if (Added is Marker && !(Added is TimeMarker))
            {
                // Time markers are excluded. Other markers get a Position updater only if they
                // have none yet.
                Marker marker = Added as Marker;
                if (!marker.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "Position"))
                {
                    marker.AddMember(new PropertyUpdater("Position", TwinCAT.Measurement.Scope.API.Properties.Resource.Marker_Position_DisplayName, "Position"));
                }
            }

            base.OnSubMemberAdded(Added);
        }

        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);
            if (Removed is SeriesStyle)
            {
                SeriesStyle style = Removed as SeriesStyle;
                // A new delegate built from the same method and target compares equal, so this
                // removes the handler attached on add.
                style.SeriesTypeValidating -= new EventHandler<ValidatingEventArgs>(SeriesStyle_SeriesTypeValidating);
                style.FillModeValidating -= new EventHandler<ValidatingEventArgs>(SStyle_FillModeValidating);
            }
        }


        void SeriesStyle_SeriesTypeValidating(object sender, ValidatingEventArgs e)
        {
            // Values that are not SeriesTypes are let through untouched; only ExtendedLine is
            // refused.
            if (e.Value is SeriesTypes)
            {
                SeriesTypes type = (SeriesTypes)e.Value;
                if (type == SeriesTypes.ExtendedLine)
                {
                    e.Cancel = true;
                }
            }
        }

        void SStyle_FillModeValidating(object sender, ValidatingEventArgs e)
        {
            // Cancels exactly when the requested fill mode is FromHorizontalZero.
            e.Cancel = (GraphFillMode)e.Value == GraphFillMode.FromHorizontalZero;
        }

        protected override IEnumerable<Channel> CreateChannels(IEnumerable<AcquisitionInterpreter> Interpreter)
        {
            List<AcquisitionInterpreter> acq = new List<AcquisitionInterpreter>(Interpreter);
            // Example with three interpreters: channels (0,1) and (2,null) are produced, so a
            // missing partner leaves the Y value null.
            for (int ii = 0; ii < acq.Count; ii += 2)
            {
                if (ii + 1 < acq.Count())
                {
                    yield return new Channel(acq[ii], acq[ii + 1]);
                }
                else
                {
                    yield return new Channel(acq[ii], null);
                }

            }
        }

        protected override void Bind(Channel channel, bool ShouldSetDisplayWidth = true)
        {
            // The base binding runs only when HasClientChannel is true for the X and Y usages;
            // otherwise the call does nothing.
            if (channel.HasClientChannel(DataUsage.X, DataUsage.Y))
            {
                base.Bind(channel, ShouldSetDisplayWidth);
            }

        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            XYChart xychart = org as XYChart;
            if (xychart != null)
            {
                // Copies the field directly, bypassing the setter: no validation, no undo command
                // and no DisplayWidth clamp.
                _maxResolution = xychart._maxResolution;
            }
        }

        internal override void OnDisplayGroupChartChanged()
        {
            base.OnDisplayGroupChartChanged();
            if (DisplayGroupChart != null)
            {
                DisplayGroupChart.Preferred_send_time = PreferredSendTime;
            }
        }

        protected internal override IEnumerable<GraphFillMode> GetSupportedFillModes()
        {
            //From Center and FromSource are added compared to ChartBase
            return new List<GraphFillMode>(base.GetSupportedFillModes()) { GraphFillMode.FromCenter, GraphFillMode.FromSource };
        }

        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            // Sequence elements always get the Delete interaction; all other elements use the base
            // decision.
            if (Element is Sequence) return InteractionType.Delete;
            return base._PrepaireInteraction(Element, KeyState);
        }

        /// <summary>
        /// The base handler is not called and Cancel is never set here, so no scaling mode change
        /// is refused at this point.
        /// </summary>
        protected override void NeoAxis_ScalingModeValidating(object sender, ValidatingEventArgs e)
        {
            //NeoAxis Scalingmode is fixed to iAxis::FixedRange because NeoCharts doesn't support other modes.
        }

        private protected override void InitDefault()
        {
            // User settings are copied in first; base.InitDefault runs afterwards in both cases.
            if (ScopeProjectBase.UseUserSettings)
            {
                _SetCopy(ScopeUserSettings.Instance.XYChart);
            }
            base.InitDefault();
        }
    }
}
