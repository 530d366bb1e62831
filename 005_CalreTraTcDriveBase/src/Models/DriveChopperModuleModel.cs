/*
 * Holds a drive's braking chopper ratings per main supply type: continuous and peak power, minimal
 * resistance, two threshold voltages and efficiency. Chopper modules resolve them from the chopper
 * parameter set that matches the drive type's ChopperModule, and other modules keep all-zero
 * defaults. IsDataConsistent rejects data where a checked rating is missing or still at its
 * default. Each getter returns the entry stored for the given supply type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveChopperModuleModel
    {
        private static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> MDDoubleParameters
        {
            get
            {
                // Each getter call returns new objects, which IsDataConsistent's != compares by
                // value.
                return new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>()
                {
                    { DriveDataNameType.ChopperContPower, new DriveTuple<MDDouble>(new MDDouble(0.0, new PowerUnit()))},
                    { DriveDataNameType.ChopperPeakPower, new DriveTuple<MDDouble>(new MDDouble(0.0, new PowerUnit()))},
                    { DriveDataNameType.ChopperMinimalResistance, new DriveTuple<MDDouble>(new MDDouble(0.0, new ResistanceUnit()))},
                    { DriveDataNameType.ChopperMaximalThresholdVoltage, new DriveTuple<MDDouble>(new MDDouble(0.0, new VoltageUnit()))},
                    { DriveDataNameType.ChopperMinimalThresholdVoltage, new DriveTuple<MDDouble>(new MDDouble(0.0, new VoltageUnit()))},
                    { DriveDataNameType.ChopperEfficiency, new DriveTuple<MDDouble>(new MDDouble(0.0, new ScaleUnit()))}
                };
            }
        }

        /// <summary>
        /// Starts from the zero defaults; only chopper modules replace them with values resolved
        /// from the data sheet.
        /// </summary>
        public DriveChopperModuleModel(DriveModuleModel mod, DriveType t, DrivesDataSheet ds)
        {
            var parms = DriveChopperModuleModel.MDDoubleParameters;

            if(mod.isChopper)
            {
                DriveParameterType[] chopperParams = null;
                if (!String.IsNullOrEmpty(t.ChopperModule))
                {
                    // Null when t.ChopperModule is empty or no set matches; the first matching set
                    // is used.
                    chopperParams = ds.Parametersets.ChopperParameterset.Where((set) => set.ChopperType == t.ChopperModule).Select((set) => set.Parameter).FirstOrDefault();
                }

                // Calls the getter again just for its six keys; that table's default values are
                // not passed on.
                parms = DriveModuleModel.GetMDDoubleParameters(MDDoubleParameters.Keys.ToList(), t, chopperParams);
            }

            // Indexing throws KeyNotFoundException if the resolved dictionary lacks one of the six
            // keys.
            this.contPower = parms[DriveDataNameType.ChopperContPower];
            this.peakPower = parms[DriveDataNameType.ChopperPeakPower];
            this.minResistance = parms[DriveDataNameType.ChopperMinimalResistance];
            this.maxThresholdVoltage = parms[DriveDataNameType.ChopperMaximalThresholdVoltage];
            this.minThresholdVoltage = parms[DriveDataNameType.ChopperMinimalThresholdVoltage];
            // Efficiency is stored, but IsDataConsistent neither checks it for null nor compares
            // it with its default.
            this.efficiency = parms[DriveDataNameType.ChopperEfficiency];
        }

        private DriveTuple<MDDouble> contPower = null;
        private DriveTuple<MDDouble> peakPower = null;
        private DriveTuple<MDDouble> minResistance = null;
        private DriveTuple<MDDouble> minThresholdVoltage = null;
        private DriveTuple<MDDouble> maxThresholdVoltage = null;
        private DriveTuple<MDDouble> efficiency = null;

        /// <summary>
        /// A non-chopper module keeps every default, so this returns false for it.
        /// </summary>
        public bool IsDataConsistent(string orderCode)
        {
            var MDDoubleParameterDefaults = DriveChopperModuleModel.MDDoubleParameters;


            // Null checks come first; comparing with the defaults is only done when all five
            // tuples exist.
            bool retVal = ((contPower != null) && (peakPower != null) && (minResistance != null) && (maxThresholdVoltage != null) && (minThresholdVoltage != null));

            if (retVal)
            {
                
                // Value comparisons against freshly built defaults, so a rating still at its 0
                // default makes the data inconsistent.
                retVal &= (contPower != MDDoubleParameterDefaults[DriveDataNameType.ChopperContPower]);
                retVal &= (peakPower != MDDoubleParameterDefaults[DriveDataNameType.ChopperPeakPower]);
                retVal &= (minResistance != MDDoubleParameterDefaults[DriveDataNameType.ChopperMinimalResistance]);
                retVal &= (maxThresholdVoltage != MDDoubleParameterDefaults[DriveDataNameType.ChopperMaximalThresholdVoltage]);
                retVal &= (minThresholdVoltage != MDDoubleParameterDefaults[DriveDataNameType.ChopperMinimalThresholdVoltage]);
            }

            return retVal;
        }
        /// <summary>
        /// The getters index the tuple by supply type and throw NullReferenceException if that
        /// tuple is null.
        /// </summary>
        public MDDouble getContPower(MainSupplyType t)
        {
            return this.contPower[t];
        }
        public MDDouble getPeakPower(MainSupplyType t)
        {
            return this.peakPower[t];
        }
        public MDDouble getMinResistance(MainSupplyType t)
        {
            return this.minResistance[t];
        }
        public MDDouble getMinThresholdVoltage(MainSupplyType t)
        {
            return this.minThresholdVoltage[t];
        }
        public MDDouble getMaxThresholdVoltage(MainSupplyType t)
        {
            return this.maxThresholdVoltage[t];
        }
        public MDDouble getEfficiency(MainSupplyType t)
        {
            return this.efficiency[t];
        }

    }
}
