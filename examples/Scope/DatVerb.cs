using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TwinCAT.Scope2.Export.Diadem;

namespace Examples.Scope
{
    /// <summary>Exports the columns of a CSV (time in s; one value column per channel) to DIAdem DAT + R64.</summary>
    public class DatVerb : IVerb
    {
        public string Name => "dat";
        public string Usage => "<input.csv> <outdir>  (header: time;channel;...)";

        public int Run(string[] args)
        {
            // Blank lines are dropped so that a trailing empty line does not reach double.Parse.
            string[] lines = File.ReadAllLines(args[0]).Where(l => l.Trim().Length > 0).ToArray();
            string[] names = lines[0].Split(';');
            // Invariant culture, so the decimal mark is '.'. Every row needs at least as many
            // fields as there are channels plus one, or r[c + 1] throws.
            double[][] rows = lines.Skip(1).Select(l => l.Split(';').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            // The time header is skipped. Channel c therefore reads column c + 1 of each row, and
            // column 0 stays the time.
            string path = Export(args[1], Path.GetFileNameWithoutExtension(args[0]), names.Skip(1).ToArray(), rows);
            Console.WriteLine(path);
            Console.Write(File.ReadAllText(path));
            return 0;
        }

        /// <summary>Writes one R64 file per channel (timestamp and value interleaved) and the header.</summary>
        public static string Export(string dir, string name, string[] channels, double[][] rows)
        {
            Directory.CreateDirectory(dir);
            var dat = new DatContainer(dir);
            dat.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e1_DataSetKeyword, "DIADEM");
            dat.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e2_DataSetRevisionNr, "DIA-ASCII-Format");
            dat.DATHeaderFile.DATGeneralHeader.addHeaderEntry(DatHeader.E_HeaderEntryType.e101_DataSetDescription, name);
            for (int c = 0; c < channels.Length; c++)
            {
                string file = name + "_" + channels[c];
                var header = new DatChannelHeader { sChannelName = channels[c], FileName = file };
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e200_ChannelName, channels[c]);
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e210_ChannelType, "EXPLICIT");
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e211_FileBinding, file + ".R64");
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e214_DataType, "REAL64");
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e220_ValueCount, rows.Length);
                // Min and Max throw on an empty sequence, so a CSV with a header but no data rows
                // fails here.
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e250_MinimumValue, rows.Min(r => r[c + 1]));
                header.addHeaderEntry(DatHeader.E_HeaderEntryType.e251_MaximumValue, rows.Max(r => r[c + 1]));
                dat.DATHeaderFile.DATChannelHeader.Add(channels[c], header);
                dat.DATDataFile.CreateDIAdemDATChannelDataFile(channels[c], file, "R64");
                foreach (double[] row in rows)
                    dat.DATDataFile.getDIAdemChannelDataFile(channels[c]).WriteChannelData(new DIAdemChannelData((long)(row[0] * 1e7), row[c + 1]), false);
            }
            // The header is written after the loop so it holds the headers of every channel. The
            // data files are closed last.
            dat.DATHeaderFile.createDATHeaderFile(name);
            dat.DATDataFile.Close();
            return Path.Combine(dir, name + ".dat");
        }
    }
}
