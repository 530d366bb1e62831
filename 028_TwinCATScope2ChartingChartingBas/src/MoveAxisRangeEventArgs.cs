/*
 * Event data for shifting an axis range, holding where the move starts and whether it goes forward
 * or backward. Both values are fixed once the object is constructed.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class MoveAxisRangeEventArgs : EventArgs
    {
        public MoveAxisRangeEventArgs(double moveStart, MoveDirection direction)
        {
            this.MoveStart = moveStart;
            this.Direction = direction;
        }

        private double _moveStart;
        public double MoveStart
        {
            get { return _moveStart; }
            private set { _moveStart = value; }
        }

        /// <summary>
        /// Nested enum, so callers refer to it as MoveAxisRangeEventArgs.MoveDirection.
        /// </summary>
        public enum MoveDirection
        {
            Forward,
            Backward
        }
        private MoveDirection _direction;
        public MoveDirection Direction
        {
            get { return _direction; }
            private set { _direction = value; }
        }
    }
}
