/*
 * Maps each of the three BrakeResistanceOption values to a fixed text key and hands that table to
 * the LocalizedEnumConverter base through ConversionTable.
 */
using System.Collections.Generic;
namespace CalreTra.TcDriveBase.Models
{


    public class BrakeResistanceOptionConverter : Privalix.TcDriveCommon.Culture.LocalizedEnumConverter<BrakeResistanceOption>
    {
        /// <summary>
        /// Static, so every converter instance shares one table.
        /// </summary>
        private static Dictionary<BrakeResistanceOption, string> table = new Dictionary<BrakeResistanceOption, string>()
        {
            { BrakeResistanceOption.EXTERNAL, "BrakeResExtern" },
            { BrakeResistanceOption.INTERNAL, "BrakeResIntern" },
            { BrakeResistanceOption.INTERNALEXTERNAL, "BrakeResInternExtern" }
        };

        protected override IReadOnlyDictionary<BrakeResistanceOption, string> ConversionTable
        {
            get
            {
                return table;
            }
        }
    }
}
