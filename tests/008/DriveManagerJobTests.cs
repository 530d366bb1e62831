using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Xunit;

namespace Tests.DriveManagerLib
{
    /// <summary>
    /// One test for each job of the drive manager engine (008), run the way the example runs it. They
    /// read the drive base's catalogue from the developer root, as the drive base's tests do.
    /// </summary>
    [Collection("Drive base catalogue")]
    public class DriveManagerJobTests
    {
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", name);

        internal static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dm2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public DriveManagerJobTests()
        {
            Catalogue.Use(true);
        }

        [Fact]
        public void ProjectOfTheEtherCATDrivesSavesLoadsAndZipsItsDriveFiles()
        {
            string dir = NewFolder(), tsproj = Data("project.tsproj");
            var host = new Dm2Host();
            var logic = new DriveLogic(host, dir, host);
            logic.DMProj.DriveRefs.AddRange(logic.GetDriveRefsFromTwinCATEtherCATMaster(tsproj, logic.GetEtherCATMasters(tsproj).Single(), false));
            logic.SaveProject(false);
            Assert.Equal(new[] { "Drive 1 (AX8206)", "Drive 2 (AX8206)" }, logic.DMProj.DriveRefs.Select(d => logic.LoadTcDMDrive(d.FileName).Name));
            TcDMDrive loaded = logic.LoadTcDMDrive(Path.Combine(dir, "Drive 2 (AX8206).tcdmdrv"));
            Assert.Equal("AX8206-x000-0000", loaded.OrderCode);
            Assert.NotNull(loaded.DataBaseModel);
            Assert.Single(loaded.Inverter.Channels);
            logic.SaveTcDMDrive(loaded, Path.Combine(dir, "copy.tcdmdrv"), false);
            Assert.Equal("TIID^Device 1 (EtherCAT)^Drive 2 (AX8206)", logic.LoadTcDMDrive(Path.Combine(dir, "copy.tcdmdrv")).TcLink.IoItemPathName);
            string zip = Path.Combine(dir, "project.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                logic.SaveProjectToArchive(dir, archive);
            using (var archive = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { "Drive 1 (AX8206).tcdmdrv", "Drive 2 (AX8206).tcdmdrv" }, archive.Entries.Select(e => e.FullName.TrimStart('\\')));
        }
    }
}
