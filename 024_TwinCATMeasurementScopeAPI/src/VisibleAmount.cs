/*
 * Displays and parses a count of visible samples, using fixed labels for eight preset counts and a
 * formatted show-last text for any other count. Two index-aligned lists tie each preset to its
 * label. ConvertTo looks up a number's label, and ConvertFrom looks up a label's number, otherwise
 * parsing a number after an optional show-last prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts number of visible samples to string differently for different default values.
    /// </summary>
    public class VisibleAmount : TypeConverter
    {
        /// <summary>
        /// Position i here matches position i in visibleAmounts, so -1 pairs with show-all and 0
        /// with hide-all. Both lists must keep equal length and order.
        /// </summary>
        private readonly List<int> defaultValues = new List<int> { -1, 0, 1, 2, 5, 10, 20, 50 };
        private readonly List<string> visibleAmounts = new List<string> { Properties.Resource.VisibleAmount_visibleAmounts_Show_All, Properties.Resource.VisibleAmount_visibleAmounts_Hide_all, Properties.Resource.VisibleAmount_visibleAmounts_Show_Last, Properties.Resource.VisibleAmount_visibleAmounts_Show_Last_2, Properties.Resource.VisibleAmount_visibleAmounts_Show_Last_5, Properties.Resource.VisibleAmount_visibleAmounts_Show_Last_10, Properties.Resource.VisibleAmount_visibleAmounts_Show_Last_20, Properties.Resource.VisibleAmount_visibleAmounts_Show_Last_50 };

        /// <inheritdoc/>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        /// <inheritdoc/>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Non-exclusive, so counts outside the presets may be typed in.
            return false;
        }
        /// <inheritdoc/>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(this.defaultValues);
        }
        /// <inheritdoc/>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (value is int)
            {
                int amount = (int)value;
                if (destinationType == typeof(string))
                {
                    if (this.defaultValues.Contains(amount))
                    {
                        return this.visibleAmounts[this.defaultValues.IndexOf(amount)];
                    }
                    // A count outside the presets, such as 7, is formatted into the show-last
                    // template.
                    return string.Format(Properties.Resource.VisibleAmount_ConvertTo_Show_Last__0_, amount);
                }
            }
            // A string value bound for string is returned unchanged. The value must be non-null to
            // reach this check.
            if (destinationType == typeof(string) && destinationType == value.GetType())
            {
                return value;
            }
            // Every other case, including an int with a non-string target, yields -1.
            return -1;
        }
        /// <inheritdoc/>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string from = value as string;
            if (from != null)
            {
                // An exact, case-sensitive match against the preset labels is tried first, so the
                // bare show-last label maps to 1.
                if (this.visibleAmounts.Contains(from))
                {
                    return this.defaultValues[this.visibleAmounts.IndexOf(from)];
                }
                // The prefix test ignores case, and the prefix is removed by the label's length.
                // For example, the label plus " 7" leaves " 7", which int.TryParse reads as 7
                // because surrounding white space is allowed.
                if (from.ToUpper().StartsWith(Properties.Resource.VisibleAmount_visibleAmounts_Show_Last.ToUpper()))
                {
                    from = from.Remove(0, Properties.Resource.VisibleAmount_visibleAmounts_Show_Last.Length);
                }
                int amount;
                if (int.TryParse(from, out amount))
                {
                    return amount;
                }
            }
            // Text that cannot be parsed is returned unchanged as the original object.
            return value;
        }
        /// <inheritdoc/>
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return destinationType == typeof(string);
        }
        /// <inheritdoc/>
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof(string);
        }
    }
}
