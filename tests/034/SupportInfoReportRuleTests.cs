using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Examples.SupportInfo;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using TwinCAT.Ads;
using TwinCAT.SupportInfoReport;
using TwinCAT.SupportInfoReport.Definition;
using Xunit;

namespace Tests.SupportInfoReport
{
    [Collection("Installed fonts")]
    public class SupportInfoReportRuleTests
    {
        private static List<Table> Tables(PdfCreator pdf)
        {
            // The document is read from the private field "document", so renaming that field
            // breaks this helper.
            var document = (Document)typeof(PdfCreator).GetField("document", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pdf);
            // Only tables in the first section are returned.
            return document.Sections[0].Elements.OfType<Table>().ToList();
        }

        private static string[] Row(Row row)
        {
            // A cell's text is the Text elements of its paragraphs, joined together. Other
            // elements are ignored.
            return row.Cells.Cast<Cell>().Select(c => string.Concat(c.Elements.OfType<Paragraph>()
                .SelectMany(p => p.Elements.OfType<Text>()).Select(t => t.Content))).ToArray();
        }

        [Fact]
        public void SystemTablesNameTheRemoteSystemAndShowTheAdministratorFlag()
        {
            var pdf = new PdfCreator("Scope");
            pdf.AddTable("Local System Specification", new SystemSpec() { Name = "PC", Admin = "0" });
            var remote = new SystemSpec() { Name = "CX", AmsNetId = new AmsNetId("5.1.2.3.1.1"), Admin = "1", TcVersion = "3.1" };
            remote.CPUSpeci.Name = "Atom";
            pdf.AddTable("Remote System Specification", remote);
            pdf.AddTable("Remote System Specification", new SystemSpec() { Admin = "yes", AmsNetId = AmsNetId.Local });

            List<Table> tables = Tables(pdf);
            // Wingdings 2 is not installed here, so the flag is written as text.
            Assert.Equal(new[] { "", "Local System Specification", "Architecture /" },
                tables[0].Rows.Cast<Row>().Select(r => string.Join(" ", Row(r)).Trim()));
            // Admin "1" reads as True.
            Assert.Equal(new[] { "", "Remote System Specification", "Device Name CX", "NetId 5.1.2.3.1.1", "TwinCAT Version 3.1", "Architecture /", "CPU Atom", "Is Administrator True" },
                tables[1].Rows.Cast<Row>().Select(r => string.Join(" ", Row(r)).Trim()));
            // Admin "yes" reads as False.
            Assert.Equal("Is Administrator False", string.Join(" ", Row(tables[2].Rows[tables[2].Rows.Count - 1])));
        }

        [Fact]
        public void ParagraphTablesStandAloneAndShareTheWidthAfterTheFirstColumn()
        {
            var pdf = new PdfCreator("Scope");
            var rows = new[] { new InfoTableMember() { RowValues = new[] { "Press force", null, "1 ms" } } };
            pdf.AddTable("Charts", new[] { "Chart", "Channels", "Sample Time" }, rows);
            pdf.AddTable("", new[] { "A first column header of some length", "B", "C" }, rows);

            List<Table> tables = Tables(pdf);
            // The first column is 5 cm and the other two share the rest at 5.5 cm each, 16 cm in
            // all.
            Assert.Equal(new[] { 5.0, 5.5, 5.5 }, tables[0].Columns.Cast<Column>().Select(c => System.Math.Round(c.Width.Centimeter, 3)));
            // A long first header widens the first column to 9 cm, which leaves 7 cm for the
            // others, 3.5 cm each.
            Assert.Equal(new[] { 9.0, 3.5, 3.5 }, tables[1].Columns.Cast<Column>().Select(c => System.Math.Round(c.Width.Centimeter, 3)));
            // The first row has zero height, so the table stands apart from the one before it.
            Assert.Equal(0, tables[0].Rows[0].Height.Centimeter);
            Assert.Equal(new[] { "Chart", "Channels", "Sample Time" }, Row(tables[0].Rows[1]));
            // A null value becomes an empty cell.
            Assert.Equal(new[] { "Press force", "", "1 ms" }, Row(tables[0].Rows[2]));
            // A folder that does not exist makes CreatePDF return false rather than throw.
            Assert.False(pdf.CreatePDF(Path.Combine(SupportInfoReportJobTests.TempDir(), "missing")));
        }

        [Fact]
        public void TargetsWithoutFileServicesOrMissingFilesAreRefused()
        {
            string drive = SupportInfoReportJobTests.TempDir(), local = SupportInfoReportJobTests.TempDir();
            var mdp = new MDPCommunication() { LocalFolder = local };
            // Connecting fails before the target is registered.
            Assert.False(mdp.Connect(new AmsNetId("5.9.9.9.1.1")));
            // The target answers but has no file services, so each check fails.
            using (new RemoteTarget("5.9.9.9.1.1", new Dictionary<string, string>() { { "C:", drive } }, false))
            {
                Assert.True(mdp.Connect(new AmsNetId("5.9.9.9.1.1")));
                Assert.False(mdp.FileSystemObjectAvailable());
                Assert.False(mdp.DiskManagementAvailable());
                Assert.False(mdp.DriveLetter(out List<string> drives));
                // The drive list is empty, not null.
                Assert.Empty(drives);
            }
            using (new RemoteTarget("5.9.9.9.1.1", new Dictionary<string, string>() { { "C:", drive } }))
            {
                Assert.True(mdp.Connect(new AmsNetId("5.9.9.9.1.1")));
                // A missing file gives false, while a missing folder throws, and nothing is
                // written locally.
                Assert.False(mdp.CopyFile("C:\\missing.txt"));
                Assert.Throws<AdsErrorException>(() => mdp.FileSystemObject("C:\\missing\\*", out _));
                Assert.Empty(Directory.GetFiles(local));
            }
        }

        [Fact]
        public void CopiesGoOnUntilAShortChunk()
        {
            string drive = SupportInfoReportJobTests.TempDir(), local = SupportInfoReportJobTests.TempDir();
            // 32768 bytes of a varying pattern, so a lost or repeated chunk changes the compared
            // content.
            byte[] content = Enumerable.Range(0, 0x8000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(drive, "trace.bin"), content);
            using (new RemoteTarget("5.9.9.8.1.1", new Dictionary<string, string>() { { "C:", drive } }))
            {
                var mdp = new MDPCommunication() { LocalFolder = local };
                Assert.True(mdp.Connect(new AmsNetId("5.9.9.8.1.1")));
                Assert.True(mdp.CopyFile("C:\\trace.bin"));
            }
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(local, "trace.bin")));
        }
    }
}
