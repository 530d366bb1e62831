using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Statistics;

namespace Examples.Scope
{
    /// <summary>The statistics of a scope project (StatisticsModel): charts, channels, times, data size, triggers.</summary>
    public class ScopeStatisticsModelVerb : IVerb
    {
        public string Name => "scopeprojectstats";
        public string Usage => "<project.tcscopex>  (statistics of a scope project)";

        public int Run(string[] args)
        {
            // The model is built from a loaded project, not from a configuration file path.
            var model = new StatisticsModel(ScopeProject.LoadScopeProject(args[0]));
            var g = model.General;
            Console.WriteLine("charts " + g.ChartCount + ", axes " + g.AxisCount + ", channels on/off " + g.ChannelCountEnabled + "/" + g.ChannelCountDisabled
                + " (YT " + g.ChannelCountEnabledYT + "/" + g.ChannelCountDisabledYT + ", XY " + g.ChannelCountEnabledXY + "/" + g.ChannelCountDisabledXY
                + "), cursors X/Y " + g.XCursorCount + "/" + g.YCursorCount + ", triggers " + g.TriggerCount);
            var t = model.Times;
            // Unlike the configuration statistics, this model's times carry no record time, so
            // none is printed.
            Console.WriteLine("sample times " + t.MinSampleTime + " .. " + t.MaxSampleTime + ", oversampled " + t.Oversamples + ", free " + t.FreeSampleTimes);
            // Only the collected and total counts are printed here, not a per-type table.
            Console.WriteLine("data types: " + model.DataTypes.TotalCollectedVariables + " of " + model.DataTypes.TotalVariables + " collected");
            return 0;
        }
    }
}
