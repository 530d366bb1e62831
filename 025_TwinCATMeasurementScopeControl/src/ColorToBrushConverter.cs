namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// Class ColorToBrushConverter.
    /// Implements the <see cref="IValueConverter" />
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class ColorToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a System.Drawing.Color is accepted; WPF brushes and colours from other types
            // fall through and yield null.
            if (value is System.Drawing.Color)
            {
                System.Drawing.Color color = (System.Drawing.Color)value;

                if (targetType == typeof(System.Windows.Media.Brush))
                {
                    byte alpha = color.A;

                    string param = parameter as string;

                    if (param != null)
                    {
                        // A numeric converter parameter such as "128" overrides the source alpha.
                        // If parsing fails, TryParse sets alpha to 0, which gives a fully
                        // transparent brush rather than keeping the original alpha.
                        byte.TryParse(param, out alpha);
                    }

                    // Only the alpha channel can change; red, green and blue are copied unchanged
                    // from the source colour.
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(alpha, color.R, color.G, color.B));
                }
            }
            return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public Object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush brush = value as SolidColorBrush;

            if (brush != null)
            {
                // The round trip keeps the brush's current alpha, so a parameter alpha applied in
                // Convert is written back as the colour's alpha.
                if (targetType == typeof(System.Drawing.Color))
                {
                    return System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
                }
            }

            return null;
        }
    }
}
