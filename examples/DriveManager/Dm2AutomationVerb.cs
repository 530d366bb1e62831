using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// The automation steps per drive on a project's first drive, online on the stand-in drive:
    /// `startup:<file.xml>` (AdjustStartuplist), `power:<V>:<type>` (SetPowerSettings),
    /// `pdo:<file.xml>` (AddPdoEntries), `nameplate:<file.bin>` (the electronic nameplate written into the
    /// feedback of channel A, as the motor's feedback holds it), `scan:<feed constant>:<unit>:<accel s>` (ScanMotor),
    /// `motor:<order code>` (LoadMotor); prints each code, then the start-up list that the drive's
    /// tree item holds after the steps (written back with ConsumeXml).
    /// </summary>
    public class Dm2AutomationVerb : IVerb
    {
        public string Name => "dm2auto";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> (startup:<xml> | power:<V>:<type> | pdo:<xml> | nameplate:(<bin> | motor:<order code>) | scan:<feed>:<unit>:<s> | motor:<order code>)...";

        public int Run(string[] args)
        {
            using (var online = new Dm2Online(args[0], args[1], args[2]))
            {
                var drive = new TcDM2ItemAutomationInterfaceHelper(online.Logic, online.DriveRef, online.DriveRef.Data);
                var axis = new TcDM2ItemAutomationInterfaceHelper(online.Logic, online.DriveRef, online.DriveRef.Data.Inverter.Channels[0]);
                long failed = 0;
                foreach (string[] step in args.Skip(3).Select(a => a.Split(new[] { ':' }, 2)))
                {
                    string[] p = step.Length > 1 ? step[1].Split(':') : new string[0];
                    long code = step[0] == "startup" ? drive.AdjustStartuplist(File.ReadAllText(step[1]))
                        : step[0] == "power" ? drive.SetPowerSettings(double.Parse(p[0]), int.Parse(p[1]))
                        : step[0] == "pdo" ? axis.AddPdoEntries(File.ReadAllText(step[1]))
                        : step[0] == "nameplate" ? (online.Tc.WriteNamePlate(online.DriveRef.Data.Inverter.Channels[0], online.Tc.GetOfflineParameterlist(),
                            step[1].StartsWith("motor:") ? Nameplate(online, step[1].Substring(6), args[2]) : online.Tc.LoadNamePlateFromBinFile(step[1])).Result.IsValid ? 0 : 1)
                        : step[0] == "scan" ? axis.ScanMotor(double.Parse(p[0]), p[1], double.Parse(p[2]), 0)
                        : step[0] == "motor" ? axis.LoadMotor(online.Tc, step[1], 0, null, 0, 0) : -1;
                    failed += code == 0 ? 0 : 1;
                    Console.WriteLine("{0} -> {1}{2}", string.Join(":", step), code, code == 0 ? "" : " " + drive.GetErrorMessage(code));
                }
                var item = XElement.Parse(online.Logic.GetTcSysManager(Path.GetFullPath(args[0])).LookupTreeItem(online.DriveRef.Data.TcLink.IoItemPathName).ProduceXml());
                Console.WriteLine("start-up list of the tree item ({0} commands in the drive logic):", online.Tc.Startuplist.CoEInitCmdList.Count);
                foreach (XElement cmd in item.XPathSelectElements("EtherCAT/Slave/Mailbox/CoE/InitCmds/InitCmd"))
                    Console.WriteLine("  {0}:{1} {2} = {3}", cmd.Element("Index")?.Value, cmd.Element("SubIndex")?.Value, cmd.Element("Comment")?.Value, cmd.Element("Data")?.Value);
                return failed == 0 ? 0 : 2;
            }
        }

        /// <summary>The nameplate of a catalogue motor as 008 builds it, with the items that hold a value and the
        /// construction type from which the engine makes the motor model (saved into the out dir).</summary>
        public static NAMEPLATE Nameplate(Dm2Online online, string orderCode, string outDir)
        {
            NAMEPLATE nameplate = NameplateVerb.FromMotor(online.Tc, online.DriveRef.Data.Inverter.Channels[0], orderCode);
            nameplate.Items.RemoveAll(i => i.GetDisplayValue() == "0" || i.GetDisplayValue() == "");
            NAMEPLATE_ITEM construction = NAMEPLATE_ITEM.New1DItem(System.Text.Encoding.GetEncoding(850), "ConstrType", DataTypeType.uint8);
            construction.TrySetDataWithDisplayValue(((int)ConstrTypeType.SyncRot).ToString(), 0, 0, System.Globalization.CultureInfo.InvariantCulture);
            nameplate.Items.Add(construction);
            online.Tc.SaveNamePlateAsBinFile(nameplate, Path.Combine(outDir, "nameplate-" + orderCode + ".bin"));
            return nameplate;
        }
    }
}
