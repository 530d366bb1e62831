using System;
using CalreTra.TcDriveManager;
using Microsoft.VisualStudio.Project;

namespace Examples.DriveManager
{
    /// <summary>
    /// Opens a drive manager project (.tcdmproj) as Visual Studio's project factory does: the package's project
    /// node, sited in no shell, loads the file, and its drive files become drive nodes with their inverter
    /// channels below. Prints the hierarchy (item id, node kind, caption, tree item type).
    /// </summary>
    public class Dm2OpenVerb : IVerb
    {
        public string Name => "dm2open";
        public string Usage => "<project.tcdmproj>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var node = new TcDriveManagerProjectNode(null) { Solution = new Dm2Host() };
            Guid iid = Guid.Empty;
            node.Load(args[0], null, null, 0, ref iid, out _);
            Print(node, 0);
            return 0;
        }

        private static void Print(HierarchyNode node, int depth)
        {
            Console.WriteLine(new string(' ', depth * 2) + node.ID + " " + node.GetType().Name + " " + node.Caption
                + (node is TwinCAT.DriveManager2.Automation.ITcDMTreeItem item ? " " + item.GetTcDMTreeItemType() : ""));
            for (var child = node.FirstChild; child != null; child = child.NextSibling) Print(child, depth + 1);
        }
    }
}
