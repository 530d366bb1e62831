/*
 * Provides the manual data-sheet editor for a rotary stepper motor. The editor has a basic group,
 * an optional group of values that can be evaluated online, and a holding-brake group.
 * InitResetGroupedManualInputs fills each group's parameter collection from a database motor type,
 * or with empty defaults when there is none. It adds each group to GroupedManualInputs once and
 * refreshes its view on every call. TryGetInputDMMotorType later reads the edited collections back
 * and builds a new manual-input DMMotorType from them. The brake flag set during initialisation
 * decides whether the brake group's parameters replace the default brake-type entry in that
 * result.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Editor view model for a rotary stepper motor's manual data sheet. It keeps one parameter
    /// collection per group and reuses those collections across re-initialisations, so later calls
    /// update existing items instead of building new ones.
    /// </summary>
    public class StepperRotMotorManualDataSheetViewModel : MotorManualDataSheetBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Created lazily on the first initialisation and then kept. It holds vendor, order code,
        /// torques, voltages, current, voltage constant, inertia and steps per rotation, plus R and
        /// Lq only when online evaluation is off.
        /// </summary>
        protected ManualDataSheetParameterCollection stepperMotorBasicDataSheetParaCol;

        /// <summary>
        /// Holds winding resistance R and inductance Lq when online evaluation is supported. It
        /// stays null until InitResetGroupedManualInputs runs with that support enabled.
        /// </summary>
        protected ManualDataSheetParameterCollection onlineEvaluableDataSheetParaCol;
        #endregion //Fieds

        #region ctor
        public StepperRotMotorManualDataSheetViewModel()
            : base()
        { }
        #endregion //ctor

        #region Method
        /// <summary>
        /// Builds or refreshes the basic, online-evaluable and brake groups from the given motor
        /// type. A group already in GroupedManualInputs is looked up by its Group value and reused,
        /// so calling this again does not add duplicates.
        /// </summary>
        internal override void InitResetGroupedManualInputs(DMMotorType initmotorType, bool supporOnlineEvaluate, bool raisedFromMotorChanged, bool raisedFromTakeOver)
        {
            // This must be set before the basic collection is filled, because
            // InitBasicDataSheetParaCol reads it to decide whether R and Lq belong in the basic
            // group or in the online group.
            this.SupportOnlineEvaluate = supporOnlineEvaluate;

            // Init Basic paraCol
            this.InitBasicDataSheetParaCol(initmotorType);
            // A group is created only if none with this Group key exists yet and a collection is
            // available; otherwise the existing group is just refreshed.
            var baseGroup = this.GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Basic);
            if (baseGroup == null && this.stepperMotorBasicDataSheetParaCol != null)
            {
                baseGroup = new GroupedManualInputDataViewModel(ManualDataSheetItemGroup.Basic, this.stepperMotorBasicDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                this.GroupedManualInputs.Add(baseGroup);
            }
            if (baseGroup != null)
            {
                baseGroup.RefreshView();
            }

            // With online evaluation off, no online group is created or refreshed, and R and Lq
            // stay in the basic group.
            if (this.SupportOnlineEvaluate)
            {
                this.InitOnlineEvaluableDataSheetParaCol(initmotorType);
                if (this.OnlineEvaluableGroup == null && this.onlineEvaluableDataSheetParaCol != null)
                {
                    this.OnlineEvaluableGroup = new OnlineEvaluableInputViewModel(this.onlineEvaluableDataSheetParaCol, driveUnitGroup: MDEditorViewModel.DriveUnitGroup.Small)
                    {
                        HeaderVisible = false
                    };
                    this.GroupedManualInputs.Add(this.OnlineEvaluableGroup);
                }
                if (this.OnlineEvaluableGroup != null)
                {
                    this.OnlineEvaluableGroup.RefreshView();
                }
            }

            // The brake type defaults to the enum's zero value unless the database holds a
            // BrakeType parameter. Its numeric value is truncated to int before the cast, so a
            // stored 2.7 would become 2.
            BrakeTypeType hasBreak = default(BrakeTypeType);
            if (initmotorType != null && initmotorType.DatabaseParameters != null)
            {
                var param = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                if ((param != null) && (param.Data != null))
                {
                    var iBrakeType = DMUtil.GetDoubleValue(param.Data);
                    if (iBrakeType != null)
                        hasBreak = (BrakeTypeType)(int)iBrakeType.Value;
                }
            }

            // Init HoldingBrake paraCol
            this.InitHoldingBrakeDataSheetParaCol(initmotorType);
            var holdingBrakeGroup = this.GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake);
            if (holdingBrakeGroup == null && this.holdingBrakeDataSheetParaCol != null)
            {
                holdingBrakeGroup = new MotorBrakeInputViewModel(this.holdingBrakeDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                this.GroupedManualInputs.Add(holdingBrakeGroup);
            }
            // The cast holds because only a MotorBrakeInputViewModel is ever added under the Brake
            // group here. The HasHoldingBrake flag set on it is what TryGetInputDMMotorType later
            // checks.
            if (holdingBrakeGroup != null)
            {
                ((MotorBrakeInputViewModel)holdingBrakeGroup).HasHoldingBrake = hasBreak == BrakeTypeType.HoldingBrake;
                holdingBrakeGroup.RefreshView();
            }
        }

        /// <summary>
        /// Fills the basic collection through the Ensure*ItemWrapper calls, keyed by the
        /// DataNameType name. Values come from the motor's RotaryStepperMotorDatabase when present,
        /// otherwise zeros and nulls. An absent database quantity becomes 0.0 via ValueInSI
        /// fallback.
        /// </summary>
        private void InitBasicDataSheetParaCol(DMMotorType initmotorType)
        {
            if (this.stepperMotorBasicDataSheetParaCol == null)
            {
                this.stepperMotorBasicDataSheetParaCol = new ManualDataSheetParameterCollection() { Name = BasicInputGroupName, Fixed = true };
            }

            AngularSpeedUnit rtpmAngularUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
            VoltageConstantUnit voltConstUnit = new VoltageConstantUnit(VoltageConstantUnit.VoltageConstantUnitEnum.milliVoltPerRpm);
            InertiaUnit inertiaUnitKgDm2 = new InertiaUnit(InertiaUnit.InertiaUnitEnum.kilogramSquareCentimeter);
            TimeUnit timeunitMs = new TimeUnit(TimeUnit.TimeUnitEnum.ms);

            // Without a stepper database record, the whole block is skipped and the default branch
            // below writes the same keys with empty values.
            if (initmotorType != null && initmotorType.RotaryStepperMotorDatabase != null)
            {
                this.stepperMotorBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.Vendor.ToString(), "Vendor",
                    initmotorType.RotaryStepperMotorDatabase.VendorName);
                // An empty or null order code falls back to the database type's ElectricMotorType;
                // if DatabaseType is null as well, the item gets null.
                string order = initmotorType.RotaryStepperMotorDatabase.OrderCode;
                if (string.IsNullOrEmpty(order))
                {
                    order = initmotorType.DatabaseType?.ElectricMotorType;
                }
                this.stepperMotorBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.OrderCode.ToString(), "Order code", order);

                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.M0.ToString(), "Still stand torque/holding torque", UnitType.TORQUE,
                    initmotorType.RotaryStepperMotorDatabase.StandstillTorque != null ? initmotorType.RotaryStepperMotorDatabase.StandstillTorque.ValueInSI : 0.0);
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mpullout.ToString(), "Pull out /break down torque", UnitType.TORQUE,
                    initmotorType.RotaryStepperMotorDatabase.BreakdownTorque != null ? initmotorType.RotaryStepperMotorDatabase.BreakdownTorque.ValueInSI : 0.0);

                // Nominal voltage is not on the stepper record; it is read from the generic
                // DatabaseParameters list as an Unrms entry, converted to SI, and stays 0.0 if
                // absent or not convertible.
                double nominalVoltage = 0.0;
                if (initmotorType.DatabaseParameters != null)
                {
                    var nomVolt = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.Unrms);
                    if (nomVolt != null && nomVolt.Data != null)
                    {
                        var mdDouble = UnitUtil.CreateMDDouble(nomVolt.Data);
                        if (mdDouble != null)
                        {
                            nominalVoltage = mdDouble.ValueInSI;
                        }
                    }
                }
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Unrms.ToString(), "Nominal Voltage", UnitType.VOLTAGE,
                    nominalVoltage);
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Umaxrms.ToString(), "Max Voltage", UnitType.VOLTAGE,
                    initmotorType.RotaryStepperMotorDatabase.MaxDcLinkVoltage != null ? initmotorType.RotaryStepperMotorDatabase.MaxDcLinkVoltage.ValueInSI : 0.0);
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Inrms.ToString(), "Rated current", UnitType.CURRENT,
                    initmotorType.RotaryStepperMotorDatabase.NominalCurrent != null ? initmotorType.RotaryStepperMotorDatabase.NominalCurrent.ValueInSI : 0.0);
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kEMF.ToString(), "Voltage constant", UnitType.VOLTAGE_DIVIDED_BY_VELOCITY,
                    initmotorType.RotaryStepperMotorDatabase.VoltageConstant != null ? initmotorType.RotaryStepperMotorDatabase.VoltageConstant.ValueInSI : 0.0);
                // R and Lq go here only without online evaluation; otherwise
                // InitOnlineEvaluableDataSheetParaCol places them in the online collection, so
                // each appears in just one group.
                if (!this.SupportOnlineEvaluate)
                {
                    this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE,
                    initmotorType.RotaryStepperMotorDatabase.ResistancePh2Ph != null ? initmotorType.RotaryStepperMotorDatabase.ResistancePh2Ph.ValueInSI : 0.0);
                    this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance Lq Ph-Ph 20°C", UnitType.INDUCTANCE,
                        initmotorType.RotaryStepperMotorDatabase.InductancePh2Ph != null ? initmotorType.RotaryStepperMotorDatabase.InductancePh2Ph.ValueInSI : 0.0);
                }
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.J.ToString(), "Motor inertia with brake and encoder", UnitType.INERTIA,
                    initmotorType.RotaryStepperMotorDatabase.Inertia != null ? initmotorType.RotaryStepperMotorDatabase.Inertia.ValueInSI : 0.0);
                this.stepperMotorBasicDataSheetParaCol.EnsureIntItemWrapper(DataNameType.SteppsPerRot.ToString(), "Steps", UnitType.SCALAR,
                    initmotorType.RotaryStepperMotorDatabase.StepsPerRotation);
                // The early return keeps the default-value calls below from overwriting the values
                // just taken from the database.
                return;
            }

            // Default path: the same keys and labels as above, with null text, 0.0 or 0, so the
            // editor shows every field even for a motor without a stepper record.
            this.stepperMotorBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.Vendor.ToString(), "Vendor", null);
            this.stepperMotorBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.OrderCode.ToString(), "Order code", null);
            this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.M0.ToString(), "Still stand torque/holding torque", UnitType.TORQUE, 0.0);
            this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mpullout.ToString(), "Pull out /break down torque", UnitType.TORQUE, 0.0);
            this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Unrms.ToString(), "Nominal Voltage", UnitType.VOLTAGE, 0.0);
            this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Umaxrms.ToString(), "Max Voltage", UnitType.VOLTAGE, 0.0);
            this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Inrms.ToString(), "Rated current", UnitType.CURRENT, 0.0);
            this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kEMF.ToString(), "Voltage constant", UnitType.VOLTAGE_DIVIDED_BY_VELOCITY, 0.0);
            if (!this.SupportOnlineEvaluate)
            {
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE, 0.0);
                this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance Lq Ph-Ph 20°C", UnitType.INDUCTANCE, 0.0);
            }
            this.stepperMotorBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.J.ToString(), "Motor inertia with brake and encoder", UnitType.INERTIA, 0.0);
            this.stepperMotorBasicDataSheetParaCol.EnsureIntItemWrapper(DataNameType.SteppsPerRot.ToString(), "Steps", UnitType.SCALAR, 0);
        }

        /// <summary>
        /// Fills the online collection with R and Lq from the stepper record, or with 0.0 when
        /// there is none. This is called only while SupportOnlineEvaluate is true.
        /// </summary>
        private void InitOnlineEvaluableDataSheetParaCol(DMMotorType initmotorType)
        {
            if (this.onlineEvaluableDataSheetParaCol == null)
            {
                this.onlineEvaluableDataSheetParaCol = new ManualDataSheetParameterCollection() { Name = OnlineEvaluableGroupName, Fixed = true };
            }
            if (initmotorType != null && initmotorType.RotaryStepperMotorDatabase != null)
            {
                this.onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE,
                    initmotorType.RotaryStepperMotorDatabase.ResistancePh2Ph != null ? initmotorType.RotaryStepperMotorDatabase.ResistancePh2Ph.ValueInSI : 0.0);
                this.onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance Lq Ph-Ph 20°C", UnitType.INDUCTANCE,
                    initmotorType.RotaryStepperMotorDatabase.InductancePh2Ph != null ? initmotorType.RotaryStepperMotorDatabase.InductancePh2Ph.ValueInSI : 0.0);
                return;
            }
            this.onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE, 0.0);
            this.onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance Lq Ph-Ph 20°C", UnitType.INDUCTANCE, 0.0);
        }

        /// <summary>
        /// Runs the base initialisation first, then makes sure the collection exists and adds the
        /// release and application delay times. With a stepper record, these come from
        /// DatabaseParameters via GetInitDouble; otherwise they are 0.0.
        /// </summary>
        protected override void InitHoldingBrakeDataSheetParaCol(DMMotorType initmotortype)
        {
            base.InitHoldingBrakeDataSheetParaCol(initmotortype);

            if (this.holdingBrakeDataSheetParaCol == null)
            {
                this.holdingBrakeDataSheetParaCol = new ManualDataSheetParameterCollection() { Name = HoldingBrakeGroupName, Fixed = true };
            }

            if (initmotortype != null && initmotortype.RotaryStepperMotorDatabase != null)
            {
                this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOff.ToString(), "Release delay time", UnitType.TIME, GetInitDouble(DataNameType.TBrakeOff, initmotortype.DatabaseParameters));
                this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOn.ToString(), "Application delay time", UnitType.TIME, GetInitDouble(DataNameType.TBrakeOn, initmotortype.DatabaseParameters));
            }
            else
            {
                this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOff.ToString(), "Release delay time", UnitType.TIME, 0.0);
                this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOn.ToString(), "Application delay time", UnitType.TIME, 0.0);
            }
        }

        /// <summary>
        /// Collects the edited parameters and builds a new manual-input DMMotorType of construct
        /// type StepperRot. It returns false with a null result when the basic list is null or
        /// empty, or when any step throws.
        /// </summary>
        internal override bool TryGetInputDMMotorType(out DMMotorType selDMMotorType, bool raisedFromTakeOver = false, bool shouldVerifyOnlineEvaluableItem = true)
        {
            try
            {
                var paramList = this.GetBasicDSParameterTypeList();
                if (paramList != null && paramList.Count > 0)
                {
                    // The online R and Lq entries are appended to the basic list, so the result
                    // holds one flat parameter list. The flag passed in chooses whether those
                    // items are verified while being read.
                    if (this.SupportOnlineEvaluate && this.onlineEvaluableDataSheetParaCol != null)
                    {
                        var onlineEvaluableParams = this.onlineEvaluableDataSheetParaCol.GetDSParameterTypeList(shouldVerifyOnlineEvaluableItem);
                        if (onlineEvaluableParams != null)
                        {
                            paramList.AddRange(onlineEvaluableParams);
                        }
                    }

                    // If any of these three lookups finds no entry, reading Data.Value throws, and
                    // the catch below shows the exception and returns false. ProductType is
                    // present when GetBasicDSParameterTypeList could copy it from the order code.
                    var dataOrder = paramList.FirstOrDefault(d => d.Name == DataNameType.OrderCode).Data.Value;
                    var nominalType = paramList.FirstOrDefault(d => d.Name == DataNameType.ProductType).Data.Value;
                    var vendor = paramList.FirstOrDefault(d => d.Name == DataNameType.Vendor).Data.Value;
                    string brakeType = null;
                    // The as-cast yields null if no brake group exists, and in that case the
                    // default BrakeType entry added by GetBasicDSParameterTypeList stays in the
                    // list.
                    var brakeGroup = this.GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake) as MotorBrakeInputViewModel;
                    if (brakeGroup != null && brakeGroup.HasHoldingBrake)
                    {
                        var filterType = MotorBrakeFilterEnum.HoldingBrake;
                        var brakeList = this.GetHoldingBrakeDSParameterTypeList(filterType);
                        if (brakeList != null)
                        {
                            // The default BrakeType entry is removed before the holding-brake
                            // entries are appended, so the list does not carry two BrakeType
                            // parameters. For example, order code X100 gives the brake name
                            // X100-brake.
                            paramList.RemoveAll(p => p.Name == DataNameType.BrakeType);
                            paramList.AddRange(brakeList);
                            brakeType = $"{dataOrder}-brake";
                        }
                    }


                    // The new motor type is built from the values just read. Its
                    // DatabaseParameters is the same list that was assembled above, including any
                    // online and brake entries.
                    selDMMotorType = new DMMotorType();
                    selDMMotorType.IsManualInput = true;
                    selDMMotorType.DatabaseType = new DSMotorType()
                    {
                        OrderCode = dataOrder,
                        ElectricMotorType = nominalType,
                        VendorName = vendor,
                        IsAc = true,
                        ConstructType = ConstrTypeType.StepperRot,
                        MotorbrakeType = brakeType,
                    }; ;
                    selDMMotorType.DatabaseParameters = paramList;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to the user in a message box owned by the main window, and
                // execution then falls through to the false return below.
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }
            selDMMotorType = null;
            return false;
        }

        /// <summary>
        /// Reads the basic collection with item verification and adds the ProductType and BrakeType
        /// entries that TryGetInputDMMotorType depends on. It returns null if the collection does
        /// not exist or yields no list.
        /// </summary>
        private List<DSParameterType> GetBasicDSParameterTypeList()
        {
            if (this.stepperMotorBasicDataSheetParaCol != null)
            {
                var paramList = this.stepperMotorBasicDataSheetParaCol.GetDSParameterTypeList(shouldVarifyItem: true);
                if (paramList == null)
                    return null;

                // When no ProductType entry exists, it is cloned from the OrderCode entry and
                // renamed. That is why the Electric motor type of a manual stepper equals its
                // order code.
                var nomMotorType = paramList.FirstOrDefault(p => p.Name == DataNameType.ProductType);
                if (nomMotorType == null)
                {
                    var dataOrder = paramList.FirstOrDefault(p => p.Name == DataNameType.OrderCode);
                    if (dataOrder != null)
                    {
                        DSParameterType param = new DSParameterType(dataOrder);
                        param.Comment = new NameType() { Value = "Electric motor type", LcId = "1033" };
                        param.Name = DataNameType.ProductType;
                        paramList.Add(param);
                    }
                }
                // A DS_BrakeType entry is always added when absent, set to BrakeTypeType.NoBrake as
                // an INT16, so the built motor carries an explicit brake type; a holding brake's
                // entries replace it in TryGetInputDMMotorType.
                var brakeType = paramList.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                if (brakeType == null)
                {
                    DSParameterType param = new DSParameterType();
                    param.Name = DataNameType.BrakeType;
                    param.Data = new ParameterTypeData()
                    {
                        type = DataTypeType.int16,
                        Value = ((int)BrakeTypeType.NoBrake).ToString(),
                    };
                    paramList.Add(param);
                }
                // The returned list is a fresh result of GetDSParameterTypeList.
                // TryGetInputDMMotorType then appends to and removes from it before handing it to
                // the new motor type.
                return paramList;
            }
            return null;
        }
        #endregion //Method
    }
}
