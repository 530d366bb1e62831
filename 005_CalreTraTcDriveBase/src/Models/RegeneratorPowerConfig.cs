/*
 * Reads a regenerator's nominal power table from the RegeneratorNominalPower parameter and picks
 * power values for a given supply type, mains voltage and cooling. The factory turns the four-row
 * data table into one PowerConfig per column and records in usages which rows carry data.
 * GetPossiblePower filters those configs, treating an unused row or an unspecified argument as
 * matching anything. GetPower returns the first match. Configs are filled only by the factory, so
 * the deferred LINQ queries give the same result each time they are enumerated.
 */
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    public class RegeneratorPowerConfig
    {
        /// <summary>
        /// One column of the table; fields of unused rows keep null or NotImportant, and ToString
        /// leaves them out.
        /// </summary>
        private class PowerConfig
        {
            public PowerConfig()
            {
                SupplyType = AxisCurrentConfig.CurrentConfig.CurrentConfigSupply.NotImportant;
                Cooling = AxisCurrentConfig.CurrentConfig.CurrentCooling.NotImportant;
            }

            public MDDouble SupplyVoltage { get; set; }
            public AxisCurrentConfig.CurrentConfig.CurrentConfigSupply SupplyType { get; set; }
            public AxisCurrentConfig.CurrentConfig.CurrentCooling Cooling { get; set; }
            public MDDouble Power { get; set; }

            public override string ToString()
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("Config: ");

                if (this.SupplyVoltage != null)
                {
                    sb.Append("SupplyVoltage ").Append(this.SupplyVoltage).Append(" / ");
                }
                if (this.SupplyType != AxisCurrentConfig.CurrentConfig.CurrentConfigSupply.NotImportant)
                {
                    sb.Append("SupplyType ").Append(this.SupplyType).Append(" / ");
                }
                if (this.Cooling != AxisCurrentConfig.CurrentConfig.CurrentCooling.NotImportant)
                {
                    sb.Append("Cooling ").Append(this.Cooling).Append(" / ");
                }
                if (this.Power != null)
                {
                    sb.Append("Power ").Append(this.Power);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// One flag per table row: 0 supply voltage, 1 supply type, 2 cooling, 3 power; only the
        /// first three have properties.
        /// </summary>
        private bool[] usages = new bool[4]; // 4 - the data model changes, we need to adapt!
        private List<PowerConfig> configs = new List<PowerConfig>();
        private RegeneratorPowerConfig() { }

        public static RegeneratorPowerConfig CreateRegeneratorPowerConfig(DriveParameterType[] param)
        {
            RegeneratorPowerConfig cc = new RegeneratorPowerConfig();
            if (param == null)
            {
                return null;
            }

            var parameterType = param.Where(type => type.Name == DriveDataNameType.RegeneratorNominalPower).FirstOrDefault();
            // Any table without exactly four rows is rejected.
            if (parameterType == null || parameterType.DataTable == null || parameterType.DataTable.Length != 4)
            {
                return null;
            }

            int entries = -1;
            for (int ndx = 0; ndx < 4; ndx++)
            {
                // only add to usages if parameter is available in LibDriveData
                if (!parameterType.DataTable[ndx].HasNoData)
                {
                    // entries takes the item count of the first row with data, and every later row
                    // with data must match it.
                    if (entries == -1)
                    {
                        entries = parameterType.DataTable[ndx].item.Length;
                    }

                    // different amount of entries - data not valid
                    if (entries != parameterType.DataTable[ndx].item.Length)
                    {
                        return null;
                    }

                    cc.usages[ndx] = true;
                }
            }

            if (entries == -1)
            {
                // REGEN_CONFIGURATION not parametrized in LibDriveData?
                return null;
            }

            // for each entry: if type is active, fetch value
            int localNdx = 0;
            double[] supplyVoltageArr = null;
            double[] powerArr = null;
            // Column i of each active row becomes config i; e.g. rows of three items give three
            // configs in column order.
            for (int i = 0; i < entries; i++)
            {
                PowerConfig newEntry = new PowerConfig();

                // localNdx steps through rows 0 to 3 in the same order as usages, whether or not a
                // row is used.
                localNdx = 0;
                if (cc.UsesGridMainsVoltage)
                {
                    if (supplyVoltageArr == null)
                    {
                        supplyVoltageArr = parameterType.DataTable[localNdx].itemAsDouble;
                    }
                    newEntry.SupplyVoltage = new MDDouble(supplyVoltageArr[i], new VoltageUnit());
                }

                localNdx++;
                if (cc.UsesGridMainsSupply)
                {
                    // The text is parsed as an int and cast to the enum; int.Parse throws on
                    // non-numeric text.
                    newEntry.SupplyType = (AxisCurrentConfig.CurrentConfig.CurrentConfigSupply)int.Parse(parameterType.DataTable[localNdx].item[i]);
                }

                localNdx++;
                if (cc.UsesCoolingType)
                {
                    newEntry.Cooling = (AxisCurrentConfig.CurrentConfig.CurrentCooling)int.Parse(parameterType.DataTable[localNdx].item[i]);
                }

                localNdx++;
                // The power row is read for every entry regardless of usages[3].
                if (powerArr == null)
                {
                    powerArr = parameterType.DataTable[localNdx].itemAsDouble;
                }
                newEntry.Power = new MDDouble(powerArr[i], new PowerUnit());

                cc.configs.Add(newEntry);
            }

            return cc;
        }

        public bool UsesGridMainsVoltage => usages[0];
        public bool UsesGridMainsSupply => usages[1];
        public bool UsesCoolingType => usages[2];

        public MDDouble GetPower(MainSupplyType t = MainSupplyType.NONE, MDDouble umain = null, MotorAddCoolingDefinition? cooling = null)
        {
            // Returns the first of the possible powers, or null when nothing matches.
            var possiblePower = GetPossiblePower(t, umain, cooling);
            if (possiblePower == null)
            {
                return null;
            }
            return possiblePower.FirstOrDefault();
        }

        public IList<MDDouble> GetPossiblePower(MainSupplyType t = MainSupplyType.NONE, MDDouble umain = null, MotorAddCoolingDefinition? cooling = null)
        {
            AxisCurrentConfig.CurrentConfig.CurrentConfigSupply sup = AxisCurrentConfig.CurrentConfig.CurrentConfigSupply.NotImportant;
            if (t != MainSupplyType.NONE)
            {
                // Cast by numeric value, so MainSupplyType and CurrentConfigSupply must use the
                // same numbers for the same supply.
                sup = (AxisCurrentConfig.CurrentConfig.CurrentConfigSupply)t;
            }
            AxisCurrentConfig.CurrentConfig.CurrentCooling cool = AxisCurrentConfig.CurrentConfig.CurrentCooling.NotImportant;
            // Cooling values other than the three listed leave cool at NotImportant, which matches
            // any config.
            if (cooling.HasValue)
            {
                switch (cooling.Value)
                {
                    case MotorAddCoolingDefinition.Item0SurfaceCooling:
                        cool = AxisCurrentConfig.CurrentConfig.CurrentCooling.Convection;
                        break;
                    case MotorAddCoolingDefinition.Item1FanCooling:
                        cool = AxisCurrentConfig.CurrentConfig.CurrentCooling.FanCooling;
                        break;
                    case MotorAddCoolingDefinition.Item2WaterCooling:
                        cool = AxisCurrentConfig.CurrentConfig.CurrentCooling.WaterCooling;
                        break;
                }
            }

            // A config passes if each used row matches: supply type equal or unspecified, cooling
            // equal or unspecified, and config voltage at least umain. A null or negative umain
            // accepts any voltage. E.g. with configs at 400 V and 480 V, a umain of 420 V keeps
            // only the 480 V config.
            var applicableConfigs = configs.Where(x =>
                (!UsesGridMainsSupply || sup == AxisCurrentConfig.CurrentConfig.CurrentConfigSupply.NotImportant || x.SupplyType == sup) &&
                (
                    !UsesGridMainsVoltage || umain == null ||
                    (umain != null && umain.ValueInSI < 0.0) ||
                    (umain != null && x.SupplyVoltage != null && umain.ValueInSI <= x.SupplyVoltage.ValueInSI)
                ) &&
                (!UsesCoolingType || cool == AxisCurrentConfig.CurrentConfig.CurrentCooling.NotImportant || cool == x.Cooling)
            );

            // Each Count() and foreach re-runs the deferred filter over configs.
            if (applicableConfigs == null || applicableConfigs.Count() == 0)
            {
                if (UsesGridMainsVoltage && umain != null && umain.ValueInSI > 0)
                {
                    applicableConfigs = configs.Where(x =>
                        (!UsesGridMainsSupply || sup == AxisCurrentConfig.CurrentConfig.CurrentConfigSupply.NotImportant || x.SupplyType == sup) &&
                        (
                            !UsesGridMainsVoltage || umain == null ||
                            (umain != null && umain.ValueInSI < 0.0)
                        ) &&
                        (!UsesCoolingType || cool == AxisCurrentConfig.CurrentConfig.CurrentCooling.NotImportant || cool == x.Cooling)
                    );
                }
            }

            if (applicableConfigs != null && applicableConfigs.Count() > 0)
            {
                MDDouble MaxVoltage = null;
                MDDouble MinVoltage = null;
                // Finds the lowest and highest supply voltage among the matches; when the voltage
                // row is unused, SupplyVoltage is null, so both stay null.
                foreach (var cfg in applicableConfigs)
                {
                    if (!UsesGridMainsVoltage)
                    {
                        MinVoltage = cfg.SupplyVoltage;
                    }
                    else
                    {
                        // ValueInSI is read without a null check; when the voltage row is used,
                        // the factory set a voltage on every config.
                        MinVoltage = (MinVoltage != null && MinVoltage.ValueInSI < cfg.SupplyVoltage.ValueInSI) ? MinVoltage : cfg.SupplyVoltage;
                    }

                    if (!UsesGridMainsVoltage)
                    {
                        MaxVoltage = cfg.SupplyVoltage;
                    }
                    else
                    {
                        MaxVoltage = (MaxVoltage != null && MaxVoltage.ValueInSI > cfg.SupplyVoltage.ValueInSI) ? MaxVoltage : cfg.SupplyVoltage;
                    }
                }

                IEnumerable<MDDouble> power = null;
                if (UsesGridMainsVoltage && umain != null && umain.ValueInSI > double.Epsilon && MaxVoltage != null && umain.ValueInSI > MaxVoltage.ValueInSI)
                {
                    //voltage too high, take the maximum
                    power = applicableConfigs.Where(x => MaxVoltage == null || (x.SupplyVoltage != null && x.SupplyVoltage.ValueInSI == MaxVoltage.ValueInSI)).Select(x => x.Power);
                }
                else
                {
                    // Takes the powers of every match at the lowest voltage; with MinVoltage null,
                    // every match is returned. E.g. with umain null and configs at 400 V, 480 V
                    // and 400 V fan-cooled, both 400 V powers come back in table order.
                    power = applicableConfigs.Where(x => MinVoltage == null || (x.SupplyVoltage != null && x.SupplyVoltage.ValueInSI == MinVoltage.ValueInSI)).Select(x => x.Power);
                }

                if (power != null && power.Count() > 0)
                {
                    return power.ToList();
                }
            }
            return null;
        }
    }
}
