/*
 * Carries one trigger's settings in plain fields so they can be serialized and copied. One
 * constructor fills in fixed defaults, the other copies all eight values from any ITriggerSet, and
 * the properties read and write the fields with no checks.
 */
using System;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// With [Serializable], the runtime serializes the private fields below, so renaming or
    /// retyping them changes the serialized form.
    /// </summary>
    [Serializable]
    public class ScopeTriggerSingleSetSerializable : ScopeSerializableBase, ITriggerSet
    {
        TriggerCombineOptions combineOption;
        string name;
        TriggerReleaseOptions releaseOption;
        double threshold;
        bool enabled;
        bool useXScopeClient;
        int connectedChannelHandle;
        int sortPriority;

        public ScopeTriggerSingleSetSerializable()
        {
            this.combineOption = TriggerCombineOptions.AND;
            this.connectedChannelHandle = 0;
            this.name = "Trigger";
            this.enabled = true;
            this.releaseOption = TriggerReleaseOptions.RisingEdge;
            this.threshold = 0.0;
            // Starts at -1 and the channel handle at 0; both are overwritten when copying from an
            // ITriggerSet.
            this.sortPriority = -1;
            this.useXScopeClient = false;
        }
        /// <summary>
        /// A null iset throws NullReferenceException on the first property read.
        /// </summary>
        public ScopeTriggerSingleSetSerializable(ITriggerSet iset)
        {
            // Takes a one-time copy of the values; later changes to iset do not reach this object.
            this.combineOption = iset.CombineOption;
            this.connectedChannelHandle = iset.ConnectedChannelHandle;
            this.enabled = iset.Enabled;
            this.name = iset.Name;
            this.releaseOption = iset.ReleaseOption;
            this.threshold = iset.Threshold;
            this.sortPriority = iset.SortPriority;
            this.useXScopeClient = iset.UseXScopeClient;
        }
        public TriggerCombineOptions CombineOption
        {
            get
            {
                return this.combineOption;
            }
            set
            {
                this.combineOption = value;
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public TriggerReleaseOptions ReleaseOption
        {
            get
            {
                return this.releaseOption;
            }
            set
            {
                this.releaseOption = value;
            }
        }
        /// <summary>
        /// Any double is accepted, including NaN or infinities.
        /// </summary>
        public double Threshold
        {
            get
            {
                return this.threshold;
            }
            set
            {
                this.threshold = value;
            }
        }
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }
        public bool UseXScopeClient
        {
            get
            {
                return useXScopeClient;
            }
            set
            {
                useXScopeClient = value;
            }
        }
        public int ConnectedChannelHandle
        {
            get
            {
                return this.connectedChannelHandle;
            }
            set
            {
                this.connectedChannelHandle = value;
            }
        }
        public int SortPriority
        {
            get
            {
                return this.sortPriority;
            }
            set
            {
                this.sortPriority = value;
            }
        }
    }
}
