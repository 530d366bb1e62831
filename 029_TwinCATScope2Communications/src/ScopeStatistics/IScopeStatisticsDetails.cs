/*
 * Lists one IDetailedInfos per entry, each with its own data type table, sample time and total.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsDetails
	{
		List<IDetailedInfos> DataTypeInfos { get;  }
	}
}
