/*
 * Describes a trigger group: its list of trigger sets, the TriggerEventAction run on release, pre-
 * and post-trigger times with a pre-trigger percentage, chop switches, sub-save path and length,
 * report settings, release infos with a capacity value beside them, auto-delete, and display
 * colour, category and image size.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface ITriggerGroup
    {
        List<ITriggerSet> TriggerSets { get; set; }
        TriggerEventAction TriggerAction { get; set; }
        string Title { get; set; }
        int TriggerPrePercent { get; set; }
        bool ClearChartWithTrigger { get; set; }
        string Comment { get; set; }
        bool ChopPostTrigger { get; set; }
        bool ChopPreTrigger { get; set; }
        long PretriggerTime { get; set; }
        long PosttriggerTime { get; set; }
        string SubSavePath { get; set; }
        long SubSaveLength { get; set; }
        bool Enabled { get; set; }
        int SortPriority { get; set; }
        ExecuteReportSettings ReportSettings { get; set; }
        bool RestartRecord { get; set; }
        int ReleaseInfoCapacity { get; set; }
        List<ITriggerGroupReleaseInfo> ReleaseInfos { get; set; }
        AutoDelete AutoDelete { get; set; }
        int ColorValue { get; set; }
        /// <summary>
        /// Category holds a TriggerCategory, while CategoryContentValue is a free string kept next
        /// to it.
        /// </summary>
        TriggerCategory Category { get; set; }
        string CategoryContentValue { get; set; }
        int ImageSize { get; set; }
    }
}
