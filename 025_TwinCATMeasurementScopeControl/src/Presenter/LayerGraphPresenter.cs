/*
 * Keeps a chart graph in step with one channel layer. It subscribes to the layer's data, trim,
 * color, highlight and visibility events and applies them to the graph and its min and max
 * companion graphs. Assigning the ChannelLayer property moves every subscription from the old
 * layer to the new one and takes over its style, color and visibility. Dispose clears the property
 * so the layer stops calling back into this presenter.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;

    /// <summary>
    /// The graph counts as visible only while a layer is assigned, the layer reports
    /// IsFullLayerVisible and the base class rules also allow it.
    /// </summary>
    internal class LayerGraphPresenter : GraphPresenter
    {
        #region Fields
        private ChannelLayer _ChannelLayer = null;
        #endregion Fields

        #region Constructors
        internal LayerGraphPresenter(ChannelLayer channelLayer)
        {
            // The property setter runs first: it hooks the layer's events, takes the layer's Style
            // and applies color and visibility.
            ChannelLayer = channelLayer;
            // Replaces the Style set by the line above with the first ChannelStyle sub-member,
            // which is null when the layer has none.
            this.Style = channelLayer.GetSubMember<ChannelStyle>().FirstOrDefault();
        }
        #endregion Constructors


        protected override bool IsGraphVisible()
        {
            // The null check must come first because the && short-circuit is what keeps
            // IsFullLayerVisible from being read on a null layer.
            return this.ChannelLayer != null && this.ChannelLayer.IsFullLayerVisible && base.IsGraphVisible();
        }

        #region Properties
        internal ChannelLayer ChannelLayer
        {
            get
            {
                return this._ChannelLayer;
            }

            set
            {
                // Assigning the same layer again does nothing. The unhook step runs only when a
                // previous layer exists, so the first assignment from null skips it.
                if (this._ChannelLayer != value)
                {
                    if (this._ChannelLayer != null)
                    {
                        this.OnBeforeChannelLayerChanged();
                    }

                    this._ChannelLayer = value;
                    this.OnChannelLayerChanged();
                }
            }
        }

        /// <summary>
        /// Must run while _ChannelLayer still holds the old layer, because it removes the handlers
        /// from that instance. The list must match the one in OnChannelLayerChanged handler for
        /// handler, or the old layer keeps calling this presenter.
        /// </summary>
        protected virtual void OnBeforeChannelLayerChanged()
        {
            this.ChannelLayer.NewData -= Channel_NewData;
            this.ChannelLayer.ClearData -= Channel_ClearData;
            this.ChannelLayer.DisplayColorChanged -= this.ChannelLayer_DisplayColorChanged;
            this.ChannelLayer.HighlightEvent -= ChannelLayer_HighlightEvent;
            this.ChannelLayer.IsFullLayerVisibleChanged -= ChannelLayer_IsFullLayerVisibleChanged;
            this.ChannelLayer.TrimData -= ChannelLayer_TrimData;
            this.Style = null;
        }
        /// <summary>
        /// After the assignment with null, all events stay unhooked and Style stays null from the
        /// unhook step; only a non-null layer is hooked and styled.
        /// </summary>
        protected virtual void OnChannelLayerChanged()
        {
            if (this.ChannelLayer != null)
            {
                this.ChannelLayer.NewData += Channel_NewData;
                this.ChannelLayer.ClearData += Channel_ClearData;
                this.ChannelLayer.DisplayColorChanged += ChannelLayer_DisplayColorChanged;
                this.ChannelLayer.HighlightEvent += ChannelLayer_HighlightEvent;
                this.ChannelLayer.IsFullLayerVisibleChanged += ChannelLayer_IsFullLayerVisibleChanged;
                this.ChannelLayer.TrimData += ChannelLayer_TrimData;
                this.Style = this.ChannelLayer.Style;
                this.UpdateColor();
                this.UpdateGraphVisibility();
            }
        }

        #endregion Properties



        private void ChannelLayer_IsFullLayerVisibleChanged(object sender, System.EventArgs e)
        {
            this.UpdateGraphVisibility();
        }

        /// <summary>
        /// Drops points before StartTimestamp and after EndTimestamp from the main, min and max
        /// graphs; any of the three may be null and is then skipped.
        /// </summary>
        private void ChannelLayer_TrimData(object sender, TrimDataEventArgs e)
        {
            this.Graph?.RemoveBeginSmallerX(e.StartTimestamp);
            this.Graph?.RemoveEndGreaterX(e.EndTimestamp);
            this.MinGraph?.RemoveBeginSmallerX(e.StartTimestamp);
            this.MinGraph?.RemoveEndGreaterX(e.EndTimestamp);
            this.MaxGraph?.RemoveBeginSmallerX(e.StartTimestamp);
            this.MaxGraph?.RemoveEndGreaterX(e.EndTimestamp);
        }

        /// <summary>
        /// Only switches highlighting on; nothing in this class switches it off.
        /// </summary>
        private void ChannelLayer_HighlightEvent(object sender, System.EventArgs e)
        {
            if (this.Graph != null)
            {
                this.Graph.Highlighted = true;
            }
        }

        /// <summary>
        /// Takes the color from the sender rather than from ChannelLayer and applies it to every
        /// graph returned by GetGraphs. A sender of any other type is ignored.
        /// </summary>
        private void ChannelLayer_DisplayColorChanged(object sender, System.EventArgs e)
        {
           if( sender is ChannelLayer channelLayer)
            {
                System.Drawing.Color displayColor = channelLayer.DisplayColor;
                foreach (IGraph graph in this.GetGraphs())
                {
                    graph.Color = displayColor;
                }
            }


        }
        #region LayerBasePresenter Members

        protected override MeasurementMemberBase Model
        {
            get
            {
                return this.ChannelLayer;
            }
        }

        protected override void UpdateStyle(IGraph graph)
        {
            // The layer color is applied after the base style, so the layer's DisplayColor wins
            // over any color the style sets.
            base.UpdateStyle(graph);
            this.UpdateColor();
        }

        protected override void UpdateColor()
        {
            // Line, fill and mark colors all take the layer's DisplayColor; without a layer the
            // graphs keep their current colors.
            if (this.ChannelLayer != null)
            {
                this.SetColor(this.ChannelLayer.DisplayColor);
                this.SetFillColor(this.ChannelLayer.DisplayColor);
                this.SetMarkColor(this.ChannelLayer.DisplayColor);
            }
        }
        #endregion LayerBasePresenter Members

        #region DisposableBase members
        protected override void Dispose(bool disposing)
        {
            if (!this.Disposed & disposing)
            {
                // Going through the property unhooks all layer events. This is skipped when
                // already disposed or when disposing is false.
                this.ChannelLayer = null;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
