// Stand-in for the runtime's system service access (TwinCAT.SystemService): the routes and system
// states of the targets, read from the system service devices (port 10000) registered on the
// in-process ADS router, and events when their states change.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Ads;

namespace TwinCAT.SystemService
{
    public enum DeviceStateUpdateMode
    {
        AdsNotification,
        OnEvents,
    }

    public class RouteTarget
    {
        public RouteTarget(AmsNetId netId, string name, bool isAddressRegistered)
        {
            NetId = netId;
            Name = name;
            IsAddressRegistered = isAddressRegistered;
        }

        public AmsNetId NetId { get; }

        public string Name { get; }

        public bool IsAddressRegistered { get; }
    }

    public class RouteCollection : ReadOnlyCollection<RouteTarget>
    {
        public RouteCollection(IList<RouteTarget> routes) : base(routes) { }

        public bool Contains(AmsNetId netId) => this.Any(r => r.NetId == netId);
    }

    /// <summary>A device whose state changed.</summary>
    public class DeviceStateInfo
    {
        public DeviceStateInfo(AmsAddress address, AdsState newState)
        {
            Address = address;
            NewState = newState;
        }

        public AmsAddress Address { get; }

        public AdsState NewState { get; }
    }

    public class DeviceStateChangedEventArgs : EventArgs
    {
        public DeviceStateChangedEventArgs(IList<DeviceStateInfo> deviceInfos)
        {
            DeviceInfos = deviceInfos;
        }

        public IList<DeviceStateInfo> DeviceInfos { get; }
    }

    public class SystemServiceClass
    {
        public SystemServiceClass()
        {
            AdsRouter.DeviceStateChanged += OnDeviceStateChanged;
        }

        public DeviceStateUpdateMode StateUpdateMode { get; set; }

        public event EventHandler<DeviceStateChangedEventArgs> LocalSystemStateChanged;

        public event EventHandler<DeviceStateChangedEventArgs> RemoteSystemStateChanged;

        /// <summary>The other systems that devices are registered for.</summary>
        public RouteCollection ActualRoutes =>
            new RouteCollection(AdsRouter.Devices.Select(d => d.Address.NetId).Where(n => !n.IsLocal).Distinct()
                .Select(n => new RouteTarget(n, SystemServiceOf(n)?.Name ?? n.ToString(), true)).ToList());

        public AdsState LocalAdsState => GetCurrentTargetState(AdsRouter.LocalNetId);

        /// <summary>The state of the target's system service, Invalid when it has none.</summary>
        public AdsState GetCurrentTargetState(AmsNetId netId) => SystemServiceOf(netId)?.State ?? AdsState.Invalid;

        private static AdsDevice SystemServiceOf(AmsNetId netId)
        {
            var address = new AmsAddress(netId.IsLocal ? AdsRouter.LocalNetId : netId, (int)AmsPort.SystemService);
            return AdsRouter.Devices.FirstOrDefault(d => d.Address == address);
        }

        private void OnDeviceStateChanged(AdsDevice device)
        {
            if (device.Address.Port != (int)AmsPort.SystemService) return;
            var e = new DeviceStateChangedEventArgs(new List<DeviceStateInfo> { new DeviceStateInfo(device.Address, device.State) });
            (device.Address.NetId.IsLocal ? LocalSystemStateChanged : RemoteSystemStateChanged)?.Invoke(this, e);
        }
    }
}
