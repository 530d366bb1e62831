using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Examples.Analytics;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using Xunit;

namespace Tests.DataScout
{
    public class ScoutSequenceTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "scoutseq-" + Guid.NewGuid().ToString("N"));

        public ScoutSequenceTests()
        {
            Directory.CreateDirectory(temp);
            File.WriteAllText(Path.Combine(temp, "axis.csv"), Tests.Export.ExportJobTests.Axis);
            // This is the same recording the DataScout tests build, kept in this class's own
            // folder.
            Assert.Equal(0, new Examples.Scope.IotExportVerb().Run(new[] { Path.Combine(temp, "axis.csv"), Path.Combine(temp, "recording"), "1000" }));
        }

        public void Dispose() { Directory.Delete(temp, true); }

        // Curve sequences saved as analytics files read back with their values, and a
        // project holding them zips the data files for mailing.
        [Fact]
        public void SequencesSaveAsAnalyticsFilesAndMailWithTheProject()
        {
            var editor = new TrackEditor();
            new DataScoutProject().AddMember(editor);
            editor.AddTrack(ScoutData.Symbols(DataScoutTests.Symbols, Path.Combine(temp, "recording")), false);
            var sequences = ScoutSequencesVerb.Sequences(editor);
            // Only the IotMultiSequenceData results are kept: one per track, with names prefixed
            // "Data.".
            var saved = TrackSequence.SaveData(sequences, SequenceExportOptions.None, Path.Combine(temp, "out")).OfType<IotMultiSequenceData>().ToList();
            Assert.Equal(new[] { "Data.fPos", "Data.nState", "Data.bOn" }, saved.Select(d => d.SymbolName));

            var project = new DataScoutProject();
            project.AddMember(new DataPool());
            foreach (var data in saved)
            {
                // Each saved folder read back must give the values that were exported.
                var back = project.DataPool.AddIotFileSequence(data.Folder, new List<string> { data.SymbolName }).Single();
                Assert.Equal(data.Exported.Data.Select(Convert.ToDouble), back.Data.Select(Convert.ToDouble));
            }
            // fPos over the 7 samples rises by 0.75 per sample, from 0.5 to 5.
            Assert.Equal(new[] { 0.5, 1.25, 2, 2.75, 3.5, 4.25, 5 }, saved[0].Exported.Data.Select(Convert.ToDouble));

            string file = Path.Combine(temp, "out", "seq.tcscout");
            project.SaveToFile(file);
            var imported = new CustomSequence();
            project.DataPool.AddMember(imported);
            imported.Import(saved[0], false);
            // The project is saved again after the imported sequence is added. The mail zip then
            // holds the project file and one analytics file, ignoring .tay entries.
            project.SaveToFile(file);
            using (var zip = ZipFile.OpenRead(project.GetMailAttachments().Single().FilePath))
                Assert.Equal(new[] { "seq.tcscout", "7/Analytics.tas" }, zip.Entries.Select(e => e.FullName.Replace('\\', '/')).Where(n => !n.EndsWith(".tay")));
        }
    }
}
