using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Scope
{
    /// <summary>
    /// Creates a scope project with a data pool holding one ADS acquisition per symbol, a YT chart
    /// whose axis group gets a channel for each acquisition, saves it as .tcscopex, loads it back
    /// and prints both member trees and whether the file saved again from the loaded project is the same.
    /// </summary>
    public class ScopeProjectVerb : IVerb
    {
        public string Name => "scopeproject";
        public string Usage => "<out.tcscopex> <net id> <symbol:type>...  (project with data pool, YT chart, channels; save, load back, compare)";

        public int Run(string[] args)
        {
            var project = new ScopeProject { Name = Path.GetFileNameWithoutExtension(args[0]) };
            project.MessageEvent += (o, e) => Console.WriteLine(e.Type + ": " + e.Message);
            project.HandleExceptions = false;
            var pool = new DataPool();
            project.AddMember(pool);
            foreach (var s in args.Skip(2))
            {
                var acq = new AdsAcquisition { AmsNetId = TwinCAT.Ads.AmsNetId.Parse(args[1]), SymbolName = s.Split(':')[0] };
                acq.DataType = (TwinCAT.Scope2.Communications.Scope2DataType)Enum.Parse(typeof(TwinCAT.Scope2.Communications.Scope2DataType), s.Split(':')[1]);
                pool.AddMember(acq);
            }
            var chart = new YTChart();
            project.AddMember(chart);
            var group = new AxisGroup();
            chart.AddMember(group);
            // The acquisitions dropped on the axis group become its channels.
            group.Copy(pool.SubMember.Cast<object>().ToList());
            project.SaveToFile(args[0]);
            Print(project, "");
            var loaded = ScopeProject.LoadScopeProject(args[0]);
            Print(loaded, "");
            var again = Path.ChangeExtension(args[0], ".2.tcscopex");
            loaded.SaveToFile(again);
            bool same = File.ReadAllText(args[0]) == File.ReadAllText(again);
            Console.WriteLine(same ? "loaded project equals the saved one" : "loaded project differs");
            return same ? 0 : 2;
        }

        internal static void Print(MeasurementMemberBase m, string indent)
        {
            Console.WriteLine(indent + m.GetType().Name + " " + m.Name
                + (m is AcquisitionInterpreter ai ? " -> " + ai.Acquisition?.Guid : m is Acquisition a ? " " + a.Guid + " " + a.AmsNetId + " " + a.DataType : ""));
            if (m is MeasurementMemberContainerBase c)
                foreach (var s in c.SubMember)
                    Print(s, indent + "  ");
        }
    }
}
