using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.FilterDesigner;
using TwinCAT.Measurement.ProjectBase;

namespace Examples.Scope
{
    /// <summary>
    /// A filter project with a plot and a filter set: the design is changed, undone and redone, then the
    /// project (.tcfilterproj) and the set (.tcfilterset) are saved, loaded back and printed.
    /// </summary>
    public class FilterProjectVerb : IVerb
    {
        public string Name => "filter-project";
        public string Usage => "<out dir> <order> <cut-off Hz>";

        public int Run(string[] args)
        {
            Directory.CreateDirectory(args[0]);
            using (var project = new FilterDesignerProject())
            {
                var plot = new FilterDesignerPlot();
                var set = new FilterDesignerFilterSet();
                project.AddMember(plot);
                plot.AddMember(set);
                // The sample rate is fixed at 1000 Hz, so a cut-off above 500 Hz lies beyond
                // Nyquist.
                set.SampleRate = 1000;
                set.Order = int.Parse(args[1]);
                set.CutOff = double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture);
                // Undo history is kept per project namespace in a shared manager.
                Console.WriteLine("history: " + string.Join(" | ", UndoRedoManager.Instance[project.Namespace].UndoDescriptions));
                // Undoes the last two entries of the history printed above. Redo(2) then reapplies
                // them.
                project.Undo(2);
                Console.WriteLine("after undo 2: " + Describe(set));
                project.Redo(2);
                Console.WriteLine("after redo 2: " + Describe(set));

                // Suffix supplies each file's extension.
                string projectFile = Path.Combine(args[0], "filters" + project.Suffix), setFile = Path.Combine(args[0], "lowpass" + set.Suffix);
                project.SaveToFile(projectFile);
                set.SaveToFile(setFile);
                Console.WriteLine("saved " + projectFile + " (" + new FileInfo(projectFile).Length + " bytes), " + setFile + " (" + new FileInfo(setFile).Length + " bytes)");

                // The file is loaded into a separate project so the live project and its history
                // stay untouched.
                using (var loaded = new FilterDesignerProject())
                {
                    loaded.SetFromFile(projectFile);
                    var loadedPlot = loaded.SubMember.OfType<FilterDesignerPlot>().Single();
                    Console.WriteLine("loaded project: " + loaded.Title + ", plot " + loadedPlot.Title + " with " + string.Join(", ", loadedPlot.SubMember.OfType<FilterDesignerFilterSet>().Select(Describe)));
                }
                // The set file is read on its own, with no project, given its type and assembly.
                var loadedSet = (FilterDesignerFilterSet)MeasurementMemberLoader.ReadMember(setFile, typeof(FilterDesignerFilterSet), typeof(FilterDesignerFilterSet).Assembly);
                Console.WriteLine("loaded set: " + Describe(loadedSet));
            }
            return 0;
        }

        private static string Describe(FilterDesignerFilterSet set) =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1} {2} order {3}, {4} Hz at {5} Hz, {6} biquads",
                set.Title, set.FilterName, set.FilterType, set.Order, set.CutOff, set.SampleRate, set.TotalBiquad_Float.Length / 6);
    }
}
