/*
 * Runs an import and compare dialog between a target and a source drive channel. Two
 * ImpCmpDriveSelector instances report a TwinCAT logic and a channel for each side. Once both
 * sides are set, ImportGroups is rebuilt with startuplist (plain or slot-grouped), process data
 * and DM config comparison groups. Prompts chosen on DM config blocks are pushed into the matching
 * startuplist and slot entries through BlockContentChanged, and those entries are then disabled.
 * ImportCommand runs Import, which checks the drives, asks for confirmation, then applies slots,
 * startuplist, process data and DM config, in that order, to the target, which must be the logic
 * currently loaded.
 */
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Reflection;

using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Keeps the state of one import or compare session: the configuration the dialog was opened on
    /// (curDrvLogic, curDrvTree, curTcLogic, curChannel), the target and source picked in the two
    /// selectors, and the comparison groups built from them. The group properties are replaced on
    /// every rebuild rather than edited in place, so bindings follow the RaisePropertyChanged calls
    /// or the ImportGroups collection.
    /// </summary>
    public class ImportDriveViewModel : ObservableObject
    {
        /// <summary>
        /// Starts as true and is passed into every group constructor. Changing it through
        /// OnlyShowChange rebuilds all groups with the new value.
        /// </summary>
        private bool onlyShowChange = true;
        /// <summary>
        /// A field initializer, so it runs for both constructors and keeps whatever override cursor
        /// is active at that moment, which may be null. ImportDMConfig later writes this value
        /// back.
        /// </summary>
        private Cursor _previousCursor = Mouse.OverrideCursor;
        // Current loaded in configurator
        private DriveLogic curDrvLogic;
        /// <summary>
        /// The tree node the dialog was opened on. ImportStartuplist, ImportSlots,
        /// ImportProcessData and ImportDMConfig fall back to it for InitReset, notifications and
        /// drive lookup when no targetDrvChannel was resolved.
        /// </summary>
        private IDriveTree curDrvTree;
        /// <summary>
        /// Import and all Import* steps write only when targetTcLogic is this same object. The
        /// comparison is by reference, so an equal but different logic instance counts as a foreign
        /// target and is only compared.
        /// </summary>
        private TwinCATLogic curTcLogic;
        /// <summary>
        /// Set once in the constructor and not changed by the selectors. The CoE startuplist add
        /// and overwrite helpers pass it as the channel, while the SoE helpers use selTargetChannel
        /// instead.
        /// </summary>
        private int? curChannel;
        /// <summary>
        /// Gates ImportProcessData. When false, process data is shown in its group but never
        /// written, whatever prompts are active.
        /// </summary>
        private bool shouldConsiderProcessData;

        /// <summary>
        /// Leaves every field and property at its default: ImportGroups, both selectors and
        /// ImportCommand stay null.
        /// </summary>
        public ImportDriveViewModel()
        {
        }

        /// <summary>
        /// Builds both selectors on the same current logic and channel, differing only in the
        /// fourth argument, which is true for the target selector and false for the source. No
        /// group is built here. Groups appear only once selector events have delivered a logic and
        /// a channel for both sides.
        /// </summary>
        public ImportDriveViewModel(DriveLogic curDrvLogic, IDriveTree curDrvTree, TwinCATLogic curTcLogic, bool isImportMode)
        {
            this.curDrvLogic = curDrvLogic;
            this.curDrvTree = curDrvTree;
            this.curTcLogic = curTcLogic;

            // A node that is an inverter channel gives its ChnId; any other node, such as a whole
            // drive, is treated as channel 0.
            if (curDrvTree is DMInverterChannelType)
            {
                curChannel = ((DMInverterChannelType)curDrvTree).ChnId;
            }
            else
            {
                curChannel = 0;
            }

            // Both flags come from isImportMode. IsImportMode also feeds IsImportAllowed in
            // UpdateSelectedImportGroup, so in compare mode nothing can be imported even when the
            // target is the current logic.
            IsImportMode = IsImportPrecssDataEnabled = isImportMode;

            // Created before the selectors so that SetTcLogicAndChannel can clear it on the first
            // event.
            ImportGroups = new ObservableCollection<ImportGroupViewModel>();

            TargetDriveSelector = new ImpCmpDriveSelector(curDrvLogic, curTcLogic, curChannel, true, isImportMode);
            // The handler is attached after construction, so property changes raised inside the
            // ImpCmpDriveSelector constructor do not reach it.
            TargetDriveSelector.PropertyChanged += DriveSelector_PropertyChanged;

            SourceDriveSelector = new ImpCmpDriveSelector(curDrvLogic, curTcLogic, curChannel, false, isImportMode);
            SourceDriveSelector.PropertyChanged += DriveSelector_PropertyChanged;

            // No CanExecute predicate is given. Import itself returns early when the target is not
            // the current logic.
            ImportCommand = new RelayCommand(p => { Import(); });

            // Temporal text
            ComareImportInfo = isImportAllowed? Strings.Select_a_source_device_and_chan : Strings.Select_both_targetsource_device;
        }

        /// <summary>
        /// Set only by the constructor. It decides whether UpdateSelectedImportGroup may set
        /// IsImportAllowed at all.
        /// </summary>
        public bool IsImportMode { get; private set; }

        /// <summary>
        /// Computed once from isImportAllowed as it stands during construction, and never raised as
        /// changed afterwards.
        /// </summary>
        public string ComareImportInfo { get; private set; }

        public ImpCmpDriveSelector TargetDriveSelector { get; private set; }
        public ImpCmpDriveSelector SourceDriveSelector { get; private set; }
        /// <summary>
        /// Uses SetProperty, so bindings see changes. Nothing else reacts to it until Import reads
        /// the backing field in ImportProcessData.
        /// </summary>
        public bool ShouldConsiderProcessData
        {
            get { return shouldConsiderProcessData; }
            set { SetProperty(ref shouldConsiderProcessData, value, nameof(ShouldConsiderProcessData)); }
        }

        /// <summary>
        /// Mirrors isImportMode from the constructor.
        /// </summary>
        public bool IsImportPrecssDataEnabled { get; private set; }

        /// <summary>
        /// Reacts only to SelectedChannel and SelectedTwinCATLogic changes. Other properties of the
        /// selectors, and senders of any other type, are ignored.
        /// </summary>
        private void DriveSelector_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is ImpCmpDriveSelector drvSelector)
            {
                if (e.PropertyName == nameof(ImpCmpDriveSelector.SelectedChannel) || e.PropertyName == nameof(ImpCmpDriveSelector.SelectedTwinCATLogic))
                {
                    if (sender == TargetDriveSelector)
                    {
                        // targetTcLogic still holds the value from before this event here, because
                        // SetTcLogicAndChannel below updates it afterwards. targetDrvChannel is
                        // resolved against curDrvTree only under that condition.
                        if (targetTcLogic == curTcLogic)
                        {
                            try
                            {
                                // Takes the root drive of curDrvTree and indexes its inverter
                                // channel list by the selected channel. For example,
                                // SelectedChannel 1 gives Channels[1]. Any null link in the chain
                                // gives null, a cleared selection gives null, and an index outside
                                // the list throws, which the catch turns into null.
                                targetDrvChannel = drvSelector.SelectedChannel.HasValue ? curDrvTree?.GetRootDMDrive()?.Inverter?.Channels?[drvSelector.SelectedChannel.Value] : null;
                            }
                            catch (Exception)
                            { targetDrvChannel = null; }
                        }

                        // Passes the target field pair by ref, so the shared helper writes
                        // straight into targetTcLogic and selTargetChannel.
                        SetTcLogicAndChannel(ref drvSelector, ref targetTcLogic, ref selTargetChannel);
                    }
                    else if (sender == SourceDriveSelector)
                    {
                        // Same helper for the source side. The source never resolves a
                        // DMInverterChannelType of its own.
                        SetTcLogicAndChannel(ref drvSelector, ref sourceTcLogic, ref selSourceChannel);
                    }
                }
            }
        }

        /// <summary>
        /// The target logic as last reported by TargetDriveSelector. It is compared by reference
        /// with curTcLogic to decide whether writing is possible.
        /// </summary>
        private TwinCATLogic targetTcLogic;
        private TwinCATLogic sourceTcLogic;
        /// <summary>
        /// The two selected channels. Null means no channel is chosen yet, and both the group
        /// rebuild and GetMotorDataSheetMappingForTarget require them.
        /// </summary>
        private int? selTargetChannel = null;
        private int? selSourceChannel = null;
        /// <summary>
        /// The target channel resolved from curDrvTree. When null, startuplist groups get no
        /// channel, the slot-grouped layout is never chosen, and Import skips validation and
        /// confirmation.
        /// </summary>
        private DMInverterChannelType targetDrvChannel;

        /// <summary>
        /// Copies the selector's logic and channel into the given fields, then either rebuilds
        /// groups (when both values are set) or tears every group down. It always finishes by
        /// raising IsDMConfigImportGroupAvailiable, because DMConfigImportGroup may have changed on
        /// either path without its own notification.
        /// </summary>
        private void SetTcLogicAndChannel(ref ImpCmpDriveSelector drvSelctor, ref TwinCATLogic tclogic, ref int? selChannel)
        {
            if (tclogic != drvSelctor.SelectedTwinCATLogic)
            {
                tclogic = drvSelctor.SelectedTwinCATLogic;
            }

            if (selChannel != drvSelctor.SelectedChannel)
            {
                selChannel = drvSelctor.SelectedChannel;
            }

            // Only this side is checked. UpdateSelectedImportGroup still returns early if the
            // other side's logic is null, so a single chosen side builds nothing.
            if (tclogic != null && selChannel != null)
            {
                UpdateSelectedImportGroup();
            }
            else
            {
                // Clears the entry pair lists of the old groups before dropping them, so views
                // still bound to those group objects show nothing rather than stale pairs.
                IsBothTcLogicAvailible = false;
                ImportGroups.Clear();
                if(SelectedImportGroup != null)
                {
                    SelectedImportGroup.ImportEntryPairs.Clear();
                }
                SelectedImportGroup = null;
                if (DMConfigImportGroup != null)
                {
                    DMConfigImportGroup.ImportEntryPairs.Clear();
                }
                // The handler attached in updateDMConfigImportGroup is not detached on this path.
                DMConfigImportGroup = null;
            }
            RaisePropertyChanged(nameof(IsDMConfigImportGroupAvailiable));
        }

        /// <summary>
        /// SetProperty returns true only when the value actually changes, so setting the same value
        /// does not trigger a rebuild.
        /// </summary>
        public bool OnlyShowChange
        {
            get { return onlyShowChange; }
            set
            {
                if (SetProperty(ref onlyShowChange, value, nameof(OnlyShowChange)))
                {
                    UpdateSelectedImportGroup();
                }
            }
        }

        /// <summary>
        /// Rebuilt from scratch by UpdateSelectedImportGroup in this order: the startuplist or
        /// slot-grouped group, then process data, then DM config when it can be built.
        /// </summary>
        public ObservableCollection<ImportGroupViewModel> ImportGroups { get; private set; }

        private ImportGroupViewModel selImportGroup;
        /// <summary>
        /// Points to whichever startuplist group (plain or slot-grouped) was built last. It is set
        /// only when the group key is Startuplist.
        /// </summary>
        public ImportGroupViewModel SelectedImportGroup
        {
            get { return selImportGroup; }
            set
            {
                SetProperty(ref selImportGroup, value, nameof(SelectedImportGroup));
            }
        }

        /// <summary>
        /// True only when both logics and both channels are set. It is left unchanged when
        /// UpdateSelectedImportGroup returns early.
        /// </summary>
        public bool IsBothTcLogicAvailible
        {
            get { return isBothTcLogicAvailible; }
            set
            {
                SetProperty(ref isBothTcLogicAvailible, value, nameof(IsBothTcLogicAvailible));
            }
        }
        private bool isBothTcLogicAvailible;

        /// <summary>
        /// Recomputes the availability flags and rebuilds all groups from the current target and
        /// source. It is called after selector changes, OnlyShowChange changes and a successful
        /// Import, so every group object is replaced each time and earlier pair prompts are lost.
        /// </summary>
        private void UpdateSelectedImportGroup()
        {
            // Reset first so that the early return below leaves import disabled.
            IsImportAllowed = false;
            if (targetTcLogic == null || sourceTcLogic == null)
            {
                return;
            }
            IsBothTcLogicAvailible = targetTcLogic != null && selTargetChannel != null && sourceTcLogic != null && selSourceChannel != null;
            // Example: in import mode with the current logic as target and channel 0 selected,
            // this gives true. In compare mode, with a foreign target logic, or with no target
            // channel, it gives false. The value is passed into each group constructor below.
            IsImportAllowed = IsImportMode && targetTcLogic == curTcLogic && selTargetChannel != null;

            // Groups are rebuilt only when selectImportGroupKey equals ImportGroupKey.Startuplist.
            // For any other key the flags above are updated but ImportGroups keeps its old
            // content.
            if (selectImportGroupKey == ImportGroupKey.Startuplist)
            {
                // Empties the collection so that the builders below can each add their group
                // again.
                ImportGroups.Clear(); //only one item selected at a time
                if (targetDrvChannel != null)
                {
                    TcDMDrive dmDrv = targetDrvChannel.GetRootDMDrive();

                    // The slot-grouped layout is used only when the target's root drive revision
                    // matches one of the two DriveLogic patterns and the drive is an axis module.
                    // Every other case, including a null targetDrvChannel, uses the plain
                    // startuplist group.
                    if (Regex.IsMatch(dmDrv.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(dmDrv.ProductRevision, DriveLogic.MD8xxx))
                    {
                        if (dmDrv.IsAxisModule)
                        {
                            updateSlotGroupedStartuplistImportGroup();
                            SelectedImportGroup = SlotGroupedStartuplistImportGroup;
                        }
                        else
                        {
                            updateStartuplistImportGroup();
                            SelectedImportGroup = StartuplistImportGroup;
                        }
                    }
                    else
                    {
                        updateStartuplistImportGroup();
                        SelectedImportGroup = StartuplistImportGroup;
                    }
                }
                else
                {
                    updateStartuplistImportGroup();
                    SelectedImportGroup = StartuplistImportGroup;
                }

                // Process data and DM config groups are built after the startuplist group, because
                // the replay below looks up StartuplistImportGroup or
                // SlotGroupedStartuplistImportGroup.
                updateProcessDataImportGroup();
                updateDMConfigImportGroup();

                // Replays BlockContentChanged for every DM config block with a null EventArgs. The
                // fresh startuplist entries therefore start with the same prompts and locks as the
                // block pairs, instead of waiting for the user to touch a block.
                if (DMConfigImportGroup != null && DMConfigImportGroup.ImportEntryPairs != null)
                {
                    // If any pair is not a DMChannelBlockImportEntryPairViewModel, no replay
                    // happens at all, because the cast in the loop would pass null.
                    if (DMConfigImportGroup.ImportEntryPairs.All(e => e is DMChannelBlockImportEntryPairViewModel))
                    {
                        foreach (var entryPair in DMConfigImportGroup.ImportEntryPairs)
                        {
                            DMConfigImportGroup_BlockContentChanged(entryPair as DMChannelBlockImportEntryPairViewModel, null);
                        }
                    }
                }
            }
        }

        public ImportGroupViewModel ProcessDataImportGroup { get; private set; }
        private void updateProcessDataImportGroup()
        {
            // When targetDrvChannel is null, the whole curDrvTree node is handed over as the
            // target tree instead.
            ProcessDataImportGroup = new ProcessDataGroupViewModel(curDrvLogic,
                   targetTcLogic, targetDrvChannel != null ? targetDrvChannel as IDriveTree : curDrvTree,
                   selTargetChannel,
                   sourceTcLogic, selSourceChannel,
                   onlyShowChange, isImportAllowed)
            {
                Description = "Process data",
                CurrentValueHeader = "Target value",
                ImportValueHeader = "Source value"
            };
            // Pairs are filled right after construction, so the group's property initializers
            // (Description and the headers) are already set when filling runs.
            ProcessDataImportGroup.FillImportEntryPairs();
            RaisePropertyChanged(nameof(ProcessDataImportGroup));
            ImportGroups.Add(ProcessDataImportGroup);
        }

        public ImportGroupViewModel StartuplistImportGroup { get; private set; }
        private void updateStartuplistImportGroup()
        {
            // Uses the Add prompt and block 0, so the mapping comes from the source logic and
            // channel. It stays null unless both channels, the source logic and targetDrvChannel
            // are set.
            MotorDataSheetMapping motorDataSheetMapping = GetMotorDataSheetMappingForTarget(ImportPrompt.Add, 0);
            StartuplistImportGroup = new StartuplistGroupViewModel(curDrvLogic,
                   targetTcLogic, targetDrvChannel,
                   selTargetChannel,
                   sourceTcLogic, selSourceChannel,
                   motorDataSheetMapping,
                   onlyShowChange, isImportAllowed)
            {
                Description = "Startuplist",
                CurrentValueHeader = "Target value",
                ImportValueHeader = "Source value"
            };
            StartuplistImportGroup.FillImportEntryPairs();
            ImportGroups.Add(StartuplistImportGroup);
        }

        /// <summary>
        /// Finds the data sheet mapping for the motor of block nBlock, read from the source side
        /// or, for DeleteTarget, from the target side. The motor construction type is derived from
        /// the selected logic's helper type, and the mapping itself is always fetched for
        /// targetDrvChannel.ChnId. It returns null when a precondition is missing or the helper
        /// type is not one of those handled.
        /// </summary>
        private MotorDataSheetMapping GetMotorDataSheetMappingForTarget(ImportPrompt prompt, int nBlock)
        {
            MotorDataSheetMapping motorDataSheetMapping = null;
            // targetTcLogic is not checked here. It is read only for DeleteTarget, in which case
            // selTargetChannel is also guaranteed non-null by this test.
            if (sourceTcLogic != null && selTargetChannel != null && selSourceChannel != null && targetDrvChannel != null)
            {
                TwinCATLogic tclogic = sourceTcLogic;
                int nSelChannel = selSourceChannel.Value;

                // A pending delete describes what is currently in the target, so its motor type
                // must be read from the target logic and channel.
                if (prompt == ImportPrompt.DeleteTarget)
                {
                    tclogic = targetTcLogic;
                    nSelChannel = selTargetChannel.Value;
                }

                if (tclogic.TcDriveHelper is AX8000TcHelper)
                {
                    // Example: on channel 0 the motor slot is SlotNr_Motor; on channel 1 it is
                    // SlotNr_Motor plus GetSlotOffsetAtAnotherChannel(). No other channel adds an
                    // offset.
                    int nSlotId = AX8000TcHelper.SlotNr_Motor;
                    if (nSelChannel == 1)
                    {
                        nSlotId += AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                    }
                    // Each query returns a nullable bool. Null is treated as false in the
                    // combinations below.
                    bool? isSynchronousRotaModuleConfigured = tclogic.SlotsManager.IsSlotWithModuleConfigured(nSlotId, AX8000TcHelper.ModuleId_Motor_SynRot);
                    bool? isSynchronousLinearModuleConfigured = tclogic.SlotsManager.IsSlotWithModuleConfigured(nSlotId, AX8000TcHelper.ModuleId_Motor_SynLin);
                    bool? isAsynchronousRotaModuleConfigured = tclogic.SlotsManager.IsSlotWithModuleConfigured(nSlotId, AX8000TcHelper.ModuleId_Motor_AsynRot);

                    // Truth table: a synchronous rotary module gives SyncRot; a synchronous linear
                    // module alone gives SyncLin; an asynchronous rotary module alone gives
                    // AsyncRot; none of the three configured gives AsyncLin.
                    bool bSynchronous = (isSynchronousRotaModuleConfigured != null && isSynchronousRotaModuleConfigured.Value) || (isSynchronousLinearModuleConfigured != null && isSynchronousLinearModuleConfigured.Value);
                    bool bRota = (isSynchronousRotaModuleConfigured != null && isSynchronousRotaModuleConfigured.Value) || (isAsynchronousRotaModuleConfigured != null && isAsynchronousRotaModuleConfigured.Value);
                    var motorConstructionWithNBlockType = bSynchronous ? (bRota ? ConstrTypeType.SyncRot : ConstrTypeType.SyncLin) : (bRota ? ConstrTypeType.AsyncRot : ConstrTypeType.AsyncLin);
                    motorDataSheetMapping = DriveLogic.GetMotorDataSheetMapping(tclogic, targetDrvChannel.ChnId, motorConstructionWithNBlockType, nBlock);
                }
                else if (tclogic.TcDriveHelper is AX5000TcHelper)
                {
                    // These defaults are used only if the out call below does not run, and in that
                    // case they do not reach a mapping because motorType is null.
                    bool bRota = true;
                    bool bSynchronous = true;

                    var tch = tclogic.TcDriveHelper as AX5000TcHelper;
                    // The parameter list is searched by IDN. nBlock selects which block's
                    // parameter string is built, so block 1 looks for "P-1-0050".
                    var paradataList = tclogic.GetOfflineParameterlist();

                    // choose either motor 1 or 2 at AX5000
                    SoEData motorType = (SoEData)(paradataList.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr($"P-{nBlock}-0050")));

                    // update motor and generate feedback mapping
                    if (motorType != null)
                    {
                        // Both flags are overwritten from the motor type parameter's startuplist
                        // value on the selected channel, then combined with the same truth table
                        // as the first case.
                        AX5000TcHelper.GetMotorConstructionTypeFromPara(motorType, nSelChannel, WhichValue.Startuplist, tclogic.CurrentCulture, out bRota, out bSynchronous);
                        var motorConstructionWithNBlockType = bSynchronous ? (bRota ? ConstrTypeType.SyncRot : ConstrTypeType.SyncLin) : (bRota ? ConstrTypeType.AsyncRot : ConstrTypeType.AsyncLin);
                        motorDataSheetMapping = DriveLogic.GetMotorDataSheetMapping(tclogic, targetDrvChannel.ChnId, motorConstructionWithNBlockType, nBlock);
                    }
                    else if (nBlock > 0 && (SoEData)(paradataList.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr($"P-{nBlock}-0051"))) != null) // update the second motor at AX5206
                    {
                        // Reached only for nBlock above 0 when the 0050 parameter is missing but
                        // 0051 exists. Such a block is always treated as AsyncRot.
                        var motorConstructionWithNBlockType_Sec = ConstrTypeType.AsyncRot;
                        motorDataSheetMapping = DriveLogic.GetMotorDataSheetMapping(tclogic, targetDrvChannel.ChnId, motorConstructionWithNBlockType_Sec, nBlock);
                    }
                }
                else if (tclogic.TcDriveHelper is EL72xxTcHelper || tclogic.TcDriveHelper is ELM72xxTcHelper)
                {
                    //EL7211-x100(1003) ESX_Expansion,CoE-Online,2 channels, 24V DC, 2.0 A, step stick mode 64 micro steps
                    //EL7221-x010(1003) ESX_Expansion,CoE-Online,2 channels, 12 - 24V DC, 2.0A, step stick mode 64 micro steps
                    //EL7332-xxxx(1010) EES_Expansion, CoE-Online, 2 channels, 24 VDC, 3.0 A per phase
                    //EL7342-xxxx(1010) EES_Expansion, CoE-Online, 2 channels, 24 VDC, 5.0 A per phase
                    //ELM7231-xxxx(1021) EP7231_Expansion ,Online,1 channel, sin / cos, 5 V, 1 Vpp
                    //ELM7231-90xx    (1022) EP7231_Expansion, Online,1 channel, sin / cos, 5 V, 1  Vpp (standard configuration, preconfigured in TwinCAT Configurator)
                    //ELM7231-92xx(1023) EP7231_Expansion, Online, 1 channel, sin / cos, 5 V, 1 Vpp, with integrated pulse generator
                    //ELM7231-93xx(1024) EP7231_Expansion, Online, 1 channel, sin / cos, 5V, 1 Vpp, with integrated pulse generator-→2
                    //ELM7231-94xx(1025) EP7231_Expansion, Online, 1 channel, sin / cos, 5 V, preconfigured for Heidenhain encoder EnDat 2.2 online
                    //ELM7231-95xx(1026) EP7231_Expansion, Online, 1 channel, sin / cos, 5 V, preconfigured for ELT's Tamagawa serial PANATERM protocol
                    //EL7342-0000(1011) EP7342_Expansion, Online, 2 channels, 24 VDC, 5.0 A per phase
                    //ELM7342-0000(1012) EP7342_Expansion, Online, 2 channels, 24 VDC, 5.0 A per phase
                    motorDataSheetMapping = DriveLogic.GetMotorDataSheetMapping(tclogic, targetDrvChannel.ChnId, ConstrTypeType.SyncRot, nBlock);
                }
                else if (tclogic.TcDriveHelper is EL74xxTcHelper)
                {
                    // Helpers of this type always map as BLDCRot, whatever the slot or parameter
                    // state.
                    motorDataSheetMapping = DriveLogic.GetMotorDataSheetMapping(tclogic, targetDrvChannel.ChnId, ConstrTypeType.BLDCRot, nBlock);
                }
                else if (tclogic.TcDriveHelper is ELNewStepperDriveHelper)
                {

                    // Stepper helpers always map as StepperRot.
                    motorDataSheetMapping = DriveLogic.GetMotorDataSheetMapping(tclogic, targetDrvChannel.ChnId, ConstrTypeType.StepperRot, nBlock);
                }
            }

            // Null here makes each caller skip its sync step for that block.
            return motorDataSheetMapping;
        }

        public DMInvertChannelImportGroupViewModel DMConfigImportGroup { get; private set; }
        /// <summary>
        /// The getter is computed, so callers must raise its name themselves whenever
        /// DMConfigImportGroup changes, as SetTcLogicAndChannel does.
        /// </summary>
        public bool IsDMConfigImportGroupAvailiable
        {
            get { return DMConfigImportGroup != null; }
        }

        /// <summary>
        /// The DM config group is built only when both drives are axis modules and both selected
        /// channels exist. Any previous group is dropped first, and errors are swallowed.
        /// </summary>
        private void updateDMConfigImportGroup()
        {
            // Detaches the handler from the old group before dropping it, so a group no longer
            // shown cannot drive the startuplist entries.
            if (DMConfigImportGroup != null)
            {
                DMConfigImportGroup.BlockContentChanged -= DMConfigImportGroup_BlockContentChanged;
                DMConfigImportGroup = null;
                RaisePropertyChanged(nameof(DMConfigImportGroup));
            }
            try
            {
                // Returning inside the try still leaves the old group removed and its change
                // already raised.
                if (targetTcLogic == null || sourceTcLogic == null)
                {
                    return;
                }

                TcDMDrive targetDmDrive = targetTcLogic.RootTcDMDrive;
                TcDMDrive sourceDmDrive = sourceTcLogic.RootTcDMDrive;
                if (targetDmDrive != null && sourceDmDrive != null)
                {
                    if (targetDmDrive.IsAxisModule && sourceDmDrive.IsAxisModule)
                    {
                        // Only the target's Inverter is null-checked. A source drive without an
                        // inverter throws on the next lines, and the catch below then leaves the
                        // group null.
                        if (targetDmDrive.Inverter != null && selTargetChannel.HasValue && selSourceChannel.HasValue)
                        {
                            // Channel numbers index the inverter channel lists directly. Example:
                            // target channel 1 and source channel 0 pair Channels[1] of the target
                            // with Channels[0] of the source.
                            DMInverterChannelType targetInverter = targetDmDrive.Inverter.Channels[selTargetChannel.Value];
                            DMInverterChannelType sourceInverter = sourceDmDrive.Inverter.Channels[selSourceChannel.Value];
                            if (targetInverter != null && sourceInverter != null)
                            {
                                // The DC link limit defaults to the value based on the target
                                // channel's power supply. It is replaced by the source drive's own
                                // value when the source is a power supply or needs DC link
                                // settings.
                                MDDouble UdcMax = curDrvLogic.GetMaxDclinkVoltageBasedonPowerSupply(targetInverter);
                                if (sourceDmDrive.IsPowerSupply || sourceDmDrive.NeedDCLinkSettings)
                                {
                                    UdcMax = curDrvLogic.GetMaxDclinkVoltageBasedonPowerSupply(sourceDmDrive, sourceDmDrive, sourceTcLogic);
                                }

                                // DMConfigImportGroup was set to null at the top of this method,
                                // so this test only matters if the group is reassigned in between.
                                if (DMConfigImportGroup != null)
                                {
                                    DMConfigImportGroup.BlockContentChanged -= DMConfigImportGroup_BlockContentChanged;
                                }

                                // The group receives the current onlyShowChange and
                                // isImportAllowed values. Later changes to either take effect only
                                // through a full rebuild.
                                DMConfigImportGroup = new DMInvertChannelImportGroupViewModel(targetInverter, sourceInverter, UdcMax, onlyShowChange, isImportAllowed)
                                {
                                    IsNameAsTreeGridExpanderKey = true,
                                    IsDescriptionVisible = false
                                };
                                DMConfigImportGroup.FillImportEntryPairs();
                                // Attached after filling, so the pairs created during
                                // FillImportEntryPairs do not fire into this view model.
                                // UpdateSelectedImportGroup replays them instead.
                                DMConfigImportGroup.BlockContentChanged += DMConfigImportGroup_BlockContentChanged;
                                RaisePropertyChanged(nameof(DMConfigImportGroup));
                                // Added last, which places the DM config group after process data
                                // in ImportGroups.
                                ImportGroups.Add(DMConfigImportGroup);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called from the block group's event and from the replay in UpdateSelectedImportGroup.
        /// Only the sender matters; the event arguments are ignored.
        /// </summary>
        private void DMConfigImportGroup_BlockContentChanged(object sender, EventArgs e)
        {
            if (sender is DMChannelBlockImportEntryPairViewModel inverterChnBlockImportEntry)
            {
                // Syncing applies only when the target is the loaded configuration and a target
                // channel was resolved, matching the conditions under which Import can write.
                if (targetTcLogic == curTcLogic && targetDrvChannel != null)
                {
                    // The startuplist group was clear when FillImportEntryPairs finish,
                    // so it will cause TC shows black before refreshing. We need to update Startuplist import pairs directly.
                    if (SlotGroupedStartuplistImportGroup != null || StartuplistImportGroup != null)
                    {
                        // Order matters when several sections map the same startuplist entry: a
                        // later reactor overwrites the prompt set by an earlier one, so controller
                        // and load choices win over motor, feedback and brake.
                        ReactToDMMotorConfig(inverterChnBlockImportEntry);
                        ReactToDMFeedbacksConfig(inverterChnBlockImportEntry);
                        ReactToDMMotorBrakeConfig(inverterChnBlockImportEntry);
                        ReactToDMControllerConfig(inverterChnBlockImportEntry);
                        ReactToDMLoadConfig(inverterChnBlockImportEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the block pair at index nBlock, or null when the group is missing, has too few
        /// pairs, or holds any pair of another type. Example: with two block pairs, nBlock 1
        /// returns the second and nBlock 2 returns null.
        /// </summary>
        private DMChannelBlockImportEntryPairViewModel GetChannelBlockImportEntryPair(int nBlock)
        {
            if (DMConfigImportGroup != null && DMConfigImportGroup != null)
            {
                DMInvertChannelImportGroupViewModel invertChannelImportGroup = DMConfigImportGroup;
                if (invertChannelImportGroup.ImportEntryPairs != null && invertChannelImportGroup.ImportEntryPairs.Count > nBlock)
                {
                    if (invertChannelImportGroup.ImportEntryPairs.All(e => e is DMChannelBlockImportEntryPairViewModel))
                    {
                        return invertChannelImportGroup.ImportEntryPairs[nBlock] as DMChannelBlockImportEntryPairViewModel;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the motor config pair's prompt onto every startuplist or slot entry covered by
        /// the motor data sheet mapping, and disables those entries so they follow the block choice
        /// instead of being toggled on their own.
        /// </summary>
        private void ReactToDMMotorConfig(DMChannelBlockImportEntryPairViewModel inverterChnBlockImportEntry)
        {
            // To SynTonGro & AynTorGro Motor config doesn't exist in Startuplist, but in Fieldbusconfig A and B
            if (SlotGroupedStartuplistImportGroup != null)
            {
                // The slot-grouped path needs an AX8000 target helper and a motor config pair
                // whose prompt can be switched. Otherwise nothing changes.
                if (targetTcLogic.TcDriveHelper is AX8000TcHelper && inverterChnBlockImportEntry != null && inverterChnBlockImportEntry.MotorConfigEntryPair != null && inverterChnBlockImportEntry.MotorConfigEntryPair.IsPromptActiveAvailable)
                {

                    bool isPromptActive = inverterChnBlockImportEntry.MotorConfigEntryPair.IsPromptActive;
                    // The block pair's own prompt and block number decide whether the mapping
                    // comes from the source or from the target side.
                    MotorDataSheetMapping motorDataSheetMapping = GetMotorDataSheetMappingForTarget(inverterChnBlockImportEntry.ImportPrompt, inverterChnBlockImportEntry.BlockNr);
                    if (motorDataSheetMapping != null)
                    {
                        // The motor slot number is shifted only for target channel 1, using the
                        // same offset as GetMotorDataSheetMappingForTarget.
                        int nSlotId = AX8000TcHelper.SlotNr_Motor;
                        if (selTargetChannel != null && selTargetChannel.Value == 1)
                        {
                            nSlotId += AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                        }
                        // The slot prompt is matched against the motor slot only, but the CoE
                        // items are synced in every slot pair, so a mapped index is updated
                        // wherever it appears.
                        foreach (ImportEntryPairBase entryPair in SlotGroupedStartuplistImportGroup.ImportEntryPairs)
                        {
                            if (entryPair is SlotImportEntryPairViewModel)
                            {
                                var slotEntryPair = entryPair as SlotImportEntryPairViewModel;
                                if (slotEntryPair.IsPromptActiveAvailable)
                                {
                                    // Matches the slot in either the target or the source column,
                                    // so slots present on only one side are still synced.
                                    if (slotEntryPair.IsSameEntry(nSlotId, 0, ImportEntryPairSearch.SearchInTarget) || slotEntryPair.IsSameEntry(nSlotId, 0, ImportEntryPairSearch.SearchInSource))
                                    {
                                        slotEntryPair.IsPromptActive = isPromptActive;
                                        slotEntryPair.IsPromptEnabled = false;
                                    }
                                }
                                foreach (ImportEntryPairBase importPairInSlot in slotEntryPair.ImportEntryPairItems)
                                {
                                    if (importPairInSlot is StartupCoEImportEntryPairViewModel)
                                    {
                                        var paraEntryPair = importPairInSlot as StartupCoEImportEntryPairViewModel;
                                        // Pairs that exist only on one side have a null entry on
                                        // the other, so the target is preferred and the source is
                                        // used when the target is missing.
                                        object entryPairValue = paraEntryPair.TargetEntry != null ? paraEntryPair.TargetEntry : paraEntryPair.SourceEntry;
                                        if (entryPairValue is EthernCATSlaveMailboxCoEInitCmd)
                                        {
                                            EthernCATSlaveMailboxCoEInitCmd coeInitcmd = entryPairValue as EthernCATSlaveMailboxCoEInitCmd;
                                            // check if Device data is in DM Config
                                            if (motorDataSheetMapping.LookupMappingItem(Extra.ParseHexDecStringToInt(coeInitcmd.Index), Extra.ParseHexDecStringToInt(coeInitcmd.SubIndex)) != null && paraEntryPair.IsPromptActiveAvailable)
                                            {
                                                // Index and subindex strings are parsed before the
                                                // lookup, so only entries whose parsed index and
                                                // subindex are both in the mapping are changed.
                                                paraEntryPair.IsPromptActive = isPromptActive;
                                                paraEntryPair.IsPromptEnabled = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (StartuplistImportGroup != null)
            {
                // For the plain startuplist layout, both helper cases build the mapping in the
                // same way and run the generic matcher over CoE and SoE entries.
                if (targetTcLogic.TcDriveHelper is AX5000TcHelper)
                {
                    if (inverterChnBlockImportEntry != null && inverterChnBlockImportEntry.MotorConfigEntryPair != null && inverterChnBlockImportEntry.MotorConfigEntryPair.IsPromptActiveAvailable)
                    {
                        bool isPromptActive = inverterChnBlockImportEntry.MotorConfigEntryPair.IsPromptActive;
                        MotorDataSheetMapping motorDataSheetMapping = GetMotorDataSheetMappingForTarget(inverterChnBlockImportEntry.ImportPrompt, inverterChnBlockImportEntry.BlockNr);
                        if (motorDataSheetMapping != null)
                        {
                            ReactToDatasheetMapping<DataNameType>(isPromptActive, motorDataSheetMapping);
                        }
                    }
                }
                else
                {
                    if (inverterChnBlockImportEntry != null && inverterChnBlockImportEntry.MotorConfigEntryPair != null && inverterChnBlockImportEntry.MotorConfigEntryPair.IsPromptActiveAvailable)
                    {
                        bool isPromptActive = inverterChnBlockImportEntry.MotorConfigEntryPair.IsPromptActive;

                        MotorDataSheetMapping motorDataSheetMapping = GetMotorDataSheetMappingForTarget(inverterChnBlockImportEntry.ImportPrompt, inverterChnBlockImportEntry.BlockNr);

                        if (motorDataSheetMapping != null)
                        {
                            ReactToDatasheetMapping<DataNameType>(isPromptActive, motorDataSheetMapping);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs startuplist or slot entries with the block's brake config prompt using the brake
        /// data sheet mapping. Its structure mirrors ReactToDMMotorConfig.
        /// </summary>
        private void ReactToDMMotorBrakeConfig(DMChannelBlockImportEntryPairViewModel inverterChnBlockImportEntry)
        {
            if (inverterChnBlockImportEntry != null && inverterChnBlockImportEntry.BrakeConfigEntryPair != null && inverterChnBlockImportEntry.BrakeConfigEntryPair.IsPromptActiveAvailable)
            {
                bool isPromptActive = inverterChnBlockImportEntry.BrakeConfigEntryPair.IsPromptActive;
                // Source logic and channel by default, or the target side when the brake pair is a
                // pending delete. selSourceChannel must have a value here, which holds because the
                // DM config group is built only with both channels selected.
                TwinCATLogic tclogic = sourceTcLogic;
                int nSelChannel = selSourceChannel.Value;

                if (inverterChnBlockImportEntry.BrakeConfigEntryPair.ImportPrompt == ImportPrompt.DeleteTarget)
                {
                    tclogic = targetTcLogic;
                    nSelChannel = selTargetChannel.Value;
                }

                // The mapping is looked up on the chosen logic but always for targetDrvChannel's
                // channel id.
                MotorBrakeDataSheetMapping motorBrakeDataSheetMapping = DriveLogic.GetMotorBrakeDataSheetMapping(tclogic, targetDrvChannel.ChnId);
                if (motorBrakeDataSheetMapping != null)
                {
                    // In the slot layout, the AX8000 check is made on the chosen logic, not on
                    // targetTcLogic as in the motor reactor.
                    if (SlotGroupedStartuplistImportGroup != null)
                    {
                        // To SynTonBrakeGro Motor config doesn't exist in Startuplist, but in Fieldbusconfig A and B
                        if (tclogic.TcDriveHelper is AX8000TcHelper)
                        {
                            // The brake shares the motor slot, offset for target channel 1 in the
                            // same way as the motor.
                            int nSlotId = AX8000TcHelper.SlotNr_Motor;
                            if (selTargetChannel != null && selTargetChannel.Value == 1)
                            {
                                nSlotId += AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                            }
                            foreach (ImportEntryPairBase entryPair in SlotGroupedStartuplistImportGroup.ImportEntryPairs)
                            {
                                if (entryPair is SlotImportEntryPairViewModel)
                                {
                                    var slotEntryPair = entryPair as SlotImportEntryPairViewModel;
                                    if (slotEntryPair.IsPromptActiveAvailable)
                                    {
                                        if (slotEntryPair.IsSameEntry(nSlotId, 0, ImportEntryPairSearch.SearchInTarget) || slotEntryPair.IsSameEntry(nSlotId, 0, ImportEntryPairSearch.SearchInSource))
                                        {
                                            slotEntryPair.IsPromptActive = isPromptActive;
                                            slotEntryPair.IsPromptEnabled = false;
                                        }
                                    }

                                    foreach (ImportEntryPairBase importPairInSlot in slotEntryPair.ImportEntryPairItems)
                                    {
                                        if (importPairInSlot is StartupCoEImportEntryPairViewModel)
                                        {
                                            var paraEntryPair = importPairInSlot as StartupCoEImportEntryPairViewModel;
                                            object entryPairValue = paraEntryPair.TargetEntry != null ? paraEntryPair.TargetEntry : paraEntryPair.SourceEntry;
                                            if (entryPairValue is EthernCATSlaveMailboxCoEInitCmd)
                                            {
                                                EthernCATSlaveMailboxCoEInitCmd coeInitcmd = entryPairValue as EthernCATSlaveMailboxCoEInitCmd;
                                                // check if Device data is in DM Config
                                                if (motorBrakeDataSheetMapping.LookupMappingItem(Extra.ParseHexDecStringToInt(coeInitcmd.Index), Extra.ParseHexDecStringToInt(coeInitcmd.SubIndex)) != null && paraEntryPair.IsPromptActiveAvailable)
                                                {
                                                    paraEntryPair.IsPromptActive = isPromptActive;
                                                    paraEntryPair.IsPromptEnabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (StartuplistImportGroup != null)
                    {
                        // In the plain layout, brake entries go through the same generic matcher
                        // as motor data.
                        ReactToDatasheetMapping<DataNameType>(isPromptActive, motorBrakeDataSheetMapping);
                    }
                }
            }
        }

        /// <summary>
        /// Syncs each feedback pair of the block with matching startuplist or slot entries. In the
        /// slot layout it works by feedback use; in the plain layout it works by a feedback data
        /// sheet mapping.
        /// </summary>
        private void ReactToDMFeedbacksConfig(DMChannelBlockImportEntryPairViewModel inverterChnBlockImportEntry)
        {
            // check enc or not
            if (inverterChnBlockImportEntry != null && inverterChnBlockImportEntry.FeedbacksConfigEntryPairlist != null && inverterChnBlockImportEntry.FeedbacksConfigEntryPairlist.Count > 0)
            {
                // Each feedback pair is handled on its own, so two feedbacks of a block can set
                // different prompts on their entries.
                foreach (FeedbackImportEntryPairViewModel feedbackEntry in inverterChnBlockImportEntry.FeedbacksConfigEntryPairlist)
                {
                    if (feedbackEntry.IsPromptActiveAvailable)
                    {
                        bool isPromptActive = feedbackEntry.IsPromptActive;
                        // As for the brake, a pending delete reads from the target side. Here the
                        // chosen channel also decides the slot offset below.
                        TwinCATLogic tclogic = sourceTcLogic;
                        int nSelChannel = selSourceChannel.Value;

                        if (feedbackEntry.ImportPrompt == ImportPrompt.DeleteTarget)
                        {
                            tclogic = targetTcLogic;
                            nSelChannel = selTargetChannel.Value;
                        }

                        // Entries that are not DMFeedbackType are skipped.
                        object entryPairValue = feedbackEntry.TargetEntry != null ? feedbackEntry.TargetEntry : feedbackEntry.SourceEntry;
                        if (entryPairValue != null && entryPairValue is DMFeedbackType)
                        {
                            DMFeedbackType feedbackDMConfig = entryPairValue as DMFeedbackType;
                            if (SlotGroupedStartuplistImportGroup != null)
                            {
                                if (tclogic.TcDriveHelper is AX8000TcHelper)
                                {
                                    int? nSlotId = null;

                                    // Commutation use maps to slot 55 and external use maps to
                                    // slot 56. Any other use skips this feedback through continue,
                                    // so no slot is touched.
                                    if (feedbackDMConfig.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
                                    {
                                        nSlotId = 55;
                                    }
                                    else if (feedbackDMConfig.FeedbackUse == FeedbackTypeFeedbackUse.External)
                                    {
                                        nSlotId = 56;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                    // Unlike the motor and brake, the offset here follows the
                                    // chosen side's channel. Example: a source feedback on channel
                                    // 1 for external use looks for slot 56 plus the channel
                                    // offset.
                                    if (nSelChannel == 1)
                                    {
                                        nSlotId += AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                                    }
                                    // Only the slot pair's own prompt is set. CoE items inside the
                                    // slot are not visited for feedbacks.
                                    foreach (ImportEntryPairBase entryPair in SlotGroupedStartuplistImportGroup.ImportEntryPairs)
                                    {
                                        if (entryPair is SlotImportEntryPairViewModel)
                                        {
                                            var slotEntryPair = entryPair as SlotImportEntryPairViewModel;
                                            if (slotEntryPair.IsPromptActiveAvailable)
                                            {
                                                if (slotEntryPair.IsSameEntry(nSlotId.Value, 0, ImportEntryPairSearch.SearchInTarget) || slotEntryPair.IsSameEntry(nSlotId.Value, 0, ImportEntryPairSearch.SearchInSource))
                                                {
                                                    slotEntryPair.IsPromptActive = isPromptActive;
                                                    slotEntryPair.IsPromptEnabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (StartuplistImportGroup != null)
                            {
                                // The mapping depends on the database model's absolute and
                                // relative position interfaces, the feedback use and whether the
                                // model kind is rotatory. A feedback without a database model
                                // gives no mapping and no sync.
                                FeedbackDataSheetMapping feedbackdataSheetMapping = feedbackDMConfig.FeedbackDatabaseModel != null
                                    ? DriveLogic.GetFeedbackDataSheetMapping(tclogic, targetDrvChannel.ChnId, feedbackDMConfig.FeedbackDatabaseModel.AbsolutePositionInterface, feedbackDMConfig.FeedbackDatabaseModel.RelativePositionInterface, feedbackDMConfig.FeedbackUse, feedbackDMConfig.FeedbackDatabaseModel.Kind == KindType.Item0Rotatory)
                                    : null;
                                if (feedbackdataSheetMapping != null)
                                {
                                    ReactToDatasheetMapping<FeedbackDataNameType>(isPromptActive, feedbackdataSheetMapping);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generic matcher over the plain startuplist group. Any CoE or SoE entry whose index (and
        /// subindex, for CoE) is listed in the mapping takes the given prompt and is disabled. It
        /// reads StartuplistImportGroup without a null check, so callers reach it only after
        /// checking that group.
        /// </summary>
        private void ReactToDatasheetMapping<T>(bool isPromptActive, DataSheetMapping<T> dsMapping)
            where T : struct, IConvertible
        {
            // Items of any other pair type are passed over.
            foreach (ImportEntryPairBase entryPair in StartuplistImportGroup.ImportEntryPairs)
            {
                if (entryPair is StartupCoEImportEntryPairViewModel)
                {
                    var paraEntryPair = entryPair as StartupCoEImportEntryPairViewModel;
                    object entryPairValue = paraEntryPair.TargetEntry != null ? paraEntryPair.TargetEntry : paraEntryPair.SourceEntry;
                    if (entryPairValue is EthernCATSlaveMailboxCoEInitCmd)
                    {
                        EthernCATSlaveMailboxCoEInitCmd coeInitcmd = entryPairValue as EthernCATSlaveMailboxCoEInitCmd;
                        // check if Device data is in DM Config
                        if (dsMapping.LookupMappingItem(Extra.ParseHexDecStringToInt(coeInitcmd.Index), Extra.ParseHexDecStringToInt(coeInitcmd.SubIndex)) != null && paraEntryPair.IsPromptActiveAvailable)
                        {
                            // The IsPromptActiveAvailable check in the condition above keeps
                            // entries whose prompt cannot be switched untouched.
                            paraEntryPair.IsPromptActive = isPromptActive;
                            paraEntryPair.IsPromptEnabled = false;
                        }
                    }
                }
                else if (entryPair is StartupSoEImportEntryPairViewModel)
                {
                    var paraEntryPair = entryPair as StartupSoEImportEntryPairViewModel;
                    object entryPairValue = paraEntryPair.TargetEntry != null ? paraEntryPair.TargetEntry : paraEntryPair.SourceEntry;
                    if (entryPairValue is EthernCATSlaveMailboxSoEInitCmd)
                    {
                        EthernCATSlaveMailboxSoEInitCmd soeInitcmd = entryPairValue as EthernCATSlaveMailboxSoEInitCmd;
                        // check if Device data is in DM Config
                        if (dsMapping.LookupMappingItem(soeInitcmd.IDN, null) != null && paraEntryPair.IsPromptActiveAvailable)
                        {
                            paraEntryPair.IsPromptActive = isPromptActive;
                            paraEntryPair.IsPromptEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each parameter-backed load item, finds the target's offline parameter with the same
        /// DM property name and copies the load item's prompt onto the startuplist entries that
        /// write that parameter.
        /// </summary>
        private void ReactToDMLoadConfig(DMChannelBlockImportEntryPairViewModel inverterChnBlockImportEntry)
        {
            // inverterChnBlockImportEntry is dereferenced without a null check here, unlike in the
            // motor, brake and feedback reactors.
            if (inverterChnBlockImportEntry.LoadConfigEntryPair != null && inverterChnBlockImportEntry.LoadConfigEntryPair.IsPromptActiveAvailable)
            {
                // The offline parameter list is read from the target once and reused for every
                // load item.
                List<ParaData> parameters = targetTcLogic.GetOfflineParameterlist();
                foreach (ImportEntryPairBase loadItemConfig in inverterChnBlockImportEntry.LoadConfigEntryPair.ImportEntryPairItems)
                {
                    // Load items of any other type are not synced.
                    if (loadItemConfig.IsPromptActiveAvailable && loadItemConfig is DMConfigImportEntryPairViewModel<Privalix.TcDriveCommon.Systems.ParameterDefinition>)
                    {
                        var singlePropertyLoadPair = loadItemConfig as DMConfigImportEntryPairViewModel<Privalix.TcDriveCommon.Systems.ParameterDefinition>;
                        Privalix.TcDriveCommon.Systems.ParameterDefinition paraDefinition = singlePropertyLoadPair.TargetEntry != null ? singlePropertyLoadPair.TargetEntry : singlePropertyLoadPair.SourceEntry;

                        // Looked up by property name on the target channel. Load items without a
                        // matching target parameter are skipped.
                        ParaData paradata = targetTcLogic.GetParamterPerDMPropName(targetDrvChannel, parameters, paraDefinition.propertyName);
                        if (paradata != null)
                        {
                            // In the slot layout, every slot is scanned because the matching CoE
                            // item may sit in any of them.
                            if (SlotGroupedStartuplistImportGroup != null)
                            {
                                // Target values of Axis Parameters of AX8xxx, AM8xxx, EL7xxx, MD8xxx  include 2 channel (Ch A, Ch B).
                                // ch1 & ch2 share with same parameters group [Axis].
                                foreach (ImportEntryPairBase entryPair in SlotGroupedStartuplistImportGroup.ImportEntryPairs)
                                {
                                    if (entryPair is SlotImportEntryPairViewModel)
                                    {
                                        var slotEntryPair = entryPair as SlotImportEntryPairViewModel;
                                        foreach (ImportEntryPairBase importPairInSlot in slotEntryPair.ImportEntryPairItems)
                                        {
                                            if (importPairInSlot is StartupCoEImportEntryPairViewModel)
                                            {
                                                var paraEntryPair = importPairInSlot as StartupCoEImportEntryPairViewModel;
                                                object entryPairValue = paraEntryPair.TargetEntry != null ? paraEntryPair.TargetEntry : paraEntryPair.SourceEntry;
                                                // Only CoE parameters can match here. An SoE
                                                // parameter gives no change in the slot layout.
                                                if (entryPairValue is EthernCATSlaveMailboxCoEInitCmd && paradata is CoEDataItem)
                                                {
                                                    CoEDataItem coe = paradata as CoEDataItem;
                                                    EthernCATSlaveMailboxCoEInitCmd coeInitcmd = entryPairValue as EthernCATSlaveMailboxCoEInitCmd;

                                                    // check if Device data is in DM Config
                                                    bool isSame = Extra.ParseHexDecStringToInt(coeInitcmd.Index) == coe.Index;
                                                    if (isSame)
                                                    {
                                                        // Without a subindex on the parameter, the index
                                                        // alone decides. Example: a parameter at index X
                                                        // with no subindex matches init commands X:1 and X:2
                                                        // alike.
                                                        if (coe.SubIndex.HasValue)
                                                        {
                                                            isSame = Extra.ParseHexDecStringToInt(coeInitcmd.SubIndex) == coe.SubIndex.Value;
                                                        }
                                                    }
                                                    if (isSame)
                                                    {
                                                        if (paraEntryPair.IsPromptActiveAvailable)
                                                        {
                                                            // Uses this load item's own prompt, not the prompt
                                                            // of the whole load pair.
                                                            paraEntryPair.IsPromptActive = loadItemConfig.IsPromptActive;
                                                            paraEntryPair.IsPromptEnabled = false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (StartuplistImportGroup != null)
                            {
                                // StartupCoEImportEntryPairViewModel directed connected to Load item
                                ReactToPara(loadItemConfig, paradata);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs controller filter pairs with the slots or parameters that hold them. In the slot
        /// layout the slot is derived from the filter id; in the plain layout it is derived from a
        /// parameter name built from that id.
        /// </summary>
        private void ReactToDMControllerConfig(DMChannelBlockImportEntryPairViewModel ivtChnBlockImportEntryPair)
        {
            // Read before any check, so targetTcLogic must be non-null whenever a block event
            // arrives.
            List<ParaData> parameters = targetTcLogic.GetOfflineParameterlist();

            if (ivtChnBlockImportEntryPair.ControllerConfigEntryPair != null && ivtChnBlockImportEntryPair.ControllerConfigEntryPair.IsPromptActiveAvailable)
            {
                foreach (ImportEntryPairBase item in ivtChnBlockImportEntryPair.ControllerConfigEntryPair.ImportEntryPairItems)
                {
                    if (item is ControlFilterImportEntryPairViewModel)
                    {
                        var filterEntryPair = item as ControlFilterImportEntryPairViewModel;
                        if (filterEntryPair.IsPromptActiveAvailable)
                        {
                            // react to the controller config's change : n_Filter

                            bool isPromptActive = filterEntryPair.IsPromptActive;

                            object entryPairValue = filterEntryPair.TargetEntry != null ? filterEntryPair.TargetEntry : filterEntryPair.SourceEntry;
                            if (entryPairValue != null && entryPairValue is ControllerFilter)
                            {
                                ControllerFilter controllerFilter = entryPairValue as ControllerFilter;

                                // Example: filter Id 2 gives slot 45; on target channel 1 the
                                // AX8000 channel offset is added, as in the motor reactor.
                                int nSlotId = 43 + controllerFilter.Id;
                                if (selTargetChannel != null && selTargetChannel.Value == 1)
                                {
                                    nSlotId += AX8000TcHelper.GetSlotOffsetAtAnotherChannel();
                                }
                                if (SlotGroupedStartuplistImportGroup != null)
                                {
                                    foreach (ImportEntryPairBase entryPair in SlotGroupedStartuplistImportGroup.ImportEntryPairs)
                                    {
                                        if (entryPair is SlotImportEntryPairViewModel)
                                        {
                                            var slotEntryPair = entryPair as SlotImportEntryPairViewModel;
                                            if (slotEntryPair.IsPromptActiveAvailable)
                                            {
                                                if (slotEntryPair.IsSameEntry(nSlotId, 0, ImportEntryPairSearch.SearchInTarget) || slotEntryPair.IsSameEntry(nSlotId, 0, ImportEntryPairSearch.SearchInSource))
                                                {
                                                    slotEntryPair.IsPromptActive = isPromptActive;
                                                    slotEntryPair.IsPromptEnabled = false;
                                                    // The loop body sets the slot pair's own flags once
                                                    // per child item; the children themselves are not
                                                    // changed.
                                                    foreach (var corKV in slotEntryPair.ImportEntryPairItems)
                                                    {
                                                        slotEntryPair.IsPromptActive = isPromptActive;
                                                        slotEntryPair.IsPromptEnabled = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (StartuplistImportGroup != null)
                                {
                                    // The parameter name is DriveManagerParaNames.Filter_n
                                    // followed by the filter id as text. Example: id 3 appends
                                    // "3".
                                    string controllerFilterBlocknr = DriveManagerParaNames.Filter_n + controllerFilter.Id.ToString();
                                    ParaData paradata = targetTcLogic.GetParamterPerDMPropName(targetDrvChannel, parameters, controllerFilterBlocknr);
                                    if (paradata != null)
                                    {
                                        ReactToPara(filterEntryPair, paradata);
                                    }
                                }
                            }

                         
                        }
                    }
                }
            }
          
        }

        /// <summary>
        /// Copies one DM config pair's prompt onto the plain startuplist entries that write the
        /// given parameter. CoE entries match by index and, when the parameter has one, subindex;
        /// SoE entries match by IDN. Nothing happens if the pair's prompt cannot be switched.
        /// </summary>
        private void ReactToPara(ImportEntryPairBase dmConfigEntryPairItem, ParaData paradata)
        {
            if (dmConfigEntryPairItem != null && paradata != null && dmConfigEntryPairItem.IsPromptActiveAvailable)
            {
                // Reads StartuplistImportGroup without a null check, so it is only called from
                // branches that already checked it.
                foreach (ImportEntryPairBase entryPair in StartuplistImportGroup.ImportEntryPairs)
                {
                    if (entryPair is StartupCoEImportEntryPairViewModel)
                    {
                        var paraEntryPair = entryPair as StartupCoEImportEntryPairViewModel;
                        object entryPairValue = paraEntryPair.TargetEntry != null ? paraEntryPair.TargetEntry : paraEntryPair.SourceEntry;
                        if (entryPairValue is EthernCATSlaveMailboxCoEInitCmd && paradata is CoEDataItem)
                        {
                            CoEDataItem coe = paradata as CoEDataItem;
                            EthernCATSlaveMailboxCoEInitCmd coeInitcmd = entryPairValue as EthernCATSlaveMailboxCoEInitCmd;

                            // check if Device data is in DM Config
                            bool isSame = Extra.ParseHexDecStringToInt(coeInitcmd.Index) == coe.Index;
                            // Same matching rule as in ReactToDMLoadConfig: a parameter without a
                            // subindex matches every init command at its index.
                            if (isSame)
                            {
                                if (coe.SubIndex.HasValue)
                                {
                                    isSame = Extra.ParseHexDecStringToInt(coeInitcmd.SubIndex) == coe.SubIndex.Value;
                                }
                            }

                            if (isSame && paraEntryPair.IsPromptActiveAvailable)
                            {
                                paraEntryPair.IsPromptActive = dmConfigEntryPairItem.IsPromptActive;
                                paraEntryPair.IsPromptEnabled = false;
                            }
                        }
                    }
                    else if (entryPair is StartupSoEImportEntryPairViewModel)
                    {
                        var paraEntryPair = entryPair as StartupSoEImportEntryPairViewModel;
                        object entryPairValue = paraEntryPair.TargetEntry != null ? paraEntryPair.TargetEntry : paraEntryPair.SourceEntry;
                        if (entryPairValue is EthernCATSlaveMailboxSoEInitCmd && paradata is SoEData)
                        {
                            SoEData soe = paradata as SoEData;
                            // SoE matching compares the init command's IDN with the parameter's
                            // Index directly, with no string parsing.
                            if ((entryPairValue as EthernCATSlaveMailboxSoEInitCmd).IDN == soe.Index && paraEntryPair.IsPromptActiveAvailable)
                            {
                                paraEntryPair.IsPromptActive = dmConfigEntryPairItem.IsPromptActive;
                                paraEntryPair.IsPromptEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        #region Implementation of Slot Import
        /// <summary>
        /// Set only by updateSlotGroupedStartuplistImportGroup. ImportSlots and the reactors test
        /// it before StartuplistImportGroup, so whichever group was built last decides the layout
        /// they use.
        /// </summary>
        public ImportGroupViewModel SlotGroupedStartuplistImportGroup { get; private set; }
        private void updateSlotGroupedStartuplistImportGroup()
        {
            // The same mapping request as in the plain builder: the source motor of block 0 under
            // an Add prompt.
            MotorDataSheetMapping motorDataSheetMapping = GetMotorDataSheetMappingForTarget(ImportPrompt.Add, 0);
            SlotGroupedStartuplistImportGroup = new SlotGroupedStartuplistGroupViewModel(curDrvLogic,
                   targetTcLogic, targetDrvChannel,
                   selTargetChannel,
                   sourceTcLogic, selSourceChannel,
                   motorDataSheetMapping,
                   onlyShowChange, isImportAllowed)
            {
                Description = "Slot and startuplist",
                CurrentValueHeader = "Target value",
                ImportValueHeader = "Source value"
            };
            // Filled before being added to ImportGroups, so the collection never shows an empty
            // slot group.
            SlotGroupedStartuplistImportGroup.FillImportEntryPairs();
            ImportGroups.Add(SlotGroupedStartuplistImportGroup);
        }
        #endregion

        /// <summary>
        /// Set to false at the start of every rebuild and recomputed there. Each group receives the
        /// value in force when it is built.
        /// </summary>
        public bool IsImportAllowed
        {
            get { return isImportAllowed; }
            set { SetProperty(ref isImportAllowed, value, nameof(IsImportAllowed)); }
        }
        private bool isImportAllowed;
        /// <summary>
        /// Once set to true by any import run it stays true for the life of the view model. Import
        /// never sets it back to false.
        /// </summary>
        public bool IsImportExcuted { get; private set; }
        /// <summary>
        /// Compared against ImportGroupKey.Startuplist in UpdateSelectedImportGroup and otherwise
        /// holds its default value.
        /// </summary>
        private ImportGroupKey selectImportGroupKey;
        public ICommand ImportCommand { get; private set; }

        /// <summary>
        /// Applies the user's prompts to the loaded configuration. The four Import* steps each save
        /// and reset only what they changed, and groups are rebuilt afterwards so the comparison
        /// shows the new state. Exceptions from any step end the run and are written to the target
        /// logic's report.
        /// </summary>
        private void Import()
        {
            try
            {
                // Writing is possible only into the logic that is currently loaded. Otherwise the
                // command does nothing and shows no message.
                if (targetTcLogic != curTcLogic)
                {
                    return;
                }

                int count_import_slots = 0;
                int count_import_startuplist = 0;
                int count_import_processdata = 0;
                int count_import_dmconfig = 0;
                // Validation, the motor current check and the confirmation dialog run only when a
                // target channel is resolved. Without one, the import steps run directly.
                if (targetDrvChannel != null)
                {
                    // Compares the two root drives. An invalid result stops the import with an
                    // error box; a warning asks Yes or No, with No as the default, and stops on
                    // No.
                    var vresult = DriveLogic.VerifyIfImportableDrive(targetTcLogic.RootTcDMDrive, sourceTcLogic.RootTcDMDrive, true);
                    if (!vresult.IsValid)
                    {
                        MessageBox.Show(Application.Current.MainWindow, $"{vresult.ErrMessage} It can not be imported.", nameof(Import), MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    if (!string.IsNullOrEmpty(vresult.WarningMessage))
                    {
                        string warning = vresult.WarningMessage + " The imported configuration may not work!\r\nDo you still want to import?";
                        if (MessageBox.Show(Application.Current.MainWindow, warning, nameof(Import), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                        {
                            return;
                        }
                    }

                    string motorCurrentAlertMsg = string.Empty;
                    // Motors come from active Add or Overwrite motor pairs in the DM config group,
                    // and are checked against the target's power supply before anything is
                    // written.
                    List<DMMotorType> motorsImporting = GetImportingMotors();
                    if (motorsImporting != null && motorsImporting.Count > 0)
                    {
                        double Umain = 0;
                        MainSupplyType mainSupplyType = MainSupplyType.PHASE_1_DC;
                        // Umain and mainSupplyType are filled by ref. When the settings cannot be
                        // read the check is skipped and no motor alert is shown.
                        if (curDrvLogic.GetPowerSupplySettings(targetDrvChannel, ref Umain, ref mainSupplyType, false))
                        {
                            foreach (DMMotorType motor in motorsImporting)
                            {
                                string motorMsg = string.Empty;
                                // Each motor that does not suit the device appends its own
                                // message, so several unsuitable motors produce one concatenated
                                // alert.
                                if (!targetTcLogic.CheckIfMotorCurrentSuitableForDevice(targetDrvChannel, motor, mainSupplyType,
                                    new MDDouble(Umain, new VoltageUnit()), targetTcLogic.CurrentCulture, ref motorMsg))
                                {
                                    motorCurrentAlertMsg += motorMsg;
                                }
                            }
                        }
                    }

                    // Show import detail confirm page
                    string needConfirmMsg = this.SlotGroupedStartuplistImportGroup?.GetAdjustedMessage();
                    // A missing group contributes null, and C# string concatenation treats null as
                    // empty, so the message can be empty but is never null after this line.
                    needConfirmMsg += this.StartuplistImportGroup?.GetAdjustedMessage();
                    // Here no need to consider DMConfig & ProcessData Import group and msgs, since those two's msg are below alert message

                    List<ImportEntryPairBase> Entries = new List<ImportEntryPairBase>();
                    // Entries needing adjustment are gathered from both startuplist layouts,
                    // slot-grouped first.
                    var slotGroupConfNeedAdjustEntryPairs = this.SlotGroupedStartuplistImportGroup?.GetNeedAdjustImportEntryPairs();
                    if (slotGroupConfNeedAdjustEntryPairs?.Count > 0)
                    {
                        Entries.AddRange(slotGroupConfNeedAdjustEntryPairs);
                    }
                    var startupListNeedAdjustEntryPairs = this.StartuplistImportGroup?.GetNeedAdjustImportEntryPairs();
                    if (startupListNeedAdjustEntryPairs?.Count > 0)
                    {
                        Entries.AddRange(startupListNeedAdjustEntryPairs);
                    }

                    // The dialog view model receives the alert, the message and the entries.
                    // SelfAsDialog hands it the window so it can close the dialog itself.
                    AdjustImportEntriesViewModel adjustImportEntriesViewModel = new AdjustImportEntriesViewModel(motorCurrentAlertMsg, needConfirmMsg, Entries);
                    Window WinConfirmEntries = new Window();
                    AdjustImportEntriesView avew = new AdjustImportEntriesView();
                    avew.DataContext = adjustImportEntriesViewModel;
                    WinConfirmEntries.Content = avew;
                    WinConfirmEntries.Title = Strings.Import;
                    WinConfirmEntries.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    WinConfirmEntries.Owner = System.Windows.Application.Current.MainWindow;
                    WinConfirmEntries.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                    adjustImportEntriesViewModel.SelfAsDialog = WinConfirmEntries;
                    // ShowDialog blocks until the window closes. Only an explicit false result
                    // cancels; true or null go on to the import steps.
                    var dialogres = WinConfirmEntries.ShowDialog();
                    if (dialogres.HasValue && dialogres.Value == false)
                    {
                        return;
                    }
                }
                /************************** Start Import **********************************/
                count_import_slots = ImportSlots();

                // The import steps run in this fixed order: slots first, then startuplist, process
                // data and DM config. Each count that is above zero can set IsImportExcuted, which
                // is never cleared here.
                if (!IsImportExcuted)
                {
                    IsImportExcuted = count_import_slots > 0;
                }
                count_import_startuplist = ImportStartuplist();
                if (!IsImportExcuted)
                {
                    IsImportExcuted = count_import_startuplist > 0;
                }
                count_import_processdata = ImportProcessData();
                if (!IsImportExcuted)
                {
                    IsImportExcuted = count_import_processdata > 0;
                }

                count_import_dmconfig = ImportDMConfig();
                if (!IsImportExcuted)
                {
                    IsImportExcuted = count_import_dmconfig > 0;
                }

                // After any change the groups are rebuilt so the comparison reflects the new
                // target. Both the resolved channel and curDrvTree are notified when present.
                if ((count_import_slots > 0) || (count_import_startuplist > 0) || (count_import_processdata > 0) || (count_import_dmconfig > 0))
                {
                    UpdateSelectedImportGroup();

                    // Slot, startuplist and process data changes raise a fieldbus connectivity
                    // notification. DM config changes raise a data content notification instead.
                    if ((count_import_slots > 0) || (count_import_startuplist > 0) || (count_import_processdata > 0))
                    {
                        if (targetDrvChannel != null)
                        {
                            curDrvLogic.NotifyFieldbusConnectivityChanged(targetDrvChannel);
                        }
                        if (curDrvTree != null)
                        {
                            curDrvLogic.NotifyFieldbusConnectivityChanged(curDrvTree);
                        }
                    }
                    if (count_import_dmconfig > 0)
                    {
                        if (targetDrvChannel != null)
                        {
                            curDrvLogic.NotifyDataContentChanged(targetDrvChannel);
                        }
                        if (curDrvTree != null)
                        {
                            curDrvLogic.NotifyDataContentChanged(curDrvTree);
                        }
                    }
                }
                else
                {
                    // Shown only when all four counts are zero, including when every prompt was
                    // left inactive.
                    MessageBox.Show(Application.Current.MainWindow, "No modification is done. The importing configuration seems to be the same as the current one.", "Import", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception e)
            {
                // With no target logic the exception is dropped silently. In either case the rest
                // of Import is skipped, including the group rebuild.
                if (targetTcLogic != null)
                {
                    targetTcLogic.WriteReport(e);
                }

                
            }
        }

        #region Import Drives' Startuplist

        /// <summary>
        /// Adds, deletes or overwrites CoE and SoE init commands in the loaded startuplist
        /// according to each active pair's prompt. It counts the successful changes and, if any,
        /// saves the startuplist once and resets the target.
        /// </summary>
        private int ImportStartuplist()
        {
            int startuplistItemCount = 0;
            // The same guards as in Import are repeated, because each step may also fail on its
            // own: foreign target, or neither a channel nor a tree node to reset.
            if (targetTcLogic != curTcLogic)
            {
                return 0;
            }
            if ((targetDrvChannel == null) && (curDrvTree == null))
            {
                return 0;
            }

            // The offline parameter list is passed to every helper so that deleted items can reset
            // their parameter values to the defaults.
            List<ParaData> parameters = targetTcLogic.GetOfflineParameterlist();

            // Slot-grouped layout: only CoE items nested inside slot pairs are imported; SoE pairs
            // do not occur in this branch.
            if (SlotGroupedStartuplistImportGroup != null)
            {
                foreach (ImportEntryPairBase item in SlotGroupedStartuplistImportGroup.ImportEntryPairs)
                {
                    if (item is SlotImportEntryPairViewModel)
                    {
                        foreach (ImportEntryPairBase importPairItem in item.ImportEntryPairItems)
                        {
                            // Prompt and IsPromptActive are checked again inside each helper, so a
                            // pair whose prompt is inactive counts nothing.
                            if (importPairItem is StartupCoEImportEntryPairViewModel)
                            {
                                if (importPairItem.ImportPrompt == ImportPrompt.DeleteTarget)
                                {
                                    if (DeleteItemFromCurStartuplist(importPairItem as StartupCoEImportEntryPairViewModel, parameters))
                                    {
                                        startuplistItemCount++;
                                    }
                                }
                                else if (importPairItem.ImportPrompt == ImportPrompt.Add)
                                {
                                    if (AddItemToCurStartuplist(importPairItem as StartupCoEImportEntryPairViewModel, parameters))
                                    {
                                        startuplistItemCount++;
                                    }
                                }
                                else if (importPairItem.ImportPrompt == ImportPrompt.Overwrite)
                                {
                                    if (OverwriteItemCurStartuplist(importPairItem as StartupCoEImportEntryPairViewModel, parameters))
                                    {
                                        startuplistItemCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (StartuplistImportGroup != null)
            {
                // Plain layout: top-level CoE and SoE pairs are dispatched to the overloads that
                // match their type.
                foreach (ImportEntryPairBase item in StartuplistImportGroup.ImportEntryPairs)
                {
                    if (item is StartupCoEImportEntryPairViewModel)
                    {
                        if (item.ImportPrompt == ImportPrompt.DeleteTarget)
                        {
                            if (DeleteItemFromCurStartuplist(item as StartupCoEImportEntryPairViewModel, parameters))
                            {
                                startuplistItemCount++;
                            }
                        }
                        else if (item.ImportPrompt == ImportPrompt.Add)
                        {
                            if (AddItemToCurStartuplist(item as StartupCoEImportEntryPairViewModel, parameters))
                            {
                                startuplistItemCount++;
                            }
                        }
                        else if (item.ImportPrompt == ImportPrompt.Overwrite)
                        {
                            if (OverwriteItemCurStartuplist(item as StartupCoEImportEntryPairViewModel, parameters))
                            {
                                startuplistItemCount++;
                            }
                        }
                    }
                    else if (item is StartupSoEImportEntryPairViewModel)
                    {
                        if (item.ImportPrompt == ImportPrompt.DeleteTarget)
                        {
                            if (DeleteItemFromCurStartuplist(item as StartupSoEImportEntryPairViewModel, parameters))
                            {
                                startuplistItemCount++;
                            }
                        }
                        else if (item.ImportPrompt == ImportPrompt.Add)
                        {
                            if (AddItemToCurStartuplist(item as StartupSoEImportEntryPairViewModel, parameters))
                            {
                                startuplistItemCount++;
                            }
                        }
                        else if (item.ImportPrompt == ImportPrompt.Overwrite)
                        {
                            if (OverwriteItemCurStartuplist(item as StartupSoEImportEntryPairViewModel, parameters))
                            {
                                startuplistItemCount++;
                            }
                        }
                    }
                }
            }

            // Saving and InitReset happen once per run, not once per item. The reset targets the
            // resolved channel, or the whole curDrvTree when no channel was resolved.
            if (startuplistItemCount > 0)
            {
                targetTcLogic.SaveStartuplist(false, false);
                if (targetDrvChannel != null)
                {
                    targetTcLogic.InitReset(targetDrvChannel, false);
                }
                else
                {
                    targetTcLogic.InitReset(curDrvTree, false);
                }
            }
            return startuplistItemCount;
        }
        #endregion

        #region Import Drives' Slots
        /// <summary>
        /// Applies slot module changes for the slot-grouped layout only, and returns 0 for the
        /// plain layout. It saves the slot config and resets the target only when a slot changed.
        /// </summary>
        private int ImportSlots()
        {
            int slotItemCount = 0;
            if (targetTcLogic != curTcLogic)
            {
                return 0;
            }
            if ((targetDrvChannel == null) && (curDrvTree == null))
            {
                return 0;
            }

            if (SlotGroupedStartuplistImportGroup != null)
            {
                foreach (ImportEntryPairBase item in SlotGroupedStartuplistImportGroup.ImportEntryPairs)
                {
                    if (item is SlotImportEntryPairViewModel)
                    {
                        var slotEntryPair = item as SlotImportEntryPairViewModel;

                        // Only slot pairs with the Overwrite prompt are applied. Add and
                        // DeleteTarget slot prompts are not handled here, and IsPromptActive is
                        // not checked.
                        if (slotEntryPair.ImportPrompt == ImportPrompt.Overwrite)
                        {
                            // If the source slot has a module, that module is placed in the target
                            // slot at the source slot's id. Otherwise the target's current module
                            // is removed from the target slot.
                            DMSlotType addSlot = slotEntryPair.SourceEntry;
                            if (addSlot.SelectedModule != null)
                            {
                                // The module ident string is parsed to an unsigned number;
                                // AddModuleToSlot then compares only its LowWord against the
                                // slot's available modules.
                                uint nModuleIdent = addSlot.SelectedModule.Type.ModuleIdent.ParseHexDecStringToUint();
                                if (AddModuleToSlot(targetTcLogic.SlotsManager, addSlot.SlotId, nModuleIdent))
                                {
                                    slotItemCount++;
                                }
                            }
                            else
                            {
                                DMSlotType removeSlot = slotEntryPair.TargetEntry;
                                if (removeSlot.SelectedModule != null)
                                {
                                    uint nModuleIdent = removeSlot.SelectedModule.Type.ModuleIdent.ParseHexDecStringToUint();
                                    if (RemoveModuleFromSlot(targetTcLogic.SlotsManager, removeSlot.SlotId, nModuleIdent))
                                    {
                                        slotItemCount++;
                                    }
                                }
                            }
                        }
                    }
                }

                // Saving and reset happen only inside the slot-grouped branch, so the plain layout
                // never touches the slot config.
                if (slotItemCount > 0)
                {
                    targetTcLogic.SlotsManager.SaveSlotsConfig();
                    if (targetDrvChannel != null)
                    {
                        targetTcLogic.InitReset(targetDrvChannel, false);
                    }
                    else
                    {
                        targetTcLogic.InitReset(curDrvTree, false);
                    }
                }
            }
            return slotItemCount;
        }
        #endregion

        #region Import Drives' Process Data
        /// <summary>
        /// Writes process data changes from the process data group into the target logic's
        /// ProcessData, PDO by PDO within each SM. It returns the number of entry and PDO changes
        /// and saves and resets the target if any were made. Nothing is done unless
        /// ShouldConsiderProcessData is set.
        /// </summary>
        private int ImportProcessData()
        {
            int processDataItemCount = 0;

            if (shouldConsiderProcessData)
            {
                if(ProcessDataImportGroup?.ImportEntryPairs != null)
                {
                    // The target's offline parameters are read before any PDO change so the update
                    // below can use them.
                    List<ParaData> parameters = targetTcLogic.GetOfflineParameterlist();

                    // sync the allVarGroup
                    int[] allModuleSyncManagers = ProcessDataImportGroup.ImportEntryPairs.Where(item=> item is SMImportEntryPairVieMoel).Select(item=> (item as SMImportEntryPairVieMoel).SM).ToArray();
                    targetTcLogic.UpdateProcessDataWithParameters(parameters, allModuleSyncManagers);

                    foreach (ImportEntryPairBase smEntryPair in ProcessDataImportGroup.ImportEntryPairs)
                    {
                        // Each top-level pair is treated as an SM pair whose children are PDO
                        // pairs, which in turn hold PDO entry pairs.
                        var smPair = smEntryPair as SMImportEntryPairVieMoel;
                        foreach (ImportEntryPairBase pdoEntryPair in smEntryPair.ImportEntryPairItems)
                        {
                            // Collects, per PDO pair, the source entries to add and the target
                            // entries to delete. Only entry pairs with an active prompt
                            // contribute.
                            var addEtherCATSlavePdoEntryTypes = new List<EtherCATSlavePdoEntryType>();
                            var deletEtherCATSlavePdoEntryTypes = new List<EtherCATSlavePdoEntryType>();
                            var pdoItemsEntryPair = pdoEntryPair as PdoImportEntryPairVieMoel;
                            foreach (ImportEntryPairBase pdoItem in pdoEntryPair.ImportEntryPairItems)
                            {
                                var itemPair = pdoItem as PdoEntryImportEntryPairVieMoel;
                                if (itemPair.IsPromptActive)
                                {
                                    if (itemPair.ImportPrompt == ImportPrompt.Add && itemPair.SourceEntry != null)
                                    {
                                        addEtherCATSlavePdoEntryTypes.Add(itemPair.SourceEntry);
                                    }
                                    if (itemPair.ImportPrompt == ImportPrompt.DeleteTarget && itemPair.TargetEntry != null)
                                    {
                                        deletEtherCATSlavePdoEntryTypes.Add(itemPair.TargetEntry);
                                    }
                                }
                            }

                            // PDOs whose entries have no active Add or DeleteTarget pair skip the
                            // whole add and delete block, though their own include state may still
                            // change below.
                            if(addEtherCATSlavePdoEntryTypes.Count > 0 || deletEtherCATSlavePdoEntryTypes.Count > 0)
                            {
                                int[] sms = new int[] { smPair.SM };
                                // Oversampling support decides whether repeated entries are
                                // written as numbered clones or as a single included entry.
                                bool support = targetTcLogic.IsPdoEntryOversamplingSupported(curDrvTree);
                                // Without a resolved target channel, channel 0 is used for entry
                                // lookups.
                                int selChn = targetDrvChannel != null ? targetDrvChannel.ChnId : 0;

                                if (addEtherCATSlavePdoEntryTypes.Count > 0)
                                {
                                    foreach (var kvp in addEtherCATSlavePdoEntryTypes.GroupBy(p => (p.Index.Value.ParseHexDecStringToInt(), !string.IsNullOrEmpty(p.SubIndex) ? p.SubIndex.ParseHexDecStringToInt() : 0)).Select(x => new GroupedEtherCATSlavePdoEntryType() { Index = x.Key.Item1, SubIndex = x.Key.Item2, Entries = x.ToList() }))
                                    {
                                        // Groups whose parsed index is 0 are skipped, both when
                                        // adding and when deleting.
                                        if (kvp.Index != 0)
                                        {
                                            // Item1 is the found entry used as the clone template
                                            // and Item2 is the PDO holding it. A null result means
                                            // the target has no such entry in these SMs, so
                                            // AddEntry is used instead.
                                            var existentEntryAndItsPdoAndItsPdolist = targetTcLogic.ProcessData.LookupEntryAndItsPdoAndItsPdolist(kvp.Index, kvp.SubIndex, sms, selChn);
                                            if (existentEntryAndItsPdoAndItsPdolist != null)
                                            {
                                                var clonedEntryPair = existentEntryAndItsPdoAndItsPdolist.Item1;
                                                var existentPdo = existentEntryAndItsPdoAndItsPdolist.Item2;

                                                if (existentPdo != null)
                                                {
                                                    if (support)
                                                    {
                                                        // The new number of entries for the key is the
                                                        // existing count plus the imported count. Example:
                                                        // one existing entry at I:S plus two imported gives
                                                        // 3, so 3 clones are appended after ExcludeEntry for
                                                        // that key, each counted.
                                                        int nAddSubEntryCount = existentPdo.Pdo.Entry.Where(o => (o.Index.Value.ParseHexDecStringToInt() == kvp.Index && ((!string.IsNullOrEmpty(o.SubIndex) && o.SubIndex.ParseHexDecStringToInt() == kvp.SubIndex) || (string.IsNullOrEmpty(o.SubIndex) && kvp.SubIndex == 0)))).Count() + kvp.Entries.Count;
                                                        existentPdo.ExcludeEntry(kvp.Index, kvp.SubIndex);
                                                        for (int i = 0; i < nAddSubEntryCount; i++)
                                                        {
                                                            var clonedValue = clonedEntryPair.Clone();
                                                            TcBaseData.NameType nameType = clonedValue.Name.GetCultureNameType(1033);
                                                            // The first clone keeps its name and the later ones
                                                            // get _1, _2 and so on appended to their culture
                                                            // 1033 name. Example: for 3 clones named Pos the
                                                            // names are Pos, Pos_1, Pos_2.
                                                            if (i > 0)
                                                            {
                                                                nameType.Value += $"_{i}";
                                                            }
                                                            existentPdo.Pdo.Entry.Add(clonedValue);
                                                            processDataItemCount += 1;
                                                        }
                                                        if (!existentPdo.Pdo.DetectOversampling)
                                                        {
                                                            existentPdo.Pdo.DetectOversampling = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without oversampling, the found entry is included
                                                        // once, however many source entries the group holds.
                                                        existentPdo.IncludeEntry(clonedEntryPair);
                                                        processDataItemCount += 1;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Item2 of the result tells whether AddEntry
                                                // succeeded. Only then is the change counted and are
                                                // extra copies considered.
                                                var result = targetTcLogic.ProcessData.AddEntry(kvp.Index, kvp.SubIndex, sms, selChn);
                                                if (result.Item2)
                                                {
                                                    processDataItemCount += 1;
                                                    // With oversampling and more than one source entry,
                                                    // the new entry is looked up again and Count minus 1
                                                    // clones are appended. Example: 3 source entries
                                                    // give the added one plus clones _1 and _2, counted
                                                    // as 3.
                                                    if (kvp.Entries.Count > 1 && support)
                                                    {
                                                        var resultAgain = targetTcLogic.ProcessData.LookupEntryAndItsPdoAndItsPdolist(kvp.Index, kvp.SubIndex, sms, selChn);
                                                        if (resultAgain != null)
                                                        {
                                                            var clonedEntryPair = resultAgain.Item1;
                                                            var pdo = resultAgain.Item2;
                                                            if (pdo != null && support)
                                                            {
                                                                for (int i = 1; i < kvp.Entries.Count; i++)
                                                                {
                                                                    var clonedValue = clonedEntryPair.Clone();
                                                                    TcBaseData.NameType nameType = clonedValue.Name.GetCultureNameType(1033);
                                                                    nameType.Value += $"_{i}";
                                                                    pdo.Pdo.Entry.Add(clonedValue);
                                                                    processDataItemCount += 1;
                                                                }
                                                                if (!pdo.Pdo.DetectOversampling)
                                                                {
                                                                    pdo.Pdo.DetectOversampling = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (deletEtherCATSlavePdoEntryTypes.Count > 0)
                                {
                                    // Deletions use the same grouping key as additions.
                                    foreach (var kvp in deletEtherCATSlavePdoEntryTypes.GroupBy(p => (p.Index.Value.ParseHexDecStringToInt(), !string.IsNullOrEmpty(p.SubIndex) ? p.SubIndex.ParseHexDecStringToInt() : 0)).Select(x => new GroupedEtherCATSlavePdoEntryType() { Index = x.Key.Item1, SubIndex = x.Key.Item2, Entries = x.ToList() }))
                                    {
                                        if (kvp.Index != 0)
                                        {
                                            var existentEntryAndItsPdoAndItsPdolist = targetTcLogic.ProcessData.LookupEntryAndItsPdoAndItsPdolist(kvp.Index, kvp.SubIndex, sms, selChn);
                                            if (existentEntryAndItsPdoAndItsPdolist != null)
                                            {
                                                var clonedEntryPair = existentEntryAndItsPdoAndItsPdolist.Item1;
                                                var existentPdo = existentEntryAndItsPdoAndItsPdolist.Item2;
                                                if (existentPdo != null)
                                                {
                                                    if (support)
                                                    {
                                                        // The number of entries kept is the existing count
                                                        // minus the deleted count. Example: 3 entries at I:S
                                                        // with 1 marked for deletion keep 2. The key is
                                                        // excluded, then 2 clones named Name and Name_1 are
                                                        // re-added. Deleting all of them leaves the count at
                                                        // 0 or below, so only the exclusion happens.
                                                        int nSubEntryCount = existentPdo.Pdo.Entry.Where(o => (o.Index.Value.ParseHexDecStringToInt() == kvp.Index && ((!string.IsNullOrEmpty(o.SubIndex) && o.SubIndex.ParseHexDecStringToInt() == kvp.SubIndex) || (string.IsNullOrEmpty(o.SubIndex) && kvp.SubIndex == 0)))).Count() - kvp.Entries.Count;


                                                        // The exclusion counts as a change only when
                                                        // ExcludeEntry reports true.
                                                        if (existentPdo.ExcludeEntry(kvp.Index, kvp.SubIndex))
                                                        {
                                                            processDataItemCount += 1;
                                                        }

                                                        if (nSubEntryCount > 0)
                                                        {
                                                            for (int i = 0; i < nSubEntryCount; i++)
                                                            {
                                                                var clonedValue = clonedEntryPair.Clone();
                                                                TcBaseData.NameType nameType = clonedValue.Name.GetCultureNameType(1033);
                                                                if (i > 0)
                                                                {
                                                                    nameType.Value += $"_{i}";
                                                                }
                                                                existentPdo.Pdo.Entry.Add(clonedValue);
                                                                processDataItemCount += 1;
                                                            }
                                                            if (!existentPdo.Pdo.DetectOversampling)
                                                            {
                                                                existentPdo.Pdo.DetectOversampling = true;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without oversampling, a delete group simply
                                                        // excludes its key, whatever its size.
                                                        if (existentPdo.ExcludeEntry(kvp.Index, kvp.SubIndex))
                                                        {
                                                            processDataItemCount += 1;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Pdo Entry sub item's prompt will not trigger pdo's prompt change 
                            if (pdoItemsEntryPair.IsPromptActive)
                            {
                                // Only Add and DeleteTarget prompts change whether a PDO is
                                // included. Overwrite on the PDO itself does nothing here.
                                if (pdoItemsEntryPair.ImportPrompt == ImportPrompt.Add || pdoItemsEntryPair.ImportPrompt == ImportPrompt.DeleteTarget)
                                {
                                    int pdoIndex = 0;
                                    if (pdoItemsEntryPair.ImportPrompt == ImportPrompt.Add && pdoItemsEntryPair.SourceEntry != null)
                                    {
                                        pdoIndex = pdoItemsEntryPair.SourceEntry.Index.Value.ParseHexDecStringToInt();
                                    }
                                    else if (pdoItemsEntryPair.ImportPrompt == ImportPrompt.DeleteTarget && pdoItemsEntryPair.TargetEntry != null)
                                    {
                                        pdoIndex = pdoItemsEntryPair.TargetEntry.Index.Value.ParseHexDecStringToInt();
                                    }

                                    // pdoIndex stays 0 when the entry on the needed side is
                                    // missing, and no PDO is looked up then.
                                    if (pdoIndex > 0)
                                    {
                                        // AX5000 and AX8000 Pdo Size is fixed. RxPdo: 0x16xx, TxPdo: 0x1Axx
                                        DMPdoType targetPdoToSync = targetTcLogic.ProcessData?.PdoGroups?.FirstOrDefault(p => p.Key == smPair.SM).Value?.AllPdos?.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == pdoIndex);
                                        if (targetPdoToSync != null)
                                        {
                                            // Toggles inclusion only when the state actually
                                            // differs, so only real changes are counted.
                                            if (!targetPdoToSync.IsIncluded && pdoItemsEntryPair.ImportPrompt == ImportPrompt.Add)
                                            {
                                                targetPdoToSync.IsIncluded = true;
                                                processDataItemCount += 1;
                                            }
                                            else if (targetPdoToSync.IsIncluded && pdoItemsEntryPair.ImportPrompt == ImportPrompt.DeleteTarget)
                                            {
                                                targetPdoToSync.IsIncluded = false;
                                                processDataItemCount += 1;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }

                    // A single save and reset covers every SM and PDO changed in this run.
                    if (processDataItemCount > 0)
                    {
                        targetTcLogic.SaveProcessData(false);
                        if (targetDrvChannel != null)
                        {
                            targetTcLogic.InitReset(targetDrvChannel, false);
                        }
                        else
                        {
                            targetTcLogic.InitReset(curDrvTree, false);
                        }
                    }
                }
            }
            return processDataItemCount;
        }
        #endregion

        #region Import Drives' Datasheet Mapping
        /// <summary>
        /// Lists the source motors that the DM config import would write: active Add or Overwrite
        /// motor pairs in blocks that exist on the target. Import uses the list for the motor
        /// current check before asking for confirmation.
        /// </summary>
        private List<DMMotorType> GetImportingMotors()
        {
            List<DMMotorType> motors = new List<DMMotorType>();

            if (DMConfigImportGroup != null && DMConfigImportGroup.ImportEntryPairs != null && DMConfigImportGroup.ImportEntryPairs.Count > 0)
            {
                if (DMConfigImportGroup.ImportEntryPairs.All(e => e is DMChannelBlockImportEntryPairViewModel))
                {
                    var targetInverter = DMConfigImportGroup.TargetInverterChannel;
                    var sourceInverter = DMConfigImportGroup.SourceInverterChannel;

                    foreach (DMChannelBlockImportEntryPairViewModel itemPair in DMConfigImportGroup.ImportEntryPairs)
                    {
                        // Blocks at or beyond the target's block count are skipped, matching the
                        // rule ImportDMConfig uses when writing.
                        if (itemPair.BlockNr < targetInverter.Block.Count)
                        {
                            foreach (ImportEntryPairBase itemSubPair in itemPair.ImportEntryPairItems)
                            {
                                if (itemSubPair.IsPromptActiveAvailable && itemSubPair.IsPromptActive)
                                {
                                    // react motor
                                    if (itemSubPair is MotorImportEntryPairViewModel)
                                    {
                                        var motorImportEntryPair = itemSubPair as MotorImportEntryPairViewModel;

                                        // DeleteTarget motor pairs are not listed, because they
                                        // bring no new motor to check.
                                        if (motorImportEntryPair.ImportPrompt == ImportPrompt.Add || motorImportEntryPair.ImportPrompt == ImportPrompt.Overwrite)
                                        {
                                            motors.Add(motorImportEntryPair.SourceEntry);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return motors;
        }
        #endregion
        #region Import Drives' DM Config

        /// <summary>
        /// Writes active DM config choices block by block into the target inverter channel. For
        /// each changed block it adjusts the DC link voltage and NC configuration, then saves the
        /// drive data once. It shows a wait cursor while running and returns the number of changes.
        /// </summary>
        private int ImportDMConfig()
        {
            int dmConfigItemCount = 0;
            try
            {
                // Set before the guards so that even the early returns pass through the finally
                // block below.
                Mouse.OverrideCursor = Cursors.Wait;

                if (targetTcLogic != curTcLogic)
                {
                    return 0;
                }
                if ((targetDrvChannel == null) && (curDrvTree == null))
                {
                    return 0;
                }

                // Unlike the startuplist and slot steps, DM config needs a resolved target
                // channel. curDrvTree alone is not enough.
                if (targetDrvChannel != null && DMConfigImportGroup != null && DMConfigImportGroup.ImportEntryPairs != null && DMConfigImportGroup.ImportEntryPairs.Count > 0)
                {
                    if (DMConfigImportGroup.ImportEntryPairs.All(e => e is DMChannelBlockImportEntryPairViewModel))
                    {
                        DMInverterChannelType targetInverter = DMConfigImportGroup.TargetInverterChannel;
                        DMInverterChannelType sourceInverter = DMConfigImportGroup.SourceInverterChannel;

                        foreach (DMChannelBlockImportEntryPairViewModel itemPair in DMConfigImportGroup.ImportEntryPairs)
                        {
                            // Per-block flags: a motor write or a load write makes the block
                            // eligible for the DC link and NC follow-up steps after its pairs.
                            bool isMotorTypeReseted = false;
                            int nChanagedFlag = 0;

                            int nTargetBlockNr = itemPair.BlockNr;
                            // Example: a source with two blocks imported into a target with one
                            // block only writes block 0.
                            if (nTargetBlockNr < targetInverter.Block.Count)
                            {
                                foreach (ImportEntryPairBase itemSubPair in itemPair.ImportEntryPairItems)
                                {
                                    // Only sub-pairs that are switchable and active are written.
                                    if (itemSubPair.IsPromptActiveAvailable && itemSubPair.IsPromptActive)
                                    {
                                        // react motor
                                        if (itemSubPair is MotorImportEntryPairViewModel)
                                        {
                                            var motorImportEntryPair = itemSubPair as MotorImportEntryPairViewModel;

                                            if (motorImportEntryPair.ImportPrompt == ImportPrompt.Add || motorImportEntryPair.ImportPrompt == ImportPrompt.Overwrite)
                                            {
                                                isMotorTypeReseted = true;
                                                // The motor is cloned so that the target does not
                                                // share the source's object. Its calculation init
                                                // command indexes are then moved from the source
                                                // channel to the target channel.
                                                DMMotorType clonedMotor = motorImportEntryPair.SourceEntry.Clone() as DMMotorType;
                                                AjustDMCalcInitCmdsIndex(sourceTcLogic, clonedMotor.Calc, targetInverter.ChnId, sourceInverter.ChnId);
                                                targetInverter.Block[nTargetBlockNr].Motor = clonedMotor;
                                                dmConfigItemCount += 1;
                                            }
                                            else if (motorImportEntryPair.ImportPrompt == ImportPrompt.DeleteTarget)
                                            {
                                                // Deleting clears the block's motor and still counts
                                                // as a change, but does not set isMotorTypeReseted.
                                                targetInverter.Block[nTargetBlockNr].Motor = null;
                                                dmConfigItemCount += 1;
                                            }
                                        }
                                        // react feedback
                                        else if (itemSubPair is FeedbackImportEntryPairViewModel)
                                        {
                                            var fbPair = (itemSubPair as FeedbackImportEntryPairViewModel);
                                            if (fbPair.ImportPrompt == ImportPrompt.Add || fbPair.ImportPrompt == ImportPrompt.Overwrite)
                                            {
                                                DMFeedbackType fbTarget = fbPair.TargetEntry;
                                                DMFeedbackType fbSource = fbPair.SourceEntry;
                                                // Add applies only when the target has no such
                                                // feedback. Overwrite applies only when it has one,
                                                // which is removed before the channel-adjusted clone
                                                // is added.
                                                if (fbTarget == null && fbPair.ImportPrompt == ImportPrompt.Add)
                                                {
                                                    DMFeedbackType cloneFb = fbSource.Clone() as DMFeedbackType;
                                                    AjustDMCalcInitCmdsIndex(sourceTcLogic, cloneFb.Calc, targetInverter.ChnId, sourceInverter.ChnId);
                                                    targetInverter.Block[nTargetBlockNr].Feedback.Add(cloneFb);
                                                    dmConfigItemCount += 1;
                                                }
                                                else if (fbTarget != null && fbPair.ImportPrompt == ImportPrompt.Overwrite)
                                                {
                                                    targetInverter.Block[nTargetBlockNr].Feedback.Remove(fbTarget);
                                                    DMFeedbackType cloneFb = fbSource.Clone() as DMFeedbackType;
                                                    AjustDMCalcInitCmdsIndex(sourceTcLogic, cloneFb.Calc, targetInverter.ChnId, sourceInverter.ChnId);
                                                    targetInverter.Block[nTargetBlockNr].Feedback.Add(cloneFb);
                                                    dmConfigItemCount += 1;
                                                }
                                            }
                                            else if (itemSubPair.ImportPrompt == ImportPrompt.DeleteTarget)
                                            {
                                                // A delete with no target feedback counts nothing.
                                                DMFeedbackType fbTarget = fbPair.TargetEntry;
                                                if (fbTarget != null)
                                                {
                                                    targetInverter.Block[nTargetBlockNr].Feedback.Remove(fbTarget);
                                                    dmConfigItemCount += 1;
                                                }
                                            }
                                        }//brake
                                        else if (itemSubPair is BrakeImportEntryPairViewModel)
                                        {
                                            var brakePair = (itemSubPair as BrakeImportEntryPairViewModel);
                                            DMBrakeType brakeTarget = brakePair.TargetEntry;
                                            DMBrakeType brakeSource = brakePair.SourceEntry;

                                            if (brakePair.ImportPrompt == ImportPrompt.Add || brakePair.ImportPrompt == ImportPrompt.Overwrite)
                                            {
                                                // The brake is cloned from the source for Add or
                                                // Overwrite and cleared for DeleteTarget.
                                                targetInverter.Block[nTargetBlockNr].Brake = brakeSource.Clone() as DMBrakeType;
                                                dmConfigItemCount += 1;
                                            }
                                            else if (brakePair.ImportPrompt == ImportPrompt.DeleteTarget)
                                            {
                                                targetInverter.Block[nTargetBlockNr].Brake = null;
                                                dmConfigItemCount += 1;
                                            }
                                        }
                                        else if (itemSubPair is LoadImportEntryPairViewModel)
                                        {
                                            var loadPair = itemSubPair as LoadImportEntryPairViewModel;
                                            var loadTarget = loadPair.TargetEntry;
                                            var loadSource = loadPair.SourceEntry;

                                            if (loadPair.ImportPrompt == ImportPrompt.Add || loadPair.ImportPrompt == ImportPrompt.Overwrite)
                                            {
                                                // A new load is created from the source's rotary and
                                                // linear flags, and the source values are then
                                                // copied into it. Load writes mark the block for the
                                                // follow-up steps, while load deletes do not.
                                                targetInverter.Block[nTargetBlockNr].CreateLoad(loadSource.IsMotorRotary, loadSource.IsOnlyLinearMoveAllowed);
                                                loadSource.CopyTo(targetInverter.Block[nTargetBlockNr].Load);
                                                dmConfigItemCount += 1;
                                                nChanagedFlag += 1;
                                            }
                                            else if (loadPair.ImportPrompt == ImportPrompt.DeleteTarget)
                                            {
                                                targetInverter.Block[nTargetBlockNr].RemoveLoad();
                                                dmConfigItemCount += 1;
                                            }
                                        }
                                        else if (itemSubPair is ControllerImportEntryPairViewModel)
                                        {
                                            var ctrlPair = itemSubPair as ControllerImportEntryPairViewModel;
                                            // The controller pair's own prompt must be active, as
                                            // well as each filter's.
                                            if (ctrlPair.IsPromptActiveAvailable && ctrlPair.IsPromptActive)
                                            {
                                                foreach (var item in ctrlPair.ImportEntryPairItems)
                                                {
                                                    if (item is ControlFilterImportEntryPairViewModel)
                                                    {
                                                        var filterEntryPair = item as ControlFilterImportEntryPairViewModel;
                                                        if (filterEntryPair.IsPromptActiveAvailable && filterEntryPair.IsPromptActive)
                                                        {
                                                            if (filterEntryPair.ImportPrompt == ImportPrompt.Add || filterEntryPair.ImportPrompt == ImportPrompt.Overwrite)
                                                            {
                                                                // The target filter list is created on demand, so a
                                                                // controller without filters can receive imported
                                                                // ones.
                                                                if (targetInverter.Block[nTargetBlockNr].Controller.Filters == null)
                                                                {
                                                                    targetInverter.Block[nTargetBlockNr].Controller.Filters = new List<ControllerFilter>();
                                                                }
                                                                // Filters are matched by Id. Example: target filters
                                                                // with Ids 1 and 2 and a source filter with Id 2 set
                                                                // to Overwrite remove the target's Id 2 and add a
                                                                // clone of the source's filter.
                                                                var existingValue = targetInverter.Block[nTargetBlockNr].Controller.Filters.FirstOrDefault(f => f.Id == filterEntryPair.SourceEntry.Id);
                                                                if (existingValue == null && filterEntryPair.ImportPrompt == ImportPrompt.Add)
                                                                {
                                                                    targetInverter.Block[nTargetBlockNr].Controller.Filters.Add(filterEntryPair.SourceEntry.Clone() as ControllerFilter);
                                                                    dmConfigItemCount += 1;
                                                                }
                                                                else if (existingValue != null && filterEntryPair.ImportPrompt == ImportPrompt.Overwrite)
                                                                {
                                                                    targetInverter.Block[nTargetBlockNr].Controller.Filters.Remove(existingValue);
                                                                    targetInverter.Block[nTargetBlockNr].Controller.Filters.Add(filterEntryPair.SourceEntry.Clone() as ControllerFilter);
                                                                    dmConfigItemCount += 1;
                                                                }
                                                            }
                                                            else if (filterEntryPair.ImportPrompt == ImportPrompt.DeleteTarget)
                                                            {
                                                                var existingValue = targetInverter.Block[nTargetBlockNr].Controller.Filters.FirstOrDefault(f => f.Id == filterEntryPair.TargetEntry.Id);
                                                                if (existingValue != null)
                                                                {
                                                                    targetInverter.Block[nTargetBlockNr].Controller.Filters.Remove(existingValue);
                                                                    dmConfigItemCount += 1;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

    

                                // The follow-up steps run once per block after all of its pairs.
                                if (isMotorTypeReseted || nChanagedFlag > 0)
                                {
                                    if (isMotorTypeReseted)
                                    {
                                        Mouse.OverrideCursor = Cursors.Wait;
                                        // Runs only after a motor write. It recomputes the maximum
                                        // DC link voltage for the target channel's power supply
                                        // and its followers.
                                        curDrvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(targetDrvChannel, true, true);
                                    }

                                    // The NC axis update is made only for block 0, with the async
                                    // gear ratio fixed at 1.
                                    if (nTargetBlockNr == 0)
                                    {
                                        double asyncGearRatioPara = 1;

                                        // Item1 of the returned tuple is the NC axis wrapper. It
                                        // is offered for saving only when it reports a changed
                                        // item.
                                        NcAxisDefWrapper ncAxisDefWrapper = targetTcLogic.UpdateNcAxisDefWrapperConfig(targetDrvChannel, nTargetBlockNr, 
                                            curDrvLogic.GetEffectiveUmainForMotorControl(targetDrvChannel), true, asyncGearRatioPara).Item1;
                                        if (ncAxisDefWrapper != null && ncAxisDefWrapper.IsAnyItemChanged)
                                        {
                                            // The wait cursor is cleared while the Yes/No question
                                            // is open and set back afterwards, so the rest of the
                                            // import still shows it.
                                            Mouse.OverrideCursor = null;

                                            if (MessageBox.Show(Application.Current.MainWindow, Strings.Save_the_modified_NCConfigurat, Strings.Import, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                            {
                                                if (targetTcLogic.SaveNcParameter(targetInverter, ncAxisDefWrapper))
                                                {
                                                    MessageBox.Show(Application.Current.MainWindow, Strings.Please_activate_the_TwinCAT_Sy, Strings.Import, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                                }
                                            }
                                            Mouse.OverrideCursor = Cursors.Wait;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                // Drive data is saved once for all blocks, through the drive reference of the
                // channel, or of curDrvTree when no channel is resolved. No save happens if no
                // reference is found.
                if (dmConfigItemCount > 0)
                {
                    DriveRefType driveRef = null;
                    if (targetDrvChannel != null)
                    {
                        driveRef = curDrvLogic.LookupDriveRef(targetDrvChannel);
                    }
                    else
                    {
                        driveRef = curDrvLogic.LookupDriveRef(curDrvTree);
                    }
                    if (driveRef != null)
                    {
                        curDrvLogic.SaveDriveData(driveRef, false);
                    }
                }
            }
            catch (Exception e)
            {
                targetTcLogic?.WriteReport(e);
            }
            finally
            {
                // The cursor captured when this view model was built is restored on every exit
                // path, including the early returns and caught exceptions above.
                Mouse.OverrideCursor = _previousCursor;
            }
            return dmConfigItemCount;
        }

        /// <summary>
        /// Moves the CoE init commands of a cloned calculation from the source channel's parameter
        /// indexes to the target channel's. It works per parameter group and edits the commands in
        /// place, and leaves them unchanged when both channels are equal or an input is null.
        /// </summary>
        private void AjustDMCalcInitCmdsIndex(TwinCATLogic tclogic, DMCalc dmCalc, int nTargetChn, int nSourceChn)
        {
            if (dmCalc == null || tclogic == null)
            { return; }

            // No need adjust
            if (nTargetChn == nSourceChn)
            { return; }

            // Counts the adjusted commands. The count is not returned.
            int nAdjustedCount = 0;
            // Parameters come from the logic passed in, which ImportDMConfig sets to the source
            // logic, so indexes are resolved against the source's definitions.
            List<ParaData> parameters = tclogic.GetOfflineParameterlist();
            if (dmCalc.CoE != null && dmCalc.CoE.InitCmds != null)
            {
                foreach (EthernCATSlaveMailboxCoEInitCmd init in dmCalc.CoE.InitCmds)
                {
                    int nIndex = init.Index.ParseHexDecStringToInt();
                    int nSubIndex = init.SubIndex.ParseHexDecStringToInt();
                    // The parameter is matched by index only. The subindex parsed above does not
                    // take part in the lookup.
                    var srcPara = parameters.FirstOrDefault(p => (p as CoEDataItem).Index == nIndex);
                    if (srcPara != null && srcPara is CoEData)
                    {
                        CoEData coe = srcPara as CoEData;
                        // Two schemes: parameters with a SlotGroupId above 0 use the AX8000
                        // offset, and parameters without one use the EL7 helper's group id and
                        // offset when the logic's helper is of that type. A SlotGroupId of 0 or
                        // less leaves the command as it is.
                        if (coe.SlotGroupId != null)
                        {
                            if (coe.SlotGroupId > 0)
                            {
                                // Example: source 0 and target 1 give direction +1, so index N
                                // becomes N plus offset. Source 1 and target 0 give -1 and N minus
                                // offset.
                                int direction = Math.Sign(nTargetChn - nSourceChn);
                                // get index offset
                                int offset = AX8000TcHelper.GetIndexOffsetAtAnotherChannel(sourceTcLogic, coe);
                                nIndex += direction * offset;
                                // The new index is written back as a decimal string with
                                // ToString().
                                init.Index = nIndex.ToString(); //new index

                                // change init cmd's comment
                                if (nTargetChn == 0)
                                {
                                    // Only whole " B " and " A " words surrounded by spaces are
                                    // swapped in the comment, so that it names the new channel.
                                    init.Comment = init.Comment.Replace(" B ", " A ");
                                }
                                else if (nTargetChn == 1)
                                {
                                    init.Comment = init.Comment.Replace(" A ", " B ");
                                }
                                nAdjustedCount += 1;
                            }
                        }
                        else
                        {
                            if (tclogic.TcDriveHelper is EL7TcDriveHelperBase)
                            {
                                // Only EL7 parameters whose group id is above 0 are moved.
                                // Ungrouped parameters keep their index.
                                if (EL7TcDriveHelperBase.GetParameterGroupId(tclogic, coe.Index) > 0)
                                {
                                    int direction = Math.Sign(nTargetChn - nSourceChn);
                                    int offset = EL7TcDriveHelperBase.GetIndexOffsetAtAnotherChannel(sourceTcLogic, coe);
                                    nIndex += direction * offset;
                                    init.Index = nIndex.ToString();

                                    // change init cmd's comment
                                    if (nTargetChn == 0)
                                    {
                                        // EL7xxx Ch.2 ESM=x15B: Sin-Cos Scaling & Offset - 0x203F:23 extension, Ch.2, Channel 2
                                        init.Comment = init.Comment.Replace(" Ch.2 ", " Ch.1");
                                    }
                                    else if (nTargetChn == 1)
                                    {
                                        // EL7xxx Ch.1 ESM=x15B: Sin-Cos Scaling & Offset - 0x203E:23 extension, Ch.1, Channel 1
                                        init.Comment = init.Comment.Replace(" Ch.1 ", " Ch.2 ");
                                    }
                                    nAdjustedCount += 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Adds one CoE init command from the source into the loaded startuplist through
        /// TwinCATLogic. It passes curTcLogic, curChannel and the source entry's display name, with
        /// true as the last argument, and returns whether that call succeeded.
        /// </summary>
        private bool AddItemToCurStartuplist(StartupCoEImportEntryPairViewModel startupEntryPair, List<ParaData> parameters)
        {
            bool isSuccess = false;
            if (startupEntryPair.IsPromptActive)
            {
                if (startupEntryPair.ImportPrompt == ImportPrompt.Add)
                {
                    EthernCATSlaveMailboxCoEInitCmd coeInitCmd = startupEntryPair.SourceEntry;
                    // Writes into curTcLogic rather than targetTcLogic. The two are the same
                    // object whenever ImportStartuplist gets this far.
                    isSuccess = TwinCATLogic.EnsureImportedEtherCATSlaveMailboxCoEInitCmd(curTcLogic, parameters, curChannel, coeInitCmd, startupEntryPair.SourceEntryViewModel.Name, true);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// The SoE variant. Unlike the CoE one, it picks the drive number from the selected target
        /// channel.
        /// </summary>
        private bool AddItemToCurStartuplist(StartupSoEImportEntryPairViewModel startupEntryPair, List<ParaData> parameters)
        {
            bool isSuccess = false;
            if (startupEntryPair.IsPromptActive)
            {
                if (startupEntryPair.ImportPrompt == ImportPrompt.Add)
                {
                    // Example: target channel 1 gives drive number 1, but a device parameter
                    // always uses drive number 0.
                    int nDriveNo = selTargetChannel.HasValue ? selTargetChannel.Value : 0;
                    SoEData targetClonedSoEData = startupEntryPair.SourceEntryViewModel.ParaData as SoEData;
                    if (targetClonedSoEData.IsDeviceParameter)
                    {
                        nDriveNo = 0;
                    }

                    EthernCATSlaveMailboxSoEInitCmd soeInitCmd = startupEntryPair.SourceEntry;
                    isSuccess = TwinCATLogic.EnsureImportedEtherCATSlaveMailboxSoEInitCmd(curTcLogic, parameters, nDriveNo, soeInitCmd, startupEntryPair.SourceEntryViewModel.Name, true);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Removes the matching CoE init command from the target startuplist and resets the
        /// parameter it wrote back to its default in the offline list. It returns true only when a
        /// command was found and removed.
        /// </summary>
        private bool DeleteItemFromCurStartuplist(StartupCoEImportEntryPairViewModel startupEntryPair, List<ParaData> parameters)
        {
            if (startupEntryPair.IsPromptActive)
            {
                if (startupEntryPair.ImportPrompt == ImportPrompt.DeleteTarget)
                {
                    var targetCoeInitCmd = startupEntryPair.TargetEntry;
                    // Matches on parsed index and subindex. Both commands must have non-empty
                    // index and subindex strings, so a command without a subindex is never found
                    // here.
                    EthernCATSlaveMailboxCoEInitCmd findCoEInitCmd = targetTcLogic.Startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && !string.IsNullOrEmpty(targetCoeInitCmd.Index) && c.Index.ParseHexDecStringToInt() == targetCoeInitCmd.Index.ParseHexDecStringToInt() && !string.IsNullOrEmpty(c.SubIndex) && !string.IsNullOrEmpty(targetCoeInitCmd.SubIndex) && c.SubIndex.ParseHexDecStringToInt() == targetCoeInitCmd.SubIndex.ParseHexDecStringToInt());
                    if (findCoEInitCmd != null)
                    {
                        bool isSuccess = targetTcLogic.Startuplist.CoEInitCmdList.Remove(findCoEInitCmd);
                        if (isSuccess)
                        {
                            // Also set back to default values
                            var clonedCooData = parameters.FirstOrDefault(p => p.Index == startupEntryPair.TargetEntryViewModel.ParaData.Index) as CoEData;
                            // A whole object parameter resets its own SetValue. A sub item resets
                            // the matching sub item of the object found by index.
                            if (startupEntryPair.TargetEntryViewModel.ParaData is CoEData)
                            {
                                if (clonedCooData != null)
                                {
                                    clonedCooData.SetValue = clonedCooData.DefaultValue;
                                }
                            }
                            else if (startupEntryPair.TargetEntryViewModel.ParaData is CoEDataItem)
                            {
                                CoEDataItem clonedCoEItem = startupEntryPair.TargetEntryViewModel.ParaData as CoEDataItem;
                                // Sub items without a subindex are not reset.
                                if (clonedCoEItem.SubIndex != null)
                                {
                                    var clonedSubCooData = (CoEDataItem)clonedCooData.Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex != null && (p as CoEDataItem).SubIndex == clonedCoEItem.SubIndex);
                                    if (clonedSubCooData != null)
                                    {
                                        clonedSubCooData.SetValue = clonedSubCooData.DefaultValue;
                                    }
                                }
                            }
                        }
                        return isSuccess;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the matching SoE init command for the target drive number and rewrites the
        /// parameter's startuplist value from its default. Fixed commands are kept in one case,
        /// covered by the condition below.
        /// </summary>
        private bool DeleteItemFromCurStartuplist(StartupSoEImportEntryPairViewModel startupEntryPair, List<ParaData> parameters)
        {
            bool isSuccess = false;
            if (startupEntryPair.IsPromptActive)
            {
                if (startupEntryPair.ImportPrompt == ImportPrompt.DeleteTarget)
                {
                    int nDriveNo = selTargetChannel.HasValue ? selTargetChannel.Value : 0;
                    SoEData targetClonedSoEData = startupEntryPair.TargetEntryViewModel.ParaData as SoEData;
                    if (targetClonedSoEData.IsDeviceParameter)
                    {
                        nDriveNo = 0;
                    }

                    var targetSoeInitCmd = startupEntryPair.TargetEntry;
                    // Matches by IDN and drive number, so the same IDN set for another drive stays
                    // in the list.
                    var findSoEInitCmd = targetTcLogic.Startuplist.SoEInitCmdList.FirstOrDefault(c => c.IDN == targetSoeInitCmd.IDN && c.DriveNo == nDriveNo);
                    ParaData targetParaData = startupEntryPair.TargetEntryViewModel == null ? null : startupEntryPair.TargetEntryViewModel.ParaData;
                    if (findSoEInitCmd != null)
                    {
                        // A non-fixed command is always removable. A fixed one is removed only
                        // when the target parameter is known and its index differs from the IDN
                        // named in the condition.
                        if (!findSoEInitCmd.Fixed ||
                            targetParaData != null && targetParaData.Index != SoE.GetIDNfromStr("P-0-0010")) // shoud keep mst cycle time
                        {
                            isSuccess = targetTcLogic.Startuplist.SoEInitCmdList.Remove(findSoEInitCmd);
                            if (isSuccess)
                            {
                                // Also set back to default values
                                var clonedData = parameters.FirstOrDefault(p => p.Index == targetClonedSoEData.Index) as SoEData;
                                if (clonedData != null)
                                {
                                    // The reset goes through the binary form: the default value is
                                    // encoded for the command's drive number and decoded back as
                                    // the startuplist value.
                                    byte[] targetValueByArr = clonedData.GetStartuplistBinaryArrFromValue(findSoEInitCmd.DriveNo, WhichValue.DefaultValue);
                                    clonedData.SetValueFromStartuplistBinaryArr(findSoEInitCmd.DriveNo, WhichValue.Startuplist, targetValueByArr, targetTcLogic.CurrentCulture);
                                }
                            }
                        }
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// CoE overwrite. It calls the same TwinCATLogic method as the add path but passes false as
        /// the last argument.
        /// </summary>
        private bool OverwriteItemCurStartuplist(StartupCoEImportEntryPairViewModel startupEntryPair, List<ParaData> parameters)
        {
            bool isSuccess = false;
            if (startupEntryPair.IsPromptActive)
            {
                if (startupEntryPair.ImportPrompt == ImportPrompt.Overwrite)
                {
                    EthernCATSlaveMailboxCoEInitCmd coeInitCmd = startupEntryPair.SourceEntry;
                    // Like the add path, it writes into curTcLogic on curChannel, using the source
                    // entry's display name.
                    isSuccess = TwinCATLogic.EnsureImportedEtherCATSlaveMailboxCoEInitCmd(curTcLogic, parameters, curChannel, coeInitCmd, startupEntryPair.SourceEntryViewModel.Name, false);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// SoE overwrite, with the same drive number rule as the SoE add path: the target channel,
        /// or 0 for device parameters.
        /// </summary>
        private bool OverwriteItemCurStartuplist(StartupSoEImportEntryPairViewModel startupEntryPair, List<ParaData> parameters)
        {
            bool isSuccess = false;
            if (startupEntryPair.IsPromptActive)
            {
                if (startupEntryPair.ImportPrompt == ImportPrompt.Overwrite)
                {
                    int nDriveNo = selTargetChannel.HasValue ? selTargetChannel.Value : 0;
                    SoEData targetClonedSoEData = startupEntryPair.SourceEntryViewModel.ParaData as SoEData;
                    if (targetClonedSoEData.IsDeviceParameter)
                    {
                        nDriveNo = 0;
                    }

                    EthernCATSlaveMailboxSoEInitCmd soeInitCmd = startupEntryPair.SourceEntry;
                    isSuccess = TwinCATLogic.EnsureImportedEtherCATSlaveMailboxSoEInitCmd(curTcLogic, parameters, nDriveNo, soeInitCmd, startupEntryPair.SourceEntryViewModel.Name, false);
                }
            }
            return isSuccess;
        }


        #region AX8000/EL7 Slots
        /// <summary>
        /// Puts the module with the given ident into a target slot. The slot's available module
        /// list is searched by comparing the LowWord of each ident with that of moduleIdent. It
        /// returns true only when the configured module was missing or different and has been
        /// replaced, together with its Rx and Tx PDOs.
        /// </summary>
        public bool AddModuleToSlot(SlotsManager soltsMan, int nSlotId, uint moduleIdent)
        {
            try
            {
                DMSlotType dmSlot = soltsMan.Slots[nSlotId];
                // Only the LowWord values are compared, so idents that differ elsewhere but share
                // that part are treated as the same module.
                var selSlot = dmSlot.ModuleList.FirstOrDefault(m => m.Type.ModuleIdent.ParseHexDecStringToUint().LowWord() == moduleIdent.LowWord());
                if (selSlot != null)
                {
                    // A slot that already holds a module with the same LowWord is left as it is
                    // and returns false, so no change is counted.
                    if (dmSlot.ConfigSlot.Module == null || dmSlot.ConfigSlot.Module.ModuleIdent.ParseHexDecStringToUint().LowWord() != moduleIdent.LowWord())
                    {
                        if (dmSlot.ConfigSlot.Module == null)
                        {
                            dmSlot.ConfigSlot.Module = new EtherCATSlaveSlotModuleType();
                        }

                        // The ident is copied from the available module list, not from the
                        // caller's argument, and the PDO lists are rebuilt from SlotsManager for
                        // that module.
                        dmSlot.ConfigSlot.Module.ModuleIdent = selSlot.Type.ModuleIdent;
                        dmSlot.ConfigSlot.Module.RxPdo = soltsMan.GetPdos(dmSlot, selSlot, PdoTypeEnum.Rx);
                        dmSlot.ConfigSlot.Module.TxPdo = soltsMan.GetPdos(dmSlot, selSlot, PdoTypeEnum.Tx);

                        // Any exception, for example from the slot lookup, makes the method return
                        // false instead of reaching the caller.
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
        // Remove the module in VariableGroup1st 
        public bool RemoveModuleFromSlot(SlotsManager soltsMan, int nSlotId, uint moduleIdent)
        {
            try
            {
                var removeSlot = soltsMan.Slots[nSlotId];
                // Clears the slot's configured module only when its LowWord matches moduleIdent,
                // and returns true then. A different or missing module, or an exception, returns
                // false.
                if (removeSlot.ConfigSlot.Module != null && removeSlot.ConfigSlot.Module.ModuleIdent.ParseHexDecStringToUint().LowWord() == moduleIdent.LowWord())
                {
                    removeSlot.ConfigSlot.Module = null;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion
    }
}
