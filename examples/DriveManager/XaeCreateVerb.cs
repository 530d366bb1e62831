using System;

namespace Examples.DriveManager
{
    /// <summary>Creates a child item through the tree-item adapter of its parent ("." is the root),
    /// after the named sibling, and prints the parent; an error is printed with its HRESULT.</summary>
    public class XaeCreateVerb : IVerb
    {
        public string Name => "xaecreate";
        public string Usage => "<tree.txt> <parent path|.> <name> <item type> [previous sibling]";

        public int Run(string[] args)
        {
            var root = XaeProject.Open(args[0]).SysManTreeItem;
            try
            {
                var parent = args[1] == "." ? root : root.LookupChild(args[1]);
                var child = parent.CreateChild(args[2], int.Parse(args[3]), args.Length > 4 ? args[4] : null, null);
                Console.WriteLine("created " + child.PathName);
                XaeLookupVerb.Print(parent);
                return 0;
            }
            catch (Exception ex)
            {
                return XaeProject.Report(ex);
            }
        }
    }
}
