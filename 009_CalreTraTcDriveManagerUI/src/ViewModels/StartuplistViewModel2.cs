/*
 * Presents a drive's startup list as an editable, filterable list of mailbox init commands and
 * writes edits back through TcLogic. RefreschModel loads the startup list and the offline
 * parameter list into shared fields. UpdateList pairs each CoE command, or each SoE command when
 * there are no CoE commands, with its parameter, applies the visibility, slot and search filters,
 * and hooks change notifications on the resulting item view models. Those notifications drive
 * IsSaveEnabled, which controls the save prompts in CanLeavePage and SetChnDisabled.
 * SaveStartuplist copies edited values into the matching init commands before TcLogic saves. The
 * delete, clear-up, enable/disable and channel-disable actions all work on the same cached startup
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Views;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Its item collection, ParaViewModelItems, holds one StartuplistItemViewModel2 per displayed
    /// init command. Nested ParaViewModel children are reached through each entry's own
    /// ParaViewModelItems.
    /// </summary>
    public class StartuplistViewModel2 : ParalistBaseViewModel<StartuplistItemViewModel2>
    {
        /// <summary>
        /// Chains to the main constructor with a null parent, so the same commands are created as
        /// when a parent view model is given.
        /// </summary>
        public StartuplistViewModel2()
            : this(null)
        {
        }

        /// <summary>
        /// Cached startup list, assigned by RefreschModel from TcLogic.Startuplist. It stays null
        /// until the first reload. While it is null, UpdateList reloads on every call, and the
        /// save, delete, clear-up and enable/disable actions do nothing.
        /// </summary>
        private Startuplist startuplist;

        private string searchParaText;
        private ICommand clearSearchCommand;
        private StartuplistItemViewModel2 selStartuplistItemItem;
        private bool isDeleteEnabled;
        private bool isTransitionEnabled;
        private bool isSaveOnTargetEnabled;
        /// <summary>
        /// While true, CanLeavePage saves pending edits without asking; only when it is false does
        /// it show the accept-changes dialog.
        /// </summary>
        private bool directSave = true;
        /// <summary>
        /// Set by SelectedTreeNodesChanged: true when something is selected and not every selected
        /// item is Fixed.
        /// </summary>
        private bool canEnDisable;
        private ICommand enDisableCommand;
        /// <summary>
        /// Offline parameter definitions, used to find the parameter for each init command by
        /// index. The list starts empty, so every lookup fails until RefreschModel replaces it, and
        /// it is replaced only when the startup list has commands.
        /// </summary>
        private List<ParaData> _parameters = new List<ParaData>();

        public StartuplistViewModel2(DMBaseViewModel parentVM)
            : base(parentVM, Strings.Startuplist)
        {
            // The Save button saves locally: neither target flag is set, and the fieldbus
            // connectivity notification is raised afterwards.
            SaveCommand = new RelayCommand((p) => { SaveStartuplist(false, false, true); });

            DeleteCommand = new RelayCommand((p) => { DeleteStartuplistItems(); });
            ClearupCommand = new RelayCommand((p) => { ClearupStartuplist(); });

            SaveInTargetCommand = new RelayCommand((p) => { SaveStartuplistInTarget(); });

            // A null parameter is ignored, and ShowTransitionEditor also requires a
            // StartuplistItemViewModel2.
            ShowTransitionEditorCommand = new RelayCommand((p) => { if (p != null) { ShowTransitionEditor(p); } });
            // Hides with Hidden, while RefreshView resets the editor to Collapsed; both keep it
            // out of sight.
            HideTransitionEditorCommand = new RelayCommand((p) => { TransitionEditorVisibility = Visibility.Hidden; });

            // Toggling the channel-disabled state is followed by RefreshView. On success that call
            // re-raises IsChnDisabled and rebuilds the list from the reloaded model.
            SetIsChnDisabledCommand = new RelayCommand(async (p) => { await RefreshView(); });
        }

        /// <summary>
        /// Starts collapsed; ShowTransitionEditor is the only place that makes the editor visible.
        /// </summary>
        private Visibility transitionEditorVisibility = Visibility.Collapsed;

        /// <summary>
        /// Subscribes only when base.Init leaves a TcLogic and the tree node is an inverter-type
        /// device. Other nodes never react to the power-supply address event.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);

            if (TcLogic != null && DrvTree is DMInverterTypeDevice)
            {
                TcLogic.SetPowerSupplyPhysAddrDone += TcLogic_SetPowerSupplyPhysAddrDone;
            }
        }

        private void TcLogic_SetPowerSupplyPhysAddrDone(object sender, EventArgs e)
        {
            // The refresh runs through DispatchIfNecessary, and its boolean result is not checked.
            DispatchIfNecessary(async () =>
            {
                await RefreshView();
            });
        }

        /// <summary>
        /// Only the save-on-target flag is updated here. It uses the status object passed in rather
        /// than DrvData.Status, and leaves the list to RefreshView.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            //  Whenever this method is invoked, RefreshView() of this class is invoked, too.
            IsSaveOnTargetEnabled = TcLogic != null && TcLogic.IsOnline() && !tcDMDriveStatus.IsTcIoItemDisabled;

            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Returns false without touching the list when the base refresh fails. Otherwise it
        /// rebuilds the list from a freshly loaded model, hides the transition editor and re-raises
        /// the computed properties that have no backing field.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            bool bRes = await base.RefreshView(eRequestMode);
            if (bRes == false)
            {
                return false;
            }

            // Passing true forces RefreschModel, so the startup list and parameter definitions are
            // re-read from TcLogic instead of taken from the cache.
            UpdateList(true);

            TransitionEditorVisibility = Visibility.Collapsed;

            // These three properties are computed on read, so bindings see new values only when
            // they are notified here.
            RaisePropertyChanged("IsDeleteEnabled");
            RaisePropertyChanged("IsClearupEnabled");
            RaisePropertyChanged("IsChnDisabled");
            // All four conditions must hold for true. For example, being online while
            // DrvData.Status is null gives false, and so does a disabled IO item.
            IsSaveOnTargetEnabled = TcLogic != null && TcLogic.IsOnline() && DrvData != null && DrvData.Status != null && !DrvData.Status.IsTcIoItemDisabled;

            return true;
        }

        /// <summary>
        /// Only pending edits (IsSaveEnabled) trigger any action. The result is false in one case
        /// only: an internal page change where the user answers Cancel. Every other path returns
        /// true, including the parameter-dialog case, whose prompt has no Cancel button.
        /// </summary>
        public override async Task<bool> CanLeavePage(LeavingPageMode levingPageMode)
        {
            bool canLeavePage = true;

            if (IsSaveEnabled)
            {
                //  LeavingPageMode.OnChangePageInternal begins to switch to a new Page
                //  LeavingPageMode.OnSaveDriveItem begins saving the drive, CanLeavePage will be called inside of this method !! SEE WORKSPACE VIEWMODEL Save() 

                if (levingPageMode == LeavingPageMode.OnChangePageInternal)
                {
                    //  follow up of the operation is in the ActiveItem set <- pending_Page = page;
                    ReactLeavingPageState = ReactLeavingPageState.InProcess;

                    if (directSave)
                    {
                        // Same local save with notification that the Save command performs.
                        SaveStartuplist(false, false, true);
                    }
                    else
                    {
                        MessageBoxResult res = MessageBox.Show(Application.Current.MainWindow,
                                                                     Strings.Accept_the_modifications_in_th, Name, MessageBoxButton.YesNoCancel);

                        // Cancel keeps the page and leaves the edits in place; Yes saves and No
                        // discards.
                        if (res == MessageBoxResult.Cancel)
                        {
                            canLeavePage = false;
                        }

                        if (res == MessageBoxResult.Yes)
                        {
                            SaveStartuplist(false, false, true);
                        }

                        if (res == MessageBoxResult.No)
                        {
                            // No discards: after InitReset, RefreshView reloads the model and
                            // rebuilds the items from TcLogic's startup list, replacing the edited
                            // values shown.
                            TcLogic.InitReset(DrvTree, false);

                            await RefreshView();
                        }
                    }

                    // The state is set to InProcess before the save or prompt and to Done
                    // afterwards. The parameter-dialog branch below acts only on Undone, so edits
                    // already handled by a page change are not prompted for again while the state
                    // stays Done.
                    ReactLeavingPageState = ReactLeavingPageState.Done;
                }
                //  LeavingPageMode.OnClickParaDlg acknowledge before modal ProfipDlg is opening
                //  LeavingPageMode.OnSaveDriveItem begins saving the drive, CanLeavePage will be called inside of this method !! SEE WORKSPACE VIEWMODEL Save() 
                else if (levingPageMode == LeavingPageMode.OnClickParaDlg)
                {
                    if (ReactLeavingPageState == ReactLeavingPageState.Undone)
                    {
                        if (directSave)
                        {
                            SaveStartuplist(false, false, true);
                        }
                        else
                        {
                            MessageBoxResult res = MessageBox.Show(Application.Current.MainWindow,
                                                                         Strings.Accept_the_modifications_in_th, Name, MessageBoxButton.YesNo);

                            if (res == MessageBoxResult.Yes)
                            {
                                SaveStartuplist(false, false, true);
                            }

                            if (res == MessageBoxResult.No)
                            {
                                // Same discard path as for a page change: reset, then a full
                                // reload of the list.
                                TcLogic.InitReset(DrvTree, false);

                                await RefreshView();
                            }
                        }
                    }
                }
            }
            return canLeavePage;
        }

        /// <summary>
        /// Each change of the search text notifies IsSearchEnabled and rebuilds the list from the
        /// cached model. The rebuild runs only when SetProperty reports a change.
        /// </summary>
        public string SearchParameterText
        {
            get
            {
                return this.searchParaText;
            }

            set
            {
                if (SetProperty(ref this.searchParaText, value))
                {
                    RaisePropertyChanged(nameof(IsSearchEnabled));
                    UpdateList(false);
                }
            }
        }

        public ICommand ClearSearchCommand
        {
            get
            {
                // Created on first read and reused after that.
                if (this.clearSearchCommand == null)
                {
                    this.clearSearchCommand = new RelayCommand(p => ClearSearch());
                }

                return this.clearSearchCommand;
            }
        }

        void ClearSearch()
        {
            // Goes through the property setter, so the unfiltered list is rebuilt.
            SearchParameterText = string.Empty;
        }

        public bool IsSearchEnabled
        {
            get { return !string.IsNullOrEmpty(this.searchParaText); }
        }



        /// <summary>
        /// Rebuilds ParaViewModelItems in this order: unhook the old items, clear the collection,
        /// reload the model if needed, build one item per visible init command, apply the search
        /// filter, hook the new items and insert them. With refreshModel false, the cached startup
        /// list and parameters are reused unless nothing is cached yet. Nothing happens when
        /// CanIgnoreRefreshView is true or when DrvLogic or TcLogic is missing.
        /// </summary>
        void UpdateList(bool refreshModel)
        {
            if (CanIgnoreRefreshView())
            {
                return;
            }

            if (DrvLogic != null && this.TcLogic != null)
            {
                // Rebuilt items start with no pending edits, so Save stays disabled until one of
                // them reports a NewValue, Transition or Disabled change.
                IsSaveEnabled = false;
                RaisePropertyChanged(nameof(IsSaveEnabled));

                // Handlers are removed from every old item and all its nested children before the
                // clear, so discarded items can no longer change IsSaveEnabled.
                foreach (StartuplistItemViewModel2 itemVM in this.ParaViewModelItems)
                {
                    AddRemoveNotification(itemVM, false);
                }

                // StoreItemsForView runs before the clear and ResumeStoredItems after the refill.
                // The pair brackets the whole rebuild, even when the list comes out empty.
                StoreItemsForView(ParaViewModelItems);

                this.ParaViewModelItems.Clear();

                this.ParaViewModelItems.Clear();

                List<StartuplistItemViewModel2> slist = new List<StartuplistItemViewModel2>();

                bool fill = true;

                // If the reload finds no commands or no parameter definitions, fill is false and
                // the list stays empty.
                if (refreshModel == true || this.startuplist == null)
                {
                    fill = RefreschModel();
                }


                if (fill == true)
                {
                    uint? id = null;
                    string slotName = null;

                    // Without a slot filter both values stay null. They are passed on only for CoE
                    // commands.
                    if (SeletedSlotVMFilter != null)
                    {
                        id = SeletedSlotVMFilter.SelectedModuleIdent;
                        slotName = SeletedSlotVMFilter.SlotName;
                    }

                    //  1. modul and 2. location filter for parameters
                    if (this.startuplist.CoEInitCmdList != null && this.startuplist.CoEInitCmdList.Count > 0)
                    {
                        // The CoE list takes precedence: SoE commands are listed only when the CoE
                        // list is null or empty. A CoE command is skipped when no parameter has
                        // its parsed Index, or when CheckParaUIVisible rejects that parameter.
                        foreach (EthernCATSlaveMailboxCoEInitCmd coeInitCmd in this.startuplist.CoEInitCmdList)
                        {
                            // Every parameter is cast to CoEDataItem for the comparison, and the
                            // first one with an equal Index wins.
                            ParaData cp = this._parameters.FirstOrDefault(p => ((CoEDataItem)p).Index == Extra.ParseHexDecStringToInt(coeInitCmd.Index));
                            if (cp == null)
                            {
                                continue;
                            }

                            bool bRes = DriveLogic.CheckParaUIVisible(cp, DrvTree, DrvData, TcLogic, IsShowOnlyCurrentChannelItems,
                                SeletedParaUIVisibleFilter, id, slotName);

                            if (bRes == false)
                            {
                                continue;
                            }

                            CoEDataItem coeItem = (CoEDataItem)cp;

                            // With a SubIndex, the item binds to the child parameter of that
                            // subindex. For example, SubIndex "2" selects the child whose SubIndex
                            // is 2. If no child matches, the top-level parameter is kept.
                            if (!string.IsNullOrEmpty(coeInitCmd.SubIndex))
                            {
                                int subIndex = Extra.ParseHexDecStringToInt(coeInitCmd.SubIndex);
                                ParaData subPd = cp.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.HasValue && ((CoEDataItem)p).SubIndex.Value == subIndex);
                                if (subPd != null)
                                {
                                    coeItem = (CoEDataItem)subPd;
                                }
                            }

                            var spLIVM = new StartuplistItemViewModel2();
                            spLIVM.Init(coeInitCmd, coeItem);
                            slist.Add(spLIVM);
                        }
                    }
                    else if (this.startuplist.SoEInitCmdList != null && this.startuplist.SoEInitCmdList.Count > 0)
                    {
                        // SoE commands are filtered by drive number. On a channel node, only
                        // commands whose DriveNo equals the channel's ChnId are shown; on any
                        // other node, only DriveNo 0. For example, a command with DriveNo 1
                        // appears under channel 1 but not on the device node.
                        int nDriveNo = 0;
                        if (DrvTree is DMInverterChannelType)
                            nDriveNo = (DrvTree as DMInverterChannelType).ChnId;

                        foreach (EthernCATSlaveMailboxSoEInitCmd soeInitCmd in this.startuplist.SoEInitCmdList)
                        {
                            if (soeInitCmd.DriveNo != nDriveNo)
                                continue;

                            // The IDN is compared with each parameter's Index after casting that
                            // parameter to SoEData.
                            SoEData sd = (SoEData)_parameters.FirstOrDefault(p => ((SoEData)p).Index == soeInitCmd.IDN);
                            if (sd == null)
                            {
                                continue;
                            }

                            // Unlike the CoE path, no slot filter is given, but the selected
                            // parameter-set and group filters are.
                            bool bRes = DriveLogic.CheckParaUIVisible(sd, DrvTree, DrvData, TcLogic, IsShowOnlyCurrentChannelItems,
                                SeletedParaUIVisibleFilter, null, null, SelectedParaSetFilter?.Enum, SelectedGroupFilter?.Enum);

                            if (bRes == false)
                            {
                                continue;
                            }

                            var spLIVM = new StartuplistItemViewModel2();
                            spLIVM.Init(soeInitCmd, sd);
                            slist.Add(spLIVM);
                        }
                    }

                    // Without search text, the whole built list is shown.
                    List<StartuplistItemViewModel2> paramList = slist;
                    if (!string.IsNullOrEmpty(this.searchParaText))
                    {
                        // The search text is used as a regular expression. Regex metacharacters
                        // typed by the user are therefore not literal, and an invalid pattern
                        // matches nothing.
                        paramList = slist.FindAll(p => this.isMach(p, this.searchParaText));

                        // Items are kept when they or any nested child match. Each kept item then
                        // loses the direct children that fail isMach, which itself checks their
                        // descendants. For example, searching "speed" keeps an item named "Speed
                        // limits" and drops a child "Torque" with no matching descendant. The
                        // while loop advances j only when nothing is removed, because RemoveAt
                        // shifts the next child into position j.
                        if (paramList != null && paramList.Count > 0)
                        {
                            foreach (var para in paramList)
                            {
                                if (para.ParaViewModelItems != null && para.ParaViewModelItems.Count > 0)
                                {
                                    int j = 0;
                                    while (j < para.ParaViewModelItems.Count)
                                    {
                                        if (!isMach(para.ParaViewModelItems[j], this.searchParaText))
                                        {
                                            para.ParaViewModelItems.RemoveAt(j);
                                        }
                                        else
                                        {
                                            j++;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only the items that end up in the list are hooked, together with their
                    // nested children.
                    foreach (StartuplistItemViewModel2 itemVM in paramList)
                    {
                        AddRemoveNotification(itemVM, true);
                    }

                    // The collection was cleared above, so inserting at 0 leaves exactly
                    // paramList, in build order.
                    this.ParaViewModelItems.InsertRange(0, paramList);
                }

                ResumeStoredItems(this.ParaViewModelItems);

                // Both properties depend on the startup list and item set that may have just
                // changed.
                RaisePropertyChanged(nameof(EnDisableAvailible));
                RaisePropertyChanged(nameof(IsTransitionEnabled));
            }
        }

        /// <summary>
        /// Tests the pattern against Index and Name, case-insensitively unless bMatchCase is set.
        /// If neither matches, it tests the children depth-first and stops at the first match.
        /// Every caller in this class uses the default flags.
        /// </summary>
        bool isMach(ParaViewModel paravm, string matchWord, bool bMatchWoleWord = false, bool bMatchCase = false)
        {
            if (paravm == null)
            {
                return false;
            }

            bool bRes = false;

            if (bMatchWoleWord)
            {
                matchWord = string.Format("\b{0}\b", matchWord);
            }

            // An invalid pattern throws ArgumentException, and a null Index or Name throws
            // ArgumentNullException, which derives from it. Both count as no match, and the
            // children are still tried afterwards.
            try
            {
                if (bMatchCase)
                {
                    bRes = System.Text.RegularExpressions.Regex.IsMatch(paravm.Index, matchWord)
                    || System.Text.RegularExpressions.Regex.IsMatch(paravm.Name, matchWord);
                }
                else
                {
                    bRes = System.Text.RegularExpressions.Regex.IsMatch(paravm.Index, matchWord, System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                        || System.Text.RegularExpressions.Regex.IsMatch(paravm.Name, matchWord, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            catch (ArgumentException)
            {
                bRes = false;
            }

            if (bRes == false && paravm.ParaViewModelItems != null && paravm.ParaViewModelItems.Count > 0)
            {
                bRes = paravm.ParaViewModelItems.FirstOrDefault(p =>
                {
                    return isMach(p, matchWord, bMatchWoleWord, bMatchCase);
                }) != null;
            }

            return bRes;
        }

        /// <summary>
        /// Subscribes or unsubscribes paravm_PropertyChanged on the node and, recursively, on all
        /// its children, so edits at any depth reach the handler. Adds and removes must be paired
        /// to keep the subscriptions balanced.
        /// </summary>
        void AddRemoveNotification(ParaViewModel paravm, bool isAdd)
        {
            if (paravm != null)
            {
                if (isAdd)
                {
                    paravm.PropertyChanged += paravm_PropertyChanged;
                }
                else
                {
                    paravm.PropertyChanged -= paravm_PropertyChanged;
                }

                if (paravm.ParaViewModelItems != null && paravm.ParaViewModelItems.Count > 0)
                {
                    foreach (ParaViewModel subVM in paravm.ParaViewModelItems)
                    {
                        AddRemoveNotification(subVM, isAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Tracks pending edits. A NewValue change on a top-level item recomputes IsSaveEnabled
        /// across all items, while a Transition or Disabled change sets it to true without
        /// recomputing. The item branch comes first because StartuplistItemViewModel2 is also a
        /// ParaViewModel and would otherwise fall into the nested-parameter branch.
        /// </summary>
        private void paravm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is StartuplistItemViewModel2)
            {
                if (e.PropertyName == "NewValue")
                {
                    // For example, items whose NewValue is empty, or equals OldValue ("05" over
                    // "05"), leave Save disabled; a single item with "07" over "05" enables it.
                    IsSaveEnabled = ParaViewModelItems.FirstOrDefault(s => !string.IsNullOrEmpty(s.NewValue) && s.NewValue != s.OldValue) != null;

                    RaisePropertyChanged(nameof(IsSaveEnabled));
                }
                else if (e.PropertyName == "Transition")
                {
                    IsSaveEnabled = true;

                    RaisePropertyChanged(nameof(IsSaveEnabled));
                }
                else if (e.PropertyName == "Disabled")
                {
                    IsSaveEnabled = true;

                    RaisePropertyChanged(nameof(IsSaveEnabled));
                }
            }
            else if (sender is ParaViewModel)
            {
                ParaViewModel pvm = sender as ParaViewModel;

                // A SetValue on a nested parameter whose top parameter is SoEData, and is not the
                // parameter itself, is forwarded. The top-level item whose ParaData equals that
                // top parameter is looked up, and TrySetNewValue is called on it.
                if (e.PropertyName == "SetValue")
                {
                    ParaData pd = pvm.ParaData != null ? pvm.ParaData.GetTopPara() : null;
                    if (pd != null && pd != pvm.ParaData && pd is SoEData)
                    {
                        //  Es handelt sich hier um einen partiellen Datensatz eines SoEInitCmd - Datensatzes
                        //  (Value muss auf dem Target-Rootpara gesetzt werden)

                        StartuplistItemViewModel2 sivm = ParaViewModelItems.FirstOrDefault(s => s.ParaData == pd);
                        sivm.TrySetNewValue();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the cached model. Returns true only when TcLogic exists, its startup list is
        /// non-null, at least one command list has entries and the offline parameter list is
        /// non-empty. A null parameter list gives false through the null-conditional comparison.
        /// The startup list field is overwritten even when the result is false.
        /// </summary>
        bool RefreschModel()
        {
            bool bRes = false;

            if (this.TcLogic != null)
            {
                this.startuplist = this.TcLogic.Startuplist;
                if (this.startuplist != null)
                {
                    if (this.startuplist.CoEInitCmdList != null && this.startuplist.CoEInitCmdList.Count > 0
                        || this.startuplist.SoEInitCmdList != null && this.startuplist.SoEInitCmdList.Count > 0)
                    {
                        // Replaced only when there are commands; otherwise the previous parameter
                        // list stays.
                        this._parameters = this.TcLogic.GetOfflineParameterlist();
                        bRes = this._parameters?.Count > 0;
                    }
                }
            }

            return bRes;
        }

        /// <summary>
        /// Recomputes the selection-dependent flags. For example, two collected items, one of them
        /// Fixed (such an item can enter the list through a selected child), give IsDeleteEnabled
        /// and CanEnDisable true. There is no single SelectedStartuplistItem then, so transitions
        /// are disabled.
        /// </summary>
        protected override void SelectedTreeNodesChanged()
        {
            List<StartuplistItemViewModel2> lslviVM2 = GetSelectedStartuplistItemVM2List();

            this.IsDeleteEnabled = lslviVM2 != null && lslviVM2.Count > 0;

            // False for an empty selection; otherwise true unless every collected item is Fixed.
            CanEnDisable = IsDeleteEnabled && !lslviVM2.All(s => s.Fixed);

            // Transitions can be edited only when exactly one item is collected and it is not
            // Fixed.
            if (lslviVM2 != null && lslviVM2.Count == 1)
            {
                SelectedStartuplistItem = lslviVM2[0];
                this.IsTransitionEnabled = !this.selStartuplistItemItem.Fixed;
            }
            else
            {
                SelectedStartuplistItem = null;
                IsTransitionEnabled = false;
            }
        }

        public StartuplistItemViewModel2 SelectedStartuplistItem
        {
            get { return selStartuplistItemItem; }
            set { SetProperty(ref this.selStartuplistItemItem, value); }
        }

        /// <summary>
        /// Each filter change rebuilds the list from the cached model without reloading it.
        /// </summary>
        protected override void IsShowOnlyCurrentChannelItemsChanged()
        {
            UpdateList(false);
        }

        protected override void IsSeletedParaUIVisibleFilterChanged()
        {
            UpdateList(false);
        }

        protected override void IsSeletedSlotVMFilterChanged()
        {
            UpdateList(false);
        }

        protected override void IsSeletedGroupVMFilterChanged()
        {
            UpdateList(false);
        }

        protected override void IsSeletedParaSetChanged()
        {
            UpdateList(false);
        }

        /// <summary>
        /// Plain auto-property that raises nothing itself; every assignment in this class is
        /// followed directly by its change notification.
        /// </summary>
        public bool IsSaveEnabled { get; set; }

        public ICommand SaveCommand { get; private set; }

        public bool IsDeleteEnabled
        {
            get
            {
                return this.isDeleteEnabled;
            }
            set
            {
                SetProperty(ref this.isDeleteEnabled, value);
            }
        }

        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// True when at least one displayed item is not Fixed. It is computed on read and notified
        /// from RefreshView and ClearupStartuplist.
        /// </summary>
        public bool IsClearupEnabled
        {
            get
            {
                if (ParaViewModelItems == null || ParaViewModelItems.Count == 0)
                {
                    return false;
                }

                return ParaViewModelItems.FirstOrDefault(s => !s.Fixed) != null;
            }
        }

        public ICommand ClearupCommand { get; private set; }

        public Visibility TransitionEditorVisibility
        {
            get { return transitionEditorVisibility; }
            set { SetProperty(ref this.transitionEditorVisibility, value); }
        }

        public ICommand ShowTransitionEditorCommand { get; private set; }
        public ICommand HideTransitionEditorCommand { get; private set; }

        /// <summary>
        /// A Fixed item still becomes the selected item, but the editor opens only for items that
        /// are not Fixed.
        /// </summary>
        private void ShowTransitionEditor(object obj)
        {
            if (obj is StartuplistItemViewModel2)
            {
                SelectedStartuplistItem = obj as StartuplistItemViewModel2;

                if (!selStartuplistItemItem.Fixed)
                {
                    TransitionEditorVisibility = Visibility.Visible;
                }
            }
        }

        public bool IsTransitionEnabled
        {
            get
            {
                return this.isTransitionEnabled;
            }
            set
            {
                SetProperty(ref this.isTransitionEnabled, value);
            }
        }

        public ICommand SaveInTargetCommand { get; private set; }

        public bool IsSaveOnTargetEnabled
        {
            get
            {
                return this.isSaveOnTargetEnabled;
            }
            set
            {
                SetProperty(ref this.isSaveOnTargetEnabled, value);
            }
        }

        void SaveStartuplistInTarget()
        {
            try
            {
                // Runs only while IsSaveOnTargetEnabled is true, and only after the user confirms
                // a warning whose default answer is No.
                if (IsSaveOnTargetEnabled)
                {
                    string message = Strings.The_startuplist_will_be_set_in + "\r\n\r\n"
                        + Strings.However_the_startuplist_will_o + "\r\n\r\n"
                        + Strings.Are_you_sure_to_do_that;

                    if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, message,
                        Name, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No))
                    {
                        // Writing to the target passes true for both target flags. An exception
                        // from the dialog or the save is shown to the user in a message.
                        SaveStartuplist(true, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Channel deaktivieren - Gibt an, ob die Nutzung des Kanals innerhalb des Startups gesetzt werden kann.
        /// </summary>
        public bool DisableChnAvailible
        {
            // Without TcLogic the option is unavailable; otherwise TcLogic decides for the current
            // tree node.
            get
            {
                if (TcLogic == null)
                {
                    return false;
                }

                return TcLogic.CanDisableChnStartuplist(DrvTree);
            }
        }

        public bool IsChnDisabled
        {
            get
            {
                // The && evaluates the cast only when disabling is available, so DrvTree is cast
                // to a channel type only in that case.
                return DisableChnAvailible && ((DMInverterChannelType)DrvTree).IsChnDisabled;
            }
            set
            {
                this.SetChnDisabled(value);
            }
        }

        /// <summary>
        /// Changes the channel-disabled state only when the option is available and the value
        /// differs from the current one. With pending edits the user chooses: Yes saves first, No
        /// changes the channel without saving, and Cancel aborts. The final notification runs on
        /// every path, so a bound checkbox returns to the actual state when nothing changed.
        /// </summary>
        void SetChnDisabled(bool value)
        {
            if (DisableChnAvailible == true && TcLogic != null)
            {
                DMInverterChannelType chnItem = (DMInverterChannelType)DrvTree;
                if (chnItem.IsChnDisabled != value)
                {
                    bool bSaveResult = false;
                    bool confirmed = true;

                    if (IsSaveEnabled)
                    {
                        string message = string.Format(Strings.Save_the_modifications_in_addi, value ? Strings.disable : Strings.enable_1);

                        MessageBoxResult res =
                            MessageBox.Show(Application.Current.MainWindow, message, Name, MessageBoxButton.YesNoCancel);

                        confirmed = res != MessageBoxResult.Cancel;
                        if (confirmed)
                        {
                            bSaveResult = (res == MessageBoxResult.Yes);
                            if (bSaveResult)
                            {
                                // This save raises no fieldbus notification; that notification is
                                // raised below only if the channel change also succeeds.
                                SaveStartuplist(false, false, false);
                            }
                        }
                    }

                    // For example, with edits and the answer Yes, a successful change raises both
                    // notifications; with the answer No, only the data-content one.
                    if (confirmed && TcLogic.DisableChnStartuplist(chnItem, value))
                    {
                        DrvLogic.NotifyDataContentChanged(DrvTree);

                        if (bSaveResult)
                        {
                            DrvLogic.NotifyFieldbusConnectivityChanged(DrvTree);
                        }
                    }
                }
            }

            OnPropertyChanged("IsChnDisabled");
        }

        public ICommand SetIsChnDisabledCommand { get; private set; }

        /// <summary>
        /// True when the cached startup list has any CoE or SoE command; false before the first
        /// load.
        /// </summary>
        public bool EnDisableAvailible
        {
            get
            {
                if (startuplist == null)
                {
                    return false;
                }

                if (startuplist.CoEInitCmdList != null && startuplist.CoEInitCmdList.Count > 0)
                {
                    return true;
                }
                if (startuplist.SoEInitCmdList != null && startuplist.SoEInitCmdList.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        public bool CanEnDisable
        {
            get
            {
                return this.canEnDisable;
            }
            set
            {
                this.SetProperty(ref this.canEnDisable, value);
            }
        }

        public ICommand EnDisableCommand
        {
            get
            {
                if (this.enDisableCommand == null)
                {
                    this.enDisableCommand = new RelayCommand(p => EnDisableStartupItems());
                }

                return this.enDisableCommand;
            }
        }

        /// <summary>
        /// Toggles each collected non-fixed item independently, so a mixed selection swaps states:
        /// an enabled item and a disabled item become disabled and enabled. Each toggle that raises
        /// a Disabled change enables Save through paravm_PropertyChanged.
        /// </summary>
        void EnDisableStartupItems()
        {
            if (startuplist != null)
            {
                List<StartuplistItemViewModel2> lslviVM2 = GetSelectedStartuplistItemVM2List();
                if (lslviVM2 != null && lslviVM2.Count() > 0)
                {
                    foreach (StartuplistItemViewModel2 item in lslviVM2)
                    {
                        if (!item.Fixed)
                        {
                            item.Disabled = !item.Disabled;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same toggle for a single item; a null or Fixed item is left unchanged.
        /// </summary>
        void EnDisableStartupItem(StartuplistItemViewModel2 item)
        {
            if (item != null && !item.Fixed)
            {
                item.Disabled = !item.Disabled;
            }
        }

        /// <summary>
        /// Copies each edited value into its init command, then has TcLogic save the startup list
        /// with the given target flags, and optionally raises the fieldbus connectivity
        /// notification. The TcLogic save runs even when no value was edited. Nothing happens
        /// without a cached startup list or TcLogic.
        /// </summary>
        internal void SaveStartuplist(bool bSetInitCmdsOnTarget = false, bool bAddInitCmdsToTargetConfiguration = false, bool bRaiseNofification = true)
        {
            if (startuplist != null && TcLogic != null)
            {
                //  Store changed values and transitions
                foreach (StartuplistItemViewModel2 startlistItemVM in ParaViewModelItems)
                {
                    // Only non-empty values that differ from the original are written, converted
                    // from a hex string to a byte array.
                    if (!string.IsNullOrEmpty(startlistItemVM.NewValue) && startlistItemVM.NewValue != startlistItemVM.OldValue)
                    {
                        if (startlistItemVM.CoEInitCmd != null)
                        {
                            // A CoE command matches when its SubIndex equals the item's, an empty
                            // or missing SubIndex on both counting as equal. SubIndex is compared
                            // as text, while Index is compared as a number.
                            EthernCATSlaveMailboxCoEInitCmd coeInitCmd = this.startuplist.CoEInitCmdList.FirstOrDefault
                                (c => !string.IsNullOrEmpty(c.Index) && !string.IsNullOrEmpty(startlistItemVM.CoEInitCmd.Index)
                                && Extra.ParseHexDecStringToInt(c.Index) == Extra.ParseHexDecStringToInt(startlistItemVM.CoEInitCmd.Index)
                                && (c.SubIndex ?? string.Empty) == (startlistItemVM.CoEInitCmd.SubIndex ?? string.Empty));
                            if (coeInitCmd != null && coeInitCmd.Data != null)
                            {
                                // For CoE the bytes go into Data.Value; for SoE they replace Data
                                // itself.
                                coeInitCmd.Data.Value = Extra.ConvertHexBinaryStringToByteArr(startlistItemVM.NewValue);
                            }
                        }
                        else if (startlistItemVM.SoEInitCmd != null)
                        {
                            // SoE commands are matched by IDN and drive number.
                            EthernCATSlaveMailboxSoEInitCmd soeInitCmd = this.startuplist.SoEInitCmdList.FirstOrDefault
                                (c => c.IDN == startlistItemVM.SoEInitCmd.IDN && c.DriveNo == startlistItemVM.SoEInitCmd.DriveNo);
                            if (soeInitCmd != null && soeInitCmd.Data != null)
                            {
                                soeInitCmd.Data = Extra.ConvertHexBinaryStringToByteArr(startlistItemVM.NewValue);
                            }
                        }
                    }
                }

                TcLogic.SaveStartuplist(bSetInitCmdsOnTarget, bAddInitCmdsToTargetConfiguration);

                if (bRaiseNofification)
                {
                    DrvLogic.NotifyFieldbusConnectivityChanged(DrvTree);
                }
            }
        }

        void DeleteStartuplistItems()
        {
            if (startuplist != null)
            {
                // Asks for confirmation only when something deletable was collected, and deletes
                // only on Yes.
                List<StartuplistItemViewModel2> lslviVM2 = GetSelectedStartuplistItemVM2List();
                if (lslviVM2 != null && lslviVM2.Count() > 0)
                {
                    if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow,
                        Strings.Are_you_sure_to_delete_the_sel, Name, MessageBoxButton.YesNo))
                    {
                        deleteItems(lslviVM2);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the items to act on. A top-level item counts through its own selection only if
        /// all of these hold: it is not Fixed; no item with the same CoE Index and SubIndex
        /// (compared as text), or the same SoE IDN and DriveNo, is already present; and, for SoE,
        /// its IDN is not 1, 2, 32 or the IDN of "P-0-0010". An item not added that way is still
        /// added when any nested child is selected, with no Fixed or duplicate check on that path.
        /// </summary>
        List<StartuplistItemViewModel2> GetSelectedStartuplistItemVM2List()
        {
            List<StartuplistItemViewModel2> lslviVM2 = new List<StartuplistItemViewModel2>();

            foreach (StartuplistItemViewModel2 p in this.ParaViewModelItems)
            {
                if (p.IsSelected)  //  CoE      //  SoE --- fixed by now: --> P-X-0001, P-X-0002, P-X-0032
                {
                    if (p != null && p.Fixed != true)
                    {
                        if (p.CoEInitCmd != null)
                        {
                            if (lslviVM2.FirstOrDefault(s => s.CoEInitCmd.Index == p.CoEInitCmd.Index && s.CoEInitCmd.SubIndex == p.CoEInitCmd.SubIndex) == null)
                            {
                                lslviVM2.Add(p);
                                continue;
                            }
                        }
                        else if (p.SoEInitCmd != null && p.SoEInitCmd.IDN != 1 && p.SoEInitCmd.IDN != 2 && p.SoEInitCmd.IDN != 32
                            && p.SoEInitCmd.IDN != SoE.GetIDNfromStr("P-0-0010"))
                        {
                            if (lslviVM2.FirstOrDefault(s => s.SoEInitCmd.IDN == p.SoEInitCmd.IDN && s.SoEInitCmd.DriveNo == p.SoEInitCmd.DriveNo) == null)
                            {
                                lslviVM2.Add(p);
                                continue;
                            }
                        }
                    }
                }

                // Reached both by unselected items and by selected items rejected above.
                if (p.ParaViewModelItems.Count > 0)
                {
                    bool bIsSelected = false;
                    foreach (ParaViewModel pvm in p.ParaViewModelItems)
                    {
                        checkStartuplistItemChildren(pvm.ParaViewModelItems, pvm, ref bIsSelected);
                    }

                    if (bIsSelected == true)
                    {
                        lslviVM2.Add(p);
                    }
                }
            }

            return lslviVM2;
        }

        /// <summary>
        /// Depth-first search that sets bIsSelected from each visited node. Once it is true, every
        /// further call returns at once, so the first selected node found ends the search.
        /// </summary>
        void checkStartuplistItemChildren(SortableObservableCollection<ParaViewModel> paras, ParaViewModel parent, ref bool bIsSelected)
        {
            if (bIsSelected)
            {
                return;
            }

            bIsSelected = parent.IsSelected;

            foreach (ParaViewModel sp in parent.ParaViewModelItems)
            {
                checkStartuplistItemChildren(parent.ParaViewModelItems, sp, ref bIsSelected);
            }
        }

        void ClearupStartuplist()
        {
            if (startuplist != null)
            {
                // Offers every non-fixed item that carries a CoE or SoE command for deletion.
                // deleteItems may still keep some that TcLogic reports as not deletable.
                List<StartuplistItemViewModel2> slviVM = new List<StartuplistItemViewModel2>();

                var all = ParaViewModelItems.Where(item => !item.Fixed && (item.SoEInitCmd != null || item.CoEInitCmd != null));

                slviVM.AddRange(all);

                if (slviVM != null && slviVM.Count() > 0)
                {
                    if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow,
                        Strings.Are_you_sure_to_delete_all_non, Name, MessageBoxButton.YesNo))
                    {
                        deleteItems(slviVM.ToList());
                        RaisePropertyChanged("IsClearupEnabled");
                    }
                }
            }
        }

        /// <summary>
        /// Removes each item from both the model and the view when its command is found and TcLogic
        /// allows the deletion. If anything was removed, it saves once, with no target flags and no
        /// fieldbus notification. Like the list build, it works on the CoE list when that has
        /// entries and on the SoE list otherwise. The CoE lookup compares Index and SubIndex as
        /// exact strings.
        /// </summary>
        void deleteItems(List<StartuplistItemViewModel2> deletingStartuplistItems)
        {
            int nRemoved = 0;

            if (this.startuplist.CoEInitCmdList != null && this.startuplist.CoEInitCmdList.Count > 0)
            {
                foreach (StartuplistItemViewModel2 selItem in deletingStartuplistItems)
                {
                    EthernCATSlaveMailboxCoEInitCmd ici = this.startuplist.CoEInitCmdList.Find(
                        s => s.Index == selItem.CoEInitCmd.Index && s.SubIndex == selItem.CoEInitCmd.SubIndex);
                    if (ici != null && TcLogic.CheckIfInitCmdDeleteable(ici))
                    {
                        this.startuplist.CoEInitCmdList.Remove(ici);
                        this.ParaViewModelItems.Remove(selItem);
                        nRemoved++;
                    }
                }
            }
            else if (this.startuplist.SoEInitCmdList != null && this.startuplist.SoEInitCmdList.Count > 0)
            {
                foreach (StartuplistItemViewModel2 selItem in deletingStartuplistItems)
                {
                    EthernCATSlaveMailboxSoEInitCmd sici = this.startuplist.SoEInitCmdList.Find(
                        s => s.IDN == selItem.SoEInitCmd.IDN && s.DriveNo == selItem.SoEInitCmd.DriveNo);
                    // For SoE, the deletability check is given the item's own command object,
                    // which was matched by IDN and DriveNo.
                    if (sici != null && TcLogic.CheckIfInitCmdDeleteable(selItem.SoEInitCmd))
                    {
                        this.startuplist.SoEInitCmdList.Remove(sici);
                        this.ParaViewModelItems.Remove(selItem);
                        nRemoved++;
                    }
                }
            }

            if (nRemoved > 0)
            {
                TcLogic.SaveStartuplist(false, false);
            }
        }

        /// <summary>
        /// Maps a column header to a sort key; unknown headers leave the order unchanged. The Index
        /// and Name sorts pass isParaCompatible true, so nested child lists are sorted as well;
        /// Transition and CompleteAccess sort only the top level.
        /// </summary>
        protected override void sort(string header, ListSortDirection direction)
        {
            switch (header)
            {
                case "Index":
                    // Sorts by SortIndex rather than by the displayed index text.
                    sort(ParaViewModelItems, vm => vm.SortIndex, direction, true);
                    break;

                case "Name":
                    sort(ParaViewModelItems, vm => vm.Name, direction, true);
                    break;

                case "Transition":
                    sort(ParaViewModelItems, vm => vm.Transition, direction, false);
                    break;

                case "CompleteAccess":
                    sort(ParaViewModelItems, vm => vm.CompleteAccess, direction, false);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sorts the list ascending or descending by the key and, when isParaCompatible is true,
        /// then hands each item's child list on for sorting. A null or empty list is left as it is.
        /// </summary>
        void sort<TKey>(SortableObservableCollection<StartuplistItemViewModel2> list,
            Func<StartuplistItemViewModel2, TKey> func, ListSortDirection direction, bool isParaCompatible = false)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            if (direction == ListSortDirection.Ascending)
            {
                list.Sort(func);
            }
            else
            {
                list.SortDescending(func);
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].ParaViewModelItems != null && isParaCompatible)
                {
                    sort(list[i].ParaViewModelItems, p => func.Method, direction);
                }
            }
        }
    }
}
