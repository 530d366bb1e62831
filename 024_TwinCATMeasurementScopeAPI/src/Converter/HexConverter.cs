/*
 * Shows uint and ulong properties as hexadecimal text through ConvertHelper and parses text back.
 * The parser is picked from the declared type of the edited property, which is read through
 * context.PropertyDescriptor. Any other value type is handed to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using TwinCAT.Measurement.Scope.API.Helper;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Provides Hex-Conversion for uint and ulong observed Properties
    /// </summary>
    public class HexConverter : TypeConverter
    {
        /// <summary>
        /// Only string is valid conversion type
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            => typeof(string) == destinationType;

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is uint || value is ulong)
                return ConvertHelper.ParseNumericToHexString(value, 1);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Solely string as convert-type-from is valid
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => typeof(string) == sourceType;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string strValue)
            {
                try
                {
                    // The parser is chosen by the property's declared type, so a UInt32 property
                    // only takes text the uint parser accepts.
                    if (context.PropertyDescriptor.PropertyType.Name == nameof(UInt32))
                    {
                        if (ConvertHelper.TryParseStringToUint(strValue, out uint uintValue))
                        {
                            return uintValue;
                        }
                    }
                    else if (context.PropertyDescriptor.PropertyType.Name == nameof(UInt64))
                    {
                        if (ConvertHelper.TryParseStringToUlong(strValue, out ulong uLongValue))
                        {
                            return uLongValue;
                        }
                    }
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                }
            }

            // Reached when the type is neither, when parsing fails, or when an exception is
            // swallowed, for example with a null context. The base TypeConverter then raises
            // NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }

    }
}
