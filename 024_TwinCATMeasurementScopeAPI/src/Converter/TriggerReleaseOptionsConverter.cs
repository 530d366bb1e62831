/*
 * Shows the two edge options of TriggerReleaseOptions under localized names. The drop-down list
 * and the name list are built once in the constructor and never change. A name is looked up by
 * using the option's numeric value as a list index, and a parsed name is turned back into an
 * option through the same index.
 */
namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using Communications = TwinCAT.Scope2.Communications;

    internal class TriggerReleaseOptionsConverter : EnumConverter
    {
        readonly TypeConverter.StandardValuesCollection svc;
        readonly List<string> FriendlyNames;

        public TriggerReleaseOptionsConverter()
            : base(typeof(Communications.TriggerReleaseOptions))
        {
            // Only these two values are offered, and GetStandardValuesExclusive keeps the grid
            // from accepting others.
            svc = new StandardValuesCollection(new[] {
                    Communications.TriggerReleaseOptions.RisingEdge,
                    Communications.TriggerReleaseOptions.FallingEdge
                    });

            // Position n must hold the name of the option whose numeric value is n, because
            // ConvertTo and ConvertFrom index this list by that value.
            FriendlyNames = new List<string>
            {
                Properties.Resource.TriggerReleaseOptionsConverter_FriendlyNames_Rising_Edge,
                Properties.Resource.TriggerReleaseOptionsConverter_FriendlyNames_Falling_Edge
            };
        }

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
            if (value is Communications.TriggerReleaseOptions)
            {
                Communications.TriggerReleaseOptions Opt = (Communications.TriggerReleaseOptions)value;

                int Index = (int)Opt;

                // Example: an option with numeric value 1 returns the second name, while a value
                // of 2 or more falls back to the enum's own name.
                if (Index < FriendlyNames.Count)
                {
                    return FriendlyNames[Index];
                }

                return Opt.ToString();
            }

            // Any input that is not a TriggerReleaseOptions returns the first name.
            return FriendlyNames[0];
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string strValue = value as string;

            if (strValue != null && !string.IsNullOrEmpty(strValue))
            {
                int Index = FriendlyNames.IndexOf(strValue);
                if (Index >= 0)
                {
                    // IndexOf compares case-sensitively; a match at position 1 casts back to the
                    // option whose value is 1.
                    return (Communications.TriggerReleaseOptions)Index;
                }
            }

            // Unknown, null or empty text becomes RisingEdge.
            return Communications.TriggerReleaseOptions.RisingEdge;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(Communications.TriggerReleaseOptions) || destinationType == typeof(string);
        }
    }
}
