/*
 * Adds AX5000 modulo and scaling settings to the base axis input and result types. Clone copies
 * base state through CopyTo, then the AX5000 members, calling Clone on the remainder instead of
 * assigning its reference. SetCurDrvModuloAndReminderValue stores the drive modulo count and
 * remainder and, when a load is present, converts them into ApplicationModuloValue using the
 * load's feed constant, gear ratios and CurPosResoFb1. AX5000AxisMainResult carries the matching
 * modulo values on the result side.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using System;

namespace CalreTra.TcDriveManagerLib
{
    internal class AX5000AxisMainInput : AxisMainInput
    {
        public bool IsDrvModuloOn { get; internal set; }

        public uint? CurDrvModuloValue { get; private set; }

        public double? ApplicationModuloValue { get; internal set; }

        // Represents the (signed) remainder of the travelled distance after turning the wheel
        // for CurDrvModuloValue times.
        public ScalingFactor CurDrvModuloReminder { get; private set; }

        public UInt16 DrvPosDataScalingType { get; internal set; }
        public UInt16 DrvVeloDataScalingType { get; internal set; }
        public UInt16 DrvVeloDataScalingFactor { get; internal set; }
        public Int16 DrvVeloDataScalingExponent { get;  internal set; }


        /// <summary>
        /// CopyTo runs first so the base members are filled before the AX5000-specific members are
        /// assigned.
        /// </summary>
        public AX5000AxisMainInput Clone()
        {
            AX5000AxisMainInput clone = new AX5000AxisMainInput();

            CopyTo(clone);

            clone.IsDrvModuloOn = this.IsDrvModuloOn;
            clone.CurDrvModuloValue = this.CurDrvModuloValue;

            if (this.CurDrvModuloReminder != null)
            {
                clone.CurDrvModuloReminder = this.CurDrvModuloReminder.Clone();
            }

            clone.ApplicationModuloValue = this.ApplicationModuloValue;

            clone.DrvPosDataScalingType = this.DrvPosDataScalingType;
            clone.DrvVeloDataScalingType = this.DrvVeloDataScalingType;
            clone.DrvVeloDataScalingFactor = this.DrvVeloDataScalingFactor;
            clone.DrvVeloDataScalingExponent = this.DrvVeloDataScalingExponent;

            return clone;
        }

        /// <summary>
        /// Set the Cur_Drv_Modulo_Value meanings that the unit
        /// of the modulo (horizontal axis of the function generator)
        /// 
        /// Use after changing the gearfactors or the feedconstants.
        /// </summary>
        internal void SetCurDrvModuloAndReminderValue(double? dValModuloValue,
            double? dValModuloRemainderNum,
            double? dValModuloRemainderDenom)
        {
            // Casting to uint drops any fractional part, so 3600.7 is stored as 3600; a null input
            // clears the stored modulo.
            this.CurDrvModuloValue = dValModuloValue.HasValue ? (uint?)dValModuloValue.Value : null;

            // If either remainder part is null, the previously stored remainder is kept unchanged.
            if (dValModuloRemainderNum.HasValue && dValModuloRemainderDenom.HasValue)
            {
                this.CurDrvModuloReminder = new ScalingFactor()
                {
                    Numerator = dValModuloRemainderNum.Value,
                    Denominator = dValModuloRemainderDenom.Value
                };
            }

            // Without a load or a modulo count, ApplicationModuloValue keeps its old value; this
            // branch also expects CurPosResoFb1 to be set.
            if (this.Load != null && this.CurDrvModuloValue.HasValue)
            {
                // Application units per increment: feed constant divided by (increments per motor
                // revolution times motor-side/load-side gear). Example: feed 10, resolution
                // 1048576/1, gear 1/1 gives 10/1048576.
                double dPrivalixScalingVelocityFactor =
                    this.Load.FeedConstant /
                        ((this.CurPosResoFb1.Numerator / this.CurPosResoFb1.Denominator) * this.Load.GearRatioMotorSide / this.Load.GearRatioLoadSide);

                double dDrvModuloWithReminderInIncrements = (double)this.CurDrvModuloValue.Value;

                // The remainder is added only when its denominator is at least double.Epsilon,
                // which avoids dividing by zero.
                if(this.CurDrvModuloReminder != null && this.CurDrvModuloReminder.Denominator >= double.Epsilon)
                {
                    dDrvModuloWithReminderInIncrements +=
                        this.CurDrvModuloReminder.Numerator / this.CurDrvModuloReminder.Denominator;
                }

                // Continuing the example, a modulo of 1048576 increments with no remainder gives
                // an application modulo of 10.
                this.ApplicationModuloValue =
                     dPrivalixScalingVelocityFactor * dDrvModuloWithReminderInIncrements;
            }

        }

    }


    /// <summary>
    /// Only for AX5000.
    /// </summary>
    internal class AX5000AxisMainResult : AxisMainResult
    {
        public uint? DrvModuloValue { get; internal set; }

        public ScalingFactor DrvModuloReminder { get; internal set; }

        /// <summary>
        /// Warning: Request only for real hardware recommanded.
        /// </summary>
        public MDDouble FeedConstantLinearFb2 { get; internal set; }
    }
}
