using System;
using TCatSysManagerLib;

namespace Examples.DriveManager
{
    /// <summary>Looks up an item below the root of an XAE project through its tree-item adapter and
    /// prints it with its children, or the error with its HRESULT.</summary>
    public class XaeLookupVerb : IVerb
    {
        public string Name => "xaelookup";
        public string Usage => "<tree.txt> <path below the root, e.g. \"Device 1 (EtherCAT)^Box 1\">";

        public int Run(string[] args)
        {
            var root = XaeProject.Open(args[0]).SysManTreeItem;
            try
            {
                Print(root.LookupChild(args[1]));
                return 0;
            }
            catch (Exception ex)
            {
                return XaeProject.Report(ex);
            }
        }

        internal static void Print(ITcSmTreeItem item)
        {
            Console.WriteLine("{0} (type {1}, id {2}, parent {3}, {4} children)",
                item.PathName, item.ItemType, ((ITcSmTreeItem5)item).TreeItemId, item.Parent?.Name, item.ChildCount);
            foreach (ITcSmTreeItem child in item)
                Console.WriteLine("  " + child.Name);
        }
    }
}
