using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Scope
{
    /// <summary>
    /// The licence and feature gate of the scope API in a .NET host (the licence stand-in refuses
    /// every licence): prints the scope licence and whether each feature is allowed or the API's
    /// answer when it is not; then, during a record (refused, run behind the check), writes the analytics parameters
    /// (<c>symbol=value</c>) through the Scope Server stand-in and prints what the server holds.
    /// </summary>
    public class ApiLicenseVerb : IVerb
    {
        public string Name => "apilicense";
        public string Usage => "<net id> <feature>... [-- <symbol=value>...]  (licence, feature gate, analytics parameters)";

        public int Run(string[] args)
        {
            using (var host = new ApiHost(args[0], new[] { "MAIN.fLevel:REAL64" }))
            {
                Console.WriteLine("licence: " + ScopeProjectBase.GetScopeLicense());
                foreach (var f in args.Skip(1).TakeWhile(a => a != "--"))
                {
                    try
                    {
                        Console.WriteLine(f + ": " + (ScopeProjectBase.ValidateFeature((Features)Enum.Parse(typeof(Features), f)) ? "allowed" : "decided by the record's sources"));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(f + ": " + e.GetType().Name + ": " + e.Message);
                    }
                }
                var parameters = args.SkipWhile(a => a != "--").Skip(1).ToList();
                if (parameters.Count == 0)
                    return 0;
                host.Project.AnalyticsEngineConfig = "analytics";
                ApiSteps.StartRecordBehindCheck(host.Project);
                foreach (var p in parameters)
                    Console.WriteLine("write " + p + ": " + host.Project.WriteAnalyticsParameter(p.Split('=')[0], p.Split('=')[1]));
                host.Project.StopRecord();
                foreach (var p in host.Server.AnalyticsParameters)
                    Console.WriteLine("server: " + p.Key + " = " + p.Value);
            }
            return 0;
        }
    }
}
