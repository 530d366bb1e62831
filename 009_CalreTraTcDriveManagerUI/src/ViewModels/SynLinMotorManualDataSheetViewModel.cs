/*
 * Builds the manual data-sheet rows for a synchronous linear motor in two groups. The basic group
 * holds vendor, order code and electrical, mechanical and thermal ratings. The holding-brake group
 * holds brake delay times and the brake-monitoring current. Each initialiser creates its group
 * collection only when it is still null, then ensures one row per DataNameType or
 * MotorDataNameTypeExtra key, so a repeated call reuses the same collection. Values come from the
 * motor's SynchronAcMotorDatabase entry as SI values, or from its DatabaseParameters through
 * GetInitDouble, but only for an entry of the SyncLin construction type. Any other input gets the
 * same keys with null text or 0.0.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SynLinMotorManualDataSheetViewModel : SynMotorManualDataSheetViewModel
    {
        /// <summary>
        /// Passes SyncLin as the construction type to the base constructor. The initialisers below
        /// compare an entry's ConstructType against this same value.
        /// </summary>
        public SynLinMotorManualDataSheetViewModel() : base(ConstrTypeType.SyncLin)
        {
        }

        /// <summary>
        /// Does not call the base initialiser, so every basic row of a linear motor is set up in
        /// this method, whichever branch runs.
        /// </summary>
        protected override void InitBasicDataSheetParaCol(DMMotorType initmotorType, bool raisedFromTakeOver)
        {
            // The collection is created only on the first call. Later calls ensure rows in the
            // existing collection instead of replacing it.
            if (synBasicDataSheetParaCol == null)
                synBasicDataSheetParaCol = new ManualDataSheetParameterCollection { Name = BasicInputGroupName, Fixed = true };

            // Used only for the thermal time constant, whose parameter value is taken as minutes.
            TimeUnit timeUnitModel = new TimeUnit(TimeUnit.TimeUnitEnum.min);

            // True when there is no motor type or the type has no synchronous database entry.
            // Either case sends control to the zero-value branch.
            bool init_empty = initmotorType == null || initmotorType.SynchronAcMotorDatabase == null;
            // An entry that exists but has a different construct type does not match this branch
            // and falls through to the empty branch, so its rows are ensured with empty values.
            if (!init_empty && initmotorType.SynchronAcMotorDatabase != null &&
                initmotorType.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncLin)
            {
                // Text rows pass a trailing 0, and the empty branch passes the same argument for
                // the same keys.
                synBasicDataSheetParaCol.EnsureTextItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Vendor.ToString(),
                        "Vendor",
                        initmotorType.SynchronAcMotorDatabase.VendorName,
                        0);
                // An order code that is null or empty falls back to the database type's
                // ElectricMotorType. For example, an empty OrderCode with ElectricMotorType "X"
                // shows "X". If DatabaseType is null, the null-conditional yields null, just as in
                // the empty branch.
                string orderCode = initmotorType.SynchronAcMotorDatabase.OrderCode;
                if(string.IsNullOrEmpty(orderCode))
                {
                    orderCode = initmotorType.DatabaseType?.ElectricMotorType;
                }
                synBasicDataSheetParaCol.EnsureTextItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.OrderCode.ToString(),
                        "Order code",
                        orderCode,
                        0);

                // Each database quantity is read through ValueInSI, with 0.0 when the quantity is
                // absent, so a missing field shows as zero instead of causing a null dereference.
                double f0 = initmotorType.SynchronAcMotorDatabase.ContinousStallTorqueForce != null ? initmotorType.SynchronAcMotorDatabase.ContinousStallTorqueForce.ValueInSI : 0.0;
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        MotorDataNameTypeExtra.F0.ToString(),
                        "Standstill force",
                        UnitType.FORCE,
                        f0);

                // Standstill current, like standstill force, is computed into a local first and
                // then ensured under its key.
                double standstillCurrent = initmotorType.SynchronAcMotorDatabase.ContinousStallCurrent != null ? initmotorType.SynchronAcMotorDatabase.ContinousStallCurrent.ValueInSI : 0.0;
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.I0rms.ToString(),
                        "Standstill current",
                        UnitType.CURRENT,
                        standstillCurrent);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Inrms.ToString(),
                        "Rated current",
                        UnitType.CURRENT,
                        initmotorType.SynchronAcMotorDatabase.RmsCurrent != null ? initmotorType.SynchronAcMotorDatabase.RmsCurrent.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Fpeak.ToString(),
                        "Peak force",
                        UnitType.FORCE,
                       initmotorType.SynchronAcMotorDatabase.PeakTorqueForce != null ? initmotorType.SynchronAcMotorDatabase.PeakTorqueForce.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Iprms.ToString(),
                        "Peak current",
                        UnitType.CURRENT,
                        initmotorType.SynchronAcMotorDatabase.PeakCurrent != null ? initmotorType.SynchronAcMotorDatabase.PeakCurrent.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Vmax.ToString(),
                        "Max. mechanical speed",
                        UnitType.VELOCITY,
                        initmotorType.SynchronAcMotorDatabase.MaxMechanicalSpeed != null ? initmotorType.SynchronAcMotorDatabase.MaxMechanicalSpeed.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Unrms.ToString(),
                        "Max. rated mains voltage",
                        UnitType.VOLTAGE,
                        initmotorType.SynchronAcMotorDatabase.NomRmsUmain != null ? initmotorType.SynchronAcMotorDatabase.NomRmsUmain.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Umaxrms.ToString(),
                        "Max. DC-Link voltage",
                        UnitType.VOLTAGE,
                       initmotorType.SynchronAcMotorDatabase.MaxDcLinkVoltage != null ? initmotorType.SynchronAcMotorDatabase.MaxDcLinkVoltage.ValueInSI : 0.0);

                // The voltage constant is stored as voltage per velocity, the linear counterpart
                // of a rotary back-EMF constant.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.kEMF.ToString(),
                        "Voltage constant",
                        UnitType.VOLTAGE_DIVIDED_BY_VELOCITY,
                        initmotorType.SynchronAcMotorDatabase.VoltageConstant != null ? initmotorType.SynchronAcMotorDatabase.VoltageConstant.ValueInSI : 0.0);

                // The pole pair distance is a length, so it uses the POSITION unit type.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.PolePairDist.ToString(),
                        "Pole pair distance",
                        UnitType.POSITION,
                        initmotorType.SynchronAcMotorDatabase.PolePairLength != null ? initmotorType.SynchronAcMotorDatabase.PolePairLength.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.R.ToString(),
                        "Winding resistance R Ph-Ph 20°C",
                        UnitType.RESISTANCE,
                        initmotorType.SynchronAcMotorDatabase.WindingResistancePh2Ph != null ? initmotorType.SynchronAcMotorDatabase.WindingResistancePh2Ph.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                       CalreTra.TcDriveBase.DataNameType.Lq.ToString(),
                       "Winding inductance L Ph-Ph 20°C",
                       UnitType.INDUCTANCE,
                       initmotorType.SynchronAcMotorDatabase.WindingInductancePh2Ph != null ? initmotorType.SynchronAcMotorDatabase.WindingInductancePh2Ph.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.CoilMass.ToString(),
                        "Motor coil mass",
                        UnitType.MASS,
                        initmotorType.SynchronAcMotorDatabase.CoilMass != null ? initmotorType.SynchronAcMotorDatabase.CoilMass.ValueInSI : 0.0);

                // The warning temperature comes from the database entry, while the shutdown
                // temperature below comes from DatabaseParameters through GetInitDouble. The two
                // temperature rows therefore draw on different sources.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.TMotorWarn.ToString(),
                        "Motor warning temperature",
                        UnitType.TEMPERATURE,
                        initmotorType.SynchronAcMotorDatabase.WarningTemerature != null ? initmotorType.SynchronAcMotorDatabase.WarningTemerature.ValueInSI : 0.0,
                        1);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.TMotorLimit.ToString(),
                        "Motor shut down temperature",
                        UnitType.TEMPERATURE,
                        GetInitDouble(DataNameType.TMotorLimit, initmotorType.DatabaseParameters),
                        1);

                // The GetInitDouble result is taken as minutes and converted to SI seconds; for
                // example, a parameter of 30 becomes 1800.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Mtc.ToString(),
                        "Motor thermal time constant",
                        UnitType.TIME,
                        timeUnitModel.ConvertToSI(GetInitDouble(DataNameType.Mtc, initmotorType.DatabaseParameters)));
                // The i²t time constant is passed as read, with no minute conversion, so its
                // parameter is taken to be in SI already.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Ti2t.ToString(),
                        "Time constant i²t",
                        UnitType.TIME,
                        GetInitDouble(DataNameType.Ti2t, initmotorType.DatabaseParameters),
                        1);
            }

            else
            {
                // Runs for no entry, or an entry of another construction type. Every key, label,
                // unit and trailing argument mirrors the filled branch, so the same rows exist
                // either way. A row added to one branch needs its twin here.
                synBasicDataSheetParaCol.EnsureTextItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Vendor.ToString(),
                        "Vendor",
                        null, 0);
                synBasicDataSheetParaCol.EnsureTextItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.OrderCode.ToString(),
                        "Order code",
                        null, 0);
                // The standstill force key comes from MotorDataNameTypeExtra rather than
                // DataNameType in both branches, so it must stay the same to match the existing
                // row.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        MotorDataNameTypeExtra.F0.ToString(),
                        "Standstill force",
                        UnitType.FORCE,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.I0rms.ToString(),
                        "Standstill current",
                        UnitType.CURRENT,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Inrms.ToString(),
                        "Rated current",
                        UnitType.CURRENT,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Fpeak.ToString(),
                        "Peak force",
                        UnitType.FORCE,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Iprms.ToString(),
                        "Peak current",
                        UnitType.CURRENT,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Vmax.ToString(),
                        "Max. mechanical speed",
                        UnitType.VELOCITY,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Unrms.ToString(),
                        "Max. rated mains voltage",
                        UnitType.VOLTAGE,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        CalreTra.TcDriveBase.DataNameType.Umaxrms.ToString(),
                        "Max. DC-Link voltage",
                        UnitType.VOLTAGE,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.kEMF.ToString(),
                        "Voltage constant",
                        UnitType.VOLTAGE_DIVIDED_BY_VELOCITY,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.PolePairDist.ToString(),
                        "Pole pair distance",
                        UnitType.POSITION,
                        0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.R.ToString(),
                        "Winding resistance R Ph-Ph 20°C",
                        UnitType.RESISTANCE,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                       DataNameType.Lq.ToString(),
                       "Winding inductance L Ph-Ph 20°C",
                       UnitType.INDUCTANCE,
                       0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.CoilMass.ToString(),
                        "Motor coil mass",
                        UnitType.MASS,
                        0.0);
                // The warning temperature, shutdown temperature and i²t rows keep the trailing 1
                // they carry in the filled branch.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.TMotorWarn.ToString(),
                        "Motor warning temperature",
                        UnitType.TEMPERATURE,
                        0.0,
                        1);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.TMotorLimit.ToString(),
                        "Motor shut down temperature",
                        UnitType.TEMPERATURE,
                        0.0,
                        1);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Mtc.ToString(),
                        "Motor thermal time constant",
                        UnitType.TIME,
                        0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.Ti2t.ToString(),
                        "Time constant i²t",
                        UnitType.TIME,
                        0.0,
                        1);
            }
        }

        /// <summary>
        /// Unlike the basic group, this runs the inherited brake setup before adding the linear
        /// motor's three brake rows.
        /// </summary>
        protected override void InitHoldingBrakeDataSheetParaCol(DMMotorType initmotortype)
        {
            base.InitHoldingBrakeDataSheetParaCol(initmotortype);

            // The collection is created here only if it is still null after the base call.
            if (holdingBrakeDataSheetParaCol == null)
                holdingBrakeDataSheetParaCol = new ManualDataSheetParameterCollection { Name = HoldingBrakeGroupName, Fixed = true };

            // Uses the same SyncLin test as the basic group. A null type, a missing entry or
            // another construction type all skip to the zero defaults.
            if (initmotortype != null && initmotortype.SynchronAcMotorDatabase != null && initmotortype.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncLin)
            {
                // Both delay times are read from DatabaseParameters as they are, with no unit
                // conversion, unlike the thermal time constant.
                holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.TBrakeOff.ToString(),
                        "Release delay time",
                        UnitType.TIME,
                        GetInitDouble(DataNameType.TBrakeOff, initmotortype.DatabaseParameters),
                        0);
                holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.TBrakeOn.ToString(),
                        "Application delay time",
                        UnitType.TIME,
                        GetInitDouble(DataNameType.TBrakeOn, initmotortype.DatabaseParameters),
                        0);
                holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.IBrakeMin.ToString(),
                        "Min. motor brake current for brake monitoring",
                        UnitType.CURRENT,
                        GetInitDouble(DataNameType.IBrakeMin, initmotortype.DatabaseParameters),
                        1);

                // Returning here keeps the zero-default calls below from running for a SyncLin
                // entry.
                return; 
            }

            // The same three keys with 0.0 are ensured, so the brake group has the same rows
            // whether or not database values were found.
            holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(
                        DataNameType.TBrakeOff.ToString(),
                        "Release delay time",
                        UnitType.TIME,
                        0.0,
                        0);
            holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(
                    DataNameType.TBrakeOn.ToString(),
                    "Application delay time",
                    UnitType.TIME,
                    0.0,
                    0);
            holdingBrakeDataSheetParaCol.EnsureDoubleItemWrapper(
                    DataNameType.IBrakeMin.ToString(),
                    "Min. motor brake current for brake monitoring",
                    UnitType.CURRENT,
                    0.0,
                    1);

        }
    }
}
