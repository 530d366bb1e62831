/*
 * Turns a double into label text: an exact key in an optional dictionary wins, otherwise the value
 * is formatted by its LabelFormatType and format string. The constructor stores type, format
 * string and dictionary before rendering the default value into SampleString, since ValueToText
 * reads all three. Large numeric values go through one ValueLabelFormatter shared by all
 * instances, while time, date and fixed-decimal types use standard .NET formatting.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Describes a Label number format which can either be 
    /// random (character based) or custom number format or a position label
    /// based on a dictionary.
    /// </summary>
    public class LabelFormat
    {
        /// <summary>
        /// Static, so its mask table is built once; it is also the provider that
        /// ValueLabelFormatter.Format accepts, see ValueToText.
        /// </summary>
        static ValueLabelFormatter ValueFormatter = new ValueLabelFormatter();

        private LabelFormatType type;
        private string formatString;
        private string sampleString;
        private Dictionary<double, string> labelDictionary;
        bool useDictionary;

        internal LabelFormat(LabelFormatType type, string formatString, double defaultValue, Dictionary<double, string> labelDict = null)
        {
            this.type = type;
            this.formatString = formatString;
            // Set through the property so UseDictionary is recomputed.
            this.LabelDictionary = labelDict;
            sampleString = ValueToText(defaultValue);
        }

        public LabelFormatType Type
        { get { return type; } }

        public string FormatString
        {
            get { return formatString; }
        }

        public string SampleString
        {
            get { return sampleString; }
            set { sampleString = value; }
        }

        internal Dictionary<double, string> LabelDictionary
        {
            get { return labelDictionary; }
            set 
            { 
                labelDictionary = value;
                UseDictionary = labelDictionary != null && labelDictionary.Count > 0;
            }
        }

        internal bool UseDictionary
        { 
            get { return useDictionary; } 
            private set {  useDictionary = value; }
        }

        public static bool operator ==(LabelFormat fm1, LabelFormat fm2)
        {
            // Object casts compare references without re-entering this operator; two nulls are
            // equal.
            if (((object)fm1) == null)
                return ((object)fm2) == null;
            return fm1.Equals(fm2);
        }

        public static bool operator !=(LabelFormat fm1, LabelFormat fm2)
        {
            if (((object)fm1) == null)
                return ((object)fm2) != null;
            return !fm1.Equals(fm2);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is LabelFormat))
                return false;
            if (this.type != (obj as LabelFormat).type)
                return false;
            if (this.formatString != (obj as LabelFormat).formatString)
                return false;
            // Dictionaries match only by reference, not by content.
            if (this.labelDictionary != (obj as LabelFormat).labelDictionary)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal string ValueToText(double value)
        {
            // Needs an exact double key: 1.0000001 does not find a label stored under 1.0.
            if (UseDictionary && labelDictionary.ContainsKey(value))
                return labelDictionary[value];

            switch(Type)
            {
                case LabelFormatType.NumericShort:
                    return value.ToString(FormatString, ValueFormatter);

                case LabelFormatType.NumericLarge:
                    // Format returns null unless the provider is this same formatter instance.
                    return ValueFormatter.Format(FormatString, value, ValueFormatter);

                case LabelFormatType.TimeSpan:
                    // The value is taken as 100 ns ticks with the fraction truncated: for
                    // 15,000,000 ticks, {3} seconds is 1, {4} milliseconds 500, {5} total
                    // milliseconds 1500 and {6} 1,500,000.
                    TimeSpan span = new TimeSpan((long)value);
                    return string.Format(
                        FormatString,
                        span.Days,
                        span.Hours,
                        span.Minutes,
                        span.Seconds,
                        span.Milliseconds,
                        span.TotalMilliseconds,
                        span.TotalMilliseconds * 1000.0
                    );

                case LabelFormatType.DateTime:
                case LabelFormatType.DateTimeCustomFormat:
                    // FromFileTime rejects negative input, so NaN and negatives fall back to 0,
                    // the file-time epoch.
                    if (double.IsNaN(value) || value < 0)
                        value = 0;
                    DateTime sampleTime = DateTime.FromFileTime((long)value);
                    return sampleTime.ToString(FormatString);

                case LabelFormatType.NumericNonScientific:
                    int decimalDigits;
                    // The format string is the decimal count, or 4 if it is not an integer: "2"
                    // gives "0.##", so 3.14159 shows as 3.14 and 3.0 as 3.
                    if (!int.TryParse(formatString, out decimalDigits))
                        decimalDigits = 4;
                    return value.ToString("0." + new string('#', decimalDigits));
            }
            return null;
        }
    }
    
}
