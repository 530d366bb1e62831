using System;
using System.Collections.Generic;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Class AdsCommunicationTarget
    /// </summary>
    internal class AdsCommunicationPoolTarget : IDisposable
    {
        #region fields
        /// <summary>
        /// The NetId used for the communication with the TwinCAT router
        /// </summary>
        private AmsNetId netId;

        /// <summary>
        /// One client per ADS port, created on first access through the indexer and kept until
        /// Dispose.
        /// </summary>
        private Dictionary<int, AdsCommunicationPoolClient> openClients;

        private AdsState deviceState;
        private bool isReachable;

        #endregion fields

        #region constructor
        internal AdsCommunicationPoolTarget(AmsNetId netId, AdsState state) {
            ScopeControlModule.ScopeControlTrace.TraceInformation("New AdsCommunicationTarget({0}).", netId);
            this.netId = netId;
            openClients = new Dictionary<int, AdsCommunicationPoolClient>();
            // Goes through the setter so IsReachable is derived from the starting state. If state
            // equals the field's default, no change fires and IsReachable stays false.
            DeviceState = state;
        }

        #endregion constructor

        #region properties
        /// <summary>
        /// Each new client opens its own connection in its constructor. Must not be used after
        /// Dispose, which sets openClients to null.
        /// </summary>
        internal AdsCommunicationPoolClient this[int port] {
            get {
                if (!openClients.ContainsKey(port))
                {
                    openClients.Add(port, new AdsCommunicationPoolClient(new AmsAddress(netId, port)));
                }
                return openClients[port];
            }
        }

        internal AdsState DeviceState {
            get { return deviceState; }
            set
            {
                // Events fire only on an actual change, so repeated reports of the same state do
                // nothing.
                if (deviceState != value)
                {
                    deviceState = value;
                    OnDeviceStateChanged();
                }
            }
        }
        /// <summary>
        /// Occurs, when <see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.AdsCommunicationPoolTarget.DeviceState " /> has changed.
        /// </summary>
        public event EventHandler DeviceStateChanged;
        protected internal virtual void OnDeviceStateChanged()
        {
            ScopeControlModule.ScopeControlTrace.TraceInformation("AdsCommunicationTarget({0}): new state({1})", netId, deviceState);
            // Only Run and Config count as reachable. Stop, Invalid and every other state mark the
            // target unreachable.
            switch (deviceState)
            {
                case AdsState.Run:
                case AdsState.Config:
                    IsReachable = true;
                    break;
                default:
                    IsReachable = false;
                    break;
            }
            if (DeviceStateChanged != null)
            {
                DeviceStateChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Determines whether the target is reachable.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the target is reachable; otherwise, <c>false</c>.
        /// </value>
        public bool IsReachable {
            get { return isReachable; }
            set
            {
                if (isReachable != value)
                {
                    isReachable = value;
                    OnIsReachableChanged();
                }
            }
        }
        /// <summary>
        /// Occurs, when <see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.AdsCommunicationPoolTarget.IsReachable " /> has changed.
        /// </summary>
        public event EventHandler IsReachableChanged;
        protected internal virtual void OnIsReachableChanged()
        {
            // Pushes reachability to the clients open at this moment. A client created later keeps
            // its own starting value until the next change.
            foreach(AdsCommunicationPoolClient poolClient in openClients.Values)
            {
                poolClient.IsReachable = isReachable;
            }
            if (IsReachableChanged != null)
            {
                IsReachableChanged(this, EventArgs.Empty);
            }
        }

        #endregion properties
        #region IDisposable
        /// <summary>
        /// Gets a value indicating whether this <see cref="T:AdsCommunicationTarget" /> is disposed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if disposed; otherwise, <c>false</c>.
        /// </value>
        public bool Disposed
        {
            get { return disposed; }

        }
        protected bool disposed = false;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only the explicit Dispose path disposes clients. The finalizer just marks the
                // object disposed.
                if (disposing)
                {
                    //Dispose managed objects
                    if (openClients != null) {
                        foreach (AdsCommunicationPoolClient client in openClients.Values)
                        {
                            if (client != null)
                            {
                                client.Dispose();
                            }
                        }
                        openClients.Clear();
                        openClients = null;
                    }
                }
            }
            //Finally set to disposed
            this.disposed = true;
        }
        ~AdsCommunicationPoolTarget()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
