using System;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Diagnostics of a project's first drive, online on the stand-in drive: the drive logs each
    /// message given (`diag:<text id hex>:<channel>:<diag type>:<time s>`, into its diagnosis
    /// history 0x10F3) and takes each actual value given (`act:<index:subindex>=<value>`); the
    /// verb then prints the messages and the actual values as the drive manager reads them; `reset`
    /// resets channel A to its manufacturer settings (EL7 terminals) and prints what the drive keeps
    /// in 0x1011:1.
    /// </summary>
    public class Dm2DiagVerb : IVerb
    {
        public string Name => "dm2diag";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> (diag:<text id>:<channel>:<type>:<s> | act:<index:subindex>=<value> | reset)...";

        public int Run(string[] args)
        {
            int code;
            using (var online = new Dm2Online(args[0], args[1], args[2]))
            {
                var log = Log(online, args.Skip(3));
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                online.Tc.UpdateDiagManager(channel).Wait();
                var col = online.Tc.DiagManager.DiagMessageColBase;
                Console.WriteLine("diagnosis: {0} messages, newest {1}", col.MessageCount, col.NewestMessageId);
                foreach (DMDiagMessageType m in online.Tc.SortDMDiagMessages(col, online.Tc.DiagManager.IsLatestMessageOnTop, false) ?? new System.Collections.Generic.List<DMDiagMessageType>())
                    Console.WriteLine("  {0}: text 0x{1:X4}, channel {2}, type {3}, at {4} s", m.Id, m.CoeDiagType.TextID, m.CoeDiagType.ChannelNr, m.CoeDiagType.Flags.DiagType, m.TimeStamp.TotalSeconds);
                var actual = args.Skip(3).Where(a => a.StartsWith("act:")).Select(a => a.Substring(4).Split('=')).ToList();
                foreach (string[] a in actual)
                {
                    CoEDataItem item = online.Find(a[0]);
                    online.Devices.Drive.Write(DriveDevices.Sdo, (uint)(item.Index << 16 | (item.SubIndex ?? 0)), BitConverter.GetBytes(float.Parse(a[1], CultureInfo.InvariantCulture)));
                }
                var items = actual.Select(a => online.Find(a[0])).ToList();
                online.Tc.UpdateActValues(items.Cast<ParaData>().ToList()).Wait();
                foreach (CoEDataItem item in items)
                    Console.WriteLine("actual {0} {1}: {2}", item.GetObjectIndexString(), item.Name, item.GetDisplayValue(WhichValue.ActValue, 1033));
                if (args.Contains("reset"))
                {
                    bool can = online.Tc.CanResetToManufacturerSettings(channel).Result;
                    online.Tc.ResetToManufacturerSettings(channel).Wait();
                    Console.WriteLine("reset to manufacturer settings: allowed {0}, drive 0x1011:1 = {1}", can, MailboxFile.Hex(online.Devices.Drive.Read(DriveDevices.Sdo, 0x10110001, 4)));
                }
                code = col.MessageCount == log.Count ? 0 : 2;
            }
            // The NC client of the drive's TwinCAT logic (the reset's check of the linked axis) is stopped
            // by no code of the engine: the host ends its process with the verb, and with it that client's ADS worker.
            Environment.Exit(code);
            return code;
        }

        /// <summary>The drive logs each `diag:...` message given, as it does in its diagnosis history.</summary>
        public static System.Collections.Generic.List<string[]> Log(Dm2Online online, System.Collections.Generic.IEnumerable<string> args)
        {
            var log = args.Where(a => a.StartsWith("diag:")).Select(a => a.Split(':')).ToList();
            for (int i = 0; i < log.Count; i++)
            {
                byte[] message = new[] { BitConverter.GetBytes((ushort)0xE002), BitConverter.GetBytes((ushort)(int.Parse(log[i][2]) + 1)), BitConverter.GetBytes(ushort.Parse(log[i][3])),
                    BitConverter.GetBytes(Convert.ToUInt16(log[i][1], 16)), BitConverter.GetBytes((ulong)(double.Parse(log[i][4], CultureInfo.InvariantCulture) * 1e9)) }.SelectMany(b => b).ToArray();
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x10F30006u + (uint)i, message);
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x10F30000, new[] { (byte)(6 + i) });
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x10F30002, BitConverter.GetBytes(6 + i));
            }
            return log;
        }
    }
}
