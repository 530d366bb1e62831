/*
 * Drives the advanced connectivity tab for one drive, inverter device or inverter channel. It
 * hosts a set of page view models (slots, startup list, process data, parameters and device
 * commands, plus nameplate and probe unit pages for channels), keeps filter lists for slots,
 * parameter groups and parameter sets, and pushes each filter selection down to those pages. Init
 * builds the pages, initialises the visible ones, fills the filter lists and subscribes to slot,
 * fieldbus and power-setting events. Those events, the link dialogs and the scaling switch all
 * lead to RefreshView, which rebuilds stale slot filters, re-announces the link properties and
 * refreshes only the current page. Export, import and compare run through file or modal dialogs on
 * top of the drive logic.
 */
using System;
using System.Windows;
using System.IO;
using System.Text.RegularExpressions;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using CalreTra.TcBaseData;
using System.Windows.Input;
using static CalreTra.TcDriveManagerLib.DriveLogic;
using System.Threading.Tasks;
using System.Linq;
using CalreTra.TcDriveManagerUI.Views;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ConnectivityViewModel : ConnectivityBaseViewModel
    {
        private Visibility paraGroupVMFiltersVisibility = Visibility.Collapsed;
        private ObservableCollection<TextValueFilter> paraGroupFilters = new ObservableCollection<TextValueFilter>();
        private Visibility paraSetFiltersVisibility = Visibility.Collapsed;
        private ObservableCollection<TextValueFilter> parameterSetFilters = new ObservableCollection<TextValueFilter>();
        /// <summary>
        /// Starts true so the filter options show until RefreshView finds the nameplate or probe
        /// unit page selected.
        /// </summary>
        private bool isOptionsVisible = true;
        private Visibility slotVMFiltersVisibility = Visibility.Collapsed;
        private ObservableCollection<SlotUIVisibleFilter> slotNameFilters = new ObservableCollection<SlotUIVisibleFilter>();
        private bool isExportEnabled;
        private ICommand exportCommand;
        private ImportDriveViewModel importDriveVM;
        private bool isImportEnabled;
        private ICommand importCommand;
        private ICommand compareCommand;
        /// <summary>
        /// Mirrors the checkbox bound to UseDicScaling; it reaches TcLogic only when
        /// SetUseDicScalingCommand runs, not when the property is set.
        /// </summary>
        private bool useDicScaling = true;

        /// <summary>
        /// Builds the page list right away with no parent, so the pages exist before Init is
        /// called.
        /// </summary>
        public ConnectivityViewModel() : this(null)
        {
            InitPages();
        }

        public ConnectivityViewModel(DMBaseViewModel parentVM)
            : base(parentVM, CalreTra.TcDriveManagerUI.Culture.Strings.Advanced)
        {
            Symbol = Resources.PictureDb.GetXamlPic("Advanced");
            // The three options are added in this order, so the first entry offered is writable
            // and read-only together.
            this.ParaUIVisibleFilterOptions = new ObservableCollection<ParaUIVisibleFilterOption>();
            ParaUIVisibleFilterOptions.Add(ParaUIVisibleFilterOption.WritableAndReadOnly);
            ParaUIVisibleFilterOptions.Add(ParaUIVisibleFilterOption.OnlyWritable);
            ParaUIVisibleFilterOptions.Add(ParaUIVisibleFilterOption.OnlyReadOnly);

            // The async lambdas await their tasks, but the command itself does not wait for the
            // dialog or refresh to finish.
            LinkIoItemCommand = new RelayCommand(async p => { await LinkTcIoItem(); });
            LinkNcItemCommand = new RelayCommand(async p => { await LinkTcNcItem(); });
            RefreshViewCommand = new RelayCommand(async p => { await RefreshView(); });
            PowersupplyAxisConnectCommand = new RelayCommand(p => { PowersupplyAxisConnect(); });
            SetUseDicScalingCommand = new RelayCommand(async p => { await SetUseDicScaling(); });
        }

        private async Task LinkTcNcItem()
        {
            // The same check that the view binds to for enabling the command guards the call, so
            // invoking the command while it is disabled does nothing.
            if (IsLinkNcItemCommandEnabled)
            {
                LinkWithNcItemViewModel linkWithNcItemVM = new LinkWithNcItemViewModel(TcLogic, DrvTree);
                Window win = new Window();
                LinkWithNcItemView uiView = new LinkWithNcItemView();
                uiView.DataContext = linkWithNcItemVM;
                win.Content = uiView;
                win.Title = CalreTra.TcDriveManagerUI.Culture.Strings.Link_with_NCCNC_item;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Owner = Application.Current.MainWindow;
                win.SizeToContent = SizeToContent.WidthAndHeight;
                // Hands the view model its own window before ShowDialog, because ShowDialog blocks
                // until the dialog closes.
                linkWithNcItemVM.SelfAsDialog = win;
                win.ShowDialog();
                // Runs after the modal dialog closes, so any link made in it shows in the IO/NC
                // path properties.
                await RefreshView();
            }
        }

        private async Task LinkTcIoItem()
        {
            // Only drives and inverter devices can open this dialog; for inverter channels or
            // other tree nodes the command does nothing.
            if (DrvTree is TcDMDrive || DrvTree is DMInverterTypeDevice)
            {
                LinkWithIoItemViewModel linkWithIoItemVM = new LinkWithIoItemViewModel(DrvLogic, TcLogic, DrvTree);
                Window win = new Window();
                LinkWithIoItemView uiView = new LinkWithIoItemView();
                uiView.DataContext = linkWithIoItemVM;
                win.Content = uiView;
                win.Title = CalreTra.TcDriveManagerUI.Culture.Strings.Link_with_IO_item;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Owner = Application.Current.MainWindow;
                win.SizeToContent = SizeToContent.WidthAndHeight;
                linkWithIoItemVM.SelfAsDialog = win;
                win.ShowDialog();
                await RefreshView();
            }
        }

        /// <summary>
        /// Adds the pages in a fixed order. The nameplate page is added only for inverter channels,
        /// and the probe unit page only when TcLogic also reports support for that channel. The
        /// parameter list is always the page shown first.
        /// </summary>
        protected override void InitPages()
        {
            PageViewModels.Add((SlotsConfig = new SlotsConfigViewModel(this)));
            PageViewModels.Add((Startuplist = new StartuplistViewModel2(this)));
            PageViewModels.Add((ProcessDatalist = new ProcessDataViewModel(this)));
            PageViewModels.Add((Parameterlist = new ParameterlistViewModel(this, ParameterlistViewModel.ParameterSourceMode.SelfSupply)));
            PageViewModels.Add((DeviceCommandsList = new DriveCommandsViewModel(this)));
            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                PageViewModels.Add((ElectronicDataSheet = new ElectronicNameplateViewModel(this)));
                if (TcLogic != null && TcLogic.IsProbeUnitSupported(DrvTree))
                {
                    PageViewModels.Add((ProbeUnitDetailCol = new ProbeUnitDetailCollVieModel(this)));
                }
            }
            CurrentPageViewModel = Parameterlist;
        }

        /// <summary>
        /// base.Init must run first because everything below reads DrvData, DrvTree, TcLogic and
        /// DrvLogic, which it sets up. Pages are built again here so the channel-only pages can see
        /// the now-known tree node.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            InitPages();

            // True only for an axis module whose product revision matches the AX5xxx pattern and
            // whose tree node is not an inverter channel; in that case the process data page is
            // hidden.
            bool isAx2kModuleProcessData = Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) && !(DrvTree is DMInverterChannelType) && DrvData.IsAxisModule;
            foreach (IPageViewModel pageVM in PageViewModels)
            {
                if (pageVM is ProcessDataViewModel)
                {
                    pageVM.Visibility = isAx2kModuleProcessData ? Visibility.Collapsed : Visibility.Visible;
                }
                // Visibility is checked after the process data page has been set, so a hidden
                // process data page is never initialised.
                if ((pageVM.Visibility == Visibility.Visible) && pageVM is ConnectivityBaseViewModel)
                {
                    (pageVM as ConnectivityBaseViewModel).Init(driveLogic, driveTree);
                }
            }

            // Each Init call adds these handlers once more. Slot content changes only rebuild the
            // slot filters; they do not refresh the page.
            if (TcLogic != null && TcLogic.SlotsManager != null)
            {
                TcLogic.SlotsManager.ContentChanged += SlotsManager_ContentChanged;
            }

            if (TcLogic != null && TcLogic.ParaManager != null)
            {
                // Both filter lists need the parameter manager, and InitResetParasetFilters does
                // not check TcLogic itself, so this guard is what keeps it from running with no
                // TcLogic.
                InitResetParasetFilters();
                InitResetParaGroupFilters();
            }

            if (DrvLogic != null)
            {
                DrvLogic.FieldbusConnectivityChanged += DrvLogic_FieldbusConnectivityChanged;
                DrvLogic.PowerSettingsChanged += DrvLogic_PowerSettingsChanged;
            }

        }

        /// <summary>
        /// The handler passes its work to DispatchIfNecessary as an async lambda, so the refresh is
        /// not awaited by whoever raised the event.
        /// </summary>
        private void DrvLogic_PowerSettingsChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                if (sender is IDriveTree)
                {
                    TcDMDrive drive = IDriveTreeHelper.GetRootDMDrive(sender as IDriveTree);
                    // Refreshes only when this view's drive needs DC link settings and the
                    // sender's root drive is the same object as DrvData, so power changes on other
                    // drives are ignored.
                    if (DrvData.NeedDCLinkSettings && DrvData == drive)
                    {
                        await RefreshView();
                    }
                }
            });
        }

        private void SlotsManager_ContentChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                await RefreshSlotVMFilters(TcDMRefreshMode.Normal);
            });
        }

        private void DrvLogic_FieldbusConnectivityChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                // Reacts when the event comes from any of the three objects this view wraps, so a
                // change raised on the reference, the tree node or the data object triggers a
                // refresh.
                if (sender == DrvRef || sender == DrvTree || sender == DrvData)
                {
                    await RefreshView();
                }
            });
        }

        /// <summary>
        /// Returns false without doing anything when the base says the refresh can be skipped or no
        /// drive logic is set, and also when anything below throws, since the catch swallows the
        /// error. A current page that is not a ConnectivityBaseViewModel makes the cast null, and
        /// the call on it throws, which also ends in false.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null) { return false; }
                // Options are hidden while the nameplate or probe unit page is current. If neither
                // page exists and no page is current, both sides are null and the options are
                // hidden too.
                IsOptionsVisible = !(CurrentPageViewModel == ElectronicDataSheet || CurrentPageViewModel == this.ProbeUnitDetailCol);

                // Slot filters are checked before the notifications and the page refresh, so the
                // page sees an up-to-date filter list.
                await RefreshSlotVMFilters(eRequestMode);

                base.RaisePropertyChanged("IoItemPathName");
                base.RaisePropertyChanged("NcItemPathName");
                base.RaisePropertyChanged("LinkedNcCncAxisName");
                base.RaisePropertyChanged("IsLinkNcItemCommandEnabled");
                if (CurrentPageViewModel != null)
                {
                    await (CurrentPageViewModel as ConnectivityBaseViewModel).RefreshView(eRequestMode);
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Same guard and error handling as RefreshView, but only the current page downloads; other
        /// pages are not touched.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null) { return false; }
                if (CurrentPageViewModel != null)
                {
                    await (CurrentPageViewModel as DMBaseViewModel).Download();
                }
                return true;
            }
            catch { }
            return false;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Re-announces the link properties only for the status properties this view shows. For
            // example, channel 0 reacts to LinkedTcNcItemPathChnA and channel 1 to
            // LinkedTcNcItemPathChnB, while every node reacts to IsTcIoItemLinked.
            if (CanIgnoreRefreshView() || tcDMDriveStatus == null) { return; }

            bool bDone = statusProp == "IsTcIoItemLinked";
            if (!bDone && DrvTree is DMInverterChannelType)
            {
                int chnID = (DrvTree as DMInverterChannelType).ChnId;
                bDone = (statusProp == "LinkedTcNcItemPathChnA" && chnID == 0) || (statusProp == "LinkedTcNcItemPathChnB" && chnID == 1);
            }

            if (bDone)
            {
                base.RaisePropertyChanged("IoItemPathName");
                base.RaisePropertyChanged("NcItemPathName");
                base.RaisePropertyChanged("LinkedNcCncAxisName");
                base.RaisePropertyChanged("IsLinkNcItemCommandEnabled");
            }
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Refreshes the slots page first, then compares filters with slots both ways. It returns
        /// true when there are no filters, when a filter with an ident has no matching slot, or
        /// when a slot with an ident has no matching filter. With filters present but no slot
        /// groups it returns false, and any exception also yields false.
        /// </summary>
        private async Task<bool> ShouldResetSlotVMFilters(TcDMRefreshMode eRequestMode)
        {
            try
            {
                await SlotsConfig.RefreshView(eRequestMode);

                if (SlotVMFilters == null || SlotVMFilters.Count == 0) { return true; }

                foreach (SlotGroupViewModel slotGroupVM in SlotsConfig.SlotGroupVMs)
                {
                    foreach (SlotUIVisibleFilter slotFilter in SlotVMFilters)
                    {
                        // A filter whose module ident has no slot of the same name and ident in
                        // any group forces a rebuild; names compare case-insensitively. Filters
                        // with no ident, such as the default, are skipped.
                        if (slotFilter.SelectedModuleIdent.HasValue && SlotsConfig.SlotGroupVMs.SelectMany(g => g.SlotVMs).FirstOrDefault(s => (s.SelectedModuleIdent == slotFilter.SelectedModuleIdent && string.Compare(s.Name, slotFilter.SlotName, true) == 0)) == null)
                        { return true; }
                    }
                    // A slot with a module ident but no filter of the same name (case-insensitive)
                    // and ident means a module was added, so the list is rebuilt.
                    foreach (SlotViewModel slotvm in slotGroupVM.SlotVMs)
                    {
                        if (slotvm.SelectedModuleIdent.HasValue && SlotVMFilters.FirstOrDefault(s => ( s.SelectedModuleIdent == slotvm.SelectedModuleIdent && string.Compare(s.SlotName, slotvm.Name, true) == 0)) == null)
                        { return true; }
                    }
                }

                return false;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The default filter always comes first. Then one filter is added for each slot with a
        /// module ident, skipping pairs already present. Two slots named "Slot1" and "slot1" with
        /// the same ident give one filter, because names compare case-insensitively. Slots with no
        /// ident get no filter.
        /// </summary>
        private void InitResetSlotVMFilters()
        {
            // The filter bar shows only when there is at least one slot group, even if no slot has
            // a module ident.
            SlotVMFiltersVisibility = (SlotsConfig.SlotGroupVMs != null && SlotsConfig.SlotGroupVMs.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
            SlotVMFilters.Clear();
            SlotVMFilters.Add(DefaultSlotVMFilter);
            if (SlotsConfig.SlotGroupVMs != null)
            {
                foreach (SlotGroupViewModel slotGroupVM in SlotsConfig.SlotGroupVMs)
                {
                    foreach (SlotViewModel slotvm in slotGroupVM.SlotVMs)
                    {
                        if (slotvm.SelectedModuleIdent.HasValue && SlotVMFilters.FirstOrDefault(s => ( s.SelectedModuleIdent == slotvm.SelectedModuleIdent && string.Compare(s.SlotName, slotvm.Name, true) == 0 )) == null)
                        {
                            SlotVMFilters.Add(new SlotUIVisibleFilter()
                            {
                                SlotName = slotvm.Name,
                                SetlectedModuleName = slotvm.SetlectedModuleName,
                                SelectedModuleIdent = slotvm.SelectedModuleIdent
                            });
                        }
                    }
                }
            }
            // A rebuild always resets the selection to the default, so a slot filter the user
            // picked earlier is lost.
            SeletedSlotVMFilter = DefaultSlotVMFilter;
        }

        private async Task RefreshSlotVMFilters(TcDMRefreshMode eRequestMode)
        {
            // Short-circuits when the slots page was never built, so ShouldResetSlotVMFilters
            // never runs on a null SlotsConfig.
            if(SlotsConfig != null && await ShouldResetSlotVMFilters(eRequestMode))
            {
                InitResetSlotVMFilters();
            }
        }

        /// <summary>
        /// Puts the default filter first, then one filter per distinct group enum, using text in
        /// the current culture. Groups with an enum already in the list are skipped. The selection
        /// always returns to the default, even when no groups exist.
        /// </summary>
        private void InitResetParaGroupFilters()
        {
            if(TcLogic != null && TcLogic.ParaManager != null)
            {
                List<EnumInfoType> gEnums = TcLogic.GetParameterGroups();
                ParaGroupVMFiltersVisibility = (gEnums != null && gEnums.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                ParaGroupVMFilters.Clear();
                ParaGroupVMFilters.Add(DefaultGroupVMFilter);
                if (gEnums != null && gEnums.Count > 0)
                {
                    foreach (EnumInfoType gEnumInfo in gEnums)
                    {
                        // The default filter is skipped here when its Enum is null, so it never
                        // blocks a real group.
                        if (ParaGroupVMFilters.FirstOrDefault(s => ( s.Enum != null && s.Enum.Value == gEnumInfo.Enum)) == null)
                        {
                            ParaGroupVMFilters.Add(new TextValueFilter()
                            {
                                Text = gEnumInfo.Text.GetCultureName(TcLogic.CurrentCulture.LCID),
                                Enum = (int)gEnumInfo.Enum
                            });
                        }
                    }
                }

                SelectedGroupFilter = DefaultGroupVMFilter;
            }
           
        }

        public Visibility ParaGroupVMFiltersVisibility
        {
            get { return paraGroupVMFiltersVisibility; }
            set { this.SetProperty(ref paraGroupVMFiltersVisibility, value, "ParaGroupVMFiltersVisibility"); }
        }

        public ObservableCollection<TextValueFilter> ParaGroupVMFilters
        {
            get { return paraGroupFilters; }
        }

        /// <summary>
        /// Each filter hook below copies the selection from this container to every page that is a
        /// ConnectivityBaseViewModel. Pages of other types never receive it.
        /// </summary>
        protected override void IsSeletedGroupVMFilterChanged()
        {
            foreach (IPageViewModel pageVM in PageViewModels)
            {
                if (pageVM is ConnectivityBaseViewModel)
                {
                    (pageVM as ConnectivityBaseViewModel).SelectedGroupFilter = SelectedGroupFilter;
                }
            }
        }

        /// <summary>
        /// Needs TcLogic to be non-null. For sets [0, 1] the list becomes "Parameter set 0",
        /// "Parameter set 1" and then the default, with set 0 selected. For the single set [2] only
        /// "Parameter set 2" is added and selected, with no default. With no sets the list stays
        /// empty and the earlier selection is left as it was.
        /// </summary>
        private void InitResetParasetFilters()
        {
            List<int> paraSets = TcLogic.GetParameterSets();
            ParaSetFiltersVisibility = (paraSets != null && paraSets.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
            this.parameterSetFilters.Clear();
            if (paraSets != null && paraSets.Count > 0)
            {
                foreach (int nParaset in paraSets)
                {
                    if (parameterSetFilters.FirstOrDefault(s => (s.Enum != null && s.Enum.Value == nParaset)) == null)
                    {
                        parameterSetFilters.Add(new TextValueFilter()
                        {
                            Text = string.Format("Parameter set {0}", nParaset),
                            Enum = nParaset,
                        });
                    }
                }
                // The default entry is added last and only when there is more than one set, so it
                // is never the initial selection.
                if(paraSets.Count > 1)
                {
                    parameterSetFilters.Add(DefaultParasetFilter);
                }
                // Safe only inside this branch, where at least one set was added.
                SelectedParaSetFilter = parameterSetFilters[0];
            }
        }

        public Visibility ParaSetFiltersVisibility
        {
            get { return paraSetFiltersVisibility; }
            set { this.SetProperty(ref paraSetFiltersVisibility, value, "ParaSetFiltersVisibility"); }
        }

        public ObservableCollection<TextValueFilter> ParameterSetFilters
        {
            get { return parameterSetFilters; }
        }

        protected override void IsSeletedParaSetChanged()
        {
            foreach (IPageViewModel pageVM in PageViewModels)
            {
                if (pageVM is ConnectivityBaseViewModel)
                {
                    (pageVM as ConnectivityBaseViewModel).SelectedParaSetFilter = SelectedParaSetFilter;
                }
            }
        }

        public bool IsOptionsVisible
        {
            get { return isOptionsVisible; }
            set { this.SetProperty(ref isOptionsVisible, value, "IsOptionsVisible"); }
        }

        /// <summary>
        /// Resolves the IO path from whatever object holds the link: a channel's own TcLink, the
        /// device data's TcLink for an inverter device, or the drive's TcLink for a drive. Returns
        /// an empty string when there is no link or the node is of another type.
        /// </summary>
        public string IoItemPathName
        {
            get
            {
                if (DrvTree is DMInverterChannelType)
                {
                    DMInverterChannelType chnType = DrvTree as DMInverterChannelType;
                    if (chnType.TcLink != null)
                    {
                        return chnType.TcLink.IoItemPathName;
                    }
                }
                else if (DrvTree is DMInverterTypeDevice)
                {
                    if (DrvData.TcLink != null)
                    {
                        return DrvData.TcLink.IoItemPathName;
                    }
                }
                else if (DrvTree is TcDMDrive)
                {
                    TcDMDrive drive = DrvTree as TcDMDrive;
                    if (drive.TcLink != null)
                    {
                        return drive.TcLink.IoItemPathName;
                    }
                }
                return string.Empty;
            }
        }

        public Visibility CanHasLinkedNcItemVisibility
        {
            // Only inverter channels can show a linked NC item, which matches NcItemPathName
            // returning a value only for channels.
            get { return DrvTree is DMInverterChannelType ? Visibility.Visible : Visibility.Collapsed; }
        }        

        public Visibility PowersupplyAxisConnectionVisibility
        {
            get
            {
                // Shown only for a power supply that is not also an axis module, has a TcLink, and
                // whose product revision matches the AX8xxx or AMP8xxx pattern.
                return (DrvData != null
                    && DrvData.IsPowerSupply
                    && !DrvData.IsAxisModule
                    && DrvData.TcLink != null
                    && (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx)
                    || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx))) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ICommand PowersupplyAxisConnectCommand
        {
            get; private set;
        }

        /// <summary>
        /// Applies the cross-communication setting first and only then asks whether to show the
        /// result; Cancel leaves the setting applied.
        /// </summary>
        private void PowersupplyAxisConnect()
        {
            if (DrvLogic != null && DrvRef != null)
            {
                DrvLogic.SetEtherCATCrossCommunication(this.DrvRef);
                string promptMsg = "Done. Do you want to see the result?";
                if(MessageBoxResult.OK==MessageBox.Show(Application.Current.MainWindow, promptMsg, CalreTra.TcDriveManagerUI.Culture.Strings.Update_powersupply_to_axis_connection, MessageBoxButton.OKCancel, MessageBoxImage.Question))
                {
                    ShowCrossCommunication();
                }
            }
        }

        /// <summary>
        /// Non-channel nodes and channels without a link give an empty string, but a linked channel
        /// with no NC path gives null through the null-conditional.
        /// </summary>
        public string NcItemPathName
        {
            get
            {
                if (DrvTree is DMInverterChannelType)
                {
                    DMInverterChannelType chnType = DrvTree as DMInverterChannelType;
                    if (chnType.TcLink != null)
                    {
                        return chnType.TcLink.NcItemPathName?.Value;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// For a linked channel whose short axis name is, say, Axis1 and whose path starts with the
        /// NC root name, this returns "NC: Axis1". A channel with no path, no short name, or a path
        /// under neither root gets the fallback text; other nodes get an empty string.
        /// </summary>
        public string LinkedNcCncAxisName
        {
            get
            {
                if (DrvTree is DMInverterChannelType)
                {
                    if (!string.IsNullOrEmpty(NcItemPathName))
                    {
                        string axisName = NcCncMcConfig.GetNcCncAxisShortName(NcItemPathName);
                        if (!string.IsNullOrEmpty(axisName))
                        {
                            if(NcItemPathName.StartsWith(NcCncMcConfig.NcCncRootName_NC))
                                return string.Format("NC: {0}", axisName);
                            else if (NcItemPathName.StartsWith(NcCncMcConfig.NcCncRootName_CNC))
                                return string.Format("CNC: {0}", axisName);
                        }
                    }
                    return "No linked NC/CNC axis";
                }
                return string.Empty;
            }
        }

        public bool IsLinkIoItemCommandEnabled
        {
            get
            {
                return false;
            }
        }

        public ICommand LinkIoItemCommand
        {
            get; private set;
        }

        public bool IsLinkNcItemCommandEnabled
        {
            get
            {
                if (TcLogic == null) { return false; }
                // Passes the tree node to TcLogic, so the same result both enables the button and
                // guards LinkTcNcItem.
                return TcLogic.CanLinkNcItem(DrvTree);
            }
        }

        public ICommand LinkNcItemCommand
        {
            get; private set;
        }

        public ICommand RefreshViewCommand
        {
            get; private set;
        }

        public SlotsConfigViewModel SlotsConfig
        {
            get; private set;
        }

        public StartuplistViewModel2 Startuplist
        {
            get; private set;
        }

        public ProcessDataViewModel ProcessDatalist
        {
            get; private set;
        }

        public ParameterlistViewModel Parameterlist
        {
            get; private set;
        }

        public DriveCommandsViewModel DeviceCommandsList
        {
            get; private set;
        }

        /// <summary>
        /// Never assigned in this class, and InitPages does not add it to PageViewModels.
        /// </summary>
        public MappingViewModel Mapping
        {
            get; private set;
        }

        public ElectronicNameplateViewModel ElectronicDataSheet
        {
            get; private set;
        }

        public ProbeUnitDetailCollVieModel ProbeUnitDetailCol
        {
            get; private set;
        }

        protected override void IsShowOnlyCurrentChannelItemsChanged()
        {
            foreach (IPageViewModel pageVM in PageViewModels)
            {
                if (pageVM is ConnectivityBaseViewModel)
                {
                    (pageVM as ConnectivityBaseViewModel).IsShowOnlyCurrentChannelItems = IsShowOnlyCurrentChannelItems;
                }
            }
        }

        public ObservableCollection<ParaUIVisibleFilterOption> ParaUIVisibleFilterOptions
        {
            get; private set;
        }

        protected override void IsSeletedParaUIVisibleFilterChanged()
        {
            foreach (IPageViewModel pageVM in PageViewModels)
            {
                if (pageVM is ConnectivityBaseViewModel)
                {
                    (pageVM as ConnectivityBaseViewModel).SeletedParaUIVisibleFilter = SeletedParaUIVisibleFilter;
                }
            }
        }

        public Visibility SlotVMFiltersVisibility
        {
            get { return slotVMFiltersVisibility; }
            set { this.SetProperty(ref slotVMFiltersVisibility, value, "SlotVMFiltersVisibility"); }
        }

        public ObservableCollection<SlotUIVisibleFilter> SlotVMFilters
        {
            get { return slotNameFilters; }
        }

        protected override void IsSeletedSlotVMFilterChanged()
        {
            foreach (IPageViewModel pageVM in PageViewModels)
            {
                if (pageVM is ConnectivityBaseViewModel)
                {
                    (pageVM as ConnectivityBaseViewModel).SeletedSlotVMFilter = SeletedSlotVMFilter;
                }
            }
        }

        public bool IsExportEnabled
        {
            get { return isExportEnabled; }
            set { this.SetProperty(ref isExportEnabled, value, "IsExportEnabled"); }
        }

        /// <summary>
        /// Created on first access and reused afterwards; ImportCommand and CompareCommand follow
        /// the same pattern.
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new RelayCommand(p => { Export(); });
                }
                return exportCommand;
            }
        }

        /// <summary>
        /// Any failure, including from the file dialog or the export itself, is shown in a message
        /// box titled with this view's Name, and the error text holds the full exception.
        /// </summary>
        private void Export()
        {
            try
            {
                if(DrvLogic != null && DrvData != null)
                {
                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                    saveFileDialog.Filter = "Drive Manager 2 export file (*.dm2exp)|*.dm2exp";
                    // Strips every character the file system rejects in file names. On Windows a
                    // drive named "Axis/1:A" gives the proposed name "Axis1A.dm2exp".
                    Regex illegalInFileName = new Regex(string.Format(@"[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))), RegexOptions.Compiled);
                    string defaultFileName = illegalInFileName.Replace(DrvData.Name, "") + ".dm2exp";
                    saveFileDialog.FileName = defaultFileName;
                    // ShowDialog returns a nullable bool, so comparing with true treats both
                    // Cancel and null as no export.
                    if(true==saveFileDialog.ShowDialog())
                    {
                        DrvLogic.Export(DrvData, saveFileDialog.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.ToString(), Name);
            }
        }

        public ImportDriveViewModel ImportDriveVM
        {
            get { return importDriveVM; }
            set { this.SetProperty(ref importDriveVM, value, "ImportDriveVM"); }
        }

        public bool IsImportEnabled
        {
            get { return isImportEnabled; }
            set { this.SetProperty(ref isImportEnabled, value, "IsImportEnabled"); }
        }

        public ICommand ImportCommand
        {
            get
            {
                if (importCommand == null)
                {
                    importCommand = new RelayCommand(p => { ImportOrCompare(true); });
                }
                return importCommand;
            }
        }

        public ICommand CompareCommand
        {
            get
            {
                if (compareCommand == null)
                {
                    compareCommand = new RelayCommand(p => { ImportOrCompare(false); });
                }
                return compareCommand;
            }
        }

        /// <summary>
        /// One dialog serves both actions; the flag picks the mode passed to the view model and the
        /// window title.
        /// </summary>
        private void ImportOrCompare(bool isImportMode)
        {
            try
            {
                ImportDriveExViewModel importExVM = new ImportDriveExViewModel(DrvLogic,DrvTree,TcLogic, isImportMode);
                Window win = new Window();
                ImportDriveExView uiView = new ImportDriveExView();
                uiView.DataContext = importExVM;
                win.Content = uiView;
                win.Title = isImportMode ? "Import device..." : "Compare device...";
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Owner = Application.Current.MainWindow;
                win.SizeToContent = SizeToContent.WidthAndHeight;
                // Caps the window at the desktop work area, because SizeToContent alone would let
                // a long list grow past the screen.
                win.MaxHeight = SystemParameters.WorkArea.Height;
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                // Errors here are passed to WriteReport rather than shown in a message box, unlike
                // Export.
                WriteReport(ex);
            }
        }

        public bool UseDicScaling
        {
            get { return useDicScaling; }
            set { this.SetProperty(ref useDicScaling, value, "UseDicScaling"); }
        }

        public ICommand SetUseDicScalingCommand
        {
            get; private set;
        }

        /// <summary>
        /// Copies the bound checkbox value into TcLogic and refreshes so values are shown with the
        /// new scaling; without both logic objects the checkbox changes but nothing is applied.
        /// </summary>
        private async Task SetUseDicScaling()
        {
            if(DrvLogic != null && TcLogic != null)
            {
                TcLogic.UseDicScaling = UseDicScaling;
                await RefreshView();
            }
        }

        public bool IsDicScalingAvaible
        {
            get
            {
                // Any exception from TcLogic while reading availability is swallowed, so the view
                // sees false.
                try
                {
                    if(TcLogic != null)
                    {
                        return TcLogic.IsDicScalingAvailble;
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

    }
}
