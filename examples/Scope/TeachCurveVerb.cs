using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;

namespace Examples.Scope
{
    /// <summary>
    /// Curve creator: a reference curve made from a teach file (analytics
    /// files) with <see cref="TeachFileCurveCreator"/>, on the UI thread as its window runs it: the
    /// curve of the file's first symbol is loaded into the creator's chart, then saved as new
    /// analytics files in the project folder (the export question answered "project folder", as
    /// the host's dialog would), or with <c>override</c> written back over the teach file. Prints
    /// the curve, the files written and their values read back.
    /// </summary>
    public class TeachCurveVerb : IVerb
    {
        public string Name => "teachcurve";
        public string Usage => "<teach file folder> <project folder> [override]  (curve creator: teach file curve saved as analytics files)";

        public int Run(string[] args)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Directory.CreateDirectory(args[1]);
            var creator = new TeachFileCurveCreator(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
            Ui.Pump(30000, () => creator.Project != null);
            var names = Curves(creator, "");
            Console.WriteLine("chart: " + (creator.ChartPanel?.ModelChart?.GetType().Name ?? "none") + ", can override: " + creator.CanOverride);
            Console.WriteLine("chart graph points: " + string.Join(", ", ShownPoints(creator)));

            Save(args.Contains("override") ? creator.OverrideAndCloseCommand : creator.SaveAndCloseCommand);
            // The window's host disposes the creator when the window closes.
            creator.Dispose();
            return Written(creator, names);
        }

        /// <summary>Prints the creator's curves (samples and first values); their names in the written files, after the prefix.</summary>
        public static List<string> Curves(CurveCreatorVM creator, string prefix)
        {
            var names = new List<string>();
            foreach (var legend in creator.LegendItems)
            {
                var sequence = legend.Channel.GetSubMember<AcquisitionInterpreter>().Select(i => i.Acquisition).OfType<Sequence>().Single();
                names.Add(prefix + sequence.Name);
                Console.WriteLine("curve {0} ({1}): {2} samples, {3}", sequence.Name, sequence.GetType().Name, sequence.SampleCount,
                    string.Join(", ", sequence.Data.Take(8)));
            }
            return names;
        }

        /// <summary>Prints the analytics files the creator wrote and reads the named curves back; 0 when it exported any, else 3.</summary>
        public static int Written(CurveCreatorVM creator, List<string> names)
        {
            foreach (string tasFile in creator.ExportedElements.OfType<IotFileSequenceData>().Select(x => x.TasFile).Distinct())
            {
                string folder = Path.GetDirectoryName(tasFile);
                Console.WriteLine("written: " + tasFile + " (" + string.Join(", ", Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f)) + ")");
                new IotReadVerb().Run(new[] { folder, "None" }.Concat(names).ToArray());
            }
            return creator.ExportedElements.Count > 0 ? 0 : 3;
        }

        /// <summary>Runs a creator's save command, the export question answered "project folder" as the host's dialog would.</summary>
        public static void Save(System.Windows.Input.ICommand command)
        {
            var questioner = QuestionerManager.Instance[typeof(ScopeProject)];
            questioner.AskUser = q => q.PossibleAnswers is SequenceExportLocations ? (object)SequenceExportLocations.ProjectPath : null;
            try
            {
                command.Execute(null);
            }
            finally
            {
                questioner.AskUser = null;
            }
        }

        /// <summary>Shows the creator's chart panel in a window as its view does; the point count of each graph drawn.</summary>
        public static int[] ShownPoints(CurveCreatorVM creator, int settleMs = 0)
        {
            using (var form = new Form { Width = 640, Height = 400, Text = "curve creator" })
            {
                creator.ChartPanel.Dock = DockStyle.Fill;
                form.Controls.Add(creator.ChartPanel);
                form.Show();
                var chart = ScopePanelVerb.All(creator.ChartPanel).OfType<TwinCAT.Scope2.Charting.ChartingBase.ChartControl>().Single().Charts.Single();
                Ui.Pump(3000, () => chart.Graphs.Count > 0 && chart.Graphs.All(g => g.Count > 0));
                Ui.Pump(settleMs);
                var points = chart.Graphs.Select(g => g.Count).ToArray();
                form.Controls.Remove(creator.ChartPanel);
                return points;
            }
        }
    }
}
