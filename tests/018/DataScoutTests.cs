using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Analytics;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Export.Utilities;
using Xunit;

namespace Tests.DataScout
{
    public class DataScoutTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own folder and recording,
        /// and Dispose deletes it.
        /// </summary>
        private readonly string temp = Path.Combine(Path.GetTempPath(), "scout-" + Guid.NewGuid().ToString("N"));

        public DataScoutTests()
        {
            Directory.CreateDirectory(temp);
            File.WriteAllText(Path.Combine(temp, "axis.csv"), Tests.Export.ExportJobTests.Axis);
            // The example export verb turns the CSV into a recording at Recording; a nonzero exit
            // code fails every test in the class.
            Assert.Equal(0, new Examples.Scope.IotExportVerb().Run(new[] { Path.Combine(temp, "axis.csv"), Recording, "1000" }));
        }

        public void Dispose() { Directory.Delete(temp, true); }

        private string Recording => Path.Combine(temp, "recording");

        internal static string Symbols
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // The first ancestor of the output folder that holds examples/Analytics/data is
                // used.
                while (!Directory.Exists(Path.Combine(dir.FullName, "examples", "Analytics", "data")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "examples", "Analytics", "data", "axis-symbols.xml");
            }
        }

        private TrackEditor Editor()
        {
            var editor = new TrackEditor();
            new DataScoutProject().AddMember(editor);
            editor.AddTrack(ScoutData.Symbols(Symbols, Recording), false);
            return editor;
        }

        // A project with a track editor is saved as .tcscout and loads with its tracks,
        // their data elements resolved to the recording.
        [Fact]
        public void ProjectLoadsWithTracksAndSources()
        {
            var project = new DataScoutProject();
            var editor = new TrackEditor();
            project.AddMember(editor);
            editor.AddTrack(ScoutData.Symbols(Symbols, Recording), false);
            string file = Path.Combine(temp, "scout.tcscout");
            project.SaveToFile(file);

            var loaded = new DataScoutProject();
            loaded.SetFromFile(file);
            var back = loaded.SubMember.OfType<TrackEditor>().Single();
            // The recording holds 7 samples, so the loaded editor reports 7.
            Assert.Equal(7, back.MaxSampleCount);
            Assert.Equal(editor.StartTime, back.StartTime);
            var tracks = back.SubTracks.SelectMany(t => t.SubTracks).OfType<SingleTrack>().Where(t => !(t is TimeTrack)).ToList();
            Assert.Equal(new[] { "fPos", "nState", "bOn" }, tracks.Select(t => t.Name));
            // After loading, all data elements point at the one project source, not at a copy per
            // track.
            Assert.All(tracks.SelectMany(t => t.DataElements), e => Assert.Same(back.ProjectSources.Sources.Single(), e.Target));
        }

        // The track editor's data set goes to CSV through the job,
        // which starts itself and ends Finished.
        [Fact]
        public void ExportJobWritesTheDataSetToCsv()
        {
            var editor = Editor();
            Assert.True(editor.CheckExportPossible(out _));
            string csv = Path.Combine(temp, "out.csv");
            var job = editor.Export(new CSVSinkConfiguration { DestinationPath = csv, Seperator = ';', DecimalMark = ".", TimeFormat = CSVSinkConfiguration.TimeStampFormat.MS_SINCE_START, Interpolation = InterpolationMode.Stair });
            Assert.Contains(job, editor.Exports);
            // Export starts the task itself; waiting on ExportTask is enough before reading the
            // file.
            job.ExportTask.Wait();
            Assert.Equal(ExportState.Finished, job.State);
            // Empty lines are dropped before counting, and each row splits at ';' as configured.
            var rows = File.ReadAllLines(csv).Where(l => l.Length > 0).Select(l => l.Split(';')).ToList();
            Assert.Equal(7, rows.Count);
            Assert.Equal(new[] { "2", "2", "2", "0" }, rows[2].Take(4));
            Assert.Equal(new[] { "6", "5", "0", "0" }, rows[6].Take(4));
        }

        // The job's error path: a sink that cannot write ends the job in Error with its message.
        [Fact]
        public void ExportJobThatCannotWriteEndsInError()
        {
            var editor = Editor();
            var job = editor.Export(new CSVSinkConfiguration { DestinationPath = Path.Combine(temp, "missing", "out.csv") });
            // A missing folder does not make Wait throw; the failure shows only in State and
            // FailedMessage.
            job.ExportTask.Wait();
            Assert.Equal(ExportState.Error, job.State);
            Assert.False(string.IsNullOrEmpty(job.FailedMessage));
        }

        // Tracks built from the browser's symbols are edited: an element copied in and
        // removed again, a data type changed, undone and redone on the editor's undo stack.
        [Fact]
        public void TracksAreEditedWithUndoAndRedo()
        {
            var editor = Editor();
            var axis = editor.SubTracks.Single(t => t.Name == "Axis");
            var fPos = (SingleTrack)axis.SubTracks.Single(t => t.Name == "fPos");
            Assert.Equal(new[] { "fPos", "nState", "bOn" }, axis.SubTracks.Select(t => t.Name));
            Assert.Equal("LREAL", fPos.DataType.Name);
            // The recording's 7 samples, the last of them shown at a marker on it.
            Assert.Equal(7, editor.MaxSampleCount);
            var values = new List<SingleValueSample>();
            // Index 6 is the last of the 7 samples, which holds 5.0.
            fPos.DataElements[0].GetData(values, fPos.DataElements[0].Variables, 6, CancellationToken.None);
            Assert.Equal(5.0, values.Single().Value);

            fPos.InsertDataElement((DataElement)fPos.DataElements[0].Clone(), 1);
            Assert.Equal(2, fPos.DataElements.Count);
            // An inserted clone starts where the element before it ends, so the track doubles to
            // 14 samples.
            Assert.Equal(fPos.DataElements[0].TrackStartPosition + fPos.DataElements[0].SampleCount, fPos.DataElements[1].TrackStartPosition);
            Assert.Equal(14, editor.MaxSampleCount);
            fPos.RemoveDataElement(fPos.DataElements[1]);
            Assert.Equal(7, editor.MaxSampleCount);
            // Cutting and deleting need the data track editor's licence, which is refused here.
            editor.AddMarker(new CutTrackMarker(1));
            editor.AddMarker(new CutTrackMarker(3));
            // Without the licence, cutting and deleting leave the sample count at 7, though the
            // markers are cleared.
            editor.CutMarker(false);
            editor.DeleteEndDiff(false);
            Assert.Empty(editor.Markers);
            Assert.Equal(7, editor.MaxSampleCount);

            var stack = (TwinCAT.Measurement.ProjectBase.UndoRedoStack)TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance[editor.Namespace];
            int before = stack.UndoCount;
            // One type change can push several commands, so undo and redo use the counted
            // difference rather than 1.
            fPos.DataType = TypeManager.Instance.GetSingleType(TypeCode.Int32);
            int commands = stack.UndoCount - before;
            Assert.True(commands > 0);
            stack.Undo(commands);
            Assert.Equal("LREAL", fPos.DataType.Name);
            stack.Redo(commands);
            Assert.Equal("DINT", fPos.DataType.Name);
        }

        // An element moved past the end of its track becomes the last one.
        [Fact]
        public void ElementMovedPastTheEndBecomesTheLast()
        {
            var fPos = (SingleTrack)Editor().SubTracks.Single(t => t.Name == "Axis").SubTracks.Single(t => t.Name == "fPos");
            fPos.InsertDataElement((DataElement)fPos.DataElements[0].Clone(), 1);
            var first = fPos.DataElements[0];
            // Index 2 is past the end of two elements; the moved element lands last and starts
            // where the other one ends.
            fPos.MoveDataElement(first, 2);
            Assert.Same(first, fPos.DataElements[1]);
            Assert.Equal(fPos.DataElements[0].SampleCount, first.TrackStartPosition);
        }

        // The records, time range and cycle time of a recording are read from its folder.
        [Fact]
        public void RecordingFolderGivesRecordsAndCycleTime()
        {
            var target = new TwinCAT.Scope2.Communications.TargetDefinitions.TargetDefinition_IotFileInputSource();
            target.SetFromAlyFile(Recording);
            Assert.Equal(Recording, target.FilePath);
            Assert.Equal(10000UL, target.CycleTime);
            var record = target.Records.Single();
            var range = record.Selections.Single();
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), range.StartTime.ToUniversalTime());
            Assert.Equal(TimeSpan.FromMilliseconds(7), range.EndTime - range.StartTime);
        }

        // Raw sample bytes are decoded at their offset, little-endian; strings end at the
        // first NUL or their length.
        [Fact]
        public void ExtractorsDecodeSampleBytesAtTheirOffset()
        {
            var bytes = new byte[] { 0xFF, 0x02, 0x03, 0x04, 0x05, 0, 0, 0, 0, 0, 0, 0x04, 0x40 };
            // Bytes 02 03 04 05 at offset 1 read little-endian give 0x05040302. 0xFF as a signed
            // byte is -1, and bytes 5 to 12 hold the double 2.5.
            Assert.Equal(0x05040302, new IntExtractor().ReadFromByteArray(bytes, 1));
            Assert.Equal(-1, new SByteExtractor().ReadFromByteArray(bytes, 0));
            Assert.Equal(2.5, new DoubleExtractor().ReadFromByteArray(bytes, 5));
            // Any nonzero byte reads as true; here it is 0x02.
            Assert.True(new BoolExtractor().ReadFromByteArray(bytes, 1));
            var text = System.Text.Encoding.ASCII.GetBytes("xAxis\0AB");
            // Length 8 from offset 1 stops at the NUL after "Axis"; length 2 cuts after two bytes.
            Assert.Equal("Axis", new Utf8StringExtractor(8).ReadFromByteArray(text, 1));
            Assert.Equal("Ax", new Utf8StringExtractor(2).ReadFromByteArray(text, 1));
            // The length counts bytes: 4 bytes give two UTF-16 characters out of the six bytes.
            Assert.Equal("Ax", new UnicodeStringExtractor(4).ReadFromByteArray(new byte[] { 0x41, 0, 0x78, 0, 0x69, 0 }, 0));
        }
    }
}
