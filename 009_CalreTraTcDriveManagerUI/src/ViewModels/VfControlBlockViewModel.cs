/*
 * Builds the V/f control block of a drive channel: a page-based view model that holds an overview
 * page and six sub-pages, keeps the control-mode flags, and draws a voltage-over-frequency
 * diagram. The constructor creates the pages and the breadcrumb list. Init then passes the drive
 * logic and tree to every page and looks up the four parameters the diagram needs. Each
 * RefreshView takes the control-mode flags from the tuning view model, refreshes only the current
 * page, and rebuilds the diagram from those parameters and the motor's connection type. Changing
 * CurrentPageViewModel rebuilds the breadcrumbs.
 */
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Acts as the container of the V/f pages and as the controller view model read through
    /// IDrvControllerViewModel.
    /// </summary>
    public class VfControlBlockViewModel : DMBaseWithPagesViewModel, IDrvControllerViewModel
    {
        /// <summary>
        /// Taken from a VfControlColViewModel parent in the constructor and null for any other
        /// parent; while null, RefreshView leaves the control-mode flags as they are.
        /// </summary>
        public TuneDriveViewModel TuneDriveVM;
        /// <summary>
        /// Parameter set number; it is passed to every page except the position control page and
        /// used in the parameter lookups.
        /// </summary>
        private int nParaSet;
        private bool isParasetSupported;

        /// <summary>
        /// The four parameter view models behind the characteristic diagram; InitParameters sets
        /// all four together or leaves all four null.
        /// </summary>
        private ParaViewModel paraVMBoostVoltage = null;
        private ParaViewModel paraVMNominalVoltage = null;
        private ParaViewModel paraVMNominalFrequency = null;
        private ParaViewModel paraVMMainVoltage = null;

        /// <summary>
        /// Backing fields of the IDrvControllerViewModel flags; each one is rewritten on every
        /// RefreshView that has a TuneDriveVM.
        /// </summary>
        private bool isNcAvailable = false;
        private bool isNcPCtrlActive = false;
        private bool isNcVCtrlActive = false;
        private bool isVCtrlActive = false;
        private bool isPCtrlActive = false;
        private bool isPCtrlWithFb2Active = false;
        private bool isFeedback1Active = false;
        private bool isFeedback2Active = false;

        public VfControlBlockViewModel()
            : this(null, 0, false)
        {
        }

        public VfControlBlockViewModel(DMBaseViewModel parentVM, int nParaSet, bool isParasetSupported)
            : base(parentVM)
        {
            this.nParaSet = nParaSet;
            this.isParasetSupported = isParasetSupported;

            // With parameter sets, set 2 gives the name "<Vf_control> @ 2"; without them, the
            // plain text is used.
            this.Name = isParasetSupported ? Strings.Vf_control + string.Format(" @ {0}", nParaSet) : Strings.Vf_control;
            // Crums must exist before InitPages assigns CurrentPageViewModel, because a change
            // notification for that property rebuilds the crumbs through InitResetCrums.
            this.Crums = new ObservableCollection<DMBreadCrumViewModel>();
            this.InitPages();
            if (ParentVM is VfControlColViewModel)
            {
                this.TuneDriveVM = (this.ParentVM as VfControlColViewModel).TuneDriveVM;
            }

            this.IsActive = true;
        }

        public VfControlOverviewViewModel VfControlOverviewVM { get; set; }
        public ErrorReactionDriveHaltViewModel ErrReactionDriveHaltVM { get; set; }
        public PositonCtrlViewModel PositionCtrlVM { get; private set; }
        public ASMStallProtectionControlViewModel ASMStallProtectionCtrlVM { get; private set; }
        public ASMAccelerationControlViewModel ASMAccelCtrlVM { get; private set; }
        public ASMSlipCompensationViewModel ASMSlipCompensationVM { get; private set; }
        public ASMStandstillMagnetizingViewModel ASMStandstillMagnetizingVM { get; private set; }

        protected override void InitPages()
        {
            // The order of this list sets page index 0 (the overview, made the current page below)
            // and the order of the pages in the page list.
            this.PageViewModels.Add(this.VfControlOverviewVM = new VfControlOverviewViewModel(this, nParaSet, isParasetSupported));
            this.PageViewModels.Add(this.PositionCtrlVM = new PositonCtrlViewModel(this));
            this.PageViewModels.Add(this.ErrReactionDriveHaltVM = new ErrorReactionDriveHaltViewModel(this, nParaSet, isParasetSupported));
            this.PageViewModels.Add(this.ASMStallProtectionCtrlVM = new ASMStallProtectionControlViewModel(this, nParaSet, isParasetSupported));
            this.PageViewModels.Add(this.ASMAccelCtrlVM = new ASMAccelerationControlViewModel(this, nParaSet, isParasetSupported));
            this.PageViewModels.Add(this.ASMSlipCompensationVM = new ASMSlipCompensationViewModel(this, nParaSet, isParasetSupported));
            this.PageViewModels.Add(this.ASMStandstillMagnetizingVM = new ASMStandstillMagnetizingViewModel(this, nParaSet, isParasetSupported));
            base.CurrentPageViewModel = this.PageViewModels[0];
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if (this.DrvLogic != null && this.DrvTree != null)
            {

                // A product revision that matches any of the four drive families switches the
                // block to torque wording. Otherwise it uses current wording, so TorIcalText
                // becomes "I*" instead of "T*".
                this.IsTorqueCharacteristicSupported = Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx);
                this.TorIcalText = this.IsTorqueCharacteristicSupported ? "T*" : "I*";
                this.TorIffText = this.IsTorqueCharacteristicSupported ? "T ff" : "I ff";
                // Only pages that derive from DMBaseViewModel receive the drive logic and tree.
                foreach (IPageViewModel model in PageViewModels)
                {
                    if (model is DMBaseViewModel)
                    {
                        ((DMBaseViewModel)model).Init(driveLogic, idrvTree);
                    }
                }

                // Runs last because the lookups need the TcLogic and DrvTree set by base.Init.
                InitParameters();
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (await base.RefreshView(eRequestMode) == false)
            {
                return false;
            }

            if(this.TuneDriveVM != null)
            {
                // Derives the NC flags from the drive's own mode. Drive position control gives
                // IsNcPCtrlActive false and IsNcVCtrlActive false. Drive velocity control alone
                // gives IsNcPCtrlActive true. With neither mode, IsNcVCtrlActive is true and the
                // check below clears IsNcPCtrlActive again.
                this.IsDrivePCtrlActive = this.TuneDriveVM.OperationModeVM.IsDrivePCtrlActive;
                this.IsDriveVCtrlActive = this.TuneDriveVM.OperationModeVM.IsDriveVCtrlActive;
                this.IsFeedback2Active = this.TuneDriveVM.OperationModeVM.IsDrivePCtrlWithFb2Active;
                // Feedback 1 counts only under drive position control without the second feedback.
                this.IsFeedback1Active = !this.IsFeedback2Active && this.IsDrivePCtrlActive;
                this.IsNcPCtrlActive = !this.IsDrivePCtrlActive;
                this.IsNcVCtrlActive = (!this.IsDrivePCtrlActive && !this.IsDriveVCtrlActive);
                // IsDrvTorIsetActive is a plain auto-property, so this assignment raises no change
                // notification.
                this.IsDrvTorIsetActive = this.IsNcVCtrlActive && !Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP70xx);
                if (this.IsNcVCtrlActive)
                {
                    this.IsNcPCtrlActive = false;
                }
            }

            this.IsNcAvailable = this.DrvLogic.IsLInkedNcItemExisted(this.DrvTree);

            if (this.CurrentPageViewModel != null)
            {
                // Only the visible page is refreshed; the other pages keep their old values until
                // they become current.
                await ((DMBaseViewModel)this.CurrentPageViewModel).RefreshView(eRequestMode);
            }

            // Runs on every refresh, so the diagram follows changes to the four parameters and to
            // the motor connection type.
            await RefreshCharacteristicDiagram();

            return true;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                // Only changes of the online state cause a refresh; all other status properties
                // are ignored.
                if (statusProp == "IsDriveOnline")
                {
                    await this.RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }

        public override async Task<bool> Download()
        {
            try
            {
                // Returns false without writing anything when the refresh may be skipped or there
                // is no drive logic.
                if (CanIgnoreRefreshView() || this.DrvLogic == null)
                {
                    return false;
                }
                if (this.CurrentPageViewModel != null)
                {
                    // Writes only the current page; edits left on other pages are not sent by this
                    // call.
                    return await ((DMBaseViewModel)this.CurrentPageViewModel).Download();
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "CurrentPageViewModel")
            {
                this.InitResetCrums();
            }
        }

        /// <summary>
        /// Clears the four diagram parameters and looks them up again, so a second Init does not
        /// keep values from an earlier tree.
        /// </summary>
        private void InitParameters()
        {
            this.paraVMBoostVoltage = null;
            this.paraVMNominalVoltage = null;
            this.paraVMNominalFrequency = null;
            this.paraVMMainVoltage = null;

            List<ParaData> allParamList = this.TcLogic.GetOfflineParameterlist();
            ParaData boostVoltageData = TcLogic.GetParamterPerDMPropName(DrvTree, allParamList, DriveManagerParaNames.VfControl_BoostVoltage, this.nParaSet);
            ParaData nominalVoltageData = TcLogic.GetParamterPerDMPropName(DrvTree, allParamList, DriveManagerParaNames.VfControl_NominalVoltage, this.nParaSet);
            ParaData nominalFrequencyData = TcLogic.GetParamterPerDMPropName(DrvTree, allParamList, DriveManagerParaNames.VfControl_NominalFrequency, this.nParaSet);
            ParaData mainVoltageData = null;
            // Main voltage is read from the inverter device above this channel, with index 0
            // instead of the parameter set.
            if (this.DrvTree != null && this.DrvTree.Parent != null && this.DrvTree.Parent is DMInverterType)
            {
                DMInverterTypeDevice dMInverterTypeDevice = (this.DrvTree.Parent as DMInverterType).Device;
                if (dMInverterTypeDevice != null)
                {
                    mainVoltageData = TcLogic.GetParamterPerDMPropName(dMInverterTypeDevice, allParamList, "MainVoltage", 0);
                }
            }


            // The view models are built only when all four parameters exist and the tree node is
            // an inverter channel; in every other case all four stay null and no diagram is drawn.
            if (boostVoltageData != null && nominalVoltageData != null && nominalFrequencyData != null && mainVoltageData != null)
            {
                int? nChannelIndex = new int?();
                if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
                {
                    nChannelIndex = new int?((this.DrvTree as DMInverterChannelType).ChnId);
                }

                if (nChannelIndex.HasValue)
                {
                    this.paraVMBoostVoltage = new ParaViewModel(boostVoltageData, nChannelIndex, true);
                    this.paraVMNominalVoltage = new ParaViewModel(nominalVoltageData, nChannelIndex, true);
                    this.paraVMNominalFrequency = new ParaViewModel(nominalFrequencyData, nChannelIndex, true);
                    this.paraVMMainVoltage = new ParaViewModel(mainVoltageData, nChannelIndex, true);
                }
            }
        }

        #region FubAnalysis

        public IndividualFitCharacteristicDiagram VfCharcteristicDiagram { get; set; }

        /// <summary>
        /// Rebuilds VfCharcteristicDiagram, or leaves it null, and always raises its change
        /// notification at the end.
        /// </summary>
        public async Task RefreshCharacteristicDiagram()
        {
            this.VfCharcteristicDiagram = null;
            double[] xValues = null;
            double[] yValues = null;
            IndividualFitCharacteristicDiagram.Function myFunction = null;
            IndividualFitCharacteristicDiagram.CheckFunction validateFunction = null;

            double? fBoostVoltage = this.paraVMBoostVoltage?.DoubleValue;
            double? fNominalVoltage = this.paraVMNominalVoltage?.DoubleValue;
            double? fNominalFrequency = this.paraVMNominalFrequency?.DoubleValue;
            double? fMaxPhaseVoltage = this.paraVMMainVoltage?.DoubleValue;
            // Reads the motor type from the drive's set values. Without an asynchronous motor
            // entry, neither voltage is converted and the main voltage is used as the maximum.
            DMMotorType dMMotorType = await this.DrvLogic.TryGetMotorTypeFromDrive(this.TcLogic, this.DrvTree as DMInverterChannelType, 0, WhichValue.SetValue);
            if (dMMotorType != null)
            {
                AsynchronousMotorType asynchronousMotorType = dMMotorType.AsynchronAcMotorDatabase;
                if (asynchronousMotorType != null)
                {
                    // star
                    if (asynchronousMotorType.ConnectionType == AsynchronousMotorTypeConnectionType.StarConnection)
                    {
                        // Star connection example: nominal 400 V becomes about 565.7 V and the
                        // maximum stays at the main voltage. In a delta connection, 400 V becomes
                        // about 326.6 V and a 400 V main voltage gives a maximum of about 230.9 V.
                        fNominalVoltage = fNominalVoltage * Math.Sqrt(2.0);
                        fMaxPhaseVoltage = this.paraVMMainVoltage?.DoubleValue;
                    }
                    else // delta
                    {
                        fNominalVoltage = fNominalVoltage * Math.Sqrt(2.0 / 3.0);
                        fMaxPhaseVoltage = this.paraVMMainVoltage?.DoubleValue / Math.Sqrt(3);
                    }
                }
            }
        

            // A zero boost is allowed, but the nominal voltage, nominal frequency and maximum must
            // be positive, so the slope below never divides by zero.
            if (fBoostVoltage.HasValue && fBoostVoltage.Value >= 0.0 && fNominalVoltage != null && fNominalVoltage.Value > 0.0 && fNominalFrequency.HasValue && fNominalFrequency.Value > 0.0 && fMaxPhaseVoltage != null &&  fMaxPhaseVoltage.Value > 0.0)
            {
                // Voltage at a frequency is the vector sum of the boost and the linear V/f part,
                // capped at the maximum. With boost 10, slope 565.7/50 and frequency 10 Hz, this
                // gives sqrt(10² + 113.1²) ≈ 113.6 V.
                myFunction = delegate
                (double frequency)
                {
                    double y1 = fBoostVoltage.Value;
                    double y2 = (fNominalVoltage.Value / fNominalFrequency.Value) * frequency;
                    double y = Math.Sqrt(Math.Pow(y1, 2) + Math.Pow(y2, 2));
                    if (y > fMaxPhaseVoltage.Value)
                    {
                        return fMaxPhaseVoltage.Value;
                    }
                    return y;
                };

                validateFunction = delegate
                {
                    return true;
                };

                // If the boost is at or above the maximum, there is no crossing frequency, no
                // points are made and the diagram stays null.
                double phaseDiff = Math.Pow(fMaxPhaseVoltage.Value, 2) - Math.Pow(fBoostVoltage.Value, 2);
                if (phaseDiff > 0)
                {
                    // Frequency at which the curve reaches the maximum: sqrt(max² − boost²)
                    // divided by the slope. With max 400, boost 10, 565.7 V and 50 Hz, this is
                    // about 35.3 Hz.
                    double fItsFrequency = Math.Sqrt(phaseDiff) * (fNominalFrequency.Value / fNominalVoltage.Value);
                    bool bAddItsMarker = false;
                    List<Tuple<double, double>> vpairs = new List<Tuple<double, double>>();
                    for (int i = 0; i < 8; i++)
                    {
                        // Eight samples at 0/5 to 7/5 of nominal frequency, so 0 to 70 Hz in 10 Hz
                        // steps for 50 Hz.
                        double fFrequency = (fNominalFrequency.Value / 5) * i;
                        double fVoltage = fFrequency > fItsFrequency ? fMaxPhaseVoltage.Value : Math.Round(myFunction(fFrequency));

                        // The crossing point is added once, before the first sample above it. In
                        // the example, (35, 400) comes before (40, 400), giving nine points. When
                        // the crossing lies beyond the last sample, only the eight samples remain.
                        if (fFrequency > fItsFrequency && bAddItsMarker == false)
                        {
                            vpairs.Add(new Tuple<double, double>(Math.Round(fItsFrequency), Math.Round(fMaxPhaseVoltage.Value)));
                            bAddItsMarker = true;
                        }
                        vpairs.Add(new Tuple<double, double>(Math.Round(fFrequency), Math.Round(fVoltage)));
                    }

                    xValues = vpairs.Select(p => p.Item1).ToArray();
                    yValues = vpairs.Select(p => p.Item2).ToArray();
                }

            }

            // Any positive phase difference yields at least eight points, so the length check only
            // rejects the null cases.
            if (xValues != null && yValues != null && xValues.Length == yValues.Length && xValues.Length > 2 && myFunction != null && validateFunction != null)
            {
                this.VfCharcteristicDiagram = new IndividualFitCharacteristicDiagram();
                this.VfCharcteristicDiagram.setUnit(new Tuple<string, string>("Hz", "V"));
                this.VfCharcteristicDiagram.PlotVisible = true;
                this.VfCharcteristicDiagram.setDiagramSize(200, 150);
                this.VfCharcteristicDiagram.setData(new Privalix.TcDriveCommon.LinAlg.Vector(xValues), new Privalix.TcDriveCommon.LinAlg.Vector(yValues));
                // The red marker is placed at the nominal frequency and the nominal voltage after
                // the connection scaling above.
                this.VfCharcteristicDiagram.SetRedMarkers(new Tuple<double, double>(fNominalFrequency.Value, fNominalVoltage.Value));
                this.VfCharcteristicDiagram.RedScatterLegend = Strings.Motor_nominal_point;
                this.VfCharcteristicDiagram.MyFunction = myFunction;
                this.VfCharcteristicDiagram.ValidateFunction = validateFunction;
                this.VfCharcteristicDiagram.RefreshPlot();
            }
            this.OnPropertyChanged("VfCharcteristicDiagram");
        }
        #endregion FubAnalysis

        #region IDrvControllerViewModel Members
        /// <summary>
        /// IDrvControllerViewModel flags with change notification; RefreshView sets all of them
        /// except IsDrivePCtrlWithFb2Active.
        /// </summary>
        public bool IsNcAvailable
        {
            get => this.isNcAvailable;
            set
            {
                this.SetProperty<bool>(ref this.isNcAvailable, value, "IsNcAvailable");
            }
        }

        public bool IsNcPCtrlActive
        {
            get => this.isNcPCtrlActive;
            set
            {
                this.SetProperty<bool>(ref this.isNcPCtrlActive, value, "IsNcPCtrlActive");
            }
        }

        public bool IsNcVCtrlActive
        {
            get => this.isNcVCtrlActive;
            set
            {
                this.SetProperty<bool>(ref this.isNcVCtrlActive, value, "IsNcVCtrlActive");
            }
        }

        public bool IsDriveVCtrlActive
        {
            get => this.isVCtrlActive;
            set
            {
                this.SetProperty<bool>(ref this.isVCtrlActive, value, "IsDriveVCtrlActive");
            }
        }

        public bool IsDrivePCtrlActive
        {
            get => this.isPCtrlActive;
            set
            {
                this.SetProperty<bool>(ref this.isPCtrlActive, value, "IsDrivePCtrlActive");
            }
        }

        public bool IsDrivePCtrlWithFb2Active
        {
            get => this.isPCtrlWithFb2Active;
            set
            {
                this.SetProperty<bool>(ref this.isPCtrlWithFb2Active, value, "IsDrivePCtrlWithFb2Active");
            }
        }

        public bool IsFeedback1Active
        {
            get => this.isFeedback1Active;
            set
            {
                this.SetProperty<bool>(ref this.isFeedback1Active, value, "IsFeedback1Active");
            }
        }

        public bool IsFeedback2Active
        {
            get => this.isFeedback2Active;
            set
            {
                this.SetProperty<bool>(ref this.isFeedback2Active, value, "IsFeedback2Active");
            }
        }

        #region other controlblock
        /// <summary>
        /// Fixed answers for features that are off in this block; IsFieldWeakeningSupported,
        /// IsTffSupported and IsTorqueCtrlFilterSupported stay false.
        /// </summary>
        public bool IsInternalPosition { get => false; }
        public bool IsTffSupported { get => false; }
        private string torIcalText = "T*";
        public string TorIcalText
        {
            get => torIcalText;
            set
            {
                this.SetProperty<string>(ref torIcalText, value, "TorIcalText");
            }
        }
        /// <summary>
        /// This block has no current or torque set value texts, so both stay null.
        /// </summary>
        public string TorIsetText => null;
        public string TorIsetAddText => null;
        private string torIffText = "T ff";
        public string TorIffText
        {
            get => torIffText;
            set
            {
                this.SetProperty<string>(ref torIffText, value, "TorIffText");
            }
        }
        public bool IsFieldWeakeningSupported => false;
        private bool isTorqueCharacteristicSupported;
        public bool IsTorqueCharacteristicSupported
        {
            get { return isTorqueCharacteristicSupported; }
            set
            {
                this.SetProperty<bool>(ref isTorqueCharacteristicSupported, value, "IsTorqueCharacteristicSupported");
            }
        }
        public bool IsDrvTorIsetActive { get; set; }
        public bool IsTorqueCtrlFilterSupported => false;

        #endregion other controlblock
        #endregion IDrvControllerViewModel Members

        #region Breadcrums
        public ObservableCollection<DMBreadCrumViewModel> Crums { get; private set; }

        /// <summary>
        /// Called on every change of CurrentPageViewModel; it clears the trail first so crumbs
        /// never pile up.
        /// </summary>
        private void InitResetCrums()
        {
            this.Crums.Clear();

            if (base.CurrentPageViewModel != null)
            {
                this.AddCrums();
            }
            else
            {
                // Without a current page, the trail is just the overview crumb.
                this.Crums.Add(new DMBreadCrumViewModel(this, this.VfControlOverviewVM));
            }
        }

        private void AddCrums()
        {
            if (this.CurrentPageViewModel != null)
            {
                // The first crumb is the overview, and its dropdown lists the six sub-pages. A
                // second crumb for the current page is added only when that page is not the
                // overview.
                DMBreadCrumViewModel dmBreadCrumViewModel = new DMBreadCrumViewModel(this, this.VfControlOverviewVM);
                this.Crums.Add(dmBreadCrumViewModel);
                dmBreadCrumViewModel.Items.Add(new DMBreadCrumViewModel(this, this.PositionCtrlVM));
                dmBreadCrumViewModel.Items.Add(new DMBreadCrumViewModel(this, this.ErrReactionDriveHaltVM));
                dmBreadCrumViewModel.Items.Add(new DMBreadCrumViewModel(this, this.ASMStallProtectionCtrlVM));
                dmBreadCrumViewModel.Items.Add(new DMBreadCrumViewModel(this, this.ASMAccelCtrlVM));
                dmBreadCrumViewModel.Items.Add(new DMBreadCrumViewModel(this, this.ASMSlipCompensationVM));
                dmBreadCrumViewModel.Items.Add(new DMBreadCrumViewModel(this, this.ASMStandstillMagnetizingVM));
                if (this.CurrentPageViewModel != this.VfControlOverviewVM)
                {
                    DMBreadCrumViewModel item = new DMBreadCrumViewModel(this, this.CurrentPageViewModel);
                    this.Crums.Add(item);
                }
            }
        }

        #endregion Breadcrums
        /// <summary>
        /// Returns one overview node, always expanded, with the six sub-pages as children. A node
        /// is selected only while the parent is active and its page is current; the list is empty
        /// before the pages exist.
        /// </summary>
        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            List<NavigatorTreeViewModel> nVMs = new List<NavigatorTreeViewModel>();

            if (this.VfControlOverviewVM != null)
            {
                var ctrldeepVM = new NavigatorTreeViewModel(this.VfControlOverviewVM);
                ctrldeepVM.IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.VfControlOverviewVM ? true : false;
                ctrldeepVM.IsExpanded = true;

                ctrldeepVM.Children.Add(new NavigatorTreeViewModel(this.PositionCtrlVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.PositionCtrlVM ? true : false });
                ctrldeepVM.Children.Add(new NavigatorTreeViewModel(this.ErrReactionDriveHaltVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.ErrReactionDriveHaltVM ? true : false });
                ctrldeepVM.Children.Add(new NavigatorTreeViewModel(this.ASMStallProtectionCtrlVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.ASMStallProtectionCtrlVM ? true : false });
                ctrldeepVM.Children.Add(new NavigatorTreeViewModel(this.ASMAccelCtrlVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.ASMAccelCtrlVM ? true : false });
                ctrldeepVM.Children.Add(new NavigatorTreeViewModel(this.ASMSlipCompensationVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.ASMSlipCompensationVM ? true : false });
                ctrldeepVM.Children.Add(new NavigatorTreeViewModel(this.ASMStandstillMagnetizingVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.ASMStandstillMagnetizingVM ? true : false });
                nVMs.Add(ctrldeepVM);
            }
            return nVMs;
        }
    }
}
