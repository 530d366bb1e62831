/*
 * Shows a filter plot as two stacked charts, gain over frequency on top and phase over frequency
 * below. Init takes the plot, builds the split layout and both charts, subscribes to the plot's
 * events and adds a gain and a phase graph for each filter set among its sub-members. DeInit
 * undoes those subscriptions and sets, and Setup swaps plots by running DeInit and then Init. The
 * set dictionary, the frequency range field and the two charts are shared by all handlers. Changes
 * to the plot's members, frequency range, axis scale and magnitude mode are pushed into the
 * charts, and canvas clicks and set selections are forwarded through Member_Clicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartControlLib_GDI;

namespace TwinCAT.Measurement.FilterDesigner
{
    public class FilterDesignerPlotControl : UserControl
    {
        /// <summary>
        /// Leaves the control without a plot, child controls or charts; Setup must be called with a
        /// plot before anything is shown.
        /// </summary>
        public FilterDesignerPlotControl()
        {
            
        }

        public FilterDesignerPlotControl(FilterDesignerPlot plot)
        {
            Init(plot);
        }

        /// <summary>
        /// The plot being shown. It is null only before the first Init, and Setup compares it by
        /// reference to skip rebuilding for the same plot.
        /// </summary>
        private FilterDesignerPlot _filterPlot;

        /// <summary>
        /// Order matters here. The plot is stored before InitChart, which reads its magnitude mode
        /// and subscribes to it. The charts exist before sets are added, since AddSet draws graphs
        /// into them. Sub-members that are not filter sets are skipped. ScaleXAxis runs last, so
        /// the plot's own frequency range and scale replace the defaults set in InitChart.
        /// </summary>
        private void Init(FilterDesignerPlot plot)
        {
            if (plot == null)
            {
                throw new NullReferenceException("The given BodePlot is not set to an instance!");
            }
            _filterPlot = plot;

            // Creates a new split container and chart controls on every call, which is why Setup
            // removes and disposes the old container first.
            InitializeComponent();
            InitChart();

            _filterPlot.MemberContentChanged += _filterPlot_MemberContentChanged;
            _filterPlot.FreqRangeChanged += _filterPlot_FreqRangeChanged;

            foreach (MeasurementMemberBase member in plot.SubMember)
            {
                if (member is FilterDesignerSetBase) AddSet((FilterDesignerSetBase)member);
            }

            ScaleXAxis();
        }

        /// <summary>
        /// Detaches every handler that Init and InitChart attached, so the previous plot no longer
        /// drives this control, then removes each set's graphs and cursors. Does nothing when no
        /// plot was ever set.
        /// </summary>
        private void DeInit()
        {
            if (_filterPlot != null)
            {
                gainChart.YAxes[0].DisplayRangeChanged -= FilterDesignerPlotControl_DisplayRangeChanged;
                _filterPlot.MagnitudeModeChanged -= _filterPlot_MagnitudeModeChanged;

                gainChart.XAxes[0].ConnectedRangeChanged -= BodePlotControl_ConnectedRangeChanged;
                gainChart.Canvas.MouseClick -= Canvas_MouseClick;

                phaseChart.XAxes[0].ConnectedRangeChanged -= BodePlotControl_ConnectedRangeChanged;
                _filterPlot.XAxisScaleChanged -= _filterPlot_XAxisScaleChanged;
                _filterPlot.MemberContentChanged -= _filterPlot_MemberContentChanged;
                _filterPlot.FreqRangeChanged -= _filterPlot_FreqRangeChanged;

                // Only sets still listed as sub-members are taken down here; RemoveSet ignores any
                // set that was never added.
                foreach (MeasurementMemberBase member in _filterPlot.SubMember)
                {
                    if (member is FilterDesignerSetBase) RemoveSet((FilterDesignerSetBase)member);
                }
            }
        }

        /// <summary>
        /// Rebuilds only when a different plot is passed. If an old plot is present, its
        /// subscriptions and sets are torn down and the old split container is removed and disposed
        /// before Init builds new ones. On first use Init runs directly.
        /// </summary>
        public void Setup(FilterDesignerPlot plot)
        {
            if (_filterPlot != plot)
            {
                if (_filterPlot != null && plot != null)
                {
                    DeInit();
                    Controls.Remove(splitContainer_GainPhase);
                    splitContainer_GainPhase.Dispose();
                }
                Init(plot);
            }
        }

        /// <summary>
        /// Maps each filter set to its graphs and cursors; AddSet and RemoveSet use it to ignore
        /// duplicate and unknown sets.
        /// </summary>
        Dictionary<FilterDesignerSetBase, GraphSet> _sets = new Dictionary<FilterDesignerSetBase, GraphSet>();
        /// <summary>
        /// Default span of 0.1 Hz to 100000 Hz, used until ScaleXAxis overwrites it with the plot's
        /// range.
        /// </summary>
        ValueRange FrequencyRange = new ValueRange(0.1, 100000);

        #region synced member changed event
        /// <summary>
        /// Raised with the canvas mouse arguments when either chart is clicked, and with the set as
        /// sender and null arguments when a set reports that it was selected.
        /// </summary>
        public event MouseEventHandler Member_Clicked;
        #endregion

        /// <summary>
        /// Both charts share one factory. The gain chart's first cursor is added before any set
        /// cursors, so it is always Cursors[0], the one repositioned by the display range handler.
        /// This cursor is disabled and not selectable, so it only marks a level.
        /// </summary>
        private void InitChart()
        {
            ChartFactoryBase factory = new ChartFactory();
            gainChart = new Chart(chartControl_gain, factory);

            gainChart.YAxes.Add(new Axis(Orientation.Vertical));
            gainChart.XAxes.Add(new Axis(Orientation.Horizontal));
            TwinCAT.Scope2.Charting.ChartingBase.Cursor gainCursor = new TwinCAT.Scope2.Charting.ChartingBase.Cursor(CursorDirection.Horizontal, Color.Red, 1, System.Drawing.Drawing2D.DashStyle.Dash, "");
            gainCursor.Enabled = false;
            gainCursor.Selectable = false;
            gainChart.Cursors.Add(gainCursor);

            chartControl_gain.Charts.Add(gainChart);

            // y Axis magnitude
            gainChart.YAxes[0].ScaleMode = ScaleModes.MinMax;
            // Needs _filterPlot to be set already, because the y axis setup depends on the plot's
            // magnitude mode.
            ScaleYgainChart();

            gainChart.YAxes[0].TitleLabel.Font = new Font("Verdana", 7);
            gainChart.YAxes[0].TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            gainChart.YAxes[0].TitleLabel.Enabled = true;
            gainChart.YAxes[0].LabelFormatType = LabelFormatType.NumericShort;
            gainChart.YAxes[0].BaseTicks = 10;
            gainChart.YAxes[0].MinDecimalPlaces = 4;
            gainChart.YAxes[0].MaxSize = new Size(80, 30000);
            gainChart.YAxes[0].DisplayRangeChanged += FilterDesignerPlotControl_DisplayRangeChanged;
            _filterPlot.MagnitudeModeChanged += _filterPlot_MagnitudeModeChanged;

            // x Axis in gain
            gainChart.XAxes[0].Autoscale = false;
            // Autoscale is off, so the x range follows ManualRange only. ScaleXAxis later replaces
            // it with the plot's range.
            gainChart.XAxes[0].ManualRange = FrequencyRange;
            gainChart.XAxes[0].Logarithmic = true;
            gainChart.XAxes[0].ConnectedRangeChanged += BodePlotControl_ConnectedRangeChanged;
            gainChart.XAxes[0].ScaleMode = ScaleModes.MinMax;

            // grid
            gainChart.XAxes[0].SubGrid.Visible = true;
            gainChart.XAxes[0].SubGrid.SubDivisions = 10;
            // Gives the subgrid the main grid colour, so both sets of lines look the same.
            gainChart.XAxes[0].SubGrid.Color = gainChart.XAxes[0].Grid.Color;
            gainChart.XAxes[0].LabelFormatType = LabelFormatType.NumericShort;

            // axis title
            gainChart.XAxes[0].TitleLabel.Text = "Frequency [Hz]";
            gainChart.XAxes[0].TitleLabel.Font = new Font("Verdana", 7);
            gainChart.XAxes[0].TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            gainChart.XAxes[0].TitleLabel.DrawStringFormat.LineAlignment = StringAlignment.Far;
            gainChart.XAxes[0].TitleLabel.Enabled = true;

            // Canvas parameters and style
            gainChart.Canvas.BackColor = SystemColors.GradientInactiveCaption;
            // The gain canvas starts in select mode. The phase canvas starts with no mouse mode
            // but has the same default.
            gainChart.Canvas.MouseMode = MouseMode.Select;
            gainChart.Canvas.DefaultMouseMode = MouseMode.Select;
            gainChart.Canvas.MouseClick += Canvas_MouseClick;

            // chart title
            gainChart.TitelLabel.Text = "Gain Response";
            gainChart.TitelLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            gainChart.TitelLabel.DrawStringFormat.LineAlignment = StringAlignment.Center;
            gainChart.AutoPanning = false;
            gainChart.AutoZoom = false;
            // Places the cursor as a fraction of the y display range: (0.7071… − min) / (max −
            // min). With the 0 to 1 range from normalized mode this gives 0.7071, about 71 % of
            // the height. The display range handler recomputes it whenever the axis range changes.
            gainChart.Cursors[0].Position = (float)((0.7071067811865475244008443621048 - gainChart.YAxes[0].DisplayRange.Min.ExplicitDouble) / ((gainChart.YAxes[0].DisplayRange.Max - gainChart.YAxes[0].DisplayRange.Min).ExplicitDouble));

            phaseChart = new Chart(chartControl_phase, factory);

            phaseChart.YAxes.Add(new Axis(Orientation.Vertical));
            phaseChart.XAxes.Add(new Axis(Orientation.Horizontal));

            chartControl_phase.Charts.Add(phaseChart);

            // y Achsen parameter
            phaseChart.YAxes[0].Autoscale = false;
            // Phase is pinned to −180 to 180 degrees with autoscale off, so it does not follow the
            // data.
            phaseChart.YAxes[0].ManualRange = new ValueRange(-180, 180);
            phaseChart.YAxes[0].BaseTicks = 12;

            // axis title
            phaseChart.YAxes[0].TitleLabel.Text = "Phase [°]";
            phaseChart.YAxes[0].TitleLabel.Font = new Font("Verdana", 7);
            phaseChart.YAxes[0].TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            phaseChart.YAxes[0].LabelFormatType = LabelFormatType.NumericShort;
            phaseChart.YAxes[0].TitleLabel.Enabled = true;
            phaseChart.YAxes[0].MinDecimalPlaces = 4;
            phaseChart.YAxes[0].MaxSize = new Size(80, 30000);

            phaseChart.XAxes[0].Autoscale = false;
            phaseChart.XAxes[0].ManualRange = new ValueRange(FrequencyRange);
            phaseChart.XAxes[0].Logarithmic = true;
            phaseChart.XAxes[0].ConnectedRangeChanged += BodePlotControl_ConnectedRangeChanged;
            phaseChart.XAxes[0].ScaleMode = ScaleModes.MinMax;

            // graph grid layout
            phaseChart.XAxes[0].SubGrid.Visible = true;
            phaseChart.XAxes[0].SubGrid.SubDivisions = 10;
            phaseChart.XAxes[0].SubGrid.Color = gainChart.XAxes[0].Grid.Color;
            phaseChart.XAxes[0].LabelFormatType = LabelFormatType.NumericShort;

            // axis title
            phaseChart.XAxes[0].TitleLabel.Text = "Frequency [Hz]";
            phaseChart.XAxes[0].TitleLabel.Font = new Font("Verdana", 7);
            phaseChart.XAxes[0].TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            phaseChart.XAxes[0].TitleLabel.DrawStringFormat.LineAlignment = StringAlignment.Far;
            phaseChart.XAxes[0].TitleLabel.Enabled = true;

            // Canvas parameters and style
            phaseChart.Canvas.BackColor = SystemColors.GradientInactiveCaption;
            phaseChart.Canvas.MouseMode = MouseMode.None;
            phaseChart.Canvas.DefaultMouseMode = MouseMode.Select;
            phaseChart.Canvas.MouseClick += Canvas_MouseClick;

            // chart title
            phaseChart.TitelLabel.Text = "Phase Response";
            phaseChart.TitelLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            phaseChart.TitelLabel.DrawStringFormat.LineAlignment = StringAlignment.Center;
            phaseChart.AutoPanning = false;
            phaseChart.AutoZoom = false;

            // Subscribed last, after both charts exist, because ScaleXAxis writes to both x axes.
            _filterPlot.XAxisScaleChanged += _filterPlot_XAxisScaleChanged;
        }

        private void Canvas_MouseClick(object sender, MouseEventArgs e)
        {
            if (Member_Clicked != null)
            {
                Member_Clicked(sender, e);
            }
        }

        /// <summary>
        /// Both x axes share this handler; only senders that are Axis objects are handled.
        /// </summary>
        private void BodePlotControl_ConnectedRangeChanged(object sender, EventArgs e)
        {
            if (sender is Axis)
            {
                Axis x = (Axis)sender;
                RescaleFrequencies(x);
            }
        }

        /// <summary>
        /// Vertical axes are left alone. The range starts empty and becomes the FrequencyRange
        /// field when a plot is set. It is replaced by the plot's FreqRange when the axis has a
        /// non-empty connected range. The result becomes the axis's manual range.
        /// </summary>
        private void RescaleFrequencies(Axis xAxis)
        {
            if (xAxis.Direction == Orientation.Horizontal)
            {
                ValueRange range = new ValueRange();

                if (_filterPlot != null)
                {
                    range = FrequencyRange;
                }
                if (!xAxis.ConnectedRange.Empty)
                {
                    range = _filterPlot.FreqRange;
                }
                xAxis.ManualRange = range;
            }
        }

        #region plot and transferfunction handling
        /// <summary>
        /// Adds one double/double graph to each chart on its single x and y axes, then bundles both
        /// graphs with the set and its title. The as casts give null if AddGraph returns a
        /// different graph type.
        /// </summary>
        private GraphSet NewGraphset(FilterDesignerSetBase set)
        {
            Graph<double, double> gainGraph = gainChart.AddGraph<double, double>(gainChart.XAxes[0], gainChart.YAxes[0]) as Graph<double, double>;
            Graph<double, double> phaseGraph = phaseChart.AddGraph<double, double>(phaseChart.XAxes[0], phaseChart.YAxes[0]) as Graph<double, double>;
            return new GraphSet(set, gainGraph, phaseGraph, set.Title);
        }

        /// <summary>
        /// Calls ReScale on every y axis and x axis of every chart in both chart controls.
        /// </summary>
        private void Rescale()
        {
            // rescale gain chart
            foreach (Chart chart in chartControl_gain.Charts)
            {
                foreach (Axis axis in chart.YAxes)
                {
                    axis.ReScale();
                }
                foreach (Axis axis in chart.XAxes)
                {
                    axis.ReScale();
                }
            }
            // rescale phase chart
            foreach (Chart chart in chartControl_phase.Charts)
            {
                foreach (Axis axis in chart.YAxes)
                {
                    axis.ReScale();
                }
                foreach (Axis axis in chart.XAxes)
                {
                    axis.ReScale();
                }
            }
        }

        private void AddSet(FilterDesignerSetBase set)
        {
            if (_sets.ContainsKey(set)) return; // exit if set already known
            GraphSet graphSet = NewGraphset(set);
            _sets.Add(set, graphSet);
            // A set's cursors go on the gain chart only, after the fixed cursor at index 0, and
            // only the ones the set actually has.
            if (graphSet.CursorFc != null) gainChart.Cursors.Add(graphSet.CursorFc);
            if (graphSet.CursorFc2 != null) gainChart.Cursors.Add(graphSet.CursorFc2);
            if (graphSet.CursorPassRipple != null) gainChart.Cursors.Add(graphSet.CursorPassRipple);

            // The set's own selection is forwarded as a click through
            // FilterDesignerPlotControl_Selected.
            set.Selected += FilterDesignerPlotControl_Selected;

            if (_filterPlot != null)
            {
                // Both frequency axes are reapplied after each added set. The null checks cover
                // calls made before the charts exist.
                if (gainChart != null) RescaleFrequencies(gainChart.XAxes[0]);
                if (phaseChart != null) RescaleFrequencies(phaseChart.XAxes[0]);
            }
        }

        private void FilterDesignerPlotControl_Selected(object sender, EventArgs e)
        {
            // Passes the set as sender and null mouse arguments, so Member_Clicked handlers must
            // accept a null e.
            if (Member_Clicked != null) Member_Clicked(sender, null);
        }

        /// <summary>
        /// Mirrors AddSet. It forgets the set, takes its cursors off the gain chart, lets the
        /// GraphSet remove its graphs, unsubscribes from selection and reapplies the frequency
        /// axes. Unknown sets are ignored.
        /// </summary>
        private void RemoveSet(FilterDesignerSetBase set)
        {
            if (!_sets.ContainsKey(set)) return;
            GraphSet graphSet = _sets[set];
            _sets.Remove(set);
            if (graphSet.CursorFc != null && gainChart.Cursors != null) gainChart.Cursors.Remove(graphSet.CursorFc);
            if (graphSet.CursorFc2 != null && gainChart.Cursors != null) gainChart.Cursors.Remove(graphSet.CursorFc2);
            if (graphSet.CursorPassRipple != null && gainChart.Cursors != null) gainChart.Cursors.Remove(graphSet.CursorPassRipple);
            graphSet.Remove();

            set.Selected -= FilterDesignerPlotControl_Selected;

            if (_filterPlot != null)
            {
                if (gainChart != null) RescaleFrequencies(gainChart.XAxes[0]);
                if (phaseChart != null) RescaleFrequencies(phaseChart.XAxes[0]);
            }
        }
        #endregion

        #region member content changed event handler
        private void _filterPlot_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (sender != _filterPlot) return; // this handler is registered on _filterPlot, and we could receive messages from childs of _filterPlot as well, we just want to react on content changes directly on the _filterPlot

            if (e.Added != null)
            {
                // Each added or removed member is handled as a filter set. AddSet skips sets
                // already shown, and RemoveSet skips sets never shown.
                foreach (FilterDesignerSetBase addedSet in e.Added)
                {
                    AddSet(addedSet);
                }
            }

            if( e.Removed != null)
            {
                foreach (FilterDesignerSetBase removedSet in e.Removed)
                {
                    RemoveSet(removedSet);
                }
            }
        }
        #endregion

        #region logarithmic frequency handling
        private void _filterPlot_XAxisScaleChanged(object sender, EventArgs e)
        {
            ScaleXAxis();
        }

        /// <summary>
        /// Handles both range and scale changes. It copies the plot's range into FrequencyRange, so
        /// later RescaleFrequencies calls use it, then sets both x axes to linear or logarithmic
        /// and to that range. Any other scale value leaves the current axis mode unchanged.
        /// </summary>
        private void ScaleXAxis()
        {
            FrequencyRange = _filterPlot.FreqRange;
            if (_filterPlot.XAxisScale == EXAxisScale.Linear)
            {
                gainChart.XAxes[0].Logarithmic = false;
                phaseChart.XAxes[0].Logarithmic = false;
            }
            else if (_filterPlot.XAxisScale == EXAxisScale.Logarithmic)
            {
                gainChart.XAxes[0].Logarithmic = true;
                phaseChart.XAxes[0].Logarithmic = true;
            }
            gainChart.XAxes[0].ManualRange = _filterPlot.FreqRange;
            phaseChart.XAxes[0].ManualRange = _filterPlot.FreqRange;
        }
        #endregion

        #region magnitude axis handling
        private void _filterPlot_MagnitudeModeChanged(object sender, EventArgs e)
        {
            ScaleYgainChart();
        }

        /// <summary>
        /// In dB mode the y axis autoscales. In normalized mode it is pinned to 0 to 1. Any other
        /// mode changes nothing, so the previous title and range stay.
        /// </summary>
        private void ScaleYgainChart()
        {
            if (_filterPlot.MagnitudeMode == EMagnitudeMode.dB)
            {
                gainChart.YAxes[0].Autoscale = true;
                gainChart.YAxes[0].TitleLabel.Text = "Magnitude [dB]";
            }
            else if (_filterPlot.MagnitudeMode == EMagnitudeMode.normalized)
            {
                gainChart.YAxes[0].Autoscale = false;
                gainChart.YAxes[0].ManualRange = new ValueRange(0, 1);
                gainChart.YAxes[0].TitleLabel.Text = "Normalized magnitude";
            }
        }

        /// <summary>
        /// Keeps the fixed gain cursor at one level when the y range changes, as the fraction
        /// (level − min) / (max − min). In dB mode the level is −3.0103, which is
        /// 20·log10(0.7071…). For example, with a display range of −60 to 0 dB the cursor sits at
        /// (−3.0103 + 60) / 60 ≈ 0.95. In normalized mode the level is 0.7071 on the 0 to 1 range.
        /// </summary>
        private void FilterDesignerPlotControl_DisplayRangeChanged(object sender, EventArgs e)
        {
            if (_filterPlot.MagnitudeMode == EMagnitudeMode.dB)
            {
                gainChart.Cursors[0].Position = (float)(((-3.0102999566398119521373889472449) - gainChart.YAxes[0].DisplayRange.Min.ExplicitDouble) / ((gainChart.YAxes[0].DisplayRange.Max - gainChart.YAxes[0].DisplayRange.Min).ExplicitDouble));
            }
            else if (_filterPlot.MagnitudeMode == EMagnitudeMode.normalized)
            {
                gainChart.Cursors[0].Position = (float)((0.7071067811865475244008443621048 - gainChart.YAxes[0].DisplayRange.Min.ExplicitDouble) / ((gainChart.YAxes[0].DisplayRange.Max - gainChart.YAxes[0].DisplayRange.Min).ExplicitDouble));
            }
        }
        #endregion

        private void _filterPlot_FreqRangeChanged(object sender, EventArgs e)
        {
            ScaleXAxis();
        }

        #region dispose
        /// <summary>
        /// DeInit runs even when disposing is false and detaches the plot's handlers; it does
        /// nothing if no plot was ever set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            DeInit();
            base.Dispose(disposing);
        }

        private IContainer components;

        #region Designer generated code

        /// <summary>
        /// Puts the gain chart control in the top panel and the phase chart control in the bottom
        /// panel, each filling its panel, with layout suspended while the properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer_GainPhase = new System.Windows.Forms.SplitContainer();
            this.chartControl_gain = new TwinCAT.Scope2.Charting.ChartingBase.ChartControl();
            this.chartControl_phase = new TwinCAT.Scope2.Charting.ChartingBase.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_GainPhase)).BeginInit();
            this.splitContainer_GainPhase.Panel1.SuspendLayout();
            this.splitContainer_GainPhase.Panel2.SuspendLayout();
            this.splitContainer_GainPhase.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer_GainPhase
            // 
            this.splitContainer_GainPhase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_GainPhase.Location = new System.Drawing.Point(0, 0);
            this.splitContainer_GainPhase.MinimumSize = new System.Drawing.Size(400, 300);
            this.splitContainer_GainPhase.Name = "splitContainer_GainPhase";
            this.splitContainer_GainPhase.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer_GainPhase.Panel1
            // 
            this.splitContainer_GainPhase.Panel1.Controls.Add(this.chartControl_gain);
            // 
            // splitContainer_GainPhase.Panel2
            // 
            this.splitContainer_GainPhase.Panel2.Controls.Add(this.chartControl_phase);
            this.splitContainer_GainPhase.Size = new System.Drawing.Size(600, 400);
            this.splitContainer_GainPhase.SplitterDistance = 200;
            this.splitContainer_GainPhase.TabIndex = 0;
            // 
            // chartControl_gain
            // 
            this.chartControl_gain.AutoRefresh = true;
            this.chartControl_gain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartControl_gain.GradientBackground = false;
            this.chartControl_gain.LayoutCharts = TwinCAT.Scope2.Charting.ChartingBase.ChartControl.ChartLayout.OneAboveTheOther;
            this.chartControl_gain.Location = new System.Drawing.Point(0, 0);
            this.chartControl_gain.Name = "chartControl_gain";
            this.chartControl_gain.Size = new System.Drawing.Size(600, 200);
            this.chartControl_gain.TabIndex = 0;
            // 
            // chartControl_phase
            // 
            this.chartControl_phase.AutoRefresh = true;
            this.chartControl_phase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartControl_phase.GradientBackground = false;
            this.chartControl_phase.LayoutCharts = TwinCAT.Scope2.Charting.ChartingBase.ChartControl.ChartLayout.OneAboveTheOther;
            this.chartControl_phase.Location = new System.Drawing.Point(0, 0);
            this.chartControl_phase.Name = "chartControl_phase";
            this.chartControl_phase.Size = new System.Drawing.Size(600, 196);
            this.chartControl_phase.TabIndex = 0;
            // 
            // FilterDesignerPlotControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer_GainPhase);
            this.Name = "FilterDesignerPlotControl";
            this.Size = new System.Drawing.Size(600, 400);
            this.splitContainer_GainPhase.Panel1.ResumeLayout(false);
            this.splitContainer_GainPhase.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_GainPhase)).EndInit();
            this.splitContainer_GainPhase.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private SplitContainer splitContainer_GainPhase;
        private ChartControl chartControl_gain;
        /// <summary>
        /// Created by InitChart rather than InitializeComponent, and replaced on every Init.
        /// </summary>
        private Chart gainChart;
        private ChartControl chartControl_phase;
        private Chart phaseChart;
        #endregion
        #endregion

    }
}
