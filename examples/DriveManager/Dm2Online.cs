using System;
using System.IO;
using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using EtherCATMailboxGateway;
using Privalix.TcMbxGateway;
using Privalix.TcDriveCommon.Systems;
using TCatSysManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// The first drive of a TwinCAT project taken online as the package does it: the host with the
    /// folder of device descriptions as its EtherCAT cache, TwinCAT started, the devices behind the
    /// drive (system service, EtherCAT master, drive) and the drive's logic with its state read.
    /// An ENI file (.xml) is opened over the mailbox gateway stand-in instead, its slaves holding
    /// the objects of a mailbox file.
    /// </summary>
    public sealed class Dm2Online : IDisposable
    {
        public readonly Dm2Host Host = new Dm2Host();
        public readonly DriveLogic Logic;
        public readonly DriveRefType DriveRef;
        public readonly DriveDevices Devices;
        public readonly GatewayDevice Gateway;
        public readonly TwinCATLogic Tc;

        public Dm2Online(string tsproj, string esiFolder, string outDir, string mailboxFile = null)
        {
            Catalogue.Use(true);
            tsproj = Path.GetFullPath(tsproj);
            Host.UseDescriptions(esiFolder, outDir);
            MbxGatewaySettings settings = null;
            if (mailboxFile != null)
            {
                settings = MailboxFile.Settings();
                settings.ESIFilesFolder = Path.GetFullPath(esiFolder);
                Gateway = MailboxFile.Start(mailboxFile, settings);
            }
            else
                ((TcSysManagerClass)Host.GetTcPrjSysMan14Object(tsproj)).StartRestartTwinCAT();
            Logic = Host.OpenProject(tsproj, Path.GetFullPath(outDir), settings);
            DriveRef = Logic.DMProj.DriveRefs[0];
            if (Gateway == null)
                Devices = new DriveDevices(DriveRef.Data);
            Tc = Logic.GetTwinCATLogic(DriveRef.Data);
            Devices?.Hold(Tc.GetOfflineParameterlist());
            foreach (var slot in Devices == null ? new DMSlotType[0] : Tc.SlotsManager.Slots.Where(s => s.DefaultModule != null).ToArray())
            {
                // the objects of each slot's default module, as the drive holds them with the module fitted
                var objects = new System.Collections.Generic.List<ParaData>();
                Tc.GetParameterlist(ref objects, slot.SlotId, Extra.ParseHexDecStringToUint(slot.DefaultModule.Type.ModuleIdent));
                Devices.Hold(objects);
            }
            foreach (CoEDataItem item in Gateway == null ? new CoEDataItem[0] : DriveDevices.Items(Tc.GetOfflineParameterlist()))
                Gateway.SetCoE((ushort)DriveRef.Data.TcLink.Info.PhysAddr, (ushort)item.Index, (byte)(item.SubIndex ?? 0), item.GetBinaryArrFromValue(WhichValue.DefaultValue));
            var info = DriveRef.Data.TcLink.Info;
            int[] identity = { info.VendorId, info.ProductCode, info.RevisionNo, info.SerialNo };
            for (int sub = 0; Gateway != null && sub < 4; sub++)
                Gateway.SetCoE((ushort)info.PhysAddr, 0x1018, (byte)(sub + 1), BitConverter.GetBytes(identity[sub]));
            Tc.UpdateTcSysState(DriveRef.Data).Wait();
        }

        /// <summary>The CoE object or item of the drive's parameter list at "index:subindex" (hex index).</summary>
        public CoEDataItem Find(string address)
        {
            string[] a = address.Split(':');
            int index = MailboxFile.Number<int>(a[0]), sub = a.Length > 1 ? int.Parse(a[1]) : 0;
            return DriveDevices.Items(Tc.GetOfflineParameterlist()).FirstOrDefault(i => i.Index == index && (i.SubIndex ?? 0) == sub);
        }

        public void Dispose()
        {
            Logic.ResetTwinCATLogic(DriveRef.Data);
            Devices?.Dispose();
            Gateway?.Dispose();
        }
    }
}
