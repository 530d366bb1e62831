using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Examples.DriveManager;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using Xunit;

namespace Tests.DriveBase
{
    /// <summary>
    /// The drive base's tests, and those of the drive manager over it, share the process-wide pools, files and
    /// settings and start the example as a child process;
    /// they run on their own, after the parallel tests, so as not to load the machine beside them.
    /// </summary>
    [CollectionDefinition("Drive base catalogue", DisableParallelization = true)]
    public class DriveBaseCatalogueCollection
    {
    }

    /// <summary>
    /// The peripherals catalogue of the drive base and the additional files of its articles, read
    /// from the developer peripherals root as the example reads them (the pools read their root
    /// once per process; every test of the drive base chooses the same one).
    /// </summary>
    [Collection("Drive base catalogue")]
    public class DriveBaseCatalogueTests
    {
        public DriveBaseCatalogueTests()
        {
            Catalogue.Use(true);
        }

        [Fact]
        public void CatalogueLoadsEveryPoolAndLooksArticlesUpByOrderCode()
        {
            Assert.Equal(new[] { "AM8031-0D00-0000", "AM8031-0D01-0000" }, MotorPool.Instance.DataSheetList.SelectMany(ds => ds.Motors).Select(m => m.OrderCode));
            Assert.Equal("Privalix", MotorPool.Instance.LookupMotorDataSheet("AM8031-0D01-0000").Vendor.Name);
            Assert.True(MotorPoolExtra.Instance.LookupSynchronACMotor("AM8031-0D01-0000").HasBrake);
            Assert.IsType<RotaryPmsmAddDataModel>(MotorAddendaPoolExtra.Instance.LookupFromOrderCode("AM8031-xDxx-0000"));
            Assert.NotNull(DrivePoolExtra.Instance.LookupFromOrderCode("AX8206-x000-0000"));
            Assert.NotNull(CablePoolExtra.Instance.LookupFromOrderCode("ZK4500-8023-0xxx"));
            Assert.NotNull(FeedbackPoolExtra.Instance.LookupFromOrderCode("FB-RES-2P"));
            Assert.NotNull(BrakeResistancePoolExtra.Instance.LookupFromOrderCode("AX2090-BW65-0300"));
            Assert.Equal("AG2250-LP070S-7-x01", GearboxPoolExtra.Instance.LookupFromOrderCode("AG2250-LP070S-7-x00").GeneralOrderCode);
            Assert.Null(DrivePoolExtra.Instance.LookupFromOrderCode("AX9999-0000"));
            Assert.Empty(CatalogVerb.SheetErrors(true));
            Assert.Empty(CatalogVerb.SheetErrors(false));
        }

        [Fact]
        public void PoolsOutsideTheDeveloperRootRefuseUnsignedSheetsAndAnyRootReportsBrokenXml()
        {
            var database = RunCatalog("database");
            foreach (string sheet in new[] { "AM8031.xml", "AX8206.xml", "AX5106.xml", "EL7211.xml", "AG2250.xml", "ZK4500.xml", "AX2090.xml" })
                Assert.Contains(sheet, database.Substring(database.IndexOf("signature errors:")));
            Assert.Contains("motors: AM8031-0D00-0000, AM8031-0D01-0000", database);
            Assert.Contains("drives: (none)", database);

            string root = Path.Combine(Path.GetTempPath(), "peripherals-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Catalogue.DeveloperRoot, root);
            // Well-formed, but a parameter name the schema does not know: the sheet does not deserialize.
            File.WriteAllText(Path.Combine(root, "Drives", "xeds", "Broken.xml"),
                "<DrivesDataSheet><Drives><Drive><Parameter><Name>NoSuchParameter</Name></Parameter></Drive></Drives></DrivesDataSheet>");
            // A second addendum sheet whose motor has the same shaft material (C45) as AM8031.
            string addenda = Path.Combine(root, "MotorPriceList", "xeds");
            File.WriteAllText(Path.Combine(addenda, "AM8032.xml"), File.ReadAllText(Path.Combine(addenda, "AM8031.xml")).Replace("AM8031-xDxx", "AM8032-xDxx"));
            var developer = RunCatalog(root);
            Assert.Contains("motor addenda: AM8031-xDxx-0000, AM8032-xDxx-0000", developer);
            Assert.Contains("parse errors: Broken.xml", developer);
            Assert.Contains("drives: AX5106-x000-0000, AX8108-x000-0000, AX8206-x000-0000", developer);
            Assert.Contains("signature errors: (none)", developer);
        }

        [Fact]
        public void ArticleFilesAreRegisteredAndStoredUnderTheirNames()
        {
            var gearbox = GearboxPoolExtra.Instance.LookupFromOrderCode("AG2250-LP070S-7-x01");
            Assert.Equal(new[] { "AG2250-cad", "AG2250-manual", "AG2250-picture", "AG2250-step" },
                AddFilePool.Instance.AddFileSets.Where(s => s.DataAvailable).Select(s => s.ID).OrderBy(id => id));
            Assert.Equal(FileTypeType.ZIP, AddFilePool.Instance.GetZipFile("AG2250-cad", DSType.Gearbox).FileType);
            Assert.Null(AddFilePool.Instance.GetPdfFile("AG2250-manual", DSType.Drive));
            string dir = Path.Combine(Path.GetTempPath(), "documents-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string stored = gearbox.Documentation.StoreFileToDirectory(dir, DSType.Gearbox, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            Assert.Equal(Path.Combine(dir, "AG2250-manual"), stored);
            Assert.StartsWith("%PDF", File.ReadAllText(stored));
            string picture = AddFilePool.Instance.GetPngFile(gearbox.PictureID, DSType.Gearbox).StoreFile(dir);
            Assert.Equal(Path.Combine(dir, "Gearbox picture.png"), picture);
            Assert.Equal(FileTypeType.STEP, AddFilePool.GetFileType("model.step"));
            Assert.Equal(FileTypeType.STEP, AddFilePool.GetFileType("model.STP.zip"));
            Assert.Equal(FileTypeType.UNDEFINED, AddFilePool.GetFileType("README"));
            Assert.Equal(".zip", AddFilePool.GetFileExtension(FileTypeType.ZIP));
        }

        [Fact]
        public void OrderCodeSubstitutesReplaceOnlyTheCodesTheyList()
        {
            var substitutes = GearboxPool.Instance.OrderCodeSubstitutes;
            Assert.Equal("AG2250-LP070S-7-x01", substitutes.actualizeOrderCode("AG2250-LP070S-7-x00"));
            Assert.Equal("AG2250-LP070S-7-x02", substitutes.actualizeOrderCode("AG2250-LP070S-7-x02"));
            Assert.Equal("AM8031-xDxx-0000", MotorAddendaPool.Instance.OrderCodeSubstitutes.actualizeOrderCode("AM8031-xDxx-0000"));
        }

        /// <summary>Runs the example's catalog verb in a process of its own, with a registry of its own.</summary>
        private static string RunCatalog(string mode)
        {
            string home = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            var start = new ProcessStartInfo("mono", "\"" + typeof(CatalogVerb).Assembly.Location + "\" catalog \"" + mode + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
