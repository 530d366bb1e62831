/*
 * Keeps a chart layer's X and Y acquisition choices in step with the model. UsedAcquisitions lists
 * one container per Sequence in the project's data pool. Choosing a container, from a list or by
 * drag and drop, writes its acquisition into the AcquisitionInterpreter of the same usage under
 * the layer's RefDataCollector. In the other direction, interpreters that are added or change
 * their acquisition push it back into SelectedX/SelectedYAcquisition. Event subscriptions on the
 * layer, its collectors and their interpreters are attached when the layer member is set and
 * detached before it changes, so the before/after overrides must run as a pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    public class LayerDataVM : DataVM
    {
        /// <summary>
        /// CanUseRefData is set first. RefreshRefDataState then sets UseRefData to true exactly
        /// when the layer already holds a RefDataCollector, so a layer loaded with reference data
        /// opens in that mode.
        /// </summary>
        public LayerDataVM(ChartLayer layerTimestampMember, ScopeProjectBase project)
            : base(layerTimestampMember, project)
        {
            this.CanUseRefData = true;
            this.RefreshRefDataState();
        }

        /// <summary>
        /// Returns null when the layer member is not a ChartLayer, for example a plain timestamp
        /// member.
        /// </summary>
        public ChartLayer chartLayer { get { return LayerTimestampMember as ChartLayer; } }

        #region [Properties]

        #region [UsedAcquisitions]

        /// <summary>
        /// Starts with one empty container (see initBaseLists) followed by a container per
        /// Sequence. Lookups elsewhere match entries by reference equality on Acquisition, so a
        /// Sequence with no container here cannot be selected.
        /// </summary>
        private ObservableCollection<AcquisitionContainerVM> _UsedAcquisitions;
        public ObservableCollection<AcquisitionContainerVM> UsedAcquisitions
        {
            get { return _UsedAcquisitions; }
            set
            {
                if (_UsedAcquisitions != value)
                {
                    _UsedAcquisitions = value;
                    OnUsedAcquisitionsChanged();
                }
            }
        }
        private void OnUsedAcquisitionsChanged()
        {
            this.RaisePropertyChanged("UsedAcquisitions");
        }
        #endregion

        #region [SelectedYAcquisition]
        /// <summary>
        /// The setter's inequality check also ends the round trip: the model write in
        /// updateAcquisition can come back through refreshSelectedAcquisition with the same
        /// container and stop here.
        /// </summary>
        private AcquisitionContainerVM _SelectedYAcquisition;
        public AcquisitionContainerVM SelectedYAcquisition
        {
            get { return _SelectedYAcquisition; }
            set
            {
                if (_SelectedYAcquisition != value)
                {
                    _SelectedYAcquisition = value;
                    OnSelectedYAcquisitionChanged();
                }
            }
        }
        private void OnSelectedYAcquisitionChanged()
        {
            this.RaisePropertyChanged("SelectedYAcquisition");
            // Runs after the property notification, so bound views already show the new choice
            // when the model is updated.
            this.updateAcquisition(DataUsage.Y, this.SelectedYAcquisition);
        }
        #endregion
        #region [SelectedXAcquisition]

        private AcquisitionContainerVM _SelectedXAcquisition;
        public AcquisitionContainerVM SelectedXAcquisition
        {
            get { return _SelectedXAcquisition; }
            set
            {
                if (_SelectedXAcquisition != value)
                {
                    _SelectedXAcquisition = value;
                    OnSelectedXAcquisitionChanged();
                }
            }
        }
        private void OnSelectedXAcquisitionChanged()
        {
            this.RaisePropertyChanged("SelectedXAcquisition");
            this.updateAcquisition(DataUsage.X, this.SelectedXAcquisition);
        }

        #endregion
        #region [UseXAcquisition]

        /// <summary>
        /// Computed by RefreshXAcquisitionState. It is true only when the chart that contains this
        /// layer is an XYChart.
        /// </summary>
        private bool _UseXAcquisition;
        public bool UseXAcquisition
        {
            get { return _UseXAcquisition; }
            set
            {
                if (_UseXAcquisition != value)
                {
                    _UseXAcquisition = value;
                    OnUseXAcquisitionChanged();
                }
            }
        }
        private void OnUseXAcquisitionChanged()
        {
            this.RaisePropertyChanged("UseXAcquisition");
        }
        #endregion

        #region [XDragDropCommand]

        private System.Windows.Input.ICommand _XDragDropCommand;
        public System.Windows.Input.ICommand XDragDropCommand
        {
            // Created lazily on first access and then reused, so bindings always see the same
            // command instance.
            get { if (_XDragDropCommand == null) { _XDragDropCommand = new RelayCommand(OnXDragDropCommand); }; return _XDragDropCommand; }
        }
        private void OnXDragDropCommand(object args)
        {
            // A failed cast gives null, which FindAcquisitionContainer treats as no match. A
            // rejected drop therefore keeps the current X selection.
            AcquisitionContainerVM selectedAcquisition = this.FindAcquisitionContainer(args as System.Windows.DragEventArgs);
            if (selectedAcquisition != null)
            {
                this.SelectedXAcquisition = selectedAcquisition;
            }
        }
        #endregion
        #region [YDragDropCommand]

        private System.Windows.Input.ICommand _YDragDropCommand;
        public System.Windows.Input.ICommand YDragDropCommand
        {
            get { if (_YDragDropCommand == null) { _YDragDropCommand = new RelayCommand(OnYDragDropCommand); }; return _YDragDropCommand; }
        }
        private void OnYDragDropCommand(object args)
        {
            System.Windows.DragEventArgs e = args as System.Windows.DragEventArgs;
            if (e != null)
            {
                AcquisitionContainerVM selectedAcquisition = this.FindAcquisitionContainer(e);
                if (selectedAcquisition != null)
                {
                    this.SelectedYAcquisition = selectedAcquisition;
                }
            }
        }

        #endregion
        #region [AcquisitionDragEnterCommand]

        private System.Windows.Input.ICommand _AcquisitionDragEnterCommand;
        public System.Windows.Input.ICommand AcquisitionDragEnterCommand
        {
            // Enter and over share one handler, so the cursor feedback stays the same for as long
            // as the pointer hovers.
            get { if (_AcquisitionDragEnterCommand == null) { _AcquisitionDragEnterCommand = new RelayCommand(OnAcquisitionDragEnterCommand); }; return _AcquisitionDragEnterCommand; }
        }
        private void OnAcquisitionDragEnterCommand(object args)
        {
            System.Windows.DragEventArgs e = args as System.Windows.DragEventArgs;
            if (e != null)
            {
                this.HandleAcquisitionDragEnter_DragOver(e);
            }
        }
        #endregion
        #region [AcquisitionDragOverCommand]

        private System.Windows.Input.ICommand _AcquisitionDragOverCommand;


        public System.Windows.Input.ICommand AcquisitionDragOverCommand
        {
            get { if (_AcquisitionDragOverCommand == null) { _AcquisitionDragOverCommand = new RelayCommand(OnAcquisitionDragOverCommand); }; return _AcquisitionDragOverCommand; }
        }
        private void OnAcquisitionDragOverCommand(object args)
        {
            System.Windows.DragEventArgs e = args as System.Windows.DragEventArgs;
            if (e != null)
            {
                this.HandleAcquisitionDragEnter_DragOver(e);
            }
        }
        #endregion

        #endregion
        #region [Methods]

        /// <summary>
        /// Maps an interpreter's acquisition to its container. If no container wraps that
        /// acquisition, FirstOrDefault yields null and the selection for that usage is cleared.
        /// Example: an interpreter with Usage Y and acquisition S makes SelectedYAcquisition the
        /// container holding S. Usages other than X and Y are ignored.
        /// </summary>
        private void refreshSelectedAcquisition(AcquisitionInterpreter acquisitionInterpreter)
        {
            switch (acquisitionInterpreter.Usage)
            {

                case DataUsage.X:
                    this.SelectedXAcquisition = this.UsedAcquisitions.FirstOrDefault(x => x.Acquisition == acquisitionInterpreter.Acquisition);
                    break;
                case DataUsage.Y:
                    this.SelectedYAcquisition = this.UsedAcquisitions.FirstOrDefault(x => x.Acquisition == acquisitionInterpreter.Acquisition);
                    break;
            }
        }

        /// <summary>
        /// Nothing changes while the project or the layer is null. If no chart contains the layer,
        /// chart is null and "null is XYChart" is false, so the X choice is hidden.
        /// </summary>
        private void RefreshXAcquisitionState()
        {
            if (this.ScopeProject != null && this.LayerTimestampMember != null)
            {
                Chart chart = this.ScopeProject.GetSubMember<Chart>().FirstOrDefault(x => x.Contains(this.LayerTimestampMember, false));
                this.UseXAcquisition = chart is XYChart;
            }
        }

        /// <summary>
        /// Writes only when the layer is a ChartLayer that already has a RefDataCollector. It takes
        /// the first interpreter with the matching usage. If there is none, it creates one, setting
        /// the acquisition before AddMember so that add-handlers see it complete. A null selection
        /// leaves the model as it is, so clearing a selection never removes an interpreter.
        /// </summary>
        private void updateAcquisition(DataUsage usage, AcquisitionContainerVM selectedAcquisition)
        {
            if (this.LayerTimestampMember is ChartLayer)
            {
                RefDataCollector refDataCollector = this.LayerTimestampMember.FirstOrDefault<RefDataCollector>();
                if (refDataCollector != null)
                {
                    AcquisitionInterpreter foundUsageAcqInterpreter = refDataCollector.GetSubMember<AcquisitionInterpreter>(delegate (AcquisitionInterpreter x) { return (x.Usage == usage); }).FirstOrDefault();
                    if (selectedAcquisition != null)
                    {
                        if (foundUsageAcqInterpreter == null)
                        {
                            foundUsageAcqInterpreter = new AcquisitionInterpreter { Usage = usage };
                            foundUsageAcqInterpreter.Acquisition = selectedAcquisition.Acquisition;
                            refDataCollector.AddMember(foundUsageAcqInterpreter);
                        }
                        else
                        {
                            foundUsageAcqInterpreter.Acquisition = selectedAcquisition.Acquisition;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Parses target-browser XML into a new data-pool sequence. Every Symbol's Name is
        /// collected. The file path and the first record come from the first symbol whose TargetId
        /// resolves to an IoT file input source that has at least one record. The sequence is
        /// created from these values, and the first returned sequence, or null, is the result.
        /// Malformed XML makes XDocument.Parse throw; FindAcquisitionContainer catches that.
        /// </summary>
        private IotFileSequence CreateTBAcquisitions(string dragText)
        {
            string filePath = string.Empty;
            TwinCAT.Scope2.Communications.TargetDefinitions.RecordTimeRange timeRange = null;
            List<string> plcSymbolList = new List<string>();
            System.Xml.Linq.XElement xElement = System.Xml.Linq.XDocument.Parse(dragText).Root;
            var targetDefinitionCollection = new TwinCAT.Scope2.Communications.TargetDefinitions.TargetDefinitionCollection(xElement);

            foreach (var subelements in xElement.Elements("Symbols"))
            {
                foreach (var subelement in subelements.Elements("Symbol"))
                {
                    var name = subelement.Elements("Name").FirstOrDefault();
                    if (name != null)
                    {
                        plcSymbolList.Add(name.Value);
                    }
                    // Once a file path has been found, later symbols still add their names but are
                    // no longer checked for a source. A source with an empty FilePath does not end
                    // the search.
                    if (string.IsNullOrEmpty(filePath))
                    {
                        var id = subelement.Attributes("TargetId").FirstOrDefault();
                        if (id != null && int.TryParse(id.Value, out int result) && targetDefinitionCollection.ContainsKey(result))
                        {
                            TwinCAT.Scope2.Communications.TargetDefinitions.TargetDefinition_IotFileInputSource targetDefinition = targetDefinitionCollection[result] as TwinCAT.Scope2.Communications.TargetDefinitions.TargetDefinition_IotFileInputSource;
                            if (targetDefinition != null && targetDefinition.Records.Count > 0)
                            {
                                filePath = targetDefinition.FilePath;
                                timeRange = targetDefinition.Records.FirstOrDefault();
                            }
                        }
                    }
                }
            }

            // -1 stands for no bound. Both values stay -1 unless the record has at least one
            // selection.
            long start = -1;
            long end = -1;
            if (timeRange != null)
            {
                TwinCAT.TargetBrowser.Definition.TimeRange t = timeRange.Selections.FirstOrDefault();
                if (t != null)
                {
                    // DateTime.ToFileTime converts to a UTC Windows file time, counted in
                    // 100-nanosecond ticks since 1601.
                    start = t.StartTime.ToFileTime();
                    end = t.EndTime.ToFileTime();
                }
            }

            return this.ScopeProject.DataPool.AddIotFileSequence(filePath, plcSymbolList, start, end).FirstOrDefault();
        }

        /// <summary>
        /// Existing interpreters are registered first, which also copies their acquisitions into
        /// the selections. The collector's own event is subscribed after that, to catch later
        /// additions and removals.
        /// </summary>
        private void addedRefDataCollector(RefDataCollector refDataCollector)
        {
            foreach (AcquisitionInterpreter acquisitionInterpreter in refDataCollector.GetSubMember<AcquisitionInterpreter>())
            {
                this.addedAcquisitionInterpreter(acquisitionInterpreter);
            }
            refDataCollector.MemberContentChanged += new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(this.RefDataCollector_MemberContentChanged);
        }
        /// <summary>
        /// Mirrors addedRefDataCollector. Unsubscribing with a freshly built delegate works because
        /// delegate equality compares target and method.
        /// </summary>
        private void removedRefDataCollector(RefDataCollector refDataCollector)
        {
            foreach (AcquisitionInterpreter acquisitionInterpreter in refDataCollector.GetSubMember<AcquisitionInterpreter>())
            {
                this.removedAcquisitionInterpreter(acquisitionInterpreter);
            }
            refDataCollector.MemberContentChanged -= new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(this.RefDataCollector_MemberContentChanged);
        }
        private void RefreshRefDataState()
        {
            this.UseRefData = this.LayerTimestampMember.Any<RefDataCollector>();
        }

        #region [XY Drag Drop Handling]

        /// <summary>
        /// Decides the drag feedback. Nothing is accepted unless the license state is Full. If the
        /// data holds exactly one GUID that resolves to a Sequence, the effect is Link. Otherwise
        /// text that InteractionHelper classifies as target-browser XML gives Copy, and anything
        /// else gives None. Effects are ANDed with AllowedEffects, so a source that does not allow
        /// Link ends up with None. Example: one unknown GUID plus XML text falls through to Copy.
        /// </summary>
        private void HandleAcquisitionDragEnter_DragOver(System.Windows.DragEventArgs e)
        {
            try
            {
                if (this.LayerControlLicenseState == LayerLicenseState.Full)
                {
                    if (e.Data.GetDataPresent("GUIDS"))
                    {
                        Guid[] draggedItemIds = e.Data.GetData("GUIDS") as Guid[];
                        if (draggedItemIds != null && draggedItemIds.Length == 1 && this.FindAcquisition(draggedItemIds[0]) != null)
                        {
                            e.Effects = e.AllowedEffects & System.Windows.DragDropEffects.Link;
                        }
                        else if (e.Data.GetDataPresent("Text"))
                        {
                            string text = e.Data.GetData("Text") as string;
                            MeasurementMemberBase member;
                            if (text != null && TwinCAT.Measurement.Scope.API.InteractionHelper.GetStringType(text, out member) == StringType.TargetBrowserXML)
                            {
                                e.Effects = e.AllowedEffects & System.Windows.DragDropEffects.Copy;
                            }
                            else
                            {
                                e.Effects = System.Windows.DragDropEffects.None;
                            }
                        }
                        else
                        {
                            e.Effects = System.Windows.DragDropEffects.None;
                        }
                    }
                    else if (e.Data.GetDataPresent("Text"))
                    {
                        string text = e.Data.GetData("Text") as string;
                        MeasurementMemberBase member;
                        if (text != null && TwinCAT.Measurement.Scope.API.InteractionHelper.GetStringType(text, out member) == StringType.TargetBrowserXML)
                        {
                            e.Effects = e.AllowedEffects & System.Windows.DragDropEffects.Copy;
                        }
                        else
                        {
                            e.Effects = System.Windows.DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                    }
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
                // Set on every normal path so the drag is not passed further up the visual tree.
                // An exception skips this line and is swallowed, and Effects keeps whatever was
                // assigned before it.
                e.Handled = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Resolves a drop to a container, only when the args are present and the license state is
        /// Full. The GUID payload is tried first. If it does not yield a Sequence, the text payload
        /// is tried. Any exception is written to the debug output, and the method returns null.
        /// </summary>
        private AcquisitionContainerVM FindAcquisitionContainer(System.Windows.DragEventArgs eventArgs)
        {
            if ((eventArgs != null) && this.LayerControlLicenseState == LayerLicenseState.Full)
            {
                try
                {
                    if (eventArgs.Data.GetDataPresent("GUIDS"))
                    {
                        Guid[] draggedItemIds = eventArgs.Data.GetData("GUIDS") as Guid[];
                        if ((draggedItemIds != null) && draggedItemIds.Length == 1)
                        {
                            MeasurementMemberBase member = this.FindAcquisition(draggedItemIds[0]);
                            Sequence s1 = member as Sequence;
                            if (s1 != null)
                            {
                                // Returns here even when no container matches (null), so a GUID
                                // that resolves to a Sequence never falls through to the text
                                // path.
                                return UsedAcquisitions.FirstOrDefault(x => x.Acquisition == s1);
                            }
                        }
                    }
                    if (eventArgs.Data.GetDataPresent("Text"))
                    {
                        string text = eventArgs.Data.GetData("Text") as string;
                        MeasurementMemberBase member;
                        if ((text != null) && (TwinCAT.Measurement.Scope.API.InteractionHelper.GetStringType(text, out member) == StringType.TargetBrowserXML) && (ScopeProject != null)
                            && ScopeProject.DataPool != null)
                        {
                            // This adds a sequence to the data pool. The lookup below finds it
                            // only if ScopeProject_SubMemberContentChanged has already appended a
                            // container for it.
                            var newAcquisition = CreateTBAcquisitions(text);
                            if (newAcquisition != null)
                            {
                                eventArgs.Handled = true;
                                return UsedAcquisitions.FirstOrDefault(x => x.Acquisition == newAcquisition);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.Print(e.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Searches only Sequences in the data pool by Guid. It returns null without a project or
        /// data pool.
        /// </summary>
        protected MeasurementMemberBase FindAcquisition(Guid guid)
        {
            if ((ScopeProject != null) && (ScopeProject.DataPool != null))
            {
                return ScopeProject.DataPool.FirstOrDefault<Sequence>(x => x.Guid == guid);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Replaces the list with a new one holding only the empty entry and selects that entry for
        /// both axes. Because the entry is a non-null container, a setter that fires passes it on
        /// to updateAcquisition.
        /// </summary>
        protected override void initBaseLists()
        {
            base.initBaseLists();

            //  add an empty line
            this.UsedAcquisitions = new ObservableCollection<AcquisitionContainerVM> { new AcquisitionContainerVM(null) };
            this.SelectedYAcquisition = this.UsedAcquisitions.FirstOrDefault();
            this.SelectedXAcquisition = this.UsedAcquisitions.FirstOrDefault();
        }

        /// <summary>
        /// Appends a container for each added Sequence. For each removed Sequence it drops every
        /// container wrapping it. The selections are not reset here.
        /// </summary>
        protected override void ScopeProject_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            base.ScopeProject_SubMemberContentChanged(sender, e);

            if (e.Added != null)
            {
                foreach (var s in e.Added.OfType<Sequence>())
                {
                    UsedAcquisitions.Add(new AcquisitionContainerVM(s));
                }
            }
            if (e.Removed != null)
            {
                foreach (Sequence acquisition in e.Removed.OfType<Sequence>())
                {
                    // Materialised with ToList so that removing from UsedAcquisitions does not
                    // change the collection while the query is still enumerating it.
                    List<AcquisitionContainerVM> usedAcquisition = this.UsedAcquisitions.Where(x => x.Acquisition == acquisition).ToList();
                    foreach (AcquisitionContainerVM container in usedAcquisition)
                    {
                        this.UsedAcquisitions.Remove(container);
                    }
                    usedAcquisition.Clear();
                }
            }

        }

        /// <summary>
        /// Fills the list from the new project's data pool after the base class has run, then
        /// recomputes the X-acquisition flag for the new project.
        /// </summary>
        protected override void OnScopeProjectChanged()
        {
            base.OnScopeProjectChanged();
            if (ScopeProject != null && ScopeProject.DataPool != null)
            {
                foreach (var s in ScopeProject.DataPool.GetSubMember<Sequence>())
                {
                    UsedAcquisitions.Add(new AcquisitionContainerVM(s));
                }
            }
            this.RefreshXAcquisitionState();
        }

        protected override void OnBeforeScopeProjectChanged()
        {
            base.OnBeforeScopeProjectChanged();
            // Clear removes every entry, including the empty first one.
            UsedAcquisitions.Clear();
        }

        /// <summary>
        /// Detaches from the old layer and its collectors before the member is replaced, so events
        /// from the old layer stop reaching this view model.
        /// </summary>
        protected override void OnBeforeLayerTimestampMemberChanged()
        {
            base.OnBeforeLayerTimestampMemberChanged();

            this.LayerTimestampMember.MemberContentChanged -= new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(this.LayerTimestampMember_MemberContentChanged);
            foreach (var item in this.LayerTimestampMember.GetSubMember<RefDataCollector>())
            {
                this.removedRefDataCollector(item);
            }
        }

        /// <summary>
        /// Attaches to the new layer in a fixed order. The anchor is set from its first
        /// AnchorTimeBase, existing collectors are registered, layer changes are subscribed and the
        /// ref-data flag is refreshed. The X flag is recomputed even for a null layer, where it is
        /// left unchanged.
        /// </summary>
        protected override void OnLayerTimestampMemberChanged()
        {
            base.OnLayerTimestampMemberChanged();

            if (this.LayerTimestampMember != null)
            {
                this.AnchorTimestampMember = this.LayerTimestampMember.FirstOrDefault<AnchorTimeBase>();
                foreach (var subitem in this.LayerTimestampMember.GetSubMember<RefDataCollector>())
                {
                    this.addedRefDataCollector(subitem);
                }
                this.LayerTimestampMember.MemberContentChanged += new EventHandler<ContentChangedArgs<MeasurementMemberBase>>(this.LayerTimestampMember_MemberContentChanged);
                this.RefreshRefDataState();
            }
            this.RefreshXAcquisitionState();
        }
        /// <summary>
        /// Adds nothing to the base class's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// When UseRefData is on, a RefDataCollector is added if the layer has none. When it is
        /// off, a RepeatDataCollector with NoTime refresh, anchored at the project's start record
        /// time, is added if none exists. Either addition raises the layer's content event, which
        /// LayerTimestampMember_MemberContentChanged then handles.
        /// </summary>
        protected override void OnUseRefDataChanged()
        {
            base.OnUseRefDataChanged();
            ChartLayer chartLayer = this.LayerTimestampMember as ChartLayer;
            if (chartLayer != null)
            {
                if (this.UseRefData)
                {
                    if (!chartLayer.Any<RefDataCollector>())
                    {
                        RefDataCollector refDataCollector = new RefDataCollector();
                        chartLayer.AddMember(refDataCollector);
                    }
                }
                else
                {
                    if (!chartLayer.Any<RepeatDataCollector>())
                    {
                        RepeatDataCollector rdc = new RepeatDataCollector();
                        rdc.TimeRefreshMode = TimeRefreshMode.NoTime;
                        rdc.AnchorTimestamp = this.ScopeProject.StartRecordTime;
                        chartLayer.AddMember(rdc);
                    }
                }
            }
        }

        /// <summary>
        /// A RefDataCollector added to the layer is registered, and an added RepeatDataCollector
        /// becomes the anchor; if several arrive together, the last one wins. When a
        /// RepeatDataCollector is removed, the anchor falls back to the first one still on the
        /// layer, or to null if none is left.
        /// </summary>
        private void LayerTimestampMember_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (var item in e.Added.OfType<RefDataCollector>())
                {
                    this.addedRefDataCollector(item);
                }
                foreach (var item in e.Added.OfType<RepeatDataCollector>())
                {
                    this.AnchorTimestampMember = item;
                }
            }
            if (e.Removed != null)
            {
                foreach (var subitem in e.Removed.OfType<RefDataCollector>())
                {
                    this.removedRefDataCollector(subitem);
                }
                foreach (var item in e.Removed.OfType<RepeatDataCollector>())
                {
                    if (this.LayerTimestampMember != null)
                    {
                        this.AnchorTimestampMember = this.LayerTimestampMember.FirstOrDefault<RepeatDataCollector>();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps interpreter subscriptions in step with the collector's members. Added interpreters
        /// also update the current selections.
        /// </summary>
        private void RefDataCollector_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (var item in e.Added.OfType<AcquisitionInterpreter>())
                {
                    this.addedAcquisitionInterpreter(item);
                }
            }
            if (e.Removed != null)
            {
                foreach (var item in e.Removed.OfType<AcquisitionInterpreter>())
                {
                    this.removedAcquisitionInterpreter(item);
                }
            }
        }

        /// <summary>
        /// The selection is refreshed before subscribing, so an interpreter that already carries an
        /// acquisition is reflected at once.
        /// </summary>
        private void addedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            this.refreshSelectedAcquisition(acquisitionInterpreter);
            acquisitionInterpreter.AcquisitionChanged += new EventHandler(this.AcquisitionInterpreter_AcquisitionChanged);
        }
        private void removedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            acquisitionInterpreter.AcquisitionChanged -= new EventHandler(this.AcquisitionInterpreter_AcquisitionChanged);
        }

        /// <summary>
        /// Any sender that is not an AcquisitionInterpreter is ignored.
        /// </summary>
        private void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter acquisitionInterpreter = sender as AcquisitionInterpreter;
            if (acquisitionInterpreter != null)
            {
                this.refreshSelectedAcquisition(acquisitionInterpreter);
            }
        }

        #endregion
    }
}
