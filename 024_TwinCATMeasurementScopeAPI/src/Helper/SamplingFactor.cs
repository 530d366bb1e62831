using System;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Smallest scaling port of two <see cref="SamplingRate"/>
    /// </summary>
    internal class SamplingFactor
    {
        /// <summary>
        /// base temple
        /// </summary>
        public SamplingFactor()
        {
            Primary = 1;
            Secondary = 1;
            Factor = 1;
        }

        /// <summary>
        /// Smallest scaling port
        /// </summary>
        /// <param name="Primary">value is equal to 1. Indicates if the system is dividable by 1</param>
        /// <param name="Secondary">Amount of the times <paramref name="Primary"/> should multiplyer</param>
        public SamplingFactor(uint Primary, uint Secondary)
        {
            this.Primary = Primary;
            this.Secondary = Secondary;
            // Factor is Secondary per Primary, e.g. 3 and 10 give about 3.33.
            Factor = (double)Secondary / Primary;
        }

        /// <summary>
        /// calculate the Smallest scaling port of two <see cref="SamplingRate"/>
        /// </summary>
        /// <param name="PrimaryRate"></param>
        /// <param name="SecondaryRate"></param>
        public SamplingFactor(SamplingRate PrimaryRate, SamplingRate SecondaryRate)
        {
            SamplingFactor.CalculateFactors(PrimaryRate, SecondaryRate, out uint Primary, out uint Secondary);
            this.Primary = Primary;
            this.Secondary = Secondary;
            Factor = (double)Secondary / Primary;
        }

        private static void CalculateFactors(SamplingRate PrimaryRate, SamplingRate SecondaryRate, out uint Primary, out uint Secondary)
        {
            //equal
            if (PrimaryRate == SecondaryRate)
            {
                Primary = 1;
                Secondary = 1;
                return;
            }

            //just an os value
            if (PrimaryRate.BaseSampleTime == SecondaryRate.BaseSampleTime)
            {
                // With the same base time the counts follow the oversampling in swapped order:
                // oversampling 2 against 4 gives 4 : 2.
                Primary = SecondaryRate.Oversampling;
                Secondary = PrimaryRate.Oversampling;
                return;
            }

            if (PrimaryRate.BaseSampleTime < SecondaryRate.BaseSampleTime)
            {
                // The larger base time is divided by the smaller one and reduced; e.g. primary
                // 1000 and secondary 3000 reduce to 3 / 1, giving 1 : 3 with unit oversampling.
                SamplingRate ShortSamplingRate = SamplingRate.CreateShort(SecondaryRate.BaseSampleTime, PrimaryRate.BaseSampleTime);
                Primary = ShortSamplingRate.Oversampling * SecondaryRate.Oversampling;
                Secondary = ShortSamplingRate.BaseSampleTime * PrimaryRate.Oversampling;
                return;
            }

            // Mirror case with the larger primary base time; 3000 against 1000 gives 3 : 1.
            SamplingRate ShortRate = SamplingRate.CreateShort(PrimaryRate.BaseSampleTime, SecondaryRate.BaseSampleTime);
            Primary = ShortRate.BaseSampleTime * SecondaryRate.Oversampling;
            Secondary = ShortRate.Oversampling * PrimaryRate.Oversampling;
        }

        /// <summary>
        /// value is mostly 1. Indicates if the system is dividable by 1
        /// </summary>
        public uint Primary { get; }
        /// <summary>
        /// Amount of the times <see cref="Primary"/> should multiplyer
        /// </summary>
        public uint Secondary { get; }
        /// <summary>
        /// calculated factor of <see cref="Primary"/> and <see cref="Secondary"/>
        /// </summary>
        public double Factor { get; }

        public bool IsEqual => Primary == Secondary;

        /// <summary>
        /// marker of the current multiplyer
        /// </summary>
        /// <remarks>No threadsafe</remarks>
        public uint CurrentMuliplyerIndex { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} : {1}", Primary, Secondary);
        }
        /// <summary>
        /// calculates the number of sample for the given index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public uint MulitplyerByIndex(uint index)
        {
            //Int is int so we won't use it to save some time!
            if (Primary == 1)
            {
                return Secondary;
            }

            return MixedBlockSize(index);
        }

        /// <summary>
        /// calculates the next index by peek without increment the internal <see cref="CurrentMuliplyerIndex"/>
        /// </summary>
        /// <returns>next calculated index</returns>
        public uint PeekMultiplyer()
        {
            //one check for index less than
            return MulitplyerByIndex(CurrentMuliplyerIndex);
        }

        /// <summary>
        /// calculates the next index by peek and increments the internal <see cref="CurrentMuliplyerIndex"/>
        /// </summary>
        /// <returns>next calculated index</returns>
        public uint PopMultiplyer()
        {
            //one check for index less than
            uint Mulitplyer = PeekMultiplyer();
            // The index wraps after Primary steps, so one cycle hands out blocks summing to
            // Secondary.
            CurrentMuliplyerIndex = (CurrentMuliplyerIndex + 1) % Primary;
            return Mulitplyer;
        }

        /// <summary>
        /// resets the <see cref="CurrentMuliplyerIndex"/> back to index
        /// </summary>
        /// <param name="index">could be less than <see cref="Primary"/></param>
        public void ResetMultiplyer(uint index = 0)
        {
            // An index equal to or above Primary could never be reached by PopMultiplyer.
            if (index >= Primary)
            {
                throw new ArgumentException("Index should not be greater then or equal to Primary");
            }

            CurrentMuliplyerIndex = index;
        }

        /// <summary>
        /// caluclates the sample counts of a partial datasets per iteration
        /// </summary>
        /// <param name="index">0 based iterations</param>
        /// <returns>count of samples for the wanted iteration</returns>
        private uint LargerBlocksFirst(uint index)
        {
            // Spreads Secondary over Primary blocks: 10 over 3 gives one block of 4 and two of 3.
            uint SmallerBlockCount = Secondary / Primary;
            uint LargerBlockCount = Secondary % Primary;

            //can't round because we have to round different

            if (index >= LargerBlockCount)
            {
                return SmallerBlockCount;
            }
            else
            {
                return SmallerBlockCount + 1;
            }
        }

        /// <summary>
        /// caluclates the sample count of the next block 
        /// </summary>
        /// <param name="index">0 based iterations</param>
        /// <returns>count of samples for the wanted iteration</returns>
        private uint MixedBlockSize(uint index)
        {
            // Block sizes come from the rounded-up running totals; with Factor 10/3 the blocks for
            // indexes 0, 1, 2 are 4, 3, 3, which sum to 10.
            if (index == 0)
            {
                //first block is the larger block because we get the less samples
                return (uint)System.Math.Ceiling(Factor);
            }
            else if (index == Primary - 1)
            {
                //the last part is adjusted to the difference between the to sample rates
                return Secondary - CountBeforeIndex(index);
            }
            else
            {
                //we are on the edge. The diff between the index could differ becaue of the rounding
                return CountBeforeIndex(index + 1) - CountBeforeIndex(index);
            }
        }

        /// <summary>
        /// counts the samplecount before the <paramref name="index"/>
        /// </summary>
        /// <param name="index">don't count this index</param>
        /// <returns>count of samples</returns>
        private uint CountBeforeIndex(uint index)
        {
            // Rounding up the running total keeps the blocks in step with the ratio; with index 2
            // and Factor 10/3 the result is 7.
            return (uint)System.Math.Ceiling(Factor * index);
        }
    }
}
