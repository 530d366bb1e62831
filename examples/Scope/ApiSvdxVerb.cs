using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Records a scope project, saves the record as a data file (<c>SaveData</c>, .svdx), takes the
    /// record data as a stream (<c>GetRecordData</c>), then opens the file in a new project, which
    /// loads its data (<c>LoadData</c>, replayed by the local Scope Server stand-in) and exports the
    /// loaded channels as CSV beside the file; prints the states, the sizes and each channel's
    /// values as they follow one another.
    /// </summary>
    public class ApiSvdxVerb : IVerb
    {
        public string Name => "apisvdx";
        public string Usage => "<net id> <ms per value> <out.svdx> <symbol:TYPE=v1,v2,...>...  (save the record as .svdx and load it again)";

        public int Run(string[] args)
        {
            var channels = args.Skip(3).ToList();
            string path = Path.GetFullPath(args[2]);
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                var project = host.Project;
                ApiExportVerb.Record(host, int.Parse(args[1]), channels);
                Console.WriteLine("state " + project.ScopeState);
                string refusal = ApiSteps.Refusal(project, () => project.SaveData(path));
                if (refusal != null)
                {
                    Console.WriteLine("SaveData refused: " + refusal);
                    ApiSteps.SaveData(project, path);
                }
                Console.WriteLine(Path.GetFileName(path) + ": " + new FileInfo(path).Length + " bytes");
                refusal = ApiSteps.Refusal(project, () => { using (var data = project.GetRecordData()) Console.WriteLine("GetRecordData: " + data.Length + " bytes"); });
                if (refusal != null)
                    Console.WriteLine("GetRecordData refused: " + refusal);
                using (var loaded = new ScopeProject())
                {
                    loaded.ProjectMessage += (s, e) => Console.WriteLine("message " + e.Type + ": " + e.Message);
                    loaded.SetFromFile(path);
                    Console.WriteLine("loaded: state " + loaded.ScopeState + ", record " + (loaded.EndRecordTime - loaded.StartRecordTime) / 10000 + " ms");
                    string csv = Path.ChangeExtension(path, ".csv");
                    var config = new ExportConfiguration { Format_Properties = new CSVProperties(), FilePath = csv, IncludeAllChannels = true, Silent = true };
                    if (!loaded.Export(config))
                        return 2;
                    var rows = File.ReadAllLines(csv).Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => l.Split('\t')).ToList();
                    for (int i = 1; rows.Count > 0 && i < rows[0].Length; i += 2)
                        Console.WriteLine("  column " + (i / 2 + 1) + ": " + string.Join(",", rows.Select(r => r[i]).Where((v, n) => n == 0 || rows[n - 1][i] != v)));
                }
            }
            return 0;
        }
    }
}
