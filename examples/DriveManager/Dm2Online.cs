using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using TCatSysManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// The first drive of a TwinCAT project taken online as the package does it: the host with the
    /// folder of device descriptions as its EtherCAT cache, TwinCAT started, the devices behind the
    /// drive (system service, EtherCAT master, drive) and the drive's logic with its state read.
    /// </summary>
    public sealed class Dm2Online : IDisposable
    {
        public readonly Dm2Host Host = new Dm2Host();
        public readonly DriveLogic Logic;
        public readonly DriveRefType DriveRef;
        public readonly DriveDevices Devices;
        public readonly TwinCATLogic Tc;

        public Dm2Online(string tsproj, string esiFolder, string outDir)
        {
            Catalogue.Use(true);
            tsproj = Path.GetFullPath(tsproj);
            Host.UseDescriptions(esiFolder, outDir);
            ((TcSysManagerClass)Host.GetTcPrjSysMan14Object(tsproj)).StartRestartTwinCAT();
            Logic = Host.OpenProject(tsproj, Path.GetFullPath(outDir));
            DriveRef = Logic.DMProj.DriveRefs[0];
            Devices = new DriveDevices(DriveRef.Data);
            Tc = Logic.GetTwinCATLogic(DriveRef.Data);
            Devices.Hold(Tc.GetOfflineParameterlist());
            Tc.UpdateTcSysState(DriveRef.Data).Wait();
        }

        /// <summary>The CoE object or item of the drive's parameter list at "index:subindex" (hex index).</summary>
        public CoEDataItem Find(string address)
        {
            string[] a = address.Split(':');
            int index = MailboxFile.Number<int>(a[0]), sub = a.Length > 1 ? int.Parse(a[1]) : 0;
            return Tc.GetOfflineParameterlist().OfType<CoEDataItem>().SelectMany(d => new[] { d }.Concat(d.Items.Cast<CoEDataItem>()))
                .FirstOrDefault(i => i.Index == index && (i.SubIndex ?? 0) == sub && (a.Length == 1 || i.SubIndex.HasValue));
        }

        public void Dispose()
        {
            Logic.ResetTwinCATLogic(DriveRef.Data);
            Devices.Dispose();
        }
    }
}
