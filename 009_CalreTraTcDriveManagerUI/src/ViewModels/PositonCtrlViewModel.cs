/*
 * Builds and drives the position-controller page of a drive view, with one parameter editor per
 * drive parameter key. Init runs the base setup, then creates every editor and registers it with a
 * shared collector, but only when a drive logic is present. RefreshView refreshes the base and the
 * collector, then works out from which editors carry parameter data a set of bindable flags that
 * choose which parts of the layout are shown. Download hands the write-back to the same collector.
 * Init must run before RefreshView or Download can reach any editor, because the editor properties
 * stay null until then.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using CalreTra.TcDriveManagerLib;
    using CalreTra.TcDriveManagerUI.Culture;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public class PositonCtrlViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Chains to the parent-taking constructor with null, so the page name is set the same way
        /// on both construction paths.
        /// </summary>
        public PositonCtrlViewModel()
            :this(null)
        {

        }

        /// <summary>
        /// show only position controller gain, others are collapsed or hidden
        /// </summary>
        private bool isOnlyPosGainSupported = true;

        /// <summary>
        /// Backing fields for the flag properties below. Apart from the gain-only flag, which
        /// starts true, they all start false, so before the first full refresh the layout shows the
        /// gain editor only.
        /// </summary>
        private bool isPosCmdLimitSupported;

        private bool isPosDelaySupported;

        /// <summary>
        /// These three combination flags, together with the gain-only flag, are mutually exclusive
        /// once RefreshView has run. Exactly one of the four is true for any mix of command-limit
        /// and delay support.
        /// </summary>
        private bool isPosCmdLimitNoDelaySupported;

        private bool isPosDelayNoCmdLimitSupported;

        private bool isPosCmdLimitAndDelaySupported;

        /// <summary>
        /// Set from whether the velocity feed-forward time editor has parameter data.
        /// </summary>
        private bool isVeloFFDelaySupported;

        /// <summary>
        /// Set from whether the acceleration feed-forward path editor has parameter data.
        /// </summary>
        private bool isAccelPathSupported;

        /// <summary>
        /// Owns every editor built in InitEditors. Refresh and download are both forwarded through
        /// it rather than to the editors one by one.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();


        public PositonCtrlViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Position_controller;
        }

        /// <summary>
        /// Returns null when there is no parent or when the parent does not implement the
        /// controller interface, so callers must check it before use.
        /// </summary>
        public IDrvControllerViewModel CtrlBlockVM
        {
            get
            {
                return ParentVM as IDrvControllerViewModel;
                
            }
        }

        /// <summary>
        /// The base Init has to run first, since the DrvLogic and DrvTree it provides are read by
        /// the check below and by InitEditors.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            // Without a drive logic no editors are created, and every editor property keeps its
            // null value.
            if (DrvLogic != null)
            {
                InitEditors();

                // Runs after InitEditors so the collector is initialised with its full set of
                // editors.
                paraViewExColl.Init(this);
            }                      
        }

        /// <summary>
        /// Returns false, and leaves the flags as they were, when the refresh is skipped or no
        /// drive logic is present. Otherwise it returns true after recomputing every flag.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;

            await base.RefreshView(eRequestMode);

            // The flags below read each editor's ParaData only after the collector refresh has
            // been awaited, so they reflect the refreshed editors.
            await paraViewExColl.RefreshView(eRequestMode);

            // Support means the editor was created and also holds parameter data. A null editor,
            // which happens when Init never built the editors, counts as unsupported.
            IsPosCmdLimitSupported = (PCtrlCmdLimit != null && PCtrlCmdLimit.ParaData != null);
            IsPosDelaySupported = (PCtrlT != null && PCtrlT.ParaData != null);
            // Example: with a command limit present and no delay, the no-delay flag is true and
            // the other three combination flags are false. With neither present, only the
            // gain-only flag is true.
            IsPosCmdLimitNoDelaySupported = IsPosCmdLimitSupported && !IsPosDelaySupported;
            IsPosDelayNoCmdLimitSupported = !IsPosCmdLimitSupported && IsPosDelaySupported;
            IsPosCmdLimitAndDelaySupported = IsPosCmdLimitSupported && IsPosDelaySupported;
            IsOnlyPosGainSupported = !IsPosCmdLimitSupported && !IsPosDelaySupported;
            IsVeloFFDelaySupported = (VeloFeedForwardT != null && VeloFeedForwardT.ParaData != null);
            IsAccelPathSupported = (AccelFeedForwardP != null && AccelFeedForwardP.ParaData != null);
            return true;
        }

        /// <summary>
        /// Returns true only when the collector download completes without throwing.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                // Uses the same guard as RefreshView, so a skipped refresh also skips the
                // write-back.
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                await paraViewExColl.Download();
            }
            catch
            {
                // Any exception from the guard or the collector is swallowed here, and the caller
                // sees only false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each flag setter goes through SetProperty, passing its own property name, so bound views
        /// are notified when the value is assigned.
        /// </summary>
        public bool IsPosCmdLimitSupported
        {
            get
            {
                return isPosCmdLimitSupported;
            }
            set
            {
                SetProperty(ref isPosCmdLimitSupported, value, nameof(IsPosCmdLimitSupported));
            }
        }

        public bool IsPosDelaySupported
        {
            get
            {
                return isPosDelaySupported;
            }
            set
            {
                SetProperty(ref isPosDelaySupported, value, nameof(IsPosDelaySupported));
            }
        }

        public bool IsPosCmdLimitNoDelaySupported
        {
            get
            {
                return isPosCmdLimitNoDelaySupported;
            }
            set
            {
                SetProperty(ref isPosCmdLimitNoDelaySupported, value, nameof(IsPosCmdLimitNoDelaySupported));
            }
        }

        public bool IsPosDelayNoCmdLimitSupported
        {
            get
            {
                return isPosDelayNoCmdLimitSupported;
            }
            set
            {
                SetProperty(ref isPosDelayNoCmdLimitSupported, value, nameof(IsPosDelayNoCmdLimitSupported));
            }
        }

        public bool IsPosCmdLimitAndDelaySupported
        {
            get
            {
                return isPosCmdLimitAndDelaySupported;
            }
            set
            {
                SetProperty(ref isPosCmdLimitAndDelaySupported, value, nameof(IsPosCmdLimitAndDelaySupported));
            }
        }

        public bool IsOnlyPosGainSupported
        {
            get
            {
                return isOnlyPosGainSupported;
            }
            set
            {
                SetProperty(ref isOnlyPosGainSupported, value, nameof(IsOnlyPosGainSupported));
            }
        }

        public bool IsVeloFFDelaySupported
        {
            get
            {
                return isVeloFFDelaySupported;
            }
            set
            {
                SetProperty(ref isVeloFFDelaySupported, value, nameof(IsVeloFFDelaySupported));
            }
        }

        public bool IsAccelPathSupported
        {
            get
            {
                return isAccelPathSupported;
            }
            set
            {
                SetProperty(ref isAccelPathSupported, value, nameof(IsAccelPathSupported));
            }
        }

        #region paras viewmodel

        /// <summary>
        /// Set once in InitEditors and replaced if Init builds the editors again. The view binds to
        /// these, and RefreshView uses their ParaData to derive the support flags.
        /// </summary>
        public ParaViewModelEx PCtrlKp { get; private set; }
        public ParaViewModelEx PCtrlT { get; private set; }
        public ParaViewModelEx PCtrlCmdLimit { get; private set; }
        public ParaViewModelEx PosSet { get; private set; }
        public ParaViewModelEx AccelFeedForwardK { get; private set; }
        public ParaViewModelEx AccelFeedForwardT { get; private set; }
        public ParaViewModelEx AccelFeedForwardP { get; private set; }
        public ParaViewModelEx TorqueFeedForward { get; private set; }
        public ParaViewModelEx VeloFeedForwardK { get; private set; }
        public ParaViewModelEx VeloFeedForwardT { get; private set; }
        public ParaViewModelEx VeloFeedForward { get; private set; }
        public ParaViewModelEx EffPosCmd { get; private set; }
        public ParaViewModelEx FollowingDistance { get; private set; }
        public ParaViewModelEx PosCtrlOutput { get; private set; }
        public ParaViewModelEx PosActFb1 { get; private set; }
        public ParaViewModelEx PosActInternal { get; private set; }
        public ParaViewModelEx PosActFb2 { get; private set; }
        public ParaViewModelEx IPOLType { get; private set; }
        #endregion paras viewmodel

        /// <summary>
        /// Each editor is created from a parameter key and the optional channel index, given a
        /// display name and, for some, a vertical alignment. It is then stored in its property and
        /// added to the collector. Every editor must be added to the collector, or it will be left
        /// out of refresh and download.
        /// </summary>
        private void InitEditors()
        {
            // Stays null unless the drive tree node is an inverter channel, in which case the
            // editors are bound to that channel's id.
            int? selIndex = null;
            if(DrvTree!=null && DrvTree is DMInverterChannelType)
            {
                selIndex = (DrvTree as DMInverterChannelType).ChnId;
            }

            ParaViewModelEx PCtrlKpVm = new ParaViewModelEx("PositionControl_Kv", selIndex);
            PCtrlKpVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Kv;
            PCtrlKp = PCtrlKpVm;
            paraViewExColl.AddParaViewModelEx(PCtrlKpVm);

            ParaViewModelEx PCtrlTVm = new ParaViewModelEx("PositionControl_T", selIndex);
            PCtrlTVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.T;
            PCtrlT = PCtrlTVm;
            paraViewExColl.AddParaViewModelEx(PCtrlTVm);


            // This is the only editor that hides its display name instead of setting one.
            ParaViewModelEx PCtrlCmdLimitVm = new ParaViewModelEx("PositionControl_CmdLimit", selIndex);
            PCtrlCmdLimitVm.DisplayNameVisibility = Visibility.Collapsed;
            PCtrlCmdLimit = PCtrlCmdLimitVm;
            paraViewExColl.AddParaViewModelEx(PCtrlCmdLimitVm);


            ParaViewModelEx PosSetVm = new ParaViewModelEx("PositionControl_PSet", selIndex);
            PosSetVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.P_set;
            // Editors given a vertical alignment here and below get a different layout from those
            // left at the default.
            PosSetVm.Alignment = Orientation.Vertical;
            PosSet = PosSetVm;
            paraViewExColl.AddParaViewModelEx(PosSetVm);


            ParaViewModelEx AccelFeedForwardKVm = new ParaViewModelEx("PositionControl_Accel_FeedForward_K", selIndex);
            AccelFeedForwardKVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.K;
            AccelFeedForwardK = AccelFeedForwardKVm;
            paraViewExColl.AddParaViewModelEx(AccelFeedForwardKVm);

        // Shares its display name with the position and velocity time editors, and its partner K
        // editor shares one with the velocity K editor. Only the property each is bound through
        // tells them apart.
        ParaViewModelEx AccelFeedForwardTVm = new ParaViewModelEx("PositionControl_Accel_FeedForward_T", selIndex);
            AccelFeedForwardTVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.T;
            AccelFeedForwardT = AccelFeedForwardTVm;
            paraViewExColl.AddParaViewModelEx(AccelFeedForwardTVm);


            ParaViewModelEx TorqueFeedForwardVm = new ParaViewModelEx("PositionControl_Torque_FeedForward", selIndex);
            TorqueFeedForwardVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Torque_feed;
            TorqueFeedForwardVm.Alignment = Orientation.Vertical;
            TorqueFeedForward = TorqueFeedForwardVm;
            paraViewExColl.AddParaViewModelEx(TorqueFeedForwardVm);


            ParaViewModelEx VeloFeedForwardKVm = new ParaViewModelEx("PositionControl_Velo_FeedForward_K", selIndex);
            VeloFeedForwardKVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.K;
            VeloFeedForwardK = VeloFeedForwardKVm;
            paraViewExColl.AddParaViewModelEx(VeloFeedForwardKVm);


            ParaViewModelEx VeloFeedForwardTVm = new ParaViewModelEx("PositionControl_Velo_FeedForward_T", selIndex);
            VeloFeedForwardTVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.T;
            VeloFeedForwardT = VeloFeedForwardTVm;
            paraViewExColl.AddParaViewModelEx(VeloFeedForwardTVm);


            ParaViewModelEx VeloFeedForwardVm = new ParaViewModelEx("PositionControl_Velo_FeedForward", selIndex);
            VeloFeedForwardVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Velo_feed;
            VeloFeedForwardVm.Alignment = Orientation.Vertical;
            VeloFeedForward = VeloFeedForwardVm;
            paraViewExColl.AddParaViewModelEx(VeloFeedForwardVm);


            ParaViewModelEx EffPosCmdVm = new ParaViewModelEx("PositionControl_EffPosCmd", selIndex);
            EffPosCmdVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Eff_position_command;
            EffPosCmdVm.Alignment = Orientation.Vertical;
            EffPosCmd = EffPosCmdVm;
            paraViewExColl.AddParaViewModelEx(EffPosCmdVm);


            ParaViewModelEx FollowingDistanceVm = new ParaViewModelEx("PositionControl_FollowingDistance", selIndex);
            FollowingDistanceVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Follwing_error_value;
            FollowingDistanceVm.Alignment = Orientation.Vertical;
            FollowingDistance = FollowingDistanceVm;
            paraViewExColl.AddParaViewModelEx(FollowingDistanceVm);


            ParaViewModelEx PosCtrlOutputVm = new ParaViewModelEx("PositionControl_PosCtrlOutput", selIndex);
            PosCtrlOutputVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Pos_controller_output;
            PosCtrlOutputVm.Alignment = Orientation.Vertical;
            PosCtrlOutput = PosCtrlOutputVm;
            paraViewExColl.AddParaViewModelEx(PosCtrlOutputVm);


            // The three actual-position keys carry no PositionControl_ prefix, unlike the other
            // keys used here.
            ParaViewModelEx PosActFb1Vm = new ParaViewModelEx("PosActFb1", selIndex);
            PosActFb1Vm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.P_act_Fb1;
            PosActFb1Vm.Alignment = Orientation.Vertical;
            PosActFb1 = PosActFb1Vm;
            paraViewExColl.AddParaViewModelEx(PosActFb1Vm);


            ParaViewModelEx PosActInternalVm = new ParaViewModelEx("PosActInternal", selIndex);
            PosActInternalVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.P_act_internal;
            PosActInternalVm.Alignment = Orientation.Vertical;
            PosActInternal = PosActInternalVm;
            paraViewExColl.AddParaViewModelEx(PosActInternalVm);


            ParaViewModelEx PosActFb2Vm = new ParaViewModelEx("PosActFb2", selIndex);
            PosActFb2Vm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.P_act_Fb2;
            PosActFb2Vm.Alignment = Orientation.Vertical;
            PosActFb2 = PosActFb2Vm;
            paraViewExColl.AddParaViewModelEx(PosActFb2Vm);


            ParaViewModelEx IPOLTypeVm = new ParaViewModelEx("PositionControl_IPOL_Type", selIndex);
            IPOLTypeVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Type;
            IPOLTypeVm.Alignment = Orientation.Vertical;
            IPOLType = IPOLTypeVm;
            paraViewExColl.AddParaViewModelEx(IPOLTypeVm);


            // Created last and the only editor set explicitly to horizontal alignment. Its
            // parameter data decides IsAccelPathSupported.
            ParaViewModelEx AccelFeedForwardPVm = new ParaViewModelEx("PositionControl_Accel_FeedForward_P", selIndex);
            AccelFeedForwardPVm.DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Acceleration_feed_forward_path;
            AccelFeedForwardPVm.Alignment = Orientation.Horizontal;
            AccelFeedForwardP = AccelFeedForwardPVm;
            paraViewExColl.AddParaViewModelEx(AccelFeedForwardPVm);
        }
    }
}
