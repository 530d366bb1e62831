using System;

using AdsLib = TwinCAT.Ads;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;


using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.Scope.API;
using System.Linq;
using System.Windows.Controls;



namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Keeps the layer end selection and its value in step with the chart in both directions, but
    /// only while AnchorTimestampMember is a Chart.
    /// </summary>
    public class ChartDataVM : DataVM
    {
        private ObservableCollection<TwinCAT.Measurement.ControlBaseModels.CheckTree.ITreeElementItem> _EndPointSelectionElements;
        private TwinCAT.Measurement.ControlBaseModels.CheckTree.ITreeElementItem _EndPointSelectedElement;

        #region Constructor
        public ChartDataVM(Chart chartMember, ScopeProjectBase project)
            : base(chartMember, project)
        {
        }
        #endregion

        /// <summary>
        /// initBaseLists puts three fixed items first (no end, custom timestamp, duration), so this
        /// value matches their count. A subclass that adds fixed items must raise it.
        /// </summary>
        protected virtual int SmallestEndMemberIndex { get { return 3; } }

        #region EndPointSelectionElements

        /// <summary>
        /// Gets or sets the EndPointSelectionElements property; the list of selecteable items for the Layer Period End Selection.
        /// </summary>
        public ObservableCollection<TwinCAT.Measurement.ControlBaseModels.CheckTree.ITreeElementItem> EndPointSelectionElements
        {
            get { return _EndPointSelectionElements; }
            set
            {
                if (_EndPointSelectionElements != value)
                {
                    // Remember the old value, set up the new value and raise the events
                    if (_EndPointSelectionElements != null)
                    { OnBeforeEndPointSelectionElementsChanged(); }
                    _EndPointSelectionElements = value;
                    OnEndPointSelectionElementsChanged();
                }
            }
        }

        /// <summary>
        /// This has to run before the field is replaced, because it detaches from the collection
        /// that is about to be dropped.
        /// </summary>
        private void OnBeforeEndPointSelectionElementsChanged()
        {
            EndPointSelectionElements.CollectionChanged -= EndPointSelectionElements_CollectionChanged;
        }

        private void OnEndPointSelectionElementsChanged()
        {
            RaisePropertyChanged("EndPointSelectionElements");
            if (EndPointSelectionElements != null)
            {
                EndPointSelectionElements.CollectionChanged += EndPointSelectionElements_CollectionChanged;

                // Set ItemStateUpdater for license changes
                foreach(var element in EndPointSelectionElements)
                {
                    // Items already in a newly assigned collection raise no CollectionChanged, so
                    // their updater is set here. Items added later get it in the collection
                    // handler.
                    element.VisibleStateUpdater = licenseVisibleStateUpdater;
                }
            }
        }

        #endregion

        #region EndPointSelectedElement

        /// <summary>
        /// Gets or sets the EndPointSelectedElement property; the selected item for the layer End Point.
        /// </summary>
        public ITreeElementItem EndPointSelectedElement
        {
            get { return _EndPointSelectedElement; }
            set
            {
                // This equality check ends the round trip: writing the mode or member to the chart
                // can raise LayerEndConnectedTimeMemberChanged, which selects the same item again
                // and stops here.
                if (_EndPointSelectedElement != value)
                {
                    // Remember the old value, set up the new value and raise the events
                    if (_EndPointSelectedElement != null)
                    { OnBeforeEndPointSelectedElementChanged(); }
                    _EndPointSelectedElement = value;
                    OnEndPointSelectedElementChanged();
                }
            }
        }

        /// <summary>
        /// This runs while the field still holds the old item, so the handlers come off the item
        /// that is being replaced. The setter only calls it when the old item is not null.
        /// </summary>
        private void OnBeforeEndPointSelectedElementChanged()
        {

            // The handlers on the previously selected item
            // must be removed
            if (EndPointSelectedElement is CustomTreeElementItem LETItem)
            { LETItem.CustomTimestampChanged -= CustomTreeElementItem_CustomTimestampChanged_End; }
            else if (EndPointSelectedElement is LayerDurationTreeElementItem DTItem)
            { DTItem.DurationTimeChanged -= DurationTreeElementItem_DurationTimeChanged_End; }
            else if (EndPointSelectedElement is TriggerGroupOffsetTreeItem TgoTItem)
            { TgoTItem.TriggerGroupOffsetChanged -= TgoTItem_TriggerGroupOffsetChanged_End; }
        }

        private void OnEndPointSelectedElementChanged()
        {
            RaisePropertyChanged("EndPointSelectedElement");
            if (EndPointSelectedElement != null)
            {
                // With an anchor that is not a chart, selecting an item changes neither the model
                // nor the item subscriptions.
                if (this.AnchorTimestampMember is Chart chart)
                {
                    // Update the chart member
                    switch (EndPointSelectedElement)
                    {
                        case CustomTreeElementItem customTreeElementItem:
                            // set default value for time member
                            chart.LayerEndTimeRefreshMode = TimeRefreshMode.Explicit;

                            // add correct item
                            customTreeElementItem.CustomTimestampChanged += CustomTreeElementItem_CustomTimestampChanged_End;
                            // Pulls the chart's stored timestamp into the item, so selecting it
                            // shows the model value rather than the item's own.
                            _RefreshCustomTimestampItemValue_End();
                            break;
                        case LayerDurationTreeElementItem layerDurationTreeElementItem:
                            // set default value for time member
                            chart.LayerEndTimeRefreshMode = TimeRefreshMode.Duration;

                            // add correct item
                            layerDurationTreeElementItem.DurationTimeChanged += DurationTreeElementItem_DurationTimeChanged_End;
                            _RefreshDurationTimeItemValue_End();
                            break;
                        // No end has no value, so only the mode is written and no item handler is
                        // attached.
                        case NoEndTreeElementItem _:
                            // set default value for time member
                            chart.LayerEndTimeRefreshMode = TimeRefreshMode.NoTime;
                            break;
                        // Any item that is not one of the three fixed kinds ends up here,
                        // including trigger group offset items, so all of them set the mode to
                        // Member.
                        default:
                            // set default value for time member
                            chart.LayerEndTimeRefreshMode = TimeRefreshMode.RelatedMember;

                            // add correct item
                            if (EndPointSelectedElement is MemberTreeElementItem memberTreeElementItem)
                            { chart.LayerEndConnectedTimeMember = memberTreeElementItem.ReferencedMember; }
                            if (EndPointSelectedElement is TriggerGroupOffsetTreeItem TgoTItem)
                            {
                                TgoTItem.TriggerGroupOffsetChanged += TgoTItem_TriggerGroupOffsetChanged_End;
                                _RefreshTriggerGroupOffsetItemValue_End();

                            }
                            break;
                    }
                }
            }
        }

        private void _UpdateEndPointSelectedElement()
        {
            if (this.AnchorTimestampMember is Chart chart)
            {
                // Maps the chart's stored mode and connected member back to an item in the list.
                // Assigning it runs the setter, which writes the mode back to the chart.
                this.EndPointSelectedElement = GetTreeMember(this.EndPointSelectionElements, chart.LayerEndTimeRefreshMode, chart.LayerEndConnectedTimeMember);
            }
            else
            {
                // Without a chart anchor there is no end point to show.
                this.EndPointSelectedElement = null;
            }
        }

        #endregion

        /// <summary>
        /// Refreshes the Points Selection
        /// </summary>
        /// <param name="args">The args which contains the change event</param>
        private void RefreshEndSelection(NotifyCollectionChangedEventArgs args)
        {
            // if a timestamp was added check it  
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                // A newly added item may be the one that matches the chart's connected member, so
                // the selection is looked up again. This also runs for additions among an item's
                // sub children.
                if (this.AnchorTimestampMember is Chart chartMember)
                {
                    // if the timestamp was added and the timestamp is in the list get a new selected item
                    if (chartMember.LayerEndConnectedTimeMember != null && (this.EndPointSelectedElement == null || this.EndPointSelectedElement is MemberTreeElementItem))
                    { _UpdateEndPointSelectedElement(); }
                }
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the EndPointSelectionElements collection
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="e">The arguments of the event</param>
        private void EndPointSelectionElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshEndSelection(e);

            // Add the update and check handlers to the new item(s)
            if(e.NewItems != null)
            {
                foreach(ITreeElementItem newItem in e.NewItems)
                {
                    newItem.VisibleStateUpdater = licenseVisibleStateUpdater;

                    newItem.SubChildrenChanged += NewEndItem_SubChildrenChanged;
                }
            }

            // Remove the update and check handlers from the old item(s)
            if(e.OldItems != null)
            {
                foreach (ITreeElementItem oldItem in e.OldItems)
                {
                    // Removed items are unsubscribed so they don't keep calling back into this
                    // view model.
                    oldItem.SubChildrenChanged -= NewEndItem_SubChildrenChanged;
                }
            }
        }

        private void NewEndItem_SubChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshEndSelection(e);
        }

        protected override void OnLayerControlLicenseStateChanged()
        {
            base.OnLayerControlLicenseStateChanged();

            // Visibility of end point items depends on the license state, so the list is refreshed
            // along with the base lists.
            _RefreshFullVisuals(EndPointSelectionElements);
        }


                #region Scope ModelLayer Handling

        /// <summary>
        /// Add a new TimeMarker to the list item of all Datavm
        /// </summary>
        /// <param name="timeMarker">New TimeMarker</param>
        protected override void addedTimeMarker(TimeMarker timeMarker)
        {
            base.addedTimeMarker(timeMarker);

            addedTimeMarker(EndPointSelectionElements, SmallestEndMemberIndex, timeMarker);
        }

        /// <summary>
        /// Handles the removal of a TimeMarker all listbox item of all Datavm
        /// </summary>
        /// <param name="timeMarker">TimeMarker to be removed</param>
        protected override void removedTimeMarker(TimeMarker timeMarker)
        {
            base.removedTimeMarker(timeMarker);

            removedTimeMarker(EndPointSelectionElements, timeMarker);
        }

        /// <summary>
        /// Add a new Chart to the list item of all Datavm
        /// </summary>
        /// <param name="chart">New Chart</param>
        protected override void addedChart(Chart chart)
        {
            base.addedChart(chart);

            addedChart(EndPointSelectionElements, SmallestEndMemberIndex, chart);
        }

        /// <summary>
        /// Handles the removal of a chart all listbox item of all Datavm
        /// </summary>
        /// <param name="chart">Chart to be removed</param>
        protected override void removedChart(Chart chart)
        {
            base.removedChart(chart);

            removedChart(EndPointSelectionElements, chart);
        }

        /// <summary>
        /// Add a new TriggerGroup to the list item of all Datavm
        /// </summary>
        /// <param name="triggerGroup">New TriggerGroup</param>
        protected override void addedTriggerGroup(TriggerGroup triggerGroup)
        {
            base.addedTriggerGroup(triggerGroup);

            // Trigger group items are appended at the end, not at SmallestEndMemberIndex like
            // markers and charts.
            EndPointSelectionElements.Add(new TriggerGroupOffsetTreeItem(triggerGroup, true));
        }

        /// <summary>
        /// Handles the removal of a TriggerGroup all listbox item of all Datavm
        /// </summary>
        /// <param name="triggerGroup">TriggerGroup to be removed</param>
        protected override void removedTriggerGroup(TriggerGroup triggerGroup)
        {
            base.removedTriggerGroup(triggerGroup);

            removedTriggerGroup(EndPointSelectionElements, triggerGroup);
        }

        /// <summary>
        /// Initializes the base lists with the fixed end point items
        /// </summary>
        protected override void initBaseLists()
        {
            base.initBaseLists();

            // The order of these three items is relied on through SmallestEndMemberIndex.
            // Assigning through the property hooks CollectionChanged and the license updater.
            EndPointSelectionElements = new ObservableCollection<ITreeElementItem>()
            {
                new NoEndTreeElementItem(),
                new CustomTreeElementItem(),
                new LayerDurationTreeElementItem()
            };
        }

        #endregion        

        #region AnchorTimestampMember
        /// <summary>
        /// OnBeforeAnchorTimestampMemberChanged: unsubscribe to events
        /// </summary>
        protected override void OnBeforeAnchorTimestampMemberChanged()
        {
            base.OnBeforeAnchorTimestampMemberChanged();

            // Handlers have to come off the old chart before the anchor changes, or it would keep
            // driving this view model.
            if (AnchorTimestampMember is Chart chartVM)
            {
                chartVM.LayerEndConnectedTimeMemberChanged -= AnchorTimestampMember_LayerEndConnectedTimeMemberChanged;
                chartVM.LayerEndTimestampChanged           -= AnchorTimestampMember_LETimestampChanged;
                chartVM.LayerLengthChanged                 -= AnchorTimestampMember_LayerLengthChanged;
                chartVM.LayerEndTriggerGroupOffsetChanged  -= AnchorTimestampMember_LETriggerGroupOffsetChanged;
            }

            // Clearing the selection detaches the old item's value handlers, and it makes the
            // reselection for the new anchor count as a change even if the same item is picked
            // again, so the mode and value still get written to the new chart.
            EndPointSelectedElement = null;
        }


        /// <summary>
        /// OnAnchorTimestampMemberChanged: update view and subscribe to events
        /// </summary>
        protected override void OnAnchorTimestampMemberChanged()
        {
            base.OnAnchorTimestampMemberChanged();

            if (AnchorTimestampMember is Chart chart)
            {
                // The selection is resolved before subscribing. Each refresh below only acts when
                // the selected item has the matching type, so at most one of them changes a value.
                _UpdateEndPointSelectedElement();
                chart.LayerEndConnectedTimeMemberChanged += AnchorTimestampMember_LayerEndConnectedTimeMemberChanged;
                chart.LayerEndTimestampChanged           += AnchorTimestampMember_LETimestampChanged;
                chart.LayerLengthChanged                 += AnchorTimestampMember_LayerLengthChanged;
                chart.LayerEndTriggerGroupOffsetChanged  += AnchorTimestampMember_LETriggerGroupOffsetChanged;
                _RefreshCustomTimestampItemValue_End();
                _RefreshDurationTimeItemValue_End();
                _RefreshTriggerGroupOffsetItemValue_End();
            }
        }



        private void AnchorTimestampMember_LayerEndConnectedTimeMemberChanged(object sender, EventArgs e)
        {
            if (this.AnchorTimestampMember is Chart)
            { _UpdateEndPointSelectedElement(); }
        }

        private void AnchorTimestampMember_LETriggerGroupOffsetChanged(object sender, EventArgs e)
        {
            _RefreshTriggerGroupOffsetItemValue_End();
        }

        private void AnchorTimestampMember_LayerLengthChanged(object sender, EventArgs e)
        {
            _RefreshDurationTimeItemValue_End();
        }

        private void AnchorTimestampMember_LETimestampChanged(object sender, EventArgs e)
        {
            _RefreshCustomTimestampItemValue_End();
        }

        private void TgoTItem_TriggerGroupOffsetChanged_End(object sender, EventArgs e)
        {
             _RefreshAnchorTimestampMember_LETriggerGroupOffset();
        }

        private void CustomTreeElementItem_CustomTimestampChanged_End(object sender, EventArgs e)
        {
             _RefreshAnchorTimestampMember_LECustomTimestamp();
        }

        private void DurationTreeElementItem_DurationTimeChanged_End(object sender, EventArgs e)
        {
             _RefreshAnchorTimestampMember_LEDurationLength();
        }

        /// <summary>
        /// Refreshes the value of the endtriggergroupoffset of the EndTimeTreeItem when the model changes
        /// </summary>
        private void _RefreshTriggerGroupOffsetItemValue_End()
        {
            // Chart to item direction. The type check means only the selected item takes the
            // chart's value.
            if (this.AnchorTimestampMember is Chart chart)
            {
                if (EndPointSelectedElement is TriggerGroupOffsetTreeItem triggerGroupOffsetTreeItem)
                { triggerGroupOffsetTreeItem.TriggerGroupOffset = chart.LayerEndTriggerGroupOffset; }
            }
        }

        /// <summary>
        /// Refreshes the value of the Duration of the DurationTreeItem when the model changes
        /// </summary>
        private void _RefreshDurationTimeItemValue_End()
        {
            if (this.AnchorTimestampMember is Chart chart)
            {
                if (EndPointSelectedElement is DurationTreeElementItem dateTimeTreeElementItem)
                { dateTimeTreeElementItem.DurationTime = chart.LayerLength; }
            }
        }

        /// <summary>
        /// Refreshes the value of the DateTime of the CustomTimestampTreeItem when the model changes
        /// </summary>
        private void _RefreshCustomTimestampItemValue_End()
        {
            if (this.AnchorTimestampMember is Chart chart)
            {
                if (EndPointSelectedElement is CustomTreeElementItem dateTimeTreeElementItem)
                { dateTimeTreeElementItem.CustomTimestamp = chart.LayerEndTimestamp; }
            }
        }



        private void _RefreshAnchorTimestampMember_LETriggerGroupOffset()
        {
            // Item to chart direction. Only changes on the selected item reach the chart, because
            // handlers are only attached to the selected item.
            if (this.AnchorTimestampMember is Chart chart)
            {
                if (EndPointSelectedElement is TriggerGroupOffsetTreeItem triggerGroupOffsetTreeItem)
                { chart.LayerEndTriggerGroupOffset = triggerGroupOffsetTreeItem.TriggerGroupOffset; }
            }
        }

        private void _RefreshAnchorTimestampMember_LEDurationLength()
        {
            if (this.AnchorTimestampMember is Chart chart)
            {
                if (EndPointSelectedElement is DurationTreeElementItem durationTreeElementItem)
                { chart.LayerLength = durationTreeElementItem.DurationTime; }
            }
        }

        private void _RefreshAnchorTimestampMember_LECustomTimestamp()
        {
            if (this.AnchorTimestampMember is Chart chart)
            {
                if (EndPointSelectedElement is CustomTreeElementItem customTreeElementItem)
                { chart.LayerEndTimestamp = customTreeElementItem.CustomTimestamp; }
            }
        }

        #endregion



    }
}
