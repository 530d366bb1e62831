using System;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;

namespace Examples.DriveManager
{
    /// <summary>
    /// Parameter download and upload of a project's first drive over ADS (CoE SDO on the stand-in
    /// drive), or of an ENI file's first drive over the mailbox gateway (with a mailbox file): sets each `index:subindex=value`, downloads the parameters set, uploads them back and
    /// prints set value, read value and the bytes the drive keeps; `?index:subindex` uploads alone
    /// and prints
    /// the code and value; `off` stops the drive's device first, so that the reads give the ADS error.
    /// </summary>
    public class Dm2ParamsVerb : IVerb
    {
        public string Name => "dm2params";
        public string Usage => "<project.tsproj | eni.xml> <ESI folder> <out dir> [mailbox.txt, with an ENI file] (index:subindex=value | ?index:subindex | off)...";

        public int Run(string[] args)
        {
            string mailbox = args[0].EndsWith(".xml") ? args[3] : null;
            args = mailbox == null ? args : args.Take(3).Concat(args.Skip(4)).ToArray();
            using (var online = new Dm2Online(args[0], args[1], args[2], mailbox))
            {
                var set = args.Skip(3).Where(a => a.Contains('=')).Select(a => a.Split('='))
                    .Select(a => { var item = online.Find(a[0]); item.SetDisplayValue(WhichValue.SetValue, a[1], CultureInfo.InvariantCulture); return item; }).ToList();
                Console.WriteLine("{0}: online {1}, {2} parameters", online.DriveRef.Data.Name, online.Tc.IsOnline(), online.Tc.GetOfflineParameterlist().Count);
                online.Tc.DownloadParameters(set.Cast<ParaData>().ToList()).Wait();
                Console.WriteLine("upload: " + online.Tc.UploadParameters(set.Cast<ParaData>().ToList(), null).Result);
                int differ = 0;
                foreach (CoEDataItem item in set)
                {
                    string s = item.GetDisplayValue(WhichValue.SetValue, 1033), a = item.GetDisplayValue(WhichValue.ActValue, 1033);
                    differ += s == a ? 0 : 1;
                    Console.WriteLine("  {0} {1}: set {2}, read {3}, drive {4}", item.GetObjectIndexString(), item.Name, s, a,
                        MailboxFile.Hex(online.Gateway?.GetCoE((ushort)online.DriveRef.Data.TcLink.Info.PhysAddr, (ushort)item.Index, (byte)(item.SubIndex ?? 0))
                            ?? online.Devices.Drive.Read(DriveDevices.Sdo, (uint)(item.Index << 16 | (item.SubIndex ?? 0)), (item.BitSize + 7) / 8)));
                }
                foreach (string op in args.Skip(3).Where(a => a == "off" || a[0] == '?'))
                {
                    if (op == "off")
                    {
                        ((IDisposable)online.Gateway ?? online.Devices.Drive).Dispose();
                        continue;
                    }
                    CoEDataItem item = online.Find(op.Substring(1));
                    long code = online.Tc.UploadParameter(item).Result;
                    Console.WriteLine("read {0}: {1} {2}", op.Substring(1), code, code == 0 ? item.GetDisplayValue(WhichValue.ActValue, 1033) : online.Tc.GetAdsAndDevErrMessage(code));
                }
                return differ == 0 ? 0 : 2;
            }
        }
    }
}
