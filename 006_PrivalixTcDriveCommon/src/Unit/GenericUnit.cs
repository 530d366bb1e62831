/*
 * Converts values between units of one physical quantity. A subclass supplies a table mapping each
 * enum member to a UnitDefinition with a tag, a factor to SI, an offset, a unit system and a
 * common-unit flag. The selected enum member decides which definition ConvertToSI and
 * ConvertFromSI use, while the string-based conversions look definitions up by tag and fold two of
 * them into one factor and offset. Every conversion has the shape (value + offset) * factor,
 * shared by the scalar and Vector overloads through CalcConversion. getBestUnit scans the table
 * for the unit giving the most readable number and returns a fresh copy set to it.
 */
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.Unit
{
    public abstract class GenericUnit<UNIT_ENUM> 
        : Unit where UNIT_ENUM : struct, IConvertible
    {
        /// <summary>
        /// Holds default(UNIT_ENUM) after the parameterless constructor. Text and the conversions
        /// index UnitDic with it, so it must be a key there.
        /// </summary>
        private UNIT_ENUM unit;

        public UNIT_ENUM UnitEnum
        {
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// Setting an unknown tag leaves the unit unchanged, since SetUnitEnumWithDisplayText only
        /// assigns on a match.
        /// </summary>
        public override string Text
        {
            get { return UnitDic[unit].Tag; }
            set { SetUnitEnumWithDisplayText(value); }
        }

        protected abstract Dictionary<UNIT_ENUM, UnitDefinition> UnitDic {get;}

        public GenericUnit()
        { }

        public GenericUnit(UNIT_ENUM x)
        {
            unit = x;
        }

        public GenericUnit(GenericUnit<UNIT_ENUM> x)
            : this(x.unit)
        { }

        public override double ConvertToSI(double valueInUnit)
        {
            return UnitDic[unit].convertToSI(valueInUnit);
        }

        public override double ConvertFromSI(double valInSI)
        {
            return UnitDic[unit].convertToUnit(valInSI);
        }

        public override double ConvertFromTo(double value, string fromUnit, string toUnit)
        {
            double factor;
            double offset;
            this.getGeneralFactorAndOffset(fromUnit, toUnit, out factor, out offset);
            return CalcConversion(value, offset, factor);
        }

        public static double CalcConversion(double value, double offset, double factor)
        {
            return (value + offset) * factor;
        }

        public override Vector ConvertToSI(Vector valueInUnit)
        {
            var offset = UnitDic[unit].Offset;
            var factor = UnitDic[unit].FactorToSI;
            return CalcConversion(valueInUnit, offset, factor);
        }

        /// <summary>
        /// Rewrites convertToUnit, valInSI / FactorToSI - Offset, into the (value + offset) *
        /// factor shape. Here offset becomes -Offset * FactorToSI and factor becomes 1 /
        /// FactorToSI.
        /// </summary>
        public override Vector ConvertFromSI(Vector valInSI)
        {
            var offset = -UnitDic[unit].Offset * UnitDic[unit].FactorToSI;
            var factor = 1 / UnitDic[unit].FactorToSI;
            return CalcConversion(valInSI, offset, factor);
        }

        public override Vector ConvertFromTo(Vector value, string fromUnit, string toUnit)
        {
            double factor;
            double offset;
            this.getGeneralFactorAndOffset(fromUnit, toUnit, out factor, out offset);
            return CalcConversion(value, offset, factor);
        }

        public static Vector CalcConversion(Vector value, double offset, double factor)
        {
            return new Vector(value).add(offset).mult(factor);
        }

        public void getGeneralFactorAndOffset(UNIT_ENUM fromUnit, UNIT_ENUM toUnit, out double factor, out double offset)
        {
            UnitDefinition from = UnitDic[fromUnit];
            UnitDefinition to = UnitDic[toUnit];
            getGeneralFactorAndOffset(from, to, out factor, out offset);
        }

        public override void getGeneralFactorAndOffset(string fromUnit, string toUnit, out double factor, out double offset)
        {
            // When no tag matches, FirstOrDefault on a dictionary returns a default pair whose
            // Value is null. GetFactorAndOffset then throws NullReferenceException when it reads
            // that definition's fields.
            UnitDefinition from = UnitDic.FirstOrDefault(x => x.Value.Tag == fromUnit).Value;
            UnitDefinition to = UnitDic.FirstOrDefault(x => x.Value.Tag == toUnit).Value;
            getGeneralFactorAndOffset(from, to, out factor, out offset);
        }
        
        public override void getGeneralFactorAndOffset(UnitDefinition from, UnitDefinition to, out double factor, out double offset)
        {
            GetFactorAndOffset(from, to, out factor, out offset);
        }

        /// <summary>
        /// Folds "to SI with from, then out of SI with to" into one step. The offset is expressed
        /// in from's scale because it is added before multiplying. Example: from factor 1, offset 0
        /// to factor 1, offset 273.15 gives factor 1 and offset -273.15, so 300 becomes 26.85.
        /// </summary>
        public static void GetFactorAndOffset(UnitDefinition from, UnitDefinition to, out double factor, out double offset)
        {
            factor = from.FactorToSI / to.FactorToSI;
            offset = from.Offset - to.Offset * to.FactorToSI / from.FactorToSI;
        }

        public override void getFactorAndOffset( out double factor, out double offset)
        {
            // Looks the current unit up by its own tag, so entries sharing a tag resolve to the
            // first one enumerated.
            UnitDefinition unit = UnitDic.FirstOrDefault(x => x.Value.Tag == Text).Value;
            // Same from-SI factor and offset as the Vector ConvertFromSI uses.
            factor = 1 / unit.FactorToSI;
            offset = -unit.Offset * unit.FactorToSI;
        }

        public override Tuple<double, Unit> getBestUnit(double valInSI, UnitSystem unitSystem, bool onlyCommonUnits)
        {
            // Select the unit with the smallest absolute valInUnit that is still >= 1
            string tag = null;
            double valInUnit = 0;
            foreach (var unitItem in UnitDic)
            {
                // UnitSystem is tested as bit flags, so a unit qualifies when it shares any bit
                // with the requested system.
                if ((unitItem.Value.UnitSystem & unitSystem) != 0)
                {
                    if (!onlyCommonUnits || unitItem.Value.IsCommonUnit)
                    {
                        double val = unitItem.Value.convertToUnit(valInSI);

                        bool correctUnit = false;
                        // The first eligible unit is taken unconditionally, so later units only
                        // compete against the current pick.
                        if (String.IsNullOrEmpty(tag))
                        { correctUnit = true; }
                        // prefer units >= 1
                        else if (Math.Abs(val) >= 1 && Math.Abs(valInUnit) < 1)
                        { correctUnit = true; }
                        // warning, order is important
                        // prefer units with smaller values than bigger ones, but only if they are >=1
                        else if (Math.Abs(val) < Math.Abs(valInUnit) && Math.Abs(val) >= 1)
                        { correctUnit = true; }
                        // if no unit >= 1, prefer the biggest value
                        else if (Math.Abs(valInUnit) < 1 && Math.Abs(val) > Math.Abs(valInUnit))
                        { correctUnit = true; }

                        // Example with factors 1 and 1000 and 1500 in SI: the first unit gives
                        // 1500, then 1.5 replaces it because it is smaller and still at least 1.
                        // Equal values keep the earlier unit, since no rule fires on a tie.
                        if (correctUnit)
                        {
                            tag = unitItem.Value.Tag;
                            valInUnit = val;
                        }
                    }
                }
            }

            // When no unit passes the filters, tag stays null and the returned value is 0.
            var bestUnit = CloneBaseUnit();
            bestUnit.SetUnitEnumWithDisplayText(tag);
            
            return new Tuple<double, Unit>(valInUnit, bestUnit);
        }

        public override List<string> GetUnitDisplayList()
        {
            // Filters by the static Unit.ActiveUnitSystem rather than by a parameter, and keeps
            // dictionary order.
            return UnitDic.Values.Where(val => (Unit.ActiveUnitSystem & val.UnitSystem) != 0).Select(val => val.Tag).ToList();
        }

        public override void SetUnitEnumWithDisplayText(string selText)
        {
            // The first entry whose tag matches wins; no match leaves the unit as it was.
            foreach (var item in UnitDic)
            {
                if (item.Value.Tag == selText)
                {
                    unit = item.Key;
                    return;
                }
            }
        }

        public override UnitDefinition GetUnitDefWithDisplayText(string selText)
        {
            foreach (var item in UnitDic)
            {
                if (item.Value.Tag == selText)
                {
                    return item.Value;
                }
            }
            // Unlike the string-based factor lookup, an unknown tag here gives null rather than an
            // exception.
            return null;
        }
    }
}
