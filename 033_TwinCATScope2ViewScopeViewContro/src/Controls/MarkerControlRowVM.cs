/*
 * Row view model that mirrors a MarkerControlRowM for binding. It keeps a list of channels that
 * are both enabled and visible, the list of markers, and one DifMarkerVM per entry in the model's
 * DifMarkerCol. Selection is held as indices into those lists and pushed to the model's SelChannel
 * and SelMarker, while the model's change events flow back into the indices, ValueText and
 * ChoosenAxis. Channel Acquisition and Style events keep ChannelsShow current, and
 * updateChannelList and updateMarkerList reconcile both lists against fresh snapshots. When a
 * difference marker's selection changes, the row reveals a free DifMarkerVM or raises
 * NoMoreEmptyDifferenceSpace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;

using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    public class MarkerControlRowVM : ModelBase
    {
        // Events
        public event System.EventHandler NoMoreEmptyDifferenceSpace;

        //Constructor

        public MarkerControlRowVM(List<ScopeViewControlChannel> channelCollection, List<ScopeViewControlMarker> markerCollection, MarkerControlRowM controlRow)
        {

            // Created and hooked before MarkerControl is assigned, so the DifMarkerVMs that the
            // MarkerControl setter adds get Marker_PropertyChanged attached through
            // DifMarkers_CollectionChanged.
            this.DifMarkers = new ObservableCollection<DifMarkerVM>();
            this.DifMarkers.CollectionChanged += DifMarkers_CollectionChanged;

            this.ChannelsShow = new ObservableCollection<ScopeViewControlChannel>();
            foreach (var ch in channelCollection)
            {
                // Every channel is subscribed, including those hidden or disabled now, so a
                // channel that later becomes enabled and visible is added by the handlers.
                ch.Acquisition.DisabledChanged += Acquisition_DisabledChanged;
                ch.Style.VisibleChanged += Style_VisibleChanged;
                if (!ch.Acquisition.Disabled && ch.Style.Visible)
                {
                    this.ChannelsShow.Add(ch);
                }
            }

            // Must be set before MarkerControl, because the setter calls
            // markerControl_SelMarkerChanged, which runs IndexOf on this list, and it passes the
            // list to each new DifMarkerVM.
            this.Markers = new ObservableCollection<ScopeViewControlMarker>(markerCollection);

            // Assigned last; the setter subscribes to the model, pulls its current state and
            // builds the DifMarkerVMs.
            this.MarkerControl = controlRow;
        }

        // Properties

        private ObservableCollection<ScopeViewControlChannel> channelsShow = new ObservableCollection<ScopeViewControlChannel>();
        public ObservableCollection<ScopeViewControlChannel> ChannelsShow
        {
            get { return this.channelsShow; }
            set
            {
                if (this.channelsShow != value)
                {
                    this.channelsShow = value;
                    RaisePropertyChanged("ChannelsShow");
                }
            }
        }

        private ObservableCollection<ScopeViewControlMarker> markers;
        public ObservableCollection<ScopeViewControlMarker> Markers
        {
            get { return this.markers; }
            set
            {
                if (this.markers != value)
                {
                    this.markers = value;
                    RaisePropertyChanged("Markers");
                }
            }
        }

        private ObservableCollection<DifMarkerVM> difMarkers;
        public ObservableCollection<DifMarkerVM> DifMarkers
        {
            get { return this.difMarkers; }
            set
            {
                if (this.difMarkers != value)
                {
                    this.difMarkers = value;
                    RaisePropertyChanged("DifMarkers");
                }
            }
        }

        private MarkerControlRowM markerControl;
        public MarkerControlRowM MarkerControl
        {
            get { return this.markerControl; }
            set
            {
                if (this.markerControl != value)
                {
                    // Detaches from the previous model: unsubscribes its events, clears each VM's
                    // DifMarker reference and removes the VMs back to front. Each removal raises a
                    // Remove notification, so DifMarkers_CollectionChanged also unhooks
                    // Marker_PropertyChanged from that VM.
                    if (this.markerControl != null)
                    {
                        this.markerControl.DifMarkerCol.CollectionChanged -= DifMarkerCol_CollectionChanged;

                        this.markerControl.SelMarkerChanged -= markerControl_SelMarkerChanged;
                        this.markerControl.SelChannelChanged -= markerControl_SelChannelChanged;
                        this.markerControl.MarkerValueChanged -= MarkerControl_MarkerValueChanged;
                        this.markerControl.ChoosenAxisChanged -= MarkerControl_ChoosenAxisChanged;
                        foreach (DifMarkerVM m in this.DifMarkers)
                        {
                            m.DifMarker = null;
                        }
                        for (int i = this.DifMarkers.Count - 1; i >= 0; i--)
                        {
                            this.DifMarkers.RemoveAt(i);
                        }
                    }
                    this.markerControl = value;
                    if (this.markerControl != null)
                    {
                        this.markerControl.DifMarkerCol.CollectionChanged += DifMarkerCol_CollectionChanged;

                        this.markerControl.SelMarkerChanged += markerControl_SelMarkerChanged;
                        this.markerControl.SelChannelChanged += markerControl_SelChannelChanged;
                        this.markerControl.MarkerValueChanged += MarkerControl_MarkerValueChanged;
                        this.markerControl.ChoosenAxisChanged += MarkerControl_ChoosenAxisChanged;
                        // The handlers are called directly, with a null sender, so the new model's
                        // current marker, channel, value text and axis are copied into this view
                        // model without waiting for a change event.
                        this.markerControl_SelMarkerChanged(null, EventArgs.Empty);
                        this.markerControl_SelChannelChanged(null, EventArgs.Empty);
                        this.MarkerControl_MarkerValueChanged(null, EventArgs.Empty);
                        MarkerControl_ChoosenAxisChanged(null, EventArgs.Empty);

                        // One VM per existing difference marker. After each add, the SelMarker
                        // logic runs once, so the first VM without a marker is shown, or
                        // NoMoreEmptyDifferenceSpace is raised when all have one.
                        foreach (DifMarker difMarker in this.markerControl.DifMarkerCol)
                        {
                            this.DifMarkers.Add(new DifMarkerVM(difMarker, this.Markers));
                            Marker_PropertyChanged(null, new PropertyChangedEventArgs("SelMarker"));
                        }
                    }

                    RaisePropertyChanged("MarkerControl");
                }
            }
        }

        private ChartAxis choosenAxis;
        public ChartAxis ChoosenAxis
        {
            get { return this.choosenAxis; }
            set
            {
                if (this.choosenAxis != value)
                {
                    this.choosenAxis = value;
                    if (this.markerControl != null)
                    {
                        // Pushes the axis to the model. If the model answers with
                        // ChoosenAxisChanged, the handler assigns the same value back and the
                        // equality check above ends the round trip.
                        this.markerControl.ChoosenAxis = this.choosenAxis;
                    }
                    RaisePropertyChanged("ChoosenAxis");
                }
            }
        }


        public string ValueText
        {
            get
            {
                // With no model attached, the text is empty. It is refreshed when
                // MarkerValueChanged raises PropertyChanged for it.
                if (this.markerControl == null)
                {
                    return "";
                }
                return this.markerControl.ValueText;
            }
        }

        /// <summary>
        /// Starts at -1, meaning no channel is selected yet.
        /// </summary>
        private int selChannelIndex = -1;
        public int SelChannelIndex
        {
            get { return this.selChannelIndex; }
            set
            {
                if (this.selChannelIndex != value)
                {
                    this.selChannelIndex = value;
                    // An out-of-range index, such as -1 from a cleared list selection, is stored
                    // and announced but not sent to the model, so the model keeps its last
                    // channel. An in-range index requires MarkerControl to be set.
                    if ((this.selChannelIndex >= 0) && (this.selChannelIndex < this.ChannelsShow.Count))
                    {
                        this.MarkerControl.SelChannel = this.ChannelsShow[this.selChannelIndex];
                    }
                    RaisePropertyChanged("SelChannelIndex");
                }
            }
        }

        /// <summary>
        /// Unlike the channel index, this starts at 0.
        /// </summary>
        private int selMarkerIndex;
        public int SelMarkerIndex
        {
            get { return this.selMarkerIndex; }
            set
            {
                if (this.selMarkerIndex != value)
                {
                    this.selMarkerIndex = value;
                    // Same rule as SelChannelIndex: only an index inside Markers is pushed to the
                    // model's SelMarker.
                    if ((SelMarkerIndex >= 0) && (SelMarkerIndex < this.markers.Count))
                    {
                        this.markerControl.SelMarker = this.markers[SelMarkerIndex];
                    }
                    RaisePropertyChanged("SelMarkerIndex");
                }
            }
        }

        // Methods
        #region Update of this Control
        internal void updateChannelList(List<ScopeViewControlChannel> channels)
        {
            // The selection is remembered by GUID because adding and removing entries below shifts
            // the indices.
            Guid selChannelGuid = Guid.Empty;
            if (this.MarkerControl.SelChannel != null)
            {
                selChannelGuid = this.MarkerControl.SelChannel.GUID;
            }

            foreach (var ch in channels)
            {
                // Channels new to the shown list are unsubscribed and then subscribed, so a
                // channel already subscribed in the constructor ends up with exactly one handler
                // of each kind.
                if (!this.ChannelsShow.Contains(ch))
                {
                    ch.Acquisition.DisabledChanged -= Acquisition_DisabledChanged;
                    ch.Style.VisibleChanged -= this.Style_VisibleChanged;
                    ch.Acquisition.DisabledChanged += Acquisition_DisabledChanged;
                    ch.Style.VisibleChanged += this.Style_VisibleChanged;
                    if (!ch.Acquisition.Disabled && ch.Style.Visible)
                    {
                        this.ChannelsShow.Add(ch);
                    }
                }
            }
            // Removes shown channels that are missing from the new list, and i-- revisits the slot
            // that shifted down. Example: with ChannelsShow [A,B,C] and channels [A,C], B is
            // removed at i=1, i drops to 0, and the loop goes on with C at i=1.
            for (int i = 0; i < this.ChannelsShow.Count; i++)
            {
                if (!channels.Contains(this.ChannelsShow[i]))
                {
                    // If the removed channel was the selected one, the selection falls back to the
                    // first entry before it is removed.
                    if (this.selChannelIndex == i)
                    {
                        this.SelChannelIndex = 0;
                    }
                    ChannelsShow[i].Acquisition.DisabledChanged -= Acquisition_DisabledChanged;
                    ChannelsShow[i].Style.VisibleChanged -= this.Style_VisibleChanged;
                    this.ChannelsShow.RemoveAt(i);
                    i--;
                }
            }

            // Searches ChannelsShow, so the index found is a position in the shown list.
            if ((selChannelGuid != Guid.Empty) && (this.MarkerControl.SelChannel.GUID != selChannelGuid))
            {
                for (int y = 0; y < this.ChannelsShow.Count; y++)
                {
                    if (this.ChannelsShow[y].GUID == selChannelGuid)
                    {
                        this.SelChannelIndex = y;
                        return;
                    }
                }
                // The previously selected channel is no longer shown, so the first shown channel
                // is selected.
                this.SelChannelIndex = 0;
            }
        }

        private void Acquisition_DisabledChanged(Object sender, System.EventArgs e)
        {
            // A channel leaves the shown list when it is disabled or hidden, and returns only when
            // it is enabled while still visible.
            if (((Acquisition)sender).Disabled || ((Acquisition)sender).ParentChannel.Style.Visible == false)
            {
                // Checked before the removal, because removing shifts the indices of later
                // channels.
                bool selRemoved = this.SelChannelIndex == this.channelsShow.IndexOf(((Acquisition)sender).ParentChannel);
                if (selRemoved)
                {
                    this.SelChannelIndex = 0;
                }
                this.ChannelsShow.Remove(((Acquisition)sender).ParentChannel);
                if (selRemoved && this.ChannelsShow.Count > 0)
                {
                    // Needed when the removed channel was at index 0: SelChannelIndex was already
                    // 0, so the setter did nothing, and the model must be pointed at the new first
                    // channel explicitly.
                    this.MarkerControl.SelChannel = this.ChannelsShow[0];
                }
            }
            else
            {
                // A re-enabled channel is appended at the end, so its position may differ from its
                // place in the channel list.
                this.ChannelsShow.Add(((Acquisition)sender).ParentChannel);
            }
        }
        private void Style_VisibleChanged(object sender, EventArgs e)
        {
            // Mirror of Acquisition_DisabledChanged. A channel is shown only when visible and
            // enabled, and the selection is moved to the first entry when the hidden channel was
            // selected.
            if (((ChannelStyle)sender).Visible == true && ((ChannelStyle)sender).ParentChannel.Acquisition.Disabled == false)
            {
                this.ChannelsShow.Add(((ChannelStyle)sender).ParentChannel);
            }
            else
            {
                bool selRemoved = this.selChannelIndex == this.channelsShow.IndexOf(((ChannelStyle)sender).ParentChannel);
                if (selRemoved)
                {
                    this.SelChannelIndex = 0;
                }
                this.ChannelsShow.Remove(((ChannelStyle)sender).ParentChannel);
                if (selRemoved && this.ChannelsShow.Count > 0)
                {
                    this.MarkerControl.SelChannel = this.ChannelsShow[0];
                }
            }
        }

        internal void updateMarkerList(List<ScopeViewControlMarker> markerlist)
        {
            // The marker selection is kept by GUID, just as updateChannelList does for channels.
            Guid selMarkerGuid = Guid.Empty;
            if (this.MarkerControl.SelMarker != null)
            {
                selMarkerGuid = markerControl.SelMarker.GUID;
            }

            // New markers are appended after the existing ones, so existing indices stay valid
            // until the removal pass.
            foreach (ScopeViewControlMarker Mark in markerlist)
            {
                if (!this.Markers.Contains(Mark))
                {
                    this.Markers.Add(Mark);
                }
            }
            // Same removal pattern as the channel list: i-- compensates for the shift, and a
            // removed selected marker resets the selection to 0.
            for (int i = 0; i < this.Markers.Count; i++)
            {
                if (!markerlist.Contains(this.Markers[i]))
                {
                    if (this.selMarkerIndex == i)
                    {
                        this.SelMarkerIndex = 0;
                    }
                    this.Markers.RemoveAt(i);
                    i--;
                }
            }

            // If the model now points at a different marker, the old one is looked up by GUID in
            // Markers, and index 0 is used when it is gone.
            if ((selMarkerGuid != Guid.Empty) && (this.MarkerControl.SelMarker.GUID != selMarkerGuid))
            {
                for (int y = 0; y < this.markers.Count; y++)
                {
                    if (this.markers[y].GUID == selMarkerGuid)
                    {
                        this.SelMarkerIndex = y;
                        return;
                    }
                }
                this.SelMarkerIndex = 0;
            }
        }
        #endregion

        /// <summary>
        /// Keeps Marker_PropertyChanged subscribed on exactly the VMs added to or removed from
        /// DifMarkers.
        /// </summary>
        private void DifMarkers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    ((DifMarkerVM)item).PropertyChanged += Marker_PropertyChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems)
                {
                    ((DifMarkerVM)item).PropertyChanged -= Marker_PropertyChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (DifMarkerVM difMarker in this.DifMarkers)
                {
                    difMarker.PropertyChanged -= Marker_PropertyChanged;
                }
            }
        }

        private void Marker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of a VM's selected marker matters here; other property names are
            // ignored.
            if (e.PropertyName.Equals("SelMarker"))
            {
                // Reveals the first VM whose difference marker has no marker, or one with an empty
                // GUID, then stops, so at most one empty slot is shown per change. Example: with
                // three VMs where the first two have markers, the third is shown.
                for (int i = 0; i < this.DifMarkers.Count; i++)
                {
                    if (this.DifMarkers[i].DifMarker.Marker == null || this.DifMarkers[i].DifMarker.Marker.GUID == Guid.Empty)
                    {
                        this.DifMarkers[i].Show = true;
                        return;
                    }
                }
                // raise event to create more DifMarker in Markercontrol

                NoMoreEmptyDifferenceSpace?.Invoke(this, EventArgs.Empty);
                // If a NoMoreEmptyDifferenceSpace handler added difference markers to
                // DifMarkerCol, DifMarkerCol_CollectionChanged has already created their VMs, and
                // the first hidden VM is shown here.
                foreach (DifMarkerVM difMarker in this.DifMarkers)
                {
                    if (difMarker.Show == false)
                    {
                        difMarker.Show = true;
                        return;
                    }
                }
            }
        }

        private void markerControl_SelChannelChanged(object sender, System.EventArgs e)
        {
            // If the model's channel is not in the shown list, IndexOf gives -1 and the current
            // index is kept.
            int newIndex = this.ChannelsShow.IndexOf(this.MarkerControl.SelChannel);
            if ((newIndex >= 0) && (newIndex < this.ChannelsShow.Count))
            {
                this.SelChannelIndex = newIndex;
            }
        }

        private void markerControl_SelMarkerChanged(object sender, System.EventArgs e)
        {
            // Same as the channel case: a marker missing from Markers leaves SelMarkerIndex
            // unchanged.
            int newIndex = this.markers.IndexOf(this.MarkerControl.SelMarker);
            if ((newIndex >= 0) && (newIndex < this.markers.Count))
            {
                this.SelMarkerIndex = newIndex;
            }
        }

        private void MarkerControl_MarkerValueChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged("ValueText");
        }
        private void MarkerControl_ChoosenAxisChanged(object sender, System.EventArgs e)
        {
            // Assigning through the setter writes the value back to the model, and its equality
            // check keeps this from looping.
            this.ChoosenAxis = this.MarkerControl.ChoosenAxis;
        }

        private void DifMarkerCol_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // A VM is created only when none wraps this DifMarker yet, so markers already
                // wrapped by the MarkerControl setter are not duplicated.
                foreach (DifMarker difMarker in e.NewItems)
                {
                    bool contains = false;
                    foreach (DifMarkerVM item in this.DifMarkers)
                    {
                        if (item.DifMarker == difMarker)
                        {
                            contains = true;
                            break;
                        }
                    }
                    if (!contains)
                    {
                        this.DifMarkers.Add(new DifMarkerVM(difMarker, this.Markers));
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The matching VM is removed, which also unhooks its PropertyChanged in
                // DifMarkers_CollectionChanged.
                foreach (DifMarker difMarker in e.OldItems)
                {
                    foreach (DifMarkerVM item in this.DifMarkers)
                    {
                        if (item.DifMarker == difMarker)
                        {
                            this.DifMarkers.Remove(item);
                            // Stopping right after Remove is required, because going on with the
                            // foreach over a modified collection would throw.
                            break;
                        }
                    }
                }
            }
        }
    }
}
