using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.IoT.Communication.File;
using TwinCAT.Measurement.Export.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// Reads an analytics folder as export source: prints its channel tree, then the rows of the
    /// symbols given (an array spreads over as many rows as it has elements) with the
    /// interpolation given.
    /// </summary>
    public class IotReadVerb : IVerb
    {
        public string Name => "iotread";
        public string Usage => "<analytics folder> <None|Stair|Linear> <symbol>...";

        public int Run(string[] args)
        {
            long start, end;
            using (ISource source = Open(args[0], args, 2, out start, out end))
            {
                foreach (var channel in source.Channels)
                    Print(channel, "");
                bool withTime = true;
                source.InitRead(source.SelectedChannels.ToArray(), start, end, ref withTime);
                Console.WriteLine("time;" + string.Join(";", source.SelectedChannels.Select(c => c.FullName)));
                foreach (var row in source.ReadRowValues(CancellationToken.None, (InterpolationMode)Enum.Parse(typeof(InterpolationMode), args[1])))
                    Console.WriteLine(string.Join(";", row.Select(v => Convert.ToString(v is Array a ? string.Join(",", a.Cast<object>()) : v, CultureInfo.InvariantCulture))));
                source.CompleteRead();
            }
            return 0;
        }

        private static void Print(IHierarchyChannel channel, string indent)
        {
            Console.WriteLine("{0}{1} ({2}{3}{4}, {5} x 100 ns)", indent, channel.FullName, channel.IsStruct ? "struct " + channel.StructName : channel.TypeCode.ToString(),
                channel.IsArray ? "[" + channel.ArrayLength + "]" : "", channel.StringTypeOptions != null ? ", " + channel.StringTypeOptions.Length + " " + channel.StringTypeOptions.Encoding.WebName : "", channel.SampleTime);
            foreach (var sub in channel.SubChannels)
                Print(sub, indent + "  ");
        }

        /// <summary>A CSV table, or an analytics folder with the symbols from args[first] on;
        /// the time range is that of the recording.</summary>
        public static ISource Open(string path, string[] args, int first, out long start, out long end)
        {
            if (!Directory.Exists(path))
            {
                var table = new TableSource(path);
                table.Init();
                start = table.StartTime;
                end = table.EndTime;
                return table;
            }
            using (var file = new TcIoTFile(path))
            {
                var samples = file.GetBinaryStreamSamples(long.MinValue, long.MaxValue).ToList();
                start = samples.First().Timestamp;
                end = samples.Last().Timestamp;
            }
            var source = new IoTFileSource(new IoTFileSourceConfiguration(path, args.Skip(first)), start, end);
            source.Init();
            return source;
        }
    }
}
