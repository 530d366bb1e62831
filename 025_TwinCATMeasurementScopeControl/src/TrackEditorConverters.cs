/*
 * Provides one-way WPF converters for the track editor views. AddableVisibilityConverter shows an
 * element when the bound AddableTracks value contains the flag given as parameter, and
 * BlendBrushConverter blends two colours into a brush by a weight.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Scope2.Communications;

    internal class AddableVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns Visible only when value and parameter are both AddableTracks and every bit
            // of the parameter is set in the value; anything else collapses the element.
            if (value is AddableTracks addableTracks)
            {
                if(parameter is AddableTracks addableBufferTrack)
                {
                    if(addableTracks.HasFlag(addableBufferTrack))
                        return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    internal class BlendBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly [color1, color2, amount]. Any other count or type yields UnsetValue,
            // so the binding falls back. Each channel is color1 × amount + color2 × (1 − amount);
            // for example, amount 0.25 with channels 200 and 40 gives 50 + 30 = 80.
            if(values.Length == 3)
            {
                if(values[0] is Color color1)
                {
                    if( values[1] is Color color2)
                    {
                        if(values[2] is double amount)
                        {
                            var a = color1.A * amount + color2.A * (1 - amount);
                            var r = color1.R * amount + color2.R * (1 - amount);
                            var g = color1.G * amount + color2.G * (1 - amount);
                            var b = color1.B * amount + color2.B * (1 - amount);
                            return new SolidColorBrush(
                                Color.FromArgb(
                               DoubleToByte(a), DoubleToByte(r), DoubleToByte(g), DoubleToByte(b)
                                    )); 
                        }

                    }
                }
            }
            return DependencyProperty.UnsetValue;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Clamps to 0..255 before the cast, so a channel pushed out of range by an amount outside
        /// 0..1 saturates instead of wrapping. Fractions are truncated, so 80.9 becomes 80.
        /// </summary>
        byte DoubleToByte(double value)
        {
            return (byte)Math.Min(Math.Max(0, value), 255);
        }
    }
}
