/*
 * Plain data holders for drive scaling: a numerator/denominator factor, a motor-to-gearbox
 * revolution ratio, and a set of integer scaling indices. Each class offers a Clone built on
 * MemberwiseClone, which is a full copy because every field is a value type.
 */
using CalreTra.TcBaseData;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public class ScalingFactor
    {
        public double Numerator;
        /// <summary>
        /// Defaults to 1, so a factor that sets only Numerator divides by one rather than by zero.
        /// </summary>
        public double Denominator = 1.0;

        public ScalingFactor Clone()
        {
            return (ScalingFactor)MemberwiseClone();
        }
    }
    /// <summary>
    /// Gear ratio of motor and load
    /// </summary>
    public class GearRatio
    {
        public double Rm = 1.0;      // motor revolutions
        public double Rg = 1.0;      // revolutions of gearbox output

        public GearRatio Clone()
        {
            return (GearRatio)MemberwiseClone();
        }
    }
    public class ScalingIndex
    {
        /// <summary>
        /// Nullable, like the per-second position index, so it can stay unset; it matches the int?
        /// returned by GetNcPosEnumValue and GetNcPosPerSecondEnumValue.
        /// </summary>
        public int? NcPosScalingIndex;
        public int NcVeloScalingIndex;
        public int AccelScalingIndex;
        public int JerkScalingIndex;
        public int TorqueForceScalingIndex;
        public int? NcPosPerSecondScalingIndex;
        public int NcVeloPerSecondScalingIndex;
        public int VeloNativeScalingIndex;
        public int VeloProportinalGainScalingIndex;
        public int SpringRateGainScalingIndex;
        public int InertiaMassScalingIndex;

        /// <summary>
        /// Clone ScalingIndex
        /// </summary>
        /// <returns>Clone object of source</returns>
        public ScalingIndex Clone()
        {
            return (ScalingIndex)MemberwiseClone();
        }

    };

}
