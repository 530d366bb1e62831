using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A human readable text with the locale it is written in.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class LocalizedText : IFormattable, ICloneable
    {
        public LocalizedText() { }

        public LocalizedText(string text) { Text = text; }

        public LocalizedText(string locale, string text) { Locale = locale; Text = text; }

        [DataMember(Name = "Locale", Order = 1, IsRequired = false)]
        public string Locale { get; set; }

        [DataMember(Name = "Text", Order = 2, IsRequired = false)]
        public string Text { get; set; }

        public static bool IsNullOrEmpty(LocalizedText value)
        {
            // Only Text is checked, so a value with a locale but no text counts as empty.
            return value == null || String.IsNullOrEmpty(value.Text);
        }

        public static readonly LocalizedText Null = new LocalizedText();

        public override bool Equals(object obj)
        {
            LocalizedText other = obj as LocalizedText;
            // A string is compared with Text alone and the locale is ignored. A value with locale
            // "en" and text "Run" equals "Run".
            if (other == null) return obj is string ? Text == (string)obj : false;
            return Locale == other.Locale && Text == other.Text;
        }

        public override int GetHashCode()
        {
            // Null parts hash as empty strings, and values that Equals treats as equal still get
            // equal hashes.
            return (Locale ?? String.Empty).GetHashCode() ^ (Text ?? String.Empty).GetHashCode();
        }

        public override string ToString() { return Text; }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only the default format is accepted.
            if (!String.IsNullOrEmpty(format)) throw new FormatException();
            return Text;
        }

        public object Clone() { return new LocalizedText(Locale, Text); }

        /// <summary>
        /// The converted text has a null locale.
        /// </summary>
        public static implicit operator LocalizedText(string text) { return new LocalizedText(text); }
    }
}
