/*
 * View model for one layer-control row that stands for an echo chart layer collection. It keeps
 * the Eye and FullGraph toggles in step with the collection's visibility and with the full-graph
 * flags of its repeat data collectors, and pushes toggle changes back down. It also builds a
 * summary text from the echo count and the duration. When the related member is attached, it
 * subscribes to the collection, to each child ChartLayer and to each layer's ChannelStyle and
 * RepeatDataCollector members, adding one EchoStyleVM sub-setting per layer; detaching undoes
 * this. The parent chart is passed on to every EchoStyleVM, and its time refresh mode decides
 * which duration the summary shows.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.LayerControlModels;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    public class EchoLayerSettingsVM : SingleLayerVM
    {
        /// <summary>
        /// _RefreshShortInformation runs before ParentChart is assigned, so here it cannot use the
        /// chart's duration and takes the collection's own.
        /// </summary>
        public EchoLayerSettingsVM(EchoChartLayerCollection echoChartLayer, ScopeProjectBase scopeProject, Chart parentChart) : base(echoChartLayer, scopeProject)
        {
            Echo_Value = true;
            VisibleCM = true;
            _RefreshShortInformation();
            EchoSettingsVM echoSettingsVM = new EchoSettingsVM(echoChartLayer, parentChart);
            if (EchoChartLayer != null)
            {
                // Assigning a different amount also writes it back to echoChartLayer through
                // EchoSettingsVM's setter; if the related member is not an
                // EchoChartLayerCollection, the amount stays 0.
                echoSettingsVM.EchoAmount = EchoChartLayer.EchoAmount;
            }
            // Index 0 puts the echo settings ahead of any EchoStyleVM sub-settings already added.
            InsertSubSetting(0, echoSettingsVM);
            // Assigned after the sub-settings exist, so the setter can hand the chart to each
            // EchoStyleVM and subscribe to the chart's events.
            ParentChart = parentChart;
            CanMoveDown = true;
            CanMoveUp = true;
            CanRemoveLayer = true;
        }

        private Chart _ParentChart;
        public Chart ParentChart {
            get {
                return _ParentChart;
            }
            // Handlers come off the old chart before the swap and go onto the new one after it;
            // the detach step is skipped when the old chart is null because it dereferences
            // ParentChart.
            set {
                if (_ParentChart != value)
                {
                    if (_ParentChart != null)
                        OnBeforeParentChartChanged();
                    _ParentChart = value;
                    OnParentChartChanged();
                }
            }
        }

        /// <summary>
        /// Must run while ParentChart still holds the old chart, so unsubscribing and clearing the
        /// EchoStyleVMs target that chart.
        /// </summary>
        private void OnBeforeParentChartChanged()
        {
            ParentChart.TimeRefreshModeChanged -= ShortInfoPropertyChanged;
            ParentChart.DurationLengthChanged -= ShortInfoPropertyChanged;
            foreach (EchoStyleVM echoStyleVM in UsedSubSettings.OfType<EchoStyleVM>())
            {
                echoStyleVM.ParentChart = null;
            }
        }
        private void OnParentChartChanged()
        {
            this.RaisePropertyChanged("ParentChart");
            if (ParentChart != null)
            {
                ParentChart.TimeRefreshModeChanged += ShortInfoPropertyChanged;
                ParentChart.DurationLengthChanged += ShortInfoPropertyChanged;
                foreach (EchoStyleVM echoStyleVM in UsedSubSettings.OfType<EchoStyleVM>())
                {
                    echoStyleVM.ParentChart = ParentChart;
                }
            }
        }

        /// <summary>
        /// Null when the related member is null or of another type, which is why every caller
        /// checks it.
        /// </summary>
        public EchoChartLayerCollection EchoChartLayer
        {
            get
            {
                return RelatedMember as EchoChartLayerCollection;
            }
        }

        /// <summary>
        /// Runs before the base swaps the member. It unhooks the old collection and tears down each
        /// child layer's EchoStyleVM and its member subscriptions, the reverse of
        /// OnRelatedMemberChanged.
        /// </summary>
        protected override void OnBeforeRelatedMemberChanged()
        {
            if (EchoChartLayer != null)
            {
                EchoChartLayer.DurationLengthChanged -= ShortInfoPropertyChanged;
                EchoChartLayer.MemberContentChanged -= EchoChartLayer_MemberContentChanged;
                EchoChartLayer.VisibilityChanged -= EchoChartLayer_VisibilityChanged;
                foreach (ChartLayer item in EchoChartLayer.GetSubMember<ChartLayer>())
                {
                    RemovedChartLayer(item);
                }
            }
            base.OnBeforeRelatedMemberChanged();
        }

        /// <summary>
        /// After the base has set the new member, this subscribes, builds the per-layer state, then
        /// resyncs the eye, the full-graph toggle and the echo amount from the new collection.
        /// </summary>
        protected override void OnRelatedMemberChanged()
        {
            base.OnRelatedMemberChanged();
            if (EchoChartLayer != null)
            {
                EchoChartLayer.DurationLengthChanged += ShortInfoPropertyChanged;
                EchoChartLayer.MemberContentChanged += EchoChartLayer_MemberContentChanged;
                EchoChartLayer.VisibilityChanged += EchoChartLayer_VisibilityChanged;
                foreach (ChartLayer item in EchoChartLayer.GetSubMember<ChartLayer>())
                {
                    AddedChartLayer(item);
                }
                _RefreshVisiblity();
                _RefreshFullGraphState();
                refreshLayerAmountInfo();
            }
        }

        private void EchoChartLayer_VisibilityChanged(object sender = null, EventArgs e = null)
        {
            _RefreshVisiblity();
        }

        /// <summary>
        /// DurationLength is in ticks, as TimeSpan(long) expects. In Duration refresh mode the
        /// chart's duration replaces the collection's. Example: EchoAmount 3 with 12,345,000,000
        /// ticks (1234.5 s) gives "3 Layers and a duration: 00:20:34.500". The custom format prints
        /// no sign, hence the "-" prefix for negative spans.
        /// </summary>
        protected override void _RefreshShortInformation()
        {
            if (EchoChartLayer != null)
            {
                TimeSpan timeSpan;
                long durationLength = EchoChartLayer.DurationLength;
                if (ParentChart != null && ParentChart.TimeRefreshMode == TimeRefreshMode.Duration)
                {
                    durationLength = ParentChart.DurationLength;
                }
                timeSpan = new TimeSpan(durationLength);
                LayerShortInformation = string.Format("{0} Layers and a duration: {1}",
                    EchoChartLayer.EchoAmount,
                    (timeSpan < TimeSpan.Zero ? "-" : "") + timeSpan.ToString(@"hh\:mm\:ss\.fff"));
            } else
            {
                LayerShortInformation = string.Empty;
            }
        }

        private void _RefreshVisiblity()
        {
            if (EchoChartLayer != null)
            {
                // The value always comes from the collection's Visibility, even when a
                // ChannelStyle change triggered the refresh.
                Eye_Value = EchoChartLayer.Visibility;
            }
        }

        /// <summary>
        /// True only while _RefreshFullGraphState writes FullGraph_Value, so
        /// OnFullGraph_ValueChanged does not push the derived value back to every collector.
        /// </summary>
        private bool updateParentFullGraphState;

        private void _RefreshFullGraphState()
        {
            try
            {
                updateParentFullGraphState = true;
                // True when there is no collection. Otherwise it is true only if there is at least
                // one layer and every layer has a RepeatDataCollector whose first one shows the
                // full graph. Example: layer A with ShowFullGraph true and layer B with no
                // collector gives false; an empty collection also gives false.
                FullGraph_Value = EchoChartLayer == null || (EchoChartLayer.Any<ChartLayer>() && !EchoChartLayer.Any<ChartLayer>(x => !x.Any<RepeatDataCollector>() || !x.FirstOrDefault<RepeatDataCollector>().ShowFullGraph));
            }
            finally
            {
                // Reset in finally so the guard cannot stay set if evaluating the layers throws.
                updateParentFullGraphState = false;
            }
        }

        protected override void OnEye_ValueChanged()
        {
            base.OnEye_ValueChanged();
            if (EchoChartLayer != null)
            {
                // Writing Visibility may raise VisibilityChanged, which only reads the same value
                // back into Eye_Value.
                EchoChartLayer.Visibility = Eye_Value;
            }
        }

        protected override void OnFullGraph_ValueChanged()
        {
            base.OnFullGraph_ValueChanged();
            // Only a change made from the row itself reaches the collectors. Each write to a
            // collector may raise ShowFullGraphChanged, which then re-derives the toggle under the
            // guard.
            if (!updateParentFullGraphState)
            {
                bool FullGraph_value = FullGraph_Value;
                if (EchoChartLayer != null)
                {
                    foreach (RepeatDataCollector item in EchoChartLayer.GetSubMember<ChartLayer, RepeatDataCollector>())
                    {
                        item.ShowFullGraph = FullGraph_value;
                    }
                }
            }
        }

        private void RepeatDataCollector_ShowFullGraphChanged(object sender = null, EventArgs e = null)
        {
            _RefreshFullGraphState();
        }
        private void ChannelStyle_VisibleChanged(object sender = null, EventArgs e = null)
        {
            _RefreshVisiblity();
        }
        /// <summary>
        /// Only ChartLayer members matter here; they gain or lose their EchoStyleVM and
        /// subscriptions, and any other member type is ignored.
        /// </summary>
        private void EchoChartLayer_MemberContentChanged(object sender, ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (ChartLayer chartLayer in e.Added.OfType<ChartLayer>())
                {
                    AddedChartLayer(chartLayer);
                }
            }

            if (e.Removed != null)
            {
                foreach (ChartLayer chartLayer in e.Removed.OfType<ChartLayer>())
                {
                    RemovedChartLayer(chartLayer);
                }
            }
        }
        /// <summary>
        /// The three derived values are refreshed after every member change in a child layer, even
        /// when only members of other types changed.
        /// </summary>
        private void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member in e.Added)
                {
                    if (member is ChannelStyle)
                    {
                        addedChannelStyle((ChannelStyle)member);
                    }
                    else if (member is RepeatDataCollector)
                    {
                        addedRepeatDataCollector((RepeatDataCollector)member);
                    }
                }
            }

            if (e.Removed != null)
            {
                foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member in e.Removed)
                {
                    if (member is ChannelStyle)
                    {
                        removedChannelStyle((ChannelStyle)member);
                    }
                    else if (member is RepeatDataCollector)
                    {
                        removedRepeatDataCollector((RepeatDataCollector)member);
                    }
                }
            }

            _RefreshVisiblity();
            _RefreshFullGraphState();
            _RefreshShortInformation();
        }
        private void addedChannelStyle(ChannelStyle channelStyle)
        {
            channelStyle.VisibleChanged += ChannelStyle_VisibleChanged;
            _RefreshVisiblity();
        }
        private void removedChannelStyle(ChannelStyle channelStyle)
        {
            channelStyle.VisibleChanged -= ChannelStyle_VisibleChanged;
            _RefreshVisiblity();
        }
        /// <summary>
        /// Besides hooking the flag, this resyncs the full-graph toggle and pushes the collection's
        /// current EchoAmount to the echo settings.
        /// </summary>
        private void addedRepeatDataCollector(RepeatDataCollector repeatDataCollector)
        {
            repeatDataCollector.ShowFullGraphChanged += RepeatDataCollector_ShowFullGraphChanged;
            _RefreshFullGraphState();
            refreshLayerAmountInfo();
        }
        private void removedRepeatDataCollector(RepeatDataCollector repeatDataCollector)
        {
            repeatDataCollector.ShowFullGraphChanged -= RepeatDataCollector_ShowFullGraphChanged;
            _RefreshFullGraphState();
            refreshLayerAmountInfo();
        }

        /// <summary>
        /// The layer's own content event is hooked after its existing members, so the loop alone
        /// hooks each existing member once.
        /// </summary>
        private void AddedChartLayer(ChartLayer chartLayer)
        {
            AddSubSetting(new EchoStyleVM(chartLayer, ParentChart));
            foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member in chartLayer.SubMember)
            {
                if (member is ChannelStyle)
                {
                    addedChannelStyle((ChannelStyle)member);
                }
                else if (member is RepeatDataCollector)
                {
                    addedRepeatDataCollector((RepeatDataCollector)member);
                }
            }
            chartLayer.MemberContentChanged += ChartLayer_MemberContentChanged;
        }
        private void RemovedChartLayer(ChartLayer chartLayer)
        {
            // ToList takes a snapshot because UsedSubSettings is modified inside the loop; each
            // matching EchoStyleVM is removed first and then disposed.
            foreach (EchoStyleVM echoStyle in UsedSubSettings.OfType<EchoStyleVM>().Where(x => x.ChartLayer == chartLayer).ToList())
            {
                UsedSubSettings.Remove(echoStyle);
                echoStyle.Dispose();
            }
            chartLayer.MemberContentChanged -= ChartLayer_MemberContentChanged;
            foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member in chartLayer.SubMember)
            {
                if (member is ChannelStyle)
                {
                    removedChannelStyle((ChannelStyle)member);
                }
                else if (member is RepeatDataCollector)
                {
                    removedRepeatDataCollector((RepeatDataCollector)member);
                }
            }
        }

        internal void HighlightLayer()
        {
            if (EchoChartLayer != null)
            {
                EchoChartLayer.Highlight();
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Setting null unhooks the chart events and clears the chart on the remaining
            // EchoStyleVMs.
            ParentChart = null;
        }
        protected override void OnMoveDown(object args)
        {
            base.OnMoveDown(args);
            // The null-conditional call skips the model move when no collection is attached; the
            // base handling still runs.
            EchoChartLayer?.MoveDown();
        }

        protected override void OnMoveUp(object args)
        {
            base.OnMoveUp(args);
            EchoChartLayer?.MoveUp();
        }
        protected override void RefreshButtonVisibilities()
        {
            // All three buttons are shown for every echo layer row, whatever its state.
            Echo_BtnVisible = true;
            Eye_BtnVisible = true;
            FullGraph_BtnVisible = true;
        }
        /// <summary>
        /// Each EchoSettingsVM setter writes back to its own collection only when the value
        /// actually differs.
        /// </summary>
        private void refreshLayerAmountInfo()
        {
            if (EchoChartLayer != null)
            {
                foreach (EchoSettingsVM echoSettings in UsedSubSettings.OfType<EchoSettingsVM>())
                {
                    echoSettings.EchoAmount = EchoChartLayer.EchoAmount;
                }
            }
        }
    }
}
