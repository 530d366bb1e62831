namespace TwinCAT.Measurement.Scope.Control
{
    using Microsoft.Xaml.Behaviors;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Provides a <see cref="Behavior{T}"/> class that handles <see cref="ScrollViewer"/> automation.
    /// </summary>
    public class AutoScrollBehaviour: Behavior<ScrollViewer>
    {
        /// <summary>Time last Scrolled</summary>
        System.DateTime _lastScroll;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoScrollBehaviour"/> class.
        /// </summary>
        public AutoScrollBehaviour()
            : base()
        {
            // Defaults: check at most every 100 ms, scroll 1 unit per step, trigger within 10 px
            // of an edge.
            this.UpdateInterval = 100;
            this.ScrollDistance = 1;
            this.PixelRange = 10;
        }

        #region UpdateInterval
        /// <summary>The update interval in ms.</summary>
        int _updateInterval;
        /// <summary>
        /// Gets or sets the interval at which the checking should take place - in ms.
        /// </summary>
        public int UpdateInterval
        {
            get { return this._updateInterval; }
            set 
            {
                if (this._updateInterval != value)
                {
                    this._updateInterval = value;
                    this.OnUpdateIntervalChanged();
                }
            }
        }
        /// <summary>
        /// Called when <see cref="UpdateInterval"/> changes.
        /// </summary>
        void OnUpdateIntervalChanged()
        {
        }
        #endregion

        #region ScrollDistance
        /// <summary>The distance to scroll by.</summary>
        int _scrollDistance;
        /// <summary>
        /// Gets or sets the distance to scroll by.
        /// </summary>
        public int ScrollDistance
        {
            get { return this._scrollDistance; }
            set 
            {
                if (this._scrollDistance != value)
                {
                    this._scrollDistance = value;
                    this.OnScrollDistanceChanged();
                }
            }
        }
        /// <summary>
        /// Called when <see cref="ScrollDistance"/> changes.
        /// </summary>
        void OnScrollDistanceChanged()
        {
        }
        #endregion

        #region PixelRange
        /// <summary>The range to check for.</summary>
        double _pixelRange;
        /// <summary>
        /// Gets or sets the range for scroll activation in px.
        /// </summary>
        public double PixelRange
        {
            get { return this._pixelRange; }
            set 
            {
                if (this._pixelRange != value)
                {
                    this._pixelRange = value;
                    this.OnPixelRangeChanged();
                }
            }
        }
        /// <summary>
        /// Called when <see cref="PixelRange"/> changes.
        /// </summary>
        void OnPixelRangeChanged()
        {
        }
        #endregion

        /// <summary>
        /// Initializes behaviours.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            if (this.AssociatedObject != null)
                this.AssociatedObject.PreviewDragOver += AssociatedObject_PreviewDragOver;
        }
        /// <summary>
        /// Deinitializes behaviours.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (this.AssociatedObject != null)
                this.AssociatedObject.PreviewDragOver -= AssociatedObject_PreviewDragOver;
        }

        /// <summary>
        /// Handler for drag over event.
        /// Scrolls when the drag position is near the top or bottom edge,
        /// at most once per <see cref="UpdateInterval"/>.
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">event args</param>
        void AssociatedObject_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (this.AssociatedObject != null)
            {
                var pos = e.GetPosition(this.AssociatedObject);

                // Throttling by time keeps the rapid stream of drag-over events from scrolling on
                // every event; the timestamp is only renewed when a scroll actually happens.
                if (System.DateTime.Now.Subtract(_lastScroll).TotalMilliseconds > this.UpdateInterval)
                {
                    // Near the top edge scrolls up; with PixelRange 10 this means a pointer Y of
                    // 10 or less.
                    if (pos.Y <= PixelRange)
                    {
                        this.AssociatedObject.ScrollToVerticalOffset(this.AssociatedObject.VerticalOffset - this.ScrollDistance);
                        _lastScroll = System.DateTime.Now;
                    }
                    else if (pos.Y >= this.AssociatedObject.ActualHeight - PixelRange)
                    {
                        this.AssociatedObject.ScrollToVerticalOffset(this.AssociatedObject.VerticalOffset + this.ScrollDistance);
                        _lastScroll = System.DateTime.Now;
                    }
                }
            }
        }
    }
}
