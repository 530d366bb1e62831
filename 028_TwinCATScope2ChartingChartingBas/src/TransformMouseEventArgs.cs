/*
 * Event data for a mouse transform of a graph, carrying the selected index, the start point in
 * pixels and in data values, and optionally the current move point and values. All members are
 * public writable fields, and Cancel starts out false.
 */
using System;
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class TransformMouseEventArgs : EventArgs
    {
        public IGraph Graph;

        public Point StartPoint;
        public Point MovePoint;

        public int SelectedIdx;

        public double StartX;
        public double StartY;
        public double MoveX;
        public double MoveY;

        public bool Cancel;

        /// <summary>
        /// MovePoint, MoveX and MoveY remain zero unless the longer constructor or a handler sets
        /// them.
        /// </summary>
        public TransformMouseEventArgs(IGraph graph, int selectedIdx, Point startPoint, double startX, double starty) {
            this.Graph = graph;
            this.SelectedIdx = selectedIdx;
            this.StartPoint = startPoint;
            this.StartX = startX;
            this.StartY = starty;
            this.Cancel = false;
        }

        /// <summary>
        /// Chains to the shorter constructor first, so Cancel is also false here.
        /// </summary>
        public TransformMouseEventArgs(IGraph graph, int selectedIdx, Point startPoint, double startX, double starty, Point movePoint, double moveX, double moveY)
            : this(graph, selectedIdx, startPoint, startX, starty) {
            this.MovePoint = movePoint;
            this.MoveX = moveX;
            this.MoveY = moveY;
        }

        /// <summary>
        /// Only Cancel is set; Graph stays null, the points are empty and SelectedIdx is 0.
        /// </summary>
        public TransformMouseEventArgs(bool cancel) {
            this.Cancel = cancel;
        }
    }
}
