/*
 * Sets up a single-bar chart that shows one value per channel as a bar, and keeps its child
 * members limited to that mode. When styles, axis groups, markers and axes are added, the chart
 * adds missing child styles, sets series to the Bar type with marks on, and hooks validation
 * handlers that reject other series types and Auto marks. Moves of markers and of channel position
 * styles use a before/after pair: channels are unbound before the move and rebound after it, then
 * the display group refreshes its marker values. Live state and project state choose the mouse
 * mode. Removal detaches handlers and pulls vertical markers back inside the channel count.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Class for handling a bar chart
    /// </summary>
    public class BarChart : SingleValuesChart
    {
        /// <summary>
        /// Cst
        /// </summary>
        public BarChart()
        {
            Name = Properties.Resource.BarChart_BarChart_Single_Bar_Chart;
            IsFileBased = false; //TC3_822_012
            FilePath = string.Empty; //TC3_822_012
            HelpString = "ScopeView_SingleBarChart";
            // This writes the backing field directly, while the later handlers go through the
            // ActiveMouseMode property; Y panning is only set once the scope state is above
            // Invalid.
            if (ScopeState > ScopeViewState.Invalid)
                _activeMouseMode = MouseModes.PANNING_Y;
        }

        /// <summary>
        /// Copy Cst
        /// </summary>
        /// <param name="barChart"></param>
        public BarChart(BarChart barChart) : base(barChart)
        {
        }

        #region Overrides

        /// <summary>
        /// Master Buttons Enable
        /// </summary>
        protected override ButtonsEnabled MasterButtons
        {
            get
            {
                return ButtonsEnabled.AllSingleBarMaster;
            }
        }

        /// <summary>
        /// Buttons Enable
        /// </summary>

        protected override ButtonsEnabled Buttons
        {
            get
            {
                return ButtonsEnabled.AllSingleBar;
            }
        }

        /// <summary>
        /// HelpString3
        /// </summary>
        protected override string ChannelHelpString
        {
            get
            {
                return "ScopeView_SingleBarChannel";
            }
        }

        /// <summary>
        /// HelpString4
        /// </summary>

        protected override string AxisHelpString
        {
            get
            {
                return "ScopeView_SingleBarAxis";
            }
        }

        /// <summary>
        /// Browsable(false) keeps the fixed chart type out of property-grid editing.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override ChartType ChartType { get { return ChartType.SingleBar; } }

        protected override void OnProjectStateChanged()
        {
            // The base handler runs first; the mouse mode then follows the new state, with Y
            // panning when valid and no mouse mode otherwise.
            base.OnProjectStateChanged();
            if (ScopeState > ScopeViewState.Invalid)
                ActiveMouseMode = MouseModes.PANNING_Y;
            else
                ActiveMouseMode = MouseModes.NONE;
        }

        /// <summary>
        /// Icon create
        /// </summary>
        protected override void CreateIcon()
        {
            Icon = Properties.Resource.ChartBar;
        }

        /// <summary>
        /// Validate()
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            // After base validation, each axis group is checked again against the SingleBar
            // display mode.
            foreach (var s in SubMember.OfType<AxisGroup>())
            {
                s.Validate(ScopeDisplayModes.SingleBar); 
            }
        }

        /// <summary>
        /// TryValidate()
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        protected internal override bool TryValidate(Channel ch)
        {
            // The channel gives the result itself, judged against the SingleBar display mode.
            return ch.TryValidate(ScopeDisplayModes.SingleBar);
        }

        /// <summary>
        /// LiveStateChanged()
        /// </summary>
        protected internal override void OnLiveChanged()
        {
            base.OnLiveChanged();
            // While live, mouse interaction is off. Offline, Y panning is on unless a zoom style
            // exists with YZoom false; a missing zoom style counts as YZoom enabled through the
            // null fallback.
            if (Live)
                ActiveMouseMode = MouseModes.NONE;
            else if (ZoomStyle?.YZoom ?? true)
                ActiveMouseMode = MouseModes.PANNING_Y;
            else
                ActiveMouseMode = MouseModes.NONE;
            // On leaving live mode, the display group's position is copied into PositionAbsolute
            // so the offline view starts where the group display stands.
            if (!Live && DisplayGroupChart is not null)
                this.PositionAbsolute = DisplayGroupChart.Position;
        }

        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            // The base runs first, so the new member is registered before the type-specific setup
            // below.
            base.OnSubMemberAdded(Added);

            switch (Added)
            {
                case ChartStyle cs:
                    // A zoom style is added only if none exists, so adding the same chart style
                    // again makes no duplicate.
                    if (!cs.SubMember.Any(x => x is ChartZoomStyle))
                        cs.AddMember(new ChartZoomStyle());
                    break;
                case ChannelStyle ch:
                    // New ChannelStyles have no SeriesStyle
                    if (!ch.SubMember.Any(x => x is SeriesStyle))
                        ch.AddMember(new SeriesStyle());
                    if (!ch.SubMember.Any(x => x is MinMaxStyle))
                        ch.AddMember(new MinMaxStyle());
                    AddPositionStyle(ch);
                    break;
                case SeriesStyle css:
                    // The series is forced to Bar, and the handler hooked next cancels any later
                    // change to another type.
                    css.SeriesType = Scope2.Communications.SeriesTypes.Bar;
                    css.SeriesTypeValidating += SeriesStyle_SeriesTypeValidating;
                    // Auto marks are turned On here, and the MarkState handler then rejects any
                    // later attempt to go back to Auto.
                    if (css.MarkState == MarkConfiguration.Auto)
                        css.MarkState = MarkConfiguration.On;
                    css.MarkStateValidating += SeriesStyle_MarkstateValidating;
                    // The series type selector is hidden while the style belongs to this chart;
                    // removal shows it again.
                    css.VisibleSeriesType = false;
                    break;
                case ChartPositionStyle cps:
                    cps.BeforePositionChanged += Cps_BeforePositionChanged;
                    cps.PositionChanged += Cps_PositionChanged;
                    break;
                case AxisGroup ag:
                    // An axis group always gets at least one value axis.
                    if (!ag.SubMember.Any(x => x is ValueAxis))
                        ag.AddMember(new ValueAxis());
                    // SingleBar got only one Channel or Marker
                    foreach (Channel chan in ag.SubMember.OfType<Channel>())
                        ag.UnbindChannelFromMarkerInternal(chan.BindedChannels, chan);
                    // The parameterless bind runs after every channel in the group has been
                    // unbound from its bound markers, so bindings are rebuilt from scratch.
                    ag.BindChannelToMarkerInternal(); // BindMarkers
                    ag.CanShowTitle = false;
                    break;
                case Marker m:
                    // All markers except time markers are locked.
                    if (!(m is TimeMarker))
                        m.Locked = true;
                    m.BeforePositionChanged += Marker_BeforePositionChanged;
                    m.PositionChanged += Marker_PositionChanged;
                    m.AttachToAxisBrowsable = false;
                    // The search looks for the axis group that holds the marker, passing true to
                    // the Contains call; markers outside any axis group get only the position
                    // handlers and not CheckConnection.
                    var axGroup = SubMember.OfType<AxisGroup>().FirstOrDefault(x => x.Contains(m, true));
                    if (axGroup is not null)
                    {
                        m.CheckConnection += CheckConnection;
                        foreach (Channel channel in axGroup.GetSubMember<Channel>(x => x.BindedChannels is not null))
                            axGroup.UnbindChannelFromMarkerInternal(channel.BindedChannels, channel);
                        // Every channel that has bindings is unbound first, so the new marker is
                        // bound against clean channels.
                        axGroup.BindChannelToMarkerInternal(m);
                    }
                    break;
                case AxisStyle axi:
                    // Axis styles in this chart show three digits of precision.
                    axi.Precision = 3;
                    break;
                case ValueAxis va:
                    // Value axes only use zero-based scaling.
                    va.UseZerobasedScalingOnly = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Locking/unlocking of Marker 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Marker_BeforePositionChanged(object? sender, EventArgs e)
        {
            // TC3_882_032 allow only one Channel for one Axis
            foreach (AxisGroup axisGroup in SubMember.OfType<AxisGroup>())
            {
                // This runs before a marker moves and unbinds it in every axis group; if the
                // sender is not a Marker, null is passed on.
                axisGroup.UnbindChannelFromMarkerInternal(sender as Marker);
            }
        }

        /// <summary>
        /// Locking/unlocking of Marker 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Marker_PositionChanged(object? sender, EventArgs e)
        {
            // TC3_882_032 allow only one Channel for one Axis
            foreach (AxisGroup axisGroup in SubMember.OfType<AxisGroup>())
            {
                // After the move the marker is rebound in every group, and the group display then
                // refreshes its marker values.
                axisGroup.BindChannelToMarkerInternal(sender as Marker);
            }
            DisplayGroupChart?.RefreshMarkerValues();
        }

        private void SeriesStyle_MarkstateValidating(object sender, ValidatingEventArgs e)
        {
            // Only Auto is cancelled; On, Off and values of other types pass.
            if (e.Value is MarkConfiguration val && val == MarkConfiguration.Auto)
                e.Cancel = true;
        }

        private void SeriesStyle_SeriesTypeValidating(object sender, ValidatingEventArgs e)
        {
            // Any SeriesTypes value other than Bar is cancelled; values of another type leave
            // Cancel untouched.
            if (e.Value is Scope2.Communications.SeriesTypes val)
                e.Cancel = val != Scope2.Communications.SeriesTypes.Bar;
        }

        /// <summary>
        /// OnSubMemberRemoved()
        /// </summary>
        /// <param name="Removed"></param>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);
            switch (Removed)
            {
                case ChartPositionStyle cps:
                    cps.BeforePositionChanged -= Cps_BeforePositionChanged;
                    cps.PositionChanged -= Cps_PositionChanged;
                    break;
                case SeriesStyle css:
                    css.SeriesTypeValidating -= SeriesStyle_SeriesTypeValidating;
                    // The series type selector shows again once the style leaves this chart.
                    css.VisibleSeriesType = true;
                    break;
                case Marker m:
                    var markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                    // CheckConnection is detached only when there is no marker container or the
                    // marker is no longer inside it.
                    if (markerContainer is null || !markerContainer.Contains(m, true))
                        m.CheckConnection -= CheckConnection;
                    break;
                case Channel c:
                    foreach (var axisGroup in AxisGroups)
                    {
                        var count = axisGroup.SubMember.OfType<Channel>().Count();
                        var markerContainerAxis = axisGroup.SubMember.OfType<MarkerContainer>().FirstOrDefault();
                        if (markerContainerAxis is not null)
                        {
                            // Vertical markers are clamped to the last channel index. For example,
                            // with 3 channels left, markers at position 3 or 5 move to 2; with no
                            // channels left they move to -1.
                            foreach (var mar in markerContainerAxis.SubMember.OfType<Marker>().Where(x => x.Orientation == Measurement.ControlBaseModels.CursorAlignment.Vertical && x.Position >= count))
                                mar.Position = count - 1;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// PositionStyle BeforePositionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cps_BeforePositionChanged(object sender, EventArgs e)
        {
            // The handler finds the axis group and then the channel that hold this position style,
            // and unbinds that channel before its position changes.
            var axisGroup = SubMember.OfType<AxisGroup>().FirstOrDefault(x => x.Contains(sender as MeasurementMemberBase, true));
            if (axisGroup is not null)
            {
                var channel = axisGroup.SubMember.OfType<Channel>().FirstOrDefault(x => x.Contains(sender as MeasurementMemberBase, true));
                if (channel is not null)
                    axisGroup.UnbindChannelFromMarkerInternal(channel);
            }
        }

        /// <summary>
        /// PositionStyle PositionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cps_PositionChanged(object sender, EventArgs e)
        {
            // Offline, the display is fetched again before the channel is rebound at its new
            // position.
            if (!Live)
                GetDisplay();

            // The lookup matches the one in the before-handler, so the same channel that was
            // unbound is bound again.
            var axisGroup = SubMember.OfType<AxisGroup>().FirstOrDefault(x => x.Contains(sender as MeasurementMemberBase, true));
            if (axisGroup is not null)
            {
                var channel = axisGroup.SubMember.OfType<Channel>().FirstOrDefault(x => x.Contains(sender as MeasurementMemberBase, true));
                if (channel is not null)
                    axisGroup.BindChannelToMarkerInternal(channel);
            }
            DisplayGroupChart?.RefreshMarkerValues();
        }

        #endregion Overrides

        #region Methods
        /// <summary>
        /// ResolutionChanged()
        /// </summary>
        protected internal override void OnResolutionChanged()
        {
            base.OnResolutionChanged();
            // The group display gets the new single display width and, offline, redraws.
            DisplayGroupChart?.SetSingleDisplayWidth(DisplayWidth);
            if (!Live)
                DisplayGroupChart?.GetDisplay();
        }

        /// <summary>
        /// Check if Channel is connected with Channelstyle for single value chart .
        /// </summary>
        /// <param name="marker"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        private bool CheckConnection(Marker marker, Channel channel)
        {
            // A marker and a channel are connected when the channel style's ChartPositionStyle
            // position equals the marker position. For example, a style at 2 and a marker at 2
            // give true; a channel with no style or no position style gives false.
            if (channel.Style is not null)
            {
                var cps = channel.Style.SubMember.OfType<ChartPositionStyle>().FirstOrDefault();
                if (cps is not null)
                    return cps.Position == marker.Position;
            }
            return false;
        }

        /// <summary>
        /// Init the SingleChart default values.
        /// </summary>
        private protected override void InitDefault()
        {
            // The bar chart user settings are copied in before the base defaults run.
            if (ScopeProjectBase.UseUserSettings)
                _SetCopy(ScopeUserSettings.Instance.BarChart);
            
            base.InitDefault();
        }
        #endregion
    }
}
