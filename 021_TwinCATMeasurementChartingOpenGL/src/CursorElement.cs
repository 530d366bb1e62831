/*
 * Draws a 3D chart cursor with SharpGL. It draws a point at the cursor position, lines from that
 * point to planes picked by the axes' visibility flags and the Z axis label edge, optional
 * projected points, and a short tick line on each axis. Render draws these as emissive lines and
 * points in the cursor's colour and line style. RenderHitTest draws the same shapes as thin filled
 * quads in a single GL_QUADS batch. Both entry points first check that the cursor is set, visible
 * and bound to OpenGLXAxis, OpenGLYAxis and OpenGLZAxis, because every private helper casts the
 * axes to those types without checking. The helpers recompute all grid coordinates from the cursor
 * on every call, so nothing is cached between frames.
 */
using SharpGL.SceneGraph.Core;
using SharpGL.SceneGraph.Assets;
using System.Drawing;
using System.Drawing.Drawing2D;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using SharpGL;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Implements SharpGL's IRenderable, so a scene can call Render, while RenderHitTest is
    /// internal and is called separately by the chart code.
    /// </summary>
    public class CursorElement :
        SceneElement,
        IRenderable
    {
        /// <summary>
        /// 3D Length of the three lines at the x_grid_position, y_grid_position to show that cursor 
        /// is off the chart at the specific axis
        /// </summary>
        private const float OFF_CHART_MARKER_SIZE = 200.0f;

        #region private members
        /// <summary>
        /// Source of every position, axis, marker-part flag and style value; it is read afresh on
        /// each render call, so changes to the cursor show on the next frame without notifying this
        /// element.
        /// </summary>
        private I3DCursor _UsedCursor;
        #endregion

        #region Constructor
        public CursorElement(I3DCursor usedCursor)
        {
            // Goes through the property setter; a null cursor is accepted and makes both render
            // entry points draw nothing.
            UsedCursor = usedCursor;
        }
        #endregion

        #region Properties
        public I3DCursor UsedCursor
        {
            get { return _UsedCursor; }
            set
            {
                if (_UsedCursor != value)
                {
                    _UsedCursor = value;
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Picks the x and y grid coordinates at which the Z cursor line ends. For the FrontLeft
        /// and BackRight label edges each value comes from a flag: x is 0 when the X axis shows its
        /// Front area and y is 0 when the Y axis shows its Left area, otherwise each is 10000. For
        /// any other edge both are 10000 on FrontRight and both are 0 otherwise. Example: edge
        /// BackRight, X Front flagged, Y Left not flagged gives x 0 and y 10000. The axis casts
        /// throw if the cursor is bound to other axis types.
        /// </summary>
        private void CalculateZCursorPositions(out CanvasBorderEdge canvasBorderEdge,
                                                        out float xGridPosition, out float yGridPosition)
        {
            canvasBorderEdge = ((OpenGLZAxis)UsedCursor.ZAxis).LabelEdge();

            if (canvasBorderEdge == CanvasBorderEdge.FrontLeft ||
                canvasBorderEdge == CanvasBorderEdge.BackRight)
            {
                xGridPosition = CanvasBorderHelper.IsFlagged(((OpenGLXAxis)UsedCursor.XAxis).VisibleAreas, CanvasBorderArea.Front)
                                    ? 0
                                    : 10000;
                yGridPosition = CanvasBorderHelper.IsFlagged(((OpenGLYAxis)UsedCursor.YAxis).VisibleAreas, CanvasBorderArea.Left)
                                    ? 0
                                    : 10000;
            }
            else
            {
                xGridPosition = canvasBorderEdge == CanvasBorderEdge.FrontRight
                                    ? 10000
                                    : 0;
                yGridPosition = canvasBorderEdge == CanvasBorderEdge.FrontRight
                                    ? 10000
                                    : 0;
            }
        }

        /// <summary>
        /// Picks one grid coordinate per axis for the XY lines: x is 0 if the X axis shows Front, y
        /// is 0 if the Y axis shows Right, and z is 0 if the Z axis shows Ground; each is 10000
        /// otherwise. Unlike CalculateZCursorPositions, the y value here depends on the Right flag,
        /// not the Left flag.
        /// </summary>
        private void CalculateXYCursorPositions(out float xGridPosition, out float yGridPosition, out float zGridPosition)
        {
            xGridPosition = CanvasBorderHelper.IsFlagged(((OpenGLXAxis)UsedCursor.XAxis).VisibleAreas, CanvasBorderArea.Front)
                                ? 0
                                : 10000;
            yGridPosition = CanvasBorderHelper.IsFlagged(((OpenGLYAxis)UsedCursor.YAxis).VisibleAreas, CanvasBorderArea.Right)
                                ? 0
                                : 10000;
            zGridPosition = CanvasBorderHelper.IsFlagged(((OpenGLZAxis)UsedCursor.ZAxis).VisibleAreas, CanvasBorderArea.Ground)
                                ? 0
                                : 10000;
        }

        /// <summary>
        /// Projects the cursor onto the plane used by the Z line. With a FrontLeft or BackRight
        /// edge the point keeps the cursor's X and takes the grid y. Otherwise it keeps the
        /// cursor's Y and takes the grid x. Z is always the cursor's Z. Example: edge FrontRight
        /// gives (10000, cursor Y, cursor Z). Drawing, point highlighting and hit testing all use
        /// this method, so they land on the same spot.
        /// </summary>
        private void get2DZChartPoint(out float x, out float y, out float z)
        {
            float x_grid_position, y_grid_position;
            CanvasBorderEdge canvas_border_edge;
            CalculateZCursorPositions(out canvas_border_edge, out x_grid_position, out y_grid_position);
            if (canvas_border_edge == CanvasBorderEdge.FrontLeft ||
                canvas_border_edge == CanvasBorderEdge.BackRight)
            {
                x = UsedCursor.XPosition; 
                y = y_grid_position;
            }
            else
            {
                x = x_grid_position;
                y = UsedCursor.YPosition;
            }
            z = UsedCursor.ZPosition;
        }

        /// <summary>
        /// Z axis tick: it starts at the grid (x, y) at the cursor's Z and runs
        /// OFF_CHART_MARKER_SIZE along one horizontal axis, chosen by the edge: +x for FrontLeft,
        /// +y for FrontRight, −x for BackRight and −y for any other edge. Example: FrontLeft with
        /// both grid values 0 runs from (0, 0, Z) to (200, 0, Z). Both ends share the cursor's Z.
        /// </summary>
        private void getZAxisMarkerPoints(out float _X1, out float _Y1, out float _Z1,
                                          out float _X2, out float _Y2, out float _Z2)
        {
            float x_grid_position, y_grid_position;
            CanvasBorderEdge canvas_border_edge;
            CalculateZCursorPositions(out canvas_border_edge, out x_grid_position, out y_grid_position);

            _X1 = x_grid_position;
            _Y1 = y_grid_position;
            _Z1 = UsedCursor.ZPosition;

            if (canvas_border_edge == CanvasBorderEdge.FrontLeft)
            {
                _X2 = x_grid_position + OFF_CHART_MARKER_SIZE;
                _Y2 = y_grid_position;
            }
            else if (canvas_border_edge == CanvasBorderEdge.FrontRight)
            {
                _X2 = x_grid_position;
                _Y2 = y_grid_position + OFF_CHART_MARKER_SIZE;
            }
            else if (canvas_border_edge == CanvasBorderEdge.BackRight)
            {
                _X2 = x_grid_position - OFF_CHART_MARKER_SIZE;
                _Y2 = y_grid_position;
            }
            else
            {
                _X2 = x_grid_position;
                _Y2 = y_grid_position - OFF_CHART_MARKER_SIZE;
            }
            _Z2 = UsedCursor.ZPosition;
        }
        /// <summary>
        /// Y axis tick: it starts at (x grid, cursor Y, z grid) and runs 200 along x. The length is
        /// subtracted when the Y axis shows its Front area and added otherwise. Example: x grid
        /// 10000 with Front flagged ends at x 9800. Y and Z stay fixed along the tick.
        /// </summary>
        private void getYAxisMarkerPoints(out float _X1, out float _Y1, out float _Z1,
                                          out float _X2, out float _Y2, out float _Z2)
        {
            float x_grid_position, y_grid_position, z_grid_position;
            CalculateXYCursorPositions(out x_grid_position, out y_grid_position, out z_grid_position);

            _X1 = x_grid_position;
            _Y1 = UsedCursor.YPosition;
            _Z1 = z_grid_position;

            float x_marker_size = x_grid_position;
            if (CanvasBorderHelper.IsFlagged(((OpenGLYAxis)UsedCursor.YAxis).VisibleAreas, CanvasBorderArea.Front))
                x_marker_size -= OFF_CHART_MARKER_SIZE;
            else
                x_marker_size += OFF_CHART_MARKER_SIZE;

            _X2 = x_marker_size;
            _Y2 = UsedCursor.YPosition;
            _Z2 = z_grid_position;

        }
        /// <summary>
        /// X axis tick: it starts at (cursor X, y grid, z grid) and runs 200 along y. When the Y
        /// axis shows Right, y grid is 0 and the tick ends at −200; otherwise y grid is 10000 and
        /// the tick ends at 10200.
        /// </summary>
        private void getXAxisMarkerPoints(out float _X1, out float _Y1, out float _Z1,
                                          out float _X2, out float _Y2, out float _Z2)
        {
            float x_grid_position, y_grid_position, z_grid_position;
            CalculateXYCursorPositions(out x_grid_position, out y_grid_position, out z_grid_position);

            _X1 = UsedCursor.XPosition;
            _Y1 = y_grid_position;
            _Z1 = z_grid_position;

            float y_marker_size = y_grid_position;
            if (CanvasBorderHelper.IsFlagged(((OpenGLYAxis)UsedCursor.YAxis).VisibleAreas, CanvasBorderArea.Right))
                y_marker_size -= OFF_CHART_MARKER_SIZE;
            else
                y_marker_size += OFF_CHART_MARKER_SIZE;

            _X2 = UsedCursor.XPosition;
            _Y2 = y_marker_size;
            _Z2 = z_grid_position;
        }

        /// <summary>
        /// Adds vertices only to the GL_QUADS batch opened by RenderHitTest. Each flagged block
        /// must therefore add a multiple of four vertices, or every later quad in the batch pairs
        /// up the wrong corners.
        /// </summary>
        private void renderZHitCursor(OpenGL openGL)
        {
            float x_grid_position, y_grid_position;
            CanvasBorderEdge canvas_border_edge;
            // These grid values are the far end of the ShowLineOn2DChart quad below.
            CalculateZCursorPositions(out canvas_border_edge, out x_grid_position, out y_grid_position);

            float x_2d_point, y_2d_point, z_2d_point;
            get2DZChartPoint(out x_2d_point, out y_2d_point, out z_2d_point);

            // Two crossing quads cover the line from the cursor to the projected point. Each is
            // widened by HitTestVertexSize along a different x/z diagonal, so the thin line gets
            // an area that can be hit.
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineTo2DChart) == (int)MarkerParts.ShowLineTo2DChart)
            {
                // x_font
                openGL.Vertex(UsedCursor.XPosition + RenderHelper.HitTestVertexSize, UsedCursor.YPosition,
                              UsedCursor.ZPosition + RenderHelper.HitTestVertexSize);
                openGL.Vertex(UsedCursor.XPosition - RenderHelper.HitTestVertexSize, UsedCursor.YPosition,
                              UsedCursor.ZPosition - RenderHelper.HitTestVertexSize);
                openGL.Vertex(x_2d_point - RenderHelper.HitTestVertexSize, y_2d_point, z_2d_point - RenderHelper.HitTestVertexSize);
                openGL.Vertex(x_2d_point + RenderHelper.HitTestVertexSize, y_2d_point, z_2d_point + RenderHelper.HitTestVertexSize);
                openGL.Vertex(UsedCursor.XPosition - RenderHelper.HitTestVertexSize, UsedCursor.YPosition,
                              UsedCursor.ZPosition + RenderHelper.HitTestVertexSize);
                openGL.Vertex(UsedCursor.XPosition + RenderHelper.HitTestVertexSize, UsedCursor.YPosition,
                              UsedCursor.ZPosition - RenderHelper.HitTestVertexSize);
                openGL.Vertex(x_2d_point + RenderHelper.HitTestVertexSize, y_2d_point, z_2d_point - RenderHelper.HitTestVertexSize);
                openGL.Vertex(x_2d_point - RenderHelper.HitTestVertexSize, y_2d_point, z_2d_point + RenderHelper.HitTestVertexSize);
            }
            // One quad from the projected point to the grid position, widened in z. The far pair
            // is listed as z−s then z+s so that the four corners run around the edge and the quad
            // does not cross itself.
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineOn2DChart) == (int)MarkerParts.ShowLineOn2DChart)
            {
                // z_line
                openGL.Vertex(x_2d_point, y_2d_point, z_2d_point + RenderHelper.HitTestVertexSize);
                openGL.Vertex(x_2d_point, y_2d_point, z_2d_point - RenderHelper.HitTestVertexSize);

                // off_chart_line
                openGL.Vertex(x_grid_position, y_grid_position, UsedCursor.ZPosition - RenderHelper.HitTestVertexSize);
                openGL.Vertex(x_grid_position, y_grid_position, UsedCursor.ZPosition + RenderHelper.HitTestVertexSize);
            }
        }

        /// <summary>
        /// Hit geometry for the line down to the z grid plane and for the lines across that plane.
        /// Each line becomes quads widened by HitTestVertexSize, in the same outer GL_QUADS batch.
        /// </summary>
        private void renderXYHitCursor(OpenGL openGL)
        {
            float x_grid_position, y_grid_position, z_grid_position;
            CalculateXYCursorPositions(out x_grid_position, out y_grid_position, out z_grid_position);

            // The line down from the cursor to z grid becomes two quads, one widened along y and
            // one along x.
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineTo2DChart) == (int)MarkerParts.ShowLineTo2DChart)
            {
                // yz plane
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition + RenderHelper.HitTestVertexSize, UsedCursor.ZPosition);
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition - RenderHelper.HitTestVertexSize, UsedCursor.ZPosition);
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition - RenderHelper.HitTestVertexSize, z_grid_position);
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition + RenderHelper.HitTestVertexSize, z_grid_position);

                // xz plane
                openGL.Vertex(UsedCursor.XPosition + RenderHelper.HitTestVertexSize, UsedCursor.YPosition, UsedCursor.ZPosition);
                openGL.Vertex(UsedCursor.XPosition - RenderHelper.HitTestVertexSize, UsedCursor.YPosition, UsedCursor.ZPosition);
                openGL.Vertex(UsedCursor.XPosition - RenderHelper.HitTestVertexSize, UsedCursor.YPosition, z_grid_position);
                openGL.Vertex(UsedCursor.XPosition + RenderHelper.HitTestVertexSize, UsedCursor.YPosition, z_grid_position);

            }
            // The line from the foot of the drop line to x grid, widened along y.
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineOn2DChart) == (int)MarkerParts.ShowLineOn2DChart)
            {
                // off_chart line
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition + RenderHelper.HitTestVertexSize, z_grid_position);
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition - RenderHelper.HitTestVertexSize, z_grid_position);
                openGL.Vertex(x_grid_position, UsedCursor.YPosition - RenderHelper.HitTestVertexSize, z_grid_position);
                openGL.Vertex(x_grid_position, UsedCursor.YPosition + RenderHelper.HitTestVertexSize, z_grid_position);
            }
            // Tests the same ShowLineOn2DChart flag as the block above, so the quad to y grid,
            // widened along x, is always added together with the quad to x grid.
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineOn2DChart) == (int)MarkerParts.ShowLineOn2DChart)
            {
                // off_chart line
                openGL.Vertex(UsedCursor.XPosition + RenderHelper.HitTestVertexSize, UsedCursor.YPosition, z_grid_position);
                openGL.Vertex(UsedCursor.XPosition - RenderHelper.HitTestVertexSize, UsedCursor.YPosition, z_grid_position);
                openGL.Vertex(UsedCursor.XPosition - RenderHelper.HitTestVertexSize, y_grid_position, z_grid_position);
                openGL.Vertex(UsedCursor.XPosition + RenderHelper.HitTestVertexSize, y_grid_position, z_grid_position);
            }
        }

        /// <summary>
        /// Places hit areas at the same two points that render2DChartPoints draws: the Z-line
        /// projection and the foot of the drop line on the z grid plane. RenderHitTestVertex is
        /// called inside the caller's GL_QUADS batch.
        /// </summary>
        private void render2DChartHitPoints(OpenGL openGL)
        {
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.HighlightPointOn2DChart) == (int)MarkerParts.HighlightPointOn2DChart)
            {
                // render 2d chart z axis point
                float x_2d_point, y_2d_point, z_2d_point;
                get2DZChartPoint(out x_2d_point, out y_2d_point, out z_2d_point);

                RenderHelper.RenderHitTestVertex(openGL,
                                                 new Point3DF()
                                                 {
                                                     X = x_2d_point, 
                                                     Y = y_2d_point, 
                                                     Z = z_2d_point
                                                 });

                // render 2d chart y axis point
                float x_grid_position, y_grid_position, z_grid_position;
                CalculateXYCursorPositions(out x_grid_position, out y_grid_position, out z_grid_position);


                RenderHelper.RenderHitTestVertex(openGL,
                                                 new Point3DF()
                                                 {
                                                     X = UsedCursor.XPosition,
                                                     Y = UsedCursor.YPosition,
                                                     Z = z_grid_position
                                                 });

            }
        }

        /// <summary>
        /// Turns each axis tick from the marker point getters into one quad, widened by
        /// ±HitTestVertexSize across the tick: the Z tick in z, the Y tick in y and the X tick in
        /// x. The corners follow the labelled order top-left, bottom-left, bottom-right, top-right,
        /// which keeps each quad from crossing itself.
        /// </summary>
        private void renderHITAxisHighlight(OpenGL openGL)
        {
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.HighlightPointOnAxis) == (int)MarkerParts.HighlightPointOnAxis)
            {

                float x1_z, y1_z, z1_z, x2_z, y2_z, z2_z;
                getZAxisMarkerPoints(out x1_z, out y1_z, out z1_z, out x2_z, out y2_z, out z2_z);
                openGL.Vertex(x1_z, y1_z, z1_z + RenderHelper.HitTestVertexSize); // top left
                openGL.Vertex(x1_z, y1_z, z1_z - RenderHelper.HitTestVertexSize);// bottom left
                openGL.Vertex(x2_z, y2_z, z2_z - RenderHelper.HitTestVertexSize);// bottom right
                openGL.Vertex(x2_z, y2_z, z2_z + RenderHelper.HitTestVertexSize);// Top right

                float x1_y, y1_y, z1_y, x2_y, y2_y, z2_y;
                getYAxisMarkerPoints(out x1_y, out y1_y, out z1_y, out x2_y, out y2_y, out z2_y);
                openGL.Vertex(x1_y, y1_y + RenderHelper.HitTestVertexSize, z1_y); // top left
                openGL.Vertex(x1_y, y1_y - RenderHelper.HitTestVertexSize, z1_y);// bottom left
                openGL.Vertex(x2_y, y2_y - RenderHelper.HitTestVertexSize, z2_y);// bottom right
                openGL.Vertex(x2_y, y2_y + RenderHelper.HitTestVertexSize, z2_y);// Top right

                float x1_x, y1_x, z1_x, x2_x, y2_x, z2_x;
                getXAxisMarkerPoints(out x1_x, out y1_x, out z1_x, out x2_x, out y2_x, out z2_x);
                openGL.Vertex(x1_x + RenderHelper.HitTestVertexSize, y1_x, z1_x); // top left
                openGL.Vertex(x1_x - RenderHelper.HitTestVertexSize, y1_x, z1_x);// bottom left
                openGL.Vertex(x2_x - RenderHelper.HitTestVertexSize, y2_x, z2_x);// bottom right
                openGL.Vertex(x2_x + RenderHelper.HitTestVertexSize, y2_x, z2_x);// Top right
            }
        }

        #region Render Normal
        /// <summary>
        /// Maps LineStyle to OpenGL line stippling. Solid and Custom switch stippling off. Every
        /// other style enables it with a fixed 16-bit pattern and uses LineWidth, truncated to int,
        /// as the repeat factor (LineWidth 2.5 gives factor 2). These are state calls, so this
        /// method must run before glBegin.
        /// </summary>
        private void SetPattern(OpenGL openGL)
        {
            switch (UsedCursor.LineStyle)
            {
                case DashStyle.Solid:
                case DashStyle.Custom:
                    {
                        openGL.Disable(OpenGL.GL_LINE_STIPPLE);
                        break;
                    }
                case DashStyle.Dash:
                    {
                        openGL.Enable(OpenGL.GL_LINE_STIPPLE);
                        openGL.LineStipple(
                            (int)UsedCursor.LineWidth,
                            (ushort)0x7777);
                        break;
                    }
                case DashStyle.Dot:
                    {
                        openGL.Enable(OpenGL.GL_LINE_STIPPLE);
                        openGL.LineStipple(
                            (int)UsedCursor.LineWidth,
                            (ushort)0x5555);
                        break;
                    }
                case DashStyle.DashDot:
                    {
                        openGL.Enable(OpenGL.GL_LINE_STIPPLE);
                        openGL.LineStipple(
                            (int)UsedCursor.LineWidth,
                            (ushort)0x2727);
                        break;
                    }
                case DashStyle.DashDotDot:
                    {
                        openGL.Enable(OpenGL.GL_LINE_STIPPLE);
                        openGL.LineStipple(
                            (int)UsedCursor.LineWidth,
                            (ushort)0x5757);
                        break;
                    }
            }
            
        }

        /// <summary>
        /// Adds vertex pairs to the GL_LINES batch opened by Render; each flagged block adds
        /// exactly two vertices so the pairing holds. ShowLineTo2DChart draws cursor to projected
        /// point. ShowLineOn2DChart draws projected point to grid (x, y) at the cursor's Z.
        /// </summary>
        private void renderZCursor(OpenGL openGL)
        {
            float x_grid_position, y_grid_position;
            CanvasBorderEdge canvas_border_edge;

            CalculateZCursorPositions(out canvas_border_edge, out x_grid_position, out y_grid_position);

            float x_2d_point, y_2d_point, z_2d_point;
            get2DZChartPoint(out x_2d_point, out y_2d_point, out z_2d_point);

            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineTo2DChart) == (int)MarkerParts.ShowLineTo2DChart)
            {
                // x_font_line
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition, UsedCursor.ZPosition);
                openGL.Vertex(x_2d_point, y_2d_point, z_2d_point);
            }

            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineOn2DChart) == (int)MarkerParts.ShowLineOn2DChart)
            {
                // z_line
                openGL.Vertex(x_2d_point, y_2d_point, z_2d_point);
                openGL.Vertex(x_grid_position, y_grid_position, UsedCursor.ZPosition);
            }
        }
        /// <summary>
        /// Adds vertex pairs to the same GL_LINES batch: a drop line from the cursor to z grid,
        /// then two lines from its foot to x grid and to y grid. Both of those lines depend on the
        /// ShowLineOn2DChart flag.
        /// </summary>
        private void renderXYCursor(OpenGL openGL)
        {
            float x_grid_position, y_grid_position, z_grid_position;
            CalculateXYCursorPositions(out x_grid_position, out y_grid_position, out z_grid_position);


            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineTo2DChart) == (int)MarkerParts.ShowLineTo2DChart)
            {
                // z_line
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition, UsedCursor.ZPosition);
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition, z_grid_position);
            }
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineOn2DChart) == (int)MarkerParts.ShowLineOn2DChart)
            {
                // off_chart_line
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition, z_grid_position);
                openGL.Vertex(x_grid_position, UsedCursor.YPosition, z_grid_position);
            }
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.ShowLineOn2DChart) == (int)MarkerParts.ShowLineOn2DChart)
            {
                // off_chart_line
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition, z_grid_position);
                openGL.Vertex(UsedCursor.XPosition, y_grid_position, z_grid_position);
            }
        }

        /// <summary>
        /// Opens its own GL_POINTS batch, so it must run after Render's GL_LINES batch has ended,
        /// because nested glBegin calls are an OpenGL error. The point size is 1.5 times LineWidth,
        /// so a line width of 2 gives 3.
        /// </summary>
        private void render2DChartPoints(OpenGL openGL)
        {
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.HighlightPointOn2DChart) == (int)MarkerParts.HighlightPointOn2DChart)
            {
                openGL.PointSize((float)UsedCursor.LineWidth * 1.5f);
                openGL.Begin(OpenGL.GL_POINTS);

                // render 2d chart z axis point
                float x_2d_point, y_2d_point, z_2d_point;
                // The first point is the Z-line projection. The second, below, is the foot of the
                // drop line on the z grid plane.
                get2DZChartPoint(out x_2d_point, out y_2d_point, out z_2d_point);
                openGL.Vertex(x_2d_point, y_2d_point, z_2d_point);

                // render 2d chart y axis point
                float x_grid_position, y_grid_position, z_grid_position;
                CalculateXYCursorPositions(out x_grid_position, out y_grid_position, out z_grid_position);
                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition, z_grid_position);

                openGL.End();
            }
        }
        /// <summary>
        /// Draws one point at the cursor itself with the cursor's PointSize, independent of
        /// LineWidth.
        /// </summary>
        private void renderGraphPointHighlight(OpenGL openGL)
        {
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.HighlightDataPoint) == (int)MarkerParts.HighlightDataPoint)
            {
                openGL.PointSize(UsedCursor.PointSize);

                openGL.Begin(OpenGL.GL_POINTS);

                openGL.Vertex(UsedCursor.XPosition, UsedCursor.YPosition, UsedCursor.ZPosition);

                openGL.End();
            }
        }
        /// <summary>
        /// Sets LineWidth and turns stippling off so the axis ticks are always solid whatever the
        /// LineStyle; it runs after the stippled line batch has ended. The three ticks share one
        /// GL_LINES batch with two vertices each.
        /// </summary>
        private void renderAxisHighlight(OpenGL openGL)
        {
            if (((int)UsedCursor.VisibleMarkerParts & (int)MarkerParts.HighlightPointOnAxis) == (int)MarkerParts.HighlightPointOnAxis)
            {

                openGL.LineWidth(UsedCursor.LineWidth);
                openGL.Disable(OpenGL.GL_LINE_STIPPLE);

                openGL.Begin(OpenGL.GL_LINES);

                float x1_z, y1_z, z1_z, x2_z, y2_z, z2_z;
                getZAxisMarkerPoints(out x1_z, out y1_z, out z1_z, out x2_z, out y2_z, out z2_z);
                openGL.Vertex(x1_z, y1_z, z1_z); // start 
                openGL.Vertex(x2_z, y2_z, z2_z); // end 

                float x1_y, y1_y, z1_y, x2_y, y2_y, z2_y;
                getYAxisMarkerPoints(out x1_y, out y1_y, out z1_y, out x2_y, out y2_y, out z2_y);
                openGL.Vertex(x1_y, y1_y, z1_y); // end 
                openGL.Vertex(x2_y, y2_y, z2_y); // end 

                float x1_x, y1_x, z1_x, x2_x, y2_x, z2_x;
                getXAxisMarkerPoints(out x1_x, out y1_x, out z1_x, out x2_x, out y2_x, out z2_x);
                openGL.Vertex(x1_x, y1_x, z1_x); // end 
                openGL.Vertex(x2_x, y2_x, z2_x); // end 

                openGL.End();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Renders the cursor for hit testing
        /// </summary>
        /// <param name="openGL">Open GL</param>
        internal void RenderHitTest(OpenGL openGL)
        {
            // Every helper casts the axes to these types, so the check must stay; if it fails,
            // nothing is drawn and no GL state is pushed.
            if (UsedCursor != null
                && UsedCursor.Visible
                && UsedCursor.XAxis is OpenGLXAxis
                && UsedCursor.YAxis is OpenGLYAxis
                && UsedCursor.ZAxis is OpenGLZAxis)
            {
                // Saves enable, polygon, line and current-colour state so the changes below are
                // undone by PopAttrib.
                openGL.PushAttrib(OpenGL.GL_ENABLE_BIT | OpenGL.GL_POLYGON_BIT | OpenGL.GL_LINE_BIT | OpenGL.GL_CURRENT_BIT);

                openGL.Disable(OpenGL.GL_LIGHTING);     //Disable lighting
                openGL.Disable(OpenGL.GL_TEXTURE_2D);   //Disable texture mapping
                openGL.LineWidth(1.0f); //Set the width

                // Fixed colour with alpha 0.6; the hit pass ignores the cursor's MarkerColor and
                // LineStyle.
                openGL.Color(1.0f, 0.2f, 0.2f, 0.6f);
                // Fill mode gives the quads an area instead of outlines.
                openGL.PolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_FILL);
                // Single batch for all hit geometry, so every helper called below adds vertices
                // only and makes no Begin/End or state calls.
                openGL.Begin(OpenGL.GL_QUADS);

                RenderHelper.RenderHitTestVertex(openGL,
                                                 new Point3DF()
                                                     {
                                                         X = UsedCursor.XPosition, 
                                                         Y = UsedCursor.YPosition, 
                                                         Z = UsedCursor.ZPosition
                                                     });
                renderZHitCursor(openGL);
                renderXYHitCursor(openGL);
                render2DChartHitPoints(openGL);
                renderHITAxisHighlight(openGL);

                openGL.End();

                openGL.PopAttrib();
            }
        }

        public void Render(OpenGL openGL, RenderMode renderMode)
        {
            if (UsedCursor != null
                && UsedCursor.Visible
                && UsedCursor.XAxis is OpenGLXAxis
                && UsedCursor.YAxis is OpenGLYAxis
                && UsedCursor.ZAxis is OpenGLZAxis)
            {
                // The material carries MarkerColor as emission. It is pushed before drawing and
                // popped at the end, so the colour applies only to this cursor.
                var material = new Material();
                material.Emission = UsedCursor.MarkerColor;
                material.Push(openGL);

                openGL.LineWidth(UsedCursor.LineWidth);

                // Must come before Begin, since stipple state cannot change inside a Begin/End
                // pair.
                SetPattern(openGL);

                // One GL_LINES batch for the Z and XY cursor lines; both helpers add vertex pairs
                // only.
                openGL.Begin(OpenGL.GL_LINES);

                renderZCursor(openGL);
                renderXYCursor(openGL);

                openGL.End();

                // These three start their own Begin/End batches, so they must follow the End
                // above.
                render2DChartPoints(openGL); 
                renderGraphPointHighlight(openGL);
                renderAxisHighlight(openGL);

                // Always turns stippling off, because SetPattern may have left it on and
                // renderAxisHighlight only turns it off when its flag is set.
                openGL.Disable(OpenGL.GL_LINE_STIPPLE);

                material.Pop(openGL);
            }
        }
    }
}
