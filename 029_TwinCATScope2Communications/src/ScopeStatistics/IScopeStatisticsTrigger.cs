/*
 * Lists one ITriggerInfos per trigger in the statistics, read-only.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsTrigger
    {
        List<ITriggerInfos> TriggerInformation { get; }
    }
}
