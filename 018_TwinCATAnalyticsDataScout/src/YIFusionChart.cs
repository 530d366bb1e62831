/*
 * Shows fusion channels on a chart whose horizontal axis is a sample index, with one shared
 * FusionAxis as the X axis in every FusionAxisGroup. Changes to a channel's FirstIndex and
 * LastIndex feed MinPosition and MaxDisplayWidth. Those two values clamp PositionAbsolute and
 * DisplayWidth, and each change to position or width resets the shared axis range. Markers hold
 * one value per fusion channel, read at the marker's position. They are refreshed when a marker
 * moves or a channel reports new data, spacing or offset. The sub-member add and remove handlers
 * hook and unhook these events, and channels copied in from other charts become sequences in new
 * FusionAxisGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Communications;
using TriggerGroup = TwinCAT.Measurement.Scope.API.Model.TriggerGroup;

namespace TwinCAT.Analytics.DataScout
{
    public class YIFusionChart : Chart
    {
        #region member

        /// <summary>
        /// Set just before MaxDisplayWidth changes, when the view already shows the full width, so
        /// that OnMaxDisplayWidthChanged can move DisplayWidth to the new maximum; it is cleared
        /// there again.
        /// </summary>
        bool _setToMax;
        bool _EnabledSpacingFunction;
        /// <summary>
        /// The single X axis shared by all FusionAxisGroups; OnSubMemberAdded creates it or adopts
        /// a clone of the first one it meets.
        /// </summary>
        FusionAxis _xAxis;

        #endregion

        #region ctor

        /// <summary>
        /// Assigning true here goes through the setter, so the change notification and the button
        /// refresh already run during construction.
        /// </summary>
        public YIFusionChart()
            : base()
        {
            Name = Properties.Resources.YIFusionChart_YIFusionChart_YI_Fusion_Chart;
            EnabledSpacingFunction = true;
        }

        /// <summary>
        /// Only the base copy runs, so the fields of this class keep their defaults and
        /// EnabledSpacingFunction is false unless it is set afterwards.
        /// </summary>
        public YIFusionChart(YIFusionChart chart)
            : base(chart)
        {
        }

        #endregion

        #region Properties

        [Browsable(false)]
        [XmlIgnore]
        public bool EnabledSpacingFunction
        {
            get
            {
                return _EnabledSpacingFunction;
            }
            set
            {
                // Notifies and refreshes buttons only on a real change; _CreateEnabledButtons
                // reads this flag to drop the spacing button while it is false.
                if (_EnabledSpacingFunction != value)
                {
                    _EnabledSpacingFunction = value;
                    OnEnabledSpacingFunctionChanged();
                }
            }
        }

        public event EventHandler EnabledSpacingFunctionChanged;

        protected internal virtual void OnEnabledSpacingFunctionChanged()
        {
            RaisePropertyChanged("EnabledSpacingFunction", EnabledSpacingFunctionChanged, false);
            _RefreshEnabledButtons();
        }

        [Browsable(false)]
        public override ChartType ChartType
        {
            get
            {
                return ChartType.YIFusion;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        public FusionAxis XAxis
        {
            get
            {
                return _xAxis;
            }
            private set
            {
                // Assigning a new axis immediately pushes the current visible window into its
                // manual range.
                if (_xAxis != value)
                {
                    _xAxis = value;
                    this.OnXAxisChanged();
                }
            }
        }

        private void OnXAxisChanged()
        {
            if (XAxis != null)
                SetXAxisRange();
        }

        [Category("Misc")]
        [Browsable(false)]
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        public long MaxDisplayWidth
        {
            get
            {
                return _maxDisplayWidth;
            }
            set
            {
                // Validation runs before the before-change hook, so a rejected value raises
                // neither the changing nor the changed notification.
                if (_maxDisplayWidth != value && OnMaxDisplayWidthValidating(value))
                {
                    OnBeforeMaxDisplayWidthChanged();
                    this._maxDisplayWidth = value;
                    OnMaxDisplayWidthChanged();
                }
            }
        }
        long _maxDisplayWidth;

        protected internal virtual bool OnMaxDisplayWidthValidating(long value)
        {
            // A non-positive width is not accepted as given: the setter is re-entered with 1 and
            // false is returned, so the outer assignment of the bad value is skipped. For example,
            // assigning -5 leaves MaxDisplayWidth at 1.
            if (value <= 0)
            {
                MaxDisplayWidth = 1;
                return false;
            }
            else
            {
                ValidatingEventArgs e = new ValidatingEventArgs(value);
                e.Cancel = false;
#pragma warning disable CS8622 // Die NULL-Zulässigkeit von Verweistypen im Typ des Parameters entspricht nicht dem Verweisen des Zieldelegaten (möglicherweise aufgrund von Attributen zur Null- Zulässigkeit).
                // Subscribers may set Cancel to veto the new maximum; with no subscribers the
                // value is accepted.
                MaxDisplayWidthValidating?.Invoke(this, e);
#pragma warning restore CS8622 // Die NULL-Zulässigkeit von Verweistypen im Typ des Parameters entspricht nicht dem Verweisen des Zieldelegaten (möglicherweise aufgrund von Attributen zur Null- Zulässigkeit).
                return !e.Cancel;
            }
        }

        public event EventHandler<ValidatingEventArgs> MaxDisplayWidthValidating;

        protected internal virtual void OnBeforeMaxDisplayWidthChanged()
        {
            RaisePropertyChanging("MaxDisplayWidth");
            // Compares against the old maximum, because this runs before the field is assigned.
            // With width 100 equal to max 100 and a mouse mode active, a new max of 150 later
            // widens the view to 150.
            if (DisplayWidth == MaxDisplayWidth && ActiveMouseMode != MouseModes.NONE)
            {
                _setToMax = true;
            }
        }

        public event EventHandler MaxDisplayWidthChanged;

        protected internal virtual void OnMaxDisplayWidthChanged()
        {
            if (_setToMax)
            {
                _setToMax = false;
                DisplayWidth = MaxDisplayWidth;
            }
            // Shrinking the maximum below the current width pulls the width down. For example,
            // width 200 and new max 150 gives width 150.
            if (DisplayWidth > MaxDisplayWidth)
            {
                DisplayWidth = MaxDisplayWidth;
            }
#pragma warning disable CS8625 // Ein NULL-Literal kann nicht in einen Nicht-NULL-Verweistyp konvertiert werden.
            MaxDisplayWidthChanged?.Invoke(this, EventArgs.Empty);
#pragma warning restore CS8625 // Ein NULL-Literal kann nicht in einen Nicht-NULL-Verweistyp konvertiert werden.
            RaisePropertyChanged("MaxDisplayWidth", false);
        }

        [Category("Misc")]
        [Browsable(false)]
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        public long MinPosition
        {
            get
            {
                return _minPosition;
            }
            set
            {
                // Only a real change creates an undo command, and the command is appended after
                // the value is applied, so a vetoed value leaves no undo entry.
                if (_minPosition != value)
                {
                    // create undo/redo command
                    MeasurementCommand command = new MeasurementCommand($"{Title}.MinPosition <{value}->{_minPosition}>", Namespace);

                    // check if value valid to set
                    if (OnMinPositionValidating(value))
                    {
                        // set undo/redo values
                        command.PreValue = _minPosition;
                        command.SetValue = value;
                        // set undo/redo action
                        command.UndoAction = new Action<object>((object preVal) =>
                        {
                            this.OnBeforeMinPositionChanged();
                            _minPosition = (long)preVal;
                            OnMinPositionChanged();
                        });
                        command.RedoAction = new Action<object>((object setVal) =>
                        {
                            OnBeforeMinPositionChanged();
                            _minPosition = (long)setVal;
                            OnMinPositionChanged();
                        });

                        // execute
                        OnBeforeMinPositionChanged();
                        _minPosition = value;
                        OnMinPositionChanged();

                        // append undo/redo command
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        long _minPosition;

        protected internal virtual bool OnMinPositionValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
#pragma warning disable CS8622 // Die NULL-Zulässigkeit von Verweistypen im Typ des Parameters entspricht nicht dem Verweisen des Zieldelegaten (möglicherweise aufgrund von Attributen zur Null- Zulässigkeit).
            MinPositionValidating?.Invoke(this, e);
#pragma warning restore CS8622 // Die NULL-Zulässigkeit von Verweistypen im Typ des Parameters entspricht nicht dem Verweisen des Zieldelegaten (möglicherweise aufgrund von Attributen zur Null- Zulässigkeit).
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> MinPositionValidating;

        protected internal virtual void OnBeforeMinPositionChanged()
        {
            RaisePropertyChanging("MinPosition");
        }

        public event EventHandler MinPositionChanged;

        protected internal virtual void OnMinPositionChanged()
        {
            // The maximum width is measured from MinPosition, so it must be recomputed whenever
            // MinPosition moves; this also sets the upper bound for PositionAbsolute.
            UpdateMaxDisplayWidth();
#pragma warning disable CS8625 // Ein NULL-Literal kann nicht in einen Nicht-NULL-Verweistyp konvertiert werden.
            MinPositionChanged?.Invoke(this, EventArgs.Empty);
#pragma warning restore CS8625 // Ein NULL-Literal kann nicht in einen Nicht-NULL-Verweistyp konvertiert werden.
            RaisePropertyChanged("MinPosition", false);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Keeps the X axis range equal to the visible window. Position 10 with width 40 gives
        /// ManualMin 10 and ManualMax 50.
        /// </summary>
        private void SetXAxisRange()
        {
            if (XAxis != null)
            {
                XAxis.ManualMin = PositionAbsolute;
                XAxis.ManualMax = PositionAbsolute + DisplayWidth;
            }
        }

        private void UpdateMaxDisplayWidth()
        {
            // Span from MinPosition to the largest LastIndex of all fusion channels, rounded up.
            // MinPosition -5 with last indices 20 and 30 gives 35; with no fusion channels the
            // largest index counts as 1.
            MaxDisplayWidth = (long)Math.Ceiling(-MinPosition + Channels.OfType<FusionChannel>().Select(x => x.LastIndex).DefaultIfEmpty(1).Max());
        }

        private void UpdateMinPosition()
        {
            // Smallest FirstIndex rounded down, or 0 without fusion channels. Indices 2.5 and -1.2
            // give -2. This goes through the MinPosition setter, so it records an undo step and
            // recomputes MaxDisplayWidth.
            MinPosition = (long)Math.Floor(Channels.OfType<FusionChannel>().Select(x => x.FirstIndex).DefaultIfEmpty(0).Min());
        }

        private void CreateXMarker()
        {
            // Creates a vertical marker. If it still sits at 0 after being added to the container,
            // it is placed in the middle of the view: position 100 and width 41 give 120, by
            // integer division.
            Marker marker = new Marker();
            ((BaseMarker)marker).Orientation = TwinCAT.Measurement.ControlBaseModels.CursorAlignment.Vertical;
            _GetMarkerContainer().AddMember(marker);
            if (((BaseMarker)marker).Position == 0)
            {
                ((BaseMarker)marker).Position = PositionAbsolute + DisplayWidth / 2;
            }
        }

        public void UpdateMarker()
        {
            // Collects markers from marker containers directly under the chart and from those
            // inside axis groups; Union drops a marker reached both ways, so each marker is
            // updated once.
            foreach (Marker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Union(this.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>().SelectMany(y => y.SubMember.OfType<Marker>()))))
            {
                UpdateMarker(marker);
            }
        }

        /// <summary>
        /// Stores, for each fusion channel, the channel's value at the marker's Position; nothing
        /// is stored when there are no fusion channels.
        /// </summary>
        public void UpdateMarker(Marker marker)
        {
            foreach (FusionChannel co in Channels.OfType<FusionChannel>())
            {
                marker.AddValue(co, co.GetValue(((BaseMarker)marker).Position));
            }
        }

        /// <summary>
        /// Same marker set as the parameterless overload, but only this channel's value is
        /// refreshed; used when a single channel changes.
        /// </summary>
        public void UpdateMarker(FusionChannel channel)
        {
            foreach (Marker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Union(this.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>().SelectMany(y => y.SubMember.OfType<Marker>()))))
            {
                marker.AddValue(channel, channel.GetValue(((BaseMarker)marker).Position));
            }
        }

        #endregion

        #region Abstracts

        protected override ButtonsEnabled MasterButtons
        {
            get
            {
                return ButtonsEnabled.AllFusionYIMaster;
            }
        }

        protected override ButtonsEnabled Buttons
        {
            get
            {
                return ButtonsEnabled.AllFusionYI;
            }
        }

        /// <summary>
        /// Always reports not connected.
        /// </summary>
        public override bool Connected
        {
            get
            {
                return false;
            }
        }

        protected override void AddDataToChannel(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool onlyDrawNewValues, long displayStartTime, long displayEndTime, Channel channel)
        {
        }

        /// <summary>
        /// Decides the drag-drop behaviour per element type. The FusionChannel case must come
        /// before Channel, because a FusionChannel is also a Channel and would otherwise be caught
        /// by the wider case.
        /// </summary>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            switch (Element)
            {
                case string str:
                    // An axis dropped as an XML member string is refused.
                    if (InteractionHelper.GetStringType(str, out var member) == StringType.MemberBaseXML && member is Axis)
                    {
                        return InteractionType.None;
                    }
                    break;
                case FusionChannel fc:
                    // A fusion channel from another chart, or one dragged with Ctrl held, is
                    // re-ordered into this chart; a channel of this chart is dragged.
                    if (fc.Namespace != this.Namespace || InteractionHelper.CtrlPressed(KeyState))
                    {
                        return InteractionType.ReOrder;
                    }
                    if (fc.Namespace == this.Namespace)
                    {
                        return InteractionType.Drag;
                    }
                    break;
                case Channel ch:
                    // Other channels are accepted only with ProjectState 60 or 61 and when every
                    // contained acquisition is either not an array or forces oversampling;
                    // otherwise they are refused without asking the base.
                    if ((ch.ProjectState == 60 || ch.ProjectState == 61) && ch.ContainedAcquisitions.All(x => !x.IsArray || x.ForceOversampling))
                    {
                        return InteractionType.ReOrder;
                    }
                    return InteractionType.None;
                case AxisGroup axis:
                    // Axis groups from another chart are re-ordered in; anything not decided here
                    // falls through to the base.
                    if (axis.Namespace != Namespace)
                        return InteractionType.ReOrder;
                    break;
            }
            return base._PrepaireInteraction(Element, KeyState);
        }

        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            // Set once any element is handled here; the base copy then does not run for any
            // element in the list.
            bool few = false;
            FusionAxisGroup axisGroup = null;
            foreach (object element in Elements)
            {
                if (element is Channel ch)
                {
                    // Fusion channels are skipped here and are not copied by this method.
                    if (ch is FusionChannel)
                        continue;
                    Chart ch2 = InteractionHelper.GetChart(ch);
                    if (ch2 != null)
                    {
                        // With one parent, all channels go into a single group that is created
                        // lazily on the first channel; otherwise each channel gets its own new
                        // group.
                        if (UseOneParent)
                        {
                            if (axisGroup == null)
                            {
                                axisGroup = new FusionAxisGroup();
                                AddMember(axisGroup);
                            }
                            axisGroup.ChannelToSequence(ch, ch2);
                        }
                        else
                        {
                            FusionAxisGroup axisGroup2 = new FusionAxisGroup();
                            AddMember(axisGroup2);
                            axisGroup2.ChannelToSequence(ch, ch2);
                        }
                    }
                    // Set even when the channel has no owning chart, so such a channel still
                    // blocks the base copy.
                    few = true;
                }
                else if (element is AxisGroup axg)
                {
                    // Only groups from another chart are converted; a group of this chart neither
                    // sets the flag nor gets copied here.
                    if (axg.Namespace != Namespace)
                    {
                        FusionAxisGroup axisGroup3 = new FusionAxisGroup();
                        AddMember(axisGroup3);
                        foreach (Channel sequence in axg.SubMember.OfType<Channel>())
                        {
                            Chart chart = InteractionHelper.GetChart(sequence);
                            if (chart != null)
                            {
                                axisGroup3.ChannelToSequence(sequence, chart);
                            }
                        }
                        few = true;
                    }
                }
            }
            if (few) return;
            // Reached only when no element was converted above.
            base._Copy(Elements, UseOneParent, SortPriority);
        }

        public override void RenewDisplay()
        {
        }

        #endregion

        #region IAcquisitionDataAccess

        public override Tuple<long, object> GetAcquisitionData(long timestamp, Acquisition acquisition)
        {
            // The timestamp is used directly as an index into the sequence data. Timestamp 3
            // returns Data[3]; a negative or too large index, or an acquisition that is not a
            // Sequence, returns null paired with the timestamp.
            if (acquisition is Sequence sequence && timestamp >= 0 && timestamp < sequence.Data.Count)
            {
                return new Tuple<long, object>(timestamp, sequence.Data[(int)timestamp]);
            }
            return new Tuple<long, object>(timestamp, null);
        }

        #endregion

        #region ITriggerable Member

        public override void HighlightTriggerGroup(TriggerGroup triggerGroup)
        {
        }

        #endregion

        #region Navigation

        public override void ZoomOutMax()
        {
            // Sets the position before the width, so the position check uses the current
            // MinPosition and MaxDisplayWidth bounds before the width is widened to the maximum.
            Rescale();
            PositionAbsolute = (long)Math.Floor(Channels.OfType<FusionChannel>().Select(x => x.FirstIndex).DefaultIfEmpty(0).Min());
            DisplayWidth = MaxDisplayWidth;
        }

        /// <summary>
        /// The direction and shift are passed unchanged to ScrollAbsolute.
        /// </summary>
        public override void Scroll(Direction direction, long shifttime)
        {
            ScrollAbsolute(direction, shifttime);
        }

        #endregion

        #region Value Changed

        protected override bool OnPositionAbsoluteValidating(long value)
        {
            // Clamping applies only while a mouse mode is active. A value outside the range
            // re-enters the setter with the nearest bound and returns false, so the original value
            // is discarded.
            if (ActiveMouseMode != MouseModes.NONE)
            {
                if (value < MinPosition)
                {
                    PositionAbsolute = MinPosition;
                    return false;
                }
                // Upper bound for the position. MinPosition -2 with MaxDisplayWidth 50 gives 48,
                // so a request for 60 becomes 48.
                long maxValue = MinPosition + MaxDisplayWidth;
                if (value > maxValue)
                {
                    PositionAbsolute = maxValue;
                    return false;
                }
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            RaisePositionAbsoluteValidating(e);
            return !e.Cancel;
        }

        protected override void OnPositionAbsoluteChanged()
        {
            List<Marker> markers = new List<Marker>();

            markers.AddRange(SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()));

            markers.AddRange(SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>()).SelectMany(x => x.SubMember.OfType<Marker>()).ToList());

            foreach (var marker in markers)
            {
                // Time markers are repositioned by the base helper; every other marker gets the
                // right edge of the view, PositionAbsolute plus DisplayWidth.
                if (marker is TimeMarker tm)
                    UpdateTimeMarkerPosition(tm);
                else
                    marker.TimePosition = PositionAbsolute + DisplayWidth;
            }

            // The offset is relative to StartTime; the X axis range is then reset before listeners
            // are told about the new position.
            PositionOffset = PositionAbsolute - StartTime;
            SetXAxisRange();
            RaisePositionAbsoluteChanged();
            RefreshMarkerTimePosition();
            RaisePropertyChanged("PositionAbsolute", false);
        }

        protected override void OnDisplayWidthChanged()
        {
            RaiseDisplayWidthChanged();
            RefreshMarkerTimePosition();
            RaisePropertyChanged("DisplayWidth", false);
            // The axis range is updated after the notifications, so the shared X axis follows
            // every accepted width.
            SetXAxisRange();
        }

        protected override bool OnDisplayWidthValidating(long value)
        {
            // When RaiseDisplayWidthValidating returns true the value is rejected without
            // clamping.
            if (RaiseDisplayWidthValidating(value)) return false;
            long ret = value;
            // Clamps into the range 1 to MaxDisplayWidth by re-entering the setter and returning
            // false. Value 200 with max 150 sets 150; value 0, or any value while the max is not
            // positive, sets 1.
            if (value > MaxDisplayWidth)
            {
                ret = MaxDisplayWidth;
            }
            if (value <= 0 || ret <= 0)
            {
                ret = 1;
            }
            if (ret != value)
            {
                DisplayWidth = ret;
            }
            return ret == value;
        }

        #endregion

        #region UseLayers - Methods

        protected override void AddDataToChannelLayer(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool onlyDrawNewValues, long displayStartTime, long displayEndTime, ChannelLayer channelLayer)
        {
        }

        /// <summary>
        /// The display group is ignored; every group uses the chart's current width.
        /// </summary>
        protected override long SetDisplayWidth(DisplayGroup displayGroup)
        {
            return DisplayWidth;
        }

        #endregion

        #region Member

        /// <summary>
        /// Only fusion channels can be added as channels of this chart.
        /// </summary>
        protected override bool TryValidate(Channel ch)
        {
            if (ch is FusionChannel)
            {
                return true;
            }
            return false;
        }

        protected override void CreateIcon()
        {
            Icon = Properties.Resources.ChartFusion;
        }

        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            base.OnSubMemberAdded(Added);
            switch (Added)
            {
                // Every fusion axis group must hold the shared X axis and no other FusionAxis. A
                // group without one receives the shared axis, created first if needed. A group
                // with its own axes either supplies the shared axis as a clone of its first axis,
                // keeps the shared axis if it already holds it, or receives it; the remaining axes
                // are then removed.
                case FusionAxisGroup axisGr:
                    if (!axisGr.SubMember.Any(x=>x is FusionAxis))
                    {
                        if(XAxis == null)
                            XAxis = new FusionAxis();
                        axisGr.AddMember(XAxis);
                    }
                    else
                    {
                        List<FusionAxis> axes = axisGr.SubMember.OfType<FusionAxis>().ToList();
                        if(XAxis == null)
                        {
                            XAxis = (FusionAxis)axes[0].CloneRecursive();
                            axisGr.AddMember(XAxis);
                        }
                        else if (axes.Contains(XAxis))
                        {
                            axes.Remove(XAxis);
                        }
                        else
                        {
                            axisGr.AddMember(XAxis);
                        }

                        foreach (Axis axis in axes)
                        {
                            // Axes in the list that the group no longer contains are skipped.
                            if(axisGr.Contains(axis, false))
                                axisGr.RemoveMember(axis);
                        }
                    }
                    // Adds a Y value axis only when the group has none.
                    if (!axisGr.SubMember.Any(x => x is ValueAxis && ((ValueAxis)x).Orientation == AxisOrientation.Y))
                    {
                        axisGr.AddMember(new ValueAxis(AxisOrientation.Y));
                    }
                    // New sequences requested by the group are created by
                    // AxisGroup_CreateAcquisition.
                    axisGr.CreateAcquisition += AxisGroup_CreateAcquisition;
                    break;
                case ChannelStyle st:
                    if (!st.SubMember.Any(x => x is SeriesStyle))
                    {
                        st.AddMember(new SeriesStyle());
                    }
                    break;
                case FusionChannel fc:
                    // Limits each fusion channel to one interpreter.
                    fc.MaxInterpreterCount = 1;
                    // An interpreter that came in with its channel is plotted as Y too (see below).
                    foreach (var ai in fc.GetSubMember<AcquisitionInterpreter>().Where(x => x.Usage != DataUsage.NONE))
                        ai.Usage = DataUsage.Y;
                    // These subscriptions keep MinPosition, MaxDisplayWidth and marker values
                    // current; OnSubMemberRemoved removes the same handlers.
                    fc.LastIndexChanged += Channel_LastIndexChanged;
                    fc.FirstIndexChanged += Channel_FirstIndexChanged;
                    fc.StartOffsetChanged += Channel_StartOffsetChanged;
                    fc.IndexSpacingChanged += Channel_IndexSpacingChanged;
                    fc.NewData += Channel_NewData;
                    // The minimum is computed first, because the maximum width is measured from
                    // it.
                    UpdateMinPosition();
                    UpdateMaxDisplayWidth();
                    // Only the first channel added zooms the view to its full range; later
                    // channels keep the current view.
                    if (Channels.Count() == 1)
                    {
                        ZoomOutMax();
                    }
                    UpdateMarker(fc);
                    break;
                case ChartMenuStyle cms:
                    // Turns on index navigation and hides the time strip, matching an index-based
                    // X axis.
                    cms.IndexNavigation = true;
                    cms.VisibleTimeStrip = false;
                    break;
                case ChartStyle chst:
                    // Adds a zoom style only when the chart style has none.
                    if (!chst.SubMember.Any(x => x is ChartZoomStyle))
                    {
                        chst.AddMember(new ChartZoomStyle());
                    }
                    break;
                // The marker is hooked so that moving it refreshes its values, and it is filled
                // straight away for all fusion channels.
                case Marker marker:
                    ((BaseMarker)marker).PositionChanged += Marker_PositionChanged;
                    ((BaseMarker)marker).AttachToAxisBrowsable = false;
                    this.UpdateMarker(marker);
                    break;
                case AcquisitionInterpreter ai:
                    // An interpreter with a usage other than NONE is always switched to Y.
                    if (ai.Usage != DataUsage.NONE)
                        ai.Usage = DataUsage.Y;
                    break;
                default:
                    break;
            }
        }

        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            // Undoes the subscriptions made in OnSubMemberAdded.
            base.OnSubMemberRemoved(Removed);
            switch (Removed)
            {
                case FusionAxisGroup axisGroup:
                    axisGroup.CreateAcquisition -= AxisGroup_CreateAcquisition;
                    break;
                case FusionChannel fc:
                    fc.LastIndexChanged -= Channel_LastIndexChanged;
                    fc.FirstIndexChanged -= Channel_FirstIndexChanged;
                    fc.StartOffsetChanged -= Channel_StartOffsetChanged;
                    fc.IndexSpacingChanged -= Channel_IndexSpacingChanged;
                    fc.NewData -= Channel_NewData;
                    // Bounds are recomputed after the channel leaves; with no fusion channels left
                    // they fall back to the defaults, 0 for MinPosition and a width of
                    // -MinPosition + 1.
                    UpdateMinPosition();
                    UpdateMaxDisplayWidth();
                    break;
                case Marker marker:
                    ((BaseMarker)marker).PositionChanged -= Marker_PositionChanged;
                    break;
                default:
                    break;
            }
        }

        protected override IEnumerable<Channel> CreateChannels(IEnumerable<AcquisitionInterpreter> Interpreter)
        {
            // Creates one fusion channel per interpreter.
            return Interpreter.Select(x => new FusionChannel(x));
        }

        protected override AxisGroup[] CreateAxis(IEnumerable<Channel> Channels, bool UseOneAxis)
        {
            AxisGroup[] retAxis;
            // With one axis, all channels share one new group; otherwise each channel gets its own
            // group.
            if (UseOneAxis)
            {
                retAxis = new FusionAxisGroup[] { new FusionAxisGroup() };
                retAxis[0].AddMemberRange(Channels.ToArray());
            }
            else
            {
                retAxis = (from b in Channels
                           select new FusionAxisGroup(b)).ToArray();
            }
            return retAxis;
        }

        protected override bool IsAllowedMember(MeasurementMemberBase add)
        {
            // Axis groups are accepted only if they are fusion axis groups; a FusionOverview is
            // allowed even where the base refuses it.
            if (add is AxisGroup && !(add is FusionAxisGroup)) return false;
            return base.IsAllowedMember(add) || add is FusionOverview;
        }

        public override MenuCommand[] GetCommands()
        {
            List<MenuCommand> commands = new List<MenuCommand>(base.GetCommands());
            MenuCommand remove;

            // Removes the time marker, index group and ADS symbol commands when present, and
            // offers an X marker command in their place.
            remove = commands.FirstOrDefault(x => x.Name == "NewTimeMarker");
            if (remove != null)
                commands.Remove(remove);
            remove = commands.FirstOrDefault(x => x.Name == "ChangeIndexGroup");
            if (remove != null)
                commands.Remove(remove);

            remove = commands.FirstOrDefault(x => x.Name == "ChangeAdsSymbol");
            if (remove != null)
                commands.Remove(remove);
            commands.Add(new MenuCommand("NewXMarker", (o) =>
            {
                CreateXMarker();
            }));

            // Replaces the base command so that the new group is a FusionAxisGroup and gets the
            // shared X axis through OnSubMemberAdded.
            remove = commands.FirstOrDefault(x => x.Name == "NewAxisGroup");
            if (remove != null)
                commands.Remove(remove);
            commands.Add(new MenuCommand("NewAxisGroup", delegate (object o)
            {
                AddMember(new FusionAxisGroup());
            }));

            return commands.ToArray();
        }

        public override void GetDisplay()
        {
            // Sends a Clear update to every fusion channel held directly by an axis group.
            foreach (AxisGroup axis in SubMember.OfType<AxisGroup>())
            {
                foreach (FusionChannel channel in axis.SubMember.OfType<FusionChannel>())
                {
                    channel.AddSequenceData(new UpdateDataSequenceEventArgs(DataModifyOptions.Clear));
                }
            }
        }

        protected override IEnumerable<GraphFillMode> GetSupportedFillModes()
        {
            return new List<GraphFillMode>(base.GetSupportedFillModes());
        }

        protected override ButtonsEnabled _CreateEnabledButtons()
        {
            ButtonsEnabled ret = base._CreateEnabledButtons();
            if (!EnabledSpacingFunction)
            {
                // Removes the spacing button by subtracting its flag value from the base set while
                // the spacing function is disabled.
                ret = (ButtonsEnabled)(ret - ButtonsEnabled.SpacingButton);
            }
            return ret;
        }

        #endregion

        #region Events

        void Marker_PositionChanged(object sender, EventArgs e)
        {
            if (sender is Marker mar)
                UpdateMarker(mar);
        }

        void Channel_LastIndexChanged(object sender, EventArgs e)
        {
            // A new last index changes the full width only.
            UpdateMaxDisplayWidth();
        }

        void Channel_FirstIndexChanged(object sender, EventArgs e)
        {
            // A new first index goes through MinPosition, which in turn also recomputes
            // MaxDisplayWidth.
            UpdateMinPosition();
        }

        void Channel_NewData(object sender, AddDataEventArgs e)
        {
            // New data, a new index spacing or a new start offset can change a channel's value at
            // a marker position, so the markers are refreshed for that channel only.
            if (sender is FusionChannel fc)
            {
                UpdateMarker(fc);
            }
        }

        void Channel_IndexSpacingChanged(object sender, EventArgs e)
        {
            if (sender is FusionChannel fc)
            {
                UpdateMarker(fc);
            }
        }

        void Channel_StartOffsetChanged(object sender, EventArgs e)
        {
            if (sender is FusionChannel fc)
            {
                UpdateMarker(fc);
            }
        }

        void AxisGroup_CreateAcquisition(object sender, CreateAcquisitionEventArgs e)
        {
            // The second argument is at least 10. MaxDisplayWidth 4 gives 10, and 250 gives 250.
            CustomSequence customSequence = new CustomSequence(0, Math.Max(10, (int)MaxDisplayWidth));
            e.CreatedAcquisition = customSequence;
        }

        #endregion
    }
}
