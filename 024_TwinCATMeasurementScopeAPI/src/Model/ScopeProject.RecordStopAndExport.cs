/*
 * Runs the recording lifecycle of a scope project. It starts a headless ("shaddow") record, stops
 * a record and disconnects from the scope client, writes recorded data to a data file, builds
 * record-data streams, exports to other file formats and toggles between attached and detached
 * operation. Public entry points take `extCmdSync` with `extCmdSyncTimeout` and return silently
 * when the lock cannot be taken. Most failures go to `Errorhandler` rather than to the caller.
 * Disconnecting always calls `_StopRecord` first, then releases charts, markers and the
 * `ScopeClient`, and normally ends in the Config state.
 */
using Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.Ads;
using TwinCAT.IoT;
using TwinCAT.IoT.Communication;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using TwinCAT.PlugInFramework;
using TwinCAT.Services;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.Measurement.ProjectBase;
using System.Dynamic;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Helper.Linq;
using TwinCAT.Measurement.Scope.API.Export;
using BinaryWriter = System.IO.BinaryWriter;
using ScopeExporter = TwinCAT.Measurement.Scope.API.Export.ScopeExporter;

namespace TwinCAT.Measurement.Scope.API.Model
{
    using System.Linq.Expressions;

    public partial class ScopeProject: ScopeProjectBase, IScopeMemberInternal
    {

        #region internal

