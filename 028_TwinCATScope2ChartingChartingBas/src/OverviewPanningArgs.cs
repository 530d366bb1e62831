/*
 * Event data for panning in an overview, exposing the panned rectangle, a move flag and a panning
 * mode as public writable fields.
 */
using System;
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class OverviewPanningArgs : EventArgs
    {      
        public enum PanningMode{
            Move,
            ShiftLeft,
            ShiftRight
        }

        public Rectangle PannedRectangle;
        public bool Move;
        public PanningMode Mode;

        /// <summary>
        /// Mode falls back to Move when the caller omits it.
        /// </summary>
        public OverviewPanningArgs(Rectangle newRect, bool move, PanningMode mode = PanningMode.Move) {
            this.Move = move;
            this.PannedRectangle = newRect;
            this.Mode = mode;
        }
    }
}
