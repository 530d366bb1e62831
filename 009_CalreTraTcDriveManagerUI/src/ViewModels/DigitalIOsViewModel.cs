/*
 * Builds the Digital IOs commissioning page for one drive channel. Init creates one child
 * DigitalIOViewModel for each input, output and bidirectional IO that the drive data reports. From
 * those children it works out which function sections are shown. When the product revision
 * matches, it also creates one or two probe-unit detail pages. RefreshView first reads the IO
 * function settings from parameters, which rebuilds Summary and refreshes each child, and then
 * reads each IO's online function assignments and on/off state. A DispatcherTimer polls that
 * online status while the details are visible and the drive is online. The two probe detail flags
 * decide whether refresh, download and status work go to a detail page or to the IO list.
 */
using Privalix.TcDriveUICommon;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The probe-unit detail pages and the IO list share one view. IsDigtalIOsVisible is true only
    /// while neither probe detail flag is set. RefreshView, Download and RefreshDigitalIOStatus
    /// test these flags to pick their target.
    /// </summary>
    public class DigitalIOsViewModel : BasicSettingBaseViewModel
    {
        /// <summary>
        /// Chains to the parent-taking constructor with a null parent, so the name, reset
        /// visibility and property-change hook are set up the same way.
        /// </summary>
        public DigitalIOsViewModel() : this(null) { }
        bool isDigtalIOsVisible = true;
        string footnote = string.Empty;
        /// <summary>
        /// Converted to whole milliseconds only when the timer is created. A later change to this
        /// value does not affect a timer that already exists.
        /// </summary>
        double digitalIOStatusCheckInterval = 1000; // interval in millisecond, default 1s

        public DigitalIOsViewModel(DMBaseViewModel parentVM): base(parentVM)
        {
            Name = Strings.Digital_IOs;
            ResetVisibility = Visibility.Visible; // reset always supported

            // Listens to this object's own PropertyChanged, so that a change of DetailsVisibility
            // starts or stops the status polling timer.
            PropertyChanged += DigitalIOsViewModel_PropertyChanged;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            // base.Init must run first, because TcLogic, DrvChannel and DrvData, which are checked
            // below, are only available after it.
            base.Init(driveLogic, driveTree);

            if (TcLogic != null && DrvChannel != null)
            {
                // Must run before the probing check, because ProbeUnit1VMVisibility is derived
                // from the child IO view models built here.
                InitDigitalIOVMs();

                // probing
                if (ProbeUnit1VMVisibility == Visibility.Visible)
                {
                    // AX5xxx probing supporting starts from firmware version 01-13
                    // AX8xxx probing supporting starts from firmware version 01-14
                    IsProbeUnitDetailsSupported = Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx)
                            || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx)
                            || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.EL7062);
                    
                    // Detail pages are created only when the revision matches one of the three
                    // patterns above. Otherwise ProbeUnit1DetailsVM and ProbeUnit2DetailsVM stay
                    // null, and every null check further down skips them.
                    if (IsProbeUnitDetailsSupported)
                    {
                        // The AX5000 helper gets a single detail page, for probe channel 0.
                        // ProbeUnit2DetailsVM stays null, so GotoProbeUnit with index 1 does
                        // nothing for these drives.
                        if (TcLogic.TcDriveHelper is AX5000TcHelper)
                        {
                            ProbeUnit1DetailsVM = new ProbeUnitDetailViewModel(this, 0);
                            ProbeUnit1DetailsVM.Init(driveLogic, driveTree);
                        }
                        else if (TcLogic.TcDriveHelper is CoETcDriveHelperBase) // CoD already supports probing channel 0, channel 1
                        {
                            // Each detail page is given its probe channel index, 0 or 1.
                            // GotoProbeUnit matches the command parameter against the same two
                            // indices.
                            ProbeUnit1DetailsVM = new CoEProbeUnitDetailViewModel(this, 0);
                            ProbeUnit1DetailsVM.Init(driveLogic, driveTree);
                            ProbeUnit2DetailsVM = new CoEProbeUnitDetailViewModel(this, 1);
                            ProbeUnit2DetailsVM.Init(driveLogic, driveTree);
                        }
                    }
                }
            }

            // in case DIO triggers Online functions switch, e.g Drive enable, Holding brake ...
            if (DrvLogic != null) DrvLogic.FieldbusConnectivityChanged += DrvLogic_FieldbusConnectivityChanged;

        }

        /// <summary>
        /// The handler reacts only to events whose sender is this page's drive reference, tree node
        /// or drive data; events from other senders are ignored. The refresh runs inside
        /// DispatchIfNecessary.
        /// </summary>
        private void DrvLogic_FieldbusConnectivityChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                if (sender == DrvRef || sender == DrvTree || sender == DrvData)
                {
                    if ( DrvLogic != null)
                    {
                        await this.RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            });
        }

        /// <summary>
        /// This is an async void override, so any exception thrown by RefreshView is not seen by
        /// the caller. Only a change raised for this page's own tree node leads to a refresh.
        /// </summary>
        public override async void DriveDataContentChanged(object sender)
        {
            // in case from autoupload but leave Update field undone
            if (sender == this.DrvTree)
            {
                await this.RefreshView(TcDMRefreshMode.Normal);
            }
        }

        /// <summary>
        /// The order matters. The base refresh runs first and a failure aborts everything. Then
        /// come the settings, which rebuild Summary and refresh each child, then the online status,
        /// and finally whichever probe detail page is visible.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            var refreshSuccess = await base.RefreshView(eRequestMode);
            if (!refreshSuccess)
            {
                return false;
            }

            // Automatic IOs online-status checker
            if (eRequestMode == TcDMRefreshMode.AutoUpload) {
                // An auto-upload refresh stops the status poller. It starts again only on a later
                // StartStopDigitalIOStatusChecker(true), for example from a DetailsVisibility
                // change.
                StartStopDigitalIOStatusChecker(false);
            }

            await RefreshDigitalIOSettings();
            await RefreshDigitalIOStatus();

            // Checks the backing flags, so a detail page that exists but is hidden is not
            // refreshed.
            if (ProbeUnit1DetailsVM != null && isProbeUnit1DetailsVisible)
            {
                await ProbeUnit1DetailsVM.RefreshView(eRequestMode);
            }
            if (ProbeUnit2DetailsVM != null && isProbeUnit2DetailsVisible)
            {
                await ProbeUnit2DetailsVM.RefreshView(eRequestMode);
            }

            return true;
        }

        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            // In the Bigining state, a running timer is recorded in
            // bCurDigitalIOStatusCheckerTimerOn and then stopped. Any other state restarts the
            // timer if that flag is set. For example, a running timer is stopped by Bigining, and
            // the next call with another state starts it again.
            if (state == ChangeToCompatibleTypeState.Bigining)
            {
                if (digitalIOStatusCheckTimer != null && digitalIOStatusCheckTimer.IsEnabled)
                {
                    bCurDigitalIOStatusCheckerTimerOn = true;
                    StartStopDigitalIOStatusChecker(false);
                }
            }
            else
            {
                if(bCurDigitalIOStatusCheckerTimerOn) StartStopDigitalIOStatusChecker(true);
            }

            // After the timer handling, the state is passed to every child IO view model and to
            // each probe detail page that exists.
            if (DigitalIOVMs != null)
            {
                foreach (var dioVM in DigitalIOVMs)
                {
                    dioVM.ChangeToCompatibleType(state);
                }
            }

            if (ProbeUnit1DetailsVM != null)
            {
                ProbeUnit1DetailsVM.ChangeToCompatibleType(state);
            }
            if (ProbeUnit2DetailsVM != null)
            {
                ProbeUnit2DetailsVM.ChangeToCompatibleType(state);
            }
        }

        /// <summary>
        /// Resets every digital IO function of this channel through TcLogic and then refreshes the
        /// view. Nothing happens when TcLogic or DrvChannel is missing.
        /// </summary>
        protected override async Task Reset()
        {
            if (TcLogic != null && DrvChannel != null)
            {
                var allIOFunctions = DrvChannel.GetAllDigitalIOFunctions();
                foreach (var ioFun in allIOFunctions)
                {
                    TcLogic.ResetDigitalIOFunction(DrvChannel, ioFun);
                }

                // AX5xxx only
                if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) && DrvData.Inverter.Channels.Count > 1)
                {
                    foreach (var chn in DrvData.Inverter.Channels)
                    {
                        if (chn != DrvTree)
                        {
                            DrvLogic.NotifyDataContentChanged(chn);
                        }
                        else
                        {
                            await this.RefreshView(TcDMRefreshMode.Normal);
                        }
                    }
                }
                else // otherwise
                {
                    await this.RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }

        /// <summary>
        /// Only one target is downloaded: probe unit 1's page if it is visible, otherwise probe
        /// unit 2's page, otherwise the base page. With both flags set, only unit 1 is downloaded.
        /// </summary>
        public override async Task<bool> Download()
        {
            // only possible for probe unit detail page
            if (ProbeUnit1DetailsVM != null && isProbeUnit1DetailsVisible)
            {
                return await ProbeUnit1DetailsVM.Download();
            }
            else if (ProbeUnit2DetailsVM != null && isProbeUnit2DetailsVisible)
            {
                return await ProbeUnit2DetailsVM.Download();
            }

            return await base.Download();
        }

        /// <summary>
        /// Changed only through the SelectedDigitalIOVM setter, which raises a change notification
        /// through SetProperty.
        /// </summary>
        private DigitalIOViewModel selectedDigitalIOVM;

        public ObservableCollection<DigitalIOViewModel> DigitalIOVMs { get; private set; }
        public DigitalIOViewModel SelectedDigitalIOVM
        {
            get
            {
                return this.selectedDigitalIOVM;
            }
            set
            {
                SetProperty(ref selectedDigitalIOVM, value);
            }
        }

        /// <summary>
        /// Created on the first start and null until then. It is set back to null in Dispose.
        /// </summary>
        DispatcherTimer digitalIOStatusCheckTimer;

        /// <summary>
        /// Returns without building anything when DrvData is null, which leaves DigitalIOVMs as it
        /// was (null on a first call).
        /// </summary>
        private void InitDigitalIOVMs()
        {
            if (DrvData == null) return;

            // An existing collection is reused and appended to, not cleared, so each call adds a
            // new set of children.
            if (DigitalIOVMs == null)
            {
                // topology is certain
                DigitalIOVMs = new ObservableCollection<DigitalIOViewModel>();
            }

            /// DigitalInput
            var diInfos = DriveLogic.GetDigitalIOs(DrvData, DigitalIoTypeType.Input);
            // Each entry's key becomes the child's Id, which is later matched against online
            // function assignments and the state dictionary. The entry's value is the label, so a
            // value X gives the name "Input X".
            foreach (var diInfo in diInfos)
            {
                var diVM = new DigitalIOViewModel(this) { Id = diInfo.Key, Label = diInfo.Value, DigitalIoType = DigitalIoTypeType.Input };
                diVM.Name = string.Format("Input {0}", diInfo.Value);

                // special DI for cloned drive
                if (Regex.IsMatch(DrvData.ProductRevision, "^AX8[1-2]\\d\\d-0[1-2]\\d\\d"))
                {
                    // Applies only when the revision matches the pattern above. Ids 0 and 1 get
                    // the marker, and Footnote becomes non-empty, so HasFootnote turns true.
                    if (diVM.Id == 0 || diVM.Id == 1)
                    {
                        // for cloned drive DI0/1 has a * after the label
                        diVM.Name = diVM.Name + " *";
                        Footnote = Strings.this_digital_input_is_reserved;
                    }
                }

                // Each child's Init runs before the child is added, and therefore before the
                // visibility checks below read its collections.
                diVM.Init(DrvLogic, DrvTree);
                this.DigitalIOVMs.Add(diVM);
            }

            /// DigitalOutput
            var doInfos = DriveLogic.GetDigitalIOs(DrvData, DigitalIoTypeType.Output);
            foreach (var doInfo in doInfos)
            {
                var doVM = new DigitalIOViewModel(this) { Id = doInfo.Key, Label = doInfo.Value, DigitalIoType = DigitalIoTypeType.Output };
                doVM.Name = string.Format("Output {0}", doInfo.Value);
                // Outputs are built the same way as inputs, but never get the reserved-input
                // marker.
                doVM.Init(DrvLogic, DrvTree);
                this.DigitalIOVMs.Add(doVM);
            }

            /// Bidirectional (AX8... only)
            var ioInfos = DriveLogic.GetDigitalIOs(DrvData, DigitalIoTypeType.InOutput);
            foreach (var ioInfo in ioInfos)
            {
                var ioVM = new DigitalIOViewModel(this) { Id = ioInfo.Key, Label = ioInfo.Value, DigitalIoType = DigitalIoTypeType.InOutput };
                ioVM.Name = string.Format("In-/output {0}", ioInfo.Value);
                // Bidirectional IOs are built last, so the collection order is inputs, then
                // outputs, then in-/outputs, and navigator nodes follow that order.
                ioVM.Init(DrvLogic, DrvTree);
                this.DigitalIOVMs.Add(ioVM);
            }

            // Each section is Visible when at least one child has a non-empty collection for it,
            // and Collapsed otherwise. PropertyChanged is raised by hand because these are plain
            // auto properties.
            PositiveLimitSwitchVMVisibility = DigitalIOVMs.FirstOrDefault(d => d.PositiveLimitSwitchVMCol != null && d.PositiveLimitSwitchVMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("PositiveLimitSwitchVMVisibility");
            NegativeLimitSwitchVMVisibility = DigitalIOVMs.FirstOrDefault(d => d.NegativeLimitSwitchVMCol != null && d.NegativeLimitSwitchVMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("NegativeLimitSwitchVMVisibility");
            ProbeUnit1VMVisibility = DigitalIOVMs.FirstOrDefault(d => d.ProbeUnit1VMCol != null && d.ProbeUnit1VMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("ProbeUnit1VMVisibility");
            ProbeUnit2VMVisibility = DigitalIOVMs.FirstOrDefault(d => d.ProbeUnit2VMCol != null && d.ProbeUnit2VMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("ProbeUnit2VMVisibility");
            HardwareEnableVMVisibility = DigitalIOVMs.FirstOrDefault(d => d.HardwareEnableVMCol != null && d.HardwareEnableVMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("HardwareEnableVMVisibility");
            ELJP70xxHardwareEnableVMVisibility = DigitalIOVMs.FirstOrDefault(d => d.ELJP70xxHardwareEnableVMCol != null && d.ELJP70xxHardwareEnableVMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("ELJP70xxHardwareEnableVMVisibility");
            RTOVMVisibility = DigitalIOVMs.FirstOrDefault(d => d.RTOVMCol != null && d.RTOVMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("RTOVMVisibility");
            DiagnosticOutputVMVisibility = DigitalIOVMs.FirstOrDefault(d => d.DiagnosticOutputVMCol != null && d.DiagnosticOutputVMCol.Count > 0) != null ? Visibility.Visible : Visibility.Collapsed;
            RaisePropertyChanged("DiagnosticOutputVMVisibility");
        }

        /// <summary>
        /// Navigator Tree UI
        ///   Description: A node in Navigator Tree bound to every Commissioning page ViewModdels
        /// </summary>
        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            // Returns null rather than an empty list when the IO children were never built.
            // Otherwise it returns one expanded node for each visible child, in collection order.
            if (DigitalIOVMs != null)
            {

                List<NavigatorTreeViewModel> navNodes = new List<NavigatorTreeViewModel>();

                foreach (var dioVM in DigitalIOVMs)
                {
                    if (dioVM.Visibility == Visibility.Visible && dioVM != null)
                    {
                        NavigatorTreeViewModel navNode = new NavigatorTreeViewModel(dioVM)
                        {
                            IsExpanded = true
                        };
                        navNodes.Add(navNode);
                    }
                }

                return navNodes;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Navigatior Tree UI
        ///   Description: responsible for selecting a navigator tree node
        /// </summary>
        /// <param name="page">probably ViewModel of navigator tree node selected</param>
        protected override void FindAndSelectPage(DMBaseViewModel page)
        {
            // Matches by reference. A page that is not one of this page's IO children leaves the
            // selection unchanged.
            var dioVM = DigitalIOVMs?.FirstOrDefault(p => p == page);
            if (dioVM != null)
            {
                this.SelectedDigitalIOVM = page as DigitalIOViewModel;
            }
        }
        /// <summary>
        /// Does nothing unless both DrvChannel and TcLogic are present. On an AX5xxx with more than
        /// one inverter channel, every channel's functions are re-read; otherwise only this
        /// channel's are.
        /// </summary>
        private async Task RefreshDigitalIOSettings()
        {
            if (DrvChannel != null && TcLogic != null)
            {
                // AX5xxx only
                if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx))
                {
                    // The null-conditional Count makes this comparison false when Inverter or
                    // Channels is null, which falls back to the single-channel update.
                    if (DrvData.Inverter?.Channels?.Count > 1)
                    {
                        foreach (var chn in DrvData?.Inverter?.Channels)
                        {
                            await TcLogic.UpdateDigitalIOFunctionsFromPara(chn);
                        }
                    }
                    else
                    {
                        await TcLogic.UpdateDigitalIOFunctionsFromPara(DrvChannel);
                    }
                }
                else // otherwise
                {
                    await TcLogic.UpdateDigitalIOFunctionsFromPara(DrvChannel);
                }

                // update texts of diagram from function settings
                StringBuilder sb = new StringBuilder();
                // Each child is refreshed and its page info is collected. With page infos "A" and
                // "B", Summary is "A B " with a trailing space. With none, Summary is empty, which
                // disables Reset.
                foreach (var digIOVM in DigitalIOVMs)
                {
                    await digIOVM.RefreshView(TcDMRefreshMode.Normal);
                    if (digIOVM.HasPageInfo)
                    {
                        sb.Append(digIOVM.PageInfo + " ");
                    }
                }
                Summary = sb.ToString();
                IsResetEnabled = !string.IsNullOrEmpty(Summary);
            }
        }

        private async Task RefreshDigitalIOStatus()
        {
            // Returns early when the base says the refresh can be skipped. Below that, work
            // happens only when details are shown and the IO list, not a probe detail page, is
            // visible.
            if (CanIgnoreRefreshView()) return;

            if (TcLogic != null && DrvChannel != null && DetailsVisibility == Visibility.Visible && this.IsDigtalIOsVisible)
            {
                // When the drive is offline, the else branch clears every child's online function
                // text and on/off state.
                if (DrvData.Status.IsDriveOnline)
                {
                    // On a multi-channel AX5xxx, online functions are read per inverter channel
                    // and keyed by ChnId, while the states are read once for this tree node.
                    // Dictionary.Add throws if two channels share a ChnId.
                    if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) && DrvData.Inverter.Channels.Count > 1)
                    {
                        var iochnDic = new Dictionary<int, List<IDigtalIOFunction>>();
                        foreach (var chn in DrvData.Inverter.Channels)
                        {
                            iochnDic.Add(chn.ChnId, await TcLogic.GetOnlineDigitalIOFunctionsFromPara(chn));
                        }

                        var onlineDIOStates = await TcLogic.GetOnlineDigitalIOStateFromPara(DrvTree);

                        foreach (var digIOVM in DigitalIOVMs)
                        {
                            var digIOId = digIOVM.Id;
                            var infoBuilder = new StringBuilder();
                            // For each channel, the functions configured on this IO are joined
                            // with "; " and followed by "@" and the channel text. A line break is
                            // added before channel key 1 only when an earlier channel already
                            // wrote text. For example, functions F1 and F2 on key 0 and F3 on key
                            // 1 give "F1; F2@" plus key 0's text, then a new line with "F3@" plus
                            // key 1's text.
                            foreach (var fun in iochnDic)
                            {
                                var onefuninfoBuilder = new StringBuilder();
                                var onefun = fun.Value;
                                if (onefun != null && onefun.Count > 0)
                                {
                                    foreach (var singlefun in onefun)
                                    {
                                        if (singlefun.IsWithIOConfigured(digIOId))
                                        {
                                            if (onefuninfoBuilder.Length != 0) onefuninfoBuilder.Append("; ");
                                            onefuninfoBuilder.Append(singlefun.GetInfo());
                                        }
                                    }
                                }

                                if (onefuninfoBuilder.Length != 0)
                                {
                                    if (infoBuilder.Length != 0 && fun.Key == 1) infoBuilder.AppendLine();
                                    var invChnText = "@"+ DriveLogic.GetInvChnText(fun.Key);
                                    infoBuilder.Append(String.Format("{0}{1}", onefuninfoBuilder, invChnText));
                                }
                            }
                            digIOVM.OnlineFuncInfo = infoBuilder.ToString();

                            if (onlineDIOStates != null && onlineDIOStates.Count > 0)
                            {
                                int state = 0;
                                // A state of 1 means on, and any other value means off. An IO that
                                // is missing from the dictionary, or a null or empty dictionary,
                                // keeps its previous IsOnlineOn.
                                if (onlineDIOStates.TryGetValue(digIOId, out state))
                                {
                                    digIOVM.IsOnlineOn = (state == 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a single channel or other products, functions and states are both
                        // read for this tree node. Matching and "; " joining work as above, but
                        // without a channel suffix.
                        var onlineIOFunctions = await TcLogic.GetOnlineDigitalIOFunctionsFromPara(DrvTree);
                        var onlineDIOStates = await TcLogic.GetOnlineDigitalIOStateFromPara(DrvTree);

                        foreach (var digIOVM in DigitalIOVMs)
                        {
                            var digIOId = digIOVM.Id;
                            var infoBuilder = new StringBuilder();
                            if (onlineIOFunctions != null && onlineIOFunctions.Count > 0)
                            {
                                foreach (var fun in onlineIOFunctions)
                                {
                                    if (fun.IsWithIOConfigured(digIOId))
                                    {
                                        if (infoBuilder.Length != 0) infoBuilder.Append("; ");
                                        infoBuilder.Append(fun.GetInfo());
                                    }
                                }
                            }
                            digIOVM.OnlineFuncInfo = infoBuilder.ToString();

                            if (onlineDIOStates != null && onlineDIOStates.Count > 0)
                            {
                                int state = 0;
                                if (onlineDIOStates.TryGetValue(digIOId, out state))
                                {
                                    digIOVM.IsOnlineOn = (state == 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var digIOVM in DigitalIOVMs)
                    {
                        // Set to null rather than false or empty text while the drive is offline.
                        digIOVM.OnlineFuncInfo = null;
                        digIOVM.IsOnlineOn = null;
                    }
                }
            }
        }

        /// <summary>
        /// Plain auto properties without notification of their own. InitDigitalIOVMs raises their
        /// change events itself, so setting them anywhere else notifies no bindings.
        /// </summary>
        public Visibility PositiveLimitSwitchVMVisibility { get; set; }
        public Visibility NegativeLimitSwitchVMVisibility{ get; set; }
        public Visibility ProbeUnit1VMVisibility { get; set; }
        public Visibility ProbeUnit2VMVisibility { get; set; }
        public Visibility HardwareEnableVMVisibility { get; set; }
        public Visibility RTOVMVisibility { get; set; }
        public Visibility DiagnosticOutputVMVisibility { get; set; }
        public Visibility ELJP70xxHardwareEnableVMVisibility { get; set; }


        private ICommand gotoProbeUnitDetailCommand;

        /// <summary>
        /// Created on the first get and then cached. It can execute only for a non-null int or
        /// string parameter.
        /// </summary>
        public ICommand GotoProbeUnitCommand
        {
            get
            {
                if (gotoProbeUnitDetailCommand == null)
                {
                    gotoProbeUnitDetailCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async p =>
                    {
                        await GotoProbeUnit(p);
                    }, p => p != null && (p is int || p is string));
                }
                return gotoProbeUnitDetailCommand;
            }
        }

        /// <summary>
        /// Converts the parameter to a probe channel index. An int is used as it is, a string goes
        /// through int.Parse (which throws for text that is not a whole number), and a double is
        /// truncated toward zero. Anything else stays 0.
        /// </summary>
        private async Task GotoProbeUnit(object p)
        {
            int channelIndex = 0;
            if (p is int) channelIndex = (int)p;
            if (p is string) channelIndex = int.Parse(p as string);
            if (p is double) channelIndex = (int)((double)p);

            // click Go button on DI -> Digital Input 4 page
            if (ProbeUnit1DetailsVM != null && channelIndex == 0)
            {
                // Setting this flag hides the IO list through IsDigtalIOsVisible, which also
                // suspends the status reads, before the detail page is activated and refreshed.
                // Index 1 works the same way for unit 2.
                IsProbeUnit1DetailsVisible = true;
                ProbeUnit1DetailsVM.IsActive = true;
                await ProbeUnit1DetailsVM.RefreshView(TcDMRefreshMode.Normal);
            }
            // click Go button on DI -> Digital Input 5 page
            else if (ProbeUnit2DetailsVM != null && channelIndex == 1)
            {
                IsProbeUnit2DetailsVisible = true;
                ProbeUnit2DetailsVM.IsActive = true;
                await ProbeUnit2DetailsVM.RefreshView(TcDMRefreshMode.Normal);
            }
        }

        public ProbeUnitDetailBaseViewModel ProbeUnit1DetailsVM { get; private set; }
        /// <summary>
        /// The setter recomputes IsDigtalIOsVisible only on a real change. For example, with unit 1
        /// true and unit 2 false the list is hidden; setting unit 1 back to false shows it again.
        /// </summary>
        public bool IsProbeUnit1DetailsVisible
        {
            get { return isProbeUnit1DetailsVisible; }
            set 
            {
                if (SetProperty(ref isProbeUnit1DetailsVisible, value))
                {
                    IsDigtalIOsVisible = !isProbeUnit1DetailsVisible && !isProbeUnit2DetailsVisible;
                }
            }
        }
        public ProbeUnitDetailBaseViewModel ProbeUnit2DetailsVM { get; private set; }
        public bool IsProbeUnit2DetailsVisible
        {
            get { return isProbeUnit2DetailsVisible; }
            set
            {
                if (SetProperty(ref isProbeUnit2DetailsVisible, value))
                {
                    IsDigtalIOsVisible = !isProbeUnit1DetailsVisible && !isProbeUnit2DetailsVisible;
                }
            }
        }

        bool isProbeUnit1DetailsVisible = false;
        bool isProbeUnit2DetailsVisible = false;
        bool isProbeUnitDetailsSupported = false;
        /// <summary>
        /// Set in Init from the revision match. SetProperty raises the change only when the value
        /// differs.
        /// </summary>
        public bool IsProbeUnitDetailsSupported
        {
            get { return isProbeUnitDetailsSupported; }
            set { SetProperty(ref isProbeUnitDetailsSupported, value); }
        }

        public bool IsDigtalIOsVisible
        {
            get { return isDigtalIOsVisible; }
            set { SetProperty(ref isDigtalIOsVisible, value); }
        }

        /// <summary>
        /// HasFootnote is derived from footnote, so its notification is raised here whenever
        /// Footnote actually changes.
        /// </summary>
        public string Footnote
        {
            get { return footnote; }
            set
            {
                if (SetProperty(ref footnote, value))
                {
                    RaisePropertyChanged("HasFootnote");
                }
            }
        }

        public bool HasFootnote
        {
            get { return !string.IsNullOrEmpty(footnote); }
        }

        /// <summary>
        /// Base handling runs first. Only a change of IsDriveOnline triggers a status read, which
        /// fills in or clears the online info; it does not start the timer.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            await base.OnDMDriveStatusChanged(tcDMDriveStatus, statusProp);
            if (statusProp == "IsDriveOnline")
            {
                await RefreshDigitalIOStatus();
            }
        }

        /// <summary>
        /// Polling runs only if, at that moment, the details are visible and the drive is online.
        /// In every other case, including null DrvData or Status, polling is stopped. A drive that
        /// comes online while the page is already visible is not picked up here.
        /// </summary>
        private void DigitalIOsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DetailsVisibility")
            {
                // by switching page to Digital IOs, online DIO status would start to refresh
                //   - sustain for at least 1 second
                //   - applying to both topology, one channel and two channels
                var isVisible = DetailsVisibility == Visibility.Visible && DrvData != null && DrvData.Status != null && DrvData.Status.IsDriveOnline;
                StartStopDigitalIOStatusChecker(isVisible);
            }
        }

        private void InitDigitalIOCheckTimer()
        {
            digitalIOStatusCheckTimer = new DispatcherTimer();
            // With the default of 1000, the interval is one second. The Tick handler is attached
            // once, because the timer is only created while the field is null.
            digitalIOStatusCheckTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)digitalIOStatusCheckInterval);
            digitalIOStatusCheckTimer.Tick += digitalIOStatusCheckTimer_Tick;
        }

        /// <summary>
        /// DispatcherTimer raises Tick on its dispatcher's thread, so the status read starts there.
        /// </summary>
        private async void digitalIOStatusCheckTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Only this page's own timer is handled. The timer is stopped before the awaited
                // refresh and restarted after it, so a slow status read cannot overlap the next
                // tick and ticks never pile up on the dispatcher. Any exception is swallowed. If
                // one is thrown before the restart, or the checker was stopped meanwhile, the
                // timer stays stopped until StartStopDigitalIOStatusChecker(true) runs again.
                if (sender == digitalIOStatusCheckTimer)
                {
                    // main thread should not be stopped any more by heavy-duty ads-request
                    digitalIOStatusCheckTimer?.Stop();
                    await RefreshDigitalIOStatus();
                    if (bDigitalIOStatusCheckerOn) digitalIOStatusCheckTimer?.Start();
                }
            }
            catch { }
        }

        /// <summary>
        /// Set when the timer was running at the start of a compatible-type change, and read at its
        /// end to decide whether to restart the timer.
        /// </summary>
        bool bCurDigitalIOStatusCheckerTimerOn = false;
        /// <summary>
        /// The desired polling state, which the Tick handler reads after its refresh. Stopping sets
        /// it to false, so a tick that is still in progress does not restart the timer.
        /// </summary>
        bool bDigitalIOStatusCheckerOn = false;

        /// <summary>
        /// Starting creates the timer on first use. Stopping only stops an existing timer and keeps
        /// it for reuse.
        /// </summary>
        private void StartStopDigitalIOStatusChecker(bool bStart)
        {
            bDigitalIOStatusCheckerOn = bStart;
            if (bStart)
            {
                // start transient thread in timer
                if (digitalIOStatusCheckTimer == null) InitDigitalIOCheckTimer();
                if (digitalIOStatusCheckTimer != null) digitalIOStatusCheckTimer.Start();
            }
            else
            {
                // stop thread in timer
                if (digitalIOStatusCheckTimer != null) digitalIOStatusCheckTimer.Stop();
            }
        }

        /// <summary>
        /// Base disposal runs first. Polling is then stopped and the timer dropped, so any later
        /// start builds a new one. Finally, each probe detail page that exists is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            StartStopDigitalIOStatusChecker(false);
            digitalIOStatusCheckTimer = null;
            if (ProbeUnit1DetailsVM != null) ProbeUnit1DetailsVM.Dispose();
            if (ProbeUnit2DetailsVM != null) ProbeUnit2DetailsVM.Dispose();
        }
    }
}
