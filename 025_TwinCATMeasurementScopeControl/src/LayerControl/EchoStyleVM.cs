/*
 * Keeps two switches and a text line for a chart layer in step with that layer's repeat data
 * collector and channel style. Writing FullGraph_Value or Eye_Value pushes the value into the
 * matching component, and that component's change events copy its state back. Equality checks in
 * the setters stop this round trip from looping. OnBeforeChartLayerChanged detaches the handlers
 * from the old layer's components, and OnChartLayerChanged attaches them to the new layer's and
 * copies over the current values. EchoInfo holds the collector's anchor timestamp as text.
 */
using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Tools;
using Chart = TwinCAT.Measurement.Scope.API.Model.Chart;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    public class EchoStyleVM : StyleVM
    {
        private string _EchoInfo;

        public EchoStyleVM(ChartLayer chartLayer, Chart parentChart):base(chartLayer, parentChart)
        {   
        }

        public string EchoInfo
        {
            get { return _EchoInfo; }
            // Assigning the current value again raises no PropertyChanged.
            set { if (_EchoInfo != value) { _EchoInfo = value; OnEchoInfoChanged(); } }
        }
        void OnEchoInfoChanged()
        {
            RaisePropertyChanged("EchoInfo");
        }

        private bool _FullGraph_Value;

        public bool FullGraph_Value
        {
            get { return _FullGraph_Value; }
            // If the collector answers the push with ShowFullGraphChanged, its handler writes back
            // the same value, and this equality check ends the cycle.
            set { if (_FullGraph_Value != value) { _FullGraph_Value = value; OnFullGraph_ValueChanged(); } }
        }

        protected virtual void OnFullGraph_ValueChanged()
        {
            RaisePropertyChanged("FullGraph_Value");
            if (_RepeatDataCollector != null)
            {
                _RepeatDataCollector.ShowFullGraph = FullGraph_Value;
            }
        }

        private bool _Eye_Value;

        public bool Eye_Value
        {
            get { return _Eye_Value; }
            set { if (_Eye_Value != value) { _Eye_Value = value; OnEye_ValueChanged(); } }
        }

        protected virtual void OnEye_ValueChanged()
        {
            RaisePropertyChanged("Eye_Value");
            if (_ChannelStyle != null)
            {
                _ChannelStyle.Visible = Eye_Value;
            }
        }

        /// <summary>
        /// Looked up anew on every access, so it always reflects the current ChartLayer, and it is
        /// null when there is no layer. _ChannelStyle works the same way.
        /// </summary>
        internal RepeatDataCollector _RepeatDataCollector
        {
            get
            {
                return ChartLayer?.FirstOrDefault<RepeatDataCollector>();
            }
        }

        internal ChannelStyle _ChannelStyle
        {
            get
            {
                return ChartLayer?.FirstOrDefault<ChannelStyle>();
            }
        }

        protected override void OnChartLayerChanged()
        {
            // Handlers are attached before the values are copied. Copying may push an equal value
            // back into the component.
            base.OnChartLayerChanged();
            if (_RepeatDataCollector != null)
            {
                _RepeatDataCollector.ShowFullGraphChanged += _RepeatDataCollector_ShowFullGraphChanged;
                _RepeatDataCollector.AnchorTimestampChanged += _RepeatDataCollector_AnchorTimestampChanged;
                FullGraph_Value = _RepeatDataCollector.ShowFullGraph;
                RefreshEchoInfo();
            }
            if (_ChannelStyle != null)
            {
                _ChannelStyle.VisibleChanged += _ChannelStyle_VisibleChanged;
                Eye_Value = _ChannelStyle.Visible;
            }
        }

        protected override void OnBeforeChartLayerChanged()
        {
            // The lookups read ChartLayer, so unsubscribing must happen while the old layer is
            // still set. Otherwise the old components would keep calling into this object.
            base.OnBeforeChartLayerChanged();
            if (_RepeatDataCollector != null)
            {
                _RepeatDataCollector.ShowFullGraphChanged -= _RepeatDataCollector_ShowFullGraphChanged;
                _RepeatDataCollector.AnchorTimestampChanged -= _RepeatDataCollector_AnchorTimestampChanged;
            }
            if (_ChannelStyle != null)
            {
                _ChannelStyle.VisibleChanged -= _ChannelStyle_VisibleChanged;
            }
        }

        private void _ChannelStyle_VisibleChanged(object sender, EventArgs e)
        {
            if (_ChannelStyle != null)
            {
                Eye_Value = _ChannelStyle.Visible;
            }
        }

        void _RepeatDataCollector_ShowFullGraphChanged(object sender, EventArgs e)
        {
            if (_RepeatDataCollector != null)
            {
                FullGraph_Value = _RepeatDataCollector.ShowFullGraph;
            }
        }

        void _RepeatDataCollector_AnchorTimestampChanged(object sender, EventArgs e)
        {
            RefreshEchoInfo();
        }

        void RefreshEchoInfo()
        {
            if (_RepeatDataCollector != null)
            {
                // With no collector present, EchoInfo keeps its previous text.
                EchoInfo = TimeNDateConversions.DateToDMYHMSF(_RepeatDataCollector.AnchorTimestamp);
            }
        }
    }
}
