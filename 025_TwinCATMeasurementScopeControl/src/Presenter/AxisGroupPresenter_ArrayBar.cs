/*
 * Adapts an axis group presenter for array bar charts. Time markers are ignored, and single-axis
 * markers get at most one presenter each. New channels are shown by array bar channel presenters.
 * Index axes autoscale only while the group holds channels. After each display range change, every
 * single-axis marker refreshes its visibility.
 */
using System;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    // ReSharper disable once InconsistentNaming
    internal class AxisGroupPresenter_ArrayBar : AxisGroupPresenter_C
    {
        // -----------------------------------------------------------------------
        /// <summary>
        /// Creates this instance.
        /// </summary>
        public AxisGroupPresenter_ArrayBar(AxisGroup axisGroup, Chart chart, long DisplayWidth, long Resolution, bool TimeAxisVisible, int idx)
            : base(axisGroup, chart, DisplayWidth, Resolution, TimeAxisVisible, idx)
        { }

        /// <summary>
        /// Yields the first index axis among the axis presenters, or null when the group has none.
        /// </summary>
        internal AxisPresenter_IndexAxis IndexAxisPresenter => AxisPresenter.OfType<AxisPresenter_IndexAxis>().FirstOrDefault();

        protected internal override void AddMarker(Marker marker)
        {
            // Time markers are never added to this group; every other marker type goes to the base
            // implementation.
            if (marker is TimeMarker) return;

            base.AddMarker(marker);
        }

        /// <summary>
        /// Returns null when the group has no axes. Otherwise it reuses a presenter already
        /// registered for the same marker, so repeated calls never add a duplicate.
        /// </summary>
        protected internal virtual MarkerPresenter_SingleAxis AddMarker(Marker marker, Boolean invertOrientation)
        {
            if (AxisPresenter.Count > 0)
            {

                MarkerPresenter_SingleAxis presenter = Markers.OfType<MarkerPresenter_SingleAxis>().FirstOrDefault(x => x.Marker == marker);

                if (presenter == null)
                {
                    // Bandwidth is always shown. invertOrientation only takes effect here, so a
                    // presenter that already exists keeps its orientation.
                    presenter = new MarkerPresenter_SingleAxis(marker) { ShowBandwidth = true, InvertOrientation = invertOrientation };

                    AddSingleAxisMarkerPresenter(presenter);
                }

                return presenter;
            }

            return null;
        }

        // -----------------------------------------------------------------------

        protected override ChannelPresenter CreateChannelPresenter(Channel channel, long displayWidth, long resolution)
        {
            // Each new channel turns on autoscaling for every index axis before the bar presenter
            // is built.
            foreach (AxisPresenter_IndexAxis indexAxisPresenter in AxisPresenter.OfType<AxisPresenter_IndexAxis>())
            {
                indexAxisPresenter.CanAutoscale = true;
            }

            return new ChannelPresenter_ArrayBar(channel, displayWidth, resolution);
        }

        protected override void RemoveChannel(Channel channel)
        {
            base.RemoveChannel(channel);

            // Autoscaling is switched off again only after the last channel is gone; removing one
            // of several channels leaves it on.
            if (ChannelPresenters.Count == 0)
            {
                foreach (AxisPresenter_IndexAxis indexAxisPresenter in AxisPresenter.OfType<AxisPresenter_IndexAxis>())
                {
                    indexAxisPresenter.CanAutoscale = false;
                }
            }
        }

        protected override void NeoAxisConnector_DisplayRangeChanged(object sender, ValueRange e)
        {
            base.NeoAxisConnector_DisplayRangeChanged(sender, e);

            // Runs after the base handler, so each single-axis marker checks its visibility
            // against the new range.
            foreach (MarkerPresenter_SingleAxis mp in Markers.OfType<MarkerPresenter_SingleAxis>())
            {
                mp._RefreshVisibility();
            }
        }
    }
}
