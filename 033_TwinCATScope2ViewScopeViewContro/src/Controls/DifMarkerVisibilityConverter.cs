/*
 * Maps a bool to WPF visibility for difference-marker elements: true gives Visible, while false or
 * null gives Hidden, so the element keeps its layout space.
 */
using System;
using System.Windows.Data;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    public class DifMarkerVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Null short-circuits before the cast, but a non-null value that is not a bool throws
            // InvalidCastException.
            if ((value != null) && ((bool)value))
            {
                return System.Windows.Visibility.Visible;
            }
            else
            {
                return System.Windows.Visibility.Hidden;
            }



        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
