using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Examples.SupportInfo;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Advanced;
using PdfSharpCore.Pdf.IO;
using TwinCAT.Ads;
using TwinCAT.SupportInfoReport;
using Xunit;

namespace Tests.SupportInfoReport
{
    /// <summary>The report reads the installed fonts through libgdiplus (the Wingdings 2 check); these
    /// tests run alone, not while window tests draw text with it.</summary>
    [CollectionDefinition("Installed fonts", DisableParallelization = true)]
    public class InstalledFontsCollection
    {
    }

    /// <summary>Tests of the support information report, run as the example runs it.</summary>
    [Collection("Installed fonts")]
    public class SupportInfoReportJobTests
    {
        internal static string TempDir()
        {
            // A GUID in "N" form gives each call its own folder, so tests never share files.
            string dir = Path.Combine(Path.GetTempPath(), "si-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ContactDataAndSystemSpecificationNotifyChangesAndReadTheOsImage()
        {
            var contact = new UserData();
            var events = new List<string>();
            contact.PropertyChanged += (s, e) => events.Add(e.PropertyName + "=" + contact.Name);
            contact.NameChanged += (s, e) => events.Add("typed " + e.Value);
            contact.Name = "Anna";
            // Setting the same name again raises no event.
            contact.Name = "Anna";
            contact.Mail = "anna@example.com";
            // NameChanged fires before PropertyChanged. The Mail entry shows the Name that the
            // handler reads, not the mail address.
            Assert.Equal(new[] { "typed Anna", "Name=Anna", "Mail=Anna" }, events);

            var xml = new XmlDocument();
            xml.LoadXml("<OsImage>\n  <Device>CX5130</Device>\n  <Version>6.0.42</Version>\n  <Level>HPS</Level>\n  <OsName>Windows Embedded Compact 7</OsName>\n  <OsVersion>7.0.3</OsVersion>\n</OsImage>");
            var spec = new SystemSpec();
            int changes = 0;
            spec.OSInfoChanged += (s, e) => changes++;
            spec.OSInformation = new SystemSpec.OsImage(xml.DocumentElement);
            // One assignment raises exactly one OSInfoChanged.
            Assert.Equal(1, changes);
            var image = spec.OSInformation;
            Assert.Equal(new[] { "CX5130", "6.0.42", "HPS", "Windows Embedded Compact 7", "7.0.3" },
                new[] { image.ImageDevice, image.ImageVersion, image.ImageLevel, image.OsName, image.OsVersion });
            // A null element gives empty strings rather than an exception.
            Assert.Equal("", new SystemSpec.OsImage(null).OsName);
        }

        [Fact]
        public void PdfReportShowsContactSystemsContentParagraphsAndModules()
        {
            string dir = TempDir();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "report.xml");

            // The arguments are the report data and the output folder. A result of 0 means the PDF
            // was written.
            Assert.Equal(0, new PdfVerb().Run(new[] { data, dir }));

            using (PdfDocument pdf = PdfReader.Open(Path.Combine(dir, "SupportInfoReport.pdf"), PdfDocumentOpenMode.Import))
            {
                Assert.Equal("Privalix Support Info Report", pdf.Info.Title);
                string text = PdfText(pdf);
                Assert.StartsWith("TwinCAT Scope View Contact Data Firstname Anna Lastname Berger", text);
                Assert.Contains("Remote System Specification Device Name CX", text);
                Assert.Contains("NetId 5.63.42.16.1.1 TwinCAT Version 3.1.4024.22 Device CX5130 Image Version 6.0.42 Image Level HPS", text);
                Assert.Contains("Is Administrator False", text);
                Assert.Contains("Attachment Press.tcscopex Attachment Record_0815.svdx Attachment CurrentConfig.xml File ScopeServer.log", text);
                Assert.Contains("Chart Channels Sample Time Press force 4 1 ms", text);
                Assert.Contains("Modules Currently Loaded Name Version", text);
                // Text meant only for the dialog must not reach the PDF.
                Assert.DoesNotContain("Dialog only", text);
                // Each loaded module is listed with its version, and this assembly reports
                // 0.0.0.0.
                Assert.Contains("TwinCAT.SupportInfoReport.Definition 0.0.0.0", text);
            }
        }

        /// <summary>The words that the pages show, in the order they are drawn (fonts are written
        /// as glyph ids, read back through each font's ToUnicode map).</summary>
        private static string PdfText(PdfDocument pdf)
        {
            var words = new List<string>();
            foreach (PdfPage page in pdf.Pages)
            {
                var maps = new Dictionary<string, Dictionary<string, char>>();
                var fonts = page.Resources.Elements.GetDictionary("/Font");
                foreach (string name in fonts.Elements.Keys)
                {
                    // Each font's ToUnicode map links 4-hex-digit glyph ids to characters.
                    string cmap = Encoding.ASCII.GetString(fonts.Elements.GetDictionary(name).Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue);
                    // From each "<lo><hi><dst>" range, only lo is mapped, to dst.
                    maps[name] = Regex.Matches(cmap, "<(\\w{4})><\\w{4}><(\\w{4})>").Cast<Match>()
                        .ToDictionary(m => m.Groups[1].Value, m => (char)Convert.ToInt32(m.Groups[2].Value, 16));
                }
                // The page's content streams are joined in order and read as ASCII.
                string content = string.Concat(page.Contents.Elements.Select(e => Encoding.ASCII.GetString(((PdfDictionary)((PdfReference)e).Value).Stream.UnfilteredValue)));
                string font = null;
                // Tf sets the current font and Tj draws a hex glyph string, so the font has to be
                // tracked in drawing order.
                foreach (Match m in Regex.Matches(content, "(/\\w+) [\\d.]+ Tf|<([\\w\\s]+)> Tj"))
                {
                    if (m.Groups[1].Success)
                        font = m.Groups[1].Value;
                    else
                    {
                        // Whitespace inside the hex string is dropped. Each glyph is 4 hex digits,
                        // so "00240025" is two glyphs.
                        string glyphs = Regex.Replace(m.Groups[2].Value, "\\s", "");
                        words.Add(string.Concat(Enumerable.Range(0, glyphs.Length / 4).Select(k => maps[font][glyphs.Substring(k * 4, 4)])));
                    }
                }
            }
            // The words are joined by single spaces, so assertions can match runs of words across
            // table cells.
            return string.Join(" ", words);
        }

        [Fact]
        public void RemoteTargetIsBrowsedAndAFileCopied()
        {
            string drive = TempDir(), local = TempDir();
            Directory.CreateDirectory(Path.Combine(drive, "Boot", "Plc"));
            File.WriteAllText(Path.Combine(drive, "Boot", "CurrentConfig.xml"), "<TcSmProject />");
            // The target serves its "C:" drive from the temporary folder.
            using (new RemoteTarget("5.1.2.3.1.1", new Dictionary<string, string>() { { "C:", drive } }))
            {
                var mdp = new MDPCommunication() { LocalFolder = local };
                Assert.True(mdp.Connect(new AmsNetId("5.1.2.3.1.1")));
                Assert.True(mdp.FileSystemObjectAvailable());
                Assert.True(mdp.DiskManagementAvailable());
                Assert.True(mdp.DriveLetter(out List<string> drives));
                // The drive is reported with a trailing backslash.
                Assert.Equal(new[] { "C:\\" }, drives);
                mdp.FileSystemObject("C:\\Boot\\*", out List<ST_DirInfo> entries);
                // The entries are sorted ordinally, so the result does not depend on the listing
                // order.
                Assert.Equal(new[] { "CurrentConfig.xml False", "Plc True" }, entries.Select(e => e.Name + " " + e.isDirectory).OrderBy(e => e, StringComparer.Ordinal));
                Assert.True(mdp.CopyFile("C:\\Boot\\CurrentConfig.xml"));
            }
            // The copy lands in LocalFolder under the remote file's name.
            Assert.Equal("<TcSmProject />", File.ReadAllText(Path.Combine(local, "CurrentConfig.xml")));
        }

        [Fact]
        public void ParagraphControlsFindTheXamlThatTheLoaderNames()
        {
            // The dialog's controls are WPF (not run here): their loader asks for
            // "/TwinCAT.SupportInfoReport;component/<name>.xaml", which WPF finds as "<name>.baml".
            var assembly = typeof(UserData).Assembly;
            // WPF compiles XAML into the assembly's g.resources, with keys in lower case and
            // ending in ".baml".
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("TwinCAT.SupportInfoReport.g.resources")))
            {
                var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                Assert.Contains("ucprogramminfoparagraph.baml", names);
                Assert.Contains("openfiledialogremote.baml", names);
                Assert.Contains("supportinfocontrol.baml", names);
            }
        }
    }
}
