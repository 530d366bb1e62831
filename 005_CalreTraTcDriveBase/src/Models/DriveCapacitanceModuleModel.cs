/*
 * Holds one drive's capacitance rating per main supply type. Capacitance modules take it from the
 * matching capacitance parameter set; every other module keeps a 0 default. IsDataConsistent
 * treats a value equal to that default as missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveCapacitanceModuleModel
    {
        /// <summary>
        /// Returns new objects on each call, holding a 0 capacitance default.
        /// </summary>
        private static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> MDDoubleParameters
        {
            get
            {
                return new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>()
                {
                    { DriveDataNameType.Capacitance, new DriveTuple<MDDouble>(new MDDouble(0.0, new CapacitanceUnit()))}
                };
            }
        }

        public DriveCapacitanceModuleModel(DriveModuleModel mod, DriveType t, DrivesDataSheet ds)
        {

            var parms = DriveCapacitanceModuleModel.MDDoubleParameters;

            // Non-capacitance modules skip the lookup; a null parameter set is still passed when
            // the type name is empty or does not match.
            if(mod.isCapacitance)
            {
                DriveParameterType[] capacitanceParams = null;
                if (!String.IsNullOrEmpty(t.CapacitanceModule))
                {
                    capacitanceParams = ds.Parametersets.CapacitanceParameterset.Where((set) => set.CapacitanceType == t.CapacitanceModule).Select((set) => set.Parameter).FirstOrDefault();
                }

                parms = DriveModuleModel.GetMDDoubleParameters(parms.Keys.ToList(), t, capacitanceParams);
            }

            this.capacitance = parms[DriveDataNameType.Capacitance];
        }

        private DriveTuple<MDDouble> capacitance = null;

        public bool IsDataConsistent(string orderCode)
        {
            var MDDoubleParameterDefaults = DriveCapacitanceModuleModel.MDDoubleParameters;

            // Compares against a freshly built default, so a capacitance still at 0 counts as
            // inconsistent.
            return ((capacitance != null) && (!capacitance.Equals(MDDoubleParameterDefaults[DriveDataNameType.Capacitance])));
        }

        public MDDouble getCapacitance(MainSupplyType t)
        {
            return this.capacitance[t];
        }
    }
}
