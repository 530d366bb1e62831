/*
 * Draws a chart cursor on a Direct3D chart canvas as a line, an optional translucent band around
 * it and an optional text label. The constructor or InitClass attaches it to a DxChartCanvas and
 * creates device resources. SetPoints turns the cursor's position, direction and border width into
 * line endpoints, band corners and a text point. The canvas rect handler rebuilds the transform
 * that maps those endpoints onto the canvas. The cursor's change events update these values and
 * invalidate the canvas, and Render draws from them on each paint. CursorChangeLock guards the
 * shared geometry, and Reset, Dispose and SetAsFree manage the Direct3D objects' lifetime.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using TwinCAT.Scope2.Charting.ChartingBase;


namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    public class CursorLine : Charting.ChartingBase.CursorLine
    {
        /// <summary>
        /// Two endpoints of the cursor line, in a 0 to 1000 space along each axis; Scale maps them
        /// onto the canvas.
        /// </summary>
        private Microsoft.DirectX.Vector3[] points;
        private Microsoft.DirectX.Direct3D.Line drawLine;
        /// <summary>
        /// Transform passed to DrawTransform, rebuilt in parentCanvas_CanvasRectChanged from the
        /// ratio of canvas rect to client size.
        /// </summary>
        private Microsoft.DirectX.Matrix Scale;
        private Point pText;
        private float textAngle;
        /// <summary>
        /// Corners of the band drawn around the line, in a 0 to 10000 space, set in SetPoints only
        /// while BorderWidth is above zero.
        /// </summary>
        private Point borderBottomLeft = new Point(0, 0);
        private Point borderTopLeft = new Point(0, 0);
        private Point borderBottomRight = new Point(0, 0);
        private Point borderTopRight = new Point(0, 0);
        private Microsoft.DirectX.Direct3D.Sprite textSprite;
        private Microsoft.DirectX.Direct3D.Texture texture;
        private Microsoft.DirectX.Direct3D.VertexBuffer borderVertex;
        /// <summary>
        /// Reused each Render to fill the four-vertex buffer, so no array is allocated per frame.
        /// </summary>
        private CustomVertex.PositionColored[] borderPointVertex = new CustomVertex.PositionColored[4];
        private Microsoft.DirectX.Direct3D.Font textFont;

        /// <summary>
        /// The line and text need a device, so without one only the geometry and transform are
        /// prepared; the rect handler creates the line later once a device exists.
        /// </summary>
        internal CursorLine(DxChartCanvas parentCanvas, Charting.ChartingBase.Cursor cursor)
            : base(cursor)
        {
            this.Scale = new Microsoft.DirectX.Matrix();
            this.points = new Microsoft.DirectX.Vector3[2];

            this.ParentCanvas = parentCanvas;

            if (parentCanvas != null)
            {
                if (parentCanvas.Device != null)
                {
                    InitDrawLine();

                    if (cursor.VisibleText)
                    {
                        InitText();
                    }
                    
                }
            }

            // Called even without a device; InitBorder checks the device itself and does nothing
            // if it is missing.
            InitBorder();

            this.SetPoints();

            // Runs the rect handler directly so Scale is valid before the first Render.
            this.parentCanvas_CanvasRectChanged(null, new EventArgs());

        }

        /// <summary>
        /// Reuses an existing line unless it is missing or disposed, then always reapplies width,
        /// antialiasing and dash pattern from the cursor's pen.
        /// </summary>
        private void InitDrawLine()
        {
            if (this.drawLine == null || this.drawLine.Disposed)
            {
                this.drawLine = new Microsoft.DirectX.Direct3D.Line(this.ParentCanvas.Device);
            }
            this.drawLine.Width = this.Cursor.Pen.Width;
            this.drawLine.Antialias = false;
            SetPattern(this.drawLine, this.Cursor.DashStyle, this.Cursor.Pen.Width);
        }


        /// <summary>
        /// Creates the sprite, the 1x1 texture passed to Draw2D and the font from the canvas font,
        /// each only when missing or disposed, then measures the text. Returns at once if text is
        /// hidden or the canvas or device is missing or disposed.
        /// </summary>
        private void InitText()
        {
            if (Cursor.VisibleText && this.ParentCanvas != null && !this.ParentCanvas.IsDisposed && this.ParentCanvas.Device != null && !this.ParentCanvas.Device.Disposed)
            {
                if (this.textSprite == null || this.textSprite.Disposed)
                {
                    this.textSprite = new Microsoft.DirectX.Direct3D.Sprite(this.ParentCanvas.Device);
                }
                if (this.texture == null || this.texture.Disposed)
                {
                    this.texture = new Microsoft.DirectX.Direct3D.Texture(this.ParentCanvas.Device, 1, 1, 1, 0, Microsoft.DirectX.Direct3D.Format.X8R8G8B8, Microsoft.DirectX.Direct3D.Pool.Managed);
                }
                if (this.textFont == null || this.textFont.Disposed)
                {
                    this.textFont = new Microsoft.DirectX.Direct3D.Font(this.ParentCanvas.Device, this.ParentCanvas.Font);
                }

                

                this.MeasureText();
            }
        }

        /// <summary>
        /// The buffer holds the four corners drawn as a two-triangle strip in Render.
        /// </summary>
        private void InitBorder()
        {
            if (this.ParentCanvas != null && !this.ParentCanvas.IsDisposed && this.ParentCanvas.Device != null && !this.ParentCanvas.Device.Disposed)
            {
                if (this.borderVertex == null || this.borderVertex.Disposed)
                {
                    this.borderVertex = new Microsoft.DirectX.Direct3D.VertexBuffer(typeof(CustomVertex.PositionColored), 4, this.ParentCanvas.Device, Usage.WriteOnly, VertexFormats.Position, Pool.Managed);
                }
            }
        }


        /// <summary>
        /// Detaches handlers from the outgoing cursor so its later events no longer reach this
        /// line; OnCursorChanged attaches them to the new one.
        /// </summary>
        protected override void OnBeforeCursorChanged()
        {
            base.OnBeforeCursorChanged();

            if (this.Cursor != null)
            {
                this.Cursor.VisibleChanged -= new EventHandler(cursor_VisibleChanged);
                this.Cursor.LineWidthChanged -= new EventHandler(cursor_LineWidthChanged);
                this.Cursor.DashStyleChanged -= new EventHandler(cursor_DashStyleChanged);
                this.Cursor.ColorChanged -= new EventHandler(cursor_ColorChanged);
            }

        }

        protected override void OnCursorChanged()
        {
            base.OnCursorChanged();

            if (this.Cursor != null)
            {
                this.Cursor.VisibleChanged += new EventHandler(cursor_VisibleChanged);
                this.Cursor.LineWidthChanged += new EventHandler(cursor_LineWidthChanged);
                this.Cursor.DashStyleChanged += new EventHandler(cursor_DashStyleChanged);
                this.Cursor.ColorChanged += new EventHandler(cursor_ColorChanged);
            }
        }

        /// <summary>
        /// Hides the base property; returns null when the base canvas is not a DxChartCanvas.
        /// </summary>
        internal new DxChartCanvas ParentCanvas
        {
            get { return base.parentCanvas as DxChartCanvas; }
            set { base.parentCanvas = value; }
        }

        private void cursor_ColorChanged(object sender, EventArgs e)
        {
            this.ParentCanvas.Invalidate();
        }

        /// <summary>
        /// Takes the style from the sender rather than this.Cursor; SetPattern returns early if no
        /// line exists yet.
        /// </summary>
        private void cursor_DashStyleChanged(object sender, EventArgs e)
        {
            Cursor cursor = sender as Cursor;

            if (cursor != null)
                SetPattern(this.drawLine, cursor.DashStyle, cursor.Pen.Width);

            this.ParentCanvas.Invalidate();
        }

        protected override void Cursor_DirectionChanged(object sender, EventArgs e)
        {
            this.ParentCanvas.Invalidate();
            this.SetPoints();
        }

        /// <summary>
        /// Re-measures, then reruns the rect handler, which ends in SetPoints, so the label
        /// position follows the new text.
        /// </summary>
        protected override void Cursor_TextChanged(object sender, EventArgs e)
        {
            this.MeasureText();
            this.parentCanvas_CanvasRectChanged(null, new EventArgs());
            this.ParentCanvas.Invalidate();
        }

        /// <summary>
        /// Only width and pattern scale change; the pattern itself stays as set by SetPattern.
        /// </summary>
        private void cursor_LineWidthChanged(object sender, EventArgs e)
        {
            Cursor cursor = sender as Cursor;

            if (cursor != null)
            {
                drawLine.Width = cursor.Pen.Width;
                drawLine.PatternScale = cursor.Pen.Width;
            }
            this.ParentCanvas.Invalidate();
        }

        private void cursor_VisibleChanged(object sender, EventArgs e)
        {
            this.ParentCanvas.Invalidate();
        }

        protected override void Cursor_PositionChanged(object sender, EventArgs e)
        {
            this.SetPoints();
            this.ParentCanvas.Invalidate();
        }

        /// <summary>
        /// The pen also carries the width, so width and pattern scale are copied to the line here
        /// too.
        /// </summary>
        protected override void Cursor_PenChanged(object sender, EventArgs e)
        {
            this.SetPoints();
            Cursor cursor = sender as Cursor;

            if (cursor != null)
            {
                drawLine.Width = cursor.Pen.Width;
                drawLine.PatternScale = cursor.Pen.Width;
            }
            this.ParentCanvas.Invalidate();
        }

        /// <summary>
        /// Resources are created only when text turns on; turning it off keeps them, and Render
        /// checks VisibleText before drawing.
        /// </summary>
        protected override void Cursor_VisibleTextChanged(object sender, EventArgs e)
        {
            if (Cursor.VisibleText)
            {
                this.InitText();
                this.SetPoints();
            }
        }

        protected override void Cursor_LineVisibilityChanged(object sender, EventArgs e)
        {
            this.ParentCanvas.Invalidate();
        }

        protected override void Cursor_BorderWidthChanged(object sender, EventArgs e)
        {
            this.SetPoints();
            this.ParentCanvas.Invalidate();
        }

        /// <summary>
        /// Runs when the canvas rect changes and, directly, from the constructor, InitClass and
        /// Cursor_TextChanged. If the device appeared after construction it also creates the
        /// missing line and text resources.
        /// </summary>
        protected override void parentCanvas_CanvasRectChanged(object sender, EventArgs e)
        {
            base.parentCanvas_CanvasRectChanged(sender, e);
            lock (CursorChangeLock)
            {
                if (this.Cursor != null && this.ParentCanvas != null)
                {
                    if (this.drawLine == null)
                    {
                        if (this.ParentCanvas?.Device != null)
                        {
                            InitDrawLine();
                            if (this.Cursor.VisibleText)
                            {
                                InitText();
                            }
                        }
                    }


                    // A zero client width or height gives infinity or NaN here, because this is
                    // float division and it does not throw.
                    float scaleX = (float)this.ParentCanvas.CanvasRect.Width / (float)this.ParentCanvas.ClientRectangle.Width;
                    float scaleY = (float)this.ParentCanvas.CanvasRect.Height / (float)this.ParentCanvas.ClientRectangle.Height;
                    // DirectX multiplies row vectors, so a point is scaled by 0.002, then moved by
                    // -1, then scaled by the canvas ratio. For example with a ratio of 1, endpoint
                    // 0 maps to -1, 500 to 0 and 1000 to 1.
                    this.Scale = Microsoft.DirectX.Matrix.Scaling(scaleX, scaleY, 1);
                    this.Scale = Microsoft.DirectX.Matrix.Multiply(Microsoft.DirectX.Matrix.Translation(-1f, -1f, 0), Scale);
                    Scale = Microsoft.DirectX.Matrix.Multiply(Microsoft.DirectX.Matrix.Scaling(0.002f, 0.002f, 1), Scale);

                    this.SetPoints();
                }
            }
        }

        /// <summary>
        /// Band color: the cursor color at alpha 50, or Plum when no cursor is set. It takes the
        /// same lock as Render, which is allowed because C# locks are reentrant.
        /// </summary>
        int backgroundcolor
        {
            get
            {
                int color;
                lock (CursorChangeLock)
                {
                    if (this.Cursor == null)
                        color = Color.Plum.ToArgb();
                    else
                        color = Color.FromArgb(50, this.Cursor.Color.R, this.Cursor.Color.G, this.Cursor.Color.B).ToArgb();
                }
                return color;
            }

        }

        /// <summary>
        /// Draws the band first, then the line over it, then the label. It returns without drawing
        /// when no cursor is set or the cursor is outside the charting area. Any exception while
        /// drawing is swallowed so one failed frame does not end the paint.
        /// </summary>
        internal void Render()
        {
            lock (CursorChangeLock)
            {

                if (this.Cursor == null || !this.Cursor.IsInsideCharting)
                {
                    return;
                }

                try
                {

                    if (Cursor.BorderWidth > 0 && Cursor.Visible)
                    {
                        // Corner order bottom-left, top-left, bottom-right, top-right lets a
                        // triangle strip of two primitives cover the band.
                        this.borderPointVertex[0] = new CustomVertex.PositionColored(borderBottomLeft.X, borderBottomLeft.Y, 0, this.backgroundcolor);
                        this.borderPointVertex[1] = new CustomVertex.PositionColored(borderTopLeft.X, borderTopLeft.Y, 0, this.backgroundcolor);
                        this.borderPointVertex[2] = new CustomVertex.PositionColored(borderBottomRight.X, borderBottomRight.Y, 0, this.backgroundcolor);
                        this.borderPointVertex[3] = new CustomVertex.PositionColored(borderTopRight.X, borderTopRight.Y, 0, this.backgroundcolor);

                        borderVertex.SetData(borderPointVertex, 0, 0);

                        // Blending is enabled so the alpha-50 color shows through, then both
                        // states are set back to fixed values afterward rather than to the values
                        // they had before.
                        this.ParentCanvas.Device.RenderState.AlphaBlendEnable = true;
                        this.ParentCanvas.Device.RenderState.Lighting = false;

                        this.ParentCanvas.Device.VertexFormat = CustomVertex.PositionColored.Format;
                        ParentCanvas.Device.SetStreamSource(0, this.borderVertex, 0);
                        this.ParentCanvas.Device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);

                        this.ParentCanvas.Device.RenderState.Lighting = true;
                        this.ParentCanvas.Device.RenderState.AlphaBlendEnable = false;
                    }


                    if (Cursor != null && Cursor.Visible)
                    {
                        if (Cursor.LineVisibility && !this.drawLine.Disposed)
                        {
                            this.drawLine.DrawTransform( points
                                , this.Scale
                                , this.Cursor.Pen.Color
                                );
                        }

                        if (Cursor.VisibleText == true && textSprite != null && textFont != null
                            && !this.textSprite.Disposed && !this.textFont.Disposed)
                        {
                            // The font draws through the sprite, after Draw2D has drawn the
                            // texture with textAngle.
                            textSprite.Begin(SpriteFlags.AlphaBlend);
                            textSprite.Draw2D(texture, Point.Empty, textAngle, Point.Empty, Cursor.Color);
                            textFont.DrawText(textSprite, Cursor.Text, pText.X, pText.Y, Cursor.Color);
                            textSprite.End();
                        }
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds line, band and label geometry from the cursor; textOffset is the label's pixel
        /// gap from its anchor.
        /// </summary>
        private void SetPoints()
        {
            lock (CursorChangeLock)
            {

                int textOffset = 3;

                // A vertical cursor direction draws a horizontal line at height Position, spanning
                // the full width.
                if (this.Cursor != null && this.Cursor.Direction == CursorDirection.Vertical)
                {
                    float cursorPos = this.Cursor.Position * 1000f;
                    
                    this.points[0] = new Vector3(0, cursorPos, 0);
                    this.points[1] = new Vector3(1000, cursorPos, 0);

                    if (this.Cursor.BorderWidth > 0)
                    {
                        // Example: Position 0.3 and BorderWidth 0.05 give a band from Y 2500 to
                        // 3500, across X 0 to 10000.
                        borderBottomLeft = new Point(0, (int)((Cursor.Position - Cursor.BorderWidth) * 10000));
                        borderBottomRight = new Point(10000, (int)((Cursor.Position - Cursor.BorderWidth) * 10000));
                        borderTopLeft = new Point(0, (int)((Cursor.Position + Cursor.BorderWidth) * 10000));
                        borderTopRight = new Point(10000, (int)((Cursor.Position + Cursor.BorderWidth) * 10000));
                    }

                    this.textAngle = 0;
                    // Labels in the lower half go above the line and labels in the upper half go
                    // below it. Example with CanvasRect height 400 and fontHeight 12: Position
                    // 0.25 gives Y (-3 - 6 + 400) - 100 = 291, and Position 0.75 gives Y (6 + 400)
                    // - 300 = 106.
                    if (this.Cursor.Position <= 0.5)
                    {

                        this.pText = new Point(
                            ParentCanvas.CanvasRect.Left + textOffset,
                            (int)(
                            (-textOffset - (ParentCanvas.fontHeight / 2)
                            + ParentCanvas.CanvasRect.Height)
                            - (Cursor.Position * ParentCanvas.CanvasRect.Height)));
                    }
                    else
                    {
                        this.pText = new Point(
                            ParentCanvas.CanvasRect.Left + textOffset,
                            (int)((ParentCanvas.fontHeight / 2 + ParentCanvas.CanvasRect.Height)
                            - Cursor.Position * ParentCanvas.CanvasRect.Height));
                    }
                }
                else
                {

                    // Any other direction draws a vertical line at X = Position across the full
                    // height, with the band spread left and right of it.
                    float cursorPos = this.Cursor.Position * 1000f;
                    
                    this.points[0] = new Vector3(cursorPos, 0, 0);
                    this.points[1] = new Vector3(cursorPos, 1000, 0);


                    if (this.Cursor.BorderWidth > 0)
                    {
                        borderBottomLeft = new Point((int)((Cursor.Position - Cursor.BorderWidth) * 10000), 0);
                        borderBottomRight = new Point((int)((Cursor.Position + Cursor.BorderWidth) * 10000), 0);
                        borderTopLeft = new Point((int)((Cursor.Position - Cursor.BorderWidth) * 10000), 10000);
                        borderTopRight = new Point((int)((Cursor.Position + Cursor.BorderWidth) * 10000), 10000);

                    }

                    // The label is turned a quarter turn and starts above the canvas top by the
                    // measured text width plus a margin.
                    this.textAngle = -((float)Math.PI) * 0.5f;
                    int textY = -textOffset * 2 - (int)(this.textSize.Width * 1.01f) + this.ParentCanvas.CanvasRect.Top;
                    int textX = (int)(this.ParentCanvas.CanvasRect.Left + this.ParentCanvas.CanvasRect.Width * Cursor.Position);

                    // In the right half, if the canvas is taller than the text, Y is recomputed
                    // from the client height. X is shifted left by one font height.
                    if (Cursor.Position > 0.5)
                    {
                        if (this.ParentCanvas.CanvasRect.Height > this.textSize.Width)
                        {
                            textY = textOffset - this.ParentCanvas.ClientRectangle.Height + this.ParentCanvas.CanvasRect.Top;
                        }

                        textX = (int)(-this.ParentCanvas.Font.Height + this.ParentCanvas.CanvasRect.Left + this.ParentCanvas.CanvasRect.Width * Cursor.Position);
                    }



                    // The computed Y goes in as X and the computed X as Y, which matches the
                    // quarter-turned label.
                    this.pText = new Point(textY, textX);
                }
            }
        }

        /// <summary>
        /// Disposes every Direct3D resource and, if a device exists, creates new ones on it. The
        /// line gets the pen width, and a pattern only when the style is not Solid. Text resources
        /// are made only if text is visible.
        /// </summary>
        internal new void Reset()
        {
            if (this.drawLine != null)
            {
                if (!this.drawLine.Disposed)
                {
                    this.drawLine.Dispose();
                }
                this.drawLine = null;
            }

            if (this.textFont != null)
            {
                if (!this.textFont.Disposed)
                {
                    this.textFont.Dispose();
                }
                this.textFont = null;
            }

            if (this.textSprite != null)
            {
                if (!this.textSprite.Disposed)
                {
                    this.textSprite.Dispose();
                }
                this.textSprite = null;
            }

            if (this.texture != null)
            {
                if (!this.texture.Disposed)
                {
                    this.texture.Dispose();
                }
                this.texture = null;
            }

            if (this.borderVertex != null)
            {
                if (!this.borderVertex.Disposed)
                {
                    this.borderVertex.Dispose();
                }
                this.borderVertex = null;
            }

            

            if (this.ParentCanvas != null && this.ParentCanvas.Device != null)
            {
                this.drawLine = new Microsoft.DirectX.Direct3D.Line(this.ParentCanvas.Device);
                this.drawLine.Width = this.Cursor.Pen.Width;
                if (this.Cursor.DashStyle != DashStyle.Solid)
                {
                    SetPattern(drawLine, this.Cursor.DashStyle, this.drawLine.Width);
                }
                if (this.Cursor.VisibleText)
                {
                    InitText();
                }
                InitBorder();


            }

        }

        /// <summary>
        /// Sets the Direct3D line's bit pattern for a dash style. Custom and Solid both use -1, all
        /// bits set. Dot truncates the scale, so width 2.7 gives 2. Solid and Custom leave
        /// PatternScale as it was, and other styles leave the line unchanged.
        /// </summary>
        internal static void SetPattern(Line drawLine, DashStyle dashStyle, float lineWidth)
        {
            // Callers pass drawLine even before any device exists, so a null line is ignored.
            if (drawLine == null)
                return;

            switch (dashStyle)
            {
                case DashStyle.Custom:
                    drawLine.Pattern = -1; //Flat
                    break;
                case DashStyle.Dash:
                    drawLine.Pattern = 0x77777777;
                    drawLine.PatternScale = lineWidth;
                    break;
                case DashStyle.DashDot:
                    drawLine.Pattern = BitConverter.ToInt32(new byte[] { 39, 39, 39, 39 }, 0);
                    drawLine.PatternScale = lineWidth;
                    break;
                case DashStyle.DashDotDot:
                    drawLine.Pattern = BitConverter.ToInt32(new byte[] { 87, 87, 87, 87 }, 0);
                    drawLine.PatternScale = lineWidth;
                    break;
                case DashStyle.Dot:
                    drawLine.Pattern = 0x55555555;
                    drawLine.PatternScale = (int)lineWidth;
                    break;
                case DashStyle.Solid:
                    drawLine.Pattern = -1; //Flat
                    break;
            }

        }


        /// <summary>
        /// Offers the instance to the canvas buffer for reuse; it is disposed only when there is no
        /// canvas or AddToBuffer returns false.
        /// </summary>
        public override void SetAsFree()
        {
            if (this.ParentCanvas == null || !this.ParentCanvas.AddToBuffer(this))
                this.Dispose();
        }

        /// <summary>
        /// Prepares a buffered instance for a new canvas and cursor, as the constructor does.
        /// Resources kept from earlier use are reused where not disposed, because the Init methods
        /// only create missing or disposed ones.
        /// </summary>
        internal void InitClass(DxChartCanvas parentCanvas, Cursor cursor)
        {
            Debug.Assert(parentCanvas != null, "parentCanvas cannot be null");
            Debug.Assert(cursor != null, "cursor cannot be null");

            this.Cursor = cursor;

            this.Scale = new Microsoft.DirectX.Matrix();
            this.points = new Microsoft.DirectX.Vector3[2];

            this.ParentCanvas = parentCanvas;

            if (parentCanvas != null)
            {
                if (parentCanvas.Device != null)
                {
                    this.InitDrawLine();

                    
                    if (cursor.VisibleText)
                    {
                        InitText();
                    }

                }
            }

            this.SetPoints();

            this.parentCanvas_CanvasRectChanged(null, new EventArgs());
        }

        /// <summary>
        /// The disposed flag makes repeated calls skip the resource disposal, but base.Dispose
        /// still runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (this.borderVertex != null)
                {
                    this.borderVertex.Dispose();
                }

                if (this.drawLine != null)
                {
                    this.drawLine.Dispose();
                }

                if (this.textFont != null)
                {
                    this.textFont.Dispose();
                }

                if (this.textSprite != null)
                {
                    this.textSprite.Dispose();
                }
            }

            base.Dispose(disposing);
            disposed = true;
        }
    }
}
