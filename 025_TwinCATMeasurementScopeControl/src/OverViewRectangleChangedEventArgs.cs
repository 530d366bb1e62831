using System;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// EventArgs for OverviewRectangleChanged event.
    /// </summary>
    public class OverViewRectangleChangedEventArgs : System.EventArgs
    {
		/// <summary>
        /// Cursors start.
        /// </summary>
        public long RectangleStart { get; private set; }	// read-only

		/// <summary>
        /// Cursors end.
        /// </summary>
        public long RectangleEnd { get; private set; }	// read-only
        /// <summary>
        /// Cursors has already been been changed due to zooming
        /// </summary>
        public bool SetRectangle { get; set; }
        /// <summary>
        /// IsMoving is fixed by the constructor. SetRectangle is the only flag handlers can change.
        /// </summary>
        public bool IsMoving { get; private set; }
        /// <summary>
        /// Mode keeps its enum default when the three-argument constructor is used.
        /// </summary>
        public OverviewPanningArgs.PanningMode Mode { get; private set; }	// read-only

		/// <summary>
        /// Constructor.
        /// </summary>
		/// <param name="Start">Cursor start.</param>
		/// <param name="End">Cursor end.</param>      
		public OverViewRectangleChangedEventArgs(long Start, long End, bool IsMoving)
        {
            this.IsMoving = IsMoving;
            RectangleStart = Start;
            RectangleEnd = End;
            // Handlers set SetRectangle to true when they have already applied the rectangle, for
            // example after zooming.
            SetRectangle = false;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Start">Cursor start.</param>
        /// <param name="End">Cursor end.</param>
        public OverViewRectangleChangedEventArgs(long Start, long End, bool IsMoving, OverviewPanningArgs.PanningMode mode) : this(Start, End, IsMoving)
        {
            Mode = mode;
        }
    }
}
