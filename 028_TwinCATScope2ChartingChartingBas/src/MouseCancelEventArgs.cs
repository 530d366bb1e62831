/*
 * Event data for mouse scrolling of a chart, giving handlers a Cancel flag and a Redraw flag. The
 * full constructor keeps the start and end points and their pixel difference, and from the client
 * rectangle it derives the move as a fraction of the chart size.
 */
using System;
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Event args for charts beeing scrolled
    /// </summary>
    public class MouseCancelEventArgs : EventArgs
    {
        private bool cancel;

        private bool redraw;

        private Point startLocation;

        private int moveX;
        private int moveY;

        private Point endLocation;
        private RectangleF clientRect;

        /// <summary>
        /// Initializes a new instance of the MouseCancelEventArgs class
        /// </summary>
        /// <param name="cancel">User provided cancel value</param>
        public MouseCancelEventArgs(bool cancel)
        {
            this.cancel = cancel;
            // Every constructor sets Redraw to true, so a handler must clear it to suppress a
            // redraw.
            this.redraw = true;
        }

        /// <summary>
        /// Initializes a new instance of the MouseCancelEventArgs class
        /// </summary>
        public MouseCancelEventArgs(Point start)
        {
            this.startLocation = start;
            this.redraw = true;
        }

        public MouseCancelEventArgs(Point start, Point move, RectangleF clientRect)
        {
            this.startLocation = start;
            this.endLocation = move;
            // Pixel delta from start to end, for example start (10,20) and move (40,5) give MoveX
            // 30 and MoveY -15.
            this.moveX = move.X - start.X;
            this.moveY = move.Y - start.Y;
            this.clientRect = clientRect;
            this.redraw = true;
        }

        /// <summary>
        /// Gets or sets the User provided cancel value
        /// </summary>
        public bool Cancel
        {
            get { return this.cancel; }
            set { this.cancel = value; }
        }

        public bool Redraw
        {
            get { return this.redraw; }
            set { this.redraw = value; }
        }

        public Point StartLocation
        {
            get { return this.startLocation; }
            set { this.startLocation = value; }
        }

        /// <summary>
        /// Setting MoveX or MoveY does not update EndLocation, but it does change the relative
        /// move.
        /// </summary>
        public int MoveX
        {
            get { return this.moveX; }
            set { this.moveX = value; }
        }

        public int MoveY
        {
            get { return this.moveY; }
            set { this.moveY = value; }
        }

        public Point EndLocation
        {
            get { return this.endLocation; }
            set { this.endLocation = value; }
        }

        public float RelativeMoveX
        {
            get
            {
                // An empty or negative width returns 0 instead of dividing, so a default rectangle
                // yields no relative move.
                if(this.clientRect.Width <= 0)
                    return 0f;

                // The int is divided by a float, giving a fraction: MoveX 30 over width 300 yields
                // 0.1, and a negative move yields a negative fraction.
                return this.moveX / this.clientRect.Width;
            }
        }

        public float RelativeMoveY
        {
            get
            {
                if (this.clientRect.Height <= 0)
                    return 0f;

                return this.moveY / this.clientRect.Height;
            }
        }

        public RectangleF BaseRectangle
        {
            get { return this.clientRect; }
        }
    }
}
