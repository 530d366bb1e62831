using System;
using System.Collections.Generic;
using TwinCAT.Analytics.DataScout;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Asks the track editor to move a dropped track next to the track it was dropped on.
    /// </summary>
    internal class MoveTrackEventArgs : EventArgs
    {
        public MoveTrackEventArgs(BaseTrack track, BaseTrack target)
        {
            Track = track;
            TargetTrack = target;
        }

        public BaseTrack Track { get; }
        public BaseTrack TargetTrack { get; }
    }

    /// <summary>
    /// Collects the values of the tracks at a marker, for the marker's value text in the chart.
    /// </summary>
    public class GetMarkerValuesEventArgs : EventArgs
    {
        public List<SingleValueSample> Values { get; set; }
    }

    /// <summary>
    /// The mouse position over a data element, in pixels from its left edge (value preview).
    /// </summary>
    public class HoverEventArgs : EventArgs
    {
        public HoverEventArgs(double mouseXPos) { MouseXPos = mouseXPos; }

        public double MouseXPos { get; }
    }

    /// <summary>
    /// A drag of a data element's start or end handle: the mouse position now and where the drag began.
    /// </summary>
    public class MouseCommandArgs : EventArgs
    {
        public MouseCommandArgs(System.Windows.Point currentPosition, System.Windows.Point positionOffset)
        {
            CurrentPosition = currentPosition;
            PositionOffset = positionOffset;
        }

        public System.Windows.Point CurrentPosition { get; }
        public System.Windows.Point PositionOffset { get; }
    }
}
