using System;

namespace Examples.DriveManager
{
    /// <summary>Deletes a child item through the tree-item adapter of its parent ("." is the root)
    /// and prints the parent; an error is printed with its HRESULT.</summary>
    public class XaeDeleteVerb : IVerb
    {
        public string Name => "xaedelete";
        public string Usage => "<tree.txt> <parent path|.> <name>";

        public int Run(string[] args)
        {
            var root = XaeProject.Open(args[0]).SysManTreeItem;
            try
            {
                var parent = args[1] == "." ? root : root.LookupChild(args[1]);
                parent.DeleteChild(args[2]);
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
