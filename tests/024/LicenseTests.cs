using Examples.Scope;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>The feature gate of a .NET host with every licence refused by the stand-in.</summary>
    [Collection("Scope client")]
    public class LicenseTests
    {
        [Fact]
        public void RefusedLicenceLeavesOnlyTheFreeFeatures()
        {
            using (var host = new ApiHost("10.1.1.2.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                Assert.Equal(ScopeLicense.None, ScopeProjectBase.GetScopeLicense());
                Assert.True(ScopeProjectBase.TryValidateFeature(Features.ExportADS));
                Assert.False(ScopeProjectBase.TryValidateFeature(Features.ExportDiadem));
                Assert.Throws<InvalidProductLevelException>(() => ScopeProjectBase.ValidateFeature(Features.Reporting));
                Assert.Throws<InvalidProductLevelException>(() => ScopeProjectBase.ValidateFeature(Features.ControlIntegration));
                host.Project.AnalyticsEngineConfig = "analytics";
                Assert.NotNull(ApiSteps.StartRecordBehindCheck(host.Project));
                Assert.Equal("2.5", host.Project.WriteAnalyticsParameter("MAIN.fGain", "2.5"));
                host.Project.StopRecord();
                Assert.Equal("2.5", host.Server.AnalyticsParameters["MAIN.fGain"]);
            }
        }
    }
}
