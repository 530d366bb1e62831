/*
 * Shows array acquisitions as a bar or line chart indexed by array element, where one switchable
 * orientation decides which screen direction the index axis and value axis use. Changing the
 * orientation goes through the undo/redo manager. Before-change and after-change hooks stop the
 * live display, re-orient every axis pair, flip the non-time markers and restart the display. As
 * child members are added, the chart fills in missing axes and styles, forces its rules on
 * markers, value axes and series, and attaches handlers that the removal path detaches again.
 * Under the GDI library, a logarithmic index axis cannot show bars, so bar series there are turned
 * into lines with a warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using CursorAlignment = TwinCAT.Measurement.ControlBaseModels.CursorAlignment;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;
using QuestionManager = TwinCAT.Measurement.ProjectBase.QuestionManager;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Array bar chart built on SingleValuesChart. Most of its behaviour comes from overriding the
    /// base hooks for adding members, validation and interaction.
    /// </summary>
    public class ArrayBarChart : SingleValuesChart
    {

        /// <summary>
        /// Backing field for BarOrientation. Undo/redo actions and _SetCopy write it directly, so
        /// those writes skip validation and do not create a new command.
        /// </summary>
        private CursorAlignment _BarOrientation;

        /// <summary>
        /// Sets defaults for a new chart. BarOrientation is assigned through its setter, so if the
        /// field already equals Horizontal nothing happens; otherwise the validation event, the
        /// change hooks and an undo command all run.
        /// </summary>
        public ArrayBarChart()
        {
            Name = TwinCAT.Measurement.Scope.API.Properties.Resource.ArrayBarChart_ArrayBarChart_Array_Bar_Chart;
            IsFileBased = false;
            FilePath = string.Empty;
            HelpString = "ScopeView_ArrayBarChart";
            BarOrientation = CursorAlignment.Horizontal;
        }

        /// <summary>
        /// Copy constructor that only hands the source to the SingleValuesChart copy constructor;
        /// no field of this class is set here.
        /// </summary>
        public ArrayBarChart(ArrayBarChart Chart)
            : base((SingleValuesChart)Chart)
        {
        }

        #region [internal settings]

        /// <summary>
        /// Reports array display mode to the scope client, which marks this chart as showing whole
        /// arrays rather than single values over time.
        /// </summary>
        protected override scopeDisplayModes _DisplayMode
        {
            get
            {
                return scopeDisplayModes.ARRAY;
            }
        }

        protected override string ChannelHelpString
        {
            get
            {
                return "ScopeView_ArrayBarChannel";
            }
        }

        protected override string AxisHelpString
        {
            get
            {
                return "ScopeView_ArrayBarAxis";
            }
        }

        /// <summary>
        /// Toolbar button set used when this chart is the master chart.
        /// </summary>
        protected override ButtonsEnabled MasterButtons
        {
            get
            {
                return ButtonsEnabled.AllArrayMaster;
            }
        }

        /// <summary>
        /// Toolbar button set used when this chart is not the master.
        /// </summary>
        protected override ButtonsEnabled Buttons
        {
            get
            {
                return ButtonsEnabled.AllArray;
            }
        }

        #endregion [internal settings]

        #region [Properties]

        /// <summary>
        /// Fixed chart type, hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public override ChartType ChartType
        {
            get
            {
                return ChartType.ArrayBar;
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the property grid read every property again after a change,
        /// because switching orientation changes axis and marker properties too.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("ArrayBarChart.BarOrientation")]
        [ResourceDescription("ArrayBarChart.BarOrientation")]
        [ResourceCategory("Settings")]
        public CursorAlignment BarOrientation
        {
            get
            {
                return _BarOrientation;
            }
            set
            {
                // Setting the current value again does nothing, so no empty undo entry is ever
                // created.
                if (_BarOrientation != value)
                {
                    // The command is built before validation and is dropped if validation cancels
                    // it.
                    var preCmd = new MeasurementCommand(string.Format("{0}.BarOrientation <{1}->{2}>", Title, value, _BarOrientation), Namespace);
                    // If any subscriber cancels, the field, the axes and the undo stack stay
                    // unchanged.
                    if (OnBarOrientationValidating(value))
                    {
                        preCmd.PreValue = _BarOrientation;
                        preCmd.SetValue = value;
                        // define undo action
                        preCmd.UndoAction = preVal =>
                        {
                            // Undo and redo run the same before/after hooks as a direct set, so
                            // axes are re-oriented and markers flipped again on every replay.
                            OnBeforeBarOrientationChanged();
                            _BarOrientation = (CursorAlignment)preVal;
                            OnBarOrientationChanged();
                        };
                        // define redo action
                        preCmd.RedoAction = setVal =>
                        {
                            OnBeforeBarOrientationChanged();
                            _BarOrientation = (CursorAlignment)setVal;
                            OnBarOrientationChanged();
                        };
                        // set value
                        OnBeforeBarOrientationChanged();
                        // The field changes only between the two hooks: the display is already
                        // stopped, and axes and markers are updated right after.
                        _BarOrientation = value;
                        OnBarOrientationChanged();
                        //append command
                        UndoRedoManager.Instance.Append(preCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Raises BarOrientationValidating and returns true unless a subscriber set Cancel; with no
        /// subscribers it returns true.
        /// </summary>
        protected internal virtual bool OnBarOrientationValidating(CursorAlignment value)
        {
            var e = new ValidatingEventArgs(value);
            BarOrientationValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> BarOrientationValidating;

        /// <summary>
        /// First half of an orientation change. It remembers whether the display was live, stops it
        /// and raises PropertyChanging; OnBarOrientationChanged must follow to restart the display.
        /// </summary>
        protected internal virtual void OnBeforeBarOrientationChanged()
        {
            // The OR keeps a true flag set by an earlier call, so a second before-hook running
            // while the display is already stopped does not lose the need to restart.
            wasLive |= Live;
            StopDisplay();
            RaisePropertyChanging("BarOrientation");
        }

        public event EventHandler BarOrientationChanged;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Marker.Orientation false.")]
        protected internal virtual void OnBarOrientationChanged()
        {
            var marker = new List<Marker>();
            // Only groups that have both an index axis and a value axis add their markers. For
            // each such group, the markers of every axis group are collected again.
            foreach (AxisGroup axisGroup in SubMember.OfType<AxisGroup>())
            {
                var indexAxis = axisGroup.SubMember.OfType<IndexAxis>().FirstOrDefault();
                var valueAxis = axisGroup.SubMember.OfType<ValueAxis>().FirstOrDefault();
                if (indexAxis != null && valueAxis != null)
                {
                    switch (BarOrientation)
                    {
                        case CursorAlignment.Horizontal:
                            indexAxis.Orientation = AxisOrientation.X;
                            valueAxis.Orientation = AxisOrientation.Y;
                            break;
                        case CursorAlignment.Vertical:
                            indexAxis.Orientation = AxisOrientation.Y;
                            valueAxis.Orientation = AxisOrientation.X;
                            break;
                    }
                    //invert marker orientation
                    marker.AddRange(subMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>()).SelectMany(x => x.SubMember.OfType<Marker>()).Where(x => !(x is TimeMarker)));
                }
            }
            // Chart-level marker containers are added too; time markers are left out because they
            // do not follow the bar orientation.
            marker.AddRange(subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Where(x => !(x is TimeMarker)));
            // Distinct is needed because group markers are collected once per qualifying group.
            // With two such groups, each group marker would appear twice and be flipped back to
            // where it started.
            foreach (var m in marker.Distinct())
            {
                // Each marker swaps between Horizontal and Vertical so it keeps pointing along the
                // same data axis after the axes swap; other alignment values stay as they are.
                switch (m.Orientation)
                {
                    case CursorAlignment.Horizontal:
                        m.Orientation = CursorAlignment.Vertical;
                        break;
                    case CursorAlignment.Vertical:
                        m.Orientation = CursorAlignment.Horizontal;
                        break;
                }
            }
            BarOrientationChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("BarOrientation", true);
            // Restarts only a display that was live before the change and is not live now, then
            // clears the flag for the next change.
            if (!Live && wasLive)
            {
                StartDisplay();
                wasLive = false;
            }
        }

        #endregion [Properties]

        #region [Event Handling]

        /// <summary>
        /// Runs only in the Config state and only for ADS acquisitions that use the task sample
        /// time with a SampleTime below 1000000. Unless messages are suppressed, it asks a yes/no
        /// question whose default is No.
        /// </summary>
        private void UpdateAdsSampleTime(AcquisitionInterpreter interpreter)
        {
            if (ScopeState == ScopeViewState.Config)
            {
                var acq = interpreter.Acquisition as AdsAcquisition;
                if (acq != null)
                {
                    if (acq.UseTaskSampleTime && (long)acq.SampleTime < 1000000)
                    {
                        if (!this.SuppressMessages)
                        {
                            var answer = QuestionManager.QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
                                new YesNoQuestion(
                                    Resource.Message_ArrayBarChart_UpdateAdsSampleTime_Title,
                                    Resource.Message_ArrayBarChart_UpdateAdsSampleTime_Text,
                                    "ArrayBarUpdateSampleTime",
                                    StandardAnswers.No)
                                ) as StandardAnswer;
                            // If the answer is not a StandardAnswer, or is No, the acquisition
                            // stays unchanged.
                            if (answer != null)
                            {
                                if (answer.Result == StandardAnswers.Yes)
                                {
                                    // On Yes, the task sample time is switched off and the sample
                                    // time is set to exactly the threshold of 1000000.
                                    acq.UseTaskSampleTime = false;
                                    acq.SampleTime = 1000000;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always cancels, so horizontal markers that were forced onto the axis when added can
        /// never be detached.
        /// </summary>
        private void Marker_AttachToAxisValidating(object sender, ValidatingEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Marker values are refreshed here only while the chart is not live.
        /// </summary>
        private void Marker_PositionChanged(object sender, EventArgs e)
        {
            var marker = sender as Marker;
            if (marker != null)
            {
                if (marker.ClientMarker != null && !this.Live)
                {
                    DisplayGroupChart?.RefreshMarkerValues(marker.ClientMarker);
                }
            }
        }

        /// <summary>
        /// Finds the axis group whose channel contains the given member, searching recursively. If
        /// no group matches, the null group lets bars be shown.
        /// </summary>
        private bool _CanShowBarChannels(MeasurementMemberBase channelsSubMember)
        {
            var group = FirstOrDefault<AxisGroup>(x => x.Any<Channel>(y => y.Contains(channelsSubMember, true)));
            return CanShowBarChannels(group);
        }

        /// <summary>
        /// Turns every Bar series in the group's channels into a Line. The shared flag makes
        /// callers that loop over several groups raise only one warning; for example, three
        /// affected groups produce one warning.
        /// </summary>
        private void ChangeBarToLine(AxisGroup axisGroup, ref bool raisedUpdateMessage)
        {
            if (axisGroup != null)
            {
                foreach (var seriesStyle in axisGroup.GetSubMember<Channel>().GetSubMember<ChannelStyle>().GetSubMember<SeriesStyle>(x => (x.SeriesType == SeriesTypes.Bar)))
                {
                    seriesStyle.SeriesType = SeriesTypes.Line;
                    if (!raisedUpdateMessage)
                    {
                        RaiseMessage(Resource.No_Bar_With_GDI_And_Log_Autoresolved, MessageEventArgs.MessageType.Warning);
                        raisedUpdateMessage = true;
                    }
                }
            }
        }

        /// <summary>
        /// False only when the GDI library is used and the group has a logarithmic index axis; a
        /// null group gives true.
        /// </summary>
        internal bool CanShowBarChannels(AxisGroup axisGroup)
        {
            return !(GraphicLibrary == GraphicLibrary.GDI && axisGroup != null && axisGroup.ContainsLogIndexAxis());
        }

        /// <summary>
        /// Only markers along the bar orientation have their position checked against the channels'
        /// indices; other markers pass unchecked.
        /// </summary>
        private void Marker_PositionValidating(object sender, ValidatingEventArgs e)
        {
            var marker = sender as Marker;
            if (marker != null)
            {
                if (marker.Orientation == this.BarOrientation)
                {
                    IndexMarkerPosHelper.ValidateIndexMarkerPosition(GetSubMember<AxisGroup>().GetSubMember<Channel>(), marker, e);
                }
            }
        }

        /// <summary>
        /// Snapping delegate given to each non-time marker; it maps a free position to the nearest
        /// position the channels provide.
        /// </summary>
        private double GetNearestPosition(double position)
        {
            return IndexMarkerPosHelper.GetNearestPosition(position, GetSubMember<AxisGroup>().GetSubMember<Channel>());
        }

        /// <summary>
        /// Rejects a switch to Bar, with a warning, when the series' axis group cannot show bars.
        /// Other series types, and values that are not SeriesTypes, pass.
        /// </summary>
        private void SeriesStyle_SeriesTypeValidating(object sender, ValidatingEventArgs e)
        {
            SeriesStyle seriesStyle = sender as SeriesStyle;
            if (seriesStyle != null)
            {
                if (e.Value is SeriesTypes)
                {
                    SeriesTypes seriesType = (SeriesTypes)e.Value;
                    if (seriesType == SeriesTypes.Bar)
                    {
                        if (!_CanShowBarChannels(seriesStyle))
                        {
                            RaiseMessage(Resource.No_Bar_With_GDI_And_Log, MessageEventArgs.MessageType.Warning);
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only when an index axis becomes logarithmic under GDI, and then converts the bars
        /// of the group holding that axis. Switching logarithmic off changes nothing.
        /// </summary>
        private void IndexAxis_LogarithmicChanged(object sender, EventArgs e)
        {
            var indexAxis = sender as IndexAxis;
            if (indexAxis != null && indexAxis.Logarithmic && GraphicLibrary == GraphicLibrary.GDI)
            {
                bool raisedUpdateMessage = false;
                ChangeBarToLine(this.FirstOrDefault<AxisGroup>(x => x.Contains(indexAxis, false)), ref raisedUpdateMessage);
            }
        }

        /// <summary>
        /// Copies the orientation field directly, so copying raises no command, no validation and
        /// no axis or marker update.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            var arrayOrg = org as ArrayBarChart;
            if (arrayOrg != null)
            {
                _BarOrientation = arrayOrg.BarOrientation;
            }
        }

        #endregion [Event Handling]

        #region [interface]

        /// <summary>
        /// Time markers can always be bound; other markers only when they point along the bar
        /// orientation.
        /// </summary>
        protected override bool IsMarkerBindable(Marker marker)
        {
            return (marker is TimeMarker) || (marker.Orientation == BarOrientation);
        }

        protected override void CreateIcon()
        {
            Icon = TwinCAT.Measurement.Scope.API.Properties.Resource.ChartArray;
        }

        /// <summary>
        /// Sets the group's preferred send time before asking it for an array display width based
        /// on Resolution. Without a group, DisplayWidth is returned unchanged.
        /// </summary>
        protected override long SetDisplayWidth(DisplayGroup displayGroup)
        {
            long returnValue = DisplayWidth;
            if (displayGroup != null)
            {
                displayGroup.Preferred_send_time = PreferredSendTime;
                returnValue = displayGroup.SetArrayDisplayWidth(returnValue, Resolution);
            }
            return returnValue;
        }

        /// <summary>
        /// Zooming out fully on this chart is the same as rescaling.
        /// </summary>
        public override void ZoomOutMax()
        {
            Rescale();
        }

        /// <summary>
        /// Every frame goes to the channel as array data; the frame, direction and clear flag are
        /// wrapped into AddDataArrayBarEventArgs.
        /// </summary>
        protected override void AddDataToChannel(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearValues, long displayStartTime, long displayEndTime, Channel channel)
        {
            channel.AddArrayData(new AddDataArrayBarEventArgs(frame, direction, clearValues, -1));
        }

        #endregion [interface]

        /// <summary>
        /// After the base validation, every axis group is validated in ARRAY mode.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            foreach (AxisGroup group in SubMember.OfType<AxisGroup>())
            {
                group.Validate(ScopeDisplayModes.ARRAY);
            }
        }

        /// <summary>
        /// A channel is accepted only if it validates for ARRAY mode.
        /// </summary>
        protected internal override bool TryValidate(Channel ch)
        {
            return ch.TryValidate(ScopeDisplayModes.ARRAY);
        }

        /// <summary>
        /// Configures each added child by type. The checks are chained with else, so only the first
        /// matching branch runs. The base handler is always called last.
        /// </summary>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            var roundShape = Added as RoundShape;
            if (roundShape != null)
            {
                if (roundShape.Center == null)
                {
                    // Round shapes without a center get a two-element zero center.
                    roundShape.Center = new double[2];
                }
            }
            else
            {
                var chartStyle = Added as ChartStyle;
                if (chartStyle != null)
                {
                    // A chart style always gets a zoom style if it lacks one.
                    if (!chartStyle.Any<ChartZoomStyle>())
                    {
                        chartStyle.AddMember(new ChartZoomStyle());
                    }
                }
                else
                {
                    var channelStyle = Added as ChannelStyle;
                    if (channelStyle != null)
                    {
                        if (!channelStyle.Any<SeriesStyle>())
                        {
                            var seriesStyle = new SeriesStyle();
                            // A new default series starts as Bar unless its group is under GDI
                            // with a logarithmic index axis, in which case it starts as Line.
                            seriesStyle.SeriesType = _CanShowBarChannels(channelStyle) ? SeriesTypes.Bar : SeriesTypes.Line;
                            channelStyle.AddMember(seriesStyle);
                        }

                        // Channel styles also get a MinMaxStyle if none exists.
                        if (!channelStyle.Any<MinMaxStyle>())
                        {
                            channelStyle.AddMember(new MinMaxStyle());
                        }
                    }
                    else
                    {
                        var axisGroup = Added as AxisGroup;
                        if (axisGroup != null)
                        {
                            // Every axis group ends up with one index axis and one value axis,
                            // placed according to the current orientation: Horizontal gives index
                            // on X and value on Y.
                            if (!axisGroup.SubMember.Any(x => x is IndexAxis))
                            {
                                var indexAxis = new IndexAxis();
                                indexAxis.Orientation = (BarOrientation == CursorAlignment.Horizontal ? AxisOrientation.X : AxisOrientation.Y);
                                axisGroup.AddMember(indexAxis);
                            }
                            if (!axisGroup.SubMember.Any(x => x is ValueAxis))
                            {
                                var valueAxis = new ValueAxis();
                                valueAxis.Orientation = (BarOrientation == CursorAlignment.Horizontal ? AxisOrientation.Y : AxisOrientation.X);
                                axisGroup.AddMember(valueAxis);
                            }
                        }
                        else
                        {
                            var channel = Added as Channel;
                            if (channel != null)
                            {
                                // Each channel in this chart accepts at most one interpreter.
                                channel.MaxInterpreterCount = 1;
                            }
                            else
                            {
                                var interpreter = Added as AcquisitionInterpreter;
                                if (interpreter != null)
                                {
                                    // The sample-time question is skipped while reading XML, so
                                    // loading a project never prompts.
                                    if (!onReadXML)
                                    {
                                        UpdateAdsSampleTime(interpreter);
                                    }
                                    // Only interpreters that sit inside a channel of an axis group
                                    // get an IndexScaling, and only when they have none yet.
                                    if (GetSubMember<AxisGroup, Channel>().Any(x => x.Contains(Added, false)))
                                    {
                                        if (!interpreter.SubMember.Any(x => x is IndexScaling))
                                        {
                                            interpreter.AddMember(new IndexScaling());
                                        }
                                    }
                                }
                                else
                                {
                                    var marker = Added as Marker;
                                    if (marker != null && !(Added is TimeMarker))
                                    {
                                        // Horizontal markers are locked to the axis: the attach
                                        // option is hidden, set to true and guarded by a handler
                                        // that always cancels. Vertical markers keep their attach
                                        // setting.
                                        if (marker.Orientation == CursorAlignment.Horizontal)
                                        {
                                            marker.AttachToAxisBrowsable = false;
                                            marker.AttachToAxis = true;
                                            marker.AttachToAxisValidating += Marker_AttachToAxisValidating;
                                            marker.PositionChanged += Marker_PositionChanged;
                                        }
                                        // Every non-time marker gets position validation and
                                        // snapping; OnSubMemberRemoved detaches both.
                                        marker.PositionValidating += Marker_PositionValidating;
                                        marker.GetNearestPosition = GetNearestPosition;
                                        // Adds a Position updater only when the marker has none
                                        // yet, so adding a marker again does not duplicate it.
                                        if (marker.PositionPropertyUpdater == null)
                                        {
                                            marker.AddMember(new PropertyUpdater("Position", Resource.Marker_Position_DisplayName, "Position"));
                                        }
                                    }
                                    else
                                    {
                                        var valueAxis = Added as ValueAxis;
                                        if (valueAxis != null)
                                        {
                                            // Value axes are limited to zero-based scaling and
                                            // placed opposite the index axis.
                                            valueAxis.UseZerobasedScalingOnly = true;
                                            valueAxis.Orientation = BarOrientation == CursorAlignment.Horizontal ? AxisOrientation.Y : AxisOrientation.X;
                                        }
                                        else
                                        {
                                            var indexAxis = Added as IndexAxis;
                                            if (indexAxis != null)
                                            {
                                                // Subscribes so that turning on logarithmic scaling
                                                // under GDI converts bars; OnSubMemberRemoved
                                                // unsubscribes.
                                                indexAxis.LogarithmicChanged += IndexAxis_LogarithmicChanged;
                                                indexAxis.Orientation = BarOrientation == CursorAlignment.Horizontal ? AxisOrientation.X : AxisOrientation.Y;
                                            }
                                            else
                                            {
                                                var seriesStyle = Added as SeriesStyle;
                                                if (seriesStyle != null)
                                                {
                                                    // Watches later series-type changes; an added style
                                                    // that is already Bar but not allowed is converted
                                                    // right away with a warning.
                                                    seriesStyle.SeriesTypeValidating += SeriesStyle_SeriesTypeValidating;
                                                    if (seriesStyle.SeriesType == SeriesTypes.Bar && !_CanShowBarChannels(seriesStyle))
                                                    {
                                                        seriesStyle.SeriesType = SeriesTypes.Line;
                                                        RaiseMessage(Resource.No_Bar_With_GDI_And_Log_Autoresolved, MessageEventArgs.MessageType.Warning);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The base handler runs after the chart-specific setup above.
            base.OnSubMemberAdded(Added);
        }

        /// <summary>
        /// After switching to GDI, every axis group with a logarithmic index axis has its bars
        /// converted, with at most one warning in total.
        /// </summary>
        protected override void OnGraphicLibraryChanged()
        {
            base.OnGraphicLibraryChanged();
            if (GraphicLibrary == GraphicLibrary.GDI)
            {
                bool raisedUpdateMessage = false;
                foreach (var axisGroup in GetSubMember<AxisGroup>(x => x.ContainsLogIndexAxis()))
                {
                    ChangeBarToLine(axisGroup, ref raisedUpdateMessage);
                }
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in OnSubMemberAdded. Removing a C# event handler that was
        /// never attached does nothing, so vertical markers need no special case.
        /// </summary>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            var marker = Removed as Marker;
            if (marker != null)
            {
                marker.AttachToAxisValidating -= Marker_AttachToAxisValidating;
                marker.PositionChanged -= Marker_PositionChanged;
                marker.PositionValidating -= Marker_PositionValidating;
                marker.GetNearestPosition = null;
            }
            else
            {
                var indexAxis = Removed as IndexAxis;
                if (indexAxis != null)
                {
                    indexAxis.LogarithmicChanged -= IndexAxis_LogarithmicChanged;
                }
                else
                {
                    var seriesStyle = Removed as SeriesStyle;
                    if (seriesStyle != null)
                    {
                        seriesStyle.SeriesTypeValidating -= SeriesStyle_SeriesTypeValidating;
                    }
                }
            }
            base.OnSubMemberRemoved(Removed);
        }

        /// <summary>
        /// Forcing oversampling on is always rejected; setting it to false is allowed.
        /// </summary>
        protected override void Acquisition_ValidateForceOversampling(object sender, ValidatingEventArgs e)
        {
            if (e.Value is bool && (bool)e.Value)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A null acquisition is allowed. Otherwise it must be an array without forced oversampling
        /// and of an allowed data type.
        /// </summary>
        protected override bool IsAllowedAcquisition(Acquisition acq)
        {
            if (acq == null)
            {
                return true;
            }
            return (acq.IsArray) && !acq.ForceOversampling && IsAllowedAcquisitionDataType(acq);
        }

        /// <summary>
        /// Value axes accept only MinMax, MinMaxAbs and ZeroAutoGrowOnly; any other mode is
        /// cancelled. All other axes use the base rules.
        /// </summary>
        protected override void NeoAxis_ScalingModeValidating(object sender, ValidatingEventArgs e)
        {
            if (sender is ValueAxis)
            {
                if (e.Value is ScaleModes)
                {
                    switch ((ScaleModes)e.Value)
                    {
                        case ScaleModes.MinMax:
                        case ScaleModes.MinMaxAbs:
                        case ScaleModes.ZeroAutoGrowOnly:
                            break;
                        default:
                            e.Cancel = true;
                            break;
                    }
                }
            }
            else
            {
                base.NeoAxis_ScalingModeValidating(sender, e);
            }
        }

        /// <summary>
        /// When an acquisition change asks for properties to be refreshed, the sample time is
        /// checked again; the base handler runs in every case.
        /// </summary>
        protected override void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            var interpreter = sender as AcquisitionInterpreter;
            if (interpreter != null)
            {
                var eventArgs = e as AcquisitionInterpreter.AcquisitionChangedEventArgs;
                if (eventArgs != null)
                {
                    if (eventArgs.RefreshPropertiesFromAcquistion)
                    {
                        UpdateAdsSampleTime(interpreter);
                    }
                }
            }
            base.AcquisitionInterpreter_AcquisitionChanged(sender, e);
        }

        /// <summary>
        /// Maps value-axis modes onto the allowed set: AutoGrowOnly becomes MinMaxAbs, MinMaxAbs
        /// becomes ZeroAutoGrowOnly, and ZeroAutoGrowNShrink becomes MinMax. MinMax and
        /// ZeroAutoGrowOnly are left as they are.
        /// </summary>
        protected override void UpdateScalingMode(Axis axis)
        {
            if (axis is ValueAxis)
            {
                if (axis.ScalingMode == ScaleModes.AutoGrowOnly)
                {
                    axis.ScalingMode = ScaleModes.MinMaxAbs;
                }
                else if (axis.ScalingMode == ScaleModes.MinMaxAbs)
                {
                    axis.ScalingMode = ScaleModes.ZeroAutoGrowOnly;
                }
                else if (axis.ScalingMode == ScaleModes.AutoGrowOnly || axis.ScalingMode == ScaleModes.ZeroAutoGrowNShrink)
                {
                    axis.ScalingMode = ScaleModes.MinMax;
                }
            }
            else
            {
                base.UpdateScalingMode(axis);
            }
        }

        /// <summary>
        /// Adds three zero, bottom and top fill modes to the modes the base supports.
        /// </summary>
        protected internal override IEnumerable<GraphFillMode> GetSupportedFillModes()
        {
            return new List<GraphFillMode>(base.GetSupportedFillModes()) { GraphFillMode.FromHorizontalZero, GraphFillMode.FromBottom, GraphFillMode.FromTop };
        }

        #region [Commands]

        /// <summary>
        /// Reuses the first marker container or creates and adds one, then adds a marker at
        /// position 0 attached to the axis.
        /// </summary>
        private void _CreateMarker(CursorAlignment orientation)
        {
            var container = this.FirstOrDefault<MarkerContainer>();
            if (container == null)
            {
                container = new MarkerContainer();
                AddMember(container);
            }
            var marker = new Marker { Orientation = orientation, AttachToAxis = true, Position = 0 };
            container.AddMember(marker);
        }

        /// <summary>
        /// Offers one new-marker command that matches the first index axis: X gives a horizontal
        /// marker, Y a vertical one. With no index axis, no command is added.
        /// </summary>
        public override MenuCommand[] GetCommands()
        {
            var commands = new List<MenuCommand>(base.GetCommands());
            IndexAxis indexAxis = GetSubMember<AxisGroup, IndexAxis>().FirstOrDefault();
            if (indexAxis != null)
            {
                if (indexAxis.Orientation == AxisOrientation.X)
                {
                    commands.Add(new MenuCommand("NewXIndexMarker", o => _CreateMarker(CursorAlignment.Horizontal)));
                }
                else if (indexAxis.Orientation == AxisOrientation.Y)
                {
                    commands.Add(new MenuCommand("NewYIndexMarker", o => _CreateMarker(CursorAlignment.Vertical)));
                }
            }
            return commands.ToArray();
        }

        #endregion [Commands]

        /// <summary>
        /// Applies only when the base found no interaction. A marker along the bar orientation is
        /// moved if Ctrl is held or it belongs to another namespace, and selected otherwise.
        /// </summary>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            InteractionType result = base._PrepaireInteraction(Element, KeyState);
            if (result == InteractionType.None)
            {
                var marker = Element as Marker;
                if (marker != null)
                {
                    if (marker.Orientation == BarOrientation)
                    {
                        if (InteractionHelper.CtrlPressed(KeyState) || marker.Namespace != Namespace)
                        {
                            return InteractionType.Move;
                        }
                        return InteractionType.Select;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds plain markers to the base list of marker types that may be moved.
        /// </summary>
        protected override List<Type> PermittedMarkerMoveTypes
        {
            get
            {
                List<Type> list = base.PermittedMarkerMoveTypes;
                list.Add(typeof(Marker));
                return list;
            }
        }

        /// <summary>
        /// After the base copy, a non-time marker is placed in this chart's marker container, which
        /// is created if absent. When needClone is false the given marker itself is added; either
        /// way it takes the chart's bar orientation.
        /// </summary>
        protected override void _CopyMarker(Marker marker, bool needClone)
        {
            base._CopyMarker(marker, needClone);
            var tMarker = marker as TimeMarker;
            if (tMarker == null)
            {
                var container = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (container == null)
                {
                    container = new MarkerContainer();
                    AddMember(container);
                }
                // This check always passes, because the container was created just above if it was
                // missing.
                if (container != null)
                {
                    Marker newMarker = marker;
                    if (needClone)
                    {
                        newMarker = marker.CloneRecursive() as Marker;
                    }
                    newMarker.Orientation = this.BarOrientation;
                    container.AddMember(newMarker);
                }
            }
        }

        /// <summary>
        /// A ghost channel is allowed only for an array acquisition that does not force
        /// oversampling; a null interpreter or acquisition gives false.
        /// </summary>
        protected override bool _CanAddGhostChannel(AcquisitionInterpreter acquisitionInterpreter)
        {
            return acquisitionInterpreter != null && acquisitionInterpreter.Acquisition != null && acquisitionInterpreter.Acquisition.IsArray && !acquisitionInterpreter.Acquisition.ForceOversampling;
        }

        /// <summary>
        /// When user settings are enabled, the stored array bar chart settings are copied in before
        /// the base defaults run.
        /// </summary>
        private protected override void InitDefault()
        {
            if (ScopeProjectBase.UseUserSettings)
            {
                _SetCopy(ScopeUserSettings.Instance.ArrayBarChart);
            }
            base.InitDefault();
        }
    }
}
