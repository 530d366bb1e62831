namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    using System;

    /// <summary>
    /// A time position to go to (the position of a comment).
    /// </summary>
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(long position)
        {
            Position = position;
        }

        public long Position { get; }
    }
}
