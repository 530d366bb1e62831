using System;
using System.IO;

namespace Examples.DriveManager
{
    /// <summary>Prints the XML of an item as its tree-item adapter produces it; with an XML file, the
    /// item consumes it first (name and VSProperties). An error is printed with its HRESULT.</summary>
    public class XaeXmlVerb : IVerb
    {
        public string Name => "xaexml";
        public string Usage => "<tree.txt> <path below the root> [xml file to consume]";

        public int Run(string[] args)
        {
            var item = XaeProject.Open(args[0]).SysManTreeItem.LookupChild(args[1]);
            try
            {
                if (args.Length > 2) item.ConsumeXml(File.ReadAllText(args[2]));
                Console.WriteLine(item.ProduceXml(false));
                return 0;
            }
            catch (Exception ex)
            {
                return XaeProject.Report(ex);
            }
        }
    }
}
