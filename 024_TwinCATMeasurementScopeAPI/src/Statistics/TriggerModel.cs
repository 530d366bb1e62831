/*
 * Flattens the project's trigger configuration into a list of ITriggerInfos by walking each
 * trigger group under the trigger module and each trigger set inside it. Each set is tested in
 * turn as a directory, channel or time trigger and wrapped in the matching private class; sets of
 * any other kind are left out. BaseTriggerInfo takes the group name and action from the group.
 * Each subclass fills the combine option, release edge, channel and threshold from its set, using
 * fixed values where that set kind has no such setting.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.ScopeStatistics;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Statistics
{
    class TriggerModel : IScopeStatisticsTrigger
    {
        #region Constructors (1) 

        public TriggerModel(ScopeProjectBase Project)
        {
            TriggerInformation = new List<ITriggerInfos>();
            foreach (TriggerGroup item in Project.GetSubMember<TriggerModule, TriggerGroup>())
            {
                foreach (var triggerItem in item.GetSubMember<TriggerSet>())
                {
                    // The continue statements stop a set that matched one kind from being tested
                    // against the next kind.
                    DirectoryTriggerSet dirSet = triggerItem as DirectoryTriggerSet;
                    if (dirSet != null)
                    {
                        TriggerInformation.Add(new DirectoryTriggerInfo(dirSet, item));
                        continue;
                    }
                    ChannelTriggerSet chSet = triggerItem as ChannelTriggerSet;
                    if (chSet != null)
                    {
                        // Channel triggers also receive the project, which they need to resolve
                        // their channel name.
                        TriggerInformation.Add(new ChannelTriggerInfo(Project, chSet, item));
                        continue;
                    }
                    TimeTriggerSet timeSet = triggerItem as TimeTriggerSet;
                    if (timeSet != null)
                    {
                        TriggerInformation.Add(new TimeTriggerInfo(timeSet, item));
                    }
                }
            }
        }

        #endregion Constructors 

        #region Properties (1) 

        public List<ITriggerInfos> TriggerInformation { get; private set; }

        #endregion Properties 

        private class BaseTriggerInfo : ITriggerInfos
        {
            #region Constructors (1) 

            public BaseTriggerInfo(TriggerGroup TriggerGroup)
            {
                this.TriggerGroup = TriggerGroup.Name;
                // The CreateMark action is reported as "SET_MARK"; every other action uses its
                // enum name.
                if (TriggerGroup.TriggerAction == TriggerEventAction.CreateMark)
                    TriggerAction = "SET_MARK";
                else
                    TriggerAction = TriggerGroup.TriggerAction.ToString();
            }

            #endregion Constructors 

            #region Properties (6) 

            public string CombineOption { get; protected set; }

            public string ReleaseEdge { get; protected set; }

            public double Threshold { get; protected set;}

            public string TriggerAction { get; protected set; }

            public string TriggerChannel { get; protected set; }

            public string TriggerGroup { get; protected set; }

            #endregion Properties
        }

        private class ChannelTriggerInfo : BaseTriggerInfo
        {
            #region Constructors (1) 

            public ChannelTriggerInfo(ScopeProjectBase Project, ChannelTriggerSet TriggerSet, TriggerGroup TriggerGroup)
                : base(TriggerGroup)
            {
                CombineOption = TriggerSet.CombineOption.ToString();
                ReleaseEdge = TriggerSet.ReleaseOption.ToString();
                // Looks up the channel by the set's interpreter GUID. When no interpreter is
                // found, the channel name is empty.
                AcquisitionInterpreter inter = Project.FindInterpreter(TriggerSet.AcquisitionInterpreterGuid);
                TriggerChannel = (inter != null ? inter.Name : String.Empty);
                Threshold = TriggerSet.Threshold;
            }

            #endregion Constructors 


        }

        private class TimeTriggerInfo : BaseTriggerInfo
        {
            #region Constructors (1) 

            public TimeTriggerInfo(TimeTriggerSet TriggerSet, TriggerGroup TriggerGroup)
                : base(TriggerGroup)
            {
                CombineOption = TriggerSet.CombineOption.ToString();
                ReleaseEdge = "Time";
                TriggerChannel = String.Empty;
                // Interval is read as ticks and reported in seconds, so 10,000,000 ticks give a
                // threshold of 1.0.
                Threshold = new TimeSpan(TriggerSet.Interval).TotalSeconds;
            }

            #endregion Constructors 

        }

        private class DirectoryTriggerInfo : BaseTriggerInfo
        {
            #region Constructors (1) 

            public DirectoryTriggerInfo(DirectoryTriggerSet TriggerSet, TriggerGroup TriggerGroup)
                : base(TriggerGroup)
            {
                // Directory triggers have no combine option, edge or threshold, so these get fixed
                // text and zero. The channel column carries the observed path, or "Empty" when the
                // path is null.
                CombineOption = "None";
                ReleaseEdge = "Directoy";
                TriggerChannel = TriggerSet.ObservedPath ?? "Empty";
                Threshold = 0;
            }

            #endregion Constructors 
        }
    }
}
