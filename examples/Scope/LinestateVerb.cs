using System;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace Examples.Scope
{
    /// <summary>
    /// Applies a list of operations to the line-state runs of a graph and prints the runs
    /// (start index: states) and the point count after each.
    /// </summary>
    public class LinestateVerb : IVerb
    {
        public string Name => "linestate";
        public string Usage => "<op>...  ops: add:<index>:<state>[+<state>]:<points> insert:<index>:<state>:<points> change:<index>:<state> trim:<start>:<end> sub:<start>:<count>";

        public int Run(string[] args)
        {
            var runs = new LinestateIndexPairCollection();
            // Operations apply in order to one collection, so each printed line shows the
            // cumulative result.
            foreach (string op in args)
            {
                string[] p = op.Split(':');
                switch (p[0])
                {
                    case "add": runs.Add(Pair(p[1], p[2]), int.Parse(p[3])); break;
                    case "insert": runs.Insert(Pair(p[1], p[2]), int.Parse(p[3])); break;
                    case "change": runs.Change(Pair(p[1], p[2])); break;
                    case "trim": runs.Trim(int.Parse(p[1]), int.Parse(p[2])); break;
                    // GetSubRange leaves the runs unchanged. The continue skips the line printed
                    // after operations that change them.
                    case "sub":
                        Console.WriteLine(op + " -> " + Format(runs.GetSubRange(int.Parse(p[1]), int.Parse(p[2]))));
                        continue;
                    default:
                        // Output from earlier operations has already been printed when an unknown
                        // one stops the run.
                        Console.Error.WriteLine("unknown operation " + op);
                        return 1;
                }
                Console.WriteLine(op + " -> " + Format(runs) + " (" + runs.PointCount + " points)");
            }
            return 0;
        }

        private static LinestateIndexPair Pair(string index, string states)
        {
            // Several states are joined with '+'. Enum.Parse is case-sensitive, and a missing part
            // of the operation throws IndexOutOfRangeException.
            return new LinestateIndexPair(int.Parse(index), states.Split('+').Select(s => (Linestate)Enum.Parse(typeof(Linestate), s)).ToArray());
        }

        private static string Format(System.Collections.Generic.IEnumerable<LinestateIndexPair> pairs)
        {
            // Each run prints as index:state+state, and runs are separated by spaces.
            return string.Join(" ", pairs.Select(x => x.Index + ":" + string.Join("+", x.LineState)));
        }
    }
}
