/*
 * Summarises the graphic settings of a scope project at construction. It reads the graphic library
 * of the first chart and gathers mark, antialias and size statistics over the series styles of
 * enabled channels. It also counts overwrite-mode charts, core-assigned charts, and visible or
 * invisible channels. The two private helpers build a deferred query that runs from charts through
 * axis groups and channels to styles and series styles. Each call re-walks the project, and the
 * constructor calls it once per statistic. Values are set only here, so the object is a snapshot.
 */
#region

using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.ScopeStatistics;

#endregion

namespace TwinCAT.Measurement.Scope.API.Statistics
{
    internal class GraphicSettingsModel : IScopeStatisticsGraphicSettings
    {
        #region Constructors

        public GraphicSettingsModel(ScopeProjectBase Project)
        {
            // Only the first Chart among the project's SubMember entries decides GraphicLib; with
            // no chart, GraphicLib keeps its default value.
            var TempChart = Project.SubMember.OfType<Chart>().FirstOrDefault();
            if (TempChart != null) GraphicLib = TempChart.GraphicLibrary;
            Antialias = GetSeriesStyles(Project).Where(x => x.Antialias).Count();
            AutoMarks = GetSeriesStyles(Project).Where(x => x.MarkState == MarkConfiguration.Auto).Count();
            // Every series style is either Auto, Off or some other state, so EnabledMarks plus
            // DisabledMarks equals the number of series styles. For example, 3 Auto, 2 other and 1
            // Off give EnabledMarks 5 and DisabledMarks 1.
            EnabledMarks = AutoMarks + GetSeriesStyles(Project).Where(x => x.MarkState != MarkConfiguration.Auto && x.MarkState != MarkConfiguration.Off).Count();
            DisabledMarks = GetSeriesStyles(Project).Where(x => x.MarkState == MarkConfiguration.Off).Count();
            // The sum is nonzero only when at least one series style exists. Min and Max throw on
            // an empty sequence, so with no styles the four size properties stay 0.
            if (EnabledMarks + DisabledMarks > 0)
            {
                MinMarkSize = GetSeriesStyles(Project).Select(x => x.MarkSize).Min();
                MaxMarkSize = GetSeriesStyles(Project).Select(x => x.MarkSize).Max();
                MinLineWidth = GetSeriesStyles(Project).Select(x => x.LineWidth).Min();
                MaxLineWidth = GetSeriesStyles(Project).Select(x => x.LineWidth).Max();
            }

            OverwriteMode = Project.SubMember.OfType<YTChart>().Where(x => x.DisplayOverwriteMode).Count();
            // An AssignedCore of -1 is treated as no core assignment.
            ChartsUsingCoreSeparation = Project.SubMember.OfType<Chart>().Where(x => x.AssignedCore != -1).Count();

            // Only enabled channels that have a style are counted, so a disabled or styleless
            // channel is in neither VisibleChannels nor InvisibleChannels.
            VisibleChannels =
                Project.SubMember.OfType<Chart>().SelectMany(x => x.SubMember.OfType<AxisGroup>())
                    .SelectMany(y => y.SubMember.OfType<Channel>().Where(z => z.Enabled && z.Style != null && z.Style.Visible))
                    .Count();
            InvisibleChannels =
                Project.SubMember.OfType<Chart>().SelectMany(x => x.SubMember.OfType<AxisGroup>())
                    .SelectMany(y => y.SubMember.OfType<Channel>().Where(z => z.Enabled && z.Style != null && !z.Style.Visible))
                    .Count();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Yields the Style of each enabled channel under every axis group of every chart and skips
        /// null styles, so callers need no null check.
        /// </summary>
        private IEnumerable<ChannelStyle> GetChannelStyles(ScopeProjectBase Project)
            => Project.SubMember.OfType<Chart>().SelectMany(x => x.SubMember.OfType<AxisGroup>())
                .SelectMany(y => y.SubMember.OfType<Channel>().Where(z => z.Enabled && z.Style != null)).Select(x => x.Style);

        /// <summary>
        /// Flattens the series styles held in each channel style's SubMember. Enumeration is
        /// deferred, so every caller re-runs the whole walk.
        /// </summary>
        private IEnumerable<SeriesStyle> GetSeriesStyles(ScopeProjectBase Project)
            => GetChannelStyles(Project).SelectMany(x => x.SubMember.OfType<SeriesStyle>());

        #endregion

        #region Properties

        public int Antialias { get; private set; }
        public int AutoMarks { get; private set; }
        public int ChartsUsingCoreSeparation { get; private set; }
        public int DisabledMarks { get; private set; }
        public int EnabledMarks { get; private set; }
        public GraphicLibrary GraphicLib { get; private set; }
        public int InvisibleChannels { get; private set; }
        public float MaxLineWidth { get; private set; }
        public int MaxMarkSize { get; private set; }
        public float MinLineWidth { get; private set; }
        public int MinMarkSize { get; private set; }
        public int OverwriteMode { get; private set; }
        public int VisibleChannels { get; private set; }

        #endregion
    }
}
