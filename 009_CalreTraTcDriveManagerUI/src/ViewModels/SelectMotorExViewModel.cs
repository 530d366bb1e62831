/*
 * Backs a dialog for choosing the motor on one drive channel, either from a motor database
 * filtered by vendor and cascading filters or as a manually entered data sheet. The constructor
 * reads supply, voltage, current and feedback-interface data for the channel from DriveLogic and
 * TwinCATLogic and restores state from any motor already configured. Init then rebuilds the filter
 * dictionaries in a fixed order: construct type, brake, series, application requirement, feedback
 * and shaft. Each filter setter rebuilds the filters that depend on it and then calls
 * UpdateMotorSelections. That call either fills the manual-input form or runs the order-code regex
 * filtering and suitability checks that build the motor tree. SelectedDMMotor and the OK handling
 * turn the final selection into a DMMotorType, with cable length, control mode and temperature
 * sensor applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Microsoft.Win32;

using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using System.Collections.ObjectModel;


namespace CalreTra.TcDriveManagerUI.ViewModels
{

    public class SelectMotorExViewModel : SelectMotorViewModelBase
    {
        /// <summary>
        /// Filled by reference from GetPowerSupplySettings in the constructor, together with
        /// voltageInV. It feeds the suitability checks, the curve supply label and the cable-length
        /// rule.
        /// </summary>
        MainSupplyType mainSupplyType;
        /// <summary>
        /// Feedback interfaces the channel accepts, keyed by rotary or linear kind. They are filled
        /// as out arguments in the constructor and stay null when any constructor dependency is
        /// null. Readers check for null before use.
        /// </summary>
        Dictionary<KindType, List<AbsolutePositionInterfaceType>> supportedAbsInterfaces;
        Dictionary<KindType, List<RelativePositionInterfaceType>> supportedRelativeInterfaces;
        DriveLogic DrvLogic;
        TwinCATLogic TcLogic;
        System.Globalization.CultureInfo culture;
        TcDMDrive DrvData;
        /// <summary>
        /// Starts true and is overwritten in the constructor whenever drive, TwinCAT logic and
        /// channel are all given.
        /// </summary>
        bool hasPrivalixProduct = true;
        double voltageInV;
        /// <summary>
        /// Effective main voltage used for motor control. A null value turns the cable-length
        /// editor off and is handed to the curve view models and the current checks.
        /// </summary>
        MDDouble umain;
        /// <summary>
        /// Database channel current at the given supply and umain. It is passed to
        /// CheckIfMotorCurrentSuitableForDevice for every database motor.
        /// </summary>
        MDDouble drvDatabaseChnIcont;
        EcProtocolType protocalType;
        /// <summary>
        /// Produces the manual data sheet view model. It is reset each time the manual-input UI is
        /// rebuilt.
        /// </summary>
        ManualDataSheetGenHelper manualDataSheetGenHelper = new ManualDataSheetGenHelper();
        bool drvSupportsVoltageCompensation;
        /// <summary>
        /// Block id from the constructor, passed to every ControllerType built for the motor curve.
        /// </summary>
        int nBlock;
        ConstrTypeType selectedConstructType;
        MotorBrakeFilterEnum selectedMotorBrake;
        bool hasMotorBrakeFilters;
        bool hasPrivalixSerieFilters;
        bool hasPrivalixMotorApplicationRequirementFilters;
        MotorApplicationDesignEnum selApplicationRequirement;
        bool hasPrivalixMotorFeedbackFilters;
        bool hasPrivalixShaftTypeFilters;
        /// <summary>
        /// All means no series restriction. UpdateFilteredMotors then takes the union over every
        /// offered series.
        /// </summary>
        PrivalixMotorSeriesEnum selectedPrivalixSerie = PrivalixMotorSeriesEnum.All;
        /// <summary>
        /// ALLAvailable adds no feedback character class to the order-code pattern.
        /// </summary>
        PrivalixMotorFeedbackEnum selPrivalixMotorFeedback = PrivalixMotorFeedbackEnum.ALLAvailable;
        /// <summary>
        /// Both cursors are captured once, when the instance is created. They are restored after
        /// the wait cursor set by online evaluation and by motor filtering.
        /// </summary>
        Cursor _previousCursor = Mouse.OverrideCursor;
        Cursor defaultCursor = Mouse.OverrideCursor;

        public SelectMotorExViewModel() : base()
        {
        }
        /// <summary>
        /// Wires the dialog to one channel. Every value the filters and checks read later is
        /// gathered here, then the state of an already configured motor is restored. A null channel
        /// leaves DrvData, DrvModel and the supply and interface data unset, and skips the whole
        /// dependency block.
        /// </summary>
        public SelectMotorExViewModel(DriveLogic drvLogic, TwinCATLogic tcLogic, DMInverterChannelType dmChannel, DMMotorType dmMotorType, int currentBlockId)
        {
            nBlock = currentBlockId;
            this.DrvLogic = drvLogic;
            this.TcLogic = tcLogic;
            this.DrvChannel = dmChannel;
            // The root drive gives the product revision that decides the supported series and the
            // regex branches. It also gives the database model used by the DC link check.
            DrvData = dmChannel != null ? dmChannel.GetRootDMDrive() : null;
            DrvModel = this.DrvData?.DataBaseModel;
            if(DrvModel != null)
            {
                DrvModule = new CalreTra.TcDriveBase.Models.DriveModule(DrvModel);
            }
            if(drvLogic != null && tcLogic != null && dmChannel != null)
            {
                // A channel driven by the EL74xx helper is never treated as the maker's product,
                // so it opens in manual input mode.
                HasPrivalixProduct = !(tcLogic.TcDriveHelper is EL74xxTcHelper);
                isPrivalix = this.HasPrivalixProduct;
                isManualInput = !isPrivalix;
                drvLogic.GetPowerSupplySettings(dmChannel, ref voltageInV, ref mainSupplyType);
                this.maxDcLinkVoltage = drvLogic.GetMaxDclinkVoltageBasedonPowerSupply(dmChannel);
                umain = drvLogic.GetEffectiveUmainForMotorControl(dmChannel);
                drvDatabaseChnIcont = tcLogic.GetDatabaseChannelCurrent(DrvData, dmChannel.ChnId, CurrentSettingType.In, this.mainSupplyType, umain);
                drvSupportsVoltageCompensation = tcLogic.IsVoltageCompensationAvailible(dmChannel);
                // Only interfaces usable for commutation are collected. The feedback filter and
                // the per-motor feedback check both read them.
                TcLogic.GetSupportedFeedbackInterfaces(dmChannel, FeedbackTypeFeedbackUse.Commutation, out supportedAbsInterfaces, out supportedRelativeInterfaces);
                culture = this.TcLogic.CurrentCulture;
                protocalType = this.TcLogic.ProtocalType;
            }            

            // The vendor list has to be loaded before InitSettingswithInitDMMotorType, because
            // that method looks up the configured motor's vendor in it.
            ThirdPartyVendorList = Pool<MotorDataSheet, MotorPool>.Instance.GetThirdVendorList();
            
            InitSettingswithInitDMMotorType(dmMotorType);
            IsCancelButtonEnabled = true;
        }
        
        ~SelectMotorExViewModel()
        {
            this.Dispose();
        }
        /// <summary>
        /// The base class is disposed first. Only an explicit dispose detaches the manual data
        /// sheet handler and disposes the two lazily created curve view models.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.ResetEventHandler();
                if (this.motorCurveViewModel != null)
                {
                    this.motorCurveViewModel.Dispose();
                }
                if (this.manualMotorCurveVM != null)
                {
                    this.manualMotorCurveVM.Dispose();
                }
            }
        }
        /// <summary>
        /// True unless the channel uses the EL74xx helper. It is set only in the constructor.
        /// </summary>
        public bool HasPrivalixProduct
        {
            get { return hasPrivalixProduct; }
            set { SetProperty(ref hasPrivalixProduct, value); }
        }
        /// <summary>
        /// Switches between the maker's catalogue and the other sources. Nothing happens unless the
        /// value really changes. Manual input is forced on only when the maker's catalogue is off
        /// and no third-party vendors exist. The filters are rebuilt before the motor list because
        /// the list reads the filter selections.
        /// </summary>
        public override bool IsPrivalixProduct
        {
            get { return isPrivalix; }
            set { if(SetProperty(ref isPrivalix, value))
                {
                    isManualInput = !isPrivalix && (ThirdPartyVendorList == null || ThirdPartyVendorList.Count == 0);
                    RaisePropertyChanged("IsManualInput");

                    // Change filters
                    UpdateFilters(nameof(IsPrivalixProduct));
                    UpdateMotorSelections();
                    SearchMotorType = string.Empty;
                }                       
            }
        }
        
        /// <summary>
        /// Copies an existing motor's settings into the selection fields without raising the filter
        /// setters. Parameter set, cable length, manual flags, construct type, brake and, for
        /// catalogue motors, series, design, feedback and shaft are all taken from the motor.
        /// </summary>
        void InitSettingswithInitDMMotorType(DMMotorType dmMotorType)
        {
            this.selDMMotorType = dmMotorType;
            if (this.selDMMotorType != null)
            {
                selDSMotorType = selDMMotorType.DatabaseType;
                selParameterset = selDMMotorType.CurrentConfigParasetId;
                if (selDMMotorType.MotorCableLength.HasValue)
                {
                    initMotorCableLen_m = selDMMotorType.MotorCableLength.Value;
                }

                isManualInput = selDMMotorType.IsManualInput;
                isManualMFiInput = selDMMotorType.IsManualMFiInput;
                // The motor counts as a maker motor only if the vendor equals Vendor_Privalix,
                // ignoring case, and it was not entered manually.
                isPrivalix = string.Compare(selDSMotorType.VendorName, Vendor_Privalix, true) == 0 && !selDMMotorType.IsManualInput;
                selectedConstructType = selDSMotorType.ConstructType;
                this.selectedMotorBrake = selDSMotorType.HasBrake ? MotorBrakeFilterEnum.HoldingBrake : MotorBrakeFilterEnum.NoBrake;

                if (isPrivalix)
                {
                    // Series, application design and feedback are derived from the order code by
                    // the same regex rules that later build the filter patterns. This makes the
                    // restored filters match the existing motor.
                    selectedPrivalixSerie = this.GetPrivalixMotorSeriesEnum(selDSMotorType.OrderCode);
                    selApplicationRequirement = this.GetPrivalixMotorApplicationDesignEnum(selDSMotorType.OrderCode);
                    selPrivalixMotorFeedback = this.GetPrivalixFeedbackEnum(selDSMotorType.OrderCode);
                    shaft = selDSMotorType.ShaftType;
                    // Inside this branch isPrivalix is already true. The shaft therefore falls
                    // back to Unknown whenever it is null or the motor is not SyncRot.
                    if (shaft == null || (isPrivalix && selDSMotorType.ConstructType != ConstrTypeType.SyncRot)) 
                    { 
                        shaft = PrivalixMotorShaft.Unknown;
                    }
                }
                else if (!isManualInput)
                {
                    // A database motor from another vendor: the third-party source is ticked and
                    // its vendor is chosen by exact name. If no vendor has that name, the selected
                    // vendor becomes null.
                    isDatabaseThirdPartySelected = true;
                    RaisePropertyChanged(nameof(IsDatabaseThirdPartySelected));
                    this.selectedThirdPartyVendor = this.ThirdPartyVendorList?.FirstOrDefault(p => p.Name == selDSMotorType.VendorName);
                    RaisePropertyChanged(nameof(SelectedThirdPartyVendor));
                }

                this.IsOkButtonEnabled = true;
                // Draws the curve for the configured motor straight away, before Init has built
                // any filter.
                this.UpdateMotorCurveVM(MotorCurveVM, selDMMotorType);
            }
        }

        //Update UI
        public void Init()
        {
            // Falls back to a default when the current control mode is not among the modes now
            // available. Example: a saved mode missing from AvailableAsyncControlModes becomes
            // Brushed. A null list leaves the selection as it is.
            if (AvailableAsyncControlModes != null && !AvailableAsyncControlModes.Contains(SelectedAsyncControlMode))
            {
                SelectedAsyncControlMode = AsynchronDaldaRelMode.Brushed;
            }

            if (AvailableSyncControlModes != null && !AvailableSyncControlModes.Contains(SelectedSyncControlMode))
            {
                SelectedSyncControlMode = SynchronDaldaRelMode.MRAC; //Normal AMI synchronous motors can not be imported
            }


            // Passing "Init" sends UpdateFilters down its full path, so all six filter
            // dictionaries are built from scratch. UpdateConstructFilters reads
            // TcLogic.TcDriveHelper, so Init needs an instance built with a non-null TcLogic.
            this.UpdateFilters(nameof(Init));
            this.UpdateMotorSelections();
        }
        /// <summary>
        /// The compiler supplies the caller's member name. A construct-type change rebuilds every
        /// filter except construct. A series change rebuilds only application requirement, feedback
        /// and shaft, which depend on the series. Any other caller, such as Init or
        /// IsPrivalixProduct, rebuilds all six in dependency order.
        /// </summary>
        void UpdateFilters([System.Runtime.CompilerServices.CallerMemberName] string propName = "")
        {
            if (propName == "SelectedConstructType")
            {
                UpdateMotorBrakeFilters();
                UpdatePrivalixSerieFilters();
                UpdataPrivalixMotorAppReqFilters();
                UpdatePrivalixMotorFeedbackFilters();
                UpdatePrivalixShaftFilters();
            }
            else if (propName == "SelectedPrivalixSerie")
            {
                UpdataPrivalixMotorAppReqFilters();
                UpdatePrivalixMotorFeedbackFilters();
                UpdatePrivalixShaftFilters();
            }
            else
            {
                UpdateConstructFilters();
                UpdateMotorBrakeFilters();
                UpdatePrivalixSerieFilters();
                UpdataPrivalixMotorAppReqFilters();
                UpdatePrivalixMotorFeedbackFilters();
                UpdatePrivalixShaftFilters();
            }
        }

        #region Filter Construct
        /// <summary>
        /// Construct types the drive can run, mapped to their display text. It is rebuilt in full
        /// on each call to UpdateConstructFilters.
        /// </summary>
        public Dictionary<ConstrTypeType, string> SupportedConstructDic { get; private set; }
        /// <summary>
        /// The drive helper type decides the offered construct types. The EL74xx helper offers
        /// SyncRot only. The EL70xx and new stepper helpers offer StepperRot only. Every other
        /// helper offers SyncRot plus whatever the channel supports.
        /// </summary>
        private void UpdateConstructFilters()
        {
            if (this.TcLogic.TcDriveHelper is EL74xxTcHelper)
            {
                this.selectedConstructType = ConstrTypeType.SyncRot;   //definion mismatch asynchr/synchron
                RaisePropertyChanged("SelectedConstructType");

                SupportedConstructDic = new Dictionary<ConstrTypeType, string>
                {
                    { ConstrTypeType.SyncRot, Strings.ConstrTypeType_BLDCRot }
                };
            }
            else if (this.TcLogic.TcDriveHelper is EL70xxTcHelper || this.TcLogic.TcDriveHelper is ELNewStepperDriveHelper)
            {
                this.selectedConstructType = ConstrTypeType.StepperRot;
                RaisePropertyChanged("SelectedConstructType");

                SupportedConstructDic = new Dictionary<ConstrTypeType, string>
                {
                    { ConstrTypeType.StepperRot, Strings.ConstrTypeType_StepperRot }
                };
            }
            else
            {
                // The previous choice is kept so it can be restored at the end if still offered.
                // Example: AsyncRot was chosen and the channel supports asynchronous motors, so
                // the value goes to SyncRot and back to AsyncRot, raising two change
                // notifications.
                var beforeSelectedConstructType = this.selectedConstructType;
                this.selectedConstructType = ConstrTypeType.SyncRot;
                RaisePropertyChanged("SelectedConstructType");

                SupportedConstructDic = new Dictionary<ConstrTypeType, string>
                {
                    { ConstrTypeType.SyncRot, Strings.ConstrTypeType_SyncRot }
                };

                if (TcLogic.IsLinearSynMotorSupported(DrvChannel))
                {
                    SupportedConstructDic.Add(ConstrTypeType.SyncLin, Strings.ConstrTypeType_SyncLin);
                }

                // The electric cylinder type is offered only for the maker's catalogue, or when
                // DMUtil.CheckIfIsDeveloper returns true, and only if the channel supports it.
                if (this.IsPrivalixProduct || DMUtil.CheckIfIsDeveloper())
                {
                    if (TcLogic.IsElectricCylinderAAxxSupported(DrvChannel))
                    {
                        SupportedConstructDic.Add(ConstrTypeType.SyncLinActuator, Strings.ConstrTypeType_SyncLinActuator);
                    }
                }

                if (TcLogic.IsAsynchronMotorSupported(DrvChannel))
                {
                    SupportedConstructDic.Add(ConstrTypeType.AsyncRot, Strings.ConstrTypeType_AsyncRot);
                }

                // If the previous type is no longer supported, the selection stays on SyncRot.
                if (SupportedConstructDic.ContainsKey(beforeSelectedConstructType) && selectedConstructType != beforeSelectedConstructType)
                {
                    this.selectedConstructType = beforeSelectedConstructType;
                    RaisePropertyChanged("SelectedConstructType");
                }
            }


            RaisePropertyChanged("SupportedConstructDic");
        }
        /// <summary>
        /// The backing field is written directly, so the dependent filters are rebuilt and the
        /// search text cleared only through this setter.
        /// </summary>
        public ConstrTypeType SelectedConstructType
        {
            get { return selectedConstructType; }
            set
            {
                if (SetProperty(ref selectedConstructType, value))
                {
                    UpdateFilters(nameof(SelectedConstructType));
                    UpdateMotorSelections();
                    SearchMotorType = string.Empty;
                }
            }
        }
        #endregion

        #region MotorBrakeFilter
        public Dictionary<MotorBrakeFilterEnum, string> SupportedMotorBrakeDict { get; private set; }
        /// <summary>
        /// The selection is reset to All before the dictionary is rebuilt, so it never points at an
        /// entry that is no longer offered. Entries exist only for the maker's catalogue.
        /// </summary>
        private void UpdateMotorBrakeFilters()
        {
            var beforeSelectedMotorBrake = this.selectedMotorBrake;
            this.selectedMotorBrake = MotorBrakeFilterEnum.All;
            RaisePropertyChanged("SelectedMotorBrake");

            SupportedMotorBrakeDict = new Dictionary<MotorBrakeFilterEnum, string>();
            if (this.IsPrivalixProduct)
            {
                SupportedMotorBrakeDict.Add(MotorBrakeFilterEnum.All, Strings.All);
                SupportedMotorBrakeDict.Add(MotorBrakeFilterEnum.NoBrake, Strings.No_brake);
                SupportedMotorBrakeDict.Add(MotorBrakeFilterEnum.HoldingBrake, Strings.Holding_brake);
            }

            RaisePropertyChanged("SupportedMotorBrakeDict");

            // For any other source the dictionary is empty and the brake filter is hidden.
            // UpdateFilteredMotors then sees All and asks the pool for motors with or without a
            // brake.
            this.HasMotorBrakeFilters = SupportedMotorBrakeDict?.Count > 0;
            if (this.HasMotorBrakeFilters)
            {
                // The previous brake choice is restored only for SyncRot and SyncLinActuator.
                // Example: HoldingBrake was chosen and the type switches to StepperRot, so the
                // filter stays on All.
                if (this.selectedConstructType == ConstrTypeType.SyncRot || this.selectedConstructType == ConstrTypeType.SyncLinActuator)
                {
                    if (beforeSelectedMotorBrake != this.selectedMotorBrake && this.SupportedMotorBrakeDict.ContainsKey(beforeSelectedMotorBrake))
                    {
                        this.selectedMotorBrake = beforeSelectedMotorBrake;
                        RaisePropertyChanged("SelectedMotorBrake");
                    }
                }
            }
        }
        /// <summary>
        /// Changing the brake rebuilds the motor list but no other filter.
        /// </summary>
        public MotorBrakeFilterEnum SelectedMotorBrake
        {
            get { return selectedMotorBrake; }
            set
            {
                if(SetProperty(ref selectedMotorBrake, value))
                {
                    UpdateMotorSelections();
                    SearchMotorType = string.Empty;
                }
            }
        }
        public bool HasMotorBrakeFilters
        {
            get { return hasMotorBrakeFilters; }
            set
            {
                SetProperty(ref hasMotorBrakeFilters, value);
            }
        }
        #endregion

        #region Privalix motor series
        public Dictionary<PrivalixMotorSeriesEnum, string> SupportedPrivalixSerieDict { get; private set; }
        /// <summary>
        /// Offered series depend on construct type and on what DrvLogic reports for the drive. For
        /// StepperRot, the AS20xx test calls Regex.IsMatch on DrvData.ProductRevision, so a drive
        /// must be present here.
        /// </summary>
        private void UpdatePrivalixSerieFilters()
        {
            var beforeSelectedPrivalixSerie = this.selectedPrivalixSerie;
            this.selectedPrivalixSerie = PrivalixMotorSeriesEnum.All;
            RaisePropertyChanged("SelectedPrivalixSerie");

            SupportedPrivalixSerieDict = new Dictionary<PrivalixMotorSeriesEnum, string>();
            if(this.IsPrivalixProduct)
            {
                if (this.selectedConstructType == ConstrTypeType.SyncRot)
                {
                    if (DrvLogic.IsSelectAM8xxxSupported(DrvData))
                    {
                        this.SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AM8xxx, "AM8xxx");
                    }

                    if (DrvLogic.IsSelectAM3xxxSupported(DrvData))
                    {
                        this.SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AM3xxx, "AM3xxx");
                    }

                    if (DrvLogic.IsSelectAMP8xxxSupported(DrvData))
                    {
                        this.SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AMP8xxx, "AMP8xxx");
                    }

                    if (DrvLogic.IsSelectAMI8xxxSupported(DrvData))//AL22 suport for AMI
                    {
                        this.SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AMI8xxx, "AMI8xxx");
                    }
                }
                else if (this.selectedConstructType == ConstrTypeType.SyncLin)
                {
                    SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AL2xxx, "AL2xxx");
                    SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AL8xxx, "AL8xxx");
                }
                else if (this.selectedConstructType == ConstrTypeType.SyncLinActuator)
                {
                    SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AAxxxx, "AAxxxx");
                }
                else if (this.selectedConstructType == ConstrTypeType.StepperRot)
                {
                    if (DrvLogic.IsSelectASI8xxxSupported(DrvData))
                    {
                        this.SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.ASI8xxx, "ASI8xxx");
                    }

                    if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP70xx) || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.EL7062))
                    {
                        SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.AS20xx, "AS20xx");
                    }
                }

                // All is added only when at least one real series is offered. An empty dictionary
                // hides the series filter.
                if (this.SupportedPrivalixSerieDict?.Count > 0)
                {
                    this.SupportedPrivalixSerieDict.Add(PrivalixMotorSeriesEnum.All, Strings.All);
                }
            }            

            RaisePropertyChanged("SupportedPrivalixSerieDict");

            this.HasPrivalixSerieFilters = SupportedPrivalixSerieDict?.Count > 0;
            // A choice is made only when at least two real series exist besides All. Example:
            // SyncRot offering AM8xxx and AM3xxx gives three entries. A previous All then becomes
            // AM8xxx, while a previous AM3xxx is kept. With one series plus All, or for other
            // construct types, the selection stays All.
            if (SupportedPrivalixSerieDict?.Count > 2)
            {
                if (this.selectedConstructType == ConstrTypeType.SyncRot)
                {
                    if (beforeSelectedPrivalixSerie != PrivalixMotorSeriesEnum.All)
                    {
                        if (SupportedPrivalixSerieDict.ContainsKey(beforeSelectedPrivalixSerie))
                        {
                            this.selectedPrivalixSerie = beforeSelectedPrivalixSerie;
                        }
                    }
                    else if (SupportedPrivalixSerieDict.ContainsKey(PrivalixMotorSeriesEnum.AM8xxx))
                    {
                        this.selectedPrivalixSerie = PrivalixMotorSeriesEnum.AM8xxx;
                    }

                    RaisePropertyChanged("SelectedPrivalixSerie");

                    // Returns early because the SyncLin block below cannot apply to SyncRot.
                    return;
                }
                // Same restore rule for linear motors, with AL8xxx as the default when the
                // previous choice was All.
                if (this.selectedConstructType == ConstrTypeType.SyncLin)
                {
                    if (beforeSelectedPrivalixSerie != PrivalixMotorSeriesEnum.All)
                    {
                        if (SupportedPrivalixSerieDict.ContainsKey(beforeSelectedPrivalixSerie))
                        {
                            this.selectedPrivalixSerie = beforeSelectedPrivalixSerie;
                        }
                    }
                    else if (SupportedPrivalixSerieDict.ContainsKey(PrivalixMotorSeriesEnum.AL8xxx))
                    {
                        this.selectedPrivalixSerie = PrivalixMotorSeriesEnum.AL8xxx;
                    }

                    RaisePropertyChanged("SelectedPrivalixSerie");
                }                    
            }
        }
        /// <summary>
        /// A series change also resets application requirement and feedback through UpdateFilters,
        /// because their entries depend on the series.
        /// </summary>
        public PrivalixMotorSeriesEnum SelectedPrivalixSerie
        {
            get { return selectedPrivalixSerie; }
            set { if (SetProperty(ref selectedPrivalixSerie, value))
                {
                    UpdateFilters(nameof(SelectedPrivalixSerie));
                    UpdateMotorSelections();
                    SearchMotorType = string.Empty;
                }
            }
        }
        public bool HasPrivalixSerieFilters
        {
            get { return hasPrivalixSerieFilters; }
            set
            {
                SetProperty(ref hasPrivalixSerieFilters, value);
            }
        }
        /// <summary>
        /// Tries each enum name in the order Enum.GetNames returns them. Every "x" becomes \w and
        /// the result is tested, unanchored, against the current selDSMotorType order code. The
        /// first match wins. Example: AM8xxx becomes "AM8\w\w\w". If no name matches, All is
        /// returned.
        /// </summary>
        PrivalixMotorSeriesEnum GetPrivalixMotorSeriesEnum(string orderCode)
        {
            foreach (var m in Enum.GetNames(typeof(PrivalixMotorSeriesEnum)))
            {
                var fdMatch = m.Replace("x", @"\w");
                if(Regex.IsMatch(selDSMotorType.OrderCode, fdMatch))
                {
                    return (PrivalixMotorSeriesEnum)Enum.Parse(typeof(PrivalixMotorSeriesEnum), m);
                }
            }

            return PrivalixMotorSeriesEnum.All;
        }
        #endregion

        #region Privalix motor application requirement
        public Dictionary<MotorApplicationDesignEnum, string> PrivalixMotorApplicationRequirementDic { get; private set; }

        public bool HasPrivalixMotorApplicationRequirementFilters
        {
            get { return hasPrivalixMotorApplicationRequirementFilters; }
            set
            {
                SetProperty(ref hasPrivalixMotorApplicationRequirementFilters, value);
            }
        }

        public MotorApplicationDesignEnum SelectedApplicationRequirement
        {
            get { return selApplicationRequirement; }
            set
            {
                if(SetProperty(ref selApplicationRequirement, value))
                {
                    UpdateMotorSelections();
                    SearchMotorType = string.Empty;
                }
            }
        }

        /// <summary>
        /// The selection resets to Unknown first. Entries exist only for SyncRot with the AM8xxx,
        /// AM3xxx or AMP8xxx series, whatever the product source. The previous design is restored
        /// only inside the SyncRot branch. For other construct types the dictionary is empty and
        /// the filter is hidden.
        /// </summary>
        private void UpdataPrivalixMotorAppReqFilters()
        {
            var beforeSelApplicationRequirement = this.selApplicationRequirement;
            this.selApplicationRequirement = MotorApplicationDesignEnum.Unknown;
            RaisePropertyChanged("SelectedApplicationRequirement");

            PrivalixMotorApplicationRequirementDic = new Dictionary<MotorApplicationDesignEnum, string>();
            if (this.selectedConstructType == ConstrTypeType.SyncRot)
            {
                if (selectedPrivalixSerie == PrivalixMotorSeriesEnum.AM8xxx || selectedPrivalixSerie == PrivalixMotorSeriesEnum.AM3xxx || selectedPrivalixSerie == PrivalixMotorSeriesEnum.AMP8xxx)
                {
                    PrivalixMotorApplicationRequirementDic.Add(MotorApplicationDesignEnum.Unknown, Strings.Unknown);
                    PrivalixMotorApplicationRequirementDic.Add(MotorApplicationDesignEnum.Stardard, Strings.Standard);
                    PrivalixMotorApplicationRequirementDic.Add(MotorApplicationDesignEnum.HygienicDesign, Strings.Hygienic_design);
                    PrivalixMotorApplicationRequirementDic.Add(MotorApplicationDesignEnum.IncreasedRotorMomentOfInertia, Strings.Increased_rotor_inertia);
                }

                if (beforeSelApplicationRequirement != this.selApplicationRequirement && PrivalixMotorApplicationRequirementDic.ContainsKey(beforeSelApplicationRequirement))
                {
                    this.selApplicationRequirement = beforeSelApplicationRequirement;
                    RaisePropertyChanged("SelectedApplicationRequirement");
                }
            }

            RaisePropertyChanged("PrivalixMotorApplicationRequirementDic");
            this.HasPrivalixMotorApplicationRequirementFilters = PrivalixMotorApplicationRequirementDic?.Count > 0;
        }
        /// <summary>
        /// Reads the design from the first character after the series prefix: 0 is standard, 8 is
        /// hygienic and 5 is increased rotor inertia. Example: "AM8532..." fails "^AM[83]0" and
        /// "^AM[83]8" and matches "^AM[83]5". A code with another prefix or digit gives Unknown. A
        /// null order code throws at StartsWith.
        /// </summary>
        MotorApplicationDesignEnum GetPrivalixMotorApplicationDesignEnum(string orderCode)
        {
            string matchPattern = null;

            if(orderCode.StartsWith("AM8") || orderCode.StartsWith("AM3"))
            {
                matchPattern = "^AM[83]";
            }
            else if(orderCode.StartsWith("AMP8"))
            {
                matchPattern = "^AMP8";
            }

            if(!string.IsNullOrEmpty(matchPattern))
            {
                if(Regex.IsMatch(orderCode, matchPattern + "0"))
                {
                    return MotorApplicationDesignEnum.Stardard;
                }
                else if(Regex.IsMatch(orderCode, matchPattern + "8"))
                {
                    return MotorApplicationDesignEnum.HygienicDesign;
                }
                else if (Regex.IsMatch(orderCode, matchPattern + "5"))
                {
                    return MotorApplicationDesignEnum.IncreasedRotorMomentOfInertia;
                }
            }

            return MotorApplicationDesignEnum.Unknown;
        }
        #endregion

        #region Box feedback
        public Dictionary<PrivalixMotorFeedbackEnum, string> PrivalixMotorFeedbackDic { get; private set; }

        public PrivalixMotorFeedbackEnum SelectedPrivalixMotorFeedback
        {
            get { return selPrivalixMotorFeedback; }
            set { if(SetProperty(ref selPrivalixMotorFeedback, value))
                {
                    UpdateMotorSelections();
                    SearchMotorType = string.Empty;
                }
            }
        }

        public bool HasPrivalixMotorFeedbackFilters
        {
            get { return hasPrivalixMotorFeedbackFilters; }
            set
            {
                SetProperty(ref hasPrivalixMotorFeedbackFilters, value);
            }
        }

        /// <summary>
        /// The selection resets to ALLAvailable before rebuilding, and the previous value bf is
        /// restored afterwards for any construct type that still offers it. Entries are built only
        /// for the maker's catalogue: absolute interfaces for SyncRot and SyncLinActuator, relative
        /// interfaces for StepperRot.
        /// </summary>
        private void UpdatePrivalixMotorFeedbackFilters()
        {
            PrivalixMotorFeedbackEnum bf = this.selPrivalixMotorFeedback;
            this.selPrivalixMotorFeedback = PrivalixMotorFeedbackEnum.ALLAvailable;
            RaisePropertyChanged("SelectedPrivalixMotorFeedback");
               
            PrivalixMotorFeedbackDic = new Dictionary<PrivalixMotorFeedbackEnum, string>();
            if(this.IsPrivalixProduct)
            {
                // Rotary and linear interfaces are held under separate keys. The indexer lookups
                // below require the channel's dictionary to contain this kind, or they throw
                // KeyNotFoundException.
                var kindType = this.GetKindType(this.selectedConstructType);

                if (this.selectedConstructType == ConstrTypeType.SyncRot || this.selectedConstructType == ConstrTypeType.SyncLinActuator)
                {
                    // All is offered only when the channel reported at least one absolute
                    // interface kind.
                    if (this.supportedAbsInterfaces != null && supportedAbsInterfaces.Count > 0)
                    {
                        PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.ALLAvailable, Strings.All);

                        var feedbackAbs = supportedAbsInterfaces[kindType];
                        if (feedbackAbs != null)
                        {
                            // Each interface maps to a filter entry. SinCos is offered as
                            // Resolver. SinCosOct gives OCT 18 and 23 bit only for rotary motors
                            // and OCT 24 bit for both. BiSS_C is listed as Biss B and
                            // EnDatSerial2_Channel as EnDat 3.0 2-wire. Each entry must have a
                            // matching class in GetPrivalixMotorMatchPattern.
                            if (feedbackAbs.Contains(AbsolutePositionInterfaceType.SinCos))
                            {
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.Resolver, Strings.Resolver);
                            }

                            if (feedbackAbs.Contains(AbsolutePositionInterfaceType.SinCosOct))
                            {
                                if (selectedConstructType == ConstrTypeType.SyncRot)
                                {
                                    PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.AllOct18Bit, "OCT 18Bit");
                                    PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.AllOct23Bit, "OCT 23Bit");
                                }
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.AllOct24Bit, "OCT 24Bit (SIL2)");
                            }

                            if (feedbackAbs.Contains(AbsolutePositionInterfaceType.Item4Hiperface))
                            {
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.AllHiperfaceSkX, "HiperfaceSkX");
                            }

                            if (feedbackAbs.Contains(AbsolutePositionInterfaceType.Item2EnDat21))
                            {
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.ALLEnDat21, "EnDat2.1");
                            }

                            if (feedbackAbs.Contains(AbsolutePositionInterfaceType.Item5BiSSC))
                            {
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.ALLBissB, "Biss B");
                            }

                            if (feedbackAbs.Contains(AbsolutePositionInterfaceType.EnDatSerial2_Channel))
                            {
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.ALLEnData30, "EnDat3.0 2-wire");
                            }
                        }
                    }
                }
                else if (this.selectedConstructType == ConstrTypeType.StepperRot)
                {
                    // Stepper motors always get All and No encoder. Incremental entries are added
                    // per relative interface: TTL 5V maps to the 24V 1024-line entry and
                    // sine-cosine 1Vpp to the 5V 1024-line entry.
                    if (this.supportedRelativeInterfaces != null && supportedRelativeInterfaces.Count > 0)
                    {
                        PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.ALLAvailable, Strings.All);

                        PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.None, Strings.No_encoder);

                        var feedbackInc = supportedRelativeInterfaces[kindType];
                        if (feedbackInc != null)
                        {
                            if (feedbackInc.Contains(RelativePositionInterfaceType.Item2IncrementalTTL5V))
                            {
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.Incremental24V1024Lines, Strings.Incremental_encoder_24V_1024_l);
                            }

                            if (feedbackInc.Contains(RelativePositionInterfaceType.Item1Sinecosine1Vpp))
                            {
                                PrivalixMotorFeedbackDic.Add(PrivalixMotorFeedbackEnum.Incremental5V1024Lines, Strings.Incremental_encoder_5V_1024_l);
                            }
                        }
                    }
                }
            }

            if (bf != this.selPrivalixMotorFeedback && PrivalixMotorFeedbackDic.ContainsKey(bf))
            {
                this.selPrivalixMotorFeedback = bf;
                RaisePropertyChanged("SelectedPrivalixMotorFeedback");
            }

            RaisePropertyChanged("PrivalixMotorFeedbackDic");
            // Any product source other than the maker's catalogue leaves the dictionary empty,
            // which hides the feedback filter.
            this.HasPrivalixMotorFeedbackFilters = PrivalixMotorFeedbackDic?.Count > 0;
        }

        /// <summary>
        /// Classifies feedback from the third character after the dash, with prefixes tested in
        /// order and the first match winning. Example: "AM8031-xy1z" is not "0" at that position,
        /// then matches "^AM8\w{3}-\w{2}[12]", giving AllOct18Bit. Codes matching no pattern, such
        /// as AMI or AA codes, return ALLAvailable, which means no feedback restriction.
        /// </summary>
        PrivalixMotorFeedbackEnum GetPrivalixFeedbackEnum(string orderCode)
        {
            if (Regex.IsMatch(orderCode, @"^AM\w{4}-\w{2}[0]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.Resolver;
            }
            else if (Regex.IsMatch(orderCode, @"^AM8\w{3}-\w{2}[12]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.AllOct18Bit;
            }
            else if (Regex.IsMatch(orderCode, @"^AM8\w{3}-\w{2}[AB]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.AllOct23Bit;
            }
            else if (Regex.IsMatch(orderCode, @"^AM8\w{3}-\w{2}[34]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.AllHiperfaceSkX;
            }
            else if (Regex.IsMatch(orderCode, @"^AMP8\w{3}-\w{2}[12]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.AllOct18Bit;
            }
            else if (Regex.IsMatch(orderCode, @"^AM3\w{3}-\w{2}[12]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.ALLEnDat21;
            }
            else if (Regex.IsMatch(orderCode, @"^AM3\w{3}-\w{2}[34]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.ALLBissB;
            }
            else if (Regex.IsMatch(orderCode, @"^AM3\w{3}-\w{2}[AB]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.AllHiperfaceSkX;
            }
            else if (Regex.IsMatch(orderCode, @"^AS\w{4}-\w{2}[0]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.None;
            }
            else if (Regex.IsMatch(orderCode, @"^AS1\w{3}-\w{2}[1]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.Incremental24V200Lines;
            }
            else if (Regex.IsMatch(orderCode, @"^AS1\w{3}-\w{2}[2]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.Incremental24V1024Lines;
            }
            else if (Regex.IsMatch(orderCode, @"^AS2\w{3}-\w{2}[1]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.Incremental24V1024Lines;
            }
            else if (Regex.IsMatch(orderCode, @"^AS2\w{3}-\w{2}[2]\w{1}"))
            {
                return PrivalixMotorFeedbackEnum.Incremental5V1024Lines;
            }
            else
            {
                return PrivalixMotorFeedbackEnum.ALLAvailable;
            }
        }
        #endregion

        #region Shaft
        public bool HasPrivalixShaftTypeFilters
        {
            get { return hasPrivalixShaftTypeFilters; }
            set
            {
                SetProperty(ref hasPrivalixShaftTypeFilters, value);
            }
        }
        public Dictionary<PrivalixMotorShaft, string> PrivalixShaftDict { get; private set; }

        /// <summary>
        /// Always resets the shaft filter to Unknown, which also discards a shaft restored by
        /// InitSettingswithInitDMMotorType. Entries exist only when the construct type is SyncRot
        /// and the series is one of those listed below. Otherwise the filter is hidden and the pool
        /// query receives Unknown.
        /// </summary>
        private void UpdatePrivalixShaftFilters()
        {
            shaft = PrivalixMotorShaft.Unknown;
            RaisePropertyChanged("ShaftType");

            PrivalixShaftDict = new Dictionary<PrivalixMotorShaft, string>();
            if (this.selectedConstructType == ConstrTypeType.SyncRot)
            {
                if (selectedPrivalixSerie == PrivalixMotorSeriesEnum.AM8xxx || selectedPrivalixSerie == PrivalixMotorSeriesEnum.AM3xxx || selectedPrivalixSerie == PrivalixMotorSeriesEnum.AMP8xxx)
                {
                    PrivalixShaftDict.Add(PrivalixMotorShaft.Unknown, Strings.All);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.SmoothShaft, Strings.Smooth_shaft);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.FeatherKeyGroove, Strings.Feather_key_groove);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.SealingRingSmoothShaft, Strings.Sealing_ring_smooth_shaft);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.SealingRingFeatherKeyGroove, Strings.Sealing_ring_feather_key_groove);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.SealingRingSmoothShaftSealingAir, Strings.Sealing_air_connection_smooth_);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.SealingRingFeatherKeySealingAir, Strings.Sealing_air_connection_feather);
                }
                else if(selectedPrivalixSerie == PrivalixMotorSeriesEnum.AS20xx)
                {
                    PrivalixShaftDict.Add(PrivalixMotorShaft.Unknown, Strings.All);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.SmoothShaft, Strings.Smooth_shaft);
                    PrivalixShaftDict.Add(PrivalixMotorShaft.FeatherKeyGroove, Strings.Feather_key_groove);
                }
            }

            RaisePropertyChanged("PrivalixShaftDict");
            this.HasPrivalixShaftTypeFilters = PrivalixShaftDict?.Count > 0;
        }
        #endregion
        /// <summary>
        /// Chooses which stepper motor curve has to exist for a motor to be listed: the curve with
        /// fan or the one without.
        /// </summary>
        internal bool IsFanApplied { get; set; }

        /// <summary>
        /// Manual input shows the editable data sheet and hides the cable-length editor. The
        /// database path rebuilds the filtered tree. The drive-settings visibility is recomputed in
        /// both cases.
        /// </summary>
        protected override void UpdateMotorSelections(bool raisedFromBrake = false, bool raisedFromMotorChanged = true)
        {
            this.IsALTempSensorOptionVisible = false;
            this.UpdateManualInputMotorUIWrapperList();
            if (this.isManualInput)
            {
                this.IsMotorCableLengthVisible = false;
                this.UpateManualInputUI(raisedFromBrake, raisedFromMotorChanged);
                if (this.selectedConstructType == ConstrTypeType.StepperRot)
                {
                    // The stepper modes are refreshed with no motor, so a manual stepper offers
                    // Standard on ELJP70xx drives.
                    RefreshStepperDeviceSettings(null);
                }
            }
            else
            {
                this.UpdateFilteredMotors();
            }

            this.UpdateDriveSetttingsVisible();
        }

        /// <summary>
        /// Rebuilds the list of manual motors saved in the manual-input pool folder. Only files
        /// holding a manual motor of the current construct type are kept. A file that fails to
        /// import is skipped without stopping the others, and any other failure leaves the list as
        /// cleared so far.
        /// </summary>
        protected override void UpdateManualInputMotorUIWrapperList()
        {
            try
            {
                MannualInputMotorUIWrapperList.Clear();
                if (this.isManualInput)
                {
                    //Find the manual input file localtion and load the motor data from XML and add them to the list
                    var manualInputMotorDir = ManualInputPoolPath.GetManualInputPoolDirInfo(ManualInputPoolPath.ManualInputPoolType.Motor);
                    if (manualInputMotorDir != null && manualInputMotorDir.Exists)
                    {
                        var files = manualInputMotorDir.GetFiles("*" + ManualInputPoolPath.MotorFileExtension);
                        if (files != null)
                        {
                            foreach (var f in files)
                            {
                                try
                                {
                                    var m = ImportManualMotorData(f.FullName);
                                    //AL88: option import problem
                                    if (m != null && m.IsManualInput && m.DatabaseType.ConstructType == selectedConstructType)
                                    {
                                        MannualInputMotorUIWrapperList.Add(new ManualInputMotorUIWrapper(m, f.FullName));
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }

                RaisePropertyChanged("MannualInputMotorUIWrapperList");
                RaisePropertyChanged("HasManualInputMotorList");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the manual data sheet for the current construct type. It is pre-filled from the
        /// configured motor only when that motor was entered manually and has the same construct
        /// type. isEL7062 is true when the drive revision matches the EL7062 or ELJP74xx pattern.
        /// </summary>
        protected override void UpateManualInputUI(bool raisedFromBrake, bool raisedFromMotorChanged)
        {
            bool isUsingManualData = false;
            bool isEL7062 = !string.IsNullOrEmpty(this.DrvData?.ProductRevision) && (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.EL7062) || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP74xx));

            if(this.selDMMotorType != null && this.selDMMotorType.IsManualInput)
            {
                //if in the manual input list
                this.selManualInputMotorUIWrapper = this.MannualInputMotorUIWrapperList.FirstOrDefault(m => m.DMMotor?.DatabaseType.OrderCode == this.selDMMotorType.DatabaseType.OrderCode);
                RaisePropertyChanged("SelectedManualInputMotorUIWrapper");

                //being importted manual input
                isUsingManualData = this.selDMMotorType.DatabaseType != null && this.selectedConstructType == this.selDMMotorType.DatabaseType.ConstructType;
            }

            // The handler is detached from the old sheet before a new one is created, so the old
            // sheet can no longer trigger curve refreshes. It is attached to the new sheet below.
            this.ResetEventHandler();

            this.manualDataSheetGenHelper.InitReset(isUsingManualData ? this.selDMMotorType : null, this.selectedConstructType, isEL7062, raisedFromMotorChanged);
            ManualMotorDataInput = this.manualDataSheetGenHelper.CurrentMotorManualDataSheet;
            if(ManualMotorDataInput != null)
            {
                var OnlineEvaluableGroup = ManualMotorDataInput.GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.OnlineEvaluable) as OnlineEvaluableInputViewModel;
                if(OnlineEvaluableGroup != null && this.DrvData != null && this.DrvData.Status != null)
                {
                    // Online evaluation is allowed only when the drive is online and in the OP
                    // state, and this channel's axis state (A for channel 0, B otherwise) is known
                    // and not 7. Otherwise the group shows a hint text instead.
                    var isOnlineInOp = this.DrvData.Status.IsDriveOnline && this.DrvData.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_OP;
                    var axisState = this.DrvChannel?.ChnId == 0 ? this.DrvData?.Status?.AxisStateChnA : this.DrvData?.Status?.AxisStateChnB;
                    var cond = isOnlineInOp && axisState.HasValue && axisState.Value != 7;
                    OnlineEvaluableGroup.CanOnlineEvaluate = cond;
                    OnlineEvaluableGroup.Info = !cond ? Strings.If_you_want_to_use_online_eval : null;
                    OnlineEvaluableGroup.OnlineEvaluateAction = this.OnlineEvaluate;
                }
                ManualMotorDataInput.PropertyChangedEventHandler += this.ManualInputPropertyChanged;
            }
            RaisePropertyChanged("ManualMotorDataInput");
            IsOkButtonEnabled = true;
            // Silent validation draws the curve without reporting errors while the sheet is still
            // incomplete.
            this.RefreshManualMotorCurve(true);
        }
        /// <summary>
        /// Runs an online evaluation of the manually entered motor. The sheet must validate, yield
        /// a motor and be allowed to evaluate, and the user must confirm. During the run the OK
        /// button is disabled and the wait cursor shown. On success the sheet is reloaded from the
        /// evaluated motor. The finally block restores cursor, OK button and group state on every
        /// path.
        /// </summary>
        private async Task OnlineEvaluate()
        {
            var OnlineEvaluableGroup = ManualMotorDataInput.GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.OnlineEvaluable) as OnlineEvaluableInputViewModel;
            try
            {
                if (ManualMotorDataInput.Validate(false, true, true))
                {
                    DMMotorType dmMotor;
                    if(ManualMotorDataInput.TryGetInputDMMotorType(out dmMotor) && OnlineEvaluableGroup != null && OnlineEvaluableGroup.CanOnlineEvaluate)
                    {
                        var msgRslt = MessageBox.Show(Application.Current.MainWindow, Strings.Attention_During_this_process_, this.selectedConstructType.ToString(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        if (MessageBoxResult.Yes == msgRslt)
                        {
                            this.IsOkButtonEnabled = false;
                            OnlineEvaluableGroup.IsOnlineEvaluateExcuting = true;
                            Mouse.OverrideCursor = Cursors.Wait;
                            // Always passes 0 as the second argument, together with the channel
                            // and the configured supply type.
                            var result = await this.TcLogic.OnlineEvaluateChannelMotor(this.DrvChannel, 0, dmMotor, this.mainSupplyType);
                            if (result != null)
                            {
                                if (result.IsValid)
                                {
                                    MessageBox.Show(Application.Current.MainWindow, Strings.Online_evaluation_is_succeeded, this.selectedConstructType.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                                    ManualMotorDataInput.InitResetGroupedManualInputs(dmMotor, true, false, false);
                                }
                                else
                                {
                                    MessageBox.Show(Application.Current.MainWindow, Strings.Online_evaluation_is_failed_wi + "\r\n" + result.ErrMessage, this.selectedConstructType.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                            }
                            else
                            {
                                MessageBox.Show(Application.Current.MainWindow, Strings.Online_evaluation_is_failed_Pl, this.selectedConstructType.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not shown in a message box. They go to the TcLogic reporter when
                // one exists and are otherwise dropped.
                if(this.TcLogic != null && this.TcLogic.Reporter != null)
                {
                    this.TcLogic.Reporter.OutputError(ex.ToString());
                }
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
                IsOkButtonEnabled = true;
                if (OnlineEvaluableGroup != null)
                {
                    OnlineEvaluableGroup.IsOnlineEvaluateExcuting = false;
                }
            }
        }

        /// <summary>
        /// Imports a motor file chosen by the user, in the exported motor format or .xeds. Nothing
        /// changes unless the file gives a type and at least one database parameter, and the
        /// construct type is one this drive offers. Any exception ends the import silently.
        /// </summary>
        protected override void ImportManualMotorData()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = Strings.Load_exported_motor_data_file;
                openFileDialog.Filter = Strings.DriveManager2_exported_motor_d + $" (*{ManualInputPoolPath.MotorFileExtension})|*{ManualInputPoolPath.MotorFileExtension}" + "|Motor xeds file (*.xeds)|*.xeds";
                if (openFileDialog.ShowDialog() == true)
                {
                    var m = ImportManualMotorData(openFileDialog.FileName);
                    if (m != null && m.DatabaseType != null && m.DatabaseParameters != null && m.DatabaseParameters.Count > 0)
                    {
                        if (!SupportedConstructDic.ContainsKey(m.DatabaseType.ConstructType))
                        {
                            var constrType = m.DatabaseType.ConstructType.ToString();
                            try
                            {
                                // Looks up the localized name of the construct type. If the lookup
                                // throws, the plain enum name is shown.
                                constrType = Strings.ResourceManager.GetString("ConstrTypeType_" + constrType, this.culture);
                            }
                            catch
                            { }

                            MessageBox.Show(Application.Current.MainWindow, string.Format("The imported motor data is for a {0} '{1}', which is not supported by this drive.", constrType, m.DatabaseType.OrderCode), Strings.Import);
                            return;
                        }

                        // For a different construct type, selDMMotorType is set before
                        // SelectedConstructType. The setter's UpdateMotorSelections then finds the
                        // imported motor and pre-fills the sheet with it. Declining leaves both
                        // unchanged.
                        if (this.selectedConstructType != m.DatabaseType.ConstructType)
                        {
                            if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, string.Format(Strings.The_imported_motor_data_for_0_, m.DatabaseType.OrderCode), Strings.Import, MessageBoxButton.YesNo))
                            {
                                selDMMotorType = m;
                                this.SelectedConstructType = m.DatabaseType.ConstructType;
                            }
                        }
                        else
                        {
                            selDMMotorType = m;
                            UpdateMotorSelections();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the motor tree from the pool. It picks a vendor, queries by construct type,
        /// brake and shaft, and narrows maker motors by the series patterns. It then removes or
        /// flags unsuitable motors, groups the rest and reselects the current motor. The wait
        /// cursor is reset to the cursor captured at construction, even on failure.
        /// </summary>
        void UpdateFilteredMotors()
        {
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                motorGroups.Clear();
                // With neither the maker's catalogue nor a chosen third-party vendor, the vendor
                // stays empty and the tree is published empty.
                string vendorName = string.Empty;
                if (isPrivalix)
                {
                    vendorName = Vendor_Privalix;
                }
                else if (this.IsThirdPartyProduct && this.SelectedThirdPartyVendor != null)
                {
                    vendorName = this.SelectedThirdPartyVendor.Name;
                }

                if (!string.IsNullOrEmpty(vendorName))
                {
                    // The brake filter becomes a three-state flag: NoBrake is false, HoldingBrake
                    // is true and All is null.
                    bool? hasBrake = default(bool?);
                    if(this.selectedMotorBrake == MotorBrakeFilterEnum.NoBrake)
                    {
                        hasBrake = false;
                    }
                    else if(this.selectedMotorBrake == MotorBrakeFilterEnum.HoldingBrake)
                    {
                        hasBrake = true;
                    }
                    List<DSMotorType> listOfDSMotors = new List<DSMotorType>();
                    var listMotors = Pool<MotorDataSheet, MotorPool>.Instance.GetRequiredMotors(vendorName, this.selectedConstructType, hasBrake, shaft);
                    if(listMotors != null && listMotors.Count > 0)
                    {
                        listOfDSMotors.AddRange(listMotors);
                    }

                    if (isPrivalix)
                    {
                        if (this.selectedPrivalixSerie == PrivalixMotorSeriesEnum.All)
                        {
                            // With the All series selected, the result is the union of the matches
                            // for each offered series. Motors outside the series offered for this
                            // drive are therefore dropped. The All key yields no pattern and is
                            // skipped; any other offered series without a pattern leaves the list
                            // unfiltered.
                            List<DSMotorType> retLists = new List<DSMotorType>();
                            bool hasSerieWithoutPattern = false;
                            foreach (var m in this.SupportedPrivalixSerieDict.Keys)
                            {
                                var strFdMatch = this.GetPrivalixMotorMatchPattern(m);
                                if (!string.IsNullOrEmpty(strFdMatch))
                                {
                                    var mitems = listOfDSMotors.FindAll(s => Regex.IsMatch(s.OrderCode, strFdMatch));
                                    if (mitems?.Count > 0)
                                    {
                                        retLists.AddRange(mitems);
                                    }
                                }
                                else if (m != PrivalixMotorSeriesEnum.All)
                                {
                                    hasSerieWithoutPattern = true;
                                }
                            }
                            if (hasSerieWithoutPattern)
                            {
                            }
                            else if (retLists?.Count > 0)
                            {
                                listOfDSMotors = retLists;
                            }
                            else listOfDSMotors?.Clear();
                        }
                        else
                        {
                            // A single chosen series filters by its pattern. A series with no
                            // pattern leaves the pool result as it is.
                            string strMotorMatch = this.GetPrivalixMotorMatchPattern(this.selectedPrivalixSerie);
                            if (!string.IsNullOrEmpty(strMotorMatch))
                            {
                                listOfDSMotors = listOfDSMotors.FindAll(s => Regex.IsMatch(s.OrderCode, strMotorMatch));
                            }
                        }
                    }
                    
                    if (listOfDSMotors.Count > 0)
                    {
                        // Synchronous types are checked for DC link voltage and current
                        // suitability. The loop advances i only when a motor stays. Removing a
                        // motor moves the next one to index i, so it is checked on the following
                        // pass.
                        if (this.selectedConstructType == ConstrTypeType.SyncRot 
                            || this.selectedConstructType == ConstrTypeType.SyncLin
                            || this.selectedConstructType == ConstrTypeType.SyncLinActuator)
                        {
                            Dictionary<string, Tuple<bool, string>> electronicMotorTypeMotorInfoDic = new Dictionary<string, Tuple<bool, string>>();
                            List<SortMotorActivator> sortMotorActivatorList = new List<SortMotorActivator>();
                            for (int i = 0; i < listOfDSMotors.Count;)
                            {
                                var m = listOfDSMotors[i];
                                SynchronAcMotorModel motorModel = null;
                                VerifyResult ret = null;
                                // The voltage check depends only on ElectricMotorType, so model
                                // lookup and check run once per type and are reused. Example: ten
                                // motors sharing one type cause one lookup.
                                var tmp = sortMotorActivatorList.FirstOrDefault(p => p.EleMotorType == m.ElectricMotorType);
                                if (tmp == null)
                                {
                                    motorModel = PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool, DSParameterType>.Instance.LookupSynchronACMotor(m.OrderCode);
                                    ret = DriveLogic.CheckIfMotorMaxDcLinkgVoltageSuitable(motorModel, DrvModel, this.maxDcLinkVoltage, this.culture);
                                    sortMotorActivatorList.Add(new SortMotorActivator
                                    {
                                        EleMotorType = m.ElectricMotorType,
                                        MotorModel = motorModel,
                                        VerfiyRet = ret,
                                    });
                                }
                                else
                                {
                                    motorModel = tmp.MotorModel as SynchronAcMotorModel;
                                    ret = tmp.VerfiyRet;
                                }

                                if (ret.IsValid)
                                {
                                    var isSutiableFromMotorSite = string.IsNullOrEmpty(ret.WarningMessage);
                                    string isSutiableFromDriveSite = string.Empty;
                                    // The drive-side current check returns its message through the
                                    // ref string.
                                    var isSutiable = TwinCATLogic.CheckIfMotorCurrentSuitableForDevice(DrvChannel, m.OrderCode, motorModel, mainSupplyType, umain, drvDatabaseChnIcont, culture, ref isSutiableFromDriveSite);
                                    // Only-most-suitable mode drops any motor that fails either
                                    // side. Otherwise every motor stays, and the first message per
                                    // electric type is kept to annotate its group.
                                    if (ShowOnlyMostSuitableMotors)
                                    {
                                        if (isSutiable && isSutiableFromMotorSite)
                                        {
                                            i++;
                                        }
                                        else
                                        {
                                            listOfDSMotors.Remove(m);
                                        }
                                    }
                                    else
                                    {
                                        i++;
                                        if(!isSutiableFromMotorSite)
                                        {
                                            // Order codes in the messages are replaced by the
                                            // electric motor type, because the text is shown on
                                            // the group shared by all its variants.
                                            isSutiableFromDriveSite = ret.WarningMessage.Replace(motorModel.OrderCode, m.ElectricMotorType) + "\r\n" + isSutiableFromDriveSite.Replace(m.OrderCode, m.ElectricMotorType);
                                        }
                                        if(!electronicMotorTypeMotorInfoDic.ContainsKey(m.ElectricMotorType))
                                        {
                                            electronicMotorTypeMotorInfoDic.Add(m.ElectricMotorType, new Tuple<bool, string>(ret.IsValid, isSutiableFromDriveSite));
                                        }
                                    }
                                }
                                else
                                {
                                    // A motor that fails the voltage check is removed in
                                    // only-most-suitable mode. Otherwise it stays, and its error
                                    // is recorded for disabling its group.
                                    if (ShowOnlyMostSuitableMotors)
                                    {
                                        listOfDSMotors.Remove(m);
                                    }
                                    else
                                    {
                                        i++;
                                        if (!electronicMotorTypeMotorInfoDic.ContainsKey(m.ElectricMotorType))
                                        {
                                            electronicMotorTypeMotorInfoDic.Add(m.ElectricMotorType, new Tuple<bool, string>(ret.IsValid, ret.ErrMessage));
                                        }
                                    }
                                }
                            }

                            if (listOfDSMotors?.Count > 0)
                            {
                                // In only-most-suitable mode, motors whose feedback interface the
                                // channel lacks are also removed. In the other mode they stay
                                // visible and are disabled below.
                                if (ShowOnlyMostSuitableMotors)
                                {
                                    for (int i = 0; i < listOfDSMotors.Count;)
                                    {
                                        //Check if the feedback Interface type is supported
                                        var isEnabled = true;
                                        string info = null;
                                        this.CheckIfMotorFeedbackTypeSupported(listOfDSMotors[i], ref isEnabled, ref info);
                                        if (!isEnabled)
                                        {
                                            listOfDSMotors.RemoveAt(i);
                                        }
                                        else
                                        {
                                            i++;
                                        }
                                    }
                                }

                                // Groups by GroupType in ascending key order. Each group becomes a
                                // top-level tree node.
                                foreach (var newGroup in listOfDSMotors.GroupBy(m => m.GroupType).OrderBy(newGroup => newGroup.Key))
                                {
                                    var motorGp = new MotorGroupTreeViewModel(newGroup.Key, newGroup.ToList());
                                    motorGroups.Add(motorGp);

                                    if (!ShowOnlyMostSuitableMotors)
                                    {
                                        var electronicMotorGroups = new List<ElectronicMotorGroupTreeViewModel>();
                                        motorGp.LookupTargetChildren(ref electronicMotorGroups);
                                        foreach(var eMotorGp in electronicMotorGroups)
                                        {
                                            if(eMotorGp.Children != null)
                                            {
                                                Tuple<bool, string> tuple = null;
                                                bool isEnabled = false;
                                                if (electronicMotorTypeMotorInfoDic.Count > 0)
                                                {
                                                    // The electric group is found by its Text. This
                                                    // finds an entry only when the text equals the
                                                    // ElectricMotorType key recorded above.
                                                    isEnabled = electronicMotorTypeMotorInfoDic.TryGetValue(eMotorGp.Text, out tuple);
                                                }

                                                foreach (var m in eMotorGp.Children)
                                                {
                                                    // Parses as (isEnabled && tuple != null) ?
                                                    // tuple.Item1 : true. Example: a group with no
                                                    // recorded entry stays enabled, while one recorded
                                                    // as invalid disables all its motors.
                                                    bool isMotorEnabled = isEnabled && tuple != null ? tuple.Item1 : true;
                                                    string motorInfo = null;
                                                    // The feedback check runs only for motors still
                                                    // enabled, so a voltage error is not replaced by a
                                                    // feedback message.
                                                    if (isMotorEnabled && m is MotorTreeViewModel)
                                                    {
                                                        //Check if the feedback Interface type is supported
                                                        this.CheckIfMotorFeedbackTypeSupported(((MotorTreeViewModel)m).Motor, ref isMotorEnabled, ref motorInfo);
                                                    }
                                                    m.IsEnabled = isMotorEnabled;
                                                    m.Info = motorInfo;
                                                    m.IsErrInfo = !isMotorEnabled;
                                                }

                                                // The group shows the recorded message, marked as an
                                                // error only when the voltage check failed.
                                                if(isEnabled && tuple != null)
                                                {
                                                    eMotorGp.Info = tuple.Item2;
                                                    eMotorGp.IsErrInfo = !tuple.Item1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (this.selectedConstructType == ConstrTypeType.StepperRot)
                        {
                            // On ELJP70xx drives, a stepper is kept only if it has a curve whose
                            // TerminalCode pattern matches this drive's terminal code and whose
                            // fan flag equals IsFanApplied. Other revisions skip this curve check.
                            var driveRevion = this.DrvData?.ProductRevision;
                            if (!string.IsNullOrEmpty(driveRevion) && Regex.IsMatch(driveRevion, DriveLogic.ELJP70xx))
                            {
                                var terminalCode = EL70xxTcHelper.GetTerminalCodeForMotorCurve(driveRevion);
                                for (int i = 0; i < listOfDSMotors.Count;)
                                {
                                    var m = listOfDSMotors[i];
                                    var rotStepperModel = PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool, DSParameterType>.Instance.LookupRotaryStepperMotorOrderCode(m.OrderCode);
                                    if (rotStepperModel != null && rotStepperModel.MotorCurves != null && rotStepperModel.MotorCurves.FirstOrDefault(c => Regex.IsMatch(terminalCode, c.TerminalCode) && c.WithFan == this.IsFanApplied) != null)
                                    {
                                        i++;
                                        continue;
                                    }

                                    listOfDSMotors.Remove(m);
                                }
                            }

                            if (listOfDSMotors?.Count > 0)
                            {
                                // Same feedback handling as for synchronous motors: removed in
                                // only-most-suitable mode, otherwise disabled with an info text.
                                if (ShowOnlyMostSuitableMotors)
                                {
                                    for (int i = 0; i < listOfDSMotors.Count;)
                                    {
                                        //Check if the feedback Interface type is supported
                                        var isEnabled = true;
                                        string info = null;
                                        this.CheckIfMotorFeedbackTypeSupported(listOfDSMotors[i], ref isEnabled, ref info);
                                        if (!isEnabled)
                                        {
                                            listOfDSMotors.RemoveAt(i);
                                        }
                                        else
                                        {
                                            i++;
                                        }
                                    }
                                }

                                foreach (var newGroup in listOfDSMotors.GroupBy(m => m.GroupType).OrderBy(newGroup => newGroup.Key))
                                {
                                    var motorGp = new MotorGroupTreeViewModel(newGroup.Key, newGroup.ToList());
                                    motorGroups.Add(motorGp);

                                    if (!ShowOnlyMostSuitableMotors)
                                    {
                                        var electronicMotorGroups = new List<ElectronicMotorGroupTreeViewModel>();
                                        motorGp.LookupTargetChildren(ref electronicMotorGroups);
                                        foreach (var eMotorGp in electronicMotorGroups)
                                        {
                                            if (eMotorGp.Children != null)
                                            {
                                                foreach (var m in eMotorGp.Children)
                                                {
                                                    if (m is MotorTreeViewModel)
                                                    {
                                                        var isEnabled = true;
                                                        string motorInfo = null;
                                                        this.CheckIfMotorFeedbackTypeSupported(((MotorTreeViewModel)m).Motor, ref isEnabled, ref motorInfo);
                                                        m.IsEnabled = isEnabled;
                                                        m.Info = motorInfo;
                                                        m.IsErrInfo = !isEnabled;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                RaisePropertyChanged("MotorGroups");

                // Reselects the remembered motor if it is still in the new tree. OK is enabled
                // only when the tree has a selection.
                this.SetSelectionOnTree(selDSMotorType);

                var motorTreeSelected = GetSelectedMotorTree();
                IsOkButtonEnabled = motorTreeSelected != null;
                this.UpdateIsMotorCableLengthVisible(motorTreeSelected?.Motor);
            }
            finally
            {
                Mouse.OverrideCursor = this.defaultCursor;
            }
        }
        /// <summary>
        /// Maps a construct type to the key used in the supported-interface dictionaries. Every
        /// type not listed, such as SyncLin, AsyncLin or StepperLin, counts as linear.
        /// </summary>
        KindType GetKindType(ConstrTypeType constrType)
        {
            switch(constrType)
            {
                case ConstrTypeType.SyncRot:
                case ConstrTypeType.SyncLinActuator:
                case ConstrTypeType.AsyncRot:
                case ConstrTypeType.BLDCRot:
                case ConstrTypeType.StepperRot:
                    return KindType.Item0Rotatory;
                default:
                    return KindType.Item1Linear;
            }
        }
        /// <summary>
        /// Builds an anchored regex over the order-code layout used by GetPrivalixFeedbackEnum:
        /// prefix, design digit, three characters after the dash, then a feedback character.
        /// Example: AM8xxx with HygienicDesign and AllOct23Bit gives "^AM88\w{2}-\w{2}[AB]\w{1}".
        /// The end is not anchored, so longer codes still match. The result is null for All and for
        /// any series without a branch here, such as ASI8xxx.
        /// </summary>
        string GetPrivalixMotorMatchPattern(PrivalixMotorSeriesEnum privalixMotorSeries)
        {
            string strMotorMatch = null;

            StringBuilder strFdMatchBuilder = new StringBuilder();

            if (privalixMotorSeries == PrivalixMotorSeriesEnum.AM8xxx)
            {
                strFdMatchBuilder.Append("^AM8");

                // The design is the first character after the series prefix: 0 standard, 8
                // hygienic, 5 increased rotor inertia. Unknown accepts any character. This must
                // stay in step with GetPrivalixMotorApplicationDesignEnum.
                if (selApplicationRequirement == MotorApplicationDesignEnum.Stardard)
                {
                    strFdMatchBuilder.Append(@"0\w{2}");
                }
                else if (selApplicationRequirement == MotorApplicationDesignEnum.HygienicDesign)
                {
                    strFdMatchBuilder.Append(@"8\w{2}");
                }
                else if (selApplicationRequirement == MotorApplicationDesignEnum.IncreasedRotorMomentOfInertia)
                {
                    strFdMatchBuilder.Append(@"5\w{2}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{3}");
                }

                // The first two characters after the dash are free. The feedback character is the
                // third.
                strFdMatchBuilder.Append(@"-\w{2}");

                // Add feedback filters
                string feedbackFilterPattern = string.Empty;
                // ALLAvailable leaves the pattern empty and falls through to \w{2}. Other entries
                // become a character class of the codes used for that feedback.
                if (this.selPrivalixMotorFeedback != PrivalixMotorFeedbackEnum.ALLAvailable)
                {
                    if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.Resolver)
                    {
                        feedbackFilterPattern = "0";
                    }
                    else if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllOct18Bit)
                    {
                        feedbackFilterPattern = "12";
                    }
                    else if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllOct23Bit)
                    {
                        feedbackFilterPattern = "AB";
                    }
                    else if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllOct24Bit)
                    {
                        feedbackFilterPattern = "GH";
                    }
                    else if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllHiperfaceSkX)
                    {
                        feedbackFilterPattern = "3478";
                    }
                    else if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.ALLBissB)
                    {
                        feedbackFilterPattern = "56";
                    }
                    else if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.ALLEnData30)
                    {
                        feedbackFilterPattern = "IJ";
                    }
                    else
                    {
                        // Feedback values without their own case get a negated class. Example:
                        // ALLEnDat21 gives "[^0-8ABGHIJN]\w{1}", which excludes every code claimed
                        // by the other AM8 entries.
                        feedbackFilterPattern = @"^0-8ABGHIJN";
                    }
                }

                if (!string.IsNullOrEmpty(feedbackFilterPattern))
                {
                    strFdMatchBuilder.Append("[" + feedbackFilterPattern + @"]\w{1}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{2}");
                }

                strMotorMatch = strFdMatchBuilder.ToString();
            }
            else if (privalixMotorSeries == PrivalixMotorSeriesEnum.AM3xxx)
            {
                strFdMatchBuilder.Append("^AM3");

                if (selApplicationRequirement == MotorApplicationDesignEnum.Stardard)
                {
                    strFdMatchBuilder.Append(@"0\w{2}");
                }
                else if (selApplicationRequirement == MotorApplicationDesignEnum.HygienicDesign)
                {
                    strFdMatchBuilder.Append(@"8\w{2}");
                }
                else if (selApplicationRequirement == MotorApplicationDesignEnum.IncreasedRotorMomentOfInertia)
                {
                    strFdMatchBuilder.Append(@"5\w{2}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{3}");
                }

                strFdMatchBuilder.Append(@"-\w{2}");     

                // Add feedback filters
                string feedbackFilterPattern = string.Empty;
                if (this.selPrivalixMotorFeedback != PrivalixMotorFeedbackEnum.ALLAvailable)
                {
                    if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.Resolver)
                    {
                        feedbackFilterPattern = "0";
                    }
                    else if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.ALLEnDat21)
                    {
                        feedbackFilterPattern = "12";
                    }
                    else if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.ALLBissB)
                    {
                        feedbackFilterPattern = "34";
                    }
                    else if(this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllHiperfaceSkX)
                    {
                        feedbackFilterPattern = "AB";
                    }
                    else
                    {
                        // The AM3 fallback excludes 0 to 4, A and B, the codes of the AM3 entries
                        // above.
                        feedbackFilterPattern = @"^0-4AB";
                    }
                }

                if (!string.IsNullOrEmpty(feedbackFilterPattern))
                {
                    strFdMatchBuilder.Append("[" + feedbackFilterPattern + @"]\w{1}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{2}");
                }

                strMotorMatch = strFdMatchBuilder.ToString();
            }
            else if (privalixMotorSeries == PrivalixMotorSeriesEnum.AMP8xxx)
            {
                strFdMatchBuilder.Append("^AMP8");
                if (selApplicationRequirement == MotorApplicationDesignEnum.Stardard)
                {
                    strFdMatchBuilder.Append(@"0\w{2}");
                }
                else if (selApplicationRequirement == MotorApplicationDesignEnum.HygienicDesign)
                {
                    strFdMatchBuilder.Append(@"8\w{2}");
                }
                else if (selApplicationRequirement == MotorApplicationDesignEnum.IncreasedRotorMomentOfInertia)
                {
                    strFdMatchBuilder.Append(@"5\w{2}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{3}");
                }

                strFdMatchBuilder.Append(@"-\w{2}");

                // Add feedback filters
                string feedbackFilterPattern = string.Empty;
                if (this.selPrivalixMotorFeedback != PrivalixMotorFeedbackEnum.ALLAvailable)
                {
                    if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllOct18Bit)
                    {
                        feedbackFilterPattern = "12";
                    }
                    else if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllOct24Bit)
                    {
                        feedbackFilterPattern = "34";
                    }
                    else
                    {
                        // For AMP8 only the two OCT entries are recognised. Anything else excludes
                        // 1 to 4.
                        feedbackFilterPattern = @"^1234";
                    }
                }

                if (!string.IsNullOrEmpty(feedbackFilterPattern))
                {
                    strFdMatchBuilder.Append("[" + feedbackFilterPattern + @"]\w{1}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{2}");
                }

                strMotorMatch = strFdMatchBuilder.ToString();
            }
            else if(privalixMotorSeries == PrivalixMotorSeriesEnum.AMI8xxx)
            {
                // AMI motors get no design or feedback part. On revisions matching
                // DriveLogic.AMI8xxx the code is narrowed further, and the ElbGsv protocol
                // requires 2 instead of 1 at that position.
                strMotorMatch = "^AMI\\d{4}";
                if(Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AMI8xxx))
                {
                    strMotorMatch = "^AMI\\d{4}-\\d{4}-\\d\\w1\\d";
                    if (this.protocalType == EcProtocolType.ElbGsv)
                    {
                        strMotorMatch = "^AMI\\d{4}-\\d{4}-\\d\\w2\\d";
                    }
                }
            }
            else if (privalixMotorSeries == PrivalixMotorSeriesEnum.AAxxxx)
            {
                // AA actuators filter on H alone: OCT 24 bit requires H, and any other non-All
                // choice excludes H.
                strFdMatchBuilder.Append(@"^AA\d{4}-\w{2}");
                // Add feedback filters
                string feedbackFilterPattern = string.Empty;
                if (this.selPrivalixMotorFeedback != PrivalixMotorFeedbackEnum.ALLAvailable)
                {
                    if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.AllOct24Bit)
                    {
                        feedbackFilterPattern = @"H";
                    }
                    else
                    {
                        feedbackFilterPattern = @"^H";
                    }
                }

                if (!string.IsNullOrEmpty(feedbackFilterPattern))
                {
                    strFdMatchBuilder.Append("[" + feedbackFilterPattern + @"]\w{1}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{2}");
                }

                strMotorMatch = strFdMatchBuilder.ToString();
            }
            else if (privalixMotorSeries == PrivalixMotorSeriesEnum.AL2xxx)
            {
                // Linear motors fix the suffix to "000". AX5xxx drives then allow 0 or 1 as the
                // next character, AX8xxx and MD8xxx drives allow only 0, and other drives leave it
                // free.
                strMotorMatch = @"^AL2\w{3}-\w{4}-000";
                if (this.DrvData != null)
                {
                    if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX5xxx))
                    {
                        strMotorMatch += @"[01]";
                    }
                    else if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.MD8xxx))
                    {
                        strMotorMatch += @"0";
                    }
                }                
            }
            else if (privalixMotorSeries == PrivalixMotorSeriesEnum.AL8xxx)
            {
                strMotorMatch = @"^AL8\w{3}-\w{4}-000";
                if (this.DrvData != null)
                {
                    if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX5xxx))
                    {
                        strMotorMatch += @"[01]";
                    }
                    else if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.MD8xxx))
                    {
                        strMotorMatch += @"0";
                    }
                }
            }
            else if (privalixMotorSeries == PrivalixMotorSeriesEnum.AS20xx)
            {
                // AS20xx maps None, 24V and 5V to 0, 1 and 2. Any other choice gets a negated
                // class that depends on the drive. Example: on EL7062 it becomes "[^02]\w{1}",
                // otherwise "[^01]\w{1}".
                strFdMatchBuilder.Append(@"^AS2\w{3}-\w{2}");
                // Add feedback filters
                string feedbackFilterPattern = string.Empty;
                if (this.selPrivalixMotorFeedback != PrivalixMotorFeedbackEnum.ALLAvailable)
                {
                    if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.None)
                    {
                        feedbackFilterPattern = @"0";
                    }
                    else if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.Incremental24V1024Lines)
                    {
                        feedbackFilterPattern = @"1";
                    }
                    else if (this.selPrivalixMotorFeedback == PrivalixMotorFeedbackEnum.Incremental5V1024Lines)
                    {
                        feedbackFilterPattern = @"2";
                    }
                    else if(!string.IsNullOrEmpty(this.DrvData?.ProductRevision) && Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.EL7062))
                    {
                        feedbackFilterPattern = "^02";
                    }
                    else
                    {
                        feedbackFilterPattern = "^01";
                    }
                }
                if (!string.IsNullOrEmpty(feedbackFilterPattern))
                {
                    strFdMatchBuilder.Append("[" + feedbackFilterPattern + @"]\w{1}");
                }
                else
                {
                    strFdMatchBuilder.Append(@"\w{2}");
                }

                strMotorMatch = strFdMatchBuilder.ToString();
            }

            return strMotorMatch;
        }
        /// <summary>
        /// Narrows the caller's enabled flag and info text. It leaves both unchanged when the motor
        /// has no feedback type or the feedback pool does not know it. An absolute interface is
        /// checked in preference to a relative one. A missing kind key or a null dictionary
        /// disables the motor.
        /// </summary>
        private void CheckIfMotorFeedbackTypeSupported(DSMotorType dsMotor, ref bool isMotorEnabled, ref string motorInfo)
        {
            // Add whether motor feedback type is supported filter
            if (!string.IsNullOrEmpty(dsMotor.MotorfeedbackType))
            {
                var feedbackmodel = PoolExtra<FeedbackPoolExtra, FeedbackModel, FeedbacksDataSheet, FeedbacksPool, FeedbackParameterType>.Instance.LookupFromOrderCode(dsMotor.MotorfeedbackType);
                if (feedbackmodel != null)
                {
                    var kindType = this.GetKindType(this.selectedConstructType);
                    if (feedbackmodel.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface)
                    {
                        isMotorEnabled = this.supportedAbsInterfaces != null && 
                            supportedAbsInterfaces.ContainsKey(kindType) && 
                            supportedAbsInterfaces[kindType].Contains(feedbackmodel.AbsolutePositionInterface);
                        
                        if (!isMotorEnabled)
                        {
                            motorInfo = string.Format(Strings.The_feedback_on_the_motor_1_ha, 
                                DMUtil.GetXmlEnumName(feedbackmodel.AbsolutePositionInterface), 
                                dsMotor.OrderCode);
                        }
                    }
                    else if (feedbackmodel.RelativePositionInterface != RelativePositionInterfaceType.Item0Nointerface)
                    {
                        isMotorEnabled = this.supportedRelativeInterfaces != null && 
                            supportedRelativeInterfaces.ContainsKey(kindType) && 
                            supportedRelativeInterfaces[kindType].Contains(feedbackmodel.RelativePositionInterface);

                        if (!isMotorEnabled)
                        {
                            motorInfo = string.Format(Strings.The_feedback_on_the_motor_1_ha, 
                                DMUtil.GetXmlEnumName(feedbackmodel.RelativePositionInterface), 
                                dsMotor.OrderCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the tree selection changes. It enables OK, refreshes stepper modes or, for
        /// linear motors, the temperature sensor option, redraws the curve and updates cable-length
        /// and drive-settings visibility. SelectedDMMotor is read once, which builds a fresh
        /// DMMotorType from the selection.
        /// </summary>
        protected override void CheckIfAMotorSelected()
        {
            var motorTreeSelected = this.GetSelectedMotorTree();
            IsOkButtonEnabled = motorTreeSelected != null;
            if(this.selectedConstructType == ConstrTypeType.StepperRot)
            {
                this.RefreshStepperDeviceSettings(motorTreeSelected);
            }
            else if(this.selectedConstructType == ConstrTypeType.SyncLin)
            {
                this.IsALTempSensorOptionVisible = motorTreeSelected != null ? DriveLogic.IsALTempSensorOptionAvailable(motorTreeSelected.Motor) : false;
                if(this.IsALTempSensorOptionVisible)
                {
                    this.ALTemperatureSensorTypes = DriveLogic.GetALTemperatureSensorTypes(motorTreeSelected.Motor);
                    RaisePropertyChanged("ALTemperatureSensorTypes");
                    // The first sensor type offered becomes the default. Pt1000 is used when no
                    // list is returned.
                    this.SelectedALTemperatureSensorType = this.ALTemperatureSensorTypes != null ? this.ALTemperatureSensorTypes.First().Key : TempSensorTypeEnum.Item5Pt1000;
                }
            }

            var dmMotor = this.SelectedDMMotor;
            if(dmMotor != null)
            {
                this.UpdateMotorCurveVM(MotorCurveVM, dmMotor);
            }
            else
            {
                this.SelectedMotorInfo = null;
                this.IsMotorCurveVMVisible = false;
            }
            this.UpdateIsMotorCableLengthVisible(dmMotor?.DatabaseType);
            this.UpdateDriveSetttingsVisible();
        }

        /// <summary>
        /// Expands and selects the first tree motor whose text equals the given order code, then
        /// returns. Stepper modes or linear sensor options are refreshed for that motor as well.
        /// When nothing matches, or no motor is given, the main curve is hidden.
        /// </summary>
        void SetSelectionOnTree(DSMotorType dsMotorType)
        {
            if (dsMotorType != null)
            {
                List<MotorTreeViewModel> lstMotors = new List<MotorTreeViewModel>();
                foreach (var treeVM in motorGroups)
                {
                    treeVM.LookupTargetChildren(ref lstMotors);
                    if (lstMotors.Count > 0)
                    {
                        foreach (var item in lstMotors)
                        {
                            if (item.Text == dsMotorType.OrderCode)
                            {
                                item.IsExpanded = true;
                                item.IsSelected = true;
                                if(this.selectedConstructType == ConstrTypeType.StepperRot)
                                {
                                    this.RefreshStepperDeviceSettings(item);
                                }
                                else if(this.selectedConstructType == ConstrTypeType.SyncLin)
                                {
                                    this.IsALTempSensorOptionVisible = DriveLogic.IsALTempSensorOptionAvailable(item.Motor);
                                    if (this.IsALTempSensorOptionVisible)
                                    {
                                        this.ALTemperatureSensorTypes = DriveLogic.GetALTemperatureSensorTypes(item.Motor);
                                        this.SelectedALTemperatureSensorType = this.ALTemperatureSensorTypes != null ? this.ALTemperatureSensorTypes.First().Key : TempSensorTypeEnum.Item5Pt1000;
                                        RaisePropertyChanged("ALTemperatureSensorTypes");
                                    }
                                }
                                return;
                            }
                        }
                    }
                }
                this.IsMotorCurveVMVisible = false;
            }
            else
            {
                this.IsMotorCurveVMVisible = false;
            }
        }
        /// <summary>
        /// Builds the motor that the dialog returns. In manual mode the existing selDMMotorType is
        /// updated with the current control settings and returned. In database mode every read
        /// creates a new DMMotorType from the tree selection and stores it in selDMMotorType.
        /// Without a selection or a drive the result is null.
        /// </summary>
        public override DMMotorType SelectedDMMotor
        {
            get
            {
                if(this.IsManualInput)
                {
                    if (selDMMotorType != null && DrvData != null)
                    {
                        if (this.selectedConstructType == ConstrTypeType.AsyncRot)
                        {
                            // The simulation-feedback default is on for AX8xxx, AMP8xxx and MD8xxx
                            // drive revisions.
                            selDMMotorType.CurrentConfigParasetId = SelectedParameterset;
                            selDMMotorType.AsynchronICtrlMode = SelectedAsyncControlMode;
                            //now we change the FOC as default, but there must be also be a possibility to change it. This is V2
                            selDMMotorType.HasSimulationFeedbackAsDefault = Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx);
                        }
                        else if (this.selectedConstructType == ConstrTypeType.SyncRot || this.selectedConstructType == ConstrTypeType.SyncLin)
                        {
                            selDMMotorType.SynchronICtrlMode = SelectedSyncControlMode;
                        }
                    }

                    return selDMMotorType;
                }
                else
                {
                    var motorTreeSelected = GetSelectedMotorTree();
                    if (motorTreeSelected != null && DrvData != null)
                    {
                        var selectedMotor = motorTreeSelected.Motor;
                        if (selectedMotor != null)
                        {
                            selDMMotorType = new DMMotorType();
                            selDMMotorType.DatabaseType = selectedMotor;
                            selDMMotorType.DatabaseParameters = DriveLogic.GetDatabaseParameters(selectedMotor);
                            if (this.selectedConstructType == ConstrTypeType.AsyncRot)
                            {
                                selDMMotorType.CurrentConfigParasetId = SelectedParameterset;
                                selDMMotorType.AsynchronICtrlMode = SelectedAsyncControlMode;
                                //now we change the FOC as default, but there must be also be a possibility to change it. This is V2
                                selDMMotorType.HasSimulationFeedbackAsDefault = Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx);
                            }
                            else if (this.selectedConstructType == ConstrTypeType.SyncRot || this.selectedConstructType == ConstrTypeType.SyncLin || this.selectedConstructType == ConstrTypeType.SyncLinActuator)
                            {
                                // BLDC mode is picked only for rotary or actuator motors that have
                                // neither an integrated drive nor a feedback type, and only when
                                // the channel offers BLDC. Every other synchronous motor gets
                                // MRAC.
                                if (
                                    (this.selectedConstructType == ConstrTypeType.SyncRot || this.selectedConstructType == ConstrTypeType.SyncLinActuator)
                                    && string.IsNullOrEmpty(selectedMotor.IntegratedServoDrive)
                                    && string.IsNullOrEmpty(selectedMotor.MotorfeedbackType)
                                    && this.AvailableSyncControlModes != null
                                    && this.AvailableSyncControlModes.Contains(SynchronDaldaRelMode.BLDC)
                                )
                                {
                                    selDMMotorType.SynchronICtrlMode = SynchronDaldaRelMode.BLDC;
                                }
                                else
                                {
                                    selDMMotorType.SynchronICtrlMode = SynchronDaldaRelMode.MRAC;
                                }

                                // The sensor parameter is written only when the motor has one with
                                // data. A sensor-type parameter with default values is added when
                                // the motor lacks it.
                                if (IsALTempSensorOptionVisible)
                                {
                                    var tempSensorParam = selDMMotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.AL_Temp_sensor);
                                    if (tempSensorParam != null && tempSensorParam.Data != null)
                                    {
                                        var al_SensorTypeParam = selDMMotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.AL_Temp_sensor_type);
                                        if(al_SensorTypeParam == null)
                                        {
                                            al_SensorTypeParam = DMUtil.GetDefaultTempSensorRTDSParameterType(this.selALTemperatureSensorType);
                                            if(al_SensorTypeParam != null)
                                            {
                                                selDMMotorType.DatabaseParameters.Add(al_SensorTypeParam);
                                            }
                                        }
                                        // The sensor value is written as its integer when
                                        // TempSensorTypeEnum defines it. Otherwise PTC is written,
                                        // but only if a sensor-type parameter exists.
                                        var tempSensor = (int)selALTemperatureSensorType;
                                        if (Enum.IsDefined(typeof(TempSensorTypeEnum), tempSensor))
                                        {
                                            tempSensorParam.Data.Value = tempSensor.ToString();
                                        }
                                        else if(al_SensorTypeParam != null)
                                        {
                                            tempSensorParam.Data.Value = ((int)TempSensorTypeEnum.Item2Temperatureswitch).ToString();
                                        }
                                    }
                                }

                                if(IsMotorCableLengthVisible)
                                {
                                    // The edited cable length, in SI units, is stored only while
                                    // the editor is shown.
                                    selDMMotorType.MotorCableLength = MotorCableLengthEditor.ValueInSI;
                                }
                            }
                            else if (this.selectedConstructType == ConstrTypeType.StepperRot)
                            {
                                selDMMotorType.StepperControlMode = SelectedStepperControlMode;
                            }

                            return selDMMotorType;
                        }
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// The visibility properties are computed, so they are raised explicitly here.
        /// IsDriveSettingsVisible is then true when any one of them is true.
        /// </summary>
        void UpdateDriveSetttingsVisible()
        {
            this.RaisePropertyChanged("IsParametersetVisible");
            this.RaisePropertyChanged("IsSyncControlModeVisible");
            this.RaisePropertyChanged("IsAsyncControlModeVisible");
            this.RaisePropertyChanged("IsStepperControlModeVisible");
            this.IsDriveSettingsVisible = this.IsParametersetVisible || this.IsSyncControlModeVisible || this.IsAsyncControlModeVisible || this.IsMotorCableLengthVisible || this.IsStepperControlModeVisible;
        }
        /// <summary>
        /// The cable-length editor is shown only when the drive supports voltage compensation,
        /// umain is known and the drive logic reports ShouldDo for this motor. The motor may be
        /// null.
        /// </summary>
        void UpdateIsMotorCableLengthVisible(DSMotorType dSMotor)
        {
            //voltage_compensation
            var vCmpd4MCReq = DriveLogic.GetVoltageCompensationForMotorCableRequirement(this.DrvData, dSMotor, this.mainSupplyType, this.umain);
            this.IsMotorCableLengthVisible = drvSupportsVoltageCompensation && umain != null && vCmpd4MCReq == DriveLogic.VCmpd4MotorCableReq.ShouldDo;
        }

        ObservableCollection<StepperControlType> availableStepperControlModes;
        public ObservableCollection<StepperControlType> AvailableStepperControlModes
        {
            get
            {
                if(availableStepperControlModes == null)
                {
                    availableStepperControlModes = new ObservableCollection<StepperControlType>();
                }
                return availableStepperControlModes;
            }
        }

        StepperControlType selectedStepperControlMode;
        public StepperControlType SelectedStepperControlMode
        {
            get { return selectedStepperControlMode; }
            set { SetProperty(ref selectedStepperControlMode, value); }
        }
        /// <summary>
        /// Shown only for StepperRot when at least one mode is available.
        /// </summary>
        public bool IsStepperControlModeVisible
        {
            get { return this.selectedConstructType == ConstrTypeType.StepperRot && this.AvailableStepperControlModes?.Count > 0; }
        }

        /// <summary>
        /// Clears the stepper modes for every drive and refills them only on ELJP70xx revisions.
        /// Manual input and motors without feedback get Standard alone. A motor with feedback gets
        /// FOCwithEnc first, which makes it the default. With no motor the list stays empty,
        /// Standard is selected and drive settings are hidden.
        /// </summary>
        void RefreshStepperDeviceSettings(MotorTreeViewModel motorTreeVM)
        {
            this.AvailableStepperControlModes.Clear();
            var driveRevion = this.DrvData?.ProductRevision;
            if(!string.IsNullOrEmpty(driveRevion) && Regex.IsMatch(driveRevion, DriveLogic.ELJP70xx))
            {
                if(this.IsManualInput)
                {
                    this.AvailableStepperControlModes.Add(StepperControlType.Standard);
                }
                else if (motorTreeVM != null && motorTreeVM.Motor != null)
                {
                    if(!string.IsNullOrEmpty(motorTreeVM.Motor.MotorfeedbackType))
                    {
                        this.AvailableStepperControlModes.Add(StepperControlType.FOCwithEnc);
                        this.AvailableStepperControlModes.Add(StepperControlType.Standard);
                    }
                    else
                    {
                        this.AvailableStepperControlModes.Add(StepperControlType.Standard);
                    }
                }
                this.SelectedStepperControlMode = this.AvailableStepperControlModes.Count > 0 ? this.AvailableStepperControlModes.First() : StepperControlType.Standard;
                RaisePropertyChanged("SelectedStepperControlMode");
                this.IsDriveSettingsVisible = this.AvailableStepperControlModes.Count > 0;
            }
        }

        List<int> availableParametersets;
        public List<int> AvailableParametersets { get => availableParametersets; set => availableParametersets = value; }

        int selParameterset;
        public int SelectedParameterset
        {
            get { return selParameterset; }
            set { SetProperty(ref selParameterset, value); }
        }

        /// <summary>
        /// Shown only for AsyncRot when there is more than one parameter set to choose from.
        /// </summary>
        public bool IsParametersetVisible
        {
            get
            {
                return AvailableParametersets?.Count > 1 && selectedConstructType == ConstrTypeType.AsyncRot;
            }
        }

        List<AsynchronDaldaRelMode> availableAsyncControlModes;
        public List<AsynchronDaldaRelMode> AvailableAsyncControlModes { get => availableAsyncControlModes; set => availableAsyncControlModes = value; }
        AsynchronDaldaRelMode selectedAsyncControlMode;
        public AsynchronDaldaRelMode SelectedAsyncControlMode
        {
            get { return selectedAsyncControlMode; }
            set { SetProperty(ref selectedAsyncControlMode, value); }
        }

        public bool IsAsyncControlModeVisible
        {
            // The async control mode combo box is hidden for the online database
            get
            {
                // Shown only in manual mode for AsyncRot with more than one mode.
                return this.IsManualInput && selectedConstructType == ConstrTypeType.AsyncRot && AvailableAsyncControlModes?.Count > 1;
            }
        }


        List<SynchronDaldaRelMode> availableSyncControlModes;
        public List<SynchronDaldaRelMode> AvailableSyncControlModes { get => availableSyncControlModes; set => availableSyncControlModes = value; }

        SynchronDaldaRelMode selectedSyncControlMode;
        public SynchronDaldaRelMode SelectedSyncControlMode
        {
            get { return selectedSyncControlMode; }
            set { SetProperty(ref selectedSyncControlMode, value); }
        }

        public bool IsSyncControlModeVisible
        {
            get
            {
                // Shown only in manual mode for SyncRot with more than one mode.
                return this.IsManualInput && selectedConstructType == ConstrTypeType.SyncRot && AvailableSyncControlModes?.Count > 1;
            }
        }


        bool isMotorCableLengthVisible;
        public bool IsMotorCableLengthVisible
        {
            get { return isMotorCableLengthVisible; }
            set { SetProperty(ref isMotorCableLengthVisible, value); }
        }

        MDEditorViewModel motorCableLengthEditor;
        /// <summary>
        /// Created on first read with initMotorCableLen_m as its start value and shown in metres.
        /// Later changes to that field do not reach an existing editor.
        /// </summary>
        public MDEditorViewModel MotorCableLengthEditor
        {
            get
            {
                if (motorCableLengthEditor == null)
                {
                    motorCableLengthEditor = new MDEditorViewModel("MotorCableLength", Strings.Total_motor_cable_length, initMotorCableLen_m, UnitType.POSITION, 0);
                    motorCableLengthEditor.DescriptionSymbolVisibility = Visibility.Collapsed;
                    motorCableLengthEditor.CurrentDisplayUnit = "m";
                    motorCableLengthEditor.ColCalculatorWidth = 0;
                }
                return motorCableLengthEditor;
            }
        }
        /// <summary>
        /// Starts at 0 and takes the configured motor's cable length in
        /// InitSettingswithInitDMMotorType.
        /// </summary>
        double initMotorCableLen_m;

        bool isALTempSensorOptionVisible;
        public bool IsALTempSensorOptionVisible
        {
            get { return isALTempSensorOptionVisible; }
            set { SetProperty(ref isALTempSensorOptionVisible, value); }
        }

        public Dictionary<TempSensorTypeEnum, string> ALTemperatureSensorTypes { get; private set; }

        /// <summary>
        /// Pt1000 is the default until a linear motor provides its own sensor types.
        /// </summary>
        TempSensorTypeEnum selALTemperatureSensorType = TempSensorTypeEnum.Item5Pt1000;

        public TempSensorTypeEnum SelectedALTemperatureSensorType
        {
            get { return selALTemperatureSensorType; }
            set { SetProperty(ref selALTemperatureSensorType, value); }
        }

        MotorCharacteristicsCurveViewModel motorCurveViewModel;
        /// <summary>
        /// Created on first read, and stays null while DrvLogic is null. Dispose releases it.
        /// </summary>
        public MotorCharacteristicsCurveViewModel MotorCurveVM
        {
            get
            {
                if (motorCurveViewModel == null && DrvLogic != null)
                {
                    motorCurveViewModel = new MotorCharacteristicsCurveViewModel(DrvLogic.GetDpiAwareness());

                    //Setting false is better to helping setting the UX. When appeased import BTDDrvierConf.xml, Drive Current is mising and user has to mannuly assign the drive current in UX. With this setting, it will help user to see better.
                    motorCurveViewModel.OnlyShowConfigedDriveCurrent = false;

                    // The curve is set up with the supply type and umain collected by the
                    // constructor.
                    motorCurveViewModel.SetUmains(mainSupplyType, umain, 0.1);
                }
                return motorCurveViewModel;
            }
        }

        MotorCharacteristicsCurveViewModel manualMotorCurveVM;
        /// <summary>
        /// A separate curve instance for the manual data sheet, so redrawing manual data never
        /// disturbs the database curve.
        /// </summary>
        public MotorCharacteristicsCurveViewModel ManualMotorCurveVM
        {
            get
            {
                if (manualMotorCurveVM == null && DrvLogic != null)
                {
                    manualMotorCurveVM = new MotorCharacteristicsCurveViewModel(DrvLogic.GetDpiAwareness());

                    //Setting false is better to helping setting the UX. When appeased import BTDDrvierConf.xml, Drive Current is mising and user has to mannuly assign the drive current in UX. With this setting, it will help user to see better.
                    manualMotorCurveVM.OnlyShowConfigedDriveCurrent = false;

                    manualMotorCurveVM.SetUmains(mainSupplyType, umain, 0.1);
                }
                return manualMotorCurveVM;
            }
        }

        ICommand refreshManualMotorCurveCommand;
        public ICommand RefreshManualMotorCurveCommand
        {
            get
            {
                if (refreshManualMotorCurveCommand == null)
                {
                    refreshManualMotorCurveCommand = new RelayCommand(p =>
                    {
                        this.RefreshManualMotorCurve();
                    });
                }
                return refreshManualMotorCurveCommand;
            }
        }

        bool isManualMotorCurveVMVisible;
        public bool IsManualMotorCurveVMVisible
        {
            get { return isManualMotorCurveVMVisible; }
            set { SetProperty(ref isManualMotorCurveVMVisible, value); }
        }

        /// <summary>
        /// In manual mode the sheet has to validate and yield a motor before the manual curve is
        /// drawn. Otherwise the current database selection is used. If no motor results, the curve
        /// is marked as needing a refresh and shown empty, except for steppers.
        /// </summary>
        void RefreshManualMotorCurve(bool bSilentValidation = false)
        {
            DMMotorType dmMotor = null;
            if(this.isManualInput)
            {
                if(this.ManualMotorDataInput != null && this.ManualMotorDataInput.Validate(bSilentValidation))
                {
                    this.ManualMotorDataInput.TryGetInputDMMotorType(out dmMotor);
                }
            }
            else
            {
                dmMotor = this.SelectedDMMotor;
            }

            if(dmMotor != null)
            {
                this.UpdateMotorCurveVM(this.ManualMotorCurveVM, dmMotor);
                this.ManualMotorCurveIsRefreshNeeded = false;
            }
            else
            {
                this.ManualMotorCurveIsRefreshNeeded = true;
                this.IsManualMotorCurveVMVisible = !(this.selectedConstructType == ConstrTypeType.StepperRot);
            }

            OnPropertyChanged("ManualMotorCurveVM");
        }

        bool manualMotorCurveIsRefreshNeeded = true;
        public bool ManualMotorCurveIsRefreshNeeded
        {
            get { return manualMotorCurveIsRefreshNeeded; }
            set { SetProperty(ref manualMotorCurveIsRefreshNeeded, value); }
        }
        #region Manual Data
        /// <summary>
        /// Each edit on the data sheet revalidates silently and redraws the manual curve.
        /// </summary>
        public void ManualInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshManualMotorCurve(true);
        }

        /// <summary>
        /// Detaches the redraw handler from the current sheet. It must run before the sheet is
        /// replaced, and it runs again on dispose.
        /// </summary>
        public void ResetEventHandler()
        {
            if (ManualMotorDataInput != null)
            {
                ManualMotorDataInput.PropertyChangedEventHandler -= this.ManualInputPropertyChanged;
            }
        }
        #endregion

        bool isMotorCurveVMVisible;
        public bool IsMotorCurveVMVisible
        {
            get { return isMotorCurveVMVisible; }
            set { SetProperty(ref isMotorCurveVMVisible, value); }
        }
        /// <summary>
        /// Draws a motor on the given curve view model and sets the motor info text. A null motor
        /// resets the curve. Each visibility flag turns on only for its own curve, when that curve
        /// is visible and OK is enabled. Any exception is swallowed, leaving both flags as they
        /// were.
        /// </summary>
        void UpdateMotorCurveVM(MotorCharacteristicsCurveViewModel motorCurveVM, DMMotorType dmMotor)
        {
            try
            {
                bool isVMUpdated = false;
                if (dmMotor != null)
                {
                    //Power settings
                    string orderCode = dmMotor.DatabaseType.OrderCode;
                    StringBuilder builderSupplyText = new StringBuilder();

                    if (!string.IsNullOrEmpty(orderCode))
                    {
                        // Example: order code "AM8031-xy1z", 400 V and InternalU2U3 give
                        // "AM8031-xy1z@ 400 V DC". Invariant culture keeps a dot as the decimal
                        // separator. Supply types not tested here get no AC or DC suffix.
                        builderSupplyText.Append($"{orderCode}@ ");
                    }

                    builderSupplyText.Append(voltageInV.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    builderSupplyText.Append(" V ");
                    if (mainSupplyType == MainSupplyType.PHASE_1_DC || mainSupplyType == MainSupplyType.PHASE_1_DC)
                    {
                        builderSupplyText.Append("AC");
                    }
                    else if (mainSupplyType == MainSupplyType.InternalU2U3)
                    {
                        builderSupplyText.Append("DC");
                    }

                    motorCurveVM.PowerSupplyText = builderSupplyText.ToString();

                    // Only the controller section for the current construct type is filled. The
                    // other sections stay null.
                    ControllerType ctrlType = new ControllerType(this.nBlock)
                    {
                        Synchron = (this.selectedConstructType == ConstrTypeType.SyncRot || this.selectedConstructType == ConstrTypeType.SyncLin || this.selectedConstructType == ConstrTypeType.SyncLinActuator) ? new ControllerTypeSynchron { DaldaRelMode = selectedSyncControlMode } : null,
                        Asynchron = (this.selectedConstructType == ConstrTypeType.AsyncRot || this.selectedConstructType == ConstrTypeType.AsyncLin) ? new ControllerTypeAsynchron(this.nBlock) { ICtrlMode = this.SelectedAsyncControlMode } : null,
                        Stepper = (this.selectedConstructType == ConstrTypeType.StepperRot || this.selectedConstructType == ConstrTypeType.StepperLin) ? new ControllerTypeStepper { ControlMode = this.selectedStepperControlMode } : null,
                    };

                    motorCurveVM.UpdateChart(dmMotor, null, DrvData, ctrlType, null, null, null);
                    isVMUpdated = true;
                    UpdateSelectedMotorInfo(dmMotor);
                }

                if (!isVMUpdated)
                {
                    motorCurveVM.Reset();
                }

                //Only when the selected item of the motor list, then the VM should be made visible
                IsMotorCurveVMVisible = motorCurveVM == MotorCurveVM && motorCurveVM.Visibility == Visibility.Visible && IsOkButtonEnabled;
                this.IsManualMotorCurveVMVisible = motorCurveVM == ManualMotorCurveVM && motorCurveVM.Visibility == Visibility.Visible && IsOkButtonEnabled;
            }
            catch (Exception)
            {
            }
        }

        string selectedMotorInfo;
        public string SelectedMotorInfo
        {
            get { return this.selectedMotorInfo; }
            set { SetProperty(ref this.selectedMotorInfo, value); }
        }

        /// <summary>
        /// Builds the multi-line info text: construct type, vendor, brake when present, feedback
        /// and shaft. Feedback is first read from the order code and then, failing that, from the
        /// feedback pool.
        /// </summary>
        void UpdateSelectedMotorInfo(DMMotorType dmMotor)
        {
            if (dmMotor != null && dmMotor.DatabaseType != null)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine($"{dmMotor.DatabaseType.ConstructType}");
                builder.AppendLine(Strings.Vendor + ": " + dmMotor.DatabaseType.VendorName);

                if (dmMotor.DatabaseType.HasBrake)
                {
                    builder.AppendLine(Strings.Brake + ": " + dmMotor.DatabaseType.MotorbrakeType);
                }

                if (!string.IsNullOrEmpty(dmMotor.DatabaseType.MotorfeedbackType))
                {
                    string strFeedback = dmMotor.DatabaseType.OrderCode;
                    string feedbackType = null;
                    if (strFeedback.StartsWith("AM8", StringComparison.InvariantCultureIgnoreCase) || strFeedback.StartsWith("AMP8", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The feedback code sits at index 9 for AM8 codes and at index 10 for AMP8
                        // codes, one character further. Example: in "AM8031-xy1z" index 9 is '1',
                        // which reads as OCT 18Bit singleturn.
                        char fdTypeCode = strFeedback.StartsWith("AM8", StringComparison.InvariantCultureIgnoreCase) ? strFeedback[9] : strFeedback[10];
                        if(fdTypeCode == '0')
                        {
                            feedbackType = "Resolver";
                        }
                        else if (fdTypeCode == '1')
                        {
                            feedbackType = "OCT 18Bit singleturn";
                        }
                        else if (fdTypeCode == '2')
                        {
                            feedbackType = "OCT 18Bit multiturn";
                        }
                        else if (fdTypeCode == '3')
                        {
                            feedbackType = "HiperfaceSkX singleturn";
                        }
                        else if (fdTypeCode == '4')
                        {
                            feedbackType = "HiperfaceSkX multiturn";
                        }
                        else if(fdTypeCode == 'A')
                        {
                            feedbackType = "OCT 23Bit singleturn";
                        }
                        else if (fdTypeCode == 'B')
                        {
                            feedbackType = "OCT 23Bit multiturn";
                        }
                        else if(fdTypeCode == 'G')
                        {
                            feedbackType = "OCT 24Bit (SIL2) singleturn";
                        }
                        else if(fdTypeCode == 'H')
                        {
                            feedbackType = "OCT 24Bit (SIL2) multiturn";
                        }
                        if(fdTypeCode == 'N')
                        {
                            feedbackType = "sensorless";
                        }
                    }
                    else if(strFeedback.StartsWith("AM3", StringComparison.InvariantCultureIgnoreCase))
                    {
                        char fdTypeCode = strFeedback[9];
                        if (fdTypeCode == '0')
                        {
                            feedbackType = "Resolver";
                        }
                        else if (fdTypeCode == '1')
                        {
                            feedbackType = "EnDat2.1 singleturn";
                        }
                        else if (fdTypeCode == '2')
                        {
                            feedbackType = "EnDat2.1 multiturn";
                        }
                        else if (fdTypeCode == '3')
                        {
                            feedbackType = "BiSS-B singleturn";
                        }
                        else if (fdTypeCode == '4')
                        {
                            feedbackType = "BiSS-B multiturn";
                        }
                        else if (fdTypeCode == 'A')
                        {
                            feedbackType = "HiperfaceSkX singleturn";
                        }
                        else if (fdTypeCode == 'B')
                        {
                            feedbackType = "HiperfaceSkX multiturn";
                        }
                    }

                    if(string.IsNullOrEmpty(feedbackType))
                    {
                        // Unrecognised codes fall back to the interface name of the feedback
                        // model, absolute before relative.
                        var feedbackModel = PoolExtra<FeedbackPoolExtra, FeedbackModel, FeedbacksDataSheet, FeedbacksPool, FeedbackParameterType>.Instance.LookupFromOrderCode(dmMotor.DatabaseType.MotorfeedbackType);
                        if(feedbackModel != null)
                        {
                            if(feedbackModel.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface)
                            {
                                feedbackType = DMUtil.GetXmlEnumName(feedbackModel.AbsolutePositionInterface);
                            }
                            else if(feedbackModel.RelativePositionInterface  != RelativePositionInterfaceType.Item0Nointerface)
                            {
                                var incrementalType = DMUtil.GetXmlEnumName(feedbackModel.RelativePositionInterface);
                                feedbackType = string.IsNullOrEmpty(feedbackType) ? incrementalType : feedbackType + ";" + incrementalType;
                            }
                        }
                    }

                    if(!string.IsNullOrEmpty(feedbackType))
                    {
                        builder.AppendLine(Strings.Feedback + ": " + feedbackType);
                    }
                }

                if (dmMotor.DatabaseType.IsPrivalixMotorShaftSpeicified)
                {
                    builder.AppendLine(Strings.Shaft + $": {dmMotor.DatabaseType.ShaftType}");
                }

                this.SelectedMotorInfo = builder.ToString();
            }
        }

        /// <summary>
        /// Tries to accept the tree selection at once. The stepper modes are refreshed first. When
        /// the cable-length editor is shown, its value must be above double.Epsilon and no greater
        /// than DriveLogic.MaxMotorCableLength4Vcmpd_m. Example: 0 fails and the maximum itself
        /// passes. On success the dialog is closed with a true result, if one is attached.
        /// </summary>
        protected override void TrySelectMotor()
        {
            var motorgp = GetSelectedMotorTree();

            if (this.selectedConstructType == ConstrTypeType.StepperRot)
            {
                this.RefreshStepperDeviceSettings(motorgp);
            }

            if (motorgp != null && motorgp.Motor != null)
            {
                var bSelectedMotorOK = true;
                this.selDSMotorType = motorgp.Motor;
                this.UpdateIsMotorCableLengthVisible(this.selDSMotorType);
                if(this.isMotorCableLengthVisible)//Motor cable length can't set in EL7031-0030
                {
                    bSelectedMotorOK = this.MotorCableLengthEditor.ValueInSI > double.Epsilon && this.MotorCableLengthEditor.ValueInSI <= DriveLogic.MaxMotorCableLength4Vcmpd_m;
                    if (!bSelectedMotorOK)
                    {
                        this.MotorCableLengthEditor.ErrorInfo = string.Format(Strings.The_complete_length_from_motor, DriveLogic.MaxMotorCableLength4Vcmpd_m);
                    }
                }

                if(bSelectedMotorOK && SelfAsDialog != null)
                {
                    SelfAsDialog.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Manual input goes straight to the base OK handling. Database selections must first pass
        /// the same cable-length range check as TrySelectMotor, and a failure shows an error on the
        /// editor instead of closing.
        /// </summary>
        internal override async Task OnOkButton()
        {
            if (this.isManualInput)
            {
                await base.OnOkButton();
            }
            else
            {
                var bMotorCableLenOk = true;
                if(this.isMotorCableLengthVisible)
                {
                    bMotorCableLenOk = this.MotorCableLengthEditor.ValueInSI > double.Epsilon && this.MotorCableLengthEditor.ValueInSI <= DriveLogic.MaxMotorCableLength4Vcmpd_m;
                    if (!bMotorCableLenOk)
                    {
                        this.MotorCableLengthEditor.ErrorInfo = string.Format(Strings.The_complete_length_from_motor, DriveLogic.MaxMotorCableLength4Vcmpd_m);
                    }
                }
                //only when the all filter settings are ok, the dialog could be closed!
                if (bMotorCableLenOk)
                {
                    await base.OnOkButton();
                }
            }
        }
    }
}
