using System;
using System.Linq;
using System.Reflection;

namespace Examples.Analytics
{
    /// <summary>A verb of the example: its name, its arguments and what it does.</summary>
    public interface IVerb
    {
        string Name { get; }
        string Usage { get; }
        int Run(string[] args);
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Every concrete IVerb in this assembly becomes a verb. Each needs a public
            // parameterless constructor, or CreateInstance throws.
            var verbs = typeof(Program).Assembly.GetTypes()
                .Where(t => typeof(IVerb).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
                .Select(t => (IVerb)Activator.CreateInstance(t)).OrderBy(v => v.Name).ToList();
            // The verb name is matched case-sensitively. No arguments or an unknown name prints
            // the usage.
            var verb = args.Length > 0 ? verbs.FirstOrDefault(v => v.Name == args[0]) : null;
            if (verb == null)
            {
                Console.Error.WriteLine("usage: Analytics <verb> ...");
                foreach (var v in verbs)
                    Console.Error.WriteLine("  " + v.Name + " " + v.Usage);
                return 1;
            }
            // The verb gets the arguments without its own name, so its args[0] is its first
            // argument.
            return verb.Run(args.Skip(1).ToArray());
        }
    }
}
