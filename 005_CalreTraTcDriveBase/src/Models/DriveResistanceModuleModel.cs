/*
 * Gives a drive's internal braking resistor data by looking up the resistor whose order code is in
 * the drive's parameters. When no order code is given, the resistance, nominal power and peak
 * power read 0. The overload curve and its duty cycles throw instead. IsDataConsistent always
 * returns true.
 */
using System;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveResistanceModuleModel
    {
        /// <summary>
        /// An empty or missing order code leaves BrakeResistance null. The other members fall back
        /// on that state.
        /// </summary>
        public DriveResistanceModuleModel(DriveModuleModel mod, DriveType t, DrivesDataSheet ds)
        {
            
            this.BrakeResistance = null;

            var strBrakeResistanceOrderCode = DriveModuleModel.GetStringParam(t.Parameter, DriveDataNameType.InternalBrakingResistance);

            if (!String.IsNullOrEmpty(strBrakeResistanceOrderCode))
            {
                this.BrakeResistance = BrakeResistancePoolExtra.Instance.LookupFromOrderCode(strBrakeResistanceOrderCode);
            }
        }
        /// <summary>
        /// Having no internal resistor is accepted, so this always returns true.
        /// </summary>
        public bool IsDataConsistent(string orderCode)
        {
            return true;
        }

        private BrakeResistanceModel BrakeResistance
        {
            get;
            set;
        }

        /// <summary>
        /// The property is null-guarded and returns 0 Ω when there is no resistor.
        /// </summary>
        public MDDouble Resistance
        {
            get
            {
                if (BrakeResistance == null)
                {
                    return new MDDouble(0.0, new ResistanceUnit());
                }

                return BrakeResistance.Resistance;
            }
        }

        public MDDouble NominalPower
        {
            get
            {
                if (BrakeResistance == null)
                {
                    return new MDDouble(0.0, new PowerUnit());
                }

                return BrakeResistance.NominalPower;
            }
        }

        /// <summary>
        /// Forwards only the duty cycle and DC voltage to the resistor model; it returns 0 W when
        /// there is no resistor.
        /// </summary>
        public MDDouble getPeakPower(MainSupplyType t, double dutyCycle, double dcVoltage)
        {
            if (BrakeResistance == null)
            {
                return new MDDouble(0.0, new PowerUnit());
            }

            return BrakeResistance.getPeakPower(dutyCycle, dcVoltage);
        }

        /// <summary>
        /// Throws instead of returning a default, so callers must know a resistor exists. It
        /// returns the x values of the overload curve.
        /// </summary>
        public Vector getOverloadFactorsDutyCycles()
        {
            if (BrakeResistance == null)
            {
                throw new NullReferenceException("BrakeResistance not defined");
            }

            return BrakeResistance.OverloadFactors.x;
        }

        /// <summary>
        /// Like getOverloadFactorsDutyCycles, throws when no resistor was found.
        /// </summary>
        public CharacteristicCurve OverloadFactors
        {
            get
            {
                if (BrakeResistance == null)
                {
                    throw new NullReferenceException("BrakeResistance not defined");
                }

                return BrakeResistance.OverloadFactors;
            }
        }
    }
}
