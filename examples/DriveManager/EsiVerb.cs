using System;
using System.IO;
using System.Linq;
using CalreTra.TcBaseData;

namespace Examples.DriveManager
{
    /// <summary>
    /// Builds the EtherCAT cache of a folder of device description (ESI) files, reads it back as
    /// the drive manager reads TwinCAT's EtherCAT cache, lists the devices and looks one up by
    /// product code and revision in its full description.
    /// </summary>
    public class EsiVerb : IVerb
    {
        public string Name => "esi";
        public string Usage => "<ESI folder> <cache.xml> [<product code> <revision>]";

        public int Run(string[] args)
        {
            RegistryVerb.EnsureSeeded();
            EtherCATDevicePool pool = EtherCATDevicePool.Instance;
            // The same cache file is used as the output of the ESI folder and as the TwinCAT 3
            // cache read back, so the cache built from the folder is the one listed.
            pool.SetESIFilesLocation(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
            pool.SetEtherCATCacheTc3Path(Path.GetFullPath(args[1]));
            EtherCATCache cache = pool.EtherCATCacheTc3;
            // A missing cache, or one without files, exits with 2.
            if (cache?.Files == null)
            {
                Console.WriteLine("no description files in " + args[0]);
                return 2;
            }
            foreach (EtherCATCacheFile file in cache.Files)
            {
                // Names are taken in culture 1033, which is English (United States).
                Console.WriteLine("{0}: vendor {1} {2}", Path.GetFileName(file.Path), file.Vendor.Id, file.Vendor.Name.GetCultureName(1033));
                foreach (EtherCATInfoDescriptionsDevice device in file.Descriptions.Devices)
                    Console.WriteLine("  {0} product {1} revision {2} in group {3}: {4}", device.Type.Value, device.Type.ProductCode, device.Type.RevisionNo,
                        file.Descriptions.Groups?.FirstOrDefault(g => g.Type == device.GroupType)?.Name.GetCultureName(1033), device.Name.GetCultureName(1033));
            }
            if (args.Length < 4)
                return 0;
            // The arguments and the cache strings are parsed the same way, so they are compared as
            // numbers rather than as text.
            int productCode = args[2].ParseHexDecStringToInt(), revision = args[3].ParseHexDecStringToInt();
            // The cache entry only locates the file, and the device is then read again from that
            // file's full description.
            EtherCATCacheFile found = cache.Files.FirstOrDefault(f => f.Descriptions.Devices.Any(d => IsDevice(d, productCode, revision)));
            EtherCATInfoDescriptionsDevice full = found == null ? null
                : pool.GetEtherCATInfo(found.Path).Descriptions.Devices.First(d => IsDevice(d, productCode, revision));
            if (full == null)
            {
                Console.WriteLine("no device with product code {0} and revision {1}", args[2], args[3]);
                return 2;
            }
            Console.WriteLine("{0} in {1}: {2} Rx PDOs, {3} Tx PDOs ({4} entries), mailbox {5}", full.Type.Value, Path.GetFileName(found.Path),
                full.RxPdo?.Length ?? 0, full.TxPdo?.Length ?? 0, full.TxPdo?.Sum(p => p.Entry.Count) ?? 0,
                full.Mailbox == null ? "none" : string.Join(" ", new[] { full.Mailbox.CoE != null ? "CoE" : null, full.Mailbox.SoE != null ? "SoE" : null }.Where(p => p != null)));
            return 0;
        }

        private static bool IsDevice(EtherCATInfoDescriptionsDevice device, int productCode, int revision)
        {
            return device.Type.ProductCode.ParseHexDecStringToInt() == productCode && device.Type.RevisionNo.ParseHexDecStringToInt() == revision;
        }
    }
}
