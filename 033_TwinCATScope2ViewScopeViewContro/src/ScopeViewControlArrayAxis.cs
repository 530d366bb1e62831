using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    #region ScopeViewControlArrayAxis
    /// <summary>
    /// Scope view array axis
    /// </summary>
    [Serializable]
    public class ScopeViewControlArrayAxis : ScopeViewControlYAxis, IScopeArrayAxis
    {
        #region Members
        /// <summary>
        /// YAxis for array channels as x values
        /// </summary>
        public ScopeViewControlArrayXAxis DependentXAxis;
        #endregion

        /// <summary>
        /// Default construction by chart parent
        /// </summary>
        /// <param name="chart"></param>
        public ScopeViewControlArrayAxis(ScopeViewControlChart chart) : base(chart, Orientation.Vertical)
        {
            // The partner keeps a link back to this axis so it can measure the enabled channels
            // for its range.
            DependentXAxis = new ScopeViewControlArrayXAxis(chart, this);
            // The chart constructor sets the label format directly, since ChartAxis exists once
            // the chart is given.
            DependentXAxis.ChartAxis.LabelFormatType = LabelFormatType.NumericNonScientific;
            DependentXAxis.ParentChart = chart;
            DependentXAxis.Title = Title;
            DependentXAxis.Selected += new System.EventHandler(this.DependentXAxis_Selected);
        }
        /// <summary>
        /// Construct a control axis from API based axis
        /// </summary>
        /// <param name="ixyAxis">API axis</param>
        public ScopeViewControlArrayAxis(IScopeArrayAxis ixyAxis)
            : base(ixyAxis, Orientation.Vertical)
        {
            DependentXAxis = new ScopeViewControlArrayXAxis(ixyAxis.DependentXAxis, this);
            // automatic name of dependent y axis
            DependentXAxis.Name = Name;
            // parent chart
            DependentXAxis.ParentChart = ParentChart;
            DependentXAxis.ParentChartChanged += new System.EventHandler(DependentXAxis_ParentChartChanged);
            // dependent handler
            DependentXAxis.Selected += new System.EventHandler(this.DependentXAxis_Selected);
        }
        /// <summary>
        /// ParentChart for dependent axis has changed
        /// </summary>
        /// <param name="sender">dependent axis</param>
        /// <param name="e">no event args</param>
        void DependentXAxis_ParentChartChanged(object sender, EventArgs e)
        {
            if (DependentXAxis.ChartAxis != null)
            {
                DependentXAxis.ChartAxis.LabelFormatType = LabelFormatType.NumericNonScientific;
            }
        }
        /// <summary>
        /// channels changed in list
        /// </summary>
        protected override void channels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            base.channels_ContentChanged(sender, e);
            // spread the dependent x axis
            if (DependentXAxis != null)
            {
                // e.Containing is passed so the range covers the list as it is now;
                // EnabledChannels may not yet show the change.
                DependentXAxis.SetXArrayRange(e.Contained);
            }
        }
        /// <summary>
        /// disabled changed for one channel
        /// </summary>
        protected override void channel_DisabledChanged(object sender, EventArgs e)
        {
            base.channel_DisabledChanged(sender, e);
            // spread the dependent x axis - no additional channels
            if (DependentXAxis != null)
            {
                // Passing null fits the range to the enabled channels, which the base handler has
                // just updated.
                DependentXAxis.SetXArrayRange(null);
            }
        }
        #region IScopeArrayAxis Members

        /// <summary>
        /// Scope dependent xaxis interface
        /// </summary>
        IScopeYAxis IScopeArrayAxis.DependentXAxis
        {
            get { return DependentXAxis; }
            set
            {
                DependentXAxis = new ScopeViewControlArrayXAxis(value, this);
                DependentXAxis.Selected += new System.EventHandler(this.DependentXAxis_Selected);
                DependentXAxis.ParentChart = ParentChart;
                // The new partner fits its range at once instead of waiting for the next channel
                // change.
                DependentXAxis.SetXArrayRange(null);
            }
        }
        #endregion

        /// <summary>
        /// Select this axis together with depending axis
        /// </summary>
        /// <param name="sender">dependend axis</param>
        /// <param name="e">no additional event args</param>
        void DependentXAxis_Selected(object sender, EventArgs e)
        {
            RaiseSelected();
        }
        #region Timer communications
        /// <summary>
        /// set unsaved changes flag of component
        /// </summary>
        protected internal override void OnUnsavedChangesChanged()
        {
            base.OnUnsavedChangesChanged();
            // As on the xy axis, only a cleared flag is passed on to the partner.
            if (DependentXAxis != null && !UnsavedChanges)
            {
                DependentXAxis.UnsavedChanges = false;
            }
        }
        #endregion
    }
    #endregion
    #region ScopeViewControlArrayXAxis
    /// <summary>
    /// YAxis for dependent x array axis
    /// </summary>
    public class ScopeViewControlArrayXAxis : ScopeViewControlYAxis
    {
        /// <summary>
        /// constructor by chart parent
        /// </summary>
        /// <param name="chart">parent chart</param>
        /// <param name="dependingYAxis">owning array y axis</param>
        internal ScopeViewControlArrayXAxis(ScopeViewControlChart chart, ScopeViewControlArrayAxis dependingYAxis)
            : base(chart, Orientation.Horizontal)
        {
            this.dependingYAxis = dependingYAxis;
        }
        /// <summary>
        /// constructor from interface
        /// </summary>
        /// <param name="iAxis">interface yaxis</param>
        /// <param name="dependingYAxis">owning array y axis</param>
        internal ScopeViewControlArrayXAxis(IScopeYAxis iAxis, ScopeViewControlArrayAxis dependingYAxis)
            : base(iAxis, Orientation.Horizontal)
        {
            this.dependingYAxis = dependingYAxis;
        }
        /// <summary>
        /// x axis automatic fit to all channels
        /// </summary>
        /// <param name="additional">to be calculated but not yet added channels</param>
        internal void SetXArrayRange(IEnumerable<ScopeViewControlChannel> additional = null)
        {
            // Without a chart axis there is nothing to set; the range is fitted on the next call.
            if (this.ChartAxis != null)
            {
                if (Style.AutoScale)
                {
                    ValueRange valueRange = new ValueRange();
                    if (additional != null)
                    {
                        valueRange = FindChannelXRange(valueRange, additional);
                    }
                    else
                    {
                        // With no enabled channels the range stays empty, as created by the
                        // ValueRange default constructor.
                        valueRange = FindChannelXRange(valueRange, dependingYAxis.EnabledChannels);
                    }
                    this.ChartAxis.ManualRange = valueRange;
                }
                else
                {
                    // use axis settings directly
                    this.ChartAxis.ManualRange = new ValueRange(Style.AxisMin, Style.AxisMax);
                }
            }
        }
        /// <summary>
        /// widen the given range so that it covers the x range of all channels
        /// </summary>
        /// <param name="valueRange">range found so far</param>
        /// <param name="channels">channels to be covered</param>
        /// <returns>resulting range</returns>
        private ValueRange FindChannelXRange(ValueRange valueRange, IEnumerable<ScopeViewControlChannel> channels)
        {
            foreach (ScopeViewControlChannel channel in channels)
            {
                double xStart = channel.Style.XOffset;
                double xEnd;
                // floating point types cannot be masked
                if (channel.Acquisition.DataType == Scope2DataType.REAL32 || channel.Acquisition.DataType == Scope2DataType.REAL64)
                {
                    // The end is ArrayLength times XScaleFactor plus XOffset; 100 elements at 0.5
                    // with offset 10 span 10 to 60.
                    xEnd = channel.Acquisition.ArrayLength * channel.Style.XScaleFactor + channel.Style.XOffset;
                }
                else
                {
                    // For integer types the length is first masked with XBitMask; a length of 300
                    // masked with 0xFF gives 44 before scaling.
                    xEnd = (ulong)(channel.Acquisition.ArrayLength & (long)channel.Style.XBitMask) * channel.Style.XScaleFactor + channel.Style.XOffset;
                }
                // The first channel sets the range; every later one can only widen it, never
                // narrow it.
                if (valueRange.Empty)
                {
                    valueRange = new ValueRange(xStart, xEnd);
                }
                else if (valueRange.Max < xEnd || valueRange.Min > xStart)
                {
                    double newMin = valueRange.Min > xStart ? xStart : valueRange.Min.ExplicitDouble;
                    double newMax = valueRange.Max < xEnd ? xEnd : valueRange.Max.ExplicitDouble;
                    valueRange = new ValueRange(newMin, newMax);
                }
            }
            return valueRange;
        }

        ScopeViewControlArrayAxis dependingYAxis = null;
        /// <summary>
        /// The owning array y axis 
        /// </summary>
        internal ScopeViewControlArrayAxis DependingYAxis { get { return dependingYAxis; } }
    }
    #endregion
}
