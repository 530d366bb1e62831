/*
 * Loads, copies, switches state for, and saves a scope project. A path ending in "svdx" is a data
 * file whose configuration sits after a header; any other path is a plain archive for the base
 * loader. SetProjectState can redirect a requested state: Config and Reply become their SVDX
 * variants while ContainsData is set, and a Reply that follows a recording auto-saves or exports
 * and may restart recording. OnProjectStateChanged then reacts to the state that was set, and
 * UpdatePropertyAttributes and GetCommands rebuild the editable settings and menu commands from
 * ScopeState. Saving turns trigger release infos and comments off and back on around an svd save,
 * rewrites the embedded configuration of an svdx in place, or serializes full or chart-filtered
 * clones to buffers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities;
using Logging;
using TwinCAT.Utilities;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.ProjectBase.Helper;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
    {
        /// <summary>
        /// The file name decides the path: a name ending in "svdx" is parsed from its embedded
        /// configuration, and any other name goes to the base archive loader. InvalidFileException
        /// is rethrown unchanged. Any other exception is logged before it is rethrown.
        /// </summary>
        protected override void _SetFromFile(string filePath)
        {
            try
            {
                if (filePath.EndsWith("svdx"))
                {
                    // ContainsData is set before parsing and stays set afterwards; SetProjectState
                    // uses it to send Config and Reply requests to Config_SVDX and Reply_SVDX.
                    ContainsData = true;
                    this.FilePath = filePath;
                    using (FileStream fs = new FileStream(filePath, FileMode.Open))
                    {
                        DataConfigFileHeader header = new DataConfigFileHeader(fs);
                        // A zero start or zero size means the file has no embedded configuration,
                        // so it is rejected with InvalidFileException instead of being parsed from
                        // offset zero.
                        if (header.ConfigStart == 0 || header.ConfigSize == 0)
                        {
                            throw new InvalidFileException(filePath);
                        }

                        fs.Seek(header.ConfigStart, SeekOrigin.Begin);
                        // Everything from ConfigStart to the end of the file is read into memory,
                        // not just ConfigSize bytes. For example, a 10,000-byte file with
                        // ConfigStart 8,000 gives a 2,000-byte buffer, which is parsed through an
                        // AdsStream.
                        using (BinaryReader binReader = new BinaryReader(fs))
                        {
                            // read the file config into a memory buffer, fro mthere we open it with a ads stream reader allowing the same functions as with any other ads Stream
                            byte[] buffer = binReader.ReadBytes((int)(fs.Length - header.ConfigStart));
                            SetFromStream(new AdsStream(buffer));
                        }
                    }

                    this.FilePath = filePath;
                    // Only the configuration is loaded at this point. Recorded data follows right
                    // away only when AutoLoadSVDXData is set; otherwise the ReloadSVDX command
                    // offered in Config_SVDX calls LoadData later.
                    ScopeState = ScopeViewState.Config_SVDX;

                    if (AutoLoadSVDXData)
                    {
                        LoadData();
                    }
                }
                else
                {
                    // laod the archive file
                    base._SetFromFile(filePath);
                    // An archive carries configuration only, so any trigger release infos still
                    // held by the trigger groups are cleared after loading.
                    foreach (var item in GetTriggerGroups())
                    {
                        item.ClearTriggerReleaseInfos();
                    }
                }
            }
            catch (InvalidFileException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LoggingManager.LogLine(new ScopeLog("Error in SetFromFile", Severity.Error, null, "Scope View", null, this, Namespace));
                throw ex;
            }
        }

        /// <summary>
        /// When the source is a ScopeProject, its settings are written straight into the backing
        /// fields and not through the property setters. Base copying runs afterwards for every
        /// source type.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            if (org is ScopeProject)
            {
                ScopeProject other = (org) as ScopeProject;

                this._autoRestartRecord = other.AutoRestartRecord;
                this._autoSavePath = other.AutoSavePath;
                this._autoSaveFileNameMask = other.AutoSaveFileNameMask;
                this._containsData = other.ContainsData;
                this._endRecordTime = other.EndRecordTime;
                this._recordTime = other.RecordTime;
                this._startMode = other.StartMode;
                this._startRecordTime = other.StartRecordTime;
                this._startRunTime = other.StartRunTime;
                this._stopMode = other.StopMode;
                this._useAutoSave = other.UseAutoSave;
                this._useFileStore = other.UseFileStore;
                // The old AutoDelete is unsubscribed and disposed before it is replaced. Otherwise
                // it could still raise AddPreviousFiles into this project. The new instance is
                // built from the source's values, so the two projects share no AutoDelete object.
                if (this._autoDelete != null)
                {
                    this._autoDelete.AddPreviousFiles -= this._autoDelete_AddPreviousFiles;
                    this._autoDelete?.Dispose();
                };
                this._autoDelete = new AutoDelete()
                {
                    AutoDeleteMode = other.AutoDeleteMode,
                    Capacity = other.AutoDeleteCapacity,
                    OlderThan = other.AutoDeleteOlderThan
                };
                this._autoDelete.AddPreviousFiles += this._autoDelete_AddPreviousFiles;

                if (this._ImageAutoDelete != null)
                {
                    this._ImageAutoDelete.AddPreviousFiles -= this._ImageAutoDelete_AddPreviousFiles;
                    this._ImageAutoDelete?.Dispose();
                };
                // The image AutoDelete is created without a mode; its mode is set just below from
                // ImagesDeleteMode.
                this._ImageAutoDelete = new AutoDelete()
                {
                    Capacity = other.ImageAutoDeleteCapacity,
                    OlderThan = other.ImageAutoDeleteOlderThan
                };
                this._ImageAutoDelete.AddPreviousFiles += this._ImageAutoDelete_AddPreviousFiles;

                this._KeepPreviousExports = other.KeepPreviousExports;
                this._KeepPreviousImageExports = other.KeepPreviousImageExports;
                this._ImagesDeleteMode = other.ImagesDeleteMode;
                // SameSettingLikeData makes image deletion follow the data AutoDeleteMode. Any
                // other value is cast to AutoDeleteMode, which keeps the numeric value, so those
                // ImagesAutoDeleteMode members must line up with AutoDeleteMode values.
                if (ImagesDeleteMode == ImagesAutoDeleteMode.SameSettingLikeData)
                {
                    this._ImageAutoDelete.AutoDeleteMode = AutoDeleteMode;
                }
                else
                {
                    this._ImageAutoDelete.AutoDeleteMode = (AutoDeleteMode)ImagesDeleteMode;
                }

                this._headlesSeverConnectionId = other.HeadlessServerConnectionId;
                // Target connection ids are cloned item by item. If the source has none, this
                // project keeps its current list.
                if (other.TargetConnectionIds != null)
                {
                    this._targetConnectionIds = new List<TargetConnectionId>(other.TargetConnectionIds.Select(x => x.Clone()));
                }
                this._headlessServer = other.HeadlessServer;
                this._MainServer = other.MainServer;
                this._SynchronisationMode = other.SynchronisationMode;
                this._AutoSaveMode = other.AutoSaveMode;
                this._AutoSaveExportConfigurationString = other.AutoSaveExportConfigurationString;
                // ServerVersions is cloned without a null check, so the source must have a
                // non-null ServerVersions.
                this._ServerVersions = other.ServerVersions.Clone();
            }
            base._SetCopy(org);
        }
        /// <inheritdoc/>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            // A project holds at most one TriggerModule, so adding another first removes the
            // existing one.
            if (add is TriggerModule && this.TriggerModule != null)
            {
                // just one trigger module, so remove a existing modules
                this.RemoveMember(this.TriggerModule);
            }

            base._AddMember(add);
        }
        /// <inheritdoc/>
        protected override bool IsAllowedMember(MeasurementMemberBase add)
        {
            // TriggerModule is accepted on top of whatever the base class accepts.
            return base.IsAllowedMember(add) || add is TriggerModule;
        }

        #region State Handling

        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();
            switch (ScopeState)
            {
                case ScopeViewState.Record:
                    // Entering Record discards the undo/redo history of this project's namespace.
                    UndoRedoManager.Instance[Namespace].Clear();
                    if (StartMode == RunMode.TrigerStart)  // if im trigger start mode the record was directly from the browser (not from view, so we start all charts)
                    {
                        StartAllCharts_Async();
                    }
                    break;
                case ScopeViewState.Invalid:
                    SetScopeClient();
                    break;
                case ScopeViewState.ServerReset:
                    // The three flags passed to Disconnect here differ from the (false, false,
                    // false) used when SetProjectState handles ServerReset outside a config state.
                    this.Disconnect(true, false, true);
                    break;
                case ScopeViewState.Reply_SVDX:
                    RefreshChartsDisplayWidth();
                    break;
            }
            // This depends on the order of the ScopeViewState values: every state ordered after
            // Record cancels the shared CancellationTokenSource.
            if (this.ScopeState > ScopeViewState.Record)
            {
                this.CancellationTokenSource.Cancel();
            }
            // The icon and property attributes are refreshed after every state change, whichever
            // case ran above.
            RefreshIcon(false);
            this.OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Logs state changes
        /// </summary>
        /// <param name="state"></param>
        protected override void SetProjectState(int state)
        {
            // The log entry is written before any redirection, so it shows the state that was
            // requested, not necessarily the one that ends up set.
            LoggingManager.LogLine(new ScopeLog($"Scope Project state changes from '{ScopeState}' to '{(ScopeViewState)state}'",
                Logging.Severity.Info,
                null, "Scope View", null, this, Namespace));
            try
            {
                bool containsUnitTime = false;
                switch ((ScopeViewState)state)
                {
                    case ScopeViewState.Invalid:
                        break;
                    case ScopeViewState.Config:
                        // With data loaded, Config becomes Config_SVDX. The method assigns
                        // ScopeState and returns, so base.SetProjectState is not called for the
                        // original request.
                        if (ContainsData)
                        {
                            ScopeState = ScopeViewState.Config_SVDX;
                            return;
                        }
                        break;
                    case ScopeViewState.Reply:
                        // With data loaded, Reply becomes Reply_SVDX. From Config a Reply request
                        // is ignored and returns without any change.
                        if (ContainsData)
                        {
                            ScopeState = ScopeViewState.Reply_SVDX;
                            return;
                        }
                        else if (ScopeState == ScopeViewState.Config)
                        {
                            return;
                        }

                        // Reply coming from Record, AutoStop or ServerTriggerStop marks the end of
                        // a recording. After the base call, this flag moves every chart so that
                        // its view ends at EndRecordTime.
                        containsUnitTime = (ScopeState == ScopeViewState.Record
                            || ScopeState == ScopeViewState.AutoStop
                            || ScopeState == ScopeViewState.ServerTriggerStop);
                        // A restart needs AutoRestartRecord and an automatic stop (AutoStop or
                        // ServerTriggerStop). Leaving Record directly never restarts.
                        var restart = this.AutoRestartRecord && (ScopeState == ScopeViewState.AutoStop || ScopeState == ScopeViewState.ServerTriggerStop);
                        // Data is saved or exported before a possible restart. Any other
                        // AutoSaveMode saves nothing.
                        switch (AutoSaveMode)
                        {
                            case AutoSaveModes.SVDX:
                                AutoSaveData(restart);
                                break;
                            case AutoSaveModes.Export:
                                AutoExport(restart);
                                break;
                        }
                        if (restart) // restart if auto restart is selected
                        {
                            Disconnect(true, false, true);
                            foreach (Chart item in this.subMember.OfType<Chart>())
                            {
                                foreach (var group in item.SubMember.OfType<AxisGroup>())
                                {
                                    foreach (MarkerContainer markCont in group.SubMember.OfType<MarkerContainer>())
                                    {
                                        foreach (Marker mark in markCont.SubMember.OfType<Marker>())
                                        {
                                            mark.AttachToAxis = false;
                                            // Markers get 11 times their index in their container,
                                            // and values over 100 drop by 100 once. Index 5 gives
                                            // 55, index 10 gives 110 and then 10, and index 20
                                            // gives 220 and then 120.
                                            var pos = 11 * markCont.SubMember.OfType<Marker>().ToList().IndexOf(mark);
                                            if (pos > 100)
                                            {
                                                pos = pos - 100;
                                            }
                                            mark.Position = pos;
                                        }
                                    }
                                }
                            }
                            // A shadow restart also needs a non-empty HeadlessServerConnectionId;
                            // otherwise recording starts again directly.
                            if (IsShaddow && HeadlessServerConnectionId != Guid.Empty)
                            {
                                // either start shaddow 
                                StartShaddow(HeadlessServerConnectionId);
                            }
                            else
                            {
                                // or record again
                                StartRecord(true);
                            }
                            // Returning here skips base.SetProjectState, so the Reply request is
                            // never applied once a restart has begun.
                            return;
                        }
                        break;
                    case ScopeViewState.ServerReset:
                        // stop current recordings;
                        try
                        {
                            // In a config state there is nothing to stop, so only the chart
                            // contents are cleared. Otherwise the recording is disconnected.
                            // Errors are logged and swallowed, so base.SetProjectState still runs.
                            if (ScopeState.IsConfig())
                            {
                                foreach (var chart in this.SubMember.OfType<Chart>())
                                {
                                    chart.Clear(true);
                                }
                            }
                            else
                            {
                                Disconnect(false, false, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.LogLine(new ScopeLog($"Error in ScopeProject.SetProjectState( reqState=Serverreset): {ex.ToString()}!",
                                Logging.Severity.Error, null, "Scope View", null, this, Namespace));
                            // do nothing
                        }
                        break;
                    // A trigger queue overflow is reported through Errorhandler, and the
                    // TriggerOverload state is still applied below.
                    case ScopeViewState.TriggerOverload:
                        // Indicate trigger queue overflow
                        Errorhandler(new ApplicationException(Properties.Resource.ScopeProject_SetProjectState_To_much_Triggerevents_in_queue__Scope_was_stopped_));
                        break;
                }
                // Every case that did not return reaches this call, which applies the requested
                // state.
                base.SetProjectState(state);
                if (containsUnitTime)
                {
                    foreach (var chart in this.SubMember.OfType<Chart>().ToList())
                    {
                        // Each chart is scrolled so that its view ends at the end of the
                        // recording. With EndRecordTime 100 and DisplayWidth 10, PositionAbsolute
                        // becomes 90. The overview chart, if present, is then redrawn.
                        chart.PositionAbsolute = this.EndRecordTime - chart.DisplayWidth;

                        chart.SubMember.OfType<OverviewChart>().FirstOrDefault()?.GetDisplay();
                    }

                }
            }
            catch (Exception ex)
            {
                // After reporting the error, the requested state is still applied, so a failure in
                // the auto-save or restart steps does not leave the state unchanged.
                Errorhandler(ex);
                base.SetProjectState(state);
            }
        }
        /// <inheritdoc/>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // AutoDeleteMode is tested as bit flags. OlderThan and Capacity each stay editable
            // only while their own bit is set, so a mode with both bits keeps both editable.
            this.SetReadOnly(!((AutoDeleteMode & AutoDeleteMode.OlderThan) == AutoDeleteMode.OlderThan)
                , nameof(AutoDeleteOlderThan));
            this.SetReadOnly(!((AutoDeleteMode & AutoDeleteMode.Capacity) == AutoDeleteMode.Capacity)
                , nameof(AutoDeleteCapacity));
            // The listed recording settings become read-only in any state where
            // InteractionHelper.IsDisconnectableState is false.
            this.SetReadOnly(!InteractionHelper.IsDisconnectableState(this)
                , nameof(StopMode), nameof(AutoRestartRecord), nameof(UseAutoSave), nameof(UseFileStore),
                nameof(RecordTime), nameof(UseRecordTime), nameof(MainServer),
                nameof(AutoSaveExportConfiguration), nameof(AutoSaveMode));

            this.SetBrowsable(true, nameof(Name));
            // UseRecordTime is shown only in Reply_SVDX, and RecordTime in every other state, so
            // exactly one of the two is visible.
            this.SetBrowsable(ScopeState == ScopeViewState.Reply_SVDX, nameof(UseRecordTime));
            this.SetBrowsable(ScopeState != ScopeViewState.Reply_SVDX, nameof(RecordTime));
            this.SetBrowsable(AutoSaveMode == AutoSaveModes.Export, nameof(AutoSaveExportConfiguration));
            // Image deletion settings are shown only when an auto-save can write images: SVDX
            // mode, or a CSV or DAT export that includes all images or at least one. The data pool
            // must also have an image acquisition whose SaveOption is ExcludeData. In every other
            // case the three image settings are hidden.
            if ((AutoSaveMode == AutoSaveModes.SVDX ||
                    (AutoSaveMode == AutoSaveModes.Export && AutoSaveExportConfiguration != null &&
                        ((AutoSaveExportConfiguration.Format == ExportFormat.CSV) || (AutoSaveExportConfiguration.Format == ExportFormat.DAT)) && (AutoSaveExportConfiguration.IncludeAllImages || AutoSaveExportConfiguration.Images.Count > 0))))
            {
                if (DataPool != null)
                {
                    if (DataPool.SubMember.OfType<Acquisition>().Any(x => DataTypeConverter.IsImage(x.DataType) && x.SaveOption == SaveOption.ExcludeData))
                    {
                        // Capacity is shown for Capacity and CapacityOrOlderThan, and the age
                        // limit for OlderThan and CapacityOrOlderThan.
                        this.SetBrowsable(ImagesDeleteMode == ImagesAutoDeleteMode.Capacity || ImagesDeleteMode == ImagesAutoDeleteMode.CapacityOrOlderThan, nameof(ImageAutoDeleteCapacity));
                        this.SetBrowsable(ImagesDeleteMode == ImagesAutoDeleteMode.OlderThan || ImagesDeleteMode == ImagesAutoDeleteMode.CapacityOrOlderThan, nameof(ImageAutoDeleteOlderThan));
                        // only show the KeepPreviousImages if there is a previous data delete option set
                        this.SetBrowsable(ImagesDeleteMode == ImagesAutoDeleteMode.Capacity
                            || ImagesDeleteMode == ImagesAutoDeleteMode.OlderThan
                            || ImagesDeleteMode == ImagesAutoDeleteMode.CapacityOrOlderThan
                            || (ImagesDeleteMode == ImagesAutoDeleteMode.SameSettingLikeData && AutoDeleteMode != AutoDeleteMode.Disabled)
                                , nameof(KeepPreviousImageExports));
                        this.SetBrowsable(true, nameof(ImagesDeleteMode));
                    }
                    else
                    {
                        // no images and nor export, so no setting
                        this.SetBrowsable(false, nameof(ImagesDeleteMode), nameof(ImageAutoDeleteCapacity), nameof(ImageAutoDeleteOlderThan));
                    }
                }
                else
                {
                    // no data pool, so no setting
                    this.SetBrowsable(false, nameof(ImagesDeleteMode), nameof(ImageAutoDeleteCapacity), nameof(ImageAutoDeleteOlderThan));
                }
            }
            else
            {
                // no export, no setting
                this.SetBrowsable(false, nameof(ImagesDeleteMode), nameof(ImageAutoDeleteCapacity), nameof(ImageAutoDeleteOlderThan));
            }
            // KeepPreviousExports is shown whenever data auto-delete is not Disabled.
            this.SetBrowsable(!(AutoDeleteMode == AutoDeleteMode.Disabled), nameof(KeepPreviousExports));
        }
        /// <inheritdoc/>
        public override MenuCommand[] GetCommands()
        {


            // Commands are appended to the base commands in a fixed order. Several of them are
            // added only in certain ScopeState values, and others carry a state-dependent boolean
            // argument.
            List<MenuCommand> commands = new List<MenuCommand>(base.GetCommands());

            // we are online so we can save a sub set of the data to a new svd file, we use the save to fiel function and overwrite the already loaded.
            if (ScopeState == ScopeViewState.Reply)
            {
                // The command argument is a target file path; a null, empty or non-string argument
                // does nothing.
                commands.Add(new MenuCommand(nameof(SaveDataToSVD), o =>
                {
                    if (!string.IsNullOrEmpty(o as string))
                    {
                        SaveData(o as string);
                    }
                }));
            }
            else if (ScopeState == ScopeViewState.Config_SVDX)
            {
                // Offered only in Config_SVDX, where the configuration is loaded but data may not
                // be; it calls LoadData.
                commands.Add(new MenuCommand(nameof(ReloadSVDX), o => this.LoadData(), true, true, false));
            }

            if (ScopeState == ScopeViewState.Config_SVDX || ScopeState == ScopeViewState.Reply_SVDX)
            {
                // The configuration is saved from a recursive clone, so the save runs on a
                // separate object and not on this loaded project. An empty path does nothing.
                commands.Add(new MenuCommand(nameof(ExtractConfiguration), o =>
                {
                    if (!string.IsNullOrEmpty(o as string))
                    {
                        ((this.CloneRecursive() as ScopeProject)).SaveToFile(o as string);
                    }
                }));
            }
            commands.Add(new MenuCommand(nameof(Detached), o => Detach(), true, ScopeState == ScopeViewState.Running || ScopeState == ScopeViewState.Record || ScopeState == ScopeViewState.Reply || ScopeState == ScopeViewState.Detached, false));
            if (ScopeState.IsReply())
            {
                // Export is offered in reply states only. Any argument that is not an
                // ExportConfiguration throws ArgumentException.
                commands.Add(new MenuCommand(nameof(Export), o =>
                {
                    if (o is ExportConfiguration)
                    {
                        this.Export(o as ExportConfiguration);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Parameter", nameof(ExportConfiguration));
                    }
                }));
            }
            commands.Add(new MenuCommand(nameof(ChangeAmsNetId), o => this.ChangeAmsNetID(o as AmsNetId), true, ScopeState.IsDisconnectable(), false));
            commands.Add(new MenuCommand("NewYTChart", o => AddMember(new YTChart())));
            commands.Add(new MenuCommand("NewABChart", o => AddMember(new ArrayBarChart())));
            commands.Add(new MenuCommand("NewXYChart", o => AddMember(new XYChart())));
            commands.Add(new MenuCommand("NewSingleBarChart", o => AddMember(new BarChart())));
            commands.Add(new MenuCommand("NewDigitalChart", o => AddMember(new DigitalChart())));
            commands.Add(new MenuCommand("NewXYZChart", o => AddMember(new XYZChart())));
            commands.Add(new MenuCommand(nameof(ScopeStatistics), o => { return; }));
            commands.Add(new MenuCommand(nameof(StartReport), o => { return; }, true, ScopeState == ScopeViewState.Reply || ScopeState == ScopeViewState.Reply_SVDX, false));
            commands.Add(new MenuCommand(nameof(SendInfoReport), o => { return; }));
            commands.Add(new MenuCommand(nameof(UploadConfig), o => { return; }));
            commands.Add(new MenuCommand(nameof(ClearErrorList), o => { return; }));
            if (ScopeState <= ScopeViewState.Reply || ScopeState.IsDisconnectable())
            {
                // ReloadInWizard is offered only when there is no data pool or every pool member
                // is an AdsAcquisition. An empty pool also qualifies.
                if (DataPool == null || DataPool.SubMember.Where(x => x.GetType() != typeof(AdsAcquisition)).Count() == 0) // you can only reload ads acqusitions in wizzard thus remove the command
                {
                    commands.Add(new MenuCommand(nameof(ReloadInWizard), o => { return; }));
                }

            }
            commands.Add(new MenuCommand(nameof(LoadDetachedConfig), o => { return; }, true, ScopeState.IsDisconnectable(), false));
            commands.Add(new MenuCommand(nameof(NewTimeMarker), o => AddTimeMarker()));
            commands.Add(new MenuCommand(nameof(NewImageChart), o => AddImageMarker()));
            // The boolean argument is true when at least one chart has no RefControlStyle.
            commands.Add(new MenuCommand(nameof(AddToMWindow), o =>
            {
                this.AddChartsToMarkerWindow();
            }, this.subMember.OfType<Chart>().Any(x => x.RefControlStyle == null)
            , true, false));

            commands.Add(new MenuCommand(nameof(Disconnect), o => TryDisconnect(), true, ScopeState == ScopeViewState.Reply, false));
            commands.Add(new MenuCommand(nameof(AddComment), o =>
            {
                // The new comment is focused right after it is created.
                var note = AddComment();
                FocusHelper.RaiseFocus(this, note);
            }));
            commands.Add(new MenuCommand(nameof(AddTemplateComment), o =>
            {
                // AddTemplateComment can return null, in which case no focus is raised.
                var note = AddTemplateComment(o as string);
                if (note != null)
                {
                    FocusHelper.RaiseFocus(this, note);
                };
            }));
            return commands.ToArray();
        }

        #endregion

        #region Save to File

        /// <summary>
        /// Save Project to File
        /// </summary>
        /// <param name="filePath"></param>
        public override void SaveToFile(string filePath)
        {
            // The target is chosen by extension: an svd save through the base class, an in-place
            // configuration rewrite for svdx, or a "~" temporary file. Every failure, including an
            // unsupported extension, goes to Errorhandler and is not thrown to the caller.
            try
            {
                // Save Configuration
                if (filePath.EndsWith(ScopeProjectFileExtention))
                {
                    try
                    {
                        // Trigger release infos and comments are switched off for the svd save.
                        // The finally block switches them back on even when the save throws, so
                        // later svdx saves still write them.
                        this.Set_WriteTriggerReleaseInfos(false); // we don't want to save the trigger release infos to svd file
                        this.Set_WriteComments(false);// only save comments to svdx
                        base.SaveToFile(filePath);

                    }
                    finally
                    {
                        this.Set_WriteTriggerReleaseInfos(true); // write for next save to avd filer  

                        this.Set_WriteComments(true);// reset comment writing
                    }
                }
                // Save/Update Configuration in Data File
                else if (filePath.EndsWith(ScopeExtendedDataFileExtention))
                {
                    this.saveToDataFile(filePath);
                }
                else
                {
                    // Here the extension is compared with StartsWith, so extensions that only
                    // begin with a project or data extension land in this path. This base save
                    // does not switch off release infos or comments. A "~" file matching neither
                    // extension is silently ignored.
                    var file = new FileInfo(filePath);
                    if (file.Name.StartsWith("~")) // the svd file is loaded from tempfile. if we save it again, we asll want to write it to that file, we dont open a save file dialog
                    {
                        if (file.Extension.StartsWith(ScopeProjectFileExtention))
                        {
                            base.SaveToFile(filePath);
                        }
                        else if (file.Extension.StartsWith(ScopeExtendedDataFileExtention))
                        {
                            this.saveToDataFile(filePath);
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(Properties.Resource.ScopeProject_SaveToFile_Invalid_File_Extension_for_ScopeProjects);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// create a memory copy of the project
        /// </summary>
        /// <returns></returns>
        internal virtual byte[] SaveAsBuffer()
        {
            // Serializes the whole project through SaveToStream into a new byte array.
            using (var stream = new MemoryStream())
            {
                this.SaveToStream(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// clne the project, remove the charts we dont want and saves it as buffer
        /// </summary>
        /// <param name="charts"></param>
        /// <returns></returns>
        internal virtual byte[] CloneToBuffer(IEnumerable<Chart> charts = null)
        {
            // The temporary clone is disposed once it has been serialized. A null chart list
            // serializes a full clone.
            using (var tmp = CloneProject(charts))
            {
                return tmp.SaveAsBuffer();
            }
        }

        internal virtual ScopeProject CloneProject(IEnumerable<Chart> charts = null)
        {
            // A null list clones everything. An empty list keeps no charts, because every cloned
            // chart is then removed.
            if (charts == null)
            {
                return this.CloneRecursive() as ScopeProject;
            }
            else
            {
                return this._CloneProject(charts);
            }
        }

        internal virtual ScopeProject _CloneProject(IEnumerable<Chart> charts)
        {
            // cloneDict maps each original member's Guid to its clone, which lets original charts
            // be translated into their cloned counterparts.
            var cloneDict = new Dictionary<Guid, MeasurementMemberBase>();
            var cloned = this.CloneRecursive(ref cloneDict) as ScopeProject;
            var cloneCharts = this.selectCharts(charts, cloneDict);
            // The chart list is copied with ToList because members are removed while it is being
            // looped over.
            foreach (var chart in cloned.GetSubMember<Chart>().ToList())
            {
                if (!cloneCharts.Contains(chart))
                {
                    cloned.RemoveMember(chart);
                }
            }
            return cloned;
        }
        internal virtual ScopeProject _CloneProject_SmallExport()
        {
            ScopeProject cloned;
            Dictionary<Guid, MeasurementMemberBase> cloneDict;
            // The small export clone drops event charts, trigger groups with VisibleInExport
            // false, and data pool acquisitions whose hierarchy visibility is Hidden.
            cloned = this._CloneRecursive(out cloneDict);
            // just remove all event charts, because at reload time they need the axis groups and marker containers which will not be saved in svdx
            cloned.RemoveMemberRange(cloned.GetSubMember<EventChart>().ToArray());

            // only add the visible trigger groups
            if (TriggerModule != null && cloned.TriggerModule != null)
            {
                // Groups are selected on the original project and then mapped through cloneDict. A
                // group with no clone, or one no longer in the cloned module, is skipped.
                foreach (var oldGroup in this.TriggerModule.GetSubMember<TriggerGroup>(x => !x.VisibleInExport))
                {
                    MeasurementMemberBase cloneObject;
                    if (cloneDict.TryGetValue(oldGroup.Guid, out cloneObject))
                    {
                        if (cloned.TriggerModule.Contains(cloneObject))
                        {
                            cloned.TriggerModule.RemoveMember(cloneObject);
                        }
                    }
                }
            }

            // only add the visible data pool points
            foreach (var oldItem in this.DataPool?.GetSubMember<Acquisition>() ?? Enumerable.Empty<Acquisition>())
            {
                MeasurementMemberBase cloneObject;
                // If the original pool has acquisitions, the cloned DataPool is dereferenced here
                // and must be non-null.
                if (cloneDict.TryGetValue(oldItem.Guid, out cloneObject) && cloned.DataPool.Contains(cloneObject) && oldItem.VSHierarchySettings == HierarchyVisibility.Hidden)
                {
                    cloned.DataPool.RemoveMember(cloneObject);
                }
            }
            return cloned;
        }

        /// <summary>
        /// Charts that have no entry in cloneDict, or whose entry is not a Chart, are skipped
        /// silently.
        /// </summary>
        internal virtual List<Chart> selectCharts(IEnumerable<Chart> oldCharts, Dictionary<Guid, MeasurementMemberBase> cloneDict)
        {
            var cloneCharts = new List<Chart>();
            foreach (var chart in oldCharts)
            {
                MeasurementMemberBase cloneObject;
                if (cloneDict.TryGetValue(chart.Guid, out cloneObject))
                {
                    var cloneChart = cloneObject as Chart;
                    if (cloneChart != null)
                    {
                        cloneCharts.Add(cloneChart);
                    }
                }
            }
            return cloneCharts;
        }

        /// <summary>
        /// Wrte the trigger release infos to save file or not
        /// </summary>
        /// <param name="value"></param>
        private void Set_WriteTriggerReleaseInfos(bool value)
        {
            // Without a TriggerModule there are no trigger groups, so nothing is changed.
            if (TriggerModule != null)
            {
                foreach (var item in this.TriggerModule.SubMember.OfType<TriggerGroup>())
                {
                    item.WriteTriggerReleaseInfos = value;
                }
            }
        }

        /// <inheritdoc/>
        private void Set_WriteComments(bool value)
        {
            // we want to set the comment write mode also for the charts
            foreach (var chart in this.SubMember)
            {
                // Only direct Chart members are changed; other member types are passed over.
                var measurementChart = chart as Chart;
                if (measurementChart != null)
                {
                    measurementChart.Set_WriteComments(value);
                }
            }
        }

        /// <summary>
        /// Replaces the configuration inside an existing svdx file and leaves the data before
        /// ConfigStart untouched. The file must already exist (FileMode.Open).
        /// </summary>
        private void saveToDataFile(string filePath)
        {
            using (var fs = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                var header = new DataConfigFileHeader(fs);
                fs.Seek(header.ConfigStart, SeekOrigin.Begin);
                this.SaveToStream(fs);
                // Truncating at the write position drops any leftover bytes of a longer old
                // configuration. Then ConfigSize is updated and the header is rewritten at offset
                // 0. With ConfigStart 8,000 and a 1,500-byte configuration, the file ends at 9,500
                // and ConfigSize is 1,500.
                fs.SetLength(fs.Position);
                header.ConfigSize = fs.Length - header.ConfigStart;
                fs.Seek(0, SeekOrigin.Begin);
                header.ToStream(fs);
            }
        }
        #endregion

        /// <inheritdoc/>
        protected override void RefreshAfterLoad()
        {
            foreach (var mg in this.GetTriggerGroups())
            {
                // Guids of disconnected charts that no longer exist in the project are removed;
                // the ToList copy allows removal during the loop.
                foreach (var chartGuid in mg.DisconnectedChartGuids.Where(x => !this.Any<Chart>(y => y.Guid == x)).ToList())
                {
                    mg.DisconnectedChartGuids.Remove(chartGuid);
                }

                foreach (var item in this.GetSubMember<Chart>())
                {
                    // Every chart is offered to every trigger group through TryConnect.
                    mg.TryConnect(item);
                }
                foreach (var tset in mg.SubMember.OfType<ChannelTriggerSet>())
                {
                    // here we set the text for the drop down, but load the configuration at the end of loadign the svd archive
                    tset.ConnectedAcquisitionInterpreter = this.FindInterpreter(tset.AcquisitionInterpreterGuid);
                }
            }

            refreshStartMode();

            if (TargetConnectionIds != null && TargetConnectionIds.Count > 0)
            {
                // Loaded target connection ids put the project into Detached before the base
                // refresh runs.
                ScopeState = ScopeViewState.Detached;
            }
            base.RefreshAfterLoad();
        }

        /// <inheritdoc/>
        protected override void OnNameChanged()
        {
            base.OnNameChanged();
            // The project name is copied to every TriggerGroup under the TriggerModule so that
            // they stay in step after a rename.
            foreach (var item in this.GetSubMember<TriggerModule, TriggerGroup>())
            {
                item.ProjectName = this.Name;
            }
        }

        /// <inheritdoc/>
        protected override void UpdateVersion(Version currentVersion, Version actualVersion)
        {
            base.UpdateVersion(currentVersion, actualVersion);
            // for versions older thana set keep previous vairbales explicitly to true
            if (currentVersion < _MinKeepPreviousExportsVersion)
            {
                this.KeepPreviousExports = true;
                this.KeepPreviousImageExports = true;
            }
        }
    }
}
