/*
 * Computes a drive module's power loss as the sum of a constant part, an infeed part scaled by
 * nominal infeed power, and an axis part scaled by nominal axis current. CraetePowerLoss reads
 * these coefficients from the drive type and the data sheet's infeed and axis parameter sets. It
 * turns a four-column axis table into AxisPowerLossConfig rows and records in axisPartUsages which
 * optional columns hold data. GetPowerLoss then adds the parts, choosing one axis row that fits
 * the given supply type, supply voltage and PWM frequency. No object is returned unless the
 * constant part was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class CabinetPowerLoss
    {                
        /// <summary>
        /// Stays null until an axis table is read; AxisPart hands out this same list.
        /// </summary>
        private List<AxisPowerLossConfig> axisPart = null;
        /// <summary>
        /// Indices 0 to 2 back UsesSupplyVoltage, UsesSupplyType and UsesPwm; index 3 marks the
        /// power-loss column.
        /// </summary>
        private bool[] axisPartUsages = new bool[4];

        /// <summary>
        /// GetPowerLoss casts MainSupplyType values to this enum by number, and table text is
        /// parsed into it; NotImportant on a row accepts any requested supply.
        /// </summary>
        public enum CurrentConfigSupply
        {
            NotImportant = -1,
            Dc = 1,
            Ac1p = 2,
            Ac3p = 4
        }
        public class AxisPowerLossConfig
        {                        
            /// <summary>
            /// With the default NotImportant, rows built without a supply-type column pass the
            /// supply filter.
            /// </summary>
            public AxisPowerLossConfig() 
            {
                SupplyType = CurrentConfigSupply.NotImportant;  
            }
            
            public MDDouble SupplyVoltage { get; set; }
            public CurrentConfigSupply SupplyType { get; set; }
            public MDDouble PwmFrequency { get; set; }
            public MDDouble PowerLoss { get; set; }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder("Config: ");
                if (this.SupplyVoltage != null) sb.Append("SupplyVoltage ").Append(SupplyVoltage).Append(" / ");
                if (this.SupplyType != CurrentConfigSupply.NotImportant) sb.Append("SupplyType ").Append(SupplyType).Append(" / ");
                if (this.PwmFrequency != null) sb.Append("PWM Freq: ").Append(PwmFrequency).Append(" / ");
                if (this.PowerLoss != null) sb.Append("PowerLoss ").Append(PowerLoss).Append(" [W/A]");
                return sb.ToString();
            }
        }

        public CabinetPowerLoss()
        {
            
            axisPartUsages[0] = false;
            axisPartUsages[1] = false;
            axisPartUsages[2] = false;
        }
        /// <summary>
        /// Returns null when the constant part is missing, or when the axis table does not have
        /// four columns or its filled columns differ in length.
        /// </summary>
        public static CabinetPowerLoss CraetePowerLoss(DriveModuleModel mod, DriveType t, DrivesDataSheet ds)
        {
            CabinetPowerLoss res = new CabinetPowerLoss();
            // Only the three-phase AC value of the tuple is kept.
            DriveTuple<MDDouble> ppl = DriveModuleModel.GetMDDoubleParam(t, DriveDataNameType.PowerLossConstant);

            if (ppl != null) { res.ConstantPart = ppl[MainSupplyType.PHASE_3_AC]; }

            if (mod.isPowerSupply)
            {
                DriveParameterType[] LT_parameters = null;
                if (!string.IsNullOrEmpty(t.InfeedModule))
                {
                    // Takes the first infeed set whose type equals InfeedModule; with no match,
                    // null parameters are passed on.
                    LT_parameters = (from set in ds.Parametersets.InfeedParameterset where set.InfeedType == t.InfeedModule select set.Parameter).FirstOrDefault();
                }

                // Despite its name, this tuple holds the InfeedPowerLoss coefficient; again only
                // the three-phase AC value is kept.
                DriveTuple<MDDouble> LineVoltage = DriveModuleModel.GetMDDoubleParam(LT_parameters, DriveDataNameType.InfeedPowerLoss);
                if (LineVoltage != null) { res.InfeedPart = LineVoltage[MainSupplyType.PHASE_3_AC]; }
            }

            if (mod.isAxisModule)
            {
                DriveParameterType[] LT_parameters = null;
                DriveParameterType Gain = null;
                if (!string.IsNullOrEmpty(t.AxisModule))
                {
                    LT_parameters = (from set in ds.Parametersets.AxisParameterset where set.AxisType == t.AxisModule select set.Parameter).FirstOrDefault();
                    if (LT_parameters != null)
                    {
                        Gain = (from parameter in LT_parameters where parameter.Name == DriveDataNameType.AxisPowerLoss select parameter).FirstOrDefault();
                    }
                }

                if (Gain != null)
                {
                    res.axisPart = new List<AxisPowerLossConfig>();
                                        
                    int numberOfDimensions = 4;

                    // The columns are supply voltage, supply type, PWM frequency and power loss. A
                    // wrong count returns null and discards the constant and infeed parts already
                    // read.
                    if(Gain.DataTable.Length != numberOfDimensions) { return null; }

                    //all tables must have the same length
                    int numPointsPerTable = -1;
                    // Empty columns neither set their usage flag nor constrain the length. For
                    // example, lengths 3, 0, 3, 3 give three rows and flags true, false, true,
                    // true. If every column is empty, the count stays -1 and no rows are built.
                    for(int dim = 0; dim < numberOfDimensions; dim++)
                    {
                        if(Gain.DataTable[dim].HasNoData) { continue; }
                        if(numPointsPerTable == -1) { numPointsPerTable = Gain.DataTable[dim].item.Length; }
                        if(numPointsPerTable != Gain.DataTable[dim].item.Length)
                        {
                            return null;
                        }
                        res.axisPartUsages[dim] = true;
                    }

                    // tableIndex is reset for each row and advanced after every column, so each
                    // column keeps its fixed position whether or not it is used.
                    int tableIndex = 0;

                    double[] SupplyVoltageData = null;
                    double[] PwmFrequencyData = null;
                    double[] PowerLossData = null;

                    for (int i = 0; i < numPointsPerTable; i++)
                    {
                        AxisPowerLossConfig Constants = new AxisPowerLossConfig();
                        tableIndex = 0;
                        if(res.UsesSupplyVoltage) {
                            // The double conversion of the column is done once and reused for
                            // every row.
                            if (SupplyVoltageData == null) { SupplyVoltageData = Gain.DataTable[tableIndex].itemAsDouble; }
                            Constants.SupplyVoltage = new MDDouble(SupplyVoltageData[i], new VoltageUnit());
                        }
                        tableIndex++;

                        if(res.UsesSupplyType) {                            
                            // The cell text is parsed per row; for example, "4" becomes Ac3p.
                            Constants.SupplyType = (CurrentConfigSupply)int.Parse(Gain.DataTable[tableIndex].item[i]);
                           
                        }
                        tableIndex++;

                        if(res.UsesPwm)
                        {
                            if (PwmFrequencyData == null) { PwmFrequencyData = Gain.DataTable[tableIndex].itemAsDouble; }
                            Constants.PwmFrequency = new MDDouble(PwmFrequencyData[i], new FrequencyUnit());
                        }
                        tableIndex++;

                        if(PowerLossData==null) { PowerLossData = Gain.DataTable[tableIndex].itemAsDouble; }
                        // Watts per ampere equal volts, so VoltageUnit gives a coefficient that
                        // becomes a power when GetPowerLoss multiplies it by a current.
                        Constants.PowerLoss = new MDDouble(PowerLossData[i], new VoltageUnit());
                                                
                        res.axisPart.Add(Constants);
                    }
                }
            }

            // An object without a constant part is never returned, even when infeed and axis data
            // exist.
            if (res.ConstantPart != null) { return res; }
            return null;
        }


        public MDDouble ConstantPart { get; private set; }
        public MDDouble InfeedPart { get; private set; }
        public IList<AxisPowerLossConfig> AxisPart { get { return axisPart; } }
        public bool UsesSupplyVoltage { get { return axisPartUsages[0]; } }
        public bool UsesSupplyType { get { return axisPartUsages[1]; } }
        public bool UsesPwm { get { return axisPartUsages[2]; } }

        /// <summary>
        /// Starts from 0 W and adds each part whose coefficient and input are both present.
        /// </summary>
        public MDDouble GetPowerLoss(MDDouble nomInfeedPower, MDDouble nomAxisCurrent, MainSupplyType supply = MainSupplyType.NONE, MDDouble umain = null, MDDouble freq = null)
        {
            MDDouble res = new MDDouble(0, new PowerUnit());

            //constant part
            if (ConstantPart != null) { res = res + ConstantPart; }

            //infeed part
            if (InfeedPart != null && nomInfeedPower != null) { res = res + (InfeedPart * nomInfeedPower); }

            //axis part
            if (AxisPart != null && AxisPart.Count() > 0 && nomAxisCurrent != null)
            {
                AxisPowerLossConfig match = null;
                // NONE maps to NotImportant. Since the filter rejects rows whose type differs from
                // this value, only rows with NotImportant remain when the supply type is used.
                CurrentConfigSupply sup = supply == MainSupplyType.NONE ? CurrentConfigSupply.NotImportant : (CurrentConfigSupply)supply;
                // A null umain or freq switches off its filter. Rows whose voltage is below umain
                // are dropped, and the PWM frequency must match exactly.
                var filtered = AxisPart.Where(x => {
                    if(UsesSupplyType && x.SupplyType != CurrentConfigSupply.NotImportant && x.SupplyType != sup) { return false; }
                    if(UsesSupplyVoltage && umain != null && (x.SupplyVoltage == null || umain.ValueInSI > x.SupplyVoltage.ValueInSI)) { return false; }
                    if(UsesPwm && freq != null) { if(x.PwmFrequency == null || freq.ValueInSI != x.PwmFrequency.ValueInSI) { return false; } }
                    return true;
                });
                if (filtered != null && filtered.Count() > 0)
                {
                    foreach (AxisPowerLossConfig current in filtered)
                    {
                        // When the voltage column is used, the row with the lowest voltage at or
                        // above umain wins; for example, rows of 230, 400 and 480 V with umain 400
                        // V give the 400 V row. Otherwise, the row with the highest power loss
                        // wins.
                        if (match == null || (!UsesSupplyVoltage && match.PowerLoss.ValueInSI < current.PowerLoss.ValueInSI) || (UsesSupplyVoltage && match.SupplyVoltage.ValueInSI > current.SupplyVoltage.ValueInSI)) { match = current; }
                    }
                }
                // For example, 2 W/A times 10 A adds 20 W.
                if (match != null) { res = res + (match.PowerLoss * nomAxisCurrent); }
            }

            return res;
        }
    }
}
