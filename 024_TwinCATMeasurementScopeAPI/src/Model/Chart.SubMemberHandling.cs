/*
 * Keeps the chart in step with its member tree: each member added to or removed from the chart is
 * matched by type, and the chart hooks or unhooks its own handlers on it, passes it callbacks and
 * refreshes views that depend on it, such as the overview chart, axis titles and style colors.
 * Time markers get a start position, and image markers get live-mode placement, when they are
 * added. Menu commands for the chart are built as the base commands followed by chart-specific
 * ones. The anchor-time overrides bracket a timestamp change: layer refresh is suppressed in the
 * "before" hook and resumed only after every chart layer and repeat layer has been updated.
 * Interpreter lookup searches axis groups and marker containers first, then reference-data
 * interpreters in chart layers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser;
using TwinCAT.Measurement.ProjectBase.Helper;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Base Chart class, supports callback methods to the clients. Contains Overview and payload in chart layers.
    /// </summary>
    public abstract partial class Chart : AnchorTimeBase, IRptCloneInformation
    {
        #region Methods

        #region OnSubChainChanged / Used Styles
        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.ProjectBase.MeasurementMemberBase.OnSubMemberAdded(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase)"/>
        /// </summary>
        /// <param name="Added">added member</param>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            // Every added Axis, whatever case it falls into below, gets the scaling-mode validator
            // and has its scaling mode updated at once. A type-pattern switch runs only the first
            // matching case, so this shared handling must stay outside it.
            if (Added is Axis unspecificAxis)
            {
                unspecificAxis.ScalingModeValidating += NeoAxis_ScalingModeValidating;
                UpdateScalingMode(unspecificAxis);
            }
            switch (Added)
            {
                case AxisGroup axisGroup:
                    // Each axis group is given a MarkerContainer only if it has none, so adding
                    // the same group again does not create a second container.
                    if (!axisGroup.SubMember.Any(x => x is MarkerContainer))
                    {
                        axisGroup.AddMember(new MarkerContainer());
                    }

                    axisGroup.HelpString = AxisHelpString;

                    axisGroup.CollectAllMarker += AxisGroup_CollectAllMarker;

                    axisGroup.SortPriorityChanged += (Channel_OrderRelatedPropChanged);
                    // The group receives the chart's IsAllowedAcquisition as its callback; removal
                    // sets this back to null.
                    axisGroup._IsAllowedAcquistion = IsAllowedAcquisition;

                    axisGroup.CanShowTitle = true;
                    axisGroup.ForeColor = ForeColor;
                    break;
                case AcquisitionInterpreter acquisitionInterpreter:
                    acquisitionInterpreter.BeforeAcquisitionChanged += AcquisitionInterpreter_BeforeAcquisitionChanged;
                    acquisitionInterpreter.AcquisitionChanged += AcquisitionInterpreter_AcquisitionChanged;

                    // The chart's IsAllowedAcquisition is combined into the interpreter's
                    // delegate, and removal subtracts it again.
                    acquisitionInterpreter._IsAllowedAcquistion += IsAllowedAcquisition;
                    acquisitionInterpreter.NameChanged += AcquisitionInterpreter_NameOrUsageChanged;
                    acquisitionInterpreter.UsageChanged += AcquisitionInterpreter_NameOrUsageChanged;

                    // The acquisition handlers can be attached only when an acquisition is already
                    // set. Removal checks the same condition before detaching.
                    if (acquisitionInterpreter.Acquisition != null)
                    {
                        acquisitionInterpreter.Acquisition.ForceOversamplingValidating += Acquisition_ValidateForceOversampling;
                        acquisitionInterpreter.Acquisition.BaseSampleTimeChanged += Acquisition_BaseSampleTimeChanged;
                    }
                    // Whether the curve creator can be used is recalculated on every interpreter
                    // add and remove.
                    _UpdateCanUseCurveCreator();
                    break;
                case Channel channel:
                    // A channel added while an overview chart exists is passed to it here.
                    // Channels that exist before the overview chart are passed in the
                    // OverviewChart case instead.
                    OverviewChart?.AddChannel(channel);
                    channel.HelpString = ChannelHelpString;

                    channel.NameChanged += Channel_OrderRelatedPropChanged;
                    channel.SortPriorityChanged += Channel_OrderRelatedPropChanged;
                    channel.DisplayColorChanged += Channel_DisplayColorChanged;
                    channel.EnabledValidating += Channel_EnabledValidating;

                    channel.NameChanged += Channel_NameChanged;
                    // Axis titles and axis style colors are refreshed so they reflect the new set
                    // of channels.
                    Axis_UpdateActualTitle();
                    RefreshAxisStyleColors();
                    break;
                case OverviewChart overviewChart:
                    // The delegate reads DisplayWidth each time it is called, so the overview
                    // always sees the chart's current width rather than the width at the moment it
                    // was added.
                    overviewChart.GetDisplayWidth = delegate()
                    {
                        return DisplayWidth;
                    };

                    overviewChart.GetRecordTime = GetRecordTime;

                    foreach (var channel in Channels)
                    {
                        overviewChart.AddChannel(channel);
                    }

                    // The inversion is copied from the first TimeAxis found in any AxisGroup. If
                    // there is none, the overview keeps its own InvertedTimeAxis value.
                    var firstTimeAxisCollector = SubMember
                        .OfType<AxisGroup>()
                        .SelectMany(x => x.SubMember.OfType<TimeAxis>())
                        .FirstOrDefault();
                    if (firstTimeAxisCollector == null)
                    {
                        break;
                    }
                    overviewChart.InvertedTimeAxis = firstTimeAxisCollector.Inverted;
                    break;
                case ChartStyle chartStyle:
                    AddedChartStyle(chartStyle);
                    break;
                case ChartMenuStyle chartMenuStyle:
                    chartMenuStyle.EnabledButtonsValidating += ChartMenuStyle_EnabledButtonsValidating;
                    // The validator is run once right away with the style's current
                    // EnabledButtons, so the existing value goes through the same check as later
                    // changes.
                    ChartMenuStyle_EnabledButtonsValidating(Added, new ValidatingEventArgs(((ChartMenuStyle)Added).EnabledButtons));
                    break;
                case TimeAxis timeAxisCollector:
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // if the same time axis is added more than once.
                    timeAxisCollector.InvertedChanged -= TimeAxis_IsInvertedChanged;
                    timeAxisCollector.InvertedChanged += TimeAxis_IsInvertedChanged;
                    if (OverviewChart == null)
                    {
                        break;
                    }
                    OverviewChart.InvertedTimeAxis = timeAxisCollector.Inverted;
                    break;
                case PropertyUpdaterMarker propertyUpdater:
                    // The position is updated before the updater is attached to the marker.
                    UpdateTimeMarkerPosition(propertyUpdater);
                    AddUpdaterToMarker(this, propertyUpdater);
                    break;
                case Marker marker:
                    AddedMarker(marker);
                    break;
                case DynamicStyle dynamicStyle:
                    // The handler is called once before subscribing, so the style's current line
                    // state is applied immediately and not only on the next change.
                    DynamicStyle_LinestateChanged(dynamicStyle, EventArgs.Empty);
                    dynamicStyle.LinestateChanged += DynamicStyle_LinestateChanged;
                    dynamicStyle.RefreshDisplay += RefreshDisplay;
                    break;
                case Condition condition:
                    condition.RefreshDisplay += RefreshDisplay;
                    break;
                case ChartLayer chartLayer:
                    AddedChartLayer(chartLayer);
                    break;
                case ChannelStyle channelStyle:
                    AddedChannelStyle(channelStyle);
                    break;
                case ChannelLayer channelLayer:
                    AddedChannelLayer(channelLayer);
                    break;
                case SeriesStyle seriesStyle:
                    addedSeriesStyle(seriesStyle);
                    break;
                case RefDataCollector realDataCollector:
                    AddedRefDataCollector(realDataCollector);
                    break;
                case RepeatDataCollector repeatDataCollector:
                    AddedRepeatDataCollector(repeatDataCollector);
                    break;
                case EchoChartLayerCollection echoChartLayerCollection:
                    AddedEchoChartLayer(echoChartLayerCollection);
                    break;
                case ValueAxis valueAxis:
                    // Every added ValueAxis has zero-based-only scaling switched off.
                    valueAxis.UseZerobasedScalingOnly = false;
                    break;
                case AxisStyle axStyle:
                    axStyle.ColorModeChanged += AxStyle_ColorModeChanged;
                    axStyle.ShowNameChanged += AxisStyle_ShowNameChanged;
                    axStyle.ChannelRelatedGuidChanged += AxStyle_ChannelRelatedGuidChanged;
                    axStyle.ChannelRelatedGuidValidating += AxStyle_ChannelRelatedGuidValidating;
                    // The guid cleanup is skipped while the chart is being cloned or read from
                    // XML. Otherwise, an axis style that points at a Guid no chart channel has is
                    // reset to Guid.Empty.
                    if (!OnCloneOrReadXML)
                    {
                        if (!Any<Channel>(x => x.Guid == axStyle.ChannelRelatedGuid))
                        {
                            axStyle.ChannelRelatedGuid = Guid.Empty;
                        }

                        if (!Any<Channel>(x => x.Guid == axStyle.ChannelRelatedGuid))
                        {
                            axStyle.ChannelRelatedGuid = Guid.Empty;
                        }
                    }
                    RefreshAxisStyleColor(axStyle);
                    RefreshAxisTitle(axStyle);
                    break;
            }

            // This is also outside the switch, so a MinMaxRangeAxis gets its undo-stack handler
            // whichever case above matched it.
            if (Added is MinMaxRangeAxis valueAxis1)
            {
                valueAxis1.CollectUndoStackInfo += ValueAxis_CollectUndoStackInfo;
            }

            // The base handling runs last, after all the chart-specific wiring for the new member
            // is in place.
            base.OnSubMemberAdded(Added);
        }

        /// <summary>
        /// Handle added marker
        /// </summary>
        /// <param name="marker">New added marker</param>
        protected virtual void AddedMarker(Marker marker)
        {
            // Time markers get the full setup in AddedTimeMarker. Any other marker is placed at
            // the right edge of the visible window and clamped to EndTime: with PositionAbsolute
            // 2, DisplayWidth 5 and EndTime 6, the sum 7 is reduced to 6.
            switch (marker)
            {
                case TimeMarker timeMarker:
                    AddedTimeMarker(timeMarker);
                    break;
                default:
                    marker.TimePosition = PositionAbsolute + DisplayWidth;
                    if (marker.TimePosition > EndTime)
                    {
                        marker.TimePosition = EndTime;
                    }
                    break;
            }
            // Every marker, time marker or not, gets the AttachToAxisChanged handler, which
            // removal detaches for any Marker.
            marker.AttachToAxisChanged += Marker_AttachToAxisChanged;
        }

        /// <summary>
        /// Handle a newly added timeMarker
        /// Hook up the required callbacks for validation of position etc.
        /// Add to overview
        /// Start positioning etc...
        /// </summary>
        /// <param name="timeMarker">timeMarker that has been added</param>
        protected virtual void AddedTimeMarker(TimeMarker timeMarker)
        {
            // A marker whose Position equals int.MaxValue is detached from the axis and spread out
            // by count: 11 × the number of time markers found under the chart. For example, 3
            // markers give 33, and 12 markers give 132, which becomes 32. The value 100 is
            // subtracted only once, so counts of 19 or more still give positions above 100.
            if (Math.Abs(timeMarker.Position - int.MaxValue) < double.Epsilon)
            {
                timeMarker.AttachToAxis = false;
                // find out how many markers we already have to calculate markers new position
                int NumTimeMarker = _countTimeMarker(this);
                var dPosition = 11 * NumTimeMarker;
                if (dPosition > 100)
                {
                    dPosition -= 100;
                }
                timeMarker.Position = dPosition;
                UpdateTimeMarkerPosition(timeMarker);
            }

            // ShowFullArray is set before its validating handler is attached, so the chart's
            // validator does not see this initial value.
            timeMarker.ShowFullArray = true;
            timeMarker.ShowFullArrayValidating += TimeMarker_ShowFullArrayValidating;

            timeMarker.RefreshClientTimePosition += TimeMarker_RefreshClientTimePosition;
            timeMarker.MoveMarkerToCurrentScreen += TimeMarker_MoveMarkerToCurrentScreen;
            // The position is updated after the handlers above are attached, and before the marker
            // is handed to the overview chart, if one exists.
            UpdateTimeMarkerPosition(timeMarker);
            OverviewChart?.AddMarker(timeMarker);
            timeMarker.CenterToScreen += TimeMarker_CenterToScreen;
            timeMarker.AttachToAxisBrowsable = true;
            timeMarker.TimePositionChanged += TimeMarker_TimePositionChanged;
            // Set up the handlers needed to provide values for individual image markers
            switch (timeMarker)
            {
                case ImageMarker imageMarker:
                    imageMarker.PositionValidating += ImageMarker_PositionValidating;
                    imageMarker.AttachToAxisValidating += ImageMarker_AttachToAxisValidating;
                    imageMarker.LockedValidating += ImageMarker_LockedValidating;
                    // The image marker gets the chart's live-overview callback; removal sets it
                    // back to null.
                    imageMarker.ShowLiveOverview = ShowLiveMarkerOverview;
                    _RefreshEnabledButtons();
                    // In live mode, the marker is placed by how much has been recorded. When
                    // RecordTime is shorter than DisplayWidth, it stays attached and goes to
                    // EndTime. Otherwise it is detached, set to position 100 and locked. Outside
                    // live mode, its value is just refreshed.
                    if (Live)
                    {
                        if (RecordTime < DisplayWidth)
                        {
                            imageMarker.AttachToAxis = true;
                            imageMarker.Position = EndTime;
                        }
                        else
                        {
                            imageMarker.AttachToAxis = false;
                            imageMarker.Position = 100;
                            // detach image and put at the end
                            imageMarker.Locked = true;
                        }
                    }
                    else
                    {
                        imageMarker.RefreshValue();
                    }

                    break;
            }

            // PositionChanged is hooked last, followed by an initial layer-data update for the
            // marker. Later time-position changes reach UpdateLayerData through
            // TimeMarker_TimePositionChanged.
            timeMarker.PositionChanged += TimeMarker_PositionChanged;
            UpdateLayerData(timeMarker);
        }

        /// <summary>
        /// Move the marker into the current chart region.
        /// </summary>
        /// <param name="sender">The marker to move</param>
        /// <param name="e"></param>
        private void TimeMarker_MoveMarkerToCurrentScreen(object sender, EventArgs e)
        {

            // A sender that is not a TimeMarker becomes null here, and MoveMarkerToCenter then
            // ignores it.
            MoveMarkerToCenter(sender as TimeMarker);

        }
        /// <summary>
        /// Move the marker into the current chart region.
        /// </summary>
        /// <param name="timeMarker">The marker to move</param>
        public void MoveMarkerToCenter(TimeMarker timeMarker)
        {
            if (timeMarker != null)
            {
                _MoveMarkerToCenter(timeMarker);
            }
        }

        private void _MoveMarkerToCenter(TimeMarker timeMarker)
        {
            // The marker is always attached to the axis, but it is moved only when its time lies
            // outside [PositionAbsolute, PositionAbsolute + DisplayWidth], edges included. For
            // example, with PositionAbsolute 10, DisplayWidth 4 and TimePosition 20, it moves to
            // 12.
            timeMarker.AttachToAxis = true;
            if (timeMarker.TimePosition < this.PositionAbsolute
                || timeMarker.TimePosition > this.PositionAbsolute + this.DisplayWidth)
            {
                timeMarker.TimePosition = this.PositionAbsolute + (this.DisplayWidth / 2);
            }
        }

        private void TimeMarker_TimePositionChanged(object sender, EventArgs e)
        {
            // Senders that are not TimeMarker are ignored.
            if (sender is TimeMarker timeMarker)
            {
                UpdateLayerData(timeMarker);
            }
        }

        /// <summary>
        /// add default chartMenuStyle if not exist
        /// </summary>
        /// <param name="style"><see cref="ChartStyle"/></param>
        protected virtual void AddedChartStyle(ChartStyle style)
        {
            // Every added chart style gets the chart's visible property set. A ChartMenuStyle is
            // added only when the style has none, through a virtual hook that derived charts can
            // override to add nothing.
            style.VisibleProperties = ChartStyleProperties;

            if (!style.Any<ChartMenuStyle>())
            {
                AddChartMenuStyle(style);
            }
        }

        /// <summary>
        /// Override to prevent ChartMenuStyle
        /// </summary>
        /// <param name="style"></param>
        protected virtual void AddChartMenuStyle(ChartStyle style)
        {
            style.AddMember(new ChartMenuStyle());
        }

        /// <summary>
        /// HybridStack is only for overlap and stack axes, it is not allowed to set it for an <see cref="AxisGroup"/>
        /// </summary>
        /// <param name="sender">axis</param>
        /// <param name="e"></param>
        protected virtual void NeoAxis_ScalingModeValidating(object sender, ValidatingEventArgs e)
        {
            // This validator is attached to every added Axis. It cancels a change only when the
            // new value is ScaleModes.SynchronizeXY; every other value, including non-ScaleModes
            // values, passes.
            var content = e.Value;
            if (content is ScaleModes scaleModes &&
                scaleModes == ScaleModes.SynchronizeXY)
            {
                e.Cancel = true;
            }
        }

        private int _countTimeMarker(MeasurementMemberContainerBase memberContainerBase)
        {
            // The count is recursive: each container sub member is counted first, then the
            // TimeMarker members directly in this container are added. For example, two markers on
            // the chart plus one inside an axis group give 3.
            int num = 0;
            foreach (MeasurementMemberContainerBase item in
                memberContainerBase.SubMember.OfType<MeasurementMemberContainerBase>())
            {
                num += _countTimeMarker(item);
            }
            num += memberContainerBase.SubMember.OfType<TimeMarker>().Count();
            return num;
        }

        private void TimeAxis_IsInvertedChanged(object sender, EventArgs e)
        {
            // This applies only when an overview chart exists; the time axis's inversion is
            // mirrored into it.
            if (OverviewChart != null && sender is TimeAxis timeAxisCollector)
            {
                OverviewChart.InvertedTimeAxis = timeAxisCollector.Inverted;
            }
        }
        #endregion

        #region OnSubMemberRemoved / Unused Styles
        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.ProjectBase.MeasurementMemberBase.OnSubMemberRemoved(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase)"/>
        /// </summary>
        /// <param name="Removed">removed member</param>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            // These two checks mirror the ones outside the switch in OnSubMemberAdded, so the
            // handlers are detached whichever case below matches.
            if (Removed is Axis unspecificAxis)
            {
                unspecificAxis.ScalingModeValidating -= NeoAxis_ScalingModeValidating;
            }
            if (Removed is MinMaxRangeAxis valueAxis1)
            {
                valueAxis1.CollectUndoStackInfo -= ValueAxis_CollectUndoStackInfo;
            }
            switch (Removed)
            {
                case AxisGroup axisGroup:
                    axisGroup.CollectAllMarker -= AxisGroup_CollectAllMarker;
                    axisGroup.SortPriorityChanged -= (Channel_OrderRelatedPropChanged);
                    // The group's acquisition callback is cleared, so it no longer calls back into
                    // this chart.
                    axisGroup._IsAllowedAcquistion = null;
                    break;
                case AcquisitionInterpreter acquisitionInterpreter:
                    acquisitionInterpreter.BeforeAcquisitionChanged -= AcquisitionInterpreter_BeforeAcquisitionChanged;
                    acquisitionInterpreter.AcquisitionChanged -= AcquisitionInterpreter_AcquisitionChanged;

                    acquisitionInterpreter._IsAllowedAcquistion -= IsAllowedAcquisition;
                    acquisitionInterpreter.NameChanged -= AcquisitionInterpreter_NameOrUsageChanged;
                    acquisitionInterpreter.UsageChanged -= AcquisitionInterpreter_NameOrUsageChanged;

                    if (acquisitionInterpreter.Acquisition != null)
                    {
                        acquisitionInterpreter.Acquisition.ForceOversamplingValidating -= Acquisition_ValidateForceOversampling;
                        acquisitionInterpreter.Acquisition.BaseSampleTimeChanged -= Acquisition_BaseSampleTimeChanged;
                    }
                    _UpdateCanUseCurveCreator();
                    break;
                case Channel channel:
                    // The channel's ChannelLayer sub members are removed along with it. Axis
                    // titles and style colors are then recomputed without the channel, and styles
                    // bound to it are released.
                    OverviewChart?.RemoveChannel(channel);
                    channel.EnabledValidating -= Channel_EnabledValidating;
                    channel.NameChanged -= Channel_OrderRelatedPropChanged;
                    channel.SortPriorityChanged -= Channel_OrderRelatedPropChanged;
                    channel.DisplayColorChanged -= Channel_DisplayColorChanged;
                    channel.NameChanged -= Channel_NameChanged;
                    channel.RemoveMemberRange(channel.GetSubMember<ChannelLayer>().ToArray());
                    Axis_UpdateActualTitle();
                    RefreshAxisStyleColors();
                    UnbindChannelFromRealtedStyles(channel);
                    break;
                case TimeAxis timeAxisCollector:
                    timeAxisCollector.InvertedChanged -= TimeAxis_IsInvertedChanged;
                    break;
                case DynamicStyle dynamicStyle:
                    dynamicStyle.LinestateChanged -= DynamicStyle_LinestateChanged;
                    dynamicStyle.RefreshDisplay -= RefreshDisplay;
                    break;
                case Condition condition:
                    condition.RefreshDisplay -= RefreshDisplay;
                    break;
                case Marker marker:
                    // Only time markers are removed from the overview chart, because
                    // AddedTimeMarker is the only place markers are added to it.
                    if (OverviewChart != null)
                    {
                        if (marker is TimeMarker timeMarker)
                        {
                            OverviewChart.RemoveMarker(timeMarker);
                        }
                    }
                    marker.AttachToAxisChanged -= Marker_AttachToAxisChanged;
                    marker.PositionChanged -= TimeMarker_PositionChanged;
                    marker.TimePositionChanged -= TimeMarker_TimePositionChanged;
                    // The time-marker and image-marker handlers attached in AddedTimeMarker are
                    // detached here in the same grouping, and the enabled buttons are refreshed
                    // after an image marker goes.
                    if (marker is TimeMarker timeMarker1)
                    {
                        timeMarker1.ShowFullArrayValidating -= TimeMarker_ShowFullArrayValidating;
                        timeMarker1.CenterToScreen -= TimeMarker_CenterToScreen;
                        timeMarker1.RefreshClientTimePosition -= TimeMarker_RefreshClientTimePosition;
                        timeMarker1.MoveMarkerToCurrentScreen -= TimeMarker_MoveMarkerToCurrentScreen;
                        if (timeMarker1 is ImageMarker imageMarker)
                        {
                            imageMarker.PositionValidating -= ImageMarker_PositionValidating;
                            imageMarker.AttachToAxisValidating -= ImageMarker_AttachToAxisValidating;
                            imageMarker.LockedValidating -= ImageMarker_LockedValidating;
                            imageMarker.ShowLiveOverview = null;
                            _RefreshEnabledButtons();
                        }
                    }

                    break;
                case OverviewChart overviewChart:
                    // The overview's width and record-time delegates are cleared, so a removed
                    // overview no longer reads values from this chart.
                    overviewChart.GetDisplayWidth = null;
                    overviewChart.GetRecordTime = null;
                    break;
                case ChartLayer chartLayer:
                    RemovedChartLayer(chartLayer);
                    break;
                case ChannelStyle channelStyle:
                    RemovedChannelStyle(channelStyle);
                    break;
                case SeriesStyle seriesStyle:
                    seriesStyle.PropertyChanged -= SeriesStyle_PropertyChanged;
                    break;
                case RepeatDataCollector repeatDataCollector:
                    RemovedRepeatDataCollector(repeatDataCollector);
                    break;
                case EchoChartLayerCollection echoChartLayerCollection:
                    RemovedEchoChartLayer(echoChartLayerCollection);
                    break;
                case AxisStyle axStyle:
                    axStyle.ChannelRelatedGuidValidating -= AxStyle_ChannelRelatedGuidValidating;
                    axStyle.ColorModeChanged -= AxStyle_ColorModeChanged;
                    axStyle.ChannelRelatedGuidChanged -= AxStyle_ChannelRelatedGuidChanged;
                    axStyle.ShowNameChanged -= AxisStyle_ShowNameChanged;
                    break;
                case RefDataCollector refDataCollector:
                    RemovedRefDataCollector(refDataCollector);
                    break;
            }
            base.OnSubMemberRemoved(Removed);
        }

        public void AddTimestampImageTrigger(string str)
        {
            // The string is forwarded to AddedTriggerImage subscribers; nothing happens when there
            // are none.
            AddedTriggerImage?.Invoke(this, str);
        }
        #endregion
        #region PropertyAttributes
        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.ProjectBase.MeasurementMemberBase.UpdatePropertyAttributes"/>
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // The base attributes are applied first. Comment, Name and DisplayColor are then made
            // browsable, and DisplayColor is shown under the "Chart.BorderColor" display name in
            // the Color category.
            base.UpdatePropertyAttributes();
            SetBrowsable(true, "Comment", "Name");

            SetBrowsable(true, "DisplayColor");
            SetDisplayName("Chart.BorderColor", "DisplayColor");
            SetCategory("Color", "DisplayColor");
        }
        #endregion

        #region Commands
        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.ProjectBase.MeasurementMemberBase.GetCommands()"/>
        /// </summary>
        /// <returns></returns>
        public override MenuCommand[] GetCommands()
        {

            // The list starts from the base class commands, and the chart's commands are appended
            // after them.
            var list = new List<MenuCommand>(base.GetCommands())
            {
                new MenuCommand("NewAxisGroup", (object o) =>
                {
                    AddMember(new AxisGroup());
                }),
                new MenuCommand("AddToMWindow", (object o) =>
                {
                    AddToMarkerWindow?.Invoke(this, EventArgs.Empty);
                }, RefControlStyle == null, true, false)
            };

            // The stacked-axes command is built from the style's current StackedAxes value and the
            // presence of a style. Its action accepts only a bool argument and does nothing
            // without a style.
            var stacked = Style != null && Style.StackedAxes;
            var includable = Style != null;

            list.Add(new MenuCommand("SwitchStackedAxis", (object o) =>
            {
                if (o is bool)
                {
                    var direction = (bool)o;
                    if (Style != null)
                    {
                        Style.StackedAxes = direction;
                    }
                }
            }, includable, true, stacked));

            // The SyncCharts command is offered only when ScopeViewStateExtension.IsReply reports
            // it for the current ScopeState.
            if (ScopeViewStateExtension.IsReply(ScopeState))
            {
                list.Add(new MenuCommand("SyncCharts", (object o) => { }));
            }


            list.Add(new MenuCommand("NewTimeMarker", (object o) =>
            {
                AddTimeMarker();
            }));


            // The image-marker command receives the negation of ContainsImageMarker() and
            // CanContainsImageMarker as flags.
            list.Add(new MenuCommand("NewImageMarker", (object o) =>
            {
                AddImageMarker();
            }, !ContainsImageMarker(), CanContainsImageMarker, false)
            );
            list.Add(new MenuCommand("AddComment", (object o) =>
            {
                // A new comment is focused right away. For a template comment, focus is raised
                // only when AddTemplateComment returns one.
                Comment comment = AddComment();
                FocusHelper.RaiseFocus(this, comment);
            }));
            list.Add(new MenuCommand("AddTemplateComment", (object o) =>
            {
                Comment comment = AddTemplateComment(o as string);
                if (comment != null)
                    FocusHelper.RaiseFocus(this, comment);
            }));

            list.Add(new MenuCommand("ApplyFullSymbolName", (o) => { }, true, true, false));
            list.Add(new MenuCommand("BringMarkerIntoCurrentChart", (object o) =>
            {
                // A command argument that is not a TimeMarker becomes null and is ignored by
                // MoveMarkerToCenter.
                MoveMarkerToCenter(o as TimeMarker);
            }));

            return list.ToArray();
        }
        #endregion
        #region OnTimeOffsetChanged

        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.Scope.API.Model.AnchorTimeBase.OnTimeOffsetChanged"/>
        /// </summary>
        protected internal override void OnTimeOffsetChanged()
        {
            // The anchor timestamp is recalculated before the base class handles the offset
            // change.
            updateAnchorTimestamp();
            base.OnTimeOffsetChanged();
        }

        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.Scope.API.Model.AnchorTimeBase.OnTimeRefreshModeChanged"/>
        /// </summary>
        protected internal override void OnTimeRefreshModeChanged()
        {
            // After a refresh-mode change, the anchor timestamp is recalculated, then the base
            // logic runs, then echo-layer durations and layer visibility are refreshed.
            updateAnchorTimestamp();
            base.OnTimeRefreshModeChanged();
            refreshEchoLayerDuration();

            RefreshAllLayerVisibility();
        }

        #endregion

        #region OnAnchorTimestamp Changed
        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.Scope.API.Model.AnchorTimeBase.OnBeforeAnchorTimestampChanged"/>
        /// </summary>
        protected internal override void OnBeforeAnchorTimestampChanged()
        {
            base.OnBeforeAnchorTimestampChanged();
            // Layer refresh is suppressed from this point, and OnAnchorTimestampChanged ends the
            // suppression once all layers are updated.
            StartSuppressRefreshLayer();
        }
        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.Scope.API.Model.AnchorTimeBase.AnchorTimestampChanged"/>
        /// </summary>
        protected internal override void OnAnchorTimestampChanged()
        {
            base.OnAnchorTimestampChanged();
            // Layer end timestamps are updated first. Then each chart layer is refreshed, and each
            // of its RepeatDataCollector members gets its own anchor timestamp and visible display
            // width. Layer data is refreshed once at the end, and only then is suppression lifted.
            _UpdateLayerEndTimestamp();
            foreach (var chartLayer in GetChartLayers())
            {
                RefreshInsideDisplay(chartLayer);
                foreach (var repeatLayer in chartLayer.GetSubMember<RepeatDataCollector>())
                {
                    updateAnchorTimestamp(repeatLayer);
                    RefreshChartLayerVisibleDW(repeatLayer);
                }
            }
            UpdateLayerData();
            EndSuppressRefreshLayer();
        }

        /// <summary>
        /// Overrides <see cref="TwinCAT.Measurement.Scope.API.Model.AnchorTimeBase.OnDurationLengthChanged"/>
        /// </summary>
        protected internal override void OnDurationLengthChanged()
        {
            base.OnDurationLengthChanged();

            updateAnchorTimestamp();

            // Echo-layer durations are refreshed only when the chart is in Duration refresh mode.
            if (TimeRefreshMode == TimeRefreshMode.Duration)
            {
                refreshEchoLayerDuration();
            }
        }
        #endregion

        #region GetInterpreter
        /// <summary>
        /// Search for acquisition interpreter with the required guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            // Only direct AxisGroup and MarkerContainer sub members are searched, in member order,
            // and the first one whose FindInterpreter succeeds wins.
            foreach (ScopeMemberContainerBase scopeMemberContainerBase in this.GetSubMember<ScopeMemberContainerBase>())
            {
                if (!((scopeMemberContainerBase is AxisGroup) || (scopeMemberContainerBase is MarkerContainer)))
                {
                    continue;
                }

                AcquisitionInterpreter acquisitionInterpreter = null;
                if (!scopeMemberContainerBase.FindInterpreter(guid, out acquisitionInterpreter))
                {
                    continue;
                }

                return acquisitionInterpreter;
            }
            // When no axis group or marker container has the guid, the interpreters reached
            // through RefDataCollector members of each chart layer are compared by Guid. The
            // result is null if nothing matches.
            foreach (var chartLayer in GetChartLayers())
            {
                foreach (var refInterpreter in chartLayer.GetSubMember<RefDataCollector, AcquisitionInterpreter>())
                {
                    if (refInterpreter.Guid != guid)
                    {
                        continue;
                    }
                    return refInterpreter;

                }
            }
            return null;
        }
        #endregion


        #region Hide with constant WriteComments
        /// <summary>
        /// Set global WriteComments to all interpreters <see cref="P:TwinCAT.Measurement.Scope.Model.AXes.AxisGroup.WriteComments"/>
        /// </summary>
        /// <param name="value">True</param>
        public void Set_WriteComments(bool value)
        {
            // The value is passed only to AxisGroup members directly under the chart, and each
            // group handles its own interpreters.
            foreach (var item in SubMember)
            {
                if (item is AxisGroup axisGroup)
                {
                    axisGroup.Set_WriteComments(value);
                }
            }
        }
        #endregion

        #endregion

    }
}
