using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Resources;
using System.Xml.Serialization;
using ScopeClientLib = TwinCAT.Scope2.ScopeClient;
using Communications = TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Class to connect a Group of Triggers to a ScopeView.
    /// </summary>
    public class ScopeViewControlTriggerGroup : Communications.ITriggerGroup, ICloneable
    {

        #region Fields
        /// <summary>
        /// Set only by BindToGroup, and only when the group is enabled. Until then it is null, so
        /// each setter that pushes a value to the server checks for null first and otherwise
        /// changes only local state.
        /// </summary>
        ScopeClientLib.TriggerGroup clientTriggerGroup;
        TriggerModule parentTriggerModule;
        List<ScopeViewControlSingleTriggerSet> triggerSets;
        Communications.TriggerEventAction triggerAction;
        Communications.TriggerCategory category;
        string categoryContentValue;
        int imageSize;
        bool cleanChart = default(bool);
        string title;
        bool isReleased = default(bool);
        bool clearChartWithTrigger = default(bool);
        int triggerPrePercent = default(int);
        Int64 pretriggerTime = default(Int64);
        Int64 posttriggerTime = default(Int64);
        bool unsavedChanges = default(bool);
        string comment;
        bool chopPostTrigger = true;
        bool chopPreTrigger = true;
        /// <summary>
        /// Default sub-save length. SubSaveLength is also passed as the record-time limit when the
        /// pre/post sum is checked for the group, and the server receives it on binding.
        /// </summary>
        Int64 subSaveLength = 600000000;
        string subSavePath = "";
        bool enabled = true;
        /// <summary>
        /// Static, so it is shared by every trigger group in the process. It only ever counts up,
        /// which gives default titles such as "TriggerGroup 1", "TriggerGroup 2", and it never
        /// counts down when a group is deleted.
        /// </summary>
        static int TriggerGroupCounter = 0;
        /// <summary>
        /// Static counter that goes into every sub-save file name, as {4:D4}. Because it is shared
        /// across groups, two groups that release in the same second still get different file
        /// names.
        /// </summary>
        static uint SubsaveCounter;
        /// <summary>
        /// Per-instance sequence number for release infos. It is reset to 0 only by
        /// ClearTriggerReleaseInfos.
        /// </summary>
        int TriggerGroupReleaseCounter = 0;
        int sortPriority;
        Communications.ExecuteReportSettings reportSettings;
        bool restartRecord;
        Color color;
        /// <summary>
        /// Kept ordered by the comparer, so Min is the entry that capacity trimming and record-time
        /// pruning remove first.
        /// </summary>
        SortedSet<TriggerGroupReleaseInfo> releaseInfos = new SortedSet<TriggerGroupReleaseInfo>(new TriggerGroupReleaseInfoComparer());
        /// <summary>
        /// Upper bound for releaseInfos. A value of 0 or less turns off trimming in
        /// OnReleaseInfoCapacityChanged, and it also stops new release infos from being stored at
        /// all.
        /// </summary>
        int releaseInfoCapacity = 20;
        Communications.AutoDelete autoDelete;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeViewControlTriggerGroup"/> class.
        /// </summary>
        internal ScopeViewControlTriggerGroup()
        {
            triggerSets = new List<ScopeViewControlSingleTriggerSet>();

            // Incremented before the title is built, so the first group is titled "TriggerGroup
            // 1", not 0.
            TriggerGroupCounter++;
            title = "TriggerGroup " + TriggerGroupCounter.ToString();
            sortPriority = -1;      //setting it to "0" leads to a set, that does not work!

            // Category starts at No_Category, so assigning No_Category here would be seen as no
            // change and OnCategoryChanged would not run. That is why ImageSize is set by hand on
            // the next lines.
            Category = Communications.TriggerCategory.None;
            color = SystemColors.Highlight;
            // ImageSize goes through the property, so OnImageSizeChanged runs. The parent is still
            // null at this point, so no axis is updated yet.
            this.ImageSize = 16;

            this.AutoDelete = new Communications.AutoDelete();
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeViewControlTriggerGroup"/> class.
        /// Create a new instance from interface instance.
        /// </summary>
        /// <param name="igroup">The igroup.</param>
        internal ScopeViewControlTriggerGroup(Communications.ITriggerGroup igroup)
            : this()
        {

            // Title and the other fields below are written straight to the fields, which skips the
            // change events and the pre/post sum check. Doing so lets a copy be built in any order
            // without throwing partway through.
            this.title = igroup.Title;
            this.triggerAction = igroup.TriggerAction;
            this.triggerPrePercent = igroup.TriggerPrePercent;
            this.clearChartWithTrigger = igroup.ClearChartWithTrigger;
            this.pretriggerTime = igroup.PretriggerTime;
            this.posttriggerTime = igroup.PosttriggerTime;
            ((Communications.ITriggerGroup)this).TriggerSets = igroup.TriggerSets;
            // From here on, values go through the properties. The ChopPost/ChopPre setters run
            // CheckPrePostSum, but with no parent module that check always passes.
            this.Comment = igroup.Comment;
            this.ChopPostTrigger = igroup.ChopPostTrigger;
            this.ChopPreTrigger = igroup.ChopPreTrigger;
            this.subSavePath = igroup.SubSavePath;
            this.subSaveLength = igroup.SubSaveLength;
            this.enabled = igroup.Enabled;
            this.sortPriority = igroup.SortPriority;
            this.reportSettings = igroup.ReportSettings;
            // The capacity is set before ReleaseInfos is assigned, but the ReleaseInfos setter
            // adds entries without trimming. An incoming list longer than the capacity is
            // therefore kept whole until the next release or capacity change.
            this.releaseInfoCapacity = igroup.ReleaseInfoCapacity;
            this.AutoDelete = igroup.AutoDelete;
            ((Communications.ITriggerGroup)this).ReleaseInfos = igroup.ReleaseInfos;

            // Category is applied before colour, content and image size. OnCategoryChanged
            // overwrites those three with the category defaults, and the source's own values then
            // replace those defaults.
            this.Category = igroup.Category;
            this.ColorValue = igroup.ColorValue;
            this.CategoryContentValue = igroup.CategoryContentValue;
            this.ImageSize = igroup.ImageSize;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeViewControlTriggerGroup"/> class.
        /// </summary>
        /// <param name="parentTriggerModule">The parent trigger module.</param>
        internal ScopeViewControlTriggerGroup(TriggerModule parentTriggerModule)
            : this()
        {
            // Goes through the setter so the record-time and file-name handlers get hooked up and
            // the child sets are reparented.
            ParentTriggerModule = parentTriggerModule;
        }
        #endregion



        #region [Event Declaration] ParentTriggerModuleChanged Event
        /// <summary>
        /// Gets or sets the parent trigger module.
        /// </summary>
        /// <value>The parent trigger module.</value>
        [XmlIgnore]
        public TriggerModule ParentTriggerModule
        {
            get { return parentTriggerModule; }
            internal set
            {

                // Only RecordTimeChanged is unhooked from the old parent. FileNameChanged is
                // removed only by the handler itself, once a file name is set. This runs even when
                // value equals the current parent, so the handler is dropped if the assignment is
                // a no-op.
                if (parentTriggerModule != null)
                    parentTriggerModule.ParentScope.Operating.RecordTimeChanged -= new EventHandler(Operating_RecordTimeChanged);


                // Re-hooking happens only on a real change. Assigning the same parent again
                // therefore leaves RecordTimeChanged unhooked.
                if (parentTriggerModule != value)
                {
                    parentTriggerModule = value;
                    this.OnParentTriggerModuleChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the ParentTriggerModule property is changed
        /// </summary>
        public event EventHandler ParentTriggerModuleChanged;
        /// <summary>
        /// Method that is called, when the ParentTriggerModule property is changed
        /// </summary>
        protected internal virtual void OnParentTriggerModuleChanged()
        {
            if (parentTriggerModule != null)
            {
                if (parentTriggerModule.ParentScope != null)
                {
                    // Each call adds a handler. Calling this method more than once without a
                    // matching removal would run the check more than once.
                    parentTriggerModule.ParentScope.Operating.RecordTimeChanged += new EventHandler(Operating_RecordTimeChanged);
                    parentTriggerModule.ParentScope.Operating.FileNameChanged += Operating_FileNameChanged;
                }

                // Child sets are reparented so that sets copied in through the interface
                // constructor, which were made before the parent existed, point back to this
                // group.
                foreach (ScopeViewControlSingleTriggerSet sets in this.triggerSets)
                    sets.ParentTriggerGroup = this;

            }

            if (ParentTriggerModuleChanged != null)
                ParentTriggerModuleChanged(this, new EventArgs());

            // The marker header space on every Y axis follows ImageSize. For example, a
            // CustomContent category gives 20 pixels and No_Category gives 0.
            if (parentTriggerModule != null)
                if (parentTriggerModule.ParentScope != null)
                    foreach (ScopeViewControlYAxis axis in parentTriggerModule.ParentScope.Axes)
                        axis.Charting.MarkerXHeaderPlaceholder = ImageSize;
        }



        /// <summary>
        /// Handles the RecordTimeChanged Event of the Operating class of ParentScope.
        /// Check, if the trigger PrePostSum is still valid.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void Operating_RecordTimeChanged(object sender, EventArgs e)
        {
            // Runs after the record time has already changed, so the exception reports an invalid
            // state but does not undo the change.
            if (!CheckPrePostSum(pretriggerTime, chopPreTrigger, posttriggerTime, chopPostTrigger))
                throw new ScopeViewException(String.Format(Properties.Resources.Exception_Message_InvalidPrePostTrigger, this.Title)
                    + "\rDisable or decrease Pre- and Post-trigger to set a smaller recordtime.");
        }
        #endregion

        #region [Event Declaration] TriggerSets, TriggerAction, Category, ImageSize, CategoryContentValue, CleanChart Event
        /// <summary>
        /// Gets the list of trigger sets.
        /// </summary>
        /// <value>The trigger sets.</value>
        public System.Collections.ObjectModel.ReadOnlyCollection<ScopeViewControlSingleTriggerSet> TriggerSets
        {
            // Read-only wrapper over the live list. Callers see later adds and removes, but they
            // must use NewTriggerSet/DeleteTriggerSet to change it.
            get { return triggerSets.AsReadOnly(); }
        }



        /// <summary>
        /// Gets or sets the trigger action.
        /// </summary>
        /// <value>The trigger action.</value>
        public Communications.TriggerEventAction TriggerAction
        {
            get { return triggerAction; }
            set
            {
                bool changed = (triggerAction != value);

                if (changed)
                {
                    // TriggerAction is read before the field is assigned, so this tests the old
                    // action. Leaving Subsave removes the auto-created folder, and any other old
                    // action makes sure a sub-save folder exists.
                    if (TriggerAction == Communications.TriggerEventAction.START_SUBSAVE)
                        RemoveCreatedSubSaveFolder();
                    else
                        refreshSubsaveFolder();

                    // Assigned after the folder handling, so refreshSubsaveFolder and
                    // RemoveCreatedSubSaveFolder still see the previous action. No pre/post sum
                    // check runs for the new action.
                    triggerAction = value;

                    this.OnTriggerActionChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the TriggerAction property is changed
        /// </summary>
        public event EventHandler TriggerActionChanged;
        /// <summary>
        /// Method that is called, when the TriggerAction property is changed
        /// </summary>
        protected internal virtual void OnTriggerActionChanged()
        {
            // May show a modal dialog that changes the scope's stop mode. parentTriggerModule must
            // not be null here, or ActionMessages throws.
            this.ActionMessages();
            this.UnsavedChanges = true;

            if (TriggerActionChanged != null)
                TriggerActionChanged(this, new EventArgs());
        }



        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        public Communications.TriggerCategory Category
        {
            get { return category; }
            set
            {
                bool changed = (category != value);

                if (changed)
                {
                    category = value;
                    this.OnCategoryChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the Category property is changed
        /// </summary>
        public event EventHandler CategoryChanged;
        /// <summary>
        /// Method that is called, when the Category property is changed
        /// </summary>
        protected internal virtual void OnCategoryChanged()
        {
            switch (category)
            {
                case Communications.TriggerCategory.None:
                    // Setting ImageSize to 0 removes the marker placeholder from every axis.
                    this.CategoryContentValue = string.Empty;
                    this.ImageSize = 0;
                    break;
                case Communications.TriggerCategory.Alert:
                    // Built-in category images are resolved inside the scope function folder's
                    // Images subfolder. Because that path contains the Images folder,
                    // OnCategoryContentValueChanged will not copy the file.
                    this.CategoryContentValue = System.IO.Path.Combine(
                        SystemEnvironment.GetTc3ScopeFunctionFolder(),
                        "Images", "Trigger_Alert.png");
                    this.Color = Color.IndianRed;
                    this.ImageSize = 16;
                    break;
                case Communications.TriggerCategory.Error:
                    this.CategoryContentValue = System.IO.Path.Combine(
                        SystemEnvironment.GetTc3ScopeFunctionFolder(),
                        "Images", "Trigger_Error.png");
                    this.Color = Color.Red;
                    this.ImageSize = 16;
                    break;
                case Communications.TriggerCategory.Warning:
                    this.CategoryContentValue = System.IO.Path.Combine(
                        SystemEnvironment.GetTc3ScopeFunctionFolder(),
                        "Images", "Trigger_Warning.png");
                    this.Color = Color.Yellow;
                    this.ImageSize = 16;
                    break;
                case Communications.TriggerCategory.Info:
                    this.CategoryContentValue = System.IO.Path.Combine(
                        SystemEnvironment.GetTc3ScopeFunctionFolder(),
                        "Images", "Trigger_Information.png");
                    this.Color = Color.LightBlue;
                    this.ImageSize = 16;
                    break;
                // CustomImage keeps the current CategoryContentValue and colour. Only the marker
                // size is reset.
                case Communications.TriggerCategory.CustomPicture:
                    this.ImageSize = 16;
                    break;
                case Communications.TriggerCategory.Text:
                    // CustomContent replaces any image path with the literal text "Trigger", and
                    // it needs a wider 20-pixel header.
                    this.CategoryContentValue = "Trigger";
                    this.ImageSize = 20;
                    break;
                // Only reached for category values not listed above.
                default:
                    this.Color = Color.LightBlue;
                    break;
            }

            this.UnsavedChanges = true;

            if (CategoryChanged != null)
                CategoryChanged(this, new EventArgs());
        }



        /// <summary>
        /// Gets or sets the category content value.
        /// </summary>
        /// <value>The category content value.</value>
        public string CategoryContentValue
        {
            get { return categoryContentValue; }
            set
            {
                bool changed = (categoryContentValue != value);

                if (changed)
                {
                    categoryContentValue = value;
                    OnCategoryContentValueChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the CategoryContentValue property is changed
        /// </summary>
        public event EventHandler CategoryContentValueChanged;
        /// <summary>
        /// Method that is called, when the CategoryContentValue property is changed
        /// </summary>
        protected internal virtual void OnCategoryContentValueChanged()
        {
            this.UnsavedChanges = true;
            try
            {
                // A user image from outside the Images folder is copied into it, and the value is
                // switched to the copy. An existing file with the same name is reused, not
                // overwritten.
                if (CategoryContentValue != null &&
                    !CategoryContentValue.Contains(System.IO.Path.Combine(SystemEnvironment.GetTc3ScopeFunctionFolder(), "Images")) &&
                    System.IO.File.Exists(CategoryContentValue))
                {
                    string imageFile;
                    imageFile = System.IO.Path.Combine(SystemEnvironment.GetTc3ScopeFunctionFolder(), "Images", System.IO.Path.GetFileName(CategoryContentValue));

                    if (!System.IO.File.Exists(imageFile))
                        System.IO.File.Copy(CategoryContentValue, imageFile);

                    // The assignment re-enters this handler through the setter. The new path
                    // contains the Images folder, so the recursion ends after one level and fires
                    // CategoryContentValueChanged twice.
                    CategoryContentValue = imageFile;
                }
            }
            catch { }
            if (CategoryContentValueChanged != null)
                CategoryContentValueChanged(this, new EventArgs());
        }



        /// <summary>
        /// Gets or sets the size of the image.
        /// </summary>
        /// <value>The size of the image.</value>
        public int ImageSize
        {
            get { return imageSize; }
            set
            {
                bool changed = (imageSize != value);

                if (changed)
                {
                    imageSize = value;
                    this.OnImageSizeChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the ImageSize property is changed
        /// </summary>
        public event EventHandler ImageSizeChanged;
        /// <summary>
        /// Method that is called, when the ImageSize property is changed
        /// </summary>
        protected internal virtual void OnImageSizeChanged()
        {
            this.UnsavedChanges = true;

            if (ImageSizeChanged != null)
                ImageSizeChanged(this, new EventArgs());

            // Raised before the axes are updated, so event handlers still see the old
            // MarkerXHeaderPlaceholder.
            if (parentTriggerModule != null)
                if (parentTriggerModule.ParentScope != null)
                    foreach (ScopeViewControlYAxis axis in parentTriggerModule.ParentScope.Axes)
                        axis.Charting.MarkerXHeaderPlaceholder = ImageSize;
        }


        /// <summary>
        /// Gets or sets a value indicating whether [clean chart].
        /// </summary>
        /// <value><c>true</c> if [clean chart]; otherwise, <c>false</c>.</value>
        public bool CleanChart
        {
            get { return cleanChart; }
            set
            {
                bool changed = (cleanChart != value);

                if (changed)
                {
                    cleanChart = value;
                    this.OnCleanChartChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the OnCleanChart property is changed
        /// </summary>
        public event EventHandler CleanChartChanged;
        /// <summary>
        /// Method that is called, when the OnCleanChart property is changed
        /// </summary>
        protected internal virtual void OnCleanChartChanged()
        {
            if (CleanChartChanged != null)
                CleanChartChanged(this, new EventArgs());
        }
        #endregion

        #region [Event Declaration] Title, IsReleased, ClearChartWithTrigger, TriggerPrePercent, PretriggerTime, PosttriggerTime, UnsavedChanges, Comment Event
        /// <summary>
        /// Gets or sets the name of the tiggergroup.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return title; }
            set
            {
                bool changed = (title != value);

                if (changed)
                {
                    title = value;
                    this.OnTitleChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the Title property is changed
        /// </summary>
        public event EventHandler TitleChanged;
        /// <summary>
        /// Method that is called, when the Title property is changed
        /// </summary>
        protected internal virtual void OnTitleChanged()
        {
            this.UnsavedChanges = true;

            if (TitleChanged != null)
                TitleChanged(this, new EventArgs());
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is released.
        /// </summary>
        /// <value><c>true</c> if this instance is released; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool IsReleased
        {
            get { return isReleased; }
            set
            {
                bool changed = (isReleased != value);

                if (changed)
                {
                    isReleased = value;
                    this.OnIsReleasedChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the IsReleased property is changed
        /// </summary>
        public event EventHandler IsReleasedChanged;
        /// <summary>
        /// Method that is called, when the IsReleased property is changed
        /// </summary>
        protected internal virtual void OnIsReleasedChanged()
        {
            if (IsReleasedChanged != null)
                IsReleasedChanged(this, new EventArgs());

            // Resets itself right after notifying listeners. The nested setter call raises
            // IsReleasedChanged again with the value false, so every release produces two
            // notifications, true then false.
            IsReleased = false;
        }


        /// <summary>
        /// Gets or sets a value indicating whether [clear chart with trigger].
        /// </summary>
        /// <value><c>true</c> if [clear chart with trigger]; otherwise, <c>false</c>.</value>
        public bool ClearChartWithTrigger
        {
            get { return clearChartWithTrigger; }
            set
            {
                bool changed = (clearChartWithTrigger != value);

                if (changed)
                {
                    clearChartWithTrigger = value;
                    this.OnClearChartWithTriggerChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the ClearChartWithTrigger property is changed
        /// </summary>
        public event EventHandler ClearChartWithTriggerChanged;
        /// <summary>
        /// Method that is called, when the ClearChartWithTrigger property is changed
        /// </summary>
        protected internal virtual void OnClearChartWithTriggerChanged()
        {
            this.UnsavedChanges = true;

            if (clientTriggerGroup != null)
                clientTriggerGroup.ClearChartWithTrigger = clearChartWithTrigger;

            if (ClearChartWithTriggerChanged != null)
                ClearChartWithTriggerChanged(this, new EventArgs());
        }



        /// <summary>
        /// Gets or sets the trigger pre percent.
        /// </summary>
        /// <value>The trigger pre percent.</value>
        public int TriggerPrePercent
        {
            get { return triggerPrePercent; }
            set
            {
                bool changed = (triggerPrePercent != value);

                if (changed)
                {
                    // The value is clamped to 0..100 only after the change test. A value such as
                    // 150 while the field already holds 100 is clamped to 100, still counts as
                    // changed, and raises the event again.
                    if (value < 0)
                        value = 0;
                    if (value > 100)
                        value = 100;

                    triggerPrePercent = value;

                    this.OnTriggerPrePercentChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the TriggerPrePercent property is changed
        /// </summary>
        public event EventHandler TriggerPrePercentChanged;
        /// <summary>
        /// Method that is called, when the TriggerPrePercent property is changed
        /// </summary>
        protected internal virtual void OnTriggerPrePercentChanged()
        {
            this.UnsavedChanges = true;

            if (clientTriggerGroup != null)
                clientTriggerGroup.PreTriggerPercent = triggerPrePercent;

            if (TriggerPrePercentChanged != null)
                TriggerPrePercentChanged(this, new EventArgs());
        }



        /// <summary>
        /// Gets or sets the pretrigger time.
        /// </summary>
        /// <value>The pretrigger time.</value>
        public Int64 PretriggerTime
        {
            get { return pretriggerTime; }
            set
            {
                //check the sum of Pre- and Posttrigger, to avoid that it is bigger than the record time.
                if (!CheckPrePostSum(value, chopPreTrigger, this.posttriggerTime, this.chopPostTrigger))
                    throw new ScopeViewException(String.Format(Properties.Resources.Exception_Message_InvalidPrePostTrigger, this.title));

                bool changed = (pretriggerTime != value);

                if (changed)
                {
                    pretriggerTime = value;
                    this.OnPretriggerTimeChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the PretriggerTime property is changed
        /// </summary>
        public event EventHandler PretriggerTimeChanged;
        /// <summary>
        /// Method that is called, when the PretriggerTime property is changed
        /// </summary>
        protected internal virtual void OnPretriggerTimeChanged()
        {
            this.UnsavedChanges = true;

            if (clientTriggerGroup != null)
                clientTriggerGroup.PretriggerTime = pretriggerTime;

            if (PretriggerTimeChanged != null)
                PretriggerTimeChanged(this, new EventArgs());
        }



        /// <summary>
        /// Gets or sets the posttrigger time.
        /// </summary>
        /// <value>The posttrigger time.</value>
        public Int64 PosttriggerTime
        {
            get { return posttriggerTime; }
            set
            {
                //check the sum of Pre- and Posttrigger, to avoid that it is bigger than the record time.
                if (!CheckPrePostSum(this.pretriggerTime, chopPreTrigger, value, chopPostTrigger))
                    throw new ScopeViewException(String.Format(Properties.Resources.Exception_Message_InvalidPrePostTrigger, this.title));

                bool changed = posttriggerTime != value;

                if (changed)
                {
                    posttriggerTime = value;
                    this.OnPosttriggerTimeChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the PosttriggerTime property is changed
        /// </summary>
        public event EventHandler PosttriggerTimeChanged;
        /// <summary>
        /// Method that is called, when the PosttriggerTime property is changed
        /// </summary>
        protected internal virtual void OnPosttriggerTimeChanged()
        {
            this.UnsavedChanges = true;

            if (clientTriggerGroup != null)
                clientTriggerGroup.PosttriggerTime = posttriggerTime;

            if (PosttriggerTimeChanged != null)
                PosttriggerTimeChanged(this, new EventArgs());
        }

        /// <summary>
        /// Method that is called, when the record times of the scope changed.
        /// Remove all TriggerReleases with "ReleaseTime" smaller than "Start record".
        /// </summary>
        /// <param name="statusTimes">The status times.</param>
        internal void OnRecordTimesChanged(ScopeStatusTimes statusTimes)
        {
            bool relInfosChanged = false;
            // Pruning stops at the first entry at or after the record start. This relies on the
            // comparer ordering by ReleaseTime. Example: with entries at times 5, 8 and 12 and
            // StartRecord 9, the entries at 5 and 8 are removed.
            while (releaseInfos.Count > 0 && releaseInfos.Min.ReleaseTime < statusTimes.StartRecord)
            {
                releaseInfos.Remove(releaseInfos.Min);
                relInfosChanged = true;
            }
            if (relInfosChanged && ReleaseInfosChanged != null)
                ReleaseInfosChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets a value indicating whether [unsaved changes].
        /// </summary>
        /// <value><c>true</c> if [unsaved changes]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool UnsavedChanges
        {
            get { return unsavedChanges; }
            set
            {
                bool changed = (unsavedChanges != value);

                if (changed)
                {
                    unsavedChanges = value;
                    this.OnUnsavedChangesChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the UnsavedChanges property is changed
        /// </summary>
        public event EventHandler UnsavedChangesChanged;
        /// <summary>
        /// Method that is called, when the UnsavedChanges property is changed
        /// </summary>
        protected internal virtual void OnUnsavedChangesChanged()
        {
            // Only a true value is passed up to the parent module. Clearing the flag here leaves
            // the module's own flag alone.
            if (parentTriggerModule != null)
                if (unsavedChanges == true)
                    parentTriggerModule.UnsavedChanges = true;

            if (UnsavedChangesChanged != null)
                UnsavedChangesChanged(this, new EventArgs());
        }



        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get { return comment; }
            set
            {
                bool changed = (comment != value);
                if (changed)
                {
                    comment = value;

                    this.OnCommentChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the Comment property is changed
        /// </summary>
        public event EventHandler CommentChanged;
        /// <summary>
        /// Method that is called, when the Comment property is changed
        /// </summary>
        protected internal virtual void OnCommentChanged()
        {
            this.UnsavedChanges = true;

            if (CommentChanged != null)
                CommentChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets a value indicating whether to chop the PostTrigger.
        /// </summary>
        /// <value><c>true</c> if chop the PostTrigger; otherwise, <c>false</c>.</value>
        public bool ChopPostTrigger
        {
            get { return chopPostTrigger; }
            set
            {
                //check the sum of Pre- and Posttrigger, to avoid that it is bigger than the record time.
                if (!CheckPrePostSum(this.pretriggerTime, chopPreTrigger, posttriggerTime, value))
                    throw new ScopeViewException(String.Format(Properties.Resources.Exception_Message_InvalidPrePostTrigger, this.title));

                bool changed = (chopPostTrigger != value);

                if (changed)
                {
                    chopPostTrigger = value;

                    OnChopPostTriggerChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the ChopPostTrigger property is changed
        /// </summary>
        public event EventHandler ChopPostTriggerChanged;
        /// <summary>
        /// Method that is called, when the ChopPostTrigger property is changed
        /// </summary>
        protected internal virtual void OnChopPostTriggerChanged()
        {
            this.UnsavedChanges = true;

            if (clientTriggerGroup != null)
                clientTriggerGroup.ChopPostTrigger = chopPostTrigger;

            if (ChopPostTriggerChanged != null)
                ChopPostTriggerChanged(this, new EventArgs());

        }
        /// <summary>
        /// Gets or sets a value indicating whether to chop the PreTrigger.
        /// </summary>
        /// <value><c>true</c> if chop the PreTrigger; otherwise, <c>false</c>.</value>
        public bool ChopPreTrigger
        {
            get { return chopPreTrigger; }
            set
            {
                //check the sum of Pre- and Posttrigger, to avoid that it is bigger than the record time.
                if (!CheckPrePostSum(this.pretriggerTime, value, posttriggerTime, this.chopPostTrigger))
                    throw new ScopeViewException(String.Format(Properties.Resources.Exception_Message_InvalidPrePostTrigger, this.title));

                bool changed = (chopPreTrigger != value);

                if (changed)
                {
                    chopPreTrigger = value;

                    this.OnChopPreTriggerChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the ChopPreTrigger property is changed
        /// </summary>
        public event EventHandler ChopPreTriggerChanged;
        /// <summary>
        /// Method that is called, when the ChopPreTrigger property is changed
        /// </summary>
        protected internal virtual void OnChopPreTriggerChanged()
        {
            this.UnsavedChanges = true;

            if (clientTriggerGroup != null)
                clientTriggerGroup.ChopPreTrigger = ChopPreTrigger;

            if (ChopPreTriggerChanged != null)
                ChopPreTriggerChanged(this, new EventArgs());
        }


        /// <summary>
        /// Gets or sets the length of SubSave.
        /// </summary>
        /// <value>The length of SubSave.</value>
        public Int64 SubSaveLength
        {
            get { return subSaveLength; }
            set
            {
                //check the sum of Pre- and Posttrigger, to avoid that it is bigger than the record time.
                if (!CheckPrePostSum(this.pretriggerTime, chopPreTrigger, this.posttriggerTime, this.chopPostTrigger, value))
                    throw new ScopeViewException(String.Format(Properties.Resources.Exception_Message_InvalidPrePostTrigger, this.title));

                bool changed = (subSaveLength != value);
                if (changed)
                {
                    subSaveLength = value;
                    this.OnSubSaveLengthChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the SubSaveLength property is changed
        /// </summary>
        public event EventHandler SubSaveLengthChanged;
        /// <summary>
        /// Method that is called, when the SubSaveLength property is changed
        /// </summary>
        protected internal virtual void OnSubSaveLengthChanged()
        {
            this.UnsavedChanges = true;

            if (clientTriggerGroup != null)
                clientTriggerGroup.SubSaveLength = subSaveLength;

            if (SubSaveLengthChanged != null)
                SubSaveLengthChanged(this, new EventArgs());
        }


        /// <summary>
        /// Gets or sets the subsave path.
        /// </summary>
        /// <value>The subsave path.</value>
        public string SubSavePath
        {
            get { return subSavePath; }
            set
            {
                bool changed = (subSavePath != value);

                if (changed == true)
                {
                    subSavePath = value;
                    this.OnSubSavePathChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised, when the SubSavePath property is changed
        /// </summary>
        public event EventHandler SubSavePathChanged;
        /// <summary>
        /// Method that is called, when the SubSavePath property is changed
        /// </summary>
        protected internal virtual void OnSubSavePathChanged()
        {
            // When the path moves away from the auto-created "Subsaves" folder, that folder is
            // deleted if it is empty. getCreatedSubSavePath assumes parentTriggerModule is set.
            if (!getCreatedSubSavePath().Equals(subSavePath))
                RemoveCreatedSubSaveFolder();


            this.UnsavedChanges = true;

            if (SubSavePathChanged != null)
                SubSavePathChanged(this, new EventArgs());
        }


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ScopeViewControlTriggerGroup"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                bool changed = (enabled != value);

                if (changed)
                {
                    enabled = value;
                    this.OnEnabledChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the Enabled property is changed
        /// </summary>
        public event EventHandler EnabledChanged;
        /// <summary>
        /// Method that is called, when the Enabled property is changed
        /// </summary>
        protected internal virtual void OnEnabledChanged()
        {
            // Enabling a Stop group may prompt to switch the stop mode. Enabled is not checked
            // against the pre/post sum, even though the Stop check depends on it.
            ActionMessages();
            this.UnsavedChanges = true;

            if (EnabledChanged != null)
                EnabledChanged(this, new EventArgs());
        }
        #endregion


        /// <summary>
        /// Gets or sets the sort priority.
        /// </summary>
        /// <value>The sort priority.</value>
        public int SortPriority
        {
            get { return sortPriority; }
            set
            {
                if (sortPriority != value)
                {
                    sortPriority = value;
                    OnSortPriorityChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised, when the SortPriority property is changed
        /// </summary>
        public event EventHandler SortPriorityChanged;
        /// <summary>
        /// Method that is called, when the SortPriority property is changed
        /// </summary>
        protected internal virtual void OnSortPriorityChanged()
        {
            UnsavedChanges = true;

            if (SortPriorityChanged != null)
                SortPriorityChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets the report settings.
        /// </summary>
        /// <value>The report settings.</value>
        public Communications.ExecuteReportSettings ReportSettings
        {
            get { return reportSettings; }
            set
            {
                // Compared by reference for class types. Unlike the other settings, no change
                // event is raised.
                if (value != reportSettings)
                {
                    UnsavedChanges = true;
                    reportSettings = value;
                }
            }
        }

        #region restartRecord [Event Declaration] RestartRecord Event
        /// <summary>
        /// Gets or sets a value indicating whether [restart record].
        /// </summary>
        /// <value><c>true</c> if [restart record]; otherwise, <c>false</c>.</value>
        public bool RestartRecord
        {
            get { return restartRecord; }
            set
            {
                if (restartRecord != value)
                {
                    restartRecord = value;
                    OnRestartRecordChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the RestartRecord property is changed
        /// </summary>
        public event EventHandler RestartRecordChanged;
        /// <summary>
        /// Method that is called, when the RestartRecord property is changed
        /// </summary>
        protected internal virtual void OnRestartRecordChanged()
        {
            this.UnsavedChanges = true;

            if (RestartRecordChanged != null)
                RestartRecordChanged(this, new EventArgs());
        }
        #endregion

        /// <summary>
        /// Gets the trigger release infos.
        /// </summary>
        /// <value>The trigger release infos.</value>
        public TriggerGroupReleaseInfoCollection ReleaseInfos
        {
            // Returns a fresh wrapper on every read, built over the live set.
            get { return new TriggerGroupReleaseInfoCollection(this.releaseInfos); }
        }

        /// <summary>
        /// Event is raised, when the ReleaseInfos property is changed
        /// </summary>
        public event EventHandler ReleaseInfosChanged;
        /// <summary>
        /// Gets or sets the release info capacity.
        /// </summary>
        /// <value>The release info capacity.</value>
        public int ReleaseInfoCapacity
        {
            get { return releaseInfoCapacity; }
            set
            {
                if (releaseInfoCapacity != value)
                {
                    releaseInfoCapacity = value;
                    OnReleaseInfoCapacityChanged();
                }
            }
        }

        /// <summary>
        /// Event is raised, when the ReleaseInfoCapacity property is changed
        /// </summary>
        public event EventHandler ReleaseInfoCapacityChanged;
        /// <summary>
        /// Method that is called, when the ReleaseInfoCapacity property is changed
        /// </summary>
        protected internal virtual void OnReleaseInfoCapacityChanged()
        {
            UnsavedChanges = true;

            bool releaseInfoChanged = false;
            // Trimming starts only when the capacity is positive. The oldest entries, which the
            // comparer puts first, are dropped until Count equals the capacity. Example: 25
            // entries with a capacity of 20 removes 5. No RemoveReleaseInfo event is raised here.
            while (ReleaseInfoCapacity > 0 && releaseInfos.Count > releaseInfoCapacity)
            {
                releaseInfos.Remove(releaseInfos.Min);
                releaseInfoChanged = true;
            }
            if (releaseInfoChanged && ReleaseInfosChanged != null)
                ReleaseInfosChanged(this, new EventArgs());

            if (ReleaseInfoCapacityChanged != null)
                ReleaseInfoCapacityChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [XmlIgnore]
        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    OnColorChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the Color property is changed
        /// </summary>
        public event EventHandler ColorChanged;
        /// <summary>
        /// Method that is called, when the Color property is changed
        /// </summary>
        protected internal virtual void OnColorChanged()
        {
            this.UnsavedChanges = true;

            if (ColorChanged != null)
                ColorChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets the color value.
        /// </summary>
        /// <value>The color value.</value>
        [Browsable(false)]
        public int ColorValue
        {
            get { return color.ToArgb(); }
            set
            {
                // ARGB round-trip used for serialization, because Color itself is marked
                // XmlIgnore.
                Color = Color.FromArgb(value);
            }
        }

        /// <summary>
        /// Gets or sets the autodelete data storage properties
        /// </summary>
        /// <value>Autodelete enabled.</value>
        public Communications.AutoDelete AutoDelete
        {
            get
            {
                return autoDelete;
            }
            set
            {
                // Reference comparison. Assigning an equal but separate AutoDelete object still
                // counts as a change.
                if (autoDelete != value)
                {
                    this.autoDelete = value;
                    OnAutoDeleteChanged();
                }
            }
        }



        /// <summary>
        /// Event is raised, when the AutoDelete property is changed
        /// </summary>
        public event EventHandler AutoDeleteChanged;
        /// <summary>
        /// Method that is called, when the AutoDelete property is changed
        /// </summary>
        protected internal virtual void OnAutoDeleteChanged()
        {
            this.UnsavedChanges = true;

            if (AutoDeleteChanged != null)
                AutoDeleteChanged(this, new EventArgs());
        }

        /// <summary>
        /// Event is raised, when a TriggerReleasedEvent ocurred
        /// </summary>
        public event EventHandler<ReleasedEventArgs> TriggerReleasedEvent;

        /// <summary>
        /// Event is raised, when a ReleaseInfo is removed because of exceeded ReleaseInfoCapacity
        /// </summary>
        public event EventHandler<ReleasedEventArgs> RemoveReleaseInfo;

        void Operating_FileNameChanged(object sender, EventArgs e)
        {
            // Hooked once per parent assignment. When the scope first gets a file name, the
            // handler removes itself and creates the sub-save folder next to that file.
            if (!string.IsNullOrEmpty(((Operating)sender).FileName))
            {
                this.parentTriggerModule.ParentScope.Operating.FileNameChanged -= Operating_FileNameChanged;
                refreshSubsaveFolder();
            }
        }

        private void clientTriggerGroup_TriggerReleasedEvent(object sender, ScopeClientLib.TriggerReleasedEventArgs e)
        {
            try
            {
                // The counter is post-incremented, so the first release gets number 0.
                var info = new TriggerGroupReleaseInfo(this.TriggerGroupReleaseCounter++, e.Timestamp, "", this);
                // With a capacity of 0 or less, the release info is not stored, but the trace, the
                // action and the events below still run.
                if (ReleaseInfoCapacity > 0)
                {
                    //determine existing release infos
                    bool releaseInfoChanged = false;

                    //remove old release infos exceeding capacity
                    while (releaseInfos.Count >= ReleaseInfoCapacity)
                    {
                        TriggerGroupReleaseInfo min = releaseInfos.Min;

                        if (RemoveReleaseInfo != null)
                            RemoveReleaseInfo(this, new ReleasedEventArgs(min));

                        releaseInfos.Remove(min);

                        releaseInfoChanged = true;
                    }


                    if (releaseInfoChanged && ReleaseInfosChanged != null)
                        ReleaseInfosChanged(this, new EventArgs());

                    // Added after ReleaseInfosChanged has been raised, so listeners do not see the
                    // new entry until the next change notification.
                    releaseInfos.Add(info);
                }
                // FromFileTime treats the timestamp as Windows file time and converts it to local
                // time. The format "hh" is a 12-hour clock.
                ScopeControlModule.ScopeControlTrace.TraceVerbose(String.Format("Triggergroup '{0}' released a '{1}'-Event at '{2}'!", this.title, this.triggerAction, DateTime.FromFileTime(e.Timestamp).ToString("hh:mm:ss.ff")));

                switch (this.triggerAction)
                {
                    case Communications.TriggerEventAction.START_SUBSAVE:
                        StoreSubsave(e.Timestamp);
                        break;
                    case Communications.TriggerEventAction.STOP_RECORD:
                        break;
                    case Communications.TriggerEventAction.REPORT_TRIGGER:
                        break;
                    case Communications.TriggerEventAction.REPORT_DATA:
                        break;
                    case Communications.TriggerEventAction.REPORT_DATA_TRIGGER:
                        break;
                    case Communications.TriggerEventAction.START_RECORD:
                        break;
                }

                // IsReleased is set only for releases raised by this group's own server object.
                if (sender == clientTriggerGroup)
                    IsReleased = true;

                if (TriggerReleasedEvent != null)
                    TriggerReleasedEvent(this, new ReleasedEventArgs(info));
            }
            catch (Exception ex)
            {
                // Any failure, including one in a subscriber, is shown in a modal message box
                // instead of being passed to the server callback.
                Errorhandler(ex);
            }
        }

        internal void ReleaseManualEvent(Communications.MeasurementEventInfo eventInfo)
        {
            //concatenate information
            string label = "";
            if (!String.IsNullOrEmpty(eventInfo.EventName))
                label += eventInfo.EventName;
            if (!String.IsNullOrEmpty(eventInfo.Provoker))
                label += " - " + eventInfo.Provoker;
            if (!String.IsNullOrEmpty(eventInfo.Value))
                label += " - " + eventInfo.Value;

            //avoid double releases of the same event (check if information string is contained already in any release info)
            if (releaseInfos.Any(ele => ele.Comment == label && ele.ReleaseTime == eventInfo.TimeStamp))
                return;

            // Manual events use the same counter and capacity rules as server releases. They do
            // not set IsReleased and do not run the trigger action.
            var releaseInfo = new TriggerGroupReleaseInfo(this.TriggerGroupReleaseCounter++, eventInfo.TimeStamp, label, this);
            if (ReleaseInfoCapacity > 0)
            {
                //determine existing release infos
                bool releaseInfoChanged = false;

                //remove old release infos exceeding capacity
                while (releaseInfos.Count >= ReleaseInfoCapacity)
                {
                    TriggerGroupReleaseInfo min = releaseInfos.Min;

                    if (RemoveReleaseInfo != null)
                        RemoveReleaseInfo(this, new ReleasedEventArgs(min));

                    releaseInfos.Remove(min);

                    releaseInfoChanged = true;
                }


                if (releaseInfoChanged && ReleaseInfosChanged != null)
                    ReleaseInfosChanged(this, new EventArgs());

                releaseInfos.Add(releaseInfo);
            }

            ScopeControlModule.ScopeControlTrace.TraceVerbose(String.Format("Triggergroup '{0}' released a '{1}'-Event at '{2}'!", this.title, this.triggerAction, DateTime.FromFileTime(eventInfo.TimeStamp).ToString("hh:mm:ss.ff")));

            if (TriggerReleasedEvent != null)
                TriggerReleasedEvent(this, new ReleasedEventArgs(releaseInfo));
        }

        /// <summary>
        /// Describes the action, that is takken, when triggers are released of type "Subsave".
        /// </summary>
        /// <param name="releaseTime">The release time.</param>
        private void StoreSubsave(Int64 releaseTime)
        {
            // Locked on the parent module so that the shared static SubsaveCounter and the
            // file-name build do not interleave between groups. parentTriggerModule must not be
            // null.
            lock (parentTriggerModule)
            {
                // Incremented even when the save below is skipped, so the file numbers can have
                // gaps.
                SubsaveCounter++;

                DateTime dt = DateTime.FromFileTime(releaseTime);

                string dateString = String.Format("{0:d4}{1:d2}{2:d2}", dt.Year, dt.Month, dt.Day);

                string timeString = String.Format("{0:d2}h{1:d2}m{2:d2}s", dt.Hour, dt.Minute, dt.Second);

                // Example name: <subSavePath>\<scope title>(0007)_20240131_14h05m09s<extension>.
                // The 24-hour "Hour" is used here, unlike the trace.
                string fileName = this.subSavePath + String.Format(@"\{0}({4:D4})_{1}_{2}{3}", this.parentTriggerModule.ParentScope.Title, dateString, timeString, ScopeViewControl.ScopeDataFileExtension, SubsaveCounter);

                // The counter has already advanced before this check, but a sub-save is started
                // only while recording.
                if (this.parentTriggerModule.ParentScope.State != ScopeViewControlStates.RECORD)
                    return;

                this.parentTriggerModule.ParentScope.Operating.SaveSubDataAsync(fileName, this, releaseTime);
            }
        }


        /// <summary>
        /// Create new TriggerSet
        /// </summary>
        /// <exception cref="ScopeStateException"><see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.ScopeViewControl.State"/> is not <see cref="F:TwinCAT.Scope2.View.ScopeViewControlLib.ScopeViewControlStates.CONFIG"/></exception>
        /// <returns>Reference to the new TriggerSet</returns>
        public ScopeViewControlSingleTriggerSet NewTriggerSet()
        {
            // The trigger set layout can change only in CONFIG state. parentTriggerModule must be
            // set, or this throws NullReferenceException rather than ScopeStateException.
            if (parentTriggerModule.ParentScope.State != ScopeViewControlStates.CONFIG)
                throw new ScopeStateException(parentTriggerModule.ParentScope.State, ScopeViewControlStates.CONFIG);
            try
            {
                ScopeViewControlSingleTriggerSet set = new ScopeViewControlSingleTriggerSet();
                set.ParentTriggerGroup = this;
                this.triggerSets.Add(set);

                UnsavedChanges = true;

                return set;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                return null;
            }
        }


        /// <summary>
        /// Create new TriggerSet
        /// </summary>
        /// <param name="triggerSet">TriggerSet to be copied</param>
        /// <exception cref="ScopeStateException"><see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.ScopeViewControl.State"/> is not <see cref="F:TwinCAT.Scope2.View.ScopeViewControlLib.ScopeViewControlStates.CONFIG"/></exception>
        /// <returns>Reference to the new TriggerSet</returns>
        public ScopeViewControlSingleTriggerSet NewTriggerSet(Communications.ITriggerSet triggerSet)
        {
            if (parentTriggerModule.ParentScope.State != ScopeViewControlStates.CONFIG)
                throw new ScopeStateException(parentTriggerModule.ParentScope.State, ScopeViewControlStates.CONFIG);

            try
            {
                ScopeViewControlSingleTriggerSet set = new ScopeViewControlSingleTriggerSet(triggerSet);

                set.ParentTriggerGroup = this;

                this.triggerSets.Add(set);

                UnsavedChanges = true;

                return set;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                return null;
            }
        }


        /// <summary>
        /// Remove TriggerSet from this TriggerGroup
        /// </summary>
        /// <exception cref="ScopeStateException"><see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.ScopeViewControl.State"/> is not <see cref="F:TwinCAT.Scope2.View.ScopeViewControlLib.ScopeViewControlStates.CONFIG"/></exception>
        /// <returns><c>true</c> if the TriggerSet was removed; otherwise, <c>false</c>.</returns>
        public bool DeleteTriggerSet(ScopeViewControlSingleTriggerSet triggerSet)
        {
            if (parentTriggerModule.ParentScope.State != ScopeViewControlStates.CONFIG)
                throw new ScopeStateException(parentTriggerModule.ParentScope.State, ScopeViewControlStates.CONFIG);
            try
            {
                if (this.triggerSets.Contains(triggerSet))
                {
                    UnsavedChanges = true;
                    this.triggerSets.Remove(triggerSet);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                return false;
            }
        }

        /// <summary>
        /// Binds to the corresponding TriggerGroup on the ScopeServer.
        /// </summary>
        internal void BindToGroup()
        {
            // Disabled groups are not created on the server, so clientTriggerGroup stays null and
            // later setters update only local state.
            if (this.enabled)
            {
                // Each call creates a new server group and adds another release handler. The
                // previous client group is not unhooked here.
                this.clientTriggerGroup = (ScopeClientLib.TriggerGroup)parentTriggerModule.ParentScope.ScopeClient.AddTriggerGroup(triggerAction);

                this.clientTriggerGroup.TriggerReleasedEvent += new EventHandler<ScopeClientLib.TriggerReleasedEventArgs>(clientTriggerGroup_TriggerReleasedEvent);

                // Every server-side setting is copied after the handler is attached, so the server
                // group matches the local settings before the sets are bound.
                this.clientTriggerGroup.PreTriggerPercent = this.triggerPrePercent;
                this.clientTriggerGroup.ClearChartWithTrigger = this.clearChartWithTrigger;
                this.clientTriggerGroup.PretriggerTime = this.pretriggerTime;
                this.clientTriggerGroup.PosttriggerTime = this.posttriggerTime;
                this.clientTriggerGroup.ChopPostTrigger = this.chopPostTrigger;
                this.clientTriggerGroup.ChopPreTrigger = this.ChopPreTrigger;
                this.clientTriggerGroup.SubSaveLength = this.subSaveLength;

                foreach (ScopeViewControlSingleTriggerSet set in this.triggerSets)
                    set.BindTriggerSet(this.clientTriggerGroup);
            }
        }

        /// <summary>
        /// Unset all Trigger-Events. (called, when release should be able to fire again)
        /// </summary>
        internal void ResetTriggerStates()
        {
            foreach (ScopeViewControlSingleTriggerSet set in this.triggerSets)
                set.IsReleased = false;
        }

        private bool CheckPrePostSum(Int64 pretriggerTime, bool chopPreTrigger, Int64 posttriggerTime, bool chopPostTrigger)
        {
            // With no explicit bound, record time is treated as unlimited, so only the Stop and
            // ExecuteRecord branches can fail.
            return CheckPrePostSum(pretriggerTime, chopPreTrigger, posttriggerTime, chopPostTrigger, Int64.MaxValue);
        }
        private bool CheckPrePostSum(Int64 pretriggerTime, bool chopPreTrigger, Int64 posttriggerTime, bool chopPostTrigger, Int64 recordTime)
        {
            // Only the non-chopped parts count. Example: pre 3, post 5, chopPre true, chopPost
            // false gives 5, which must not exceed the scope's RecordTime. Disabled Stop groups
            // skip the check.
            if (this.ParentTriggerModule != null && this.triggerAction == Communications.TriggerEventAction.STOP_RECORD && this.enabled)
            {
                Int64 calcTime = chopPostTrigger ? 0 : posttriggerTime;
                calcTime += chopPreTrigger ? 0 : pretriggerTime;
                if (parentTriggerModule.ParentScope.Operating.RecordTime < calcTime)
                    return false;
            }
            else if (this.ParentTriggerModule != null && this.triggerAction == Communications.TriggerEventAction.START_SUBSAVE)
            {
                Int64 calcTime = chopPostTrigger ? 0 : posttriggerTime;
                calcTime += chopPreTrigger ? 0 : pretriggerTime;

                // A Subsave group must fit inside the shortest sub-save length of any
                // ExecuteRecord group. This branch ignores Enabled.
                foreach (ScopeViewControlTriggerGroup group in this.ParentTriggerModule.TriggerGroups)
                    if (group.TriggerAction == Communications.TriggerEventAction.START_RECORD)
                        recordTime = group.SubSaveLength < recordTime ? group.SubSaveLength : recordTime;

                if (recordTime < calcTime)
                    return false;
            }
            else if (this.ParentTriggerModule != null && this.triggerAction == Communications.TriggerEventAction.START_RECORD)
            {
                Int64 tmp = 0;
                foreach (ScopeViewControlTriggerGroup group in this.ParentTriggerModule.TriggerGroups)
                {
                    if (group.TriggerAction == Communications.TriggerEventAction.START_SUBSAVE)
                    {
                        Int64 calcTime = group.chopPostTrigger ? 0 : group.posttriggerTime;
                        calcTime += group.chopPreTrigger ? 0 : group.pretriggerTime;

                        // Takes the smallest non-zero span among the Subsave groups. A group whose
                        // span is 0 does not lower the minimum, so a 0 followed by a 7 gives 7.
                        tmp = tmp == 0 || tmp > calcTime ? calcTime : tmp;
                    }
                }

                // The new ExecuteRecord length must be at least that smallest span. Example: spans
                // 4 and 7 with a length of 3 fail, and a length of 4 passes.
                if (recordTime < tmp)
                    return false;
            }
            return true;
        }


        /// <summary>
        /// If the Trigger is enabled and the action is a stop, ask with a popup question whether to switch to the ring buffer stop mode.
        /// </summary>
        private void ActionMessages()
        {
            // The question is asked only when the scope is not already in SaveChopped. Answering
            // No leaves the stop mode unchanged, and the question comes back on the next action or
            // enabled change.
            if (this.triggerAction == Communications.TriggerEventAction.STOP_RECORD
                && this.enabled
                && parentTriggerModule.ParentScope.Operating.StopMode != Communications.StopMode.ClientStop
                && DialogResult.Yes == MessageBox.Show(TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.Message_Text_TriggerNeedRingbuffer,
                        TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.Message_Caption_TriggerNeedRingbuffer,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question))
                parentTriggerModule.ParentScope.Operating.StopMode = Communications.StopMode.ClientStop;
        }

        /// <summary>
        /// Clears the trigger release infos.
        /// </summary>
        internal void ClearTriggerReleaseInfos()
        {
            // The numbering restarts, so later release infos can reuse numbers from cleared ones.
            TriggerGroupReleaseCounter = 0;
            releaseInfos.Clear();
            if (ReleaseInfosChanged != null)
                ReleaseInfosChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets the created SubSave path.
        /// </summary>
        /// <returns></returns>
        private string getCreatedSubSavePath()
        {
            // Returns "" when there is no scope or file name, so callers comparing against it
            // never match a real path.
            if (parentTriggerModule.ParentScope != null && parentTriggerModule.ParentScope.Operating.FileName != null)
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(parentTriggerModule.ParentScope.Operating.FileName), "Subsaves");
            else
                return "";
        }

        /// <summary>
        /// Refreshes the subsave folder if needed. Create a folder if the path was not defined.
        /// </summary>
        private void refreshSubsaveFolder()
        {
            //check/adapt SubsavePath
            if (String.IsNullOrEmpty(SubSavePath) || !System.IO.Directory.Exists(SubSavePath))
            {
                try
                {
                    // Goes through the setter, which may delete the previously auto-created folder
                    // before the new one is made.
                    SubSavePath = getCreatedSubSavePath();
                    System.IO.Directory.CreateDirectory(SubSavePath);
                }
                catch (Exception ex)
                {
                    // Only a missing-path failure is rethrown. The test matches the English
                    // exception text, so other failures and localized messages are ignored
                    // silently.
                    if (ex.Message.Contains("Could not find a part of the path"))
                    {
                        throw new ScopeViewException(String.Format("Path '{0}' does not exist.", this.SubSavePath), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the created SubSave folder.
        /// </summary>
        internal void RemoveCreatedSubSaveFolder()
        {
            // Only the auto-created "Subsaves" folder is ever deleted, and only when it is empty.
            // A missing or non-empty folder is reported as a warning rather than thrown.
            if (SubSavePath.Equals(getCreatedSubSavePath()))
                if (!System.IO.Directory.Exists(getCreatedSubSavePath()))
                    this.parentTriggerModule.ParentScope.Errorhandler(new Exception(String.Format("Could not delete Folder '{0}', because it does not exist.", getCreatedSubSavePath())), ErrorType.Warning);
                else if (System.IO.Directory.GetFiles(getCreatedSubSavePath()).Length != 0 ||
                    System.IO.Directory.GetDirectories(getCreatedSubSavePath()).Length != 0)
                    this.parentTriggerModule.ParentScope.Errorhandler(new Exception(String.Format("Could not delete Folder '{0}', because it is not empty.", getCreatedSubSavePath())), ErrorType.Warning);
                else
                    System.IO.Directory.Delete(getCreatedSubSavePath());
        }

        /// <summary>
        /// Errorhandler
        /// </summary>
        /// <param name="err">Thrown exception.</param>
        private void Errorhandler(Exception err)
        {
            // Modal box owned by the scope control. Requires parentTriggerModule and its
            // ParentScope.
            MessageBox.Show(parentTriggerModule.ParentScope,
                err.Message,
                Properties.Resources.Message_Caption_TriggerGroupError,
                MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
        }

        #region ITriggerGroup Members

        /// <summary>
        /// Returns a new list on each read, so changes to it do not affect this group.
        /// </summary>
        List<Communications.ITriggerSet> Communications.ITriggerGroup.TriggerSets
        {
            get
            {
                List<Communications.ITriggerSet> list = new List<Communications.ITriggerSet>();

                foreach (Communications.ITriggerSet set in this.triggerSets)
                    list.Add(set);

                return list;
            }
            set
            {
                // Adds copies after the existing sets without clearing them. Assigning twice
                // duplicates the sets, and the copies get no parent until the parent module is
                // assigned.
                foreach (Communications.ITriggerSet set in value)
                    this.triggerSets.Add(new ScopeViewControlSingleTriggerSet(set));
            }
        }

        List<Communications.ITriggerGroupReleaseInfo> Communications.ITriggerGroup.ReleaseInfos
        {
            get
            {
                List<Communications.ITriggerGroupReleaseInfo> result = new List<Communications.ITriggerGroupReleaseInfo>();
                foreach (TriggerGroupReleaseInfo info in releaseInfos)
                    result.Add(info);
                return result;
            }
            set
            {
                // Clears the entries and resets the counter, then adds the incoming infos as new
                // instances bound to this group. No capacity trimming is done.
                ClearTriggerReleaseInfos();

                foreach (Communications.ITriggerGroupReleaseInfo info in value)
                {
                    // Duplicates that the comparer treats as equal are dropped silently by the
                    // SortedSet.
                    var newInfo = new TriggerGroupReleaseInfo(info, this);
                    releaseInfos.Add(newInfo);
                }

                if (ReleaseInfosChanged != null)
                    ReleaseInfosChanged(this, new EventArgs());
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // Copies through the interface constructor. The clone has no parent module or server
            // binding, and its default title counter still advances.
            return new ScopeViewControlTriggerGroup(this);
        }

        #endregion

        /// <summary>
        /// Event args for TriggerReleased event
        /// </summary>
        public class ReleasedEventArgs : EventArgs
        {
            private TriggerGroupReleaseInfo relInfo;

            /// <summary>
            /// Release info for released trigger
            /// </summary>
            public TriggerGroupReleaseInfo ReleaseInfo
            {
                get { return relInfo; }
            }

            internal ReleasedEventArgs(TriggerGroupReleaseInfo info)
            {
                this.relInfo = info;
            }
        }
    }
}
