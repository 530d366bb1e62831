namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// shows timestamps (FILETIME type) in a human readable format
    /// </summary>
    public class TimeStampConverter : TypeConverter
    {
        private string BuildFormatString()
        {
            // The decimal separator comes from TimeNDateConversions, so the fraction after the
            // seconds matches the separator that tool uses; "FFFFFFF" drops trailing zeros of the
            // seven tick digits.
            return "dd/MM/yyyy HH:mm:ss" + TimeNDateConversions.DecimalSeparatorString + "FFFFFFF";
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(string) == destinationType;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is long)
            {
                long FileTime = (long)value;
                // The long is a Windows FILETIME; FromFileTime converts it to local time.
                return DateTime.FromFileTime(FileTime).ToString(BuildFormatString());
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string) == sourceType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string strValue = value as string;
            DateTime Dummy;

            // Parsing tries the fixed display format first, so a shown timestamp reads back with
            // the same day/month order; other input falls back to the current culture.
            if (strValue != null && (DateTime.TryParseExact(strValue, BuildFormatString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out Dummy) || DateTime.TryParse(strValue , out Dummy)))
            {
                return Dummy.ToFileTime();
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
