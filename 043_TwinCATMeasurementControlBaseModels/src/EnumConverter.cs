using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace TwinCAT.Measurement.ControlBaseModels
{
    /// <summary>
    /// Shows the values of an enum by the texts of ValueDictionary and offers exactly those values.
    /// </summary>
    public class EnumConverter<T> : TypeConverter where T : struct
    {
        protected Dictionary<T, string> ValueDictionary { get; } = new Dictionary<T, string>();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // The cast to T? makes an unmatched text give null rather than default(T), which
                // may itself be a member. If two entries share a text, the first one found wins.
                var match = ValueDictionary.Where(x => x.Value == text).Select(x => (T?)x.Key).FirstOrDefault();
                if (match.HasValue)
                    return match.Value;
                // Falls back to the member name, so a key without a text, which ConvertTo writes
                // by its name, reads back. Enum.TryParse also accepts numeric text.
                if (Enum.TryParse(text, out T parsed))
                    return parsed;
                throw new FormatException(string.Format("'{0}' is no value of {1}.", text, typeof(T).Name));
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is T key)
                return ValueDictionary.TryGetValue(key, out var text) ? text : key.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Only the keys of ValueDictionary are offered. Because the list is exclusive, a
            // property grid allows no member that lacks an entry.
            return new StandardValuesCollection(ValueDictionary.Keys.ToArray());
        }
    }
}
