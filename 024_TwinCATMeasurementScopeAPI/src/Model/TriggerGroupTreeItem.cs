/*
 * Tree node for a trigger group, listing one ReleaseInfoTreeItem per TriggerReleaseInfo. When a
 * group becomes the referenced member, its existing release infos are inserted and the node
 * subscribes to the group's release and content events. Before the reference changes, the node
 * unsubscribes and clears all children, so events from a previous group never reach the new list.
 * New releases are appended as they fire, and removed release infos drop their matching child.
 */
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public class TriggerGroupTreeItem : MemberTreeElementItem
    {
        /// <summary>
        /// The icon is fixed, and selectability is left to the caller.
        /// </summary>
        public TriggerGroupTreeItem(TriggerGroup triggerGroup, bool isSelectable) : base(triggerGroup)
        {
            Bmp = "LC_TriggerGroup";
            IsSelectable = isSelectable;
        }

        protected override void OnReferencedMemberChanged()
        {
            base.OnReferencedMemberChanged();
            TriggerGroup triggerGroup = ReferencedMember as TriggerGroup;
            if (null != triggerGroup)
            {
                foreach (TriggerReleaseInfo triggerReleaseInfo in triggerGroup.GetTriggerReleaseInfos())
                {
                    InsertMember(new ReleaseInfoTreeItem(triggerReleaseInfo));
                }
                // Subscriptions here are paired with the removals in
                // OnBeforeReferencedMemberChanged; the two must stay balanced, or handlers would
                // fire twice after re-referencing.
                triggerGroup.TriggerReleasedEvent += triggerGroup_TriggerReleasedEvent;
                triggerGroup.MemberContentChanged += triggerGroup_MemberContentChanged;
            }
        }

        protected override void OnBeforeReferencedMemberChanged()
        {
            base.OnBeforeReferencedMemberChanged();
            TriggerGroup triggerGroup = ReferencedMember as TriggerGroup;
            if (null != triggerGroup)
            {
                triggerGroup.TriggerReleasedEvent -= triggerGroup_TriggerReleasedEvent;
                triggerGroup.MemberContentChanged -= triggerGroup_MemberContentChanged;
                // All children are cleared, not only release items, so the list is rebuilt from
                // scratch for the next group.
                Children.Clear();
            }
        }

        /// <summary>
        /// Only removals are handled; additions arrive through TriggerReleasedEvent instead.
        /// FirstOrDefault removes at most one child per removed release info.
        /// </summary>
        private void triggerGroup_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (null != e.Removed)
            {
                foreach (TriggerReleaseInfo releaseInfo in e.Removed.OfType<TriggerReleaseInfo>())
                {
                    ReleaseInfoTreeItem removeItem = (from x in Children.OfType<ReleaseInfoTreeItem>() where x.ReferencedMember == releaseInfo select x).FirstOrDefault();
                    if (null != removeItem)
                    {
                        Children.Remove(removeItem);
                        removeItem.ReferencedMember = null;
                    }
                }
            }
        }

        private void triggerGroup_TriggerReleasedEvent(object sender, TriggerReleaseInfo e)
        {
            // Each release fires once and appends one child, so releasing the same info twice
            // would produce two items.
            InsertMember(new ReleaseInfoTreeItem(e));
        }
    }
}
