using System;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// A trigger group of a scope project with a threshold trigger set on the first channel and an
    /// action on release (e.g. STOP_RECORD); records while the PLC takes the channel's values one
    /// after the other (a pause of the given time each) and prints the releases and the states.
    /// </summary>
    public class ApiTriggerVerb : IVerb
    {
        public string Name => "apitrigger";
        public string Usage => "<net id> <threshold> <action> <ms per value> <symbol:TYPE=v1,v2,...>  (threshold trigger with its action on release)";

        public int Run(string[] args)
        {
            var channels = args.Skip(4).ToList();
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                var project = host.Project;
                project.ProjectStateChanged += (s, e) => Console.WriteLine("state " + project.ScopeState);
                var module = project.SubMember.OfType<TriggerModule>().FirstOrDefault();
                if (module == null) { module = new TriggerModule(); project.AddMember(module); }
                var group = new TriggerGroup { TriggerAction = (TriggerEventAction)Enum.Parse(typeof(TriggerEventAction), args[2]) };
                module.AddMember(group);
                var set = new ChannelTriggerSet { Threshold = double.Parse(args[1]) };
                group.AddMember(set);
                set.ConnectedAcquisitionInterpreter = host.Chart.SubMember.OfType<AxisGroup>().First().SubMember.OfType<Channel>().First().SubMember.OfType<AcquisitionInterpreter>().First();
                ApiExportVerb.Record(host, int.Parse(args[3]), channels);
                Console.WriteLine("state " + project.ScopeState + ", record " + (project.EndRecordTime - project.StartRecordTime) / 10000 + " ms, releases: "
                    + string.Join(", ", group.GetTriggerReleaseInfos().Select(r => r.ToString())));
            }
            return 0;
        }
    }
}
