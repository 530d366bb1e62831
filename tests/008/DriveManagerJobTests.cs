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

        [Fact]
        public void DrivesOfTheSameFamilyCompareAndImportAndADriveOfAnotherTypeIsRefused()
        {
            var host = new Dm2Host();
            var logic = new DriveLogic(host, Path.GetTempPath(), host);
            TcDMDrive target = logic.LoadTcDMDrive(Data("ax8206-0200.tcdmdrv"));
            TcDMDrive older = logic.LoadTcDMDrive(Data("ax8206-0100.tcdmdrv")), newer = logic.LoadTcDMDrive(Data("ax8206-0300.tcdmdrv"));
            VerifyResult result = DriveLogic.VerifyIfImportableDrive(target, older, false);
            Assert.True(result.IsValid && DriveLogic.VerifyIfComparableDrive(target, older).IsValid);
            Assert.Null(result.WarningMessage);
            result = DriveLogic.VerifyIfImportableDrive(target, newer, false);
            Assert.True(result.IsValid);
            Assert.StartsWith("AX8206-0000-0300 has new features", result.WarningMessage);
            TcDMDrive terminal = logic.LoadTcDMDrive(Data("el7211.tcdmdrv"));
            result = DriveLogic.VerifyIfImportableDrive(target, terminal, false);
            Assert.False(result.IsValid || DriveLogic.VerifyIfComparableDrive(target, terminal).IsValid);
            Assert.Equal("AX8206-0000-0200 has a different module type or motor type to that expected by EL7211-0010-0017", result.ErrMessage.Trim());
        }
    }
}
