/*
 * Turns a drive parameter's current table into per-row operating points (supply voltage, supply
 * type, cooling, channel, PWM, current) and answers which current applies to a given set of
 * operating conditions. CreateAxisCurrentConfig validates the column layout, records which columns
 * carry data in usages, and builds one CurrentConfig per table row. GetPossibleCurrent filters
 * those rows by the caller's conditions and narrows them to one voltage, PWM and cooling level.
 * GetCurrent returns the largest current of that narrowed set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class AxisCurrentConfig
    {
        /// <summary>
        /// One table row; a property stays null, -1 or NotImportant when its column has no data.
        /// </summary>
        internal class CurrentConfig
        {
            public MDDouble SupplyVoltage { get; set; }
            /// <summary>
            /// Each member is a single bit and the table's integer codes are cast straight to it;
            /// NotImportant (0) acts as a wildcard in the filters.
            /// </summary>
            public enum CurrentConfigSupply
            {
                NotImportant    =0,
                Dc              =1<<0,
                Ac1p            =1<<1,
                Ac3p            =1<<2,
            }
            public CurrentConfigSupply SupplyType { get; set; }
            /// <summary>
            /// The numeric order Convection &lt; FanCooling &lt; WaterCooling is what
            /// smallestCooling uses to prefer the lowest cooling level.
            /// </summary>
            public enum CurrentCooling
            {
                NotImportant    =0,
                Convection      =1<<0,
                FanCooling      =1<<1,
                WaterCooling    =1<<2,
            }
            public CurrentCooling Cooling { get; set; }
            public int ChannelNr { get; set; }
            public MDDouble PWM { get; set; }
            public MDDouble Current { get; set; }

            /// <summary>
            /// -1 marks "no channel", matching the ChannelNr &gt;= 0 checks in ToString and the
            /// filters.
            /// </summary>
            public CurrentConfig()
            {
                ChannelNr = -1;
                SupplyType = CurrentConfigSupply.NotImportant;
                Cooling = CurrentCooling.NotImportant;
            }

            /// <summary>
            /// Lists only the parts that are set, so an empty row prints just "Config: ".
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder("Config: ");
                if (SupplyVoltage != null)
                {
                    sb.Append( "SupplyVoltage ").Append(SupplyVoltage).Append(" / ");
                }
                if (SupplyType != CurrentConfigSupply.NotImportant)
                {
                    sb.Append("SupplyType ").Append(SupplyType).Append(" / ");
                }
                if (Cooling != CurrentCooling.NotImportant)
                {
                    sb.Append("Cooling ").Append(Cooling).Append(" / ");
                }
                if (ChannelNr >= 0)
                {
                    sb.Append("Channel ").Append(ChannelNr).Append(" / ");
                }
                if (PWM != null)
                {
                    sb.Append("PWM ").Append(PWM).Append(" / ");
                }
                if (Current != null)
                {
                    sb.Append("Current ").Append(Current);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// One flag per table column in table order; a flag is true when that column has data, so
        /// the meaning of index 3 and up depends on HasChannelNrConfig.
        /// </summary>
        bool[] usages = new[] { false, false, false, false, false, false };
        List<CurrentConfig> configs = new List<CurrentConfig>();
        /// <summary>
        /// These datanames use the five-column layout with no channel column.
        /// </summary>
        static IReadOnlyList<DriveDataNameType> DatanameWithoutChannelNr = new List<DriveDataNameType>() { DriveDataNameType.AxisOverallContinuousCurrent, DriveDataNameType.AxisOverallPeakCurrent };
        /// <summary>
        /// Any other dataname makes CreateAxisCurrentConfig return null.
        /// </summary>
        static IReadOnlyList<DriveDataNameType> PossibleDatanames = new List<DriveDataNameType>() { DriveDataNameType.AxisContinuousCurrent, DriveDataNameType.AxisPeakCurrent, DriveDataNameType.AxisOverallContinuousCurrent, DriveDataNameType.AxisOverallPeakCurrent, DriveDataNameType.AxisMaxConfigContinuousCurrent };

        public bool HasChannelNrConfig { get; private set; }
        public bool UsesSupplyVoltage { get { return usages[0]; } }
        public bool UsesSupplyType { get { return usages[1]; } }
        public bool UsesCoolingType { get { return usages[2]; } }
        public bool UsesChannelNr { get { return HasChannelNrConfig && usages[3]; } }
        /// <summary>
        /// With a channel column the table is voltage, supply, cooling, channel, PWM, current, so
        /// PWM sits at index 4. Without it the order is voltage, supply, cooling, PWM, current, so
        /// PWM moves to index 3 and UsesChannelNr is false.
        /// </summary>
        public bool UsesPwm { get { return usages[HasChannelNrConfig ? 4 : 3]; } }

        private AxisCurrentConfig() { }

        /// <summary>
        /// Returns null on a null array, an unknown dataname, no matching parameter, a wrong column
        /// count, columns of unequal length or a table where no column has data.
        /// </summary>
        public static AxisCurrentConfig CreateAxisCurrentConfig(DriveParameterType[] param, DriveDataNameType dataname)
        {
            AxisCurrentConfig config = new AxisCurrentConfig();

            if (param == null || !PossibleDatanames.Contains(dataname)) { return null; }
            // Only the first parameter with this name is used.
            DriveParameterType drivetType = param.Where(type => type.Name == dataname).FirstOrDefault();
            if (drivetType == null) { return null; }

            config.HasChannelNrConfig = !DatanameWithoutChannelNr.Contains(dataname);

            // Six columns with a channel column, five without.
            int totalCount = config.HasChannelNrConfig ? 6 : 5;
            if (drivetType.DataTable.Length != totalCount)
            {
                return null;
            }

            // -1 means no data column seen yet; the first data column sets the row count that
            // every other data column must match.
            double count = -1;
            for (int i = 0; i < totalCount; i++)
            {
                if (!drivetType.DataTable[i].HasNoData)
                {
                    if (count == -1)
                    {
                        count = drivetType.DataTable[i].item.Length;
                    }
                    if (count != drivetType.DataTable[i].item.Length)
                    {
                        return null;
                    }
                    // Columns marked HasNoData keep their flag false and are skipped when rows are
                    // built.
                    config.usages[i] = true;
                }
            }

            if (count == -1) { return null; }

            // idx walks the columns in table order and is reset for every row, so each optional
            // column still advances it even when unused.
            int idx = 0;
            double[] voltage = null, pwm = null, current = null;
            for (int c = 0; c < count; c++)
            {
                CurrentConfig cc = new CurrentConfig();
                idx = 0;

                if (config.UsesSupplyVoltage)
                {
                    if (voltage == null)
                    {
                        // The double array is fetched once on the first row and reused for the
                        // rest; pwm and current follow the same pattern.
                        voltage = drivetType.DataTable[idx].itemAsDouble;
                    }
                    cc.SupplyVoltage = new MDDouble(voltage[c], new VoltageUnit());
                }
                ++idx;

                if (config.UsesSupplyType)
                {
                    // The cell text is parsed as an integer and cast to the flags enum, so a code
                    // of 2 becomes Ac1p.
                    cc.SupplyType = (CurrentConfig.CurrentConfigSupply)(int.Parse(drivetType.DataTable[idx].item[c]));
                }
                ++idx;

                if (config.UsesCoolingType)
                {
                    cc.Cooling = (CurrentConfig.CurrentCooling)(int.Parse(drivetType.DataTable[idx].item[c]));
                }
                ++idx;

                // Without a channel column idx is not advanced here, so PWM is read from column 3
                // instead of 4.
                if (config.HasChannelNrConfig)
                {
                    if (config.UsesChannelNr)
                    {
                        cc.ChannelNr = drivetType.DataTable[idx].itemAsInt[c];
                    }
                    ++idx;
                }

                if (config.UsesPwm)
                {
                    if (pwm == null)
                    {
                        pwm = drivetType.DataTable[idx].itemAsDouble;
                    }
                    cc.PWM = new MDDouble(pwm[c], new FrequencyUnit());
                }
                ++idx;

                // The current column is always the last one and is read for every row.
                if (current == null)
                {
                    current = drivetType.DataTable[idx].itemAsDouble;
                }
                cc.Current = new MDDouble(current[c], new CurrentUnit());

                config.configs.Add(cc);
            }

            return config;
        }

        /// <summary>
        /// Forwards all conditions and picks the largest of the matching currents, or null when
        /// nothing matches.
        /// </summary>
        public MDDouble GetCurrent(MainSupplyType t = MainSupplyType.NONE, MDDouble Umain = null, MotorAddCoolingDefinition? cooling = null, int ChannelNr = -1, MDDouble pwm = null)
        {
            IList<MDDouble> possibleCurrent = this.GetPossibleCurrent(t, Umain, cooling, ChannelNr, pwm);
            if (possibleCurrent == null)
            {
                return null;
            }
            else
            {
                return possibleCurrent.Max();
            }
        }

        /// <summary>
        /// Defaults mean "don't care": NONE supply, null voltage or PWM, null cooling and channel
        /// -1 drop that condition.
        /// </summary>
        public IList<MDDouble> GetPossibleCurrent(MainSupplyType t = MainSupplyType.NONE, MDDouble Umain = null, MotorAddCoolingDefinition? cooling = null, int ChannelNr = -1, MDDouble pwm = null)
        {
            CurrentConfig.CurrentConfigSupply sup;
            if (t == MainSupplyType.NONE)
            {
                sup = CurrentConfig.CurrentConfigSupply.NotImportant;
            }
            else
            {
                // Cast by numeric value, so the MainSupplyType values must line up with Dc, Ac1p
                // and Ac3p.
                sup = (CurrentConfig.CurrentConfigSupply)t;
            }

            CurrentConfig.CurrentCooling cool = CurrentConfig.CurrentCooling.NotImportant;
            // Cooling definitions other than the three listed leave cool as NotImportant, so
            // cooling is then not filtered.
            if (cooling != null)
            {
                switch (cooling.Value)
                {
                    case MotorAddCoolingDefinition.Item0SurfaceCooling:
                        cool = CurrentConfig.CurrentCooling.Convection;
                        break;
                    case MotorAddCoolingDefinition.Item1FanCooling:
                        cool = CurrentConfig.CurrentCooling.FanCooling;
                        break;
                    case MotorAddCoolingDefinition.Item2WaterCooling:
                        cool = CurrentConfig.CurrentCooling.WaterCooling;
                        break;
                    default:
                        break;
                }
            }

            // Strict pass: supply type, cooling and channel must match exactly, and a row is kept
            // only if its voltage and PWM are at least the requested ones.
            IEnumerable<CurrentConfig> enumerable = this.configs.Where(x =>
            {
                if (this.UsesSupplyType && sup != CurrentConfig.CurrentConfigSupply.NotImportant)
                {
                    if (x.SupplyType != sup)
                    { return false; }
                }
                // A row rejects a negative request or one above its voltage, e.g. Umain 300 V
                // keeps a 400 V row and drops a 230 V row.
                if (this.UsesSupplyVoltage && Umain != null && (Umain != null && Umain.ValueInSI < 0 || (Umain != null && x.SupplyVoltage != null && Umain.ValueInSI > x.SupplyVoltage.ValueInSI)))
                {
                    return false;
                }
                if (this.UsesCoolingType && cool != CurrentConfig.CurrentCooling.NotImportant)
                {
                    if (cool != x.Cooling)
                    { return false; }
                }
                if (this.UsesChannelNr && ChannelNr >= 0)
                {
                    if (ChannelNr != x.ChannelNr)
                    { return false; }
                }
                if (this.UsesPwm && pwm != null)
                {
                    // Same rule for PWM: a request of 10 kHz keeps a 16 kHz row and drops an 8 kHz
                    // row.
                    if (pwm != null && pwm.ValueInSI < 0 || (pwm != null && x.PWM != null && pwm.ValueInSI > x.PWM.ValueInSI))
                    { return false; }
                }
                return true;
            });

            // Fallback when the strict pass finds nothing and a non-negative Umain was given: the
            // voltage limit is dropped so a request above every table voltage still finds rows.
            if (enumerable == null || enumerable.Count() == 0)
            {
                if (this.UsesSupplyVoltage)
                {
                    if (Umain != null && Umain.ValueInSI >= 0)
                    {
                        enumerable = this.configs.Where(x =>
                        {
                            if (this.UsesSupplyType && sup != CurrentConfig.CurrentConfigSupply.NotImportant)
                            {
                                // In this pass a row whose own supply type is NotImportant also
                                // matches a requested supply.
                                if (x.SupplyType != sup && x.SupplyType != CurrentConfig.CurrentConfigSupply.NotImportant)
                                { return false; }
                            }
                            if (this.UsesCoolingType)
                            {
                                if (cool != CurrentConfig.CurrentCooling.NotImportant)
                                {
                                    if (cool != x.Cooling)
                                    { return false; }
                                }
                            }
                            if (this.UsesChannelNr)
                            {
                                if (ChannelNr >= 0)
                                {
                                    if (ChannelNr != x.ChannelNr)
                                    { return false; }
                                }
                            }
                            if (this.UsesPwm)
                            {
                                if (pwm != null && pwm.ValueInSI < 0 || (pwm != null && x.PWM != null && pwm.ValueInSI > x.PWM.ValueInSI))
                                { return false; }
                            }
                            return true;
                        });
                    }
                }
            }

            // Narrows the matches to one voltage level, one PWM and, if no cooling was asked for,
            // the lowest cooling level.
            if (enumerable != null && enumerable.Count() > 0)
            {
                MDDouble MaxVoltage = null;
                MDDouble MinPWM = null;
                // 20 is above every cooling code, so it stays 20 only if no row was seen.
                int smallestCooling = 20;
                MDDouble MinVoltage = null;
                foreach (var item in enumerable)
                {
                    // MinPWM is also gathered only here, so PWM narrowing happens only when the
                    // table uses supply voltage.
                    if (this.UsesSupplyVoltage)
                    {
                        if (MinVoltage == null)
                        {
                            MinVoltage = item.SupplyVoltage;
                        }
                        else
                        {
                            MinVoltage = (MinVoltage.ValueInSI < item.SupplyVoltage.ValueInSI) ? MinVoltage : item.SupplyVoltage;
                        }
                        if (MinPWM == null)
                        {
                            MinPWM = item.PWM;
                        }
                        else
                        {
                            MinPWM = (item.PWM != null && MinPWM.ValueInSI < item.PWM.ValueInSI) ? MinPWM : item.PWM;
                        }
                        if (MaxVoltage == null)
                        {
                            MaxVoltage = item.SupplyVoltage;
                        }
                        else
                        {
                            MaxVoltage = (MaxVoltage.ValueInSI > item.SupplyVoltage.ValueInSI) ? MaxVoltage : item.SupplyVoltage;
                        }
                    }
                    // A NotImportant row drives this to 0, which later disables cooling narrowing.
                    smallestCooling = Math.Min(smallestCooling, (int)item.Cooling);
                }

                IEnumerable<MDDouble> rrr;
                // The requested voltage lies above all matched rows, which only the fallback pass
                // allows; e.g. rows at 230 V and 400 V with Umain 500 V take the 400 V rows.
                if (this.UsesSupplyVoltage && Umain != null && Umain.ValueInSI > 0 && MaxVoltage != null && Umain.ValueInSI > MaxVoltage.ValueInSI)
                {
                    rrr = enumerable.Where(x =>
                    {
                        if(MaxVoltage != null && (x.SupplyVoltage == null || x.SupplyVoltage.ValueInSI != MaxVoltage.ValueInSI))
                        {
                            return false;
                        }
                        if (MinPWM != null && (x.PWM == null || (MinPWM != null && x.PWM.ValueInSI != MinPWM.ValueInSI)))
                        {
                            return false;
                        }
                        // With no cooling requested, keep only rows at the lowest cooling level
                        // found, e.g. Convection over FanCooling.
                        if (cool == CurrentConfig.CurrentCooling.NotImportant && smallestCooling != 20 && smallestCooling != 0 && smallestCooling != (int)x.Cooling)
                        { return false; }
                        return true;
                    }).Select(x => x.Current).ToList();
                }
                else
                {
                    // Otherwise take the lowest matched voltage: Umain 300 V against 400 V and 690
                    // V rows yields the 400 V rows, and a null Umain yields the lowest table
                    // voltage.
                    rrr = enumerable.Where(x =>
                    {
                        if (MinVoltage != null)
                        {
                            if (x.SupplyVoltage == null || x.SupplyVoltage.ValueInSI != MinVoltage.ValueInSI)
                            { return false; }
                        }
                        if (MinPWM != null)
                        {
                            if (x.PWM == null || x.PWM.ValueInSI != MinPWM.ValueInSI)
                            { return false; }
                        }
                        if (cool == CurrentConfig.CurrentCooling.NotImportant && smallestCooling != 20 && smallestCooling != 0 && smallestCooling != (int)x.Cooling)
                        { return false; }
                        return true;
                    }).Select(x => x.Current).ToList();
                }

                // An empty narrowed set falls through to null, as does an empty filter result.
                if (rrr != null && rrr.Count() > 0)
                {
                    return rrr.ToList();
                }
            }
            return null;
        }
    }
}
