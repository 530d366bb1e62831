using System;
using System.IO;
using TwinCAT.Measurement.Export.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// Exports a recording to a CSV file through the CSV sink: a CSV table (see TableSource) or
    /// the symbols of an analytics folder (see iotexport), with the separator, decimal mark, time
    /// format and interpolation given; prints the file.
    /// </summary>
    public class CsvExportVerb : IVerb
    {
        public string Name => "csvexport";
        public string Usage => "<table.csv | analytics folder> <out.csv> <separator> <decimal mark> <FileTime|MS_SINCE_START> <None|Stair|Linear> [symbol...]";

        public int Run(string[] args)
        {
            var configuration = new CSVSinkConfiguration
            {
                DestinationPath = args[1],
                Seperator = args[2][0],
                DecimalMark = args[3],
                TimeFormat = (CSVSinkConfiguration.TimeStampFormat)Enum.Parse(typeof(CSVSinkConfiguration.TimeStampFormat), args[4]),
                Interpolation = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), args[5])
            };
            long start, end;
            using (ISource source = IotReadVerb.Open(args[0], args, 6, out start, out end))
            {
                if (!ExportRun.Run(source, configuration, start, end))
                    return 2;
            }
            Console.Write(File.ReadAllText(args[1]));
            Console.WriteLine();
            return 0;
        }
    }
}
