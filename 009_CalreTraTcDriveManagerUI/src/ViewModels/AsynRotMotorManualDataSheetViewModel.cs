/*
 * Builds and reads back the manual data sheet for an asynchronous rotary motor, organised into
 * three grouped inputs: basic ratings, temperature sensor and holding brake.
 * InitResetGroupedManualInputs copies values from a DMMotorType into the parameter collections,
 * then finds or creates the view model for each group and refreshes it. TryGetInputDMMotorType
 * goes the other way: it turns the collections' entries into DSParameterType lists and wraps them
 * in a new manual-input DMMotorType. Both directions share the collection fields, so a group view
 * model created once keeps showing the same collection that later init calls update.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class AsynRotMotorManualDataSheetViewModel : MotorManualDataSheetBaseViewModel
    {
        /// <summary>
        /// Parameter collection for the basic group, created lazily on first init and then kept, so
        /// the basic grouped view model built from it stays bound to the same instance across
        /// resets.
        /// </summary>
        protected TcDriveManagerLib.ManualDataSheetParameterCollection asynBasicDataSheetParaCol;

        public AsynRotMotorManualDataSheetViewModel() : base()
        {
        }

        /// <summary>
        /// Runs the same pattern for each of the three groups: read the relevant values from the
        /// motor type, refill that group's collection, find the group's view model by its Group
        /// value (or create and add it if the collection exists), then refresh it. A null
        /// initmotorType leaves every value at its default and the collections hold entries with no
        /// initial value.
        /// </summary>
        internal override void InitResetGroupedManualInputs(TcDriveManagerLib.DMMotorType initmotorType, bool supporOnlineEvaluate, bool raisedFromMotorChanged, bool raisedFromTakeOver)
        {
            InitBasicDataSheetParaCol(initmotorType);

            // The lookup lets repeated calls reuse the group added on an earlier call instead of
            // adding a second Basic entry.
            GroupedManualInputDataViewModel basicGroupedManualInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Basic);
            if (basicGroupedManualInput == null && this.asynBasicDataSheetParaCol != null)
            {
                basicGroupedManualInput = new GroupedManualInputDataViewModel(
                    ManualDataSheetItemGroup.Basic, this.asynBasicDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                this.GroupedManualInputs.Add(basicGroupedManualInput);
            }
            if (basicGroupedManualInput != null)
            {
                basicGroupedManualInput.RefreshView(); //do not need raisedFromMotorChanged
            }

            // Defaults used when the motor type carries no sensor data: "no switch or sensor" for
            // the type, and the enum's default value for the connection.
            TcDriveManagerLib.TempSensorTypeEnum senType = TcDriveManagerLib.TempSensorTypeEnum.Item0noswitchorsensor;
            TcDriveManagerLib.TempSensorConEnum senCon = default(TcDriveManagerLib.TempSensorConEnum);
            bool sensorExist = false;

            if (initmotorType != null && initmotorType.DatabaseParameters != null)
            {
                var sensorType = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.TempSensorType);
                if (sensorType != null)
                {
                    // Database values are stored as numbers, so the parsed double is cast to int
                    // and then to the enum; a value of 2.0 becomes enum member 2, and a fractional
                    // value is truncated.
                    var tmpVal = TcDriveManagerLib.DMUtil.GetDoubleValue(sensorType.Data);
                    if (tmpVal.HasValue)
                    {
                        senType = (TcDriveManagerLib.TempSensorTypeEnum)(int)tmpVal.Value;
                    }
                }
 
                var sensorCon = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.TempSensorCon);
                if (sensorCon != null)
                {
                    var tmpVal = TcDriveManagerLib.DMUtil.GetDoubleValue(sensorCon.Data);
                    if (tmpVal.HasValue)
                    {
                        senCon = (TcDriveManagerLib.TempSensorConEnum)(int)tmpVal.Value;
                    }
                }

                // Only the presence of this parameter counts here; its value is not read.
                sensorExist = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.IndMachineTempSensor) != null;
            }
            // The sensor collection is refilled before the group lookup, so a group that already
            // exists shows the new values when it is refreshed below.
            InitTemperatureSensorDataSheetParaCol(initmotorType);
            GroupedManualInputDataViewModel senGroupedManualInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.TemperatureSensor);
            if (senGroupedManualInput == null && this.temperatureSensorDataSheetParaCol != null)
            { 
                senGroupedManualInput = new TemperatureSensorInputViewModel(this.temperatureSensorDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                this.GroupedManualInputs.Add(senGroupedManualInput);
            }
            // After the refresh, the sensor type, the switch flag (set whenever the type is
            // anything but "no switch or sensor") and the connection are pushed onto the view
            // model, so they override whatever the refresh left selected.
            if (senGroupedManualInput != null)
            {
                senGroupedManualInput.RefreshView(); //do not need raisedFromMotorChanged
                
                // When the database gives a sensor type but no sensor detail parameter, the type
                // is kept only if the view model reports that it matches the values now shown;
                // otherwise the characteristics table type is used. Either way, the selection is
                // set through the enum's XML name.
                if (!sensorExist && senType != TcDriveManagerLib.TempSensorTypeEnum.Item0noswitchorsensor)  //if no accurate sensor data, give it other value
                {
                    if (!(senGroupedManualInput as TemperatureSensorInputViewModel).IsTempSensorTypeMatchsCurrentValues(senType))
                        senType = TcDriveManagerLib.TempSensorTypeEnum.Item1CharacteristicsTable;
               
                    (senGroupedManualInput as TemperatureSensorInputViewModel).SelectedTemperatureSensorType = TcDriveManagerLib.DMUtil.GetXmlEnumName<TcDriveManagerLib.TempSensorTypeEnum>(senType);
                }

                (senGroupedManualInput as TemperatureSensorInputViewModel).HasTemperatureSensorSwitch = (senType != TcDriveManagerLib.TempSensorTypeEnum.Item0noswitchorsensor);
                (senGroupedManualInput as TemperatureSensorInputViewModel).SelectedTempSensorConEnum = senCon;
            }

            // Brake type is read like the sensor values: a parsed double cast to the enum, and the
            // enum default is kept when the parameter or its data is absent.
            TcDriveBase.BrakeTypeType holdBreakType = default(TcDriveBase.BrakeTypeType);
            if (initmotorType != null)
            {
                if (initmotorType?.DatabaseParameters != null)
                {
                    var brakType = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.BrakeType);
                    if (brakType != null && brakType.Data != null)
                    {
                        var tmpValue = TcDriveManagerLib.DMUtil.GetDoubleValue(brakType.Data);
                        if (tmpValue.HasValue)
                        {
                            holdBreakType = (TcDriveBase.BrakeTypeType)(int)tmpValue.Value;
                        }
                    }
                }
            }
            // Refreshes the brake collection before the lookup, for the same reason as the sensor
            // group.
            InitHoldingBrakeDataSheetParaCol(initmotorType);
            var brakeGroupedManualInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake);
            if (brakeGroupedManualInput == null)
            {
                InitHoldingBrakeDataSheetParaCol(initmotorType);
                if (holdingBrakeDataSheetParaCol != null)
                {
                    brakeGroupedManualInput = new MotorBrakeInputViewModel(holdingBrakeDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                    this.GroupedManualInputs.Add(brakeGroupedManualInput);
                }
            }

            if (brakeGroupedManualInput != null)
            {
                (brakeGroupedManualInput as MotorBrakeInputViewModel).HasHoldingBrake = (holdBreakType == TcDriveBase.BrakeTypeType.HoldingBrake); //make sure this should be called before RefreshView() to let visibile of brake groupedManualInput be corrected.
                // Runs after HasHoldingBrake has been set, so the refresh sees the flag derived
                // from the database brake type.
                brakeGroupedManualInput.RefreshView(); 
            }
        }

        /// <summary>
        /// Fills the basic collection either from the asynchronous motor database record or,
        /// without one, with blank entries. Each Ensure call is keyed by the DataNameType name
        /// string, so repeated calls target the same entries.
        /// </summary>
        private void InitBasicDataSheetParaCol(TcDriveManagerLib.DMMotorType initmotorType)
        {
            // Created only once; later calls keep this instance because the basic grouped view
            // model was built around it.
            if (this.asynBasicDataSheetParaCol == null)
            {
                this.asynBasicDataSheetParaCol = new TcDriveManagerLib.ManualDataSheetParameterCollection()
                {
                    Name = BasicInputGroupName,
                    Fixed = true
                };
            }

            AngularSpeedUnit angularSpeedUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
            if (initmotorType != null && initmotorType.AsynchronAcMotorDatabase != null)
            {
                this.asynBasicDataSheetParaCol.EnsureTextItemWrapper(TcDriveBase.DataNameType.Vendor.ToString(), "Vendor", initmotorType.AsynchronAcMotorDatabase.VendorName);

                var code = initmotorType.AsynchronAcMotorDatabase.OrderCode;
                // With an empty order code, the motor type's electric motor type is used instead;
                // it stays null when DatabaseType is null.
                if (string.IsNullOrEmpty(code))
                {
                    code = initmotorType.DatabaseType?.ElectricMotorType;
                }
                this.asynBasicDataSheetParaCol.EnsureTextItemWrapper(TcDriveBase.DataNameType.OrderCode.ToString(), "Order code", code);
                this.asynBasicDataSheetParaCol.EnsureEnumItemWrapper(TcDriveBase.DataNameType.ASMConType.ToString(), "Connection type",
                    Enum.GetNames(typeof(TcDriveManagerLib.AsynchronousMotorTypeConnectionType)).ToList(),
                    initmotorType.AsynchronAcMotorDatabase.ConnectionType.ToString());
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.IpeakVsIn.ToString(), "Ipeak/In", UnitType.SCALAR, initmotorType.AsynchronAcMotorDatabase.IpeakToIn);
                // Null quantities become 0, and non-null ones are taken in SI units through
                // ValueInSI.
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMUnrms.ToString(), "Rated voltage", UnitType.VOLTAGE, initmotorType.AsynchronAcMotorDatabase.NominalVoltage != null ? initmotorType.AsynchronAcMotorDatabase.NominalVoltage.ValueInSI : 0);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMInrms.ToString(), "Rated current", UnitType.CURRENT, initmotorType.AsynchronAcMotorDatabase.NominalCurrent != null ? initmotorType.AsynchronAcMotorDatabase.NominalCurrent.ValueInSI : 0);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMPnrms.ToString(), "Rated power", UnitType.POWER, initmotorType.AsynchronAcMotorDatabase.NominalPower != null ? initmotorType.AsynchronAcMotorDatabase.NominalPower.ValueInSI : 0);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMNnrms.ToString(), "Rated speed", UnitType.FREQUENCY, initmotorType.AsynchronAcMotorDatabase.NominalSpeed != null ? initmotorType.AsynchronAcMotorDatabase.NominalSpeed.ValueInSI : 0);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMFRQnrms.ToString(), "Rated frequency", UnitType.FREQUENCY, initmotorType.AsynchronAcMotorDatabase.NominalFrequency != null ? initmotorType.AsynchronAcMotorDatabase.NominalFrequency.ValueInSI : 0);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMCosFi.ToString(), "cos phi", UnitType.SCALAR, initmotorType.AsynchronAcMotorDatabase.PowerFactor != null ? initmotorType.AsynchronAcMotorDatabase.PowerFactor.ValueInSI : 0);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.Nmax.ToString(), "Max. mechanical speed", UnitType.FREQUENCY, initmotorType.AsynchronAcMotorDatabase.MaxMechanicalSpeed != null ? initmotorType.AsynchronAcMotorDatabase.MaxMechanicalSpeed.ValueInSI : 0);
            }
            else
            { 
                // Without a database record, entries get no initial value, except Ipeak/In.
                this.asynBasicDataSheetParaCol.EnsureTextItemWrapper(TcDriveBase.DataNameType.Vendor.ToString(), "Vendor");
                this.asynBasicDataSheetParaCol.EnsureTextItemWrapper(TcDriveBase.DataNameType.OrderCode.ToString(), "Order code");
                this.asynBasicDataSheetParaCol.EnsureEnumItemWrapper(TcDriveBase.DataNameType.ASMConType.ToString(), "Connection type",
                     Enum.GetNames(typeof(TcDriveManagerLib.AsynchronousMotorTypeConnectionType)).ToList());
                // A default ratio of 1.5 lets GetBasicDSParameterTypeList derive a peak current as
                // soon as a rated current is entered: 10 A gives 15 A.
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.IpeakVsIn.ToString(), "Ipeak/In", UnitType.SCALAR, 1.5);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMUnrms.ToString(), "Rated voltage", UnitType.VOLTAGE);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMInrms.ToString(), "Rated current", UnitType.CURRENT);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMPnrms.ToString(), "Rated power", UnitType.POWER);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMNnrms.ToString(), "Rated speed", UnitType.FREQUENCY);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMFRQnrms.ToString(), "Rated frequency", UnitType.FREQUENCY);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.ASMCosFi.ToString(), "cos phi", UnitType.SCALAR);
                this.asynBasicDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.Nmax.ToString(), "Max. mechanical speed", UnitType.FREQUENCY);
            }
        }

        /// <summary>
        /// Calls the base first, creates the brake collection if it is still null, then fills the
        /// four brake entries. Database values are used only when the asynchronous record's
        /// construct type is AsyncRot; in every other case the entries are left without initial
        /// values.
        /// </summary>
        protected override void InitHoldingBrakeDataSheetParaCol(TcDriveManagerLib.DMMotorType initmotortype)
        {
            base.InitHoldingBrakeDataSheetParaCol(initmotortype);
            if (this.holdingBrakeDataSheetParaCol == null)
            {
                this.holdingBrakeDataSheetParaCol = new TcDriveManagerLib.ManualDataSheetParameterCollection()
                {
                    Name = HoldingBrakeGroupName,
                    Fixed = true
                };
            }
            if (initmotortype != null && initmotortype.AsynchronAcMotorDatabase != null)
            {
                if (initmotortype.AsynchronAcMotorDatabase.ConstructType == TcDriveBase.ConstrTypeType.AsyncRot)
                {
                    // Each initial value comes from GetInitDouble for the matching name in the
                    // motor type's database parameters.
                    this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.MBrake.ToString(), "Holding torque",
                        UnitType.TORQUE, GetInitDouble(TcDriveBase.DataNameType.MBrake, initmotortype.DatabaseParameters));

                    this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.TBrakeOff.ToString(), "Release delay time",
                            UnitType.TIME, GetInitDouble(TcDriveBase.DataNameType.TBrakeOff, initmotortype.DatabaseParameters));
                    this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.TBrakeOn.ToString(), "Application delay time",
                            UnitType.TIME, GetInitDouble(TcDriveBase.DataNameType.TBrakeOn, initmotortype.DatabaseParameters));
                    this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.IBrakeMin.ToString(), "Min. motor brake current for brake monitoring",
                            UnitType.CURRENT, GetInitDouble(TcDriveBase.DataNameType.IBrakeMin, initmotortype.DatabaseParameters));
                    // Returning here keeps the value-less fallback below from also running for the
                    // same entries.
                    return;
                }
            }

            this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.MBrake.ToString(), "Holding torque", UnitType.TORQUE);
            this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.TBrakeOff.ToString(), "Release delay time", UnitType.TIME);
            this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.TBrakeOn.ToString(), "Application delay time", UnitType.TIME);
            this.holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(TcDriveBase.DataNameType.IBrakeMin.ToString(), "Min. motor brake current for brake monitoring", UnitType.CURRENT);
 
        }

        /// <summary>
        /// Collects the user's entries into a new DMMotorType marked as manual input. It returns
        /// true only when the basic list exists and is non-empty; in every other case the out value
        /// is null and the result is false.
        /// </summary>
        internal override bool TryGetInputDMMotorType(out TcDriveManagerLib.DMMotorType selDMMotorType, bool raisedFromTakeOver = false, bool shouldVerifyOnlineEvaluableItem = true)
        {
            try
            {
                List<TcDriveBase.DSParameterType> motorDSParaList = this.GetBasicDSParameterTypeList();
                if (motorDSParaList != null && motorDSParaList.Count > 0)
                {
                    // Order code, electric motor type and vendor are taken from the basic list;
                    // ElecType is present whenever an OrderCode entry exists, because
                    // GetBasicDSParameterTypeList adds it.
                    string orderCode = motorDSParaList.FirstOrDefault(d => d.Name == TcDriveBase.DataNameType.OrderCode).Data.Value;
                    string electricMotorType = motorDSParaList.FirstOrDefault(d => d.Name == TcDriveBase.DataNameType.ElecType).Data.Value;
                    string vendorName = motorDSParaList.FirstOrDefault(d => d.Name == TcDriveBase.DataNameType.Vendor).Data.Value;
                    string motorBrakeIdentifier = null;

                    // Brake parameters are included only while the brake group's HasHoldingBrake
                    // flag is set, whether that flag came from the database brake type at init or
                    // from a later change.
                    MotorBrakeInputViewModel brakeGroupedManualInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake) as MotorBrakeInputViewModel;
                    if (brakeGroupedManualInput != null && brakeGroupedManualInput.HasHoldingBrake)
                    {
                        var filter = MotorBrakeFilterEnum.HoldingBrake;
                        var holdbrakeList = this.GetHoldingBrakeDSParameterTypeList(filter);
                        if (holdbrakeList != null)
                        {
                            motorDSParaList.AddRange(holdbrakeList);
                            // The brake identifier is only set when a brake list was actually
                            // added, for example order code "X" gives "X-brake"; otherwise
                            // MotorbrakeType stays null.
                            motorBrakeIdentifier = $"{orderCode}-brake";
                        }
                    }

                    List<TcDriveBase.DSParameterType> temperatureDSParaList = this.GetTemperatureDSParameterTypeList();
                    if (temperatureDSParaList != null)
                    {
                        motorDSParaList.AddRange(temperatureDSParaList);
                    }

                    // The new motor type is always stamped as AC and AsyncRot with its own header
                    // values, whatever the source motor type was.
                    selDMMotorType = new TcDriveManagerLib.DMMotorType();
                    selDMMotorType.IsManualInput = true;
                    selDMMotorType.DatabaseType = new TcDriveBase.DSMotorType()
                    {
                        OrderCode = orderCode,
                        ElectricMotorType = electricMotorType,
                        VendorName = vendorName,
                        IsAc = true,
                        ConstructType = TcDriveBase.ConstrTypeType.AsyncRot,
                        MotorbrakeType = motorBrakeIdentifier
                    };
                    // The list ends up holding the basic entries first, then the brake entries (if
                    // any), then the temperature entries.
                    selDMMotorType.DatabaseParameters = motorDSParaList;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the build-up is shown in a message box owned by the main
                // window, and execution falls through to the null/false result.
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }

            selDMMotorType = null;
            return false;
        }

        /// <summary>
        /// Converts the basic collection into DSParameterType entries and adds three derived
        /// entries when the collection does not already supply them: peak current, electric motor
        /// type and control type. It returns null when there is no collection or when the
        /// conversion gives null.
        /// </summary>
        private List<TcDriveBase.DSParameterType> GetBasicDSParameterTypeList()
        {
            if (this.asynBasicDataSheetParaCol != null)
            {
                List<TcDriveBase.DSParameterType> dsParameterTypeList = this.asynBasicDataSheetParaCol.GetDSParameterTypeList(true);
                if (dsParameterTypeList == null)
                {
                    return null;
                }

                // Peak current is the product of Ipeak/In and rated current, for example 1.5 × 10
                // A = "15". It is added only when both are above double.Epsilon, i.e. strictly
                // positive.
                if (dsParameterTypeList.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.Iprms) == null)
                {
                    var In = this.asynBasicDataSheetParaCol.GetParameter(TcDriveBase.DataNameType.ASMInrms.ToString());
                    double ToIn = this.asynBasicDataSheetParaCol.GetParameter(MotorDataNameTypeExtra.IpeakVsIn.ToString());

                    if (ToIn > double.Epsilon && In > double.Epsilon)
                    {
                        var dsIPeak = new TcDriveBase.DSParameterType();
                        dsIPeak.Name = TcDriveBase.DataNameType.Iprms;
                        dsIPeak.Data = new TcDriveBase.ParameterTypeData()
                        {
                            type = TcDriveBase.DataTypeType.real32,
                            Value = (ToIn * In).ToString(CultureInfo.InvariantCulture)
                        };
                        dsParameterTypeList.Add(dsIPeak);
                    }
                }

                // When there is no ElecType entry, one is built from the OrderCode entry, renamed,
                // and given an English (LCID 1033) comment, so the order code also serves as the
                // electric motor type.
                if (dsParameterTypeList.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.ElecType) == null)
                {
                    var dsOrder = dsParameterTypeList.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.OrderCode);
                    if (dsOrder != null)
                    {
                        var dsIdentifier = new TcDriveBase.DSParameterType(dsOrder);
                        dsIdentifier.Comment = new TcDriveBase.NameType() { Value = "Electric motor type", LcId = "1033" };
                        dsIdentifier.Name = TcDriveBase.DataNameType.ElecType;
                        dsParameterTypeList.Add(dsIdentifier);
                    }
                }

                // When no ControlType is present, a real32 entry with value "1" is appended.
                if (dsParameterTypeList.FirstOrDefault(p => p.Name == TcDriveBase.DataNameType.ControlType) == null)
                {
                    var dsCtrlIdt = new TcDriveBase.DSParameterType();
                    dsCtrlIdt.Name = TcDriveBase.DataNameType.ControlType;
                    dsCtrlIdt.Data = new TcDriveBase.ParameterTypeData()
                    {
                        type = TcDriveBase.DataTypeType.real32,
                        Value = (1).ToString()
                    };
                    dsParameterTypeList.Add(dsCtrlIdt);
                }
                
                return dsParameterTypeList;
            }
            return null;
        }
    }
}
