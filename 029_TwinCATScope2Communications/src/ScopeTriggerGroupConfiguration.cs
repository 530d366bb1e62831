/*
 * Holds a trigger group and its release history in serializable form.
 * ScopeTriggerGroupSerializable carries the group's timing, action, save, report and display
 * settings. It also has two lists, trigger sets and release infos, each exposed as a concrete list
 * for serialization and as an XmlIgnore interface view that copies incoming items into new
 * serializable objects. The color is persisted as the ARGB integer ColorValue, since the Color
 * property itself is XmlIgnore. TriggerGroupReleaseInfoSerializable records the comment, release
 * count and release time of one history entry.
 */
namespace TwinCAT.Scope2.Communications
{
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Xml.Serialization;
    
[Serializable]
    public class ScopeTriggerGroupSerializable : ScopeSerializableBase, ITriggerGroup
    {    
        /// <summary>
        /// Starts with empty trigger set and release info lists, which the interface setters rely
        /// on. The other defaults are a sort priority of -1, a new AutoDelete, an opaque gray color
        /// (100,100,100), no category, image size 16 and an empty category content value.
        /// </summary>
        public ScopeTriggerGroupSerializable()
        {
            this.triggerSets = new List<ScopeTriggerSingleSetSerializable>();
            this.releaseInfos = new List<TriggerGroupReleaseInfoSerializable>();
            this.sortPriority = -1;
            this.autoDelete = new AutoDelete();
            this.color = Color.FromArgb(100, 100, 100);
            this.category = TriggerCategory.None;
            this.ImageSize = 16;
            this.categoryContentValue = string.Empty;
        }

        /// <summary>
        /// Chains to this() so both lists exist and are empty before the interface setters fill
        /// them. AutoDelete and ReportSettings are assigned as iTGroup returns them, not rebuilt
        /// like the lists. iTGroup, its TriggerSets and its ReleaseInfos must be non-null.
        /// </summary>
        public ScopeTriggerGroupSerializable(ITriggerGroup iTGroup)
            : this()
        {
            this.title = iTGroup.Title;
            this.triggerAction = iTGroup.TriggerAction;
            this.triggerPrePercent = iTGroup.TriggerPrePercent;
            this.clearChartWithTrigger = iTGroup.ClearChartWithTrigger;
            this.pretriggerTime = iTGroup.PretriggerTime;
            this.posttriggerTime = iTGroup.PosttriggerTime;
            ((ITriggerGroup)this).TriggerSets = iTGroup.TriggerSets;
            this.comment = iTGroup.Comment;
            this.chopPostTrigger = iTGroup.ChopPostTrigger;
            this.chopPreTrigger = iTGroup.ChopPreTrigger;
            this.subSavePath = iTGroup.SubSavePath;
            this.subSaveLength = iTGroup.SubSaveLength;
            this.autoDelete = iTGroup.AutoDelete;
            this.enabled = iTGroup.Enabled;
            this.sortPriority = iTGroup.SortPriority;
            this.reportSettings = iTGroup.ReportSettings;
            ((ITriggerGroup)this).ReleaseInfos = iTGroup.ReleaseInfos;
            this.releaseInfoCapacity = iTGroup.ReleaseInfoCapacity;
            this.ColorValue = iTGroup.ColorValue;
            this.Category = iTGroup.Category;
            this.CategoryContentValue = iTGroup.CategoryContentValue;
            this.ImageSize = iTGroup.ImageSize;
        }

        private List<ScopeTriggerSingleSetSerializable> triggerSets;
        public List<ScopeTriggerSingleSetSerializable> TriggerSets
        {
            get { return this.triggerSets; }
            set { this.triggerSets = value; }
        }
        [XmlIgnore]
        List<ITriggerSet> ITriggerGroup.TriggerSets
        {
            get
            {
                // Builds a new list of the same trigger set objects, so changes to that list's
                // membership do not reach this group.
                System.Collections.Generic.List<ITriggerSet> retValue = new System.Collections.Generic.List<ITriggerSet>();
                foreach (ITriggerSet i in this.triggerSets)
                {
                    retValue.Add(i);
                }
                return retValue;
            }
            set
            {
                // Appends a new ScopeTriggerSingleSetSerializable for each given set without
                // clearing first, so repeated assignments accumulate. For example, assigning two
                // sets to a group that already holds three leaves five.
                foreach (ITriggerSet i in value)
                {
                    this.triggerSets.Add(new ScopeTriggerSingleSetSerializable(i));
                }
            }
        }

        private TriggerEventAction triggerAction;
        public TriggerEventAction TriggerAction
        {
            get { return this.triggerAction; }
            set { this.triggerAction = value; }
        }

        private string title;
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        private int triggerPrePercent;
        public int TriggerPrePercent
        {
            get { return this.triggerPrePercent; }
            set { this.triggerPrePercent = value; }
        }

        private bool clearChartWithTrigger;
        public bool ClearChartWithTrigger
        {
            get { return this.clearChartWithTrigger; }
            set { this.clearChartWithTrigger = value; }
        }

        private long pretriggerTime;
        public long PretriggerTime
        {
            get { return this.pretriggerTime; }
            set { this.pretriggerTime = value; }
        }

        private long posttriggerTime;
        public long PosttriggerTime
        {
            get { return this.posttriggerTime; }
            set { this.posttriggerTime = value; }
        }

