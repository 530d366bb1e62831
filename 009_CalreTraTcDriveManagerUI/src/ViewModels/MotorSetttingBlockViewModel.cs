/*
 * View model for one motor settings block of an inverter channel parameter set. It picks the motor
 * from the work block and reads the motor stored in the drive's startup list. It redraws the motor
 * characteristics curve, compares the two motors to build the summary and the page info, and
 * refreshes the motor cable view model. The fields selectedMotor, startuplistMotorType and
 * currentTabItemId are shared by these steps, so RefreshView runs them in a fixed order. Init must
 * run before RefreshView, because the cable view model it creates is used without a null check.
 * The view model also opens the temperature sensor dialog, takes over the startup list motor and
 * navigates to the field weakening page.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using CalreTra.TcDriveBase;
    using Privalix.TcDriveCommon.LinAlg;
    using Privalix.TcDriveCommon.Unit;
    using Privalix.TcDriveUICommon.ViewModels;
    using CalreTra.TcDriveManagerLib;
    using CalreTra.TcDriveManagerUI.Culture;
    using CalreTra.TcDriveManagerUI.Views;
              
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;
    
    public class MotorSetttingBlockViewModel : BasicSettingBaseViewModel
    {
        #region Construction

        /// <summary>
        /// Design-time constructor: the parent is null, workBlock stays null and Id stays 0, so the
        /// block counts as the base parameter set.
        /// </summary>
        public MotorSetttingBlockViewModel()
            : base(null)
        {
        }

        /// <summary>
        /// Copies the block's Id once, so a later change of the block's Id is not seen here.
        /// </summary>
        public MotorSetttingBlockViewModel(DMInverterChannelTypeBlock workBlock, DMBaseViewModel parentVM)
                    : base(parentVM)
        {
            this.workBlock = workBlock;
            this.Id = this.workBlock.Id;
                                            
            this.GoToFieldWeakeningPageCommand = new RelayCommand(async p => await this.GoToFieldWeakeningPage());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Block whose Motor and Controller are read on every refresh; it stays null when the
        /// parameterless constructor is used.
        /// </summary>
        public DMInverterChannelTypeBlock workBlock { get; private set; }
        /// <summary>
        /// Parameter set number: a value above 0 adds " @ Paraset n " to the texts, and only 0
        /// allows the scan button.
        /// </summary>
        public int Id { get; private set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Disposes only the characteristics curve view model; the base class is disposed first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.MotorCurveVM?.Dispose();
            }
        }
        
        /// <summary>
        /// Creates the child view models; RefreshView and UpdateMotorCableRelated depend on
        /// MotorCableVM being set here. The curve gets -2 as its DPI value when no drive logic is
        /// passed.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);

            this.MotorCurveVM = new MotorCharacteristicsCurveViewModel(driveLogic?.GetDpiAwareness() ?? -2);
            // The cable view model gets this block as its parent and is marked active before it is
            // initialised with the same logic and tree.
            this.MotorCableVM = new MotorCableViewModel(this)
            {
                IsActive = true,
            };
            this.MotorCableVM.Init(driveLogic, driveTree);
        }

        /// <summary>
        /// Refresh order matters: selected motor, then startup list motor, then curve, then info
        /// texts, then cable. UpdateInfoUI reads the state the earlier steps set. Any exception,
        /// such as a failed cast of DrvTree, is swallowed and the method returns false.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                await base.RefreshView(eRequestMode);

                // A motor only counts as selected when it has a database type; otherwise the
                // selection is cleared.
                if (this.workBlock?.Motor?.DatabaseType != null)
                {
                    // The wrapper is rebuilt only when it wraps a different motor, so an unchanged
                    // motor keeps its MotorViewModel.
                    if (this.selectedMotor == null || (this.selectedMotor != null && this.selectedMotor.DMMotor != this.workBlock.Motor))
                    {
                        // Writes the field and not the property, so only SelectedMotor is
                        // announced; the IsFWSupported notification from the setter is not raised
                        // here.
                        this.selectedMotor = new MotorViewModel(this.workBlock.Motor);
                        this.OnPropertyChanged(nameof(this.SelectedMotor));
                    }
                }
                else
                {
                    this.selectedMotor = null;
                    this.OnPropertyChanged(nameof(this.SelectedMotor));
                }

                // Reads the actual motor type of this parameter set from the drive; it can be null
                // when the startup list holds no motor.
                this.startuplistMotorType = await this.DrvLogic.TryGetMotorTypeFromDrive(this.TcLogic, (DMInverterChannelType)this.DrvTree, this.Id, WhichValue.ActValue);

                await this.UpdateMotorCurveVM();
                
                this.UpdateInfoUI();

                await this.UpdateMotorCableRelated();

                // The block is collapsed when there are neither details nor page info to show.
                this.Visibility = this.HasDetails || this.HasPageInfo ? Visibility.Visible : Visibility.Collapsed;

                return true;
            }
            catch
            {
            }

            return false;
        }

        #region Motor Temperature Sensor
        /// <summary>
        /// Index of the selected tab. The code treats 0 as the characteristics curve, 2 as the
        /// temperature sensor and 3 as the motor cable, with 1 as the fallback tab.
        /// </summary>
        public int CurrentTabItemId
        {
            get
            {
                return this.currentTabItemId;
            }
            set
            {
                this.SetProperty(ref currentTabItemId, value);
            }
        }

        public bool CanConfigTemperatureSensor
        {
            get
            {
                return this.canConfigTemperatureSensor;
            }

            set
            {
                // The tab correction runs only when the value actually changes.
                if (this.SetProperty(ref canConfigTemperatureSensor, value))
                {
                    // Leaves the temperature sensor tab once it may no longer be configured. The
                    // view goes to the curve tab if the curve is visible, otherwise to tab 1.
                    if (!this.canConfigTemperatureSensor && this.currentTabItemId == 2)
                    {
                        this.CurrentTabItemId = this.MotorCurveVM?.Visibility == Visibility.Visible ? 0 : 1;
                    }
                }
            }
        }

        public ICommand ConfigureTempSenCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (this.configTempSenCommand == null)
                {
                    this.configTempSenCommand = new RelayCommand(async (p) => await this.ConfigureTempSen());
                }

                return this.configTempSenCommand;
            }
        }

        /// <summary>
        /// Opens the temperature sensor dialog modally and does nothing when configuration is not
        /// allowed. Only a true dialog result rebuilds the selected motor, refreshes this block and
        /// notifies the drive logic; false or a closed window changes nothing.
        /// </summary>
        private async Task ConfigureTempSen()
        {
            if (this.CanConfigTemperatureSensor)
            {
                // A separate view model is built for the dialog, so edits reach this block only
                // through the refresh after a true result.
                TemperatureSensorConfigViewModel configViewModel = new TemperatureSensorConfigViewModel(this.TcLogic, this.DrvTree, this.workBlock);

                configViewModel.InitResetGroupedManualInputs(this.workBlock.Motor);
                if (configViewModel.TemperatureSensorGroup != null)
                {
                    configViewModel.TemperatureSensorGroup.HasTemperatureSensorSwitch = true;
                }

                System.Windows.Window window = new System.Windows.Window();
                TemperatureSensorConfigView view = new TemperatureSensorConfigView();
                view.DataContext = configViewModel;
                window.Content = view;
                window.Title = Strings.Configure_motor_temperature_se;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.SizeToContent = SizeToContent.WidthAndHeight;
                configViewModel.SelfAsDialog = window;
                window.ShowDialog();

                if (window.DialogResult.HasValue)
                {
                    if (window.DialogResult.Value)
                    {
                        // Assigning through the property also raises IsFWSupported for the new
                        // motor wrapper.
                        this.SelectedMotor = new MotorViewModel(this.workBlock.Motor);
                        await this.RefreshView();

                        this.DrvLogic.NotifyDataContentChanged(this.DrvTree);
                    }
                }
            }
        }

        /// <summary>
        /// Read-only sensor group built by InitResetConfiguedTempSenGroupedManualInputs; it stays
        /// null until a database motor that allows sensor configuration is shown.
        /// </summary>
        public TemperatureSensorInputViewModel ConfiguredTemperatureSensorGroup
        {
            get
            {
                return this.configuredTempSenGroup;
            }
        }

        /// <summary>
        /// Derives the sensor type and connection from the motor's database parameters. When a
        /// parameter or its value is missing, the defaults are no switch or sensor and connection
        /// through the motor cable. Each value is read as a double and cast to the enum, so its
        /// number is taken as the enum value.
        /// </summary>
        private void InitResetConfiguedTempSenGroupedManualInputs(DMMotorType initmotorType)
        {
            TempSensorTypeEnum initsenType = TempSensorTypeEnum.Item0noswitchorsensor;
            TempSensorConEnum initsenCon = TempSensorConEnum.Item2MotorCable;
            if (initmotorType != null && initmotorType.DatabaseParameters != null)
            {
                DSParameterType senTypeInfo = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorType);
                if (senTypeInfo != null && senTypeInfo.Data != null)
                {
                    double? doubleValue = DMUtil.GetDoubleValue(senTypeInfo.Data);
                    if (doubleValue.HasValue)
                    {
                        initsenType = (TempSensorTypeEnum)doubleValue;
                    }
                }

                var senConInfo = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorCon);
                if (senConInfo != null && senConInfo.Data != null)
                {
                    double? doubleValue = DMUtil.GetDoubleValue(senConInfo.Data);
                    if (doubleValue.HasValue)
                    {
                        initsenCon = (TempSensorConEnum)doubleValue;
                    }
                }
            }

            // The R/T data sheet is filled before the group is created or refreshed, so the group
            // sees the motor's table.
            this.InitTemperatureSensorDataSheetParaCol(initmotorType);

            // The group is created once and reused on later calls; only its values are reset.
            if (this.configuredTempSenGroup == null && this.temperatureSensorDataSheetParaCol != null)
            {
                this.configuredTempSenGroup = new TemperatureSensorInputViewModel(this.temperatureSensorDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
            }

            if (this.configuredTempSenGroup != null)
            {
                this.configuredTempSenGroup.RefreshView();

                // A sensor type that does not match the current table values falls back to the
                // characteristics table type before it is selected.
                if (initsenType != TempSensorTypeEnum.Item0noswitchorsensor)
                {
                    if (!this.configuredTempSenGroup.IsTempSensorTypeMatchsCurrentValues(initsenType))
                    {
                        initsenType = TempSensorTypeEnum.Item1CharacteristicsTable;
                    }
                    
                    this.configuredTempSenGroup.SelectedTemperatureSensorType = DMUtil.GetXmlEnumName(initsenType);
                }

                // The switch flag is on for every type except no switch or sensor, including the
                // fallback type.
                this.configuredTempSenGroup.HasTemperatureSensorSwitch = initsenType != TempSensorTypeEnum.Item0noswitchorsensor;
                this.configuredTempSenGroup.SelectedTempSensorConEnum = initsenCon;
            }
        }

        /// <summary>
        /// Creates the temperature/resistance data sheet once, with one double-array item for
        /// temperature and one for resistance. It then fills both from the motor's TempSensorRT
        /// table.
        /// </summary>
        protected virtual void InitTemperatureSensorDataSheetParaCol(DMMotorType initmotortype)
        {
            if (this.temperatureSensorDataSheetParaCol == null)
            {
                this.temperatureSensorDataSheetParaCol = new ManualDataSheetParameterCollection()
                {
                    Name = Strings.Temperature_sensor,
                    Fixed = true,
                };
                this.temperatureSensorDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), Strings.Temperature, 10, Privalix.TcDriveCommon.Systems.UnitType.TEMPERATURE, 0.0, 0);
                this.temperatureSensorDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), Strings.Resistance, 10, Privalix.TcDriveCommon.Systems.UnitType.RESISTANCE, 0.0, 0);
            }

            if (initmotortype != null && initmotortype.DatabaseParameters != null)
            {
                var initsenRTInfo = initmotortype.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorRT);
                // Only a table with exactly two rows is taken: row 0 goes to temperature and row 1
                // to resistance. Any other shape leaves the previous values in place.
                if (initsenRTInfo != null && initsenRTInfo.DataTable != null && initsenRTInfo.DataTable.Length == 2)
                {
                    this.temperatureSensorDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), (Privalix.TcDriveCommon.LinAlg.Vector)initsenRTInfo.DataTable[0].item);
                    this.temperatureSensorDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), (Privalix.TcDriveCommon.LinAlg.Vector)initsenRTInfo.DataTable[1].item);
                }
            }
        }
        #endregion

        #region Properties 
        /// <summary>
        /// Plain value with no change notification; it is passed to the curve's supply setting and
        /// to the field weakening calculation.
        /// </summary>
        public MDDouble Umain
        {
            get
            {
                return umain;
            }
            set
            {
                umain = value;
            }
        }

        /// <summary>
        /// A change also raises IsFWSupported, whose value depends on the selected motor.
        /// </summary>
        public MotorViewModel SelectedMotor
        {
            get
            {
                return this.selectedMotor;
            }
            set
            {
                if (this.SetProperty(ref this.selectedMotor, value))
                {
                    this.RaisePropertyChanged("IsFWSupported");
                }
            }
        }

        public MotorCharacteristicsCurveViewModel MotorCurveVM
        {
            get;
            private set;
        }

        #endregion Properties
        
        #region TakeOver information handling

        /// <summary>
        /// Takes the startup list motor over as the configuration of this channel and parameter
        /// set, then closes the info popup. A failure is reported and the popup stays open; the
        /// wait cursor is cleared in every case.
        /// </summary>
        internal override void OnInfoReaction()
        {
            if (this.HasInfoReaction)
            {
                try
                {
                    CheckMotorConfig.TakeOverMotor(Strings.Motor, this.DrvLogic, this.TcLogic, this.DrvChannel, this.Id, this.startuplistMotorType, CompareSourceEnum.Startuplist, true);
                    
                    this.IsPageInfoReactionOpen = false;
                }
                catch (Exception ex)
                {
                    this.WriteReport(ex);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// First decides whether a temperature sensor may be configured: only for product revisions
        /// that match one of the three patterns and only with a selected motor. It then builds the
        /// summary and page info by comparing the selected motor with the startup list motor, and
        /// finally sets the reset and scan buttons.
        /// </summary>
        private void UpdateInfoUI()
        {
            if (this.DrvData != null)
            {
                if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX8xxx) ||
                    Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.MD8xxx) ||
                    Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX5xxx))
                {
                    if(this.selectedMotor != null && this.selectedMotor.DMMotor != null)
                    {
                        // Manually entered motors and motors of other vendors can always have a
                        // sensor configured; a Privalix database motor only if it is synchronous
                        // and the AL sensor option is available for it.
                        if (this.selectedMotor.DMMotor.IsManualInput)
                        {
                            this.CanConfigTemperatureSensor = true;
                        }
                        else if (this.selectedMotor.DMMotor.DatabaseType != null
                                 && string.Compare(this.selectedMotor.DMMotor.DatabaseType.VendorName, "Privalix", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            this.CanConfigTemperatureSensor = this.selectedMotor.DMMotor.DatabaseType.ConstructType == ConstrTypeType.SyncRot
                                                              && DriveLogic.IsALTempSensorOptionAvailable(this.selectedMotor.DMMotor.DatabaseType);
                        }
                        else
                        {
                            this.CanConfigTemperatureSensor = true;
                        }
                    }
                    else
                    {
                        this.CanConfigTemperatureSensor = false;
                    }
                }
                else
                {
                    this.CanConfigTemperatureSensor = false;
                }
            }
            else
            {
                this.CanConfigTemperatureSensor = false;
            }

            // Becomes true when the startup list motor is taken as the same motor as the selected
            // one; only then are the parameters compared in detail.
            bool canCheck = false;

            // For Id 2 this gives " @ Paraset 2 "; for Id 0 it is empty.
            string pageno = this.Id > 0 ? $" @ Paraset {this.Id} " : string.Empty;

            string reaction = $"\r\n{Strings.To_get_more_details_go_to_page}";

            if (this.selectedMotor != null && this.selectedMotor.DMMotor != null && this.selectedMotor.DMMotor.DatabaseType != null)
            {
                if (this.CanConfigTemperatureSensor)
                {
                    // The sensor group is reset from the motor only when configuration is allowed,
                    // so it can hold older values otherwise.
                    this.InitResetConfiguedTempSenGroupedManualInputs(this.selectedMotor.DMMotor);
                }

                // For example vendor "V" and name "M1" in set 0 give "V M1: " followed by the info
                // text; without a vendor the name comes first.
                this.Summary = string.IsNullOrEmpty(this.selectedMotor.VendorName)
                             ? $"{this.selectedMotor.Name}{pageno}: {this.selectedMotor.Info}"
                             : $"{this.selectedMotor.VendorName} {this.selectedMotor.Name}{pageno}: {this.selectedMotor.Info}";
                
                this.HasDetails = true;

                // Matching is tried in three steps: electric motor type, then the selected motor's
                // order code, then a parameter likeness check. Each step ignores case for the text
                // comparisons.
                if (this.startuplistMotorType != null && this.startuplistMotorType.DatabaseType != null)
                {
                    canCheck = string.Compare(this.startuplistMotorType.DatabaseType.ElectricMotorType, this.selectedMotor.DMMotor.DatabaseType.ElectricMotorType, StringComparison.OrdinalIgnoreCase) == 0;
                    if (!canCheck)
                    {
                        // ElectricMotorType could be changed in master types by editor. In this use case the compare with the orderCode of the motor
                        canCheck = string.Compare(this.startuplistMotorType.DatabaseType.ElectricMotorType, this.selectedMotor.DMMotor.DatabaseType.OrderCode, StringComparison.OrdinalIgnoreCase) == 0;
                        if (!canCheck)
                        {
                            canCheck = DriveLogic.IsMostLikelyTheSameMotor(this.DrvData.ProductRevision, this.startuplistMotorType.DatabaseType.IsRotary, this.startuplistMotorType.DatabaseParameters, this.selectedMotor.DMMotor.DatabaseParameters);
                            
                            if (!canCheck)
                            {
                                // No match: the page warns about a different motor in black and
                                // offers to take over the startup list data.
                                this.PageInfo = string.Format(Strings.A_different_motor_with_the_ele, this.startuplistMotorType.DatabaseType.ElectricMotorType, pageno) + reaction;
                                this.InfoReactionText = Strings.Take_data_in_startuplist_as_se;
                                this.HasInfoReaction = true;
                                this.PageInfo += "\r\n\r\n" + string.Format(Strings.Or_if_you_are_really_sure_clic, this.InfoReactionText);
                                this.PageInfoColor = Brushes.Black;
                            }
                            else
                            {
                                this.ResetPageInfoAndReaction();
                            }
                        }
                    }
                    
                    if (canCheck)
                    {
                        // Any non-empty difference text means the motor data was changed after the
                        // startup list was written.
                        var motorDiff = DriveLogic.GetCompareDMMotorInDetails(this.DrvData.ProductRevision, this.startuplistMotorType, this.selectedMotor.DMMotor);
                        if (!string.IsNullOrEmpty(motorDiff))
                        {
                            // The advice names Select or Configure depending on whether the
                            // parent's select control is visible. The cast throws if the parent is
                            // not a MotorSettingViewModel, and RefreshView then returns false.
                            this.PageInfo = string.Format(Strings.Motor_data_has_been_changed
                                                        + "\r\n" + Strings.The_following_parameters_are_n
                                                        + "\r\n{0}\r\n", motorDiff) + reaction
                                                        + string.Format("\r\n\r\n" + Strings.We_strongly_recommend_you_to_u, ((MotorSettingViewModel)this.ParentVM).SelectVisibility == Visibility.Visible ? Strings.Select_1 : Strings.Configure);
                            this.HasInfoReaction = true;
                            this.InfoReactionText = Strings.Take_data_in_startuplist_as_se;

                            this.PageInfo += "\r\n\r\n" + string.Format(Strings.Or_if_you_are_really_sure_clic, this.InfoReactionText);

                            // Changed parameters are shown in dark goldenrod, unlike the black
                            // mismatch text.
                            this.PageInfoColor = Brushes.DarkGoldenrod;
                        }
                        else
                        {
                            this.ResetPageInfoAndReaction();
                        }
                    }
                }
                else //// startup lists do not have motor config inside.
                {
                    // The startup list holds no motor, so there is nothing to take over; the text
                    // points to Reset instead.
                    this.PageInfo = string.Format(Strings.No_data_for_the_scannedselecte, this.selectedMotor.Name, pageno) + reaction;

                    this.HasInfoReaction = false;
                    this.InfoReactionText = string.Empty;

                    this.PageInfo += "\r\n" + Strings.Click_Reset_to_delete_the_scan;

                    this.PageInfoColor = Brushes.Black;
                }
            }
            else
            {
                // No database motor is selected, so details are hidden. Info is shown only when
                // the startup list motor carries at least one of the three current parameters.
                this.HasDetails = false;
                this.DetailsVisibility = Visibility.Collapsed;
                
                if (this.startuplistMotorType?.DatabaseType != null)
                {
                    var phaseCurrentRMS = this.startuplistMotorType?.DatabaseParameters?.FirstOrDefault(d => d.Name == DataNameType.I0rms);
                    var iNominalRMS = this.startuplistMotorType?.DatabaseParameters?.FirstOrDefault(d => d.Name == DataNameType.Inrms);
                    var iPeak = this.startuplistMotorType?.DatabaseParameters?.FirstOrDefault(d => d.Name == DataNameType.Iprms);

                    if (phaseCurrentRMS != null || iNominalRMS != null || iPeak != null)
                    {
                        // In this case we have definetly parameters of a motor type on DB
                        this.Summary = $"{this.startuplistMotorType.DatabaseType.OrderCode}{pageno}";

                        this.PageInfo = string.Format(Strings.This_electric_motor_type_seems, pageno) + reaction;
                        this.HasInfoReaction = true;
                        this.InfoReactionText = Strings.Take_data_in_startuplist_as_se;

                        this.PageInfo += "\r\n\r\n" + string.Format(Strings.Or_if_you_are_really_sure_clic, this.InfoReactionText);

                        this.PageInfoColor = Brushes.DarkGoldenrod;
                    }
                    else
                    {
                        this.ResetPageInfoAndReaction();
                    }
                }
                else
                {
                    this.ResetPageInfoAndReaction();
                }
            }

            // Reset Button
            this.IsResetEnabled = this.selectedMotor != null;

            // Scan Button
            this.IsScanEnabled = this.DrvData != null && this.Id == 0 ? this.DrvData.Status.IsDriveOnline : false;
        }


        #endregion TakeOver information handling

        #region Update Motor Caracteristic Curve and Field Weakening
        /// <summary>
        /// Redraws the characteristics curve when a selected or startup list motor exists, and
        /// resets it when neither does. Nothing is redrawn when the power supply settings cannot be
        /// read. Errors are reported and not rethrown, so RefreshView goes on.
        /// </summary>
        private async Task UpdateMotorCurveVM()
        {
            try
            {
                if (this.MotorCurveVM == null)
                {
                    this.MotorCurveVM = new MotorCharacteristicsCurveViewModel(this.DrvLogic.GetDpiAwareness());
                }

                if (this.SelectedMotor != null || this.startuplistMotorType != null)
                {
                    // The suffix is built the same way as in UpdateInfoUI.
                    string pageno = this.Id > 0 ? $" @ Paraset {this.Id} " : string.Empty;
                    string motortype = this.SelectedMotor?.Name;

                    double initVpp = 0;
                    double initDTC = 0;
                    MainSupplyType initPSOption = MainSupplyType.NONE;

                    if (this.DrvLogic.GetPowerSupplySettings(this.DrvChannel, ref initVpp, ref initPSOption, ref initDTC))
                    {
                        // Example: motor "M1", Id 0, 400 V and SynAC give "M1 @ 400 V AC". A
                        // supply type other than the AC types or PHASE_1_DC leaves "400 V "
                        // without a suffix.
                        StringBuilder sb1 = new StringBuilder();
                        if (!string.IsNullOrEmpty(motortype))
                        {
                            sb1.Append($"{motortype}{pageno} @ ");
                        }

                        sb1.Append(initVpp.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        sb1.Append(" V ");

                        if (initPSOption == MainSupplyType.AsynAC
                            || initPSOption == MainSupplyType.SynAC)
                        {
                            sb1.Append("AC");
                        }
                        else if (initPSOption == MainSupplyType.PHASE_1_DC)
                        {
                            sb1.Append("DC");
                        }

                        this.MotorCurveVM.SetUmains(initPSOption, this.Umain, initDTC);
                        this.MotorCurveVM.PowerSupplyText = sb1.ToString();

                        // The offline parameter list is read once and shared by the current,
                        // voltage and field weakening queries below.
                        var offlineParaList = this.TcLogic != null ? this.TcLogic.GetOfflineParameterlist() : new List<ParaData>();

                        var configedChannelRmsCurrent = this.TcLogic.GetConfiguredPeakOrRatedChannelCurrent(this.DrvChannel, offlineParaList, CurrentSettingType.In, this.Id);
                        var configedChannelPeakCurrent = this.TcLogic.GetConfiguredPeakOrRatedChannelCurrent(this.DrvChannel, offlineParaList, CurrentSettingType.Ipeak, this.Id);

                        var deviceMaxDCLinkVoltage = this.TcLogic.GetDeviceMaxDCLinkVoltage(this.DrvTree, offlineParaList);

                        this.MotorCurveVM.SetIsFanApplied(this.TcLogic.IsFanApplied(this.DrvChannel, null));
                        // Field weakening settings are computed only for this helper type; for
                        // other drives the curve keeps its current settings.
                        if (this.TcLogic.TcDriveHelper is ELNewStepperDriveHelper)
                        {
                            this.MotorCurveVM.FWSettings = ((ELNewStepperDriveHelper)this.TcLogic.TcDriveHelper).GetFieldWeakeningSetting(this.DrvTree, offlineParaList, this.SelectedMotor?.DMMotor.RotaryStepperMotorDatabase, this.umain);
                        }

                        // Awaited before UpdateChart, so the controller update finishes before the
                        // chart reads the work block's controller.
                        await this.TcLogic.UpdateController(this.DrvTree, this.Id, WhichValue.SetValue);

                        this.MotorCurveVM.UpdateChart(this.SelectedMotor?.DMMotor, this.startuplistMotorType, this.DrvData, this.workBlock?.Controller, configedChannelRmsCurrent, configedChannelPeakCurrent, deviceMaxDCLinkVoltage);
                        
                        // A hidden curve cannot stay selected, so the view moves from tab 0 to tab
                        // 1.
                        if (this.MotorCurveVM.Visibility == Visibility.Collapsed
                            && this.currentTabItemId == 0)
                        {
                            this.CurrentTabItemId = 1;
                        }
                    }
                }
                else
                {
                    this.MotorCurveVM.Reset();
                }
            }
            catch (Exception e)
            {
                this.WriteReport(e);
            }
        }

        /// <summary>
        /// Both accessors create the curve view model when it is missing and drive logic exists.
        /// Without drive logic the getter returns null and the setter drops the value.
        /// </summary>
        public FieldWeakeningSetting FWSettings
        {
            get
            {
                if (this.MotorCurveVM == null && this.DrvLogic!=null)
                {
                    this.MotorCurveVM = new MotorCharacteristicsCurveViewModel(this.DrvLogic.GetDpiAwareness());
                }

                return this.MotorCurveVM?.FWSettings ;
            }
            set
            {
                if (this.MotorCurveVM == null && this.DrvLogic != null)
                {
                    this.MotorCurveVM = new MotorCharacteristicsCurveViewModel(this.DrvLogic.GetDpiAwareness());
                }
                if (this.MotorCurveVM != null)
                {
                    this.MotorCurveVM.FWSettings = value;
                }
            }
        }

        /// <summary>
        /// Each read first updates the field weakening settings for this parameter set, so reading
        /// the property has side effects. It returns false without logic, without settings, or when
        /// the settings are marked unsupported.
        /// </summary>
        public bool IsFWSupported
        {
            get
            {
                if (this.TcLogic != null)
                {
                    this.TcLogic.UpdateFieldWeakeningSettings(this.DrvTree, this.Id);
                    var fwSetting = this.FWSettings;
                    if (fwSetting == null || !fwSetting.IsSupported)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
        }

        public ICommand GoToFieldWeakeningPageCommand { get; private set; }

        /// <summary>
        /// Walks up to the root parent and, if it is an inverter channel page, looks for the tune
        /// page, then the control block diagram page, then the field weakening page. It selects
        /// them from the inner page outward and refreshes the channel page. If any step is missing,
        /// nothing changes.
        /// </summary>
        private async Task GoToFieldWeakeningPage()
        {
            var drvChnPageVM = this.ParentVM;
            while (drvChnPageVM != null && drvChnPageVM.ParentVM != null)
            {
                drvChnPageVM = drvChnPageVM.ParentVM;
            }

            if (drvChnPageVM != null && drvChnPageVM is InverterChnPageViewModel)
            {
                InverterChnPageViewModel chnPageVM = (InverterChnPageViewModel)drvChnPageVM;

                if (chnPageVM != null && chnPageVM.PageViewModels != null && chnPageVM.PageViewModels.Count > 0)
                {
                    var tunePage = chnPageVM.PageViewModels.FirstOrDefault(p => p is TuneDriveViewModel) as DMBaseWithPagesViewModel;

                    if (tunePage != null && tunePage.PageViewModels != null && tunePage.PageViewModels.Count > 0)
                    {
                        var ctrlPage = tunePage.PageViewModels.FirstOrDefault(p => p is CtrlBlockDiagramViewModel) as DMBaseWithPagesViewModel;

                        if (ctrlPage != null && ctrlPage.PageViewModels != null && ctrlPage.PageViewModels.Count > 0)
                        {
                            var fwPageVM = ctrlPage.PageViewModels.FirstOrDefault(p => p is FieldWeakeningCtrlViewModel) as DMBaseViewModel;
                            if (fwPageVM != null)
                            {
                                ctrlPage.CurrentPageViewModel = fwPageVM;
                                tunePage.CurrentPageViewModel = ctrlPage;
                                chnPageVM.CurrentPageViewModel = tunePage;
                                await chnPageVM.RefreshView();
                            }
                        }
                    }
                }
            }
        }

        #region MotorCable relative
        public MotorCableViewModel MotorCableVM { get; private set; }

        /// <summary>
        /// Passes the power supply type and voltage to the cable view model and refreshes it. When
        /// the supply settings cannot be read, the cable view model and the tab are left untouched.
        /// </summary>
        private async Task UpdateMotorCableRelated()
        {
            double initVpp = 0;
            double initDTC = 0;
            MainSupplyType initPSOption = MainSupplyType.NONE;

            if (this.DrvLogic.GetPowerSupplySettings(this.DrvChannel, ref initVpp, ref initPSOption, ref initDTC))
            {
                // The voltage is wrapped with a voltage unit, for example 400 becomes 400 V.
                this.MotorCableVM.SetPowerSupplySettings(initPSOption, new MDDouble(initVpp, new VoltageUnit()));
                await this.MotorCableVM.RefreshView();

                // A hidden cable tab cannot stay selected; the view moves to the curve tab if the
                // curve is visible, otherwise to tab 1.
                if (this.MotorCableVM.Visibility == Visibility.Collapsed
                    && this.currentTabItemId == 3)
                {
                    this.CurrentTabItemId = this.MotorCurveVM?.Visibility == Visibility.Visible ? 0 : 1;
                }

                this.RaisePropertyChanged("MotorCableVM");
            }
        }
        #endregion MotorCable relative

        #endregion Update Motor Caracteristic Curve and Field Weakening
        #endregion Overrides

        #region Fields
        /// <summary>
        /// Backing field of CurrentTabItemId; set methods compare and correct it directly.
        /// </summary>
        private int currentTabItemId;

        private bool canConfigTemperatureSensor;

        private ICommand configTempSenCommand;
        private TemperatureSensorInputViewModel configuredTempSenGroup;
        /// <summary>
        /// Protected so that an override of InitTemperatureSensorDataSheetParaCol can build or fill
        /// it.
        /// </summary>
        protected ManualDataSheetParameterCollection temperatureSensorDataSheetParaCol;

        private MDDouble umain;

        /// <summary>
        /// Motor of the work block, or null when that motor has no database type.
        /// </summary>
        MotorViewModel selectedMotor;
        /// <summary>
        /// Motor type read from the drive's startup list for this parameter set; null when none is
        /// stored.
        /// </summary>
        private DMMotorType startuplistMotorType;
        #endregion
    }
}
