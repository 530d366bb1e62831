using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using TwinCAT.Ads;

namespace Examples.DriveManager
{
    /// <summary>
    /// The devices behind an XAE project's drive, as the runtime would hold them: the target's
    /// system service, the EtherCAT master (slave state and identity by the drive's port) and the
    /// drive's CoE objects (SDO index group, one object per index and subindex) or SoE parameters
    /// (Sercos index group, the value element of each IDN and channel).
    /// </summary>
    public sealed class DriveDevices : IDisposable
    {
        public const uint Sdo = 0xF302, Sercos = 0xF420, SercosValue = 0x400000, SlaveState = 0x9, SlaveIdentity = 0x11;
        public readonly AdsDevice System, Master, Drive;

        /// <summary>Starts the devices for the drive (its TcLink gives the address and the identity) in PREOP.</summary>
        public DriveDevices(TcDMDrive drive, string netId = "127.0.0.1.2.1", int port = 1003)
        {
            System = new AdsDevice(new AmsAddress("127.0.0.1.1.1", 10000), "System Service", AdsState.Run);
            Master = new AdsDevice(new AmsAddress(netId, 0xFFFF), "EtherCAT master");
            Drive = new AdsDevice(new AmsAddress(netId, port), drive.Name);
            Master.ObjectGroups.Add(SlaveState);
            Master.ObjectGroups.Add(SlaveIdentity);
            Drive.ObjectGroups.Add(Sdo);
            Drive.ObjectGroups.Add(Sercos);
            Drive.PadObjects = false;
            var info = drive.TcLink.Info;
            Master.Write(SlaveIdentity, (uint)port, new[] { info.VendorId, info.ProductCode, info.RevisionNo, info.SerialNo }.SelectMany(BitConverter.GetBytes).ToArray());
            Master.Write(SlaveState, (uint)port, BitConverter.GetBytes((ushort)2));
        }

        /// <summary>Gives the drive the objects of its parameter list (CoE items, SoE parameters of channel 0) with their default values, as a new drive holds them.</summary>
        public void Hold(IEnumerable<ParaData> parameters)
        {
            foreach (CoEDataItem item in Items(parameters))
                Drive.Write(Sdo, (uint)(item.Index << 16 | (item.SubIndex ?? 0)), item.GetBinaryArrFromValue(WhichValue.DefaultValue));
            foreach (SoEData idn in parameters.OfType<SoEData>())
            {
                Drive.Write(Sercos, Idn(idn.Index), idn.GetStartuplistBinaryArrFromValue(0, WhichValue.DefaultValue));
                if (idn.IsPassWord)
                    Unlock(idn);
            }
        }

        /// <summary>The value element of an IDN on a channel.</summary>
        public static uint Idn(int idn, int chn = 0) => (uint)(idn | chn << 24) + SercosValue;

        /// <summary>The drive's password parameter: the level 2 password written to it unlocks level 2, which it then reports.</summary>
        private void Unlock(SoEData password)
        {
            var p = (SoEData)password.Clone(null);
            byte[] Text(string text) => p.SetDisplayValue(0, WhichValue.SetValue, text, CultureInfo.InvariantCulture) ? p.GetStartuplistBinaryArrFromValue(0, WhichValue.SetValue) : null;
            byte[] key = Text(AX5000TcHelper.AX5XXX_LEVEL2_PASSWORD), unlocked = Text(AX5000TcHelper.AX5XXX_LEVEL2_UNLOCKED);
            Drive.Written += (group, offset, data) =>
            {
                if (group == Sercos && offset == Idn(password.Index) && data.SequenceEqual(key))
                    Drive.Write(group, offset, unlocked);
            };
        }

        /// <summary>The CoE objects without items and the items of the others.</summary>
        public static IEnumerable<CoEDataItem> Items(IEnumerable<ParaData> parameters) =>
            parameters.OfType<CoEDataItem>().SelectMany(d => d.Items.Count == 0 ? new[] { d } : d.Items.Cast<CoEDataItem>());

        public void Dispose()
        {
            Drive.Dispose();
            Master.Dispose();
            System.Dispose();
        }
    }
}
