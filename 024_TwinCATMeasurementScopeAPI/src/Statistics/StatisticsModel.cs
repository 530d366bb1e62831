/*
 * Gathers all statistics for a scope project by building eight sub-models in the constructor, each
 * from the same project, and exposes them through the statistics interfaces. The sub-models read
 * the project when they are constructed. To reflect later project changes, a new StatisticsModel
 * has to be built.
 */
#region

using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications.ScopeStatistics;

#endregion

namespace TwinCAT.Measurement.Scope.API.Statistics
{
    public class StatisticsModel : IScopeStatisticsModel
    {
        #region Constructors

        public StatisticsModel(ScopeProjectBase Project)
        {
            DataSize = new DataSizeModel(Project);
            DataTypes = new DataTypeModel(Project);
            Details = new DataTypeDetailModel(Project);
            General = new GeneralModel(Project);
            GraphicSettings = new GraphicSettingsModel(Project);
            Targets = new TargetsModel(Project);
            Times = new TimesModel(Project);
            Trigger = new TriggerModel(Project);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setters are private and only the constructor assigns them, so after construction
        /// each property holds the instance created there.
        /// </summary>
        public IScopeStatisticsDataSize DataSize { get; private set; }
        public IScopeStatisticsDataTypes DataTypes { get; private set; }
        public IScopeStatisticsDetails Details { get; private set; }
        public IScopeStatisticsGeneral General { get; private set; }
        public IScopeStatisticsGraphicSettings GraphicSettings { get; private set; }
        public IScopeStatisticsTargets Targets { get; private set; }
        public IScopeStatisticsTimes Times { get; private set; }
        public IScopeStatisticsTrigger Trigger { get; private set; }

        #endregion
    }
}
