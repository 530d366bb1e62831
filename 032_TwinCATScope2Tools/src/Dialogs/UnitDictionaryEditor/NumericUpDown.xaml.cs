/*
 * A numeric spin box made of a filtered text box, up and down buttons, and a two-way bindable
 * NumericValue clamped to MinimumValue..MaximumValue. Typed text goes through ValueTB_TextChanged
 * into the NumericValue setter. The setter clamps the value, stores it in the dependency property
 * and writes it back to the text box only when the two disagree. Values arriving through a binding
 * reach the same setter through PropertyChangedCallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        private double minimumValue;
        private double maximumValue;
        private double increment;
        private double textFontSize;

        /// <summary>
        /// Captured once when the control is built. The input filter uses its currency decimal and
        /// group separators.
        /// </summary>
        private NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
        /// <summary>
        /// Constructor InitializeComponent-Aufruf
        /// </summary>
        public NumericUpDown()
        {
            // Must run before TextFontSize below, because that setter writes to ValueTB, which
            // exists only after the XAML is loaded.
            this.InitializeComponent();
            // The field already holds 0, so this raises no MinimumValueChanged. Increment is left
            // at 0, so the arrow buttons change nothing until a caller sets it.
            MinimumValue = 0;
            MaximumValue = 100;
            TextFontSize = 10;
            ValueTB.Text = NumericValue.ToString();
        }
        /// <summary>
        /// Filters each typed chunk before it reaches the box, and setting e.Handled drops it. A
        /// chunk that parses on its own, such as a digit, passes. Of the rest, only a single
        /// decimal separator, a group separator before the decimal separator, and a sign at caret 0
        /// survive.
        /// </summary>
        private void ValueTB_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            double num;

            if (!Double.TryParse(e.Text, out num))
            {
                if (e.Text.Equals(nfi.CurrencyDecimalSeparator))
                {
                    if (((TextBox)sender).Text.Contains(nfi.CurrencyDecimalSeparator))
                    {
                        e.Handled = true;
                    }
                }
                else if (e.Text.Equals(nfi.CurrencyGroupSeparator))
                {
                    if (((TextBox)sender).Text.Contains(nfi.CurrencyDecimalSeparator))
                    {
                        // With '.' as decimal separator and text "12.5", the separator is at index
                        // 2. A group separator typed at caret 0 or 1 is kept; at caret 2 or later
                        // it is dropped.
                        if (((TextBox)sender).SelectionStart >= ((TextBox)sender).Text.IndexOf(nfi.CurrencyDecimalSeparator))
                        {
                            e.Handled = true;
                        }
                    }
                }
                else if (e.Text.Equals(nfi.PositiveSign) || e.Text.Equals(nfi.NegativeSign))
                {
                    if (((TextBox)sender).SelectionStart > 0)
                    {
                        e.Handled = true;
                    }
                }
                else if (!e.Text.Equals(nfi.PositiveSign) && !e.Text.Equals(nfi.NegativeSign))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Unparseable text, such as an empty box or a lone "-", leaves NumericValue unchanged.
        /// Parseable text may be clamped and rewritten: typing "150" with maximum 100 turns the box
        /// into "100".
        /// </summary>
        private void ValueTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            double? numericValue = this.GetNumericValue();
            if (numericValue.HasValue)
            {
                this.NumericValue = numericValue.Value;
            }
        }

        /// <summary>
        /// Group separators are stripped before parsing, so "1,234.5" (with ',' as group separator)
        /// reads as 1234.5. Returns null instead of throwing when the text is not a number.
        /// </summary>
        private double? GetNumericValue()
        {
            double result;
            if (Double.TryParse(ValueTB.Text.Replace(nfi.CurrencyGroupSeparator, string.Empty), out result))
            {
                return result;
            }
            return default(double?);
        }

        /// <summary>
        /// The setter clamps, so stepping past MaximumValue stays at the maximum.
        /// </summary>
        private void NumericUp_Click(object sender, RoutedEventArgs e)
        {
            NumericValue += this.increment;
        }
        private void NumericDown_Click(object sender, RoutedEventArgs e)
        {
            NumericValue -= this.increment;
        }

        /// <summary>
        /// Binds two-way by default, so a binding writes the user's value back without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty NumericValueProperty =
            DependencyProperty.Register("NumericValue", typeof(double), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(PropertyChangedCallback)));

        public double NumericValue
        {
            get
            {
                return (double)GetValue(NumericValueProperty);
            }
            set
            {
                this.ValidateAndRefreshNumericValue(ref value);
                // If this changes the stored value, WPF calls PropertyChangedCallback, which
                // re-enters this setter with the already clamped value. That second SetValue
                // changes nothing, so the recursion ends.
                this.SetValue(NumericValueProperty, value);

                double? numericValue = this.GetNumericValue();
                if (numericValue.HasValue)
                {
                    // The box is rewritten only when its parsed content differs from the stored
                    // value, so input such as "2.50" is not reformatted under the caret.
                    if (numericValue.GetValueOrDefault() != this.NumericValue)
                        this.ValueTB.Text = this.NumericValue.ToString();
                    return;
                }
                this.ValueTB.Text = this.NumericValue.ToString();
            }
        }
        /// <summary>
        /// Bindings set the dependency property directly and bypass the CLR setter. Routing the
        /// value back through NumericValue clamps it and refreshes the text.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).NumericValue = (double)e.NewValue;
        }
        /// <summary>
        /// Clamps in place: with limits 0 and 100, -5 becomes 0 and 120 becomes 100. The minimum is
        /// tested first, so it wins if it exceeds the maximum. Changing the limits later does not
        /// re-clamp the current value.
        /// </summary>
        protected internal virtual void ValidateAndRefreshNumericValue(ref double value)
        {
            if (value < this.minimumValue)
            {
                value = this.minimumValue;
            }
            else
            {
                if (value > this.maximumValue)
                {
                    value = this.maximumValue;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value assigned to the minimum value.
        /// </summary>
        public double MinimumValue
        {
            get
            {
                return this.minimumValue;
            }
            set
            {
                if (this.minimumValue != value)
                {
                    this.minimumValue = value;
                    this.OnMinimumValueChanged();
                }
            }
        }

        public event EventHandler MinimumValueChanged;

        protected internal virtual void OnMinimumValueChanged()
        {
            if (this.MinimumValueChanged != null)
                this.MinimumValueChanged((object)this, EventArgs.Empty);
        }
        public double MaximumValue
        {
            get
            {
                return this.maximumValue;
            }
            set
            {
                if (this.maximumValue != value)
                {
                    this.maximumValue = value;
                    this.OnMaximumValueChanged();
                }
            }
        }

        public event EventHandler MaximumValueChanged;

        protected internal virtual void OnMaximumValueChanged()
        {
            if (this.MaximumValueChanged != null)
                this.MaximumValueChanged((object)this, EventArgs.Empty);
        }
        public double Increment
        {
            get
            {
                return this.increment;
            }
            set
            {
                if (this.increment != value)
                {
                    this.increment = value;
                    this.OnIncrementChanged();
                }
            }
        }

        public event EventHandler IncrementChanged;

        protected internal virtual void OnIncrementChanged()
        {
            if (this.IncrementChanged != null)
                this.IncrementChanged((object)this, EventArgs.Empty);
        }

        public double TextFontSize
        {
            get
            {
                return this.textFontSize;
            }
            set
            {
                if (this.textFontSize != value)
                {
                    this.textFontSize = value;
                    this.OnTextFontSizeChanged();
                }
            }
        }

        public event EventHandler TextFontSizeChanged;

        protected internal virtual void OnTextFontSizeChanged()
        {
            if (this.TextFontSizeChanged != null)
                this.TextFontSizeChanged((object)this, EventArgs.Empty);
            // Applied on every change, after the event, so the box always shows the current size.
            this.ValueTB.FontSize = TextFontSize;
        }
    }
}
