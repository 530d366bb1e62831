using System;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using TwinCAT.Ads;

namespace Examples.DriveManager
{
    /// <summary>
    /// The NC parameters of the axis linked to channel A of a project's first drive, online: the
    /// NC (port 501 of the target) holds the axis' parameters with the values given (`velo=<max
    /// velocity>`, `scale=<encoder scale factor>`, `fast=<fast velocity>`, `veloscale=<drive's
    /// velocity scale>`); prints each NC parameter of the
    /// axis definition with its configured and online value.
    /// </summary>
    public class Dm2NcVerb : IVerb
    {
        public string Name => "dm2nc";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> [velo=<mm/s>] [scale=<mm/inc>] [fast=<mm/s>] [veloscale=<factor>]";

        public int Run(string[] args)
        {
            using (var online = new Dm2Online(args[0], args[1], args[2]))
            {
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                online.Logic.GetTwinCATLogic(channel);
                var (wrapper, axis) = online.Tc.UpdateNcAxisDefWrapperConfig(channel, 0, online.Logic.GetEffectiveUmainForMotorControl(channel), false);
                byte[] block = new byte[1024];
                BitConverter.GetBytes((uint)axis.ItemId).CopyTo(block, 0);
                var given = args.Skip(3).Select(a => a.Split('=')).ToDictionary(v => v[0], v => BitConverter.GetBytes(double.Parse(v[1], CultureInfo.InvariantCulture)));
                foreach (var v in given.Where(v => v.Key == "velo" || v.Key == "scale"))
                    v.Value.CopyTo(block, v.Key == "velo" ? 120 : 312);
                using (var nc = new AdsDevice(new AmsAddress(online.Logic.GetTcSysManager(System.IO.Path.GetFullPath(args[0])).GetTargetNetId(), (int)AmsPort.R0_NCSAF), "NC"))
                {
                    // the NC's parameters of an axis by id (0: the whole block, 10: fast velocity) and of its drive (261: velocity scale)
                    nc.ObjectGroups.Add(NcAds.NCIDXG_AXPARMS + (uint)axis.ItemId);
                    nc.ObjectGroups.Add(NcAds.NCIDXG_DRIVEPARMS + (uint)axis.ItemId);
                    nc.Write(NcAds.NCIDXG_AXPARMS + (uint)axis.ItemId, 0, block);
                    nc.Write(NcAds.NCIDXG_AXPARMS + (uint)axis.ItemId, 10, given.TryGetValue("fast", out var fast) ? fast : new byte[8]);
                    nc.Write(NcAds.NCIDXG_DRIVEPARMS + (uint)axis.ItemId, 261, given.TryGetValue("veloscale", out var scale) ? scale : new byte[8]);
                    online.Tc.UpdateNcAxisDefWrapperOnlineValue(wrapper, axis).Wait();
                }
                Console.WriteLine("{0} (id {1}):", axis.PathName, axis.ItemId);
                foreach (var item in wrapper.Items)
                    Console.WriteLine("  {0}: {1}, online {2}", item.Path, item.GetDisplayValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, CultureInfo.InvariantCulture),
                        item.GetDisplayValue(NcAxisDefWrapper.NCWhichValue.OnlineValue, CultureInfo.InvariantCulture));
            }
            // The NC client of the drive's TwinCAT logic is stopped by no code of the engine: the host
            // ends its process with the verb, and with it that client's ADS worker.
            Environment.Exit(0);
            return 0;
        }
    }
}
