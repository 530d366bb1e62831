/*
 * Maps each of the three MainSupplyType values to a culture key through a two-way dictionary. The
 * dictionary is filled once in the static constructor and exposed only as a read-only dictionary.
 */
using System.Collections.Generic;
using Privalix.TcDriveCommon.Collections;

namespace CalreTra.TcDriveBase
{
	public static class MainSupplyDict
	{
		static MainSupplyDict()
		{
			enum2CultKey = new Dictionary2Way<MainSupplyType, string>();

			enum2CultKey.Add(MainSupplyType.PHASE_1_DC, "DC");	
			enum2CultKey.Add(MainSupplyType.PHASE_1_AC, "AC1PH");	
			enum2CultKey.Add(MainSupplyType.PHASE_3_AC, "AC3PH");	
		}

        public static IReadOnlyDictionary<MainSupplyType, string> Enum2CultKey { get { return enum2CultKey; } }

		private static Dictionary2Way<MainSupplyType, string> enum2CultKey;
	}
}
