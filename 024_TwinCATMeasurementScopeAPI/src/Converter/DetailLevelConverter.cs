using System;
using System.ComponentModel;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Providse a standardizes string equivalent for a <see cref="ScopeViewDetailLevel"/>
    /// </summary>
    public class DetailLevelConverter : EnumConverter<ScopeViewDetailLevel>
    {
        public DetailLevelConverter() : base()
        {
            ValueDictionary.Add(ScopeViewDetailLevel.Default, Resource.DetailLevel_Default);
            ValueDictionary.Add(ScopeViewDetailLevel.ExtendedXYOnly, Resource.DetailLevel_ExtendedXYOnly);
            ValueDictionary.Add(ScopeViewDetailLevel.Extended, Resource.DetailLevel_Extended);
        }

        /// <summary>
        /// Allows values beyond the offered standard values
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

        /// <summary>
        /// Tried to convert the given raw string to a <see cref="ScopeViewDetailLevel"/>
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            // FullAly is handled outside the dictionary, so it is never offered in the list but
            // can still be typed (case-insensitive).
            if ((value as string)?.ToUpper() == "FULLALY")
            {
                return ScopeViewDetailLevel.FullAly;
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Tries to convert a valid <see cref="ScopeViewDetailLevel"/> to a given type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // The round trip uses the fixed text "FULLALY" rather than a resource, so it matches
            // ConvertFrom in every language.
            if (value is ScopeViewDetailLevel scopeViewDetailLevel && 
                scopeViewDetailLevel == ScopeViewDetailLevel.FullAly)
            {
                return "FULLALY";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
