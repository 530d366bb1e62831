using System;
using Microsoft.VisualStudio.Project;
using TwinCAT.XAE.Automation;

namespace Examples.DriveManager
{
    /// <summary>Copies the VS properties of an item and its children onto another item and its
    /// children, as XAE does for a pasted item, and prints the target's XML.</summary>
    public class XaeCopyVerb : IVerb
    {
        public string Name => "xaecopy";
        public string Usage => "<tree.txt> <source path> <target path> [comment for the source and its children]";

        public int Run(string[] args)
        {
            var project = XaeProject.Open(args[0]);
            var source = (XaeNode)((TcTreeItemAdapter)project.SysManTreeItem.LookupChild(args[1])).GetHierarchyNode();
            var target = (XaeNode)((TcTreeItemAdapter)project.SysManTreeItem.LookupChild(args[2])).GetHierarchyNode();
            for (var node = args.Length > 3 ? source : null; node != null; node = node == source ? (XaeNode)source.FirstChild : (XaeNode)node.NextSibling)
                node.Comment = node == source ? args[3] : args[3] + ", " + node.Caption;
            var copier = new PropertiesCopier();
            copier.ReadProperties(project, source.ID);
            copier.WriteProperties(target, true);
            Console.WriteLine(target.SysManTreeItem.ProduceXml(false));
            for (var child = target.FirstChild; child != null; child = child.NextSibling)
                Console.WriteLine("  {0}: {1}", child.Caption, ((XaeNode)child).Comment);
            return 0;
        }
    }
}
