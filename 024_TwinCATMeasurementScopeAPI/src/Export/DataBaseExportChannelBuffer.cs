using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// The <see cref="SingleChannelFrame"/> data buffer of a scope object.
    /// </summary>
    internal class DataBaseExportChannelBuffer
    {

        #region Private Fields

        /// <summary>
        /// All content of this buffer.
        /// </summary>
        protected LinkedList<SingleChannelFrame> Frames;

        /// <summary>
        /// The latest recorded time
        /// </summary>
        internal long EndTime;

        /// <summary>
        /// The signals differents to a common time base
        /// </summary>
        internal long TimeCorrection;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Initializes a <see cref="DataBaseExportChannelBuffer"/> class.  
        /// </summary>
        public DataBaseExportChannelBuffer(long StartTime)
        {
            // One below StartTime, so the first frame is accepted when its last time is at or
            // after StartTime.
            EndTime = StartTime - 1;
            Frames = new LinkedList<SingleChannelFrame>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the given frame to the buffer and update the end time. 
        /// </summary>
        /// <param name="Frame">The frame.</param>
        internal void AddFrame(SingleChannelFrame Frame)
        {
            // A one-value frame is rejected on the assumption that array bar data arrives in that
            // form from a scope server that is too old.
            if (Frame.Values.Count == 1)
            {
                throw new InvalidOperationException(Resource.DataBaseExportChannelBuffer_AddFrame_To_Export_ArrayBar_Channels_Scope_Server_needs_to_be_updated);
            }

            // Frames whose last time is not newer than the end time already stored are dropped, so
            // overlapping or repeated frames are not stored twice.
            if (Frame.Times[Frame.Times.Count - 1] > EndTime)
            {
                Frames.AddLast(Frame);
                EndTime = Frame.GetEndTime();
            }
        }

        /// <summary>
        /// Sets the time correction.
        /// </summary>
        /// <param name="Time">The time.</param>
        internal void SetTimeCorrection(long Time)
        {
            long NearestTime = Frames.GetNearestTime(Time);
            // The offset from the requested time to the nearest stored sample, e.g. samples at 100
            // and 200 with Time 130 gives a correction of -30.
            TimeCorrection = NearestTime - Time;
        }

        /// <summary>
        /// Sets the time correction.
        /// </summary>
        /// <param name="Time">The time.</param>
        /// <param name="RefCorrection">The reference correction.</param>
        internal void SetTimeCorrection(long Time, long RefCorrection)
        {
            // Looks up the nearest sample near the reference channel's shifted time but stores the
            // offset against the unshifted time.
            long NearestTime = Frames.GetNearestTime(Time + RefCorrection);
            TimeCorrection = NearestTime - Time;
        }

        /// <summary>
        /// Return all times in the given time inteval without correction.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        internal IEnumerable<long> GetCorrectedTimes(long StartTime, long EndTime)
        {
            return Frames.GetTimes(StartTime, EndTime);
        }

        /// <summary>
        /// Return all times in the given time inteval with correction.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal IEnumerable<long> GetTimes(long StartTime, long EndTime)
        {
            // Returns stored raw times, not shifted back by the correction.
            return GetCorrectedTimes(StartTime + TimeCorrection, EndTime + TimeCorrection);
        }


        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal virtual IEnumerable<object> GetValues(long StartTime, long EndTime, int idx)
        {
            return GetCorrectedValues(StartTime + TimeCorrection, EndTime + TimeCorrection, idx);
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        protected virtual IEnumerable<object> GetCorrectedValues(long StartTime, long EndTime, int idx)
        {
            return Frames.GetValues(StartTime, EndTime);
        }

        /// <summary>
        /// Removes all entries from the buffer expect the last one for the given EndTime (corrected).
        /// </summary>
        /// <param name="EndTime">The end time.</param>
        internal void TrimBuffer(long EndTime)
        {
            TrimCorrectedBuffer(EndTime + TimeCorrection);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Removes all entries from the buffer expect the last one for the given EndTime.
        /// </summary>
        /// <param name="EndTime">The end time.</param>
        protected void TrimCorrectedBuffer(long EndTime)
        {
            // Only frames that end entirely before the limit are removed; a frame reaching over it
            // stays for the next block.
            while (Frames.Count > 0 && Frames.First.Value.GetEndTime() < EndTime)
            {
                Frames.RemoveFirst();
            }
        }

        #endregion
    }
}
