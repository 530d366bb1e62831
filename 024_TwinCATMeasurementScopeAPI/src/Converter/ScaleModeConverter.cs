/*
 * Converts ScaleModes values to and from display strings for a property-grid dropdown, where
 * MinMax is shown as "Manual". ConvertFrom maps "Manual" back to MinMax and otherwise parses the
 * enum name, and ConvertTo renames only MinMax; every other case goes to StringConverter.
 * GetStandardValues fixes the dropdown to three modes, and the exclusive flag keeps the user to
 * that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class ScaleModeConverter : StringConverter
    {
        // Implementation of Drowpdown in Properties window
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        /// <summary>
        /// Returning true stops free-text entry, so ConvertFrom normally only receives strings
        /// produced from the standard values.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }

        #region Implementation of Conversion

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if(value is string stringValue)
            {
                // Checked before Enum.TryParse so the display label round-trips to MinMax no
                // matter what the enum's own names are.
                if(stringValue == "Manual")
                    return ScaleModes.MinMax;

                // Enum.TryParse is case-sensitive here and also accepts numeric strings. Anything
                // it rejects falls through to the base converter.
                if(Enum.TryParse(stringValue, out ScaleModes result))
                    return result;
            }

            // Otherwise use parent 
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if(value is ScaleModes scaleMode)
            {
                // Only MinMax gets a custom label. The other modes are rendered by the base
                // converter.
                if(scaleMode == ScaleModes.MinMax)
                    return "Manual";
            }
                   
            // Otherwise use parent 
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The list order sets the dropdown order, and only these three ScaleModes values are
            // offered.
            return new StandardValuesCollection(new List<ScaleModes> { ScaleModes.AutoGrowOnly, ScaleModes.MinMaxGrowOnly, ScaleModes.MinMax });
        }
        #endregion
    }

}
