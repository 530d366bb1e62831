/*
 * Lists one ITargetInfos per target in the statistics.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsTargets
	{
        List<ITargetInfos> TargetInformation { get; }
    }
}
