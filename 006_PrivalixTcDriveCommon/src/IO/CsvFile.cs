using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Privalix.TcDriveCommon.IO
{
    /// <summary>
    /// How a CSV file is written and read: column separator, culture of the numbers and whether
    /// the first line holds the column names.
    /// </summary>
    public class CsvFileSettings
    {
        public CsvSeperator Seperator { get; set; } = CsvSeperator.Comma;

        public CultureInfo CultInfo { get; set; } = CultureInfo.InvariantCulture;

        public bool UseHeaderLine { get; set; }

        /// <summary>The character of the column separator.</summary>
        internal char SeperatorChar
        {
            get
            {
                switch (Seperator)
                {
                    case CsvSeperator.Blank: return ' ';
                    case CsvSeperator.Tab: return '\t';
                    case CsvSeperator.Semicolon: return ';';
                    default: return ',';
                }
            }
        }
    }

    /// <summary>One line of a CSV file: its cells as text.</summary>
    public class CsvLine : List<string>
    {
        public CsvLine() { }

        public CsvLine(IEnumerable<string> cells) : base(cells) { }
    }

    /// <summary>
    /// The data lines of a CSV file, with its optional header line.
    /// </summary>
    public class CsvFile : List<CsvLine>
    {
        public CsvFile(CsvFileSettings settings)
        {
            Settings = settings ?? new CsvFileSettings();
        }

        public CsvFileSettings Settings { get; }

        /// <summary>The column names, the first line of the file when the settings use a header line.</summary>
        public CsvLine HeaderLine { get; } = new CsvLine();

        /// <summary>Reads a CSV file; with a header line in the settings the first line gives the column names.</summary>
        public static CsvFile loadFile(string filename, CsvFileSettings settings)
        {
            var file = new CsvFile(settings);
            var lines = File.ReadAllLines(filename).Where(l => l.Length > 0).ToList();
            if (file.Settings.UseHeaderLine && lines.Count > 0)
            {
                file.HeaderLine.AddRange(lines[0].Split(file.Settings.SeperatorChar));
                lines.RemoveAt(0);
            }
            file.AddRange(lines.Select(l => new CsvLine(l.Split(file.Settings.SeperatorChar))));
            return file;
        }
    }
}
