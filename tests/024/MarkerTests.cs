using Examples.Scope;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>Time markers added to a chart after a record, and the marker table with their values and difference.</summary>
    [Collection("Scope client")]
    public class MarkerTests
    {
        [Fact]
        public void MarkerTableGivesTheValuesAtEachMarkerAndTheirDifference()
        {
            using (var host = new ApiHost("10.1.1.7.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 500, new[] { "MAIN.fLevel:REAL64=1.5,2,4,8.5", "MAIN.nCount:INT16=10,20,30,40" });
                // The values change about 150 ms after the record start, then every 500 ms: the
                // markers stand in the middle of the first and the third value.
                var table = ApiMarkersVerb.Table(host, 400, 1400);
                Assert.Equal(new[]
                {
                    "marker | fLevel | nCount",
                    "M1 | 1.5 | 10",
                    "M2 | 4 | 30",
                    "M2 - M1 | 2.5 | 20",
                }, table);
            }
        }
    }
}
