/*
 * Holds the list of trigger groups in serializable form. The public TriggerGroups list is the
 * concrete form, and the XmlIgnore ITriggerModule.TriggerGroups view copies incoming groups into
 * new ScopeTriggerGroupSerializable objects.
 */
namespace TwinCAT.Scope2.Communications
{
    using System.Collections.Generic;
    using System;
    using System.Xml.Serialization;
    
    [Serializable]
    public class ScopeTriggerModuleSerializable : ScopeSerializableBase, ITriggerModule
    {
        public ScopeTriggerModuleSerializable()
        {
            this.triggerGroups = new List<ScopeTriggerGroupSerializable>();
        }

        /// <summary>
        /// Chains to this() so the list exists and is empty before the interface setter appends
        /// copies of iTMod's groups.
        /// </summary>
        public ScopeTriggerModuleSerializable(ITriggerModule iTMod)
            : this()
        {
            ((ITriggerModule)this).TriggerGroups = iTMod.TriggerGroups;
        }

        private List<ScopeTriggerGroupSerializable> triggerGroups;
        public List<ScopeTriggerGroupSerializable> TriggerGroups
        {
            get { return this.triggerGroups; }
            set { this.triggerGroups = value; }
        }
        [XmlIgnore]
        List<ITriggerGroup> ITriggerModule.TriggerGroups
        {
            get
            {
                System.Collections.Generic.List<ITriggerGroup> retValue = new System.Collections.Generic.List<ITriggerGroup>();
                foreach (ITriggerGroup i in this.triggerGroups)
                {
                    retValue.Add(i);
                }
                return retValue;
            }
            set
            {
                // Appends without clearing, so repeated assignments accumulate groups.
                foreach (ITriggerGroup i in value)
                {
                    this.triggerGroups.Add(new ScopeTriggerGroupSerializable(i));
                }
            }
        }
    }
}
