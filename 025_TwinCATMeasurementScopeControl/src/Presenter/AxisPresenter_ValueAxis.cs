/*
 * Presents a value axis model on one charting axis and mirrors the model's ScalingMode onto the
 * chart. Each automatic mode becomes the same-named chart scale mode with autoscale on, while
 * MinMax turns autoscale off. The constructor subscribes to ScalingModeChanged on the model it
 * receives, and that handler also copies the manual limits when the mode becomes MinMax.
 * OnAxisChanged and OnBeforeAxisChanged install and remove a callback through which the model
 * reads the chart's current display range.
 */
using System;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
using ScaleModes = TwinCAT.Scope2.Communications.ScaleModes;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// A presenter for a ValueAxis
    /// </summary>
    class AxisPresenter_ValueAxis : AxisPresenter_SingleChartingAxis
    {
        #region Ctor

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="axis">The corresponding axis model</param>
        /// <param name="chartingAxis">the corresponding charting axis</param>
        internal AxisPresenter_ValueAxis(TwinCAT.Measurement.Scope.API.Model.Axis axis, Axis chartingAxis, bool TimeAxisVisible) : base(axis, chartingAxis, TimeAxisVisible)
        {
            // The base constructor has already run this class's AddChartingAxis and UpdateAxis
            // overrides, so the chart reflects the initial mode before live changes are followed.
            axis.ScalingModeChanged += Axis_ScalingModeChanged;
        }

        #endregion Ctor

        #region Methods

        protected override void OnAxisChanged()
        {
            base.OnAxisChanged();
            ValueAxis vAxis = Axis as ValueAxis;
            // Installed only when the model has no callback yet, so an existing registration is
            // not overwritten.
            if (vAxis != null && vAxis.GetDisplayRange == null)
            {
                vAxis.GetDisplayRange = GetDisplayRange;
            }
        }

        protected override void OnBeforeAxisChanged()
        {
            base.OnBeforeAxisChanged();
            ValueAxis vAxis = Axis as ValueAxis;
            // Removed only when the stored callback is this presenter's own method, compared by
            // target and method.
            if (vAxis != null && vAxis.GetDisplayRange == GetDisplayRange)
            {
                vAxis.GetDisplayRange = null;
            }
        }

        /// <summary>
        /// Outputs the displayed minimum and maximum; without a charting axis or with an empty
        /// range both are 0.
        /// </summary>
        private void GetDisplayRange(out double Min, out double Max)
        {
            if (ChartingAxis != null && !ChartingAxis.DisplayRange.Empty)
            {
                Min = ChartingAxis.DisplayRange.Min.ExplicitDouble;
                Max = ChartingAxis.DisplayRange.Max.ExplicitDouble;
            }
            else
            {
                Min = default(double);
                Max = default(double);
            }
        }
        /// <summary>
        /// Unlike UpdateAxis, the MinMax case here also writes ManualMin..ManualMax into the chart,
        /// so switching to manual mode shows the model's limits at once. Unlisted modes and a
        /// missing charting axis change nothing.
        /// </summary>
        private void Axis_ScalingModeChanged(object sender, EventArgs e)
        {
            if (ChartingAxis != null)
            {
                // update ScaleMode and Autoscale setting
                switch (Axis.ScalingMode)
                {
                    case ScaleModes.AutoGrowOnly:
                        ChartingAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.AutoGrowOnly;
                        ChartingAxis.Autoscale = true;
                        break;

                    case ScaleModes.AutoGrowNShrink:
                        ChartingAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.AutoGrowNShrink;
                        ChartingAxis.Autoscale = true;
                        break;

                    case ScaleModes.MinMaxGrowOnly:
                        ChartingAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMaxGrowOnly;
                        ChartingAxis.Autoscale = true;
                        break;

                    case ScaleModes.ZeroAutoGrowNShrink:
                        ChartingAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.ZeroAutoGrowNShrink;
                        ChartingAxis.Autoscale = true;
                        break;

                    case ScaleModes.MinMax:
                        // Scaling mode was set to manually. Therefore propagate min/max to chart
                        ChartingAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMax;
                        ChartingAxis.Autoscale = false;
                        ChartingAxis.ManualRange = new ValueRange(Axis.ManualMin, Axis.ManualMax);
                        break;

                    case ScaleModes.ZeroAutoGrowOnly:
                        ChartingAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.ZeroAutoGrowOnly;
                        ChartingAxis.Autoscale = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a charting axis to this axis presenter
        /// </summary>
        /// <param name="axis">the corresponding charting axis</param>
        internal override void AddChartingAxis(Axis axis)
        {
            if (axis == null)
            {
                return;
            }
            // The drag handlers are attached only after the base call has stored the axis and run
            // UpdateAxis.
            base.AddChartingAxis(axis);
            ((ChartElement)axis).DragDrop += Axis_DragDrop;
            ((ChartElement)axis).DragOver += Axis_DragOver;
        }


        /// <summary>
        /// Is called when the axis model changes it's properties
        /// </summary>
        protected override void UpdateAxis()
        {
            // Skipped entirely while no charting axis or model is set; unlike the event handler,
            // the MinMax case leaves the manual range untouched.
            if (ChartingAxis != null && Axis != null)
            {
                base.UpdateAxis();
                // An enum cast converts by underlying number, so each model mode must have the
                // same value as the chart mode of that name; for example, model MinMax has to land
                // on chart MinMax.
                ChartingAxis.ScaleMode = (TwinCAT.Scope2.Charting.ChartingBase.ScaleModes)Axis.ScalingMode;
                switch (Axis.ScalingMode)
                {
                    case ScaleModes.AutoGrowOnly:
                    case ScaleModes.AutoGrowNShrink:
                    case ScaleModes.MinMaxGrowOnly:
                    case ScaleModes.ZeroAutoGrowNShrink:
                    case ScaleModes.ZeroAutoGrowOnly:
                        ChartingAxis.Autoscale = true;
                        break;

                    case ScaleModes.MinMax:
                        ChartingAxis.Autoscale = false;
                        break;
                }
            }
        }

        #endregion Methods
    }
}
