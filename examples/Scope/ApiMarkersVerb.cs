using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Scope
{
    /// <summary>
    /// Records a scope project (the values written into the PLC one after the other, a pause of the
    /// given time each), then puts two time markers into the marker container of the chart's axis
    /// group, at the given times after the record start, and prints the marker table of the chart
    /// (a marker control style with the differences of the markers): a row per marker with the value
    /// of each channel there, and a row with the difference.
    /// </summary>
    public class ApiMarkersVerb : IVerb
    {
        public string Name => "apimarkers";
        public string Usage => "<net id> <ms per value> <marker 1 ms> <marker 2 ms> <symbol:TYPE=v1,v2,...>...  (time markers and their marker table)";

        public int Run(string[] args)
        {
            var channels = args.Skip(4).ToList();
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                ApiExportVerb.Record(host, int.Parse(args[1]), channels);
                foreach (var row in Table(host, long.Parse(args[2]), long.Parse(args[3])))
                    Console.WriteLine(row);
            }
            return 0;
        }

        /// <summary>The marker table after a record, as lines: a header with the channels, then the rows.</summary>
        public static List<string> Table(ApiHost host, params long[] markerMs)
        {
            var table = Build(host, markerMs);
            var lines = new List<string> { "marker | " + string.Join(" | ", table.Columns.OfType<TwinCAT.Measurement.Scope.API.Model.CC_ElementChooser>().Select(c => MarkerTableVM.Title(c.ElementSelector.ReferencedMember))) };
            foreach (var row in table.Rows)
                lines.Add(MarkerTableVM.Title(row.ElementSelector.ReferencedMember) + " | " + string.Join(" | ", row.Values.Select(v => v.Value)));
            return lines;
        }

        /// <summary>Puts the time markers into the chart and makes its marker table.</summary>
        public static MarkerTableVM Build(ApiHost host, params long[] markerMs)
        {
            var container = host.Chart.SubMember.OfType<AxisGroup>().First().SubMember.OfType<MarkerContainer>().First();
            for (int i = 0; i < markerMs.Length; i++)
            {
                var marker = new TimeMarker { Name = "M" + (i + 1) };
                container.AddMember(marker);
                marker.TimePosition = host.Project.StartRecordTime + markerMs[i] * 10000;
            }
            var style = new MarkerControlStyle { ReferencedMember = host.Chart };
            style.AutoFill();
            style.AutoMarkerDiffs = true;
            return new MarkerTableVM(host.Project, style);
        }
    }
}
