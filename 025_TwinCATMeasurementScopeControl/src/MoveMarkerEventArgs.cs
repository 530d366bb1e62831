/*
 * Carries a chart marker and the direction to move it. Both are set by the constructor and can be
 * read only internally.
 */
using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.Presenter;

namespace TwinCAT.Measurement.Scope.Control
{
    class MoveMarkerEventArgs : EventArgs
    {
        /// <summary>
        ///  eventargs for moving of markers in chart
        /// </summary>
        public MoveMarkerEventArgs(Marker marker, MoveDirection moveDirection)
        {
            Marker = marker;
            MoveDirection = moveDirection;
        }
        internal Marker Marker { get; private set; }

        internal MoveDirection MoveDirection { get; private set; }
    }
}
