using System;
using System.Linq;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Writes the electronic nameplate of a .bin file into channel A of a project's first drive
    /// (online, on the stand-in drive), reads it back from the drive and prints its items and
    /// whether the bytes agree; then the motor scan: the motor type the drive reports and the
    /// evaluation of the configured motor against it.
    /// </summary>
    public class Dm2NameplateVerb : IVerb
    {
        public string Name => "dm2nameplate";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> <nameplate.bin>";

        public int Run(string[] args)
        {
            using (var online = new Dm2Online(args[0], args[1], args[2]))
            {
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                NAMEPLATE nameplate = online.Tc.LoadNamePlateFromBinFile(args[3]);
                VerifyResult written = online.Tc.WriteNamePlate(channel, online.Tc.GetOfflineParameterlist(), nameplate).Result;
                Console.WriteLine("write: {0} {1}", written?.IsValid, written?.ErrMessage);
                NAMEPLATE read = online.Tc.ReadNamePlate(channel).Result;
                string back = System.IO.Path.Combine(args[2], "nameplate-read.bin");
                bool same = online.Tc.SaveNamePlateAsBinFile(read, back) && System.IO.File.ReadAllBytes(back).SequenceEqual(System.IO.File.ReadAllBytes(args[3]));
                Console.WriteLine("read: {0} items, same bytes as the file {1}", read?.Items.Count, same);
                foreach (var item in read?.Items ?? Enumerable.Empty<NAMEPLATE_ITEM>())
                    Console.WriteLine("  " + item.GetName() + " = " + item.GetDisplayValue());
                var type = online.Tc.GetMotorOnlineTypeAndSerialNr(channel, 0, online.Tc.GetOfflineParameterlist()).Result;
                Console.WriteLine("motor on the drive: '{0}'", type?.Item1);
                VerifyResult scan = online.Tc.OnlineEvaluateChannelMotor(channel, 0, channel.Block[0].Motor, CalreTra.TcDriveBase.MainSupplyType.PHASE_3_AC).Result;
                Console.WriteLine("motor scan: {0} {1}", scan?.IsValid, scan?.ErrMessage);
                return same ? 0 : 2;
            }
        }
    }
}