        private string comment;
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        private bool chopPostTrigger;
        public bool ChopPostTrigger
        {
            get { return chopPostTrigger; }
            set { chopPostTrigger = value; }
        }

        private bool chopPreTrigger;
        public bool ChopPreTrigger
        {
            get { return chopPreTrigger; }
            set { chopPreTrigger = value; }
        }

        private string subSavePath;
        public string SubSavePath
        {
            get { return subSavePath; }
            set { subSavePath = value; }
        }

        private long subSaveLength;
        public long SubSaveLength
        {
            get { return subSaveLength; }
            set { subSaveLength = value; }
        }

        private bool enableDeletion;
        public bool EnableDeletion
        {
            get { return enableDeletion; }
            set { enableDeletion = value; }
        }

        private int subSaveDeleteAmount;
        public int SubSaveDeleteAmount
        {
            get { return subSaveDeleteAmount; }
            set { subSaveDeleteAmount = value; }
        }

        private long subSaveDeleteTime;
        public long SubSaveDeleteTime
        {
            get { return subSaveDeleteTime; }
            set { subSaveDeleteTime = value; }
        }

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        private int sortPriority;
        public int SortPriority
        {
            get { return sortPriority; }
            set { sortPriority = value; }
        }

        private ExecuteReportSettings reportSettings;
        public ExecuteReportSettings ReportSettings
        {
            get { return this.reportSettings; }
            set { this.reportSettings = value; }
        }

        private bool restartRecord;
        public bool RestartRecord
        {
            get { return restartRecord; }
            set { restartRecord = value; }
        }

        private List<TriggerGroupReleaseInfoSerializable> releaseInfos;
        public List<TriggerGroupReleaseInfoSerializable> ReleaseInfos
        {
            get { return this.releaseInfos; }
            // The public setter copies the given items into a fresh list, so the caller's list and
            // this group's list are separate objects. A null value throws ArgumentNullException
            // from the List constructor.
            set { this.releaseInfos = new List<TriggerGroupReleaseInfoSerializable>(value); }
        }

        [XmlIgnore]
        List<ITriggerGroupReleaseInfo> ITriggerGroup.ReleaseInfos
        {
            get 
            {
                List<ITriggerGroupReleaseInfo> retValue = new List<ITriggerGroupReleaseInfo>();
                // Returns a new list of the same release info objects, so adding to it does not
                // extend the stored history.
                foreach (ITriggerGroupReleaseInfo ri in this.releaseInfos)
                {
                    retValue.Add(ri);
                }
                return retValue;
            }
            set 
            {
                // Unlike the TriggerSets view, this setter clears the stored list first and so
                // replaces the release history. Each entry is copied into a new
                // TriggerGroupReleaseInfoSerializable.
                this.releaseInfos.Clear();
                foreach (ITriggerGroupReleaseInfo ri in value)
                {
                    this.releaseInfos.Add(new TriggerGroupReleaseInfoSerializable(ri));
                }
            }
        }


        private int releaseInfoCapacity;
        public int ReleaseInfoCapacity
        {
            get {return this.releaseInfoCapacity;}
            set {this.releaseInfoCapacity = value;}
        }

        private AutoDelete autoDelete;
        public AutoDelete AutoDelete
        {
            get { return this.autoDelete; }
            set { this.autoDelete = value; }
        }

        private Color color;
        /// <summary>
        /// Color is XmlIgnore; ColorValue below is its persisted form.
        /// </summary>
        [XmlIgnore]
        public Color Color 
        {
          get { return this.color; } 
          set { this.color = value; } 
        }

        public int ColorValue
        {
            // Both properties share one backing field, so they always agree. Reading ColorValue
            // gives the 32-bit ARGB value, where the default gray (100,100,100) carries alpha 255
            // in the top byte. Writing an integer rebuilds the Color from it.
            get { return this.color.ToArgb();}
            set { this.color = Color.FromArgb(value); }
        }

        private TriggerCategory category;
        public TriggerCategory Category
        {
            get { return this.category; }
            // Category, CategoryContentValue and ImageSize write only when the new value differs,
            // which leaves the same stored value a plain assignment would.
            set { if (this.category != value) { this.category = value; } }
        }

        private string categoryContentValue;
        public string CategoryContentValue
        {
            get { return this.categoryContentValue; }
            set { if (this.categoryContentValue != value) { this.categoryContentValue = value; } }
        }

        private int imageSize;
        public int ImageSize
        {
            get { return this.imageSize; }
            set { if (this.imageSize != value) {this.imageSize = value;} }
        }
    }

    [Serializable]
    public class TriggerGroupReleaseInfoSerializable : ScopeSerializableBase, ITriggerGroupReleaseInfo
    {
        /// <summary>
        /// Leaves the comment null and the count and time at zero. The interface constructor copies
        /// all three from info.
        /// </summary>
        public TriggerGroupReleaseInfoSerializable()
        {
        }

        public TriggerGroupReleaseInfoSerializable(ITriggerGroupReleaseInfo info)
        {
            this.comment = info.Comment;
            this.releaseTime = info.ReleaseTime;
            this.releaseCount = info.ReleaseCount;
        }

        private string comment;

        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        private int releaseCount;
        public int ReleaseCount
        {
            get { return this.releaseCount; }
            set { this.releaseCount = value; }
        }

        private long releaseTime;
        public long ReleaseTime
        {
            get { return this.releaseTime; }
            set { this.releaseTime = value; }
        }
    }
}
