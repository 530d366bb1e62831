/*
 * Keeps a set of chart axes in step with one model value axis. It maps the model's scaling mode
 * onto each chart axis's scale mode and manual range, and it keeps one shared connected range
 * built from the chart axes' own connected ranges. RefreshAxisRange either widens that range or
 * recalculates it, depending on the mode. Every real change to ConnectedRange recomputes
 * ConnectedRangeScaled through ScaleAutomat, using the first chart axis's tick and decimal
 * settings, and that scaled range is what the chart axes receive. Events from the chart axes and
 * the model axis drive these updates, and GetDisplayRange is exposed to the model axis as a
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;
using ScaleModes = TwinCAT.Scope2.Communications.ScaleModes;
using ChartScaleModes = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes;
using ValueAxis = TwinCAT.Measurement.Scope.API.Model.ValueAxis;
using MinMaxRangeAxis = TwinCAT.Measurement.Scope.API.Model.MinMaxRangeAxis;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
	internal class AxisPresenter_ValueAxis_SingleBar : AxisPresenter
	{
		/// <summary>
		/// Unscaled union of the chart axes' connected ranges, written only through ConnectedRange
		/// so the scaled copy stays current.
		/// </summary>
		private ValueRange _ConnectedRange;

		private List<Axis> _ChartingAxes = new List<Axis>();

		private int VisibleBaseTicks
		{
			get
			{
				// Falls back to 10 when no chart axis is attached, as happens when the constructor
				// first sets ConnectedRange.
				return ChartingAxes.FirstOrDefault()?.VisibleBaseTicks ?? 10;
			}
		}

		private int MinDecimalPlaces
		{
			get
			{
				return ChartingAxes.FirstOrDefault()?.MinDecimalPlaces ?? 5;
			}
		}

		private ValueRange ConnectedRange
		{
			get
			{
				return _ConnectedRange;
			}
			set
			{
				// An empty range is stored as 0..0, so ConnectedRange never holds an empty range.
				if (value.Empty)
				{
					value = new ValueRange(0L, 0L);
				}
				if (_ConnectedRange != value)
				{
					_ConnectedRange = value;
					// Rescaling runs only when the range actually differs from the stored one,
					// using ValueRange's inequality operator.
					ConnectedRangeScaled = ScaleAutomat.Scale(_ConnectedRange, VisibleBaseTicks, MinDecimalPlaces, 1f);
				}
			}
		}

		private ValueRange ConnectedRangeScaled { get; set; }

		public ReadOnlyCollection<Axis> ChartingAxes => new ReadOnlyCollection<Axis>(_ChartingAxes);

		internal AxisPresenter_ValueAxis_SingleBar(TwinCAT.Measurement.Scope.API.Model.Axis axis, List<Axis> chartingAxes, bool TimeAxisVisible)
			: base(axis, TimeAxisVisible)
		{
			// This runs before any chart axis is added, so the first scaled range uses the
			// fallback of 10 ticks and 5 decimal places.
			ConnectedRange = new ValueRange(0L, 0L);
			foreach (Axis item in chartingAxes)
			{
				AddChartingAxis(item);
			}
			base.Axis = axis;
			base.TimeAxisVisible = TimeAxisVisible;
			axis.ScalingModeChanged += Axis_ScalingModeChanged;
		}

		/// <summary>
		/// Maps the model's five modes onto three chart modes. Both grow-and-shrink modes become
		/// AutoGrowNShrink, MinMaxAbs and AutoGrowOnly become AutoGrowOnly, and MinMax takes the
		/// model's fixed ManualMin and ManualMax. In the range-driven modes each axis is first
		/// seeded with ConnectedRangeScaled and then refreshed from its own connected range. Any
		/// other mode leaves the chart axis unchanged.
		/// </summary>
		private void _updateScaleModeInAxes()
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				switch (base.Axis.ScalingMode)
				{
				case ScaleModes.MinMaxGrowOnly:
				case ScaleModes.AutoGrowNShrink:
					chartingAxis.ScaleMode = ChartScaleModes.AutoGrowNShrink;
					chartingAxis.ManualRange = ConnectedRangeScaled;
					RefreshAxisRange(chartingAxis);
					break;
				case ScaleModes.MinMaxAbs:
				case ScaleModes.AutoGrowOnly:
					chartingAxis.ScaleMode = ChartScaleModes.AutoGrowOnly;
					chartingAxis.ManualRange = ConnectedRangeScaled;
					RefreshAxisRange(chartingAxis);
					break;
				case ScaleModes.MinMax:
					chartingAxis.ScaleMode = ChartScaleModes.MinMax;
					chartingAxis.ManualRange = new ValueRange(base.Axis.ManualMin, base.Axis.ManualMax);
					break;
				}
			}
		}

		protected override void OnAxisChanged()
		{
			base.OnAxisChanged();
			ValueAxis valueAxis = base.Axis as ValueAxis;
			// Installs the delegate only if none is set, so a display-range provider that is
			// already present is not replaced.
			if (valueAxis != null && valueAxis.GetDisplayRange == null)
			{
				valueAxis.GetDisplayRange = GetDisplayRange;
			}
		}

		protected override void OnBeforeAxisChanged()
		{
			base.OnBeforeAxisChanged();
			ValueAxis valueAxis = base.Axis as ValueAxis;
			// Delegate equality compares target and method, so this matches only the delegate this
			// instance installed, and delegates set by others are kept.
			if (valueAxis != null && valueAxis.GetDisplayRange == new MinMaxRangeAxis.GetRange(GetDisplayRange))
			{
				valueAxis.GetDisplayRange = null;
			}
		}

		/// <summary>
		/// Out-parameter form of GetDisplayRange for the model axis. It yields 0 and 0 when no
		/// chart axis is attached.
		/// </summary>
		private void GetDisplayRange(out double Min, out double Max)
		{
			ValueRange displayRange = GetDisplayRange();
			if (displayRange != null)
			{
				Min = displayRange.Min.ExplicitDouble;
				Max = displayRange.Max.ExplicitDouble;
			}
			else
			{
				Min = 0.0;
				Max = 0.0;
			}
		}

		internal override void AddChartingAxis(Axis axis)
		{
			base.AddChartingAxis(axis);
			axis.ConnectedRangeChanged += Axis_ConnectedRangeChanged;
			axis.MinDecimalPlacesChanged += Axis_ScaleParamsChanged;
			axis.VisibleBaseTicksChanged += Axis_ScaleParamsChanged;
			axis.DragDrop += Axis_DragDrop;
			axis.DragOver += Axis_DragOver;
			_ChartingAxes.Add(axis);
			// Re-applies the current scaling mode to every attached axis, not only the new one,
			// which also folds the new axis's connected range into the shared range.
			_updateScaleModeInAxes();
		}

		internal override void RemoveChartingAxis(Axis axis)
		{
			base.RemoveChartingAxis(axis);
			axis.ConnectedRangeChanged -= Axis_ConnectedRangeChanged;
			axis.MinDecimalPlacesChanged -= Axis_ScaleParamsChanged;
			axis.VisibleBaseTicksChanged -= Axis_ScaleParamsChanged;
			_ChartingAxes.Remove(axis);
		}

		internal override void Rescale()
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				chartingAxis.ReScale();
			}
		}

		protected override void SetVisibility()
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				// Visibility is applied only to axes whose parent chart has ContainerPosition[1]
				// equal to 0.
				if (chartingAxis.ParentChart.ContainerPosition[1] == 0)
				{
					SetVisibility(chartingAxis);
				}
			}
		}

		internal override ValueRange GetDisplayRange()
		{
			if (ChartingAxes.Count > 0)
			{
				// The first chart axis's display range stands for all of them.
				return ChartingAxes.First()?.DisplayRange;
			}
			return null;
		}

		internal override void AddChartingMarker(Marker marker)
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				AddChartingMarker(marker, chartingAxis);
			}
		}

		internal override void RemoveChartingMarker(Marker marker)
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				RemoveChartingMarker(marker, chartingAxis);
			}
		}

		protected override void UpdateAxis()
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				if (chartingAxis != null && base.Axis != null)
				{
					UpdateAxisSettings(chartingAxis);
				}
			}
		}

		protected override void Axis_ActualTitleChanged(object sender, EventArgs e)
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				if (chartingAxis != null && base.Axis != null)
				{
					UpdateAxisSettings(chartingAxis);
				}
			}
		}

		protected override void UpdateSyle()
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				UpdateAxisStyle(chartingAxis);
			}
		}

		internal override void SetDefaultScaling()
		{
			// Runs on the control's thread through Invoke. It turns off autoscale and rescales
			// each axis, then rebuilds the connected range, then assigns the manual ranges.
			Invoke(new MethodInvoker(delegate
			{
				foreach (Axis chartingAxis in ChartingAxes)
				{
					chartingAxis.Autoscale = false;
					chartingAxis.ReScale();
				}
				if (base.Axis != null)
				{
					// Resetting to 0..0 first discards earlier growth, so the refresh rebuilds the
					// range from current data only. If no axis has data, the range stays 0..0.
					ConnectedRange = new ValueRange(0L, 0L);
					_RefreshConnectedRange();
				}
				foreach (Axis chartingAxis2 in ChartingAxes)
				{
					if (base.Axis.ScalingMode == ScaleModes.MinMax)
					{
						chartingAxis2.ManualRange = new ValueRange(base.Axis.ManualMin, base.Axis.ManualMax);
					}
					else
					{
						chartingAxis2.ManualRange = ConnectedRangeScaled;
					}
				}
			}));
		}

		internal override void DisposeChartingAxis()
		{
			// Iterates over a copy because RemoveChartingAxis removes from _ChartingAxes. Disposed
			// axes are not unsubscribed, but Clear still drops them.
			Axis[] array = _ChartingAxes.ToArray();
			foreach (Axis axis in array)
			{
				if (!axis.Disposed)
				{
					RemoveChartingAxis(axis);
				}
			}
			_ChartingAxes.Clear();
		}

		protected override void UpdateSingleStyleValue(string propertyName)
		{
			foreach (Axis chartingAxis in ChartingAxes)
			{
				UpdateSingleStyleValue(propertyName, chartingAxis);
			}
		}

		protected override void ChartingAxis_DisplayRangeChanged(object sender, EventArgs e)
		{
			base.ChartingAxis_DisplayRangeChanged(sender, e);
			Axis axis = sender as Axis;
			if (axis != null)
			{
				foreach (Axis chartingAxis in ChartingAxes)
				{
					// The display range of whichever axis changed becomes the manual range of
					// every chart axis, including the sender, so all bars show the same range.
					chartingAxis.ManualRange = axis.DisplayRange;
				}
			}
		}

		private void Axis_ScalingModeChanged(object sender, EventArgs e)
		{
			_updateScaleModeInAxes();
		}

		private void Axis_ConnectedRangeChanged(object sender, EventArgs e)
		{
			// In MinMax the manual range is fixed by the model, so connected-range changes are
			// ignored.
			if (base.Axis.ScalingMode != ScaleModes.MinMax)
			{
				RefreshAxisRange(sender as Axis);
			}
		}

		private void Axis_ScaleParamsChanged(object sender, EventArgs e)
		{
			Axis axis = sender as Axis;
			if (axis != null && _RefreshConnectedRange())
			{
				axis.ManualRange = ConnectedRangeScaled;
			}
		}

		/// <summary>
		/// Grow-and-shrink modes widen the shared range by this axis's range. MinMaxAbs and
		/// AutoGrowOnly recompute it from all axes. The resulting scaled range is then applied to
		/// this axis.
		/// </summary>
		private void RefreshAxisRange(Axis currentAxis)
		{
			switch (base.Axis.ScalingMode)
			{
			case ScaleModes.MinMaxGrowOnly:
			case ScaleModes.AutoGrowNShrink:
				// For example, a shared range of 0..10 and an axis range of -5..8 give -5..10, so
				// this path only widens.
				ExtendConnectedRange(currentAxis.ConnectedRange);
				break;
			case ScaleModes.MinMax:
				break;
			case ScaleModes.MinMaxAbs:
			case ScaleModes.AutoGrowOnly:
				if (TryCalculateConnectedRange(out var range))
				{
					ConnectedRange = range;
				}
				break;
			}
			currentAxis.ManualRange = ConnectedRangeScaled;
		}

		private void ExtendConnectedRange(ValueRange range)
		{
			// An empty range, such as one from an axis without data, leaves the shared range
			// unchanged.
			if (!range.Empty)
			{
				ConnectedRange = ValueRange.GetExtreme(ConnectedRange, range);
			}
		}

		private bool _RefreshConnectedRange()
		{
			// With no chart axes there is nothing to combine, and ConnectedRange keeps its value.
			if (ChartingAxes.Count == 0)
			{
				return false;
			}
			if (TryCalculateConnectedRange(out var range))
			{
				ConnectedRange = range;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Combines all axes' connected ranges and then merges the result with 0..0, so the range
		/// always includes zero: a combined 3..7 becomes 0..7. It returns false when the combined
		/// range is empty, and callers then keep the previous ConnectedRange.
		/// </summary>
		private bool TryCalculateConnectedRange(out ValueRange range)
		{
			ValueRange extreme = ValueRange.GetExtreme(ChartingAxes.Select((Axis x) => x.ConnectedRange));
			ValueRangeItem min = new ValueRangeItem(0L);
			ValueRangeItem max = new ValueRangeItem(0L);
			ValueRange item = new ValueRange(min, max);
			range = ValueRange.GetExtreme(item, extreme);
			return !extreme.Empty;
		}
	}
}
