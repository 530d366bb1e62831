/*
 * Turns enum values into translated display strings and back, for use as type converters. Each
 * concrete converter lists one resource key per enum value, and LocalizedEnumConverter translates
 * that key through CultureHelperBasic when converting to a string. Converting from a string
 * compares it with the translations in the requested culture, then in every other supported
 * culture, then tries an integer, and otherwise hands the string back unchanged.
 */
namespace Privalix.TcDriveCommon.Culture
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;

    public class DecimalSeperatorConverter : LocalizedEnumConverter<DecimalSeperatorEnum>
    {
        public DecimalSeperatorConverter() { }

        protected override IReadOnlyDictionary<DecimalSeperatorEnum, string> ConversionTable
        {
            get
            {
                return table;
            }
        }
        /// <summary>
        /// UseVSsetting shares its resource key with the UseVSculture entry of
        /// ValidCultureConverter.
        /// </summary>
        private static Dictionary<DecimalSeperatorEnum, string> table = new Dictionary<DecimalSeperatorEnum, string>
        {
            { DecimalSeperatorEnum.UseVSsetting, "Language_UseVS" },
            { DecimalSeperatorEnum.UseOsSetting, "UseOsSetting" },
            { DecimalSeperatorEnum.Comma, "Comma" },
            { DecimalSeperatorEnum.Point, "Point" }
        };
    }
    public abstract class LocalizedEnumConverter<T> : EnumConverter
        where T : struct, IComparable, IConvertible, IFormattable
    {
        protected abstract IReadOnlyDictionary<T, string> ConversionTable { get; }

        public LocalizedEnumConverter()
            : base(typeof(T))
        {
        }

        /// <summary>
        /// Throws KeyNotFoundException when value has no entry in ConversionTable.
        /// </summary>
        public string ConvertTo(T value, CultureInfo culture)
        {
            return CultureHelperBasic.Inst.GetTranslation(ConversionTable[value], culture);
        }

        public string GetTranslationKey(T value)
        {
            return ConversionTable[value];
        }

        /// <summary>
        /// For example, with culture de-DE a German display text matches in the first loop, while
        /// an English text entered under de-DE still matches in the second. A numeric string such
        /// as "2" is returned cast to T; any other unmatched string is returned as the string
        /// itself, not as T.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                foreach (var elem in ConversionTable)
                {
                    if (CultureHelperBasic.Inst.GetTranslation(elem.Value, culture) == (string)value)
                    {
                        return elem.Key;
                    }
                }

                foreach (var elem in ConversionTable)
                {
                    foreach (var cult in CultureHelperBase.SupportedCultures)
                    {
                        // Skipping the requested culture avoids repeating the first loop's
                        // comparisons; the check compares references.
                        if (cult != culture && CultureHelperBasic.Inst.GetTranslation(elem.Value, cult) == (string)value)
                        {
                            return elem.Key;
                        }
                    }
                }

                int intV;
                if (int.TryParse((string)value, out intV))
                {
                    return (T)(object)intV;
                }

                return value;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The value is cast to T before the destination type is checked, so a non-T value
            // fails even when the base converter would handle the destination type.
            var val = (T)value;
            if (destinationType == typeof(string))
            {
                return ConvertTo(val, culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class ValidCultureConverter : LocalizedEnumConverter<ValidCulturesEnum>
    {
        protected override IReadOnlyDictionary<ValidCulturesEnum, string> ConversionTable
        {
            get
            {
                return table;
            }
        }
        private static Dictionary<ValidCulturesEnum, string> table = new Dictionary<ValidCulturesEnum, string>
        {
            { ValidCulturesEnum.UseVSculture, "Language_UseVS" },
            { ValidCulturesEnum.deDE, "Language_de_DE" },
            { ValidCulturesEnum.enUS, "Language_en_US" }
        };
    }
}
