using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ProjectBase;

namespace Examples.Analytics
{
    /// <summary>
    /// Edits the tracks of the symbols in a track editor, one step after the other, and prints
    /// the tracks after each: select:from:to, delete (the selection), keep (only the selection),
    /// cut:a:b (two cut markers, then cut), trim (the ends past the shortest track),
    /// remove:track:index, move:track:index:to, copy:track:index (inserts a copy behind it),
    /// type:track:type (a single track's data type, e.g. DINT),
    /// undo and redo (the last step's commands). Deleting needs the data track editor's licence.
    /// </summary>
    public class ScoutEditVerb : IVerb
    {
        public string Name => "scoutedit";
        public string Usage => "<symbols.xml> <analytics folder> <step>...";

        public int Run(string[] args)
        {
            var editor = new TrackEditor();
            new DataScoutProject().AddMember(editor);
            editor.AddTrack(ScoutData.Symbols(args[0], args[1]), false);
            ScoutData.Print(editor);
            var stack = (UndoRedoStack)UndoRedoManager.Instance[editor.Namespace];
            var steps = new Stack<int>();
            var undone = new Stack<int>();
            foreach (var step in args.Skip(2))
            {
                var p = step.Split(':');
                int before = stack.UndoCount;
                try
                {
                switch (p[0])
                {
                    case "select": editor.SelectionStart = long.Parse(p[1]); editor.SelectionEnd = long.Parse(p[2]); break;
                    case "delete": editor.DeleteSelection(false); break;
                    case "keep": editor.DeleteAllExceptSelection(false); break;
                    case "cut":
                        editor.AddMarker(new CutTrackMarker(long.Parse(p[1])));
                        editor.AddMarker(new CutTrackMarker(long.Parse(p[2])));
                        editor.CutMarker(false);
                        break;
                    case "trim": editor.DeleteEndDiff(false); break;
                    case "remove": Track(editor, p[1]).RemoveDataElement(Track(editor, p[1]).DataElements[int.Parse(p[2])]); break;
                    case "move": Track(editor, p[1]).MoveDataElement(Track(editor, p[1]).DataElements[int.Parse(p[2])], int.Parse(p[3])); break;
                    case "copy":
                        var track = Track(editor, p[1]);
                        int index = int.Parse(p[2]);
                        track.InsertDataElement((DataElement)track.DataElements[index].Clone(), index + 1);
                        break;
                    case "type": ((SingleTrack)Track(editor, p[1])).DataType = TypeManager.Instance.Types.First(t => t.Name == p[2]); break;
                    case "undo": int u = steps.Pop(); stack.Undo(u); undone.Push(u); break;
                    case "redo": int r = undone.Pop(); stack.Redo(r); steps.Push(r); break;
                    default: Console.Error.WriteLine("unknown step " + step); return 1;
                }
                }
                catch (Exception e)
                {
                    // The licensed steps (delete, keep, cut, trim) end here when the licence check cannot be made.
                    Console.WriteLine("{0}: {1}: {2}", step, e.GetType().Name, e.Message.Split('.')[0]);
                }
                if (p[0] != "undo" && p[0] != "redo")
                    steps.Push(stack.UndoCount - before);
                Console.WriteLine("{0}: {1} samples, selection {2}..{3}", step, editor.MaxSampleCount, editor.SelectionStart, editor.SelectionEnd);
                ScoutData.Print(editor, "  ");
                Console.WriteLine("  types: {0}", string.Join(", ", Tracks(editor).OfType<SingleTrack>().Select(t => t.Name + ":" + t.DataType?.Name)));
            }
            return 0;
        }

        private static IEnumerable<BaseTrack> Tracks(TrackContainer container) =>
            container.SubTracks.SelectMany(t => new[] { t }.Concat(Tracks(t)));

        private static BaseTrack Track(TrackContainer container, string name) =>
            container.SubTracks.Select(t => t.Name == name ? t : Track(t, name)).FirstOrDefault(t => t != null);
    }
}
