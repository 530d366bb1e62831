/*
 * Lists six typical mains supplies as enumeration values. Each has its own bit, a display name, a
 * translation key, a nominal voltage and a MainSupplyType. GetSmallestSetSupply picks one member
 * out of a combined bit mask.
 */
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase
{
    public class TypicalMainsSupplies : EnumerationTranslation
	{
        public static readonly TypicalMainsSupplies DC_24_V = new TypicalMainsSupplies(0x0001u, "DC_24_V", "MainsSupplyDC24V", 24d, MainSupplyType.PHASE_1_DC); 
		public static readonly TypicalMainsSupplies DC_48_V = new TypicalMainsSupplies(0x0002u, "DC_48_V", "MainsSupplyDC48V", 48d, MainSupplyType.PHASE_1_DC); 
		public static readonly TypicalMainsSupplies AC_120_V_1P = new TypicalMainsSupplies(0x0004u, "AC_120_V_1P", "MainsSupplyAC120V1p", 120d, MainSupplyType.PHASE_1_AC); 
		public static readonly TypicalMainsSupplies AC_230_V_1P = new TypicalMainsSupplies(0x0008u, "AC_230_V_1P", "MainsSupplyAC230V1p", 230d, MainSupplyType.PHASE_1_AC); 
		public static readonly TypicalMainsSupplies AC_400_V_3P = new TypicalMainsSupplies(0x0010u, "AC_400_V_3P", "MainsSupplyAC400V3p", 400d, MainSupplyType.PHASE_3_AC);
		public static readonly TypicalMainsSupplies AC_480_V_3P = new TypicalMainsSupplies(0x0020u, "AC_480_V_3P", "MainsSupplyAC480V3p", 480d, MainSupplyType.PHASE_3_AC);

        public TypicalMainsSupplies() { }

        private TypicalMainsSupplies(uint val, string dispName, string translKey, double volt, MainSupplyType supply)
            : base(val, dispName, translKey)
        {
            this.Voltage = volt;
            this.SupplyType = supply;
        }

        /// <summary>
        /// Nominal voltage in volts, for example 400 for AC_400_V_3P.
        /// </summary>
        public double Voltage { get; private set; }
        public MainSupplyType SupplyType { get; private set; }

        /// <summary>
        /// val &amp; ~(val - 1) keeps only the lowest set bit, which here is also the lowest
        /// voltage, since bits rise with voltage. For 0x0C, inverting 0x0B leaves 0x04, giving
        /// AC_120_V_1P. A val of 0 yields 0, which no member carries.
        /// </summary>
        public static TypicalMainsSupplies GetSmallestSetSupply(uint val)
        {
            return Enumeration.FromValue<TypicalMainsSupplies>(val & ~(val - 1));
        }
    }
}
