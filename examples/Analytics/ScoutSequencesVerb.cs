using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Analytics
{
    /// <summary>
    /// Curve sequences of a track editor's single tracks, filled from the recording as the curve
    /// creator fills them, saved as analytics files (TrackSequence.SaveData), read back through
    /// the data pool, then imported into a saved project that is zipped for mailing.
    /// </summary>
    public class ScoutSequencesVerb : IVerb
    {
        public string Name => "scoutsequences";
        public string Usage => "<symbols.xml> <analytics folder> <out folder>";

        public int Run(string[] args)
        {
            var editor = new TrackEditor();
            // The editor joins a project before its track is added; that project is not kept
            // afterwards.
            new DataScoutProject().AddMember(editor);
            editor.AddTrack(ScoutData.Symbols(args[0], args[1]), false);
            var sequences = Sequences(editor);
            foreach (var seq in sequences)
                Console.WriteLine("{0}: {1}", seq.Name, string.Join(" ", seq.Data));

            Directory.CreateDirectory(args[2]);
            // Only IotMultiSequenceData results are kept, and any other kind SaveData returns is
            // dropped.
            var saved = TrackSequence.SaveData(sequences, SequenceExportOptions.None, Path.GetFullPath(args[2])).OfType<IotMultiSequenceData>().ToList();
            var project = new DataScoutProject();
            project.AddMember(new DataPool());
            // The run already disagrees when fewer analytics results came back than sequences went
            // in.
            bool agree = saved.Count == sequences.Count;
            foreach (var data in saved)
            {
                // The ?. operator leaves back null when no sequence is returned, and
                // SingleOrDefault throws if more than one comes back for the symbol.
                var back = project.DataPool.AddIotFileSequence(data.Folder, new List<string> { data.SymbolName })?.SingleOrDefault();
                // Both sides are compared as doubles, so the same value held in different numeric
                // types agrees, for example float 1.5 and double 1.5.
                bool same = back != null && back.Data.Select(Convert.ToDouble).SequenceEqual(data.Exported.Data.Select(Convert.ToDouble));
                agree &= same;
                Console.WriteLine("{0} in {1}: {2} ({3})", data.SymbolName, data.TasFile, back == null ? "-" : string.Join(" ", back.Data), same ? "agrees" : "differs");
            }

            string file = Path.Combine(Path.GetFullPath(args[2]), "sequences.tcscout");
            project.SaveToFile(file);
            foreach (var data in saved)
            {
                var seq = new CustomSequence();
                project.DataPool.AddMember(seq);
                seq.Import(data, false);
            }
            project.SaveToFile(file);
            var loaded = new DataScoutProject();
            loaded.SetFromFile(file);
            foreach (var attachment in loaded.GetMailAttachments())
                using (var zip = ZipFile.OpenRead(attachment.FilePath))
                    Console.WriteLine("mail attachment {0}: {1}", attachment.FilePath, string.Join(", ", zip.Entries.Select(e => e.FullName)));
            // Exit code 3 means some sequence was missing after saving or read back with other
            // values.
            return agree ? 0 : 3;
        }

        /// <summary>One sequence per single track, filled from the track's data elements.</summary>
        public static List<TrackSequence> Sequences(TrackEditor editor)
        {
            var sequences = new List<TrackSequence>();
            // Single tracks sit two levels below the editor, and time tracks are skipped.
            foreach (var track in editor.SubTracks.SelectMany(t => t.SubTracks).OfType<SingleTrack>().Where(t => !(t is TimeTrack)))
            {
                var seq = new TrackSequence(track) { Name = track.Name };
                foreach (var element in track.DataElements)
                    foreach (var sample in element.GetFullData(element.Variables.First(), 0, track.SampleCount))
                        seq.CacheSample(sample.Value);
                // The cached samples are flushed once, after every element has been read.
                seq.FlushSamples(0, track.SampleCount);
                sequences.Add(seq);
            }
            return sequences;
        }
    }
}
