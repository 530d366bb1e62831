/*
 * Presents an index axis model on one charting axis whose chart scale mode is held at MinMax, so
 * automatic scaling is switched only through the Autoscale flag. Autoscaling stays off until
 * CanAutoscale becomes true. From then on, the model's ScalingMode picks between autoscale and the
 * ManualMin/ManualMax range, both in UpdateAxis and on ScalingModeChanged. OnAxisChanged and
 * OnBeforeAxisChanged attach and detach that event and the display-range callback handed to the
 * model, and SetDefaultScaling is the shared step that applies the range or autoscale and
 * rescales.
 */
using System;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using System.Windows.Forms;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
using ScaleModes = TwinCAT.Scope2.Communications.ScaleModes;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// A presenter for an IndexAxis
    /// </summary>
    class AxisPresenter_IndexAxis : AxisPresenter_SingleChartingAxis
    {
        #region Ctor

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="axis">The corresponding axis model</param>
        /// <param name="chartingAxis">the corresponding charting axis</param>
        internal AxisPresenter_IndexAxis(TwinCAT.Measurement.Scope.API.Model.Axis axis, Axis chartingAxis, bool TimeAxisVisible) : base(axis, chartingAxis, TimeAxisVisible)
        {
            // The base constructor has already run this class's AddChartingAxis and UpdateAxis
            // overrides, so this turns autoscale off once more and a new presenter starts on the
            // manual range.
            chartingAxis.Autoscale = false;
        }

        #endregion Ctor

        #region Fields

        /// <summary>
        /// Defaults to false, so during construction UpdateAxis skips the mode switch and
        /// SetDefaultScaling applies the manual range.
        /// </summary>
        private bool _canAutoscale;

        #endregion Fields

        #region Properties

        /// <summary>
        /// If TRUE, this axis should be scaled automatically
        /// </summary>
        internal bool CanAutoscale
        {
            get
            {
                return _canAutoscale;
            }

            set
            {
                // Only a real change acts: enabling reapplies the model's scaling mode through
                // UpdateAxis, and disabling just turns chart autoscale off.
                if(_canAutoscale != value)
                {
                    _canAutoscale = value;
                    if (_canAutoscale)
                    {
                        UpdateAxis();
                    }
                    else
                    {
                        ChartingAxis.Autoscale = false;
                    }
                }
            }
        }

        internal override void SetDefaultScaling()
        {
            Invoke(new MethodInvoker(() => {
                if (Axis != null && ChartingAxis != null)
                {
                    // The manual range wins whenever the model asks for MinMax or autoscaling is
                    // not allowed; for example, with CanAutoscale false and mode AutoGrowOnly the
                    // chart still gets ManualMin..ManualMax.
                    if (Axis.ScalingMode == ScaleModes.MinMax || !CanAutoscale)
                    {
                        ChartingAxis.Autoscale = false;
                        ChartingAxis.ManualRange = new ValueRange(Axis.ManualMin, Axis.ManualMax);
                    }
                    else
                    {
                        ChartingAxis.Autoscale = true;
                    }
                    ChartingAxis.ReScale();
                }
            }));            
        }  

        /// <summary>
        /// Ignored while CanAutoscale is false. Each auto mode only switches Autoscale on, because
        /// the chart's scale mode stays MinMax, while MinMax copies the model's manual limits;
        /// values outside the listed cases change nothing.
        /// </summary>
        private void Axis_ScalingModeChanged(object sender, EventArgs e)
        {
            if (CanAutoscale)
            {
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
                        // Scaling mode was set to manually. Therefore propagate min/max to chart
                        ChartingAxis.Autoscale = false;
                        ChartingAxis.ManualRange = new ValueRange(Axis.ManualMin, Axis.ManualMax);
                        break;
                }
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds a charting axis to this axis presenter
        /// </summary>
        /// <param name="axis">the corresponding charting axis</param>
        internal override  void AddChartingAxis(Axis axis)
        {
            if (axis == null)
            {
                return;
            }
            // The base call stores the axis and runs UpdateAxis before the drag handlers are
            // attached and the chart scale mode is pinned to MinMax.
            base.AddChartingAxis(axis);
            axis.DragDrop += Axis_DragDrop;
            axis.DragOver += Axis_DragOver;
            axis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMax;
        }

        /// <summary>
        /// Is called when the axis model changes it's properties
        /// </summary>
        protected override void UpdateAxis()
        {
            // Settings are pushed only when autoscaling is allowed; SetDefaultScaling below runs
            // either way and does its own null checks.
            if (ChartingAxis != null && Axis != null && CanAutoscale)
            {
                base.UpdateAxis();
                // Set after base.UpdateAxis so the chart's scale mode stays MinMax whatever mode
                // the model holds.
                ChartingAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMax;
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
            SetDefaultScaling();
        }

        protected override void OnAxisChanged()
        {
            base.OnAxisChanged();
            if (Axis != null)
            {
                Axis.ScalingModeChanged += Axis_ScalingModeChanged;
            }
            IndexAxis iAxis = Axis as IndexAxis;
            // Installed only when the model has no callback yet, so an existing registration is
            // not replaced.
            if (iAxis != null && iAxis.GetDisplayRange == null)
            {
                iAxis.GetDisplayRange = GetDisplayRange;
            }
            SetDefaultScaling();
        }
               
        protected override void OnBeforeAxisChanged()
        {
            base.OnBeforeAxisChanged();
            if (Axis != null)
            {
                Axis.ScalingModeChanged -= Axis_ScalingModeChanged;
            }
            IndexAxis iAxis = Axis as IndexAxis;
            // Cleared only if the stored callback is this presenter's own method, compared by
            // target and method, leaving any other registration in place.
            if (iAxis != null && iAxis.GetDisplayRange == GetDisplayRange)
            {
                iAxis.GetDisplayRange = null;
            }
        }

        /// <summary>
        /// Reports the chart's current display range to the model; with no charting axis or an
        /// empty range both outputs are 0.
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
        #endregion Methods
    }
}
