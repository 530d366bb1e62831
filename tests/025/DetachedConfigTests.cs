using System.Linq;
using System.Reflection;
using Examples.Scope;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.ScopeClient;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The detached configuration picker: the local target's scope server (stand-in) lists
    /// the connection that a record left detached, and the picker reads its configuration back.
    /// </summary>
    [Collection("Scope client")]
    public class DetachedConfigTests
    {
        [Fact]
        public void PickerReadsTheConfigurationThatADetachedRecordLeftOnTheServer()
        {
            // This device, on the local router's system service port, must stay alive for the
            // whole test.
            using (new AdsDevice(new AmsAddress(AdsRouter.LocalNetId, (int)AmsPort.SystemService), "TwinCAT System"))
            using (var host = new ApiHost("127.0.0.1.1.1", new[] { "MAIN.fA:REAL64" }))
            {
                // The record has to be running so the client has a server connection to write the
                // configuration to.
                ApiSteps.StartRecordBehindCheck(host.Project);
                // ScopeClient is non-public and read by reflection, so renaming it breaks this
                // line at run time.
                var client = (TcAdsScopeClient)typeof(ScopeProject).GetProperty("ScopeClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host.Project);
                string written = host.Project.SaveToString();
                client.WriteDetachedConfig(written);
                // After detaching, the server still lists the connection, but as not connected.
                host.Project.DetachClient();

                var vm = new LoadDetachedConfigVM();
                // SelectedConfiguration is empty until a target and a configuration are picked.
                Assert.Equal("", vm.SelectedConfiguration);
                vm.TargetVM.TargetListVM.SelectedPoint = 0;
                var config = Assert.Single(vm.Configs.DataList.OfType<ConnectionScrollData>());
                Assert.False(config.Data.IsConnected);
                vm.Configs.SelectedPoint = 0;
                // The picker must return exactly the string that was written.
                Assert.Equal(written, vm.SelectedConfiguration);
            }
        }
    }
}
