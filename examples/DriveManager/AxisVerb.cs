using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;

namespace Examples.DriveManager
{
    /// <summary>
    /// Offline axis configuration of a project's drive, its logic made from its tree item without
    /// ADS: the steps (mains, motor and feedback by order code, brake resistor, NC parameters,
    /// motor reset) go through the drive manager's automation helper; prints each step's code and
    /// the drive's start-up list and process data after the steps.
    /// </summary>
    public class AxisVerb : IVerb
    {
        public string Name => "axis";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> <drive index> step... (mains:<V>:<type> motor:<order code> feedback:<order code> resistor:<type>:<usage> nc:<feed constant>:<unit>:<accel s> reset)";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            string tsproj = Path.GetFullPath(args[0]);
            var host = new Dm2Host();
            host.UseDescriptions(args[1], args[2]);
            var logic = host.OpenProject(tsproj, Path.GetFullPath(args[2]));
            var drvRef = logic.DMProj.DriveRefs[int.Parse(args[3])];
            var channel = drvRef.Data.Inverter.Channels[0];
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, drvRef.Data);
            Console.WriteLine(drvRef.Data.Name + ": " + tcLogic.GetOfflineParameterlist().Count + " parameters");
            var drive = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drvRef.Data);
            var axis = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, channel);
            foreach (string[] step in args.Skip(4).Select(a => a.Split(':')))
            {
                long code = step[0] == "mains" ? drive.SetPowerSettings(double.Parse(step[1]), int.Parse(step[2]))
                    : step[0] == "motor" ? axis.LoadMotor(tcLogic, step[1], 0, null, 0, 0)
                    : step[0] == "feedback" ? axis.LoadMotorFeedback(tcLogic, step[1])
                    : step[0] == "resistor" ? drive.LoadAndEnableExternalBrakeResistor(step[1], int.Parse(step[2]))
                    : step[0] == "nc" ? axis.SetNcParameters(double.Parse(step[1]), step[2], double.Parse(step[3]))
                    : step[0] == "reset" ? axis.ResetMotor(tcLogic, 0, false) : -1;
                Console.WriteLine(string.Join(":", step) + " -> " + code + (code == 0 ? "" : " " + drive.GetErrorMessage(code)) + ", start-up lists: "
                    + Count(logic.GetTwinCATLogic(drvRef.Data).Startuplist) + " drive, " + Count(tcLogic.Startuplist) + " axis commands");
            }
            // The mains go to the drive's logic in the project, the other steps to the offline logic.
            foreach (var list in new[] { ("drive start-up list (mains):", logic.GetTwinCATLogic(drvRef.Data).Startuplist), ("start-up list:", tcLogic.Startuplist) })
            {
                Console.WriteLine(list.Item1);
                foreach (XElement cmd in list.Item2.CoEInitCmdList.Select(c => c.GetXElement()).Concat(list.Item2.SoEInitCmdList.Select(c => c.GetXElement())))
                    Console.WriteLine("  " + cmd.ToString(SaveOptions.DisableFormatting));
            }
            Console.WriteLine("parameters set:");
            foreach (CoEDataItem item in tcLogic.GetOfflineParameterlist().OfType<CoEData>().SelectMany(d => d.Items.Count == 0 ? new[] { (CoEDataItem)d } : d.Items.Cast<CoEDataItem>()))
                if (item.SetValue != null && !item.SetValue.Equals(item.DefaultValue))
                    Console.WriteLine("  {0:X4}:{1} {2} = {3}", item.Index, item.SubIndex ?? 0, item.Name, item.GetDisplayValue(WhichValue.SetValue));
            Console.WriteLine("process data:");
            foreach (var group in tcLogic.ProcessData.PdoGroups)
                foreach (DMPdoType pdo in group.Value.AllPdos)
                    Console.WriteLine("  SM" + group.Key + " " + pdo.PdoType + " " + pdo.Pdo.Index.Value + " " + pdo.Pdo.Name.GetCultureName(1033) + ": "
                        + string.Join(", ", pdo.Pdo.Entry.Select(e => e.Index.Value + ":" + e.SubIndex + " " + e.Name.GetCultureName(1033))));
            string ncAxis = channel.TcLink?.NcItemPathName?.Value;
            if (ncAxis != null)
                Console.WriteLine("NC axis " + ncAxis + ":\n  " + XElement.Parse(logic.GetTcSysManager(tsproj).LookupTreeItem(ncAxis).ProduceXml()).Element("NcAxisDef").ToString(SaveOptions.DisableFormatting));
            // The host ends its process with the verb, and with it the drive logic's ADS workers.
            Environment.Exit(0);
            return 0;
        }

        private static int Count(Startuplist list) => list.CoEInitCmdList.Count + list.SoEInitCmdList.Count;
    }
}
