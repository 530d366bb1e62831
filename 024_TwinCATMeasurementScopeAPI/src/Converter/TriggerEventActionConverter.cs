/*
 * Shows TriggerEventAction values under display names in a property grid and maps those names
 * back. Both directions match by position: the n-th value in Enum.GetValues order pairs with
 * FriendlyNames[n]. The drop-down offers whatever svc holds. Both fields must be set before any
 * conversion or standard-values call.
 */
namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Communications = TwinCAT.Scope2.Communications;

    internal partial class TriggerEventActionConverter : EnumConverter
    {
        /// <summary>
        /// Enum.GetValues returns values sorted by their underlying number, so this array must
        /// follow that numeric order, not the declaration order.
        /// </summary>
        string[] FriendlyNames;//This must correspond to the order of the enum values
        TypeConverter.StandardValuesCollection svc;

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        override public StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return svc;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Communications.TriggerEventAction)
            {
                int Index = 0;
                foreach (Communications.TriggerEventAction e in Enum.GetValues(typeof(Communications.TriggerEventAction)))
                {
                    if ((Communications.TriggerEventAction)value == e)
                    {
                        return FriendlyNames[Index];
                    }
                    Index++;
                }
            }

            // Input that is not a TriggerEventAction, or a value not among the defined members,
            // yields the first display name rather than an error.
            return FriendlyNames[0];
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string && !string.IsNullOrEmpty((string)value))
            {
                string friendlyName = (string)value;
                int Index = 0;

                foreach (Communications.TriggerEventAction e in Enum.GetValues(typeof(Communications.TriggerEventAction)))
                {
                    // If two display names are equal, the enum value that comes first in GetValues
                    // order wins.
                    if (friendlyName == FriendlyNames[Index])
                    {
                        return e;
                    }
                    Index++;
                }
            }

            // Null, empty or unknown names map to NONE instead of raising.
            return Communications.TriggerEventAction.NONE;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(Communications.TriggerEventAction) || destinationType == typeof(string);
        }
    }
}
