using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using Axis = TwinCAT.Measurement.Scope.API.Model.Axis;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// The presenter handling the mediation between the a <see cref="Axis"/> and an <see cref="Scope2.Charting.ChartingBase.Axis"/>.
    /// </summary>
    internal class AxisPresenter_FusionAxis : AxisPresenter_ValueAxis
    {
        public AxisPresenter_FusionAxis(Axis axis, TwinCAT.Scope2.Charting.ChartingBase.Axis chartingAxis, bool TimeAxisVisible)
            : base(axis, chartingAxis, TimeAxisVisible) { }
        #region Consturctor - methods

        /// <inheritdoc/>
        internal override void AddChartingAxis(TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            if (axis != null)
            {
                // Fusion plot axes do not respect the zoom limit setting, so it is turned off here
                // before the base setup runs.
                axis.ZoomLimited = false; //Fusion Plot axes do not respect the setting so we have to disbale Zooming manually.
                base.AddChartingAxis(axis);
            }
        }

        #endregion

        /// <inheritdoc/>
        protected override void SetVisibility()
        {
            // the fusion only makes sense for an y-axis. so if the TimeAxisVisible of the the axis group containing this Axis is false, we do not show this axis.
            if (ChartingAxis != null && Axis != null)
            {
                // A fusion axis is shown only when both the style allows it and the owning group's
                // time axis is visible; with no style it is always hidden.
                ChartingAxis.Visible = (Style?.Visible ?? false) && this.TimeAxisVisible;
            }
        }

        /// <inheritdoc/>
        protected override void SetVisibility(TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            if (axis != null && Axis != null)
            {
                axis.Visible = (Style?.Visible ?? false) && this.TimeAxisVisible;
            }
        }
    }
}
