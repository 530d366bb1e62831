using System;
using System.Linq;

namespace Examples.SupportInfo
{
    /// <summary>
    /// Gathers a report's content from the file, prints each change notification of the report
    /// data and the contact data, removes the attachments at the given indexes and prints the
    /// content.
    /// </summary>
    public class CollectVerb : IVerb
    {
        public string Name => "collect";
        public string Usage => "<report.xml> [attachment index to remove]...  (report content, contact data, system specification)";

        public int Run(string[] args)
        {
            var file = new ReportFile();
            file.Report.BehaviourChanged += (s, e) => Console.WriteLine("event: behaviour " + e.Value);
            file.Report.RouteListChanged += (s, e) => Console.WriteLine("event: routes " + e.Value);
            file.Report.InternListChanged += (s, e) => Console.WriteLine("event: files " + file.Report.InternList.Count);
            file.Report.AttachmentListChanged += (s, e) => Console.WriteLine("event: attachments " + file.Report.AttachmentList.Count);
            file.Report.PropertyChanged += (s, e) => Console.WriteLine("event: property " + e.PropertyName);
            file.Contact.PropertyChanged += (s, e) => Console.WriteLine("event: contact " + e.PropertyName);
            file.Load(args[0]);
            foreach (string index in args.Skip(1))
                file.Report.RemoveAttItem(int.Parse(index));

            var c = file.Contact;
            Console.WriteLine("product: " + file.Product);
            Console.WriteLine("contact: " + string.Join(" | ", c.Name, c.Lastname, c.Company, c.Country, c.City, c.Street, c.Phone, c.Mail));
            foreach (var system in file.Systems)
            {
                var spec = system.Value;
                Console.WriteLine(system.Key + ": " + string.Join(" | ", spec.Name, spec.AmsNetId, spec.TcVersion, spec.WindowsVersion, spec.BitArchitecture, spec.CPUSpeci.Name, spec.Admin));
                if (spec.OSInformation != null)
                    Console.WriteLine("  image: " + string.Join(" | ", spec.OSInformation.ImageDevice, spec.OSInformation.ImageVersion, spec.OSInformation.ImageLevel, spec.OSInformation.OsName, spec.OSInformation.OsVersion));
                Console.WriteLine("  motherboard: " + spec.MotherboardInfo.Name + ", RAM modules: " + spec.RamList.Count + ", drives: " + spec.MemoryList.Count);
            }
            Console.WriteLine("behaviour: " + file.Report.Behaviour);
            foreach (var route in file.Report.RouteList)
                Console.WriteLine("route: " + route + (route.IsReachable ? " (reachable)" : " (not reachable)"));
            foreach (var attachment in file.Report.AttachmentList)
                Console.WriteLine("attachment: " + attachment + (attachment.IsRemote ? " (copy " + attachment.InternFile + ")" : ""));
            foreach (var intern in file.Report.InternList)
                Console.WriteLine("file: " + intern);
            foreach (var paragraph in file.Paragraphs)
                Console.WriteLine("paragraph: " + paragraph.GetType().Name + " " + paragraph.Title + (paragraph.ShowInPdf ? " [pdf]" : "") + (paragraph.ShowInDialog ? " [dialog]" : ""));
            return 0;
        }
    }
}
