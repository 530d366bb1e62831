using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Represents a Scope Project.  
    /// The scope project contains all members which define a scope project. This involves the user interface configuration as well as the acquisition settings.
    /// </summary>
    public abstract partial class ScopeProjectBase : MeasurementProjectBase, IScopeMember
    {
        #region Internal Events

        protected virtual void RemovedAcquisition(Acquisition acquisition)
        {
            AdsAcquisition adsacq = acquisition as AdsAcquisition;

            if (adsacq != null)
                RemovedADSAcquisition(adsacq);

            foreach (Chart chart in SubMember.OfType<Chart>())
            {
                foreach (AxisGroup axisgrp in chart.SubMember.OfType<AxisGroup>())
                {
                    List<Channel> ch_rem = new List<Channel>();
                    foreach (Channel ch in axisgrp.SubMember.OfType<Channel>())
                    {
                        // Channels are queued only when every acquisition they read is the removed
                        // one, the chart is not an EventChart, and neither the channel nor a
                        // container holding it is in the multi-selection. A selected element is
                        // left to the removal of the selection itself, so it is not removed twice.
                        if (!(chart is EventChart) && ch.ContainedAcquisitions.Any() && ch.ContainedAcquisitions.All(x => x == acquisition) && !ScopeProject.ContainsElementOrParentInMultiSelectList(ch))// remove channels only for charts which are not an EventChart
                            if (AskRemoveChannelQuestion(ch))
                                ch_rem.Add(ch);
                    }

                    // Removal is collected first and done after the loop, because removing members
                    // while enumerating SubMember would change the collection being iterated.
                    axisgrp.RemoveMemberRange(ch_rem.ToArray());
                }

                foreach (PropertyUpdater pu in chart.GetPropertyUpdaters(chart))
                {
                    // The acquisition is cleared before the interpreter is detached and the
                    // reference dropped. This way the updater never keeps an interpreter that
                    // points at the removed acquisition.
                    if (pu.ReferenceAcquisitionInterpreter?.Acquisition == acquisition)
                    { pu.ReferenceAcquisitionInterpreter.Acquisition = null; if (pu.SubMember.Contains(pu.ReferenceAcquisitionInterpreter)) pu.RemoveMember(pu.ReferenceAcquisitionInterpreter); pu.ReferenceAcquisitionInterpreter = null; }
                }
            }

            foreach (MarkerControlStyle mcs in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<MarkerControlStyle>()))
                mcs.RemoveRemovedMember(acquisition);


            // ToList takes a snapshot because RemoveMember below changes the collections that
            // GetRelatedSubInterpreter walks.
            foreach (var tuple in GetRelatedSubInterpreter(this, acquisition).ToList())
            {
                tuple.Item2.Acquisition = null;
                // Both the object reference and its GUID are cleared, so a later save cannot write
                // a stale link to the removed acquisition.
                tuple.Item2.AcquisitionGUID = Guid.Empty;
                var ai = tuple.Item2 as MeasurementMemberBase;

                // Only interpreters under a RefDataCollector are removed. Elsewhere the
                // interpreter stays with an empty acquisition.
                if (ai != null && tuple.Item1 is RefDataCollector)
                    tuple.Item1.RemoveMember(ai);
            }
        }

        /// <summary>
        /// Event for a removed Ads Acquisition
        /// </summary>
        private void RemovedADSAcquisition(AdsAcquisition adsacq)
        {
            // These four handlers are the ones ADSAcquisitions_ValidateSymbolChange attaches.
            // Unhooking them keeps the removed acquisition from holding this project alive through
            // its events.
            adsacq.IndexGroupValidating -= ADSAcquisitions_ValidateSymbolChange;
            adsacq.IndexOffsetValidating -= ADSAcquisitions_ValidateSymbolChange;
            adsacq.TargetPortValidating -= ADSAcquisitions_ValidateSymbolChange;
            adsacq.SymbolNameValidating -= ADSAcquisitions_ValidateSymbolChange;
        }

        /// <summary>
        /// Removed event for a <see cref="AcquisitionInterpreter"/>
        /// </summary>
        protected virtual void RemovedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            #region Check if AcquisitionInterpreter is a referenced AcquisitionInterpreter

            // A single clone is shared by every referencer of the removed interpreter. The first
            // match takes the clone as a member, and later matches only point at its Guid.
            AcquisitionInterpreter ai_clone = null;

            // Remove is not a shift operation
            if (!acquisitionInterpreter.IsMoving)
            {

                // for checking weather an interpreter is a shared interpreter
                foreach (var item in GetAcquisitionInterpreterRefencers())
                {

                    bool isGuid = item.AcquisitionOrInterpreter == acquisitionInterpreter.Guid;

                    bool isRef = item.ReferencedAcquisitionInterpreter == acquisitionInterpreter;

                    // A referencer counts only if it names this interpreter by Guid and also holds
                    // the same instance. A Guid match alone does not trigger a clone.
                    if (isGuid && isRef)
                    {
                        if (ai_clone == null)
                        {
                            ai_clone = (AcquisitionInterpreter)acquisitionInterpreter.Clone();
                            // The acquisition is copied explicitly and not left to Clone, so the
                            // clone reads the same data source as the interpreter being removed.
                            ai_clone.Acquisition = acquisitionInterpreter.Acquisition;

                            item.AddMember(ai_clone);

                            item.ReferencedAcquisitionInterpreter = ai_clone;
                        }
                        else
                        {
                            item.AcquisitionOrInterpreter = ai_clone.Guid;
                        }
                    }
                } 

                #endregion
            }

            acquisitionInterpreter.AcquisitionChanged -= Ai_AcquisitionChanged;
            acquisitionInterpreter.BeforeAcquisitionChanged -= Ai_BeforeAcquisitionChanged;

            // The before-change handler is called by hand after unhooking it. It then runs its
            // cleanup once for the current acquisition, without reacting to the reset that
            // follows.
            Ai_BeforeAcquisitionChanged(acquisitionInterpreter, EventArgs.Empty);

            // Removed interpreter is not a shift operation
            if (acquisitionInterpreter.Acquisition != null && !acquisitionInterpreter.IsMoving)
            {
                try
                {
                    // The GUID validation handler is attached only for the moment the acquisition
                    // is cleared, and the finally block detaches it even if the setter throws.
                    acquisitionInterpreter.AcquisitionGUIDValidating += AcquisitionInterpreter_AcquisitionGUIDValidating;
                    acquisitionInterpreter.Acquisition = null;
                }
                finally
                {
                    acquisitionInterpreter.AcquisitionGUIDValidating -= AcquisitionInterpreter_AcquisitionGUIDValidating;
                }
            }

            acquisitionInterpreter.AcquisitionGUIDChanged -= AcquisitionInterpreter_AcquisitionGUIDChanged;

            // When the interpreter is only moving, its acquisition is remembered once in
            // RemovedAcquisitionReferences. The Contains check keeps that list free of duplicates.
            if (acquisitionInterpreter.Acquisition != null && !RemovedAcquisitionReferences.Contains(acquisitionInterpreter.Acquisition) && acquisitionInterpreter.IsMoving)
                RemovedAcquisitionReferences.Add(acquisitionInterpreter.Acquisition);

            CleanUpMarkerWindow(acquisitionInterpreter);
        }

        /// <summary>
        /// Event for a removed <see cref="Channel"/>
        /// </summary>
        protected virtual void RemovedChannel(Channel channel)
        {
            // Setting this to null drops the cached set of used colors, so it is rebuilt without
            // this channel's color the next time it is needed.
            _usedChannelColors = null;
            channel.DisplayColorChanged -= ChannelColorItem_DisplayColorChanged;

            CleanUpMarkerWindow(channel);
        }

        /// <summary>
        /// Event for a removed <see cref="DigitalStyle"/>
        /// </summary>
        protected virtual void RemovedDigitalStyle(DigitalStyle digiStyle)
        {
            _usedChannelColors = null;
            digiStyle.DisplayColorChanged -= ChannelColorItem_DisplayColorChanged;
        }

        /// <summary>
        /// Event for a removed <see cref="Marker"/>
        /// </summary>
        protected virtual void RemovedMarker(Marker marker)
        {
            // Setting this to null drops the cached marker colors, so the removed marker's color
            // can be handed out again.
            _usedMarkerColors = null;
            marker.DisplayColorChanged -= MarkerColorItem_DisplayColorChanged;

            foreach (MarkerControlStyle mcs in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<MarkerControlStyle>()))
                mcs.RemoveRemovedMember(marker);
        }

        /// <summary>
        /// Event for remed <see cref="MarkerTable_Container"/>
        /// </summary>
        /// <param name="container"></param>
        protected virtual void RemovedMarkerTableContainer(MarkerTable_Container container)
        {
            container.ElementGuidChanged -= Container_ElementGuidChanged;
        }

        /// <summary>
        /// Event for a removed <see cref="ScopeShape"/>
        /// </summary>
        protected virtual void RemovedShape(ScopeShape scopeShape)
        {
            _usedChannelColors = null;
            scopeShape.DisplayColorChanged -= ChannelColorItem_DisplayColorChanged;
        }

        /// <summary>
        /// Event for a removed <see cref="AxisGroup"/>
        /// </summary>
        protected virtual void RemovedAxisGroup(AxisGroup axisGroup)
        {
            axisGroup.AddToMarkerWindow -= Member_AddToMarkerWindow;
            axisGroup.CollectAllMarker -= Member_CollectAllMarker;
        }

        /// <summary>
        /// Event for a removed <see cref="DataPool"/>
        /// </summary>
        protected virtual void RemovedDataPool(DataPool dataPool)
        {
            if (dataPool != null)
            {
                dataPool.IsAcquisitionUsed -= IsAcquisitionUsed;
            }
        }

        /// <summary>
        /// Calls nest. Only the outermost call (count 0 to 1) saves UseUserSettings and turns it
        /// off. Acquisitions get SuppressRefreshSymbol on every call, so ones added during loading
        /// are covered as well.
        /// </summary>
        internal void StartInitalizing()
        {
            lock (InitializingSyncRoot)
            {
                if (InitializingCount == 0)
                {
                    _HasSuppressUseUsersettings = UseUserSettings;
                    UseUserSettings = false;
                }

                if (_DataPool != null)
                {
                    foreach (var acq in _DataPool.SubMember.OfType<Acquisition>().Distinct())
                    {
                        acq.SuppressRefreshSymbol = true;
                    }
                }

                IsInitializing = true;
                InitializingCount++;
            }
        }

        /// <summary>
        /// Must be paired with StartInitalizing. The saved UseUserSettings and symbol refresh come
        /// back only when the count drops to 0. An unmatched call makes the count negative, and
        /// initializing then never ends.
        /// </summary>
        internal void EndInitalizing()
        {
            lock (InitializingSyncRoot)
            {
                InitializingCount = InitializingCount - 1;

                if (InitializingCount == 0)
                {
                    IsInitializing = false;
                    UseUserSettings = _HasSuppressUseUsersettings;

                    if (_DataPool != null)
                    {
                        // Refresh is re-enabled for every acquisition present now, including ones
                        // added while loading.
                        foreach (var acq in _DataPool.SubMember.OfType<Acquisition>())
                        {
                            acq.SuppressRefreshSymbol = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Raise Export Events
        /// </summary>
        /// <param name="e"><see cref="ExportEventArgs"/></param>
        internal void RaiseExportEvent(ExportEventArgs e)
        {
            ExportEvent?.Invoke(this, e);
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// Find an AcquisitionInterpreter by guid in scopeProject subchilds
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        internal AcquisitionInterpreter FindInterpreter(Guid guid)
        {
            // Guid.Empty marks an unset reference and never matches an interpreter, so the search
            // is skipped.
            if (guid == Guid.Empty) return null;

            // The search order is charts, then trigger modules, then marker containers, and the
            // first hit wins.
            foreach (var item in SubMember.OfType<Chart>())
            {
                AcquisitionInterpreter refInterpreter;
                if (item.FindInterpreter(guid, out refInterpreter))
                    return refInterpreter;
            }
            foreach (var item in GetSubMember<TriggerModule>())
            {
                AcquisitionInterpreter refInterpreter;
                if (item.FindInterpreter(guid, out refInterpreter))
                    return refInterpreter;
            }
            foreach (var item in GetSubMember<MarkerContainer>())
            {
                AcquisitionInterpreter refInterpreter;
                if (item.FindInterpreter(guid, out refInterpreter))
                    return refInterpreter;
            }

            return null;
        }

        /// <summary>
        /// Get all enabled acquisitions
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<Acquisition> GetEnabledAcquisitions()
        {
            if (_DataPool != null)
                foreach (Acquisition acq in _DataPool.SubMember.OfType<Acquisition>().Where(x => x.Enabled && x.IsServerConnectable))
                    yield return acq;
        }

        /// <summary>
        /// Get all enabled acquisitions
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<T> GetEnabledAcquisitions<T>() where T : Acquisition
        {
            foreach (var item in GetEnabledAcquisitions())
            {
                if (item is T)
                    yield return (T)item;
            }
        }

        /// <summary>
        /// Get the number of different acquisitions (equal GUID)
        /// </summary>
        /// <returns></returns>
        internal int GetDifferentAcquisitionCount()
        {
            // List.Contains uses the acquisition's equality, so entries that compare equal are
            // counted once. With an empty or missing data pool the result is 0.
            List<Acquisition> differentAcquisition = new List<Acquisition>();
            foreach (Acquisition item in GetEnabledAcquisitions())
                if (!differentAcquisition.Contains(item))
                    differentAcquisition.Add(item);

            return differentAcquisition.Count;
        }

        /// <summary>
        /// Method in which to handle any exceptions which occurred in the a parallel code execution.
        /// </summary>
        /// <param name="ex">Exception</param>
        internal new void Errorhandler(Exception ex)
        {
            base.Errorhandler(ex);
        }

        /// <summary>
        /// Method to find a channel by its name.
        /// </summary>
        /// <param name="ChannelName">Name of the channel</param>
        /// <returns>Channel with the chosen name</returns>
        internal Channel FindChannelByName(string ChannelName)
        {
            // The first channel whose name matches exactly (case-sensitive) is returned, or null
            // when there is none.
            foreach (var ch in GetSubMember<Chart>().GetSubMember<AxisGroup>().GetSubMember<Channel>())
            {
                if (ch.Name == ChannelName)
                    return ch;
            }

            return null;
        }

        /// <summary>
        /// Method to an collect the <see cref="Marker"/> of the whole <see cref="ScopeProject"/>
        /// </summary>
        /// <typeparam name="T"><see cref="Marker"/></typeparam>
        /// <param name="includeChart">Dertemines if all <see cref="Marker"/> of all <see cref="Chart"/> should be included</param>
        /// <param name="includeAxisGroups">Dertemines if all <see cref="Marker"/> of all <see cref="AxisGroup"/> should be included</param>
        /// <returns></returns>
        internal IEnumerable<T> GetAllMarker<T>(bool includeChart, bool includeAxisGroups)
        {
            // Project-level markers always come first. Chart and axis group markers follow chart
            // by chart, depending on the flags.
            foreach (T marker in SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<T>()))
                yield return marker;

            foreach (var chart in SubMember.OfType<Chart>())
            {
                if (includeChart)
                    foreach (T marker in chart.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<T>()))
                        yield return marker;

                if (includeAxisGroups)
                    foreach (T marker in chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>()).SelectMany(x => x.SubMember.OfType<T>()))
                        yield return marker;

            }
        }

        /// <summary>
        /// Create a clone of the <see cref="ScopeProject"/> for buffered Eventchart time stamp manipulation
        /// </summary>
        /// <param name="guidDictionary">dictionary for the GUID of the acquisition interpreters</param>
        /// <returns></returns>
        internal ScopeProject _CloneRecursive(out Dictionary<Guid, MeasurementMemberBase> guidDictionary)
        {
            // A fresh dictionary is filled during the clone and maps interpreter GUIDs to the
            // cloned members.
            guidDictionary = new Dictionary<Guid, MeasurementMemberBase>();
            return CloneRecursive(ref guidDictionary) as ScopeProject;
        }

        private void _AddChartLayerInAutoMarkerTables(ChartLayer chartLayer)
        {
            // This is skipped while reading XML, because the marker tables are restored from the
            // file. Only layers holding a RefDataCollector are added, and only to marker control
            // styles that reference the layer's parent chart.
            if (!onReadXML && chartLayer.Any<RefDataCollector>())
            {
                MarkerContainer mc = FirstOrDefault<MarkerContainer>();
                if (mc != null)
                {
                    MeasurementMemberContainerBase parentChart = FirstOrDefault<Chart>(x => x.Contains(chartLayer, false));
                    if (parentChart != null)
                    {
                        foreach (MarkerControlStyle mcs in mc.SubMember.OfType<MarkerControlStyle>().Where(x => x.ReferencedMember == parentChart))
                        {
                            mcs.AddChartLayerToAutoTable(chartLayer);
                        }
                    }
                }
            }
        }

        private void _CleanChartLayerFromAutoMarkerTables(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                CleanUpMarkerWindow(chartLayer);
            }
        }
        #endregion

        #region Protected Functions

        /// <summary>
        /// Method is called on removed chart layers
        /// </summary>
        /// <param name="chartLayer"></param>
        protected virtual void RemovedChartLayer(ChartLayer chartLayer)
        {
            _CleanChartLayerFromAutoMarkerTables(chartLayer);

            chartLayer.MemberContentChanged -= ChartLayer_MemberContentChanged;
        }        

        /// <summary>
        /// Method for cleaning up the <see cref="MarkerControlStyle"/>
        /// </summary>
        /// <param name="member"><see cref="MeasurementMemberBase"/></param>
        protected virtual void CleanUpMarkerWindow(MeasurementMemberBase member)
        {
            foreach (MarkerControlStyle mcs in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<MarkerControlStyle>()))
                mcs.RemoveRemovedMember(member);
        }

        /// <summary>
        /// Called when an <see cref="Acquisition"/> should be removed from <see cref="DataPool"/>
        /// </summary>
        /// <param name="acquisition"></param>
        /// <returns></returns>
        protected virtual bool IsAcquisitionUsed(Acquisition acquisition)
        {

            // Analytics output acquisitions and any acquisition whose name starts with "timeline",
            // ignoring case, always count as used. They are therefore never removed from the data
            // pool.
            if (acquisition is AnalyticsOutAcquisition)
                return true;

            if (acquisition.Name.ToLower().StartsWith("timeline"))
                return true;

            // After those, an acquisition counts as used when any interpreter in the project or
            // any image marker at any level refers to it.
            if (GetAllAcquisitionInterpreter(this).Any(x => x.Acquisition == acquisition)) return true;
            if (GetAllMarker<ImageMarker>(true, true).Any(x => x.ImageAcquisition == acquisition)) return true;

            return false;
        }

        /// <summary>Iterate over alle MarkerContainer and MarkerContainers to get all  MarkerTable_Container</summary>
        /// <returns></returns>
        protected IEnumerable<MarkerTable_Container> AllTableContainer()
        {
            //Find all MarkerInformation in all auto generated Table
            foreach (var mt in this.GetSubMember<MarkerContainer>())
                foreach (var mct in mt.GetSubMember<MarkerControlStyle, MarkerTable_Container>())
                    yield return mct;
        }

        /// <summary>
        /// Checks if an AcquistionInterpreter is used in an container
        /// </summary>
        /// <param name="container"></param>
        /// <param name="acquisitionInterpreter"></param>
        /// <returns></returns>
        protected bool IsUsedInContainer(MeasurementMemberBase container, AcquisitionInterpreter acquisitionInterpreter)
        {
            if (container == acquisitionInterpreter)
                return true;

            // Only channels and chart layers are searched below themselves. Any other container
            // matches only when it is the interpreter itself.
            if (container is Channel || container is ChartLayer)
            {
                var cont = container as MeasurementMemberContainerBase;
                if (cont != null && cont.Contains(acquisitionInterpreter, true))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if a <see cref="Sequence"/> is self or in a member of the container
        /// </summary>
        /// <param name="container"></param>
        /// <param name="sequence"></param>
        /// <returns></returns>
        protected bool IsUsedInContainer(MeasurementMemberBase container, Sequence sequence)
        {
            // For AcquInterpreters
            AcquisitionInterpreter acquisitionInterpreter = container as AcquisitionInterpreter;
            if (acquisitionInterpreter != null && acquisitionInterpreter.Acquisition == sequence)
                return true;

            // For channels
            Channel channel = container as Channel;
            if (channel != null && channel.Any<AcquisitionInterpreter>(x => x.Acquisition == sequence)) return true;

            // For ChartLayers
            ChartLayer chartLayer = container as ChartLayer;
            if (chartLayer != null && chartLayer.GetSubMember<RefDataCollector>().Any(x => x.Any<AcquisitionInterpreter>(y => y.Acquisition == sequence))) return true;


            return false;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Determines if the layout contains a <see cref="MeasurementMemberBase.Guid"/>
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public bool LayoutContainsMember(MeasurementMemberBase member)
        {
            // An empty or null layout counts as containing every member. Otherwise it is a plain
            // text search for the GUID string inside the layout.
            if (!string.IsNullOrEmpty(Layout))
                return Layout.Contains(member.Guid.ToString());
            else
                return true;
        }

        /// <summary>
        /// Method to get an <see cref="Acquisition"/> or <see cref="AcquisitionInterpreter"/> by its Guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public MeasurementMemberBase GetAcquistionOrInterpreter(Guid guid)
        {
            // Acquisitions in the data pool are checked before interpreters, so an acquisition
            // wins if both share the GUID.
            if (guid == Guid.Empty) return null;

            if (this.DataPool != null)
            {
                foreach (var acq in this.DataPool.SubMember.OfType<Acquisition>())
                {
                    if (acq.Guid == guid)
                        return acq;
                }
            }

            foreach (var interpreter in GetAllAcquisitionInterpreter(this))
            {
                if (interpreter.Guid == guid)
                    return interpreter;
            }
            return null;
        }

        /// <summary>
        /// Extracts the scope configuration to a target file
        /// </summary>
        /// <param name="path"></param>
        public void ExtractConfiguration(string path)
        {
            (CloneRecursive() as ScopeProject).SaveToFile(path);
        }

        /// <summary>Method to Change the netId of all Acquisitions</summary>
        /// <param name="NetID"></param>
        public virtual void ChangeAmsNetID(AmsNetId NetID)
        {
            // This throws a NullReferenceException when DataPool is null, unlike most other
            // methods here. Only acquisitions directly in the data pool are changed.
            foreach (Acquisition acq in DataPool.SubMember.OfType<Acquisition>())
                acq.AmsNetId = NetID;
        }

        #endregion

        /// <summary>
        /// Read in the scope project from string. Suppress all messages.
        /// </summary>
        /// <param name="document">Document as string</param>
        public override void SetFromString(string document)
        {
            // Loading runs with initializing active, so user settings and symbol refresh are held
            // back. The finally block restores them even when parsing throws.
            StartInitalizing();
            try
            {
                base.SetFromString(document);
            }
            finally
            {
                EndInitalizing();
            }

        }

        /// <summary>
        /// Read in the scope project from stream. Suppress all messages.
        /// </summary>
        /// <param name="stream">Document As Stream</param>
        public override void SetFromStream(System.IO.Stream stream)
        {
            StartInitalizing();
            try
            {
                base.SetFromStream(stream);
            }
            finally
            {
                EndInitalizing();
            }
        }


        #region Multi Selection List

        /// <summary>
        /// Add a <see cref="MeasurementMemberBase"/> to the MultiSelect list
        /// </summary>
        /// <param name="Member"></param>
        public static void AddElementToMultiSelectList(MeasurementMemberBase Member)
        {
            // The multi-selection list is static and shared by all projects. Every access takes
            // the same lock. Adding does not check for duplicates.
            lock (_MultiSelectListSyncRoot)
            {
                _MultiSelectList.Add(Member);
            }
        }

        /// <summary>
        /// Removes a <see cref="MeasurementMemberBase"/> to the MultiSelect list
        /// </summary>
        /// <param name="Member"></param>
        public static void RemoveElementFromMultiSelectList(MeasurementMemberBase Member)
        {
            lock (_MultiSelectListSyncRoot)
            {
                // Only the first occurrence is removed, so a member added twice stays selected
                // once.
                if (_MultiSelectList.Contains(Member)) _MultiSelectList.Remove(Member);
            }
        }

        /// <summary>
        /// Checks if an <see cref="MeasurementMemberBase"/> is contained in the MultiSelect list
        /// </summary>
        /// <param name="Member"></param>
        /// <returns></returns>
        public static bool ContainsElementInMultiSelectList(MeasurementMemberBase Member)
        {
            lock (_MultiSelectListSyncRoot)
            {
                return _MultiSelectList.Contains(Member);
            }
        }

        /// <summary>
        /// Method checks if a <see cref="MeasurementMemberBase"/> is just a <see cref="MeasurementMemberContainerBase.Contains(MeasurementMemberBase, bool)"/> may to the MultiSelectList
        /// </summary>
        /// <param name="Member"></param>
        /// <returns></returns>
        public static bool ContainsElementOrParentInMultiSelectList(MeasurementMemberBase Member)
        {
            lock (_MultiSelectListSyncRoot)
            {
                if (_MultiSelectList.Contains(Member))
                    return true;

                // Selected containers are searched recursively. A member also counts as selected
                // when any selected ancestor contains it.
                foreach (MeasurementMemberContainerBase item in _MultiSelectList.OfType<MeasurementMemberContainerBase>())
                {
                    if (item.Contains(Member, true))
                        return true;
                }

                return false;
            }
        }

        #endregion

        /// <summary>
        /// Give the chance of sending mails meanwhile the project is beeing loaded
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public virtual bool CheckCommandExecuteable(string command)
        {
            // The comparison is exact and case-sensitive, and every other command is refused.
            if (command == "SendMail")
                return true;

            return false;
        }

        /// <summary>
        /// Gets the attachment of the mail
        /// </summary>
        /// <returns></returns>
        public virtual List<Attachment> GetMailAttachments()
        {
            // Only the saved project file is attached. Unsaved changes are not included. Passing
            // false makes the attachment take FilePath as a file path.
            return new List<Attachment>() { new Attachment(FilePath, false) };
        }

        /// <summary>
        /// Checks if the project is unsaved and want to save it
        /// </summary>
        /// <returns></returns>
        protected virtual bool MailUnsavedChangesQuestion()
        {
            if (UnsavedChanges)
            {
                if (!SuppressMessages)
                {
                    // Save message
                    StandardAnswer result = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
                                                        new YesNoQuestion(API.Properties.Resource.Message_ScopeProjectBase_SaveProjectForMail_Title,
                                                                        API.Properties.Resource.Message_ScopeProjectBase_SaveProjectForMail_Text,
                                                                        "SaveProjectForMail",
                                                                        StandardAnswers.No)) as StandardAnswer;

                    // A missing or unrecognized answer counts as consent. Only an explicit No
                    // aborts. With suppressed messages or no unsaved changes the result is always
                    // true.
                    if (result != null)
                    {
                        if (result.Result == StandardAnswers.No)
                            return false; // Abort no save
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gets a list of all files which need to be attached to the mail - also in protected areas.
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetReferenceFiles()
        {
            return new List<string>();
        }

        /// <summary>
        /// Try to close a project - ask for dialog
        /// </summary>
        /// <returns></returns>
        public virtual bool TryClose(bool dispose)
        {
            if (dispose)
                Dispose();

            return true;
        }

        protected override bool SupressUnknownMemberMessage(string TypeName)
        {
            if (base.SupressUnknownMemberMessage(TypeName))
                return true;
            else
                return SuppressUnknownTypeMessageType.Any(x => x.ToLower() == TypeName.ToLower());
        }

        /// <summary>
        /// Function checks weater the property is included or not to be persistent.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="type">Type of the property.</param>
        /// <param name="val">Object of the property.</param>
        /// <param name="writer">XmlWriter to write.</param>
        protected override void WriteProperty(string name, Type type, object val, System.Xml.XmlWriter writer)
        {
            if (SerializationHelper.CanSerialize(type))
                SerializationHelper.Serialize(name, type, val, writer);
            else if (ViewDetailLevel == ScopeViewDetailLevel.FullAly && name == ReflectionHelper.PropertyName<ScopeProject>(m => m.ViewDetailLevel))
                base.WriteProperty(name, type, ScopeViewDetailLevel.Extended, writer);
            else
                base.WriteProperty(name, type, val, writer);
        }

        /// <summary>
        /// This method is called when reading an XML member, which needs a converter.<br/>
        /// Util <see cref="MeasurementProjectBase.GetMemberTypes"/> is using immer the <see cref="System.Guid"/> as temporary reader in hard reference arrays.<br/>
        /// When eg. having a <see cref="System.Drawing.Color"/> with KnowType Guid, we need this method to overwrite the value with the "right" deserialized.
        /// </summary>
        /// <param name="reader">Reader With Open Member</param>
        /// <param name="pInfo">PropertyInfo of the XML property</param>
        /// <param name="name">Name of the XML Element</param>
        protected override void ReadXmlProperty(System.Xml.XmlReader reader, PropertyInfo pInfo, string name)
        {
            if (SerializationHelper.CanSerialize(pInfo.PropertyType))
            {
                try
                {
                    object pValue = SerializationHelper.Deserialize(pInfo.PropertyType, reader, pInfo.Name);
                    pInfo.SetValue(this, pValue);
                }
                catch (InvalidValueException ime)
                {
                    RaiseMessage(ime.Message, MessageEventArgs.MessageType.Warning);
                }
            }
            else
                base.ReadXmlProperty(reader, pInfo, name);
        }

        /// <summary>
        /// A internal function to find out witch type needs to be load.
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="asmbl">Assembly</param>
        /// <param name="type">Type</param>
        /// <returns></returns>
        protected override bool GetLoadType(System.Xml.XmlReader reader, out Assembly asmbl, out Type type)
        {
            // Comment elements always map to the Comment type in this assembly and skip the base
            // type lookup.
            if (reader.Name == "Comment")
            {
                type = typeof(Comment);
                asmbl = type.Assembly;

                return true;
            }
            else
            {
                return base.GetLoadType(reader, out asmbl, out type);
            }
        }

        /// <summary>
        /// Gets the current state of the Scope project.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        public new ScopeViewState ScopeState
        {
            get { return (ScopeViewState)ProjectState; }
            protected set
            {
                // The project state is set only when it changes, which avoids raising a state
                // change for the same value.
                if (ScopeState != value)
                    SetProjectState((int)value);
            }
        }


        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // These base members are hidden from the property grid for scope projects.
            SetBrowsable(false, nameof(DisplayColor), nameof(Version), nameof(ProjectState), nameof(Name), nameof(Title), nameof(Guid));
            ResetDisplayNameAndDescrition(nameof(Comment));
        }
    }
}
