/*
 * Gives the LocalizedEnumConverter base a static table pairing the SI_UNIT, US_UNIT and ALL
 * members of UnitSystem with string keys, exposed through ConversionTable.
 */
using Privalix.TcDriveCommon.Culture;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    public class UnitSystemConverter : LocalizedEnumConverter<UnitSystem>
    {
        /// <summary>
        /// Static, so every converter instance shares one table.
        /// </summary>
        private static Dictionary<UnitSystem, string> table = new Dictionary<UnitSystem, string>()
        {
            {UnitSystem.SI_UNIT, "UnitSystemSI" },
            {UnitSystem.US_UNIT, "UnitSystemAE"},
            {UnitSystem.ALL, "UnitSystemAll"}
        };

        protected override IReadOnlyDictionary<UnitSystem, string> ConversionTable => table;
    }
}
