using System;
using System.IO;
using System.Linq;
using TwinCAT.SupportInfoReport;
using TwinCAT.SupportInfoReport.Definition;

namespace Examples.SupportInfo
{
    /// <summary>
    /// Writes the support report of the file as PDF into the folder: contact data, system
    /// specifications, report content, the product's paragraphs shown in the PDF and the
    /// assemblies loaded.
    /// </summary>
    public class PdfVerb : IVerb
    {
        public string Name => "pdf";
        public string Usage => "<report.xml> <outdir>  (writes <outdir>/SupportInfoReport.pdf)";

        public int Run(string[] args)
        {
            var file = new ReportFile();
            file.Load(args[0]);
            var pdf = new PdfCreator(file.Product);
            pdf.AddTable(file.Contact);
            foreach (var system in file.Systems)
                pdf.AddTable(system.Key, system.Value);
            pdf.AddTable(file.Report);
            foreach (var paragraph in file.Paragraphs.Where(p => p.ShowInPdf))
            {
                if (paragraph is InfoText text)
                    pdf.AddText(text.Title, text.Value);
                else if (paragraph is InfoList list)
                    pdf.AddList(list.Title, list.Values.ToList());
                else if (paragraph is InfoTable table)
                    pdf.AddTable(table.Title, table.Header, table.Member);
            }
            pdf.AddTable(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).OrderBy(a => a.FullName).ToList());
            if (!pdf.CreatePDF(args[1]))
            {
                Console.WriteLine("the report could not be written");
                return 2;
            }
            string path = Path.Combine(args[1], "SupportInfoReport.pdf");
            Console.WriteLine(path + ": " + new FileInfo(path).Length + " bytes");
            return 0;
        }
    }
}
