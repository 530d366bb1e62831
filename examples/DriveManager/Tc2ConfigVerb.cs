using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TCatSysManagerLib;
using Tc2AIWrapper.SystemManager;

namespace Examples.DriveManager
{
    /// <summary>
    /// Drives a TwinCAT 2 System Manager configuration through SystemManagerAccess as the drive
    /// manager does: makes a new configuration from item trees (each tree file is played as an XAE
    /// project by XaeHost; each of its items is written as a TreeItem file and imported under its parent), lets
    /// the items of the items file consume their XML, saves it, opens the file again and prints the
    /// typed wrappers of the I/O, NC and PLC configurations. Then it creates and deletes a box, links
    /// and unlinks two variables, activates and starts the configuration.
    /// </summary>
    public class Tc2ConfigVerb : IVerb
    {
        public string Name => "tc2config";
        public string Usage => "<out.wsm> <items.xml> <tree.txt>...";

        public int Run(string[] args)
        {
            Build(args[0], args[1], args.Skip(2).ToArray());
            var sm = new SystemManagerAccess();
            sm.OpenConfiguration(args[0]);
            Print(sm);
            SmTreeItemTc2 device = sm.LookupSmTreeItemTc2("TIID^Device 1 (EtherCAT)");
            SmTreeItemTc2 box = device.CreateChild("Box 3 (EL1008)", 0, "Box 2 (EL2008)");
            Console.WriteLine("created {0}; children: {1}", box.PathName, string.Join(", ", device.GetChilds().Cast<SmTreeItemTc2>().Select(c => c.Name)));
            device.DeleteChild("Box 3 (EL1008)");
            Console.WriteLine("deleted it; children: {0}", string.Join(", ", device.GetChilds().Cast<SmTreeItemTc2>().Select(c => c.Name)));
            string output = "TIID^Device 1 (EtherCAT)^Box 2 (EL2008)^Channel 1^Output", lamp = "TIPC^Machine^Machine-Image^Outputs^MAIN.bLamp";
            sm.LinkVariables(output, lamp, 0, 0, 1);
            sm.SaveConfiguration(args[0]);
            Console.WriteLine("linked {0} with {1}: {2} link(s) saved", output, lamp, XElement.Load(args[0]).Elements("Link").Count());
            sm.UnLinkVariables(output, lamp);
            sm.SaveConfiguration(args[0]);
            Console.WriteLine("unlinked: {0} link(s) saved", XElement.Load(args[0]).Elements("Link").Count());
            sm.ActiveConfiguration();
            sm.Start();
            Console.WriteLine("activated and started: {0}, target {1}", sm.IsTwinCATStarted(), sm.GetTargetNetId());
            sm.Close();
            return 0;
        }

        /// <summary>Makes the configuration file from the trees and lets the items consume their XML.</summary>
        public static void Build(string wsm, string items, params string[] trees)
        {
            var build = new SystemManagerAccess();
            build.NewConfiguration(wsm);
            foreach (string tree in trees)
                Import(build, XaeProject.Open(tree).SysManTreeItem);
            foreach (XElement e in XElement.Load(items).Elements("TreeItem"))
            {
                SmTreeItemTc2 item = build.LookupSmTreeItemTc2((string)e.Element("PathName"));
                if (e.Element("ItemSubType") != null)
                    item.ItemSubType = (int)e.Element("ItemSubType");
                item.ConsumeXml(e.ToString());
            }
            build.SaveConfiguration(wsm);
            build.Close();
        }

        /// <summary>Imports the children of the XAE item (name and types), each from a file, under the item of the same path.</summary>
        private static void Import(SystemManagerAccess sm, ITcSmTreeItem xae)
        {
            string file = Path.GetTempFileName();
            foreach (ITcSmTreeItem child in xae)
            {
                File.WriteAllText(file, new XElement("TreeItem", new XElement("ItemName", child.Name),
                    new XElement("ItemType", child.ItemType), new XElement("ItemSubType", child.ItemSubType)).ToString());
                sm.LookupSmTreeItemTc2(xae.PathName).ImportChild(file, "", true, child.Name);
                Import(sm, child);
            }
            File.Delete(file);
        }

        private static void Print(SystemManagerAccess sm)
        {
            foreach (IODevice d in sm.IOConfig.Devices)
            {
                Console.WriteLine("device {0} (channel {1}), mapped: {2}", d.Name, d.ChannelNo, sm.IOConfig.MappedDevices.Cast<IODevice>().Contains(d));
                Print(d.Variables, "  ");
                foreach (IOBox b in d.Boxes)
                {
                    var port = b.GetEtherCATPreviousPort();
                    Console.WriteLine("  box {0} (id {1}, {2}): {3}, latest type {4}, address {5}, after {6}", b.Name, b.ID, b.BoxSort,
                        b.GetEtherCATType(true), b.GetEtherCATType(false), b.GetEtherCATPhysAddr(), port == null ? "the master" : port.PhysAddr + " port " + port.Port);
                    Print(b.Variables, "    ");
                }
            }
            NCConfig nc = sm.NCConfig;
            Console.WriteLine("NC {0} at port {1}", nc.Name, nc.Address);
            foreach (Task t in nc.Tasks)
                Console.WriteLine("  task {0}: {1}, cycle {2}, priority {3}", t.Name, t.Type, t.CycleTime, t.Priority);
            foreach (Axis a in nc.Axiss)
            {
                Console.WriteLine("  axis {0} (id {1}, {2}): {3} encoder(s), {4} drive(s), {5} controller(s)", a.Name, a.ID, a.Type, a.Encoders.Count, a.Drives.Count, a.Controllers.Count);
                Print(a.Variables, "    ");
            }
            foreach (Plc p in sm.PLCConfig.PLCs)
            {
                Console.WriteLine("PLC {0} at port {1}: {2} (relative {3})", p.Name, p.Address, p.ProjectPath, p.RelativePath);
                foreach (Task t in p.Tasks)
                    Console.WriteLine("  task {0}: {1}, cycle {2}, priority {3}", t.Name, t.Type, t.CycleTime, t.Priority);
            }
        }

        private static void Print(IOVariableCollection variables, string indent)
        {
            foreach (IOVariable v in variables)
                Console.WriteLine("{0}variable {1}: {2}, {3}{4}", indent, v.Name, v.VarType, v.IsInput == 0 ? "input" : "output",
                    string.Concat(v.LinkedItem.Cast<SmTreeItemTc2>().Select(l => ", linked with " + l.PathName)));
        }
    }
}
