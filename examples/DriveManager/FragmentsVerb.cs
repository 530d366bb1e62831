using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon.Helper;

namespace Examples.DriveManager
{
    /// <summary>
    /// Builds the XML fragments that the drive manager writes back to an EtherCAT box item (process
    /// data, CoE and SoE init commands, slots) and compares its PDOs and slot modules with copies,
    /// once unchanged, once with the entries in another order and once with an entry changed.
    /// </summary>
    public class FragmentsVerb : IVerb
    {
        public string Name => "fragments";
        public string Usage => "<treeitem.xml>";

        public int Run(string[] args)
        {
            var item = (TreeItem)XmlUtil.DeserializeXmlString(File.ReadAllText(args[0]), typeof(TreeItem));
            EtherCATSlaveType slave = item?.EtherCAT?.Slave;
            // Without process data there is nothing to build or compare.
            if (slave?.ProcessData == null)
            {
                Console.WriteLine("no EtherCAT slave with process data in " + args[0]);
                return 2;
            }
            // Children are added in this order: ProcessData, then Mailbox, then Slots when
            // present.
            var fragment = new XElement("Slave", slave.ProcessData.GetXElement("ProcessData"));
            var mailbox = new XElement("Mailbox");
            // CoE and SoE are each added only when they have init commands. The Mailbox element is
            // added even when it stays empty.
            if (slave.Mailbox?.CoE?.InitCmds != null)
                mailbox.Add(new XElement("CoE", new XElement("InitCmds", slave.Mailbox.CoE.InitCmds.Select(c => c.GetXElement("InitCmd")))));
            if (slave.Mailbox?.SoE?.InitCmds != null)
                mailbox.Add(new XElement("SoE", new XElement("InitCmds", slave.Mailbox.SoE.InitCmds.Select(c => c.GetXElement("InitCmd")))));
            fragment.Add(mailbox);
            if (slave.Slots != null)
                fragment.Add(new XElement("Slots", slave.Slots.Select(s => s.GetXElement("Slot"))));
            Console.WriteLine(new XElement("TreeItem", new XElement("EtherCAT", fragment)));

            // Indexing [0] below needs at least one Tx or Rx PDO; with none it throws.
            EtherCATSlavePdoType[] pdos = slave.ProcessData.TxPdos.Concat(slave.ProcessData.RxPdos).ToArray();
            // The copies are changed step by step below. Each change is compared against the
            // untouched pdos, starting with a comparison of unchanged copies.
            EtherCATSlavePdoType[] copies = pdos.Select(p => p.Clone()).ToArray();
            Console.WriteLine("PDOs same as their copies: " + Extra.IsSamePdoArr(pdos, copies));
            copies[0].Entry.Reverse();
            // 1033 is the locale ID of English (United States); the PDO name is shown in that
            // language.
            Console.WriteLine("{0} same with its entries reversed: {1}", pdos[0].Name.GetCultureName(1033), Extra.IsSamePdo(pdos[0], copies[0]));
            // This lengthens the first entry of the copy by 8 bits, and the new length is printed.
            copies[0].Entry[0].BitLen += 8;
            Console.WriteLine("{0} same with entry {1} {2} bits long: {3}", pdos[0].Name.GetCultureName(1033), copies[0].Entry[0].Index.Value, copies[0].Entry[0].BitLen, Extra.IsSamePdo(pdos[0], copies[0]));
            // Comparing two slot modules needs at least two slots. Slot 0 is also compared with
            // its own clone.
            if (slave.Slots?.Length > 1)
                Console.WriteLine("slot modules {0} and {1} same: {2}; slot {0} same as its copy: {3}", slave.Slots[0].Module?.Name, slave.Slots[1].Module?.Name,
                    Extra.IsSameModule(slave.Slots[0].Module, slave.Slots[1].Module), Extra.IsSameEtherCATSlaveSlot(slave.Slots[0], slave.Slots[0].Clone()));
            return 0;
        }
    }
}
