/*
 * Keeps the X offset of a channel layer's graphs in step with the layer's TimeOffset. A handler on
 * TimeOffsetChanged moves the handler from the old layer to the new one when the layer changes.
 * Replacing the main, min or max graph reapplies the current offset to the graphs.
 */
using System;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Helper Classs to Set a TimeOffset to a Graph and Only Update the Value Change 
    /// </summary>
    internal class TimeLayerGraphPresenter : LayerGraphPresenter
    {
        #region Constructor

        internal TimeLayerGraphPresenter(API.Model.ChannelLayer channelLayer) : base(channelLayer)
        {

        }

        #endregion

        #region Override

        /// <summary>
        /// Removes the handler from the layer held now, while OnChannelLayerChanged adds it on the
        /// new layer. Together they stop a replaced layer from still moving these graphs.
        /// </summary>
        protected override void OnBeforeChannelLayerChanged()
        {
            base.OnBeforeChannelLayerChanged();

            if (ChannelLayer != null)
            {
                var l = ChannelLayer;

                l.TimeOffsetChanged -= ChannelLayer_TimeOffsetChanged;
            }
        }

        protected override void OnChannelLayerChanged()
        {
            base.OnChannelLayerChanged();

            if (ChannelLayer != null)
            {
                var l = ChannelLayer;

                l.TimeOffsetChanged += ChannelLayer_TimeOffsetChanged;
            }
        }

        private void ChannelLayer_TimeOffsetChanged(object sender, EventArgs e)
        {
            UpdateXOffsets();
        }

        /// <summary>
        /// Copies the same TimeOffset to each of the main, min and max graphs that exists. Missing
        /// graphs are skipped, and without a layer nothing changes.
        /// </summary>
        private void UpdateXOffsets()
        {
            if (ChannelLayer != null)
            {
                if (Graph != null)
                {
                    Graph.XOffset = ChannelLayer.TimeOffset;
                }
                if(MinGraph != null)
                {
                    MinGraph.XOffset = ChannelLayer.TimeOffset;
                }
                if(MaxGraph != null)
                {
                    MaxGraph.XOffset = ChannelLayer.TimeOffset;
                }
            }

        }

        /// <summary>
        /// A newly assigned graph has no offset of its own yet, so the layer's current offset is
        /// applied at once.
        /// </summary>
        protected override void OnGraphChanged()
        {
            base.OnGraphChanged();

            UpdateXOffsets();
        }

        protected override void OnMinGraphChanged()
        {
            base.OnMinGraphChanged();

            UpdateXOffsets();
        }

        protected override void OnMaxGraphChanged()
        {
            base.OnMaxGraphChanged();

            UpdateXOffsets();
        }

        #endregion

    }
}
