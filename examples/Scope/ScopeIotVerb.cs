using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Scope
{
    /// <summary>
    /// Loads the symbols of an analytics file folder (as iotexport writes it) into a scope
    /// project's data pool as sequences (DataPool.AddIotFileSequence, IotFileSequence); prints
    /// each sequence with its sample time, sample count and samples; saves the project and loads
    /// it again, the sequences loading their data from the files they refer to.
    /// </summary>
    public class ScopeIotVerb : IVerb
    {
        public string Name => "scopeiot";
        public string Usage => "<analytics folder> <out.tcscopex> <symbol>...  (analytics files loaded as sequences of a scope project)";

        public int Run(string[] args)
        {
            var project = new ScopeProject();
            project.MessageEvent += (o, e) => Console.WriteLine(e.Type + ": " + e.Message);
            project.AddMember(new DataPool());
            var sequences = project.DataPool.AddIotFileSequence(args[0], args.Skip(2).ToList());
            if (sequences == null)
                return 2;
            Print(sequences);
            project.SaveToFile(args[1]);
            Console.WriteLine("loaded again from " + args[1] + ":");
            Print(ScopeProject.LoadScopeProject(args[1]).DataPool.SubMember.OfType<Sequence>());
            return 0;
        }

        private static void Print(System.Collections.Generic.IEnumerable<Sequence> sequences)
        {
            foreach (var sequence in sequences)
            {
                Console.WriteLine(sequence.Name + " " + sequence.DataType + ", sample time " + sequence.SampleTime + ", " + sequence.SampleCount + " samples");
                Console.WriteLine("  " + string.Join(" ", sequence.Data.Take(10)));
            }
        }
    }
}
