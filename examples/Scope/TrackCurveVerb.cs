using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace Examples.Scope
{
    /// <summary>
    /// Curve creator from tracks: a track editor holding the symbols' tracks
    /// over a recording in analytics files (its project saved in the out folder), the whole
    /// recording selected, loaded into a <see cref="TrackCurveCreatorVM"/> as the Data Scout host
    /// hands it the editor (its internal <c>LoadFromEditor</c>); prints the curves and the point
    /// count of each graph its chart draws, saves them ("save all as r0", analytics files in the
    /// editor's folder, as the teach file creator saves) and reads the written files back.
    /// </summary>
    public class TrackCurveVerb : IVerb
    {
        public string Name => "trackcurve";
        public string Usage => "<symbols.xml> <analytics folder> <out folder>  (curve creator: a track editor's tracks saved as analytics files)";

        public int Run(string[] args)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            TrackEditorHelper.ParseTBXml(File.ReadAllText(args[0]), out var symbols);
            foreach (var target in symbols.Select(s => s.TargetDefinition).OfType<TargetDefinition_IotFileInputSource>().Distinct())
                target.SetFromAlyFile(Path.GetFullPath(args[1]));
            Directory.CreateDirectory(args[2]);
            var project = new DataScoutProject();
            project.AddMember(new DataPool());
            var editor = new TrackEditor { Name = "Tracks" };
            project.AddMember(editor);
            editor.AddTrack(symbols, false);
            editor.SelectionStart = 0;
            editor.SelectionEnd = editor.MaxSampleCount;
            project.SaveToFile(Path.Combine(Path.GetFullPath(args[2]), "tracks.tcscout"));
            Console.WriteLine("{0}: {1} samples, selection {2}..{3}, file {4}", editor.Name, editor.MaxSampleCount, editor.SelectionStart, editor.SelectionEnd, editor.FilePath);

            var creator = Load(editor);
            var names = TeachCurveVerb.Curves(creator, "Data.");
            Console.WriteLine("chart graph points: " + string.Join(", ", TeachCurveVerb.ShownPoints(creator, 2000)));
            creator.SaveAndCloseCommand.Execute(null);
            creator.Dispose();
            Console.WriteLine("exported: " + creator.ExportedElements.Count);
            return TeachCurveVerb.Written(creator, names);
        }

        /// <summary>The creator loaded from the editor (on this thread's message loop, as its window loads it).</summary>
        public static TrackCurveCreatorVM Load(TrackEditor editor)
        {
            var creator = new TrackCurveCreatorVM();
            creator.MessageEvent += (s, e) => Console.WriteLine("message: " + e.Message);
            typeof(TrackCurveCreatorVM).GetMethod("LoadFromEditor", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(creator, new object[] { editor });
            Ui.Pump(30000, () => creator.ChartPanel != null && !creator.Loading);
            return creator;
        }
    }
}
