using System;
using System.Globalization;
using System.IO;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Reads the watch log of a drive file, prints its items (for an item that depends on another,
    /// the item that each value selects), saves the drive to another file and prints the watch log
    /// read back from it.
    /// </summary>
    public class WatchLogVerb : IVerb
    {
        public string Name => "watchlog";
        public string Usage => "<drive.tcdmdrv> <out.tcdmdrv> [value of the depended-on item]...";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var host = new Dm2Host();
            var logic = new DriveLogic(host, Path.GetTempPath(), host);
            TcDMDrive drive = logic.LoadTcDMDrive(args[0]);
            // Printed before saving so it can be compared with the listing read back from the
            // saved file.
            Print(drive.WatchLog, args);
            logic.SaveTcDMDrive(drive, args[1], false);
            Console.WriteLine(args[1] + ":");
            Print(logic.LoadTcDMDrive(args[1]).WatchLog, args);
            return 0;
        }

        private static void Print(TcDMDriveWatchLog log, string[] args)
        {
            Console.WriteLine("every " + log.UpdateIntervalInMs.ToString(CultureInfo.InvariantCulture) + " ms");
            foreach (var item in log.WathLogItems)
            {
                Console.WriteLine("  " + Describe(item));
                // Starts at 2 because the first two arguments are the files. Items without
                // DependOn print no selection lines, and neither does a run with no extra values.
                for (int i = 2; i < args.Length && item.DependOn != null; i++)
                {
                    // Parsed with the invariant culture, so "1.5" is accepted and "1,5" throws
                    // FormatException.
                    var selected = item.DependOn.LookupMatchedConditionWatchLogItem(double.Parse(args[i], CultureInfo.InvariantCulture));
                    Console.WriteLine("    " + item.DependOn.DependOnItem.Alias + " = " + args[i] + ": " + (selected == null ? "none" : Describe(selected)));
                }
            }
        }

        /// <summary>
        /// Only the CoE index is padded to four hex digits: index 4096, subindex 2 gives "
        /// 0x1000:2", and mask 255 gives " mask 0xFF".
        /// </summary>
        private static string Describe(TcDMDriveWatchLogItem item) =>
            item.Alias + (item.WatchLogParaCoE == null ? "" : string.Format(" 0x{0:X4}:{1}", item.WatchLogParaCoE.Index, item.WatchLogParaCoE.SubIndex))
            + (item.WatchLogParaSoE == null ? "" : " IDN " + item.WatchLogParaSoE.Index) + (item.ValueMask.HasValue ? string.Format(" mask 0x{0:X}", item.ValueMask) : "")
            + (item.ShowValueInHex ? " hex" : "") + (item.DependOn == null ? "" : " (depends on " + item.DependOn.DependOnItem.Alias + ")");
    }
}
