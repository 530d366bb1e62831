using System;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// The export formats; each has its FormatProperties class.
    /// </summary>
    public enum ExportFormat
    {
        CSV = 0,
        BIN = 1,
        DAT = 2,
        TDMS = 3,
        SVD = 4,
        Event = 5,
        DataBaseServer = 6,
        JPEG = 7,
        /// <summary>Analytics (IoT) data files, as the Data Scout export writes them.</summary>
        ADS5B61 = 8,
    }

    /// <summary>
    /// The header lines written for each channel. StandardBIN is the binary format's default,
    /// All adds the unit lines; XYScaling is an option and not a header line.
    /// </summary>
    [Flags]
    public enum HeaderKonfig : int
    {
        None = 0,
        Name = 0x1,
        NetID = 0x2,
        Port = 0x4,
        SampleTime = 0x8,
        SymbolBased = 0x10,
        SymbolName = 0x20,
        SymbolComment = 0x40,
        IndexGroup = 0x80,
        IndexOffset = 0x100,
        DataType = 0x200,
        VariableSize = 0x400,
        ScaleFactor = 0x800,
        Offset = 0x1000,
        BitMask = 0x2000,
        Unit = 0x4000,
        UnitScaleFactor = 0x8000,
        UnitOffset = 0x10000,
        XYScaling = 0x20000,
        StandardBIN = Name | NetID | Port | SampleTime | SymbolBased | SymbolName | SymbolComment | IndexGroup
            | IndexOffset | DataType | VariableSize | ScaleFactor | Offset | BitMask,
        All = StandardBIN | Unit | UnitScaleFactor | UnitOffset,
        /// <summary>Marks a header chosen column by column (no preset) in the export pages.</summary>
        Custom = int.MaxValue
    }

    /// <summary>
    /// Column separator of a CSV export.
    /// </summary>
    public enum CSVSeperator : int
    {
        Tab = 0,
        Semicolon = 1,
        Comma = 2,
        Colon = 3,
        Blank = 4
    }

    /// <summary>
    /// Which of a group (e.g. the marker tables) an export includes.
    /// </summary>
    public enum GroupSelect
    {
        None = 0,
        Selected = 1,
        All = 2
    }

    /// <summary>
    /// Layout of the samples handed to an export event: one row or one column per sample.
    /// </summary>
    public enum ExportEventMode
    {
        RowPerSample = 0,
        ColumnPerSample = 1
    }

    public static class CSVSeperatorHelper
    {
        private static readonly char[] Chars = { '\t', ';', ',', ':', ' ' };
        /// <summary>A separator that is none of the named ones holds its character above this value.</summary>
        private const int CustomBase = 0x100;

        public static char ToChar(this CSVSeperator seperator)
        {
            if (IsCustom(seperator))
                return (char)((int)seperator - CustomBase);
            return (int)seperator >= 0 && (int)seperator < Chars.Length ? Chars[(int)seperator] : Chars[0];
        }

        /// <summary>
        /// A character that is none of the separators gives Tab.
        /// </summary>
        public static CSVSeperator SeperatorFromChar(char seperator)
        {
            int index = Array.IndexOf(Chars, seperator);
            return index < 0 ? CSVSeperator.Tab : (CSVSeperator)index;
        }

        public static bool IsTab(this CSVSeperator s) => s == CSVSeperator.Tab;
        public static bool IsSemicolon(this CSVSeperator s) => s == CSVSeperator.Semicolon;
        public static bool IsComma(this CSVSeperator s) => s == CSVSeperator.Comma;
        public static bool IsColon(this CSVSeperator s) => s == CSVSeperator.Colon;
        public static bool IsBlank(this CSVSeperator s) => s == CSVSeperator.Blank;
        public static bool IsCustom(this CSVSeperator s) => (int)s > CustomBase;

        /// <summary>
        /// The first character of a separator typed by the user: a named separator, or a custom one.
        /// </summary>
        public static CSVSeperator SeperatorFromCustomString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return CSVSeperator.Tab;
            return Array.IndexOf(Chars, value[0]) >= 0 ? SeperatorFromChar(value[0]) : (CSVSeperator)(CustomBase + value[0]);
        }

        public static string ConverterToString(CSVSeperator seperator)
        {
            return SeperatorFromChar(ToChar(seperator)).ToString();
        }

        /// <summary>
        /// Reads a separator's name, as ConverterToString writes it, or its character; other
        /// text gives Tab.
        /// </summary>
        public static CSVSeperator SeperatorFromString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.Length == 1)
                return SeperatorFromChar(value[0]);
            return Enum.TryParse(value, true, out CSVSeperator seperator) && Enum.IsDefined(typeof(CSVSeperator), seperator)
                ? seperator : CSVSeperator.Tab;
        }
    }

    public static class ExportEnumHelper
    {
        /// <summary>
        /// Excluding doubled time stamps writes one time column per sample time.
        /// </summary>
        public static Timelines TimelinesFromExclude(bool excludeDoubleTimestamp)
        {
            return excludeDoubleTimestamp ? Timelines.OnePerSampleTime : Timelines.All;
        }

        /// <summary>
        /// A header that is none of the presets (no header, the standard or the full one).
        /// </summary>
        public static bool IsCustom(HeaderKonfig config)
        {
            return config != HeaderKonfig.None && config != HeaderKonfig.StandardBIN && config != HeaderKonfig.All;
        }
    }
}
