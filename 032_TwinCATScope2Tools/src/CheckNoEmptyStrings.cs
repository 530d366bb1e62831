/*
 * A WPF multi-binding converter that yields true only when every bound value is a non-empty
 * string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TwinCAT.Scope2.Tools
{
    public class CheckNoEmptyStrings : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return false;
            }
            // Any null, non-string or empty entry returns false at once; this includes
            // DependencyProperty.UnsetValue while a binding is unresolved. An empty values array
            // skips the loop and gives true.
            foreach (object val in values)
            {
                string s = val as string;
                if (s != null)
                {
                    if (string.IsNullOrEmpty(s))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The converter is one-way only, so converting back just returns null.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
