/*
 * Maps a percentage position onto a pixel margin within a width reduced by a fixed 27. The
 * direction flag decides whether the offset goes into the right or the left margin. A wrong value
 * count or any failed parse gives a zero margin.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TwinCAT.Measurement.Scope.Control
{
    public class InnerPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int position, width;
            bool direction;
            
            if (    values.Length == 3 && 
                    int.TryParse(values[0].ToString(), out position) && 
                    int.TryParse(values[1].ToString(), out width) &&
                    bool.TryParse(values[2].ToString(), out direction))
            {
                // Example: width 227 and position 50 give (227 − 27) × 0.5 = 100. Position 100
                // gives 200.
                double posTemp = (width - ( 20 + 7 ) ) * (position / 100.0);

                if (direction)
                {
                    return new Thickness( 0, 0, posTemp, 0 );
                }
                else
                {
                    return new Thickness( posTemp, 0, 0, 0 );
                }
            }
            return new Thickness( 0, 0, 0, 0 );
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
