using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TwinCAT.Analytics.Engine;

namespace Examples.Analytics
{
    /// <summary>
    /// Builds a network (a module of the class, a cyclic input source with a time and a value input,
    /// an external output, links), starts it, writes one time-stamped block of the values (1 ms apart),
    /// prints what arrives at the output, stops and resets.
    /// </summary>
    public class NetworkVerb : IVerb
    {
        public string Name => "network";
        public string Usage => "<workdir> <module class> <cycle time ns> <value>...";

        public int Run(string[] args)
        {
            var values = args.Skip(3).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            using (var engine = new Engine(args[0]))
            {
                engine.ProjectMessage += (s, e) => Console.WriteLine("  message: " + e.Message);
                var function = Build(engine, args[1], uint.Parse(args[2]), "LREAL");
                var source = engine.InputSources.Last();
                Console.WriteLine("Network: " + string.Join(", ", engine.SubMember.Select(m => m.Title)));

                var received = new List<TimeValuePair>();
                var output = engine.SinkVariables.OfType<ExternalOutput>().First();
                output.ValueUpdate += (s, e) => { lock (received) received.AddRange(e.ValuePairsBuffer); };

                engine.Start();
                Console.WriteLine("State: " + engine.State);
                var times = values.Select((v, i) => (ulong)i * 1000000).ToArray();
                var inputs = source.SubMember.OfType<ExternalInput>().ToList();
                inputs[0].WriteDataBlock(times, times, times.Last());
                inputs[1].WriteDataBlock(times, values, values.Last());
                for (int i = 0; i < 100 && received.Count < values.Length; i++)
                    Thread.Sleep(50);
                engine.Stop();
                Console.WriteLine("State: " + engine.State);
                lock (received)
                    foreach (var pair in received)
                        Console.WriteLine("  {0,10} ns  {1}", pair.Time, BitConverter.ToDouble((byte[])pair.Value, 0));
                var moduleOutput = function.SubMember.OfType<ModuleOutput>().First(o => o.SymbolShortName == "Value");
                Console.WriteLine("Module output: " + moduleOutput.ReadValue());
                engine.Reset();
                Console.WriteLine("Module output after reset: " + moduleOutput.ReadValue());
                return received.Count == values.Length ? 0 : 2;
            }
        }

        /// <summary>A module of the class fed by an input source (a time and a value input of the
        /// type) through its input Value, its output Value linked to the external output Result.</summary>
        public static Function Build(Engine engine, string moduleClass, uint cycleTimeNs, string valueType)
        {
            engine.CreateModule(engine.ModuleListAnalyticsKernel.First(m => m.Name == moduleClass));
            var function = engine.Functions.Last();
            engine.CreateInputSource("Source", "example", cycleTimeNs);
            var source = engine.InputSources.Last();
            source.AddInput("Time", "time axis", 8, "ULINT");
            source.AddInput("Value", "values", 8, valueType);
            engine.CreateOutput("Result", "result", "Result", 8, "LREAL");
            engine.CreateLink("Source.Value", function.Name + ".Inputs.Value");
            engine.CreateLink(function.Name + ".Outputs.Value", "Result");
            return function;
        }
    }
}
