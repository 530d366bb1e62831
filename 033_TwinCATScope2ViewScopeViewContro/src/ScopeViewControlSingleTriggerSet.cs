using System;
using System.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// One condition of a trigger group: the connected channel crossing the threshold (rising or
    /// falling edge, end of a change) or, with TimeInterval, a release every Threshold (100 ns).
    /// The channel is kept by its IdentHandle, so a set read from a configuration finds its
    /// channel once the group belongs to a scope. Bound to the group's set on the Scope Server,
    /// IsReleased follows the server's release.
    /// </summary>
    public class ScopeViewControlSingleTriggerSet : ITriggerSet
    {
        private TriggerCombineOptions combineOption;
        private string name = "TriggerSet";
        private TriggerReleaseOptions releaseOption;
        private double threshold;
        private bool enabled = true;
        private bool useXScopeClient;
        private int connectedChannelHandle;
        private int sortPriority = -1;
        private TcAdsScopeClientSingleTriggerSet clientTriggerSet;

        public ScopeViewControlSingleTriggerSet()
        {
        }

        public ScopeViewControlSingleTriggerSet(ITriggerSet set)
        {
            combineOption = set.CombineOption;
            name = set.Name;
            releaseOption = set.ReleaseOption;
            threshold = set.Threshold;
            enabled = set.Enabled;
            useXScopeClient = set.UseXScopeClient;
            connectedChannelHandle = set.ConnectedChannelHandle;
            sortPriority = set.SortPriority;
        }

        public ScopeViewControlTriggerGroup ParentTriggerGroup { get; internal set; }

        public TriggerCombineOptions CombineOption
        {
            get { return combineOption; }
            set { if (combineOption != value) { combineOption = value; Changed(); } }
        }

        public string Name
        {
            get { return name; }
            set { if (name != value) { name = value; Changed(); } }
        }

        public TriggerReleaseOptions ReleaseOption
        {
            get { return releaseOption; }
            set { if (releaseOption != value) { releaseOption = value; Changed(); } }
        }

        public double Threshold
        {
            get { return threshold; }
            set { if (threshold != value) { threshold = value; Changed(); } }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { if (enabled != value) { enabled = value; Changed(); } }
        }

        /// <summary>Watches the x channel of an XY channel.</summary>
        public bool UseXScopeClient
        {
            get { return useXScopeClient; }
            set { if (useXScopeClient != value) { useXScopeClient = value; Changed(); } }
        }

        public int ConnectedChannelHandle
        {
            get { return connectedChannelHandle; }
            set { if (connectedChannelHandle != value) { connectedChannelHandle = value; Changed(); } }
        }

        public int SortPriority
        {
            get { return sortPriority; }
            set { sortPriority = value; }
        }

        /// <summary>The channel of the scope whose IdentHandle the set holds.</summary>
        public ScopeViewControlChannel ConnectedChannel
        {
            get
            {
                ScopeViewControl scope = ParentTriggerGroup?.ParentTriggerModule?.ParentScope;
                return scope == null ? null : scope.Channels.FirstOrDefault(c => c.IdentHandle == connectedChannelHandle);
            }
            set { ConnectedChannelHandle = value == null ? 0 : value.IdentHandle; }
        }

        /// <summary>Whether the set's condition was met since the group was armed.</summary>
        public bool IsReleased
        {
            get { return clientTriggerSet != null && clientTriggerSet.Released; }
            set
            {
                if (clientTriggerSet != null)
                    clientTriggerSet.ManualSetReleased(value);
            }
        }

        /// <summary>Adds the set to the group on the Scope Server (enabled sets with a channel only).</summary>
        internal void BindTriggerSet(IClientTriggerGroup group)
        {
            clientTriggerSet = null;
            ScopeViewControlChannel channel = ConnectedChannel;
            if (!enabled || channel == null)
                return;
            ClientChannel target = useXScopeClient && channel is ScopeViewControlXYChannel
                ? ((ScopeViewControlXYChannel)channel).XClientChannel
                : channel.ScopeClientChannel;
            clientTriggerSet = releaseOption == TriggerReleaseOptions.TimeInterval
                ? group.AddTimeTriggerSet(target, combineOption, (long)threshold)
                : group.AddSingleTriggerSet(target, combineOption, releaseOption, threshold);
        }

        private void Changed()
        {
            if (ParentTriggerGroup != null)
                ParentTriggerGroup.UnsavedChanges = true;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
