/*
 * Chooses the position viewer width from a minimum width and a multiplier, capped at a maximum
 * width. Only multipliers 1, 3 and 5 scale minWidth. Any other multiplier keeps the 200 default,
 * which still passes through the cap. If a value is null or fails to parse, 200 is returned with
 * no cap.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TwinCAT.Measurement.Scope.Control
{
    public class PositionViewerWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double resultWidth = 200.0;
            double maxWidth, minWidth;
            int multiplier;

            if (values.Length == 3 && values[0] != null && double.TryParse(values[0].ToString(), out maxWidth) &&
                values[1] != null && double.TryParse(values[1].ToString(), out minWidth) &&
                values[2] != null && int.TryParse(values[2].ToString(), out multiplier))
            {
                switch (multiplier)
                {
                    case 1:
                        resultWidth = minWidth;
                        break;
                    case 3:
                        resultWidth = minWidth * 3.0;
                        break;
                    case 5:
                        resultWidth = minWidth * 5.0;
                        break;
                    default:
                        break;
                }
                // make sure that posized does not exceed the maxWidth
                if( resultWidth> maxWidth)
                {
                    resultWidth = maxWidth;
                }
            }
            return resultWidth;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
