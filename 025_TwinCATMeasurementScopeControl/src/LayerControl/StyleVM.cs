/*
 * Keeps a chart layer's line width in two-way sync with the first SeriesStyle of that layer. When
 * the layer belongs to a chart and holds no RefDataCollector, it also keeps a list of
 * ChannelVisibilityVM items, one for each channel in the chart's axis groups. Setting ChartLayer
 * or ParentChart first detaches handlers from the old object while it is still assigned, then
 * attaches to the new one and calls RefreshShowFullOptions. UseFullOptions switches the channel
 * list: turning it on subscribes to the parent chart and fills the list, and turning it off
 * unsubscribes and disposes every item. Dispose clears both references, so all subscriptions are
 * released through the same setters.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.LayerControlModels;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    public class StyleVM : VSToolWindowModelBase
    {
		public StyleVM(ChartLayer chartLayer, Chart parentChart)
			: base()
		{
            // The collection exists before either setter runs, because setting ParentChart can
            // enable full options, which adds items to it straight away.
            this.ExistingChannels = new ObservableCollection<ChannelVisibilityVM>();
            // ChartLayer is assigned first. With ParentChart still null, RefreshShowFullOptions
            // keeps full options off, so the channel list is filled only once, when ParentChart is
            // set next.
            this.ChartLayer = chartLayer;
            this.ParentChart = parentChart;
        }

        private Chart _ParentChart;
        public Chart ParentChart
        {
            get
            {
                return this._ParentChart;
            }
            set
            {
                if (this._ParentChart != value)
                {
                    // This teardown runs while _ParentChart still holds the old chart, so
                    // _ClearChannelList detaches its handlers from that chart and not from the new
                    // one.
                    if (this._ParentChart != null)
                        this.OnBeforeParentChartChanged();

                    this._ParentChart = value;

                    this.OnParentChartChanged();
                }
            }
        }
        private void OnBeforeParentChartChanged()
        {
            // Forcing full options off unsubscribes from the outgoing chart and disposes the
            // current channel items. OnParentChartChanged may turn them back on for the new chart.
            this.UseFullOptions = false;
        }
        private void OnParentChartChanged()
        {
            this.RaisePropertyChanged("ParentChart");

            // Full options are re-evaluated for the new chart. For example, a null chart gives
            // false and leaves the list empty.
            this.RefreshShowFullOptions();
        }

        #region New ParentChart event handling (AddChannels)

        /// <summary>
        /// Both chart events lead into ParentChart_MemberChanged, which sorts the added and removed
        /// members into channels and axis groups.
        /// </summary>
        private void ParentChart_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            this.ParentChart_MemberChanged(e.Added, e.Removed);
        }
        private void ParentChart_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            this.ParentChart_MemberChanged(e.Added, e.Removed);
        }
        #endregion

        private ChartLayer _ChartLayer;
        public ChartLayer ChartLayer
        {
            get
            {
                return this._ChartLayer;
            }
            set
            {
                if (this._ChartLayer != value)
                {
                    if (this._ChartLayer != null)
                        this.OnBeforeChartLayerChanged();

                    this._ChartLayer = value;

                    this.OnChartLayerChanged();
                }
            }
        }
        /// <summary>
        /// The seriesStyle property is still computed from the outgoing layer here, so the width
        /// handler is removed from that layer's first SeriesStyle.
        /// </summary>
        protected virtual void OnBeforeChartLayerChanged()
        {
            if (this.seriesStyle != null)
                this.seriesStyle.LineWidthChanged -= this.SeriesStyle_LineWidthChanged;

            this.ChartLayer.SubMemberContentChanged -= this.ChartLayer_SubMemberContentChanged;
            this.ChartLayer.MemberContentChanged -= this.ChartLayer_MemberContentChanged;
        }
        protected virtual void OnChartLayerChanged()
        {
            this.RaisePropertyChanged("ChartLayer");

            // Always use the SeriesStyle of the ChartLayer.
            if (this.seriesStyle != null)
            {
                this.seriesStyle.LineWidthChanged += this.SeriesStyle_LineWidthChanged;
                // The new layer's width is copied into LineWidth. When it differs,
                // OnLineWidthChanged writes the same value back to the style.
                this.LineWidth = this.seriesStyle.LineWidth;
            }

            // A null layer, as set during Dispose, leaves no layer events subscribed.
            if (this.ChartLayer != null)
            {
                this.ChartLayer.SubMemberContentChanged += this.ChartLayer_SubMemberContentChanged;
                this.ChartLayer.MemberContentChanged += this.ChartLayer_MemberContentChanged;
            }

            this.RefreshShowFullOptions();
        }
        /// <summary>
        /// Looks up the first SeriesStyle in the layer's Style on every access, so it follows the
        /// current ChartLayer. It returns null when there is no layer or no style.
        /// </summary>
        private SeriesStyle seriesStyle
        {
            get
            {
                if (this.ChartLayer != null &&
                    this.ChartLayer.Style != null)
                    return this.ChartLayer.Style.FirstOrDefault<SeriesStyle>();

                return null;
            }
        }
        private float _LineWidth;
        public float LineWidth
        {
            get
            {
                return this._LineWidth;
            }
            set
            {
                // Equal values are ignored. This ends the round trip when
                // SeriesStyle_LineWidthChanged feeds the style's width back into this property.
                if (this._LineWidth != value)
                {
                    this._LineWidth = value;

                    this.OnLineWidthChanged();
                }
            }
        }
        private void OnLineWidthChanged()
        {
            this.RaisePropertyChanged("LineWidth");

            // Always use the SeriesStyle of the ChartLayer.
            var seriesStyle = this.seriesStyle;
            if (this.ChartLayer.Style != null &&
                seriesStyle != null)
            {
                // A width set from the view is pushed into the layer's first SeriesStyle.
                seriesStyle.LineWidth = this.LineWidth;
            }
        }

        private bool _UseFullOptions;
        public bool UseFullOptions
        {
            get
            {
                return this._UseFullOptions;
            }
            set
            {
                if (this._UseFullOptions != value)
                {
                    this._UseFullOptions = value;

                    this.OnUseFullOptionsChanged();
                }
            }
        }
        private void OnUseFullOptionsChanged()
        {
            this.RaisePropertyChanged("UseFullOptions");

            // The parent chart handlers are added and removed only through this switch, so they
            // stay attached exactly while UseFullOptions is true.
            if (this.UseFullOptions)
            {
                this._InitChannelUpdate();
            }
            else
            {
                this._ClearChannelList();
            }
        }
        #region ExistingChannels
        private ObservableCollection<ChannelVisibilityVM> _ExistingChannels;
        public ObservableCollection<ChannelVisibilityVM> ExistingChannels
        {
            get
            {
                return this._ExistingChannels;
            }
            set
            {
                if (this._ExistingChannels != value)
                {
                    this._ExistingChannels = value;

                    this.OnExistingChannelsChanged();
                }
            }
        }
        private void OnExistingChannelsChanged()
        {
            this.RaisePropertyChanged("ExistingChannels");
        }
        #endregion

        #region Event Handling
        private void SeriesStyle_LineWidthChanged(object sender, EventArgs e)
        {
            // Events from senders that are not a SeriesStyle are ignored.
            var seriesStyle = sender as SeriesStyle;
            if (seriesStyle != null)
                this.LineWidth = seriesStyle.LineWidth;
        }
        private void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                // For each added ChannelStyle, the handler on the layer's first SeriesStyle is
                // removed and added again so it is attached only once, and that style's width is
                // adopted.
                foreach (var f in e.Added.OfType<ChannelStyle>())
                {
                    // Always use the SeriesStyle of the ChartLayer.
                    if (this.seriesStyle != null)
                    {
                        this.seriesStyle.LineWidthChanged -= this.SeriesStyle_LineWidthChanged;
                        this.seriesStyle.LineWidthChanged += this.SeriesStyle_LineWidthChanged;
                        this.LineWidth = this.seriesStyle.LineWidth;
                    }
                }
            }

            if (e.Removed != null)
            {
                foreach (var f in e.Removed.OfType<ChannelStyle>())
                {
                    // Each removed ChannelStyle's own first SeriesStyle loses the width handler.
                    var seriesStyle = f.FirstOrDefault<SeriesStyle>();
                    if (seriesStyle != null)
                        seriesStyle.LineWidthChanged -= this.SeriesStyle_LineWidthChanged;
                }
            }

            // Adding or removing layer members can change whether a RefDataCollector is present,
            // so full options are re-evaluated.
            this.RefreshShowFullOptions();
        }
        private void ChartLayer_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (var f in e.Added.OfType<SeriesStyle>())
                {
                    // Only the layer's first SeriesStyle is subscribed and its width adopted, so
                    // the handler can be detached again when the layer changes.
                    if (f != this.seriesStyle)
                        continue;
                    f.LineWidthChanged -= this.SeriesStyle_LineWidthChanged;
                    f.LineWidthChanged += this.SeriesStyle_LineWidthChanged;
                    this.LineWidth = f.LineWidth;
                }
            }

            if (e.Removed != null)
            {
                foreach (var f in e.Removed.OfType<SeriesStyle>())
                {
                    // Every removed SeriesStyle has the handler detached, whether or not it was
                    // the layer's first style.
                    f.LineWidthChanged -= this.SeriesStyle_LineWidthChanged;
                }
            }
        }
        #endregion
        private void RefreshShowFullOptions()
        {
            // Full options are not shown when the layer is inside Indexes/RefDataCollector.
            this.UseFullOptions = (this.ParentChart != null) && (this.ChartLayer != null) &&
                                  !this.ChartLayer.Any<RefDataCollector>();
        }

        #region Color Management

        private void AddChannel(Channel channel)
        {
            // Each item records the layer's Guid and takes the current license state, which
            // OnLayerControlLicenseStateChanged keeps up to date afterwards.
            var channelVisibility = new ChannelVisibilityVM(channel, this.ChartLayer.Guid);
            channelVisibility.LayerControlLicenseState = this.LayerControlLicenseState;
            this.ExistingChannels?.Add(channelVisibility);
        }
        private void RemoveChannel(Channel channel)
        {
            if(this.ExistingChannels != null)
            {
                // The matches are copied with ToList so the collection can be changed inside the
                // loop. Every item for the channel is removed and disposed, so duplicates go as
                // well.
                foreach(var existingChannel in this.ExistingChannels
                                         .Where(x => x.Channel == channel)
                                         .ToList())
                {
                    this.ExistingChannels.Remove(existingChannel);
                    existingChannel.Dispose();
                }
            }
        }

        #endregion


        #region FullOption Channel List Management

        private void _ClearChannelList()
        {
            // Unsubscribing first means no chart event can add items while the list is being
            // disposed and cleared.
            this.ParentChart.SubMemberContentChanged -= this.ParentChart_SubMemberContentChanged;
            this.ParentChart.MemberContentChanged -= this.ParentChart_MemberContentChanged;

            foreach(var oneChannel in this.ExistingChannels)
            {
                oneChannel.Dispose();
            }

            this.ExistingChannels.Clear();
        }
        private void _InitChannelUpdate()
        {
            // The handlers are attached first. Then one item is added for each Channel found under
            // the chart's AxisGroup members.
            this.ParentChart.MemberContentChanged += this.ParentChart_MemberContentChanged;
            this.ParentChart.SubMemberContentChanged += this.ParentChart_SubMemberContentChanged;

            foreach (var channel in this.ParentChart.GetSubMember<AxisGroup, Channel>())
            {
                this.AddChannel(channel);
            }
        }
        private void ParentChart_MemberChanged(MeasurementMemberBase[] added, MeasurementMemberBase[] removed)
        {
            if (added != null)
            {
                foreach (var f in added)
                {
                    // An added Channel gets one item, and an added AxisGroup is expanded. For
                    // example, a group with two channels adds two items. Members of any other type
                    // are skipped.
                    var channel = f as Channel;
                    if (channel != null)
                    {
                        this.AddChannel(channel);
                    }
                    else
                    {
                        var axisGroup = f as AxisGroup;
                        if (axisGroup != null)
                        {
                            foreach (var ag in axisGroup.Channels)
                            {
                                this.AddChannel(ag);
                            }
                        }
                    }
                }
            }

            if (removed != null)
            {
                foreach (var f in removed)
                {
                    // Removal mirrors adding: a removed AxisGroup removes the items of every
                    // channel it lists at that moment.
                    var channel = f as Channel;
                    if (channel != null)
                    {
                        this.RemoveChannel(channel);
                    }
                    else
                    {
                        var axisGroup = f as AxisGroup;
                        if (axisGroup != null)
                        {
                            foreach (var ag in axisGroup.Channels)
                            {
                                this.RemoveChannel(ag);
                            }
                        }
                    }
                }
            }


        }
        #endregion

        #region Disposable override
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Clearing both references through their setters runs their teardown. ParentChart
                // = null turns full options off and disposes the list, and ChartLayer = null
                // detaches the layer and style handlers.
                if (disposing)
                {
                    // Dispose managed resources.
                    this.ParentChart = null;
                    this.ChartLayer = null;
                }
            }


            base.Dispose(disposing);
        }
        protected override void OnLayerControlLicenseStateChanged()
        {
            base.OnLayerControlLicenseStateChanged();

            // Update ChannelVisibilityVMs
            if(this.ExistingChannels != null)
            {
                // Each existing channel item takes the new license state. Items added later
                // receive it in AddChannel.
                foreach(var f in this.ExistingChannels)
                {
                    f.LayerControlLicenseState = this.LayerControlLicenseState;
                }
            }
        }
        #endregion
    }
}
