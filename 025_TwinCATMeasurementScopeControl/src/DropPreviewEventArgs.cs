using System;

namespace TwinCAT.Measurement.Scope.Control
{
    public class DropPreviewEventArgs : EventArgs
    {
        /// <summary>
        /// Describes what a drop would do on a target track before it happens, so the view can
        /// preview the result.
        /// </summary>
        public DropPreviewEventArgs(DataTrackVM target, bool newTrack, bool moveTrack, DataElementVM previousElement, bool clear)
        {
            Target = target;
            NewTrack = newTrack;
            MoveTrack = moveTrack;
            PreviousElement = previousElement;
            Clear = clear;
        }

        public DataTrackVM Target { get; }

        public bool NewTrack { get; }

        public bool MoveTrack { get; }

        /// <summary> Preview current state of the data track when it would be dragged over it. </summary>
        public DataElementVM PreviousElement { get; }

        /// <summary> Preview current state of the data track when it would be dragged away. </summary>
        public bool Clear { get; }
    }
}
