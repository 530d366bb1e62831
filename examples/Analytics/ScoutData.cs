using System;
using System.IO;
using System.Linq;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace Examples.Analytics
{
    /// <summary>
    /// The host's part for the data scout: the symbols that the target browser hands over (its
    /// export XML), with their analytics file targets pointed at a recording's folder, whose
    /// records and time ranges are read from the files.
    /// </summary>
    public static class ScoutData
    {
        public static SymbolInfoCollection Symbols(string xmlFile, string folder)
        {
            TrackEditorHelper.ParseTBXml(File.ReadAllText(xmlFile), out var symbols);
            foreach (var target in symbols.Select(s => s.TargetDefinition).OfType<TargetDefinition_IotFileInputSource>().Distinct())
                target.SetFromAlyFile(Path.GetFullPath(folder));
            return symbols;
        }

        public static void Print(TrackContainer container, string indent = "")
        {
            foreach (var track in container.SubTracks.OrderBy(t => t.TrackOrder))
            {
                Console.WriteLine("{0}{1} ({2}): {3}", indent, track.Name, track.GetType().Name,
                    string.Join(", ", track.DataElements.Select(e => string.Format("[{0}..{1}) {2}", e.TrackStartPosition, e.TrackStartPosition + e.SampleCount, string.Join("+", e.Variables.Select(v => v.Name))))));
                Print(track, indent + "  ");
            }
        }
    }
}
