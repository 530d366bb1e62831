using System;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Scope
{
    /// <summary>
    /// Records a scope project (024) through the Scope Server stand-in: starts the record, writes the
    /// values into the PLC one after the other (a pause of the given time each), starts all charts,
    /// stops the record and prints the states, the record times and the samples per channel. With
    /// <c>detach</c> the client detaches during the record and attaches again; with <c>headless</c> the
    /// detach hands the record to a shadow client on the headless server (Detach, refused at its
    /// licence check, then its steps) and the client attaches again.
    /// </summary>
    public class ApiRecordVerb : IVerb
    {
        public string Name => "apirecord";
        public string Usage => "<net id> <ms per value> <symbol:TYPE=v1,v2,...>... [plc=<net id>] [detach|headless]  (scope project record; the project's NetId changed to the PLC's)";

        public int Run(string[] args)
        {
            var channels = args.Skip(2).Where(a => a.Contains(":")).ToList();
            string plc = args.FirstOrDefault(a => a.StartsWith("plc="))?.Substring(4);
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0]), plc))
            {
                var project = host.Project;
                if (plc != null)
                    project.ChangeAmsNetID(new TwinCAT.Ads.AmsNetId(plc));
                project.ProjectStateChanged += (s, e) => Console.WriteLine("state " + project.ScopeState);
                ApiSteps.StartRecordBehindCheck(project);
                project.StartAllCharts(false);
                var values = channels.Select(c => Tuple.Create(c.Split(':')[0], c.Split('=')[1].Split(',').Select(double.Parse).ToArray())).ToList();
                for (int i = 0; i < values.Max(v => v.Item2.Length); i++)
                {
                    foreach (var v in values.Where(v => i < v.Item2.Length))
                        host.Write(v.Item1, v.Item2[i]);
                    Thread.Sleep(int.Parse(args[1]));
                    if (i == 0 && args.Last() == "detach")
                    {
                        ApiSteps.UnderCommandLock(project, project.DetachClient);
                        ApiSteps.UnderCommandLock(project, () => project.AttachClient());
                    }
                    if (i == 0 && args.Last() == "headless")
                        Headless(project, host.Server);
                }
                project.StopRecord();
                Console.WriteLine("record: " + (project.EndRecordTime - project.StartRecordTime) / 10000 + " ms");
                foreach (var acq in project.DataPool.GetSubMember<Acquisition>())
                    Console.WriteLine("  " + acq.Name + ": " + acq.ScopeClientChannel?.Name);
            }
            return 0;
        }

        /// <summary>Detach past its check: the client detaches and a shadow of the project runs on the headless server; then back.</summary>
        public static void Headless(ScopeProject project, ScopeServer.ScopeServer server)
        {
            Console.WriteLine("Detach refused: " + ApiSteps.Refusal(project, project.Detach));
            ApiSteps.UnderCommandLock(project, () => { project.DetachClient(); project.ConnectHeadlessServer(); });
            Console.WriteLine("headless server " + project.HeadlessServer + ", state " + project.ScopeState + ", shadow " + project.HeadlessServerConnectionId + ": "
                + (server.Shadows.TryGetValue(project.HeadlessServerConnectionId, out string config) ? config.Length + " characters of configuration" : "none"));
            ApiSteps.UnderCommandLock(project, () => { project.DisconnectHeadlessServer(); project.AttachClient(false); });
            Console.WriteLine("attached, state " + project.ScopeState + ", shadows " + server.Shadows.Count);
        }
    }
}
