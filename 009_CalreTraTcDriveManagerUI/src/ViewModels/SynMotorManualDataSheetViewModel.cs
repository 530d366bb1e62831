/*
 * Builds and reads back the manual data-sheet input groups for a synchronous motor, and turns what
 * the user entered into a DMMotorType. InitResetGroupedManualInputs fills GroupedManualInputs in a
 * fixed order: basic data, the current-torque or current-force curve, the inductance curve,
 * nominal points, temperature sensor and holding brake. Each group is created only when it is
 * missing and is refreshed afterwards. TryGetInputDMMotorType reads the same groups back through
 * the Get...DSParameterTypeList methods, joins their DSParameterType entries into one list and
 * wraps that list in a new DMMotorType. The construction type passed to the constructor decides
 * everywhere whether the curve is torque (Mi), for SyncRot and SyncLinActuator, or force (Fi), for
 * every other value. The basic collection supplies the no-load and peak values that the curve
 * generation and the constant derivations read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Globalization;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon;
using Vector = Privalix.TcDriveCommon.LinAlg.Vector;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Synchronous-motor manual data-sheet view model. The basic and nominal-point hooks are empty
    /// virtuals here, and nothing in this class assigns synBasicDataSheetParaCol or
    /// synNominalPointsDataSheetParaCol, so those groups only get content from a derived class.
    /// </summary>
    public class SynMotorManualDataSheetViewModel : MotorManualDataSheetBaseViewModel
    {
        /// <summary>
        /// Fixed when the object is built. SyncRot and SyncLinActuator select the torque curve and
        /// the Mi parameter; any other value selects force and Fi. It is also written into the
        /// basic list as ConstrType and into DSMotorType.ConstructType.
        /// </summary>
        protected ConstrTypeType constrType;

        /// <summary>
        /// Basic data-sheet values, read by name for I0rms, M0, F0, Iprms, Mpeak and Fpeak when
        /// deriving kT/kF and generating the curve. While it is null, GetBasicDSParameterTypeList
        /// returns null and TryGetInputDMMotorType fails.
        /// </summary>
        protected ManualDataSheetParameterCollection synBasicDataSheetParaCol;
        /// <summary>
        /// Nominal-point values; the NominalPoints group is created only once this is non-null.
        /// </summary>
        protected ManualDataSheetParameterCollection synNominalPointsDataSheetParaCol;

        /// <summary>
        /// Only records the construction type; the input collections are built later by
        /// InitResetGroupedManualInputs.
        /// </summary>
        public SynMotorManualDataSheetViewModel(ConstrTypeType constrType) : base()
        {
            this.constrType = constrType;
        }

        /// <summary>
        /// Hook that fills synBasicDataSheetParaCol. It is empty here, so without an override the
        /// basic group is never created. raisedFromTakeOver is passed through unchanged from
        /// InitResetGroupedManualInputs.
        /// </summary>
        protected virtual void InitBasicDataSheetParaCol(DMMotorType initmotorType, bool raisedFromTakeOver)
        {
        }

        /// <summary>
        /// Returns the basic entries plus derived ones. ElecType, ConstrType and Resolution are
        /// added only when absent, and kT or kF are computed from the no-load values. Returns null
        /// when the collection is null or yields no list, and TryGetInputDMMotorType treats that as
        /// failure.
        /// </summary>
        protected virtual List<DSParameterType> GetBasicDSParameterTypeList()
        {
            if (synBasicDataSheetParaCol != null)
            {
                List<DSParameterType> dsParameterTypeList = synBasicDataSheetParaCol.GetDSParameterTypeList(true);
                // No list from the collection means there is nothing to extend, so the derived
                // entries are skipped as well.
                if (dsParameterTypeList == null)
                {
                    return null;
                }

                // A missing ElecType entry is filled from a copy of the OrderCode entry, renamed
                // to ElecType, so both carry the same value. Without an OrderCode entry nothing is
                // added.
                if (dsParameterTypeList.FirstOrDefault(p => p.Name == DataNameType.ElecType) == null) //无"MotorType"参数
                {
                    DSParameterType dsFeedbackTypeInTable = dsParameterTypeList.FirstOrDefault(p => p.Name == DataNameType.OrderCode);
                    if (dsFeedbackTypeInTable != null)
                    {
                        DSParameterType dsMotorType = new DSParameterType(dsFeedbackTypeInTable);
                        dsMotorType.Comment = new NameType() { Value = "Electric motor type", LcId = "1033" };
                        dsMotorType.Name = DataNameType.ElecType;
                        dsParameterTypeList.Add(dsMotorType);
                    }
                }

                // ConstrType is stored as the enum's integer value written as a string, with data
                // type real64.
                if (dsParameterTypeList.FirstOrDefault(p => p.Name == DataNameType.ConstrType) == null) //无"ConstructionType"参数
                {
                    DSParameterType dsConstrType = new DSParameterType();
                    dsConstrType.Name = DataNameType.ConstrType;
                    dsConstrType.Data = new ParameterTypeData() { type = DataTypeType.real64, Value = ((int)constrType).ToString() };
                    dsParameterTypeList.Add(dsConstrType);
                }

                // A missing Resolution entry is taken from a clone of the PolePairDist entry under
                // the new name. Without PolePairDist no Resolution entry is added.
                if (dsParameterTypeList.FirstOrDefault(p => p.Name == DataNameType.Resolution) == null) //无"FeedbackRevolutionWithoutMultiturn"参数
                {
                    DSParameterType dsPoleDistanceInTable = dsParameterTypeList.FirstOrDefault(p => p.Name == DataNameType.PolePairDist);
                    if (dsPoleDistanceInTable != null)
                    {
                        DSParameterType dsPitch = BaseTypeSerializer.Clone(dsPoleDistanceInTable);
                        dsPitch.Name = DataNameType.Resolution;
                        dsParameterTypeList.Add(dsPitch);
                    }
                }

                // Only wrappers whose propertyName parses to a MotorDataNameTypeExtra value other
                // than Unknown are considered, and of those only M0 and F0 produce a derived
                // entry.
                foreach (var vm in synBasicDataSheetParaCol.ItemWrappers)
                {
                    ParameterDefinition pd = vm.ParaDef;
                    MotorDataNameTypeExtra paraNameType = MotorDataNameTypeExtra.Unknown;
                    if (Enum.TryParse(pd.propertyName, out paraNameType) && (paraNameType != MotorDataNameTypeExtra.Unknown))
                    {
                        if (paraNameType == MotorDataNameTypeExtra.M0)
                        {
                            double m0 = synBasicDataSheetParaCol.GetParameter(paraNameType.ToString());
                            double idle = synBasicDataSheetParaCol.GetParameter(DataNameType.I0rms.ToString());
                            // Both values must exceed Double.Epsilon, which excludes zero and
                            // negatives and so avoids dividing by zero; otherwise kT is omitted.
                            // Example: M0 = 6 and I0rms = 3 in SI give kT = 2 in SI, which is then
                            // converted to kT's default unit.
                            if (idle > Double.Epsilon && m0 > Double.Epsilon)
                            {
                                double motorConst = m0 / idle;
                                DSParameterType dsESPType = new DSParameterType();
                                dsParameterTypeList.Add(dsESPType);
                                dsESPType.Name = DataNameType.kT;
                                dsESPType.Comment = new NameType("Motor torque constant");
                                dsESPType.Data = new ParameterTypeData() { type = DataTypeType.real64 };
                                // The numerator/denominator pair comes from SynchronAcMotorModel's
                                // default for kT. The same pair is stored on the entry so the
                                // string value can be read back in that unit.
                                UnitFraction unitFraction = SynchronAcMotorModel.GetDefaultParameterUnit(dsESPType.Name);
                                Unit defaultUnit = UnitUtil.GetUnitFromNumDenom(unitFraction.Numerator, unitFraction.Denominator);

                                // InvariantCulture keeps '.' as the decimal separator whatever the
                                // user's locale is.
                                dsESPType.Data.Value = defaultUnit.ConvertFromSI(motorConst).ToString(CultureInfo.InvariantCulture);
                                dsESPType.Data.unitSiNumerator = unitFraction.Numerator;
                                dsESPType.Data.unitSiDenominator = unitFraction.Denominator;
                            }
                        }
                        else if (paraNameType == MotorDataNameTypeExtra.F0)
                        {
                            double f0 = synBasicDataSheetParaCol.GetParameter(paraNameType.ToString());
                            double idle = synBasicDataSheetParaCol.GetParameter(DataNameType.I0rms.ToString());
                            // Same rule as kT: F0 and I0rms must both be above Double.Epsilon. kF
                            // = F0 / I0rms in SI, e.g. 120 / 4 = 30 before conversion to kF's
                            // default unit.
                            if (idle > Double.Epsilon && f0 > Double.Epsilon)
                            {
                                double motorConst = f0 / idle;
                                DSParameterType dsMFTType = new DSParameterType();
                                dsParameterTypeList.Add(dsMFTType);
                                dsMFTType.Name = DataNameType.kF;
                                dsMFTType.Comment = new NameType("Motor force constant");
                                dsMFTType.Data = new ParameterTypeData() { type = DataTypeType.real64 };
                                UnitFraction unitFraction = SynchronAcMotorModel.GetDefaultParameterUnit(dsMFTType.Name);
                                Unit defaultUnit = UnitUtil.GetUnitFromNumDenom(unitFraction.Numerator, unitFraction.Denominator);

                                dsMFTType.Data.Value = defaultUnit.ConvertFromSI(motorConst).ToString(CultureInfo.InvariantCulture);
                                dsMFTType.Data.unitSiNumerator = unitFraction.Numerator;
                                dsMFTType.Data.unitSiDenominator = unitFraction.Denominator;
                            }
                        }
                    }
                }

                return dsParameterTypeList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds mifiDataSheetParaCol with two 10-element arrays: current, and torque or force.
        /// When a motor is given, fills them from its Mi/Fi table or from a straight line generated
        /// out of the basic values.
        /// </summary>
        protected override void InitMiFieDataSheetParaCol(DMMotorType initmotortype)
        {
            //Torque vs Current (MiFi_I, MiFi_MorF)
            if ((constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator))
            {
                mifiDataSheetParaCol = new ManualDataSheetParameterCollection() { Name = "Torque vs current charactistic", Fixed = true };
                mifiDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.MiFi_I.ToString(), "Current", 10, UnitType.CURRENT, 0.0, 0);
                mifiDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.MiFi_MorF.ToString(), "Torque", 10, UnitType.TORQUE);
            }
            else
            {
                mifiDataSheetParaCol = new ManualDataSheetParameterCollection() { Name = "Force vs current characteristics", Fixed = true };
                mifiDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.MiFi_I.ToString(), "Current", 10, UnitType.CURRENT, 0.0, 0);
                mifiDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.MiFi_MorF.ToString(), "Force", 10, UnitType.FORCE);
            }

            // Without a motor or its DatabaseParameters, the arrays keep whatever
            // EnsureDoubleArrayItemWrapper set up.
            if (initmotortype != null && initmotortype.DatabaseParameters != null)
            {
                DataNameType mifiName = ((constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator)) ? DataNameType.Mi : DataNameType.Fi;
                DSParameterType curPara = initmotortype.DatabaseParameters.FirstOrDefault(p => p.Name == mifiName);

                // If the motor has no Mi/Fi entry, a curve is synthesized from the basic
                // collection. If that collection is null too, curPara stays null and the arrays
                // are left untouched.
                if (curPara == null && synBasicDataSheetParaCol != null)
                {
                    curPara = new DSParameterType() { Name = mifiName };
                    List<ParameterTypeDataTable> dsTables = new List<ParameterTypeDataTable>();
                    UnitFractionPair defaultUnit = SynchronAcMotorModel.GetDefaultParameterTableUnits(curPara.Name);

                    int sampleCount = 10;
                    if ((constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator))//电流-转矩
                    {
                        double sti = synBasicDataSheetParaCol.GetParameter(DataNameType.I0rms.ToString());
                        double m0 = synBasicDataSheetParaCol.GetParameter(MotorDataNameTypeExtra.M0.ToString());

                        double sPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Iprms.ToString());
                        double mPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Mpeak.ToString());
                        // The 10 samples run linearly from the no-load point (I0rms, M0) to the
                        // peak point (Iprms, Mpeak), so each step is the span divided by 9.
                        // Example: I0rms = 2 and Iprms = 11 give a step of 1 and currents 2, 3,
                        // ..., 11; M0 = 4 and Mpeak = 13 give torques 4 ... 13.
                        double increaseX = (sPeak - sti) / (sampleCount - 1);
                        double increaseY = (mPeak - m0) / (sampleCount - 1);

                        // Table 0 holds the X (current) axis and table 1 the Y axis. Each value is
                        // converted from SI into the default table unit and rounded to two
                        // decimals.
                        for (int i = 0; i < 2; i++)
                        {
                            ParameterTypeDataTable tb = new ParameterTypeDataTable();
                            dsTables.Add(tb);
                            tb.type = DataTypeType.real64;
                            UnitFraction curUnitFrac = (i == 0) ? defaultUnit.X_Unit : defaultUnit.Y_Unit;
                            Unit tbUnit = UnitUtil.GetUnitFromNumDenom(curUnitFrac.Numerator, curUnitFrac.Denominator);
                            tb.unitSiNumerator = curUnitFrac.Numerator;
                            tb.unitSiDenominator = curUnitFrac.Denominator;
                            tb.item = new double[sampleCount];

                            for (int k = 0; k < sampleCount; k++)
                            {
                                if (i == 0)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(sti + increaseX * k), 2);
                                }
                                else if (i == 1)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(m0 + increaseY * k), 2);
                                }
                            }
                        }

                        curPara.DataTable = dsTables.ToArray();
                    }
                    else//Force
                    {
                        double sti = synBasicDataSheetParaCol.GetParameter(DataNameType.I0rms.ToString());
                        double f0 = synBasicDataSheetParaCol.GetParameter(MotorDataNameTypeExtra.F0.ToString());

                        double sPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Iprms.ToString());
                        // Force branch: same as the torque branch, but the Y axis runs from F0 to
                        // Fpeak. The variable named mPeak holds Fpeak here.
                        double mPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Fpeak.ToString());
                        double increaseX = (sPeak - sti) / (sampleCount - 1);
                        double increaseY = (mPeak - f0) / (sampleCount - 1);

                        for (int i = 0; i < 2; i++)
                        {
                            ParameterTypeDataTable tb = new ParameterTypeDataTable();
                            dsTables.Add(tb);
                            tb.type = DataTypeType.real64;
                            UnitFraction curUnitFrac = (i == 0) ? defaultUnit.X_Unit : defaultUnit.Y_Unit;
                            Unit tbUnit = UnitUtil.GetUnitFromNumDenom(curUnitFrac.Numerator, curUnitFrac.Denominator);
                            tb.unitSiNumerator = curUnitFrac.Numerator;
                            tb.unitSiDenominator = curUnitFrac.Denominator;
                            tb.item = new double[sampleCount];

                            for (int k = 0; k < sampleCount; k++)
                            {
                                if (i == 0)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(sti + increaseX * k), 2);
                                }
                                else if (i == 1)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(f0 + increaseY * k), 2);
                                }
                            }
                        }

                        curPara.DataTable = dsTables.ToArray();
                    }
                }

                // Only an entry with exactly two tables is copied in. Table 0 goes to MiFi_I and
                // table 1 to MiFi_MorF, whether the entry came from the database or was just
                // generated.
                if (curPara != null && curPara.DataTable != null && curPara.DataTable.Length == 2)
                {
                    mifiDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.MiFi_I.ToString(), (Vector)curPara.DataTable[0].item);
                    mifiDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.MiFi_MorF.ToString(), (Vector)curPara.DataTable[1].item);
                }
            }
        }
        /// <summary>
        /// Produces a single Mi or Fi entry with two tables from the MiFiCurve group, or null when
        /// that group does not exist. With automatic generation on and outside take-over, the curve
        /// is regenerated from the basic values. Otherwise the first 10 values of the group's
        /// vectors are converted from SI without rounding.
        /// </summary>
        protected override List<DSParameterType> GetMiFiDSParameterTypeList(bool raisedFromTakeOver = false)
        {
            List<DSParameterType> dsList = null;
            GroupedManualInputDataViewModel mifiInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.MiFiCurve);
            if (mifiInput != null)
            {
                MiFiInputViewModel miFiInput = mifiInput as MiFiInputViewModel;
                dsList = new List<DSParameterType>();

                // Fixed at 10, matching the arrays created in InitMiFieDataSheetParaCol.
                int sampleCount = 10;
                DSParameterType dsMiFiPara = new DSParameterType();
                dsMiFiPara.Name = ((constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator)) ? DataNameType.Mi : DataNameType.Fi;
                dsList.Add(dsMiFiPara);

                List<ParameterTypeDataTable> dsTables = new List<ParameterTypeDataTable>();
                UnitFractionPair defaultUnit = SynchronAcMotorModel.GetDefaultParameterTableUnits(dsMiFiPara.Name);

                //如果允许自动生成
                if ((miFiInput.AutomaticGenerateMiFiCurve) && (!raisedFromTakeOver))
                {
                    if ((constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator))//电流-转矩
                    {
                        double sti = synBasicDataSheetParaCol.GetParameter(DataNameType.I0rms.ToString());
                        double m0 = synBasicDataSheetParaCol.GetParameter(MotorDataNameTypeExtra.M0.ToString());

                        double sPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Iprms.ToString());
                        double mPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Mpeak.ToString());
                        // Same linear scheme as in InitMiFieDataSheetParaCol: step = (peak -
                        // no-load) / 9, with results rounded to two decimals after unit
                        // conversion.
                        double increaseX = (sPeak - sti) / (sampleCount - 1);
                        double increaseY = (mPeak - m0) / (sampleCount - 1);

                        for (int i = 0; i < 2; i++)
                        {
                            ParameterTypeDataTable tb = new ParameterTypeDataTable();
                            dsTables.Add(tb);
                            tb.type = DataTypeType.real64;
                            UnitFraction curUnitFrac = (i == 0) ? defaultUnit.X_Unit : defaultUnit.Y_Unit;
                            Unit tbUnit = UnitUtil.GetUnitFromNumDenom(curUnitFrac.Numerator, curUnitFrac.Denominator);
                            tb.unitSiNumerator = curUnitFrac.Numerator;
                            tb.unitSiDenominator = curUnitFrac.Denominator;
                            tb.item = new double[sampleCount];

                            for (int k = 0; k < sampleCount; k++)
                            {
                                if (i == 0)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(sti + increaseX * k), 2);
                                }
                                else if (i == 1)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(m0 + increaseY * k), 2);
                                }
                            }
                        }

                        dsMiFiPara.DataTable = dsTables.ToArray();
                    }
                    else//Force
                    {
                        double sti = synBasicDataSheetParaCol.GetParameter(DataNameType.I0rms.ToString());
                        double f0 = synBasicDataSheetParaCol.GetParameter(MotorDataNameTypeExtra.F0.ToString());

                        double sPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Iprms.ToString());
                        double mPeak = synBasicDataSheetParaCol.GetParameter(DataNameType.Fpeak.ToString());
                        double increaseX = (sPeak - sti) / (sampleCount - 1);
                        double increaseY = (mPeak - f0) / (sampleCount - 1);

                        for (int i = 0; i < 2; i++)
                        {
                            ParameterTypeDataTable tb = new ParameterTypeDataTable();
                            dsTables.Add(tb);
                            tb.type = DataTypeType.real64;
                            UnitFraction curUnitFrac = (i == 0) ? defaultUnit.X_Unit : defaultUnit.Y_Unit;
                            Unit tbUnit = UnitUtil.GetUnitFromNumDenom(curUnitFrac.Numerator, curUnitFrac.Denominator);
                            tb.unitSiNumerator = curUnitFrac.Numerator;
                            tb.unitSiDenominator = curUnitFrac.Denominator;
                            tb.item = new double[sampleCount];

                            for (int k = 0; k < sampleCount; k++)
                            {
                                if (i == 0)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(sti + increaseX * k), 2);
                                }
                                else if (i == 1)
                                {
                                    tb.item[k] = Math.Round(tbUnit.ConvertFromSI(f0 + increaseY * k), 2);
                                }

                            }
                        }

                        dsMiFiPara.DataTable = dsTables.ToArray();
                    }
                }
                else//手动输入的情况
                {
                    // The manual branch reads index k of the stored vectors for k = 0..9, so the
                    // vectors need at least 10 elements.
                    for (int i = 0; i < 2; i++)
                    {
                        ParameterTypeDataTable tb = new ParameterTypeDataTable();
                        dsTables.Add(tb);

                        tb.type = DataTypeType.real64;
                        UnitFraction curUnitFrac = (i == 0) ? defaultUnit.X_Unit : defaultUnit.Y_Unit;
                        Unit tbUnit = UnitUtil.GetUnitFromNumDenom(curUnitFrac.Numerator, curUnitFrac.Denominator);
                        tb.unitSiNumerator = curUnitFrac.Numerator;
                        tb.unitSiDenominator = curUnitFrac.Denominator;
                        tb.item = new double[sampleCount];

                        for (int k = 0; k < sampleCount; k++)
                        {
                            if (i == 0)
                            {
                                tb.item[k] = tbUnit.ConvertFromSI(miFiInput.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.MiFi_I.ToString())[k]);
                            }
                            else if (i == 1)
                            {
                                tb.item[k] = tbUnit.ConvertFromSI(miFiInput.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.MiFi_MorF.ToString())[k]);
                            }
                        }
                    }

                    dsMiFiPara.DataTable = dsTables.ToArray();
                }
            }

            return dsList;
        }

        /// <summary>
        /// Builds lqiDataSheetParaCol only when the motor has a non-empty Lqi entry with exactly
        /// two tables of equal length; otherwise the field keeps its previous value, which may be
        /// null. The array size follows the data, e.g. two 7-value tables give 7-element current
        /// and inductance arrays.
        /// </summary>
        protected override void InitLqiDataSheetParaCol(DMMotorType initmotortype)
        {
            if (initmotortype != null && initmotortype.DatabaseParameters != null)
            {
                DSParameterType curPara = initmotortype.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.Lqi);
                if (curPara != null && !DMUtil.IsDataEmpty(curPara) && curPara.DataTable.Count() == 2)
                {
                    int sampleCount = curPara.DataTable[0].item.Length;
                    if (sampleCount == curPara.DataTable[1].item.Length)
                    {
                        lqiDataSheetParaCol = new ManualDataSheetParameterCollection() { Name = "Inductance vs current characteristics", Fixed = true };
                        lqiDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.Lqi_I.ToString(), "Current", sampleCount, UnitType.CURRENT, 0.0, 0);
                        lqiDataSheetParaCol.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.Lqi_Lq.ToString(), "Inductance", sampleCount, UnitType.INDUCTANCE);
                        lqiDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.Lqi_I.ToString(), (Vector)curPara.DataTable[0].item);
                        lqiDataSheetParaCol.SetVectorParameter(MotorDataNameTypeExtra.Lqi_Lq.ToString(), (Vector)curPara.DataTable[1].item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns one Lqi entry with current and inductance tables from the LqiCurve group, or
        /// null when the group does not exist. raisedFromTakeOver is not read, so the stored
        /// vectors are always passed through, converted from SI without rounding.
        /// </summary>
        protected override List<DSParameterType> GetLqiDSParameterTypeList(bool raisedFromTakeOver = false)
        {
            List<DSParameterType> dsList = null;
            GroupedManualInputDataViewModel lqiInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.LqiCurve);
            if (lqiInput != null)
            {
                LqiInputViewModel lqInput = lqiInput as LqiInputViewModel;
                dsList = new List<DSParameterType>();

                // The sample count comes from the Lqi_I vector alone, and the Lq vector is read at
                // the same indices, so it must be at least as long.
                int sampleCount = lqInput.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.Lqi_I.ToString()).Size;
                DSParameterType dsLqiPara = new DSParameterType() { Name = DataNameType.Lqi };
                dsList.Add(dsLqiPara);

                List<ParameterTypeDataTable> dsTables = new List<ParameterTypeDataTable>();
                UnitFractionPair defaultUnit = SynchronAcMotorModel.GetDefaultParameterTableUnits(dsLqiPara.Name);

                for (int i = 0; i < 2; i++)
                {
                    ParameterTypeDataTable tb = new ParameterTypeDataTable();
                    dsTables.Add(tb);
                    tb.type = DataTypeType.real64;
                    UnitFraction curUnitFrac = (i == 0) ? defaultUnit.X_Unit : defaultUnit.Y_Unit;
                    Unit tbUnit = UnitUtil.GetUnitFromNumDenom(curUnitFrac.Numerator, curUnitFrac.Denominator);
                    tb.unitSiNumerator = curUnitFrac.Numerator;
                    tb.unitSiDenominator = curUnitFrac.Denominator;
                    tb.item = new double[sampleCount];

                    for (int k = 0; k < sampleCount; k++)
                    {
                        if (i == 0)
                        {
                            tb.item[k] = tbUnit.ConvertFromSI(lqInput.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.Lqi_I.ToString())[k]);
                        }
                        else if (i == 1)
                        {
                            tb.item[k] = tbUnit.ConvertFromSI(lqInput.ManualDataSheetParaCol.GetVectorParameter(MotorDataNameTypeExtra.Lqi_Lq.ToString())[k]);
                        }
                    }
                }

                dsLqiPara.DataTable = dsTables.ToArray();
            }

            return dsList;

        }

        /// <summary>
        /// Hook that fills synNominalPointsDataSheetParaCol; it is empty here.
        /// </summary>
        protected virtual void InitNominalPointsDataSheetParaCol(DMMotorType initmotorType)
        { }

        /// <summary>
        /// Returns null here, so TryGetInputDMMotorType adds no nominal-point entries unless this
        /// is overridden.
        /// </summary>
        virtual protected List<DSParameterType> GetNominalPointsDSParameterTypeList()
        {
            return null;
        } 

        #region IGroupedManualInputViewModel Members

        /// <summary>
        /// Initializes or resets each input group in turn. Every group is looked up in
        /// GroupedManualInputs by its ManualDataSheetItemGroup, added only if missing, and
        /// refreshed; supporOnlineEvaluate is not read. raisedFromTakeOver marks loading an
        /// existing motor: the curve, nominal-point and temperature sections then depend on whether
        /// the motor carries non-empty data for them. raisedFromMotorChanged forces the curve
        /// collections to be rebuilt.
        /// </summary>
        internal override void InitResetGroupedManualInputs(DMMotorType initmotorType, bool supporOnlineEvaluate, bool raisedFromMotorChanged, bool raisedFromTakeOver)
        {
            // Must run first, because the basic collection it fills is what the MiFi curve
            // generation reads.
            InitBasicDataSheetParaCol(initmotorType, raisedFromTakeOver);
            var basicSecInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Basic);
            if (basicSecInput == null && synBasicDataSheetParaCol != null)
            {
                basicSecInput = new GroupedManualInputDataViewModel(ManualDataSheetItemGroup.Basic, synBasicDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                GroupedManualInputs.Add(basicSecInput);
            }

            if (basicSecInput != null)
            {
                basicSecInput.RefreshView();
            }

            // Outside take-over the curve group is always offered. During take-over it needs the
            // motor's Mi or Fi entry to be non-empty.
            bool mifiCurveAvailable = true;
            if (initmotorType != null && raisedFromTakeOver)//load电机时候，电机没有该section则不需要输入也不需要显示该section
            {
                // Same torque/force choice as elsewhere: Mi for SyncRot and SyncLinActuator, Fi
                // otherwise.
                DataNameType mifiName = ((constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator)) ? DataNameType.Mi : DataNameType.Fi;
                DSParameterType curPara = initmotorType.DatabaseParameters?.FirstOrDefault(p => p.Name == mifiName);
                mifiCurveAvailable = (curPara != null && !DMUtil.IsDataEmpty(curPara));
            }

            // An existing collection is kept unless the motor changed, so edits survive a plain
            // reset.
            if (mifiCurveAvailable && ((mifiDataSheetParaCol == null) || raisedFromMotorChanged))
            {
                InitMiFieDataSheetParaCol(initmotorType);
                var mifiInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.MiFiCurve);
                if (mifiInput == null)
                {
                    mifiInput = new MiFiInputViewModel(mifiDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                    GroupedManualInputs.Add(mifiInput);
                }
                (mifiInput as MiFiInputViewModel).InitReset(mifiDataSheetParaCol, (constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator));
                // The automatic-generation flag mirrors the motor's IsManualMFiInput. Without a
                // motor, the view model keeps its current flag.
                if (initmotorType != null)
                {
                    (mifiInput as MiFiInputViewModel).AutomaticGenerateMiFiCurve = !initmotorType.IsManualMFiInput;
                }

                mifiInput.RefreshView();
            }

            // Unlike the other sections, the inductance curve starts unavailable. It is offered
            // only during take-over of a motor that already has Lqi data.
            bool lqiCurveAvailable = false;
            if (initmotorType != null && raisedFromTakeOver)//load电机时候，电机没有该section则不需要输入也不需要显示该section
            {
                DSParameterType curPara = initmotorType.DatabaseParameters?.FirstOrDefault(p => p.Name == DataNameType.Lqi);
                lqiCurveAvailable = (curPara != null && !DMUtil.IsDataEmpty(curPara));
            }
            if (lqiCurveAvailable && ((lqiDataSheetParaCol == null) || raisedFromMotorChanged))
            {
                InitLqiDataSheetParaCol(initmotorType);
                var lqiInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.LqiCurve);
                if (lqiInput == null)
                {
                    lqiInput = new LqiInputViewModel(lqiDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                    GroupedManualInputs.Add(lqiInput);
                }
                (lqiInput as LqiInputViewModel).InitReset(lqiDataSheetParaCol);
                lqiInput.RefreshView();
            }



            // Nominal points default to available. During take-over, torque-type motors need both
            // RmsPointsCurrent and RmsPointsTorque to be non-empty; force types are not checked.
            bool nomPointAvailable = true;
            if (initmotorType != null && raisedFromTakeOver)
            {
                if ((constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator))
                {
                    var curPara = initmotorType.DatabaseParameters?.FirstOrDefault(p => p.Name == DataNameType.RmsPointsCurrent);
                    var torquePara = initmotorType.DatabaseParameters?.FirstOrDefault(p => p.Name == DataNameType.RmsPointsTorque);
                    nomPointAvailable = ((curPara != null && !DMUtil.IsDataEmpty(curPara)) && (torquePara != null && !DMUtil.IsDataEmpty(torquePara)));

                }
            }

            if (nomPointAvailable)
            {
                // The collection hook runs every time the section is available, but the group
                // itself is created only when the hook left a non-null collection.
                InitNominalPointsDataSheetParaCol(initmotorType);
                var nomPointInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.NominalPoints);
                if (nomPointInput == null)
                {
                    if (synNominalPointsDataSheetParaCol != null)
                    {
                        nomPointInput = new RmsPointsInputViewModel(synNominalPointsDataSheetParaCol, (constrType == ConstrTypeType.SyncRot) || (constrType == ConstrTypeType.SyncLinActuator), MDEditorViewModel.DriveUnitGroup.Normal);
                        GroupedManualInputs.Add(nomPointInput);
                    }
                }

                if (nomPointInput != null)
                {
                    nomPointInput.RefreshView();
                }
            }

            // During take-over the temperature section counts as available only if TMotorLimit has
            // data. This flag only affects whether a mismatched sensor type is replaced further
            // down.
            bool tempSensorAvailable = true;
            if (initmotorType != null && raisedFromTakeOver)
            {
                var tempSensorSwitch = initmotorType.DatabaseParameters?.FirstOrDefault(p => p.Name == DataNameType.TMotorLimit);
                tempSensorAvailable = (tempSensorSwitch != null && !DMUtil.IsDataEmpty(tempSensorSwitch));
            }

            // Defaults used when there is no motor or it lacks the sensor entries.
            TempSensorTypeEnum tempSensorType = TempSensorTypeEnum.Item0noswitchorsensor;
            TempSensorConEnum tempSensorConnection = TempSensorConEnum.Item0Noconnect;

            if (initmotorType != null)
            {
                if (initmotorType?.DatabaseParameters != null)
                {
                    DSParameterType paraSensorType = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorType);
                    if (paraSensorType != null && paraSensorType.Data != null)
                    {

                        // The stored number is cast straight to the enum, with no range check; an
                        // unreadable value leaves the default in place.
                        double? sensorTypeValue = DMUtil.GetDoubleValue(paraSensorType.Data);
                        if (sensorTypeValue.HasValue)
                        {
                            tempSensorType = (TempSensorTypeEnum)sensorTypeValue.Value;
                        }

                    }
                    DSParameterType paraConnectionType = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorCon);
                    if (paraConnectionType != null && paraConnectionType.Data != null)
                    {
                        double? connectionTypeValue = DMUtil.GetDoubleValue(paraConnectionType.Data);
                        if (connectionTypeValue.HasValue)
                        {
                            tempSensorConnection = (TempSensorConEnum)connectionTypeValue.Value;
                        }

                    }
                    DSParameterType paraSwitchPoint = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.TMotorLimit);
                }
            }

            // The temperature sensor group is always initialized, independent of
            // tempSensorAvailable.
            InitTemperatureSensorDataSheetParaCol(initmotorType);
            var tempSensorInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.TemperatureSensor);
            if (tempSensorInput == null && temperatureSensorDataSheetParaCol != null)
            {
                tempSensorInput = new TemperatureSensorInputViewModel(temperatureSensorDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                GroupedManualInputs.Add(tempSensorInput);
            }

            if (tempSensorInput != null)
            {
                tempSensorInput.RefreshView();

                // When the motor names a sensor type that the group's current values don't fit,
                // and the section is available, Item5Pt1000 is selected instead. The chosen type
                // goes to the view as its XML enum name.
                if (tempSensorType != TempSensorTypeEnum.Item0noswitchorsensor)
                {
                    if (tempSensorAvailable && !(tempSensorInput as TemperatureSensorInputViewModel).IsTempSensorTypeMatchsCurrentValues(tempSensorType))
                    {
                        tempSensorType = TempSensorTypeEnum.Item5Pt1000;
                    }

                    (tempSensorInput as TemperatureSensorInputViewModel).SelectedTemperatureSensorType =
                           DMUtil.GetXmlEnumName(tempSensorType);
                }
                (tempSensorInput as TemperatureSensorInputViewModel).HasTemperatureSensorSwitch = tempSensorType != TempSensorTypeEnum.Item0noswitchorsensor;
                (tempSensorInput as TemperatureSensorInputViewModel).SelectedTempSensorConEnum = tempSensorConnection;
            }

            // Nullable and defaulting to NoBrake; only a readable BrakeType value changes it.
            BrakeTypeType? brakeType = BrakeTypeType.NoBrake;
            if (initmotorType != null)
            {
                if (initmotorType?.DatabaseParameters != null)
                {
                    DSParameterType paraBrakeType = initmotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                    if (paraBrakeType != null && paraBrakeType.Data != null)
                    {

                        double? brakeValue = DMUtil.GetDoubleValue(paraBrakeType.Data);
                        if (brakeValue.HasValue)
                        {
                            brakeType = (BrakeTypeType)brakeValue.Value;
                        }

                    }
                }
            }

            // The brake group is always initialized. HasHoldingBrake is set true only for
            // BrakeTypeType.HoldingBrake.
            InitHoldingBrakeDataSheetParaCol(initmotorType);
            var motorBrakeInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake);
            if (motorBrakeInput == null && holdingBrakeDataSheetParaCol != null)
            {
                motorBrakeInput = new MotorBrakeInputViewModel(holdingBrakeDataSheetParaCol, MDEditorViewModel.DriveUnitGroup.Normal);
                GroupedManualInputs.Add(motorBrakeInput);
            }

            if (motorBrakeInput != null)
            {
                (motorBrakeInput as MotorBrakeInputViewModel).HasHoldingBrake = (brakeType == BrakeTypeType.HoldingBrake);
                motorBrakeInput.RefreshView();
            }
        }


        /// <summary>
        /// Collects all entered sections into one DSParameterType list and builds a DMMotorType
        /// from it. Returns false with null when the basic list is null or empty or when any step
        /// throws; shouldVerifyOnlineEvaluableItem is not read.
        /// </summary>
        internal override bool TryGetInputDMMotorType(out DMMotorType selDMMotorType, bool raisedFromTakeOver = false, bool shouldVerifyOnlineEvaluableItem = true)
        {
            try
            {
                // The basic list is required. The other sections are optional and are appended
                // only when their getter returns a list.
                List<DSParameterType> list = GetBasicDSParameterTypeList();
                if (list == null || list.Count <= 0)
                {
                    selDMMotorType = null;
                    return false;
                }

                // The MiFi getter uses raisedFromTakeOver to skip regeneration; the Lqi getter
                // ignores it.
                List<DSParameterType> mifiList = GetMiFiDSParameterTypeList(raisedFromTakeOver);
                if (mifiList != null)
                {
                    list.AddRange(mifiList);
                }

                List<DSParameterType> lqiList = GetLqiDSParameterTypeList(raisedFromTakeOver);
                if (lqiList != null)
                {
                    list.AddRange(lqiList);
                }

                List<DSParameterType> nominalPointsList = GetNominalPointsDSParameterTypeList();
                if (nominalPointsList != null)
                {
                    list.AddRange(nominalPointsList);
                }

                // OrderCode, ElecType and Vendor are looked up in the combined list. If one is
                // missing, the dereference throws and the catch below reports it and returns
                // false. ElecType is added by GetBasicDSParameterTypeList whenever an OrderCode
                // entry exists.
                string orderCode = list.FirstOrDefault(d => d.Name == DataNameType.OrderCode).Data.Value;
                string electricMotorType = list.FirstOrDefault(d => d.Name == DataNameType.ElecType).Data.Value;
                string vendorName = list.FirstOrDefault(d => d.Name == DataNameType.Vendor).Data.Value;

                MotorBrakeInputViewModel motorBrakeInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.Brake) as MotorBrakeInputViewModel;
                string motorbrakeType = null;
                // Brake parameters are appended only when the brake group exists, has a holding
                // brake and returns data. The brake type name is then the order code plus a
                // '-brake' suffix, e.g. 'M100' gives 'M100-brake'; otherwise it stays null.
                if ((motorBrakeInput != null) && (motorBrakeInput.HasHoldingBrake))
                {
                    var brakeDSParas = GetHoldingBrakeDSParameterTypeList(MotorBrakeFilterEnum.HoldingBrake);
                    if (brakeDSParas != null)
                    {
                        list.AddRange(brakeDSParas);
                        motorbrakeType = $"{orderCode}-brake";
                    }
                }

                // Temperature entries are appended last; the list keeps the order of the calls
                // above.
                List<DSParameterType> sensorList = GetTemperatureDSParameterTypeList();
                if (sensorList != null)
                {
                    list.AddRange(sensorList);
                }

                GroupedManualInputDataViewModel mifiInput = GroupedManualInputs.FirstOrDefault(g => g.Group == ManualDataSheetItemGroup.MiFiCurve);
                // Defaults to false when there is no MiFi group. Otherwise it is the inverse of
                // the automatic-generation flag, matching how InitResetGroupedManualInputs sets
                // that flag from IsManualMFiInput.
                bool isManualMFiInput = false;
                if (mifiInput != null)
                {
                    if (mifiInput is MiFiInputViewModel miFiInput)
                    {
                        isManualMFiInput = !miFiInput.AutomaticGenerateMiFiCurve;
                    }
                }

                // IsManualInput and IsAc are always true here; the construction type comes from
                // the constructor.
                selDMMotorType = new DMMotorType()
                {
                    IsManualInput = true,
                    IsManualMFiInput = isManualMFiInput,
                    DatabaseType = new DSMotorType()
                    {
                        OrderCode = orderCode,
                        ElectricMotorType = electricMotorType,
                        VendorName = vendorName,
                        IsAc = true,
                        ConstructType = constrType,
                        MotorbrakeType = motorbrakeType,
                    }
                };

                selDMMotorType.DatabaseParameters = list;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing named entry, is shown in a message box owned
                // by the main window, and the method then returns false with a null motor.
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }
            selDMMotorType = null;
            return false;
        }
        #endregion
    }
}
