using System;
using System.IO;
using System.Linq;
using CalreTra.TcBaseData;
using Privalix.TcMbxGateway;

namespace Examples.DriveManager
{
    /// <summary>
    /// Opens an ENI file as the drive manager does for a project without XAE: prints the tree of
    /// master and slaves, the System Manager XML of the item at the path, and with an XML of CoE
    /// init commands applies them to the item, saves the ENI and prints the commands read back.
    /// </summary>
    public class EniTreeVerb : IVerb
    {
        public string Name => "enitree";
        public string Usage => "<eni.xml> <item path> [<treeitem with init commands.xml> <out eni.xml>]";

        public int Run(string[] args)
        {
            var eni = new ENIManager();
            eni.OpenConfiguration(args[0]);
            if (eni.RootEniTreeItem == null)
            {
                Console.WriteLine("no EtherCAT configuration in " + args[0]);
                return 2;
            }
            Print(eni.RootEniTreeItem, "");
            ENITreeItem item = eni.LookupTreeItem(args[1]);
            if (item == null)
            {
                Console.WriteLine("no item " + args[1]);
                return 2;
            }
            Console.WriteLine(item.ProduceXml());
            if (args.Length < 4)
                return 0;
            item.ConsumeXml(File.ReadAllText(args[2]));
            eni.SaveConfiguration(args[3]);
            var saved = new ENIManager();
            saved.OpenConfiguration(args[3]);
            var slave = saved.LookupTreeItem(args[1])?.GetTreeItem().EtherCAT?.Slave;
            foreach (EthernCATSlaveMailboxCoEInitCmd cmd in slave?.Mailbox?.CoE?.InitCmds ?? new EthernCATSlaveMailboxCoEInitCmd[0])
                Console.WriteLine("saved init command {0}: {1}:{2} = {3} ({4})", string.Join(" ", cmd.Transition), cmd.Index, cmd.SubIndex,
                    MailboxFile.Hex(cmd.Data?.Value), cmd.Comment);
            return 0;
        }

        private static void Print(ENITreeItem item, string indent)
        {
            Console.WriteLine("{0}{1} [{2}] {3}", indent, item.Name, item.PathName, item.ItemSubTypeName);
            foreach (ENITreeItem child in item.GetChilds())
                Print(child, indent + "  ");
        }
    }
}
