using System;
using System.IO;
using System.Linq;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace Examples.Scope
{
    /// <summary>
    /// Data Scout export jobs: a track editor of the symbols (as the target
    /// browser hands them over, pointed at a recording in analytics files) exported through the
    /// Data Scout export wizard's view models: the start page starts an analytics file export, the
    /// finish page gets the folder, Create runs the export job; prints the pages, the job's lines
    /// on the start page and the written files read back (channels, rows of the symbols given).
    /// </summary>
    public class ScoutExportWizardVerb : IVerb
    {
        public string Name => "scoutwizard";
        public string Usage => "<symbols.xml> <analytics folder> <out folder> [symbolguid] [symbol...]  (Data Scout export wizard: export job to analytics files)";

        public int Run(string[] args)
        {
            TrackEditorHelper.ParseTBXml(File.ReadAllText(args[0]), out var symbols);
            foreach (var target in symbols.Select(s => s.TargetDefinition).OfType<TargetDefinition_IotFileInputSource>().Distinct())
                target.SetFromAlyFile(Path.GetFullPath(args[1]));
            var editor = new TrackEditor();
            new DataScoutProject().AddMember(editor);
            editor.AddTrack(symbols, false);

            var wizard = new DataScoutExportWizardVM(editor);
            wizard.StartPage.ExportIotFileCommand.Execute(null);
            DataScoutFinishVM finish = wizard.FinishPage;
            Console.WriteLine("page {0}: {1} to {2}; {3}", wizard.SelectedOpenViewModel.MenuTitle, finish.ExportStartTime, finish.ExportEndTime,
                string.Join("; ", finish.FormatOptions.DataList.Select(d => d.Text)));
            finish.FilePath = Path.GetFullPath(args[2]);
            finish.UseSymbolGuid = args.Contains("symbolguid");
            wizard.CreateCommand.Execute(null);
            Console.WriteLine("page {0}: {1} export job(s)", wizard.SelectedOpenViewModel.MenuTitle, wizard.StartPage.Exports.Count);

            ExportJobVM job = wizard.StartPage.Exports.Last();
            job.Model.ExportTask.Wait();
            Console.WriteLine("export job: {0}, cancel {1}", job.Model.State, job.CanBeCanceled ? "possible" : "not possible");
            foreach (TextInfoElementVM info in job.InfoElements.OfType<TextInfoElementVM>())
                Console.WriteLine("  {0}: {1}{2}", info.Description, info.Text, info.Highlighted ? " (highlighted)" : "");
            if (job.Model.State != ExportState.Finished)
                return 3;
            // The written files, read back as an export source: their channels and the rows of the symbols given.
            string folder = job.InfoElements.OfType<TextInfoElementVM>().First(i => i.Description == "Destination").Text;
            return new IotReadVerb().Run(new[] { folder, "None" }.Concat(args.Skip(3).Where(a => a != "symbolguid")).ToArray());
        }
    }
}
