/*
 * Runs the process-data page for a drive or one of its inverter channels. RefreshView loads the
 * offline parameter list from TcLogic and calls UpdateList, which rebuilds one DMPdoGroupViewModel
 * per sync manager 2 and 3. Each group gets its PDOs and sorted included and available entry
 * lists. The rebuild keeps the user's expanded groups and PDOs open, and filter or SearchText
 * changes call UpdateList directly. A change to a PDO's inclusion re-evaluates exclusions across
 * the groups and sets IsSaveEnabled, which CanLeavePage uses to save or ask before navigation.
 * SaveConfig writes to the drive, may relink the NC axis, then refreshes; inverter channels also
 * get an OperationModeViewModel that follows refresh, reset and type changes.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// This viewmodel handles operations related to Process Data functionality in TcDriveManager. 
    /// It also manages the refreshing of views and updating and retrieving information for the list 
    /// of data that should be included and excluded.
    /// <para/>
    /// <br> Top Level class Relationship </br><br>ConnectivityBaseViewModel ->ProcessDataViewModel</br>
    /// </summary>
    public class ProcessDataViewModel : ConnectivityBaseViewModel
    {
        #region EmbeddedFlags
        /// <summary>
        /// The flat list is the default. UpdateList forces it on for AX5xxx drives and forces it
        /// off when grouping is not offered for the drive.
        /// </summary>
        private bool isFlatListView = true;
        private bool isFlatListViewEnabled = true;
        // Represents whether the NC axis is relinked after saving the process data
        private bool shouldRelinkNC = true;
        #endregion
        // The offline parameter list of the drive
        private List<ParaData> _parameters = new List<ParaData>();
        /// <summary>
        /// If directSave is enabled, pending changes are saved without confirmation 
        /// when the page is left
        /// </summary>
        private bool directSave = true;

        // Specifies whether the save functionality is enabled
        private bool isSaveEnabled;
        /// <summary>
        /// Passed unchanged to TcLogic.SaveProcessData on each save.
        /// </summary>
        private bool bShouldOptimized;
        // Represents if the drive is connected to an NC axis
        private bool isNcAvailable;

        /// <summary>
        /// The command that resets the process data to default
        /// </summary>
        private ICommand resetCommand;

        /// <summary>
        /// The process data of the drive
        /// </summary>
        private ProcessDataManager processMan;
        /// <summary>
        /// Case-insensitive substring filter on entry display names, applied in UpdateList; null or
        /// empty keeps every entry.
        /// </summary>
        private string searchText;

        /// <summary>
        /// Chains to the main constructor with no parent view model.
        /// </summary>
        public ProcessDataViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// Creates the empty group collection before any refresh can fill it, and binds the
        /// commands to SaveConfig, to RefreshView in default mode and to ClearSearch.
        /// </summary>
        public ProcessDataViewModel(DMBaseViewModel parentVM)
            : base(parentVM, Strings.Process_data)
        {
            DMPdoGroupVMList = new ObservableCollection<DMPdoGroupViewModel>();
            SaveConfigCommand = new RelayCommand(async p =>
            {
                await SaveConfig();
            });
            RefreshConfigCommand = new RelayCommand(async p =>
            {
                await RefreshView();
            });
            ClearSearchCommand = new RelayCommand(p =>
            {
                ClearSearch();
            });
        }

        public ICommand SaveConfigCommand { get; private set; }

        /// <summary>
        /// Asynchronously saves the configuration of process data and updates the UI accordingly
        /// </summary>
        /// <returns>A task that will complete when the save operation has completed</returns>
        internal async Task SaveConfig()
        {
            // Any exception from saving, relinking or refreshing is caught here and shown in a
            // message box captioned with the page name, so it does not reach the command.
            try
            {
                // Guard clause to prevent save operation when no process data is loaded
                if (processMan == null || TcLogic == null)
                {
                    return;
                }

                // Save process data to the drive
                TcLogic.SaveProcessData(bShouldOptimized);

                // The follow-up depends on the drive kind: non-axis-module power supplies get
                // EtherCAT cross communication set up, while axis-module inverter channels with an
                // NC link may be relinked.
                if (DrvData != null)
                {
                    if (!DrvData.IsAxisModule)
                    {
                        // Drive power-supply cross communication
                        if (DrvData.IsPowerSupply && (DrvData.TcLink != null && Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx)))
                        {
                            // Reached for a power supply that either has a TcLink and an AX8xxx
                            // revision or has an AMP8xxx revision; && binds tighter than ||, so
                            // the TcLink check applies only to the AX8xxx case.
                            DrvLogic.SetEtherCATCrossCommunication(DrvRef);
                        }
                    }
                    else
                    {
                        // In the axis-module branch, only an inverter channel node can be
                        // relinked; other node types skip straight to the refresh.
                        if (DrvTree is DMInverterChannelType ct)
                        {
                            if (ct.TcLink != null && ct.TcLink.NcItemPathName != null)
                            {
                                if (shouldRelinkNC)
                                {
                                    // Relinking uses the parameter list captured by the last
                                    // RefreshView, and the user can switch it off through
                                    // ShouldRelinkNC.
                                    TcLogic.RelinkNcCncMcAxisAndMore(ct, _parameters);
                                }
                            }
                        }
                    }
                }

                // Refresh the view after the save operation has been performed
                await RefreshView();
            }
            catch (Exception ex)
            {
                #region ErrorLogging
                MessageBox.Show(Application.Current.MainWindow, ex.ToString(), Name);
                #endregion
            }
        }

        /// <summary>
        /// Reloads parameters and rebuilds the groups through RefreshView in normal mode.
        /// </summary>
        public ICommand RefreshConfigCommand { get; private set; }

        /// <summary>
        /// Returns the Reset command to revert Process data and optionally operation modes 
        /// to default, depending on the selected filters.
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                // Create a relay command for reset command only if it doesn't already exist
                if (resetCommand == null)
                {
                    // Created on first read and cached, so every binding gets the same command
                    // instance.
                    resetCommand = new RelayCommand(async p =>
                    {
                        await ResetProcessDataAndOperationMode();
                    });
                }

                return resetCommand;
            }
        }

        /// <summary>
        /// Builds a confirmation text that matches the reset scope and asks with No as the default
        /// answer. Only on Yes does it reset the process data, then the operation modes where the
        /// prompt named them, and then refresh the page.
        /// </summary>
        private async Task ResetProcessDataAndOperationMode()
        {
            // Without a slot filter both values stay null, so the reset is not limited to a slot
            // and the prompt speaks of all data.
            uint? selectedModuleIdent = null;
            string slotName = null;
            if (SeletedSlotVMFilter != null)
            {
                selectedModuleIdent = SeletedSlotVMFilter.SelectedModuleIdent;
                slotName = SeletedSlotVMFilter.SlotName;
            }
            #region Create message box
            string message = null;
            if (!string.IsNullOrEmpty(slotName))
            {
                // The selected slot's name is inserted into the localized question.
                message = string.Format(Strings.Do_you_really_want_to_reset_th, slotName);
            }
            else
            {
                message = Strings.Do_you_really_want_to_reset_al;
            }
            // Operation modes are named in the prompt only for a channel-only reset with no slot
            // chosen, and they are reset only in that case.
            if (OperationModeVM != null && IsShowOnlyCurrentChannelItems && string.IsNullOrEmpty(slotName))
            {
                message += Strings.and_the_operation_modes;
            }
            message += " at ";
            // The target part names the channel text for an inverter channel, or nothing when
            // GetInvChnText returns null. Other nodes are named as the device, and all devices and
            // channels are named when the channel-only filter is off.
            if (IsShowOnlyCurrentChannelItems)
            {
                message += DrvTree is DMInverterChannelType
                    ? DriveLogic.GetInvChnText((DrvTree as DMInverterChannelType).ChnId) ?? ""
                    : Strings.device_1;
            }
            else
            {
                message += Strings.all_device_and_channels;
            }
            message += Strings.to_default;
            message += Strings.The_links_with_such_as_NC_or_P;
            #endregion
            // MessageBoxResult.No as the default makes No the preselected button.
            if (MessageBox.Show(Application.Current.MainWindow, message, Name, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Receives the same channel, visibility-filter and slot arguments that UpdateList
                // passes to CheckPdoUIVisible for deciding which PDOs to show.
                TcLogic.ResetProcessData(DrvTree, IsShowOnlyCurrentChannelItems, SeletedParaUIVisibleFilter, selectedModuleIdent, slotName);
                // Same condition as the one used for the prompt, so operation modes are reset only
                // when the message said they would be.
                if (OperationModeVM != null && IsShowOnlyCurrentChannelItems && string.IsNullOrEmpty(slotName))
                {
                    await OperationModeVM.ResetOperationModes();
                }
                await RefreshView();
            }
        }
        #region OverridingMethods
        #region Initalization
        /// <summary>
        /// Runs the base initialization first. Only inverter-channel nodes then get an
        /// OperationModeViewModel, initialized with the same drive logic and tree, and an initial
        /// IsNcAvailable value.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            try
            {
                base.Init(driveLogic, idrvTree);
                if (DrvLogic != null && DrvTree != null)
                {
                    if (DrvTree is DMInverterChannelType)
                    {
                        OperationModeVM = new OperationModeViewModel(this);
                        OperationModeVM.Init(driveLogic, idrvTree);
                        DMInverterChannelType dmInverter = DrvTree as DMInverterChannelType;
                        // True only when the channel's NC item path exists, has a non-empty value
                        // and has axis type SERV; for example, a linked axis of another type gives
                        // false.
                        IsNcAvailable = (dmInverter.TcLink.NcItemPathName != null) && !string.IsNullOrEmpty(dmInverter.TcLink.NcItemPathName.Value) && dmInverter.TcLink.NcItemPathName.AxisType == NcCncMcAxisType.SERV;
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Reacts only to the link property of this channel: channel id 0 follows
        /// LinkedTcNcItemPathChnA and id 1 follows LinkedTcNcItemPathChnB. Any other property or
        /// node type leaves the page unchanged.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (DrvTree is DMInverterChannelType)
            {
                var dmInverter = DrvTree as DMInverterChannelType;
                if (    statusProp == "LinkedTcNcItemPathChnA" && dmInverter.ChnId == 0 || 
                        statusProp == "LinkedTcNcItemPathChnB" && dmInverter.ChnId == 1)
                {
                    // Recomputes the flag with the same rule as Init, then rebuilds the groups so
                    // the view reflects the new link.
                    IsNcAvailable = (dmInverter.TcLink.NcItemPathName != null) && 
                        !string.IsNullOrEmpty(dmInverter.TcLink.NcItemPathName.Value) && 
                        dmInverter.TcLink.NcItemPathName.AxisType == NcCncMcAxisType.SERV;
                    await RefreshView();
                }
            }
            await DMUtil.CompletedTask;
        }
        #endregion

        #region RefreshView
        /// <summary>
        /// Returns false without work when the base says the refresh can be ignored or no drive
        /// logic is set. An AutoUpload request returns true without reloading. Any other mode
        /// replaces _parameters, rebuilds the groups and passes the parameters to the operation
        /// mode page.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false;
            }
            if (eRequestMode != TcDMRefreshMode.AutoUpload)
            {
                _parameters = TcLogic.GetOfflineParameterlist();
                UpdateList();
                // PDOs' types can be used/had by operation mode
                if (OperationModeVM != null)
                {
                    await OperationModeVM.UpdateOperationMode(_parameters);
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Forwards the compatible-type change to the operation mode page after the base handling,
        /// when that page exists.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            if (OperationModeVM != null)
            {
                OperationModeVM.ChangeToCompatibleType(state);
            }
        }
        #endregion
        #region Checkboxes
        public bool IsFlatListView
        {
            get
            {
                return this.isFlatListView;
            }
            set
            {
                // Only a real change is pushed to the existing groups; groups created later take
                // the current value in UpdateList.
                if (SetProperty(ref this.isFlatListView, value, "IsFlatListView"))
                {
                    if (DMPdoGroupVMList != null)
                    {
                        foreach (var item in DMPdoGroupVMList)
                        {
                            item.IsFlatListView = value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Set by UpdateList from the drive type; the setter only stores the value and raises the
        /// change notification.
        /// </summary>
        public bool IsFlatListViewEnabled
        {
            get
            {
                return this.isFlatListViewEnabled;
            }
            set
            {
                SetProperty(ref this.isFlatListViewEnabled, value, "IsFlatListViewEnabled");
            }
        }
        /// <summary>
        /// If the Drive is linked to a NC axes.
        /// </summary>
        public bool IsNcAvailable
        {
            get
            {
                return this.isNcAvailable;
            }
            set
            {
                SetProperty(ref this.isNcAvailable, value, "IsNcAvailable");
            }
        }
        /// <summary>
        /// Read by SaveConfig to decide whether an NC-linked inverter channel is relinked after
        /// saving; it starts as true.
        /// </summary>
        public bool ShouldRelinkNC
        {
            get
            {
                return this.shouldRelinkNC;
            }
            set
            {
                SetProperty(ref this.shouldRelinkNC, value, "ShouldRelinkNC");
            }
        }
        #endregion
        /// <summary>
        /// Rebuilds DMPdoGroupVMList from TcLogic's process data. It first decides whether the flat
        /// list can be switched and writes the parameters into sync managers 2 and 3. It then saves
        /// the expansion state and detaches handlers from the old PDO view models. Finally it
        /// builds each group's PDO list and its sorted, de-duplicated and search-filtered entry
        /// lists.
        /// </summary>
        private void UpdateList()
        {
            if (CanIgnoreRefreshView())
            {
                return;
            }
            if (DrvLogic != null && TcLogic != null)
            {
                // Every rebuild clears the unsaved-changes flag, including rebuilds caused by
                // search or filter changes; the inclusion handler sets it again.
                IsSaveEnabled = false;
                // The revision is taken from the root drive of DrvTree. AX5xxx drives are always
                // shown flat, and the switch is disabled.
                if (Regex.IsMatch(IDriveTreeHelper.GetRootDMDrive(DrvTree).ProductRevision, DriveLogic.AX5xxx))
                {
                    IsFlatListViewEnabled = false;
                    IsFlatListView = true;
                }
                else
                {
                    // Grouping is offered only when the slot manager has at least one slot and the
                    // revision matches AMP8xxx, AX8xxx or MD8xxx. When it is not offered, the flat
                    // view is forced on so a disabled switch cannot leave the grouped view active.
                    IsFlatListViewEnabled = TcLogic.SlotsManager != null && TcLogic.SlotsManager.Slots != null &&
                        TcLogic.SlotsManager.Slots.Count > 0 && (
                        Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) ||
                        Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx));
                    if (!IsFlatListViewEnabled)
                    {
                        IsFlatListView = false;
                    }
                }

                // Sync operation mode parameter to PDO entries of sync managers 2 and 3
                var sms = new int[]{2, 3};

                // Parameters loaded by RefreshView are written into the PDO data of sync managers
                // 2 and 3 before the PDOs are read below.
                TcLogic.UpdateProcessDataWithParameters(_parameters, sms);

                // Reassigned on each rebuild; SaveConfig returns early while it is null, and the
                // inclusion handler reads its groups.
                processMan = TcLogic.ProcessData;
                if (processMan != null)
                {
                    // Keyed by sync manager number: dicExpanded holds each old group's expanded
                    // flag and dicExpandedList the display names of its expanded PDOs. This lets
                    // the new view models reopen what the user had open.
                    Dictionary <int, bool> dicExpanded = new Dictionary<int, bool>();
                    Dictionary<int, List<string>> dicExpandedList = new Dictionary<int, List<string>>();
                    foreach (var tPdoGroupVM in this.DMPdoGroupVMList)
                    {
                        int iSM = tPdoGroupVM.SM;
                        dicExpanded.Add(iSM, tPdoGroupVM.IsUIExpanded);
                        dicExpandedList.Add(iSM, new List<string>());
                        foreach (var tPdoVM in tPdoGroupVM.PDOList)
                        {
                            // Handlers are removed from the outgoing PDO view models so they no
                            // longer call into this page after being replaced.
                            tPdoVM.IsSelfOrItsAnyEntryIncludedChanged -= Dmpdo_IsSelfOrItsAnyEntryIncludedChanged;
                            if (tPdoVM.IsUIExpanded)
                            {
                                dicExpandedList[iSM].Add(tPdoVM.DisplayName);
                            }
                        }
                    }

                    // Queried once per rebuild and passed to every new group.
                    var isPdoEntryOversamplingSupported = TcLogic.IsPdoEntryOversamplingSupported(DrvTree);

                    DMPdoGroupVMList.Clear();
                    // Only sync managers 2 and 3 become groups. A group whose PDO list is null is
                    // skipped entirely.
                    foreach (var tPdoGroup in processMan.PdoGroups.Where(v => sms.Contains(v.Key)))
                    {
                        int iSM = tPdoGroup.Key;
                        string sType = string.Empty;
                        // The group's type text is the sync manager's device type value, or empty
                        // when none is returned.
                        var devSM = processMan.GetDeviceTypeSM(iSM);
                        if (devSM != null)
                        {
                            sType = devSM.Value;
                        }
                        var dmProcValues = tPdoGroup.Value;
                        if (dmProcValues != null)
                        {
                            // The new group takes the current flat-list choice. A sync manager
                            // that had no group before starts collapsed, because TryGetValue
                            // leaves false.
                            var groupVM = new DMPdoGroupViewModel(this, iSM, sType, isPdoEntryOversamplingSupported) { IsFlatListView = isFlatListView };
                            DMPdoGroupVMList.Add(groupVM);
                            bool bVal = false;
                            dicExpanded.TryGetValue(iSM, out bVal);
                            groupVM.IsUIExpanded = bVal;
                            List<string> expandedList = null;
                            dicExpandedList.TryGetValue(iSM, out expandedList);
                            uint? selectedModuleIdent = null;
                            string slotName = null;
                            if(SeletedSlotVMFilter != null)
                            {
                                selectedModuleIdent = SeletedSlotVMFilter.SelectedModuleIdent;
                                slotName = SeletedSlotVMFilter.SlotName;
                            }
                            // Entries are collected across all PDOs of the group and de-duplicated
                            // by display name. The first entry with a given name wins, so a name
                            // found in two PDOs is listed once.
                            List<DMPdoEntryViewModel> includedEntry = new List<DMPdoEntryViewModel>();
                            List<DMPdoEntryViewModel> avaiableEntry = new List<DMPdoEntryViewModel>();
                            foreach (var item in dmProcValues.AllPdos)
                            {
                                // PDOs are skipped when their Su value is 1, when they carry a
                                // CRC32, or when CheckPdoUIVisible rejects them under the current
                                // channel, visibility and slot filters.
                                if (item.Pdo != null && item.Pdo.Su == 1)
                                {
                                    continue;
                                }
                                if (item.HasCrc32)
                                {
                                    continue;
                                }
                                if (!DriveLogic.CheckPdoUIVisible(item, DrvTree, DrvData, TcLogic, IsShowOnlyCurrentChannelItems, SeletedParaUIVisibleFilter, selectedModuleIdent, slotName))
                                {
                                    continue;
                                }
                                var pdoVM = new DMPdoViewModel(item, TcLogic.ProtocalType);
                                // The initial exclusion state comes from the group's list for this
                                // PDO; Dmpdo_IsSelfOrItsAnyEntryIncludedChanged recomputes it
                                // later.
                                pdoVM.SetExcludedByDMPdoType(dmProcValues.GetExcludedByDMPdoType(item));
                                pdoVM.IsSelfOrItsAnyEntryIncludedChanged += Dmpdo_IsSelfOrItsAnyEntryIncludedChanged;
                                // The entries are replaced by a filtered copy. With search text,
                                // only names containing it are kept, compared in upper case; for
                                // example, "pos" keeps "Position actual value" but drops
                                // "Velocity".
                                pdoVM.EntryViewModels = new ObservableCollection<DMPdoEntryViewModel>(pdoVM.EntryViewModels.Where(vm =>
                                {
                                    bool bToShow = true;
                                    if (!string.IsNullOrEmpty(SearchText))
                                    {
                                        bToShow = vm.DisplayName.ToUpper().Contains(SearchText.ToUpper());
                                    }
                                    return bToShow;
                                }));
                                // Reopens the PDO when its display name was expanded in the same
                                // sync manager before the rebuild.
                                if (expandedList != null && expandedList.IndexOf(pdoVM.DisplayName) != -1)
                                {
                                    pdoVM.IsUIExpanded = true;
                                }
                                // A PDO with no entries left after filtering is not added to the
                                // group, so a search also hides whole PDOs.
                                if (pdoVM.EntryViewModels.Count > 0)
                                {
                                    groupVM.PDOList.Add(pdoVM);
                                    foreach (var entry in pdoVM.EntryViewModels)
                                    {
                                        if (entry.IsIncluded)
                                        {
                                            // Only included entries get LinkedWith filled in from
                                            // TcLogic, and this happens before the duplicate
                                            // check.
                                            entry.LinkedWith = TcLogic.GetPdoEntryLinkedWith(DrvTree, entry.PdoEntry);
                                            if (includedEntry.FirstOrDefault(e => e.DisplayName == entry.DisplayName) == null)
                                            {
                                                includedEntry.Add(entry);
                                            }
                                        }
                                        else
                                        {
                                            if (avaiableEntry.FirstOrDefault(e => e.DisplayName == entry.DisplayName) == null)
                                            {
                                                avaiableEntry.Add(entry);
                                            }
                                        }
                                    }
                                }
                            }


                            #region Using search text filter group members
                            includedEntry = includedEntry.Where(vm =>
                            {
                                bool bToShow = true;
                                if (!string.IsNullOrEmpty(SearchText))
                                {
                                    bToShow = vm.DisplayName.ToUpper().Contains(SearchText.ToUpper());
                                }
                                return bToShow;
                            }).ToList();
                            avaiableEntry = avaiableEntry.Where(vm =>
                            {
                                bool bToShow = true;
                                if (!string.IsNullOrEmpty(SearchText))
                                {
                                    bToShow = vm.DisplayName.ToUpper().Contains(SearchText.ToUpper());
                                }
                                return bToShow;
                            }).ToList();
                            #endregion
                            // List.Sort without a comparer uses the entry view model's default
                            // comparison. The sorted lists are appended to the new group's
                            // collections.
                            includedEntry.Sort();
                            foreach (var item in includedEntry)
                            {
                                groupVM.IncludedEntryVMs.Add(item);
                            }
                            avaiableEntry.Sort();
                            foreach (var item in avaiableEntry)
                            {
                                groupVM.AvailableEntryVMs.Add(item);
                            }

                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets the PDO group view models of the sync managers. <para/>
        /// SyncManger 2 and SyncManager 3 are the sync managers shown here. <para/>
        /// </summary>
        public ObservableCollection<DMPdoGroupViewModel> DMPdoGroupVMList { get; private set; }

        /// <summary>
        /// Gets a command to clear search.
        /// </summary>
        public ICommand ClearSearchCommand { get; private set; }

        /// <summary>
        /// Gets or sets whether there are unsaved changes of the process data.
        /// </summary>
        public bool IsSaveEnabled
        {
            get
            {
                return this.isSaveEnabled;
            }
            set
            {
                SetProperty(ref this.isSaveEnabled, value, "IsSaveEnabled");
            }
        }
        /// <summary>
        /// Runs when a PDO's inclusion changes. When that PDO declares exclusions, every shown PDO
        /// whose index matches an excluded index gets its excluded state recomputed from its
        /// group's list. Both sides are compared after going through Extra.ParseHexDecStringToInt.
        /// In every case the page is then marked as having unsaved changes.
        /// </summary>
        private void Dmpdo_IsSelfOrItsAnyEntryIncludedChanged(object sender, EventArgs e)
        {
            if (sender != null && sender is DMPdoViewModel)
            {
                DMPdoViewModel dmPdoVM = (DMPdoViewModel)sender;
                if (dmPdoVM.DMPdoModel.Pdo.Exclude != null)
                {
                    foreach (var groupVM in DMPdoGroupVMList)
                    {
                        DMPdoList dmPdoList = null;
                        // Groups with no matching entry in processMan.PdoGroups are skipped.
                        if (processMan.PdoGroups.TryGetValue(groupVM.SM, out dmPdoList))
                        {
                            foreach (var vm in groupVM.PDOList)
                            {
                                foreach (var exclude in dmPdoVM.DMPdoModel.Pdo.Exclude)
                                {
                                    if (Extra.ParseHexDecStringToInt(vm.DMPdoModel.Pdo.Index.Value) == Extra.ParseHexDecStringToInt(exclude.Value))
                                    {
                                        vm.SetExcludedByDMPdoType(dmPdoList.GetExcludedByDMPdoType(vm.DMPdoModel));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            IsSaveEnabled = true;
        }
        /// <summary>
        /// Leaving is always allowed when there are no unsaved changes. On an internal page change,
        /// directSave saves at once; otherwise Yes saves, No discards by reloading and Cancel
        /// blocks leaving. On window closing the page reacts only while ReactLeavingPageState is
        /// NotYet, and offers no Cancel.
        /// </summary>
        public override async Task<bool> CanLeavePage(LeavingPageMode levingPageMode)
        {
            var canLeavePage = true;

            if (IsSaveEnabled)
            {
                MessageBoxResult ret;
                if (levingPageMode == LeavingPageMode.OnChangePageInternal)
                {
                    // Marked as in process while saving or asking. It then becomes Done when
                    // leaving goes ahead, or NotYet when the user cancelled, so a later window
                    // close asks again.
                    this.ReactLeavingPageState = ReactLeavingPageState.InProcess;
                    if (directSave)
                    {
                        await SaveConfig();
                    }
                    else
                    {
                        ret = MessageBox.Show(Application.Current.MainWindow, Strings.Accept_the_modifications_in_th_1, Name, MessageBoxButton.YesNoCancel);
                        if (ret == MessageBoxResult.Cancel)
                        {
                            canLeavePage = false;
                        }
                        if (ret == MessageBoxResult.Yes)
                        {
                            await SaveConfig();
                        }
                        if (ret == MessageBoxResult.No)
                        {
                            // Reloading from TcLogic drops the edits, and UpdateList clears
                            // IsSaveEnabled.
                            await RefreshView();
                        }
                    }
                    this.ReactLeavingPageState = canLeavePage ? ReactLeavingPageState.Done : ReactLeavingPageState.NotYet;
                }
                else if (levingPageMode == LeavingPageMode.OnWindowClosing && this.ReactLeavingPageState == ReactLeavingPageState.NotYet)
                {
                    if (directSave)
                    {
                        await SaveConfig();
                    }
                    else
                    {
                        ret = MessageBox.Show(Application.Current.MainWindow, Strings.Accept_the_modifications_in_th_1, Name, MessageBoxButton.YesNo);
                        if (ret == MessageBoxResult.Yes)
                        {
                            await SaveConfig();
                        }
                        if (ret == MessageBoxResult.No)
                        {
                            await RefreshView();
                        }
                    }
                }
            }

            return canLeavePage;
        }
        /// <summary>
        /// Gets or sets text to search. <para/>
        /// Search PDO name and entry name at this time, based on UI wording. <para/>
        /// Update UI UpdateList when changed.<para/>
        /// </summary>
        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                // A real change notifies IsSearchEnabled and rebuilds the groups at once, without
                // reloading parameters from TcLogic.
                if (SetProperty(ref this.searchText, value, "SearchText"))
                {
                    this.RaisePropertyChanged("IsSearchEnabled");
                    UpdateList();
                }
            }
        }

        /// <summary>
        /// Clear search text.
        /// </summary>
        private void ClearSearch()
        {
            // Set to an empty string rather than null; UpdateList and IsSearchEnabled treat both
            // as no search.
            SearchText = string.Empty;
        }


        /// <summary>
        /// Return if search text is not empty.
        /// Update UI and enable / disable "Clear" button.
        /// </summary>
        public bool IsSearchEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(searchText);
            }
        }
        #region OnChange
        /// <summary>
        /// Each filter change reported by the base class rebuilds the groups from the current data
        /// without reloading parameters.
        /// </summary>
        protected override void IsShowOnlyCurrentChannelItemsChanged()
        {
            UpdateList();
        }
        protected override void IsSeletedParaUIVisibleFilterChanged()
        {
            UpdateList();
        }
        protected override void IsSeletedSlotVMFilterChanged()
        {
            UpdateList();
        }
        protected override void IsSeletedGroupVMFilterChanged()
        {
            UpdateList();
        }
        protected override void IsSeletedParaSetChanged()
        {
            UpdateList();
        }
        /// <summary>
        /// Null unless Init ran for an inverter channel; HasOperationModes exposes this to the
        /// view.
        /// </summary>
        public OperationModeViewModel OperationModeVM { get; private set; }
        public bool HasOperationModes => OperationModeVM != null;
        #endregion
    }
}
