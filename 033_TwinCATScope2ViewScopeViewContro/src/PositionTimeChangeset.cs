/*
 * Plain data carriers for chart timing. PositionTimeChangeset bundles a time base and a position
 * with optional per-axis ranges and a scroll flag, and AxisRangeSet pairs an axis with a value
 * range and an autoscale flag. Each EventArgs class exposes one or two values that are fixed when
 * it is built.
 */
namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using TwinCAT.Scope2.Charting.ChartingBase;

    using System;
    using System.Collections.Generic;

    internal class PositionTimeChangeset
    {
        #region Variables
        internal long timeBase;
        internal long position;
        internal List<AxisRangeSet> YScales;
        internal bool scroll;
        #endregion


        #region Konstruktoren
        /// <summary>
        /// Base constructor, which the other two chain to, so YScales starts as a non-null empty
        /// list.
        /// </summary>
        internal PositionTimeChangeset (long timeBase, long position)
        {
            this.timeBase = timeBase;
            this.position = position;
            YScales = new List<AxisRangeSet>( );
            scroll = false;
        }

        internal PositionTimeChangeset (long timeBase, long position, List<AxisRangeSet> yScales)
            : this(timeBase, position)
        {
            // A null yScales keeps the empty list; a non-null list is stored by reference, so
            // later changes the caller makes to it show up here.
            if (yScales != null)
                YScales = yScales;
        }

        /// <summary>
        /// Sets only scroll on top of the base constructor, so YScales stays empty.
        /// </summary>
        internal PositionTimeChangeset (long timeBase, long position, bool scroll)
            : this(timeBase, position)
        {
            this.scroll = scroll;
        }
        #endregion
    }

    internal class AxisRangeSet
    {
        #region Variables
        internal Axis Axis;
        internal ValueRange ValueRange;
        internal bool Autoscale;
        #endregion

        #region Konstruktoren
        internal AxisRangeSet (Axis axis, ValueRange valRange, bool autoscale)
        {
            Axis = axis;
            ValueRange = valRange;
            Autoscale = autoscale;
        }
        #endregion
    }

    public class DisplayWidthEventArgs : EventArgs
    {
        private long displayWidth;

        public long DisplayWidth
        {
            get { return displayWidth; }
        }

        internal DisplayWidthEventArgs (long dWidth)
        		{
            displayWidth = dWidth;
        		}
    }

    public class DisplayModeEventArgs : EventArgs
    {
        private bool live;

        public bool Live
        {
            get { return live; }
        }

        internal DisplayModeEventArgs (bool live)
        		{
            this.live = live;
        		}
    }

    public class MouseModeEventArgs : EventArgs
    {
        private MouseModes mouseMode;

        public MouseModes MouseMode
        {
            get { return mouseMode; }
        }

        internal MouseModeEventArgs (MouseModes mouseMode)
        {
            this.mouseMode = mouseMode;
        }
    }

    /// <summary>
    /// The start time is readable only inside the assembly while the end time is public; both are
    /// fixed by the constructor.
    /// </summary>
    internal class ChartTimePosEventArgs : EventArgs
    {
        private long chartStartTime;
        internal long ChartStartTime
        {
            get { return chartStartTime; }
        }

        private long chartEndTime;
        public long ChartEndTime
        {
            get { return chartEndTime; }
        }

        internal ChartTimePosEventArgs (long start, long end)
        		{
            chartStartTime = start;
            chartEndTime = end;
        		}
    }
}
