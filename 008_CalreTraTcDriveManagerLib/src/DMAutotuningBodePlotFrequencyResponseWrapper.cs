using System;
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Class wrapping the Bode plot response
    /// </summary>
    public class DMAutotuningBodePlotFrequencyResponseWrapper : ICloneable
    {
        /// <summary>
        /// Bode plot response data
        /// </summary>
        public List<BodeResultValue> FrequencyResponse = new List<BodeResultValue>();

        /// <summary>
        /// Method is storing Bode plot data
        /// </summary>
        /// <param name="Frequency"></param>
        /// <param name="ClosedLoopGain"></param>
        /// <param name="ClosedLoopPhase"></param>
        /// <param name="OpenLoopGain"></param>
        /// <param name="OpenLoopPhase"></param>
        /// <param name="ProcessGain"></param>
        /// <param name="ProcessPhase"></param>
        public void SetBodePlotFrequencyResponse(double Frequency, double ClosedLoopGain, double ClosedLoopPhase, double OpenLoopGain, double OpenLoopPhase, double ProcessGain, double ProcessPhase)
        {
            // Adds one point in call order; the list is neither sorted by frequency nor checked
            // for duplicates.
            FrequencyResponse.Add(new BodeResultValue(Frequency, ClosedLoopGain, ClosedLoopPhase, OpenLoopGain, OpenLoopPhase, ProcessGain, ProcessPhase));
        }

        /// <summary>
        /// Check if frequency response is available
        /// </summary>
        public bool HasFrequencyResponse
        {
            // False when the list is null as well as when it is empty.
            get { return FrequencyResponse?.Count > 0; }
        }

        /// <summary>
        /// Get actual Bode plot result as frequency response object
        /// </summary>
        /// <returns></returns>
        public List<Tuple<double, double, double, double, double, double, double>> GetFrequencyResponse()
        {
            // Stays null when there is no data, so callers get null rather than an empty list.
            List<Tuple<double, double, double, double, double, double, double>> result = null;

            if (this.HasFrequencyResponse == true)
            {
                result = new List<Tuple<double, double, double, double, double, double, double>>();

                foreach (var item in FrequencyResponse)
                {
                    result.Add(new Tuple<double, double, double, double, double, double, double>(
                        item.fFrequency,
                        item.fClosedLoopGain,
                        item.fClosedLoopPhase,
                        item.fOpenLoopGain,
                        item.fOpenLoopPhase,
                        item.fProcessGain,
                        item.fProcessPhase
                        ));
                }
            }

            return result;
        }

        /// <summary>
        /// Shadow Clone method of this object
        /// </summary>
        /// <returns>New DMAutotuningBodePlotFrequencyResponseWrapper object</returns>
        public object Clone()
        {
            // The list is copied so adding to the clone does not change the original, but the
            // BodeResultValue items are shared.
            var tmp = (DMAutotuningBodePlotFrequencyResponseWrapper)this.MemberwiseClone();
            tmp.FrequencyResponse = new List<BodeResultValue>(this.FrequencyResponse);
            return tmp;
        }
    }
}
