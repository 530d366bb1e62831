namespace TwinCAT.Measurement.Scope.API.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;

    /// <summary>
    /// The trigger groups of a project.
    /// </summary>
    public class TriggerModule : ScopeMemberContainerBase, IEnumerable<TriggerGroup>
    {
        public TriggerModule()
        {
            Name = "Trigger";
            Suffix = ".svtm";
        }

        public TriggerModule(TriggerModule org)
            : base(org)
        {
        }

        /// <summary>
        /// Binds each enabled trigger group and its trigger sets to a trigger group of the client.
        /// </summary>
        internal void BindTrigger(TcAdsScopeClient client)
        {
            foreach (TriggerGroup group in SubMember.OfType<TriggerGroup>().Where(x => x.Enabled))
            {
                group.ClientTriggerGroup = client.AddTriggerGroup(group.TriggerAction);
                foreach (ServerTriggerSet set in group.SubMember.OfType<ServerTriggerSet>())
                {
                    set.BindToGroup(group.ClientTriggerGroup);
                }
            }
        }

        /// <summary>
        /// The release infos of all trigger groups.
        /// </summary>
        public IEnumerable<TriggerReleaseInfo> GetTriggerReleaseInfos()
        {
            return SubMember.OfType<TriggerGroup>().SelectMany(x => x.GetTriggerReleaseInfos());
        }

        /// <summary>
        /// Copies the release infos of the groups of another module into the groups with the same
        /// Guid.
        /// </summary>
        internal void CopyTriggerReleaseInfos(TriggerModule source)
        {
            if (source == null)
            {
                return;
            }
            foreach (TriggerGroup group in SubMember.OfType<TriggerGroup>())
            {
                TriggerGroup sourceGroup = source.SubMember.OfType<TriggerGroup>().FirstOrDefault(x => x.Guid == group.Guid);
                if (sourceGroup != null)
                {
                    group.AddMemberRange(sourceGroup.GetTriggerReleaseInfos().Select(x => (MeasurementMemberBase)x.Clone()).ToArray());
                }
            }
        }

        /// <summary>
        /// Notes an image dropped at a time of the record as a release of the group of dropped
        /// images, which is created on the first one.
        /// </summary>
        internal void AddDroppedImageTrigger(long timestamp, string picPath)
        {
            DroppedTriggerGroup group = SubMember.OfType<DroppedTriggerGroup>().FirstOrDefault();
            if (group == null)
            {
                group = new DroppedTriggerGroup();
                AddMember(group);
            }
            group.AddMember(new TriggerReleaseInfo() { ReleaseTime = timestamp, ContentValue = picPath });
        }

        /// <summary>
        /// Adds a trigger group for an event of the event logger that came in during the record:
        /// named after the event, released at its time.
        /// </summary>
        internal TriggerGroup AddEventInfoTriggers(MeasurementEventInfo info)
        {
            var group = new TriggerGroup() { Title = info.EventName };
            AddMember(group);
            group.AddMember(new TriggerReleaseInfo() { ReleaseTime = info.TimeStamp, ContentValue = info.EventName });
            return group;
        }

        IEnumerator<TriggerGroup> IEnumerable<TriggerGroup>.GetEnumerator()
        {
            return SubMember.OfType<TriggerGroup>().GetEnumerator();
        }
    }
}
