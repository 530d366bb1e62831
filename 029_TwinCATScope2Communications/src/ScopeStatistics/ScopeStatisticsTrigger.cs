/*
 * Builds one summary for each trigger set of a serialized scope view, taking the sets from all
 * trigger groups of the trigger module in group order. For each set the constructor looks up the
 * name of the connected channel by handle and the title and action of the group that holds the
 * set. It copies the edge, threshold and combine option as text or as a number. The list is built
 * once and exposed through TriggerInformation.
 */
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public class ScopeStatisticsTrigger : IScopeStatisticsTrigger
    {
        private List<ITriggerInfos> triggerInformation;

        public ScopeStatisticsTrigger(ScopeViewSerializable scope)
        {
            triggerInformation = GetTriggerInformation(scope);
        }

        /// <summary>
        /// Value type for one trigger set's summary. It is copied when stored as ITriggerInfos, so
        /// all properties are set before it is added.
        /// </summary>
        public struct TriggerInfos : ITriggerInfos
        {
            private int total;
            private string triggerChannel;
            private string triggerGroup;
            private string releaseEdge;
            private double threshold;
            private string triggerAction;
            private string combineOption;

            public int Total
            {
                get
                {
                    return total;
                }
                set
                {
                    total = value;
                }
            }
            public string TriggerChannel
            {
                get
                {
                    return triggerChannel;
                }
                set
                {
                    triggerChannel = value;
                }
            }
            public string TriggerGroup
            {
                get
                {
                    return triggerGroup;
                }
                set
                {
                    triggerGroup = value;
                }
            }
            public string ReleaseEdge
            {
                get
                {
                    return releaseEdge;
                }
                set
                {
                    releaseEdge = value;
                }
            }
            public double Threshold
            {
                get
                {
                    return threshold;
                }
                set
                {
                    threshold = value;
                }
            }
            public string TriggerAction
            {
                get
                {
                    return triggerAction;
                }
                set
                {
                    triggerAction = value;
                }
            }
            public string CombineOption
            {
                get
                {
                    return combineOption;
                }
                set
                {
                    combineOption = value;
                }
            }

        }


        /// <summary>
        /// A set listed in several groups appears once per listing here, because GetTriggerSets
        /// keeps duplicates.
        /// </summary>
        private List<ITriggerInfos> GetTriggerInformation(ScopeViewSerializable scope)
        {
            List<ITriggerInfos> list = new List<ITriggerInfos>();
            List<ScopeTriggerSingleSetSerializable> triggerSets = GetTriggerSets(scope);
            foreach (ScopeTriggerSingleSetSerializable trig in triggerSets)
            {
                TriggerInfos triggerInfos = new TriggerInfos();
                triggerInfos.TriggerChannel = GetTriggerChannel(scope, trig);
                triggerInfos.TriggerGroup = GetTriggerGroup(scope, trig);
                // The edge and the combine option are stored as their enum names.
                triggerInfos.ReleaseEdge = trig.ReleaseOption.ToString();
                triggerInfos.Threshold = trig.Threshold;
                triggerInfos.TriggerAction = GetTriggerAction(scope, trig);
                triggerInfos.CombineOption = trig.CombineOption.ToString();
                list.Add(triggerInfos);
            }
            return list;
        }

        public List<ITriggerInfos> TriggerInformation { get { return triggerInformation; } }

        /// <summary>
        /// Returns the first channel with the given IdentHandle. Charts are searched in order, and
        /// within each chart the Y-axis channels come before the XY channels. Returns null when
        /// nothing matches; plain channels on XY axes are not searched.
        /// </summary>
        private ScopeChannelSerializable FindChannelHandle(ScopeViewSerializable scope, int handle)
        {
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    ScopeChannelSerializable channel = yAxis.Channels.FirstOrDefault<ScopeChannelSerializable>(c => c.IdentHandle == handle);
                    if (channel != null)
                    {
                        return channel;
                    }
                }
                foreach (ScopeXYAxisSerializable xYAxis in chart.XYAxes)
                {
                    // An XY channel is assignable to ScopeChannelSerializable, so the caller reads
                    // the same Name property in either case.
                    ScopeChannelSerializable channel = xYAxis.XYChannels.FirstOrDefault<ScopeXYChannelSerializable>(c => c.IdentHandle == handle);
                    if (channel != null)
                    {
                        return channel;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the title of the group that contains the set, compared with ==. The loop does
        /// not stop at a match, so the last containing group wins. An empty string means no group
        /// holds the set.
        /// </summary>
        private string GetTriggerGroup(ScopeViewSerializable scope, ScopeTriggerSingleSetSerializable triggerSet)
        {
            string triggerGrouptmp = "";
            foreach (ScopeTriggerGroupSerializable triggerGroup in scope.TriggerModule.TriggerGroups)
            {
                foreach (ScopeTriggerSingleSetSerializable triggerGroupSet in triggerGroup.TriggerSets)
                {
                    if (triggerGroupSet == triggerSet)
                    {
                        triggerGrouptmp = triggerGroup.Title;
                    }
                }
            }
            return triggerGrouptmp;
        }

        /// <summary>
        /// Uses the same group lookup as GetTriggerGroup. A group action of NONE is reported as
        /// "SET_MARK" and any other action as its enum name; an empty string results when no group
        /// holds the set.
        /// </summary>
        private string GetTriggerAction(ScopeViewSerializable scope, ScopeTriggerSingleSetSerializable triggerSet)
        {
            string triggerAction = "";
            foreach (ScopeTriggerGroupSerializable triggerGroup in scope.TriggerModule.TriggerGroups)
            {
                foreach (ScopeTriggerSingleSetSerializable triggerGroupSet in triggerGroup.TriggerSets)
                {
                    if (triggerGroupSet == triggerSet)
                    {
                        if (triggerGroup.TriggerAction.Equals(TriggerEventAction.NONE))
                        {
                            triggerAction = "SET_MARK";
                        }
                        else
                        {
                            triggerAction = triggerGroup.TriggerAction.ToString();
                        }

                    }
                }
            }
            return triggerAction;
        }

        /// <summary>
        /// Resolves the channel the set is connected to; a handle with no matching channel yields
        /// an empty name.
        /// </summary>
        private string GetTriggerChannel(ScopeViewSerializable scope, ScopeTriggerSingleSetSerializable triggerSet)
        {
            ScopeChannelSerializable tmpChannel = FindChannelHandle(scope, triggerSet.ConnectedChannelHandle);
            if (tmpChannel != null)
            {
                return tmpChannel.Name;
            }
            return "";
        }

        /// <summary>
        /// Flattens the trigger sets of all groups in group order, keeping duplicates.
        /// </summary>
        private List<ScopeTriggerSingleSetSerializable> GetTriggerSets(ScopeViewSerializable scope)
        {
            List<ScopeTriggerSingleSetSerializable> list = new List<ScopeTriggerSingleSetSerializable>();
            foreach (ScopeTriggerGroupSerializable triggerGroup in scope.TriggerModule.TriggerGroups)
            {
                foreach (ScopeTriggerSingleSetSerializable triggerSet in triggerGroup.TriggerSets)
                {
                    list.Add(triggerSet);
                }
            }
            return list;
        }

    }

}
