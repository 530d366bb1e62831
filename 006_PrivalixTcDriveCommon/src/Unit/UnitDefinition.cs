/*
 * Immutable description of one unit: SI = (value + Offset) * FactorToSI, and convertToUnit inverts
 * it. Example: factor 1000, offset 0 turns 2.5 into 2500 and back.
 */
using Privalix.TcDriveCommon.Culture;

namespace Privalix.TcDriveCommon.Unit
{
    public class UnitDefinition
    {
        public readonly string Tag;
        public readonly double FactorToSI;
        public readonly double Offset;
        public readonly UnitSystem UnitSystem;
        public readonly bool IsCommonUnit;

        public UnitDefinition(string tag, double factorToSI, UnitSystem unitSystem, double offset = 0.0, bool isCommon = true)
        {
            this.Tag = tag;
            this.FactorToSI = factorToSI;
            this.Offset = offset;
            this.UnitSystem = unitSystem;
            IsCommonUnit = isCommon;
        }
        public double convertToSI(double valInUnit)
        {
            return (valInUnit + Offset) * FactorToSI;
        }
        /// <summary>
        /// Divides first and subtracts after, the inverse of convertToSI. A zero FactorToSI gives
        /// an infinite or NaN result.
        /// </summary>
        public double convertToUnit(double valInSI)
        {
            return (valInSI / FactorToSI - Offset);
        }


    }
}
