/*
 * Wires trigger groups, trigger sets, time and image markers and charts into the scope project as
 * they are added, by subscribing project handlers to their events and giving them callbacks that
 * read project state. The handlers then keep these members consistent: they reconcile chart
 * bindings with trigger groups, rewrite sub-save paths into placeholder form, and move marker
 * selections when release infos are removed. They also answer data lookups for markers and run
 * trigger exports, which are throttled by semaphores shared across the whole project. Several
 * steps are skipped while onReadXML or isCloning is set, so that membership lists are not pruned
 * or extended during loading or copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Utilities;
using ScopeExporter = TwinCAT.Measurement.Scope.API.Export.ScopeExporter;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
    {
        /// <summary>
        /// Subscribes every project handler before ProjectName is set and before the validating
        /// handler is called directly. That direct call puts a SubSavePath the group brought with
        /// it through the same placeholder rewriting as later edits.
        /// </summary>
        private void AddedTriggerGroup(TriggerGroup triggerGroup)
        {
            // Runs only once the project has a file path. The group folder becomes a sibling of
            // the project file, named by the group's file-system-friendly title: a project at
            // D:\m\p with title T gives D:\m\T.
            if (FilePath != "") triggerGroup.FolderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FilePath), triggerGroup.FileSystemFriendlyTitle);

            triggerGroup.StoreSubSave += TriggerGroup_StoreSubSave;
            triggerGroup.ImageSizeChanged += TriggerGroup_ImageSizeChanged;
            triggerGroup.SubSavePathChanging += TriggerGroup_SubSavePathChanging;
            triggerGroup.SubSavePathChanged += TriggerGroup_SubSavePathChanged;
            triggerGroup.TriggerActionChanging += TriggerGroup_TriggerActionChanging;
            triggerGroup.SubSavePathValidating += TriggerGroup_SubSavePathValidating;
            triggerGroup.TriggerReleaseInfoSelected += TriggerReleaseInfo_Selected;
            triggerGroup.VisibleChanged += TriggerGroup_VisibleChanged;
            triggerGroup.CategoryChanged += TriggerGroup_CategoryChanged;
            triggerGroup.EnabledChanged += TriggerGroup_EnabledChanged;
            triggerGroup.ExportData += TriggerGroup_ExportEvent;
            triggerGroup.CollectData += TriggerGroup_CollectData;
            triggerGroup.MemberContentChanged += TriggerGroup_MemberContentChanged;
            // IsShaddow is assigned rather than subscribed, so it replaces any callback the group
            // already held.
            triggerGroup.IsShaddow = TriggerGroup_IsShaddow;
            triggerGroup.ConnectedChartsChanged += TriggerGroup_ConnectedChartsChanged;
            triggerGroup.BeforeConnectedChartsChanged += TriggerGroup_BeforeConnectedChartsChanged;
            triggerGroup.DisconnectedChartGuidsChanged += TriggerGroup_DisconnectedChartGuidsChanged;
            triggerGroup.BeforeDisconnectedChartGuidsChanged += TriggerGroup_BeforeDisconnectedChartGuidsChanged;
            triggerGroup.ResolveExportPath += TriggerGroup_ResolveExportPath;
            triggerGroup.CheckAcquisitionExistence += TriggerGroup_CheckAcquisitionExistence;
            // Collection-level validators are attached only when the collection exists.
            if (triggerGroup.ConnectedCharts != null)
            {
                triggerGroup.ConnectedCharts.CollectionChanged += ConnectedCharts_CollectionChanged;
                triggerGroup.ConnectedCharts.ValidateNewItem += ConnectedCharts_ValidateNewItem;
                triggerGroup.ConnectedCharts.ValidateAnyChange += ConnectedCharts_ValidateAnyChange;
            }
            if (triggerGroup.DisconnectedChartGuids != null)
            {
                triggerGroup.DisconnectedChartGuids.CollectionChanged += DisconnectedChartGuids_CollectionChanged;
                triggerGroup.DisconnectedChartGuids.ValidateNewItem += DisconnectedChartGuids_ValidateNewItem;
                // The GUID list shares the any-change validator used for ConnectedCharts.
                triggerGroup.DisconnectedChartGuids.ValidateAnyChange += ConnectedCharts_ValidateAnyChange;
            }
            triggerGroup.GetChartsInProject += TriggerGroup_GetChartsInProject;

            triggerGroup.ProjectName = Name;

            TriggerGroup_SubSavePathValidating(triggerGroup, new ValidatingEventArgs(triggerGroup.SubSavePath));

            // When not loading or cloning, removes connected charts that are not in this project
            // and disconnected GUIDs that match no chart here. ToList takes a copy, so removing
            // items does not disturb the loop.
            if (!onReadXML && !isCloning)
            {
                foreach (Chart c in triggerGroup.ConnectedCharts.ToList())
                {
                    if (!this.Contains(c)) triggerGroup.RemoveChart(c);
                }

                foreach (Guid disconnectedChartGuid in triggerGroup.DisconnectedChartGuids.ToList())
                {
                    if (!this.Any<Chart>(x => x.Guid == disconnectedChartGuid)) triggerGroup.DisconnectedChartGuids.Remove(disconnectedChartGuid);
                }
            }

            // For each chart in the project: syncs its binding to this group, resizes its marker
            // image space and refreshes any cached copy of the group or its release infos. Outside
            // XML reading, it also offers the chart to the group through AddMissingChart.
            foreach (Chart chart in SubMember.OfType<Chart>())
            {
                _UpdateChartTriggerGroupBindings(triggerGroup, chart);
                chart.SetImageSpace(GetMaxImageSize());
                chart._RefreshMemberIfEqual(triggerGroup);
                foreach (TriggerReleaseInfo info in triggerGroup.GetTriggerReleaseInfos())
                {
                    chart._RefreshMemberIfEqual(info);
                }
                if (!onReadXML) triggerGroup.AddMissingChart(chart);
                
            }
        }

        /// <summary>
        /// Reconciles one chart with one group from ConnectedCharts membership alone. It binds if
        /// the chart is listed and unbinds otherwise, so repeated calls are harmless.
        /// </summary>
        private void _UpdateChartTriggerGroupBindings(TriggerGroup triggerGroup, Chart chart)
        {
            if (triggerGroup.ConnectedCharts.Contains(chart))
            {
                chart.BindTriggerGroup(triggerGroup);
            }
            else
            {
                chart.UndbindTriggerGroup(triggerGroup);
            }

        }

        /// <summary>
        /// When release infos leave a group, every MarkerControlStyle in the project's marker
        /// containers moves its selection to the first remaining info later than the removed one,
        /// or to null. Example: removing 200 with remaining 100, 300, 400 in that order selects
        /// 300. The choice is the first match in GetTriggerReleaseInfos order, not the smallest
        /// later time.
        /// </summary>
        private void TriggerGroup_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            TriggerGroup triggerGroup = sender as TriggerGroup;
            if (triggerGroup != null && e.Removed != null)
            {
                foreach (TriggerReleaseInfo removedMember in e.Removed.OfType<TriggerReleaseInfo>())
                {
                    foreach (MarkerControlStyle markerControlStyle in SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<MarkerControlStyle>()))
                    {
                        TriggerReleaseInfo firstTriggerReleaseInfo = triggerGroup.GetTriggerReleaseInfos().FirstOrDefault(x => x.ReleaseTime > removedMember.ReleaseTime);
                        markerControlStyle.UpdateSelection(removedMember, firstTriggerReleaseInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Handles two kinds of data request. A server request takes the value paired with the
        /// timestamp from the marker display group for the given client channel and leaves e.Data
        /// unchanged if nothing is found. A chart-layer request finds the chart holding the layer,
        /// converts the timestamp through that chart, and reads the layer sequence at the converted
        /// time.
        /// </summary>
        private void TriggerGroup_CollectData(object sender, FindDataArgs e)
        {
            FindServerDataArgs findServerDataArgs = e as FindServerDataArgs;
            if (findServerDataArgs != null)
            {
                if (findServerDataArgs.DataRelatedClientChannel != null && markerDisplayGroup != null)
                {
                    var pair = markerDisplayGroup.PickDataAndTime(e.Timestamp, findServerDataArgs.DataRelatedClientChannel);
                    if (pair != null) e.Data = pair.Item2;
                }
            }
            else
            {
                FindChartLayerDataArgs chartLayerArgs = e as FindChartLayerDataArgs;
                if (chartLayerArgs != null)
                {
                    Chart chart = this.FirstOrDefault<Chart>(x => x.Contains(chartLayerArgs.ChartLayer));
                    long calcTimestamp = chart.UpdateLayerData_CalcDataTimestamp(e.Timestamp);
                    e.Data = chartLayerArgs.Sequence.GetValue(calcTimestamp);
                }
            }
        }

        /// <summary>
        /// Before its first await, this async void handler runs on the thread that raised
        /// ExportData. The record-wait loop below therefore blocks that thread. Order matters:
        /// clamp the start, resolve the folder, wait for recording to pass the export end, clamp
        /// the end, take a slot, export, then release.
        /// </summary>
        private async void TriggerGroup_ExportEvent(object sender, TwinCAT.Measurement.Scope.API.Export.ExportConfiguration exportconfig)
        {
            if (disposed) return;

            TriggerGroup triggerGroup = sender as TriggerGroup;
            if (triggerGroup != null && exportconfig != null)
            {
                AddChannelsAndImagesToExportConfig(exportconfig, triggerGroup);

                // Clamps the start to the recording start, e.g. a request from 500 with the record
                // starting at 800 exports from 800.
                if (exportconfig.ExportStartTime < StartRecordTime) exportconfig.ExportStartTime = StartRecordTime;

                //filepath magic
                exportconfig.FilePath = GetSubSaveFolder(exportconfig.FilePath);

                // Created lazily on the first export and shared by all trigger groups of the
                // project: three concurrent slots for non-SVD formats, one for SVD, and one
                // cancellation source for all of them.
                if (triggerExportSync == null)
                {
                    triggerExportSync = new System.Threading.SemaphoreSlim(3);
                    triggerExportCancel = new System.Threading.CancellationTokenSource();
                    svdxTriggerExportSync = new System.Threading.SemaphoreSlim(1);
                }

                // While still recording, polls every 200 ms until the recorded end reaches the
                // requested end. A cancel returns before the pending counter is touched.
                while (this.ScopeState == ScopeViewState.Record && this.EndRecordTime < exportconfig.ExportEndTime)
                {
                    if (triggerExportCancel.Token.IsCancellationRequested) return;
                    System.Threading.Thread.Sleep(200);
                }

                // Caps the end at what was actually recorded, e.g. the record stopped at 900 while
                // 1000 was requested.
                if (exportconfig.ExportEndTime > EndRecordTime) exportconfig.ExportEndTime = EndRecordTime;
                bool wasCanceled = false;

                try
                {
                    // Counts exports that are queued or running; the finally block undoes it on
                    // every path out of the try.
                    System.Threading.Interlocked.Increment(ref pendingAsyncSubSaveCollbackCount);
                    int timeout;

                    // With StopMode.ClientStop a queued export gives up after 3 seconds and raises
                    // TimeoutException. Otherwise it waits without limit until a slot frees or the
                    // token is cancelled.
                    if (StopMode == TwinCAT.Scope2.Communications.StopMode.ClientStop)
                    {
                        timeout = 3000;
                    }
                    else
                    {
                        timeout = -1;
                    }

                    //fixed capacity of 1 for svdx
                    if (exportconfig.Format == TwinCAT.Scope2.Communications.ExportFormat.SVD)
                    {
                        // SemaphoreSlim.Wait returns false on timeout, which becomes
                        // TimeoutException, and throws OperationCanceledException when the token
                        // is cancelled.
                        if (!svdxTriggerExportSync.Wait(timeout, triggerExportCancel.Token)) throw new TimeoutException(TwinCAT.Measurement.Scope.API.Properties.Resource.Exception_Export_CannotQueue);
                    }
                    else
                    {
                        if (!triggerExportSync.Wait(timeout, triggerExportCancel.Token)) throw new TimeoutException(TwinCAT.Measurement.Scope.API.Properties.Resource.Exception_Export_CannotQueue);
                    }
                    
                    // A null exporter exports nothing, but the slot is still released in finally.
                    using (ScopeExporter exporter = GenerateExporter(exportconfig))
                    {
                        if (exporter != null)
                        {
                            await exporter.ExportAsync(false);
                            // The files written are handed to the group's auto-delete list.
                            triggerGroup.AutoDeleteAddFile(exporter.GetExportPaths().ToArray());
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancelled wait never took a slot, so the flag stops finally from releasing
                    // one.
                    wasCanceled = true;
                }
                catch (TimeoutException ex)
                {
                    // A timed-out wait also never took a slot; it is treated like a cancel and
                    // reported as well.
                    wasCanceled = true;
                    Errorhandler(ex);
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
                finally
                {
                    System.Threading.Interlocked.Decrement(ref pendingAsyncSubSaveCollbackCount);
                    // Releases the semaphore that matches the format used for Wait above.
                    if (!wasCanceled)
                    {
                        if (exportconfig.Format == TwinCAT.Scope2.Communications.ExportFormat.SVD)
                            svdxTriggerExportSync?.Release();
                        else
                            triggerExportSync?.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Enabled and category changes both only trigger a recalculation of the trigger area size.
        /// </summary>
        private void TriggerGroup_EnabledChanged(object sender, EventArgs e)
        {
            _UpdateTriggerSize();
        }

        private void TriggerGroup_CategoryChanged(object sender, EventArgs e)
        {
            _UpdateTriggerSize();
        }

        /// <summary>
        /// Mirrors group visibility onto acquisitions of the AnalyticsOutAcquisition type that its
        /// channel trigger sets feed. A hidden group makes them HiddenAndDocumentInvisible; the
        /// trigger size is then recalculated.
        /// </summary>
        private void TriggerGroup_VisibleChanged(object sender, EventArgs e)
        {
            TriggerGroup triggerGroup = sender as TriggerGroup;
            if (triggerGroup != null)
            {
                foreach (ChannelTriggerSet triggerSet in triggerGroup.SubMember.OfType<ChannelTriggerSet>())
                {
                    //hide trigger acq in VSO:
                    if (triggerSet.ConnectedAcquisitionInterpreter != null)
                    {
                        AnalyticsOutAcquisition acq = triggerSet.ConnectedAcquisitionInterpreter.Acquisition as AnalyticsOutAcquisition;
                        if (acq != null) acq.VSHierarchySettings = triggerGroup.Visible ? TwinCAT.Measurement.ProjectBase.HierarchyVisibility.Visible : TwinCAT.Measurement.ProjectBase.HierarchyVisibility.HiddenAndDocumentInvisible;
                    }
                }
                _UpdateTriggerSize();
            }
        }

        /// <summary>
        /// Acts only for a visible group. The latest release info by ReleaseTime is only tested for
        /// null, so every chart highlights the group whenever it has at least one release info.
        /// </summary>
        private void _UpdadeChartPositionWithTriggerGroup(TriggerGroup triggerGroup)
        {
            if (triggerGroup.Visible)
            {
                TriggerReleaseInfo infoToUpdate = triggerGroup.GetTriggerReleaseInfos().OrderBy(x => x.ReleaseTime).LastOrDefault();
                if (infoToUpdate != null)
                {
                    foreach (Chart chart in SubMember.OfType<Chart>())
                    {
                        chart.HighlightTriggerGroup(triggerGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Normalises SubSavePath into placeholder form. Setting e.Cancel after writing SubSavePath
        /// rejects the raw value and keeps the rewritten one instead. Absolute paths outside both
        /// known folders are accepted unchanged.
        /// </summary>
        private void TriggerGroup_SubSavePathValidating(object sender, ValidatingEventArgs e)
        {
            TriggerGroup triggerGroup = sender as TriggerGroup;
            if (triggerGroup != null)
            {
                string newValue = e.Value as string;

                if (newValue != null && !String.IsNullOrWhiteSpace(newValue))
                {
                    // Values already in placeholder form pass as they are.
                    if (newValue.StartsWith(ScopeProjectBase.ScopeProjectFolderReplace) || newValue.StartsWith(ScopeProjectBase.FunctionsFolderReplace))
                    {
                        return;
                    }
                    else
                    {
                        //add directory if needed
                        GetSubSaveFolder(newValue);

                        System.IO.FileInfo fi = new System.IO.FileInfo(newValue);
                        // FileInfo.FullName resolves a relative path against the current
                        // directory, so it differs for "out", which becomes
                        // ProjectFolderReplace\out.
                        if (newValue != fi.FullName)
                        {
                            triggerGroup.SubSavePath = System.IO.Path.Combine(ScopeProjectBase.ScopeProjectFolderReplace, newValue);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            string tempLocation;
                            if (!String.IsNullOrEmpty(FilePath))
                            {
                                tempLocation = new System.IO.FileInfo(FilePath).Directory.FullName;

                                // With the project at D:\m\p, the value D:\m\out is rewritten with
                                // the project folder placeholder in place of D:\m.
                                if (newValue.StartsWith(tempLocation))
                                {
                                    triggerGroup.SubSavePath = newValue.Replace(tempLocation, ScopeProjectBase.ScopeProjectFolderReplace);
                                    e.Cancel = true;
                                    return;
                                }
                            }

                            tempLocation =  ScopeProjectBase.ScopeViewFunctionsFolder;
                            
                            if (newValue.StartsWith(tempLocation))
                            {
                                triggerGroup.SubSavePath = newValue.Replace(tempLocation, ScopeProjectBase.FunctionsFolderReplace);
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Null, empty or whitespace input falls back to a SubSaves folder under the
                    // project placeholder.
                    triggerGroup.SubSavePath = System.IO.Path.Combine(ScopeProjectBase.ScopeProjectFolderReplace, "SubSaves");
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void AddedChannelTriggerSet(ChannelTriggerSet trigSet)
        {
            // Validation of the acquisition interpreter a channel trigger set connects to is
            // handled by the project.
            trigSet.ConnectedAcquisitionInterpreterValidating += TriggerSet_ValidatingAcquisition;
        }

        private void AddedDirectoryTriggerSet(DirectoryTriggerSet triggerSet)
        {
            // Hooks validation and server-file-system changes, then refreshes the server system
            // once so the starting state matches the project.
            triggerSet.TimeInsideRecord = InsideRecord;
            triggerSet.ObservedSystemValidating += TriggerSet_ObservedSystemValidating;
            triggerSet.UseServerFileSystemChanged += TriggerSet_UseServerFileSystemChanged;
            RefreshServerSystem(triggerSet);
        }

        private void AddedTimeMarker(TimeMarker timeMarker)
        {
            // An axis-attached marker that lies before the record start is moved to the record
            // end, but only in Record or a later state.
            if (timeMarker.AttachToAxis && ScopeState >= ScopeViewState.Record && timeMarker.TimePosition < StartRecordTime)
            {
                timeMarker.TimePosition = EndRecordTime;
            }

            bool found = false;
            // Only the first chart that contains the marker, searching nested members, decides the
            // flags. Outside an XYChart the marker-type property is hidden, and outside an
            // XYZChart the 3D-type property is hidden.
            timeMarker.HideShowFullArray = true;

            foreach (Chart chart in SubMember.OfType<Chart>())
            {
                if (!found && chart.Contains(timeMarker, true))
                {
                    if (!(chart is XYChart))
                    {
                        timeMarker.HideMarkerTypeProperty = true;
                    }
                    if (!(chart is XYZChart))
                    {
                        timeMarker.HideMarker3DTypeProperty = true;
                    }
                    found = true;
                }
            }
            addedConnectableTimeMember(timeMarker);
        }

        /// <summary>
        /// If the held acquisition is missing or its GUID disagrees, it is looked up by GUID in the
        /// DataPool, giving null if there is no match. If it matches, it is added to the DataPool
        /// when absent.
        /// </summary>
        private void ImageMarker_ImageAcquisitionGuidChanged(object sender, EventArgs e)
        {
            ImageMarker imageMarker = sender as ImageMarker;
            if (imageMarker != null)
            {
                if (imageMarker.ImageAcquisition == null || imageMarker.ImageAcquisition.Guid != imageMarker.ImageAcquisitionGuid)
                {
                    imageMarker.ImageAcquisition = DataPool.SubMember.OfType<Acquisition>().FirstOrDefault(x => x.Guid == imageMarker.ImageAcquisitionGuid);
                }
                else if (imageMarker.ImageAcquisition != null && imageMarker.ImageAcquisition.Guid == imageMarker.ImageAcquisitionGuid)
                {
                    if (!DataPool.Contains(imageMarker.ImageAcquisition, true))
                    {
                        DataPool.AddMember(imageMarker.ImageAcquisition);
                    }
                }
            }
        }

        private void ImageMarker_TimePositionValidating(object sender, ValidatingEventArgs e)
        {
            // Rejects positions after StartRecordTime + RecordTime: with start 1000 and record
            // time 500, 1500 passes and 1501 is refused.
            e.Cancel = ((long)e.Value > RecordTime + StartRecordTime);
        }

        private void ImageMarker_ImageAcquisitionChanged(object sender, EventArgs e)
        {
            ImageMarker imageMarker = sender as ImageMarker;
            if (imageMarker != null && imageMarker.ImageAcquisition != null)
            {
                _UpdateImageMarker(imageMarker);

                // A marker that gets its acquisition during recording starts live playback and
                // follows the newest data.
                if (ScopeState == ScopeViewState.Record)
                {
                    imageMarker.StartLivePlayback();
                    imageMarker.AttachToEnd();
                }
            }
        }

        private void _UpdateImageMarker(ImageMarker imageMarker)
        {
            // Connects only after the Config state, and in this order: attach to the client, bind,
            // then read the value.
            if (imageMarker.ImageAcquisition != null && ScopeState > ScopeViewState.Config)
            {
                imageMarker.Connect(ScopeClient);
                imageMarker.FullBind();
                imageMarker.RefreshValue();
            }
        }

        private void TimeMarker_PositionChanged(object sender, EventArgs e)
        {
            // Refreshes values only in Record or later states and only for positions inside the
            // display group's range, bounds included. The ShowFullArray handler below applies the
            // same rule.
            if (this.ScopeState >= ScopeViewState.Record)
            {
                TimeMarker timeMarker = sender as TimeMarker;
                if (timeMarker != null && MarkerDisplayGroup != null && timeMarker.TimePosition >= MarkerDisplayGroup.RecordStartTime && timeMarker.TimePosition <= MarkerDisplayGroup.EndTime)
                {
                    markerDisplayGroup?.RefreshMarkerValues(timeMarker.ClientMarker);
                }

            }
        }

        private void Timemarker_ShowFullArrayChanged(object sender, EventArgs e)
        {
            if (this.ScopeState >= ScopeViewState.Record)
            {
                TimeMarker timeMarker = sender as TimeMarker;
                if (timeMarker != null && MarkerDisplayGroup != null && timeMarker.TimePosition >= MarkerDisplayGroup.RecordStartTime && timeMarker.TimePosition <= MarkerDisplayGroup.EndTime)
                {
                    markerDisplayGroup?.RefreshMarkerValues(timeMarker.ClientMarker);
                }

            }
        }

        /// <summary>
        /// Only vertical markers held by a project-level MarkerContainer are checked. They are
        /// checked against the channels reached through the ArrayBarChart and AxisGroup members.
        /// </summary>
        private void Marker_PositionValidating(object sender, ValidatingEventArgs e)
        {
            Marker marker = sender as Marker;
            if (marker != null)
            {
                if (marker.Orientation == TwinCAT.Measurement.ControlBaseModels.CursorAlignment.Vertical)
                {
                    if (SubMember.OfType<MarkerContainer>().Any(x => x.Contains(marker)))
                    {
                        IndexMarkerPosHelper.ValidateIndexMarkerPosition(this.GetSubMember<ArrayBarChart>().GetSubMember<AxisGroup>().GetSubMember<Channel>(), marker, e);
                    }
                }
            }
        }

        /// <summary>
        /// Aligns a time given in order to display a correct time in Scope
        /// </summary>
        /// <param name="position">Position where the marker is located in time (ns)</param>
        /// <returns>Position in ns of the time as it would be shown in the chart</returns>
        private double GetNearestPosition(double position)
        {
            // Uses the same channel set as Marker_PositionValidating, so snapping and validation
            // agree.
            return IndexMarkerPosHelper.GetNearestPosition(position, this.GetSubMember<ArrayBarChart>().GetSubMember<AxisGroup>().GetSubMember<Channel>());
        }

        private void TimeMarker_CenterToScreen(object sender, EventArgs e)
        {
            TimeMarker timeMarker = sender as TimeMarker;
            if (timeMarker != null)
            {
                foreach (Chart chart in SubMember.OfType<Chart>())
                {
                    // Each chart recentres on the marker, not just the chart holding it.
                    chart.UpdatePositionWithMarker(timeMarker);
                }
            }
        }

        private void AddedImageMarker(ImageMarker imageMarker)
        {
            // Adds a default stream style when missing. A menu style with fixed sizes is added
            // only for markers in a project-level container, followed by a button refresh.
            if (imageMarker.ImageStreamStyle == null) imageMarker.AddMember(new ImageStreamStyle());
            if (imageMarker.MenuStyle == null && SubMember.OfType<MarkerContainer>().Any(x => x.Contains(imageMarker)))
            {
                imageMarker.AddMember(new ChartMenuStyle() { ButtonSize = new System.Drawing.Size(22, 22), TimeStripFontSize = 11f, ToolStripFontSize = 11f, EnabledTimeLabels = TimesEnabled.All });
                imageMarker.RefreshButtons();
            }
            if (this.DataPool != null)
            {
                // Keeps the marker's acquisition in the DataPool. When only a non-empty GUID is
                // known, the acquisition is resolved from the pool instead.
                if (imageMarker.ImageAcquisition != null && !this.DataPool.Contains(imageMarker.ImageAcquisition, true)) this.DataPool.AddMember(imageMarker.ImageAcquisition);
                if (this.DataPool != null && imageMarker.ImageAcquisition == null && imageMarker.ImageAcquisitionGuid != Guid.Empty) imageMarker.ImageAcquisition = this.DataPool.SubMember.OfType<Acquisition>().FirstOrDefault(x => x.Guid == imageMarker.ImageAcquisitionGuid);
            }
            imageMarker.ImageAcquisitionGuidChanged += ImageMarker_ImageAcquisitionGuidChanged;
            imageMarker.ImageAcquisitionChanged += ImageMarker_ImageAcquisitionChanged;
            imageMarker.TimePositionValidating += ImageMarker_TimePositionValidating;

            _UpdateImageMarker(imageMarker);
            // Only the first project-level MarkerContainer is checked.
            MarkerContainer cont = this.GetSubMember<MarkerContainer>().FirstOrDefault();
            if (ScopeState == ScopeViewState.Record)
            {
                // During recording, a marker in that container plays live and sticks to the end.
                // Otherwise it only starts playback if it is the first ImageMarker of a live
                // chart's container.
                if (cont != null && cont.Contains(imageMarker))
                {
                    imageMarker.StartLivePlayback();
                    imageMarker.AttachToEnd();
                }
                else
                {
                    foreach (Chart chart in this.GetSubMember<Chart>().Where(x => x.Live))
                    {
                        MarkerContainer mc = chart.FirstOrDefault<MarkerContainer>();
                        if (mc != null && mc.FirstOrDefault<ImageMarker>() == imageMarker) imageMarker.StartLivePlayback();
                    }
                }
            }
        }

        protected override void AddedChart(Chart chart)
        {
            // Callbacks are passed as delegates, so the chart reads project values such as
            // UseRecordTime when it calls them, not when it is added.
            base.AddedChart(chart);
            EventChart eventChart = chart as EventChart;
            if (eventChart != null)
            {
                eventChart.DisplayFrameEnded += Chart_DisplayFrameEnded;
                eventChart.DataChangeHandler += Chart_DataChangeHandler;
            }
            chart.DisplayWidthValidating += Chart_DisplayWidthValidating;
            chart.GetRecordTime = () => { return UseRecordTime; };
            chart.GetTriggerGroupsFromProject = GetTriggerGroups;
            chart.GetMarkerImageSpace = GetMaxImageSize;
            chart.AddedTriggerImage += Chart_AddedTriggerImage;
            chart._AcquisitionByGuid = AcquisitionByGuid;
            chart.AnchorTimestampChanged += Chart_AnchorTimestampChanged;
            YTChart ytChart = chart as YTChart;
            if (ytChart != null)
            {
                ytChart.DisplayOverwriteModeChanged += Chart_OverwriteChanged;
            }
            if (ScopeState == ScopeViewState.Record)
            {
                RefreshHistoricDisplayWidth(new List<Chart>() { chart });
            }
            ConnectableChart connChart = chart as ConnectableChart;
            if (connChart != null)
            {
                connChart.ChannelBindingChanged += Connectable_ChannelBindingChanged;
                // Auto-connects only when a client exists and AutoConnectCharts is set.
                if (ScopeClient != null && AutoConnectCharts) connChart.Connect(ScopeClient, false);
            }
            chart.SetImageSpace(GetMaxImageSize());
            addedConnectableTimeMember(chart);
            CheckChartDisplayWidth(chart);
            // Outside loading and cloning, the new chart is offered to every trigger group found
            // in trigger modules.
            if (!onReadXML && !isCloning)
            {
                foreach (TriggerGroup triggerGroup in GetSubMember<TriggerModule, TriggerGroup>())
                {
                    triggerGroup.AddMissingChart(chart);
                }
            }
        }

        protected override void AddedOverviewChart(OverviewChart overviewChart)
        {
            base.AddedOverviewChart(overviewChart);
            // The two bounds together match only the Record state.
            if (ScopeState >= ScopeViewState.Record && ScopeState <= ScopeViewState.Record) overviewChart.StartTime = StartRecordTime;
        }

        protected override void AddedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
        {
            base.AddedAcquisitionInterpreter(acquisitionInterpreter);
            // Markers that use this acquisition are refreshed only when the interpreter already
            // has one.
            if (acquisitionInterpreter.Acquisition != null)
            {
                RefreshAllMarkerWithAcquisition(acquisitionInterpreter);
            }
        }
    }
}
