/*
 * Keeps a Marker model object and its AttachableMarker chart element in step on a single axis.
 * Model changes arrive through PositionChanged-style events and Marker_PropertyChanged and are
 * pushed to the chart marker. Drags and renames on the chart come back through RelatedValueChanged
 * and NameChanged and are written into the Marker. A marker's position is either a plain Position
 * value or a TimePosition on a time axis. The owner supplies the IsTimeBasedPosition and
 * GetDisplayedRange delegates, which decide this and the range used to turn a percentage Position
 * into a time. Every chart subscription is bound to the current ChartingMarker and removed when it
 * is replaced or disposed.
 */
using System;
using System.Drawing;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Tools;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    class MarkerPresenter_SingleAxis : MarkerPresenter
    {
        /// <summary>
        /// Starts true, so the Marker's bandwidth is drawn until an owner turns it off.
        /// </summary>
        private bool _ShowBandwidth = true;
        bool _InsideOverview;
        private AttachableMarker _ChartingMarker;

        public MarkerPresenter_SingleAxis(Marker marker)
            : base(marker)
        {
            // Only time markers use the large (tick) value and stay shown at all times; the rest
            // use plain doubles.
            bool usesLargeValue = marker is TimeMarker;

            // Assigning through the property, not the field, runs OnChartingMarkerChanged, which
            // wires all chart events. No previous marker exists yet, so no detaching happens.
            ChartingMarker = new AttachableMarker(usesLargeValue);
            ChartingMarker.CanRename = true;
            ChartingMarker.ShowAlways = usesLargeValue;

        }

        public bool InsideOverview
        {
            get { return _InsideOverview; }
            set
            {
                // Being inside the overview forces the marker to count as attached and blocks drag
                // write-back. Both position and bandwidth are recomputed when this changes.
                if (_InsideOverview != value)
                {
                    _InsideOverview = value;
                    UpdateMarkerPosition();
                    SetBandwidth();
                }
            }
        }

        public HeaderType HeaderType
        {
            // Without a chart marker the header reads as None and writes are ignored.
            get { return ChartingMarker != null ? ChartingMarker.HeaderType : HeaderType.None; }
            set
            {
                // The value is applied only if it differs and no HeaderTypeValidating handler sets
                // Cancel.
                if (ChartingMarker != null && ChartingMarker.HeaderType != value && OnHeaderTypeValidating(value))
                {
                    ChartingMarker.HeaderType = value;
                }
            }
        }

        /// <summary>
        /// Raises HeaderTypeValidating and returns false when any handler cancels. With no handlers
        /// it returns true.
        /// </summary>
        protected internal virtual bool OnHeaderTypeValidating(HeaderType value)
        {
            var e = new ValidatingEventArgs(value);
            if (this.HeaderTypeValidating != null) 
                this.HeaderTypeValidating(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> HeaderTypeValidating;

        public AttachableMarker ChartingMarker
        {
            get
            {
                return _ChartingMarker;
            }
            // Replacing the chart marker detaches the old one before the new one is attached.
            // Setting null therefore just unsubscribes, and Dispose relies on this.
            set
            {
                if (_ChartingMarker != value)
                {
                    if (_ChartingMarker != null)
                    {
                        OnBeforeChartingMarkerChanged();
                    }
                    _ChartingMarker = value;
                    OnChartingMarkerChanged();
                }
            }
        }

        /// <summary>
        /// Clears the Tag and removes every handler that OnChartingMarkerChanged added. It is
        /// called only while the old chart marker is still stored.
        /// </summary>
        private void OnBeforeChartingMarkerChanged()
        {
            if (ChartingMarker != null)
            {
                ChartingMarker.Tag = null;
            }

            ChartingMarker.MouseClick -= new EventHandler<HandledMouseEventArgs>(ChartElement_Clicked);
            ChartingMarker.RelatedValueChanged -= new EventHandler(ChartingMarker_RelatedValueChanged);
            ChartingMarker.AddItemsToContextMenu -= new EventHandler<ContextMenuEventArgs>(ChartingMarker_AddItemsToContextMenu);
            ChartingMarker.NameChanged -= new EventHandler(ChartingMarker_NameChanged);


            if (ChartingMarker.Cursor != null)
            {
                ChartingMarker.Cursor.GetDragData -= new EventHandler<DragDataEventArgs>(Cursor_GetDragData);
            }
        }

        /// <summary>
        /// Wires a new chart marker in both directions. Events flow back to this presenter, and the
        /// MarkerValues and GetPosition callbacks let the chart pull text on demand.
        /// </summary>
        private void OnChartingMarkerChanged()
        {
            if (ChartingMarker != null)
            {
                ChartingMarker.RelatedValueChanged += new EventHandler(ChartingMarker_RelatedValueChanged);
                ChartingMarker.MouseClick += new EventHandler<HandledMouseEventArgs>(ChartElement_Clicked);
                ChartingMarker.AddItemsToContextMenu += new EventHandler<ContextMenuEventArgs>(ChartingMarker_AddItemsToContextMenu);
                ChartingMarker.MarkerValues = MarkerValueString;
                ChartingMarker.GetPosition = GetMarkerPositionInfo;
                ChartingMarker.NameChanged += new EventHandler(ChartingMarker_NameChanged);
                if (this.Marker.Icon != null)
                    ChartingMarker.Image.Image = this.Marker.Icon.ToBitmap();

                if (ChartingMarker.Cursor != null)
                {
                    ChartingMarker.Cursor.GetDragData += new EventHandler<DragDataEventArgs>(Cursor_GetDragData);
                }

                if (this.Marker == null)
                {
                    ChartingMarker.Tag = null;
                }
                else
                {
                    // The Marker's Guid is kept as the chart element's Tag, so chart code can tell
                    // which model marker it belongs to.
                    ChartingMarker.Tag = this.Marker.Guid;
                }

                // The full property push goes through the base class's Invoke. Position and
                // bandwidth are then set directly.
                Invoke(new MethodInvoker(UpdateChartingMarker));
                UpdateMarkerPosition();
                SetBandwidth();
            }
        }

        public bool ShowBandwidth
        {
            get
            {
                return _ShowBandwidth;
            }
            set
            {
                if (_ShowBandwidth != value)
                {
                    _ShowBandwidth = value;
                    ShowBandwidthChanged();
                }
            }
        }

        private void ShowBandwidthChanged()
        {
            SetBandwidth();
        }

        /// <summary>
        /// The orientation actually drawn. With InvertOrientation set, a Horizontal Marker is drawn
        /// Vertical and a Vertical one Horizontal; any other value passes through unchanged. With
        /// no Marker it is Horizontal.
        /// </summary>
        internal CursorAlignment IndeedOrientation
        {
            get
            {
                if (this.Marker != null)
                {
                    if (this.InvertOrientation)
                    {
                        switch (this.Marker.Orientation)
                        {
                            case CursorAlignment.Horizontal:
                                return CursorAlignment.Vertical;
                            case CursorAlignment.Vertical:
                                return CursorAlignment.Horizontal;
                        }
                    }
                    return this.Marker.Orientation;
                }
                return CursorAlignment.Horizontal;
            }
        }

        private bool _InvertOrientation;
        public bool InvertOrientation
        {
            get { return _InvertOrientation; }
            set
            {
                if (_InvertOrientation != value)
                {
                    _InvertOrientation = value;
                    this.OnInvertOrientationChanged();
                }
            }
        }
        public event EventHandler InvertOrientationChanged;
        /// <summary>
        /// Pushes the new effective orientation to the chart marker before notifying listeners.
        /// </summary>
        protected internal virtual void OnInvertOrientationChanged()
        {
            this.ChartingMarker.Orientation = (CursorDirection)this.IndeedOrientation;
            if (this.InvertOrientationChanged != null)
                this.InvertOrientationChanged(this, EventArgs.Empty);
        }

        protected override void OnBeforeMarkerChanged()
        {
            base.OnBeforeMarkerChanged();

            if (Marker != null)
            {
                // Removes all three handlers even though OnMarkerChanged adds TimePosition only for
                // time-based markers; removing a handler that was never added is harmless.
                this.Marker.AttachToAxisChanged -= new EventHandler(Marker_PropChanged);
                this.Marker.TimePositionChanged -= new EventHandler(Marker_PropChanged);
                this.Marker.PositionChanged -= new EventHandler(Marker_PropChanged);
            }
        }

        protected override void OnMarkerChanged()
        {
            // With the Marker removed, the chart element's Tag is cleared so it no longer points
            // to a Guid.
            if (Marker == null)
            {
                if (ChartingMarker != null)
                {
                    this.ChartingMarker.Tag = null;
                }
            }
            else
            {
                this.Marker.AttachToAxisChanged += new EventHandler(Marker_PropChanged);
                // Position is always watched; TimePosition is watched as well for time-based
                // markers. The choice is made once here, so a later change to
                // IsTimeBasedPosition's answer has no effect until the Marker is set again.
                if (this.IsMarkerTimeAxisAttached)
                {
                    this.Marker.TimePositionChanged += new EventHandler(Marker_PropChanged);
                    Marker.PositionChanged += new EventHandler(Marker_PropChanged);
                }
                else
                {
                    Marker.PositionChanged += new EventHandler(Marker_PropChanged);
                }


                if (ChartingMarker != null)
                {
                    this.ChartingMarker.Tag = this.Marker.Guid;
                }
                UpdateMarkerPosition();
                SetBandwidth();
            }

            base.OnMarkerChanged();
        }

        /// <summary>
        /// Only a sender that is a Marker triggers a repositioning.
        /// </summary>
        void Marker_PropChanged(object sender, EventArgs e)
        {
            if (ChartingMarker != null && sender is Marker)
                UpdateMarkerPosition();
        }
        /// <summary>
        /// Supplied by the owner. When set, it overrides the TimeMarker type check everywhere the
        /// code asks whether a position is on a time axis.
        /// </summary>
        internal delegate bool DelIsTimeBasedPosition(Marker marker);
        public DelIsTimeBasedPosition IsTimeBasedPosition { get; set; }

        private DelGetDisplayedRange _GetDisplayedRange;
        internal delegate ValueRange DelGetDisplayedRange(MarkerPresenter_SingleAxis markerPresenter);
        /// <summary>
        /// A new non-null range provider triggers a full push of Marker state to the chart marker.
        /// Clearing it does nothing further.
        /// </summary>
        public DelGetDisplayedRange GetDisplayedRange
        {
            get { return _GetDisplayedRange; }
            set
            {
                if (_GetDisplayedRange != value)
                {
                    _GetDisplayedRange = value;
                    if (_GetDisplayedRange != null)
                    {
                        Invoke(new MethodInvoker(UpdateChartingMarker));
                    }
                }

            }
        }


        string MarkerValueString()
        {
            return this.Marker.GetValues();
        }

        /// <summary>
        /// Text the chart fetches through GetPosition. When time-based and detached, Position is a
        /// percentage of the displayed range: with Min 1000, Difference 500 and Position 40, it is
        /// 40/100*500+1000 = 1200 ticks, shown as a time of day. When attached, TimePosition is
        /// shown with its date. Otherwise the result is null.
        /// </summary>
        string GetMarkerPositionInfo()
        {
            if (IsTimeBasedPosition !=null && IsTimeBasedPosition(this.Marker))
            {
                if (!this.Marker.AttachToAxis && GetDisplayedRange != null)
                {
                    ValueRange range = GetDisplayedRange(this);

                    return TimeNDateConversions.DateToHMSF((long)(this.Marker.Position / 100d * range.Difference.ExplicitDouble + range.Min.ExplicitDouble));
                }
                else
                {
                    if (this.Marker.AttachToAxis)
                    {
                        return TimeNDateConversions.DateToDMYHMSF(this.Marker.TimePosition);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies every visual Marker property onto the chart marker. It does nothing without a
        /// Marker.
        /// </summary>
        private void UpdateChartingMarker()
        {
            if (this.Marker == null) 
                return;

            this.ChartingMarker.Color = new SolidBrush(this.Marker.DisplayColor);
            this.ChartingMarker.Locked = this.Marker.Locked;

            this.ChartingMarker.Orientation = (CursorDirection)this.IndeedOrientation;
            RefreshChartingMarkerPosition();

            ChartingMarker.LineWidth = (float)this.Marker.Width;

            this._RefreshVisibility();

            this.ChartingMarker.DashStyle = this.Marker.LineStyle;

            if (this.Marker != null)
            {
                if (this.Marker is ImageMarker)
                {
                    // Image markers show their picture along with the title, but only when a title
                    // or the position is to be shown.
                    this.HeaderType = this.ShowMarkerTitle ? HeaderType.Titel | HeaderType.Picture : HeaderType.None;
                }
                else
                {
                    this.HeaderType = this.ShowMarkerTitle ? HeaderType.Titel : HeaderType.None;
                }
            }
            // Runs last, so the header text matches the header type set just above.
            UpdateText();
        }

        /// <summary>
        /// True when the Marker shows either a title or its position, since both need the title
        /// header area.
        /// </summary>
        private bool ShowMarkerTitle
        {
            get
            {
                if (this.Marker != null)
                {
                    if (this.Marker.ShowTitle != ShowTitleFrom.None) return true;
                    if (this.Marker.ShowPosition) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Leaves the chart text alone while the chart marker reports a mouse click. Otherwise the
        /// header name flag, the name and the extra header text all come from the Marker.
        /// </summary>
        private void UpdateText()
        {
            if (this.ChartingMarker.IsMouseClicked)
                return;
            this.ChartingMarker.ShowNameInHeader = this.Marker.ShowTitle != ShowTitleFrom.None;
            ChartingMarker.Name = this.Marker.Title;
            this.ChartingMarker.AdditionalHeaderText = this._GenerateAdditionalHeaderText();
        }

        /// <summary>
        /// Time markers show TimePosition as formatted time and other markers show the raw Position
        /// number. Without ShowPosition the result is an empty string.
        /// </summary>
        private string _GenerateAdditionalHeaderText()
        {
            if (this.Marker.ShowPosition)
            {
                if (Marker is TimeMarker)
                    return TimeNDateConversions.DateToHMSFmy(Marker.TimePosition);
                return this.Marker.Position.ToString();
            }

            return String.Empty;
        }

        protected override void ChartElement_Clicked(object sender, HandledMouseEventArgs e)
        {
            base.ChartElement_Clicked(sender, e);

            // Only non-time markers refresh their header text after a click.
            if (!(this.Marker is TimeMarker))
            {
                this.RefreshChartingMarkerPosition();
            }
        }

        private void SetBandwidth()
        {
            if (this.ChartingMarker != null)
            {
                // The chart gets zero bandwidth when there is no Marker or ShowBandwidth is off.
                ChartingMarker.RelatedBandwidth = this.Marker != null && ShowBandwidth ? this.Marker.Bandwidth : 0;
            }
        }

        /// <summary>
        /// Despite the name, this only redraws the header text, and only when the header includes
        /// the title flag. The marker's value itself is set in UpdateMarkerPosition.
        /// </summary>
        internal void RefreshChartingMarkerPosition()
        {
            bool hasAdditionlaHeader = ((this.ChartingMarker.HeaderType & TwinCAT.Scope2.Charting.ChartingBase.HeaderType.Titel) == TwinCAT.Scope2.Charting.ChartingBase.HeaderType.Titel);
            if (hasAdditionlaHeader)
            {
                UpdateText();
            }
        }

        /// <summary>
        /// Behaves like the parameterless overload; the header text is refreshed only when the
        /// title flag is set.
        /// </summary>
        internal void RefreshChartingMarkerPosition(ValueRange displayRange)
        {
            bool hasAdditionlaHeader = ((this.ChartingMarker.HeaderType & TwinCAT.Scope2.Charting.ChartingBase.HeaderType.Titel) == TwinCAT.Scope2.Charting.ChartingBase.HeaderType.Titel);
            if (hasAdditionlaHeader)
            {
                UpdateText();
            }
        }

        private bool IsMarkerAttached
        {
            get
            {
                
                // Inside the overview, a marker is treated as attached to the axis even if the
                // Marker says otherwise.
                return this.Marker.AttachToAxis || this.InsideOverview;

            }

        }

        private bool IsMarkerTimeAxisAttached
        {
            get
            {
                
                // The type check is the default. A set IsTimeBasedPosition delegate replaces it
                // entirely, even for TimeMarker instances.
                bool ret = (this.Marker is TimeMarker);
                if (IsTimeBasedPosition != null)
                  ret =  IsTimeBasedPosition(Marker);
                return ret;
            }

        }

        /// <summary>
        /// Picks which Marker value drives the chart. TimePosition is used only when the marker is
        /// both attached and time-based; every other case uses Position.
        /// </summary>
        private void UpdateMarkerPosition()
        {
            if (ChartingMarker != null)
            {
                ChartingMarker.UseLargeValue = this.IsMarkerTimeAxisAttached;
                ChartingMarker.AttachToAxis = IsMarkerAttached;
                if (ChartingMarker.AttachToAxis && ChartingMarker.UseLargeValue)
                {
                    ChartingMarker.RelatedValue = new ValueRangeItem(this.Marker.TimePosition);
                }
                else
                {
                    ChartingMarker.RelatedValue = new ValueRangeItem(this.Marker.Position);
                }
            }
        }

        /// <summary>
        /// Applies single-property changes without a full refresh. Position and TimePosition only
        /// update the header text here, because the value itself follows the PositionChanged
        /// events.
        /// </summary>
        protected override void Marker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.ChartingMarker != null)
            {
                switch (e.PropertyName)
                {
                    case "Bandwidth":
                        this.SetBandwidth();
                        break;
                    case "DisplayColor":
                        this.ChartingMarker.Color = new SolidBrush(this.Marker.DisplayColor);
                        break;
                    case "Locked":
                        // Inside the overview, the lock state is not copied from the Marker.
                        if (!this.InsideOverview)
                            this.ChartingMarker.Locked = this.Marker.Locked;
                        break;
                    case "Orientation":
                        this.ChartingMarker.Orientation = (CursorDirection)this.IndeedOrientation;
                        break;
                    case "Position":
                        this.RefreshChartingMarkerPosition();
                        break;
                    case "TimePosition":
                        this.RefreshChartingMarkerPosition();
                        break;
                    case "Width":
                        this.ChartingMarker.LineWidth = (float)this.Marker.Width;
                        break;
                    case "ShowTitle":
                    case "ShowPosition":
                        if (this.Marker is ImageMarker)
                        {
                            this.HeaderType = this.ShowMarkerTitle ? HeaderType.Titel | HeaderType.Picture : HeaderType.None;
                        }
                        else
                        {
                            this.HeaderType = this.ShowMarkerTitle ? HeaderType.Titel : HeaderType.None;
                        }
                        this.UpdateText();
                        break;
                    case "ActualTitle":
                        this.UpdateText();
                        break;
                    case "AttachToAxis":
                        // Attaching or detaching changes how the value is read, so the whole chart
                        // marker is rebuilt.
                        this.Invoke(new MethodInvoker(UpdateChartingMarker));
                        break;
                    case "Visible":
                        this._RefreshVisibility();
                        break;
                    case "LineStyle":
                        this.ChartingMarker.DashStyle = this.Marker.LineStyle;
                        break;
                }
            }
        }
        internal event EventHandler RefreshVisibility;
        /// <summary>
        /// When anyone subscribes to RefreshVisibility, the subscriber decides visibility.
        /// Otherwise the chart marker simply mirrors Marker.Visible.
        /// </summary>
        internal void _RefreshVisibility()
        {
            if (this.RefreshVisibility == null)
            {
                this.ChartingMarker.Visible = this.Marker.Visible;
            }
            else
            {
                this.RefreshVisibility(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Writes a value moved on the chart back into the Marker. This is skipped inside the
        /// overview and when either object is missing.
        /// </summary>
        private void ChartingMarker_RelatedValueChanged(object sender, EventArgs e)
        {
            if (this.Marker != null && ChartingMarker != null && !InsideOverview)
            {
                if (this.Marker.AttachToAxis)
                {
                    bool timeMarker =  (this.Marker is TimeMarker);
                    if( IsTimeBasedPosition != null)
                        timeMarker =  IsTimeBasedPosition(this.Marker);
                    // An attached, time-based marker gets the tick value as TimePosition.
                    // Non-TimeMarker types also copy it into Position, so both stay equal.
                    if (timeMarker)
                    {
                        this.Marker.TimePosition = ChartingMarker.RelatedValue.ExplicitLong;
                        if (!(this.Marker is TimeMarker))
                        {
                            this.Marker.Position = this.Marker.TimePosition;
                        }
                    }
                    else
                    {
                        this.Marker.Position = ChartingMarker.RelatedValue.ExplicitDouble;

                    }
                }
                else
                {
                    // A detached marker's chart value is always taken as a plain Position, even on
                    // a time axis.
                    this.Marker.Position = ChartingMarker.RelatedValue.ExplicitDouble;
                }
            }
        }
        private void ChartingMarker_AddItemsToContextMenu(object sender, ContextMenuEventArgs e)
        {
            // Each context menu opened on the marker gets a Remove entry that deletes the model
            // marker.
            e.MenuContextItems.Add(new ContextMenuItem("Remove", ViewContextMenu_Remove));
        }

        private void ViewContextMenu_Remove(object sender, EventArgs e)
        {
            if (this.Marker != null)
            {
                this.Marker.RemoveMarker();
            }
        }

        /// <summary>
        /// A rename made on the chart becomes the Marker's Title.
        /// </summary>
        private void ChartingMarker_NameChanged(object sender, EventArgs e)
        {
            if (this.ChartingMarker != null && this.Marker != null)
            {
                this.Marker.Title = ChartingMarker.Name;
            }
        }

        protected override void Marker_HighlightEvent(object sender, EventArgs e)
        {
            try
            {
                // Any exception from highlighting is swallowed, so the highlight event never fails
                // its raiser.
                this.ChartingMarker?.Highlight();
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {

                    // The chart marker is disposed first. Setting the property to null then
                    // detaches this presenter's handlers through the setter.
                    if (ChartingMarker != null)
                    {
                        ChartingMarker.Dispose();
                    }
                    ChartingMarker = null;
                    Marker = null;
                }
                // The range provider is cleared even when called without disposing. Setting it to
                // null does not trigger a refresh.
                this.GetDisplayedRange = null;
            }

            this.disposed = true;
        }
    }
}
