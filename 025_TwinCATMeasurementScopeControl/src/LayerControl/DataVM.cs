/*
 * Keeps a list of start-point choices for a layer's anchor timestamp in step with a scope project,
 * and mirrors the chosen entry into that anchor in both directions. The list starts with fixed
 * custom, offset and duration entries. Chart, time-marker and trigger-group entries are added and
 * removed as the project's members and nested members change. Choosing an entry sets the anchor's
 * TimeRefreshMode, and for member entries its connected member; anchor events copy values into the
 * selected entry and entry events copy them back. Each reference-typed property runs its
 * before-change hook only on a non-null old value, stores the new one, then rehooks, and Dispose
 * sets them to null so the anchor and project subscriptions are released.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.LayerControlModels;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Relies on the base class for RaisePropertyChanged, the license state that feeds
    /// licenseVisibleStateUpdater, and the disposed flag checked in Dispose.
    /// </summary>
    public class DataVM : VSToolWindowModelBase
    {
        // Fields
        private ScopeProject _ScopeProject;
        /// <summary>
        /// Set from LayerTimestampMember when that member is an AnchorTimeBase, or directly; its
        /// five events drive the anchor-to-entry copy helpers.
        /// </summary>
        private AnchorTimeBase _AnchorTimestampMember;
        private MeasurementMemberContainerBase _LayerTimestampMember;
        /// <summary>
        /// Order of entries: fixed entries first, then chart entries, then marker entries, with
        /// trigger-group entries appended at the end; the insertion indexes computed below depend
        /// on this order.
        /// </summary>
        private ObservableCollection<ITreeElementItem> _StartPointSelectionElements;
        /// <summary>
        /// Holds at most one item-event subscription, the one matching its concrete type, and
        /// changing it removes the old subscription first.
        /// </summary>
        private ITreeElementItem _StartPointSelectedElement;
        private bool _CanUseRefData;
        /// <summary>
        /// Can become true only while CanUseRefData is true, as enforced by ValidateUseRefData.
        /// </summary>
        private bool _UseRefData;
        //Constructors
        public DataVM(MeasurementMemberContainerBase layerTimestampMember, ScopeProjectBase project) : base()
        {
            // Order matters: the updater must exist before initBaseLists assigns it to the fixed
            // entries, the list must exist before the project adds chart, marker and trigger-group
            // entries to it, and the layer member comes last so the anchor's selection is resolved
            // against the fully populated list.
            this.licenseVisibleStateUpdater = new LayerLicenseVisibleStateUpdater(base.LayerControlLicenseState);
            this.initBaseLists();
            // The as-cast yields null for a project that is not a ScopeProject; the setter then
            // only raises the change and no project entries are loaded.
            this.ScopeProject = project as ScopeProject;
            this.LayerTimestampMember = layerTimestampMember;
        }

        // Properties
        internal LayerLicenseVisibleStateUpdater licenseVisibleStateUpdater { get; private set; }

        public ScopeProject ScopeProject
        {
            get
            {
                return this._ScopeProject;
            }
            set
            {
                // Reference comparison, so reassigning the same project does not remove and re-add
                // all of its entries.
                if (!object.ReferenceEquals(this._ScopeProject, value))
                {
                    if (this._ScopeProject != null)
                    {
                        //Save old value
                        this.OnBeforeScopeProjectChanged();
                    }
                    //Write new value
                    this._ScopeProject = value;
                    //Update dependencies
                    this.OnScopeProjectChanged();
                }
            }
        }
        /// <summary>
        /// Called when [before scope project changed].
        /// </summary>
        protected virtual void OnBeforeScopeProjectChanged()
        {
            //Unhook events
            ((MeasurementMemberContainerBase)this.ScopeProject).SubMemberContentChanged -= this.ScopeProject_SubMemberContentChanged;
            ((MeasurementMemberContainerBase)this.ScopeProject).MemberContentChanged -= this.ScopeProject_MemberContentChanged;

            //cleanup
            foreach (MeasurementMemberContainerBase subMember in ((MeasurementMemberContainerBase)this.ScopeProject).GetSubMember<MeasurementMemberContainerBase>())
            {
                // Mirrors the dispatch in OnScopeProjectChanged so the entries it added are
                // removed: charts directly, trigger groups through their trigger module, and the
                // time markers of each marker container.
                Chart chart = subMember as Chart;
                if (chart != null)
                {
                    this.removedChart(chart);
                }
                else
                {
                    TriggerModule triggerModule = subMember as TriggerModule;
                    if (triggerModule != null)
                    {
                        // Trigger groups are reached through their trigger module, not as direct
                        // project members.
                        foreach (TriggerGroup triggerGroup in ((MeasurementMemberContainerBase)triggerModule).GetSubMember<TriggerGroup>())
                        {
                            this.removedTriggerGroup(triggerGroup);
                        }
                    }
                    else
                    {
                        MarkerContainer container = subMember as MarkerContainer;
                        if (container != null)
                        {
                            this.removedMarkerContainer(container);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [scope project changed].
        /// </summary>
        protected virtual void OnScopeProjectChanged()
        {
            //Raise property logging
            this.RaisePropertyChanged("ScopeProject");
            //Update dependencies
            if (this.ScopeProject != null)
            {
                //Hook up events
                ((MeasurementMemberContainerBase)this.ScopeProject).SubMemberContentChanged += this.ScopeProject_SubMemberContentChanged;
                ((MeasurementMemberContainerBase)this.ScopeProject).MemberContentChanged += this.ScopeProject_MemberContentChanged;

                //fill initialize values
                foreach (MeasurementMemberContainerBase subMember in ((MeasurementMemberContainerBase)this.ScopeProject).GetSubMember<MeasurementMemberContainerBase>())
                {
                    // Each entry added here goes into StartPointSelectionElements, so its
                    // CollectionChanged handler also wires the new item and may re-resolve the
                    // selection.
                    Chart chart = subMember as Chart;
                    if (chart != null)
                    {
                        this.addedChart(chart);
                    }
                    else
                    {
                        TriggerModule triggerModule = subMember as TriggerModule;
                        if (triggerModule != null)
                        {
                            foreach (TriggerGroup triggerGroup in ((MeasurementMemberContainerBase)triggerModule).GetSubMember<TriggerGroup>())
                            {
                                this.addedTriggerGroup(triggerGroup);
                            }
                        }
                        else
                        {
                            MarkerContainer container = subMember as MarkerContainer;
                            if (container != null)
                            {
                                this.addedMarkerContainer(container);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigning null unhooks the old anchor and clears the selection without writing anything
        /// into the old anchor.
        /// </summary>
        public AnchorTimeBase AnchorTimestampMember
        {
            get
            {
                return this._AnchorTimestampMember;
            }
            set
            {
                if (!object.ReferenceEquals(this._AnchorTimestampMember, value))
                {
                    if (this._AnchorTimestampMember != null)
                    {
                        //Save old value
                        this.OnBeforeAnchorTimestampMemberChanged();
                    }
                    this._AnchorTimestampMember = value;
                    //Update dependencies
                    this.OnAnchorTimestampMemberChanged();
                }
            }
        }
        /// <summary>
        /// Called when [before trigger start point member changed].
        /// </summary>
        protected virtual void OnBeforeAnchorTimestampMemberChanged()
        {
            //unhook old member value
            this.AnchorTimestampMember.ConnectedTimeMemberChanged -= this.AnchorTimestampMember_ConnectedTimeMemberChanged;
            this.AnchorTimestampMember.AnchorTimestampChanged -= this.AnchorTimestampMember_AnchorTimestampChanged;
            this.AnchorTimestampMember.TimeOffsetChanged -= this.AnchorTimestampMember_TimeOffsetChanged;
            this.AnchorTimestampMember.DurationLengthChanged -= this.AnchorTimestampMember_DurationLengthChanged;
            // After these unhooks, clearing the selection while the old anchor is still stored
            // removes the selected entry's event; the after-change hook then writes nothing
            // because the selection is null, so the old anchor's refresh mode stays as it was.
            this.AnchorTimestampMember.TriggerGroupOffsetChanged -= this.AnchorTimestampMember_TriggerGroupOffsetChanged;
            //Write light property values
            this.StartPointSelectedElement = null;
        }
        /// <summary>
        /// Called when [trigger start point member changed].
        /// </summary>
        protected virtual void OnAnchorTimestampMemberChanged()
        {
            //property logging
            this.RaisePropertyChanged("AnchorTimestampMember");
            //Update dependencies
            if (this.AnchorTimestampMember != null)
            {
                //Update property values
                this._UpdateStartPointSelectedElement();
                //Hook up events
                this.AnchorTimestampMember.ConnectedTimeMemberChanged += this.AnchorTimestampMember_ConnectedTimeMemberChanged;
                // Handlers are attached only after the selection was resolved, so anchor changes
                // caused by that resolution, which writes TimeRefreshMode and possibly
                // ConnectedTimeMember, are not handled by this view model.
                this.AnchorTimestampMember.AnchorTimestampChanged += this.AnchorTimestampMember_AnchorTimestampChanged;
                this.AnchorTimestampMember.TimeOffsetChanged += this.AnchorTimestampMember_TimeOffsetChanged;
                this.AnchorTimestampMember.DurationLengthChanged += this.AnchorTimestampMember_DurationLengthChanged;
                this.AnchorTimestampMember.TriggerGroupOffsetChanged += this.AnchorTimestampMember_TriggerGroupOffsetChanged;
                //Update visualization values
                this._refreshCustomTimestampItemValue_Start();
                // Each refresh acts only when the selected entry has its matching type, so at most
                // one of these four copies a value into the selection.
                this._refreshDurationTimeItemValue_Start();
                this._refreshTimeOffsetItemValue_Start();
                this._refreshTriggerGroupOffsetItemValue_Start();
            }
        }
        /// <summary>
        /// Picks the entry matching the anchor's refresh mode and connected member, and the
        /// selection setter then writes the mode back. Example: an anchor in NoTime mode with no
        /// connected member and no NoEndTreeElementItem in the list resolves to the custom entry,
        /// and selecting it switches the anchor to Explicit.
        /// </summary>
        private void _UpdateStartPointSelectedElement()
        {
            if (this.AnchorTimestampMember != null)
            {
                // A connected member takes precedence over the mode inside GetTreeMember.
                this.StartPointSelectedElement = DataVM.GetTreeMember(this.StartPointSelectionElements, this.AnchorTimestampMember.TimeRefreshMode, this.AnchorTimestampMember.ConnectedTimeMember);
            }
            else
            {
                this.StartPointSelectedElement = null;
            }
        }

        public MeasurementMemberContainerBase LayerTimestampMember
        {
            get
            {
                return this._LayerTimestampMember;
            }
            set
            {
                if (!object.ReferenceEquals(this._LayerTimestampMember, value))
                {
                    if (this._LayerTimestampMember != null)
                    {
                        //Save old value
                        this.OnBeforeLayerTimestampMemberChanged();
                    }
                    //Write new value
                    this._LayerTimestampMember = value;
                    //Update dependencies
                    this.OnLayerTimestampMemberChanged();
                }
            }
        }

        protected virtual void OnBeforeLayerTimestampMemberChanged()
        {
        }

        protected virtual void OnLayerTimestampMemberChanged()
        {
            //Raise property logging
            this.RaisePropertyChanged("LayerTimestampMember");
            // A layer member that is not an AnchorTimeBase, including null, leaves the previous
            // anchor in place; Dispose therefore clears the anchor separately.
            AnchorTimeBase bp = this.LayerTimestampMember as AnchorTimeBase;
            if (bp != null)
            {
                this.AnchorTimestampMember = bp;
            }
        }

        public ObservableCollection<ITreeElementItem> StartPointSelectionElements
        {
            get
            {
                return this._StartPointSelectionElements;
            }
            set
            {
                if (!object.ReferenceEquals(this._StartPointSelectionElements, value))
                {
                    if (this._StartPointSelectionElements != null)
                    {
                        //Save old value
                        this.OnBeforeStartPointSelectionElementsChanged();
                    }
                    //Write new value
                    this._StartPointSelectionElements = value;
                    //Update dependencies
                    this.OnStartPointSelectionElementsChanged();
                }
            }
        }

        private void OnBeforeStartPointSelectionElementsChanged()
        {
            this.StartPointSelectionElements.CollectionChanged -= this.StartPointSelectionElements_CollectionChanged;
        }

        /// <summary>
        /// Existing entries get the shared license updater here, but SubChildrenChanged is attached
        /// only to entries that later arrive through CollectionChanged.
        /// </summary>
        private void OnStartPointSelectionElementsChanged()
        {
            //Raise property logging
            this.RaisePropertyChanged("StartPointSelectionElements");
            //Update dependencies
            if (this.StartPointSelectionElements != null)
            {
                this.StartPointSelectionElements.CollectionChanged += this.StartPointSelectionElements_CollectionChanged;

                //license check
                foreach (ITreeElementItem treeElementItem in this.StartPointSelectionElements)
                {
                    treeElementItem.VisibleStateUpdater = this.licenseVisibleStateUpdater;
                }
            }
        }
        /// <summary>
        /// Set by GetTreeMember resolution or from the view; any non-null value set while an anchor
        /// exists overwrites that anchor's TimeRefreshMode.
        /// </summary>
        public ITreeElementItem StartPointSelectedElement
        {
            get
            {
                return this._StartPointSelectedElement;
            }
            set
            {
                if (!object.ReferenceEquals(this._StartPointSelectedElement, value))
                {
                    if (this._StartPointSelectedElement != null)
                    {
                        //Save old value
                        this.OnBeforeStartPointSelectedElementChanged();
                    }
                    //Write new value
                    this._StartPointSelectedElement = value;
                    //Update dependencies
                    this.OnStartPointSelectedElementChanged();
                }
            }
        }

        /// <summary>
        /// The type checks form an else chain, so only one handler is removed, matching the one
        /// OnStartPointSelectedElementChanged attached for that type.
        /// </summary>
        private void OnBeforeStartPointSelectedElementChanged()
        {
            {
                CustomTreeElementItem tItemBefore = this.StartPointSelectedElement as CustomTreeElementItem;
                if (tItemBefore != null)
                {
                    tItemBefore.CustomTimestampChanged -= this.CustomTreeElementItem_CustomTimestampChanged_Start;
                }
                else
                {
                    DurationTreeElementItem dItemBefore = this.StartPointSelectedElement as DurationTreeElementItem;
                    if (dItemBefore != null)
                    {
                        dItemBefore.DurationTimeChanged -= this.DurationTreeElementItem_DurationTimeChanged_Start;
                    }
                    else
                    {
                        TimeOffsetTreeElementItem oItemBefore = this.StartPointSelectedElement as TimeOffsetTreeElementItem;
                        if (oItemBefore != null)
                        {
                            oItemBefore.TimeOffsetChanged -= this.TimeOffsetTreeElementItem_TimeOffsetChanged_Start;
                        }
                        else
                        {
                            TriggerGroupOffsetTreeItem gItemBefore = this.StartPointSelectedElement as TriggerGroupOffsetTreeItem;
                            if (gItemBefore != null)
                            {
                                gItemBefore.TriggerGroupOffsetChanged -= this.TgoTItem_TriggerGroupOffsetChanged_Start;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the entry type to the anchor's refresh mode: custom to Explicit, duration to
        /// Duration, offset to ParentTimeOffset, and every other type to RelatedMember.
        /// </summary>
        private void OnStartPointSelectedElementChanged()
        {
            {
                this.RaisePropertyChanged("StartPointSelectedElement");
                AnchorTimeBase selectedMember = this.AnchorTimestampMember;
                // Nothing is written to the anchor while either side is null; this is how clearing
                // the selection leaves the anchor's mode untouched.
                if (this.StartPointSelectedElement != null && selectedMember != null)
                {
                    {
                        ITreeElementItem newSelectedItem = this.StartPointSelectedElement;
                        CustomTreeElementItem tItemNew = newSelectedItem as CustomTreeElementItem;
                        if (tItemNew != null)
                        {
                            selectedMember.TimeRefreshMode = TimeRefreshMode.Explicit;
                            // The event is hooked before the value is pushed in, and the value
                            // comes from the anchor, so the entry shows the anchor's current
                            // timestamp.
                            tItemNew.CustomTimestampChanged += this.CustomTreeElementItem_CustomTimestampChanged_Start;
                            this._refreshCustomTimestampItemValue_Start();
                        }
                        else
                        {
                            DurationTreeElementItem dItemNew = newSelectedItem as DurationTreeElementItem;
                            if (dItemNew != null)
                            {
                                selectedMember.TimeRefreshMode = TimeRefreshMode.Duration;
                                dItemNew.DurationTimeChanged += this.DurationTreeElementItem_DurationTimeChanged_Start;
                                this._refreshDurationTimeItemValue_Start();
                            }
                            else
                            {
                                TimeOffsetTreeElementItem oItemNew = newSelectedItem as TimeOffsetTreeElementItem;
                                if (oItemNew != null)
                                {
                                    selectedMember.TimeRefreshMode = TimeRefreshMode.ParentTimeOffset;
                                    oItemNew.TimeOffsetChanged += this.TimeOffsetTreeElementItem_TimeOffsetChanged_Start;
                                    this._refreshTimeOffsetItemValue_Start();
                                }
                                else
                                {
                                    // The member and trigger-group checks below are independent: a
                                    // member entry also sets ConnectedTimeMember, and a
                                    // trigger-group entry hooks its offset event and receives the
                                    // anchor's current offset.
                                    selectedMember.TimeRefreshMode = TimeRefreshMode.RelatedMember;
                                    {
                                        MemberTreeElementItem mItemNew = this.StartPointSelectedElement as MemberTreeElementItem;
                                        if (mItemNew != null)
                                        {
                                            selectedMember.ConnectedTimeMember = mItemNew.ReferencedMember;
                                        }
                                    }
                                    {
                                        TriggerGroupOffsetTreeItem gItemNew = this.StartPointSelectedElement as TriggerGroupOffsetTreeItem;
                                        if (gItemNew != null)
                                        {
                                            gItemNew.TriggerGroupOffsetChanged += this.TgoTItem_TriggerGroupOffsetChanged_Start;
                                            this._refreshTriggerGroupOffsetItemValue_Start();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turning this off does not reset UseRefData; it only makes later attempts to turn
        /// UseRefData on fail.
        /// </summary>
        public bool CanUseRefData
        {
            get
            {
                return this._CanUseRefData;
            }
            set
            {
                if (this._CanUseRefData != value)
                {
                    //Write new value
                    this._CanUseRefData = value;
                    //Update dependencies
                    this.OnCanUseRefDataChanged();
                }
            }
        }

        private void OnCanUseRefDataChanged()
        {
            this.RaisePropertyChanged("CanUseRefData");
        }

        public bool UseRefData
        {
            get
            {
                return this._UseRefData;
            }
            set
            {
                // Example: with CanUseRefData false, setting UseRefData to true is dropped and no
                // change is raised, while setting it to false is accepted.
                if (this._UseRefData != value && this.ValidateUseRefData(value))
                {
                    //Write new value
                    this._UseRefData = value;
                    //Update dependencies
                    this.OnUseRefDataChanged();
                }
            }
        }

        /// <summary>
        /// Turning the flag off always passes; turning it on passes only when CanUseRefData is
        /// true.
        /// </summary>
        protected virtual bool ValidateUseRefData(bool newValue)
        {
            if (newValue)
            {
                return this.CanUseRefData;
            }
            return true;
        }

        protected virtual void OnUseRefDataChanged()
        {
            this.RaisePropertyChanged("UseRefData");
        }

        // Methods
        protected static ITreeElementItem GetTreeMember(ObservableCollection<ITreeElementItem> selectableTree, TimeRefreshMode? timeRefreshMode, MeasurementMemberBase relatedMember)
        {
            // With no related member, the refresh mode picks the first entry of the matching type
            // for NoTime, ParentTimeOffset or Duration, and falls back to the first custom entry
            // when the mode is null, unmatched or its entry is missing. Example: Duration mode
            // with no DurationTreeElementItem in the list yields the custom entry. With a related
            // member the mode is ignored.
            if (relatedMember == null)
            {
                TimeRefreshMode? nullable = timeRefreshMode;
                TimeRefreshMode noEnd = TimeRefreshMode.NoTime;
                // Spelled-out lifted equality: true only when the mode has a value equal to
                // NoTime, so a null mode never matches.
                if (((nullable.GetValueOrDefault() == noEnd) ? (nullable != null) : false))
                {
                    NoEndTreeElementItem e = selectableTree.OfType<NoEndTreeElementItem>().FirstOrDefault<NoEndTreeElementItem>();
                    if (e != null)
                    {
                        return e;
                    }
                }
                nullable = timeRefreshMode;
                TimeRefreshMode timeOffset = TimeRefreshMode.ParentTimeOffset;
                if (((nullable.GetValueOrDefault() == timeOffset) ? (nullable != null) : false))
                {
                    TimeOffsetTreeElementItem toI = selectableTree.OfType<TimeOffsetTreeElementItem>().FirstOrDefault<TimeOffsetTreeElementItem>();
                    if (toI != null)
                    {
                        return toI;
                    }
                }
                nullable = timeRefreshMode;
                TimeRefreshMode duration = TimeRefreshMode.Duration;
                if (((nullable.GetValueOrDefault() == duration) ? (nullable != null) : false))
                {
                    DurationTreeElementItem dI = selectableTree.OfType<DurationTreeElementItem>().FirstOrDefault<DurationTreeElementItem>();
                    if (dI != null)
                    {
                        return dI;
                    }
                }
                CustomTreeElementItem cI = selectableTree.OfType<CustomTreeElementItem>().FirstOrDefault<CustomTreeElementItem>();
                if (cI != null)
                {
                    return cI;
                }
            }
            else
            {
                // Only top-level entries that are MemberTreeElementItem are asked, in list order;
                // the first non-null answer is returned.
                foreach (ITreeElementItem treeElementItem in selectableTree)
                {
                    MemberTreeElementItem memberTElementItemBefore = treeElementItem as MemberTreeElementItem;
                    if (memberTElementItemBefore != null)
                    {
                        MemberTreeElementItem memberTElementItem = memberTElementItemBefore.GetTreeMember(relatedMember);
                        if (memberTElementItem != null)
                        {
                            return memberTElementItem;
                        }
                    }
                }
            }
            // Null when nothing matches, such as a related member with no entry yet or a list
            // without a custom entry; the setter then clears the selection.
            return null;
        }

        /// <summary>
        /// Order: layer member, then the anchor, which unhooks its five events and the selected
        /// entry's event, then the project, which unhooks project and marker-container events and
        /// removes chart, marker and trigger-group entries. The disposed flag prevents a second
        /// pass.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Setting the layer member to null does not clear the anchor, hence the
                    // explicit null assignment that follows.
                    this.LayerTimestampMember = null;
                    this.AnchorTimestampMember = null;
                    this.ScopeProject = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A new connected member on the anchor re-resolves the selected entry.
        /// </summary>
        private void AnchorTimestampMember_ConnectedTimeMemberChanged(object sender, EventArgs e)
        {
            this._UpdateStartPointSelectedElement();
        }

        private void StartPointSelectionElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // RefreshSelection depends only on the action, the anchor and the list contents, so
            // running it before the new items are wired does not change its result.
            this.RefreshSelection(e);
            if (e.NewItems != null)
            {
                foreach (ITreeElementItem newItem in e.NewItems)
                {
                    // Every entry added after construction shares the same updater instance, so a
                    // single license state change reaches all of them.
                    newItem.VisibleStateUpdater = this.licenseVisibleStateUpdater;
                    newItem.SubChildrenChanged += this.NewItem_SubChildrenChanged;
                }
            }
            if (e.OldItems != null)
            {
                // Removed entries release the handler attached when they were added.
                foreach (object oldItem in e.OldItems)
                {
                    ((ITreeElementItem)oldItem).SubChildrenChanged -= this.NewItem_SubChildrenChanged;
                }
            }
        }

        /// <summary>
        /// Changes inside an entry's children go through the same Add-only re-resolution as
        /// top-level changes.
        /// </summary>
        private void NewItem_SubChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RefreshSelection(e);
        }

        protected override void OnLayerControlLicenseStateChanged()
        {
            base.OnLayerControlLicenseStateChanged();
            // The updater is null until the constructor body assigns it, so this guards a call
            // made before that point.
            if (this.licenseVisibleStateUpdater != null)
            {
                this.licenseVisibleStateUpdater.LayerControlLicenseState = base.LayerControlLicenseState;
            }
            // Once the shared updater holds the new state, each top-level entry is asked to
            // rebuild its visuals.
            this._RefreshFullVisuals(this.StartPointSelectionElements);
        }

        protected void _RefreshFullVisuals(ObservableCollection<ITreeElementItem> treeElementItems)
        {
            if (treeElementItems != null)
            {
                foreach (ITreeElementItem treeMember in treeElementItems)
                {
                    treeMember.UpdateFullVisual();
                }
            }
        }

        /// <summary>
        /// Acts only on adds, only when the anchor is connected to a member, and only while nothing
        /// or a member entry is selected. Example: an anchor connected to a chart whose entry is
        /// not yet in the list resolves to null; when that chart's entry is inserted later, this
        /// re-run finds and selects it.
        /// </summary>
        private void RefreshSelection(NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                if (this.AnchorTimestampMember != null)
                {
                    if (this.AnchorTimestampMember.ConnectedTimeMember != null)
                    {
                        // Re-resolving only while a member item or nothing is selected keeps a
                        // custom, offset or duration choice from being replaced.
                        if (this.StartPointSelectedElement == null || this.StartPointSelectedElement is MemberTreeElementItem)
                        {
                            this._UpdateStartPointSelectedElement();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nested changes are filtered to trigger groups; other nested members are ignored here.
        /// </summary>
        protected virtual void ScopeProject_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (MeasurementMemberBase added in e.Added)
                {
                    TriggerGroup triggerGroup = added as TriggerGroup;
                    if (triggerGroup != null)
                    {
                        this.addedTriggerGroup(triggerGroup);
                    }
                }
            }
            if (e.Removed != null)
            {
                foreach (MeasurementMemberBase removed in e.Removed)
                {
                    TriggerGroup triggerGroup = removed as TriggerGroup;
                    if (triggerGroup != null)
                    {
                        this.removedTriggerGroup(triggerGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Direct project members: charts and marker containers get entries, and other types are
        /// ignored.
        /// </summary>
        private void ScopeProject_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (MeasurementMemberBase added in e.Added)
                {
                    Chart chart = added as Chart;
                    if (chart != null)
                    {
                        this.addedChart(chart);
                    }
                    else
                    {
                        MarkerContainer container = added as MarkerContainer;
                        if (container != null)
                        {
                            this.addedMarkerContainer(container);
                        }
                    }
                }
            }
            if (e.Removed != null)
            {
                foreach (MeasurementMemberBase removed in e.Removed)
                {
                    MarkerContainer container = removed as MarkerContainer;
                    if (container != null)
                    {
                        this.removedMarkerContainer(container);
                    }
                    else
                    {
                        Chart chart = removed as Chart;
                        if (chart != null)
                        {
                            this.removedChart(chart);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only TimeMarker members of the container are mirrored; other content is skipped.
        /// </summary>
        private void MarkerContainer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (TimeMarker tm in e.Added.OfType<TimeMarker>())
                {
                    this.addedTimeMarker(tm);
                }
            }
            if (e.Removed != null)
            {
                foreach (TimeMarker tm in e.Removed.OfType<TimeMarker>())
                {
                    this.removedTimeMarker(tm);
                }
            }
        }

        /// <summary>
        /// Hooks the container first, then adds entries for markers it already holds, so both
        /// existing and later markers end up in the list.
        /// </summary>
        protected virtual void addedMarkerContainer(MarkerContainer markerContainer)
        {
            ((MeasurementMemberContainerBase)markerContainer).MemberContentChanged += this.MarkerContainer_MemberContentChanged;
            foreach (TimeMarker tm in ((MeasurementMemberContainerBase)markerContainer).GetSubMember<TimeMarker>())
            {
                this.addedTimeMarker(tm);
            }
        }

        /// <summary>
        /// Reverse of addedMarkerContainer: unhook, then remove the entries of the markers still in
        /// the container.
        /// </summary>
        protected virtual void removedMarkerContainer(MarkerContainer markerContainer)
        {
            ((MeasurementMemberContainerBase)markerContainer).MemberContentChanged -= this.MarkerContainer_MemberContentChanged;
            foreach (TimeMarker tm in ((MeasurementMemberContainerBase)markerContainer).GetSubMember<TimeMarker>())
            {
                this.removedTimeMarker(tm);
            }
        }

        /// <summary>
        /// Insertion index used when no chart or marker entry exists. It equals the number of fixed
        /// entries created by initBaseLists, so a derived list with more fixed entries needs a
        /// matching override; Insert throws ArgumentOutOfRangeException if the list holds fewer
        /// items than this value.
        /// </summary>
        protected virtual int SmallestMemberIndex
        {
            get
            {
                return 3;
            }
        }

        protected virtual void addedTimeMarker(TimeMarker timeMarker)
        {
            this.addedTimeMarker(this.StartPointSelectionElements, this.SmallestMemberIndex, timeMarker);
        }

        /// <summary>
        /// Places the new marker entry after the last marker entry, else after the last chart
        /// entry, else at smallestMemberIndex. Example: with custom, offset, duration, chart A and
        /// chart B in the list, the first marker goes to index 5 and a second to index 6, still
        /// ahead of trigger-group entries appended at the end.
        /// </summary>
        protected void addedTimeMarker(ObservableCollection<ITreeElementItem> treeElementItems, int smallestMemberIndex, TimeMarker timeMarker)
        {
            ITreeElementItem referenceItem = null;
            {
                MarkerTreeItem referenceMarkerTreeItem = treeElementItems.OfType<MarkerTreeItem>().LastOrDefault<MarkerTreeItem>();
                if (referenceMarkerTreeItem != null)
                {
                    referenceItem = (ITreeElementItem)referenceMarkerTreeItem;
                }
            }
            int indexOf = smallestMemberIndex;
            if (referenceItem == null)
            {
                LayerChartTreeItem referenceChartTreeItem = treeElementItems.OfType<LayerChartTreeItem>().LastOrDefault<LayerChartTreeItem>();
                if (referenceChartTreeItem != null)
                {
                    referenceItem = (ITreeElementItem)referenceChartTreeItem;
                }
            }
            if (referenceItem != null)
            {
                // Adding one puts the new entry directly after the reference entry.
                indexOf = (treeElementItems.IndexOf(referenceItem) + 1);
            }
            // Duplicates are not checked: adding the same marker twice creates two entries, and
            // removedTimeMarker removes both.
            treeElementItems.Insert(indexOf, (ITreeElementItem)new MarkerTreeItem(timeMarker));
        }

        protected virtual void removedTimeMarker(TimeMarker timeMarker)
        {
            this.removedTimeMarker(this.StartPointSelectionElements, timeMarker);
        }

        protected void removedTimeMarker(ObservableCollection<ITreeElementItem> treeElementItems, TimeMarker timeMarker)
        {
            if (treeElementItems != null && timeMarker != null)
            {
                // ToList takes a snapshot, because removing from the collection while enumerating
                // it would throw InvalidOperationException.
                foreach (MarkerTreeItem mti in treeElementItems.OfType<MarkerTreeItem>().Where<MarkerTreeItem>((MarkerTreeItem x) => (x.ReferencedMember == timeMarker)).ToList<MarkerTreeItem>())
                {
                    treeElementItems.Remove(mti);
                }
            }
        }

        protected virtual void addedChart(Chart chart)
        {
            this.addedChart(this.StartPointSelectionElements, this.SmallestMemberIndex, chart);
        }

        protected void addedChart(ObservableCollection<ITreeElementItem> treeElementItems, int smallestMemberIndex, Chart chart)
        {
            if (treeElementItems != null && chart != null)
            {
                // Event charts get no entry, so removedChart finds nothing for them.
                if (chart is EventChart)
                {
                    return;
                }
                int indexOf = smallestMemberIndex;
                // New chart entries go after the last chart entry, so they stay ahead of marker
                // entries. Example: custom, offset, duration and marker M put the first chart at
                // index 3 and move M to index 4.
                LayerChartTreeItem referenceChartTreeItem = treeElementItems.OfType<LayerChartTreeItem>().LastOrDefault<LayerChartTreeItem>();
                if (referenceChartTreeItem != null)
                {
                    indexOf = (treeElementItems.IndexOf(referenceChartTreeItem) + 1);
                }
                treeElementItems.Insert(indexOf, (ITreeElementItem)new LayerChartTreeItem(chart));
            }
        }

        protected virtual void removedChart(Chart chart)
        {
            this.removedChart(this.StartPointSelectionElements, chart);
        }

        protected void removedChart(ObservableCollection<ITreeElementItem> treeElementItems, Chart chart)
        {
            if (treeElementItems != null && chart != null)
            {
                // Every entry for the chart is removed, and each has its ReferencedMember cleared
                // first.
                foreach (LayerChartTreeItem lti in treeElementItems.OfType<LayerChartTreeItem>().Where<LayerChartTreeItem>((LayerChartTreeItem x) => (x.ReferencedMember == chart)).ToList<LayerChartTreeItem>())
                {
                    lti.ReferencedMember = null;
                    treeElementItems.Remove(lti);
                }
            }
        }

        protected virtual void addedTriggerGroup(TriggerGroup triggerGroup)
        {
            // Appended at the end, after all chart and marker entries; the list must already
            // exist, since there is no null check here.
            this.StartPointSelectionElements.Add((ITreeElementItem)new TriggerGroupOffsetTreeItem(triggerGroup, true));
        }

        protected virtual void removedTriggerGroup(TriggerGroup triggerGroup)
        {
            this.removedTriggerGroup(this.StartPointSelectionElements, triggerGroup);
        }

        protected void removedTriggerGroup(ObservableCollection<ITreeElementItem> treeElementItems, TriggerGroup triggerGroup)
        {
            if (treeElementItems != null && triggerGroup != null)
            {
                // Same snapshot-then-remove pattern as removedChart.
                foreach (TriggerGroupOffsetTreeItem tgoI in treeElementItems.OfType<TriggerGroupOffsetTreeItem>().Where<TriggerGroupOffsetTreeItem>((TriggerGroupOffsetTreeItem x) => (x.ReferencedMember == triggerGroup)).ToList<TriggerGroupOffsetTreeItem>())
                {
                    tgoI.ReferencedMember = null;
                    treeElementItems.Remove(tgoI);
                }
            }
        }

        /// <summary>
        /// These four handlers copy anchor values into the selected entry; the four after them copy
        /// entry values back into the anchor.
        /// </summary>
        private void AnchorTimestampMember_TriggerGroupOffsetChanged(object sender, EventArgs e)
        {
            this._refreshTriggerGroupOffsetItemValue_Start();
        }

        private void AnchorTimestampMember_DurationLengthChanged(object sender, EventArgs e)
        {
            this._refreshDurationTimeItemValue_Start();
        }

        private void AnchorTimestampMember_TimeOffsetChanged(object sender, EventArgs e)
        {
            this._refreshTimeOffsetItemValue_Start();
        }

        private void AnchorTimestampMember_AnchorTimestampChanged(object sender, EventArgs e)
        {
            this._refreshCustomTimestampItemValue_Start();
        }

        /// <summary>
        /// Entry-to-anchor direction, attached only while that entry is selected, by
        /// OnStartPointSelectedElementChanged.
        /// </summary>
        private void TgoTItem_TriggerGroupOffsetChanged_Start(object sender, EventArgs e)
        {
            this._RefreshAnchorTimestampMember_TriggerGroupOffset();
        }

        private void CustomTreeElementItem_CustomTimestampChanged_Start(object sender, EventArgs e)
        {
            this._RefreshAnchorTimestampMember_CustomTimestamp();
        }

        private void DurationTreeElementItem_DurationTimeChanged_Start(object sender, EventArgs e)
        {
            this._RefreshAnchorTimestampMember_DurationLength();
        }

        private void TimeOffsetTreeElementItem_TimeOffsetChanged_Start(object sender, EventArgs e)
        {
            this._RefreshAnchorTimestampMember_TimeOffset();
        }

        /// <summary>
        /// Each copy helper does nothing unless an anchor exists and the selected entry has the
        /// matching type, so an event for a mode that is not selected is ignored.
        /// </summary>
        private void _refreshTriggerGroupOffsetItemValue_Start()
        {
            if (this.AnchorTimestampMember != null)
            {
                TriggerGroupOffsetTreeItem gItem = this.StartPointSelectedElement as TriggerGroupOffsetTreeItem;
                if (gItem != null)
                {
                    gItem.TriggerGroupOffset = this.AnchorTimestampMember.TriggerGroupOffset;
                }
            }
        }

        private void _refreshDurationTimeItemValue_Start()
        {
            if (this.AnchorTimestampMember != null)
            {
                DurationTreeElementItem dItem = this.StartPointSelectedElement as DurationTreeElementItem;
                if (dItem != null)
                {
                    dItem.DurationTime = this.AnchorTimestampMember.DurationLength;
                }
            }
        }

        private void _refreshTimeOffsetItemValue_Start()
        {
            if (this.AnchorTimestampMember != null)
            {
                TimeOffsetTreeElementItem oItem = this.StartPointSelectedElement as TimeOffsetTreeElementItem;
                if (oItem != null)
                {
                    oItem.TimeOffset = this.AnchorTimestampMember.TimeOffset;
                }
            }
        }

        private void _refreshCustomTimestampItemValue_Start()
        {
            if (this.AnchorTimestampMember != null)
            {
                CustomTreeElementItem tItem = this.StartPointSelectedElement as CustomTreeElementItem;
                if (tItem != null)
                {
                    tItem.CustomTimestamp = this.AnchorTimestampMember.AnchorTimestamp;
                }
            }
        }

        /// <summary>
        /// Reverse of the helpers above: the selected entry's value is written to the anchor
        /// property of the same kind.
        /// </summary>
        private void _RefreshAnchorTimestampMember_TriggerGroupOffset()
        {
            if (this.AnchorTimestampMember != null)
            {
                TriggerGroupOffsetTreeItem gItem = this.StartPointSelectedElement as TriggerGroupOffsetTreeItem;
                if (gItem != null)
                {
                    this.AnchorTimestampMember.TriggerGroupOffset = gItem.TriggerGroupOffset;
                }
            }
        }

        private void _RefreshAnchorTimestampMember_DurationLength()
        {
            if (this.AnchorTimestampMember != null)
            {
                DurationTreeElementItem dItem = this.StartPointSelectedElement as DurationTreeElementItem;
                if (dItem != null)
                {
                    this.AnchorTimestampMember.DurationLength = dItem.DurationTime;
                }
            }
        }

        private void _RefreshAnchorTimestampMember_TimeOffset()
        {
            if (this.AnchorTimestampMember != null)
            {
                TimeOffsetTreeElementItem oItem = this.StartPointSelectedElement as TimeOffsetTreeElementItem;
                if (oItem != null)
                {
                    this.AnchorTimestampMember.TimeOffset = oItem.TimeOffset;
                }
            }
        }

        private void _RefreshAnchorTimestampMember_CustomTimestamp()
        {
            if (this.AnchorTimestampMember != null)
            {
                CustomTreeElementItem tItem = this.StartPointSelectedElement as CustomTreeElementItem;
                if (tItem != null)
                {
                    this.AnchorTimestampMember.AnchorTimestamp = tItem.CustomTimestamp;
                }
            }
        }

        /// <summary>
        /// Runs from the constructor, before any derived constructor body, so an override cannot
        /// rely on fields set in that body. The three fixed entries occupy indexes 0 to 2, which is
        /// why SmallestMemberIndex returns 3.
        /// </summary>
        protected virtual void initBaseLists()
        {
            this.StartPointSelectionElements = new ObservableCollection<ITreeElementItem>(new ITreeElementItem[]
            {
                new CustomTreeElementItem(),
                new TimeOffsetTreeElementItem(),
                new DurationTreeElementItem()
            });
        }
    }
}
