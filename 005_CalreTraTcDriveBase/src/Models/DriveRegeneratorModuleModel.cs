/*
 * Holds a drive's regenerative supply data: allowed mains voltage limits per supply type, a mask
 * of supply types it can feed back into, setable DC-link voltage limits and a nominal power
 * configuration. Regenerator modules resolve them from the parameter set matching the drive type's
 * RegeneratorModule, and other modules keep 0 V defaults and an empty mask. IsAllowedMainsSupply
 * combines the mask with the voltage limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveRegeneratorModuleModel
    {
        /// <summary>
        /// Creates new objects on each call; all four defaults are 0 V.
        /// </summary>
        private static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> MDDoubleParameters
        {
            get
            {
                return new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>()
                {
                    { DriveDataNameType.RegeneratorAllowedMinimalMainsSupplyVoltage, new DriveTuple<MDDouble>(new MDDouble(0.0, new VoltageUnit()))},
                    { DriveDataNameType.RegeneratorAllowedMaximalMainsSupplyVoltage, new DriveTuple<MDDouble>(new MDDouble(0.0, new VoltageUnit()))},
                    { DriveDataNameType.RegeneratorMinimalDCVoltage, new DriveTuple<MDDouble>(new MDDouble(0.0, new VoltageUnit()))},
                    { DriveDataNameType.RegeneratorMaximalDCVoltage, new DriveTuple<MDDouble>(new MDDouble(0.0, new VoltageUnit()))}
                };
            }
        }

        public DriveRegeneratorModuleModel(DriveModuleModel mod, DriveType t, DrivesDataSheet ds)
        {
            var parms = DriveRegeneratorModuleModel.MDDoubleParameters;

            if(mod.isRegenerator)
            {
                DriveParameterType[] regeneratorParams = null;
                if (!String.IsNullOrEmpty(t.RegeneratorModule))
                {
                    // Null when t.RegeneratorModule is empty or no set matches.
                    regeneratorParams = ds.Parametersets.RegeneratorParameterset.Where((set) => set.RegeneratorType == t.RegeneratorModule).Select((set) => set.Parameter).FirstOrDefault();
                }

                parms = DriveModuleModel.GetMDDoubleParameters(MDDoubleParameters.Keys.ToList(), t, regeneratorParams);

                // The parsed integer is kept as a bit mask of supply types; int.Parse throws if
                // the value is not numeric.
                this.allowedMainsSupply = (MainSupplyType)int.Parse(DriveModuleModel.GetStringParam(t, regeneratorParams, DriveDataNameType.RegeneratorMainsSupply));

                this.nominalPowerConfig = RegeneratorPowerConfig.CreateRegeneratorPowerConfig(regeneratorParams);
            }
            else
            {
                // A zero mask makes IsAllowedMainsSupply return false for every supply type.
                this.allowedMainsSupply = 0;
                this.nominalPowerConfig = null;
            }

            this.allowedMinSupplyVoltage = parms[DriveDataNameType.RegeneratorAllowedMinimalMainsSupplyVoltage];
            this.allowedMaxSupplyVoltage = parms[DriveDataNameType.RegeneratorAllowedMaximalMainsSupplyVoltage];

            // The DC-link limits come from the three-phase AC entry only. A null tuple leaves the
            // property null.
            var tmp = parms[DriveDataNameType.RegeneratorMinimalDCVoltage];
            if(tmp != null)
            {
                this.minimalSetableDCLinkVoltage = tmp[MainSupplyType.PHASE_3_AC];
            }

            tmp = parms[DriveDataNameType.RegeneratorMaximalDCVoltage];
            if (tmp != null)
            {
                this.maximalSetableDCLinkVoltage = tmp[MainSupplyType.PHASE_3_AC];
            }
        }

        private DriveTuple<MDDouble> allowedMinSupplyVoltage = null;
        private DriveTuple<MDDouble> allowedMaxSupplyVoltage = null;
        private MainSupplyType allowedMainsSupply = 0;
        private MDDouble minimalSetableDCLinkVoltage = null;
        private MDDouble maximalSetableDCLinkVoltage = null;
        private RegeneratorPowerConfig nominalPowerConfig = null;

        /// <summary>
        /// Only the two mains voltage limits are checked; the DC-link limits and the power
        /// configuration are not.
        /// </summary>
        public bool IsDataConsistent(string orderCode)
        {
            var MDDoubleParameterDefaults = DriveRegeneratorModuleModel.MDDoubleParameters;

            bool retVal = ((allowedMinSupplyVoltage != null) && (allowedMaxSupplyVoltage != null));

            if (retVal)
            {
                
                // Value comparison against new default instances, so a limit still at its 0 V
                // default makes the data inconsistent.
                retVal &= (allowedMinSupplyVoltage != MDDoubleParameterDefaults[DriveDataNameType.RegeneratorAllowedMinimalMainsSupplyVoltage]);
                retVal &= (allowedMaxSupplyVoltage != MDDoubleParameterDefaults[DriveDataNameType.RegeneratorAllowedMaximalMainsSupplyVoltage]);
            }

            return retVal;
        }

        public MDDouble GetAllowedMinSupplyVoltage(MainSupplyType t)
        {
            return this.allowedMinSupplyVoltage[t];
        }

        public MDDouble GetAllowedMaxSupplyVoltage(MainSupplyType t)
        {
            return this.allowedMaxSupplyVoltage[t];
        }

        public MainSupplyType GetAllowedMainsSupply()
        {
            return this.allowedMainsSupply;
        }

        public bool IsAllowedMainsSupply(MDDouble voltage, MainSupplyType supplyType)
        {
            // Needs the supply type's bit in the mask and the voltage within the inclusive limits,
            // compared in SI units. For example, with limits 380 V to 480 V, 400 V passes and 500
            // V fails. The mask test comes first, so the limits are not read when the bit is
            // clear.
            return (allowedMainsSupply & supplyType) > 0 && //Is actually a regenerator for the given supply type
                (voltage.ValueInSI >= GetAllowedMinSupplyVoltage(supplyType).ValueInSI && voltage.ValueInSI <= GetAllowedMaxSupplyVoltage(supplyType).ValueInSI);
        }

        /// <summary>
        /// Null when the module is no regenerator or the minimum DC value did not resolve.
        /// </summary>
        public MDDouble MinimalSetableDCLinkVoltage
        {
            get { return this.minimalSetableDCLinkVoltage; }
        }

        public MDDouble MaximalSetableDCLinkVoltage
        {
            get { return this.maximalSetableDCLinkVoltage; }
        }
    }
}