        /// <summary>
        /// Returns true once connecting has brought the project to Running, even if writing the
        /// detached configuration fails afterwards, because that failure only reaches
        /// `Errorhandler`. Returns false on a failed licence check, on a duplicate-acquisition
        /// refusal, or when the state never reaches Running. An `OpcException` is excluded by both
        /// catch filters and so reaches the caller.
        /// </summary>
        internal virtual bool StartShaddow(Guid shaddowID)
        {
            // On the server product the TC3_SERVER feature must validate, otherwise nothing
            // changes and false is returned.
            if (SingletonPlugIn<ApplicationInfoService>.Instance.ProductName == TC3ScopeServerProductName)
            {
                if (!TryValidateFeature(ScopeServerProductLevel.TC3_SERVER))
                {
                    return false;
                }
            }
            // Set before every later check, so `IsShaddow` stays true even when the method returns
            // false further down.
            IsShaddow = true;
            try
            {
                // A project that already holds recorded data cannot start a new record; the
                // exception is caught below and reported through `Errorhandler`.
                if (ContainsData)
                {
                    throw new InvalidOperationException(Properties.Resource.ScopeProject_StartRecord_Could_not_start_a_Record_from_an__svdx_File__Extract_Configuration_first_to_start_a_new_Record_);
                }
                if (!RemoveDoubledAcquisitions())
                {
                    return false;
                }
                // `CheckConfiguration` runs before the state test, and the project must still be
                // in Config, otherwise the `WrongScopeStateException` ends in `Errorhandler` and
                // false.
                CheckConfiguration();
                if (ScopeState != ScopeViewState.Config) throw new WrongScopeStateException(ScopeState, ScopeViewState.Config);
                try
                {
                    // Each distinct acquisition takes the server handle from its client channel. A
                    // LocalHost address is rewritten to Local through the backing field
                    // `_amsNetId`.
                    Connect(true);
                    foreach (var acquisition in CollectDifferentAcquisitions())
                    {
                        if (acquisition.ScopeClientChannel != null)
                        {
                            acquisition.ServerHandle = acquisition.ScopeClientChannel.ServerHandle;
                        }
                        if (acquisition.AmsNetId == AmsNetId.LocalHost) acquisition._amsNetId = AmsNetId.Local;
                    }
                }
                catch (Exception ex) when (!(ex is OpcException))
                {
                    // Connection errors other than `OpcException` are handled here, so execution
                    // continues to the state test below, which then decides the result.
                    Errorhandler(ex);
                }
                // Only a connect that leaves the project in Running proceeds; any other state
                // falls through to return false.
                if (ScopeState == ScopeViewState.Running)
                {

                    foreach (var chart in this.SubMember.OfType<ConnectableChart>())
                    {
                        chart.Connect(ScopeClient, false);
                        // Charts holding historical data keep their current scaling; only the
                        // others are rescaled.
                        if (!chart.ContainsHistorical())
                        {
                            chart.Rescale();
                        }
                    }

                    if (this.TriggerModule != null)
                    {
                        foreach (var triggerGroup in this.TriggerModule.SubMember.OfType<TriggerGroup>())
                        {
                            // Release infos from an earlier record are cleared per trigger group
                            // before its directory trigger sets start watching.
                            triggerGroup.ClearTriggerReleaseInfos();
                            foreach (var directoryTriggerSet in triggerGroup.SubMember.OfType<DirectoryTriggerSet>())
                            {
                                directoryTriggerSet.StartWatching();
                            }
                        }
                    }
                    InitProjectMarker();

                    // Image markers are connected to the client and bound before `StartRecord`, so
                    // they are in place when recording begins.
                    var markers = this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>());
                    foreach (ImageMarker imageMarker in markers)
                    {
                        imageMarker.Connect(this.ScopeClient);
                        imageMarker.FullBind();
                    }

                    ScopeClient.StartRecord();
                    // Once a new record is running, any stored file path is dropped if the project
                    // holds data.
                    if (FilePath != null && ContainsData)
                    {
                        FilePath = null;
                    }
                    // An already set `HeadlessServer` is kept. Otherwise `MainServer` is used when
                    // an enabled acquisition uses the local server or targets `MainServer`, or
                    // when both `MainServer` and some acquisition are local. If neither holds, the
                    // first enabled acquisition's address is used. In both cases LocalHost becomes
                    // Local. `First()` throws when no acquisition is enabled, and the outer catch
                    // handles that.
                    if (HeadlessServer == null)
                    {
                        if (GetEnabledAcquisitions().Any(x => x.UseLocalServer || x.AmsNetId == MainServer)
                            || (MainServer.IsLocal && GetEnabledAcquisitions().Any(x => x.AmsNetId.IsLocal)))
                        {
                            if (MainServer == AmsNetId.LocalHost)
                            {
                                HeadlessServer = AmsNetId.Local;
                            }
                            else
                            {
                                HeadlessServer = MainServer;
                            }
                        }
                        else
                        {
                            var _Acquisition = GetEnabledAcquisitions().First();
                            if (_Acquisition.AmsNetId == AmsNetId.LocalHost)
                            {
                                HeadlessServer = AmsNetId.Local;
                            }
                            else
                            {
                                HeadlessServer = _Acquisition.AmsNetId;
                            }
                        }
                    }

                    // The connection id passed in and the client's target connections are stored
                    // with the project before it is serialized below.
                    HeadlessServerConnectionId = shaddowID;
                    TargetConnectionIds = ScopeClient.GetTargetConnections();
                    try
                    {
                        // The serialized project goes to the server as the detached configuration.
                        // File handles are copied from the channels only after that write
                        // succeeds.
                        ScopeClient.WriteDetachedConfig(this.SaveToString());
                        foreach (var acquisition in GetEnabledAcquisitions().Where(x => x.ScopeClientChannel != null))
                        {
                            acquisition.FileHandle = acquisition.ScopeClientChannel.FileHandle;
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure, a client that is not saving is disposed and cleared; a
                        // saving client is left alive.
                        if (ScopeClient != null)
                        {
                            if (!ScopeClient.IsSaving)
                            {
                                ScopeClient.Dispose();
                                ScopeClient = null;
                            }
                        }
                        // One specific ADS error code in the inner exception also clears the
                        // stored shadow infos before the error is reported.
                        if (ex.InnerException is AdsErrorException ex1 && ex1.ErrorCode == (AdsErrorCode)0xA2)
                        {
                            ClearShadowInfos();
                        }
                        Errorhandler(ex);
                    }
                    return true;
                }
            }
            catch (Exception ex) when (!(ex is OpcException))
            {
                Errorhandler(ex);
            }
            return false;
        }

        #endregion

        #region External

