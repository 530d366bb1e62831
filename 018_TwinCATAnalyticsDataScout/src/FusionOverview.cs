/*
 * Overview type adding nothing to OverviewBase beyond a parameterless constructor and a copy
 * constructor.
 */
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Analytics.DataScout
{
    public class FusionOverview : OverviewBase
    {
        public FusionOverview() : base()
        {
        }

        public FusionOverview(FusionOverview overview) : base(overview)
        {
        }
    }
}
