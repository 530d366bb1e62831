using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TwinCAT.Measurement.FilterDesigner;

namespace Examples.Scope
{
    /// <summary>
    /// Writes a designed filter into the PLC sources of a folder: the scan control of the Filter Designer
    /// lists the filter declarations (ST_FTR_IIRSpec, ST_FTR_IIRCoeff, ST_FTR_IIRSos) of the .TcPOU and .TcGVL
    /// files, the user checks them all, and the transfer rewrites their initialisers; prints the declarations.
    /// </summary>
    public class FilterPlcVerb : IVerb
    {
        public string Name => "filter-plc";
        public string Usage => "<solution folder> <Butterworth,LowPass,2,100,1000>";

        public int Run(string[] args)
        {
            FilterDesignerFilterSet set = FilterDesignVerb.Design(args[1].Split(','));
            set.Precision = EPrecision.FloatingPoint64Bit;
            set.EnablePLCOptions = true;
            set.MessageEvent += (s, e) => Console.WriteLine(e.Type + ": " + e.Message);
            using (var scan = new FilterDesignerParsePlcSolutionFolder { FilterSet = set, SolutionFolder = Path.GetFullPath(args[0]) })
            {
                scan.ScanSolutionFolder();
                TreeView tree = scan.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<TreeView>().Single();
                foreach (TreeNode file in tree.Nodes.Cast<TreeNode>().SelectMany(root => root.Nodes.Cast<TreeNode>()))
                {
                    Console.WriteLine(file.Text + ": " + string.Join(", ", file.Nodes.Cast<TreeNode>().Select(n => n.Text)));
                    foreach (TreeNode declaration in file.Nodes)
                        declaration.Checked = true;
                }
                scan.TransferFilterToPlc();
                foreach (STFilterPlc file in scan.FileList)
                {
                    var doc = new XmlDocument();
                    doc.Load(file.sFilename);
                    Console.WriteLine("---- " + file.sFilename);
                    Console.WriteLine(doc.SelectSingleNode(file.sNodeName).InnerText.Trim());
                }
            }
            return 0;
        }
    }
}
