namespace TwinCAT.Measurement.Scope.API.Helper.Linq
{
    using ProjectBase;
    using Model;
    using System.Linq;

    /// <summary>
    /// provides extension Methods for members of the scope project
    /// </summary>
    public static class ScopeContainerExtension
    {
        /// <summary>
        /// Gets the SubElemt at a given index or 0 if none was given
        /// </summary>
        /// <typeparam name="T">the type of the sub member</typeparam>
        /// <param name="index">the index of the elment in the container</param>
        /// <param name="Parent">the container element</param>
        /// <returns>the sub element of the given type at the index</returns>
        public static T GetElementAT<T>(this MeasurementMemberContainerBase Parent, int index = 0)
            where T : MeasurementMemberBase
        {
            // Counts only sub members of type T, so index 1 means the second T, whatever else lies
            // between; an index past the end throws ArgumentOutOfRangeException.
            return Parent.SubMember.OfType<T>().ElementAt(index);
        }

        /// <summary>
        /// searches for a condition
        /// </summary>
        /// <param name="channel">the channel element</param>
        /// <param name="DynamicStyleIndex">the index of the dynamic style</param>
        /// <param name="ConditionIndex">the index of the condition</param>
        /// <returns>the condition object or an argumentoutofrangeexception if the given index was wrong</returns>
        public static Model.Condition GetCondition(this Channel channel, int DynamicStyleIndex = 0, int ConditionIndex = 0)
        {
            // Always uses the first DynamicStyleContainer; only the style and condition indices
            // can be chosen.
            return channel
                .GetElementAT<DynamicStyleContainer>()
                .GetElementAT<Model.DynamicStyle>(DynamicStyleIndex)
                .GetElementAT<Model.Condition>(ConditionIndex);
        }

        /// <summary>
        /// gets the trigger set in a scope project
        /// </summary>
        /// <param name="Project">the scope project</param>
        /// <param name="TriggerGroupIndex">the index of the trigger group</param>
        /// <param name="TriggerSetIndex">teh index of the trigger set</param>
        /// <returns>the given trigger set</returns>
        public static Model.TriggerSet GetTriggerSet(this ScopeProject Project, int TriggerGroupIndex = 0, int TriggerSetIndex = 0)
        {
            // Always uses the first TriggerModule; each step throws if its element is missing.
            return Project.GetElementAT<Model.TriggerModule>()
                .GetElementAT<Model.TriggerGroup>(TriggerGroupIndex)
                .GetElementAT<Model.TriggerSet>(TriggerSetIndex);
        }
        /// <summary>
        /// Adds a DynamicStyle With a ThresholdCondition
        /// </summary>
        /// <param name="channel">the channel element</param>
        public static void AddDynamicStyleWithThresholdCondition(this Channel channel)
        {
            if (channel.DynamicStyles == null)
            {
                // Assumes DynamicStyles finds the container once it has been added, since the next
                // lines use it without a check.
                channel.AddMember(new DynamicStyleContainer());
            }
            DynamicStyle style = new DynamicStyle();
            style.AddMember(new ThresholdCondition());
            channel.DynamicStyles.AddMember(style);
        }

        /// <summary>
        /// gets a acquisition at a given index
        /// </summary>
        /// <param name="Project">the scope project</param>
        /// <param name="index">the index</param>
        /// <returns>the acquisition object if found else an argumentoutofrangeexception</returns>
        public static Acquisition GetAcquisitionAT(this ScopeProject Project, int index = 0)
        {
            // Always searches in the first DataPool.
            return Project.GetElementAT<Model.DataPool>().GetElementAT<TwinCAT.Measurement.Scope.API.Model.Acquisition>(index);
        }

        /// <summary>
        /// Does nothing, and asks nothing, when the container has no linked comments.
        /// </summary>
        internal static void DeleteOrUnlinkComments(this ScopeMemberContainerBase container, ref DeleteOrUnlink deleteOrUnlink)
        {
            var comments = container.GetSubMember<Comment>(x => x.IsLinked).ToList();
            if (comments.Count > 0)
            {
                // The answer may already be set from an earlier call, which is why it is passed by
                // ref and can carry over across containers.
                QuestionHelper.AskDeleteCommentsQuestion(ref deleteOrUnlink);
                switch (deleteOrUnlink)
                {
                    case DeleteOrUnlink.Delete:
                        // Delete removes all linked comments at once; Unlink and any other answer
                        // keep them and clear only IsLinked.
                        container.RemoveMemberRange(comments.ToArray());
                        break;
                    case DeleteOrUnlink.Unlink:
                    default:
                        foreach (var comment in comments)
                        {
                            comment.IsLinked = false;
                        }
                        break;
                }
            }
        }
    }
}
