using System;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Measurement.Export.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// Exports a CSV table (see TableSource) to analytics files through the IoT file sink, a new
    /// data file after the given number of samples, with the compression and time stamps given;
    /// prints the data files, reads the folder back as a source and tells whether every value
    /// read back equals the table's.
    /// </summary>
    public class IotExportVerb : IVerb
    {
        public string Name => "iotexport";
        public string Usage => "<table.csv> <outdir> <max samples per file> [none|RLE|ZLIB|Gzip] [width] [AbsoluteTimestamps|RelativeTimestamps]";

        public int Run(string[] args)
        {
            // Missing options default to no compression, width 8 and absolute time stamps.
            // Enum.Parse is case-sensitive and throws on an unknown name.
            var configuration = new IotFileSinkConfiguration
            {
                DestinationPath = args[1],
                MaxSampleCount = long.Parse(args[2]),
                Compression = args.Length > 3 ? (TcIoTBinaryStreamHeader.AnalyticsCompressionMethod)Enum.Parse(typeof(TcIoTBinaryStreamHeader.AnalyticsCompressionMethod), args[3]) : TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.none,
                CompressionWidth = args.Length > 4 ? int.Parse(args[4]) : 8,
                HeaderFlags = args.Length > 5 ? (TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags)Enum.Parse(typeof(TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags), args[5]) : TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.AbsoluteTimestamps
            };
            using (var table = new TableSource(args[0]))
            {
                table.Init();
                // Exit codes: 2 when the export fails, 3 when the data read back differs, 0 when
                // it is equal.
                if (!ExportRun.Run(table, configuration, table.StartTime, table.EndTime))
                    return 2;
                Console.WriteLine("exported to {0}", configuration.ExportedFolder);
                // The ordinal sort keeps the file listing in the same order under every culture.
                foreach (var file in Directory.GetFiles(configuration.ExportedFolder).OrderBy(f => f, StringComparer.Ordinal))
                    Console.WriteLine("  {0} ({1} bytes)", Path.GetFileName(file), new FileInfo(file).Length);

                // Reading back by the table's full channel names keeps the columns in the table's
                // order.
                var names = table.SelectedChannels.Select(c => c.FullName).ToArray();
                using (var back = new IoTFileSource(new IoTFileSourceConfiguration(configuration.ExportedFolder, names), table.StartTime, table.EndTime))
                {
                    back.Init();
                    bool withTime = true;
                    // withTime is passed by ref and reused for the table read, so the table is
                    // read with whatever value this call leaves in it.
                    back.InitRead(back.SelectedChannels.ToArray(), table.StartTime, table.EndTime, ref withTime);
                    var read = back.ReadRowValues(CancellationToken.None, InterpolationMode.None).ToList();
                    table.InitRead(table.SelectedChannels.ToArray(), table.StartTime, table.EndTime, ref withTime);
                    var expected = table.ReadRowValues(CancellationToken.None, InterpolationMode.None).ToList();
                    // The count check is needed because Zip stops at the shorter list. Rows are
                    // compared position by position.
                    bool equal = read.Count == expected.Count && read.Zip(expected, (a, b) => a.SequenceEqual(b)).All(x => x);
                    Console.WriteLine("read back {0} rows of {1} channels: {2}", read.Count, back.SelectedChannels.Count, equal ? "equal to the table" : "DIFFERENT from the table");
                    return equal ? 0 : 3;
                }
            }
        }
    }
}
