using System;
using System.ComponentModel;
using System.Globalization;


namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Container class for converting and editing single runmode properties
    /// </summary>
    /// <seealso cref="RunMode" />
    public class RunModeConverter : System.ComponentModel.EnumConverter
    {
        StandardValuesCollection svc;
        /// <summary>
        /// The order must match ClientStart then TrigerStart, since the indices are used for
        /// mapping.
        /// </summary>
        string[] FriendlyNames = { "User Start", "Trigger Start" };

        /// <summary>
        /// Default enum-converter for triggered and manual mode
        /// </summary>
        public RunModeConverter() : base(typeof(RunMode))
        {
            svc = new StandardValuesCollection(new RunMode[] { RunMode.ClientStart, RunMode.TrigerStart });
        }

        /// <summary>
        /// Overwritten method - includes values which are allowed (only two)
        /// </summary>
        /// <param name="context"> indicates [GetStandardValuesSupported] method is supported (true = supported)</param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Overwritten method - indicates allowed values
        /// </summary>
        /// <param name="context"> indicates [GetStandardValuesExclusive] method is supported (true = supported)</param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the editor offers only the list from GetStandardValues, with no free
            // text.
            return true;
        }

        /// <summary>
        /// Overwritten method - collects all values in <see cref="svc"/>
        /// </summary>
        /// <param name="context"> indicates [GetStandardValues] method is supported (true = supported)</param>
        /// <returns>all <see cref="RunMode"/> values in <see cref="svc"/></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return svc;
        }


        /// <summary>
        /// Converter: E.g be used for displays in pogrammes/ user-accessable components
        /// </summary>
        /// <param name="context"> indicates ConvertTo method is supported (true = supported)</param>
        /// <param name="culture">current language</param>
        /// <param name="value">value to convert</param>
        /// <param name="destinationType">indicates dataformat for conversion</param>
        /// <returns> the input value converted to the wished output-type</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any RunMode other than ClientStart shows as "Trigger Start"; non-RunMode input shows
            // as "User Start".
            if (value is RunMode)
            {
                if (((RunMode)value) == RunMode.ClientStart)
                    return FriendlyNames[0];
                else
                    return FriendlyNames[1];
            }
            // This returns a string even when destinationType is RunMode or another type.
            return FriendlyNames[0];
        }


        /// <summary>
        /// Converter: E.g be used for edits in pogrammes/ user-accessable components
        /// </summary>
        /// <param name="context"> indicates ConvertFrom method is supported (true = supported)</param>
        /// <param name="culture">current language</param>
        /// <param name="value">value to convert</param>
        /// <returns>the input value converted to the wished output-type</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is String && !String.IsNullOrEmpty((String)value))
            {
                // The match is exact and case-sensitive; any other non-empty text maps to
                // TrigerStart.
                if ((String)value == FriendlyNames[0])
                    return RunMode.ClientStart;
                else
                    return RunMode.TrigerStart;

            }
            // Null, empty and non-string input fall back to ClientStart.
            return RunMode.ClientStart;

        }

        /// <summary>
        /// Overwritten method - indicates if conversion from string type is possible
        /// </summary>
        /// <param name="context">indicates CanConvertFrom method is supported (true = supported)</param>
        /// <param name="sourceType">conversion source tyype</param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }


        /// <summary>
        /// Overwritten method - indicates if conversion to destinationType is possible
        /// </summary>
        /// <param name="context">indicates CanConvertTo method is supported (true = supported)</param>
        /// <param name="destinationType">conversion target type</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(RunMode) || destinationType == typeof(string));
        }
    }
}
