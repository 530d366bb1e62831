using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TwinCAT.Ads;
using TwinCAT.SupportInfoReport;
using TwinCAT.SupportInfoReport.Definition;

namespace Examples.SupportInfo
{
    /// <summary>
    /// The content of a support report as its host gathers it, read from an XML file:
    ///   &lt;SupportInfoReport Product="..."&gt;
    ///     &lt;Contact Name Lastname Company Country City Street Phone Mail /&gt;
    ///     &lt;System Title="Local System Specification" Name NetId TcVersion WindowsVersion Architecture Cpu Admin&gt;
    ///       &lt;OsImage&gt; five elements: device, image version, image level, OS name, OS version &lt;/OsImage&gt;
    ///       &lt;Motherboard Name Manufacturer /&gt; &lt;Ram Manufacturer Size Speed /&gt; &lt;Memory DeviceID Size FreeSpace /&gt;
    ///     &lt;/System&gt;
    ///     &lt;Report Behaviour&gt; &lt;Route Name NetId Reachable /&gt; &lt;Attachment File [Copy] /&gt; &lt;File Path /&gt; &lt;/Report&gt;
    ///     &lt;Text Title Pdf Dialog&gt;text&lt;/Text&gt; &lt;List ...&gt;&lt;Value&gt;..&lt;/Value&gt;&lt;/List&gt;
    ///     &lt;Table ... Header="a|b"&gt;&lt;Row&gt;x|y&lt;/Row&gt;&lt;/Table&gt;
    ///   &lt;/SupportInfoReport&gt;
    /// The objects exist before Load fills them, so that their events can be watched.
    /// </summary>
    internal class ReportFile
    {
        public string Product;
        public readonly UserData Contact = new UserData();
        public readonly List<KeyValuePair<string, SystemSpec>> Systems = new List<KeyValuePair<string, SystemSpec>>();
        public readonly ReportData Report = new ReportData();
        public readonly List<InfoParagraph> Paragraphs = new List<InfoParagraph>();

        public void Load(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            Product = A(root, "Product");
            XmlNode c = root.SelectSingleNode("Contact");
            Contact.Name = A(c, "Name");
            Contact.Lastname = A(c, "Lastname");
            Contact.Company = A(c, "Company");
            Contact.Country = A(c, "Country");
            Contact.City = A(c, "City");
            Contact.Street = A(c, "Street");
            Contact.Phone = A(c, "Phone");
            Contact.Mail = A(c, "Mail");
            foreach (XmlNode s in root.SelectNodes("System"))
                Systems.Add(new KeyValuePair<string, SystemSpec>(A(s, "Title"), System(s)));
            XmlNode r = root.SelectSingleNode("Report");
            Report.Behaviour = A(r, "Behaviour");
            foreach (XmlNode n in r.SelectNodes("Route"))
                Report.AddRoute(A(n, "Name"), A(n, "NetId"), A(n, "Reachable") == "true");
            foreach (XmlNode n in r.SelectNodes("Attachment"))
                Report.AddAttItem(A(n, "Copy") == null ? new AttachedFile(A(n, "File")) : new AttachedFile(A(n, "File"), A(n, "Copy")));
            foreach (XmlNode n in r.SelectNodes("File"))
                Report.AddInternList(new AttachedFile(A(n, "Path")));
            foreach (XmlNode n in root.SelectNodes("Text|List|Table"))
                Paragraphs.Add(Paragraph(n));
        }

        private static SystemSpec System(XmlNode s)
        {
            var spec = new SystemSpec() { Name = A(s, "Name"), TcVersion = A(s, "TcVersion"), WindowsVersion = A(s, "WindowsVersion"), Admin = A(s, "Admin") };
            if (A(s, "NetId") != null)
                spec.AmsNetId = new AmsNetId(A(s, "NetId"));
            if (A(s, "Architecture") != null)
                spec.BitArchitecture = A(s, "Architecture");
            spec.CPUSpeci.Name = A(s, "Cpu");
            if (s.SelectSingleNode("OsImage") != null)
                spec.OSInformation = new SystemSpec.OsImage(s.SelectSingleNode("OsImage"));
            foreach (XmlNode n in s.SelectNodes("Motherboard"))
                spec.MotherboardInfo = new SystemSpec.Motherboard() { Name = A(n, "Name"), Manufacturer = A(n, "Manufacturer") };
            foreach (XmlNode n in s.SelectNodes("Ram"))
                spec.RamList.Add(new SystemSpec.RAM() { Manufacturer = A(n, "Manufacturer"), Size = ulong.Parse(A(n, "Size")), Speed = int.Parse(A(n, "Speed")) });
            foreach (XmlNode n in s.SelectNodes("Memory"))
                spec.MemoryList.Add(new SystemSpec.Memory() { DeviceID = A(n, "DeviceID"), Size = int.Parse(A(n, "Size")), FreeSpace = int.Parse(A(n, "FreeSpace")) });
            return spec;
        }

        private static InfoParagraph Paragraph(XmlNode n)
        {
            InfoParagraph p;
            if (n.Name == "Text")
                p = new InfoText() { Value = n.InnerText };
            else if (n.Name == "List")
                p = new InfoList() { Values = n.SelectNodes("Value").Cast<XmlNode>().Select(v => v.InnerText).ToArray() };
            else
            {
                string[] header = A(n, "Header").Split('|');
                p = new InfoTable()
                {
                    Header = header,
                    Columns = header.Length,
                    Member = n.SelectNodes("Row").Cast<XmlNode>().Select(v => new InfoTableMember() { RowValues = v.InnerText.Split('|') }).ToArray()
                };
            }
            p.Title = A(n, "Title");
            p.ShowInPdf = A(n, "Pdf") != "false";
            p.ShowInDialog = A(n, "Dialog") != "false";
            return p;
        }

        private static string A(XmlNode node, string name)
        {
            return node.Attributes[name]?.Value;
        }
    }
}
