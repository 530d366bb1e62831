/*
 * Data holders for a Bode plot: a single frequency point with its gain and phase, and a model that
 * holds the frequency resolution, the number of points and the array that receives them.
 */
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using Privalix.TcDriveCommon;
using CalreTra.TcDriveBase;


namespace CalreTra.TcDriveManagerLib
{
    public class BodePlotFrequencyResponse
    {
        public double Frequency;
        public double Gain;
        public double Phase;

        public BodePlotFrequencyResponse()
        {}

        public BodePlotFrequencyResponse(double freq, double gain, double phase)
        {
            this.Frequency = freq;
            this.Gain = gain;
            this.Phase = phase;
        }

        /// <summary>
        /// Returns an independent copy; all three fields are doubles, so the copy shares nothing
        /// with the original.
        /// </summary>
        public BodePlotFrequencyResponse Clone()
        {
            return new BodePlotFrequencyResponse(Frequency, Gain, Phase);
        }


    }

    public class DMAdvancedTuningBodePlotModel
    {
        public double FreqResolution;
        public int FreqNumber;
        public BodePlotFrequencyResponse[] FrequencyReponse;

        public DMAdvancedTuningBodePlotModel()
        { }

        public DMAdvancedTuningBodePlotModel(double FreqResolution, int FreqNumber)
        {
            this.FreqResolution = FreqResolution;
            this.FreqNumber = FreqNumber;
            // The array is allocated only for a positive count and its slots start null; for zero
            // or a negative count FrequencyReponse stays null.
            if(FreqNumber>0)
            {
                FrequencyReponse = new BodePlotFrequencyResponse[FreqNumber];
            }
        }
    }
}
