namespace CalreTra.TcDriveManagerLib
{
    using System.Globalization;
    using Strings = Culture.Strings;

    /// <summary>
    /// the preview object
    /// </summary>
    public class AxisMainResultPreviewItem
    {

        /// <summary>
        /// the parameter name
        /// </summary>
        public string Name = null;

        /// <summary>
        /// the parameter sub item name
        /// </summary>
        public string SubItemName = null;

        /// <summary>
        /// the parameter data
        /// </summary>
        public ParaData Para = null;

 
        /// <summary>
        /// the current value of the ads symbol
        /// </summary>
        public object CurrentValue = null;

        /// <summary>
        /// the enum text value of the current value
        /// </summary>
        public string CurrentValueEnumText = null;

        /// <summary>
        /// the new value
        /// </summary>
        public object NewValue = null;

        /// <summary>
        /// the enum text value of the new value
        /// </summary>
        public string NewValueEnumText = null;

        /// <summary>
        /// is true then this item will be checked in UI
        /// </summary>
        public bool CanSet;

        /// <summary>
        /// return the display string of the current value
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public string GetDisplayCurrentValue(CultureInfo culture)
        {
            if (CurrentValue != null)
            {
                // Floating values are formatted with the given culture so the decimal separator
                // matches the UI. Other types fall through to the default ToString, which uses the
                // current thread culture.
                if (CurrentValue is float)
                {
                    return ((float)CurrentValue).ToString(culture);
                }
                else if (CurrentValue is double)
                {
                    return ((double)CurrentValue).ToString(culture);
                }
                else
                {
                     // Non-floating values such as integers, enums and strings use their own
                     // ToString without the culture argument.
                     return CurrentValue.ToString();
                }
            }

            // Null means no value is known. Callers must handle null, not an empty string.
            return null;
        }


        /// <summary>
        /// return the display string of the new value
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public string GetDisplayNewValue(CultureInfo culture)
        {


            // Same formatting rules as the current value so that both columns are comparable in
            // the preview.
            if (NewValue != null)
            {
                if (NewValue is float)
                {
                    return  ((float)NewValue).ToString(culture);
                }
                else if (NewValue is double)
                {
                    return ((double)NewValue).ToString(culture);
                }
                else
                {
                    return NewValue.ToString();
                }


            }

            return null;
        }


        /// <summary>
        /// if the new value equals the current vlaue then true
        /// </summary>
        /// <returns></returns>
        public bool IsSameValue()
        {
            // Exactly one side null counts as different and both null counts as equal, so an
            // unread value never looks unchanged.
            if (CurrentValue == null && NewValue != null)
            {
                return false;
            }
            else if (CurrentValue != null && NewValue == null)
            {
                return false;
            }
            else if (CurrentValue == null && NewValue == null)
            {
                return true;
            }
            else if (CurrentValue != null && NewValue != null)
            {
                // The type of NewValue decides the comparison. CurrentValue is converted, so a
                // float current value against a double new value still compares numerically.
                if (NewValue is float || NewValue is double)
                {
                    // round to 2 decimal places due to float in enums are not that precise as the value is.
                    double currentVal = System.Math.Round(System.Convert.ToDouble(CurrentValue), 2);
                    double newVal = System.Math.Round(System.Convert.ToDouble(NewValue), 2);
                    // With two decimals, 1.004 and 0.996 both round to 1.00 and count as equal. A
                    // change smaller than about 0.005 is therefore treated as no change.
                    return currentVal == newVal;
                }
                else
                {
                    // Unboxing requires both objects to be boxed ulong exactly. Any other integer
                    // type, bool or string here throws InvalidCastException.
                    return (ulong)CurrentValue == (ulong)NewValue;
                }
            }
            else
            {
                return false;
            }
        }



    }
}
