/*
 * Turns a MarkerType flag value into a comma-separated list of the names of enum members whose
 * bits are all set. A zero value gives the localized invisible label, and other value types fall
 * back to StringConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Converts a <see cref="MarkerType"/> to a string.
    /// </summary>
    public class MarkerTypeConverter : StringConverter
    {
        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is MarkerType)
            {
                MarkerType markerType = (MarkerType)value;
                if (markerType == 0)
                {
                    return Properties.Resource.MarkerTypeConverter_ConvertTo_Invisible;
                }
                var stringBuilder = new StringBuilder();
                // Enum.GetValues returns members sorted by value, so names appear in that order. A
                // member made of several bits is also listed when all its bits are present.
                var values = Enum.GetValues(typeof(MarkerType));
                foreach (var value1 in values)
                {
                    if ((MarkerType)value1 != MarkerType.None && (markerType & (MarkerType)value1) == (MarkerType)value1)
                    {
                        if (stringBuilder.Length > 0)
                        {
                            stringBuilder.Append(", ");
                        }
                        // Names come from the enum's ToString, so they are identifiers, not
                        // localized text.
                        stringBuilder.Append(value1.ToString());
                    }
                }
                return stringBuilder.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
