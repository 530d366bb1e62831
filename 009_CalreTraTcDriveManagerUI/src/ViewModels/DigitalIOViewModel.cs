/*
 * Represents one digital I/O pin of a drive channel and hosts one page per function the pin
 * supports. Init asks the drive logic which usages this pin supports and builds a function view
 * model for each. On AX5xxx drives it builds one per inverter channel, and on other drives only
 * for the current channel; only those on the current channel are enabled. RefreshView refreshes
 * every function page, hides foreign-channel pages that are not selected, and joins the page infos
 * into one summary prefixed with the I/O type and label. ConfigChanged is called back by a
 * function after it writes a setting, so the change reaches the other channels and the I/O
 * collection.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using CalreTra.TcDriveManagerLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;

    public class DigitalIOViewModel : DMBaseWithPagesViewModel
    {
        #region Constructors

        public DigitalIOViewModel() : this(null)
        {
        }

        public DigitalIOViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
        }

        /// <summary>
        /// InitFuncVMCols reads DrvData and DrvTree, which base.Init sets, so it must run
        /// afterwards. Id must also already be set, because it selects the supported usages.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            InitFuncVMCols(); //initialize and bind to all possible function VMs
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);

            var sb = new StringBuilder();
            // Every page is cast to DigitalIOFuncBaseViewModel, so PageViewModels must hold only
            // function view models. InitFuncVMForOneChannel is where they are added.
            foreach (var pageViewModel in PageViewModels)
            {
                var funcVM = (DigitalIOFuncBaseViewModel)pageViewModel;
                //let derived do updating
                await funcVM.RefreshView(eRequestMode);
                // A page bound to another channel is shown only while it is selected. Pages of
                // this I/O's own channel are always visible, which also overrides the Collapsed
                // state given to diagnostic output pages at creation.
                funcVM.Visibility = (funcVM.DrvTree != this.DrvTree) && !funcVM.IsSelected ? Visibility.Collapsed : Visibility.Visible;
                if (funcVM.HasPageInfo)
                {
                    sb.Append(funcVM.PageInfo + "; ");
                }
            }

            // Example: an input with Label "3" and two pages whose infos are "A" and "B" yields
            // "I3: A; B; ", keeping the trailing separator. With no page info, PageInfo becomes an
            // empty string with no prefix. A type other than the three handled leaves the text
            // unprefixed.
            if (sb.Length > 0)
            {
                if (DigitalIoType == DigitalIoTypeType.Input)
                {
                    sb.Insert(0, string.Format("I{0}: ", Label));
                }
                else if (DigitalIoType == DigitalIoTypeType.Output)
                {
                    sb.Insert(0, string.Format("O{0}: ", Label));
                }
                else if (DigitalIoType == DigitalIoTypeType.InOutput)
                {
                    sb.Insert(0, string.Format("IO{0}: ", Label));
                }
            }
            PageInfo = sb.ToString();
            return true;
        }


        /// <summary>
        /// After the base class handles the change, it is forwarded to each function page.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            foreach (var pageViewModel in PageViewModels)
            {
                var funcVM = (DigitalIOFuncBaseViewModel)pageViewModel;
                funcVM.ChangeToCompatibleType(state);
            }
        }

        #endregion Constructors
        #region Public Properties
        
        /// <summary>
        /// Pin number used both to look up the supported usages and as the InputNo that a limit
        /// switch model must match to count as selected on this pin. The ELJP70xx function also
        /// receives it.
        /// </summary>
        public int Id { get; set; }
        
        public string Label { get; set; }
        
        public string Summary { get; set; }

        public DigitalIoTypeType DigitalIoType { get; set; }

        /// <summary>
        /// Stays null until Init runs on an inverter channel with drive data.
        /// IsDigitalIOUsageSupported iterates it, so it must be assigned first.
        /// </summary>
        public List<DigitalIOUsageType> SupportedDigitalIOUsages { get; private set; }

        /// <summary>
        /// Each function list is created only when its usage is supported and otherwise stays null.
        /// The null checks in InitFuncVMForOneChannel use this to decide which functions exist. A
        /// list holds one view model per initialized channel.
        /// </summary>
        public List<LimitSwithViewModel> PositiveLimitSwitchVMCol { get; private set; }
        public List<LimitSwithViewModel> NegativeLimitSwitchVMCol { get; private set; }
        public List<ProbeUnitViewModel> ProbeUnit1VMCol { get; private set; }
        public List<ProbeUnitViewModel> ProbeUnit2VMCol { get; private set; }
        public List<HardwareEnableViewModel> HardwareEnableVMCol { get; private set; }
        public List<ELJP70xxHardwareEnableViewModel> ELJP70xxHardwareEnableVMCol { get; private set; }
        public List<RTOViewModel> RTOVMCol { get; private set; }
        public List<DiagnosticOutputViewModel> DiagnosticOutputVMCol { get; set; }
        
        #endregion Public Properties
        #region Private Methods

        private void InitFuncVMCols()
        {
            // When there is no drive data or the tree is not an inverter channel, nothing is
            // created and all function lists stay null, leaving this I/O without pages.
            if (DrvData != null && DrvTree is DMInverterChannelType)
            {
                SupportedDigitalIOUsages = DriveLogic.GetDigitalIOSupportedUsages(DrvData, Id);

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.PostiveLimitSwitch))
                {
                    PositiveLimitSwitchVMCol = new List<LimitSwithViewModel>();
                }

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.NegativeLimitSwitch))
                {
                    NegativeLimitSwitchVMCol = new List<LimitSwithViewModel>();
                }

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.ProbeUnit1))
                {
                    ProbeUnit1VMCol = new List<ProbeUnitViewModel>();
                }

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.ProbeUnit2))
                {
                    ProbeUnit2VMCol = new List<ProbeUnitViewModel>();
                }

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.HardwareEnable))
                {
                    HardwareEnableVMCol = new List<HardwareEnableViewModel>();
                }

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.ResetToOperational))
                {
                    RTOVMCol = new List<RTOViewModel>();
                }

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.DiagnosticOutput))
                {
                    DiagnosticOutputVMCol = new List<DiagnosticOutputViewModel>();
                }

                if (IsDigitalIOUsageSupported(DigitalIOUsageType.HardwarePowerAxisNegative))
                {
                    ELJP70xxHardwareEnableVMCol = new List<ELJP70xxHardwareEnableViewModel>();
                }

                var curDMChannel = DrvTree as DMInverterChannelType;

                // Example: an AX5xxx drive with two channels that supports both limit switches
                // gets four limit switch pages, two of them disabled. Other drives get only the
                // current channel's functions.
                if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx))
                {
                    foreach (var dmChannel in DrvData.Inverter.Channels)
                        InitFuncVMForOneChannel(curDMChannel, dmChannel);
                }
                else
                    InitFuncVMForOneChannel(curDMChannel, curDMChannel);
            }
        }

        /// <summary>
        /// Linear scan over the supported usages; returns false for an empty list.
        /// </summary>
        bool IsDigitalIOUsageSupported(DigitalIOUsageType targetUsageType)
        {
            foreach (var usageType in SupportedDigitalIOUsages)
            {
                if (usageType == targetUsageType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// curDMChannel is the channel this I/O belongs to, and dmChannel is the one the new view
        /// models bind to. Each view model goes both into its typed list and into PageViewModels,
        /// so the order of these blocks fixes the page order. A call adds one entry per existing
        /// list.
        /// </summary>
        private void InitFuncVMForOneChannel(DMInverterChannelType curDMChannel, DMInverterChannelType dmChannel)
        {
            if (PositiveLimitSwitchVMCol != null)
            {
                // Passing this as parent lets the function's base constructor cache this I/O and,
                // through it, the I/O collection.
                var vm = new LimitSwithViewModel(this, PositionLimitSwitchTypeDirection.Positive);
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                PositiveLimitSwitchVMCol.Add(vm);
                PageViewModels.Add(vm);
            }

            if (NegativeLimitSwitchVMCol != null)
            {
                var vm = new LimitSwithViewModel(this, PositionLimitSwitchTypeDirection.Negative);
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                NegativeLimitSwitchVMCol.Add(vm);
                PageViewModels.Add(vm);
            }

            if (ProbeUnit1VMCol != null)
            {
                var vm = new ProbeUnitViewModel(this, 0);
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                ProbeUnit1VMCol.Add(vm);
                PageViewModels.Add(vm);
            }

            if (ProbeUnit2VMCol != null)
            {
                var vm = new ProbeUnitViewModel(this, 1);
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                ProbeUnit2VMCol.Add(vm);
                PageViewModels.Add(vm);
            }

            if (HardwareEnableVMCol != null)
            {
                var vm = new HardwareEnableViewModel(this);
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                HardwareEnableVMCol.Add(vm);
                PageViewModels.Add(vm);
            }

            if (ELJP70xxHardwareEnableVMCol != null)
            {
                var vm = new ELJP70xxHardwareEnableViewModel(this);
                // The I/O's Id is handed to this function before its Init runs. No other function
                // here receives it this way.
                vm.ID = Id;
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                ELJP70xxHardwareEnableVMCol.Add(vm);
                PageViewModels.Add(vm);
            }

            if (RTOVMCol != null)
            {
                var vm = new RTOViewModel(this);
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                RTOVMCol.Add(vm);
                PageViewModels.Add(vm);
            }

            if (DiagnosticOutputVMCol != null)
            {
                var vm = new DiagnosticOutputViewModel(this);
                // Starts collapsed until the next RefreshView recomputes the visibility of every
                // page.
                vm.Visibility = Visibility.Collapsed;
                vm.Init(DrvLogic, dmChannel);
                vm.IsEnabled = (dmChannel == curDMChannel);
                DiagnosticOutputVMCol.Add(vm);
                PageViewModels.Add(vm);
            }
        }

        #endregion Private Methods
        #region OnlineStuff

        /// <summary>
        /// Three states: null for unknown, false and true, which OnlineStatusColor maps to gray,
        /// red and green.
        /// </summary>
        private bool? isOnlineOn;

        public bool? IsOnlineOn
        {
            get { return this.isOnlineOn; }
            set
            {
                // OnlineStatusColor is computed from isOnlineOn, so its notification has to follow
                // each actual change.
                if (SetProperty(ref this.isOnlineOn, value))
                {
                    RaisePropertyChanged("OnlineStatusColor");
                }
            }
        }

        public SolidColorBrush OnlineStatusColor
        {
            get
            {
                if (isOnlineOn == null)
                    return Brushes.Gray;
                else if (isOnlineOn.Value == false)
                    return Brushes.Red;
                else
                    return Brushes.Green;
            }
        }

        private string onlineFuncInfo;
        public string OnlineFuncInfo
        {
            get { return this.onlineFuncInfo; }
            set
            {
                // HasOnlineFuncInfo is derived from this text, so it is re-notified whenever the
                // text changes.
                if (SetProperty(ref this.onlineFuncInfo, value))
                    RaisePropertyChanged(nameof(HasOnlineFuncInfo));
            }
        }

        public bool HasOnlineFuncInfo
        {
            get { return !string.IsNullOrEmpty(onlineFuncInfo); }
        }

        /// <summary>
        /// Does nothing unless the parent is the I/O collection. On an AX5xxx drive with several
        /// channels, every other channel is notified that its data changed, and the collection is
        /// refreshed when the loop reaches this I/O's own channel. Otherwise only the collection is
        /// refreshed.
        /// </summary>
        internal async Task ConfigChanged()
        {
            if (this.ParentVM is DigitalIOsViewModel)
            {
                var DigIOCollVM = this.ParentVM as DigitalIOsViewModel;
                if (
                    (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx))
                    && (DrvData.Inverter.Channels.Count > 1))	// multiple channels
                {
                    foreach (var dmChannel in DrvData.Inverter.Channels)
                    {
                        if (dmChannel != this.DrvTree)
                        {
                            DrvLogic.NotifyDataContentChanged(dmChannel);
                        }
                        else
                        {
                            await DigIOCollVM.RefreshView();
                        }
                    }
                }
                else
                {
                    await DigIOCollVM.RefreshView();
                }
            }
        }
        #endregion OnlineStuff
    }
}
