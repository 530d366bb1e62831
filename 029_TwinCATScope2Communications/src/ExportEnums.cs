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
        DataBaseServer = 6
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
        All = StandardBIN | Unit | UnitScaleFactor | UnitOffset
    }

    /// <summary>
    /// Column separator of a CSV export; each value is the separator's character code, and any
    /// other character code stands for itself.
    /// </summary>
    public enum CSVSeperator : int
    {
        Tab = '\t',
        Blank = ' ',
        Comma = ',',
        Semicolon = ';',
        Colon = ':'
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
        public static char ToChar(CSVSeperator seperator)
        {
            return (char)seperator;
        }

        public static CSVSeperator SeperatorFromChar(char seperator)
        {
            return (CSVSeperator)seperator;
        }

        /// <summary>
        /// A named separator is written by its name, any other by its character.
        /// </summary>
        public static string ConverterToString(CSVSeperator seperator)
        {
            return Enum.IsDefined(typeof(CSVSeperator), seperator) ? seperator.ToString() : ToChar(seperator).ToString();
        }

        /// <summary>
        /// Reads what ConverterToString writes; empty or unknown text gives Tab.
        /// </summary>
        public static CSVSeperator SeperatorFromString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value.Length == 1)
                return SeperatorFromChar(value[0]);
            if (Enum.TryParse(value, true, out CSVSeperator seperator) && Enum.IsDefined(typeof(CSVSeperator), seperator))
                return seperator;
            return CSVSeperator.Tab;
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
    }
}
