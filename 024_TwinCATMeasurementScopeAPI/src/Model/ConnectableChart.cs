/*
 * Keeps a chart model in step with a scope-client display group that feeds it data. Assigning
 * DisplayGroupChart hooks the group's display, live, marker and unexpected-stop events. Connect
 * creates that group from a client and binds enabled channels, property updaters and vertical
 * markers to it. It also gives each repeat data collector a display group of its own. Disconnect
 * undoes these steps and disposes every group. Incoming display frames update chart times, anchor
 * offsets and channel data, and marker frames are turned into per-channel marker values. The
 * sub-member add and remove overrides bind or unbind channels, markers and property updaters as
 * the model tree changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Logging;
using TwinCAT.Measurement.ProjectBase;
using ProjectBase = TwinCAT.Measurement.ProjectBase;
using ScopeClient = TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Chart, which can physically display the data aquisitions thru the ScopeController
    /// </summary>
    public abstract class ConnectableChart : Chart
    {
        /// <summary>Start Time of the actual Frame</summary>
        private long frameDisplayStartTime;

        /// <summary>
        /// Set by Channel_RebindChannel when a rebind has to stop a live display, so the display
        /// can be restarted once the channel is bound again. That handler's finally block resets it
        /// to false on every exit.
        /// </summary>
        protected bool wasLive;

        public ConnectableChart()
        {
        }

        /// <summary>
        /// Copy constructor that only runs the base Chart copy. _DisplayGroupChart is private to
        /// this class and is not assigned here, so the copy starts disconnected, with no group and
        /// no event subscriptions.
        /// </summary>
        public ConnectableChart(ConnectableChart chart) : base(chart)
        {
        }

        #region Properties
        /// <inheritdoc/>
        protected override long CurrentChartPosition 
        {
            get
            {
                // While live, the chart position follows the start time of the latest display
                // frame, which DisplayGroup_DisplayEvent stores. A value of 0 or less means no
                // frame has arrived yet, so the base position is used instead.
                if (Live && frameDisplayStartTime > 0)
                {
                    return frameDisplayStartTime;
                }
                else
                {
                    return base.CurrentChartPosition;
                }
            }
        }

        /// <summary>
        /// Backing field for DisplayGroupChart. Change it only through the property, so that event
        /// subscriptions are always detached from the old group and attached to the new one.
        /// </summary>
        private ScopeClient.DisplayGroup _DisplayGroupChart;
        /// <summary>
        /// The chart <see cref="ScopeClient.DisplayGroup"/>.
        /// </summary>
        
        internal ScopeClient.DisplayGroup DisplayGroupChart
        {
            get { return _DisplayGroupChart; }
            // Assigning the same group again does nothing, so handlers are never attached twice.
            // The old handlers are removed before the field changes, because
            // OnBeforeDisplayGroupChartChanged reads DisplayGroupChart to reach the old group.
            // Setting null removes the handlers, and OnDisplayGroupChartChanged then attaches
            // nothing.
            set
            {
                if (value != _DisplayGroupChart)
                {
                    if (_DisplayGroupChart != null)
                        OnBeforeDisplayGroupChartChanged();

                    _DisplayGroupChart = value;

                    OnDisplayGroupChartChanged();
                }
            }
        }

        /// <summary>
        /// Removes the four handlers that OnDisplayGroupChartChanged added. It must run while
        /// DisplayGroupChart still returns the old group, which is why the setter calls it before
        /// the field is assigned.
        /// </summary>
        private void OnBeforeDisplayGroupChartChanged()
        {
            DisplayGroupChart.DisplayEvent -= DisplayGroup_DisplayEvent;
            DisplayGroupChart.LiveEvent -= DisplayGroup_LiveEvent;
            DisplayGroupChart.UnexpectedStopEvent -= DisplayGroupChart_UnexpectedStopEvent;
            DisplayGroupChart.MarkerEvent -= DisplayGroup_MarkerEvent;
        }

        /// <summary>
        /// Runs after every change of the group, including a change to null. For a new group it
        /// copies AssignedCore, hooks the display, live, marker and unexpected-stop events, and
        /// pushes the width through SetDisplayWidth. Overrides should call this base method so the
        /// subscriptions stay paired with OnBeforeDisplayGroupChartChanged.
        /// </summary>
        internal virtual void OnDisplayGroupChartChanged()
        {
            if (DisplayGroupChart != null)
            {
                DisplayGroupChart.Core = this.AssignedCore;
                DisplayGroupChart.DisplayEvent += DisplayGroup_DisplayEvent;
                DisplayGroupChart.LiveEvent += DisplayGroup_LiveEvent;
                DisplayGroupChart.MarkerEvent += DisplayGroup_MarkerEvent;
                DisplayGroupChart.UnexpectedStopEvent += DisplayGroupChart_UnexpectedStopEvent;
                SetDisplayWidth();
            }
        }

        /// <inheritdoc/>
        [XmlIgnore, Browsable(false)]
        public override bool Connected
        {
            // Connected is true exactly while a group is assigned. Connect uses it to decide
            // whether to disconnect first, and Disconnect uses it to decide whether there is
            // anything to undo.
            get { return DisplayGroupChart != null; }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised with true after Bind has marked a channel bound. It is raised with false when
        /// Unbind starts and for each bound channel in Disconnect.
        /// </summary>
        internal event EventHandler<ChannelBindedArgs> ChannelBindingChanged;

        #endregion Events

        #region ConnectableChart Methods
        /// <inheritdoc/>
        public void ForceDisplay(long Pos)
        {
            // Without a group, only the stored position changes and no frame is requested.
            if(DisplayGroupChart == null)
            {
                PositionAbsolute = Pos;
                return;
            }

            // The group's position before Goto is kept so that chart-layer positions are refreshed
            // only when Goto and GetDisplay actually moved the group.
            long oldPosition = DisplayGroupChart.Position;
            DisplayGroupChart?.Goto(Pos, false);

            // The chart position is set to the requested value after the jump, and GetDisplay then
            // asks the group for the frame at that position.
            PositionAbsolute = Pos;
            DisplayGroupChart?.GetDisplay();

            if (oldPosition != DisplayGroupChart.Position)
            {
                _RefreshChartLayerPositions();
            }
        }

        /// <summary>
        /// Returns true only when both collections have the same count and the same elements in the
        /// same order, each pair compared with the != operator. A null first collection or a
        /// difference in count gives false. Example: [A,B] against [A,B] gives true, and [A,B]
        /// against [B,A] gives false.
        /// </summary>
        private bool CompareClientChannels(ICollection<ScopeClient.ClientChannel> first, ICollection<ScopeClient.ClientChannel> second)
        {
            if (first != null && first.Count == second.Count)
            {
                for (int i = 0; i < first.Count; i++)
                {
                    if (first.ElementAt(i) != second.ElementAt(i))
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills a time marker from one marker frame. Values are matched to channels by position:
        /// the index of a client channel in markerFrame.Channels selects the value at the same
        /// index in markerFrame.Values. An interpreter's own client channel is tried first and its
        /// acquisition's client channel second. Channels that are absent from the frame add no
        /// value.
        /// </summary>
        private void UpdateTimeMarkerValues(Marker marker, ScopeClient.MarkerFrameEventArgs.MarkerFrame markerFrame, IEnumerable<Channel> channels)
        {
            foreach (Channel ch in channels)
            {
                // A channel with exactly one interpreter gets a single value. A channel with zero
                // or several interpreters gets a dictionary keyed by interpreter instead.
                if (ch.SubMember.OfType<AcquisitionInterpreter>().Count() == 1)
                {
                    AcquisitionInterpreter acquiInterpreter = ch.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
                    if (markerFrame.Channels.Contains(acquiInterpreter.ScopeClientChannel))
                    {
                        // Example: with Channels [c1,c2] and Values [5,7], an interpreter bound to
                        // c2 gives IndexOf 1, so the marker receives 7 for this channel.
                        marker.AddValue(ch, ((List<object>)markerFrame.Values)[markerFrame.Channels.IndexOf(acquiInterpreter.ScopeClientChannel)]);
                    }
                    else if (acquiInterpreter.Acquisition != null && markerFrame.Channels.Contains(acquiInterpreter.Acquisition.ScopeClientChannel))
                    {
                        marker.AddValue(ch, ((List<object>)markerFrame.Values)[markerFrame.Channels.IndexOf(acquiInterpreter.Acquisition.ScopeClientChannel)]);
                    }
                }
                else
                {
                    // Collects one value per interpreter of a channel that has zero or several
                    // interpreters. Each interpreter appears at most once, so Add never sees a
                    // duplicate key.
                    Dictionary<AcquisitionInterpreter, object> Values = new Dictionary<AcquisitionInterpreter, object>();
                    // Interpreters without an acquisition are filtered out, so the fallback lookup
                    // below can read a.Acquisition without a null check.
                    foreach (AcquisitionInterpreter a in ch.SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Acquisition != null))
                    {
                        if (markerFrame.Channels.Contains(a.ScopeClientChannel))
                        {
                            Values.Add(a, ((List<object>)markerFrame.Values)[markerFrame.Channels.IndexOf(a.ScopeClientChannel)]);
                        }
                        else if (markerFrame.Channels.Contains(a.Acquisition.ScopeClientChannel))
                        {
                            Values.Add(a, ((List<object>)markerFrame.Values)[markerFrame.Channels.IndexOf(a.Acquisition.ScopeClientChannel)]);
                        }
                    }
                    // AddValue is called even when nothing matched, so a channel without matching
                    // interpreters gets an empty dictionary rather than no entry.
                    marker.AddValue(ch, Values);
                }
            }

            // An image marker additionally receives the value and the timestamp of its image
            // acquisition, both taken at that acquisition's channel index in the frame.
            ImageMarker pMarker = marker as ImageMarker;

            if (pMarker != null)
            {
                if (pMarker.ImageAcquisition != null && markerFrame.Channels.Contains(pMarker.ImageAcquisition.ScopeClientChannel))
                    pMarker.AddImageValue(((List<object>)markerFrame.Values)[markerFrame.Channels.IndexOf(pMarker.ImageAcquisition.ScopeClientChannel)], markerFrame.Timestamps[markerFrame.Channels.IndexOf(pMarker.ImageAcquisition.ScopeClientChannel)]);
            }
        }

        // Marker
        /// <summary>
        /// Bind markers to the ScopeController subsystem
        /// </summary>
        protected virtual void BindMarker()
        {
            // Does nothing while disconnected. It walks the markers inside marker containers of
            // each axis group first, then the markers in the chart's own containers, and hands
            // each one to BindMarker(Marker).
            if (DisplayGroupChart == null)
                return;

            // Bind Markers refer to AxisGroups
            foreach (AxisGroup axis in this.SubMember.OfType<AxisGroup>())
                foreach (Marker marker in axis.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                    BindMarker(marker);

            // Bind Markers refer to global channels
            foreach (Marker marker in this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                BindMarker(marker);
        }

        /// <summary>
        /// Marker can connect to the ScopeController subsystem
        /// </summary>
        /// <param name="marker">Marker, which should connect to the ScopeController subsystem</param>
        protected virtual bool IsMarkerBindable(Marker marker)
        {
            // Here only vertical markers are bound to the display group. Other orientations never
            // get a client marker from BindMarker, so later channel attachment in OnSubMemberAdded
            // skips them.
            return marker.Orientation == ControlBaseModels.CursorAlignment.Vertical;
        }

        /// <summary>
        /// Bind marker to the ScopeController subsystem
        /// </summary>
        /// <param name="marker">Marker, which should bind to the ScopeController subsystem</param>
        protected virtual void BindMarker(Marker marker)
        {
            if (IsMarkerBindable(marker))
            {
                // A client marker is created only when missing. It is bound when newly created or
                // when the current group does not report it as bound. An existing client marker
                // keeps its own position settings.
                if (DisplayGroupChart != null && (marker.ClientMarker == null || !DisplayGroupChart.IsBind(marker.ClientMarker)))
                {
                    if (marker.ClientMarker == null)
                    {
                        ScopeClient.DisplayGroupMarker markerDG = new ScopeClient.DisplayGroupMarker();

                        // The initial position comes from the model marker. A time marker takes
                        // IsAbsolutePosition from AttachToAxis, and every other kind of marker is
                        // positioned absolutely.
                        markerDG.Position = marker.Position;
                        if ( marker is TimeMarker )
                            markerDG.IsAbsolutePosition = ((TimeMarker)marker).AttachToAxis;
                        else
                            markerDG.IsAbsolutePosition = true;
                        marker.ClientMarker = markerDG;
                    }

                    DisplayGroupChart.BindMarker(marker.ClientMarker);
                }

                // ImageMarker.BindMarker runs for every bindable image marker, including one whose
                // client marker was already bound to the group.
                if (marker is ImageMarker)
                    ((ImageMarker)marker).BindMarker();
            }
        }

        /// <summary>
        /// Unbind all markers from the ScopeController Subsystem
        /// </summary>
        protected virtual void UnbindMarker()
        {
            // Mirrors BindMarker(): markers under axis groups first, then chart-level markers, and
            // nothing at all while disconnected.
            if (DisplayGroupChart == null)
                return;

            // Unbind Markers form AxisGroups
            foreach (AxisGroup axis in this.SubMember.OfType<AxisGroup>())
                foreach (Marker marker in axis.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                    UnbindMarker(marker);

            // Unbind Markers from global channels
            foreach (Marker marker in this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                UnbindMarker(marker);
        }

        /// <summary>
        /// Unbind a marker from the ScopeController Subsytem
        /// </summary>
        /// <param name="marker">Marker, which should unbind from the ScopeController Subsystem</param>
        protected void UnbindMarker(Marker marker)
        {
            // Values are cleared first, and ClientMarker is always set to null even without a
            // group. The next BindMarker call therefore creates a fresh client marker.
            marker.ClearValues(true);
            if (DisplayGroupChart != null && marker.ClientMarker != null)
                DisplayGroupChart.UnbindMarker(marker.ClientMarker);
            marker.ClientMarker = null;
        }

        /// <summary>
        /// Bind all channels to the ScopeController subsystem
        /// </summary>
        protected virtual void BindChannels()
        {
            // Requires a group, and throws otherwise. Connect assigns the group just before
            // calling this. Channels are bound with false so the display width is not set per
            // channel; Connect calls SetDisplayWidth once afterwards.
            if (DisplayGroupChart == null) throw new Exception("DisplayGroup not initialized");

            foreach (Channel ch in Channels)
                Bind(ch, false);

            // Property updaters are bound as well. Bind(PropertyUpdater) skips any updater that is
            // already bound or has no client channel.
            foreach (PropertyUpdater pu in GetPropertyUpdaters(this))
                Bind(pu);
        }

        /// <summary>
        /// unbind the channel from the ScopeController subsystem
        /// </summary>
        /// <param name="channel">Channel, which should unbind</param>
        private void Unbind(Channel channel)
        {
            // Only bound channels are touched, and listeners are notified before any client
            // channel is released. The finally block resets the client channels and clears Binded
            // even if the group or a collector throws, so the model never stays marked bound after
            // a failed unbind.
            if (channel.Binded)
            {
                ChannelBindingChanged?.Invoke(this, new ChannelBindedArgs(channel, false));
                try
                {
                    if (DisplayGroupChart != null)
                    {
                        DisplayGroupChart.UnbindChannel(channel.BindedChannels, channel.BindedSampleTimePrioChannel);
                    }

                    // Every repeat data collector in the chart layers mirrors the channel binding
                    // of the group. Each one is unbound with the same channel list and priority
                    // channel.
                    foreach (RepeatDataCollector re in GetChartLayers().GetSubMember<RepeatDataCollector>())
                    {
                        re.Unbind(channel.BindedChannels, channel.BindedSampleTimePrioChannel);
                    }
                }
                finally
                {
                    channel.ResetClientChannels();
                    channel.Binded = false;
                }
            }
        }

        /// <summary>
        /// Unbind the complete channel (also <see cref="ScopeClient.ClientChannel"/>, <see cref="AxisGroup"/> and <see cref="Marker"/>)
        /// from the ScopeController subsystem
        /// </summary>
        /// <param name="channel">Channel, which should unbind</param>
        protected virtual void UnbindComplete(Channel channel)
        {
            // Marker attachments are removed first, at chart level and then in each axis group.
            // Unbind then resets the channel's client channels and clears Binded.
            UnbindChannelFromMarker(channel);

            foreach (AxisGroup aG in AxisGroups)
            {
                aG.UnbindChannelFromMarkerInternal(channel);
            }

            Unbind(channel);
        }

        /// <summary>
        /// Copied into SampleTimePrioMaxAcquisitions of every channel added in OnSubMemberAdded. It
        /// is 0 here, and subclasses can return another value.
        /// </summary>
        internal virtual int PrioSampleTimeIndex_MaxAcquisitions()
        {
            return 0;
        }

        /// <summary>
        /// Bind channel to the ScopeController subsystem
        /// </summary>
        /// <param name="channel">Channel, which should bind</param>
        /// <param name="ShouldSetDisplayWidth">Define if should the internal display width must be set</param>
        protected virtual void Bind(Channel channel, bool ShouldSetDisplayWidth = true)
        {
            // Only enabled channels that are not yet bound are processed. Client channels are
            // rebuilt first, and HasMissingScopeChannel then decides whether binding is possible
            // at all. Without a group, Binded stays false and no notification is raised, but
            // repeat collectors are still bound.
            if (channel.Enabled && !channel.Binded)
            {
                channel.ResetClientChannels();

                if (!channel.HasMissingScopeChannel)
                {
                    if (DisplayGroupChart != null)
                    {
                        channel.Binded = true;
                        DisplayGroupChart.BindChannel(channel.BindedChannels, channel.BindedSampleTimePrioChannel);
                        // Callers that bind many channels pass false and set the width once
                        // afterwards, as BindChannels does.
                        if (ShouldSetDisplayWidth)
                        {
                            SetDisplayWidth();
                        }
                    }
                    foreach (RepeatDataCollector re in GetChartLayers().GetSubMember<RepeatDataCollector>())
                    {
                        if (!channel.HasMissingScopeChannel)
                        {
                            re.Bind(channel.BindedChannels, channel.BindedSampleTimePrioChannel);
                        }
                    }
                }

                // The notification depends on the final Binded state, so channels with a missing
                // scope channel, or bound while disconnected, raise nothing.
                if (channel.Binded)
                {
                    ChannelBindingChanged?.Invoke(this, new ChannelBindedArgs(channel, true));
                }
            }
        }

        /// <summary>
        /// Bind complete channel (also <see cref="ScopeClient.ClientChannel"/>, <see cref="AxisGroup"/> and <see cref="Marker"/>) to the ScopeController subsystem.
        /// </summary>
        /// <param name="channel">Channel, which should bind</param>
        protected virtual void BindComplete(Channel channel)
        {
            // Binds the channel first, then attaches it to chart-level markers and to each axis
            // group's markers. UnbindComplete runs these steps in reverse order.
            Bind(channel);
            BindChannelToMarker(channel);

            foreach (AxisGroup aG in this.AxisGroups)
            {
                aG.BindChannelToMarkerInternal(channel);
            }
        }

        /// <summary>
        /// Unbind Property Updater from the ScopeController subsystem
        /// </summary>
        /// <param name="propertyUpdater">Property updater, which should unbind from the ScopeController subsystem</param>
        private void Unbind(PropertyUpdater propertyUpdater)
        {
            // Does nothing while disconnected. The updater's single client channel is unbound with
            // priority index -1. Binded is cleared in finally even if the group throws, and an
            // updater without a client channel is simply marked unbound.
            if (DisplayGroupChart != null)
            {
                if (propertyUpdater.Binded)
                {
                    try
                    {
                        if (propertyUpdater.ClientChannel != null)
                            DisplayGroupChart.UnbindChannel(new List<ScopeClient.ClientChannel> { propertyUpdater.ClientChannel }, -1);
                    }
                    finally
                    {
                        propertyUpdater.Binded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Bind Property Updater to the ScopeController subsystem
        /// </summary>
        /// <param name="propertyUpdater">Property Updater, which should bind to the ScopeController subsystem</param>
        private void Bind(PropertyUpdater propertyUpdater)
        {
            // Binds a one-element list with priority index -1, the same arguments
            // Unbind(PropertyUpdater) passes. Updaters without a client channel, already bound
            // ones, and any updater while disconnected are skipped.
            if (!propertyUpdater.Binded && propertyUpdater.ClientChannel != null && DisplayGroupChart != null)
            {
                DisplayGroupChart.BindChannel(new List<ScopeClient.ClientChannel> { propertyUpdater.ClientChannel }, -1);
                propertyUpdater.Binded = true;
            }
        }

        /// <summary>
        /// Bind all channels with <see cref="ScopeClient.ClientChannel"/> to all markers
        /// </summary>
        protected virtual void BindChannelToMarker()
        {
            // Bind to global channels
            foreach (Marker marker in SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                BindChannelToMarker(marker);

            // Bind to channels in axisGroups
            foreach (AxisGroup aG in AxisGroups)
                aG.BindChannelToMarkerInternal();

            // After chart-level markers and axis-group markers have their channels, image markers
            // in the chart's own containers bind their image channel. Image markers inside axis
            // groups are not visited here.
            foreach(ImageMarker marker in SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()))
                marker.BindImageChannel();
        }

        /// <summary>
        /// Bind all channels with <see cref="ScopeClient.ClientChannel"/> to the selected markers
        /// </summary>
        /// <param name="marker">Marker, which should bind to the clientChannels in this <see cref="ConnectableChart"/></param>
        protected virtual void BindChannelToMarker(Marker marker)
        {
            // A property updater marker receives the client channels of the property updaters.
            // Every other marker receives every channel found under all axis groups.
            if (marker is PropertyUpdaterMarker)
                BindChannelToUpdateMarker((PropertyUpdaterMarker)marker);
            else
                foreach (Channel channel in AxisGroups.GetSubMember<Channel>())
                    marker.BindChannel(channel);
        }

        /// <summary>
        /// Bind all clientChannels of the property updates to the selected update marker
        /// </summary>
        /// <param name="marker">PropertyUpdateMarker, which should bind to the clientChannels in this <see cref="ConnectableChart"/></param>
        protected virtual void BindChannelToUpdateMarker(PropertyUpdaterMarker marker)
        {
            // Updaters whose ClientChannel is null are skipped.
            foreach (PropertyUpdater pu in GetPropertyUpdaters(this))
                if (pu.ClientChannel != null)
                    marker.BindChannel(pu.ClientChannel);
        }

        /// <summary>
        /// Bind the property updates to the connected update marker
        /// </summary>
        /// <param name="propertyUpdater"><see cref="PropertyUpdater"/> which should be bind</param>
        protected virtual void BindChannelToUpdateMarker(PropertyUpdater propertyUpdater)
        {
            // Only the first marker container and its first property updater marker are used. If
            // either is missing, nothing is attached.
            MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();

            if (markerContainer != null)
            {
                PropertyUpdaterMarker marker = markerContainer.SubMember.OfType<PropertyUpdaterMarker>().FirstOrDefault();

                if (marker != null)
                {
                    if (propertyUpdater.ClientChannel != null)
                        marker.BindChannel(propertyUpdater.ClientChannel);
                }
            }
        }

        /// <summary>
        /// Bind the selected channel with its <see cref="ScopeClient.ClientChannel"/> to all markers
        /// </summary>
        /// <param name="channel">Channel, which should bind to all markers</param>
        protected virtual void BindChannelToMarker(Channel channel)
        {
            // Disabled channels are not attached. Only chart-level containers are walked here;
            // axis-group markers are handled by AxisGroup.BindChannelToMarkerInternal, which
            // BindComplete calls.
            if (channel.Enabled)
            {
                // Bind to global markers
                foreach (Marker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                    marker.BindChannel(channel);

                // No internal -> "global channels have no internal channels"
            }
        }

        /// <summary>
        /// Unbind all channels with <see cref="ScopeClient.ClientChannel"/> from all markers
        /// </summary>
        protected virtual void UnbindChannelFromMarker()
        {
            // unbind from global channels
            foreach (Marker marker in this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                UnbindChannelFromMarker(marker);

            // unbind from channels in axisGroups
            foreach (AxisGroup aG in this.AxisGroups)
                aG.UnbindChannelFromMarkerInternal();

            // Property updaters are detached from the updater marker after the chart-level and
            // axis-group markers have released their channels.
            foreach (PropertyUpdater pu in GetPropertyUpdaters(this))
                UnbindChannelFromUpdateMarker(pu);
        }

        protected virtual void UnbindChannelFromMarker(Marker marker)
        {
            // Detaches every channel found under the axis groups from the given marker, the
            // reverse of the non-updater branch of BindChannelToMarker(Marker).
            foreach (Channel ch in this.AxisGroups.GetSubMember<Channel>())
                marker.UnbindChannel(ch);
        }

        /// <summary>
        /// Unbind a channel with its <see cref="ScopeClient.ClientChannel"/> from all markers
        /// </summary>
        /// <param name="channel">Channel, which should unbind from all markers</param>
        protected virtual void UnbindChannelFromMarker(Channel channel)
        {
            // unbind to global markers
            foreach (Marker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                if (!(marker is PropertyUpdaterMarker))
                    marker.UnbindChannel(channel);

            // No internal -> "global channels have no internal channels"
        }

        /// <summary>
        /// Unbind the client channels from the propertyUpdaterMarker
        /// </summary>
        /// <param name="marker">PropertyUpdaterMarker, from which the clientchannels should unbind</param>
        protected virtual void UnbindChannelFromUpdateMarker(PropertyUpdaterMarker marker)
        {
            // Reverse of BindChannelToUpdateMarker(PropertyUpdaterMarker). Updaters without a
            // client channel are skipped.
            foreach (PropertyUpdater pu in GetPropertyUpdaters(this))
                if (pu.ClientChannel != null)
                    marker.UnbindChannel(pu.ClientChannel);
        }

        /// <summary>
        /// Unbind the <see cref="ScopeClient.ClientChannel"/> from the property updates
        /// </summary>
        /// <param name="propertyUpdater"><see cref="PropertyUpdater"/> from which the <see cref="ScopeClient.ClientChannel"/> should unbind</param>
        protected virtual void UnbindChannelFromUpdateMarker(PropertyUpdater propertyUpdater)
        {
            // Uses the same lookup as the bind counterpart: the first container and its first
            // updater marker. If either is missing, nothing happens.
            MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();

            if (markerContainer != null)
            {
                PropertyUpdaterMarker marker = markerContainer.SubMember.OfType<PropertyUpdaterMarker>().FirstOrDefault();

                if (marker != null)
                {
                    if (propertyUpdater.ClientChannel != null)
                        marker.UnbindChannel(propertyUpdater.ClientChannel);
                }
            }
        }

        /// <summary>
        /// Unbind the <see cref="ScopeClient.ClientChannel"/> from the marker
        /// </summary>
        /// <param name="ClientChannels">Selected <see cref="ScopeClient.ClientChannel"/>, which should unbind from the marker</param>
        protected virtual void UnbindChannelFromMarker(IEnumerable<ScopeClient.ClientChannel> ClientChannels)
        {
            // unbind to global markers
            foreach (Marker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
                marker.UnbindChannel(ClientChannels);

            // No internal -> "global channels have no internal channels"
        }

        /// <inheritdoc/>
        protected internal override void OnDisplayWidthChanged()
        {
            // After the base method handles the new width, the display group of every repeat data
            // collector is repositioned, because _RefreshChartLayerDGPosition uses DisplayWidth in
            // both of its formulas.
            base.OnDisplayWidthChanged();
            RefreshChartLayerDGPositions();
        }

        private void RefreshChartLayerDGPositions()
        {
            // Visits every chart layer, including layers outside the display.
            foreach (ChartLayer chartLayer in GetChartLayers())
            {
                RefreshChartLayerDGPositions(chartLayer);
            }
        }

        private void RefreshChartLayerDGPositions(ChartLayer chartLayer)
        {
            foreach (RepeatDataCollector dataCollector in chartLayer.GetSubMember<RepeatDataCollector>())
            {
                RefreshChartLayerDGPosition(dataCollector);
            }
        }

        protected override void UpdateAfterSuppressRefreshLayer_Times()
        {
            // Applies positions that were deferred while layer refresh was suppressed. Only
            // collectors flagged with NeedDGPositionUpdate are repositioned, and each flag is
            // cleared afterwards.
            base.UpdateAfterSuppressRefreshLayer_Times();

            foreach (RepeatDataCollector dataCollector in GetChartLayers().GetSubMember<RepeatDataCollector>(x => x.NeedDGPositionUpdate))
            {
                RefreshChartLayerDGPosition(dataCollector);
                dataCollector.NeedDGPositionUpdate = false;
            }
        }

        private void RefreshChartLayerDGPosition(RepeatDataCollector dataCollector)
        {
            // The suppression check runs under RefreshLayerLock. While suppressed, the collector
            // is only flagged, and UpdateAfterSuppressRefreshLayer_Times applies the position
            // later. The repositioning itself runs outside the lock.
            lock (RefreshLayerLock)
            {
                if (SuppressRefreshLayer)
                {
                    dataCollector.NeedDGPositionUpdate = true;
                    return;
                }
            }

            // Requires a chart group; the collector's own DisplayGroup is not checked before
            // _RefreshChartLayerDGPosition.
            if (dataCollector != null && DisplayGroupChart != null)
            {
                _RefreshChartLayerDGPosition(dataCollector);
            }
        }


        /// <summary>
        /// Computes where a collector's own display group should start, from the chart window and
        /// the anchors of chart and collector, and returns the result of SetDGPosition. It returns
        /// false without moving anything when the chart anchor is at or after the end of the
        /// visible window.
        /// </summary>
        private bool _RefreshChartLayerDGPosition(RepeatDataCollector dataCollector)
        {
            if (dataCollector.ShowFullGraph)
            {
                // In full-graph mode, the collector shows its last fwidth of data, ending where
                // the chart window ends. The end is clipped to LayerEndTimestamp when a layer end
                // mode is active, and shifted by the difference of the two anchors. Example:
                // position 1000, width 500, fwidth 500, no clipping, collector anchor 300 and
                // chart anchor 200: time is 1500, so the result is 1500 - 500 + 100 = 1100.
                long fwidth = Math.Min(dataCollector.DisplayGroup.VisibleDisplayWidth, DisplayWidth);
                long time = CurrentChartPosition + DisplayWidth;
                // End time of chart
                if (LayerEndTimeRefreshMode != TimeRefreshMode.NoTime && LayerEndTimeRefreshMode > 0)
                {
                    time = Math.Min(CurrentChartPosition + DisplayWidth, LayerEndTimestamp);
                }
                return dataCollector.SetDGPosition(time - fwidth + (dataCollector.AnchorTimestamp - AnchorTimestamp));
            }
            else
            {
                // When the chart anchor lies left of the window, the collector's group is placed
                // at the same distance from its own anchor. It is moved back by the missing width
                // when EndTime - StartTime is shorter than DisplayWidth. Example: chart anchor
                // 200, collector anchor 50, position 1000: pos_ is 850; with a span of 400 and a
                // width of 500 the result is 750.
                if (AnchorTimestamp < CurrentChartPosition)
                {
                    long pos_ = dataCollector.AnchorTimestamp + (CurrentChartPosition - AnchorTimestamp);
                    long _cprw_ = EndTime - StartTime;

                    if (_cprw_ > DisplayWidth)
                    {
                        return dataCollector.SetDGPosition(pos_);
                    }
                    else
                    {
                        return dataCollector.SetDGPosition(pos_ - (DisplayWidth - _cprw_));
                    }
                }
                else if (AnchorTimestamp < CurrentChartPosition + DisplayWidth)
                {
                    return dataCollector.SetDGPosition(dataCollector.AnchorTimestamp);
                }
            }
            return false;
        }

        /// <summary>
        /// The InsideDisplayChanged event of each added layer is hooked, so a layer that enters the
        /// display gets its collectors repositioned. RemovedChartLayer detaches the handler again.
        /// </summary>
        protected override void AddedChartLayer(ChartLayer chartLayer)
        {
            base.AddedChartLayer(chartLayer);
            if (chartLayer != null)
            {
                chartLayer.InsideDisplayChanged += ChartLayer_InsideDisplayChanged;
            }

        }

        protected override void RemovedChartLayer(ChartLayer chartLayer)
        {
            base.RemovedChartLayer(chartLayer);
            if (chartLayer != null)
            {
                chartLayer.InsideDisplayChanged -= ChartLayer_InsideDisplayChanged;
            }
        }

        private void ChartLayer_InsideDisplayChanged(object sender, EventArgs e)
        {
            ChartLayer chartLayer = sender as ChartLayer;
            // Only a layer that becomes inside the display is repositioned; a layer leaving the
            // display needs no action here.
            if (chartLayer != null && chartLayer.InsideDisplay)
            {
                RefreshChartLayerDGPositions(chartLayer);
            }
        }

        private void _RefreshChartLayerPositions()
        {
            // The inside-display state is refreshed for every layer. Visible width and collector
            // positions are refreshed only in Record or AutoStop state, or in any state for which
            // IsReply is true.
            bool prs = ScopeState == ScopeViewState.Record || ScopeState == ScopeViewState.AutoStop || ScopeState.IsReply();
            foreach (ChartLayer chartLayer in GetChartLayers())
            {
                RefreshInsideDisplay(chartLayer);
                if (prs)
                {
                    RefreshChartLayerVisibleDW(chartLayer);
                    RefreshChartLayerDGPositions(chartLayer);
                }
            }
        }

        #endregion ConnectableChart Methods

        #region UserControlChart Methods
        // YTChart
        // XYChart
        // TableChart
        /// <summary>
        /// Connect Chart to the ScopeController subsystem
        /// </summary>
        internal virtual void Connect(ScopeClient.TcAdsScopeClient Client, bool delayedAutoStart = false)
        {
            // Reconnecting first drops the previous group through Disconnect(null). No client is
            // passed, so the RemoveGroup calls for the old groups are skipped while the groups are
            // still disposed.
            if (Connected)
                this.Disconnect(null);

            // Assigning the group runs OnDisplayGroupChartChanged, which hooks the events and sets
            // the width before any binding takes place.
            DisplayGroupChart = Client.CreateGroup(_DisplayMode);

            // bind images
            foreach (var marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()))
                marker.Connect(Client);

            // Image markers in the chart's own containers and the overview chart connect to the
            // client directly rather than through the chart group.
            OverviewChart?.Connect(Client);

            // Channels are bound first, then client markers are created and bound, and then
            // channels are attached to markers. BindChannels throws if CreateGroup returned no
            // group.
            BindChannels();
            BindMarker();

            BindChannelToMarker();
            SetDisplayWidth();
            // delayedAutoStart skips AutoStartDisplay here; everything else in Connect still runs.
            if (!delayedAutoStart)
            {
                AutoStartDisplay();
            }

            // A repeat collector without a group of its own gets one bound to the chart's
            // channels, sized to the chart width and resolution, and then positioned. Collectors
            // that already have a group are left alone.
            foreach (ChartLayer chartLayer in GetChartLayers())
            {
                if (DisplayGroupChart != null)
                {
                    foreach (RepeatDataCollector dataCollector in chartLayer.GetSubMember<RepeatDataCollector>(x => x.DisplayGroup == null))
                    {
                        dataCollector.DisplayGroup = CreateLayerGroup();
                        dataCollector.DisplayGroup.SetDisplayWidth(DisplayWidth, Resolution);
                        RefreshChartLayerDGPosition(dataCollector);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a <see cref="ScopeClient.DisplayGroup"/> connected to the RefChannels
        /// </summary>
        /// <returns></returns>
        internal virtual ScopeClient.DisplayGroup CreateLayerGroup()
        {
            // Returns null while disconnected or when the chart group has no connected client. The
            // new group uses the chart's display mode. It binds the ScopeChannels of each enabled,
            // bound channel, skipping channels with any null entry among their scope channels.
            if (DisplayGroupChart != null && DisplayGroupChart.ConnectedClient != null)
            {
                ScopeClient.DisplayGroup dataCollectorDisplayGroup = DisplayGroupChart.ConnectedClient.CreateGroup(_DisplayMode);

                foreach (Channel channel in Channels)
                {
                    if (DisplayGroupChart != null && channel.Enabled && channel.Binded)
                    {
                        if (!channel.ScopeChannels.Any(x => x == null))
                        {
                            dataCollectorDisplayGroup.BindChannel(channel.ScopeChannels, channel.BindedSampleTimePrioChannel);
                        }
                    }
                }

                return dataCollectorDisplayGroup;
            }
            return null;
        }

        /// <summary>
        /// Disconnect the ScopeController subsystem af the Chart
        /// </summary>
        /// <param name="Client"></param>
        internal void Disconnect(ScopeClient.TcAdsScopeClient Client)
        {
            // Does nothing when not connected. It unbinds markers and detaches channels from
            // markers, then flags channels and updaters unbound. Next it removes and disposes the
            // chart group, image marker resources and every collector group. Finally it clears the
            // data, disconnects the overview, and drops the undo stack.
            if (Connected)
            {
                // unbind markers
                UnbindMarker();
                UnbindChannelFromMarker();

                // Channels are only notified and flagged unbound, without unbinding them on the
                // group; their binding ends with the group disposed below. Client channels are not
                // reset here.
                foreach (Channel ch in Channels.Where(x => x.Binded))
                {
                    ChannelBindingChanged?.Invoke(this, new ChannelBindedArgs(ch, false));
                    ch.Binded = false;
                }

                foreach (PropertyUpdater pU in GetPropertyUpdaters(this))
                {
                    pU.Binded = false;
                }

                // Setting the property to null after Dispose detaches the four event handlers and
                // makes Connected false.
                if (DisplayGroupChart != null)
                {
                    Client?.RemoveGroup(DisplayGroupChart.ClientHandle);
                    DisplayGroupChart.Dispose();
                    DisplayGroupChart = null;
                }

                foreach (var marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()))
                    marker.DisConnect(Client);


                // Collector groups are removed and disposed the same way. With a null Client,
                // RemoveGroup is skipped but Dispose still runs, and each collector's DisplayGroup
                // is set to null so the next Connect creates a new one.
                foreach (RepeatDataCollector repeatDataCollector in GetChartLayers().GetSubMember<RepeatDataCollector>())
                {
                    if (repeatDataCollector.DisplayGroup != null)
                    {
                        Client?.RemoveGroup(repeatDataCollector.DisplayGroup.ClientHandle);
                        repeatDataCollector.DisplayGroup.Dispose();
                        repeatDataCollector.DisplayGroup = null;
                    }
                }

                Clear(true);
                OverviewChart?.Disconnect(Client);

                // The undo history of this chart is discarded on disconnect, and both the undo and
                // redo flags are cleared.
                if (UndoStackNamespace != null)
                    ProjectBase.UndoRedoManager.Instance.RemoveStack(UndoStackNamespace);
                this.UndoPossible = false;
                this.RedoPossible = false;
            }
        }

        /// <summary>
        /// Gets the disaply groups.
        /// </summary>
        /// <returns>List of <see cref="DisplayGroup"/></returns>
        internal IEnumerable<ScopeClient.DisplayGroup> GetDisplayGroups()
        {
            // Lazily yields the chart group, the overview group, the groups of every image marker,
            // and each collector group that exists. Parts that are not connected are skipped, so
            // the sequence can be empty.
            if (DisplayGroupChart != null)
                yield return DisplayGroupChart;

            if (OverviewChart != null && OverviewChart.DisplayGroupOverview != null)
                yield return OverviewChart.DisplayGroupOverview;

            foreach (ImageMarker marker in this.GetAllSubMemberMarker<ImageMarker>())
            {
                foreach (ScopeClient.DisplayGroup dg in marker.GetDisplayGroups())
                    yield return dg;
            }

            foreach (RepeatDataCollector repeatDataCollector in GetChartLayers().GetSubMember<RepeatDataCollector>(x => x.DisplayGroup != null))
            {
                yield return repeatDataCollector.DisplayGroup;
            }
        }
        #endregion UserControlChart Methods

        #region Control Methods
        /// <inheritdoc />
        protected override void RefreshAfterSuspend()
        {
            // The width is pushed to the group only when the group's width differs from the
            // chart's, before the base refresh runs.
            if (DisplayGroupChart != null && DisplayGroupChart.DisplayWidth != DisplayWidth)
                SetDisplayWidth();

            base.RefreshAfterSuspend();
        }

        /// <inheritdoc />
        protected override void SetDisplayWidth()
        {
            // The width returned by SetDisplayWidth(DisplayGroupChart) becomes the chart's
            // DisplayWidth before the parameterless base method runs.
            this.DisplayWidth = SetDisplayWidth(DisplayGroupChart);
            base.SetDisplayWidth();
        }

        /// <inheritdoc />
        public override void Scroll(Direction direction, long shifttime)
        {
            try
            {
                // Scrolling is ignored while live or while ProjectState is below 50.
                if (this.ProjectState < 50 || Live)
                    return;


                // The shift is raised to at least one sample width of the group.
                if (shifttime < DisplayGroupChart.SampleWidth)
                    shifttime = DisplayGroupChart.SampleWidth;

                if (direction == Direction.Forward)
                {
                    // A forward shift past the recorded end is not scrolled. Instead the window is
                    // clamped so its right edge sits at EndTime. Example: EndTime 10000, width
                    // 2000, position 7500, shift 1000: 10500 exceeds 10000, so the position
                    // becomes 8000.
                    if (PositionAbsolute + DisplayWidth + shifttime > (long)DisplayGroupChart.EndTime)
                    {
                        PositionAbsolute = (long)DisplayGroupChart.EndTime - DisplayWidth;
                        return;
                    }

                    _Scroll(true, shifttime);
                }
                else
                {
                    // A backward shift larger than the current offset snaps the offset to 0
                    // instead of requesting a frame.
                    if (PositionOffset < shifttime)
                    {
                        PositionOffset = 0;
                        return;
                    }
                    _Scroll(false, shifttime);
                }
            }
            catch (Exception ex)
            {
                // Any exception is passed to Errorhandler instead of propagating to the caller.
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Asks the group for a frame shifted forward or backward by shifttime. Subclasses can
        /// change how this request is made.
        /// </summary>
        protected virtual void _Scroll(bool forward, long shifttime)
        {
            DisplayGroupChart.GetFrame(forward, shifttime);
        }

        /// <inheritdoc />
        public override void RenewDisplay()
        {
            try
            {
                // Refreshes only in states at or above Running in the enum's order: the chart
                // group, the overview and the values of chart-level image markers. Exceptions go
                // to Errorhandler.
                if (ScopeState >= ScopeViewState.Running)
                {
                    DisplayGroupChart?.GetDisplay();
                    OverviewChart?.GetDisplay();
                    foreach (ImageMarker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()))
                        marker.RefreshValue();
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <inheritdoc />
        public override void GetDisplay()
        {
            if (DisplayGroupChart != null)
            {
                // Runs only in Record state or in states for which IsReply is true. While data
                // retrieval is suspended, the request is stored in _RefreshAfterSuspend instead of
                // being executed.
                if (ScopeState == ScopeViewState.Record || ScopeState.IsReply())
                {
                    if (this.SuspendGetData)
                    {
                        _RefreshAfterSuspend = true;
                        return;
                    }

                    // A live display is stopped while the frame is requested. It is restarted
                    // afterwards if it was live or if isLiveBeforeAcquisitionUpdate was set, and
                    // that flag is reset on every pass through this branch.
                    bool isLive = Live;
                    if (Live)
                    {
                        StopDisplay();
                    }

                    DisplayGroupChart.GetDisplay();

                    foreach (ImageMarker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()))
                        marker.RefreshValue();

                    foreach (ChartLayer chartLayer in GetChartLayers())
                    {
                        // Repeat collectors are refreshed only for layers inside the display, but
                        // reference collectors are refreshed for every layer.
                        if (chartLayer.InsideDisplay)
                        {
                            foreach (RepeatDataCollector repeatDataCollector in chartLayer.GetSubMember<RepeatDataCollector>())
                            {
                                repeatDataCollector.GetDisplay();
                            }
                        }
                        foreach (RefDataCollector refDataCollector in chartLayer.GetSubMember<RefDataCollector>())
                        {
                            refDataCollector.RefreshDisplayData();
                        }
                    }

                    if (isLive || isLiveBeforeAcquisitionUpdate)
                    {
                        StartDisplay();
                    }

                    isLiveBeforeAcquisitionUpdate = false;
                }
            }
        }

        /// <inheritdoc />
        public override Tuple<long, object> GetAcquisitionData(long timestamp, Acquisition acquisition)
        {
            ScopeClient.DisplayGroup dg = null;
            // Only the chart group is consulted. Null is returned when no group exists or the
            // acquisition's client channel is not bound to it.
            if (DisplayGroupChart != null && DisplayGroupChart.IsBind(acquisition.ScopeClientChannel))
            {
                dg = DisplayGroupChart;
            }
            if (dg != null)
            {
                return dg.PickDataAndTime(timestamp, acquisition.ScopeClientChannel);
            }
            return null;
        }

        /// <inheritdoc />
        public override void HighlightTriggerGroup(TriggerGroup triggerGroup)
        {
            if (triggerGroup.Visible)
            {
                // Picks the latest release time before the group's EndTime, or the latest one at
                // all while disconnected. Live display is stopped and the window is centred on
                // that time. Example: release time 5000 and width 2000 give position 4000.
                TriggerReleaseInfo releaseInfo =
                    triggerGroup.GetTriggerReleaseInfos().OrderBy(x => x.ReleaseTime).LastOrDefault(x => DisplayGroupChart == null || x.ReleaseTime < DisplayGroupChart.EndTime);
                if (releaseInfo != null)
                {
                    StopDisplay();
                    long pos = releaseInfo.ReleaseTime - DisplayWidth / 2;
                    if (pos != PositionAbsolute)
                    {
                        PositionAbsolute = pos;
                    }
                }
            }
        }

        internal override void _StartDisplay(bool StartOverview)
        {
            // While data retrieval is suspended nothing starts. In IsReply states a refresh is
            // queued, otherwise a start is queued. The base method still runs in both branches.
            if (SuspendGetData)
            {
                if (ScopeState.IsReply())
                {
                    _RefreshAfterSuspend = true;
                }
                else
                {
                    _StartAfterSuspend = true;
                }
            }
            else
            {
                // The group is started only when the chart is not live, is connected, is in Record
                // state, and has at least one enabled channel.
                if (!Live && DisplayGroupChart != null && ScopeState == ScopeViewState.Record)
                {
                    if (Channels.Any(x => x.Enabled))
                    {
                        SetDisplayWidth();
                        try
                        {
                            DisplayGroupChart.StartDisplay();
                        }
                        catch (ScopeClient.ScopeClientException ex) when (ex.ErrorCode == ScopeClient.ScopeClientErrorCode.DisplayWidthToSmall)
                        {
                            // If the group rejects the width as too small, the chart falls back to
                            // a width of 1000000, raises a warning, and retries once. A second
                            // failure propagates to the caller.
                            DisplayWidth = 1000000;
                            RaiseMessage(Properties.Resource.Chart_StartDisplay_Display_width_to_small_to_Start_the_Display__DisplayWidth_set_to_100ms_, ProjectBase.MessageEventArgs.MessageType.Warning);
                            DisplayGroupChart.StartDisplay();
                        }
                    }
                }

                // Live ghosts of repeat collectors start whenever retrieval is not suspended, even
                // if the chart group was not started above.
                foreach (RepeatDataCollector repeatDataCollector in GetChartLayers().GetSubMember<RepeatDataCollector>())
                {
                    repeatDataCollector.StartLiveGhost();
                }
            }
           
            base._StartDisplay(StartOverview);
        }

        internal override void _StopDisplay()
        {
            // The group is stopped only in Record state, while the base stop always runs.
            if (DisplayGroupChart != null && ScopeState == ScopeViewState.Record)
            {
                DisplayGroupChart.StopDisplay();
            }

            base._StopDisplay();
        }
        #endregion Control Methods

        protected internal override void RefreshAfterWidthChange(bool isLive)
        {
            // Live: the display is restarted so it uses the new width. Otherwise the window is
            // clamped to the group's end, and in that case GetDisplay is not called here. Example:
            // EndTime 10000, position 9000, width 2000: 11000 exceeds 10000, so the position
            // becomes 8000.
            if (isLive)
            {

                StartDisplay();
            }
            else
            {
                if (DisplayGroupChart != null && (PositionAbsolute + DisplayWidth) > (long)DisplayGroupChart.EndTime)
                {
                    PositionAbsolute = (long)DisplayGroupChart.EndTime - DisplayWidth;
                    return;
                }
                GetDisplay();
            }
        }

        protected internal override void OnLiveChanged()
        {
            // Starts or stops the group only when its live state differs from the chart's, so
            // repeated notifications do not restart it.
            if (DisplayGroupChart != null && DisplayGroupChart.Live != Live)
            {
                if (Live)
                    DisplayGroupChart.StartDisplay();
                else
                    DisplayGroupChart.StopDisplay();
            }

            base.OnLiveChanged();
        }

        protected internal override bool OnDisplayWidthValidating(long value)
        {
            // While live, a width below the group's LiveDisplayWidthMinimum is rejected and the
            // minimum is assigned instead.
            if (DisplayGroupChart != null && Live && value < ScopeClient.DisplayGroup.LiveDisplayWidthMinimum)
            {
                DisplayWidth = ScopeClient.DisplayGroup.LiveDisplayWidthMinimum;
                return false;
            }

            return base.OnDisplayWidthValidating(value);
        }

        protected internal override bool OnPositionAbsoluteValidating(long value)
        {
            // Negative positions are always rejected.
            if (value < 0)
                return false;

            if (!Live)
            {
                // When not live and a master chart is set, only the master's own position is
                // accepted.
                if (CMasterChart != null && CMasterChart.PositionAbsolute != value)
                    return false;
            }

            if (DisplayGroupChart != null)
            {
                // A window that ends past the group's EndTime is replaced by EndTime -
                // DisplayWidth, when the value is after RecordStartTime and no MasterChart is set.
                // In Record state an extra 10000000 is allowed, and while live the width is not
                // added. Example: not live, Record, EndTime 50000000, width 2000000, value
                // 60000000: 62000000 exceeds 60000000, so the position becomes 48000000.
                if (((value + (Live ? 0 : DisplayWidth)) > (long)DisplayGroupChart.EndTime + ((ScopeState == ScopeViewState.Record) ? 10000000 : 0)) &&
                value > (long)DisplayGroupChart.RecordStartTime &&
                MasterChart == Guid.Empty)
                {
                    PositionAbsolute = (long)DisplayGroupChart.EndTime - DisplayWidth;
                    return false;
                }

                // Positions before the record start snap to RecordStartTime and are rejected.
                if (value < (long)DisplayGroupChart.RecordStartTime)
                {
                    PositionAbsolute = (long)DisplayGroupChart.RecordStartTime;
                    return false;
                }
            }

            return base.OnPositionAbsoluteValidating(value);
        }

        protected internal override void OnPositionAbsoluteChanged()
        {
            base.OnPositionAbsoluteChanged();

            // Positions set from a display frame (SetPositionBYDisplayFrame) do not move the group
            // again. Otherwise, when not live in Record, AutoStop or IsReply states, the group
            // jumps to the new position and fetches a frame, or queues the fetch while suspended.
            if (!SetPositionBYDisplayFrame)
            {
                if (DisplayGroupChart != null && !Live)
                {
                    if (ScopeState == ScopeViewState.Record || ScopeState == ScopeViewState.AutoStop || ScopeState.IsReply())
                    {
                        DisplayGroupChart.Goto(PositionAbsolute, false);
                        if (!SuspendGetData)
                            DisplayGroupChart.GetDisplay();
                        else
                            _RefreshAfterSuspend = true;
                    }
                }
            }

            // Layer positions are refreshed on every position change, whatever the branch above
            // did.
            _RefreshChartLayerPositions();
        }

        protected internal override void OnAssignedCoreChanged()
        {
            // Keeps the group's Core in step with the chart; OnDisplayGroupChartChanged copies it
            // for groups assigned later.
            if (DisplayGroupChart != null)
                DisplayGroupChart.Core = AssignedCore;

            base.OnAssignedCoreChanged();
        }

        // Events

        protected override void OnSubMemberAdded(ProjectBase.MeasurementMemberBase Added)
        {
            base.OnSubMemberAdded(Added);

            // For a channel, hooks the unbind, rebind and time-pick events and binds it
            // completely. Chart layers it has no ChannelLayer for are collected first, and a
            // ChannelLayer is then added for each of them.
            if (Added is Channel ch)
            {
                ch.UnbindChannel += Channel_UnbindChannel;
                ch.RebindChannel += Channel_RebindChannel;

                ch.GetTime += Ch_GetTime;

                BindComplete(ch);

                List<ChartLayer> addChartLayers = new List<ChartLayer>();
                foreach (ChartLayer chartLayer in GetChartLayers())
                {
                    if (!ch.GetSubMember<ChannelLayer>().Any(x => x.RelatedChartLayer == chartLayer.Guid))
                    {
                        addChartLayers.Add(chartLayer);
                    }
                }

                foreach (ChartLayer chartLayer in addChartLayers)
                {
                    ch.AddMember(new ChannelLayer(chartLayer.Guid));
                }

                ch.SampleTimePrioMaxAcquisitions = PrioSampleTimeIndex_MaxAcquisitions();
            }
            else if (Added is PropertyUpdaterMarker pMarker)
            {
                // A property updater marker is only passed to BindMarker; its channels are
                // attached when property updaters are added.
                BindMarker(pMarker);
            }
            else if (Added is TimeMarker timeMarker)
            {
                // A time marker in a chart-level container is attached to all axis-group channels;
                // otherwise each axis group attaches its own channels to it. When running, the
                // group refreshes the marker's values at once.
                BindMarker(timeMarker);

                // Bind marker with all AxisGroups
                if (subMember.OfType<MarkerContainer>().Any(x => x.Contains(timeMarker)))
                {
                    BindChannelToMarker(timeMarker);
                }
                else
                {
                    foreach (AxisGroup aG in AxisGroups)
                        aG.BindChannelToMarkerInternal(timeMarker);
                }

                if (ScopeState >= ScopeViewState.Running)
                    DisplayGroupChart?.RefreshMarkerValues(timeMarker.ClientMarker);

                // Bind Marker with ImageAcquisition of connected image and image with ConnectToMarker (only, if image marker are inserted)
                if (timeMarker is ImageMarker marker && marker.ImageAcquisition != null)
                    BindChannelToMarker(marker);
            }
            else if (Added is Marker marker)
            {
                // Other markers are attached to channels only if they have a client marker after
                // BindMarker. Their values are then refreshed regardless of the scope state.
                BindMarker(marker);

                if (marker.ClientMarker != null)
                {
                    // Bind marker with all AxisGroups
                    if (subMember.OfType<MarkerContainer>().Any(x => x.Contains(marker)))
                    {
                        BindChannelToMarker(marker);
                    }
                    else
                    {
                        foreach (AxisGroup aG in AxisGroups)
                            aG.BindChannelToMarkerInternal(marker);
                    }

                    DisplayGroupChart?.RefreshMarkerValues(marker.ClientMarker);
                }
            }
            else if (Added is PropertyUpdater pU)
            {
                // Makes sure a marker container exists. An existing updater marker receives pU
                // through AddUpdater; when none exists, a new one is added to the container.
                MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (markerContainer == null)
                {
                    markerContainer = new MarkerContainer();
                    this.AddMember(markerContainer);
                }

                if (markerContainer != null)
                {
                    PropertyUpdaterMarker updaterMarker = markerContainer.SubMember.OfType<PropertyUpdaterMarker>().FirstOrDefault();
                    if (updaterMarker == null)
                    {
                        markerContainer.AddMember(new PropertyUpdaterMarker());
                    }
                    else
                    {
                        updaterMarker.AddUpdater(pU);
                    }
                }

                // The updater is bound and attached to the updater marker, and the reference
                // interpreter events are hooked. The direct call to the changed handler then
                // subscribes to the current interpreter's acquisition events; its own Bind is
                // skipped when pU is already bound.
                Bind(pU);

                BindChannelToUpdateMarker(pU);

                pU.ReferenceAcquisitionInterpreterChanging += PropertyUpdater_ReferenceAcquisitionInterpreterChanging;
                pU.ReferenceAcquisitionInterpreterChanged += PropertyUpdater_ReferenceAcquisitionInterpreterChanged;

                PropertyUpdater_ReferenceAcquisitionInterpreterChanged(pU, EventArgs.Empty);
            }
        }

        protected override void OnSubMemberRemoved(ProjectBase.MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);

            if (Removed is Channel ch)
            {
                // Reverse of the add path: handlers are detached, the channel is unbound
                // completely, and all of its ChannelLayer members are removed.
                ch.UnbindChannel -= Channel_UnbindChannel;
                ch.RebindChannel -= Channel_RebindChannel;
                ch.GetTime -= Ch_GetTime;

                UnbindComplete(ch);
                ch.RemoveMemberRange(ch.GetSubMember<ChannelLayer>().ToArray());
            }
            else if (Removed is Marker marker)
            {
                // A removed marker loses its client marker and values. Then it is detached from
                // the updaters' client channels or from the axis-group channels, depending on its
                // kind.
                UnbindMarker(marker);

                if (marker is PropertyUpdaterMarker pMarker)
                {
                    UnbindChannelFromUpdateMarker(pMarker);
                }
                else
                {
                    UnbindChannelFromMarker(marker);
                }

            }
            else if (Removed is PropertyUpdater pU)
            {
                // After unbinding and removing both subscriptions, the changing handler is called
                // directly so it unsubscribes from the interpreter's acquisition events. The
                // updater marker is removed once no updater is connected to it.
                Unbind(pU);
                UnbindChannelFromUpdateMarker(pU);

                pU.ReferenceAcquisitionInterpreterChanging -= PropertyUpdater_ReferenceAcquisitionInterpreterChanging;
                pU.ReferenceAcquisitionInterpreterChanged -= PropertyUpdater_ReferenceAcquisitionInterpreterChanged;

                PropertyUpdater_ReferenceAcquisitionInterpreterChanging(pU, EventArgs.Empty);

                MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (markerContainer != null)
                {
                    PropertyUpdaterMarker updaterMarker = markerContainer.SubMember.OfType<PropertyUpdaterMarker>().FirstOrDefault();
                    if (updaterMarker != null)
                    {
                        updaterMarker.RemoveUpdater(pU);
                        if (!updaterMarker.IsAnyPropertyUpdaterConnected())
                        {
                            markerContainer.RemoveMember(updaterMarker);
                        }
                    }
                }
            }
        }

        protected override void AddedRepeatDataCollector(RepeatDataCollector dataCollector)
        {
            base.AddedRepeatDataCollector(dataCollector);
            if (dataCollector != null)
            {
                // The collector is positioned once with whatever group it has. If it has none, it
                // gets a new layer group, is repositioned, sized and limited to its visible width,
                // and fetches data when running. CreateLayerGroup returns null while disconnected,
                // hence the null-conditional SetDisplayWidth.
                RefreshChartLayerDGPosition(dataCollector);
                dataCollector.AnchorTimestampChanged += DataCollector_AnchorTimestampChanged;

                if (dataCollector.DisplayGroup == null)
                {
                    dataCollector.DisplayGroup = CreateLayerGroup();
                    RefreshChartLayerDGPosition(dataCollector);
                    dataCollector.DisplayGroup?.SetDisplayWidth(DisplayWidth, Resolution);
                    RefreshChartLayerVisibleDW(dataCollector);
                    if (ScopeState >= ScopeViewState.Running)
                    {
                        dataCollector.GetDisplay();
                    }
                }
            }
        }

        protected override void RemovedRepeatDataCollector(RepeatDataCollector dataCollector)
        {
            base.RemovedRepeatDataCollector(dataCollector);
            if (dataCollector != null)
            {
                // Detaches the anchor handler that AddedRepeatDataCollector attached.
                dataCollector.AnchorTimestampChanged -= DataCollector_AnchorTimestampChanged;
            }
        }

        protected internal override void OnAnchorTimestampChanged()
        {
            base.OnAnchorTimestampChanged();
            // Collector positions depend on the chart anchor in both formulas of
            // _RefreshChartLayerDGPosition, so all of them are recomputed.
            RefreshChartLayerDGPositions();
        }

        protected override void RepeatDataCollector_ShowFullGraphChanged(object sender, EventArgs e)
        {
            base.RepeatDataCollector_ShowFullGraphChanged(sender, e);
            // ShowFullGraph selects the formula in _RefreshChartLayerDGPosition, so every
            // collector is repositioned.
            RefreshChartLayerDGPositions();
        }

        protected override long UpdateLayerData_CalcDataTimestamp(TimeMarker timeMarker)
        {
            // Returns the marker time relative to an offset; when not live this is TimePosition
            // minus AnchorTimestamp. While live, the connected marker in RelatedMember mode
            // returns 0, and an unattached marker computes its time from the last frame start and
            // the width. In ParentTimeOffset mode the frame start replaces the anchor as offset.
            // Example: live, ParentTimeOffset, attached marker at 7000, frame start 5000: result
            // 2000.
            long time = timeMarker.TimePosition;
            long offset = AnchorTimestamp;
            if (Live)
            {
                if (TimeRefreshMode == TimeRefreshMode.RelatedMember && ConnectedTimeMember == timeMarker)
                {
                    return 0;
                }
                if (!timeMarker.AttachToAxis)
                {
                    time = timeMarker.CalcTimePosition(frameDisplayStartTime, DisplayWidth);
                }
                
                if (TimeRefreshMode == TimeRefreshMode.ParentTimeOffset)
                {
                    offset = frameDisplayStartTime;
                }
               
            }
            return time - offset;
        }

        // Event Handler

        private void DisplayGroup_DisplayEvent(object sender, ScopeClient.DisplayFrameEventArgs e)
        {
            try
            {
                // Layer refresh is suppressed for the whole frame, and the finally block ends the
                // suppression even when processing fails.
                StartSuppressRefreshLayer();

                // RecordTime is the frame end minus the record start. The frame start is stored
                // for CurrentChartPosition and UpdateLayerData_CalcDataTimestamp.
                RecordTime = e.EndTime - e.StartRecordTime;
                this.frameDisplayStartTime = e.DisplayStartTime;

                // Chart times are set for time-only frames, or when neither the chart nor the
                // group is live. RefreshChartTimes is invoked first only while the position is 0.
                if (e.RefreshTimeOnly || (!Live && !DisplayGroupChart.Live))
                {
                    if (PositionAbsolute == 0)
                    {
                        RefreshChartTimes?.Invoke(e.StartRecordTime, e.EndTime, e.DisplayStartTime);
                    }
                    SetChartTimes(e.StartRecordTime, e.EndTime, e.DisplayStartTime);
                }

                if (!e.RefreshTimeOnly)
                {
                    if (Live)
                    {
                        // While live, a frame starting elsewhere than PositionAbsolute moves
                        // anchors. In ParentTimeOffset mode the anchor offset follows the frame
                        // start. In RelatedMember mode, unattached connected time markers are
                        // recomputed from it. Each repeat collector applies its own mode the same
                        // way.
                        if (e.DisplayStartTime != PositionAbsolute)
                        {
                            if (TimeRefreshMode == TimeRefreshMode.ParentTimeOffset)
                            {
                                UpdateAnchorTimestamp_Offset(e.DisplayStartTime);
                            }
                            else if (TimeRefreshMode == TimeRefreshMode.RelatedMember)
                            {
                                if (ConnectedTimeMember is TimeMarker axisMarker1 && !axisMarker1.AttachToAxis)
                                {
                                    axisMarker1.UpdateTimePosition(e.DisplayStartTime, DisplayWidth);
                                }
                                if (LayerEndConnectedTimeMember is TimeMarker axisMarker2 && !axisMarker2.AttachToAxis)
                                {
                                    axisMarker2.UpdateTimePosition(e.DisplayStartTime, DisplayWidth);
                                }
                            }

                            foreach (RepeatDataCollector repeatDataCollector in GetSubMember<ChartLayer, RepeatDataCollector>())
                            {
                                if (repeatDataCollector.TimeRefreshMode == TimeRefreshMode.ParentTimeOffset)
                                {
                                    repeatDataCollector.UpdateAnchorTimestamp_Offset(e.DisplayStartTime);
                                }
                                else if (repeatDataCollector.TimeRefreshMode == TimeRefreshMode.RelatedMember)
                                {
                                    if (repeatDataCollector.ConnectedTimeMember is TimeMarker axisMarker && !axisMarker.AttachToAxis)
                                    {
                                        axisMarker.UpdateTimePosition(e.DisplayStartTime, DisplayWidth);
                                    }
                                }
                            }
                        }

                        if (ScopeState == ScopeViewState.Record || ScopeState == ScopeViewState.AutoStop || ScopeState.IsReply())
                        {
                            // Inside-display state and collector positions are refreshed in
                            // Record, AutoStop or IsReply states, except for a YTChart in
                            // overwrite mode.
                            if (!(this is YTChart && (this as YTChart).DisplayOverwriteMode))
                            {
                                foreach (ChartLayer chartLayer in GetChartLayers())
                                {
                                    RefreshInsideDisplay(chartLayer);
                                    RefreshChartLayerDGPositions(chartLayer);
                                }
                            }
                        }
                    }

                    // RefreshChartTimes is invoked for every data frame, and a non-null result
                    // raises ChartPositionChanged with the returned pair.
                    Tuple<long, long> cpos = RefreshChartTimes?.Invoke(e.StartRecordTime, e.EndTime, e.DisplayStartTime);
                    if (cpos != null)
                    {
                        RaiseChartPositionChanged(new ChartTimePosEventArgs(cpos.Item1, cpos.Item2));
                    }

                    // Every enabled channel of every axis group is offered every channel frame,
                    // and CheckFrame decides which frames it accepts. The data window passed on is
                    // the frame start plus DisplayWidth. Errors are handled per channel, so one
                    // failing channel does not stop the others.
                    foreach (var axisItem in this.GetSubMember<AxisGroup>().ToArray())
                    {
                        foreach (Channel chan in axisItem.GetSubMember<Channel>(x => x.Enabled).ToArray())
                        {
                            try
                            {
                                foreach (ScopeClient.DisplayFrameEventArgs.ChannelFrame dispChannel in e.ChannelFrames)
                                {
                                    if (chan.CheckFrame(dispChannel))
                                        AddDataToChannel(dispChannel, e.Forward ? Direction.Forward : Direction.Reverse, e.ClearDisplay, e.DisplayStartTime, e.DisplayStartTime + DisplayWidth, chan);
                                }
                            }
                            catch (Exception ex)
                            {
                                Errorhandler(ex);
                            }
                        }
                    }
                }

                // The frame-ended notification is raised for time-only frames too. Any exception
                // in this handler is logged rather than rethrown.
                RaiseDisplayFrameEnded();
            }
            catch (Exception exc)
            {
                LoggingManager.LogLine(new ScopeLog(Properties.Resource.Chart_DisplayGroup_DisplayEvent_Error_in_ScopeViewControlChart_NewDisplayFrame + " -> " + exc.Message, Severity.Error, category: "Scope View", data: this, nameSpace: this.Namespace));
            }
            finally
            {
                EndSuppressRefreshLayer();
            }
        }

        private void DisplayGroup_LiveEvent(object sender, ScopeClient.DisplayLiveEventArgs e)
        {
            // The chart's Live follows the group, except that in IsReply states it is forced back
            // to false. Overload errors are reported only outside those states.
            Live = e.Live;

            if (e.Overload && !ScopeState.IsReply())
                Errorhandler(new ApplicationException(string.Format(this.GetMessageDisplayOverload(), Name)));

            if (ScopeState.IsReply())
                Live = false;
        }

        protected virtual string GetMessageDisplayOverload()
        {
            // Chooses the overload message from the group's record sample times. The general text
            // is used when the maximum is below 10000000 or under 100 times the minimum, otherwise
            // Exception_Message_DisplayOverload_Difference. Example: maximum 20000000 and minimum
            // 100000 give a ratio of 200, so the second text.
            if (DisplayGroupChart.maxRecordSampleTime < 10000000 ||
                (DisplayGroupChart.maxRecordSampleTime / DisplayGroupChart.minRecordSampleTime) < 100)
            {
                return Properties.Resource.Exception_Message_DisplayOverload;
            }
            return Properties.Resource.Exception_Message_DisplayOverload_Difference;
        }

        private void DisplayGroup_MarkerEvent(object sender, ScopeClient.MarkerFrameEventArgs e)
        {
            foreach (ScopeClient.MarkerFrameEventArgs.MarkerFrame markerFrame in e.MarkerFrames)
            {
                // An empty frame (no channels or no values) clears every marker, in axis groups
                // and at chart level, whose client marker matches the frame.
                if (markerFrame.Channels == null || markerFrame.Channels.Count == 0 || markerFrame.Values == null || ((List<object>)markerFrame.Values).Count == 0)
                {
                    foreach (Marker marker in subMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>().SelectMany(m => m.SubMember.OfType<Marker>())).Where(x => x.ClientMarker == markerFrame.Marker))
                        marker.ClearValues(true);

                    foreach (Marker marker in this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Where(x => x.ClientMarker == markerFrame.Marker))
                        marker.ClearValues(true);
                }
                else
                {
                    // Otherwise an axis-group marker takes values only from its own group's
                    // channels. Index markers there only consider channels with exactly one
                    // interpreter.
                    foreach (AxisGroup aG in subMember.OfType<AxisGroup>())
                    {
                        foreach (Marker marker in aG.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Where(x => x.ClientMarker == markerFrame.Marker))
                        {
                            if (marker is TimeMarker)
                            {
                                UpdateTimeMarkerValues(marker, markerFrame, aG.GetSubMember<Channel>());
                            }
                            else
                            {
                                UpdateIndexMarkerValues(marker, markerFrame, aG.GetSubMember<Channel>(x => x.SubMember.OfType<AcquisitionInterpreter>().Count() == 1));
                            }
                        }
                    }

                    // A chart-level marker takes values from all axis-group channels. It also
                    // receives property updater values, keyed by each updater's reference
                    // acquisition.
                    foreach (Marker marker in this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Where(x => x.ClientMarker == markerFrame.Marker))
                    {
                        if (marker is TimeMarker)
                        {
                            UpdateTimeMarkerValues(marker, markerFrame, this.GetSubMember<AxisGroup, Channel>());
                        }
                        else
                        {
                            UpdateIndexMarkerValues(marker, markerFrame, this.GetSubMember<AxisGroup, Channel>());
                        }

                        foreach (PropertyUpdater pU in GetPropertyUpdaters(this))
                        {
                            if (pU.ClientChannel != null && markerFrame.Channels.Contains(pU.ClientChannel))
                            {
                                marker.AddValue(pU.ReferenceAcquisitionInterpreter.Acquisition, ((List<object>)markerFrame.Values)[markerFrame.Channels.IndexOf(pU.ClientChannel)]);
                            }
                        }
                    }
                }
            }
        }

        private void UpdateIndexMarkerValues(Marker marker, ScopeClient.MarkerFrameEventArgs.MarkerFrame markerFrame, IEnumerable<Channel> channels)
        {
            foreach (Channel ch in channels)
            {
                foreach (AcquisitionInterpreter acquiInterpreter in ch.SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Acquisition != null))
                {
                    // Each interpreter with an acquisition uses its own client channel, or else
                    // the acquisition's. Array values of array acquisitions without
                    // ForceOversampling are passed through IndexMarkerPosHelper.GetMarkerValue,
                    // and null results are not added.
                    ScopeClient.ClientChannel channel = acquiInterpreter.ScopeClientChannel ?? acquiInterpreter.Acquisition.ScopeClientChannel;
                    if (markerFrame.Channels.Contains(channel))
                    {
                        object value = ((List<object>)markerFrame.Values)[markerFrame.Channels.IndexOf(channel)];
                        if (acquiInterpreter.Acquisition.IsArray && !acquiInterpreter.Acquisition.ForceOversampling)
                        {
                            if (value != null && value.GetType().IsArray)
                            {
                                value = IndexMarkerPosHelper.GetMarkerValue(marker, acquiInterpreter, value);
                            }
                        }
                        if (value != null)
                        {
                            marker.AddValue(ch, value);
                        }
                    }
                }
            }
        }

        private void DisplayGroupChart_UnexpectedStopEvent(object sender, EventArgs e)
        {
            try // ignore any exceptions
            {
                // Only a warning is raised; the chart state is not changed here. A failure while
                // raising the warning is logged and swallowed.
                RaiseMessage(string.Format(Properties.Resource.Chart_DisplayGroupChart_UnexpectedStopEvent_Chart__0__was_stopped__The_server_was_not_able_to_send_the_displayframes_fast_enough_, Name), ProjectBase.MessageEventArgs.MessageType.Warning);
            }
            catch (Exception exc)
            {
                LoggingManager.LogLine(new ScopeLog(Properties.Resource.Chart_DisplayGroupChart_UnexpectedStopEvent_Error_in_ScopeViewControlChart_UnexpectedStopEvent___ + " -> " + exc.Message, Severity.Error, category: "Scope View", data: this, nameSpace: this.Namespace));
            }
        }

        private void Channel_UnbindChannel(object sender, EventArgs e)
        {
            Channel ch = sender as Channel;
            if (ch != null)
            {
                // A channel that asks to be unbound is detached from the markers and from the
                // group in one step.
                UnbindComplete(ch);
            }
        }

        private void Ch_GetTime(object sender, GetChannelTimeArgs e)
        {
            Channel channel = sender as Channel;
            // Uses the channel's first bound client channel. An unbound channel leaves e.Time
            // unchanged.
            ScopeClient.ClientChannel clientChannel = channel.BindedChannels.FirstOrDefault();
            if (clientChannel != null)
            {
                e.Time = DisplayGroupChart.PickChannelTime(clientChannel, e.Position);
            }
        }

        private void Channel_RebindChannel(object sender, EventArgs e)
        {
            try
            {
                Channel ch = sender as Channel;

                // Acts only while connected. A bound channel is re-resolved, and if its client
                // channels are unchanged only a new frame is fetched. Otherwise a live display is
                // stopped and remembered in wasLive, and the channel is unbound, validated and
                // rebound, or disabled when TryValidate fails. Finally a frame is fetched and the
                // display restarted if it had been live.
                if (ch != null && Connected)
                {
                    if (ch.Enabled)
                    {
                        if (ch.Binded)
                        {
                            ch.ResetClientChannels();
                            if (CompareClientChannels(ch.BindedChannels, ch.ScopeChannels))
                            {
                                // Aquisitions without dimension
                                GetDisplay();
                                return;
                            }
                            wasLive = wasLive || Live;
                            if (Live)
                            {
                                StopDisplay();
                            }
                            UnbindComplete(ch);
                        }

                        if (TryValidate(ch))
                        {
                            BindComplete(ch);
                        }
                        else
                        {
                            ch.Enabled = false;
                        }
                    }

                    GetDisplay();

                    if (!Live && wasLive)
                    {
                        StartDisplay(false);
                    }
                }
            }
            finally
            {
                // wasLive is cleared on every exit, including the early return and exceptions.
                wasLive = false;
            }
        }

        private void PropertyUpdater_ReferenceAcquisitionInterpreterChanging(object sender, EventArgs e)
        {
            if (sender is PropertyUpdater pU)
            {
                // Live display is paused while the updater is detached from the updater marker and
                // the group, then resumed. The old interpreter's acquisition events are then
                // unsubscribed.
                bool isLive = Live;
                if (Live)
                {
                    StopDisplay(true);
                }

                UnbindChannelFromUpdateMarker(pU);
                Unbind(pU);

                if (isLive)
                {
                    StartDisplay(true);
                }

                if (pU.ReferenceAcquisitionInterpreter != null)
                {
                    pU.ReferenceAcquisitionInterpreter.BeforeAcquisitionChanged -= ReferenceAcquisitionInterpreter_BeforeAcquisitionChanged;
                    pU.ReferenceAcquisitionInterpreter.AcquisitionChanged -= PropertyUpdater_ReferenceAcquisitionInterpreter_AcquisitionChanged;
                }
            }
        }

        private void PropertyUpdater_ReferenceAcquisitionInterpreterChanged(object sender, EventArgs e)
        {
            if (sender is PropertyUpdater pU)
            {
                // Counterpart of the changing handler: binds and attaches with the display paused,
                // then subscribes to the new interpreter's acquisition events.
                bool isLive = Live;
                if (Live)
                {
                    StopDisplay(true);
                }

                Bind(pU);

                BindChannelToUpdateMarker(pU);

                if (isLive)
                {
                    StartDisplay(true);
                }

                if (pU.ReferenceAcquisitionInterpreter != null)
                {
                    pU.ReferenceAcquisitionInterpreter.BeforeAcquisitionChanged += ReferenceAcquisitionInterpreter_BeforeAcquisitionChanged;
                    pU.ReferenceAcquisitionInterpreter.AcquisitionChanged += PropertyUpdater_ReferenceAcquisitionInterpreter_AcquisitionChanged;
                }
            }
        }

        private void ReferenceAcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter acquisitionInterpreter = sender as AcquisitionInterpreter;
            if (acquisitionInterpreter != null && acquisitionInterpreter.Acquisition != null)
            {
                // Finds the first updater that references this interpreter and, with the display
                // paused, detaches and unbinds it before the acquisition changes.
                PropertyUpdater pU = GetPropertyUpdaters(this).FirstOrDefault(x => x.ReferenceAcquisitionInterpreter == acquisitionInterpreter);

                bool isLive = Live;
                if (Live)
                {
                    StopDisplay(true);
                }

                UnbindChannelFromUpdateMarker(pU);
                Unbind(pU);

                if (isLive)
                {
                    StartDisplay(true);
                }
            }
        }

        private void PropertyUpdater_ReferenceAcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter acquisitionInterpreter = sender as AcquisitionInterpreter;
            if (acquisitionInterpreter != null && acquisitionInterpreter.Acquisition != null)
            {
                // Rebinds and reattaches the updater that references this interpreter after its
                // acquisition changed, again with the display paused.
                PropertyUpdater pU = GetPropertyUpdaters(this).FirstOrDefault(x => x.ReferenceAcquisitionInterpreter == acquisitionInterpreter);

                bool isLive = Live;
                if (Live)
                {
                    StopDisplay(true);
                }

                Bind(pU);
                BindChannelToUpdateMarker(pU);

                if (isLive)
                {
                    StartDisplay(true);
                }
            }
        }

        protected virtual void DataCollector_AnchorTimestampChanged(object sender, EventArgs e)
        {
            // Repositioning runs between StartSuppressRefreshLayer and EndSuppressRefreshLayer.
            // While SuppressRefreshLayer is set, RefreshChartLayerDGPosition only flags the
            // collector.
            StartSuppressRefreshLayer();

            RepeatDataCollector dataCollector = sender as RepeatDataCollector;
            if (dataCollector != null)
            {
                RefreshChartLayerDGPosition(dataCollector);
            }

            EndSuppressRefreshLayer();
        }

        protected override void AddedRefDataCollector(RefDataCollector addedRefDataCollector)
        {
            base.AddedRefDataCollector(addedRefDataCollector);
            // Pads the reference collector with empty interpreters until it has ChannelDimensions
            // of them. A collector that already has as many or more gets none. Example: 3
            // dimensions and 1 interpreter give two new interpreters.
            int dimReference = ChannelDimensions - addedRefDataCollector.GetSubMember<AcquisitionInterpreter>().Count();
            for (int i = 0; i < dimReference; i++)
            {
                addedRefDataCollector.AddMember(new AcquisitionInterpreter());
            }
        }

    }
}
