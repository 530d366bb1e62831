/*
 * Links a track marker model to a chart marker and to the axis that displays it, keeping name,
 * colour and position in step in both directions. Model name and colour changes are copied to the
 * chart marker. A model position change is announced through UpdateChartingPosition, and a chart
 * marker move is announced through UpdateModelPosition. The flags _setPosFromModel and
 * _setPosFromCharting are held for the duration of each position handler, so a move caused by one
 * side is not echoed back to it. Moves are also not passed to the model while AxisRangeChanging is
 * true. MarkerPosition is the model position divided by ValuesPerPixel. HeaderWidth is measured
 * from the marker name. ModelMarker, ViewMarker and Axis each detach from their old object before
 * attaching to the new one, and Dispose clears all three.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Windows.Media;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Scope2.Charting.ChartingBase;

    public class TrackMarkerVM : ColorViewModelBase
    {
        /// <summary>
        /// True only while ViewMarker_PositionChanged runs. Read by ModelMarker_PositionChanged to
        /// avoid reporting the move back to the chart.
        /// </summary>
        private bool _setPosFromCharting = false;
        /// <summary>
        /// True only while ModelMarker_PositionChanged runs. Read by ViewMarker_PositionChanged to
        /// avoid reporting the move back to the model.
        /// </summary>
        private bool _setPosFromModel = false;
        /// <summary>
        /// Set from within the assembly. While it is true, chart marker moves are not forwarded
        /// through UpdateModelPosition.
        /// </summary>
        private bool _axisRangeChanging = false;
        private TrackMarker _modelMarker;
        private Marker _viewMarker;
        private Axis _axis;
        private double _markerPosition;
        private double _headerWidth;
        private double _valuesPerPixel;
        private bool _contextMenuOpen = false;
        private RelayCommand _removeCommand;

        /// <summary>
        /// Raised when the model position changes, except while a chart marker move is being
        /// handled.
        /// </summary>
        public event EventHandler UpdateChartingPosition;
        /// <summary>
        /// Raised when the chart marker moves, except while a model move is being handled or the
        /// axis range is changing.
        /// </summary>
        public event EventHandler UpdateModelPosition;
        /// <summary>
        /// Subscribers fill the event arguments' Values. GetMarkerValues turns them into the chart
        /// marker's value text.
        /// </summary>
        public event EventHandler<GetMarkerValuesEventArgs> UpdateMarkerValues;

        /// <summary>
        /// Order matters. When ModelMarker is set, ViewMarker and Axis are still null, so styling
        /// and axis registration wait. They happen when ViewMarker is set, which styles the marker,
        /// and when Axis is set, which adds the marker to the axis.
        /// </summary>
        public TrackMarkerVM(TrackMarker model, Marker view, Axis axis)
        {
            this.ModelMarker = model;
            this.ViewMarker = view;
            this.Axis = axis;
            this.InitCommands();
        }

        #region Properties
        internal bool AxisRangeChanging
        {
            get { return _axisRangeChanging; }
            set
            {
                if (_axisRangeChanging != value)
                {
                    _axisRangeChanging = value;
                }
            }
        }
        public TrackMarker ModelMarker
        {
            get { return this._modelMarker; }
            private set
            {
                if (this._modelMarker != value)
                {
                    this.OnBeforeModelMarkerChanged();
                    this._modelMarker = value;
                    this.OnModelMarkerChanged();
                }
            }
        }

        private void OnBeforeModelMarkerChanged()
        {
            if (_modelMarker != null)
            {
                this._modelMarker.PositionChanged -= ModelMarker_PositionChanged;
                this._modelMarker.MarkerColorChanged -= ModelMarker_MarkerColorChanged;
                this._modelMarker.NameChanged -= ModelMarker_TextChanged;
            }

            this.RaisePropertyChanging("ModelMarker");

        }

        private void OnModelMarkerChanged()
        {
            if (this._modelMarker != null)
            {
                this._modelMarker.PositionChanged += ModelMarker_PositionChanged;
                this._modelMarker.MarkerColorChanged += ModelMarker_MarkerColorChanged;
                this._modelMarker.NameChanged += ModelMarker_TextChanged;
                // Header width and style are refreshed before the position. The style step does
                // nothing until ViewMarker is also set.
                this.UpdateHeaderWidth();
                this.UpdateMarkerStyle();
                this.SetMarkerPosition();
            }
            this.RaisePropertyChanged("ModelMarker");
        }

        public Marker ViewMarker
        {
            get { return this._viewMarker; }
            private set
            {
                if (this._viewMarker != value)
                {
                    this.OnBeforeViewMarkerChanged();
                    this._viewMarker = value;
                    this.OnViewMarkerChanged();
                }
            }
        }

        private void OnBeforeViewMarkerChanged()
        {
            if (this._viewMarker != null)
            {
                this._viewMarker.PositionChanged -= ViewMarker_PositionChanged;
                this._viewMarker.AddItemsToContextMenu -= ViewMarker_AddItemsToContextMenu;
                this._viewMarker.NameChanged -= _viewMarker_NameChanged;
                // Clearing the callbacks stops the old chart marker from calling back into this
                // view model for position and value text.
                this._viewMarker.GetPosition = null;
                this._viewMarker.MarkerValues = null;

                // Axis is still the current axis here, so the old chart marker is taken off the
                // axis it was added to.
                this.Axis?.RemoveAxesMarker(this._viewMarker);
            }

            this.RaisePropertyChanging("ViewMarker");

        }

        private void OnViewMarkerChanged()
        {
            if (this._viewMarker != null)
            {
                this._viewMarker.PositionChanged += ViewMarker_PositionChanged;
                this._viewMarker.AddItemsToContextMenu += ViewMarker_AddItemsToContextMenu;
                // The chart marker pulls its position text and value text through these callbacks
                // instead of having them pushed.
                this._viewMarker.GetPosition = new Marker.GetPositionValue(this.GetPositionString);
                this._viewMarker.MarkerValues = new Marker.GetMarkerValues(this.GetMarkerValues);
                this._viewMarker.NameChanged += _viewMarker_NameChanged;
                // Allows renaming on the chart. Such renames reach the model through
                // _viewMarker_NameChanged.
                this._viewMarker.CanRename = true;
                this.UpdateMarkerStyle();

                // Axis is null during construction, so in that case the marker is added later by
                // OnAxisChanged.
                this.Axis?.AddAxesMarker(this._viewMarker);
            }

            this.RaisePropertyChanged("ViewMarker");

        }

        public Axis Axis
        {
            get { return _axis; }
            set
            {
                if (_axis != value)
                {
                    OnBeforeAxisChanged();
                    _axis = value;
                    OnAxisChanged();
                }
            }
        }

        private void OnBeforeAxisChanged()
        {
            if (this.ViewMarker != null)
            {
                // _axis still holds the old axis here, so the chart marker leaves the old axis
                // before the new one is stored.
                _axis?.RemoveAxesMarker(this.ViewMarker);
            }

            this.RaisePropertyChanging("Axis");
        }

        private void OnAxisChanged()
        {
            if (this.ViewMarker != null)
            {
                // The chart marker is registered on the new axis. A null axis leaves it
                // unregistered.
                _axis?.AddAxesMarker(this.ViewMarker);
            }

            this.RaisePropertyChanged("Axis");
        }

        public double MarkerPosition
        {
            get { return this._markerPosition; }
            set
            {
                if (this._markerPosition != value)
                {
                    this._markerPosition = value;
                    this.OnMarkerPositionChanged();
                }
            }
        }

        protected internal virtual void OnMarkerPositionChanged()
        {
            this.RaisePropertyChanged("MarkerPosition");
        }

        public double HeaderWidth
        {
            get { return _headerWidth; }
            set
            {
                if (this._headerWidth != value)
                {
                    this._headerWidth = value;
                    this.OnHeaderWidthChanged();
                }
            }
        }

        private void OnHeaderWidthChanged()
        {
            this.RaisePropertyChanged("HeaderWidth");
        }

        public double ValuesPerPixel
        {
            get { return this._valuesPerPixel; }
            set
            {
                if (this._valuesPerPixel != value)
                {
                    this._valuesPerPixel = value;
                    this.OnValuesPerPixelChanged();
                }
            }
        }

        protected internal virtual void OnValuesPerPixelChanged()
        {
            this.RaisePropertyChanged("ValuesPerPixel");
            // MarkerPosition depends on ValuesPerPixel, so it is recomputed on every change.
            this.SetMarkerPosition();
        }

        public bool ContextMenuOpen
        {
            get { return this._contextMenuOpen; }
            set
            {
                if (this._contextMenuOpen != value)
                {
                    this._contextMenuOpen = value;
                    this.OnContextMenuOpenChanged();
                }
            }
        }

        private void OnContextMenuOpenChanged()
        {
            this.RaisePropertyChanged("ContextMenuOpen");
        }

        public RelayCommand RemoveCommand
        {
            get { return this._removeCommand; }
            set
            {
                if (this._removeCommand != value)
                {
                    this._removeCommand = value;
                    this.OnRemoveCommandChanged();
                }
            }
        }

        private void OnRemoveCommandChanged()
        {
            this.RaisePropertyChanged("RemoveCommand");
        }
        #endregion // Properties

        #region Help methods
        protected virtual void UpdateMarkerStyle()
        {
            // Needs both markers, because the style copies the model's name and colour onto the
            // chart marker. It is called from both setters, so whichever marker arrives second
            // applies the style.
            if (this.ViewMarker != null && this.ModelMarker != null)
            {
                this.ViewMarker.Locked = false;
                this.ViewMarker.Enabled = true;
                this.ViewMarker.Cursor.Enabled = true;
                this.ViewMarker.Orientation = CursorDirection.Vertical;
                this.ViewMarker.HeaderType = HeaderType.Titel;
                this.ViewMarker.Name = this.ModelMarker.Name;
                this.ViewMarker.LineWidth = 2;
                this.ViewMarker.Color = new System.Drawing.SolidBrush(this.ModelMarker.MarkerColor);
            }
        }

        protected virtual void UpdateHeaderWidth()
        {
            if (this.ModelMarker != null)
            {
                // Measures the model name at size 12 with the base class's TextBrush and 1.0
                // pixels per device-independent unit, so HeaderWidth follows the name's length.
                FormattedText formattedText = new System.Windows.Media.FormattedText(this.ModelMarker.Name, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface(new FontFamily("Microsoft Sans Serif"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Normal, System.Windows.FontStretches.Normal), 12.0, this.TextBrush, 1.0);

                // The width is rounded up, then 6 is added. Example: a measured width of 41.3
                // gives 42 + 6 = 48.
                this.HeaderWidth = Math.Ceiling(formattedText.WidthIncludingTrailingWhitespace) + 6;
            }
        }

        private void SetMarkerPosition()
        {
            if (this.ModelMarker != null)
            {
                // Example: model Position 1000 with ValuesPerPixel 4 gives MarkerPosition 250.
                this.MarkerPosition = this.ModelMarker.Position / this.ValuesPerPixel;
            }
        }

        private void InitCommands()
        {
            // The command ignores its parameter and performs the same removal as the chart context
            // menu's Remove entry.
            this.RemoveCommand = new RelayCommand(x =>
            {
                if (this.ModelMarker != null)
                {
                    this.ModelMarker.Remove();
                }
            });
        }
        #endregion // Help methods

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                base.Dispose(disposing);

                // Clearing ViewMarker first takes the chart marker off the current axis and
                // unhooks its callbacks. Clearing ModelMarker then detaches the model handlers.
                // With ViewMarker already null, clearing Axis has no marker to remove.
                if (disposing)
                {
                    this.ViewMarker = null;
                    this.ModelMarker = null;
                    this.Axis = null;
                    this.RemoveCommand = null;
                }
            }
        }
        #endregion // IDisposable Members

        #region Event handlers
        private void ModelMarker_MarkerColorChanged(object sender, EventArgs e)
        {
            if (this.ModelMarker != null && this.ViewMarker != null)
            {
                // Only the colour is copied. Dimensions and other style settings set by
                // UpdateMarkerStyle stay as they are.
                this.ViewMarker.Color = new System.Drawing.SolidBrush(this.ModelMarker.MarkerColor);
            }
        }

        private void ModelMarker_TextChanged(object sender, EventArgs e)
        {

            if (this.ModelMarker != null)
            {
                this.UpdateHeaderWidth();

                // The name is copied only when the chart marker has a TextLabel. HeaderWidth is
                // remeasured either way.
                if (this.ViewMarker != null && this.ViewMarker.TextLabel != null)
                {

                    this.ViewMarker.Name = this.ModelMarker.Name;

                }
            }
        }
        private void ModelMarker_PositionChanged(object sender, EventArgs e)
        {
            // If the chart marker raises PositionChanged while this handler runs,
            // ViewMarker_PositionChanged sees this flag and does not forward the move back to the
            // model.
            this._setPosFromModel = true;
            // Skipped when this model move was itself triggered while a chart marker move was
            // being handled.
            if (!(_setPosFromCharting))
            {
                UpdateChartingPosition?.Invoke(this, e);
            }
            // MarkerPosition is recomputed even when the chart update was skipped.
            this.SetMarkerPosition();
            this._setPosFromModel = false;

        }

        private void ViewMarker_PositionChanged(object sender, EventArgs e)
        {
            this._setPosFromCharting = true;
            // The move is forwarded only when it did not come from the model handler and the axis
            // range is not changing. The chart marker can therefore move during rescaling without
            // altering the model.
            if (!(_setPosFromModel) && !(AxisRangeChanging))
            {
                UpdateModelPosition?.Invoke(this, e);
            }
            this._setPosFromCharting = false;
        }

        private void ViewMarker_AddItemsToContextMenu(object sender, ContextMenuEventArgs e)
        {
            // Added every time the chart marker builds its context menu. Choosing the entry calls
            // ViewContextMenu_Remove.
            var removeItem = new TwinCAT.Scope2.Charting.ChartingBase.ContextMenuItem();
            removeItem.ReferencedMethod = ViewContextMenu_Remove;
            removeItem.Name = "Remove";
            e.MenuContextItems.Add(removeItem);
        }

        private void _viewMarker_NameChanged(object sender, EventArgs e)
        {
            // The new name is read from the sender, which must be a CursorElement. Any other
            // sender is ignored.
            CursorElement changingChartElement = sender as CursorElement;

            if (changingChartElement != null && this.ModelMarker != null)
            {
                // If the model raises NameChanged for this, ModelMarker_TextChanged remeasures
                // HeaderWidth and writes the name back to the chart marker.
                this.ModelMarker.Name = changingChartElement.Name;
            }

        }

        private void ViewContextMenu_Remove(object sender, EventArgs e)
        {
            if (this.ModelMarker != null)
            {
                this.ModelMarker.Remove();
            }
        }

        private string GetPositionString()
        {
            // Returns null when no model marker is attached.
            return this.ModelMarker?.PositionString;
        }

        private string GetMarkerValues()
        {
            GetMarkerValuesEventArgs e = new GetMarkerValuesEventArgs();

            UpdateMarkerValues?.Invoke(this, e);

            // With no subscriber, or with null or empty Values, the result stays "".
            string values = "";

            if (e.Values != null && e.Values.Count > 0)
            {
                foreach (SingleValueSample value in e.Values)
                {
                    // Each sample adds a line break before its entry. Example: samples A = 1 and B
                    // = 2 give "\r\nA: 1\r\nB: 2", and a null Value leaves just "A: ".
                    values = values + "\r\n" + value.InputName + ": " + value.Value?.ToString();
                }
            }

            return values;
        }
        #endregion // Event handlers
    }
}
