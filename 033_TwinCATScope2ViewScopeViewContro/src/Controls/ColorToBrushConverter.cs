/*
 * Turns a System.Drawing.Color from the model into a WPF SolidColorBrush so it can be bound to
 * brush properties. Alpha, red, green and blue are copied one to one, and only the forward
 * direction is implemented.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    public class ColorToBrushConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other value, null included, throws here instead of giving a default brush.
            if (!(value is System.Drawing.Color))
                throw new InvalidOperationException("Value must be a Color");

            return
                new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(
                        ((System.Drawing.Color)value).A,
                        ((System.Drawing.Color)value).R,
                        ((System.Drawing.Color)value).G,
                        ((System.Drawing.Color)value).B
                    )
                );
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // A two-way binding that writes a brush back would throw here, so bind one-way only.
            throw new NotSupportedException();
        }

    }
}
