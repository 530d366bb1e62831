/*
 * Computes the layout of a two-thumb range slider: from the available width, the value range and
 * the lower and upper values it derives the width left of the selection and the width of the
 * selection bar. Setting SliderWidth, Minimum, Maximum, LowerValue or UpperValue reruns
 * CalcSelectionRange before PropertyChanged is raised for that property. The calculation then sets
 * OuterLeftWidth, SelectionWidth and RangeTextVisibility. SliderWidth is fed from the SizeChanged
 * event of the hosting element.
 */
using System;
using System.Windows;

namespace TwinCAT.TargetBrowser.Control
{
    using TwinCAT.TargetBrowser.Utilities;

    internal class RangeSliderVM : ModelBase
    {
        #region fields

        /// <summary>
        /// Starts at 0, so until the first size change the selection width stays 0 and the range
        /// text stays hidden.
        /// </summary>
        private Double _sliderWidth;

        private Double _selectionWidth;

        private Double _outerLeftWidth;

        private Double _minimum;

        private Double _maximum;

        private Double _lowerValue;

        private Double _upperValue;

        private String _rangeText = "";

        private Visibility _rangeTextVisibility;

        #endregion

        #region properties

        public Double SliderWidth
        {
            get { return this._sliderWidth; }
            set
            {
                // Recalculation and notification happen only when the width actually changes.
                if (this._sliderWidth != value)
                {
                    this._sliderWidth = value;
                    OnSliderWidthChanged();
                    this.RaisePropertyChanged("SliderWidth");
                }
            }
        }

        private void OnSliderWidthChanged()
        {
            this.CalcSelectionRange();
        }

        public Double SingleSliderWidth
        {
            // Fixed width of one thumb, used for the thumb margins and as padding in the width
            // calculation.
            get { return 16.0; }
        }

        /// <summary>
        /// The lower thumb keeps one thumb width free on its right and the upper thumb one on its
        /// left, so the two thumbs do not overlap at the same value.
        /// </summary>
        public Thickness MarginLowerSlider
        {
            get { return new Thickness(0, 0, this.SingleSliderWidth, 0); }
        }

        public Thickness MarginUpperSlider
        {
            get { return new Thickness(this.SingleSliderWidth, 0, 0, 0); }
        }

        public Double SelectionWidth
        {
            get { return this._selectionWidth; }
            set
            {
                if (this._selectionWidth != value)
                {
                    this._selectionWidth = value;
                    this.RaisePropertyChanged("SelectionWidth");
                }
            }
        }

        public Double OuterLeftWidth
        {
            get { return this._outerLeftWidth; }
            set
            {
                if (this._outerLeftWidth != value)
                {
                    this._outerLeftWidth = value;
                    this.RaisePropertyChanged("OuterLeftWidth");
                }
            }
        }

        public Double Minimum
        {
            get { return this._minimum; }
            set
            {
                if (this._minimum != value)
                {
                    this._minimum = value;
                    OnMinimumChanged();
                    this.RaisePropertyChanged("Minimum");
                }
            }
        }

        private void OnMinimumChanged()
        {
            this.CalcSelectionRange();
        }

        public Double Maximum
        {
            get { return this._maximum; }
            set
            {
                if (this._maximum != value)
                {
                    this._maximum = value;
                    OnMaximumChanged();
                    this.RaisePropertyChanged("Maximum");
                }
            }
        }

        private void OnMaximumChanged()
        {
            this.CalcSelectionRange();
        }

        public Double LowerValue
        {
            get { return this._lowerValue; }
            set
            {
                if (this._lowerValue != value)
                {
                    this._lowerValue = value;
                    OnLowerValueChanged();
                    this.RaisePropertyChanged("LowerValue");
                }
            }
        }

        private void OnLowerValueChanged()
        {
            this.CalcSelectionRange();
        }

        public Double UpperValue
        {
            get { return this._upperValue; }
            set
            {
                if (this._upperValue != value)
                {
                    this._upperValue = value;
                    OnUpperValueChanged();
                    this.RaisePropertyChanged("UpperValue");
                }
            }
        }

        private void OnUpperValueChanged()
        {
            this.CalcSelectionRange();
        }

        public String RangeText
        {
            get { return this._rangeText; }
            set
            {
                if (this._rangeText != value)
                {
                    this._rangeText = value;
                    OnRangeTextChanged();
                    this.RaisePropertyChanged("RangeText");
                }
            }
        }

        private void OnRangeTextChanged()
        {
        }

        public Visibility RangeTextVisibility
        {
            get { return this._rangeTextVisibility; }
            set
            {
                if (this._rangeTextVisibility != value)
                {
                    this._rangeTextVisibility = value;
                    OnRangeTextVisibilityChanged();
                    this.RaisePropertyChanged("RangeTextVisibility");
                }
            }
        }

        private void OnRangeTextVisibilityChanged()
        {
        }
        #endregion

        private void CalcSelectionRange()
        {
            // An empty or inverted range gives the whole width to the left part (once the width is
            // known) and a zero selection, and the division below is never reached.
            if (this.Maximum <= this.Minimum)
            {
                if (this.SliderWidth > 0)
                {
                    OuterLeftWidth = this.SliderWidth;
                }
                this.SelectionWidth = 0;
            }
            else
            {
                if (this.SliderWidth > 0)
                {
                    // Worked example: width 232, range 0 to 100, values 20 and 80 give padding 32
                    // and factor 200 / 100 = 2, then OuterLeftWidth = 40 + 14.4 = 54.4 and
                    // SelectionWidth = 160 - 54.4 + 16 = 121.6.
                    Double singleSliderWidthPadding = 2 * this.SingleSliderWidth;
                    Double factor = (this.SliderWidth - singleSliderWidthPadding) / (this.Maximum - this.Minimum);
                    this.OuterLeftWidth = (this.LowerValue - this.Minimum) * factor + this.SingleSliderWidth / 10 * 9;
                    // Reads the OuterLeftWidth just assigned above, so these two lines must stay
                    // in this order.
                    this.SelectionWidth = (this.UpperValue - this.Minimum) * factor - this.OuterLeftWidth + this.SingleSliderWidth;
                }
                else
                {
                    this.SelectionWidth = 0;
                }
            }

            // Below 50 units the text is hidden, not collapsed, so it keeps its layout space and
            // the slider does not shift when it reappears.
            if (this.SelectionWidth < 50.0)
            {
                this.RangeTextVisibility = Visibility.Hidden;
            }
            else
            {
                this.RangeTextVisibility = Visibility.Visible;
            }
        }

        public void GdSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Feeds the new width into SliderWidth, which triggers the recalculation only if the
            // width really changed.
            this.SliderWidth = e.NewSize.Width;
        }
    }
}
