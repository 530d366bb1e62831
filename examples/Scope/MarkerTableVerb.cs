using System;
using System.Linq;

namespace Examples.Scope
{
    /// <summary>
    /// The marker table view (<c>MarkerTableV</c> of 025, a WPF view over
    /// <see cref="TwinCAT.Measurement.Scope.API.Model.MarkerTableVM"/>): after a record with two time
    /// markers (as <c>apimarkers</c>), the table's Copy command as the view runs it: the whole table
    /// (parameter other than "True"), then a row clicked and only the selected rows ("True").
    /// </summary>
    public class MarkerTableVerb : IVerb
    {
        public string Name => "markertable";
        public string Usage => "<net id> <ms per value> <marker 1 ms> <marker 2 ms> <row to select> <symbol:TYPE=v1,v2,...>...  (marker table copied to the clipboard)";

        public int Run(string[] args)
        {
            var channels = args.Skip(5).ToList();
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                ApiExportVerb.Record(host, int.Parse(args[1]), channels);
                var table = ApiMarkersVerb.Build(host, long.Parse(args[2]), long.Parse(args[3]));
                table.IsSelected = true;
                Console.WriteLine("copy (all rows):\n" + table.GetClipboardString(false).Replace('\t', '|'));
                table.Rows[int.Parse(args[4])].IsSelected = true;
                Console.WriteLine("copy (selected rows):\n" + table.GetClipboardString(true).Replace('\t', '|'));
            }
            return 0;
        }
    }
}
