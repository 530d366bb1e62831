using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// The <see cref="SingleChannelFrame"/> data buffer of an "as array bar" activated scope object.
    /// </summary>
    internal class DataBaseExportArrayChannelBuffer : DataBaseExportChannelBuffer
    {

        #region Constructor

        /// <summary>
        /// Initializes a <see cref="DataBaseExportArrayChannelBuffer"/> class.  
        /// </summary>
        public DataBaseExportArrayChannelBuffer(long StartTime)
            : base(StartTime)
        {

        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the corrected values.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        protected override IEnumerable<object> GetCorrectedValues(long StartTime, long EndTime, int idx)
        {
            return Frames.GetValues(StartTime, EndTime, idx);
        }

        #endregion
    }

    /// <summary>
    /// Time lookups on frames; they expect Times to be ascending and aligned with Values by index.
    /// </summary>
    internal static class ChannelFrameExtension
    {
        #region Internal Method

        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <returns></returns>
        internal static long GetEndTime(this SingleChannelFrame Frame)
        {
            // Throws on a frame with no times.
            return Frame.Times[Frame.Times.Count - 1];
        }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <returns></returns>
        internal static long GetStartTime(this SingleChannelFrame Frame)
        {
            return Frame.Times[0];
        }

        /// <summary>
        /// Returns the values of a frame in the given timeinterval.
        /// </summary>
        /// <param name="Frame">The frame.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal static IEnumerable<object> GetValues(this SingleChannelFrame Frame, long StartTime, long EndTime)
        {
            int startIdx = -1;
            // The search for a start index covers every sample, the last one included.
            int endIdx = Frame.Times.Count - 1;
            //Get start index
            for (int i = 0; i <= endIdx; i++)
            {
                if (Frame.Times[i] >= StartTime)
                {
                    startIdx = i;
                    break;
                }
            }
            //no value inside range
            if (startIdx == -1) yield break;
            //Get end index
            for (int i = startIdx; i <= endIdx; i++)
            {
                // The loop stops at the first sample beyond EndTime, so endIdx ends just before it.
                if (Frame.Times[i] > EndTime)
                {
                    endIdx = i - 1;
                    break;
                }
            }
            // This EndTime assignment only changes a local copy and has no effect on the result.
            if (startIdx > -1 && endIdx >= 0)
                EndTime = Frame.Times[endIdx];
            //return values
            for (int i = startIdx; i <= endIdx; i++)
            {
                // Values are yielded lazily, so the frame must not change while this is being
                // enumerated.
                yield return Frame.Values[i];
            }
        }
        /// <summary>
        /// Returns all times inside a frame in a given timeinterval.
        /// </summary>
        /// <param name="Frame">The frame.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal static IEnumerable<long> GetTimes(this SingleChannelFrame Frame, long StartTime, long EndTime)
        {
            foreach (long time in Frame.Times)
            {
                if (time >= StartTime && time <= EndTime)
                {
                    yield return time;
                }
            }
        }

        /// <summary>
        /// Returns all times inside the given frame enumerable and the given timeinterval.
        /// </summary>
        /// <param name="Frames">The frames.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal static IEnumerable<long> GetTimes(this IEnumerable<SingleChannelFrame> Frames, long StartTime, long EndTime)
        {
            foreach (SingleChannelFrame frame in Frames)
            {
                foreach (long time in frame.GetTimes(StartTime, EndTime))
                {
                    yield return time;
                }
                // The next frame starts one tick after this frame's end so a shared boundary time
                // is not returned twice.
                StartTime = frame.GetEndTime() + 1;
                // Also stops when the next start equals EndTime, so a sample exactly at EndTime in
                // a later frame is skipped.
                if (StartTime >= EndTime)
                    break;
            }
        }

        /// <summary>
        /// Returns all values inside the given frame enumerable and the given timeinterval.
        /// </summary>
        /// <param name="Frames">The frames.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal static IEnumerable<object> GetValues(this IEnumerable<SingleChannelFrame> Frames, long StartTime, long EndTime)
        {
            foreach (SingleChannelFrame frame in Frames)
            {
                foreach (object value in frame.GetValues(StartTime, EndTime))
                {
                    yield return value;
                }
                StartTime = frame.GetEndTime() + 1;
                if (StartTime >= EndTime)
                    break;
            }
        }

        /// <summary>
        /// Returns all values inside the given frame enumerable and the given timeinterval of the given subelement.
        /// </summary>
        /// <param name="Frames">The frames.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal static IEnumerable<object> GetValues(this IEnumerable<SingleChannelFrame> Frames, long StartTime, long EndTime, int idx)
        {
            foreach (SingleChannelFrame frame in Frames)
            {
                foreach (object value in frame.GetValues(StartTime, EndTime, idx))
                {
                    yield return value;
                }
                StartTime = frame.GetEndTime() + 1;
                if (StartTime >= EndTime)
                    break;
            }
        }

        /// <summary>
        /// Returns all values inside the given frame and the given timeinterval of the given subelement.
        /// </summary>
        /// <param name="Frame">the frame.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal static IEnumerable<object> GetValues(this SingleChannelFrame Frame, long StartTime, long EndTime, int idx)
        {
            // Same search as the whole-value overload; only the yielded element differs.
            int startIdx = -1;
            int endIdx = Frame.Times.Count - 1;
            //Get start index
            for (int i = 0; i <= endIdx; i++)
            {
                if (Frame.Times[i] >= StartTime)
                {
                    startIdx = i;
                    break;
                }
            }
            //no value inside range
            if (startIdx == -1) yield break;
            //Get end index
            for (int i = startIdx; i <= endIdx; i++)
            {
                if (Frame.Times[i] > EndTime)
                {
                    endIdx = i - 1;
                    break;
                }
            }
            if (startIdx > -1 && endIdx >= 0)
                EndTime = Frame.Times[endIdx];
            //return values
            for (int i = startIdx; i <= endIdx; i++)
            {
                // Each value must be enumerable; ElementAt throws when idx is outside the array,
                // and walks the array for every sample.
                yield return ((IEnumerable)Frame.Values[i]).Cast<object>().ElementAt(idx);
            }
        }

        /// <summary>
        /// Returns the nearest time to the given index found in any frame of the given framen enumerable.
        /// </summary>
        /// <param name="Frames">The frames.</param>
        /// <param name="Time">The time.</param>
        /// <returns></returns>
        internal static long GetNearestTime(this IEnumerable<SingleChannelFrame> Frames, long Time)
        {
            // Starts at 0, so if the first frame's nearest time is past Time, the comparison is
            // made against time 0.
            long LastTime = 0;
            foreach (SingleChannelFrame frame in Frames)
            {
                long Nearest = frame.GetNearestTime(Time);
                if (Nearest == Time)
                {
                    return Time;
                }
                else if (Nearest < Time)
                {
                    LastTime = Nearest;
                }
                else if (Nearest > Time)
                {
                    // On a tie between the earlier and later candidate, the earlier one is kept.
                    if (Math.Abs(LastTime - Time) <= Nearest - Time)
                    {
                        break;
                    }
                    else
                    {
                        LastTime = Nearest;
                        break;
                    }
                }
            }
            // Returns 0 when there are no frames.
            return LastTime;
        }
        /// <summary>
        /// Returns the nearest time for the given index inside the given frame.
        /// </summary>
        /// <param name="Frame">The frame.</param>
        /// <param name="Time">The time.</param>
        /// <returns></returns>
        internal static long GetNearestTime(this SingleChannelFrame Frame, long Time)
        {
            //given time stamp in this buffer?
            if (Frame.Times.Contains(Time))
                return Time;
            //is given less than first time index?
            if (Frame.Times[0] > Time)
                return Frame.Times[0];
            //is given bigger than last time index?
            if (Frame.Times[Frame.Times.Count - 1] < Time)
                return Frame.Times.Last();
            //return next determined element
            long LastTime = 0;
            // Times lie inside the frame's range here, so a later time above Time is always found.
            foreach (long i in Frame.Times)
            {
                if (i <= Time)
                {
                    LastTime = i;
                }
                else if (i > Time)
                {
                    // On equal distance the earlier time wins, e.g. samples 100 and 200 with Time
                    // 150 returns 100.
                    if (Time - LastTime <= i - Time)
                        break;
                    else
                    {
                        LastTime = i;
                        break;
                    }
                }
            }
            return LastTime;
        }

        #endregion
    }
}
