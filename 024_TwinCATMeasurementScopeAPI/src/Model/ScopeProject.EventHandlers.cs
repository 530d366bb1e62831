/*
 * Reacts to events from the project's charts, acquisitions, trigger sets, trigger groups, marker
 * display groups and scope client, and keeps the project's state in line with them. Element-update
 * and data-change handlers live in keyed collections: adding returns a key taken from a counter,
 * and that key is used for removal. Chart events fan out to a snapshot of these handlers with the
 * project as sender. Validating handlers accept or veto a value by setting Cancel on the event
 * args. Display widths are clamped to the record times and rounded down to multiples of 100,
 * client state and time events update ScopeState and the record times, and marker frames spread
 * their values over chart channels.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Logging;
using TwinCAT.Ads;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.Extensibility.Interop.ProjectObserver;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.Scope.API.Properties;
// ReSharper disable RedundantUsingDirective
// ReSharper disable LoopCanBeConvertedToQuery
using MeasurementMemberBase = TwinCAT.Measurement.ProjectBase.MeasurementMemberBase;
using PreviousFilesArgs = TwinCAT.Scope2.Communications.PreviousFilesArgs;
using ScopeClientStates = TwinCAT.Scope2.ScopeClient.ScopeClientStates;
using StateEventArgs = TwinCAT.Scope2.ScopeClient.StateEventArgs;
using StatusTimesEventArgs = TwinCAT.Scope2.ScopeClient.StatusTimesEventArgs;
using StopMode = TwinCAT.Scope2.Communications.StopMode;
using TcAdsScopeClient = TwinCAT.Scope2.ScopeClient.TcAdsScopeClient;
using TriggerEventAction = TwinCAT.Scope2.Communications.TriggerEventAction;

// ReSharper restore LoopCanBeConvertedToQuery

#endregion

// ReSharper disable once CheckNamespace

#pragma warning disable 612, 618

namespace TwinCAT.Measurement.Scope.API.Model
{
    partial class ScopeProject : IScopeMemberInternal
    {
        #region ObserverAttributes

        /// <summary>
        /// Stores the handler under a fresh key. _ElementUpdateHandlerIdx is passed by ref so the
        /// counter moves on with each call. The returned key is the only handle for
        /// RemoveElementUpdateHandler.
        /// </summary>
        public override int AddElementUpdateHandler(ElementUpdateHandler handler)
        {
            return _ElementUpdateHandler.AddIncrementedKey(ref _ElementUpdateHandlerIdx, handler);
        }

        public override void RemoveElementUpdateHandler(int handlerIdx)
        {
            // The result of TryRemove is discarded, so passing a key that was never issued or was
            // already removed is not reported to the caller.
            _ElementUpdateHandler.TryRemove(handlerIdx);
        }

        protected override void ClearElementUpdateHandler()
        {
            _ElementUpdateHandler.Clear();
        }

        /// <summary>
        /// Only EventChart senders notify observers; the update carries that chart's Guid. ToList
        /// iterates a copy, so a handler that adds or removes handlers while being called does not
        /// change the running loop.
        /// </summary>
        private void Chart_DisplayFrameEnded(object sender, EventArgs e)
        {
            EventChart s = sender as EventChart;
            if (s != null)
                foreach (ElementUpdateHandler handler in _ElementUpdateHandler.Values.ToList())
                    handler(this, new ScopeProjectObserver.UpdateEventArgs(s.Guid));
        }

        #endregion

        #region DataChangeHandler

        public override int AddDataChangeHandler(DataChangeHandler handler)
        {
            return _DataChangeHandler.AddIncrementedKey(ref _DataChangedHandlerIdx, handler);
        }

        public override void RemoveDataChangeHandler(int handlerIdx)
        {
            _DataChangeHandler.TryRemove(handlerIdx);
        }

        protected override void ClearDataChangeHandler()
        {
            _DataChangeHandler.Clear();
        }

        /// <summary>
        /// Every registered handler gets the same args, but the sender seen by the handlers is this
        /// project rather than the chart. The loop iterates a copy of the values, as with element
        /// updates.
        /// </summary>
        private void Chart_DataChangeHandler(object sender, IDataEventArgs args)
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (DataChangeHandler handler in _DataChangeHandler.Values.ToList())
                handler(this, args);
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Only DirectoryTriggerSet senders cause their server system to be refreshed; other
        /// senders are ignored.
        /// </summary>
        private void TriggerSet_UseServerFileSystemChanged(object sender, EventArgs e)
        {
            DirectoryTriggerSet s = sender as DirectoryTriggerSet;
            if (s != null)
            {
                RefreshServerSystem(s);
            }
        }

        /// <summary>
        /// Rejects an AmsNetId that IsNetIdValid refuses for this trigger set. Values of other
        /// types, and senders that are not a DirectoryTriggerSet, leave Cancel as it was.
        /// </summary>
        private void TriggerSet_ObservedSystemValidating(object sender, ValidatingEventArgs e)
        {
            DirectoryTriggerSet s = sender as DirectoryTriggerSet;
            if (s != null)
            {
                AmsNetId netId = e.Value as AmsNetId;
                if (netId != null)
                {
                    e.Cancel = !IsNetIdValid(s, netId);
                }
            }
        }

        /// <summary>
        /// Acts only from Connected upward in the ScopeViewState ordering, and never in Reply_SVDX.
        /// A Detached scope needs the user's OK, unless messages are suppressed. Every other
        /// qualifying state disconnects with the default overload.
        /// </summary>
        private void Member_RequestDisconnect(object sender, EventArgs e)
        {
            if (ScopeState >= ScopeViewState.Connected && ScopeState != ScopeViewState.Reply_SVDX)
            {
                if (ScopeState == ScopeViewState.Detached)
                {
                    IAnswer answer = null;
                    if (!SuppressMessages)
                        answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
                            new OKCancelQuestion(
                                Resource.Message_ScopeProject_DisconnectDetached_Title,
                                Resource.Message_ScopeProject_DisconnectDetached_Text,
                                "Disconnect_Detached",
                                StandardAnswers.OK
                                )
                            );
                    // && binds tighter than ||. The branch runs when the answer is OK, or whenever
                    // SuppressMessages is set, in which case no question was asked and answer
                    // stays null.
                    if (answer is StandardAnswer standardAnswer && standardAnswer.Result == StandardAnswers.OK || SuppressMessages)
                    {
                        // Delete all SubsaveData before Disconnection, because of possible Invalid Trigger
                        ClearShadowInfos();

                        // Disconnect without Stop
                        Disconnect(true, false, true);
                    }
                }
                else
                {
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Non-long values and non-Chart senders pass unchanged. Cancel takes the result of
        /// RefreshChartDisplayWidth, which is true when the requested width is out of range. In
        /// most of those cases the chart's DisplayWidth has already been overwritten with a clamped
        /// value, so the request is refused in favour of it.
        /// </summary>
        private void Chart_DisplayWidthValidating(object sender, ValidatingEventArgs e)
        {
            Chart s = sender as Chart;
            if (s != null && e.Value is long displayWidth)
            {
                e.Cancel = RefreshChartDisplayWidth(s, displayWidth);
            }
        }

        private void RefreshChartsDisplayWidth()
        {
            // EventCharts are left out. The boolean results are ignored, because here each chart
            // is only re-clamped to its current width.
            foreach (Chart chart in SubMember.OfType<Chart>().Where(x => !(x is EventChart)))
            {
                RefreshChartDisplayWidth(chart);
            }
        }

        private bool RefreshChartDisplayWidth(Chart chart)
        {
            return RefreshChartDisplayWidth(chart, chart.DisplayWidth);
        }

        /// <summary>
        /// Returns true when the width is rejected. Outside the ClientStop case it first clamps to
        /// UseRecordTime; for example, with UseRecordTime 1000 a width of 1500 becomes 1000. Then,
        /// when connected, it clamps to the recorded span; with EndRecordTime minus StartRecordTime
        /// equal to 450, a width of 600 becomes 400 after rounding.
        /// </summary>
        private bool RefreshChartDisplayWidth(Chart chart, long displayWidth)
        {
            // Safety reduction in case of an active test: StopMode EndWithStop 
            if (StopMode == StopMode.ClientStop && !ScopeState.IsReply())
            {
                // Tighter limit while a test is active with StopMode.ClientStop and the
                // scope is not replaying. The recorded time is cut by a margin that grows with its
                // size: above 600000000 by 100000000, above 200000000 by 20000000, otherwise by
                // 10000000. For example, 700000000 gives 600000000, and 300000000 gives 280000000.
                var timeMax = UseRecordTime;
                if (timeMax > 600000000)
                    timeMax -= 100000000;
                else if (timeMax > 200000000)
                    timeMax -= 20000000;
                else
                    timeMax -= 10000000;

                // Rounds the reduced limit down to a multiple of 100 before comparing it with the
                // requested width.
                timeMax = CalcDisplayWidth(timeMax);

                // A limit of zero or below is not applied, and the width is not refused.
                if (displayWidth > timeMax && timeMax > 0)
                {
                    chart.DisplayWidth = timeMax;
                    return true;
                }

                return false;
            }

            if (displayWidth > UseRecordTime)
            {
                chart.DisplayWidth = CalcDisplayWidth(UseRecordTime);
                return true;
            }

            // Applies only in states from Connected upward. When the span is zero or negative the
            // width is not changed, but true is still returned, so a validating caller cancels the
            // request.
            if (displayWidth > EndRecordTime - StartRecordTime &&
                ScopeState >= ScopeViewState.Connected)
            {
                if (EndRecordTime - StartRecordTime > 0L)
                    chart.DisplayWidth = CalcDisplayWidth(EndRecordTime - StartRecordTime);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rounds toward zero to a multiple of 100, because C# remainder keeps the sign of the
        /// dividend. For example, 12345 gives 12300, and -150 gives -100.
        /// </summary>
        private long CalcDisplayWidth(long width)
        {
            // The XT can handle only numbers divisible by 100
            var val = 100L;
            if (width % val != 0)
                return width - (width % val);
            return width;
        }

        /// <summary>
        /// e is a file path. Nothing happens when the file does not exist or its name, without
        /// extension, does not convert to a timestamp. Only a timestamp inside the record is added;
        /// otherwise a warning is raised.
        /// </summary>
        private void Chart_AddedTriggerImage(object sender, string e)
        {
            if (File.Exists(e))
            {
                long? timestamp = DirectoryTriggerSet.ConvertTriggerImageTimestamp(Path.GetFileNameWithoutExtension(e));

                if (timestamp.HasValue)
                {
                    if (InsideRecord(timestamp.Value))
                    {
                        // A TriggerModule is created on demand when the project has none. Dropped
                        // images always go to the first TriggerModule found.
                        if (subMember.OfType<TriggerModule>().Count() == 0)
                        {
                            AddMember(new TriggerModule());
                        }

                        subMember.OfType<TriggerModule>().First().AddDroppedImageTrigger(timestamp.Value, e);
                    }
                    else
                    {
                        RaiseMessage(Resource.ScopeProject_Chart_AddedTriggerImage_Timestamp_was_outside_of_the_record_, MessageEventArgs.MessageType.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// When a chart's anchor time moves, marker table containers whose values depend on that
        /// chart are told to recompute. A pair container updates when either of its two elements
        /// depends on the chart.
        /// </summary>
        private void Chart_AnchorTimestampChanged(object sender, EventArgs e)
        {
            if (sender is Chart s)
            {
                foreach (MarkerTable_Container member in AllTableContainer())
                {
                    if (member is MarkerTable_SingleContainer tmpMember)
                    {
                        if (IsContainerDependent(s, tmpMember.UsedValue))
                        {
                            tmpMember.RaiseUpdateRelatedValue();
                        }
                        // continue keeps a single container from also reaching the pair check
                        // below.
                        continue;
                    }

                    if (member is MarkerTable_PairContainer pair)
                    {
                        if (IsContainerDependent(s, pair.FirstElement) || IsContainerDependent(s, pair.SecondElement))
                        {
                            pair.RaiseUpdateRelatedValue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An interpreter whose acquisition is a Sequence counts as dependent for every chart. A
        /// ChartLayer counts only when this chart contains it.
        /// </summary>
        private bool IsContainerDependent(Chart chart, MeasurementMemberBase currentMember)
        {
            if (currentMember is AcquisitionInterpreter ai)
            {
                if (ai.Acquisition is Sequence)
                {
                    return true;
                }
            }

            if (currentMember is ChartLayer layer)
            {
                if (chart.Contains(layer, false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps client states onto view states. For the stop and overload states a message is
        /// raised before ScopeState is set. Any exception is logged with this project and its
        /// Namespace, then thrown again to the client.
        /// </summary>
        private void ScopeClient_ClientStateChanged(object sender, StateEventArgs e)
        {
            try
            {
                switch (e.NewState)
                {
                    case ScopeClientStates.INVALID:
                        ScopeState = ScopeViewState.Invalid;
                        break;
                    case ScopeClientStates.CONFIG:
                        // Falling back to CONFIG while Running is reported as a start error and
                        // leads to a disconnect without stop. This is skipped while
                        // isDisconnecting is set. ScopeState becomes Config in either case.
                        if (ScopeState == ScopeViewState.Running && !isDisconnecting)
                        {
                            RaiseMessage(Resource.Message_StartException, MessageEventArgs.MessageType.Error);
                            Disconnect(true, false, true);
                        }

                        ScopeState = ScopeViewState.Config;
                        break;
                    case ScopeClientStates.CONNECTED:
                        ScopeState = ScopeViewState.Connected;
                        break;
                    case ScopeClientStates.RUNNING:
                        ScopeState = ScopeViewState.Running;
                        break;
                    case ScopeClientStates.RECORD:
                        ScopeState = ScopeViewState.Record;
                        break;
                    case ScopeClientStates.REPLY:
                        ScopeState = ScopeViewState.AutoStop;
                        break;
                    case ScopeClientStates.AUTOSTOP:
                        ScopeState = ScopeViewState.Reply;
                        break;
                    case ScopeClientStates.ROUTERSTOP:
                        RaiseMessage(Resource.Message_RouterStop, MessageEventArgs.MessageType.Warning);
                        ScopeState = ScopeViewState.RouterStop;
                        break;
                    case ScopeClientStates.SERVERROUTERSTOP:
                        RaiseMessage(Resource.Message_ServerRouterStop, MessageEventArgs.MessageType.Warning);
                        ScopeState = ScopeViewState.ServerRouterStop;
                        break;
                    case ScopeClientStates.SERVERRESET:
                        RaiseMessage(Resource.Message_ServerReset, MessageEventArgs.MessageType.Warning);
                        ScopeState = ScopeViewState.ServerReset;
                        break;
                    case ScopeClientStates.SERVERTRIGGERSTOP:
                        RaiseMessage(Resource.Message_TriggerStop, MessageEventArgs.MessageType.Info);
                        ScopeState = ScopeViewState.ServerTriggerStop;
                        break;
                    case ScopeClientStates.OVERLOADSTOP:
                        RaiseMessage(Resource.Message_ServerOverload, MessageEventArgs.MessageType.Warning);
                        ScopeState = ScopeViewState.OverloadStop;
                        break;
                    case ScopeClientStates.UNEXPECTEDSTOP:
                        RaiseMessage(Resource.Message_UnexpectedStop, MessageEventArgs.MessageType.Error);
                        ScopeState = ScopeViewState.UnExpectedStop;
                        break;
                    case ScopeClientStates.TRIGGEROVERLOAD:
                        RaiseMessage(Resource.Message_TriggerOverload, MessageEventArgs.MessageType.Warning);
                        ScopeState = ScopeViewState.TriggerOverload;
                        break;                    
                    // Client states not listed here leave ScopeState unchanged.
                    default:
                        // Just Skip
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.LogLine(new ScopeLog(string.Format(Resource.ScopeProject_ScopeClient_ClientStateChanged_Error_in_ScopeControl_OnCientStateChanged___0_, ex.ToString()),
                    Severity.Error, null, @"Scope View", null, this, Namespace));
                throw ex;
            }
        }

        /// <summary>
        /// When ShowRemainingTrigger has a subscriber, it gets an empty string and GetTriggerCount
        /// as its callback. Otherwise GetTriggerCount runs directly.
        /// </summary>
        private void _scopeClient_ShowRemainingTriggerWindow(object sender, EventArgs e)
        {
            if (ShowRemainingTrigger != null)
                ShowRemainingTrigger("", GetTriggerCount);
            else
                GetTriggerCount();
        }

        /// <summary>
        /// Copies end, record-start and run-start times from the status event. ReceivedBytes is
        /// read from the sender cast to TcAdsScopeClient; a sender of another type throws inside
        /// the try, and the error is logged and thrown again.
        /// </summary>
        private void ScopeClient_ScopeTimesChanged(object sender, StatusTimesEventArgs e)
        {
            try
            {
                EndRecordTime = e.EndTime;
                StartRecordTime = e.RecordStartTime;
                StartRunTime = e.RunStartTime;

                ReceivedBytes = ((TcAdsScopeClient)sender).ReceivedBytes;

                if (TriggerModule != null)
                    foreach (TriggerGroup tg in TriggerModule.SubMember.OfType<TriggerGroup>())
                    {
                        // Each trigger group is trimmed to the range from the new record start
                        // upward, with no upper limit.
                        tg.TrimmTriggerRealesInfos(e.RecordStartTime, long.MaxValue);
                    }

                // Image markers that are not attached to an axis and sit at Position 100.0 follow
                // the end of the record: their TimePosition is moved to EndRecordTime on every
                // time update.
                foreach (ImageMarker marker in subMember.OfType<MarkerContainer>().
                    SelectMany(x => x.SubMember.OfType<ImageMarker>().Where(y => !y.AttachToAxis && y.Position == 100.0)))
                    marker.TimePosition = EndRecordTime;
            }
            catch (Exception ex)
            {
                LoggingManager.LogLine(new ScopeLog(string.Format("Error in ScopeControl.scopeClient_ScopeTimesChanged: {0}", ex.ToString()),
                    Severity.Error, null, @"Scope View", null, this, Namespace));
                throw ex;
            }
        }

        /// <summary>
        /// Serves frame requests only in Reply or Reply_SVDX. The single-value group is created
        /// once, on first need, and reused afterwards. Without a scope client, e.Frame is left
        /// untouched.
        /// </summary>
        private void Acquisition_OrderData(object sender, OrderDataEventArgs e)
        {
            if (ScopeState == ScopeViewState.Reply || ScopeState == ScopeViewState.Reply_SVDX)
            {
                // Create new OrderDataGroup on Demand
                if (OrderDataGroup == null && ScopeClient != null)
                    OrderDataGroup = ScopeClient.CreateGroup(Scope2.Communications.scopeDisplayModes.SingleValue);

                if (OrderDataGroup != null)
                    e.Frame = OrderDataGroup.PickChannelData(e.Channel, e.Start, e.End);
            }
        }

        private void Acquisition_ImageDeleteRefsChanged(object sender, EventArgs e)
        {
            // Needed for activated AutoSelect for ImageAutoDelete Folder
            OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Layers fed by the sending acquisition are redrawn so their scales match the new base
        /// sample time. Only a Sequence sender also updates marker table containers.
        /// </summary>
        private void Sequence_BaseSampleTimeChanged(object sender, EventArgs e)
        {
            // Refresh Scales
            foreach (Chart chart in GetSubMember<Chart>())
                foreach (ChartLayer layer in chart.GetChartLayers())
                    if (layer.GetSubMember<RefDataCollector, AcquisitionInterpreter>().Any(x => x.Acquisition == sender))
                        chart.RefreshInsideDisplay(layer);

            // Refresh DependentValues inside MarkerTable
            if (sender is Sequence s)
            {
                // Same walk as for anchor changes, but a container qualifies when
                // IsUsedInContainer finds this sequence in its value or in either element of a
                // pair.
                foreach (MarkerTable_Container member in AllTableContainer())
                {
                    if (member is MarkerTable_SingleContainer tmpMember)
                    {
                        if (IsUsedInContainer(tmpMember.UsedValue, s))
                        {
                            tmpMember.RaiseUpdateRelatedValue();
                        }
                        continue;
                    }

                    if (member is MarkerTable_PairContainer pair)
                    {
                        if (IsUsedInContainer(pair.FirstElement, s) || IsUsedInContainer(pair.SecondElement, s))
                        {
                            pair.RaiseUpdateRelatedValue();
                        }
                    }
                }
            }
        }

        private void Acquisition_UseLocalServerChanged(object sender, EventArgs e)
        {
            RefreshServerSystems();
        }

        /// <summary>
        /// An interpreter is accepted only when its acquisition is one of the enabled acquisitions;
        /// Cancel starts true and is cleared on a match. A null value is accepted. Values of other
        /// types leave Cancel unchanged.
        /// </summary>
        private void TriggerSet_ValidatingAcquisition(object sender, ValidatingEventArgs e)
        {
            if (e.Value is AcquisitionInterpreter ai)
            {
                e.Cancel = true;

                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (Acquisition acquisition in GetEnabledAcquisitions())
                {
                    if (ai?.Acquisition == acquisition)
                    {
                        e.Cancel = false;
                    }
                }
            }
            else if (e.Value == null)
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// For a connected YTChart, an overwrite change is applied by reconnecting it to the scope
        /// client. The live state is saved first, because StopDisplay is called before the
        /// disconnect.
        /// </summary>
        private void Chart_OverwriteChanged(object sender, EventArgs e)
        {
            YTChart cht = sender as YTChart;
            if (cht != null && cht.Connected)
            {
                bool isLive = cht.Live;
                if (cht.Live)
                    cht.StopDisplay();
                cht.Disconnect(ScopeClient);
                // After the reconnect, the display restarts live when the chart had no master and
                // was live, or when its master is live.
                cht.Connect(ScopeClient, false);

                // Update by Master Chart
                if (cht.MasterChart == Guid.Empty && isLive || cht.CMasterChart?.Live == true)
                {
                    // Master is Live Update in same Mode
                    cht.StartDisplay();
                }
                else
                {
                    // In every other case the chart returns to its stored absolute position and
                    // its display is fetched again.
                    cht.DisplayGroupChart.Goto(cht.PositionAbsolute, false);
                    cht.GetDisplay(true);
                }
            }
        }

        /// <summary>
        /// The counter increment, folder choice and save start all run under storeSubSaveSyncObj,
        /// so concurrent triggers get distinct counters. The counter grows even when
        /// HaveSubSaveDataState is false and nothing is written. Errors go to Errorhandler and are
        /// not thrown again.
        /// </summary>
        private void TriggerGroup_StoreSubSave(object sender, long e)
        {
            try
            {
                TriggerGroup tg = sender as TriggerGroup;
                if (tg != null)
                {
                    lock (storeSubSaveSyncObj)
                    {
                        tg.SubSaveCounter++;
                        string folderToUse = GetSubSaveFolder(tg);
                        // Shaddow Project without Database Connection can use Default Folder instead of Servername or export it to temp
                        if (IsShaddow)
                        {
                            // A shadow project with no usable folder falls back to SubSaves under
                            // ScopeServerFunctionsFolder, and creates that folder when it is
                            // missing.
                            if (string.IsNullOrEmpty(folderToUse) || !Directory.Exists(folderToUse))
                            {
                                folderToUse = Path.Combine(ScopeServerFunctionsFolder, @"SubSaves");
                                if (!Directory.Exists(folderToUse))
                                    Directory.CreateDirectory(folderToUse);
                            }
                        }

                        if (HaveSubSaveDataState)
                        {
                            // The file name is built from the trigger time e and the extended data
                            // extension. If folderToUse is null here, Path.Combine throws, and the
                            // exception ends up in Errorhandler.
                            var fileName = Path.Combine(folderToUse, String.Format(tg.GenerateSubSaveFileName(e) + ScopeExtendedDataFileExtention));
                            SaveSubDataAsync(fileName, (TriggerGroup)sender, e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        private void TriggerGroup_ImageSizeChanged(object sender, EventArgs e)
        {
            _UpdateTriggerSize();
        }

        /// <summary>
        /// The largest image size across triggers is applied to every chart, EventCharts included.
        /// </summary>
        private void _UpdateTriggerSize()
        {
            int size = GetMaxImageSize();

            // Update Chart Values 
            foreach (Chart chart in SubMember.OfType<Chart>())
                chart.SetImageSpace(size);
        }

        /// <summary>
        /// The sub-save folder is removed only when the group's current action is UserScope.
        /// </summary>
        private void TriggerGroup_TriggerActionChanging(object sender, EventArgs e)
        {
            TriggerGroup tg = sender as TriggerGroup;
            if (tg != null && tg.TriggerAction == TriggerEventAction.UserScope)
            {
                RemoveSubSaveFolder(tg);
            }
        }

        private void TriggerGroup_SubSavePathChanged(object sender, EventArgs e)
        {
            TriggerGroup tg = sender as TriggerGroup;
            // The folder is checked again only while recording with the UserScope action.
            if (tg != null && tg.TriggerAction == TriggerEventAction.UserScope && ScopeState == ScopeViewState.Record)
            {
                CheckSubSaveFolder(tg, 0);
            }
        }

        private bool TriggerGroup_IsShaddow()
        {
            // Gives trigger groups read access to IsShaddow without exposing the project.
            return IsShaddow;
        }

        private void TriggerGroup_SubSavePathChanging(object sender, EventArgs e)
        {
            TriggerGroup tg = sender as TriggerGroup;
            if (tg != null)
            {
                // Remove Path and RaiseEvent
                RemoveSubSaveFolder(tg);
            }
        }

        /// <summary>
        /// Only charts in a reply state or in Record move to the selected release time. The 0.2
        /// offset is passed to JumpToWithOffset.
        /// </summary>
        private void TriggerReleaseInfo_Selected(object sender, TriggerReleaseInfo e)
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (Chart chart in SubMember.OfType<Chart>())
                if (chart.ScopeState.IsReply() || chart.ScopeState == ScopeViewState.Record)
                    // Draw Trigger always not in the middle
                    chart.JumpToWithOffset(e.ReleaseTime, 0.2);
        }

        #region MarkerHandling

        /// <summary>
        /// Each marker frame pairs Channels with Values by index. A frame with no channels or no
        /// values clears every marker bound to that client marker. Otherwise, each non-event chart
        /// channel gets the value of its interpreter's client channel. The interpreter's own
        /// channel is used when set, and the acquisition's channel only when it is null.
        /// </summary>
        private void MarkerDisplayGroup_MarkerEvent(object sender, Scope2.ScopeClient.MarkerFrameEventArgs e)
        {
            foreach (Scope2.ScopeClient.MarkerFrameEventArgs.MarkerFrame markerFrame in e.MarkerFrames)
            {
                if (markerFrame.Channels == null || markerFrame.Channels.Count == 0 || (markerFrame.Values == null || markerFrame.Values.Count == 0))
                {
                    // Add internal used Null Value
                    // ReSharper disable once LoopCanBeConvertedToQuery
                    foreach (Marker marker in subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Where(x => x.ClientMarker == markerFrame.Marker))
                        if (marker is ImageMarker iMarker)
                            iMarker.ClearDataValues();
                        else
                            marker.ClearValues(true);

                    continue;
                }

                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (Marker marker in SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).Where(x => x.ClientMarker == markerFrame.Marker))
                    foreach (Chart chart in subMember.OfType<Chart>().Where(x => !(x is EventChart)))
                        // ReSharper disable once LoopCanBeConvertedToQuery
                        foreach (Channel channel in chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Channel>()))
                        {
                            // No Advanced AcquisitionInterpreter
                            if (channel.SubMember.OfType<AcquisitionInterpreter>().Count() == 1)
                            {
                                // Count was checked to be 1, so ai is not null here.
                                AcquisitionInterpreter ai = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
                                if (ai.ScopeClientChannel == null && ai.Acquisition != null && ai.Acquisition.ScopeClientChannel != null &&
                                    markerFrame.Channels.Contains(ai.Acquisition.ScopeClientChannel))
                                {
                                    AddMarkerValue(marker, channel, markerFrame.Values[markerFrame.Channels.IndexOf(ai.Acquisition.ScopeClientChannel)]);
                                }
                                else if (ai.ScopeClientChannel != null && markerFrame.Channels.Contains(ai.ScopeClientChannel))

                                {
                                    AddMarkerValue(marker, channel, markerFrame.Values[markerFrame.Channels.IndexOf(ai.ScopeClientChannel)]);
                                }
                            }
                            else
                            {
                                // A channel with several interpreters gets all its matches at
                                // once, keyed by interpreter. Interpreters whose channel is not in
                                // the frame are left out, and the dictionary may be empty.
                                Dictionary<AcquisitionInterpreter, object> listToFill = new Dictionary<AcquisitionInterpreter, object>();

                                foreach (AcquisitionInterpreter ai in channel.SubMember.OfType<AcquisitionInterpreter>())
                                {
                                    if (ai.ScopeClientChannel == null && ai.Acquisition != null && ai.Acquisition.ScopeClientChannel != null &&
                                        markerFrame.Channels.Contains(ai.Acquisition.ScopeClientChannel))
                                    {
                                        listToFill.Add(ai, markerFrame.Values[markerFrame.Channels.IndexOf(ai.Acquisition.ScopeClientChannel)]);
                                    }
                                    else if (ai.ScopeClientChannel != null && markerFrame.Channels.Contains(ai.ScopeClientChannel))
                                    {
                                        listToFill.Add(ai, markerFrame.Values[markerFrame.Channels.IndexOf(ai.ScopeClientChannel)]);
                                    }
                                }

                                // Overlapping Channel
                                marker.AddValue(channel, listToFill);
                            }
                        }
            }
        }

        /// <summary>
        /// A time marker that is not showing full arrays, on a channel with one acquisition,
        /// reduces an array value from a non-oversampled array acquisition to a single element.
        /// IndexMarkerPosHelper picks that element. If the helper returns null, or any condition
        /// fails, the whole value is stored.
        /// </summary>
        private void AddMarkerValue(Marker marker, Channel channel, object value)
        {
            if (marker is TimeMarker tMarker && !tMarker.ShowFullArray)
            {
                if (channel.AcquisitionCount == 1)
                {
                    AcquisitionInterpreter ai = channel.FirstOrDefault<AcquisitionInterpreter>(x => x.Acquisition != null);

                    if (ai != null && ai.Acquisition.IsArray && !ai.Acquisition.ForceOversampling)
                    {
                        if (value != null && value.GetType().IsArray)
                        {
                            object markerValue = IndexMarkerPosHelper.GetMarkerValue(marker, ai, value);
                            if (markerValue != null)
                            {
                                // Add Single Value instead Array
                                marker.AddValue(channel, markerValue);
                                return;
                            }
                        }
                    }
                }
            }

            marker.AddValue(channel, value);
        }

        protected override void Ai_AcquisitionChanged(object sender, EventArgs e)
        {
            // Runs the base handling first. Markers using the interpreter are then refreshed
            // against its new acquisition.
            base.Ai_AcquisitionChanged(sender, e);

            if (sender is AcquisitionInterpreter ai)
            {
                // Update all Markers, which are using this acquisition interpreter
                RefreshAllMarkerWithAcquisition(ai);
            }
        }

        #endregion MarkerHandling

        #endregion

        #region Delete Oldest Exported Images

        private void _ImageAutoDelete_AddPreviousFiles(object sender, PreviousFilesArgs e)
        {
            // Nothing is added while previous image exports are kept or auto-save is off.
            // Otherwise the image directories are searched, with the directory-only flag false.
            if (KeepPreviousImageExports || AutoSaveMode == AutoSaveModes.None)
            {
                return;
            }

            _CheckAndAddPreviousFiles(e, _ImageAutoDelete_CollectAllPossibleDirectories(), false, CheckFileNameMask);
        }

        private void _autoDelete_AddPreviousFiles(object sender, PreviousFilesArgs e)
        {
            if (KeepPreviousExports || AutoSaveMode == AutoSaveModes.None)
            {
                return;
            }

            // The member collection also reports through dirOnly how the found entries are to be
            // searched, and that flag is passed on together with CheckFileNameMask.
            var dirs = _AutoDelete_CollectAllPossibleMember(out var dirOnly);
            _CheckAndAddPreviousFiles(e, dirs, dirOnly, CheckFileNameMask);
        }

        #endregion
    }
}
