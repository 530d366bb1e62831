/*
 * Manages the project's link to the scope server and the files and commands that depend on it.
 * DetachClient stores each acquisition's server handle and the client's TargetConnectionIds.
 * AttachClient later uses those ids to rebuild the targets, channels, triggers and charts.
 * ConnectHeadlessServer serializes a clone of the configuration and starts it as a shadow on a
 * headless server, addressed by HeadlessServer and HeadlessServerConnectionId. CheckScopeState
 * requires both of those, the connection ids and the stored handles before it marks the project
 * Detached. The rest answers copy and drop requests, command availability, mail attachments,
 * referenced files and closing, and keeps the auto-save and trigger image folders matched to
 * FilePath.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using TwinCAT.Ads;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Reporting.Wizards.Base.Model;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.TargetBrowser.Definition;
    using TwinCAT.TargetBrowser.Utilities;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;
    using QuestionManager = TwinCAT.Measurement.ProjectBase.QuestionManager;

    public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
    {
        #region TCAddin ScopeView Stuff
        /// <summary>
        /// Disconnect the Scope client
        /// </summary>
        public void DetachClient()
        {
            // Nothing happens without a client, and nothing happens in any state other than
            // Running, Record or Reply; in those cases the state stays as it was.
            if (this.ScopeClient != null)
            {
                if (this.ScopeState == ScopeViewState.Running ||
                    this.ScopeState == ScopeViewState.Record ||
                    this.ScopeState == ScopeViewState.Reply)
                {
                    // The server handle of each distinct acquisition is kept so that
                    // CheckScopeState can verify it later. A LocalHost id is stored as Local,
                    // which is the same form AttachClient compares against the stored connection
                    // targets.
                    foreach (Acquisition Acq in this.CollectDifferentAcquisitions())
                    {
                        if (Acq.AmsNetId == AmsNetId.LocalHost)
                         {
                            Acq._amsNetId = AmsNetId.Local;
                         }
                        Acq.ServerHandle = Acq.ScopeClientChannel.ServerHandle;
                    }

                    // The per-target connection ids returned here are what AttachClient needs
                    // later; it refuses to attach when this collection is null or empty.
                    this.TargetConnectionIds = this.ScopeClient.DetachClient();

                    try
                    {
                        Logging.LoggingManager.LogLine(new ScopeLog("Enter Detach with disposing from DisconnectClient.", Logging.Severity.Verbose, data: this, nameSpace: this.Namespace));

                        // These checks run after the client has already detached. Their exceptions
                        // are caught below, so the chart times are still reset and the state still
                        // ends as Detached.
                        if (this.pendingAsyncSubSaveCollbackCount > 0)
                        {
                            throw new ApplicationException(Resource.ScopeProject_DetachClient_As_long_as_subsaves_are_running_disconnect_ist_not_possible_);
                        }

                        // Locking on the client serializes this IsSaving check with any other code
                        // that locks the same client object.
                        lock (this.ScopeClient)
                        {
                            if (this.ScopeClient.IsSaving)
                            {
                                throw new ApplicationException(Resource.ScopeProject_DetachClient_As_long_as_a_save_is_in_progress_disconnect_is_not_possible_);
                            }
                        }
                        //detach even though we do not dipose, because the clientchannels will never return. 
                        foreach (ConnectableChart ch in this.SubMember.OfType<ConnectableChart>())
                         {
                            // Every connectable chart is released from the client, even though the
                            // client itself is not disposed here.
                            ch.Disconnect(this.ScopeClient);
                         }

                        // The path is dropped only when the project both has a path and holds
                        // data; a path of a project without data is kept.
                        if (this.FilePath != null && this.ContainsData)
                        {
                            this.FilePath = null;
                        }


                        // Trigger release infos belong to the running record, so they are cleared
                        // for every trigger group.
                        foreach (TriggerGroup TGroup in this.GetTriggerGroups())
                        {
                            TGroup.ClearTriggerReleaseInfos();
                        }
                        Logging.LoggingManager.LogLine(new ScopeLog("Leaving Detach with disposing from DisconnectClient.", Logging.Severity.Verbose, data: this, nameSpace: this.Namespace));
                    }
                    catch (Exception ex)
                    {
                        this.Errorhandler(ex);
                    }
                    finally
                    {
                        //clear all datareferences. Unfortunaltely we possibly detach with disposing from an running record. In this case charts keep offline datareferences.
                        foreach (Chart chart in this.SubMember.OfType<Chart>())
                        {
                            // The finally block zeroes each chart's time window, whether the steps
                            // above succeeded or failed, so no chart keeps a view into the
                            // detached record.
                            chart.EndTime      = 0;
                            chart.StartTime    = 0;
                            chart.PositionAbsolute = 0;
                        }
                    }

                    this.RaiseMessage(Resource.ScopeProject_DetachClient_Detached_from_ScopeServer_, MessageEventArgs.MessageType.Info);
                    this.ScopeState = ScopeViewState.Detached;
                }
            }
        }

        /// <summary>
        /// Creates a shadow on the Headless Scope Server
        /// </summary>
        public void ConnectHeadlessServer()
        {
            try
            {
                // A headless server is chosen only once; a value that is already set is kept on
                // later calls.
                if (this.HeadlessServer == null)
                {
                    // The main server is used when any enabled acquisition uses the local server
                    // or targets MainServer, or when MainServer is local and any enabled
                    // acquisition is local. For example, a local MainServer with one remote and
                    // one local acquisition selects MainServer. LocalHost is stored as Local.
                    if (this.GetEnabledAcquisitions().Any(x => x.UseLocalServer || x.AmsNetId == this.MainServer) ||
                        (this.MainServer.IsLocal &&
                        this.GetEnabledAcquisitions().Any(x => (x.AmsNetId.IsLocal))))
                    {
                        if (this.MainServer == AmsNetId.LocalHost)
                            this.HeadlessServer = AmsNetId.Local;
                        else
                            this.HeadlessServer = this.MainServer;
                    }
                    else
                    {
                        // Otherwise the first enabled acquisition's target hosts the shadow. First
                        // throws when no acquisition is enabled, and that exception reaches the
                        // handler below.
                        var acq = this.GetEnabledAcquisitions().First();
                        if (acq.AmsNetId == AmsNetId.LocalHost)
                            this.HeadlessServer = AmsNetId.Local;
                        else
                            this.HeadlessServer = acq.AmsNetId;
                    }
                }

                // A fresh id is only a placeholder here; it is replaced by the connector's Id once
                // the shadow has started.
                if (this.HeadlessServerConnectionId == Guid.Empty)
                {
                    this.HeadlessServerConnectionId = Guid.NewGuid();
                }

                this.RaiseRefreshLayout();

                string scopeData;
                // The configuration string comes from a recursive clone, which the using block
                // disposes right after it is serialized.
                using (ScopeProject tempInstance = this.CloneRecursive() as ScopeProject)
                {
                    scopeData = tempInstance.SaveToString();
                }

                // Port 14001 is also used by DisconnectHeadlessServer, so the shadow is started
                // and stopped at the same address.
                var scopeback = new AmsAddress(this.HeadlessServer, 14001);

                // A project that is not itself a shadow hands its configuration to its own client
                // as detached config, then disposes that client and becomes Detached before the
                // shadow starts.
                if (!this.IsShaddow && this.ScopeClient != null)
                {
                    this.ScopeClient.WriteDetachedConfig(scopeData);
                    this.ScopeClient.Dispose();
                    this.ScopeClient = null;
                    this.ScopeState = ScopeViewState.Detached;
                }

                // The connector is opened with an empty id, and its own Id after RunShaddow
                // becomes the stored connection id.
                using (HeadlessServerConnector scopeServerConnector = new HeadlessServerConnector(scopeback, Guid.Empty))
                {
                    scopeServerConnector.RunShaddow(scopeData);
                    this.HeadlessServerConnectionId = scopeServerConnector.Id;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through Errorhandler and not rethrown, so callers cannot
                // tell from the return whether the shadow started.
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Disconnects the shadow on the headless scope server
        /// </summary>
        public void DisconnectHeadlessServer()
        {
            try
            {
                // Without a stored connection id there is no shadow to stop, and the call does
                // nothing.
                if (this.HeadlessServerConnectionId != Guid.Empty)
                {
                    using (HeadlessServerConnector scopeServerConnector = new HeadlessServerConnector(new AmsAddress(this.HeadlessServer, 14001), this.HeadlessServerConnectionId))
                    {
                        scopeServerConnector.StopShaddow();
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the stored shadow information is cleared before the error is
                // reported; a successful stop leaves it as it is.
                this.ClearShadowInfos();
                this.Errorhandler(e);
            }
        }

        /// <summary>
        /// Attach the scopeproject to the TwinCAT Scope Server
        /// </summary>
        public void AttachClient(bool isShaddow = false) => this.AttachClient(true, isShaddow);

        /// <summary>
        /// Returns false when the project is not Detached or when any step throws. Returns true
        /// otherwise, including when no client could be created, in which case nothing is attached.
        /// </summary>
        public bool AttachClient(bool WriteConfig, bool isShaddow = false)
        {
            // IsShaddow is set before the state check, so even a refused call changes it.
            this.IsShaddow = isShaddow;

            try
            {
                if (this.ScopeState != ScopeViewState.Detached)
                {
                    return false;
                }

                if (this.ScopeClient == null)
                {
                    // A missing client is created first; if it is still null afterwards, the whole
                    // attach block is skipped.
                    this.SetScopeClient();
                }

                if (this.ScopeClient != null)
                {
                    // Attaching depends on the connection ids that DetachClient stored; without
                    // them the exception goes to the catch block and the method returns false.
                    if (this.TargetConnectionIds == null || this.TargetConnectionIds.Count <= 0)
                    {
                        throw new ApplicationException(Resource.ScopeProject_AttachClient_No_connection_information_available_to_attach_a_running_record_);
                    }

                    this.ScopeState = ScopeViewState.Detached;

                    // Each distinct acquisition is registered as a target with the connection id
                    // whose target matches its own. LocalHost is compared as Local, matching how
                    // DetachClient stored it, and FirstOrDefault gives null when no entry matches.
                    foreach (Acquisition Acq in this.CollectDifferentAcquisitions())
                    {
                        var currentTarget = Acq.AmsNetId;
                        if (currentTarget.Equals(AmsNetId.LocalHost))
                        {
                            currentTarget = AmsNetId.Local;
                        }
                        var targetConnection = this.TargetConnectionIds.FirstOrDefault(tc => tc.Target.Equals(currentTarget));
                        if (Acq.UseLocalServer)
                        {
                            this.ScopeClient.AddTarget(Acq.AmsNetId, true, targetConnection);
                        }
                        else
                        {
                            this.ScopeClient.AddTarget(Acq.AmsNetId, false, targetConnection);
                        }
                    }

                    // The client attaches with the project's run and stop modes, file store
                    // settings, file path and record time, and is told whether it is a shadow.
                    this.ScopeClient.AttachClient((TwinCAT.Scope2.Communications.RunMode)this.StartMode, this.StopMode, "default", this.UseFileStore, this.FilePath, this.RecordTime, isShaddow);
                    // Only a shadow attach with WriteConfig set writes the configuration back,
                    // serialized through the base class's SaveToString.
                    if (isShaddow && WriteConfig)
                    {
                        this.ScopeClient.WriteDetachedConfig(base.SaveToString());
                    }

                    this.ReConnectAcquisitions(this.CollectDifferentAcquisitions());


                    // Once the acquisitions are reconnected, each enabled acquisition that has a
                    // client channel takes over that channel's file handle.
                    foreach (Acquisition Acq in this.GetEnabledAcquisitions().Where(x => x.ScopeClientChannel != null))
                    {
                        Acq.FileHandle = Acq.ScopeClientChannel.FileHandle;
                    }

                    // Time trigger channels are set before the trigger module is bound and the
                    // client's trigger is reattached, so the trigger sees the current channels.
                    this.SetTimeTriggerChannels();
                    //connect trigger module
                    if (this.TriggerModule != null)
                    {
                        this.TriggerModule.BindTrigger(this.ScopeClient);
                    }

                    this.ScopeClient.ReAttachTrigger();

                    //reconnect charts
                    if (!this.IsShaddow && this.AutoConnectCharts)
                    {
                        foreach (ConnectableChart chart in this.SubMember.OfType<ConnectableChart>())
                        {
                            chart.Connect(this.ScopeClient);
                            chart.Rescale();

                            //use the position from the config if the record is currently still running
                            if (this.ScopeClient.State != ScopeClientStates.RECORD)
                            {
                                chart.PositionAbsolute = chart.EndTime - chart.DisplayWidth;
                                chart.Rescale();
                                chart.GetDisplay(true);
                            }
                        }
                    }
                    else if (isShaddow)
                    {
                        //in case of a shaddow copy we always need to reset the online data
                        foreach (Channel chan in this.GetSubMember<Chart, AxisGroup>().GetSubMember<Channel>())
                        {
                            chan.ResetClientChannels();
                        }
                    }

                    this.InitProjectMarker();
                    this.RaiseMessage(Resource.ScopeProject_AttachClient_Reattached_to_ScopeServer_, MessageEventArgs.MessageType.Info);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failed attach disposes the client and clears it, unless the client is saving,
                // so a later attempt creates a new one.
                if (this.ScopeClient != null && !this.ScopeClient.IsSaving)
                {
                    this.ScopeClient.Dispose();
                    this.ScopeClient = null;
                }

                // An inner ADS error whose code equals 0xA2 additionally clears the stored shadow
                // information.
                if (ex.InnerException is AdsErrorException && (int)(ex.InnerException as AdsErrorException).ErrorCode == 0xA2)
                {
                    this.ClearShadowInfos();
                }

                this.Errorhandler(ex);
                return false;
            }
        }


        /// <summary>
        /// The net id is changed only if the scope could be brought back to Config or lower;
        /// otherwise the call does nothing and reports nothing.
        /// </summary>
        public override void ChangeAmsNetID(AmsNetId NetID)
        {

            if (this.TryDisconnect())
            {
                base.ChangeAmsNetID(NetID);
            }

        }
        #endregion

        /// <summary>
        /// Only markers attached to an axis move the view. If any marker container holds the
        /// marker, every non-live chart jumps to it. Otherwise only the non-live charts that
        /// contain it jump, each with an offset of 0.2.
        /// </summary>
        public void GotoMarker(TimeMarker timeMarker)
        {
            if (timeMarker.AttachToAxis)
            {
                bool isOnPositionLine = false;

                foreach (MarkerContainer markerContainer in this.subMember.OfType<MarkerContainer>())
                {
                    isOnPositionLine |= markerContainer.Contains(timeMarker, recursive: true);
                }

                foreach (Chart chart in this.subMember.OfType<Chart>().Where(x => !x.Live))
                {
                    if (isOnPositionLine || chart.Contains(timeMarker, recursive: true))
                    {
                        chart.JumpToWithOffset(timeMarker.TimePosition, 0.2);
                    }
                }
            }
        }

        /// <summary>
        /// A Detached project passes without any checks; any state other than Config or Detached
        /// throws. From Config, all stored detach information must be present, and only then does
        /// the state become Detached.
        /// </summary>
        public virtual void CheckScopeState()
        {
            if (this.ScopeState != ScopeViewState.Config)
            {
                if (this.ScopeState == ScopeViewState.Detached)
                {
                    return;
                }

                throw new WrongScopeStateException(this.ScopeState, ScopeViewState.Config);
            }

            if (this.TargetConnectionIds == null || this.TargetConnectionIds.Count == 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resource.ScopeProject_CheckScopeState__0__not_set_correctly_, "TargetConnectionIds"));
            }

            if (this.HeadlessServer == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resource.ScopeProject_CheckScopeState__0__not_set_correctly_, "HeadlessServer"));
            }

            if (this.HeadlessServerConnectionId == Guid.Empty)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resource.ScopeProject_CheckScopeState__0__should_not_be_Empty_, "HeadlessServerConnectionId"));
            }

            // Acquisitions with a ServerHandle of 0 are counted. For example, two such
            // acquisitions produce the count message, while a single one produces a message with
            // its name.
            if (this.GetEnabledAcquisitions().Any(x => x.ServerHandle == 0))
            {
                int numberOfInvalidAcquisitions = this.GetEnabledAcquisitions().Where(x => x.ServerHandle == 0).Count();
                if (numberOfInvalidAcquisitions > 1)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resource.ScopeProject_CheckScopeState__0__of__1__Acquistions_not_set_, "ServerHandle", numberOfInvalidAcquisitions));
                }
                else
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resource.ScopeProject_CheckScopeState__0__of__1__not_set_, "ServerHandle", this.GetEnabledAcquisitions().First(x => x.ServerHandle == 0).Name));
                }
            }

            this.ScopeState = ScopeViewState.Detached;
        }

        /// <summary>
        /// Any exception from CheckScopeState, whatever its type, turns into false.
        /// </summary>
        public bool TryCheckScopeState()
        {
            try
            {
                this.CheckScopeState();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing without a client or when the chart is not a ConnectableChart.
        /// </summary>
        public void ConnectChart(Chart chart)
        {
            if (this.ScopeClient != null)
            {
                ConnectableChart connectableChart = chart as ConnectableChart;
                if (connectableChart != null)
                {
                    connectableChart.Connect(this.ScopeClient);
                }
            }
        }

        /// <summary>
        /// Charts are disconnected here only when AutoConnectCharts is off; with it on, this call
        /// leaves the chart connected.
        /// </summary>
        public void DisconnectChart(Chart chart)
        {
            if (!this.AutoConnectCharts)
            {
                ConnectableChart connectableChart = chart as ConnectableChart;
                if (connectableChart != null && this.ScopeClient != null)
                {
                    connectableChart.Disconnect(this.ScopeClient);
                }
            }
        }

        /// <summary>
        /// Only a project in Reply_SVDX or Config_SVDX state that holds data can describe itself as
        /// a record. The start and end record times are read as Windows file times and converted to
        /// local DateTime values, and the file path is attached as a tag.
        /// </summary>
        public TwinCAT.TargetBrowser.Definition.Record CreateRecord(int ID = 0)
        {
            if ((this.ScopeState != ScopeViewState.Reply_SVDX && this.ScopeState != ScopeViewState.Config_SVDX) || !this.ContainsData)
            {
                throw new InvalidOperationException(Resource.ScopeProject_CreateRecord_Operation_only_valid_in_Reply_State_in_a_SVDX_File_);
            }

            ITagCollection tagCollection = CollectionInitializer.CreateTagCollection();
            tagCollection.Add(new Tag("FilePath", base.FilePath));

            return new TwinCAT.TargetBrowser.Definition.Record(ID, new TimeRange(DateTime.FromFileTime(this.StartRecordTime), DateTime.FromFileTime(this.EndRecordTime)), this.FileName, tagCollection);
        }

        /// <summary>
        /// A lazy iterator that yields nothing when DataPool is null. It walks the saved external
        /// information of image-typed acquisitions and does not remove duplicates.
        /// </summary>
        public IEnumerable<string> GetImageDataFiles()
        {
            if (this.DataPool != null)
            {
                foreach (Acquisition acq in this.DataPool.GetSubMember<Acquisition>(x => x.DataType.IsImage()))
                {
                    foreach (SavedExternalInformation savedExternalInformation in acq.GetSubMember<SavedExternalInformation>())
                    {
                        foreach (string file in savedExternalInformation.GetAllFilePathes())
                        {
                            yield return file;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazy, like GetImageDataFiles: yields every file path of every Sequence in the data pool,
        /// or nothing when DataPool is null.
        /// </summary>
        public IEnumerable<string> GetSequenceDataFiles()
        {
            if (this.DataPool != null)
            {
                foreach (string file in this.DataPool.GetSubMember<Sequence>().SelectMany(x => x.GetAllFilePathes()))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Builds a list without duplicates from trigger release content paths and, for
        /// AeTapeMonitoring groups, the single picture path.
        /// </summary>
        public List<string> GetTriggerImageFiles()
        {
            List<string> Files = new List<string>();

            foreach (TriggerGroup group in this.GetTriggerGroups())
            {
                foreach (TriggerReleaseInfo info in group.GetTriggerReleaseInfos())
                {
                    // Only entries with both a folder path and a content value are considered. Any
                    // exception while adding one is ignored, so a failing entry is simply left
                    // out.
                    if (!string.IsNullOrEmpty(info.FolderPath) && !string.IsNullOrEmpty(info.AbsoluteContentValue))
                    {
                        try
                        {
                            // A "\.\" segment is collapsed before the duplicate check, so
                            // C:\d\.\a.png and C:\d\a.png count as one file.
                            string file = info.AbsoluteContentValue.Replace(@"\.\", @"\");
                            if (!Files.Contains(file))
                            {
                                Files.Add(file);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                if (group.Category == TriggerCategory.AeTapeMonitoring)
                {
                    try
                    {
                        string file = group.AbsoluteSinglePicturePath;

                        if (!Files.Contains(file))
                        {
                            Files.Add(file);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return Files;
        }

        /// <summary>
        /// Gets the configured <see cref="ManualReportConfiguration"></see>
        /// </summary>
        /// <returns></returns>
        public ManualReportConfiguration GetManualReportConfiguration()
        {
            // Returns the first ManualReportConfiguration member, or null when the project has
            // none.
            return this.SubMember.FirstOrDefault<ManualReportConfiguration>();
        }

        /// <summary>
        /// Sets the manual report configuration
        /// </summary>
        /// <param name="config">Configuration</param>
        public void SetManualReportConfiguration(ManualReportConfiguration config)
        {
            // Any existing configuration is removed first, so at most the new one remains.
            ManualReportConfiguration currentConfig = this.SubMember.FirstOrDefault<ManualReportConfiguration>();
            if (currentConfig != null)
            {
                this.RemoveMember(currentConfig);
            }

            this.AddMember(config);
        }

        /// <summary>
        /// Returns true without acting when the state's enum value is Config or lower. Otherwise it
        /// raises a disconnect request and reports success only if the state has become Config
        /// afterwards.
        /// </summary>
        public bool TryDisconnect()
        {
            if ((int)this.ScopeState > (int)ScopeViewState.Config)
            {
                this.Member_RequestDisconnect(this, EventArgs.Empty);
                return this.ScopeState == ScopeViewState.Config;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a dragged element may be moved into the project. Cases not decided here
        /// go to the base class.
        /// </summary>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            MeasurementMemberBase measurementMemberBase;

            string xmlData = Element as string;
            if (xmlData != null)
            {
                switch (InteractionHelper.GetStringType(xmlData, out measurementMemberBase))
                {
                    case StringType.XML:
                        {
                            HighlightChannelRangeDD highlightChannelRangeDD;
                            // A highlight range is accepted in Config, or when it overlaps the
                            // record. With a record from 100 to 500, a range from 400 to 600 gives
                            // Move, while a range from 600 to 700 falls through to the base class.
                            if ((((highlightChannelRangeDD = HighlightChannelRangeDD.Generate(xmlData)) != null) && ((this.ScopeState == ScopeViewState.Config) || ((highlightChannelRangeDD.StartPosition < this.EndRecordTime) && (highlightChannelRangeDD.EndPosition > this.StartRecordTime)))))
                            {
                                return InteractionType.Move;
                            }

                            break;
                        }

                    // A member is refused when any interpreter inside it names an acquisition that
                    // this project does not know or that holds strings; every other member,
                    // container or not, is accepted.
                    case StringType.MemberBaseXML:
                        {
                            MeasurementMemberContainerBase measurementMemberContainer;
                            if ((measurementMemberContainer = measurementMemberBase as MeasurementMemberContainerBase) != null)
                            {
                                foreach (AcquisitionInterpreter acquisitionInterpreter in measurementMemberContainer.GetSubMember<AcquisitionInterpreter>())
                                {
                                    if (acquisitionInterpreter.AcquisitionGUID != Guid.Empty)
                                    {
                                        Acquisition acquisition;
                                        if (((acquisition = this.AcquisitionByGuid(acquisitionInterpreter.AcquisitionGUID)) == null) || acquisition.DataType.IsString())
                                        {
                                            return InteractionType.None;
                                        }
                                    }
                                }
                            }
                            return InteractionType.Move;
                        }
                }
            }
            else
            {
                TriggerGroup triggerGroup;
                // A trigger group is accepted only if it already lies somewhere in this project; a
                // Sequence is always refused.
                if ((triggerGroup = Element as TriggerGroup) != null)
                {
                    if (this.Contains(triggerGroup, true))
                    {
                        return InteractionType.Move;
                    }
                }
                else if (Element is Sequence)
                {
                    return InteractionType.None;
                }
            }

            return base._PrepaireInteraction(Element, KeyState);
        }

        /// <summary>
        /// A target browser drop first needs a disconnect, and if that fails the whole copy,
        /// including the base copy, is abandoned.
        /// </summary>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            foreach (object Element in Elements)
            {
                string xmlData = Element as string;
                if (xmlData != null)
                {
                    switch (InteractionHelper.GetStringType(xmlData))
                    {
                        case StringType.TargetBrowserXML:
                            if (!this.TryDisconnect())
                            {
                                return;
                            }
                            break;
                        // An event view drop is handled entirely here: the method returns, so the
                        // base copy never runs and any later elements are ignored. Events are
                        // applied only when the state is above Config.
                        case StringType.EventViewXML:
                            if ((int)this.ScopeState > (int)ScopeViewState.Config)
                            {
                                MeasurementEventInfoCollection eventInfoCollection = new MeasurementEventInfoCollection(xmlData);
                                if ((eventInfoCollection != null) && (eventInfoCollection.EventInfos.Length > 0))
                                {
                                    foreach (MeasurementEventInfo info in eventInfoCollection.EventInfos)
                                    {
                                        // Only events inside the record range are applied; each
                                        // one outside it raises a warning.
                                        if (this.InsideRecord(info.TimeStamp))
                                        {
                                            // A trigger module is created on demand, so
                                            // TriggerModule is expected to return it on the next
                                            // line.
                                            if (this.TriggerModule == null)
                                            {
                                                this.AddMember(new TriggerModule());
                                            }

                                            // An existing group is matched by its title against
                                            // the event name and made visible, together with its
                                            // trigger sets. Otherwise a new group is built from
                                            // the event, and either way the chart positions follow
                                            // it.
                                            TriggerGroup triggerGroup = this.TriggerModule.SubMember.OfType<TriggerGroup>().FirstOrDefault<TriggerGroup>(t => t.Title == info.EventName);
                                            if (triggerGroup != null)
                                            {
                                                triggerGroup.Visible = true;
                                                ((IEnvironmentSettings)triggerGroup).VSHierarchySettings = HierarchyVisibility.UNCHANGED;
                                                foreach (TriggerSet triggerset in triggerGroup.SubMember.OfType<TriggerSet>())
                                                {
                                                    ((IEnvironmentSettings)triggerset).VSHierarchySettings = HierarchyVisibility.UNCHANGED;
                                                }
                                                
                                            }
                                            else
                                            {
                                                triggerGroup = this.TriggerModule.AddEventInfoTriggers(info);
                                            }
                                            this._UpdadeChartPositionWithTriggerGroup(triggerGroup);
                                        }
                                        else
                                        {
                                            //event occured outside of record range
                                            this.RaiseMessage(Resource.ScopeProject__Copy_Event_occured_outside_of_the_RecordRange, MessageEventArgs.MessageType.Warning);
                                        }
                                    }
                                }
                            }
                            return;
                    }
                }
                else
                {
                    MeasurementMemberBase measurementMemberBase;
                    // Elements that are not measurement members are skipped; the base copy still
                    // receives the full list.
                    if ((measurementMemberBase = Element as MeasurementMemberBase) == null)
                    {
                        continue;
                    }

                    TriggerGroup triggerGroup;
                    if ((triggerGroup = measurementMemberBase as TriggerGroup) != null)
                    {
                        // A trigger group from outside this project is skipped here; one that
                        // belongs to the project is shown and the charts are moved to it.
                        if (!this.Contains(triggerGroup, true))
                        {
                            continue;
                        }

                        triggerGroup.Visible = true;
                        this._UpdadeChartPositionWithTriggerGroup(triggerGroup);
                        
                    }
                    else if (measurementMemberBase is AcquisitionInterpreter || measurementMemberBase is Acquisition)
                    {
                        // Acquisitions and interpreters from another namespace require a
                        // disconnect, and if that fails the copy is abandoned.
                        if (measurementMemberBase.Namespace != this.Namespace && !this.TryDisconnect())
                        {
                            return;
                        }

                    }
                }
            }

            base._Copy(Elements, UseOneParent, SortPriority);
        }

        protected override bool _Copy_CanCopyMember(MeasurementMemberBase member)
        {
            // As in the base, true refuses the copy: a member from another project is refused only
            // when the scope cannot be disconnected. For such a member the check disconnects.
            return base._Copy_CanCopyMember(member) && !this.TryDisconnect();
        }

        /// <summary>
        /// StopRecord relies on the order of the enum values, allowing only states strictly between
        /// Running and AutoStop. The window commands and CreateExportConfig are always allowed.
        /// </summary>
        public override bool CheckCommandExecuteable(string command)
        {
            switch (command)
            {
                case "StopRecord":
                    return this.ScopeState > ScopeViewState.Running && this.ScopeState < ScopeViewState.AutoStop;
                case "StartRecord":
                    return !this.ContainsData;
                case "SaveToSvdx":
                    return this.ScopeState == ScopeViewState.Reply;
                case "StartReport":
                case "Export":
                    return this.ScopeState.IsReply();
                case "CreateExportConfig":
                    return true;
                case "ExtractConfig":
                    return this.GetCommands().Any(x => x.Name == "ExtractConfiguration");
                case "UploadConfig":
                    return this.ScopeState == ScopeViewState.Config || this.ScopeState == ScopeViewState.Detached;
                case "OpenTriggerWindow":
                    return true;
                case "OpenMarkerWindow":
                    return true;
                case "OpenLayerWindow":
                    return true;
                case "OpenDataOverviewWindow":
                    return true;
                case "OpenCommentWindow":
                    return true;
                default:
                    return base.CheckCommandExecuteable(command);
            }
        }

        /// <summary>
        /// Returns null when saving the data file fails or when the unsaved-changes question
        /// declines; otherwise returns one or more attachments.
        /// </summary>
        public override List<Attachment> GetMailAttachments()
        {
            List<Attachment> attachments = new List<Attachment>();
            if (this.ScopeState == ScopeViewState.Reply)
            {
                QuestionManager.IAnswer answer = null;
                if (!this.SuppressMessages)
                {
                    answer = QuestionManager.QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new QuestionManager.YesNoQuestion(Resource.Message_ScopeProject_GetMailAttachments_Title, Resource.Message_ScopeProject_GetMailAttachments_Message, "SaveSvdxForMail", QuestionManager.StandardAnswers.Yes));
                }

                // In Reply state the user is asked whether to save the data, unless messages are
                // suppressed, in which case the data is saved without asking.
                if (this.SuppressMessages || ((answer as QuestionManager.StandardAnswer)?.Result == QuestionManager.StandardAnswers.Yes))
                {
                    try
                    {
                        //save SVDX in temp folder
                        string tempSvdxFile = Path.GetTempPath() + Path.GetFileNameWithoutExtension(this.FilePath) + ScopeProject.ScopeExtendedDataFileExtention;
                        if (File.Exists(tempSvdxFile))
                        {
                            File.Delete(tempSvdxFile);
                        }

                        this.SaveData(tempSvdxFile);

                        attachments.Add(new Attachment(tempSvdxFile, true));
                    }
                    catch (Exception ex)
                    {
                        this.RaiseMessage(Resource.ScopeProject_GetMailAttachments_Failed_to_create_Scope_Data_File___ + ex.Message, MessageEventArgs.MessageType.Error);
                        return null;
                    }
                }
            }

            // When no data file was attached (not in Reply, or the answer was no), the project
            // file itself is attached, but only after the unsaved-changes question agrees.
            if (attachments.Count == 0)
            {
                if (!this.MailUnsavedChangesQuestion())
                {
                    return null;
                }
                attachments.Add(new Attachment(this.FilePath, false));
            }

            return attachments;
        }

        /// <summary>
        /// Trigger images, image data files and sequence files are concatenated in that order;
        /// duplicates across the three lists are not removed.
        /// </summary>
        public override List<string> GetReferenceFiles()
        {
            List<string> files = new List<string>();
            files.AddRange(this.GetTriggerImageFiles());
            files.AddRange(this.GetImageDataFiles());
            files.AddRange(this.GetSequenceDataFiles());
            return files;
        }

        public override bool TryClose(bool dispose)
        {
            // A recording project with an analytics engine configuration is not stopped. Its
            // FilePath is set to an empty string through the property's setter, and it reports
            // that it may close without being disposed.
            if (this.ScopeState == ScopeViewState.Record && !string.IsNullOrWhiteSpace(AnalyticsEngineConfig))
            {
                //just return true so from outside the document can be closed. 
                var filePropertyInfo = this.GetType().GetProperty(nameof(this.FilePath));
                filePropertyInfo.SetValue(this, string.Empty);
                return true;
            }

            if (this.ScopeState == ScopeViewState.Record)
            {
                if (dispose)
                {
                    // When disposing, messages are suppressed while the record is stopped and the
                    // previous setting is restored afterwards.
                    bool oldSuppress = this.SuppressMessages;
                    this.SuppressMessages = true;

                    this.StopRecord();
                    this.SuppressMessages = oldSuppress;
                }
                else
                {
                    this.StopRecord();
                }

                // If the record could not be stopped, closing is refused. The project is still
                // disposed when that was requested.
                if (this.ScopeState == ScopeViewState.Record)
                {
                    if (dispose)
                    {
                        this.Dispose();
                    }

                    return false;
                }
            }

            if (this.ScopeState == ScopeViewState.Reply)
            {
                // Reply state is left by disconnecting; if the state is still Reply afterwards,
                // closing is refused in the same way.
                this.Disconnect(true);

                if (this.ScopeState == ScopeViewState.Reply)
                {
                    if (dispose)
                    {
                        this.Dispose();
                    }

                    return false;
                }
            }

            if (dispose)
            {
                this.Dispose();
            }

            return true;
        }

        protected override void OnBeforeFilePathChanged()
        {
            base.OnBeforeFilePathChanged();
            // Before the path changes, the auto-save subfolder for the current path is removed,
            // but only for a project without data, with auto-save on and an auto-save path
            // starting with ScopeProjectFolderReplace.
            if (!this.ContainsData && !string.IsNullOrEmpty(FilePath) && UseAutoSave && AutoSavePath.StartsWith(ScopeProjectFolderReplace))
            {
                string newPath = this.GetSubSaveFolder(this.AutoSavePath);

                if (!string.IsNullOrEmpty(newPath) && Directory.Exists(newPath))
                {
                    string[] newFiles = Directory.GetFiles(newPath);
                    string[] newDirs = Directory.GetDirectories(newPath);

                    // Only an empty folder, with no files and no subfolders, is deleted.
                    if (newFiles.Length == 0 && newDirs.Length == 0)
                    {
                        Directory.Delete(newPath);
                    }
                }
            }
        }

        protected override void OnFilePathChanged()
        {
            base.OnFilePathChanged();

            //create the folder if there is no svdx jet
            if (!this.ContainsData && !string.IsNullOrEmpty(FilePath) && UseAutoSave && AutoSavePath.StartsWith(ScopeProjectFolderReplace))
            {
                string newPath = this.GetSubSaveFolder(this.AutoSavePath);

                if (!string.IsNullOrEmpty(newPath) && !Directory.Exists(newPath))
                {
                    try
                    {
                        Directory.CreateDirectory(newPath);
                    }
                    catch
                    { }
                }
            }

            //set new filepath
            foreach (TriggerModule triggerModule in this.subMember.OfType<TriggerModule>())
            {
                foreach (TriggerGroup group in triggerModule.SubMember.OfType<TriggerGroup>())
                {
                    if (String.IsNullOrEmpty(this.FilePath))
                    {
                        group.FolderPath = string.Empty;
                    }
                    else
                    {
                        string ImagePath = Path.GetDirectoryName(this.FilePath);
                        ImagePath = Path.Combine(ImagePath, group.FileSystemFriendlyTitle);
                        if (!Directory.Exists(ImagePath))
                        {
                            Directory.CreateDirectory(ImagePath);
                        }
                        group.FolderPath = ImagePath;
                    }
                }
            }
        }
    }
}
