/*
 * Binding converter that subtracts the numeric binding parameter from the bound value, parsing
 * both with the binding culture; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SubstractConverter : IValueConverter
    {
        /// <summary>
        /// Returns 0.0 when the value or parameter is null or the value does not parse, and the
        /// value unchanged when only the parameter fails: value 10 with parameter 3 gives 7.0, and
        /// with parameter "abc" gives 10.0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0.0;
            if ((parameter != null) && (value != null))
            {
                if (double.TryParse(System.Convert.ToString(value, culture), NumberStyles.Any, culture, out result))
                {

                    double valueToSubstract = 0.0;
                    if (double.TryParse(parameter.ToString(), NumberStyles.Any, culture, out valueToSubstract))
                    {
                        result -= valueToSubstract;
                    }
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
