using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace Examples.DriveManager
{
    /// <summary>
    /// Exports a Bode measurement of the advanced tuning page (009) to CSV and to a Bode project
    /// (.tcbodeproj, from the template the program ships in ScopeTemplates). The measurement is read
    /// from a file of "frequency;gain dB;phase degrees" lines, as the drive would answer it.
    /// </summary>
    public class BodeExportVerb : IVerb
    {
        public string Name => "bode-export";
        public string Usage => "<response.csv> <out.csv> <out.tcbodeproj> <Kp> <Tn>";

        public int Run(string[] args)
        {
            var points = File.ReadAllLines(args[0]).Where(l => l.Trim().Length > 0)
                .Select(l => l.Split(';').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            var model = new DMAdvancedTuningBodePlotModel(points.Length > 1 ? points[1][0] - points[0][0] : 0, points.Length);
            for (int i = 0; i < points.Length; i++)
                model.FrequencyReponse[i] = new BodePlotFrequencyResponse(points[i][0], points[i][1], points[i][2]);
            var tcLogic = new TwinCATLogic(null, null);
            string csv = Path.GetFullPath(args[1]), project = Path.GetFullPath(args[2]);
            // The program reads its template relative to its own folder, as the host starts it there.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            bool csvOk = new AdvancedTuningBodeCSVExport(tcLogic, model).export(csv);
            bool projectOk = new AdvancedTuningBodeProjectExport(tcLogic, model,
                float.Parse(args[3], CultureInfo.InvariantCulture), float.Parse(args[4], CultureInfo.InvariantCulture)).export(project);
            Console.WriteLine("csv {0}: {1}", csvOk ? "written" : "failed", csv);
            if (csvOk)
                Console.Write(File.ReadAllText(csv));
            Console.WriteLine("project {0}: {1}", projectOk ? "written" : "failed", project);
            if (projectOk)
                Console.WriteLine(File.ReadAllText(project));
            return csvOk && projectOk ? 0 : 1;
        }
    }
}
