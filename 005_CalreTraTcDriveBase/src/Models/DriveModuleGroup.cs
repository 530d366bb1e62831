/*
 * Models a group of drive modules that share one mains supply and one DC link, and answers
 * questions about the group as a whole by folding over its members. Modules sit in two lists, axes
 * and other devices, and every aggregate walks the axis list first, then the device list, mostly
 * through one shared fold helper. The group's own supply type is handed to each module's lookups,
 * so changing InfeedMainsSupply changes every derived current, power, voltage and efficiency.
 * Currents, powers, capacitance and channel counts are summed; limits every module must meet take
 * a minimum or maximum; flag sets are combined with bitwise AND or OR. Nothing is cached: each
 * property recomputes from the current lists on every read.
 */
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Implements IDriveModule so a whole group can be queried the same way as a single module.
    /// </summary>
    public class DriveModuleGroup : IDriveModule
    {
        /// <summary>
        /// Axis modules are the only ones that can receive a per-module nominal current in
        /// GetCabinetPowerLoss; the device list never does.
        /// </summary>
        private List<DriveModule> axisModuleList;
        private List<DriveModule> devicesModuleList;

        /// <summary>
        /// A null argument gets a default: 400 V supply, 830 V chopper threshold and 0 capacitance.
        /// Objects that are passed in are stored as given. The brake resistance connection always
        /// starts as INTERNAL.
        /// </summary>
        public DriveModuleGroup(MainSupplyType supply = MainSupplyType.PHASE_3_AC, MDDouble supplyVoltage = null, MDDouble chopperThresholdVoltage = null, MDDouble additionalCapacitance = null)
        {
            axisModuleList = new List<DriveModule>();
            devicesModuleList = new List<DriveModule>();

            InfeedMainsSupply = supply;
            InfeedMainsSupplyVoltage = supplyVoltage == null ? new MDDouble(400, new VoltageUnit()) : supplyVoltage;
            ChopperThresholdVoltage = chopperThresholdVoltage == null ? new MDDouble(830, new VoltageUnit()) : chopperThresholdVoltage;
            AdditionalCapacitance = additionalCapacitance == null ? new MDDouble(0, new CapacitanceUnit()) : additionalCapacitance;

            BrakeResistanceConnection = BrakeResistanceOption.INTERNAL;
        }

        #region Drive Group Properties

        /// <summary>
        /// The setter replaces the list reference. A null list makes every aggregate throw on its
        /// first foreach.
        /// </summary>
        public List<DriveModule> AxisList
        {
            get
            {
                return axisModuleList;
            }
            set
            {
                axisModuleList = value;
            }
        }
        public List<DriveModule> DeviceList
        {
            get
            {
                return devicesModuleList;
            }
            set
            {
                devicesModuleList = value;
            }

        }

        /// <summary>
        /// Returns true as soon as one module's type shares any bit with t. If t combines several
        /// flags, one shared bit is enough. An empty group returns false.
        /// </summary>
        public bool isType(DriveFunctionType t)
        {

            foreach (DriveModule d in axisModuleList)
            {
                if ((d.Model.Type & t).Value > 0)
                    return true;
            }
            foreach (DriveModule d in devicesModuleList)
            {
                if ((d.Model.Type & t).Value > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Left fold over axis modules, then device modules: func gets the running value and the
        /// next module and returns the new value. For an empty group, initValue comes back
        /// unchanged.
        /// </summary>
        private T foreachSumation<T>(T initValue, Func<T, DriveModule, T> func)
        {
            T sum = initValue;
            foreach (DriveModule d in axisModuleList)
            {
                sum = func(sum, d);
            }
            foreach (DriveModule d in devicesModuleList)
            {
                sum = func(sum, d);
            }
            return sum;
        }
        /// <summary>
        /// Calls func once per module in the same axis-then-device order and ignores its bool
        /// result.
        /// </summary>
        private void foreachSet<T>(T value, Func<T, DriveModule, bool> func)
        {
            foreach (DriveModule d in axisModuleList)
            {
                func(value, d);
            }
            foreach (DriveModule d in devicesModuleList)
            {
                func(value, d);
            }
        }


        #endregion

        #region Drive Infeed Properties

        /// <summary>
        /// DC supply passes straight through. AC values are treated as RMS and converted to peak:
        /// 400 V × √2 ≈ 565.7 V. NONE and any other value give 0 V.
        /// </summary>
        public MDDouble InfeedDCLinkVoltage
        {
            get
            {
                switch (InfeedMainsSupply)
                {
                    case MainSupplyType.PHASE_1_DC:
                        return InfeedMainsSupplyVoltage;
                    case MainSupplyType.PHASE_1_AC:
                    case MainSupplyType.PHASE_3_AC:
                        return InfeedMainsSupplyVoltage * Math.Sqrt(2);
                    default:
                    case MainSupplyType.NONE:
                        return new MDDouble(0, new VoltageUnit());
                }
            }
        }
        /// <summary>
        /// Selector passed into almost every module lookup and power formula below.
        /// </summary>
        public MainSupplyType InfeedMainsSupply { get; set; }
        public MDDouble InfeedMainsSupplyVoltage { get; set; }

        public MDDouble AdditionalCapacitance { get; set; }
        /// <summary>
        /// Energy the capacitors can take while rising from the DC link voltage to the chopper
        /// threshold. With defaults and 1 mF total: 0.5 × (830² − 565.7²) × 0.001 = 0.5 × 368900 ×
        /// 0.001 ≈ 184.5 J. Capacitance already includes AdditionalCapacitance.
        /// </summary>
        public MDDouble CapacitanceStorableEnergy
        {
            get
            {
                // W = 0,5*(Umax^2-Umin^2)*(C+Cext)
                return new MDDouble(0.5 * ((ChopperThresholdVoltage.ValueInSI * ChopperThresholdVoltage.ValueInSI) - (InfeedDCLinkVoltage.ValueInSI * InfeedDCLinkVoltage.ValueInSI)) * Capacitance.ValueInSI, new EnergyUnit());
            }
        }
        /// <summary>
        /// Upper voltage in CapacitanceStorableEnergy, also passed to every brake resistor's
        /// peak-power calculation.
        /// </summary>
        public MDDouble ChopperThresholdVoltage { get; set; }

        /// <summary>
        /// Flags tested by the bleeder aggregates. INTERNALEXTERNAL turns on both the internal and
        /// the external branch.
        /// </summary>
        public BrakeResistanceOption BrakeResistanceConnection { get; set; }

        /// <summary>
        /// Sums each module's loss, starting from 0 W. An axis module gets a nominal current only
        /// if nomDeviceCurrent has an entry keyed by that module; otherwise null is passed. If any
        /// module returns null, the whole result is null and the remaining modules are skipped.
        /// </summary>
        public MDDouble GetCabinetPowerLoss(MDDouble nomInfeedPower, Dictionary<DriveModule, double> nomDeviceCurrent = null)
        {

            MDDouble output = new MDDouble(0, new PowerUnit());
            foreach (DriveModule d in axisModuleList)
            {
                MDDouble nomCurrent = null;
                if (nomDeviceCurrent != null)
                {
                    double val = 0;
                    if (nomDeviceCurrent.TryGetValue(d, out val))
                        nomCurrent = new MDDouble(val, new CurrentUnit());
                }
                MDDouble v = d.GetCabinetPowerLoss(nomInfeedPower, nomCurrent, InfeedMainsSupply, InfeedMainsSupplyVoltage);
                if (v == null)
                    return null;
                output += v;
            }
            foreach (DriveModule d in devicesModuleList)
            {

                MDDouble v = d.GetCabinetPowerLoss(nomInfeedPower, null, InfeedMainsSupply, InfeedMainsSupplyVoltage);
                if (v == null)
                    return null;
                output += v;
            }
            return output;
        }

        #endregion

        #region All Drive Module Properties

        /// <summary>
        /// OR of all module types; an empty group yields the zero-valued type.
        /// </summary>
        public DriveFunctionType Type
        {
            get
            {
                return foreachSumation<DriveFunctionType>(DriveFunctionType.FromValue(0), (a, b) => a | b.Model.Type);
            }
        }
        /// <summary>
        /// This and the following flags ask whether any single module has the function; they do not
        /// read the group's Type property.
        /// </summary>
        public bool isPowerSupply
        {
            get
            {
                return isType(DriveFunctionType.POWER_SUPPLY_FUNCTION);
            }
        }
        public bool isCapacitance
        {
            get
            {
                return isType(DriveFunctionType.CAPACITANCE_FUNCTION);
            }
        }
        public bool isAxisModule
        {
            get
            {
                return isType(DriveFunctionType.AXIS_FUNCTION);
            }
        }
        public bool isChopper
        {
            get
            {
                return isType(DriveFunctionType.CHOPPER_FUNCTION);
            }
        }
        public bool isBrakingModule
        {
            get
            {
                return isType(DriveFunctionType.BRAKING_FUNCTION);
            }
        }
        public bool isRegenerator
        {
            get
            {
                return isType(DriveFunctionType.REGENERATOR_FUNCTION);
            }
        }

        #endregion

        #region Aggregated Properties of Power Supply's

        /// <summary>
        /// No isPowerSupply filter here: every module's InfeedModule is queried for the current
        /// supply type and its value added.
        /// </summary>
        public MDDouble InfeedContCurrent
        {
            get
            {
                return foreachSumation(new MDDouble(0, new CurrentUnit()), (a, b) => a + b.Model.InfeedModule.getContCurrent(InfeedMainsSupply));
            }
        }
        public MDDouble InfeedPeakCurrent
        {
            get
            {
                return foreachSumation(new MDDouble(0, new CurrentUnit()), (a, b) => a + b.Model.InfeedModule.getPeakCurrent(InfeedMainsSupply));
            }
        }
        /// <summary>
        /// Non-supply modules pass the running value through. With no power supply in the group,
        /// the result stays at Double.MaxValue.
        /// </summary>
        public MDDouble InfeedEfficiency
        {
            get
            {
                // => found minimal infeed efficiency from all infeed modules
                return new MDDouble(foreachSumation(Double.MaxValue, (a, b) => (b.Model.isPowerSupply) ? Math.Min(a, b.Model.InfeedModule.getEfficiency(InfeedMainsSupply).ValueInSI) : a), new ScaleUnit());
            }
        }
        /// <summary>
        /// Starts with all four supply flags and ANDs in each power supply's allowed set, leaving
        /// only supplies every unit accepts. With no power supply, all four flags remain.
        /// </summary>
        public MainSupplyType InfeedAllowedMainsSupply
        {
            get
            {

                return foreachSumation(MainSupplyType.NONE | MainSupplyType.PHASE_3_AC | MainSupplyType.PHASE_1_AC | MainSupplyType.PHASE_1_DC, (a, b) => (b.Model.isPowerSupply) ? a & b.Model.InfeedModule.getAllowedMainsSupply() : a);
            }
        }
        /// <summary>
        /// The group's minimum is the highest individual minimum; 0 V if there is no power supply.
        /// </summary>
        public MDDouble InfeedAllowedMinSupplyVoltage
        {
            get
            {

                return new MDDouble(foreachSumation(0.0, (a, b) => (b.Model.isPowerSupply) ? Math.Max(a, b.Model.InfeedModule.getAllowedMinSupplyVoltage(InfeedMainsSupply).ValueInSI) : a), new VoltageUnit());
            }
        }
        /// <summary>
        /// The group's maximum is the lowest individual maximum; Double.MaxValue if there is no
        /// power supply.
        /// </summary>
        public MDDouble InfeedAllowedMaxSupplyVoltage
        {
            get
            {

                return new MDDouble(foreachSumation(Double.MaxValue, (a, b) => (b.Model.isPowerSupply) ? Math.Min(a, b.Model.InfeedModule.getAllowedMaxSupplyVoltage(InfeedMainsSupply).ValueInSI) : a), new VoltageUnit());
            }
        }
        /// <summary>
        /// Three-phase uses P = √3 · U · I: 400 V and 10 A give ≈ 6928 W. DC and single-phase use U
        /// · I. The default branch multiplies by InfeedDCLinkVoltage, which is 0 V for every value
        /// not listed, so the result is 0 W.
        /// </summary>
        public MDDouble InfeedEffectivePower
        {
            get
            {
                switch (InfeedMainsSupply)
                {
                    case MainSupplyType.PHASE_1_DC:
                        return InfeedMainsSupplyVoltage * InfeedContCurrent;
                    case MainSupplyType.PHASE_1_AC:
                        return InfeedMainsSupplyVoltage * InfeedContCurrent;
                    case MainSupplyType.PHASE_3_AC:
                        return InfeedMainsSupplyVoltage * InfeedContCurrent * Math.Sqrt(3);
                    default:
                    case MainSupplyType.NONE:
                        return InfeedDCLinkVoltage * InfeedContCurrent;
                }
            }
        }
        /// <summary>
        /// Same formulas as InfeedEffectivePower, using the summed peak current instead of the
        /// continuous one.
        /// </summary>
        public MDDouble InfeedPeakPower
        {
            get
            {
                switch (InfeedMainsSupply)
                {
                    case MainSupplyType.PHASE_1_DC:
                        return InfeedMainsSupplyVoltage * InfeedPeakCurrent;
                    case MainSupplyType.PHASE_1_AC:
                        return InfeedMainsSupplyVoltage * InfeedPeakCurrent;
                    case MainSupplyType.PHASE_3_AC:
                        return InfeedMainsSupplyVoltage * InfeedPeakCurrent * Math.Sqrt(3);
                    default:
                    case MainSupplyType.NONE:
                        return InfeedDCLinkVoltage * InfeedPeakCurrent;
                }
            }
        }

        #endregion

        #region Aggregated Properties of Capacitances

        /// <summary>
        /// Sums every module's capacitance, then adds AdditionalCapacitance once. An empty group
        /// returns just AdditionalCapacitance.
        /// </summary>
        public MDDouble Capacitance
        {
            get
            {
                return foreachSumation(new MDDouble(0, new CapacitanceUnit()), (a, b) => a + b.Model.CapacitanceModule.getCapacitance(InfeedMainsSupply)) + AdditionalCapacitance;
            }
        }

        #endregion

        #region Aggregated Properties of Axis Modules

        /// <summary>
        /// Sums channel counts over every module's AxisModule in uint arithmetic.
        /// </summary>
        public uint AxisNrOfChannels
        {
            get
            {
                return foreachSumation<uint>(0, (a, b) => a + b.Model.AxisModule.NrOfChannels);
            }
        }

        #endregion

        #region Aggregated Properties of Chopper

        /// <summary>
        /// Sums continuous chopper power over all modules, with no isChopper filter.
        /// </summary>
        public MDDouble ChopperContPower
        {
            get
            {
                return foreachSumation(new MDDouble(0, new PowerUnit()), (a, b) => a + b.Model.ChopperModule.getContPower(InfeedMainsSupply));
            }
        }
        public MDDouble ChopperPeakPower
        {
            get
            {
                return foreachSumation(new MDDouble(0, new PowerUnit()), (a, b) => a + b.Model.ChopperModule.getPeakPower(InfeedMainsSupply));
            }
        }
        /// <summary>
        /// Non-choppers add 0, which never raises the maximum. With no chopper, the result is 0 V.
        /// </summary>
        public MDDouble ChopperMinThresholdVoltage
        {
            get
            {
                // highest minimal threshold of all chopper modules (the lowest voltage at which all choppers are working)
                return new MDDouble(foreachSumation(0.0, (a, b) => Math.Max(a, (b.Model.isChopper) ? b.Model.ChopperModule.getMinThresholdVoltage(InfeedMainsSupply).ValueInSI : 0)), new VoltageUnit());
            }
        }
        /// <summary>
        /// Non-choppers add Double.MaxValue, which never lowers the minimum. With no chopper, the
        /// result stays at Double.MaxValue.
        /// </summary>
        public MDDouble ChopperMaxThresholdVoltage
        {
            get
            {
                // lowest maximal threshold of all chopper modules
                return new MDDouble(foreachSumation(Double.MaxValue, (a, b) => Math.Min(a, (b.Model.isChopper) ? b.Model.ChopperModule.getMaxThresholdVoltage(InfeedMainsSupply).ValueInSI : double.MaxValue)), new VoltageUnit());
            }
        }
        /// <summary>
        /// Starting value and non-chopper value are both 1, so the result never exceeds 1 even if a
        /// module reports more.
        /// </summary>
        public MDDouble ChopperEfficiency
        {
            get
            {
                // => found minimal chopper efficiency from all chopper modules
                return new MDDouble(foreachSumation(1.0, (a, b) => Math.Min(a, (b.Model.isChopper) ? b.Model.ChopperModule.getEfficiency(InfeedMainsSupply).ValueInSI : 1)), new ScaleUnit());
            }
        }
        /// <summary>
        /// Intersects the options each module allows, skipping modules whose option is NONE. For
        /// example, INTERNAL|EXTERNAL and EXTERNAL give EXTERNAL. An empty group keeps all three
        /// options.
        /// </summary>
        public BrakeResistanceOption ChopperBrakeResistanceOption
        {
            get
            {
                BrakeResistanceOption defaultValue = BrakeResistanceOption.INTERNAL | BrakeResistanceOption.EXTERNAL | BrakeResistanceOption.INTERNALEXTERNAL;
                return foreachSumation(defaultValue, (a, b) => (b.Model.PossibleBrakingResistanceOption == BrakeResistanceOption.NONE) ? a : b.Model.PossibleBrakingResistanceOption & a);
            }
        }

        #endregion

        #region Aggregated Properties of Bleeder

        public MDDouble BleederResistance
        {
            get
            {
                // calculate a parallel circuit all bleeders are in parallel and a parallel circuit
                // does have more current through the lower resistance.
                // to get the greatest current lower resistance have to be chosen
                // so Bleeder Resistance seen by the chopper must be the smallest
                // The sum of the conductances (1 / R) starts at 0, so skipped resistors and
                // modules without one (0 Ω) leave it unchanged.
                double parallelInternalResistanceSub = 0;
                MDDouble outputBleederResistance = new MDDouble(0, new ResistanceUnit());
                // Internal conductances are collected only when the connection includes INTERNAL
                // or INTERNALEXTERNAL.
                if ((BrakeResistanceConnection & (BrakeResistanceOption.INTERNAL | BrakeResistanceOption.INTERNALEXTERNAL)) != 0)
                {
                    parallelInternalResistanceSub = foreachSumation(parallelInternalResistanceSub, (a, b) => a + ((b.Model.ResistanceModule.Resistance.ValueInSI != 0) ? 1 / b.Model.ResistanceModule.Resistance.ValueInSI : 0));



                }

                // Series sum of every internal resistance, computed whatever the connection flags
                // are. It is returned only if no conductance was collected at all.
                outputBleederResistance = foreachSumation(outputBleederResistance, (a, b) => a + b.Model.ResistanceModule.Resistance);

                // External conductances add to the same sum, so with INTERNALEXTERNAL the internal
                // and external resistors form one parallel set.
                if ((BrakeResistanceConnection & (BrakeResistanceOption.EXTERNAL | BrakeResistanceOption.INTERNALEXTERNAL)) != 0)
                {
                    // A module without an external resistor adds 0 to the sum of the
                    // conductances. This keeps it from changing the result.
                    parallelInternalResistanceSub = foreachSumation(parallelInternalResistanceSub, (a, b) => a + ((b.ExtBrakeResistance != null) ? 1 / b.ExtBrakeResistance.Resistance.ValueInSI : 0));
                }
                // A zero sum means no resistor contributed, so the fallback series sum is returned
                // instead of dividing by zero.
                if (parallelInternalResistanceSub == 0)
                    return outputBleederResistance;
                // One over the sum of the conductances: two 100 Ω resistors give 1 / 0.02 = 50 Ω.
                outputBleederResistance.ValueInSI = 1 / parallelInternalResistanceSub;
                return outputBleederResistance;
            }
        }
        /// <summary>
        /// Adds nominal powers rather than combining them like resistances, because every selected
        /// resistor can dissipate its own rating at the same time.
        /// </summary>
        public MDDouble BleederContPower
        {
            get
            {
                // Zero added for modules that have no external brake resistor.
                MDDouble nullPower = new MDDouble(0, new PowerUnit());
                MDDouble outputBleederPower = new MDDouble(0, new PowerUnit());
                if ((BrakeResistanceConnection & (BrakeResistanceOption.INTERNAL | BrakeResistanceOption.INTERNALEXTERNAL)) != 0)
                {
                    outputBleederPower = foreachSumation(outputBleederPower, (a, b) => a + (b.Model.ResistanceModule.NominalPower));

                }
                // With INTERNALEXTERNAL set, both branches run and the external powers are added
                // to the internal total.
                if ((BrakeResistanceConnection & (BrakeResistanceOption.EXTERNAL | BrakeResistanceOption.INTERNALEXTERNAL)) != 0)
                {
                    outputBleederPower = foreachSumation(outputBleederPower, (a, b) => a + ((b.ExtBrakeResistance != null) ? b.ExtBrakeResistance.NominalPower : nullPower));
                }
                return outputBleederPower;
            }
        }
        /// <summary>
        /// Follows the same internal and external selection as BleederContPower. Each resistor gets
        /// the duty cycle and the chopper threshold voltage; internal ones also get the supply
        /// type.
        /// </summary>
        public MDDouble getBleederPeakPower(double dutyCycle)
        {
            MDDouble nullPower = new MDDouble(0, new PowerUnit());
            MDDouble outputBleederPower = new MDDouble(0, new PowerUnit());
            if ((BrakeResistanceConnection & (BrakeResistanceOption.INTERNAL | BrakeResistanceOption.INTERNALEXTERNAL)) != 0)
            {
                outputBleederPower = foreachSumation(outputBleederPower, (a, b) => a + (b.Model.ResistanceModule.getPeakPower(InfeedMainsSupply, dutyCycle, ChopperThresholdVoltage.ValueInSI)));

            }
            if ((BrakeResistanceConnection & (BrakeResistanceOption.EXTERNAL | BrakeResistanceOption.INTERNALEXTERNAL)) != 0)
            {
                outputBleederPower = foreachSumation(outputBleederPower, (a, b) => a + ((b.ExtBrakeResistance != null) ? b.ExtBrakeResistance.getPeakPower(dutyCycle, ChopperThresholdVoltage.ValueInSI) : nullPower));
            }
            return outputBleederPower;
        }
        #endregion

        #region Aggregated Properties of Regenerator Modules

        /// <summary>
        /// Checks the voltage and supply type only against modules marked as regenerators. With
        /// none, it returns true. Once output is false, &amp;&amp; stops querying later modules.
        /// </summary>
        public bool RegeneratorIsAllowedMainsSupply(MDDouble voltage, MainSupplyType supplyType)
        {
            bool output = true;
            foreach (DriveModule d in axisModuleList)
            {
                if (d.isRegenerator)
                    output = output && d.RegeneratorIsAllowedMainsSupply(voltage, supplyType);
            }

            foreach (DriveModule d in devicesModuleList)
            {
                if (d.isRegenerator)
                    output = output && d.RegeneratorIsAllowedMainsSupply(voltage, supplyType);
            }
            return output;
        }
        /// <summary>
        /// Takes the maximum over every module's RegeneratorModule, with no isRegenerator filter.
        /// An empty group gives 0 V.
        /// </summary>
        public MDDouble MinimalSetableDCLinkVoltage
        {
            get
            {
                // => found maximal regenerating voltage from all regenerating modules
                return new MDDouble(foreachSumation(0.0, (a, b) => Math.Max(a, b.Model.RegeneratorModule.MinimalSetableDCLinkVoltage.ValueInSI)), new VoltageUnit());
            }
        }
        /// <summary>
        /// Non-regenerators pass the running value through. With no regenerator, the result stays
        /// at Double.MaxValue.
        /// </summary>
        public MDDouble MaximalSetableDCLinkVoltage
        {
            get
            {
                // => found minimal regenerating voltage from all regenerating modules (the miminial Voltage is found, where all regeneratoes are working)
                return new MDDouble(foreachSumation(Double.MaxValue, (a, b) => (b.Model.isRegenerator) ? Math.Min(a, b.Model.RegeneratorModule.MaximalSetableDCLinkVoltage.ValueInSI) : a), new VoltageUnit());
            }
        }
        #endregion

    }
}
