using System.Collections.Generic;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Container class for sampling rates
    /// </summary>
    public class SamplingRate
    {
        /// <summary>
        /// timing of base sampling (cycle) in us
        /// </summary>
        public uint BaseSampleTime { get; }
        /// <summary>
        /// oversampling factor with the cycle time
        /// </summary>
        public uint Oversampling { get; }

        /// <summary>
        /// create sampling rate container class
        /// </summary>
        /// <param name="BaseSampleTime">timing of base sampling (cycle) in us</param>
        /// <param name="Oversampling">oversampling factor with the cycle time</param>
        public SamplingRate(uint BaseSampleTime, uint Oversampling)
        {
            this.BaseSampleTime = BaseSampleTime;
            this.Oversampling = Oversampling;
        }

        /// <summary>
        /// create sampling rate container class for base samples
        /// </summary>
        /// <param name="BaseSampleTime">timing of base sampling (cycle) in us</param>
        public SamplingRate(uint BaseSampleTime)
            : this(BaseSampleTime, 1)
        {
        }

        /// <summary>
        /// creates a new shorted version of this <see cref="SamplingRate"/>
        /// </summary>
        /// <returns>creted rate</returns>
        /// <remarks>TwinCAT allows only 10 ms for BaseSampleTime. We can get different Values. this should solve this problem <c><see cref="BaseSampleTime"/> should be <see cref="byte"/></c></remarks>
        /// <param name="BaseSampleTime">timing of base sampling (cycle) in us</param>
        /// <param name="Oversampling">oversampling factor with the cycle time</param>
        internal static SamplingRate CreateShort(uint BaseSampleTime, uint Oversampling)
        {
            // Returns the two values reduced by a common divisor, e.g. (20, 4) gives 5 / 1.
            return SamplingRate.Short(BaseSampleTime, Oversampling);
        }

        /// <summary>
        /// creates a new shorted version of this <see cref="SamplingRate"/>
        /// </summary>
        /// <returns>creted rate</returns> 
        /// <remarks>TwinCAT allows only 10 ms for BaseSampleTime. We can get different Values. this should solve this problem <c><see cref="BaseSampleTime"/> should be <see cref="byte"/></c></remarks>
        public SamplingRate Short()
        {
            return SamplingRate.Short(BaseSampleTime, Oversampling);
        }

        /// <summary>
        /// see <see cref="object.GetHashCode"/>
        /// </summary>
        /// <returns>hahscode for the object</returns>
        /// <remarks>has been overwritten beacuse of different Equals</remarks>
        public override int GetHashCode()
        {
            // All instances share one hash, which keeps hashing consistent however equality is
            // defined, at the cost of a single hash bucket.
            return 0;
        }

        /// <summary>
        /// see <see cref="object.Equals(object)"/>
        /// </summary>
        /// <returns>result of the base comparison</returns>
        /// <remarks>has been overwritten beacuse of comparimg</remarks>
        public override bool Equals(object obj)
        {
            // Equals stays reference equality, while the == operator compares the ratio; 10/2 and
            // 5/1 are == but not Equals.
            return base.Equals(obj);
        }

        public override string ToString()
        {
            return string.Format("{0} / {1}", BaseSampleTime, Oversampling);
        }

        #region operator

        public static bool operator ==(SamplingRate first, SamplingRate second)
        {
            return SamplingRate.CompareValue(first, second);
        }

        public static bool operator !=(SamplingRate first, SamplingRate second)
        {
            return !SamplingRate.CompareValue(first, second);
        }

        public static bool operator <(SamplingRate first, SamplingRate second)
        {
            return SamplingRate.Smaller(first, second);
        }

        public static bool operator >(SamplingRate first, SamplingRate second)
        {
            return SamplingRate.Bigger(first, second);
        }
        #endregion

        #region internal helper

        /// <summary>
        /// help to calculate values
        /// </summary>
        /// <param name="Larger">could be smaller</param>
        /// <param name="Smaller">should come before Larger</param>
        /// <param name="ShortedLarger">result value</param>
        /// <param name="ShortedSmaller">result value</param>
        /// <returns>was able to make a common denominator</returns>
        private static bool _TryShort(uint Larger, uint Smaller, uint Factor, out uint ShortedLarger, out uint ShortedSmaller)
        {
            if (Larger % Factor == 0 && Smaller % Factor == 0)
            {
                // Divides out the factor and recurses, so repeated factors are removed until no
                // divisor fits.
                SamplingRate._Short(Larger / Factor, Smaller / Factor, out ShortedLarger, out ShortedSmaller); //all paths needs to be filled with a out thingy
                return true;
            }

            ShortedLarger = 0;
            ShortedSmaller = 0;
            return false;
        }

        private static bool _TryShort(uint BaseSampleTime, uint Oversampling, uint Factor, out SamplingRate samplingRate)
        {
            if (SamplingRate._TryShort(BaseSampleTime, Oversampling, Factor, out uint ShortedBastTime, out uint ShortedOversample))
            {
                samplingRate = new SamplingRate(ShortedBastTime, ShortedOversample);
                return true;
            }

            samplingRate = null;
            return false;
        }

        /// <summary>
        /// calculate smaller value for max
        /// </summary>
        /// <param name="Larger"></param>
        /// <param name="Smaller"></param>
        /// <param name="ShortedLarger">result value</param>
        /// <param name="ShortedSmaller">result value</param>
        private static void _Short(uint Larger, uint Smaller, out uint ShortedLarger, out uint ShortedSmaller)
        {
            //first we try some normal denominators:
            if (_TryShort(Larger, Smaller, 10, out ShortedLarger, out ShortedSmaller))
            {
                return;
            }

            // Trial divisors stop at half of Smaller; when Smaller itself divides Larger, the
            // Short caller handles it before reaching here.
            for (uint i = 2; i <= Smaller / 2; i++) //half is the last chance
            {
                if (_TryShort(Larger, Smaller, i, out ShortedLarger, out ShortedSmaller))
                {
                    return;
                }
            }

            // No common divisor was found, so the pair is returned unchanged.
            ShortedLarger = Larger;
            ShortedSmaller = Smaller;
        }

        /// <summary>
        /// shorts the <paramref name="BaseSampleTime"/> and <paramref name="Oversampling"/>
        /// </summary>
        /// <param name="BaseSampleTime"></param>
        /// <param name="Oversampling"></param>
        /// <returns></returns>
        private static SamplingRate Short(uint BaseSampleTime, uint Oversampling)
        {
            //we won't change anything
            if (Oversampling <= 1)
            {
                return new SamplingRate(BaseSampleTime, Oversampling);
            }

            //we just have to remove the oversampling
            if (BaseSampleTime % Oversampling == 0)
            {
                // An evenly divisible pair reduces straight to a plain base time, e.g. 1000 / 4
                // gives 250 / 1.
                return new SamplingRate(BaseSampleTime / Oversampling, 1);
            }

            //we have to calclulate the shorted scaling
            SamplingRate._Short(BaseSampleTime, Oversampling, out uint ShortedBaseSampleTime, out uint ShortedOversampling);
            return new SamplingRate(ShortedBaseSampleTime, ShortedOversampling);
        }

        /// <summary>
        /// we compare parts of a division without calculating the result
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns>X1 / Y1 == X2 / Y2</returns>
        private static bool CompareValue(SamplingRate first, SamplingRate second)
        {
            // Exactly one null means not equal; two nulls are equal.
            if ((object)first == null ^ (object)second == null)
            {
                return false;
            }

            if ((object)first == null)
            {
                return true;
            }

            // Cross-multiplying avoids division; the products are uint and can wrap for very large
            // values.
            return first.BaseSampleTime * second.Oversampling == second.BaseSampleTime * first.Oversampling; //(X1 / Y1 == X2 / Y2) == (X1 * Y2 == X2 * Y1)
        }

        /// <summary>
        /// we compare parts of a division without calculating the result
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns>X1 / Y1 &lt; X2 / Y2</returns>
        private static bool Smaller(SamplingRate first, SamplingRate second)
        {
            // Neither operand may be null here; a null throws NullReferenceException.
            return first.BaseSampleTime * second.Oversampling < second.BaseSampleTime * first.Oversampling; //X1 / Y1 < X2 / Y2 == (X1 * Y2 < X2 * Y1)
        }

        /// <summary>
        /// we compare parts of a division without calculating the result
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns>X1 / Y1 > X2 / Y2</returns>
        private static bool Bigger(SamplingRate first, SamplingRate second)
        {
            return first.BaseSampleTime * second.Oversampling > second.BaseSampleTime * first.Oversampling; //X1 / Y1 > X2 / Y2 == (X1 * Y2 > X2 * Y1)
        }

        internal static SamplingRate MinOrDefault(IEnumerable<SamplingRate> samplingRates)
        {
            SamplingRate Min = null;
            foreach (SamplingRate samplingRate in samplingRates)
            {
                // A null sequence element is ignored only while Min is still null; later it makes
                // the < comparison throw.
                if (Min == null || samplingRate < Min)
                {
                    Min = samplingRate;
                }
            }

            // An empty sequence gives null.
            return Min;
        }

        #endregion
    }
}
