/*
 * Converts a track element's sample count and start position, which are measured in values, into a
 * pixel Width and Position for display, and keeps them current. The conversion divides by
 * ValuesPerPixel. The view model listens to the element's SampleCountChanged and
 * TrackStartPositionChanged events and recomputes the matching value when either fires. Replacing
 * Element detaches from the old element before attaching to the new one and recalculating. Each
 * setter raises its change notification only when the value actually differs. Setting BorderColor
 * also rebuilds BorderBrush.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Windows.Media;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;

    public class TrackElementVM : ColorViewModelBase
    {
        private TrackElement _element;
        private Color _borderColor;
        private Brush _borderBrush;
        private double _valuesPerPixel;
        private double _width;
        private double _height;
        private double _position;
        private TrackViewMode _trackDetailLevel;

        public TrackElementVM(TrackElement element, TrackViewMode detailLevel)
        {
            // The field starts as the default Color, which has alpha 0, so this opaque black
            // differs from it. The setter therefore runs, and BorderBrush already holds a brush
            // once construction finishes.
            this.BorderColor = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);

            this.Height = 25;

            this.TrackDetailLevel = detailLevel;

            // Element is assigned last. ValuesPerPixel is still 0 at this point, so the
            // recalculation triggered here leaves Width and Position at 0 until ValuesPerPixel is
            // set. A null element equals the initial field and changes nothing.
            this.Element = element;
        }

        #region Properties
        public TrackElement Element
        {
            get { return this._element; }
            set
            {
                // Reference comparison: assigning the same element again does nothing, so its
                // event handlers are never attached twice.
                if (this._element != value)
                {
                    this.OnBeforeElementChanged();
                    this._element = value;
                    this.OnElementChanged();
                }
            }
        }

        /// <summary>
        /// This runs before the field is replaced, so Element here is still the old element.
        /// Detaching its handlers stops it from updating this view model after the switch.
        /// </summary>
        protected internal virtual void OnBeforeElementChanged()
        {
            this.RaisePropertyChanging("Element");

            if (this.Element != null)
            {
                this.Element.SampleCountChanged -= Element_SampleCountChanged;
                this.Element.TrackStartPositionChanged -= Element_TrackStartPositionChanged;
            }
        }

        protected internal virtual void OnElementChanged()
        {
            this.RaisePropertyChanged("Element");

            // Width and Position are recalculated from the new element after subscribing.
            if (this.Element != null)
            {
                this.Element.SampleCountChanged += Element_SampleCountChanged;
                this.Element.TrackStartPositionChanged += Element_TrackStartPositionChanged;
                this.CalculateWidth();
                this.CalculatePosition();
            }
        }

        public Color BorderColor
        {
            get { return this._borderColor; }
            set
            {
                if (this._borderColor != value)
                {
                    this._borderColor = value;
                    this.OnBorderColorChanged();
                }
            }
        }

        protected internal virtual void OnBorderColorChanged()
        {
            this.RaisePropertyChanged("BorderColor");

            // A new brush instance is created on every colour change, so the reference check in
            // BorderBrush's setter always passes and BorderBrush always raises its own
            // notification.
            this.BorderBrush = new System.Windows.Media.SolidColorBrush(this.BorderColor);
        }

        public Brush BorderBrush
        {
            get { return this._borderBrush; }
            protected set
            {
                if (this._borderBrush != value)
                {
                    this._borderBrush = value;
                    this.OnBorderBrushChanged();
                }
            }
        }

        private void OnBorderBrushChanged()
        {
            this.RaisePropertyChanged("BorderBrush");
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

        /// <summary>
        /// Both Width and Position are quotients with ValuesPerPixel as divisor, so both are
        /// recomputed whenever it changes.
        /// </summary>
        protected internal virtual void OnValuesPerPixelChanged()
        {
            this.RaisePropertyChanged("ValuesPerPixel");

            this.CalculateWidth();
            this.CalculatePosition();
        }

        public double Width
        {
            get { return this._width; }
            set
            {
                if (this._width != value)
                {
                    this._width = value;
                    this.OnWidthChanged();
                }
            }
        }

        protected internal virtual void OnWidthChanged()
        {
            this.RaisePropertyChanged("Width");
        }

        public double Height
        {
            get { return this._height; }
            set
            {
                if (this._height != value)
                {
                    this._height = value;
                    this.OnHeightChanged();
                }
            }
        }

        protected internal virtual void OnHeightChanged()
        {
            this.RaisePropertyChanged("Height");
        }


        public double Position
        {
            get { return this._position; }
            set
            {
                if (this._position != value)
                {
                    this._position = value;
                    this.OnPositionChanged();
                }
            }
        }

        protected internal virtual void OnPositionChanged()
        {
            this.RaisePropertyChanged("Position");
        }

        public TrackViewMode TrackDetailLevel
        {
            get { return _trackDetailLevel; }
            set
            {
                if (this._trackDetailLevel != value)
                {
                    this._trackDetailLevel = value;
                    this.OnTrackDetailLevelChanged();
                }
            }
        }

        private void OnTrackDetailLevelChanged()
        {
            this.RaisePropertyChanged("TrackDetailLevel");
        }
        #endregion // Properties

        #region Help methods
        private void CalculatePosition()
        {
            // The calculation is skipped while ValuesPerPixel is 0, and Position keeps its
            // previous value. Example: TrackStartPosition 500 with ValuesPerPixel 2 gives Position
            // 250.
            if (this.Element != null && this.ValuesPerPixel != 0)
            {
                this.Position = this.Element.TrackStartPosition / this.ValuesPerPixel;
            }
        }

        private void CalculateWidth()
        {
            if (this.Element != null && this.ValuesPerPixel != 0)
            {
                // Sample count plus one, divided by values per pixel. Example: SampleCount 99 with
                // ValuesPerPixel 0.5 gives (99 + 1) / 0.5 = 200. As with Position, nothing changes
                // while ValuesPerPixel is 0.
                this.Width = (this.Element.SampleCount + 1) / this.ValuesPerPixel;
            }
        }
        #endregion // Help methods

        #region IDisposable Member
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                base.Dispose(disposing);

                // Clearing through the property runs OnBeforeElementChanged, which detaches both
                // handlers so the element no longer calls into this view model. OnElementChanged
                // then skips recalculation because Element is null.
                if (disposing)
                {
                    this.Element = null;
                }
            }
        }
        #endregion // IDisposable Member

        #region Event handlers
        private void Element_SampleCountChanged(object sender, EventArgs e)
        {
            // Only Width depends on SampleCount, so only Width is recalculated here.
            this.CalculateWidth();
        }

        private void Element_TrackStartPositionChanged(object sender, EventArgs e)
        {
            this.CalculatePosition();
        }
        #endregion // Event handlers
    }
}
