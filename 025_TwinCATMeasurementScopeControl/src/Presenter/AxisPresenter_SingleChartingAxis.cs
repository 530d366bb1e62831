/*
 * Base for axis presenters that drive exactly one charting axis. It holds that axis, replaces it
 * when another is added, and forwards rescaling, visibility, styling, titles and markers to helper
 * calls that take it as an argument. The constructor attaches the axis through the virtual
 * AddChartingAxis, so a subclass override runs before the subclass constructor body.
 * SetDefaultScaling and GotoPosition set the chart's range from the model or from a target
 * position.
 */
using System;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using System.Windows.Forms;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
using Marker = TwinCAT.Scope2.Charting.ChartingBase.Marker;
using ScaleModes = TwinCAT.Scope2.Communications.ScaleModes;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Base presenter for all axis, that have only a single charting axis
    /// </summary>
    abstract class AxisPresenter_SingleChartingAxis : AxisPresenter
    {
        // field for the charting axis
        private Axis _ChartingAxis;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="axis">the corresponding axis model</param>
        /// <param name="chartingAxis">the corresponding charting axis</param>
        internal AxisPresenter_SingleChartingAxis(TwinCAT.Measurement.Scope.API.Model.Axis axis, Axis chartingAxis, bool TimeAxisVisible) : base(axis, TimeAxisVisible)
        {
            AddChartingAxis(chartingAxis);
        }

        /// <summary>
        /// The corresponding charting axis
        /// </summary>
        public Axis ChartingAxis
        {
            get
            {
                return _ChartingAxis;
            }
        }

        /// <summary>
        /// Detaches any axis held before, so at most one is attached; UpdateAxis runs only after
        /// the field points at the new axis.
        /// </summary>
        internal override void AddChartingAxis(Axis axis)
        {
            if (ChartingAxis != null)
            {
                RemoveChartingAxis(ChartingAxis);
            }
            base.AddChartingAxis(axis);
            _ChartingAxis = axis;
            UpdateAxis();
        }

        /// <summary>
        /// This and the other forwarding members dereference ChartingAxis without a check, so they
        /// need an attached axis and not one cleared by DisposeChartingAxis.
        /// </summary>
        internal override void Rescale()
        {
            ChartingAxis.ReScale();
        }

        /// <summary>
        /// Sets or removes the axis from the chart
        /// </summary>
        protected override void SetVisibility()
        {
            SetVisibility(ChartingAxis);
        }

        internal override ValueRange GetDisplayRange()
        {
            return ChartingAxis.DisplayRange;
        }

        internal override void AddChartingMarker(Marker marker)
        {
            AddChartingMarker(marker, ChartingAxis);
        }

        internal override void RemoveChartingMarker(Marker marker)
        {
            RemoveChartingMarker(marker, ChartingAxis);
        }

        /// <summary>
        /// Sets the scaling of the axis
        /// </summary>
        protected override void UpdateAxis()
        {
            UpdateAxisSettings(ChartingAxis);
        }

        protected override void Axis_ActualTitleChanged(object sender, EventArgs e)
        {
            UpdateAxisTitle(ChartingAxis);
        }

        protected override void UpdateSyle()
        {            
            UpdateAxisStyle(ChartingAxis);
        }

        /// <summary>
        /// MinMax copies ManualMin..ManualMax into the chart's manual range, and every other mode
        /// enables autoscale; ReScale then applies the choice.
        /// </summary>
        internal override void SetDefaultScaling()
        {
            Invoke(new MethodInvoker(() => {
                if (Axis.ScalingMode == ScaleModes.MinMax)
                {
                    ChartingAxis.Autoscale = false;
                    ChartingAxis.ManualRange = new ValueRange(Axis.ManualMin, Axis.ManualMax);
                }
                else
                {
                    ChartingAxis.Autoscale = true;
                }
                ChartingAxis.ReScale();
            }));            
        }

        internal override void DisposeChartingAxis()
        {
            RemoveChartingAxis(ChartingAxis);
            // Clearing the field stops a later AddChartingAxis from trying to remove this axis
            // again.
            _ChartingAxis = null;
        }

        protected override void UpdateSingleStyleValue(string propertyName)
        {
            UpdateSingleStyleValue(propertyName, ChartingAxis);
        }

        /// <summary>
        /// Scrolls without zooming: the window width is kept and the window moves just far enough
        /// for position to sit on an edge. With display range 10..20, position 25 gives 15..25 and
        /// position 5 gives 5..15; a position inside keeps the bounds but still writes them as the
        /// manual range.
        /// </summary>
        internal void GotoPosition(double position)
        {
            if (ChartingAxis != null)
            {
                // Versuch am Rand den Cursor sichtbar zu halten:
                double min = ChartingAxis.DisplayRange.Min.ExplicitDouble;
                double max = ChartingAxis.DisplayRange.Max.ExplicitDouble;
                double diff = max - min;
                if (position < min)
                {
                    min = position;
                    max = min + diff;
                }
                else if (position > max)
                {
                    max = position;
                    min = max - diff;
                }
                ChartingAxis.ManualRange = new ValueRange(min, max);
            } 
        }
    }
}
