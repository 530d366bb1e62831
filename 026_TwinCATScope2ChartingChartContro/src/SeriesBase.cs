/*
 * Base class for chart series that keep their data points in a list and mirror them into Managed
 * DirectX vertex buffers for markers, area fill and end caps, with a Line object for the curve.
 * Data points live in a canvas space running from 0 to 10000 on each axis, and
 * TransformToCanvasPosition maps pixel positions into it for hit testing and rectangle
 * intersection. Every change to the point list runs under the list's SyncRoot and then resizes or
 * refills the affected buffers, growing a buffer by 20% when it is too small. Style properties
 * store their value, update the pen, line or DirectX material, raise a change event and invalidate
 * the parent canvas. Derived classes supply Render and Resize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using Matrix = Microsoft.DirectX.Matrix;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    /// <summary>
    /// Base class of all series in the chart
    /// </summary>
    internal abstract class SeriesBase : ISeries, IDisposable
    {
        /// <summary>
        /// Bytes per CustomVertex.PositionOnly vertex, which is three 4-byte floats. Dividing a
        /// buffer's SizeInBytes by this gives its vertex capacity, so a 144-byte buffer holds 12
        /// vertices.
        /// </summary>
        private const int PositionOnlyStrideSize = 12;

        #region fields

        // Fields which specify the representation
        private Pen pen;
        private Color color;
        private Color colorInvers;
        private float lineWidth;
        private bool antialias;
        private DashStyle dashStyle;
        private float[] dashpattern;
        private bool marks;
        private Color markColor;
        private bool startCap;
        private bool endCap;
        private float capSize;
        private Color capColor;
        private bool xInvert;
        private bool selectMode;
        private Range<int> selectedRange;
        private Color fillColor;
        private Color fillColorInvers;
        private GraphFillMode fillMode;
        /// <summary>
        /// Default widening factors. In this class they are only stored and announced through their
        /// change events.
        /// </summary>
        private float boldFactor = 14.5f;
        private float mediumBoldFactor = 7f;
        private Interactions _interation;
        private float markSize = 1f;
        /// <summary>
        /// Series start visible. While hidden, HitPoint returns -1 and Intersect returns false.
        /// </summary>
        private bool visible=true;

        // Parameters for correct calculation of the point lines
        private float oldyShift;
        private float oldYZeroPos;
        /// <summary>
        /// Base positions for the zero-based fill modes, read through XZeroPos and YZeroPos.
        /// </summary>
        private float xZero;
        private float yZero;
        /// <summary>
        /// Shift and panning are combined into transformation by the property setters, and
        /// TransformToCanvasPosition subtracts the result.
        /// </summary>
        private float xShift;
        private float yShift;
        private float xPanning;
        private float yPanning;

        // Internal variables for calculation of highlighted shows
        protected Color HighlightColor = Color.Yellow;
        protected float HighlightBoldFactor;

        // Rendering datastructures
        protected VertexBuffer MarkerPoints;
        protected VertexBuffer FillPoints;
        /// <summary>
        /// Number of valid vertices written into FillPoints by the last ResetFillPointsValues run.
        /// </summary>
        protected int FillPointCount;
        /// <summary>
        /// Sized for CapCircleDetail + 5 vertices and filled by ShapeBuilder.SetCirclePoints.
        /// </summary>
        protected VertexBuffer CapPoints;
        protected const int CapCircleDetail = 30;
        /// <summary>
        /// Pixel rectangle of the plot area. TransformToCanvasPosition maps against it, and the
        /// snap-in step scales deltas back to pixels with it.
        /// </summary>
        protected RectangleF sizeRect;
        protected Line graph;
        /// <summary>
        /// Data points in canvas units. Its SyncRoot is the one lock guarding the list and all
        /// three vertex buffers. Monitor locks are re-entrant, so the nested locking among these
        /// methods does not block the owning thread.
        /// </summary>
        protected List<Vector3> graphPoints;
        protected DxChartCanvas parentControl;
        protected Matrix Scale;
        /// <summary>
        /// Holds xPanning - xShift and yPanning - yShift. It is subtracted from every pixel
        /// position converted to canvas units.
        /// </summary>
        protected Vector2 transformation;

        // Managed Materials for the DirectXRendering
        protected Material markerMaterial;
        protected Material fillMaterial;
        protected Material markerInversMaterial;
        protected Material capMaterial;

        /// <summary>
        /// Called constructor of <c>SeriesBase</c>
        /// </summary>
        internal SeriesBase(DxChartCanvas parentControl) 
        {
            this.parentControl = parentControl;
			// Setting Pen runs OnPenChanged, which copies width, color and dash style into the
			// fields before any DirectX object exists. Cloning gives the series its own pen, which
			// it can change and later dispose.
			Pen = (Pen)Pens.Red.Clone ();
            MarkColor = Color.Red;
            antialias = true;
            // Resize is abstract, so the derived override runs here, before the derived
            // constructor body and while graphPoints is still null.
            Resize(parentControl.CanvasRect);
            graphPoints = new List<Vector3>();
            // InitGraph reads lineWidth and antialias, which the lines above have already set.
            InitGraph();
            InitMarker(1);
            InitFillPoints(1);
            InitCapPoints();
            ResetCapPointValues();
        }

        internal abstract void Render();

        internal abstract void Resize(Rectangle rect);

        internal virtual float XZeroPos
        {
            get { return this.xZero; }
        }
        internal virtual float YZeroPos
        {
            get
            {
                return this.yZero;
            }
        }

        #region inits

        /// <summary>
        /// Disposes any existing line. When a device exists, it creates a new one with the current
        /// width and antialiasing. Without a device, graph stays null and the other members skip
        /// it.
        /// </summary>
        private void InitGraph()
        {
            if (this.graph != null)
            {
                this.graph.Dispose();
                this.graph = null;
            }

            if (this.parentControl.Device == null)
            {
                return;
            }

            this.graph = new Line(parentControl.Device);
            this.graph.Width = lineWidth;
            this.graph.Antialias = antialias;
            this.graph.GlLines = false;
        }

        /// <summary>
        /// Replaces MarkerPoints with a managed-pool buffer for size vertices. When no usable
        /// device exists it returns with MarkerPoints null, and CheckVBSize and AddVBPoint test for
        /// that.
        /// </summary>
        protected void InitMarker(int size)
        {
            if (this.MarkerPoints != null)
            {
                this.MarkerPoints.Dispose();
                this.MarkerPoints = null;
            }

            if (this.parentControl.Device == null
                || this.parentControl.Device.Disposed)
            {
                return;
            }

            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                this.MarkerPoints = new VertexBuffer(typeof(CustomVertex.PositionOnly), size, this.parentControl.Device, 0, CustomVertex.PositionOnly.Format,
                                   Pool.Managed);
            }
        }

        /// <summary>
        /// Same replacement rule as InitMarker, for the fill buffer.
        /// </summary>
        protected void InitFillPoints(int size)
        {
            if (this.FillPoints != null)
            {
                this.FillPoints.Dispose();
                this.FillPoints = null;
            }

            if (this.parentControl.Device == null
                || this.parentControl.Device.Disposed)
            {
                return;
            }

            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                this.FillPoints = new VertexBuffer(typeof(CustomVertex.PositionOnly), size, this.parentControl.Device, 0, CustomVertex.PositionOnly.Format,
                                   Pool.Managed);
            }
        }

        /// <summary>
        /// The cap buffer has a fixed size, so it is only recreated and never grown.
        /// </summary>
        protected void InitCapPoints()
        {
            if (this.CapPoints != null)
            {
                this.CapPoints.Dispose();
                this.CapPoints = null;
            }

            if (this.parentControl.Device == null
                || this.parentControl.Device.Disposed)
            {
                return;
            }

            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                this.CapPoints = new VertexBuffer(typeof(CustomVertex.PositionOnly), CapCircleDetail + 5, this.parentControl.Device, 0, CustomVertex.PositionOnly.Format,
                                   Pool.Managed);
            }

        }

        #endregion

        /// <summary>
        /// reset the graphical data objects of the series. Newly create or clear existing ones.
        /// </summary>
        internal protected virtual void Reset()
        {
            // Rebuilds the line object and makes sure the marker buffer and cap circle exist. The
            // fill buffer is left as it is.
            InitGraph();
            CheckVBSize(graphPoints.Count);
            ResetCapPointValues();
        }

        #region Methods used for highlighting

        /// <summary>
        /// Stores the highlight style for the render code of derived series and requests a repaint.
        /// </summary>
        public virtual void RefreshHighlightStyle(Color highlightColor, float boldFactor)
        {
            HighlightColor = highlightColor;
            HighlightBoldFactor = boldFactor;
            this.parentControl.Invalidate();
        }

        #endregion

        /// <summary>
        /// Grows FillPoints so that it holds at least length vertices, allocating 20% extra. A
        /// length of 25 gives 30. A buffer that is already large enough is kept and never shrunk.
        /// </summary>
        protected void CheckFillPointsSize(int length)
        {
            if (this.FillPoints == null || this.FillPoints.Disposed)
            {
                // A missing or disposed buffer is created directly at the grown size. The capacity
                // test below then passes.
                this.InitFillPoints((int) (length * 1.2f));
            }

            if (this.FillPoints == null)
            {
                return;
            }
            // Integer division of bytes by the stride gives whole vertices. 360 bytes hold 30
            // vertices, so a request for 31 reallocates.
            if (FillPoints.SizeInBytes/PositionOnlyStrideSize < length)
            {
                this.FillPoints.Dispose();
                this.InitFillPoints((int)(length * 1.2f));
            }
        }

        /// <summary>
        /// Applies the same growth rule to MarkerPoints. A length of zero becomes 1, so a buffer
        /// always exists when the device does.
        /// </summary>
        protected void CheckVBSize(int length)
        {
            if (length == 0)
            {
                length = 1;
            }

            if (this.MarkerPoints == null || this.MarkerPoints.Disposed)
            {
                this.InitMarker((int) (length*1.2f));
            }

            if (this.MarkerPoints == null)
            {
                return ;
            }
            if (MarkerPoints.SizeInBytes/PositionOnlyStrideSize < length)
            {
                // A regrown buffer starts empty, so ResetVBValues copies all points again. Its own
                // CheckVBSize call then finds enough room and goes no deeper.
                this.MarkerPoints.Dispose();
                this.InitMarker((int) (length*1.2f));
                this.ResetVBValues();
            }
        }

        /// <summary>
        /// checks wether the chart has been hit
        /// </summary>
        /// <param name="point"></param>
        /// <param name="snapIn"></param>
        /// <returns>the index of the hitpoint</returns>
        public virtual int HitPoint(ref Point point, bool snapIn)
        {
            // Tests every point, because the stride is 1.
            return _HitPoint(ref point, snapIn, 1);
        }
        /// <summary>
        /// Looks at points lying strictly inside a box of 5 pixels around the given pixel,
        /// converted to canvas units. It returns the index with the smallest Manhattan distance to
        /// the pointer, or -1. The iterator argument lets overrides test only every n-th point.
        /// </summary>
        protected virtual int _HitPoint(ref Point point, bool snapIn, int iterator)
        {
            int hit = -1;
            if (!Visible)
            {
                return hit;
            }
            int delay = 5;

            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                if (graphPoints.Count > 0)
                {
                    // Pixel Y grows downward while canvas Y grows upward, so the lower-left corner
                    // takes point.Y + delay and the upper-right corner takes point.Y - delay.
                    Vector2 ll = TransformToCanvasPosition(point.X - delay, point.Y + delay);
                    Vector2 ur = TransformToCanvasPosition(point.X + delay, point.Y - delay);
                    Vector2 pin = TransformToCanvasPosition(point.X, point.Y);
                    float hitSize = 0;

                    for (int i = 0; i < graphPoints.Count; i += iterator)
                    {
                        if (graphPoints[i].X > ll.X
                            && graphPoints[i].Y > ll.Y
                            && graphPoints[i].X < ur.X
                            && graphPoints[i].Y < ur.Y)
                        {
                            float tmpHit = Math.Abs(pin.Y - this.graphPoints[i].Y) + Math.Abs(pin.X - this.graphPoints[i].X);
                            // A hitSize of 0 means no candidate has been found yet. An exact match
                            // at distance 0 ends the search at once.
                            if (hitSize == 0 || tmpHit < hitSize)
                            {
                                hitSize = tmpHit;
                                hit = i;
                                if (tmpHit == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Runs even when nothing was hit. The snap-in step then does nothing because
                    // hit is -1.
                    _HitPoint_SnapIn(ref point, snapIn, hit, pin);
                }
            }

            return hit;
        }

        /// <summary>
        /// Moves the pixel point onto the hit data point. The canvas delta is scaled back to pixels
        /// by width/10000 and height/10000, then rounded by adding 0.5 before truncation. With a
        /// width of 500, a canvas X delta of 30 is 1.5 pixels, and the point moves by 2.
        /// </summary>
        protected virtual void _HitPoint_SnapIn(ref Point point, bool snapIn, int hit, Vector2 pin)
        {
            if (snapIn && hit >= 0)
            {
                float addX = (this.graphPoints[hit].X - pin.X) * this.sizeRect.Width / 10000;
                float addY = (this.graphPoints[hit].Y - pin.Y) * this.sizeRect.Height / 10000;

                point.X += (int)(addX + 0.5);
                // Y is subtracted because a positive canvas delta points up, which is a smaller
                // pixel Y.
                point.Y -= (int)(addY + 0.5);
            }
        }


        /// <summary>
        /// Intersect checks if the rectangle argument overlaps the bounds of the series.  True if they intersect, false otherwise.
        /// </summary>
        /// <param name="intersectRectangle"></param>
        public virtual bool Intersect(Rectangle intersectRectangle)
        {
            // Returns true as soon as any point lies inside the rectangle, edges included. The
            // rectangle's Y is treated as its lower pixel edge, and the area extends Height pixels
            // upward from it.
            if (!Visible)
            {
                return false;
            }
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                if (graphPoints.Count > 0)
                {
                   
                    Vector2 ll = TransformToCanvasPosition(intersectRectangle.X, intersectRectangle.Y);
                    Vector2 ur = TransformToCanvasPosition(intersectRectangle.X +intersectRectangle.Width , intersectRectangle.Y- intersectRectangle.Height);
                    
                    for (int i = 0; i < graphPoints.Count; ++i)
                    {
                        if (graphPoints[i].X >= ll.X
                            && graphPoints[i].Y >= ll.Y
                            && graphPoints[i].X <= ur.X
                            && graphPoints[i].Y <= ur.Y)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Transforms point-Coordinates (DX) to Cavass-Coordinates (DX)
        /// </summary>
        /// <param name="xPos">The X coordinate.</param>
        /// <param name="yPos">The Y coordinate.</param>
        protected Vector2 TransformToCanvasPosition(int xPos, int yPos)
        {
           // Example: with sizeRect at (0,0), width 500 and height 400, pixel (250,100) becomes
           // (250*10000/500, (400-100)*10000/400) = (5000, 7500). Subtracting transformation then
           // adds xShift - xPanning and yShift - yPanning.
           return new Vector2((xPos - sizeRect.Left) * 10000f / sizeRect.Width,
                                           (sizeRect.Height - yPos + sizeRect.Top) * 10000f /
                                           (sizeRect.Height)) - transformation;    
                        }

        /// <summary>
        /// removes all values from the list
        /// </summary>
        /// <param name="noInvalidate">if set to <c>true</c> [no invalidate].</param>
        public virtual void ClearValues(bool noInvalidate = false)
        {
            // Existing buffers are not shrunk. CheckVBSize(1) and CheckFillPointsSize(1) only
            // recreate them if they are missing or disposed.
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                this.graphPoints.Clear();
                CheckVBSize(1);
                CheckFillPointsSize(1);
            }
            if (!noInvalidate)
            {
                this.parentControl.Invalidate();
            }
        }

        /// <summary>
        /// Add a value to the dataset.
        /// </summary>
        /// <param name="xItem"></param>
        /// <param name="yItem"></param>
        /// <param name="lst"></param>
        public virtual void AddValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                // Only the marker buffer is updated one point at a time here. The fill buffer is
                // rewritten in full.
                graphPoints.Add(new Vector3(xItem, yItem, 0));
                // The marker buffer is grown and written only while Marks is on. OnMarksChanged
                // refills it later when Marks is switched on.
                if (Marks)
                {
                    this.CheckVBSize(graphPoints.Count);
                    // Writes only the new vertex, at index Count - 1.
                    AddVBPoint(xItem, yItem);
                }
                if (this.LineFillMode != GraphFillMode.None)
                {
                    // Requests two vertices per point plus one, enough for every fill layout.
                    CheckFillPointsSize(graphPoints.Count*2 + 1);
                    this.ResetFillPointsValues();
                }
            }

            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Rebuilds the cap circle vertices for the current capSize.
        /// </summary>
        protected virtual void ResetCapPointValues()
        {
            // Guards against calls made before graphPoints exists, because its SyncRoot is the
            // lock used below.
            if (this.graphPoints == null)
            {
                return;
            }

            if (this.CapPoints == null || this.CapPoints.Disposed)
            {
                this.InitCapPoints();
            }

            if (this.CapPoints == null)
            {
                return;
            }


            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                // Passes the control's height-to-width ratio, so the circle shape can account for
                // a control that is not square.
                ShapeBuilder.SetCirclePoints(CapPoints, capSize, CapCircleDetail, (float)parentControl.Height / (float)parentControl.Width);
            }
        }

        /// <summary>
        /// Assumes the point was just appended and that the buffer already holds graphPoints.Count
        /// vertices. The finally block unlocks the buffer even if the write throws.
        /// </summary>
        protected void AddVBPoint(float xItem, float yItem)
        {
            if (this.MarkerPoints == null)
            {
                return;
            }

            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                try
                {
                    CustomVertex.PositionOnly[] vbPoints =
                        (CustomVertex.PositionOnly[])this.MarkerPoints.Lock(0, LockFlags.None);
                    vbPoints[graphPoints.Count - 1] = new CustomVertex.PositionOnly(xItem, yItem, 0);
                }
                finally
                {
                    if (this.MarkerPoints != null)
                    {
                        this.MarkerPoints.Unlock();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds FillPoints in full from graphPoints according to LineFillMode. Most modes write
        /// (base vertex, data point) pairs, giving 2 * Count vertices. FromSource and FromFirst
        /// write Count vertices. With no points, or with mode None, the buffer is locked and
        /// unlocked without any write, and FillPointCount keeps its previous value.
        /// </summary>
        protected virtual void ResetFillPointsValues()
        {
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                CheckFillPointsSize(graphPoints.Count*2);
                if (this.FillPoints == null)
                {
                    return;
                }
                CustomVertex.PositionOnly[] vbPoints =(CustomVertex.PositionOnly[])this.FillPoints.Lock(0,LockFlags.None);
                

                if (LineFillMode != GraphFillMode.None && graphPoints.Count > 0)
                {
                    switch (LineFillMode)
                    {
                        case GraphFillMode.None:
                            break;
                        case GraphFillMode.FromHorizontalZero:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Base vertex at XZeroPos with the point's Y. With XZeroPos 100,
                                // point (300, 40) yields (100, 40) and then (300, 40).
                                vbPoints[i * 2] = new CustomVertex.PositionOnly(XZeroPos, graphPoints[i].Y, 0);
                                vbPoints[i * 2 + 1] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = 2 * graphPoints.Count;
                            break;
                        case GraphFillMode.FromVerticalZero:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Base vertex at the point's X with YZeroPos as Y.
                                vbPoints[i * 2] = new CustomVertex.PositionOnly(graphPoints[i].X, YZeroPos, 0);
                                if (oldyShift != this.yShift
                                    || oldYZeroPos != YZeroPos)
                                {
                                    oldyShift = this.yShift;
                                    this.oldYZeroPos = this.YZeroPos;
                                }
                                vbPoints[i * 2 + 1] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = 2 * graphPoints.Count;
                            break;
                        case GraphFillMode.FromCenter:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Every pair starts at the single point (XZeroPos, YZeroPos).
                                vbPoints[i*2] = new CustomVertex.PositionOnly(XZeroPos, YZeroPos, 0);
                                vbPoints[i*2 + 1] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = 2 * graphPoints.Count;
                            break;
                        case GraphFillMode.FromLeft:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Base vertex on the left canvas edge, x = 0.
                                vbPoints[i * 2] = new CustomVertex.PositionOnly(0, graphPoints[i].Y, 0);
                                vbPoints[i * 2 + 1] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = 2 * graphPoints.Count;
                            break;
                        case GraphFillMode.FromRight:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Base vertex on the right canvas edge, x = 10000.
                                vbPoints[i * 2] = new CustomVertex.PositionOnly(10000, graphPoints[i].Y, 0);
                                vbPoints[i * 2 + 1] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = 2 * graphPoints.Count;
                            break;
                        case GraphFillMode.FromTop:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Base vertex on the top canvas edge, y = 10000.
                                vbPoints[i * 2] = new CustomVertex.PositionOnly(graphPoints[i].X, 10000, 0);
                                vbPoints[i * 2 + 1] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = 2 * graphPoints.Count;
                            break;
                        case GraphFillMode.FromBottom:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Base vertex on the bottom canvas edge, y = 0.
                                vbPoints[i * 2] = new CustomVertex.PositionOnly(graphPoints[i].X, 0, 0);
                                vbPoints[i * 2 + 1] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = 2 * graphPoints.Count;
                            break;
                       case GraphFillMode.FromSource:
                            // Pairs the first half of the points with the second half. With 5
                            // points, idx is 2 and leftover is 1, so the buffer gets p0, p3, p1,
                            // p4, and the middle point p2 goes in the last slot, index 4.
                            int idx = graphPoints.Count / 2;
                            int leftover = graphPoints.Count % 2;
                            for (int i = 0; i < idx; i++)
                            {
                                vbPoints[i * 2] = new CustomVertex.PositionOnly(graphPoints[i]);
                                vbPoints[i * 2 + 1] = new CustomVertex.PositionOnly(graphPoints[i + idx + leftover]);
                            }
                            
                            if (leftover == 1)
                                vbPoints[graphPoints.Count - 1] = new CustomVertex.PositionOnly(graphPoints[idx]);
                            FillPointCount = graphPoints.Count; 
                            break;
                        case GraphFillMode.FromFirst:
                            for (int i = 0; i < graphPoints.Count; i++)
                            {
                                // Copies the points unchanged, one vertex each.
                                vbPoints[i] = new CustomVertex.PositionOnly(graphPoints[i]);
                            }
                            FillPointCount = graphPoints.Count;
                            break;
                        default:
                            break;
                    }
                }
                FillPoints.Unlock();
            }
        }

        /// <summary>
        /// Copies every point into MarkerPoints at the matching index, after ensuring capacity for
        /// all of them.
        /// </summary>
        protected virtual void ResetVBValues()
        {
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                this.CheckVBSize(graphPoints.Count);

                if (this.MarkerPoints == null)
                {
                    return;
                }

                try
                {
                    CustomVertex.PositionOnly[] vbPoints = (CustomVertex.PositionOnly[])this.MarkerPoints.Lock(0, LockFlags.None);
                    for (int i = 0; i < graphPoints.Count; i++)
                    {
                        vbPoints[i] = new CustomVertex.PositionOnly(graphPoints[i]);
                    }
                }
                finally
                {
                    if (this.MarkerPoints != null)
                    {
                        this.MarkerPoints.Unlock();
                    }
                }
            }
        }

        /// <summary>
        /// Appends the passed points to the graph.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="lsts">The LSTs.</param>
        public virtual void AddValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            // Appends all points first. It then rewrites the whole marker buffer, unlike
            // AddValue's single-vertex write, and rebuilds the fill buffer. The line-state
            // argument is not read here.
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                foreach (PointF point in points)
                {
                    this.graphPoints.Add(new Vector3(point.X, point.Y, 0));
                }

                if (Marks)
                {
                    CheckVBSize(graphPoints.Count);
                    this.ResetVBValues();
                }
                if (this.LineFillMode != GraphFillMode.None)
                {
                    CheckFillPointsSize(graphPoints.Count * 2 + 1);
                    this.ResetFillPointsValues();
                }
            }
            this.parentControl.Invalidate();
        }


        /// <summary>
        /// Inserts a point at the front of the graph
        /// </summary>
        /// <param name="xItem"></param>
        /// <param name="yItem"></param>
        /// <param name="lst"></param>
        public virtual void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                // Inserting at index 0 shifts every index, so the marker buffer is rewritten in
                // full.
                this.graphPoints.Insert(0, new Vector3(xItem, yItem, 0));

                if (Marks)
                {
                    CheckVBSize(graphPoints.Count);
                    this.ResetVBValues();
                }

                if (this.LineFillMode != GraphFillMode.None)
                {
                    CheckFillPointsSize(graphPoints.Count * 2 + 1);
                    this.ResetFillPointsValues();
                }
            }

            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Inserts PointsF to the front of the graph
        /// </summary>
        /// <param name="points">The points.</param>
        /// <param name="lsts">The LSTs.</param>
        public virtual void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                // Inserting from the last element backward keeps the given order. Points {a, b}
                // end up as a, b, followed by the old points.
                for (int i = points.Length - 1; i >= 0; i--)
                {
                    this.graphPoints.Insert(0, new Vector3(points[i].X, points[i].Y, 0));
                }

                if (Marks)
                {
                    CheckVBSize(points.Length + graphPoints.Count);
                    this.ResetVBValues();
                }
                if (this.LineFillMode != GraphFillMode.None)
                {
                    CheckFillPointsSize(graphPoints.Count * 2 + 1);
                    this.ResetFillPointsValues();
                }
            }
            this.parentControl.Invalidate();
        }


        /// <summary>
        /// removes values from the list
        /// </summary>
        /// <param name="begin">number of values to remove at the beginning</param>
        /// <param name="end">number of values to remove at the end</param>
        public virtual void RemoveValues(int begin, int end)
        {
            // Removes begin points from the front, then end points from the back. List.RemoveRange
            // throws if either count is negative or exceeds the remaining points. The buffers keep
            // their size and only their contents are rewritten. No repaint is requested here.
            lock (((ICollection)this.graphPoints).SyncRoot)
            {
                graphPoints.RemoveRange(0, begin);
                graphPoints.RemoveRange(graphPoints.Count - end, end);

                if (Marks)
                {
                    this.ResetVBValues();
                }
                if (this.LineFillMode != GraphFillMode.None)
                {
                    this.ResetFillPointsValues();
                }
            }
        }


        /// <summary>
        /// Refreshes the line states.
        /// </summary>
        /// <param name="lsts">The LSTs.</param>
        public virtual void RefreshLineStates(LinestateIndexPair[] lsts)
        {
        }

        #region Properties of the serie
        /// <summary>
        /// X-Value where the xline is
        /// </summary>
        public float XZero
        {
            get { return this.xZero; }
            // Setting XZero or YZero does not rebuild FillPoints. The new base takes effect at the
            // next ResetFillPointsValues.
            set { this.xZero = value; }
        }

        public float YZero
        {
            get { return this.yZero; }
            set { this.yZero = value; }
        }

        public float XShift
        {
            get { return this.xShift; }
            set
            {
                this.xShift = value;
                // transformation.X becomes xPanning - xShift. A shift of 200 with no panning
                // therefore adds 200 to the canvas X of every converted pointer position.
                this.transformation.X = (- this.xShift + xPanning);

            }
        }

        public float YShift
        {
            get { return this.yShift; }
            set
            {
                this.yShift = value;
                // Same combination for Y, kept in step with YPanning.
                this.transformation.Y = (- this.yShift + yPanning);
            }
        }

        internal float XPanning
        {
            get { return xPanning; }
            set {
                xPanning = value;
                // Panning shares transformation with the shift, so both setters recompute the same
                // sum.
                this.transformation.X = (- this.xShift + xPanning);
            }
        }
        internal float YPanning
        {
            get { return yPanning; }
            set
            {
                yPanning = value;
                this.transformation.Y = (- this.yShift + yPanning);
                
            }
        }

        /// <summary>
        /// Pen that is used to represent the data
        /// </summary>
        public Pen Pen
        {
            get { return pen;}
            set
            {
                // A null value and the same instance are both ignored.
                if (!ReferenceEquals(pen,value) && (value != null))
                {
                    pen = value;
                    OnPenChanged();
                }
            }

        }
       
        public event EventHandler PenChanged;

        protected virtual void OnPenChanged()
        {
            // Reads from a copy because each setter below can replace pen. After LineWidth
            // rebuilds it, pen would carry the old color field, so Color would read the old value
            // without the copy.
            Pen copyOfPen = (Pen)Pen.Clone();
            this.LineWidth = copyOfPen.Width;
            this.Color = copyOfPen.Color;

            // The setter chain ends because each of these setters acts only when its value differs
            // from the stored field.
            this.Dashstyle = copyOfPen.DashStyle;

            if (PenChanged != null)
            {
                PenChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

    
        /// <summary>
        /// Color
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    this.color = value;
                    OnColorChanged();
                }
            }
        }

        public event EventHandler ColorChanged;

        protected virtual void OnColorChanged()
        {
            // Rebuilds the pen from color, lineWidth and dashStyle. Assigning it runs OnPenChanged
            // again, whose setters now find equal values and stop.
            Pen = CreatePen();
            // XOR with 0xffffff flips the RGB bits and keeps alpha. Opaque red FFFF0000 becomes
            // FF00FFFF.
            this.colorInvers = Color.FromArgb(this.color.ToArgb() ^ 0xffffff);

            if (this.ColorChanged != null)
            {
                this.ColorChanged(this, EventArgs.Empty);
            }

            this.parentControl.Invalidate();
            // Overwrites any color set through RefreshHighlightStyle.
            this.HighlightColor = Color;
        }

        private Pen CreatePen()
        {
            // DashPattern is applied only for Custom, where the Dashstyle setter guarantees a
            // non-null pattern.
            Pen newPen = new Pen(this.color, this.lineWidth);
            newPen.DashStyle = this.dashStyle;
            if (this.dashStyle == DashStyle.Custom)
            {
                newPen.DashPattern = dashpattern;
            }
            return newPen;
        }

        /// <summary>
        /// Inverted color
        /// </summary>
        internal Color ColorInvers
        {
            get { return colorInvers; }
            set { colorInvers = value; }
        }

        /// <summary>
        /// Width of line
        /// </summary>
        public float LineWidth
        {
            get { return lineWidth; }
            set
            {
                if (lineWidth != value)
                {
                    lineWidth = value;
                    OnLineWidthChanged();
                }
            }
        }

        public event EventHandler LineWidthChanged;

        protected virtual void OnLineWidthChanged()
        {
            if (this.graph != null)
            {
                // Locks the Line object so that code locking on the same object does not see a
                // half-applied change. PatternScale is set to the width as well.
                lock (this.graph)
                {
                    this.graph.Width = this.lineWidth;
                    this.graph.PatternScale = this.lineWidth;
                }
            }
            // Rebuilding the pen keeps its width in step. OnPenChanged then finds the same width
            // and does not loop.
            Pen = CreatePen();
            if (this.LineWidthChanged != null)
            {
                this.LineWidthChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }


        /// <summary>
        /// Bold factor when series is selected
        /// </summary>
        public float BoldFactor
        {
            get { return boldFactor; }
            set
            {
                // Repeated assignments of the same value raise no event.
                if (boldFactor != value)
                {
                    boldFactor = value;
                    OnBoldFactorChanged();
                }
            }
        }

        public event EventHandler BoldFactorChanged;

        protected internal virtual void OnBoldFactorChanged()
        {
            if (BoldFactorChanged != null)
            {
                BoldFactorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Medium Bold Factor
        /// </summary>
        public float MediumBoldFactor
        {
            get { return mediumBoldFactor; }
            set 
            { 
                if (mediumBoldFactor != value)
                {
                    mediumBoldFactor = value;
                    OnMediumBoldFactorChanged();
                }
            }
        }

        public event EventHandler MediumBoldFactorChanged;

        protected internal virtual void OnMediumBoldFactorChanged()
        {
            if (MediumBoldFactorChanged != null)
            {
                MediumBoldFactorChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// AntiAliasing
        /// </summary>
        public bool Antialias
        {
            get { return antialias; }
            set
            {
                if (antialias != value)
                {
                    antialias = value;
                    OnAntialiasChanged();
                }
            }
        }

        public event EventHandler AntialiasChanged;

        protected virtual void OnAntialiasChanged()
        {
            if (this.graph != null)
            {
                // Applied to the live Line object at once, if one exists.
                this.graph.Antialias = this.antialias;
            }
            if (this.AntialiasChanged != null)
            {
                this.AntialiasChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

     

        /// <summary>
        /// Definies the style of lines in the graph
        /// </summary>
        public DashStyle Dashstyle
        {
            get { return this.dashStyle;}
            set
            {
                if (this.dashStyle != value)
                {
                    if (value == DashStyle.Custom)
                    {
                        if (dashpattern == null)
                        {
                            // Custom needs a pattern, so a one-element pattern is supplied when
                            // none has been set.
                            dashpattern = new float[] { 1 };
                        }
                    }
                    this.dashStyle = value;
                    OnDashstyleChanged();
                }
            }
        }

        public event EventHandler DashstyleChanged;

        protected virtual void OnDashstyleChanged()
        {
            // Changes the current pen in place rather than rebuilding it, so PenChanged is not
            // raised.
            this.Pen.DashStyle = this.dashStyle;

            if (DashstyleChanged != null)
            {
                DashstyleChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Definies the form (done by array of floats which define line lengths)
        /// of the dashed style (<c>DashstyleChanged</c>) of the lines
        /// </summary>
        public float[] Dashpattern
        {
            get { return this.dashpattern; }
            set
            {
                if (value == null)
                {
                    // A null pattern is replaced by a one-element default.
                    value = new float[] { 1 };
                }
                // This compares references, so a new array with equal values still counts as a
                // change.
                if (dashpattern != value)
                {
                    dashpattern = value;
                    OnDashpatternChanged();
                }
            }
        }

        public event EventHandler DashpatternChanged;
        protected internal virtual void OnDashpatternChanged()
        {
            if (this.dashStyle == DashStyle.Custom)
            {
                // A pattern set under another style is stored but reaches the pen only through
                // CreatePen once the style becomes Custom.
                Pen.DashPattern = this.dashpattern;
            }
            if (DashpatternChanged != null)
            {
                DashpatternChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// If true symbols will be drawn to mark the values of the graph
        /// </summary>
        public virtual bool Marks
        {
            get
            {
                return marks;
            }
            set
            {
                if (marks != value)
                {
                    marks = value;
                    OnMarksChanged();
                }
            }
        }

        internal event EventHandler MarksChanged;

        protected virtual void OnMarksChanged()
        {
            // Reallocates the marker buffer with one spare vertex whether Marks was switched on or
            // off. The points are copied only when it is on, because the add methods leave the
            // buffer stale while Marks is off.
            InitMarker(graphPoints.Count + 1);
            if (Marks)
            {
                lock (((ICollection)this.graphPoints).SyncRoot)
                {
                    ResetVBValues();
                }
            }
            if (MarksChanged != null)
            {
                MarksChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Defines the scaling of the marks
        /// </summary>
        public float MarkSize
        {
            get
            {
                return this.markSize;
            }
            set
            {
                // Values below 1 are silently ignored, so the size never drops below the default
                // of 1.
                if (value < 1)
                {
                    return;
                }
                if (markSize != value)
                {
                    markSize = value;
                    OnMarkSizeChanged();
                }
            }
        }

        internal event EventHandler MarkSizeChanged;

        protected virtual void OnMarkSizeChanged()
        {
            if (MarkSizeChanged != null)
            {
                MarkSizeChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Color of marks
        /// </summary>
        public Color MarkColor
        {
            get { return this.markColor; }
            set
            {
                if (markColor != value)
                {
                    markColor = value;
                    OnMarkColorChanged();
                }
            }
        }

        internal event EventHandler MarkColorChanged;

        protected virtual void OnMarkColorChanged()
        {
            // Marker materials are updated directly. The inverse material uses the same RGB XOR as
            // ColorInvers.
            this.markerMaterial.Ambient = this.MarkColor;
            this.markerInversMaterial.Ambient = Color.FromArgb(markColor.ToArgb()
                           ^ 0xffffff);
            if (MarkColorChanged != null)
            {
                MarkColorChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Should the lines start with a cap
        /// </summary>
        public bool StartCap
        {
            get{return this.startCap;}
            set
            {
                if (startCap != value)
                {
                    startCap = value;
                    // Cap vertices are rebuilt before the event so that handlers see the updated
                    // buffer.
                    ResetCapPointValues();
                    OnStartCapChanged();
                }
            }
        }

        public event EventHandler StartCapChanged;

        protected internal virtual void OnStartCapChanged()
        {
            if (this.StartCapChanged != null)
            {
                this.StartCapChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Should the lines end with a cap
        /// </summary>
        public bool EndCap
        {
            get{ return this.endCap;}
            set
            {
                if (endCap != value)
                {
                    endCap = value;
                    ResetCapPointValues();
                    OnEndCapChanged();
                }
            }
        }

        public event EventHandler EndCapChanged;

        protected internal virtual void OnEndCapChanged()
        {
            if (this.EndCapChanged != null)
            {
                this.EndCapChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Size of the caps
        /// </summary>
        public float CapSize
        {
            get
            {
                return this.capSize;
            }
            set
            {
                if (capSize != value)
                {
                    this.capSize = value;
                    ResetCapPointValues();
                    OnCapSizeChanged();
                }
            }
        }

        public event EventHandler CapSizeChanged;

        protected internal virtual void OnCapSizeChanged()
        {
            if (this.CapSizeChanged != null)
            {
                this.CapSizeChanged(this, EventArgs.Empty);
            }

            // Rebuilds the cap vertices a second time after the setter has already done so.
            // Handlers that changed state meanwhile are therefore included.
            ResetCapPointValues();
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// Color of caps
        /// </summary>
        public Color CapColor
        {
            get
            {
                return this.capColor;
            }
            set
            {
                if (capColor != value)
                {
                    this.capColor = value;
                    ResetCapPointValues();
                    OnCapColorChanged();
                }
            }
        }

        public event EventHandler CapColorChanged;

        protected internal virtual void OnCapColorChanged()
        {
            // Only the cap material carries the color. The vertices rebuilt by the setter depend
            // on capSize alone.
            this.capMaterial.Ambient = this.capColor;
            if (this.CapColorChanged != null)
            {
                this.CapColorChanged(this, EventArgs.Empty);
            }
            this.parentControl.Invalidate();
        }

        /// <summary>
        /// ist der Plot sichtbar
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (this.visible != value)
                {
                    // The repaint is requested before the event is raised.
                    this.visible = value;
                    this.OnVisibleChanged();
                }
            }
        }

        public event EventHandler VisibleChanged;

        protected internal virtual void OnVisibleChanged()
        {
            this.parentControl.Invalidate();
            if (this.VisibleChanged != null)
            {
                this.VisibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Should the point values be inverted
        /// </summary>
        public bool XInvert
        {
            get
            {
                return xInvert;
            }
            set
            {
                // Only stored. No member here reads it.
                if (xInvert != value)
                {
                    this.xInvert = value;
                }
            }
        }

        /// <summary>
        /// Is the series in selected mode
        /// </summary>
        internal bool SelectMode
        {
            get
            {
                return this.selectMode;
            }
            set
            {
                if (this.selectMode != value)
                {
                    this.selectMode = value;
                    this.OnSelectModeChanged();
                }
            }
        }

        public event EventHandler SelectModeChanged;

        protected internal virtual void OnSelectModeChanged()
        {
            if (this.SelectModeChanged != null)
            {
                this.SelectModeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Range in which the series is selected
        /// </summary>
        public Range<int> SelectedRange
        {
            get
            {
                return this.selectedRange;
            }
            set
            {
                if (this.selectedRange != value)
                {
                    this.selectedRange = value;
                    this.OnSelectedRangeChanged();
                }
            }
        }

        public event EventHandler SelectedRangeChanged;

        protected internal virtual void OnSelectedRangeChanged()
        {
            // Sets the field directly, so SelectModeChanged is not raised. A range with Min 3 and
            // Max 7 selects, and a Min of -1 deselects.
            selectMode = this.selectedRange.Min >= 0
                         && this.selectedRange.Max >= 0;

            if (this.SelectedRangeChanged != null)
            {
                this.SelectedRangeChanged(this, EventArgs.Empty);
            }

            // parentControl is checked here, although most other handlers call Invalidate without
            // a check.
            if (this.parentControl != null)
            {
                this.parentControl.Invalidate();
            }
        }

        /// <summary>
        /// Color for filling under the graph
        /// </summary>
        public Color FillColor
        {
            get
            {
                return this.fillColor;
            }
            set
            {
                if (this.fillColor != value)
                {
                    this.fillColor = value;
                    this.OnFillColorChanged();
                }
            }
        }

        public event EventHandler FillColorChanged;

        protected internal virtual void OnFillColorChanged()
        {
            // Ambient and diffuse both follow the fill color, and the inverse uses the same RGB
            // XOR as the line color.
            fillColorInvers = Color.FromArgb(fillColor.ToArgb() ^ 0xffffff);
            fillMaterial.Ambient = fillColor;
            this.fillMaterial.Diffuse = FillColor;

            if (this.FillColorChanged != null)
            {
                this.FillColorChanged(this, EventArgs.Empty);
            }

            if (this.parentControl != null)
            {
                this.parentControl.Invalidate();
            }
        }

        /// <summary>
        /// Inverted FillColor
        /// </summary>
        public Color FillColorInvers
        {
            get
            {
                return this.fillColorInvers;
            }
            set
            {
                this.fillColorInvers = value;
            }
        }

        /// <summary>
        /// Way of filling the graph
        /// </summary>
        public GraphFillMode LineFillMode
        {
            get
            {
                return this.fillMode;
            }
            set
            {
                if (this.fillMode != value)
                {
                    this.fillMode = value;
                    this.OnFillModeChanged();
                }
            }
        }

        public event EventHandler FillModeChanged;

        protected internal virtual void OnFillModeChanged()
        {
            // The new layout needs fresh vertices and a new FillPointCount, so the fill buffer is
            // rebuilt at once.
            this.ResetFillPointsValues();

            if (this.FillModeChanged != null)
            {
                this.FillModeChanged(this, EventArgs.Empty);
            }

            if (this.parentControl != null)
            {
                this.parentControl.Invalidate();
            }
        }

        /// <summary>
        /// 1Way or 2 Way interactions on the Series
        /// </summary>
        public Interactions Interaction
        {
            get
            {
                return _interation; 
            }
            set
            {
                if (_interation != value)
                {
                    _interation = value;
                    OnInteractionChanged();
                }
            }
        }

        /// <summary>
        /// Only requests a repaint. The Render code of derived series decides what the interaction
        /// mode changes.
        /// </summary>
        protected virtual void OnInteractionChanged()
        {
            if (this.parentControl != null)
            {
                this.parentControl.Invalidate();
            }
        }
        #endregion


        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        protected bool disposed;

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            // The pen is managed and is disposed only on the Dispose() path. The Line object and
            // the marker buffer are released on both paths. Later calls do nothing beyond setting
            // disposed again.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.pen != null)
                    {
                        this.pen.Dispose();
                    }
                }

                if (this.graph != null)
                {
                    this.graph.Dispose();
                }

                if (this.MarkerPoints != null)
                {
                    this.MarkerPoints.Dispose();
                }
            }
            this.disposed = true;
        }

        /// <summary>
        /// Finalizers the this instance.
        /// </summary>
        ~SeriesBase()
        {
            // The finalizer passes false, so managed objects such as the pen are not touched.
            this.Dispose(false);
        }
        /// <summary>
        /// Releases the unmanaged resources used by this instance and optionally releases the managed resources.
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer is suppressed because resources have already been released.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
