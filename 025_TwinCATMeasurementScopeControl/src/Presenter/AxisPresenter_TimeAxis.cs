using System;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.Scope.API.Model;
using System.Globalization;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Tools;
using System.Windows.Forms;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// A presenter for a TimeAxis
    /// </summary>
    class AxisPresenter_TimeAxis : AxisPresenter_SingleChartingAxis
    {
        #region Ctor

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="axis">The corresponding axis model</param>
        /// <param name="chartingAxis">the corresponding charting axis</param>
        internal AxisPresenter_TimeAxis(TwinCAT.Measurement.Scope.API.Model.Axis axis, Axis chartingAxis, bool TimeAxisVisible) : base(axis, chartingAxis, TimeAxisVisible)
        {
        }

        #endregion Ctor

        #region Methods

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
            base.AddChartingAxis(axis);
            // Time axes are never autoscaled. Their range is set from outside.
            axis.ScaleMode = ScaleModes.MinMax;
            axis.Autoscale = false;
        }

        /// <summary>
        /// This supplies the visible time span in ticks, which is needed to choose the label
        /// format. When it is null, the overload that relies on it does nothing.
        /// </summary>
        internal delegate long DelGetDisplayWidth();

        internal DelGetDisplayWidth GetDisplayWidth;

        /// <summary>
        /// Updates the label format depending on the visible time span
        /// </summary>
        protected override void UpdateLabelFormatType(Axis chartingAxis)
        {
            if (chartingAxis != null && GetDisplayWidth != null)
            {                
                UpdateLabelFormatType(chartingAxis, GetDisplayWidth());
            }
        }

        /// <summary>
        /// Updates the label format depending on the specified visible time span
        /// </summary>
        /// <param name="displayWidth">the visible time span in ticjs</param>
        internal void UpdateLabelFormatType(long displayWidth)
        {
            UpdateLabelFormatType(ChartingAxis, displayWidth);
        }

        /// <summary>
        /// Updates the label format depending on the specified visible time span
        /// </summary>
        /// <param name="chartingAxis">the corresponding charting axis</param>
        /// <param name="displayWidth">the visible time span in ticjs</param>
        internal void UpdateLabelFormatType(Axis chartingAxis, long displayWidth)
        {

            // Absolute clock labels are used only when ShowAbsoluteTimes is not Off and the scope
            // state is Playing or later. Otherwise the labels show relative values from 0 up to
            // the display width.
            if (chartingAxis != null)
            {
                TimeAxis tAxis = Axis as TimeAxis;
                if (tAxis != null)
                {
                    if (tAxis.ShowAbsoluteTimes != TimesAbsoluteTypes.None)
                    {
                        if (tAxis.ScopeState >= ScopeViewState.Running) // after configuration use absolute axis
                        {
                            chartingAxis.LabelFormatType = LabelFormatType.DateTime;
                            _UpdateDateTimeLabelFormat(chartingAxis, displayWidth);
                            chartingAxis.FixLabels = false;
                            chartingAxis.ReScale();
                            // Returning here keeps the relative-label settings below from
                            // overwriting the DateTime format.
                            return;
                        }
                    }
                    chartingAxis.LabelFormatType = LabelFormatType.NumericShort;
                    chartingAxis.FixLabels = true;
                    // Labels are fixed to the range 0..displayWidth, whatever the axis's actual
                    // values are.
                    chartingAxis.LabelRange = new ValueRange(0, displayWidth);
                    chartingAxis.ReScale();
                }
            }
        }

        /// <summary>
        /// Updates the label format for absolute times
        /// </summary>
        private void _UpdateDateTimeLabelFormat()
        {
            if (ChartingAxis != null && GetDisplayWidth != null)
            {
                _UpdateDateTimeLabelFormat(ChartingAxis, GetDisplayWidth());
            }
        }

        /// <summary>
        /// Updates the label format for absolute times
        /// </summary>
        /// <param name="chartingAxis">the corresponding charting axis</param>
        private void _UpdateDateTimeLabelFormat(Axis chartingAxis, long displayWidth)
        {
            chartingAxis.DateTimeFormatString = _GetDateTimeLabelformat(displayWidth);
        }

        /// <summary>
        /// Determines proper label format for abosute times for specified sampling length
        /// </summary>
        /// <param name="displayWidth">the sampling length in ticks</param>
        /// <returns>The proper DateTime format string</returns>
        private string _GetDateTimeLabelformat(long displayWidth)
        {
            TimeAxis tAxis = Axis as TimeAxis;
            if (tAxis != null)
            {
                // A User format string is returned exactly as it is.
                if (tAxis.ShowAbsoluteTimes == TimesAbsoluteTypes.Custom)
                {
                    return tAxis.AbsoluteTimesFormat;
                }
                if (tAxis.ShowAbsoluteTimes == TimesAbsoluteTypes.Default)
                {
                    int gridDivisions = 10;
                    if (tAxis.Style != null)
                    {
                        gridDivisions = tAxis.Style.GridDivisions;
                    }
                    // If one grid division covers less than a second, a pattern with milliseconds
                    // is chosen. For example, 5 s spread over 10 divisions gives 0.5 s per
                    // division, so milliseconds are shown. The check on gridDivisions > 0 guards
                    // against division by zero.
                    if (gridDivisions > 0 && displayWidth / gridDivisions < TimeSpan.TicksPerSecond)
                    {
                        return TimeNDateConversions.MsLongTimePattern;
                    }
                }
            }
            // This is the fallback for Off, for Dynamic with coarse divisions, and for an axis
            // that is not a time axis.
            return CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
        }

        /// <summary>
        /// Sets or removes the axis from the chart
        /// </summary>
        protected override void SetVisibility()
        {
            if (ChartingAxis != null && Axis != null)
            {
                // The axis is visible only when both its style and the presenter-wide time-axis
                // flag allow it. A missing style means hidden.
                ChartingAxis.Visible = (Style?.Visible ?? false) && TimeAxisVisible;
            }
        }

        /// <summary>
        /// Sets or removes the axis from the chart
        /// </summary>
        protected override void SetVisibility(Axis axis)
        {
            if (axis != null && Axis != null)
            {
                axis.Visible = (Style?.Visible ?? false) && TimeAxisVisible;
            }
        }

        /// <summary>
        /// ManualMin and ManualMax from the style are skipped, because the time range is set
        /// elsewhere and must not be overwritten by style values.
        /// </summary>
        protected override void UpdateSingleStyleValue(string propertyName)
        {
            // don't update ManualMin/ManualMax -  is managed by DocumentPresenter/the corresponding time stamp
            if (propertyName == nameof(API.Model.Axis.ManualMin) 
             || propertyName == nameof(API.Model.Axis.ManualMax)
            )
            {
                return;
            }
            base.UpdateSingleStyleValue(propertyName);
        }

        /// <summary>
        /// No range is applied here, because the time axis keeps the range that was set from
        /// outside.
        /// </summary>
        internal override void SetDefaultScaling()
        {
            ChartingAxis.ReScale();
        }

        protected override void OnAxisChanged()
        {
            base.OnAxisChanged();
            TimeAxis tAxis = Axis as TimeAxis;
            if (tAxis != null)
            {
                // These subscriptions are removed again in OnBeforeAxisChanged, so a replaced
                // model stops updating the labels.
                tAxis.ShowAbsoluteTimesChanged += TAxis_ShowAbsoluteTimesChanged;
                tAxis.AbsoluteTimesFormatChanged += TAxis_AbsoluteTimesFormatChanged;
                tAxis.ProjectStateChanged += TAxis_ProjectStateChanged;
            }
        }
       

        protected override void OnBeforeAxisChanged()
        {
            base.OnBeforeAxisChanged();
            TimeAxis tAxis = Axis as TimeAxis;
            if (tAxis != null)
            {
                tAxis.ShowAbsoluteTimesChanged -= TAxis_ShowAbsoluteTimesChanged;
                tAxis.AbsoluteTimesFormatChanged -= TAxis_AbsoluteTimesFormatChanged;
                tAxis.ProjectStateChanged -= TAxis_ProjectStateChanged;
            }
        }

        private void TAxis_ShowAbsoluteTimesChanged(object sender, EventArgs e)
        {
            UpdateLabelFormatType(ChartingAxis);
        }

        /// <summary>
        /// A change of project state can move the axis across the Playing threshold, which switches
        /// between relative and absolute labels.
        /// </summary>
        private void TAxis_ProjectStateChanged(object sender, EventArgs e)
        {
            UpdateLabelFormatType(ChartingAxis);
        }

        private void TAxis_AbsoluteTimesFormatChanged(object sender, EventArgs e)
        {
            // A format change only replaces the DateTime format string; the label type stays as it
            // is.
            _UpdateDateTimeLabelFormat();
        }

        #endregion Methods
    }
}
