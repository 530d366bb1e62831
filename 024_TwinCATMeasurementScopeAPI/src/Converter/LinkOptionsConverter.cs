/*
 * Offers AND and OR of ConditionLinkOptions as the only choices for a grid property. Text is
 * converted to the enum when it parses and is otherwise handed back by the StringConverter base.
 */
using System;
using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class LinkOptionsConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ConditionLinkOptions[] ta = { ConditionLinkOptions.AND, ConditionLinkOptions.OR };
            return new StandardValuesCollection(ta);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric text. An unparsed
            // string goes to the base, which returns it unchanged.
            if (value is string strValue && Enum.TryParse<ConditionLinkOptions>(strValue,out var convertValue))
            {
                return convertValue;
            }
            return base.ConvertFrom(context, culture,value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is ConditionLinkOptions)
                return ((ConditionLinkOptions)value).ToString();
            else
                return base.ConvertTo(context,culture, value, destinationType);
        }
    }
}
