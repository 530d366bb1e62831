using System;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.LayerControlModels;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// An acquisition offered for the X or Y data of a layer; a null acquisition is the empty choice.
    /// </summary>
    public class AcquisitionContainerVM : ModelBase
    {
        public AcquisitionContainerVM(Acquisition acquisition)
        {
            this.Acquisition = acquisition;
        }

        public Acquisition Acquisition { get; }

        public string Name => this.Acquisition?.Name ?? "empty";

        public override string ToString() => this.Name;
    }

    /// <summary>
    /// A channel of the chart and whether it is shown in one layer (the style of the channel's
    /// layer entry related to that layer).
    /// </summary>
    public class ChannelVisibilityVM : VSToolWindowModelBase
    {
        public ChannelVisibilityVM(Channel channel, Guid chartLayerGuid)
        {
            this.Channel = channel;
            this.ChartLayerGuid = chartLayerGuid;
        }

        public Channel Channel { get; }

        public Guid ChartLayerGuid { get; }

        public string Name => this.Channel?.Name;

        private ChannelLayer ChannelLayer => this.Channel?.GetSubMember<ChannelLayer>().FirstOrDefault(x => x.RelatedChartLayer == this.ChartLayerGuid);

        public bool Visible
        {
            get { return this.ChannelLayer?.Style?.Visible ?? false; }
            set
            {
                var style = this.ChannelLayer?.Style;
                if (style != null && style.Visible != value)
                {
                    style.Visible = value;
                    this.RaisePropertyChanged("Visible");
                }
            }
        }
    }
}

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using TwinCAT.Measurement.ControlBaseModels.CheckTree;

    /// <summary>
    /// A chart offered as the start (or end) point of a layer: selectable, with the chart type's icon.
    /// </summary>
    public class LayerChartTreeItem : MemberTreeElementItem
    {
        public LayerChartTreeItem(Chart chart) : base(chart)
        {
            this.Bmp = "LC_" + chart.GetType().Name;
            this.IsSelectable = true;
        }
    }
}
