using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TwinCAT.Scope2.Export.Diadem;

namespace Examples.Scope
{
    /// <summary>
    /// Exports the columns of a CSV (time in s since 1970-01-01 UTC; columns named group/channel or
    /// group/channel[unit]) to a TDMS file, one group per group name with a shared time axis.
    /// </summary>
    public class TdmsVerb : IVerb
    {
        public string Name => "tdms";
        public string Usage => "<input.csv> <out.tdms>  (header: time;group/channel[unit];...)";

        public int Run(string[] args)
        {
            string[][] cells = File.ReadAllLines(args[0]).Where(l => l.Trim().Length > 0).Select(l => l.Split(';')).ToArray();
            // Every data cell, including the time, must be a number with '.' decimals. Only the
            // header line is skipped.
            double[][] rows = cells.Skip(1).Select(r => r.Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            // The time column is dropped from the names. Export adds 1 back to index the row
            // arrays.
            foreach (var channel in Export(args[1], cells[0].Skip(1).ToArray(), rows))
                Console.WriteLine(channel);
            Console.WriteLine(args[1] + ": " + new FileInfo(args[1]).Length + " bytes");
            return 0;
        }

        /// <summary>Writes the file and returns "group/channel: n values" for each channel written.</summary>
        public static List<string> Export(string path, string[] columns, double[][] rows)
        {
            var written = new List<string>();
            // Seconds become file times, as in TableSource.ToFileTime; for example, 1.5 s is
            // 15,000,000 ticks after the epoch.
            var stamps = rows.Select(r => DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc).AddTicks((long)Math.Round(r[0] * 1e7)).ToFileTimeUtc()).ToList();
            var tdms = new TdmsWrapper(path, Path.GetFileNameWithoutExtension(path), Environment.UserName, "CSV export", true);
            try
            {
                tdms.AddTDMSFileProperty("rows", rows.Length);
                // A name without '/' gives IndexOf −1, so "temp" becomes group "temp", channel
                // "temp". Groups keep the order of their first column.
                foreach (var group in columns.Select((name, i) => new { Column = i + 1, Group = name.Split('/')[0], Channel = name.Substring(name.IndexOf('/') + 1) }).GroupBy(c => c.Group))
                {
                    tdms.AddTDMSGroup(group.Key, "ChannelCount: " + group.Count(), true);
                    tdms.AddTDMSGroupProperty(group.Key, "channels", group.Count());
                    // Each group gets its own copy of the shared time stamps.
                    tdms.AddTDMSChannel(group.Key, "Time axis", CommonTdms.DDCDataType.DDC_Timestamp, "Time axis", "s");
                    tdms.addTDMSTimeChannelValue(group.Key, "Time axis", stamps, 0);
                    foreach (var c in group)
                    {
                        // "Motor/speed[rpm]" gives channel "speed" and unit "rpm". Without
                        // brackets the unit is empty.
                        string[] nameUnit = c.Channel.TrimEnd(']').Split('[');
                        string unit = nameUnit.Length > 1 ? nameUnit[1] : "";
                        tdms.AddTDMSChannel(group.Key, nameUnit[0], CommonTdms.DDCDataType.DDC_Double, "CSV column " + c.Column, unit, 1.0, 0.0, UInt64.MaxValue, true);
                        tdms.AddTDMSChannelProperty(group.Key, nameUnit[0], "column", c.Column);
                        // Every row must have a cell for this column, or the index throws.
                        tdms.addTDMSChannelValue(group.Key, nameUnit[0], rows.Select(r => (object)r[c.Column]).ToList(), stamps, 0);
                        tdms.setChannelMinMax(group.Key, nameUnit[0]);
                    }
                    // Lists what the wrapper holds for the group, including the time axis.
                    foreach (var channel in tdms.TDMSChannelCollection(group.Key).Values)
                        written.Add(group.Key + "/" + channel.sName + ": " + channel.nValueCount + " values");
                }
                // Saved only when every group was added. Close runs in any case, so the file is
                // released after a failure.
                tdms.TDMSFile_Save();
            }
            finally
            {
                tdms.TDMSFile_Close();
            }
            return written;
        }
    }
}
