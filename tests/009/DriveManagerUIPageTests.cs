using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>The page view models of 009 that hold WPF types, run over the WPF stand-ins of stubs/.</summary>
    [Collection("Drive base catalogue")]
    public class DriveManagerUIPageTests
    {
        private static IIRFilter2OrderCoefficientsSet Filter(ControllerFilterType type, double fl, double dl, double fh, double dh) =>
            new ControllerFilter { FilterType = type, LowPassFrequency = fl, LowPassDamping = dl, HighPassFrequency = fh, HighPassDamping = dh }
                .GetIRRFilter2OrderCoefficientsSet(0.000001, 1073741824);

        [Fact]
        public void ControllerFilterGainAndPhaseOverFrequency()
        {
            var page = new ControllerFilterViewModel();
            var lowPass = Filter(ControllerFilterType.LowPass2ndOrder, 1000, 0.7, 0, 0);
            // At the corner a second order low pass with damping 0.7 gives 1 / (2 * 0.7) and -90 degrees.
            Assert.Equal(20 * Math.Log10(1 / 1.4), page.GetFinalGainIndb(1000, 0.000001, lowPass), 2);
            Assert.Equal(-90, page.GetFinalPhaseInDegree(1000, 0.000001, lowPass), 1);
            Assert.Equal(0, page.GetFinalGainIndb(10, 0.000001, lowPass), 2);
            // Above the corner the real part turns negative: the phase goes on towards -180.
            Assert.InRange(page.GetFinalPhaseInDegree(5000, 0.000001, lowPass), -170, -160);
            // A notch divides the numerator damping by the denominator's at its centre: 0.05 / 0.5 is -20 dB.
            var notch = Filter(ControllerFilterType.Notch, 500, 0.5, 500, 0.05);
            Assert.Equal(-20, page.GetFinalGainIndb(500, 0.000001, notch), 1);
            Assert.Equal(0, page.GetFinalGainIndb(20, 0.000001, notch), 1);
        }

        [Fact]
        public void ScannedDrivesAreComparedWithTheProjectDrives()
        {
            Catalogue.Use(true);
            var logic = new DriveLogic(new XaeSolution(), Path.GetTempPath(), null) { MbxGatewaySettings = MailboxFile.Settings() };
            string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2ui", name);
            var project = logic.GetDriveRefsFromTwinCATEtherCATMaster(Data("scan-project.tsproj"), logic.GetEtherCATMasters(Data("scan-project.tsproj"))[0], false);
            var plant = logic.GetDriveRefsFromTwinCATEtherCATMaster(Data("scan-plant.tsproj"), logic.GetEtherCATMasters(Data("scan-plant.tsproj"))[0], false);

            Assert.False(new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), project, project).HasDifference);
            var compare = new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), plant, project);
            Assert.True(compare.HasDifference);
            string[] report = ScanDeviceDrivesCompareViewModel.GetDifferenceReport(compare.CompareItemVMs).Trim().Split('\n').Select(l => l.Trim()).ToArray();
            // Drives pair by object id: the renamed drive is the same drive, the third is new; all moved to another project.
            Assert.Equal(new[] { "Drive 1 (AX8206) is Relink;", "Drive 2 (AX8206) is Renamed; Relink;", "Drive 5 (AX8206) is New;" }, report);
            Assert.Equal(new[] { "Drive 1 (AX8206)", "Axis Y (AX8206)", "Drive 5 (AX8206)" }, compare.GetMergedDriveRefs().Select(d => d.Data.Name));
            // The other way round the third drive is no longer there.
            Assert.Contains("Drive 5 (AX8206) is Deleted;", ScanDeviceDrivesCompareViewModel.GetDifferenceReport(
                new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), project, plant).CompareItemVMs));
        }
    }
}
