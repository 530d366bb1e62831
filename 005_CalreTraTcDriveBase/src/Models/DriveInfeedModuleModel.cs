/*
 * Holds the infeed (power supply) ratings of one drive module as tuples indexed by supply type;
 * the constructor fills them once and the remaining members only read them. For a power-supply
 * module the constructor looks up the drive type's infeed parameter set in the data sheet and
 * reads each rating, with a value on the drive type itself winning over the set. Other modules get
 * zero defaults and NONE as their allowed supply. The getters, IsAllowedSupply and
 * GetMaxmialCapacitance answer current, voltage and capacitance queries from these values.
 */
using System.Linq;
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveInfeedModuleModel
    {
        public DriveInfeedModuleModel(DriveModuleModel mod, DriveType t, DrivesDataSheet ds)
        {
            // keysToGet starts as a fresh dictionary of zero-valued tuples, and for modules
            // without the power-supply flag these defaults are what the fields end up holding.
            var keysToGet = MDDoubleParameters;
            if(mod.isPowerSupply)
            {
                var inftype = t.InfeedModule;

                // set stays null when the drive type names no infeed type or no data-sheet set
                // matches it, and the reads below then come from the drive type alone.
                DriveParameterType[] set = null;
                if (!string.IsNullOrEmpty(inftype))
                    set = ds.Parametersets.InfeedParameterset.Where(set0 => set0.InfeedType == inftype).Select(set1 => set1.Parameter).FirstOrDefault();
                // Only the key list of the defaults is used here; the returned dictionary replaces
                // them, and a rating found neither on the drive type nor in the set comes back as
                // null.
                keysToGet = DriveModuleModel.GetMDDoubleParameters(keysToGet.Keys.ToList(), t, set);

                // If neither the drive type nor the set provides this value, GetStringParam yields
                // an empty string and int.Parse throws, so a power-supply module needs it. The
                // integer is used as a flag combination in IsAllowedSupply.
                allowedMainsSupply = (MainSupplyType)int.Parse(DriveModuleModel.GetStringParam(t, set, DriveDataNameType.InfeedMainsSupply));
                maxCapacitance = InfeedMaxCapacitance.CreateInfeedMaxCapacitance(set);
            }
            else
            {
                allowedMainsSupply = MainSupplyType.NONE;
                // The factory is called with a null set here too, so maxCapacitance holds whatever
                // it returns for null rather than staying unassigned.
                maxCapacitance = InfeedMaxCapacitance.CreateInfeedMaxCapacitance(null);
            }

            // Every lookup finds its key, because keysToGet always holds all six keys, either as
            // the defaults or in the dictionary built from the same key list.
            this.allowedMaxSupplyVoltage = keysToGet[DriveDataNameType.InfeedAllowedMaximalMainsSupplyVoltage];
            this.allowedMinSupplyVoltage = keysToGet[DriveDataNameType.InfeedAllowedMinimalMainsSupplyVoltage];
            this.contCurrent = keysToGet[DriveDataNameType.InfeedContCurrent];
            this.efficiency = keysToGet[DriveDataNameType.InfeedEfficiency];
            this.peakCurrent = keysToGet[DriveDataNameType.InfeedPeakCurrent];
            this.maxDcLinkVoltage = keysToGet[DriveDataNameType.InfeedMaxDcLinkVoltage];
        }

        /// <summary>
        /// Consistent only if the four key values were read. The inequality checks compare by value
        /// against freshly built default tuples, so a value still at its zero default fails them.
        /// </summary>
        public bool IsDataConsistent(string orderCode)
        {
            var neededValues = MDDoubleParameters;
            // DriveModuleModel calls this only for power-supply modules, and efficiency and
            // maximal DC link voltage are not checked.
            bool dataConsistent = this.contCurrent != null && this.peakCurrent != null && this.allowedMinSupplyVoltage != null && this.allowedMaxSupplyVoltage != null;
            if (dataConsistent)
            {
                dataConsistent = dataConsistent && this.contCurrent != neededValues[DriveDataNameType.InfeedContCurrent];
                dataConsistent = dataConsistent && this.peakCurrent != neededValues[DriveDataNameType.InfeedPeakCurrent];
                dataConsistent = dataConsistent && this.allowedMinSupplyVoltage != neededValues[DriveDataNameType.InfeedAllowedMinimalMainsSupplyVoltage];
                dataConsistent = dataConsistent && this.allowedMaxSupplyVoltage != neededValues[DriveDataNameType.InfeedAllowedMaximalMainsSupplyVoltage];
            }
            return dataConsistent;
        }



        /// <summary>
        /// A new dictionary is built on every read, so the constructor can replace it freely and
        /// IsDataConsistent always compares against untouched defaults. The six keys also decide
        /// which ratings the constructor requests.
        /// </summary>
        private static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> MDDoubleParameters
        {
            get
            {
                return new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>
                {
                    {DriveDataNameType.InfeedAllowedMaximalMainsSupplyVoltage, new DriveTuple<MDDouble>(new MDDouble(0, new VoltageUnit()))},
                    {DriveDataNameType.InfeedAllowedMinimalMainsSupplyVoltage, new DriveTuple<MDDouble>(new MDDouble(0, new VoltageUnit()))},
                    {DriveDataNameType.InfeedContCurrent, new DriveTuple<MDDouble>(new MDDouble(0, new CurrentUnit()))},
                    {DriveDataNameType.InfeedEfficiency, new DriveTuple<MDDouble>(new MDDouble(0, new ScaleUnit()))},
                    {DriveDataNameType.InfeedPeakCurrent, new DriveTuple<MDDouble>(new MDDouble(0, new CurrentUnit()))},
                    {DriveDataNameType.InfeedMaxDcLinkVoltage, new DriveTuple<MDDouble>(new MDDouble(0, new VoltageUnit()))}
                };
            }
        }

        /// <summary>
        /// GetMDDoubleParam fills all three tuple slots with one value when the sheet gives a
        /// scalar, so the supply type only matters for tabulated ratings.
        /// </summary>
        public MDDouble getContCurrent(MainSupplyType t)
        {
            return this.contCurrent[t];
        }

        public MDDouble getPeakCurrent(MainSupplyType t)
        {
            return this.peakCurrent[t];
        }

        public MDDouble getEfficiency(MainSupplyType t)
        {
            return this.efficiency[t];
        }

        public MDDouble getAllowedMinSupplyVoltage(MainSupplyType t)
        {
            return this.allowedMinSupplyVoltage[t];
        }

        public MDDouble getAllowedMaxSupplyVoltage(MainSupplyType t)
        {
            return this.allowedMaxSupplyVoltage[t];
        }

        public MDDouble getMaxDcLinkVoltage(MainSupplyType t)
        {
            return this.maxDcLinkVoltage[t];
        }

        public MainSupplyType getAllowedMainsSupply()
        {
            return this.allowedMainsSupply;
        }
        
        public bool IsAllowedSupply(MDDouble voltage, MainSupplyType supplyType)
        {
            // The AND is non-zero when supplyType shares at least one flag bit with the allowed
            // set. The voltage must also lie between the min and max ratings for that supply type,
            // compared in SI units with both bounds inclusive, so a voltage equal to the minimum
            // passes.
            return (((int)(this.allowedMainsSupply & supplyType) > 0) && (voltage.ValueInSI >= getAllowedMinSupplyVoltage(supplyType).ValueInSI && voltage.ValueInSI <= getAllowedMaxSupplyVoltage(supplyType).ValueInSI));
        }

        public MDDouble GetMaxmialCapacitance(double dcLinkVoltage)
        {
            if(maxCapacitance == null)
                return null;

            return maxCapacitance.GetMaxCapacitance(dcLinkVoltage);
        }


        private DriveTuple<MDDouble> contCurrent = null;
        private DriveTuple<MDDouble> peakCurrent = null;
        private DriveTuple<MDDouble> efficiency = null;
        private DriveTuple<MDDouble> allowedMinSupplyVoltage = null;
        private DriveTuple<MDDouble> allowedMaxSupplyVoltage = null;
        private DriveTuple<MDDouble> maxDcLinkVoltage = null;
        /// <summary>
        /// Zero allows no supply type until the constructor assigns a value.
        /// </summary>
        private MainSupplyType allowedMainsSupply = 0;

        private InfeedMaxCapacitance maxCapacitance = null;
    }
}
