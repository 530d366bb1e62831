/*
 * Draws a selection outline: each new pixel Rectangle becomes five closed-loop points in the
 * chart's 0..10000 space, then the control repaints.
 */
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    class SelectionRect : ExtendedLineSeries
    {
        #region Fields
        Rectangle rectangle;
        #endregion

        #region Constructor
        /// <summary>
        /// Blue pen of width 2 with a dashed series style.
        /// </summary>
        internal SelectionRect(DxChartCanvas parentCanvas)
            : base(parentCanvas)
        {
            Pen pen = new Pen(Brushes.Blue, 2);
            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            Pen = pen;
            this.Dashstyle = System.Drawing.Drawing2D.DashStyle.Dash;
        }
        #endregion

        #region Properties
        /// <summary>
        /// get or set the Rect of SelectionRect, calculate GraphPoints automatically
        /// </summary>
        public Rectangle Rectangle
        {
            get { return rectangle; }
            set
            {
                // An unchanged rectangle skips recomputation and repaint.
                if (rectangle != value)
                {
                    rectangle = value;
                    graphPoints = new List<Vector3>();
                    // Canvas-relative pixels scaled to 0..10000; e.g. width 500, margin 50, Left
                    // 300 gives (300-50)*10000/500 = 5000.
                    float left = (rectangle.Left - parentControl.Margin.Left) * 10000f / parentControl.CanvasRect.Width;
                    float right = (rectangle.Right - parentControl.Margin.Left) * 10000f / parentControl.CanvasRect.Width;
                    // Y is flipped, so top comes from rectangle.Bottom; e.g. height 400, margin
                    // 20, Bottom 220 gives 5000.
                    float top = (parentControl.CanvasRect.Height - rectangle.Bottom + parentControl.Margin.Top) * 10000f / parentControl.CanvasRect.Height;
                    float bottom = (parentControl.CanvasRect.Height - rectangle.Top + parentControl.Margin.Top) * 10000f / parentControl.CanvasRect.Height;
                    graphPoints.Add(new Vector3(left, top, 1f));
                    graphPoints.Add(new Vector3(left, bottom, 1f));
                    graphPoints.Add(new Vector3(right, bottom, 1f));
                    graphPoints.Add(new Vector3(right, top, 1f));
                    // Repeats the first corner to close the outline.
                    graphPoints.Add(new Vector3(left, top, 1f));
                    parentControl.Invalidate();
                }
            }
        }
        #endregion
    }
}
