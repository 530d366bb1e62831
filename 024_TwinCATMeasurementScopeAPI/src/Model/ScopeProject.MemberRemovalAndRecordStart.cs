/*
 * Handles what the project does when markers are added and when sub-members are removed, writes a
 * triggered sub-save file, and starts a record. A newly added time marker that sits in the
 * project's own marker container gets the project's validation, nearest-position and centering
 * hooks and a default position chosen by scope state. Removal goes through OnSubMemberRemoved or
 * the overridden Removed* methods, which unsubscribe the project's handlers and release
 * client-side resources before or after the base class runs. SaveSubData builds a data file from a
 * header, the scope client's raw data and a trimmed clone of the project configuration.
 * StartRecord validates and connects under the extCmdSync lock, then connects charts and image
 * markers outside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Extensibility.Interop;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Images;
using TwinCAT.Measurement.Scope.API.Export;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;
using CursorAlignment = TwinCAT.Measurement.ControlBaseModels.CursorAlignment;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
    {
        /// <summary>
        /// Every TimeMarker is passed to AddedTimeMarker, but only one held by the first
        /// MarkerContainer among the project's direct sub-members gets the full wiring below and
        /// returns early. Any other marker, time marker or not, that is vertical and attached to an
        /// axis goes to SetVerticalAttachedMarkerPosition instead.
        /// </summary>
        protected override void AddedMarker(Marker marker)
        {
            base.AddedMarker(marker);
            TimeMarker timeMarker = (marker as TimeMarker);
            if (timeMarker != null)
            {
                AddedTimeMarker(timeMarker);
            }
            TimeMarker timemarker = (marker as TimeMarker);
            // The container lookup runs twice. If the project has no MarkerContainer, the null
            // check stops the second lookup from being dereferenced.
            if ((timemarker != null) && ((from x in subMember
                                          where x is MarkerContainer
                                          select ((MarkerContainer)x)).FirstOrDefault() != null) && ((from x in subMember
                                                                                                      where x is MarkerContainer
                                                                                                      select ((MarkerContainer)x)).FirstOrDefault().Contains(marker, false)))
            {
                timemarker.HideShowFullArray = false;
                timemarker.ShowFullArrayChanged += Timemarker_ShowFullArrayChanged;
                timemarker.PositionValidating += Marker_PositionValidating;
                timemarker.GetNearestPosition = GetNearestPosition;
                timemarker.CenterToScreen += TimeMarker_CenterToScreen;
                // Project time markers are always pinned to the time axis, and the setting is
                // hidden from the property grid so it cannot be switched off.
                timemarker.AttachToAxis = true;
                timemarker.AttachToAxisBrowsable = false;
                BindProjectMarker(timemarker);
                // int.MaxValue, the position a new TimeMarker starts with, marks a marker that has
                // no position yet; only such markers get a default position here.
                if (timemarker.Position == int.MaxValue)
                {
                    // The default follows the scope state. While running, the marker goes to the
                    // middle of the first YT or XY chart's visible window. In a state at or above
                    // Record but below Running, it goes to the record end. Otherwise it goes to
                    // position 0. For example, PositionAbsolute 1000 and DisplayWidth 400 give
                    // TimePosition 1200.
                    if (ScopeState >= ScopeViewState.Running)
                    {
                        Chart chart = (from x in subMember.OfType<Chart>()
                                       where x is YTChart || x is XYChart
                                       select x).FirstOrDefault();
                        // If no YT or XY chart exists while running, the marker keeps its
                        // int.MaxValue position.
                        if (chart != null)
                        {
                            timemarker.TimePosition = (long)(chart.PositionAbsolute + chart.DisplayWidth * 0.5);
                        }
                    }
                    else if (ScopeState >= ScopeViewState.Record)
                    {
                        timemarker.TimePosition = EndRecordTime;
                    }
                    else
                    {
                        timemarker.Position = 0.0;
                    }
                }
                // Each chart's overview chart shows the same marker object, so RemovedMarker must
                // remove it from these overview charts as well.
                foreach (Chart item in subMember.OfType<Chart>())
                {
                    if (item.OverviewChart != null)
                    {
                        item.OverviewChart.AddMarker(timemarker);
                    }
                }
                marker.PositionChanged += TimeMarker_PositionChanged;
                // A marker placed beyond the current record end while recording asks the marker
                // display group to refresh its values. The group may be null.
                if (timemarker.TimePosition > EndRecordTime && ScopeState >= ScopeViewState.Record)
                {
                    markerDisplayGroup?.RefreshMarkerValues(timemarker.ClientMarker);
                }
                return;
            }
            if (marker.Orientation == CursorAlignment.Vertical && marker.AttachToAxis)
            {
                SetVerticalAttachedMarkerPosition(marker);
            }
        }

        /// <summary>
        /// Hooks validation and nearest-position lookup first, then finds the first YT chart whose
        /// axis-group marker container holds the marker. The record range is treated as known only
        /// when both StartRecordTime and EndRecordTime are above zero. A position outside that
        /// range is moved to the middle of that chart's view. Example: range 100..500, position 50,
        /// PositionAbsolute 200, DisplayWidth 100 gives position 250. The hooks stay attached even
        /// if no container holds the marker.
        /// </summary>
        private void SetVerticalAttachedMarkerPosition(Marker marker)
        {
            marker.PositionValidating += Marker_PositionValidating;
            marker.GetNearestPosition = GetNearestPosition;
            foreach (YTChart subMember in GetSubMember<YTChart>())
            {
                foreach (MarkerContainer item in subMember.GetSubMember<AxisGroup, MarkerContainer>())
                {
                    if (item.Contains(marker, false))
                    {
                        if (StartRecordTime > 0 && EndRecordTime > 0)
                        {
                            if (marker.Position < StartRecordTime || marker.Position > EndRecordTime)
                            {
                                marker.Position = (subMember.PositionAbsolute + subMember.DisplayWidth / 2);
                            }
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Any removed IScopeMemberInternal loses its RequestDisconnect subscription. Then only the
        /// first matching type branch runs. The base handler runs last, after the type-specific
        /// cleanup.
        /// </summary>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            IScopeMemberInternal scopeMemberInternal = (Removed as IScopeMemberInternal);
            if (scopeMemberInternal != null)
            {
                scopeMemberInternal.RequestDisconnect -= Member_RequestDisconnect;
            }
            if (Removed is TriggerGroup)
            {
                RemovedTriggerGroup(Removed as TriggerGroup);
            }
            else if (Removed is ChannelTriggerSet)
            {
                RemovedTriggerSet(Removed as ChannelTriggerSet);
            }
            else if (Removed is DirectoryTriggerSet)
            {
                RemovedDirectoryTriggerSet(Removed as DirectoryTriggerSet);
            }
            else if (Removed is ImageMarker)
            {
                RemovedImageMarker((Removed as ImageMarker));
            }
            else if (Removed is TriggerReleaseInfo)
            {
                RemovedTriggerReleaseInfo((Removed as TriggerReleaseInfo));
            }
            else if (Removed is RepeatDataCollector)
            {
                RemovedDataCollector((Removed as RepeatDataCollector));
            }
            base.OnSubMemberRemoved(Removed);
        }

        /// <summary>
        /// The base cleanup runs first. After the project's handlers are detached, every trigger
        /// group under the trigger module is refreshed through RefreshServerSystems.
        /// RemovedSequence gets null for acquisitions that are not a Sequence and ignores it.
        /// Property attributes are re-announced at the end, once the acquisition set has changed.
        /// </summary>
        protected override void RemovedAcquisition(Acquisition acquisition)
        {
            base.RemovedAcquisition(acquisition);
            acquisition.OrderData -= Acquisition_OrderData;
            acquisition.DataTypeChanged -= Acquisition_ImageDeleteRefsChanged;
            acquisition.SaveOptionChanged -= Acquisition_ImageDeleteRefsChanged;
            acquisition.UseLocalServerChanged -= Acquisition_UseLocalServerChanged;
            Sequence sequence = (acquisition as Sequence);
            if (sequence != null)
            {
                sequence.AllowDetailSettings -= AllowDetailSettings;
            }
            foreach (TriggerGroup subMember in GetSubMember<TriggerModule, TriggerGroup>())
            {
                RefreshServerSystems(subMember);
            }
            RemovedSequence(acquisition as Sequence);
            this.OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Virtual so derived projects can undo their own sequence subscriptions. A null sequence
        /// does nothing.
        /// </summary>
        protected virtual void RemovedSequence(Sequence sequence)
        {
            if (sequence != null)
            {
                sequence.BaseSampleTimeChanged -= Sequence_BaseSampleTimeChanged;
            }
        }

        /// <summary>
        /// Charts first drop references to the group, unless it is only moving. Then every handler
        /// the project attached to the group and its chart collections is unsubscribed.
        /// </summary>
        private void RemovedTriggerGroup(TriggerGroup triggerGroup)
        {
            removeConnectedTimeMember(triggerGroup);
            triggerGroup.StoreSubSave -= TriggerGroup_StoreSubSave;
            triggerGroup.ImageSizeChanged -= TriggerGroup_ImageSizeChanged;
            triggerGroup.SubSavePathChanging -= TriggerGroup_SubSavePathChanging;
            triggerGroup.SubSavePathChanged -= TriggerGroup_SubSavePathChanged;
            triggerGroup.TriggerActionChanging -= TriggerGroup_TriggerActionChanging;
            triggerGroup.TriggerReleaseInfoSelected -= TriggerReleaseInfo_Selected;
            triggerGroup.VisibleChanged -= TriggerGroup_VisibleChanged;
            triggerGroup.CategoryChanged -= TriggerGroup_CategoryChanged;
            triggerGroup.EnabledChanged -= TriggerGroup_EnabledChanged;
            triggerGroup.ExportData -= TriggerGroup_ExportEvent;
            triggerGroup.IsShaddow -= TriggerGroup_IsShaddow;
            triggerGroup.MemberContentChanged -= TriggerGroup_MemberContentChanged;
            triggerGroup.CollectData -= TriggerGroup_CollectData;
            triggerGroup.ConnectedChartsChanged -= TriggerGroup_ConnectedChartsChanged;
            triggerGroup.BeforeConnectedChartsChanged -= TriggerGroup_BeforeConnectedChartsChanged;
            triggerGroup.DisconnectedChartGuidsChanged -= TriggerGroup_DisconnectedChartGuidsChanged;
            triggerGroup.BeforeDisconnectedChartGuidsChanged -= TriggerGroup_BeforeDisconnectedChartGuidsChanged;
            triggerGroup.ResolveExportPath -= TriggerGroup_ResolveExportPath;
            triggerGroup.CheckAcquisitionExistence -= TriggerGroup_CheckAcquisitionExistence;
            if (triggerGroup.ConnectedCharts != null)
            {
                triggerGroup.ConnectedCharts.CollectionChanged -= ConnectedCharts_CollectionChanged;
                triggerGroup.ConnectedCharts.ValidateNewItem -= ConnectedCharts_ValidateNewItem;
                triggerGroup.DisconnectedChartGuids.ValidateAnyChange -= ConnectedCharts_ValidateAnyChange;
            }
            if (triggerGroup.DisconnectedChartGuids != null)
            {
                triggerGroup.DisconnectedChartGuids.CollectionChanged -= DisconnectedChartGuids_CollectionChanged;
                triggerGroup.DisconnectedChartGuids.ValidateNewItem -= DisconnectedChartGuids_ValidateNewItem;
                triggerGroup.DisconnectedChartGuids.ValidateAnyChange -= ConnectedCharts_ValidateAnyChange;
            }
            triggerGroup.GetChartsInProject -= TriggerGroup_GetChartsInProject;
            // The image space is recomputed as the largest ImageSize over all trigger groups in
            // the trigger modules that are direct sub-members, and it is pushed to every chart.
            // For example, groups with 120 and 80 give 120. With no groups, every chart gets 0.
            int num = 0;
            foreach (TriggerGroup item in from x in SubMember.OfType<TriggerModule>()
                                                                           select x.SubMember.OfType<TriggerGroup>() into x
                                                                           from y in x
                                                                           select y)
            {
                if (num < item.ImageSize)
                {
                    num = item.ImageSize;
                }
            }
            foreach (Chart item2 in from x in SubMember.OfType<Chart>()
                                    select x)
            {
                item2.SetImageSpace(num);
                // Only charts listed in the group's ConnectedCharts are unbound from it.
                if (triggerGroup.ConnectedCharts.Contains(item2))
                {
                    item2.UndbindTriggerGroup(triggerGroup);
                }
            }
            // The group's cached single picture is dropped from the shared ImageCache so it is not
            // served after the group is gone.
            ImageCache.Instance.RemoveImage(triggerGroup.AbsoluteSinglePicturePath, false);
        }

        private void RemovedTriggerReleaseInfo(TriggerReleaseInfo triggerReleaseInfo)
        {
            removeConnectedTimeMember(triggerReleaseInfo);
        }

        /// <summary>
        /// Removes the client-side group only when a scope client exists, but always disposes the
        /// display group. The field is set to null so a second call finds nothing to release.
        /// </summary>
        private void RemovedDataCollector(RepeatDataCollector repeatDataCollector)
        {
            if (repeatDataCollector != null && repeatDataCollector.DisplayGroup != null)
            {
                if (ScopeClient != null)
                {
                    ScopeClient.RemoveGroup(repeatDataCollector.DisplayGroup.ClientHandle);
                }
                repeatDataCollector.DisplayGroup.Dispose();
                repeatDataCollector.DisplayGroup = null;
            }
        }

        private void addedConnectableTimeMember(MeasurementMemberBase member)
        {
            foreach (Chart subMember in GetSubMember<Chart>())
            {
                subMember._RefreshMemberIfEqual(member);
            }
        }

        /// <summary>
        /// A member that is only being moved keeps its chart links, so charts are told to drop it
        /// only on a real removal.
        /// </summary>
        private void removeConnectedTimeMember(MeasurementMemberBase member)
        {
            if (!member.IsMoving)
            {
                foreach (Chart subMember in GetSubMember<Chart>())
                {
                    subMember._RemovedMemberIfEqual(member);
                }
            }
        }

        private void RemovedTriggerSet(ChannelTriggerSet trigSet)
        {
            trigSet.ConnectedAcquisitionInterpreterValidating -= TriggerSet_ValidatingAcquisition;
        }

        private void RemovedDirectoryTriggerSet(DirectoryTriggerSet dts)
        {
            dts.TimeInsideRecord -= InsideRecord;
            dts.UseServerFileSystemChanged -= TriggerSet_UseServerFileSystemChanged;
            dts.ObservedSystemValidating -= TriggerSet_ObservedSystemValidating;
        }

        /// <summary>
        /// Live playback stops before anything is unbound. RemovedMarker then runs the general
        /// marker cleanup, so the position hooks are detached too. After the image-specific
        /// handlers are removed, the marker is unbound and disconnected from the scope client, and
        /// its MenuStyle child is removed last.
        /// </summary>
        private void RemovedImageMarker(ImageMarker imageMarker)
        {
            imageMarker.StopLivePlayback();
            RemovedMarker(imageMarker);
            imageMarker.ImageAcquisitionGuidChanged -= ImageMarker_ImageAcquisitionGuidChanged;
            imageMarker.ImageAcquisitionChanged -= ImageMarker_ImageAcquisitionChanged;
            imageMarker.TimePositionValidating -= ImageMarker_TimePositionValidating;
            imageMarker.FullUnBind();
            imageMarker.DisConnect(ScopeClient);
            if (imageMarker.MenuStyle != null)
            {
                imageMarker.RemoveMember(imageMarker.MenuStyle);
            }
        }

        /// <summary>
        /// Resets the hide flags and ShowFullArray visibility so the marker's properties show again
        /// once it leaves the project container.
        /// </summary>
        private void RemovedTimeMarker(TimeMarker timeMarker)
        {
            timeMarker.HideMarkerTypeProperty = false;
            timeMarker.HideMarker3DTypeProperty = false;
            removeConnectedTimeMember(timeMarker);
            timeMarker.HideShowFullArray = false;
            timeMarker.ShowFullArrayChanged -= Timemarker_ShowFullArrayChanged;
        }

        /// <summary>
        /// After base cleanup, connectable charts are disconnected only when a scope client exists.
        /// Other charts drop references to this chart, and each trigger group in the trigger module
        /// removes it from its own lists.
        /// </summary>
        protected override void RemovedChart(Chart chart)
        {
            base.RemovedChart(chart);
            EventChart eventChart = (chart as EventChart);
            if (eventChart != null)
            {
                eventChart.DisplayFrameEnded -= Chart_DisplayFrameEnded;
                eventChart.DataChangeHandler -= Chart_DataChangeHandler;
            }
            chart.AddedTriggerImage -= Chart_AddedTriggerImage;
            chart.DisplayWidthValidating -= Chart_DisplayWidthValidating;
            chart.AnchorTimestampChanged -= Chart_AnchorTimestampChanged;
            chart._AcquisitionByGuid = null;
            ConnectableChart connectableChart = (chart as ConnectableChart);
            if (connectableChart != null)
            {
                if (ScopeClient != null)
                {
                    connectableChart.Disconnect(ScopeClient);
                }
                connectableChart.ChannelBindingChanged -= Connectable_ChannelBindingChanged;
            }
            YTChart yTChart = (chart as YTChart);
            if (yTChart != null)
            {
                yTChart.DisplayOverwriteModeChanged -= Chart_OverwriteChanged;
            }
            removeConnectedTimeMember(chart);
            foreach (TriggerGroup subMember in GetSubMember<TriggerModule, TriggerGroup>())
            {
                subMember.RemoveChart(chart);
            }
        }

        /// <summary>
        /// Time markers also leave every overview chart they were added to. For every marker, the
        /// validation and position-change handlers are removed and the GetNearestPosition delegate
        /// is cleared, since it is assigned rather than subscribed.
        /// </summary>
        protected override void RemovedMarker(Marker marker)
        {
            base.RemovedMarker(marker);
            TimeMarker timeMarker = (marker as TimeMarker);
            if (timeMarker != null)
            {
                RemovedTimeMarker(timeMarker);
                foreach (Chart item in subMember.OfType<Chart>())
                {
                    if (item.OverviewChart != null)
                    {
                        item.OverviewChart.RemoveMarker(timeMarker);
                    }
                }
            }
            marker.PositionValidating -= Marker_PositionValidating;
            marker.GetNearestPosition = null;
            marker.PositionChanged -= TimeMarker_PositionChanged;
        }

        /// <summary>
        /// The pending counter rises before the work is queued, so it counts the save from the
        /// moment of the call. It falls in finally whether the save succeeds or throws. Exceptions
        /// that escape SaveSubData are discarded on the worker thread.
        /// </summary>
        internal void SaveSubDataAsync(string path, TriggerGroup trigGroup, long releaseTime)
        {
            Interlocked.Increment(ref pendingAsyncSubSaveCollbackCount);
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
                try
                {
                    SaveSubData(path, trigGroup, releaseTime);
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    Interlocked.Decrement(ref pendingAsyncSubSaveCollbackCount);
                }
            });
        }

        /// <summary>
        /// The file is laid out as a header at offset 0, then the data the scope client writes,
        /// then the cloned project configuration appended at the end. The header is rewritten last
        /// with the configuration's offset and size. The flag marks a failed save so that the
        /// partly written file is deleted in finally.
        /// </summary>
        internal void SaveSubData(string path, TriggerGroup trigGroup, long releaseTime)
        {
            FileInfo fileInfo = new FileInfo(path);
            bool flag = false;
            FileStream fileStream = null;
            ScopeProject Copy = null;
            try
            {
                // Both precondition failures are thrown inside the try, so they are logged and
                // reported like any other save error.
                if (!HaveSubSaveDataState)
                {
                    throw new WrongScopeStateException(ScopeState, ScopeViewState.Record);
                }
                // The extension is compared with a case-sensitive ordinal string comparison.
                if (fileInfo.Extension != ScopeExtendedDataFileExtention)
                {
                    throw new FileLoadException(Resource.Exception_Message_LoadDataFile_FileTypeInvalid);
                }
                fileStream = File.Create(path);
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);
                // Channel slots are filled in the order CollectDifferentAcquisitions yields
                // acquisitions. The header built from DataRowCount must have at least that many
                // slots.
                DataConfigFileHeader dataConfigFileHeader = new DataConfigFileHeader(DataRowCount);
                int num = 0;
                foreach (Acquisition item in CollectDifferentAcquisitions())
                {
                    dataConfigFileHeader.ChannelInfos[num++].Handle = item.ScopeClientChannel.FileHandle;
                }
                long riQuestedTime = trigGroup.SubSaveLength;
                long clockTimeRecordStart;
                // When the save is limited to connected charts and some charts are disconnected,
                // the clone keeps only the connected charts. Acquisitions that none of its members
                // reference any more are removed, with messages suppressed during the removal.
                if (trigGroup.SubSaveOnlyConnectedCharts && trigGroup.DisconnectedChartGuids.Count > 0)
                {
                    Copy = CloneProject(trigGroup.ConnectedCharts);
                    Copy.SuppressMessages = true;
                    Acquisition[] array = Copy.DataPool.GetSubMember<Acquisition>((Acquisition x) => !Copy.GetAcquisitionRefs(x).Any()).ToArray();
                    Copy.DataPool.RemoveMemberRange(array);
                    Copy.SuppressMessages = false;
                }
                else
                {
                    Copy = CloneProject(null);
                }
                // Each cloned acquisition takes the live client channel of the project acquisition
                // with the same target, so GetRecordInfo below can query the running client.
                foreach (Acquisition item2 in Copy.DataPool.SubMember.OfType<Acquisition>())
                {
                    Acquisition acquisition = (from x in DataPool.SubMember.OfType<Acquisition>()
                                               where x.HasSameTarget(item2)
                                               select x).FirstOrDefault();
                    if (acquisition != null)
                    {
                        item2.ScopeClientChannel = acquisition.ScopeClientChannel;
                    }
                }
                Copy.SetExternalPathes(path);
                // The header is written, and the stream is rewound before the client writes its
                // data. On success the header is read back from the file rather than reused, so
                // whatever the client stored there is kept.
                fileStream.Seek(0L, SeekOrigin.Begin);
                dataConfigFileHeader.ToStream(binaryWriter);
                fileStream.Seek(0L, SeekOrigin.Begin);
                if (ScopeClient.SaveSubData(fileStream, out clockTimeRecordStart))
                {
                    fileStream.Position = 0L;
                    dataConfigFileHeader = new DataConfigFileHeader(fileStream);
                    // The configuration starts right after the client's data, at the current file
                    // length.
                    dataConfigFileHeader.ConfigStart = fileStream.Length;
                    fileStream.Seek(0L, SeekOrigin.End);
                    // For example, releaseTime 5000 and clockTimeRecordStart 3000 give
                    // StartRecordTime 2000, and each channel's record info is taken for the window
                    // 2000..5000.
                    Copy.RecordTime = clockTimeRecordStart;
                    Copy.StartRecordTime = releaseTime - clockTimeRecordStart;
                    foreach (Acquisition item3 in Copy.DataPool.SubMember.OfType<Acquisition>())
                    {
                        if (ScopeClient != null && item3.ScopeClientChannel != null)
                        {
                            ChannelRecordInfo recordInfo = ScopeClient.GetRecordInfo(item3.ScopeClientChannel, releaseTime - clockTimeRecordStart, releaseTime);
                            SavedExternalInformation savedExternalInformation = item3.SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                            if (savedExternalInformation != null)
                            {
                                savedExternalInformation.Starttime = recordInfo.StartTimestamp;
                                savedExternalInformation.Endtime = recordInfo.EndTimestamp;
                                savedExternalInformation.DataAmount = recordInfo.DatapointAmount;
                            }
                        }
                    }
                    // Image markers not attached to the axis are pinned at the release time in the
                    // saved copy.
                    foreach (ImageMarker item4 in from x in Copy.GetAllMarker<ImageMarker>(true, false)
                                                  where !x.AttachToAxis
                                                  select x)
                    {
                        item4.AttachToAxis = true;
                        item4.TimePosition = releaseTime;
                    }
                    if (Copy.TriggerModule != null)
                    {
                        foreach (TriggerGroup acq in Copy.TriggerModule.SubMember.OfType<TriggerGroup>())
                        {
                            // Each cloned trigger group keeps only release infos inside the same
                            // saved window.
                            acq.TrimmTriggerRealesInfos(releaseTime - clockTimeRecordStart, releaseTime);
                        }
                    }
                    Copy.SaveToStream(fileStream);
                    // Example: ConfigStart 10000 and a stream position of 12500 after saving give
                    // ConfigSize 2500. The completed header then overwrites the one at offset 0.
                    dataConfigFileHeader.ConfigSize = fileStream.Position - dataConfigFileHeader.ConfigStart;
                    fileStream.Seek(0L, SeekOrigin.Begin);
                    dataConfigFileHeader.ToStream(fileStream);
                    // The file is registered with the trigger group's auto-delete handling only
                    // after a successful save.
                    trigGroup.AutoDeleteAddFile(path);
                    string @string = string.Format(Resource.ScopeProject_SaveSubData_A_triggered_Sub_Save_was_stored_at___0___, path);
                    RaiseMessage(@string, MessageEventArgs.MessageType.Info);
                }
                else
                {
                    // A client save that returns false raises no exception but still marks the
                    // file for deletion.
                    flag = true;
                }
            }
            catch (Exception e)
            {
                // The error is logged, the client's SaveSubData is called with a null stream, and
                // Errorhandler receives a generic failure message that wraps the original
                // exception.
                global::Logging.LoggingManager.LogLine(new ScopeLog(Resource.ScopeProject_SaveSubData_Error_on_storing_Sub_Save_ + " -> " + e.Message, global::Logging.Severity.Error, null, "Scope View", null, this, base.Namespace));
                flag = true;
                long clockTimeRecordStart2;
                ScopeClient.SaveSubData(null, out clockTimeRecordStart2);
                string message = Resource.Message_Text_SaveDataFailed;
                Errorhandler(new Exception(message, e));
            }
            finally
            {
                // The clone and the stream are disposed before the delete attempt. Any error while
                // deleting the failed file is ignored.
                Copy?.Dispose();
                fileStream?.Dispose();
                if (flag && fileInfo.Exists)
                {
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Blanks the external file path of every saved-external-information member of every
        /// acquisition in the data pool. StartRecord calls it on both the normal and the restart
        /// path.
        /// </summary>
        internal void ClearImageFileRefs()
        {
            foreach (Acquisition subMember in DataPool.GetSubMember<Acquisition>())
            {
                foreach (SavedExternalInformation subMember2 in subMember.GetSubMember<SavedExternalInformation>())
                {
                    subMember2.ExternalFilePath = string.Empty;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the state is exactly Record. With onlyAutoStartCharts false, every
        /// chart that is a direct sub-member is started.
        /// </summary>
        public void StartAllCharts(bool onlyAutoStartCharts)
        {
            if (ScopeState == ScopeViewState.Record)
            {
                foreach (Chart item in from x in SubMember.OfType<Chart>()
                                       select x)
                {
                    if (!onlyAutoStartCharts || item.AutoStart)
                    {
                        item.StartDisplay();
                    }
                }
            }
        }

        /// <summary>
        /// Like StartAllCharts, acts only in the Record state, and then stops every direct chart.
        /// </summary>
        public void StopAllCharts()
        {
            if (ScopeState == ScopeViewState.Record)
            {
                foreach (Chart item in from x in SubMember.OfType<Chart>()
                                       select x)
                {
                    item.StopDisplay();
                }
            }
        }

        public void StartRecord()
        {
            StartRecord(restart: false);
        }

        /// <summary>
        /// Runs in two phases. The first runs under extCmdSync and returns silently if the lock is
        /// not acquired within extCmdSyncTimeout. A restart skips error-list clearing, the state
        /// and data checks, feature validation, duplicate removal and configuration checks.
        /// </summary>
        private void StartRecord(bool restart)
        {
            if (!extCmdSync.Enter(extCmdSyncTimeout))
            {
                return;
            }
            try
            {
                if (!restart)
                {
                    if (ScopeUserSettings.Instance.GeneralOptions.ClearOnRecordStart)
                    {
                        this.RequestClearErrorList?.Invoke(this, EventArgs.Empty);
                    }
                    // Returns from inside the try, so finally releases the lock and the second
                    // phase is skipped.
                    if (ScopeState == ScopeViewState.Running || ScopeState == ScopeViewState.Record)
                    {
                        return;
                    }
                    // A project that already holds loaded data cannot start a new record.
                    if (ContainsData)
                    {
                        throw new InvalidOperationException(Resource.ScopeProject_StartRecord_Could_not_start_a_Record_from_an__svdx_File__Extract_Configuration_first_to_start_a_new_Record_);
                    }
                    ValidateFeatureInter(Features.StartRecord);
                    // A false result from RemoveDoubledAcquisitions aborts the start without an
                    // error.
                    if (!RemoveDoubledAcquisitions())
                    {
                        return;
                    }
                    CheckConfiguration();
                }
                ClearImageFileRefs();
                // The state must still be Config here. Otherwise the thrown exception reaches the
                // outer catch and goes to Errorhandler.
                if (ScopeState != ScopeViewState.Config)
                {
                    throw new WrongScopeStateException(ScopeState, ScopeViewState.Config);
                }
                ClearShadowInfos();
                try
                {
                    // Connection errors other than OpcException are reported, and the method goes
                    // on to check the state. An OpcException passes both filters, releases the
                    // lock and leaves the method.
                    Connect(false);
                }
                catch (Exception ex) when (!(ex is OpcException))
                {
                    Errorhandler(ex);
                }
                // Only if connecting reached Running do the directory trigger sets start watching,
                // and this happens before the client starts recording.
                if (ScopeState == ScopeViewState.Running)
                {
                    if (TriggerModule != null)
                    {
                        foreach (TriggerGroup item in from x in TriggerModule.SubMember.OfType<TriggerGroup>()
                                                      select x)
                        {
                            foreach (DirectoryTriggerSet item2 in from x in item.SubMember.OfType<DirectoryTriggerSet>()
                                                                  select x)
                            {
                                item2.StartWatching();
                            }
                        }
                    }
                    ScopeClient.StartRecord();
                }
            }
            catch (Exception ex2) when (!(ex2 is OpcException))
            {
                Errorhandler(ex2);
            }
            finally
            {
                extCmdSync.Exit();
            }
            // The second phase runs outside the lock. It runs after the first phase completes or
            // after a handled error, but stops if the state is below Config.
            try
            {
                if (ScopeState < ScopeViewState.Config)
                {
                    return;
                }
                // With AutoConnectCharts set, every connectable chart connects to the client,
                // charts start asynchronously in ClientStart mode, and finishConnect is signalled.
                if (AutoConnectCharts)
                {
                    foreach (ConnectableChart item3 in from x in SubMember.OfType<ConnectableChart>()
                                                       select x)
                    {
                        item3.Connect(ScopeClient, true);
                    }
                    if (StartMode == RunMode.ClientStart)
                    {
                        StartAllCharts_Async();
                    }
                    finishConnect.Set();
                }
                InitProjectMarker();
                // Image markers in every MarkerContainer directly under the project are first all
                // connected and bound. A second pass starts their live playback and attaches them
                // to the end, so binding is complete before any playback starts.
                foreach (ImageMarker item4 in from x in (from x in SubMember.OfType<MarkerContainer>()
                                                         select x.SubMember.OfType<ImageMarker>() into x
                                                         from y in x
                                                         select y)
                                              select x)
                {
                    item4.Connect(ScopeClient);
                    item4.FullBind();
                }
                foreach (ImageMarker item5 in from x in (from x in SubMember.OfType<MarkerContainer>()
                                                         select x.SubMember.OfType<ImageMarker>() into x
                                                         from y in x
                                                         select y)
                                              select x)
                {
                    item5.StartLivePlayback();
                    item5.AttachToEnd();
                }
                markerDisplayGroup?.RefreshMarkerValues();
            }
            catch (Exception reference)
            {
                Errorhandler(reference);
            }
        }
    }
}
