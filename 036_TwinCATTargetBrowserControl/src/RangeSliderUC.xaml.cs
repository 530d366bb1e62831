/*
 * Implements a two-thumb range selector built from LowerSlider and UpperSlider, exposing Minimum,
 * Maximum, LowerValue and UpperValue as dependency properties. From these and the measured width
 * of gdSlider it computes the pixel widths OuterLeftWidth and SelectionWidth, published through
 * PropertyChanged for bindings that draw the selected band. Value, bound and width changes made
 * through the properties shown here route to CalcSelectionRange, which also hides
 * RangeTextVisibility when the band is narrow. Property callbacks push bound values into the inner
 * sliders. Once Loaded, the sliders' ValueChanged handlers push values back, keep lower no greater
 * than upper, and recompute.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TwinCAT.TargetBrowser.Utilities;
using System.ComponentModel;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Interaction logic for RangeSliderUC.xaml
    /// </summary>
    public partial class RangeSliderUC : UserControl, System.ComponentModel.INotifyPropertyChanged, INotifyPropertyChanging
    {
        #region Member fields

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        #region binding members

        /// <summary>
        /// The default range is 0 to 1, since Maximum defaults to 1.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
          DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSliderUC),
          new UIPropertyMetadata((double)0));

        /// <summary>
        /// Binds two-way by default, so dragging the thumb updates a bound source; the callback
        /// copies every new value into LowerSlider.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSliderUC), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(LowerValueChanged)));

        public static readonly DependencyProperty UpperValueProperty =
            DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSliderUC), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(UpperValueChanged)));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSliderUC),
            new UIPropertyMetadata((double)1));

        public static readonly DependencyProperty RangeTextProperty =
        DependencyProperty.Register("RangeText", typeof(string), typeof(RangeSliderUC),
        new UIPropertyMetadata(""));
        #endregion

        /// <summary>
        /// Pixel width of gdSlider, taken from its SizeChanged. It stays 0 until the first layout,
        /// and while it is 0 CalcSelectionRange sets SelectionWidth to 0.
        /// </summary>
        private double _sliderWidth;

        private double _selectionWidth;

        private double _outerLeftWidth;

        private System.Windows.Visibility _rangeTextVisibility;

        #endregion

        #region ctors

        /// <summary>
        /// Size tracking starts immediately, while the slider ValueChanged handlers are attached
        /// only in Slider_Loaded.
        /// </summary>
        public RangeSliderUC()
        {
            CustomComponentInitializer.internatInitializeComponent(
            this,
            ref this._contentLoaded,
            "TwinCAT.TargetBrowser.Control",
            "Controls/RecordWindow/RangeSliderUC");
            this.gdSlider.SizeChanged += new SizeChangedEventHandler(this.GdSlider_SizeChanged);
            this.Loaded += new RoutedEventHandler(Slider_Loaded);
        }
        #endregion

        /// <summary>
        /// gets/sets the min. value
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            // WPF bindings and styles set the dependency property without calling this setter, so
            // in that case OnMinimumChanged does not run.
            set
            {
                SetValue(MinimumProperty, value);
                this.OnMinimumChanged();
            }
        }

        private void OnMinimumChanged()
        {
            this.CalcSelectionRange();
        }

        /// <summary>
        /// gets/sets the low range value
        /// </summary>
        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set
            {
                SetValue(LowerValueProperty, value);
                this.OnLowerValueChanged();
            }
        }

        private void OnLowerValueChanged()
        {
            this.CalcSelectionRange();
        }

        /// <summary>
        /// Runs for every change, including ones from bindings, and moves the thumb. After Loaded,
        /// that triggers LowerSlider_ValueChanged, which recalculates.
        /// </summary>
        private static void LowerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sldr = (RangeSliderUC)d;
            sldr.LowerSlider.Value = (double)e.NewValue;
        }

        /// <summary>
        /// gets/sets the high range value
        /// </summary>
        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set
            {
                SetValue(UpperValueProperty, value);
                this.OnUpperValueChanged();
            }
        }

        private void OnUpperValueChanged()
        {
            this.CalcSelectionRange();
        }
        private static void UpperValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sldr = (RangeSliderUC)d;
            sldr.UpperSlider.Value = (double)e.NewValue;
        }

        /// <summary>
        /// gets/sets the max. range value
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set
            {
                SetValue(MaximumProperty, value);
                this.OnMaximumChanged();
            }
        }

        private void OnMaximumChanged()
        {
            this.CalcSelectionRange();
        }

        /// <summary>
        /// Value of the Rangefield
        /// </summary>
        public string RangeText
        {
            get { return (string)GetValue(RangeTextProperty); }
            set
            {
                SetValue(RangeTextProperty, value);
                this.OnRangeTextChanged();
            }
        }

        private void OnRangeTextChanged()
        {
            this.CalcSelectionRange();
        }

        /// <summary>
        /// Width of the slider
        /// </summary>
        public double SliderWidth
        {
            get { return _sliderWidth; }
            set
            {
                // The equality guard skips recalculation and notifications when layout reports an
                // unchanged width.
                if (this._sliderWidth != value)
                {
                    this._sliderWidth = value;
                    this.OnSliderWidthChanged();
                    this.RaisePropertyChanged("SliderWidth");
                }
            }
        }

        private void OnSliderWidthChanged()
        {
            this.CalcSelectionRange();
        }

        public double SelectionWidth
        {
            get { return _selectionWidth; }
            set
            {
                if (this._selectionWidth != value)
                {
                    this._selectionWidth = value;
                    RaisePropertyChanged("SelectionWidth");
                }
            }

        }

        public double OuterLeftWidth
        {
            get { return _outerLeftWidth; }
            set
            {
                if (this._outerLeftWidth != value)
                {
                    this._outerLeftWidth = value;
                    this.RaisePropertyChanged("OuterLeftWidth");
                }
            }
        }

        /// <summary>
        /// Is range value larger than text visibility
        /// </summary>
        public System.Windows.Visibility RangeTextVisibility
        {
            get 
            { 
                return _rangeTextVisibility; 
            }
            set
            {
                if (this._rangeTextVisibility != value)
                {
                    this._rangeTextVisibility = value;
                    this.OnRangeTextVisibilityChanged();
                    this.RaisePropertyChanged("RangeTextVisibility");
                }
            }
        }

        private void OnRangeTextVisibilityChanged()
        {
        }

        /// <summary>
        /// The lower slider gets a right margin and the upper slider a left margin of one thumb
        /// width, so their tracks are offset by one thumb.
        /// </summary>
        public System.Windows.Thickness MarginLowerSlider
        {
            get
            {
                return new System.Windows.Thickness(0, 0, this.SingleSliderWidth, 0);
            }
        }

        public System.Windows.Thickness MarginUpperSlider
        {
            get
            {
                return new System.Windows.Thickness(this.SingleSliderWidth, 0, 0, 0);
            }
        }

        /// <summary>
        /// Fixed 20-pixel thumb width, used both in the margins and in CalcSelectionRange.
        /// </summary>
        public double SingleSliderWidth { get { return 20; } }

        /// <summary>
        /// Example: SliderWidth 240, Minimum 0, Maximum 100, LowerValue 20, UpperValue 60 gives w
        /// 20, full 200, unit 2, OuterLeftWidth 40+10 = 50, and SelectionWidth 120-50+20+10 = 100;
        /// since 100 is not below 86, the text becomes Visible.
        /// </summary>
        private void CalcSelectionRange()
        {
            // An empty or inverted range avoids division by zero: the left part takes the whole
            // width and the selection is zero.
            if (Maximum <= Minimum)
            {
                if (this.SliderWidth > 0)
                {
                    this.OuterLeftWidth = this.SliderWidth;
                }
                this.SelectionWidth = 0;

            }
            else
            {
                if (this.SliderWidth > 0)
                {
                    double w = this.SingleSliderWidth;
                    double full = this.SliderWidth - 2 * w;
                    double unit = full / (this.Maximum - this.Minimum);
                    this.OuterLeftWidth = (this.LowerValue - this.Minimum) * unit + w / 2;
                    this.SelectionWidth = ((this.UpperValue - this.Minimum) * unit) - this.OuterLeftWidth + w + w / 2;
                }
                else
                {
                    this.SelectionWidth = 0;
                }
            }

            // The text is shown only when the band is at least 86 pixels wide.
            if (this.SelectionWidth < 86)
            {
                this.RangeTextVisibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.RangeTextVisibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Used by the plain CLR properties; it raises only when there are subscribers.
        /// </summary>
        protected internal virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected internal virtual void RaisePropertyChanging(string propertyName)
        {
            if (this.PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        #region Event Handling

        public void GdSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.SliderWidth = e.NewSize.Width;
        }

        /// <summary>
        /// Attaching here means value callbacks arriving before load only move the thumbs, without
        /// the feedback through ValueChanged.
        /// </summary>
        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            this.LowerSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.LowerSlider_ValueChanged);
            this.UpperSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.UpperSlider_ValueChanged);
            this.CalcSelectionRange();
        }

        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Dragging lower past upper pushes upper along: lower 70 against upper 60 sets upper
            // to 70. That change re-enters UpperSlider_ValueChanged, which updates UpperValue.
            this.UpperSlider.Value = Math.Max(this.UpperSlider.Value, this.LowerSlider.Value);
            // The callback then sets LowerSlider.Value to the value it already holds, so no
            // further ValueChanged is raised.
            this.LowerValue = this.LowerSlider.Value;
            this.CalcSelectionRange();
        }

        private void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The mirror rule: dragging upper below lower pulls lower down to it.
            this.LowerSlider.Value = Math.Min(this.UpperSlider.Value, this.LowerSlider.Value);
            this.UpperValue = this.UpperSlider.Value;
            this.CalcSelectionRange();
        }
        #endregion

    }
}
