using System;
using System.Linq;
using TwinCAT.Analytics.Engine;

namespace Examples.Analytics
{
    /// <summary>Opens an engine on a work folder and lists the module classes; '*' marks those it offers.</summary>
    public class ModulesVerb : IVerb
    {
        public string Name => "modules";
        public string Usage => "<workdir>";

        public int Run(string[] args)
        {
            using (var engine = new Engine(args[0]))
            {
                Console.WriteLine("State: " + engine.State);
                foreach (var m in engine.ModuleList)
                    Console.WriteLine("{0} {1,-14} {2:B} {3,-28} {4,-10} {5}", engine.ModuleListAnalyticsKernel.Contains(m) ? "*" : " ",
                        m.Name, m.Clsid, m.ClassFactory, m.GroupName, m.Description);
            }
            return 0;
        }
    }
}
