using System.Linq;
using TwinCAT.Ads;
using TwinCAT.SystemService;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// A target system and the state of its system service.
    /// </summary>
    public class TargetInfo
    {
        private readonly AmsNetId netId;

        public TargetInfo(AmsNetId netId, string name, AdsState state)
        {
            this.netId = netId;
            Name = name;
            State = state;
        }

        public string Name { get; }

        public AdsState State { get; }

        public bool IsRunning => State == AdsState.Run;

        public bool IsConfig => State == AdsState.Config;

        public AmsNetId GetAmsNetId() => netId;

        public override string ToString() => Name + " (" + netId + ")";
    }

    /// <summary>
    /// The choice of a target: the local system and the routed ones, with their states.
    /// </summary>
    public class ChooseTargetVM : ModelBase
    {
        public ListScrollControlVM TargetListVM { get; } = new ListScrollControlVM();

        /// <summary>The chosen target (null while none is chosen).</summary>
        public TargetInfo SelectedTarget => (TargetListVM.SelectedItem as ScrollData<TargetInfo>)?.Data;
    }

    /// <summary>
    /// Reads the targets from the system service of this system.
    /// </summary>
    public static class SystemServiceWrapper
    {
        /// <summary>A target choice filled with the local system and the routes, each with its state.</summary>
        public static ChooseTargetVM CreateViewModel()
        {
            var service = new SystemServiceClass();
            var vm = new ChooseTargetVM();
            var targets = new[] { new RouteTarget(AmsNetId.Local, "Local", true) }.Concat(service.ActualRoutes);
            foreach (RouteTarget route in targets)
            {
                var target = new TargetInfo(route.NetId, route.Name, service.GetCurrentTargetState(route.NetId));
                vm.TargetListVM.DataList.Add(new ScrollData<TargetInfo>(target));
            }
            return vm;
        }
    }
}
