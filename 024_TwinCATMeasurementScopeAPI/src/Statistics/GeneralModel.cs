/*
 * Counts the structure of a scope project once, at construction: charts, axis groups, channels
 * split by enabled state and by chart kind, trigger sets, and markers split by orientation. Each
 * count is its own GetSubMember chain that narrows from charts to axis groups, and then to
 * channels or marker containers. Most of the chart-based chains pass a !IsRptClone predicate. Only
 * the constructor sets the properties, so the object is a snapshot and does not follow later edits
 * to the project.
 */
#region

using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications.ScopeStatistics;

#endregion

namespace TwinCAT.Measurement.Scope.API.Statistics
{
    internal class GeneralModel : IScopeStatisticsGeneral
    {
        #region Constructors

        /// <summary>
        /// Each property runs its own fresh query over the project, so the tree is walked once per
        /// count rather than once overall.
        /// </summary>
        public GeneralModel(ScopeProjectBase project)
        {
            ChartCount = project.GetSubMember<Chart>(z => !z.IsRptClone).Count();
            AxisCount = project.GetSubMember<Chart, AxisGroup>(z => !z.IsRptClone).Count();

            // Enabled and disabled are separate queries with opposite predicates on
            // Channel.Enabled, so for the same chart selection their sum is the number of channels
            // found there.
            ChannelCountEnabled = project.GetSubMember<Chart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => z.Enabled).Count();
            ChannelCountDisabled = project.GetSubMember<Chart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => !z.Enabled).Count();

            // The per-kind counts repeat the same chain with the first type argument swapped to
            // YTChart, XYChart, ArrayBarChart or BarChart, giving a breakdown by chart kind.
            ChannelCountEnabledYT = project.GetSubMember<YTChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => z.Enabled).Count();
            ChannelCountDisabledYT = project.GetSubMember<YTChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => !z.Enabled).Count();

            ChannelCountEnabledXY = project.GetSubMember<XYChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => z.Enabled).Count();
            ChannelCountDisabledXY = project.GetSubMember<XYChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => !z.Enabled).Count();

            ChannelCountEnabledArray = project.GetSubMember<ArrayBarChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => z.Enabled).Count();
            ChannelCountDisabledArray = project.GetSubMember<ArrayBarChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => !z.Enabled).Count();

            ChannelCountEnabledSingleBar = project.GetSubMember<BarChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => z.Enabled).Count();
            ChannelCountDisabledSingleBar = project.GetSubMember<BarChart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<Channel>(z => !z.Enabled).Count();

            // Trigger sets are reached through the trigger module and its groups with no
            // IsRptClone predicate, unlike the chart-based counts.
            TriggerCount = project.GetSubMember<TriggerModule, TriggerGroup>().GetSubMember<TriggerSet>().Count();

            // Vertical markers are reported as X cursors and horizontal ones as Y cursors; a
            // marker with any other orientation is in neither count.
            XCursorCount = project.GetSubMember<Chart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<MarkerContainer>().GetSubMember<Marker>(x => x.Orientation == CursorAlignment.Vertical)
                .Count();
            YCursorCount = project.GetSubMember<Chart, AxisGroup>(z => !z.IsRptClone)
                .GetSubMember<MarkerContainer>()
                .GetSubMember<Marker>(x => x.Orientation == CursorAlignment.Horizontal).Count();
        }

        #endregion

        #region Properties

        public int AxisCount { get; private set; }
        public int ChannelCountDisabled { get; private set; }
        public int ChannelCountDisabledArray { get; private set; }
        public int ChannelCountDisabledXY { get; private set; }
        public int ChannelCountDisabledYT { get; private set; }
        public int ChannelCountEnabled { get; private set; }
        public int ChannelCountEnabledArray { get; private set; }
        public int ChannelCountEnabledXY { get; private set; }
        public int ChannelCountEnabledYT { get; private set; }
        public int ChannelCountEnabledSingleBar { get; private set; }
        public int ChannelCountDisabledSingleBar { get; private set; }
        public int ChartCount { get; private set; }
        public int TriggerCount { get; private set; }
        public int XCursorCount { get; private set; }
        public int YCursorCount { get; private set; }

        /// <summary>
        /// This is a fixed label with no setter, and it does not depend on the project.
        /// </summary>
        public string CursorName { get; } = "Marker";

        #endregion
    }
}
