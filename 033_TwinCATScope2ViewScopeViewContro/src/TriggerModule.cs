using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    public class TriggerGroupReleaseInfoComparer : Comparer<TriggerGroupReleaseInfo>
    {
        #region Implementation of IComparer<TriggerGroupReleaseInfo>

        public override int Compare(TriggerGroupReleaseInfo x, TriggerGroupReleaseInfo y)
        {
            // Handling null is important, since this can cause unmanaged exceptions.
            if (x == null)
            {
                // Null sorts before any instance. The magnitudes -2, 2, -3 and 3 carry no meaning
                // beyond their sign, since callers of Compare may only rely on the sign.
                return -2;
            }

            if (y == null)
            {
                return 2;
            }

            // Compare the time.
            if (x.ReleaseTime > y.ReleaseTime)
            {
                return 1;
            }

            if (x.ReleaseTime < y.ReleaseTime)
            {
                return -1;
            }

            /* 
             * If the times are equal, compare the release count.
             * Note: This only limits the accuracy to about 10ns.
             * It is practically not possible to have a trigger and a random trigger released both at the same moment.
            */
            if (x.ReleaseCount > y.ReleaseCount)
            {
                return 1;
            }

            if (x.ReleaseCount < y.ReleaseCount)
            {
                return -1;
            }
            
            /* 
             * Finally, compare the sort prority of the trigger group.
             * This ensures that the random trigger (prio = 15) will always be sorted at the end, 
             * above any cyclic/realtime trigger.
            */
            if (x.Parent == null)
            {
                // An entry without a parent sorts before an entry with a parent when time and
                // count are equal. The probe objects in GetViewBetween depend on this ordering.
                return -3;
            }

            if (y.Parent == null)
            {
                return 3;
            }

            // A lower SortPriority sorts first, so a higher priority lands later among entries
            // that tie on time and count.
            if (x.Parent.SortPriority < y.Parent.SortPriority)
            {
                return -1;
            }

            if (x.Parent.SortPriority > y.Parent.SortPriority)
            {
                return 1;
            }

            // A result of 0 means a SortedSet keeps only one of the two entries. Entries that
            // match in time, count and group priority therefore collapse into one.
            return 0;
        }

        #endregion
    }

    /// <summary>
    /// This class provides information about trigger release.
    /// </summary>
    public class TriggerGroupReleaseInfo : ITriggerGroupReleaseInfo
    {
        private int releaseCount;
        private string comment;
        private ITriggerGroup parent;
        private long releaseTime;

        /// <summary>
        /// The parent comes from the caller, not from info, so copying an entry can re-home it
        /// under a different group.
        /// </summary>
        public TriggerGroupReleaseInfo(ITriggerGroupReleaseInfo info, ITriggerGroup parent)
        {
            this.comment = info.Comment;
            this.releaseCount = info.ReleaseCount;
            this.releaseTime = info.ReleaseTime;
            this.parent = parent;
        }

        public TriggerGroupReleaseInfo(int releaseCount, long releaseTime, string comment, ITriggerGroup parent)
        {
            this.comment = comment;
            this.releaseCount = releaseCount;
            this.releaseTime = releaseTime;
            this.parent = parent;
        }

        #region ReleaseCount

        /// <summary>
        /// Represents the count of how often the trigger was released by it release.
        /// </summary>
        public int ReleaseCount
        {
            get
            {
                return releaseCount;
            }
            internal set
            {
                if (releaseCount != value)
                {
                    releaseCount = value;
                    OnReleaseCountChanged();
                }
            }
        }

        /// <summary>
        /// Is fired whenever the ReleaseCount property has changed.
        /// </summary>
        public event EventHandler ReleaseCountChanged;

        /// <summary>
        /// Fires the ReleaseCountChanged event.
        /// </summary>
        protected internal virtual void OnReleaseCountChanged()
        {
            if (ReleaseCountChanged != null)
            {
                ReleaseCountChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Comment

        /// <summary>
        /// Represents the comment, automatically saved in a TriggerGroupRelaseInfo during release.
        /// Can contain additional informations like random trigger etc.
        /// </summary>
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                if (comment != value)
                {
                    comment = value;
                    OnCommentChanged();
                }
            }
        }

        /// <summary>
        /// Is fired whenever the Comment property has changed.
        /// </summary>
        public event EventHandler CommentChanged;

        /// <summary>
        /// Fires the CommentChanged event.
        /// </summary>
        protected internal virtual void OnCommentChanged()
        {
            // A comment edit marks only a ScopeViewControlTriggerGroup parent as unsaved. Any
            // other parent type, or a null parent, is left as it is.
            if (parent is ScopeViewControlTriggerGroup)
            {
                ((ScopeViewControlTriggerGroup)parent).UnsavedChanges = true;
            }
            if (CommentChanged != null)
            {
                CommentChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region ReleaseTime

        /// <summary>
        /// Represents the time of trigger release.
        /// </summary>
        public long ReleaseTime
        {
            get
            {
                return releaseTime;
            }
            internal set
            {
                if (releaseTime != value)
                {
                    releaseTime = value;
                    OnReleaseTimeChanged();
                }
            }
        }

        /// <summary>
        /// Convenience property that returns the ReleaseTime formated as a string.
        /// </summary>
        public string ReleaseTimeString
        {
            get
            {
                // ReleaseTime is read as a Windows file time, which counts 100ns ticks since 1601
                // UTC. FromFileTime converts it to local time, and values outside the file-time
                // range throw.
                DateTime dt = DateTime.FromFileTime(releaseTime);
                return TwinCAT.Scope2.Tools.TimeNDateConversions.DateToHMSFmy(dt);
            }
        }

        /// <summary>
        /// Is fired whenever the ReleaseTime property has changed.
        /// </summary>
        public event EventHandler ReleaseTimeChanged;

        /// <summary>
        /// Fires the ReleaseTimeChanged event.
        /// </summary>
        protected internal virtual void OnReleaseTimeChanged()
        {
            if (ReleaseTimeChanged != null)
            {
                ReleaseTimeChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Parent
        
        /// <summary>
        /// Represents the parent trigger group.
        /// </summary>
        [XmlIgnore]
        public ITriggerGroup Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Represents the name of the parent.
        /// </summary>
        public string ParentName
        {
            get
            {
                if (parent == null)
                {
                    // This returns the literal text "Empty" rather than null, for entries that
                    // have no parent group.
                    return "Empty";
                }
                return parent.Title;
            }
        }


        #endregion
    }

    /// <summary>
    /// This class provides information about trigger release.
    /// It's a sorted list to provide easy access to all triggers released between a certain span.
    /// </summary>
    public class TriggerGroupReleaseInfoCollection : System.Collections.Generic.IEnumerable<TriggerGroupReleaseInfo>
    {
        System.Collections.Generic.SortedSet<TriggerGroupReleaseInfo> wrapSet;
        
        internal TriggerGroupReleaseInfoCollection(System.Collections.Generic.SortedSet<TriggerGroupReleaseInfo> set)
        {
            // The set is rebuilt with a fresh comparer, so this collection holds its own ordering.
            // When it is built from a GetViewBetween view, it holds only the entries inside that
            // range.
            wrapSet = new System.Collections.Generic.SortedSet<TriggerGroupReleaseInfo>(set, new TriggerGroupReleaseInfoComparer());
        }

        /// <summary>
        /// Provides quick access to all releaseInfos that lay between the provided evenly bounded interval.
        /// </summary>
        /// <param name="low">Interval start time, alowed start value are "long.MinValue" or "1"</param>
        /// <param name="high">Interval end time, allowed upper bound is "long.MaxValue"</param>
        /// <returns>All information between and including the provided times.</returns>
        public TriggerGroupReleaseInfoCollection GetViewBetween(long low, long high)
        {
            // The bounds are widened by one tick because a probe with a null Parent compares below
            // every real entry that has the same time and count. Widening keeps real entries at
            // exactly low or high inside the view, so both ends are inclusive. At long.MinValue or
            // long.MaxValue no widening is applied, because low - 1 or high + 1 would overflow and
            // wrap around.
            TriggerGroupReleaseInfo infoLow = new TriggerGroupReleaseInfo(0, (low == long.MinValue) ? low : low - 1, "", null);
            // Example: for low = 100 and high = 200 the probes sit at 99 and 201. A real entry
            // released at time 200 sorts below the probe at 201, so it is included in the view.
            TriggerGroupReleaseInfo infoHigh = new TriggerGroupReleaseInfo(0, (high == long.MaxValue) ? high : (high + 1), "", null);
            return new TriggerGroupReleaseInfoCollection(wrapSet.GetViewBetween(infoLow, infoHigh));
        }

        #region Implementation of IEnumerable<TriggerGroupReleaseInfo>

        /// <summary>
        /// See http://msdn.microsoft.com/de-de/library/6sh2ey19.aspx.
        /// </summary>
        /// <returns>An IEnumerable.</returns>
        public System.Collections.Generic.IEnumerator<TriggerGroupReleaseInfo> GetEnumerator()
        {
            return ((System.Collections.Generic.IEnumerable<TriggerGroupReleaseInfo>)wrapSet).GetEnumerator();
        }

        /// <summary>
        /// See http://msdn.microsoft.com/de-de/library/6sh2ey19.aspx.
        /// </summary>
        /// <returns>An IEnumerable.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Represents a TriggerModule in ScopeView.
    /// </summary>
    public class TriggerModule : ITriggerModule
    {
        private ScopeViewControl parentScope;
        private bool unsavedChanges;

        private List<ScopeViewControlTriggerGroup> triggerGroups;

        /// <summary>
        /// Creates a new instance of TriggerModule.
        /// </summary>
        internal TriggerModule()
        {
            triggerGroups = new List<ScopeViewControlTriggerGroup>();
        }

        /// <summary>
        /// Creates a new instance of TriggerModule from a ITriggerModule.
        /// </summary>
        /// <param name="imodule">The TriggerModule that should be copied.</param>
        internal TriggerModule(ITriggerModule imodule)
            : this()
        {
            ((ITriggerModule)this).TriggerGroups = imodule.TriggerGroups;
            // Groups copied from an existing module count as unsaved until they are saved.
            this.UnsavedChanges = true;
        }

        /// <summary>
        /// Initializes a new instance of the TriggerModule class 
        /// </summary>
        /// <param name="parent">The Parent Object</param>
        internal TriggerModule(ScopeViewControl parent)
            : this()
        {
            ParentScope = parent;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the ParentScopeControl object
        /// </summary>
        /// <remarks>
        /// links the ParentScopeControl with the TriggerModule
        /// </remarks>
        [XmlIgnore]
        public ScopeViewControl ParentScope
        {
            get
            {
                return parentScope;
            }
            internal set
            {
                // Handlers are detached from the old scope before the swap, so an old scope no
                // longer drives this module. The new scope is attached in OnParentScopeChanged.
                if (!(parentScope == value))
                {
                    if (parentScope != null)
                    {
                        parentScope.ScopeStateChanged -= parentScope_ScopeStateChanged;
                        parentScope.Operating.StatusTimesChanged -= parentScope_StatusTimesChanged;
                    }
                    parentScope = value;
                    OnParentScopeChanged();
                }
            }
        }
        /// <summary>
        /// Is fired whenever the ParentScope property has changed.
        /// </summary>
        public event EventHandler ParentScopeChanged;

        /// <summary>
        /// Fires the ParentScopeChanged event.
        /// </summary>
        protected internal virtual void OnParentScopeChanged()
        {
            // Event subscription and the re-parenting of groups happen only for a non-null scope.
            // Setting the scope to null just detaches from the old one.
            if (parentScope != null)
            {
                parentScope.ScopeStateChanged += new EventHandler<ScopeViewControlStateChangedEventArgs>(parentScope_ScopeStateChanged);
                parentScope.Operating.StatusTimesChanged += new EventHandler(parentScope_StatusTimesChanged);
                
                foreach (ScopeViewControlTriggerGroup groupItem in (triggerGroups))
                {
                    groupItem.ParentTriggerModule = this;
                }
            }
            if (ParentScopeChanged != null)
            {
                ParentScopeChanged(this, EventArgs.Empty);
            }
            if (ParentScope != null)
            {
                // The marker header space on every Y axis is set to the largest ImageSize among
                // the groups. With no groups it is set to 0.
                int availablePlaceholder = 0;
                foreach (ScopeViewControlTriggerGroup triggerItem in TriggerGroups)
                {
                    if (availablePlaceholder < triggerItem.ImageSize)
                    {
                        availablePlaceholder = triggerItem.ImageSize;
                    }
                }
                foreach (ScopeViewControlYAxis yAxisItem in ParentScope.Axes)
                {
                    yAxisItem.Charting.MarkerXHeaderPlaceholder = availablePlaceholder;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of changes
        /// </summary>
         [XmlIgnore]
        public bool UnsavedChanges
        {
            get
            {
                return unsavedChanges;
            }
            set
            {
                if (unsavedChanges != value)
                {
                    unsavedChanges = value;
                    OnUnsavedChangesChanged();
                }
            }
        }
        /// <summary>
        /// Is fired whenever the UnsavedChanges property has changed.
        /// </summary>
        public event EventHandler UnsavedChangesChanged;

        /// <summary>
        /// Fires the UnsavedChangesChanged event.
        /// </summary>
        protected internal virtual void OnUnsavedChangesChanged()
        {
            // Only the true state is pushed up to the scope, so clearing this flag never clears
            // the scope's flag. Both true and false are pushed down to every group.
            if ((parentScope != null) && unsavedChanges)
            {
                parentScope.UnsafedChanges = true;
            }
            foreach (ScopeViewControlTriggerGroup triggerGroup in triggerGroups)
            {
                triggerGroup.UnsavedChanges = unsavedChanges;
            }
            if (UnsavedChangesChanged != null)
            {
                UnsavedChangesChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region NotifyProperties

        private void parentScope_ScopeStateChanged(object sender, ScopeViewControlStateChangedEventArgs e)
        {
            try
            {
                //reset trigger if scope is idle or running
                if ((int)e.NewState <= (int)ScopeViewControlStates.CONFIG)
                {
                    foreach (ScopeViewControlTriggerGroup group in triggerGroups)
                    {
                        group.ResetTriggerStates();
                        group.ClearTriggerReleaseInfos();
                    }
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        private void parentScope_StatusTimesChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (ScopeViewControlTriggerGroup group in triggerGroups)
                {
                    // Each group receives the current record times every time they change, in list
                    // order.
                    group.OnRecordTimesChanged(parentScope.Operating.StatusTimes);
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }
        #endregion

        #region AccessProperties

        /// <summary>
        /// Gets/sets readonly the collection of all TriggerGroups
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ScopeViewControlTriggerGroup> TriggerGroups
        {
            get
            {
                // This returns a read-only wrapper over the live list, so callers see later
                // additions and removals but cannot change the list.
                return this.triggerGroups.AsReadOnly();
            }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Creates a new TriggerGroup
        /// </summary>
        /// <remarks>
        /// Creates a new TriggerGroup, adds it to the list and returns a reference to it
        /// </remarks>
        public ScopeViewControlTriggerGroup NewTriggerGroup()
        {
            return NewTriggerGroup(false);
        }

        /// <summary>
        /// Creates a new TriggerGroup form an 
        /// </summary>
        /// <param name="iTriggerGroup">The existing TriggerGroup instance</param>
        /// <returns>The newly created TriggerGroup</returns>
        public ScopeViewControlTriggerGroup NewTriggerGroup(ITriggerGroup iTriggerGroup)
        {
            try
            {
                // Groups can be added only in CONFIG state. A null parentScope throws here, and
                // that exception ends up in Errorhandler, which also reads ParentScope.
                if (this.parentScope.State != ScopeViewControlStates.CONFIG)
                {
                    throw new ScopeStateException(this.parentScope.State, ScopeViewControlStates.CONFIG);
                }

                ScopeViewControlTriggerGroup group = new ScopeViewControlTriggerGroup(iTriggerGroup);

                this.triggerGroups.Add(group);
                // UnsavedChanges is set before the parent is linked, so the new group is not
                // reached by the pass that pushes the flag down to the groups.
                this.UnsavedChanges = true;
                group.ParentTriggerModule = this;
                if (this.TriggerGroupAdded != null)
                {
                    this.TriggerGroupAdded(group, EventArgs.Empty);
                }
                return group;
            }
            catch (Exception err)
            {
                // Errors are reported rather than rethrown, so callers get null instead of an
                // exception.
                Errorhandler(err);
            }
            return null;
        }

        internal ScopeViewControlTriggerGroup NewTriggerGroup(bool noDissconnect)
        {
            try
            {
                // With noDissconnect set to true, the CONFIG check is skipped and a group can be
                // added in any state.
                if ((!noDissconnect) && (this.parentScope.State != ScopeViewControlStates.CONFIG))
                {
                    throw new ScopeStateException(this.parentScope.State, ScopeViewControlStates.CONFIG);
                }

                // This constructor receives the module itself, so ParentTriggerModule is not
                // assigned afterwards as it is in the other overload.
                ScopeViewControlTriggerGroup group = new ScopeViewControlTriggerGroup(this);

                this.triggerGroups.Add(group);
                this.UnsavedChanges = true;
                if (this.TriggerGroupAdded != null)
                {
                    this.TriggerGroupAdded(group, EventArgs.Empty);
                }
                return group;
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
            return null;
        }

        /// <summary>
        /// Removes the given TriggerGroup
        /// </summary>
        /// <remarks>
        /// Checks if the given TriggerGroup is available and removes it from the list
        /// </remarks>
        /// <param name="removeGroup">The TriggerGroup to remove</param>
        public void DeleteTriggerGroup(ScopeViewControlTriggerGroup removeGroup)
        {
            // This method throws directly when not in CONFIG, unlike the NewTriggerGroup
            // overloads, which report errors and return null. A group that is not in the list is
            // ignored.
            if (parentScope.State != ScopeViewControlStates.CONFIG)
                throw new ScopeStateException(parentScope.State, ScopeViewControlStates.CONFIG);

            if (this.triggerGroups.Contains(removeGroup))
            {
                // The flag is set while the group is still in the list, so the group being removed
                // also receives the unsaved mark.
                UnsavedChanges = true; 
                triggerGroups.Remove(removeGroup);
                // The group's sub save folder is removed before the group is detached from this
                // module.
                removeGroup.RemoveCreatedSubSaveFolder();
                removeGroup.ParentTriggerModule = null;
                if(TriggerGroupRemoved != null)
                    TriggerGroupRemoved(removeGroup, EventArgs.Empty);
            }
        }
        #endregion

        #region PrivateMethods

        internal void BindTrigger()
        {
            foreach (ScopeViewControlTriggerGroup triggerGroup in triggerGroups)
            {
                triggerGroup.BindToGroup();
            }
        }

        private void Errorhandler(Exception err)
        {
            ScopeControlModule.ScopeControlTrace.TraceError(String.Format("Error in TriggerModule: "), err);
            // This calls into ParentScope with no null check, so an error raised while no scope is
            // set throws again from here.
            ParentScope.Errorhandler(err, ErrorType.Error);
        }
        #endregion

        #region CompatabilityProperties
        
        /// <summary>
        /// Is fired whenever a new TriggerGroup is added.
        /// </summary>
        public event EventHandler TriggerGroupAdded;
        /// <summary>
        /// Is fired whenever a TriggerGroup is removed.
        /// </summary>
        public event EventHandler TriggerGroupRemoved;

        /// <summary>
        /// This property resides for compatibility reasons.
        /// It is used to serialize instances of TriggerModule
        /// </summary>
        List<ITriggerGroup> ITriggerModule.TriggerGroups
        {
            get
            {
                // The getter returns a new list on each call, so changing that list has no effect
                // on the module.
                List<ITriggerGroup> iTriggerGroups = new List<ITriggerGroup>();
                foreach (ITriggerGroup triggerGroup in triggerGroups)
                {
                    iTriggerGroups.Add(triggerGroup);
                }
                return iTriggerGroups;
            }
            set
            {
                // The setter only appends groups and never clears the existing ones. It does not
                // check the scope state, does not mark unsaved changes, and does not set
                // ParentTriggerModule.
                foreach (ITriggerGroup triggerGroup in value)
                {
                    // Each entry is wrapped in a new ScopeViewControlTriggerGroup, so the module
                    // never holds the instances that were passed in.
                    ScopeViewControlTriggerGroup group = new ScopeViewControlTriggerGroup(triggerGroup);
                    this.triggerGroups.Add(group);
                    if (this.TriggerGroupAdded != null)
                    {
                        this.TriggerGroupAdded(group, EventArgs.Empty);
                    }
                }
            }
        }
        #endregion
    }

}
