using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Analytics
{
    /// <summary>
    /// A data scout project with a track editor holding the symbols' tracks: saved as .tcscout,
    /// loaded again, and zipped with its data files for mailing.
    /// </summary>
    public class ScoutProjectVerb : IVerb
    {
        public string Name => "scoutproject";
        public string Usage => "<symbols.xml> <analytics folder> <out.tcscout>";

        public int Run(string[] args)
        {
            // The data pool is added before the track editor, so the project holds both members
            // when it is saved.
            var project = new DataScoutProject();
            project.AddMember(new DataPool());
            var editor = new TrackEditor();
            project.AddMember(editor);
            editor.AddTrack(ScoutData.Symbols(args[0], args[1]), false);
            // StartTime is a Windows file time, and "o" prints it as a round-trip ISO 8601 string.
            Console.WriteLine("{0}: {1} samples of {2} ticks from {3}", editor.Name, editor.MaxSampleCount, editor.CycleTime, DateTime.FromFileTime(editor.StartTime).ToString("o"));
            ScoutData.Print(editor);
            project.SaveToFile(args[2]);

            var loaded = new DataScoutProject();
            // A fresh project is filled from the file, so the lines printed below come from what
            // was saved rather than from the objects built above.
            loaded.SetFromFile(args[2]);
            // Single throws unless the loaded project holds exactly one track editor.
            var back = loaded.SubMember.OfType<TrackEditor>().Single();
            Console.WriteLine("loaded {0}: {1} samples", back.Name, back.MaxSampleCount);
            ScoutData.Print(back);
            foreach (var attachment in loaded.GetMailAttachments())
            {
                Console.WriteLine("mail attachment {0}", attachment.FilePath);
                // Each attachment is opened as a zip archive, and OpenRead throws for a file that
                // is not one.
                using (var zip = ZipFile.OpenRead(attachment.FilePath))
                    foreach (var entry in zip.Entries)
                        Console.WriteLine("  {0} ({1} bytes)", entry.FullName, entry.Length);
            }
            return 0;
        }
    }
}
