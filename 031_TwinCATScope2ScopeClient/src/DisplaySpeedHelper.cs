/*
 * Chooses an update interval for a display from its display width, both in 100 ns units. The width
 * is mapped to the first width class at least as large, then shifted by an offset, with three more
 * classes for historical data. The result is capped at the highest class allowed for live or
 * historical data, and one entry of that class's interval list is picked. A positive offset forces
 * the longest interval of the class.
 */
using System;

namespace TwinCAT.Scope2.ScopeClient
{
    internal static class DisplaySpeedHelper
    {
        /// <summary>
        /// All constants here are in 100 ns units, the same scale FromMilliSeconds produces by
        /// multiplying milliseconds by 10000.
        /// </summary>
        internal static readonly long MinDataFrameTime = 750000L; // 75ms
        internal static readonly long DisplayWidthLiveMinimum  = 1000000L; // 100ms
        internal static readonly long MaxInfoFrameTime = 5000000L; // 500ms
        internal static readonly long MinInfoFrameTime = 1000000L; // 100ms
        private static readonly long[] DisplayWidthClasses = new long[]
        {
            DisplaySpeedHelper.DisplayWidthLiveMinimum, //   100 ms
              10000000L, //     1 s
              40000000L, //     4 s
             100000000L, //    10 s
             250000000L, //    25 s
             600000000L, //     1 min
            6000000000L, //    10 min
           36000000000L  //     1 h
        }; // in 100 ns units
        /// <summary>
        /// Each entry lists intervals from longest to shortest; live lookups are capped at index 4,
        /// historical ones at the last entry.
        /// </summary>
        private static readonly DisplaySpeedHelper.SpeedClass[] SpeedClasses = new DisplaySpeedHelper.SpeedClass[]
        {
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 75, 60, 50, 25 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 100, 75, 50, 25 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 150, 100, 75, 50 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 300, 200, 100, 75 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 500, 300, 200, 100 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 1000, 750, 500, 250 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 2500 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 5000 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 10000 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 30000 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 120000 }),
            DisplaySpeedHelper.SpeedClass.FromMilliSeconds(new long[] { 600000 }),
        };
        private static readonly int MaxLiveClassIdx = 4;
        private static readonly int MaxHistClassIdx = SpeedClasses.Length - 1;

        private static int FindDisplayWidthClassIndex(long displayWidth)
        {
            for (int i = 0; i < DisplayWidthClasses.Length; i++)
            {
                if (displayWidth <= DisplayWidthClasses[i])
                {
                    return i;
                }
            }
            // Widths above the last class (1 h) yield one past the end; the caller's cap keeps
            // this from indexing SpeedClasses out of range.
            return DisplayWidthClasses.Length;
        }

        private static long _FindDisplaySpeed(long displayWidth, int offset, int maxClassIndex, int speedIndex)
        {
            // E.g. a 30 s width (300000000) first fits the 1 min class, index 5; live with offset
            // 0 it is capped to 4, giving {500, 300, 200, 100} ms, so speedIndex 1 returns 3000000
            // (300 ms).
            int classIdx = FindDisplayWidthClassIndex(displayWidth) + offset;
            if (classIdx > maxClassIndex)
            {
                classIdx = maxClassIndex;
            }
            return SpeedClasses[classIdx].GetSpeed(speedIndex);
        }

        internal static long FindDisplaySpeed(long displayWidth, int offset, int index, bool isHistorical)
        {
            if (isHistorical)
            {
                // Historical data starts three classes slower, e.g. a 30 s width goes from class 5
                // to 8, a 10 s interval; when the offset ends up positive, index is then reset to
                // 0.
                offset += 3;
            }

            // The offset is clamped after the historical shift, so a negative offset can at most
            // cancel that shift and never selects a class faster than the width's own.
            if (offset < 0)
            {
                // throttle down
                offset = 0;
            }
            else if (offset > 0)
            {
                // throttle up
                // if index already was called with 0 then this will not change the result
                index = 0;
            }

            return _FindDisplaySpeed(displayWidth, offset, isHistorical ? MaxHistClassIdx : MaxLiveClassIdx, index);
        }
        private struct SpeedClass
        {
            private readonly Int64[] Speeds;

            public SpeedClass(params Int64[] values)
            {
                // Copies the values so the struct doesn't share the caller's array.
                this.Speeds = new Int64[values.Length];
                Array.Copy(values, this.Speeds, values.Length);
            }

            public static DisplaySpeedHelper.SpeedClass FromMilliSeconds(params Int64[] values)
            {
                Int64[] speeds = new Int64[values.Length];
                Array.Copy(values, speeds, values.Length);
                for (int i = 0; i < speeds.Length; i++)
                {
                    speeds[i] = speeds[i] * 10000;
                }
                return new DisplaySpeedHelper.SpeedClass(speeds);
            }

            /// <summary>
            /// Out-of-range indices are clamped: a negative index gives the first (longest)
            /// interval and a too-large one the last, so single-entry classes return their one
            /// value for any index.
            /// </summary>
            public Int64 GetSpeed(int index)
            {
                if (index < 0)
                {
                    return this.Speeds[0];
                }
                if (index >= this.Speeds.Length)
                {
                    return this.Speeds[this.Speeds.Length - 1];
                }
                return this.Speeds[index];
            }
        }
    }
}
