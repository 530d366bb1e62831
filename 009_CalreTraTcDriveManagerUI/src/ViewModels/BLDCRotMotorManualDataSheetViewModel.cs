/*
 * Builds and reads back the manual datasheet editor for a rotary BLDC motor.
 * InitResetGroupedManualInputs fills three input groups: basic ratings, online-evaluable winding
 * data, and holding brake. Each group is created once and reused on later calls, and its values
 * come from the motor's BLDC database record or are zero when there is none.
 * TryGetInputDMMotorType then reads those groups back. It adds derived parameters, brake and
 * temperature lists, and wraps everything in a new manual-input DMMotorType. The init call must
 * run first, because the collections it creates are what the read-back depends on; without them
 * the read-back returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Editor view model for a rotary BLDC motor's manual datasheet. It adds basic and
    /// online-evaluable collections to the holding-brake collection inherited from the base class.
    /// </summary>
    public class BLDCRotMotorManualDataSheetViewModel : MotorManualDataSheetBaseViewModel
    {
        /// <summary>
        /// Created lazily by InitBasicDataSheetParaCol and kept for the view model's lifetime, so
        /// later inits refresh this same instance instead of replacing it.
        /// </summary>
        protected ManualDataSheetParameterCollection bldcBasicDataSheetParaCol;
        /// <summary>
        /// Created lazily by InitOnlineEvaluableDataSheetParaCol. Its items are appended to the
        /// basic list in TryGetInputDMMotorType when the collection exists.
        /// </summary>
        protected ManualDataSheetParameterCollection onlineEvaluableDataSheetParaCol;

        public BLDCRotMotorManualDataSheetViewModel()
        {
        }

        ~BLDCRotMotorManualDataSheetViewModel()
        {
        }

        /// <summary>
        /// Re-runs on every motor change or take-over. The collections are refilled first, and a
        /// group is created only if none with that Group key is in GroupedManualInputs yet. So
        /// repeated calls keep one group per key and attach the property-changed handler only once.
        /// </summary>
        internal override void InitResetGroupedManualInputs(DMMotorType initmotorType, bool supporOnlineEvaluate, bool raisedFromMotorChanged, bool raisedFromTakeOver)
        {
            SupportOnlineEvaluate = supporOnlineEvaluate;

            InitBasicDataSheetParaCol(initmotorType);
            GroupedManualInputDataViewModel basicGroup = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Basic);
            // The group is built only when the collection exists; otherwise no basic group is
            // shown and the refresh below is skipped.
            if (basicGroup is null && bldcBasicDataSheetParaCol != null)
            {
                basicGroup = new GroupedManualInputDataViewModel(ManualDataSheetItemGroup.Basic, bldcBasicDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Small);
                GroupedManualInputs.Add(basicGroup);

                basicGroup.PropertyChangedEventHandler += ManualInputPropertyChanged;
            }
            if (basicGroup != null)
            {
                // Runs on every call, not only after creation, so a reused group shows the values
                // just written into its collection.
                basicGroup.RefreshView();
            }

            InitOnlineEvaluableDataSheetParaCol(initmotorType);
            // The lookup result is cast explicitly. A group stored under the OnlineEvaluable key
            // is expected to be an OnlineEvaluableInputViewModel, and any other type would throw
            // here.
            OnlineEvaluableGroup = (OnlineEvaluableInputViewModel)GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.OnlineEvaluable);
            if (OnlineEvaluableGroup is null && onlineEvaluableDataSheetParaCol != null)
            {
                // The header is hidden for this group only; the basic and brake groups keep their
                // default header.
                OnlineEvaluableGroup = new OnlineEvaluableInputViewModel(onlineEvaluableDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Small) { HeaderVisible = false };
                GroupedManualInputs.Add(OnlineEvaluableGroup);

                OnlineEvaluableGroup.PropertyChangedEventHandler += ManualInputPropertyChanged;
            }
            if (OnlineEvaluableGroup != null)
            {
                OnlineEvaluableGroup.RefreshView();
            }

            // Stays NoBrake when there is no motor, no BrakeType parameter, or no numeric value,
            // so the brake group then shows no holding brake.
            BrakeTypeType brakeTypeValue = BrakeTypeType.NoBrake;
            if (initmotorType != null && initmotorType.DatabaseParameters != null)
            {
                DSParameterType param = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                if (param != null && param.Data != null)
                {
                    double? dVal = DMUtil.GetDoubleValue(param.Data);
                    if (dVal.HasValue)
                    {
                        // The stored double is truncated to int before the enum cast; for example,
                        // 1.0 gives enum value 1, and 1.9 would also give 1.
                        brakeTypeValue = (BrakeTypeType)(int)dVal.Value;
                    }
                }
            }

            InitHoldingBrakeDataSheetParaCol(initmotorType);
            // Unlike the basic and online groups, no property-changed handler is attached to the
            // brake group here.
            GroupedManualInputDataViewModel brakeInputGroup = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake);
            if (brakeInputGroup is null && holdingBrakeDataSheetParaCol != null)
            {
                brakeInputGroup = new MotorBrakeInputViewModel(holdingBrakeDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Small);
                GroupedManualInputs.Add(brakeInputGroup);
            }
            // HasHoldingBrake is reassigned on every call, so switching to a motor whose BrakeType
            // is not HoldingBrake clears it. The cast assumes the Brake group is a
            // MotorBrakeInputViewModel.
            if (brakeInputGroup != null)
            {
                ((MotorBrakeInputViewModel)brakeInputGroup).HasHoldingBrake = (brakeTypeValue == BrakeTypeType.HoldingBrake);
                brakeInputGroup.RefreshView();
            }
        }


        /// <summary>
        /// Creates the basic collection if needed and then writes every basic item. Values come
        /// from the BLDC database record when one is present, or zero or null otherwise. The same
        /// item keys and labels are used in both branches, so the collection has the same layout
        /// either way.
        /// </summary>
        private void InitBasicDataSheetParaCol(DMMotorType initmotorType)
        {
            if (bldcBasicDataSheetParaCol == null)
            {
                bldcBasicDataSheetParaCol = new ManualDataSheetParameterCollection { Fixed = true, Name = BasicInputGroupName };
            }

            AngularSpeedUnit nSpeedUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond);
            VoltageConstantUnit voltConstUnit = new VoltageConstantUnit(VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRadPerS);
            InertiaUnit inertiaUnit = new InertiaUnit(InertiaUnit.InertiaUnitEnum.kilogramSquareMeter);
            TimeUnit timeUnit = new TimeUnit(TimeUnit.TimeUnitEnum.ms);

            // Without a BLDC database record, the else branch writes the same items with empty
            // text and zero values.
            if (initmotorType != null && initmotorType.BLDCMotorDatabase != null)
            {
                bldcBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.Vendor.ToString(), "Vendor", initmotorType.BLDCMotorDatabase.VendorName, 0);

                string orderCode = initmotorType.BLDCMotorDatabase.OrderCode;
                // An empty or null order code falls back to the database type's ElectricMotorType,
                // which is null when DatabaseType itself is null.
                if (string.IsNullOrEmpty(orderCode))
                {
                    orderCode = initmotorType.DatabaseType?.ElectricMotorType;
                }
                bldcBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.OrderCode.ToString(), "Order code", orderCode, 0);

                RmsOperationPoint rmsOperationPoint = null;
                // An operating point is used only when there is exactly one. With none or several,
                // nominal voltage, speed and torque all start at 0.
                if (initmotorType.BLDCMotorDatabase.RmsOperationPoints != null && initmotorType.BLDCMotorDatabase.RmsOperationPoints.Count == 1)
                {
                    rmsOperationPoint = initmotorType.BLDCMotorDatabase.RmsOperationPoints[0];
                }
                // Database values are passed as ValueInSI, so every numeric item in this
                // collection is held in SI units.
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Un.ToString(), "Nominal voltage", UnitType.VOLTAGE, rmsOperationPoint != null ? rmsOperationPoint.RmsUmain.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Nn.ToString(), "Nominal speed", UnitType.ROT_VELOCITY, rmsOperationPoint != null ? rmsOperationPoint.RmsSpeed.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Inrms.ToString(), "Nominal current", UnitType.CURRENT, initmotorType.BLDCMotorDatabase.RmsCurrent != null ? initmotorType.BLDCMotorDatabase.RmsCurrent.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Mn.ToString(), "Nominal torque", UnitType.TORQUE, rmsOperationPoint != null ? rmsOperationPoint.RmsTorqueForce.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Iprms.ToString(), "Peak current", UnitType.CURRENT, initmotorType.BLDCMotorDatabase.PeakCurrent != null ? initmotorType.BLDCMotorDatabase.PeakCurrent.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Nmax.ToString(), "Max. mechanical speed", UnitType.ROT_VELOCITY, initmotorType.BLDCMotorDatabase.MaxMechanicalSpeed != null ? initmotorType.BLDCMotorDatabase.MaxMechanicalSpeed.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kT.ToString(), "Torque constant", UnitType.TORQUE_DIVIDED_BY_CURRENT, initmotorType.BLDCMotorDatabase.TorqueForceConstant != null ? initmotorType.BLDCMotorDatabase.TorqueForceConstant.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kEMF.ToString(), "Voltage constant", UnitType.VOLTAGE_DIVIDED_BY_VELOCITY, initmotorType.BLDCMotorDatabase.VoltageConstant != null ? initmotorType.BLDCMotorDatabase.VoltageConstant.ValueInSI : 0, 1);
                // The SI value is cast to int, which drops any fraction; for example, 4.0 becomes
                // 4 pole pairs.
                bldcBasicDataSheetParaCol.EnsureIntItemWrapper(DataNameType.PolePairs.ToString(), "Pole pairs", UnitType.SCALAR, initmotorType.BLDCMotorDatabase.PolePairs != null ? (int)initmotorType.BLDCMotorDatabase.PolePairs.ValueInSI : 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.J.ToString(), "Motor inertia with brake and encoder", UnitType.INERTIA, initmotorType.BLDCMotorDatabase.Inertia != null ? initmotorType.BLDCMotorDatabase.Inertia.ValueInSI : 0, 0);
                // The thermal time constant is read through GetInitDouble and then converted from
                // milliseconds to SI seconds, so a stored 500 becomes 0.5. Ti2t on the next line
                // is passed through without that conversion.
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mtc.ToString(), "Motor thermal time constant", UnitType.TIME, timeUnit.ConvertToSI(GetInitDouble(DataNameType.Mtc, initmotorType.DatabaseParameters)), 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Ti2t.ToString(), "Time constant i²t", UnitType.TIME, GetInitDouble(DataNameType.Ti2t, initmotorType.DatabaseParameters), 1);
            }
            else
            {
                bldcBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.Vendor.ToString(), "Vendor", null, 0);
                bldcBasicDataSheetParaCol.EnsureTextItemWrapper(DataNameType.OrderCode.ToString(), "Order code", null, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Un.ToString(), "Nominal voltage", UnitType.VOLTAGE, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Nn.ToString(), "Nominal speed", UnitType.ROT_VELOCITY, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Inrms.ToString(), "Nominal current", UnitType.CURRENT, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(MotorDataNameTypeExtra.Mn.ToString(), "Nominal torque", UnitType.TORQUE, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Iprms.ToString(), "Peak current", UnitType.CURRENT, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Nmax.ToString(), "Max. mechanical speed", UnitType.ROT_VELOCITY, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kT.ToString(), "Torque constant", UnitType.TORQUE_DIVIDED_BY_CURRENT, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.kEMF.ToString(), "Voltage constant", UnitType.VOLTAGE_DIVIDED_BY_VELOCITY, 0.0d, 1);
                bldcBasicDataSheetParaCol.EnsureIntItemWrapper(DataNameType.PolePairs.ToString(), "Pole pairs", UnitType.SCALAR, 0, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.J.ToString(), "Motor inertia with brake and encoder", UnitType.INERTIA, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Mtc.ToString(), "Motor thermal time constant", UnitType.TIME, 0.0d, 0);
                bldcBasicDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Ti2t.ToString(), "Time constant i²t", UnitType.TIME, 0.0d, 1);
            }
        }

        /// <summary>
        /// Online Evaluable
        /// </summary>
        /// <param name="initmotorType"></param>
        private void InitOnlineEvaluableDataSheetParaCol(DMMotorType initmotorType)
        {
            // Holds only winding resistance and inductance. These are filled from the BLDC record
            // when present and are zero otherwise.
            if (onlineEvaluableDataSheetParaCol == null)
            {
                onlineEvaluableDataSheetParaCol = new ManualDataSheetParameterCollection { Fixed = true, Name = OnlineEvaluableGroupName };
            }

            if (initmotorType != null && initmotorType.BLDCMotorDatabase != null)
            {
                // Each value falls back to 0 when the matching database quantity is null, even if
                // the record itself exists.
                onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE, initmotorType.BLDCMotorDatabase.WindingResistancePh2Ph != null ? initmotorType.BLDCMotorDatabase.WindingResistancePh2Ph.ValueInSI : 0, 0);
                onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance Lq Ph-Ph 20°C", UnitType.INDUCTANCE, initmotorType.BLDCMotorDatabase.WindingInductancePh2Ph != null ? initmotorType.BLDCMotorDatabase.WindingInductancePh2Ph.ValueInSI : 0, 0);
            }
            else
            {
                onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.R.ToString(), "Winding resistance R Ph-Ph 20°C", UnitType.RESISTANCE, 0.0, 0);
                onlineEvaluableDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.Lq.ToString(), "Winding inductance Lq Ph-Ph 20°C", UnitType.INDUCTANCE, 0.0, 0);
            }
        }


        #region Brake

        /// <summary>
        /// Lets the base class prepare the brake collection first. It then writes the two brake
        /// delay times, creating the collection here if the base did not.
        /// </summary>
        protected override void InitHoldingBrakeDataSheetParaCol(DMMotorType initmotortype)
        {
            base.InitHoldingBrakeDataSheetParaCol(initmotortype);

            if (holdingBrakeDataSheetParaCol == null)
            {
                holdingBrakeDataSheetParaCol = new ManualDataSheetParameterCollection { Name = HoldingBrakeGroupName, Fixed = true };
            }

            // Delay times are copied from the database parameters only when the record's
            // ConstructType is BLDCRot; any other construction type, or no record, gets zero
            // delays.
            if (initmotortype != null && initmotortype.BLDCMotorDatabase != null && initmotortype.BLDCMotorDatabase.ConstructType == ConstrTypeType.BLDCRot)
            {
                holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOff.ToString(), "Release delay time", UnitType.TIME, GetInitDouble(DataNameType.TBrakeOff, initmotortype.DatabaseParameters), 0);
                holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOn.ToString(), "Application delay time", UnitType.TIME, GetInitDouble(DataNameType.TBrakeOn, initmotortype.DatabaseParameters), 0);
            }
            else
            {
                holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOff.ToString(), "Release delay time", UnitType.TIME, 0.0, 0);
                holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(DataNameType.TBrakeOn.ToString(), "Application delay time", UnitType.TIME, 0.0, 0);
            }
        }
        #endregion

        /// <summary>
        /// Turns the basic collection into a parameter list and adds entries a complete motor
        /// description needs when the user did not supply them. Those are: construction type,
        /// product type, peak current, and two single-point nominal voltage curves. Entries already
        /// in the list are never replaced. Returns null when the collection or its parameter list
        /// is missing.
        /// </summary>
        protected virtual List<DSParameterType> GetBasicDSParameterTypeList()
        {
            if (bldcBasicDataSheetParaCol != null)
            {
                List<DSParameterType> paramList = bldcBasicDataSheetParaCol.GetDSParameterTypeList(true);

                if (paramList is null)
                {
                    return null;
                }

                #region PMSM

                // Adds the construction type as a uint16 parameter whose value is the numeric enum
                // value of BLDCRot, written as a string.
                if (paramList.FirstOrDefault(p => p.Name == DataNameType.ConstrType) is null)
                {
                    DSParameterType differentiationParam = new DSParameterType();
                    differentiationParam.Name = DataNameType.ConstrType;
                    differentiationParam.Data = new ParameterTypeData { type = DataTypeType.uint16, Value = ((int)ConstrTypeType.BLDCRot).ToString() };
                    paramList.Add(differentiationParam);
                }

                if (paramList.FirstOrDefault(p => p.Name == DataNameType.ProductType) is null)
                {
                    // The product type is a copy of the order-code parameter with a new name and
                    // an English comment (LCID 1033). Without an order code, no product type is
                    // added.
                    DSParameterType orderCodeParam = paramList.FirstOrDefault(p => p.Name == DataNameType.OrderCode);
                    if (orderCodeParam != null)
                    {
                        DSParameterType eLmtTypeParam = new DSParameterType(orderCodeParam);
                        eLmtTypeParam.Comment = new NameType { Value = "Electric motor type", LcId = "1033" };
                        eLmtTypeParam.Name = DataNameType.ProductType;
                        paramList.Add(eLmtTypeParam);
                    }
                }

                DSParameterType ratedCurrent = paramList.FirstOrDefault(p => p.Name == DataNameType.Inrms);
                if (ratedCurrent != null)
                {
                    // MaxCurrentPeak is added as a copy of the nominal current parameter (Inrms),
                    // only when the list has no MaxCurrentPeak yet.
                    if (paramList.FirstOrDefault(p => p.Name == DataNameType.MaxCurrentPeak) is null)
                    {
                        DSParameterType maxCurrent = new DSParameterType(ratedCurrent);
                        maxCurrent.Name = DataNameType.MaxCurrentPeak;
                        paramList.Add(maxCurrent);
                    }
                }

                double unVal0 = 0;
                double tnVal1 = 0;
                double nnVal2 = 0;
                // Reads nominal voltage, speed and torque back from the collection by matching
                // each item's property name against MotorDataNameTypeExtra. Names that are not in
                // that enum, or that parse to Unknown, are skipped.
                foreach (ManualDataSheetItemWrapper wrapper in bldcBasicDataSheetParaCol.ItemWrappers)
                {
                    ParameterDefinition pd = wrapper.ParaDef;
                    MotorDataNameTypeExtra mdNameTypeExtra = MotorDataNameTypeExtra.Unknown;
                    if (Enum.TryParse<MotorDataNameTypeExtra>(pd.propertyName, out mdNameTypeExtra) && mdNameTypeExtra != MotorDataNameTypeExtra.Unknown)
                    {
                        if (mdNameTypeExtra == MotorDataNameTypeExtra.Un)
                        {
                            unVal0 = bldcBasicDataSheetParaCol.GetParameter(mdNameTypeExtra.ToString());
                        }
                        else if (mdNameTypeExtra == MotorDataNameTypeExtra.Nn)
                        {
                            nnVal2 = bldcBasicDataSheetParaCol.GetParameter(mdNameTypeExtra.ToString());
                        }
                        else if (mdNameTypeExtra == MotorDataNameTypeExtra.Mn)
                        {
                            // tnVal1 holds the nominal torque (Mn) and nnVal2 the nominal speed
                            // (Nn); the variable names do not follow the lookup order.
                            tnVal1 = bldcBasicDataSheetParaCol.GetParameter(mdNameTypeExtra.ToString());
                        }
                    }
                }

                // The curves are built only when all three nominal values are positive, so a zero
                // from an empty field suppresses both curves.
                if (unVal0 > 0 && tnVal1 > 0 && nnVal2 > 0)
                {
                    int pkCnt = 1;
                    DataNameType dataname = DataNameType.NominalMainVoltageCurveRMS;
                    // Two passes: pass 0 handles the RMS curve and pass 1 the Spek curve. Each
                    // curve is created only if the list does not already contain it.
                    for (int i = 0; i < 2; ++i)
                    {
                        if (i == 1)
                        {
                            dataname = DataNameType.NominalMainVoltageCurveSpek;
                        }

                        DSParameterType dSParameterType = paramList.FirstOrDefault(p => p.Name == dataname);
                        if (dSParameterType is null)
                        {
                            // The axis units come from the synchronous AC motor defaults for this
                            // curve name. Values are converted from SI into those units before
                            // they are stored.
                            UnitFractionPair uFPair = SynchronAcMotorModel.GetDefaultParameterTableUnits(dataname);

                            dSParameterType = new DSParameterType();
                            dSParameterType.Name = dataname;
                            paramList.Add(dSParameterType);

                            List<ParameterTypeDataTable> paramTableList = new List<ParameterTypeDataTable>();
                            List<Unit> unitList = new List<Unit>();
                            // Builds two tables, X then Y. Each is real64 with pkCnt (1) point and
                            // carries the SI numerator and denominator of its unit.
                            for (int j = 0; j < 2; ++j)
                            {
                                ParameterTypeDataTable paraTable = new ParameterTypeDataTable();
                                paramTableList.Add(paraTable);

                                paraTable.type = DataTypeType.real64;
                                UnitFraction unitFraction = j == 0 ? uFPair.X_Unit : uFPair.Y_Unit;
                                unitList.Add(UnitUtil.GetUnitFromNumDenom(unitFraction.Numerator, unitFraction.Denominator));
                                paraTable.unitSiNumerator = unitFraction.Numerator;
                                paraTable.unitSiDenominator = unitFraction.Denominator;
                                paraTable.item = new double[pkCnt];
                            }
                            dSParameterType.DataTable = paramTableList.ToArray();

                            // Both curves share nominal voltage as their X point. The RMS curve
                            // takes torque as Y and the Spek curve takes speed. For example, Un
                            // 400, Mn 2 and Nn 300 give the points (400, 2) and (400, 300) before
                            // unit conversion.
                            dSParameterType.DataTable[0].item[0] = unitList[0].ConvertFromSI(unVal0);
                            if (dataname == DataNameType.NominalMainVoltageCurveRMS)
                            {
                                dSParameterType.DataTable[1].item[0] = unitList[1].ConvertFromSI(tnVal1);
                            }
                            else if (dataname == DataNameType.NominalMainVoltageCurveSpek)
                            {
                                dSParameterType.DataTable[1].item[0] = unitList[1].ConvertFromSI(nnVal2);
                            }
                        }
                    }
                }
                #endregion

                return paramList;
            }

            return null;
        }

        /// <summary>
        /// Succeeds only when the basic list has at least one entry. Online-evaluable,
        /// holding-brake and temperature parameters are appended after it. The flags
        /// raisedFromTakeOver and shouldVerifyOnlineEvaluableItem change only what is passed on to
        /// the online collection.
        /// </summary>
        internal override bool TryGetInputDMMotorType(out DMMotorType selDMMotorType, bool raisedFromTakeOver = false, bool shouldVerifyOnlineEvaluableItem = true)
        {
            try
            {
                List<DSParameterType> parameterTypelist = GetBasicDSParameterTypeList();

                if (parameterTypelist != null && parameterTypelist.Count > 0)
                {
                    if (onlineEvaluableDataSheetParaCol != null)
                    {
                        // The verify flag is passed through to the online collection; the basic
                        // list above is always requested with true.
                        List<DSParameterType> idenParamList = onlineEvaluableDataSheetParaCol.GetDSParameterTypeList(shouldVerifyOnlineEvaluableItem);
                        if ((idenParamList != null) && (idenParamList.Count > 0))
                        {
                            parameterTypelist.AddRange(idenParamList);
                        }
                    }

                    // OrderCode, ProductType and Vendor must all be present. If any one lookup
                    // returns null, the dereference throws, the catch below shows the error, and
                    // the method returns false.
                    string orderCode = parameterTypelist.FirstOrDefault(d => d.Name == DataNameType.OrderCode).Data.Value;

                    string vEleType = parameterTypelist.FirstOrDefault(d => d.Name == DataNameType.ProductType).Data.Value;

                    string vendor = parameterTypelist.FirstOrDefault(d => d.Name == DataNameType.Vendor).Data.Value;

                    string brakeTypeTextForCalLeftSideMHeader = null;

                    GroupedManualInputDataViewModel intpbrakevm = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake);
                    // Brake parameters are added only when the brake group exists, is a
                    // MotorBrakeInputViewModel, and reports a holding brake.
                    if (intpbrakevm != null && intpbrakevm is MotorBrakeInputViewModel && (intpbrakevm as MotorBrakeInputViewModel).HasHoldingBrake)
                    {
                        List<DSParameterType> holdingBrakeParameterList = GetHoldingBrakeDSParameterTypeList(MotorBrakeFilterEnum.HoldingBrake);
                        if (holdingBrakeParameterList != null)
                        {
                            parameterTypelist.AddRange(holdingBrakeParameterList);
                            // The header text is the order code followed by "-brake"; for example,
                            // "X1" gives "X1-brake". It stays null when no holding-brake list was
                            // added.
                            brakeTypeTextForCalLeftSideMHeader = string.Format("{0}-brake", orderCode);
                        }
                    }

                    // Temperature parameters come from the base class and are appended whenever
                    // they are not null, whatever the brake state.
                    List<DSParameterType> tempratureParameterList = GetTemperatureDSParameterTypeList();
                    if (tempratureParameterList != null)
                    {
                        parameterTypelist.AddRange(tempratureParameterList);
                    }

                    // The result is a new object marked as manual input. It is a non-AC BLDCRot
                    // type whose parameters are the combined list built above.
                    selDMMotorType = new DMMotorType();
                    selDMMotorType.IsManualInput = true;

                    selDMMotorType.DatabaseType = new DSMotorType
                    {
                        OrderCode = orderCode,
                        ElectricMotorType = vEleType,
                        VendorName = vendor,
                        IsAc = false,
                        ConstructType = ConstrTypeType.BLDCRot,
                        MotorbrakeType = brakeTypeTextForCalLeftSideMHeader
                    };
                    selDMMotorType.DatabaseParameters = parameterTypelist;

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is shown as its full text in a message box
                // owned by the main window. Control then falls through to the failure return.
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.ToString());
            }

            // Also reached without an exception when the basic list is null or empty.
            selDMMotorType = null;
            return false;
        }
    }
}
