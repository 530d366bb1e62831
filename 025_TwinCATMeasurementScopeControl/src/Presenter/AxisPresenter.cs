using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using Axis = TwinCAT.Measurement.Scope.API.Model.Axis;
using Marker = TwinCAT.Scope2.Charting.ChartingBase.Marker;
using ScaleModes = TwinCAT.Scope2.Communications.ScaleModes;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// Mediates between a project Axis with its AxisStyle and a charting axis: model and style
    /// changes are pushed into the chart, and chart zoom and autoscale changes are written back to
    /// the model.
    /// </summary>
    internal abstract class AxisPresenter : BasePresenter
    {
        /// <summary>
        /// is set while the display range is modified by the presenter and it should not go back into the data model, otherwise applying the zooming values will be limited to the
        /// available steps provided by the combobox.
        /// </summary>
        private bool activeDisplayRangeChange = false;

        /// <summary>
        /// Event to signal that the display range has been changed by the chart
        /// </summary>
        internal event EventHandler<ValueRange> DisplayRangeChanged;

        #region Events

        internal event EventHandler<HandledDragDropEventArgs> DragOver;
        internal event EventHandler<HandledDragDropEventArgs> DragDrop;

        #endregion

        #region Fields

        private AxisStyle _Style;
        private Axis _Axis;
        private bool _TimeAxisVisible;

        #endregion

        #region Abstract methods

        /// <summary>
        /// Sets/Applies the correct range which should be displayed on the axis.
        /// </summary>
        internal abstract void Rescale();

        /// <summary>
        /// Sets the visibility of the axis.
        /// </summary>
        protected abstract void SetVisibility();

        /// <summary>
        /// Gets the display range of the axis.
        /// </summary>
        /// <returns>A range of values.</returns>
        internal abstract ValueRange GetDisplayRange();

        /// <summary>
        /// Adds a <see cref="Marker"/> to the axis.
        /// </summary>
        /// <param name="marker">The marker to add.</param>
        internal abstract void AddChartingMarker(Marker marker);

        /// <summary>
        /// Removes a <see cref="Marker"/> from the axis.
        /// </summary>
        /// <param name="marker">The marker to remove.</param>
        internal abstract void RemoveChartingMarker(Marker marker);

        /// <summary>
        /// Updates the axis.
        /// </summary>
        protected abstract void UpdateAxis();

        /// <summary>
        /// Event that is signaled when the ActualTitle property is changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        protected abstract void Axis_ActualTitleChanged(object sender, EventArgs e);

        /// <summary>
        /// Updates the axis and applies all settings defined in <see cref="AxisStyle"/>.
        /// </summary>
        protected abstract void UpdateSyle();

        /// <summary>
        /// Sets the default scaling for the axis.
        /// </summary>
        internal abstract void SetDefaultScaling();

        /// <summary>
        /// Disposes the <see cref="Axis"/>.
        /// </summary>
        internal abstract void DisposeChartingAxis();

        /// <summary>
        /// Updates a single property of <see cref="AxisStyle"/> with the corresponding value on the axis.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected abstract void UpdateSingleStyleValue(string propertyName);

        #endregion

        #region Constructor

        /// <summary>
        /// TimeAxisVisible is set before Axis because assigning Axis runs SetVisibility, which
        /// reads TimeAxisVisible.
        /// </summary>
        internal AxisPresenter(Axis axis, bool TimeAxisVisible)
        {
            this.TimeAxisVisible = TimeAxisVisible;

            this.Axis = axis;
        }

        #endregion

        #region Consturctor - Properties

        /// <inheritdoc/>
        protected override MeasurementMemberBase Model => this.Axis;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="AxisStyle"/>
        /// </summary>
        protected AxisStyle Style
        {
            get
            {
                return _Style;
            }
            set
            {
                // Setting the same instance again neither re-registers the handler nor rebuilds
                // the style.
                if (_Style != value)
                {
                    // The old style is unhooked only when there is one; assigning null after a
                    // style unhooks it without calling UpdateSyle.
                    if (_Style != null)
                    {
                        this.OnBeforeStyleChanged();
                    }
                    _Style = value;
                    this.OnStyleChanged();
                }
            }
        }

        /// <summary>
        /// Executed before <see cref="Style"/> is changed
        /// </summary>
        private void OnBeforeStyleChanged()
        {
            // unregister from events of old value
            this.Style.PropertyChanged -= this.AxisStyle_PropertyChanged;
        }

        /// <summary>
        /// Executed after <see cref="Style"/> is changed
        /// </summary>
        private void OnStyleChanged()
        {
            if (this.Style != null)
            {
                // register to events of new value
                this.Style.PropertyChanged += AxisStyle_PropertyChanged;

                this.UpdateSyle();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Axis"/>
        /// </summary>
        public Axis Axis
        {
            get
            {
                return _Axis;
            }
            set
            {
                // Assigning the same axis again is a no-op; assigning null unhooks the old axis
                // and skips OnAxisChanged's work.
                if (_Axis != value)
                {
                    if (_Axis != null)
                    {
                        // Executed BEFORE new value is set.
                        OnBeforeAxisChanged();
                    }
                    _Axis = value;
                    // Executed AFTER new value is set.
                    OnAxisChanged();
                }
            }
        }

        /// <summary>
        /// Executed before <see cref="Axis"/> is changed
        /// </summary>
        protected virtual void OnBeforeAxisChanged()
        {
            // unregister from events of old value
            this.Axis.PropertyChanged -= this.Axis_PropertyChanged;
            this.Axis.MemberContentChanged -= Axis_MemberContentChanged;
            this.Axis.DefaultRescale -= Axis_DefaultRescale;
            this.Axis.ActualTitleChanged -= Axis_ActualTitleChanged;

            // Clearing the style here also detaches its PropertyChanged handler, so an old style
            // cannot keep updating this presenter.
            this.Style = null;
        }

        /// <summary>
        /// Executed after <see cref="Axis"/> is changed
        /// </summary>
        protected virtual void OnAxisChanged()
        {
            if (this.Axis != null)
            {
                // register to events of new value
                this.Axis.PropertyChanged += this.Axis_PropertyChanged;
                this.Axis.MemberContentChanged += Axis_MemberContentChanged;
                this.Axis.DefaultRescale += Axis_DefaultRescale;
                this.Axis.ActualTitleChanged += Axis_ActualTitleChanged;

                // Only the first AxisStyle among the sub members is used; with none, Style stays
                // null and style-dependent updates are skipped.
                this.Style = (from x in this.Axis.SubMember.OfType<AxisStyle>() select x).FirstOrDefault();

                // Update the axis
                this.UpdateAxis();
                // Visibility is applied after UpdateAxis so that the charting axis it acts on is
                // already up to date.
                this.SetVisibility();
            }
        }

        /// <summary>
        ///Gets or sets a value indicating wether an x-Axis is a time axis or not.
        /// </summary>
        public bool TimeAxisVisible
        {
            get
            {
                return _TimeAxisVisible;
            }
            set
            {
                // SetVisibility runs only on a real change of the flag.
                if(this._TimeAxisVisible != value)
                {
                    this._TimeAxisVisible = value;
                    this.SetVisibility();
                }
            }
        }
        #endregion

        #region Event handling

        /// <summary>
        /// Event is signaled when somewhere the axis is set to default scaling.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void Axis_DefaultRescale(object sender, EventArgs e)
        {
            this.SetDefaultScaling();
        }

        /// <summary>
        /// Raises a drag over event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        protected void RaiseDragOver(object sender, HandledDragDropEventArgs e)
        {
            this.DragOver?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises a drag drop event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        protected void RaiseDragDrop(object sender, HandledDragDropEventArgs e)
        {
            this.DragDrop?.Invoke(sender, e);
        }

        /// <summary>
        /// Event that is signaled when the title of an axis is updated. This triggers the concatenation of the title.
        /// </summary>
        /// <param name="axis">The title of an axis.</param>
        protected void UpdateAxisTitle(TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            if (axis != null)
            {
                // Title parts are joined with spaces, e.g. name "Speed" and unit "rpm" give "Speed
                // [rpm]".
                axis.TitleLabel.Text = string.Join(" ", this.GetTitleParts());
            }
        }

        /// <summary>
        /// Updates the settings for an axis.
        /// </summary>
        /// <param name="axis">The axis to update.</param>
        protected void UpdateAxisSettings(TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            if (axis != null && Axis != null)
            {
                this.UpdateAxisTitle(axis);
                // The manual range is pushed only in Manual scaling mode, so other modes keep the
                // chart's own range.
                if (this.Axis.ScalingMode == ScaleModes.MinMax)
                {
                    axis.ManualRange = new ValueRange(this.Axis.ManualMin, this.Axis.ManualMax);
                }

                axis.AspectRatioScaleFactor = Axis.AspectRatioScaleFactor;
                axis.Invert = Axis.Inverted;
                axis.Logarithmic = Axis.Logarithmic;
            }
        }

        /// <summary>
        /// Gets the formatted parts of the title string.
        /// </summary>
        /// <returns>The parts of the title string to describe an axis.</returns>
        protected virtual IEnumerable<string> GetTitleParts()
        {
            if (this.Style != null)
            {
                if (this.Style.ShowName != UseTitleFrom.False)
                {
                    yield return this.Axis.ActualTitle ?? string.Empty;
                }
                // The unit is skipped when it is empty, so no "[]" appears in the title.
                if (this.Style.ShowUnit != UseUnitFrom.None && !(string.IsNullOrEmpty(this.Axis.ActualUnit)))
                {
                    yield return "[" + this.Axis.ActualUnit + "]";
                }
            }
        }

        /// <summary>
        /// Checks if the title label should be show based one the setting of the style.
        /// </summary>
        /// <returns>True if the title label should be shown on the axis, otherwise false.</returns>
        protected virtual bool ShouldShowTitleLabel()
        {
            // This must match GetTitleParts, so the label is hidden exactly when the title would
            // be empty; it requires Style to be non-null.
            return this.Style.ShowName != UseTitleFrom.False || (this.Style.ShowUnit != UseUnitFrom.None && !(string.IsNullOrEmpty(this.Axis.ActualUnit)));
        }

        /// <summary>
        /// Updates the style of an axis.
        /// </summary>
        /// <param name="ChartingAxis">The axis to update.</param>
        protected void UpdateAxisStyle(TwinCAT.Scope2.Charting.ChartingBase.Axis ChartingAxis)
        {
            if (ChartingAxis != null && this.Style != null)
            {
                //Title
                this.UpdateAxisTitle(ChartingAxis);
                ChartingAxis.Grid.Color = this.Style.GridColor;
                ChartingAxis.SubGrid.Color = this.Style.GridColor;
                ChartingAxis.Grid.LineWidth = this.Style.GridLineWidth;
                ChartingAxis.Color = this.Style.SelectedColor;
                ChartingAxis.LineWidth = this.Style.LineWidth;
                ChartingAxis.TitleLabel.Enabled = this.ShouldShowTitleLabel();
                // Grid settings
                ChartingAxis.Grid.Visible = this.Style.Grid;
                // Precision
                ChartingAxis.MinDecimalPlaces = this.Style.Precision;
                // Subgrid
                ChartingAxis.SubGrid.Visible = this.Style.SubGrid;
                ChartingAxis.BaseTicks = this.Style.GridDivisions;
                ChartingAxis.SubGrid.SubDivisions = this.Style.SubGridDivisions;
                UpdateLabelFormatType(ChartingAxis);
            }
        }

        /// <summary>
        /// Sets the visibility of an axis.
        /// </summary>
        /// <param name="axis">The axis element.</param>
        protected virtual void SetVisibility(TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            if (axis != null && this.Style != null)
            {
                // Visible
                axis.Visible = this.Style?.Visible ?? false;
            }
        }


        /// <summary>
        /// All axes display the marker through the chart's AxesMarker collection, so adding it to
        /// one axis is enough.
        /// </summary>
        protected void AddChartingMarker(Marker marker, TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            // draw the marker on the first axis. They are assigned to the "AxesMarker" collection of the chart in MarkerPresenter_SingleAxis
            // so all axes will display correctly
            axis.AddAxesMarker(marker);
        }

        protected void RemoveChartingMarker(Marker marker, TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            axis.RemoveAxesMarker(marker);
        }

        /// <summary>
        /// Updates a single style property of an axis.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="ChartingAxis">The axis.</param>
        protected void UpdateSingleStyleValue(string propertyName, TwinCAT.Scope2.Charting.ChartingBase.Axis ChartingAxis)
        {
            if (ChartingAxis != null)
            {
                switch (propertyName)
                {
                    case "ManualMax":
                    case "ManualMin":
                        // Manual min/max edits are ignored outside Manual mode so they do not
                        // override autoscale or other scaling.
                        if (this.Axis.ScalingMode != ScaleModes.MinMax)
                        {
                            return;
                        }
                        ChartingAxis.ManualRange = new ValueRange(this.Axis.ManualMin, this.Axis.ManualMax);
                        break;

                    case "Logarithmic":
                        ChartingAxis.Logarithmic = this.Axis.Logarithmic;
                        break;
                    case "Inverted":
                        ChartingAxis.Invert = this.Axis.Inverted;
                        break;

                    case "AspectRatioScaleFactor":
                        ChartingAxis.AspectRatioScaleFactor = this.Axis.AspectRatioScaleFactor;
                        break;

                    case "Grid":
                        // The style cases dereference Style without a null check, so they assume a
                        // style is present whenever its properties change.
                        ChartingAxis.Grid.Visible = this.Style.Grid;
                        break;
                    case "GridColor":
                        ChartingAxis.Grid.Color = this.Style.GridColor;
                        ChartingAxis.SubGrid.Color = this.Style.GridColor;
                        break;
                    case "GridLineWidth":
                        ChartingAxis.Grid.LineWidth = this.Style.GridLineWidth;
                        break;

                    case "SelectedColor":
                        ChartingAxis.Color = this.Style.SelectedColor;
                        ChartingAxis.TitleLabel.Color = this.Style.SelectedColor;
                        break;

                    case "LineWidth":
                        ChartingAxis.LineWidth = this.Style.LineWidth;
                        break;
                    case "Visible":
                        this.SetVisibility();
                        break;
                    case "Precision":
                        ChartingAxis.MinDecimalPlaces = this.Style.Precision;
                        break;
                    case "ShowName":
                    case "ShowUnit":
                    case "ChannelRelatedGuid":
                    case "ActualUnit":
                        ChartingAxis.TitleLabel.Enabled = this.ShouldShowTitleLabel();
                        this.UpdateAxisTitle(ChartingAxis);
                        break;
                    case "SubGrid":
                        ChartingAxis.SubGrid.Visible = this.Style.SubGrid;
                        break;
                    case "GridDivisions":
                        ChartingAxis.BaseTicks = this.Style.GridDivisions;
                        break;
                    case "SubGridDivisions":
                        ChartingAxis.SubGrid.SubDivisions = this.Style.SubGridDivisions;
                        break;
                    case "UseScientificNotation":
                        this.UpdateLabelFormatType(ChartingAxis);
                        break;
                    case "DisplayMin":
                        // Only the minimum changes; the current chart maximum is kept. The range
                        // is set only when it differs, so echoes from the chart's own zoom do not
                        // loop back.
                        ValueRange offsetRange = new ValueRange(((MinMaxRangeAxis)this.Axis).DisplayMin, ChartingAxis.DisplayRange.Max.ExplicitDouble);
                        if (ChartingAxis.DisplayRange != offsetRange) { ChartingAxis.ManualRange = offsetRange; }
                        break;
                    case "DisplayMax":
                        // Mirror of DisplayMin: the current chart minimum is kept and only the
                        // maximum is taken from the model.
                        ValueRange spanRange = new ValueRange(ChartingAxis.DisplayRange.Min.ExplicitDouble, ((MinMaxRangeAxis)this.Axis).DisplayMax);
                        if (ChartingAxis.DisplayRange != spanRange) { ChartingAxis.ManualRange = spanRange; }
                        break;
                    case "DisplayAutoscale":
                        // The Display cases cast to MinMaxRangeAxis and throw on any other axis
                        // type raising these names.
                        ChartingAxis.Autoscale = ((MinMaxRangeAxis)this.Axis).DisplayAutoscale;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a chart to an axis.
        /// </summary>
        /// <param name="axis">The axis to add a chart to.</param>
        internal virtual void AddChartingAxis(TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            axis.TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            axis.TitleLabel.Font = new Font(axis.TitleLabel.Font.FontFamily, axis.TitleLabel.Font.Size);
            axis.DisplayRangeChanged += ChartingAxis_DisplayRangeChanged;
            axis.AutoscaleChanged += Axis_AutoscaleChanged;
            axis.MouseClick += ChartElement_Clicked;
            // Zoom start and end events bracket activeDisplayRangeChange; without a canvas the
            // flag is never set, and every range change is written to the model.
            if (axis?.ParentChart?.Canvas != null)
            {
                axis.ParentChart.Canvas.ScaleWheelStarts += Canvas_ZoomStarted;
                axis.ParentChart.Canvas.ScaleWheelEnds += Canvas_ZoomEnds;
                axis.ParentChart.Canvas.ZoomStarted += Canvas_ZoomStarted;
                axis.ParentChart.Canvas.ZoomEnds += Canvas_ZoomEnds;
            }
            // Visibility, settings and style are applied last, after the handlers are attached, so
            // the new axis matches the model immediately.
            this.SetVisibility(axis);
            this.UpdateAxisSettings(axis);
            this.UpdateAxisStyle(axis);
        }

        /// <summary>
        /// Removes an axis from a chart.
        /// </summary>
        /// <param name="axis">The axis to remove</param>
        internal virtual void RemoveChartingAxis(TwinCAT.Scope2.Charting.ChartingBase.Axis axis)
        {
            axis.DisplayRangeChanged -= ChartingAxis_DisplayRangeChanged;
            axis.AutoscaleChanged -= Axis_AutoscaleChanged;
            axis.MouseClick -= ChartElement_Clicked;
            axis.DragDrop -= Axis_DragDrop;
            axis.DragOver -= Axis_DragOver;
            if (axis?.ParentChart?.Canvas != null)
            {
                axis.ParentChart.Canvas.ScaleWheelStarts -= Canvas_ZoomStarted;
                axis.ParentChart.Canvas.ScaleWheelEnds -= Canvas_ZoomEnds;
                axis.ParentChart.Canvas.ZoomStarted -= Canvas_ZoomStarted;
                axis.ParentChart.Canvas.ZoomEnds -= Canvas_ZoomEnds;
            }
            // The axis must be removed from the parent's collection matching its direction before
            // being disposed, or the chart would keep drawing a disposed axis.
            switch (axis.Direction)
            {
                case Orientation.Horizontal:
                    axis.ParentChart.XAxes.Remove(axis);
                    break;
                case Orientation.Vertical:
                    axis.ParentChart.YAxes.Remove(axis);
                    break;
            }
            axis.Dispose();
        }

        /// <summary>
        /// Selects the notation style for axis labels.
        /// </summary>
        /// <param name="chartingAxis">The axis to update</param>
        protected virtual void UpdateLabelFormatType(TwinCAT.Scope2.Charting.ChartingBase.Axis chartingAxis)
        {
            if (chartingAxis != null)
            {
                // With no style, scientific notation is the default.
                if (this.Style == null || this.Style.UseScientificNotation)
                {
                    chartingAxis.LabelFormatType = TwinCAT.Scope2.Charting.ChartingBase.LabelFormatType.NumericLarge;
                }
                else
                {
                    chartingAxis.LabelFormatType = TwinCAT.Scope2.Charting.ChartingBase.LabelFormatType.NumericNonScientific;
                }
            }
        }

        /// <summary>
        /// Sets the autoscale of the range axis.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void Axis_AutoscaleChanged(object sender, EventArgs e)
        {
            // Autoscale is written back only for min/max range axes; other model axes do not store
            // it.
            if (this.Axis is MinMaxRangeAxis rangeAxis && sender is TwinCAT.Scope2.Charting.ChartingBase.Axis chartingAxis)
            {
                rangeAxis.DisplayAutoscale = chartingAxis.Autoscale;
            }
        }

        /// <summary>
        /// Updates display range changed event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        protected virtual void ChartingAxis_DisplayRangeChanged(object sender, EventArgs e)
        {
            TwinCAT.Scope2.Charting.ChartingBase.Axis ca = sender as TwinCAT.Scope2.Charting.ChartingBase.Axis;

            if (ca == null)
                return;
            // A zero-width range occurs when the view is already zoomed in as far as possible and
            // the user tries to zoom further; such a range is neither stored nor forwarded.
            if (ca.DisplayRange.Difference.ExplicitDouble == 0.0)
            {
                // This situation happens when the user tries to zoom in but with no effect because we have already completely zoomed in. We have to display
                // all the preceding 5 seconds on 4000 pixel (or whatever). If we now display 4000pixel * 4000ns = 4µs and then zoom in again, the chart 
                // control itself will try to display zero seconds, which of course it cannot. So we check for this situation and then simply don't do anything.
                return;
            }

            this.UpdateDisplayRange(ca);
            // Listeners are notified even during an interactive zoom, when the model write above
            // is suppressed.
            this.DisplayRangeChanged?.Invoke(this, ca.DisplayRange);
        }

        /// <summary>
        /// Updates the display range of an axis. 
        /// </summary>
        /// <param name="ChartingAxis">The axis to update.</param>
        private void UpdateDisplayRange(TwinCAT.Scope2.Charting.ChartingBase.Axis ChartingAxis)
        {
            // During an active wheel or drag zoom the intermediate ranges are not written to the
            // model; writing them would snap the zoom to the combobox steps.
            if (!activeDisplayRangeChange)
            {
                if (this.Axis is MinMaxRangeAxis rangeAxis)
                {
                    MeasurementMultiCommand multicommand = null;
                    try
                    {
                        multicommand = rangeAxis.StartPositionMultiCommand(); // this ensures that the ProjectState is changed only ONCE for these two changes. Otherwise we would get a temporarily undefined state as one
                                                                              // axis display min/max would be changed but not the other

                        rangeAxis.DisplayMin = ChartingAxis.DisplayRange.Min.ExplicitDouble;
                        // Both values are set inside a single multi command, so the project state
                        // never holds a new minimum with an old maximum.
                        rangeAxis.DisplayMax = ChartingAxis.DisplayRange.Max.ExplicitDouble;
                    }
                    finally
                    {
                        // EndPositionMultiCommand runs even if a setter throws, so a started multi
                        // command is never left open.
                        if (multicommand != null)
                        {
                            rangeAxis.EndPositionMultiCommand(multicommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event that is signaled when the content of the <see cref="Axis"/> is changed. It ensures that the correct <see cref="AxisStyle"/> is used.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void Axis_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Content changes can arrive on another thread, so style swaps are marshalled to the
            // UI thread.
            this.Invoke(new MethodInvoker(() =>
            {
                if (e.Added != null)
                {
                    foreach (AxisStyle axisStyle in e.Added.OfType<AxisStyle>())
                    {
                        // If several styles are added, the last one wins; removing any style
                        // clears Style, even one that was not the active style.
                        this.Style = axisStyle;
                    }
                }
                if (e.Removed != null)
                {
                    foreach (AxisStyle axisStyle in e.Removed.OfType<AxisStyle>())
                    {
                        this.Style = null;
                    }
                }
            }));
        }

        /// <summary>
        /// Event that is signaled when the property of the style is changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void AxisStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateSingleStyleValue(e.PropertyName);
        }

        /// <summary>
        /// Event that is signaled when a property of the <see cref="Axis"/> is changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These properties carry no display settings, so they are filtered out before the
            // style switch.
            if (e.PropertyName == nameof(Axis.UnsavedChanges) || e.PropertyName == nameof(Axis.ProjectState) ||
                e.PropertyName == nameof(Axis.ManualMin) || e.PropertyName == nameof(Axis.ManualMax))
            {
                // This will be fully handled in the MinMaxRangeAxis Model Item itself
                return;
            }
            this.UpdateSingleStyleValue(e.PropertyName);
        }

        /// <summary>
        /// Event that is signaled when a drag drop event has happen. The events are passed to a higher level.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        protected void Axis_DragDrop(object sender, HandledDragDropEventArgs e)
        {
            this.RaiseDragDrop(sender, e);
        }

        /// <summary>
        /// Event that is signaled when a drag over event has happen. The events are passed to a higher level.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        protected void Axis_DragOver(object sender, HandledDragDropEventArgs e)
        {
            this.RaiseDragOver(sender, e);
        }

        /// <summary>
        /// Event that is signaled when the zoom ends.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void Canvas_ZoomEnds(object sender, EventArgs e)
        {
            this.activeDisplayRangeChange = false;
        }

        /// <summary>
        /// Event that is signaled when the zoom starts
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void Canvas_ZoomStarted(object sender, EventArgs e)
        {
            this.activeDisplayRangeChange = true;
        }

        #endregion

        #region destructor

        /// <summary>
        /// Dispose the presenter.
        /// </summary>
        /// <param name="disposing">True to dispose local objects, otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.Axis = null;
                    this.DisposeChartingAxis();
                }
            }
            // disposed is set after the guarded block, so a second call does nothing, but this
            // override never calls base.Dispose.
            this.disposed = true;
        }

        ~AxisPresenter()
        {
            // Finalizer path: only the disposed flag is set, and the model axis and charting axis
            // are left untouched.
            this.Dispose(false);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
