/*
 * Hosts chart presenter that lays out each axis group's charts side by side in one bar, with a
 * hidden placeholder chart kept one column past the rightmost real chart. Adding an axis group
 * creates an AxisGroupPresenter_SingleBar and subscribes to its events; those handlers add or
 * remove charts in the shared chart control and then recompute group positions and the placeholder
 * position. The ChartStyle's StackedAxes flag chooses between giving groups consecutive group
 * positions and giving them column offsets counted from the enabled channels of earlier groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Single-bar variant of the bar presenter; it owns chart creation and removal for its group
    /// presenters through their events.
    /// </summary>
    internal class ChartPresenter_SingleBar : ChartPresenter_Bar
    {
        /// <summary>
        /// Invisible chart that marks the column after the last real chart; it is recreated
        /// whenever it is found disposed.
        /// </summary>
        private Chart placeholderChart = null;

        public ChartPresenter_SingleBar(GraphicLibrary GraphicLib, Action<Exception> DXMemoryError) : base(GraphicLib, DXMemoryError)
        {
            // The layout is switched to SingleBar before the placeholder is added, so the
            // placeholder is placed under that layout.
            this.chartingChartControl.LayoutCharts = TwinCAT.Scope2.Charting.ChartingBase.ChartControl.ChartLayout.SingleBar;
            this._CreatePlaceholderChart();
        }

        internal override void ReScale()
        {
            // The whole rescale is marshalled through Invoke because it touches charting objects.
            Invoke((MethodInvoker)(() =>
            {
                // Displays are cleared and the width reset only when no master chart is set;
                // otherwise the existing width is kept.
                if (Chart.MasterChart == Guid.Empty)
                {
                    foreach (AxisGroupPresenter item in axisGroups)
                    {
                        item.ClearDisplay(false);
                    }

                    Chart.DisplayWidth = Chart.DefaultDisplayWidth;
                }

                foreach (AxisPresenter_ValueAxis_SingleBar agp in axisGroups.SelectMany(x => x.AxisPresenter).OfType<AxisPresenter_ValueAxis_SingleBar>())
                {
                    agp.SetDefaultScaling();

                    foreach (Axis axis in agp.ChartingAxes)
                    {
                        axis.ReScale();
                        // After the axis rescales, label ticks are recomputed from its manual
                        // range so the labels match the new scaling.
                        axis.LabelRange = TwinCAT.Scope2.Charting.ChartingBase.ScaleAutomat.Scale(axis.ManualRange, axis.VisibleBaseTicks, axis.MinDecimalPlaces, 1.0f);
                    }
                }
            }));
        }

        protected override void AddAxisGroup(AxisGroup ag)
        {
            // The previous suspended state is saved so the finally block restores it instead of
            // always resuming layout.
            bool suspendLayoutHist = this.chartingChartControl.LayoutSuspended;

            try
            {
                // Layout is suspended only when an enabled group that has no presenter yet is
                // about to be added.
                if (ag.Enabled == true && axisGroups.Any(x => x.AxisGroup == ag) != true)
                {
                    this.chartingChartControl.LayoutSuspended = true;
                }

                if (ag.Enabled == true && axisGroups.Any(x => x.AxisGroup == ag) != true)
                {
                    int idx = this.GetInsertIdx(ag);

                    if (this.ZoomStyle != null)
                    {
                        // Existing channel charts take over the zoom style's scale-on-zoom setting
                        // before the new group is created.
                        foreach (var cp in axisGroups.SelectMany(x => x.ChannelPresenters.OfType<ChannelPresenter_SingleBar>().Where(c => c.Chart != null)))
                        {
                            cp.Chart.ScaleAfterZoom = this.ZoomStyle.ScaleOnZoom;
                        }
                    }

                    AxisGroupPresenter agp = CreateAxisGroupPresenter(ag, Chart.DisplayWidth, Chart.Resolution, false, null, idx);

                    agp.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
                    agp.OpenCommentWindow = OpenCommentWindow;
                    agp.InvokeEvent += SubConnector_InvokeEvent;
                    agp.Member_Clicked += SubPresenter_Clicked;
                    agp.RefreshChannelData += Agc_RefreshChannelData;
                    agp.GetStartTime += Agp_GetStartTime;
                    // Inserting at idx keeps axisGroups in the same order that GetInsertIdx gives.
                    axisGroups.Insert(idx, agp);

                    // Only the last group shows the time axis; with three groups, the first two
                    // are hidden and the third is shown.
                    foreach (AxisGroupPresenter item in axisGroups)
                    {
                        item.TimeAxisVisible = false;
                    }

                    axisGroups.Last().TimeAxisVisible = true;

                    this.chartingChartControl.ResizeableCharts = true;
                    // The placeholder is checked again after adding, and recreated and re-added if
                    // it was disposed or dropped from the control.
                    this._CreatePlaceholderChart();
                }
            }
            finally
            {
                // Positions are refreshed even when no group was added or an exception occurred.
                this.chartingChartControl.LayoutSuspended = suspendLayoutHist;
                this._RefreshGroupPosition();
                this._RefreshPlaceholderPosition();
            }
        }

        private void _CreatePlaceholderChart()
        {
            if (this.placeholderChart == null || this.placeholderChart.Disposed)
            {
                this.placeholderChart = this.CreateChart();
                this.placeholderChart.Visible = false;
            }

            if (!this.chartingChartControl.Charts.Contains(this.placeholderChart))
            {
                this.chartingChartControl.Charts.Add(this.placeholderChart);
            }
        }

        protected override AxisGroupPresenter CreateAxisGroupPresenter(AxisGroup ag, long displayWidth, uint resolution, bool v, Chart chart, int idx)
        {
            // First throws if the chart has no ChartStyle. In stacked mode the group gets its
            // insert index; otherwise it gets 0.
            ChartStyle cs = this.Chart.SubMember.OfType<ChartStyle>().First();

            AxisGroupPresenter_SingleBar agp = new AxisGroupPresenter_SingleBar(ag, displayWidth, resolution, v, cs.StackedAxes ? idx : 0);

            agp.CreateChart += new EventHandler<GetChartArgs>(Agp_CreateChart);
            agp.RemoveChart += new EventHandler<Chart>(Agp_RemoveChart);
            agp.GetUnStackedOffset += new EventHandler<OffsetArgs>(Agp_GetUnStackedOffset);
            agp.RefreshAfterSizeChange += new EventHandler(Agp_RefreshAfterSizeChange);
            agp.RefreshChannelChartPosition += new EventHandler<Chart>(Agp_RefreshChannelChartPosition);

            // The handlers are attached before RefreshCharting, so any events it raises reach this
            // presenter.
            agp.RefreshCharting();

            return agp;
        }

        protected override void RemoveAxisGroup(AxisGroup axisGroup)
        {
            // First throws if no single-bar presenter belongs to this axis group.
            AxisGroupPresenter_SingleBar agp = axisGroups.OfType<AxisGroupPresenter_SingleBar>().First(x => x.AxisGroup == axisGroup);
            agp.CreateChart -= Agp_CreateChart;
            agp.GetUnStackedOffset -= Agp_GetUnStackedOffset;
            agp.RefreshAfterSizeChange -= Agp_RefreshAfterSizeChange;
            agp.RefreshChannelChartPosition -= Agp_RefreshChannelChartPosition;

            base.RemoveAxisGroup(axisGroup);
            // RemoveChart is detached only after base removal, so charts dropped during that
            // removal are still taken out of the control.
            agp.RemoveChart -= Agp_RemoveChart;

            this._RefreshGroupPosition();
            this._RefreshPlaceholderPosition();
        }

        private void _RefreshGroupPosition()
        {
            ChartStyle cs = Chart.FirstOrDefault<ChartStyle>();
            if (cs != null)
            {
                if (cs.StackedAxes == true)
                {
                    // Only groups with at least one enabled channel are renumbered 0..n-1 in list
                    // order; the others keep their previous GroupPosition.
                    List<AxisGroupPresenter_SingleBar> ordAgps = axisGroups.OfType<AxisGroupPresenter_SingleBar>().Where(x => x.AxisGroup != null && x.AxisGroup.Any<TwinCAT.Measurement.Scope.API.Model.Channel>(y => y.Enabled)).ToList();

                    for (int idx = 0; idx < ordAgps.Count; idx++)
                    {
                        ordAgps[idx].GroupPosition = idx;
                    }
                }
                else
                {
                    foreach (AxisGroupPresenter_SingleBar agp in axisGroups.OfType<AxisGroupPresenter_SingleBar>())
                    {
                        // In unstacked mode each group is shifted by the enabled channel count of
                        // the groups before it.
                        agp.RefreshChartPositionOffsets(this.GetUnStackedOffset(agp));
                    }
                }
            }
        }

        private void Agp_GetUnStackedOffset(object sender, OffsetArgs e)
        {
            e.offset = this.GetUnStackedOffset(sender as AxisGroupPresenter_SingleBar);
        }

        /// <summary>
        /// Sums enabled channels of ordered groups before the target that have a presenter; e.g. A
        /// with 2 enabled and B with 3 enabled give C an offset of 5. Stacked mode always yields 0,
        /// and a group that is not found gets the total over all groups.
        /// </summary>
        private int GetUnStackedOffset(AxisGroupPresenter_SingleBar axisGroupPresenter_SingleBar)
        {
            int offset = 0;

            ChartStyle cs = this.Chart.SubMember.OfType<ChartStyle>().First();
            if (cs.StackedAxes == true)
            {
                return offset;
            }

            foreach (AxisGroup axisGroup in this.Chart.GetOrderedSubMember<AxisGroup>())
            {
                if (axisGroup == axisGroupPresenter_SingleBar.AxisGroup)
                {
                    break;
                }

                if (axisGroups.Any(x => x.AxisGroup == axisGroup))
                {
                    offset += axisGroup.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.Channel>().Where(x => x.Enabled).Count();
                }
            }

            return offset;

        }

        private void Agp_CreateChart(object sender, GetChartArgs e)
        {
            // The new chart is returned through the event args to the group presenter that asked
            // for it, after it is configured and added to the control.
            e.higherChart = this.CreateChart();
            this.SetChartParams(e.higherChart);

            this.chartingChartControl.Charts.Add(e.higherChart);

            // Group positions are refreshed, but the placeholder is moved later by RemoveChart or
            // RefreshChannelChartPosition.
            this._RefreshGroupPosition();
        }

        private void Agp_RemoveChart(object sender, Chart e)
        {
            // The Contains check makes removing a chart that is not in the control a no-op.
            if (this.chartingChartControl.Charts.Contains(e))
            {
                this.chartingChartControl.Charts.Remove(e);
            }

            this._RefreshGroupPosition();
            this._RefreshPlaceholderPosition();
        }

        private void _RefreshPlaceholderPosition()
        {
            // Finds the row of the chart in the highest column, ignoring the placeholder. Charts
            // in columns 0, 1 and 2 of row 0 put the placeholder at (0, 3). Ties keep the first
            // chart found.
            int maxCol = -1;
            int row = -1;

            foreach (Chart c in this.chartingChartControl.Charts)
            {
                if (c.GetColumnPosition() > maxCol && c != this.placeholderChart)
                {
                    row = c.GetRowPosition();
                    maxCol = c.GetColumnPosition();
                }
            }

            if (row >= 0)
            {
                this.placeholderChart.SetContainerPosition(row, maxCol + 1);
            }
            else if (this.chartingChartControl.Charts.Count() == 1 && this.chartingChartControl.Charts.Contains(this.placeholderChart))
            {
                this.placeholderChart.SetContainerPosition(0, 0);
            }
        }

        private void Agp_RefreshAfterSizeChange(object sender, EventArgs e)
        {
            // After a size change the display is fetched again only when not live.
            if (!Chart.Live)
            {
                Chart.GetDisplay();
            }
        }

        private void Agp_RefreshChannelChartPosition(object sender, Chart e)
        {
            this._RefreshGroupPosition();
            this._RefreshPlaceholderPosition();
        }
    }
}
