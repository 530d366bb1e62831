using System;
using System.Linq;
using TwinCAT.Analytics.Engine;

namespace Examples.Analytics
{
    /// <summary>
    /// Creates a module of the class and works on one parameter: default, init and online value
    /// before and after writing the init and the online value; then the module's base parameter
    /// through its view model, and the parameter's callbacks. A parameter that sizes a dynamic data
    /// area (as nChannels of the class Channels) rebuilds its inputs or outputs when written.
    /// </summary>
    public class ParametersVerb : IVerb
    {
        public string Name => "params";
        public string Usage => "<workdir> <module class> <parameter> <init value> <online value> [base parameter value]";

        public int Run(string[] args)
        {
            using (var engine = new Engine(args[0]))
            {
                engine.ProjectMessage += (s, e) => Console.WriteLine("  message: " + e.Message);
                engine.CreateModule(engine.ModuleListAnalyticsKernel.First(m => m.Name == args[1]));
                var function = engine.Functions.Last();
                Console.WriteLine("Parameters of {0}: {1}", function.Title, string.Join(", ", function.SubMember.OfType<ModuleParameter>()
                    .Select(p => p.SymbolShortName + (p.IsReadOnly ? " (read-only)" : "") + (p.ValuePreview.Any() ? " {" + string.Join("|", p.ValuePreview) + "}" : ""))));
                var parameter = function.SubMember.OfType<ModuleParameter>().First(p => p.SymbolShortName == args[2]);
                Print(parameter, "before");
                parameter.WriteInitValue(args[3]);
                parameter.WriteValue(args[4]);
                Print(parameter, "written");
                if (args.Length > 5)
                {
                    Console.WriteLine("base parameter value {0} valid: {1}", args[5], function.ValidateParameterValue(args[5]));
                    function.WriteParameterValue(args[5]);
                    foreach (var p in function.SubMember.OfType<ModuleParameter>())
                        Print(p, "base set");
                }
                foreach (var cb in parameter.Callbacks)
                {
                    cb.Call();
                    Console.WriteLine("callback " + cb.Name);
                }
                foreach (var p in function.SubMember.OfType<ModuleParameter>())
                    Print(p, "now");
                Console.WriteLine("Inputs and outputs: " + string.Join(", ", function.SubMember.Where(m => !(m is ModuleParameter))));
            }
            return 0;
        }

        private static void Print(ModuleParameter p, string when)
        {
            Console.WriteLine("{0,-8} {1,-10} default {2}, init {3}, online {4}", when, p.SymbolShortName, p.ReadDefaultValue(), p.ReadInitValue(), p.ReadValue());
        }
    }
}
