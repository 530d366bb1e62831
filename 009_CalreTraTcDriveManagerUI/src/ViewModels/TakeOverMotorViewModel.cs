/*
 * Backs a dialog in which a motor taken from a database entry is checked and completed by hand
 * before it is taken over for an inverter channel. The constructor reads the drive, its power
 * supply and the channel's effective supply voltage, seeds an editable data sheet from the initial
 * motor through a helper, and subscribes to that sheet's changes. Each change re-validates the
 * sheet quietly and redraws a characteristics chart built from the edited motor and a controller
 * description for the chosen control mode. Pressing OK validates again and stores the final motor,
 * and only then hands on to the base dialog. SelectedDMMotor then returns that motor with the
 * chosen modes written onto it.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using CalreTra.TcDriveBase;
    using CalreTra.TcDriveBase.Models;
    using CalreTra.TcDriveManagerLib;
    using CalreTra.TcDriveManagerUI.Culture;
    using Privalix.TcDriveCommon;
    using Privalix.TcDriveCommon.Unit;
    using Privalix.TcDriveUICommon.ViewModels;
    using System.Text.RegularExpressions;
    using System.Text;

    /// <summary>
    /// The TakeOverMotorViewModel.
    /// </summary>
    public class TakeOverMotorViewModel : DMDialogVMBase
    {
        #region Properties

        /// <summary>
        /// Holds the manual data sheet that the constructor seeds from the initial motor; its
        /// CurrentMotorManualDataSheet becomes ManualMotorDataInput.
        /// </summary>
        private ManualDataSheetGenHelper manualDataSheetGenHelper = new ManualDataSheetGenHelper();

        #endregion

        #region Constructor

        [DesignOnly(true)]
        public TakeOverMotorViewModel()
        {
        }

        /// <summary>
        /// selParameterSet is kept twice: as nBlock for building the chart's controller
        /// description, and as SelectedParameterset, which is written back onto asynchronous
        /// motors.
        /// </summary>
        public TakeOverMotorViewModel(DriveLogic drvLogic, DMInverterChannelType dmChannel, DMMotorType initDMMotor, int selParameterSet)
        {
            // When the motor, its DatabaseType or its DatabaseParameters is null, nothing is set
            // up: Caption and ManualMotorDataInput stay null, no handler is attached and this
            // class does not enable OK.
            if (initDMMotor != null && initDMMotor.DatabaseType != null && initDMMotor.DatabaseParameters != null)
            {
                this.nBlock = selParameterSet;
                this.drvLogic = drvLogic;
                this.dmChannel = dmChannel;
                // The root drive supplies the database model and the ProductRevision checked for
                // stepper motors, and it is passed to the chart; without a channel all three stay
                // null.
                this.dmDrive = dmChannel != null ? IDriveTreeHelper.GetRootDMDrive(dmChannel) : null;
                this.driveModel = dmDrive != null ? dmDrive.DataBaseModel : null;
                if (driveModel != null)
                {
                    this.driveModule = new DriveModule(driveModel);
                }
                if (drvLogic != null)
                {
                    // Fills voltageInV and mainSupplyType through ref; both are used only for the
                    // chart legend text.
                    drvLogic.GetPowerSupplySettings(dmChannel, ref this.voltageInV, ref this.mainSupplyType, false);
                    this.umain = drvLogic.GetEffectiveUmainForMotorControl(dmChannel);
                }

                // The first caption names only the construct type; when an electric motor type is
                // present, the second format replaces it and names both.
                Caption = string.Format(Strings.Check_and_complete_the_0_motor, initDMMotor.DatabaseType.ConstructType);
                if (!string.IsNullOrEmpty(initDMMotor.DatabaseType.ElectricMotorType))
                {
                    Caption = string.Format(Strings.Check_and_complete_the_0_motor_1, initDMMotor.DatabaseType?.ConstructType, initDMMotor.DatabaseType.ElectricMotorType);
                }

                selectedConstructType = initDMMotor.DatabaseType.ConstructType;
                SelectedParameterset = selParameterSet;

                // All three modes are copied whatever the construct type; later only the one
                // matching selectedConstructType is used.
                SelectedAsynchronMode = initDMMotor.AsynchronICtrlMode;
                SelectedSynchronMode = initDMMotor.SynchronICtrlMode;
                SelectedStepperMode = initDMMotor.StepperControlMode;

                // Non-stepper motors always show the curve group.
                if(selectedConstructType != ConstrTypeType.StepperRot && selectedConstructType != ConstrTypeType.StepperRot)
                {
                    isManualMotorCurveVMVisible = true;                   
                }
                else
                {
                    // A stepper shows the curve only on a drive whose revision matches the
                    // DriveLogic.EL7062 pattern and in FOCwithEnc mode.
                    isManualMotorCurveVMVisible = dmDrive != null && dmDrive.ProductRevision != null
                        && Regex.IsMatch(dmDrive.ProductRevision, DriveLogic.EL7062)
                        && SelectedStepperMode == StepperControlType.FOCwithEnc;
                }

                ResetEventHandler();
                // InitReset must run before the next line reads CurrentMotorManualDataSheet, so
                // the sheet exists and holds the initial motor's data.
                manualDataSheetGenHelper.InitReset(initDMMotor, initDMMotor.DatabaseType.ConstructType, false, true, true);

                this.ManualMotorDataInput = manualDataSheetGenHelper.CurrentMotorManualDataSheet;
                // From here on every property change on the sheet redraws the chart;
                // ResetEventHandler and Dispose remove this subscription.
                ManualMotorDataInput.PropertyChangedEventHandler += ManualInputPropertyChanged;
                // Draws the first chart from the seeded data with the silent validation flag set.
                RefreshManualMotorCurve(true);


                this.IsOkButtonEnabled = true;
            }
        }

        /// <summary>
        /// The finalizer routes into the parameterless Dispose, which is not shown here.
        /// </summary>
        ~TakeOverMotorViewModel()
        {
            this.Dispose();
        }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        public string Caption { get; private set; }

        private DriveModuleModel driveModel = null;

        /// <summary>
        /// Built from the drive's database model in the constructor; stays null when no model is
        /// found.
        /// </summary>
        private DriveModule driveModule = null;

        private MainSupplyType mainSupplyType;

        private double voltageInV;

        /// <summary>
        /// Effective supply voltage from DriveLogic, passed to the chart through SetUmains when the
        /// chart is first created.
        /// </summary>
        private MDDouble umain;

        /// <summary>
        /// Parameter set index, used to construct ControllerType and ControllerTypeAsynchron.
        /// </summary>
        private int nBlock = 0;

        private TcDMDrive dmDrive = null;

        private DriveLogic drvLogic = null;

        private DMInverterChannelType dmChannel = null;

        private MotorManualDataSheetBaseViewModel manualMotorDataInput = null;

        /// <summary>
        /// Gets or sets the manual motor data input.
        /// </summary>
        public MotorManualDataSheetBaseViewModel ManualMotorDataInput
        {
            get
            {
                return manualMotorDataInput;
            }

            set
            {
                SetProperty(ref manualMotorDataInput, value, "ManualMotorDataInput");
            }
        }

        /// <summary>
        /// Computed on every read from ManualMotorDataInput; this class raises no change
        /// notification under this name.
        /// </summary>
        public bool IsManualMotorDataInputVisible
        {
            get
            {
                return null != ManualMotorDataInput;
            }
        }

        private ConstrTypeType selectedConstructType;

        /// <summary>
        /// Assigned only through the out parameter in OnOkButton, so it stays null until OK is
        /// pressed.
        /// </summary>
        private DMMotorType selDMMotorType = null;

        public AsynchronDaldaRelMode SelectedAsynchronMode { get; private set; }

        public SynchronDaldaRelMode SelectedSynchronMode { get; private set; }

        public StepperControlType SelectedStepperMode { get; private set; }

        public int SelectedParameterset { get; private set; }

        /// <summary>
        /// Gets the selected motor.
        /// </summary>
        public DMMotorType SelectedDMMotor
        {
            // Each read writes the current mode onto the stored motor: asynchronous motors also
            // get the parameter set id, synchronous rotary and linear motors their synchronous
            // mode, steppers their control mode.
            get
            {
                if (selDMMotorType != null)
                {
                    if (selectedConstructType == ConstrTypeType.AsyncRot || selectedConstructType == ConstrTypeType.AsyncRot)
                    {
                        selDMMotorType.CurrentConfigParasetId = SelectedParameterset;
                        selDMMotorType.AsynchronICtrlMode = SelectedAsynchronMode;
                    }
                    else if (selectedConstructType == ConstrTypeType.SyncRot ||
                             selectedConstructType == ConstrTypeType.SyncLin ||
                             selectedConstructType == ConstrTypeType.SyncRot )
                    {
                        selDMMotorType.SynchronICtrlMode = SelectedSynchronMode;
                    }
                    else if (selectedConstructType == ConstrTypeType.StepperRot ||
                             selectedConstructType == ConstrTypeType.StepperRot)
                    {
                        selDMMotorType.StepperControlMode = SelectedStepperMode;
                    }
                }
                return selDMMotorType;
            }
        }

        /// <summary>
        /// Validates the manual input and takes over the motor.
        /// </summary>
        internal override async Task OnOkButton()
        {
            // Two checks must pass: validation (flags false, true, false) and extraction of the
            // motor. Because extraction uses an out parameter, selDMMotorType is overwritten even
            // when it fails, and base.OnOkButton then is not called.
            if (ManualMotorDataInput != null)
            {
                if (manualMotorDataInput.Validate(false, true, false))
                {
                    if (manualMotorDataInput.TryGetInputDMMotorType(out selDMMotorType, true, true))
                    {
                        await base.OnOkButton();
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Private field for the manual motor curve group visible.
        /// </summary>
        private bool isManualMotorCurveVMVisible;

        /// <summary>
        /// Gets or sets whether the manual motor curve groud visible or not.
        /// </summary>
        public bool IsManualMotorCurveVMVisible
        {
            get
            {
                return isManualMotorCurveVMVisible;
            }

            set
            {
                SetProperty(ref isManualMotorCurveVMVisible, value, "IsManualMotorCurveVMVisible");
            }
        }

        /// <summary>
        /// Private field for the refresh command of the manual motor curve.
        /// </summary>
        private ICommand refreshManualMotorCurveCommand;

        /// <summary>
        /// Gets the ICommand for refresh the manual motor curve.
        /// </summary>
        public ICommand RefreshManualMotorCurveCommand
        {
            get
            {
                if(null == refreshManualMotorCurveCommand)
                {
                    // The command refreshes with the silent validation flag off, unlike refreshes
                    // triggered by property changes.
                    refreshManualMotorCurveCommand = new RelayCommand(p => 
                    {
                        RefreshManualMotorCurve();
                    });
                }
                return refreshManualMotorCurveCommand;
            }
        }

        /// <summary>
        /// Private field for the manual motor curve ViewModel.
        /// </summary>
        private MotorCharacteristicsCurveViewModel manualMotorCurveVM;

        /// <summary>
        /// Gets the manual motor curve VM.
        /// </summary>
        public MotorCharacteristicsCurveViewModel ManualMotorCurveVM
        {
            get
            {
                // Created lazily on first read, and only when drvLogic exists; otherwise the
                // property stays null.
                if (null == manualMotorCurveVM && null != drvLogic)
                {
                    manualMotorCurveVM = new MotorCharacteristicsCurveViewModel(drvLogic.GetDpiAwareness()) {
                        OnlyShowConfigedDriveCurrent = false,
                    };
                    manualMotorCurveVM.SetUmains(mainSupplyType, this.umain, 0.1);
                }
                return manualMotorCurveVM;
            }
        }

        /// <summary>
        /// Validates the sheet and, if it passes, extracts a motor with flags false, true. With a
        /// motor the chart is updated and the refresh flag cleared; without one the flag is set so
        /// the view can signal that the chart is out of date.
        /// </summary>
        private void RefreshManualMotorCurve(bool bSilentValidation = false)
        {
            DMMotorType manualDMMotor = null;
            if (ManualMotorDataInput != null && manualMotorDataInput.Validate(bSilentValidation, false, false))
            {
                manualMotorDataInput.TryGetInputDMMotorType(out manualDMMotor, false, true);
            }

            if (manualDMMotor !=null)
            {
                UpdateMotorCurveVM(ManualMotorCurveVM, manualDMMotor);

                this.ManualMotorCurveIsRefreshNeeded = false;
            }

            else
            {
                this.ManualMotorCurveIsRefreshNeeded = true;
            }

            // Raised in both branches so bindings re-read ManualMotorCurveVM, which also triggers
            // its lazy creation.
            this.OnPropertyChanged(nameof(ManualMotorCurveVM));
        }

        /// <summary>
        /// Private field for the refresh flag for manual motor curve.
        /// </summary>
        private bool manualMotorCurveIsRefreshNeeded = true;

        /// <summary>
        /// Gets or sets the refresh flag.
        /// </summary>
        public bool ManualMotorCurveIsRefreshNeeded
        {
            get { 
                return manualMotorCurveIsRefreshNeeded; }
            set
            {
                SetProperty(ref manualMotorCurveIsRefreshNeeded, value, "ManualMotorCurveIsRefreshNeeded");
            }
        }

        /// <summary>
        /// Wired to every property change of the data sheet and redraws with silent validation.
        /// </summary>
        public void ManualInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshManualMotorCurve(true);
        }

        /// <summary>
        /// Detaches ManualInputPropertyChanged from the current sheet; it does nothing when no
        /// sheet is set.
        /// </summary>
        public void ResetEventHandler()
        {
            if (null != ManualMotorDataInput)
            {
                ManualMotorDataInput.PropertyChangedEventHandler -= ManualInputPropertyChanged;
            }
        }

        /// <summary>
        /// Runs base disposal first; only on an explicit dispose does it also detach the sheet
        /// handler and dispose the chart view model, if one was created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.ResetEventHandler();

                manualMotorCurveVM?.Dispose();
            }
        }

        private void UpdateMotorCurveVM(MotorCharacteristicsCurveViewModel motorCurveVM, DMMotorType dmMotor)
        {
            // Any exception while building the legend, the controller description or the chart is
            // swallowed, leaving the chart as it was.
            try
            {
                bool toShowMotorCurve = false;
                if (dmMotor != null)
                {
                    #region 1. Initialize the text for the legend for motor curve depedent on the powersupply, selected DaldaRel mode and the parameter sets.
                    // Legend example: order code X, 48 V, PHASE_1_DC gives "X@ 48 V DC"; no order
                    // code, 400 V, PHASE_3_AC gives "400 V AC".
                    string strOrderCode = dmMotor.DatabaseType.OrderCode;
                    StringBuilder sbPowerSupplyText = new StringBuilder("");
                    if (!string.IsNullOrEmpty(strOrderCode))
                    {
                        sbPowerSupplyText.Append($"{strOrderCode}@ ");
                    }
                    // Invariant culture keeps a decimal point regardless of UI culture, e.g.
                    // "48.5".
                    sbPowerSupplyText.Append(voltageInV.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    sbPowerSupplyText.Append(" V ");



                    // Any other supply type adds no suffix, leaving a trailing space after "V".
                    if (mainSupplyType == MainSupplyType.PHASE_1_AC
                        || mainSupplyType == MainSupplyType.PHASE_3_AC) { sbPowerSupplyText.Append("AC"); }
                    else if (mainSupplyType == MainSupplyType.PHASE_1_DC) { sbPowerSupplyText.Append("DC"); }

                    motorCurveVM.PowerSupplyText = sbPowerSupplyText.ToString();
                    #endregion

                    // At most one of Synchron, Asynchron or Stepper is set, chosen by construct
                    // type; each carries the mode selected in the constructor, and for other types
                    // all three stay null.
                    ControllerType controllerType = new ControllerType(nBlock);
                    controllerType.Synchron = ((selectedConstructType == ConstrTypeType.SyncRot || selectedConstructType == ConstrTypeType.SyncLin || selectedConstructType == ConstrTypeType.SyncRot) ? new ControllerTypeSynchron() { DaldaRelMode = this.SelectedSynchronMode } : null);
                    controllerType.Asynchron = ((selectedConstructType == ConstrTypeType.AsyncRot || selectedConstructType == ConstrTypeType.AsyncRot) ? new ControllerTypeAsynchron(nBlock) { ICtrlMode = this.SelectedAsynchronMode } : null);
                    controllerType.Stepper = ((selectedConstructType == ConstrTypeType.StepperRot ||
                                               selectedConstructType == ConstrTypeType.StepperRot) ? new ControllerTypeStepper() { ControlMode = this.SelectedStepperMode } : null);

                    #region Update the curve with the controller type


                    motorCurveVM.UpdateChart(dmMotor, null, dmDrive, controllerType, null, null, null);
                    #endregion
                    toShowMotorCurve = true;
                }
                // The chart is reset only when no motor was passed in.
                if (!toShowMotorCurve)
                {
                    motorCurveVM.Reset();
                }
            }
            catch (Exception)
            {
                // do nothing
            }
        }
        #endregion
    }
}
