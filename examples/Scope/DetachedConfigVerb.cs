using System;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Measurement.WizardBase;

namespace Examples.Scope
{
    /// <summary>
    /// The detached configuration picker: records a project (as the scope API
    /// verbs make it) on the local target through the Scope Server stand-in and detaches from the
    /// record, so that the server keeps its configuration; then <see cref="LoadDetachedConfigVM"/>
    /// lists the targets, the local one is chosen as its list does, the detached configurations of
    /// that target's server are listed and the first is chosen; prints what the picker reads back.
    /// </summary>
    public class DetachedConfigVerb : IVerb
    {
        public string Name => "detachedconfig";
        public string Usage => "<symbol:TYPE>...  (detached configurations of the local scope server in the picker)";

        public int Run(string[] args)
        {
            // The local target runs (its system service), with the PLC and the scope server of the host.
            using (new AdsDevice(new AmsAddress(AdsRouter.LocalNetId, (int)AmsPort.SystemService), "TwinCAT System"))
            using (var host = new ApiHost("127.0.0.1.1.1", args))
            {
                ApiSteps.StartRecordBehindCheck(host.Project);
                // As the scope view detaches: the configuration stays with the server.
                var client = (TwinCAT.Scope2.ScopeClient.TcAdsScopeClient)typeof(TwinCAT.Measurement.Scope.API.Model.ScopeProject)
                    .GetProperty("ScopeClient", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(host.Project);
                client.WriteDetachedConfig(host.Project.SaveToString());
                host.Project.DetachClient();

                var vm = new LoadDetachedConfigVM();
                vm.OK_Clicked += (s, e) => Console.WriteLine("OK clicked");
                foreach (var target in vm.TargetVM.TargetListVM.DataList.OfType<ScrollDataBase>())
                    Console.WriteLine("target: " + target.DataObject);
                vm.TargetVM.TargetListVM.SelectedPoint = 0;
                foreach (var config in vm.Configs.DataList.OfType<ConnectionScrollData>())
                    Console.WriteLine("configuration: " + config.Data.ClientName + ", connected " + config.Data.IsConnected + ", " + config.Data.ConfigSize + " bytes, selectable " + config.Selectable);
                vm.Configs.SelectedPoint = vm.Configs.DataList.OfType<ConnectionScrollData>().ToList().FindIndex(c => c.Selectable);
                string configuration = vm.SelectedConfiguration;
                Console.WriteLine("chosen: " + configuration.Length + " characters, project " + (configuration.Contains("Name=\"" + host.Project.Name + "\"") || configuration.Contains(">" + host.Project.Name + "<") ? "'" + host.Project.Name + "'" : "not found"));
                vm.BtnOK.Execute(null);
            }
            return 0;
        }
    }
}