        /// <summary>
        /// States below Running have nothing to stop. In Running the record has not started yet, so
        /// only a disconnect is needed; if the lock cannot be taken in time it disconnects anyway.
        /// </summary>
        public virtual void StopRecord()
        {
            if (ScopeState < ScopeViewState.Running)
            {
                return;
            }
            if (ScopeState == ScopeViewState.Running)
            {
                // The state is read again under the lock, because another caller may have reached
                // Record while this one waited; in that case nothing is done.
                if (extCmdSync.Enter(extCmdSyncTimeout))
                {
                    try
                    {
                        if (ScopeState == ScopeViewState.Record)
                        {
                            return;
                        }
                        Disconnect(true, false);
                    }
                    finally
                    {
                        extCmdSync.Exit();
                    }
                }
                else
                {
                    Disconnect(true, false);
                }
                return;
            }
            // From Record onwards a lock timeout returns without stopping anything.
            if (!extCmdSync.Enter(extCmdSyncTimeout))
            {
                return;
            }
            try
            {
                // Confirmation is asked only in Record with messages not suppressed; only a Cancel
                // answer aborts, any other answer stops.
                if (ScopeState == ScopeViewState.Record && !SuppressMessages)
                {
                    var ans = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new OKCancelQuestion(Properties.Resource.Message_ScopeProject_StopRecord_Title, Properties.Resource.Message_ScopeProject_StopRecord_Text, "StopRecord", StandardAnswers.OK));
                    if (ans is StandardAnswer standardAnswer && standardAnswer.Result == StandardAnswers.Cancel)
                    {
                        return;
                    }
                }
                // The stop runs under the lock. Exceptions go to `Errorhandler`, and `finally`
                // releases the lock on every path, including the Cancel return.
                _StopRecord();
                return;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                return;
            }
            finally
            {
                extCmdSync.Exit();
            }
        }
        /// <summary>
        /// Cancels the shared `CancellationTokenSource`, then stops chart display, image marker
        /// playback, the server-side record and directory trigger watching, in that order.
        /// `ScopeState` is changed here only through `SetProjectState` in the REPLY case. An
        /// exception that is rethrown skips every later step.
        /// </summary>
        private void _StopRecord()
        {
            CancellationTokenSource.Cancel();
            foreach (Chart chart in this.SubMember.OfType<Chart>())
            {
                try
                {
                    // A client error while stopping a chart is ignored for non-live charts, but
                    // rethrown for a live chart, which aborts the rest of the stop.
                    chart.StopDisplay(true);
                }
                catch (ScopeClientException ex)
                {
                    if (chart.Live)
                    {
                        throw ex;
                    }
                }
            }
            var markers = this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>());
            foreach (ImageMarker imageMarker in markers)
            {
                imageMarker.StopLivePlayback();
            }
            // The server record is stopped only in Record state.
            if (ScopeState == ScopeViewState.Record)
            {
                try
                {
                    if (ScopeClient.State == ScopeClientStates.REPLY) //ScopeServer would complain
                    {
                        // When the client already reports REPLY, the project is set to Detached
                        // instead of calling `StopRecord`.
                        SetProjectState((int)ScopeViewState.Detached);
                    }
                    else
                    {
                        ScopeClient.StopRecord();
                    }
                }
                catch (ScopeClientException ex)
                {
                    // A ServerStateInvalid error tagged with AUTOSTOP or a later client state is
                    // swallowed, so such a server does not fail the stop; any other client error
                    // is rethrown.
                    if (!(ex.ErrorCode == ScopeClientErrorCode.ServerStateInvalid && ex.Tag is ScopeClientStates tag && tag >= ScopeClientStates.AUTOSTOP))
                    {
                        throw ex;
                    }
                }
            }
            if (this.TriggerModule != null)
            {
                foreach (TriggerGroup triggerGroup in this.TriggerModule.SubMember.OfType<TriggerGroup>())
                {
                    foreach (DirectoryTriggerSet set in triggerGroup.SubMember.OfType<DirectoryTriggerSet>())
                    {
                        set.StopWatching();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the pending disconnect should be cancelled. Detached state and
        /// suppressed messages give false without asking. "No" gives false, so the disconnect goes
        /// ahead without saving. "Yes" raises `SaveToSVDX`, and a handler setting `Cancel` stops
        /// the disconnect. Cancel, or any other standard answer, gives true. A reply that is not a
        /// `StandardAnswer` gives false.
        /// </summary>
        protected internal virtual bool CancelDisconnect()
        {
            if (ScopeState == ScopeViewState.Detached)
            {
                return false;
            }
            if (!SuppressMessages)
            {

                if (QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoCancelQuestion(Properties.Resource.Message_ScopeProject_Disconnect_Title, Properties.Resource.Message_ScopeProject_Disconnect_Text, "Disconnect", StandardAnswers.No)) is StandardAnswer answer)
                {
                    switch (answer.Result)
                    {
                        case StandardAnswers.No:
                            return false;
                        case StandardAnswers.Yes:
                            var cancelEventArgs = new CancelEventArgs();
                            SaveToSVDX?.Invoke(this, cancelEventArgs);
                            return cancelEventArgs.Cancel;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Disconnects under the lock, disposing the client, possibly asking the user, and
        /// returning to Config. On a lock timeout it returns silently.
        /// </summary>
        public void Disconnect()
        {
            if (!extCmdSync.Enter(extCmdSyncTimeout))
            {
                return;
            }
            try
            {
                Disconnect(true, true, true);
                return;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                return;
            }
            finally
            {
                extCmdSync.Exit();
            }
        }

        /// <summary>
        /// Same as the parameterless overload, but the caller decides through `Validate` whether
        /// the save question may be asked.
        /// </summary>
        public void Disconnect(bool Validate)
        {
            if (!extCmdSync.Enter(extCmdSyncTimeout))
            {
                return;
            }
            try
            {
                Disconnect(true, Validate, true);
                return;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                return;
            }
            finally
            {
                extCmdSync.Exit();
            }
        }

        /// <summary>
        /// Stops the record and releases the client and everything bound to it. `Dispose` controls
        /// whether the client is disposed and dropped. `setConfig` controls whether the state
        /// returns to Config. Errors inside go to `Errorhandler`, not to the caller.
        /// </summary>
        protected void Disconnect(bool Dispose, bool Validate, bool setConfig = true)
        {
            // With no client and a config state there is nothing to release, so the method returns
            // before the `finally` block below is ever entered.
            if (ScopeClient == null && ScopeState.IsConfig())
            {
                //should be in config state, but dont have a client - aborting
                return;
            }
            // The question is asked only when the project holds no data and `Validate` is true; a
            // true result from `CancelDisconnect` leaves everything untouched.
            if (!ContainsData & Validate && CancelDisconnect())
            {
                return;
            }
            try
            {
                // This return is inside the try, so the `finally` block still resets the charts,
                // drops a disposable client and sets Config.
                if (ScopeState.IsConfig())
                {
                    return;
                }
                // Marks the teardown in progress; `finally` clears it on every path.
                isDisconnecting = true;
                LoggingManager.LogLine(new ScopeLog(string.Format(Properties.Resource.ScopeProject_Disconnect_, Dispose), Severity.Verbose, null, "Scope View", null, this, Namespace));
                // Recording is stopped before anything is detached from the client.
                _StopRecord();
                ReceivedBytes = 0;
                if (ScopeClient != null)
                {
                    // Polls for pending asynchronous sub-saves up to 20 times at 100 ms, about 2 s
                    // in total, logging each wait at verbose level. A count still above zero
                    // afterwards is logged once as a warning, and teardown continues anyway.
                    for (int i = 0; i < 20; i++)
                    {
                        if (!LogPendingAsyncSubSaves(Severity.Verbose))
                            break;
                        Thread.Sleep(100);
                    }
                    LogPendingAsyncSubSaves(Severity.Warning);

                    // Charts, markers and the marker group are released while holding the
                    // `ScopeClient` object's monitor.
                    lock (ScopeClient)
                    {
                        foreach (var chart in this.SubMember.OfType<ConnectableChart>())
                        {
                            chart.Disconnect(ScopeClient);
                        }
                        var container = GetMarkerContainer(false);
                        if (container!=null)
                        {
                            var images = container.SubMember.OfType<ImageMarker>();
                            foreach (var image in images)
                            {
                                image.DisConnect(this.ScopeClient);
                            }
                        }
                        // Plain time markers, excluding image markers, are unbound from the
                        // display group and lose their client marker before the group is removed
                        // from the client.
                        if (MarkerDisplayGroup != null)
                        {
                            if (container != null)
                            {
                                foreach (var i in GetMarkerContainer(false).SubMember.OfType<TimeMarker>().Where(x => (x is ImageMarker) == false))
                                {
                                    MarkerDisplayGroup.UnbindMarker(i.ClientMarker);
                                    i.ClientMarker = null;
                                }
                            }
                            ScopeClient.RemoveGroup(MarkerDisplayGroup.ClientHandle);
                            MarkerDisplayGroup = null;
                        }
                        // A client that is still saving is neither disconnected from the server
                        // nor disposed. With `Dispose` set, only the reference is dropped.
                        // Acquisitions and interpreters lose their channels so they no longer
                        // point at that client.
                        if (ScopeClient.IsSaving)
                        {
                            LoggingManager.LogLine(new ScopeLog(Properties.Resource.ScopeProject_Disconnect_DisConnect_does_not_destroy_the_current_Scope_Client__because_its_saving_data_, Severity.Verbose, null, "Scope View", null, this, Namespace));
                            if (Dispose)
                            {
                                ScopeClient = null;
                            }
                            foreach (var acquisition in GetEnabledAcquisitions())
                            {
                                acquisition.ScopeClientChannel = null;
                            }
                            foreach (var acquisitionInterpreter in GetAllAcquisitionInterpreter(this))
                            {
                                acquisitionInterpreter.ScopeClientChannel = null;
                            }
                        }
                        else
                        {
                            ScopeClient.DisconnectServer();
                            if (Dispose)
                            {
                                ScopeClient.Dispose();
                                ScopeClient = null;
                            }
                        }
                        // Without recorded data, file handles and release infos are cleared.
                        // Comments are deleted or unlinked through one shared `DeleteOrUnlink`
                        // value, passed by reference, so a choice made for one group or channel is
                        // seen by the following calls.
                        if (!ContainsData)
                        {
                            var d = DeleteOrUnlink.Unknown;
                            this.DataPool.ClearFileHandle();
                            foreach (var triggerGroup in GetTriggerGroups())
                            {
                                triggerGroup.ClearTriggerReleaseInfos();
                                triggerGroup.DeleteOrUnlinkComments(ref d);
                            }
                            foreach (var channel in (this.GetSubMember<Chart, AxisGroup>()).GetSubMember<Channel>())
                            {
                                channel.DeleteOrUnlinkComments(ref d);
                            }
                        }
                    }
                    // Shadow infos survive only when the project is a shadow with
                    // `AutoRestartRecord` set.
                    if (AutoRestartRecord == false || IsShaddow == false)
                    {
                        ClearShadowInfos();
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
            finally
            {
                // Runs on every exit after the config check. It resets each chart's width and
                // times.
                foreach (var chart in this.SubMember.OfType<Chart>())
                {
                    chart.DisplayWidth = chart.DefaultDisplayWidth;
                    chart.SetChartTimes(0, 0, 0);
                }
                // A client still present here is disposed unless it is saving, and the reference
                // is dropped either way.
                if ((ScopeClient != null) & Dispose)
                {
                    if (!ScopeClient.IsSaving)
                        ScopeClient.Dispose();
                    ScopeClient = null;
                }
                // With `setConfig` false, the state is left as it was.
                if (setConfig)
                {
                    ScopeState = ScopeViewState.Config;
                }
                isDisconnecting = false;
            }
            LoggingManager.LogLine(new ScopeLog($"Leaving disconnect with disposing = '{Dispose}'.", Severity.Verbose, null, "Scope View", null, this, Namespace));
        }

        /// <summary>
        /// Returns true while asynchronous sub-saves are pending, logging their count at the given
        /// severity. The local copy is the count that gets logged.
        /// </summary>
        private bool LogPendingAsyncSubSaves(Severity severity)
        {
            var pendingAsyncSubSaveCollbackCount = this.pendingAsyncSubSaveCollbackCount;
            if (this.pendingAsyncSubSaveCollbackCount > 0)
            {
                LoggingManager.LogLine(new ScopeLog(string.Format(Properties.Resource.ScopeProject_Disconnect_Wait_on__0__pending_AsyncSubSaves_, pendingAsyncSubSaveCollbackCount), severity, null, "Scope View", null, this, Namespace));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets The Stream of the Recorded Data. Be sure to dispose the Stream
        /// </summary>
        public virtual Stream GetRecordData()
        {
            // The licence check runs before any data is cloned.
            _GetRecordData_CheckLicense();
            return _GetRecordData_CreateStream(CloneToBuffer(null));
        }

        /// <summary>
        /// Gets The Stream of the Recorded Data. Be sure to dispose the Stream
        /// </summary>
        public virtual Stream GetRecordData(IList<Chart> selectedCharts)
        {
            _GetRecordData_CheckLicense();
            var data = CloneToBuffer(selectedCharts);
            return _GetRecordData_CreateStream(data);
        }

        /// <summary>
        /// A null or empty configuration falls back to the project's own configuration. Otherwise a
        /// temporary project built from the given configuration is connected to this project's
        /// acquisition handles and trigger release infos, so its buffer is taken from this record.
        /// Errors are reported and also rethrown, and a null buffer yields a null stream.
        /// </summary>
        public virtual Stream GetRecordData(string alternativeConfig) 
        {
            if (string.IsNullOrEmpty(alternativeConfig))
            {
                return GetRecordData();
            } 
            _GetRecordData_CheckLicense();
            byte[] data;
            try
            {
                ScopeProject tempProject = new ScopeProject();
                tempProject.SetFromString(alternativeConfig);
                tempProject.DataPool.UpdateAcquisitionHandles(this.DataPool);
                tempProject.TriggerModule.CopyTriggerReleaseInfos(this.TriggerModule);
                data = tempProject.CloneToBuffer(null);
            }
            catch (Exception e)
            {
                Errorhandler(e);
                throw e;
            }
            return data != null ? _GetRecordData_CreateStream(data) : null;
        }

        /// <summary>
        /// Works on a clone for export, which the `using` block disposes on every path.
        /// </summary>
        public virtual void SaveData(string path)
        {
            using (ScopeProject project = _CloneForExport())
            {
                var drive = DriveInfo.GetDrives().FirstOrDefault(x => path.StartsWith(x.Name));
                // On a FAT32 drive, if the record is larger than 3584 × 1024 × 1024 bytes (3.5
                // GiB), image acquisitions are set to `ExcludeData`, which keeps the file further
                // below FAT32's 4 GiB file limit.
                if (drive != null && drive.DriveFormat.Equals("FAT32"))
                {
                    long recordSize = 0;
                    foreach (var ac in project.DataPool.SubMember.OfType<Acquisition>())
                    {
                        recordSize += project.ScopeClient.GetRecordInfo(ac.ScopeClientChannel, long.MinValue, long.MaxValue).DataSize;
                    }
                    if (recordSize > 3584L * 1024 * 1024)
                    {
                        foreach (var ac in project.DataPool.SubMember.OfType<Acquisition>().Where(x => DataTypeConverter.IsImage(x.DataType)))
                        {
                            ac.SaveOption = SaveOption.ExcludeData;
                        }
                    }
                }

                // These argument, state and feature checks throw outside the inner try, so they
                // reach the caller instead of `Errorhandler` and no file is created.
                if (string.IsNullOrEmpty(path) || Path.GetExtension(path) != ScopeExtendedDataFileExtention)
                {
                    throw new ArgumentException(Properties.Resource.ScopeProject_SaveData_Invalid_Argument__path__at_SaveData);
                }
                if (!ScopeState.IsReply())
                {
                    throw new WrongScopeStateException(ScopeState, ScopeViewState.Reply);
                }
                ValidateFeatureInter(Features.ControlIntegration);
                // The header is sized from the clone's row count.
                var rows = project.DataRowCount;
                var fileheader = new DataConfigFileHeader(rows);
                try
                {
                    project.SetExternalPathes(path, ScopeClient);
                    using (var fileStream = File.Create(path))
                    {
                        using (var binaryWriter = new BinaryWriter(fileStream))
                        {
                            var i = 0;
                            // Each distinct acquisition's file handle fills the next channel slot
                            // of the header, in the order `CollectDifferentAcquisitions` returns
                            // them.
                            foreach (var acquisition in project.CollectDifferentAcquisitions())
                            {
                                fileheader.ChannelInfos[i++].Handle = acquisition.FileHandle;
                            }
                            // The header is written first, at the file start, and the stream is
                            // rewound before `ScopeClient.SaveData` receives it.
                            fileStream.Seek(0, SeekOrigin.Begin);
                            fileheader.ToStream(binaryWriter);
                            fileStream.Seek(0, SeekOrigin.Begin);
                            // The save task never throws. Errors go to `Errorhandler`, set
                            // `Cancel` when event arguments exist, and return false.
                            ProgressBox.WorkDelegate task = (worker, e) 
                                => 
                            {
                                try
                                {
                                    return ScopeClient.SaveData(fileStream, worker, e, fileheader.ChannelInfos.Select(x => x.Handle).ToList());
                                }
                                catch (Exception ex)
                                {
                                    Errorhandler(ex);
                                    if (e != null)
                                    {
                                        e.Cancel = true;
                                    }
                                    return false;
                                }
                            };

                            // `ShowProgress` may run the task with progress display and return its
                            // result, or be absent, leaving null.
                            var ret = ShowProgress?.Invoke(Properties.Resource.Message_Caption_ProgressDataSave, task);

                            // Without a progress handler the save runs right away on this thread
                            // with no worker, and its own result decides success.
                            if (!ret.HasValue)
                            {
                                ret = task(null, null);
                            }

                            // On success the header is read back from the file, the configuration
                            // is appended at the end, and the header is rewritten with its
                            // position and size. For example, data ending at 1000 bytes followed
                            // by a 200-byte configuration gives ConfigStart 1000 and ConfigSize
                            // 200. False or null throws, and the catch below removes the file.
                            switch (ret)
                            {
                                case true:
                                    fileStream.Seek(0, SeekOrigin.Begin);
                                    fileheader = new DataConfigFileHeader(fileStream);
                                    fileheader.ConfigStart = fileStream.Length;
                                    fileStream.Seek(0, SeekOrigin.End);
                                    // The clone's path is set before serialization, so the stored
                                    // configuration carries the new file path.
                                    project.FilePath = path;
                                    project.SaveToStream(fileStream);
                                    fileheader.ConfigSize = fileStream.Position - fileheader.ConfigStart;
                                    fileStream.Seek(0, SeekOrigin.Begin);
                                    fileheader.ToStream(fileStream);
                                    break;
                                default:
                                    throw new Exception(Properties.Resource.Message_Text_SaveDataFailed);
                            }
                        }
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // Any failure during writing is reported and the partially written file is
                    // deleted; nothing is rethrown.
                    Errorhandler(ex);
                    var info = new FileInfo(path);
                    if (info.Exists)
                    {
                        info.Delete();
                    }
                    return;
                }
                finally
                {
                    // Whatever the outcome, each live channel of this project's acquisitions gets
                    // `CorrectDescription` called with its acquisition's description.
                    foreach (var acquisition in CollectDifferentAcquisitions().Where(x => x.ScopeClientChannel != null))
                    {
                        acquisition.ScopeClientChannel.CorrectDescription(acquisition.Description);
                    }
                }
            }
        }

        /// <summary>
        /// True when any enabled trigger group starts a record; a missing trigger module gives
        /// false.
        /// </summary>
        private bool ContainsStartRecordTrigger()
        {
            return this.TriggerModule?.Any((TriggerGroup x) => x.Enabled && x.TriggerAction == TriggerEventAction.START_RECORD) ?? false;
        }

        #region IScopeExporter

        /// <summary>
        /// Exports the whole record to a format chosen by the file extension. It requires Reply
        /// state and returns false after reporting any error.
        /// </summary>
        public virtual bool Export(string filePath)
        {
            try
            {
                if (!ScopeState.IsReply())
                {
                    throw new WrongScopeStateException(ScopeState, ScopeViewState.Reply);
                }
                ExportConfiguration exportConfig = CreateExportConfig(filePath);
                return this.Export(exportConfig);
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
            return false;
        }

        /// <summary>
        /// Covers the full record time span and the channels of every chart. The extension match is
        /// exact, so an extension outside the listed cases, such as ".CSV", leaves
        /// `Format_Properties` unset.
        /// </summary>
        private ExportConfiguration CreateExportConfig(string filePath)
        {
            var exportConfig =
                new ExportConfiguration() { FilePath = Path.GetFullPath(filePath), ExportStartTime = StartRecordTime, ExportEndTime = EndRecordTime, Channels = SubMember.OfType<Chart>().SelectMany(x => x.Channels).ToList() };

            switch (System.IO.Path.GetExtension(filePath))
            {
                case ".csv":
                case ".txt":
                    exportConfig.Format_Properties = new CSVProperties();
                    break;
                case ".svb":
                    exportConfig.Format_Properties = new BINProperties();
                    break;
                case ".tdms":
                    exportConfig.Format_Properties = new TDMSProperties();
                    break;
                case ".dat":
                    exportConfig.Format_Properties = new DATProperties();
                    break;
                case ".event":
                    exportConfig.Format_Properties = new EventProperties(0, 250, null);
                    break;
                default:
                    break;
            }

            exportConfig.Project = this;
            exportConfig.ScopeName = Title;
            exportConfig.Silent = true;
            return exportConfig;
        }

        /// <summary>
        /// Refuses an export path equal to the project's own path, compared in lower case, so an
        /// export cannot overwrite the project file. `ScopeName` is replaced by the project file
        /// name without extension, or empty if deriving it throws. A null configuration yields
        /// null.
        /// </summary>
        internal ScopeExporter GenerateExporter(ExportConfiguration exportConfig)
        {
            if (exportConfig != null)
            {
                if (!String.IsNullOrEmpty(exportConfig.FilePath))
                {
                    if (FilePath != null && exportConfig.FilePath.ToLower() == FilePath.ToLower())
                    {
                        throw new Exception(Properties.Resource.ScopeProject_Export_File_Path_should_not_be_equal_to_Scope_Project_Path);
                    }
                }
                ValidateExport(exportConfig);
                if (exportConfig.Project == null)
                {
                    exportConfig.Project = this;
                }
                try
                {
                    exportConfig.ScopeName = Path.GetFileNameWithoutExtension(FilePath);
                }
                catch
                {
                    exportConfig.ScopeName = string.Empty;
                }
                return ScopeExporter.CreateInstanze(exportConfig, this.ScopeClient);
            }
            return null;
        }

        /// <summary>
        /// Adds channels and images to the configuration and replaces a start or end time of 0 with
        /// the record's own time. Then it runs and disposes the exporter. A null exporter or any
        /// error gives false.
        /// </summary>
        public bool Export(ExportConfiguration exportConfig)
        {
            try
            {
                AddChannelsAndImagesToExportConfig(exportConfig);
                if (exportConfig.ExportStartTime == 0)
                {
                    exportConfig.ExportStartTime = StartRecordTime;
                }
                if (exportConfig.ExportEndTime == 0)
                {
                    exportConfig.ExportEndTime = EndRecordTime;
                }
                
                var isSuccess = false;
                using (ScopeExporter exporter = GenerateExporter(exportConfig))
                {
                    if (exporter != null)
                    {
                        isSuccess = exporter.Export();
                    }
                }
                return isSuccess;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Toggles detachment under the lock; a timeout returns silently. A shadow project skips
        /// the Detach feature check.
        /// </summary>
        public virtual void Detach()
        {
            if (!extCmdSync.Enter(extCmdSyncTimeout))
            {
                return;
            }
            try
            {
                if (!IsShaddow)
                {
                    ValidateFeatureInter(Features.Detach);
                }
                // Not yet detached: the client is detached first and the headless server connected
                // after. Already detached: the headless server is disconnected before the client
                // attaches again.
                if (ScopeState != ScopeViewState.Detached)
                {
                    try
                    {
                        DetachClient();
                        ConnectHeadlessServer();
                    }
                    catch (Exception ex)
                    {
                        Errorhandler(ex);
                    }
                }
                else
                {
                    try
                    {
                        DisconnectHeadlessServer();
                        AttachClient(false);
                    }
                    catch (Exception ex)
                    {
                        Errorhandler(ex);
                        // If reattaching fails, the project is fully disconnected without a save
                        // question, disposing the client and returning to Config.
                        Disconnect(true, false);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                return;
            }
            finally
            {
                extCmdSync?.Exit();
            }
        }

        #endregion


    }
}
