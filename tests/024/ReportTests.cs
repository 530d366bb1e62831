using System.Linq;
using Examples.Scope;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model.Reporting;
using TwinCAT.Reporting.Wizards.Base.Model;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>The reporting configuration of a scope project.</summary>
    [Collection("Scope client")]
    public class ReportTests
    {
        [Fact]
        public void ProjectKeepsOneReportConfigurationOfItsOwnKind()
        {
            using (var host = new ApiHost("10.1.1.5.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                Assert.False(TwinCAT.Measurement.Scope.API.Model.ScopeProjectBase.TryValidateFeature(TwinCAT.Measurement.Scope.API.Features.Reporting));
                host.Project.SetManualReportConfiguration(new ScopeReportingConfiguration { Name = "first" });
                host.Project.SetManualReportConfiguration(new ScopeReportingConfiguration { Name = "second" });
                Assert.Equal("second", host.Project.GetManualReportConfiguration().Name);
                Assert.Single(host.Project.SubMember.OfType<ManualReportConfiguration>());
                Assert.ThrowsAny<System.Exception>(() => host.Project.SetManualReportConfiguration(new ManualReportConfiguration()));
            }
        }
    }
}
