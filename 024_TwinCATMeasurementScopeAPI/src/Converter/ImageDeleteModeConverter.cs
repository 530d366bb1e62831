/*
 * Converts ImagesAutoDeleteMode values to localized friendly names and back through one
 * dictionary. The five mapped modes are offered as the only choices. The grid shows each offered
 * value through ConvertTo, and typed or picked text returns to a mode through ConvertFrom. Text
 * that matches no name maps to SameSettingLikeData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    class ImageDeleteModeConverter : EnumConverter
    {
        /// <summary>
        /// Per-instance map from each supported mode to its localized name; its keys are also the
        /// standard values.
        /// </summary>
        private Dictionary<ImagesAutoDeleteMode, string> friendlyNames = new Dictionary<ImagesAutoDeleteMode, string>();

        public ImageDeleteModeConverter() : base(typeof(TriggerEventAction))
        {
            friendlyNames.Add(ImagesAutoDeleteMode.Capacity, Resource.ImageDeleteModeConverter_FriendlyNames_Capacity);
            friendlyNames.Add(ImagesAutoDeleteMode.CapacityOrOlderThan, Resource.ImageDeleteModeConverter_FriendlyNames_CapacityOrOlderThan);
            friendlyNames.Add(ImagesAutoDeleteMode.Disabled, Resource.ImageDeleteModeConverter_FriendlyNames_Disabled);
            friendlyNames.Add(ImagesAutoDeleteMode.OlderThan, Resource.ImageDeleteModeConverter_FriendlyNames__OlderThan);
            friendlyNames.Add(ImagesAutoDeleteMode.SameSettingLikeData, Resource.ImageDeleteModeConverter_FriendlyNames_SameSettingsLikeData);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Offers enum values, not names; the grid shows each one through ConvertTo.
            return new StandardValuesCollection(friendlyNames.Keys);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is ImagesAutoDeleteMode imageDeleteModeValue)
            {
                if (friendlyNames.ContainsKey(imageDeleteModeValue))
                {
                    return friendlyNames[imageDeleteModeValue];
                }
            }
            // Values outside the map, or values that are not an ImagesAutoDeleteMode, yield null.
            return default;
        }

        public override object ConvertFrom(ITypeDescriptorContext context,System.Globalization.CultureInfo culture, Object value)
        {
            if (value is string strValue && !string.IsNullOrEmpty(strValue))
            {
                // Matching is exact and case-sensitive against the localized names, so text in
                // another language or casing falls back to SameSettingLikeData.
                if (friendlyNames.ContainsValue(strValue))
                {
                    foreach (var item in friendlyNames)
                    {
                        if (item.Value.Equals(strValue))
                        {
                            return item.Key;
                        }
                    }
                }
            }
            return ImagesAutoDeleteMode.SameSettingLikeData;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(ImagesAutoDeleteMode) || destinationType == typeof(string);
    }

}
