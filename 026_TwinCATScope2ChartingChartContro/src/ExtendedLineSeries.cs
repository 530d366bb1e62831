/*
 * Draws a line series whose points can carry style changes. A collection of index/state pairs
 * splits the point list into runs, and each run of the line, its marks and its filled area is
 * drawn with the width, colour, dash, vertical offset or visibility its state asks for.
 * RenderLine, RenderMarks and RenderFillArea each walk the pairs in order, keep only the states
 * flagged for their part, and pass each run to a virtual segment method that subclasses can
 * override. The add, insert, remove, clear and refresh methods keep the pairs in step with the
 * point list while holding the list's SyncRoot. RenderMarks and RenderFillArea change the device
 * view and render states and put the view back before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using TwinCAT.Scope2.Charting.ChartingBase;
using Dx3D = Microsoft.DirectX.Direct3D;
using DxMatrix = Microsoft.DirectX.Matrix;
using Microsoft.DirectX;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    /// <summary>
    /// ExtendedLineSeries class. LineSeries with Extended Liniestate Marking.
    /// </summary>
    class ExtendedLineSeries : LineSeries
    {

        /// <summary>
        /// Tells LinestateToColor which part is being drawn, so a state colours a part only when
        /// its matching ApplyTo flag is set.
        /// </summary>
        protected enum RenderPart
        {
            Line,
            Fillarea,
            Mark,
        }

        #region ### Fields ###

        /// <summary>
        /// Upper bound on points per DrawTransform call in RenderLineSegment; longer runs are split
        /// into chunks of this many points.
        /// </summary>
        private const int DrawLinePackageCount = 400;

        /// <summary>
        /// Style changes keyed by point index. The render loops read them in order and stop at the
        /// first index beyond the point list, while the data methods rewrite them under the point
        /// list's SyncRoot.
        /// </summary>
        private LinestateIndexPairCollection lstCollection;        

        #endregion

        #region ### Prpoperties ###

        /// <summary>
        /// Toggle flag.
        /// </summary>
        public static bool toggle = false;

        #endregion

        #region ### Constructor ###
        /// <summary>
        /// ChartObject constructor
        /// </summary>
        /// <param name="parentChart"></param>
        internal ExtendedLineSeries(DxChartCanvas parentChart)
            : base(parentChart)
        {
            // Starts with no style changes, so the whole series is drawn as one run in the
            // starting state until pairs are added.
            this.lstCollection = new LinestateIndexPairCollection();
        }
        #endregion

        #region ### Methodes ###


        /// <summary>
        /// Renders the lines
        /// </summary>
        protected override void RenderLine()
        {
            int last = this.graphPoints.Count;
            int start = 0;
            // Starting style for the run before the first line state change.
            Linestate currentState = 0;

            foreach (var lstPair in this.lstCollection)
            {
                // A pair past the last point ends the walk, so no later pair is examined either.
                if (lstPair.Index >= this.graphPoints.Count)
                {
                    break;
                }


                //extract changing Linestate for GraphLine
                Linestate lState = lstPair.LineState.FirstOrDefault(ls => (ls & Linestate.ApplyToLine) == Linestate.ApplyToLine);
                // FirstOrDefault yields 0 when no state in the pair has ApplyToLine. Such pairs,
                // and pairs repeating the current state, do not split the line.
                if (lState != 0 && lState != currentState)
                {
                    // A change at the current start index only replaces the state, because an
                    // empty run has nothing to draw.
                    if (lstPair.Index  > start)
                    {
                        last = lstPair.Index;

                        // The run includes the point at the change index, so neighbouring runs
                        // share that point and the line stays connected. For example, a change at
                        // 50 draws points 0..50, and the next run starts at 50.
                        RenderLineSegment(start, last, currentState);
                    }
                    start = lstPair.Index;
                    currentState = lState;
                }
              
            }

            // The trailing run goes to the last point. It is skipped when start already is the
            // last point, since one point draws no line.
            if (start < (graphPoints.Count - 1))
            {

                RenderLineSegment(start, graphPoints.Count-1, currentState);

            }

        }


        /// <summary>
        /// Renders the line segments
        /// </summary>
        /// <param name="start">start time</param>
        /// <param name="last">end time</param>
        /// <param name="current">Linestate</param>
        protected virtual void RenderLineSegment(int start, int last, Linestate current)
        {
            Color graphColor = Pen.Color;
            // Example with last - start = 1000 from 0. The first chunk covers points 0..399 (400
            // points). The second starts at 399 and covers 399..798. The remaining 202 give a last
            // chunk of 798..1000.
            int totalnum = last - start;
            
            while (totalnum > 0)
            {
                // A full chunk ends 399 points after start, giving exactly DrawLinePackageCount
                // points. The final chunk runs to last.
                int localend = totalnum < DrawLinePackageCount ? last : start + DrawLinePackageCount - 1;
                int reducednum = localend - start + 1;
                Vector3[] reducedGraphData = graphPoints.GetRange(start, reducednum).ToArray();

                // setGraph must run before the offset below, because the Up/Down shift reads
                // graph.Width, which setGraph sets for this state.
                setGraph(current, out graphColor);

                // Invisible runs still step through the chunks but draw nothing. A chunk of a
                // single point is also skipped.
                if ((current & Linestate.Invisible) == 0 && reducedGraphData.Length > 1)
                {
                    DxMatrix transform = DxMatrix.Identity;
                    if ((current & Linestate.Up) == Linestate.Up)
                    {

                        // Shifts the chunk vertically by half the line width, scaled by
                        // transformLine.M22 times 10000 over sizeRect.Height, so a wide line sits
                        // above or below the points. When both Up and Down are set, Down wins.
                        transform = DxMatrix.Translation(0, transformLine.M22 * 10000f / sizeRect.Height * (this.graph.Width / 2), 0);
                    }
                    if ((current & Linestate.Down) == Linestate.Down)
                    {
                        transform = DxMatrix.Translation(0, -1f * (transformLine.M22 * 10000) / sizeRect.Height * (this.graph.Width / 2), 0);
                    }
                    // Multiply applies transformLine first and this translation after it, so the
                    // shift is added on top of the series transform.
                    transform = DxMatrix.Multiply(transformLine, transform);

                    this.graph.DrawTransform(reducedGraphData, transform, graphColor);

                }

                // The next chunk starts at this chunk's last point, so consecutive chunks join
                // without a gap.
                start = localend;
                totalnum = last - localend;

            }
        }

        /// <summary>
        /// Renders the marks
        /// </summary>
        protected override void RenderMarks()
        {
            // The view is saved here and restored at the end, so the series translation added
            // below does not remain for later drawing.
            DxMatrix origmatrix = this.parentControl.Device.Transform.View;
            DxMatrix transMatrix = DxMatrix.Translation(-transformation.X * Scale.M41, -transformation.Y * Scale.M42, 0.0f);

            parentControl.Device.Transform.View = DxMatrix.Multiply(parentControl.Device.Transform.View, transMatrix);
            // RenderMarkSegment draws from this stream, using the point index as the start vertex.
            parentControl.Device.SetStreamSource(0, this.MarkerPoints, 0);

            int last = this.graphPoints.Count;
            int start = 0;
            // Starting mark style for points before the first mark change.
            Linestate currentState = Linestate.None; //some dummy

            foreach (var lstPair in this.lstCollection)
            {
                if (lstPair.Index >= this.graphPoints.Count)
                {
                    break;
                }

                //extract changing Linestate for Point
                if (lstPair.LineState.Any(ls => (ls & Linestate.ApplyToMark) == Linestate.ApplyToMark))
                {
                    if (lstPair.Index  > start)
                    {
                        last = lstPair.Index;

                        // Marks stop one before the change index, so the point at the change is
                        // drawn once, in the new state.
                        RenderMarkSegment(start, last - 1, currentState);
                    }
                    start = lstPair.Index;
                    // Unlike the line walk, a pair repeating the current state still splits the
                    // run. First picks the first state in the pair that has ApplyToMark.
                    currentState = lstPair.LineState.First(ls => (ls & Linestate.ApplyToMark) == Linestate.ApplyToMark);
                }
            }

            // A single remaining point still gets a mark, which is why the test uses Count rather
            // than Count - 1.
            if (start < (graphPoints.Count))
            {

                RenderMarkSegment(start, graphPoints.Count - 1, currentState);

            }


            parentControl.Device.Transform.View = origmatrix;

        }


        /// <summary>
        /// Renders a mark segment according to the Linestate. 
        /// Only default marks are rendered.
        /// </summary>
        /// <param name="start">begin render time</param>
        /// <param name="last">end render time</param>
        /// <param name="current">Linestate</param>
        protected virtual void RenderMarkSegment(int start, int last, Linestate current)
        {
            //render no marks
            if ((current & (Linestate.ApplyToMark | Linestate.Invisible)) == (Linestate.ApplyToMark | Linestate.Invisible))
            {
                // Both ApplyToMark and Invisible are needed to skip; Invisible alone still draws.
                return;
            }

            //Render default marks
            int num = last - start + 1;
            // Bold is checked before MediumBold, so it wins when both are set. Without either
            // flag, MarkSize is used.
            if ((current & Linestate.Bold) == Linestate.Bold)
            {
                this.parentControl.Device.RenderState.PointSize = BoldFactor * LineWidth;
            }
            else if ((current & Linestate.MediumBold) == Linestate.MediumBold)
            {
                this.parentControl.Device.RenderState.PointSize = MediumBoldFactor * LineWidth;
            }
            else
            {
                this.parentControl.Device.RenderState.PointSize = MarkSize;
            }
            //grpahtransform is negative, so +/-
            float deltaWorldM22 = 0;
            if ((current & Linestate.Up) == Linestate.Up)
            {
                // Shifts the marks by half the point size, using the device view's M22 and the
                // plot height in the same way the line shift does. Down overrides Up.
                deltaWorldM22 = parentControl.Device.Transform.View.M22 * 10000f / sizeRect.Height * (this.parentControl.Device.RenderState.PointSize / 2);
            }
            if ((current & Linestate.Down) == Linestate.Down)
            {
                deltaWorldM22 = -1 * (parentControl.Device.Transform.View.M22 * 10000) / sizeRect.Height * (this.parentControl.Device.RenderState.PointSize / 2);
            }

            DxMatrix transform = DxMatrix.Translation(0, deltaWorldM22, 0);

            DxMatrix currentMatrix = parentControl.Device.Transform.View;

            // The offset is added on top of the view set by RenderMarks and removed afterwards, so
            // every segment starts from the same view.
            parentControl.Device.Transform.View = DxMatrix.Multiply(parentControl.Device.Transform.View, transform);

            this.markerMaterial.Ambient = LinestateToColor(current, MarkColor, RenderPart.Mark);

            // The colour follows the state only when it has ApplyToMark; otherwise MarkColor is
            // used.
            parentControl.Device.Material = this.markerMaterial;
            //use DrawPrimitives because propFillMode is not valid for points, only lines
            parentControl.Device.DrawPrimitives(Dx3D.PrimitiveType.PointList, start, num);

            parentControl.Device.Transform.View = currentMatrix;
        }

        /// <summary>
        /// Renders the filled area
        /// </summary>
        protected override void RenderFillArea()
        {

            // The view is saved and then restored on both exit paths below.
            DxMatrix origmatrix = parentControl.Device.Transform.View;
            DxMatrix transMatrix = DxMatrix.Translation(-transformation.X * Scale.M41, -transformation.Y * Scale.M42, 0.0f);
            parentControl.Device.Transform.View = DxMatrix.Multiply(parentControl.Device.Transform.View, transMatrix);
            parentControl.Device.Material = this.fillMaterial;
            this.parentControl.Device.RenderState.PointSize = MarkSize;

            // Alpha blending lets the fill colour's alpha mix with what is already drawn.
            this.parentControl.Device.RenderState.AlphaBlendEnable = true;
            this.parentControl.Device.RenderState.SourceBlend = Dx3D.Blend.SourceAlpha;
            this.parentControl.Device.RenderState.DestinationBlend = Dx3D.Blend.InvSourceAlpha;
            this.parentControl.Device.RenderState.Lighting = true;
            this.parentControl.Device.VertexFormat = Dx3D.VertexFormats.Position;
            this.parentControl.Device.RenderState.CullMode = Dx3D.Cull.None;
            // The fill vertices are drawn as a triangle strip from this stream.
            this.parentControl.Device.SetStreamSource(0, FillPoints, 0);

            // With one point or none, nothing is drawn, but the states at the end are still reset.
            if (this.graphPoints.Count > 1)
            {
                if (this.LineFillMode == GraphFillMode.FromSource)
                {

                    parentControl.Device.Material = this.fillMaterial;

                    // FromSource draws the whole fill buffer as one strip in the fill material and
                    // ignores line states. A strip of FillPointCount vertices forms FillPointCount
                    // - 2 triangles.
                    parentControl.Device.DrawPrimitives(Dx3D.PrimitiveType.TriangleStrip, 0, FillPointCount - 2);

                    parentControl.Device.RenderState.Lighting = true;
                    parentControl.Device.RenderState.AlphaBlendEnable = false;
                    // This path returns early, so it restores the blend state and view itself.
                    parentControl.Device.Transform.View = origmatrix;
                   
                    return;
                }



                int last = this.graphPoints.Count;
                int start = 0;
                Linestate currentState = Linestate.None; //some dummy

                foreach (var lstPair in this.lstCollection)
                {
                    if (lstPair.Index >= this.graphPoints.Count)
                    {
                        break;
                    }

                    //extract changing Linestate for Filling
                    if (lstPair.LineState.Any(ls => (ls & Linestate.ApplyToFillArea) == Linestate.ApplyToFillArea))
                    {
                        if (lstPair.Index > start)
                        {
                            last = lstPair.Index;

                            // Unlike marks, a fill run ends at the change index, so neighbouring
                            // strips meet at that point.
                            RenderFillSegment(start, last, currentState);
                        }
                        start = lstPair.Index;
                        currentState = lstPair.LineState.First(ls => (ls & Linestate.ApplyToFillArea) == Linestate.ApplyToFillArea);
                    }
                }

                // As with the line, the trailing run is skipped when only the last point remains.
                if (start < (graphPoints.Count - 1))
                {

                    RenderFillSegment(start, graphPoints.Count - 1, currentState);

                }

               
            }
            // Blending is switched off again so later drawing is opaque.
            this.parentControl.Device.RenderState.Lighting = true;
            this.parentControl.Device.RenderState.AlphaBlendEnable = false;
            this.parentControl.Device.Transform.View = origmatrix;
        }

        /// <summary>
        /// Renders the filled area segment
        /// </summary>
        /// <param name="start">begin render time</param>
        /// <param name="end">end render time</param>
        /// <param name="current">Linestate</param>
        protected virtual void RenderFillSegment(int start, int end, Linestate current)
        {
            // An invisible run leaves a gap in the fill.
            if ((current & Linestate.Invisible) == Linestate.Invisible)
            {
                return;                
            }
            
            // The strip is indexed at two vertices per point. A run of num intervals starts at
            // vertex start * 2 and spans num * 2 triangles; for example, start 10 and end 15 draw
            // 10 triangles from vertex 20.
            int num = end - start;

            this.fillMaterial.Ambient = LinestateToColor(current, FillColor, RenderPart.Fillarea);
            // Diffuse is set to the same colour as Ambient, so both material terms carry the state
            // colour.
            this.fillMaterial.Diffuse = this.fillMaterial.Ambient;
            this.parentControl.Device.Material = this.fillMaterial;
            //use DrawPrimitives because propFillMode is not valid for points, only lines
            parentControl.Device.DrawPrimitives(Dx3D.PrimitiveType.TriangleStrip, start * 2, num * 2);

        }     

        /// <summary>
        /// Sets the drawing matrix for lines
        /// </summary>
        /// <param name="lst">Linestate</param>
        /// <param name="color">Linecolor</param>
        private void setGraph(Linestate lst, out Color color)
        {

            color = Pen.Color;

            // The pattern, its scale and the width are reset on every call, because graph is
            // shared by all runs and would otherwise keep the previous run's dash or width.
            graph.Pattern = -1;
            graph.PatternScale = 1;
            graph.Width = LineWidth;

            if ((lst & Linestate.Highlight) == Linestate.Highlight)
            {
                // Highlight takes over colour and width and skips the other flags. Only the series
                // Dashstyle check at the end still applies.
                color = HighlightColor;
                graph.Width = LineWidth + HighlightBoldFactor;
            }
            else
            {
                 // None and Invisible return here, before the Dashstyle check at the end, so they
                 // keep the plain pen colour, width and solid pattern.
                 if (lst == Linestate.None)
                {
                    return;
                }


                if ((lst & Linestate.Invisible) != 0)
                {
                    return;
                }

                if ((lst & Linestate.Bold) == Linestate.Bold)
                {
                    graph.Width = BoldFactor * LineWidth;
                }
                // MediumBold is tested after Bold, so it wins when both flags are set.
                if ((lst & Linestate.MediumBold) == Linestate.MediumBold)
                {
                    graph.Width = MediumBoldFactor * LineWidth;
                }

                if ((lst & Linestate.Dashed) == Linestate.Dashed)
                {
                    SetDashPattern();
                }
                //Get Ambient-Color from Linestate
                color = LinestateToColor(lst, Pen.Color, RenderPart.Line);             
            }

            // A series-wide Dash style dashes every run that reaches this point.
            if (Dashstyle == System.Drawing.Drawing2D.DashStyle.Dash)
            {
                SetDashPattern();
            }
        }

        private void SetDashPattern()
        {
            if (graph != null)
            {
                graph.Pattern = 0xFFFFFF;
                // The dash scale follows the line width; a width of 8, for example, gives a
                // PatternScale of 2.
                graph.PatternScale = 0.25f * graph.Width;
            }
        }

        /// <summary>
        /// Converts Linestate to color
        /// </summary>
        /// <param name="lst">Linestate enum</param>
        /// <param name="defaultColor">Fallback color</param>
        /// <returns>Color</returns>
        private Color LinestateToColor(Linestate lst, Color defaultColor)
        {

            // Without the Colored flag, the fallback colour is returned unchanged.
            if ((lst & Linestate.Colored) == 0)
            {
                return defaultColor;
            }

            // Alpha keeps the fallback value unless the state carries a nonzero alpha field.
            Int32 alpha = defaultColor.A;
            Int32 red = defaultColor.R;
            Int32 green = defaultColor.G;
            Int32 blue = defaultColor.B;

            //alpha
            Int32 reducedAlpha = (Int32)((long)(lst & Linestate.Transparent) >> 40);

            if (reducedAlpha > 0)
            {
                // The field is copied into both nibbles of the byte, so 3 becomes 3 << 4 | 3 = 51.
                // The byte cast keeps only the low eight bits.
                alpha = (byte)(reducedAlpha << 4 | reducedAlpha);
            }

            //color does not need left shift, is on the left side already
            red = (Int32)((long)(lst & Linestate.ColoredRed) >> 32);
            // Each channel is masked out of the state and shifted down to its value. FromArgb
            // throws if any value falls outside 0..255.
            green = (Int32)((long)(lst & Linestate.ColoredGreen) >> 24);
            blue = (Int32)((long)(lst & Linestate.ColoredBlue) >> 16);

            return Color.FromArgb(alpha, red, green, blue);

        }

        /// <summary>
        /// Converts Linestate color to color
        /// </summary>
        /// <param name="lst">Linestate enum</param>
        /// <param name="defaultColor">Fallback color</param>
        /// <param name="renderPart">Flag to determine if lst-color should be applied or the fallback color</param>
        /// <returns>Color</returns>
        protected Color LinestateToColor(Linestate lst, Color defaultColor, RenderPart renderPart)
        {
            // A state colour applies only when its ApplyTo flag matches the part being drawn;
            // otherwise the fallback is used even if Colored is set.
            bool setalpha = (lst & Linestate.ApplyToLine) != 0 && renderPart == RenderPart.Line
                || ((lst & Linestate.ApplyToFillArea) != 0 && renderPart == RenderPart.Fillarea)
                || ((lst & Linestate.ApplyToMark) != 0 && renderPart == RenderPart.Mark);

            if (setalpha)
            {
                return LinestateToColor(lst, defaultColor);
            }
                
            return defaultColor;            
        }

        /// <summary>
        /// The base update runs before the lock. The pairs are then replaced, with AddRange given
        /// the current point count.
        /// </summary>
        public override void RefreshLineStates(LinestateIndexPair[] lsts)
        {
            base.RefreshLineStates(lsts);
            if (lsts != null)
            {
                // The style list is rebuilt only when an array is passed; null leaves the existing
                // styles.
                // Taken on the point list's SyncRoot, the same lock the Add, Insert and Remove
                // methods hold, so the point count and styles are read consistently.
                lock (((System.Collections.ICollection)graphPoints).SyncRoot)
                {
                    this.lstCollection.Clear();
                    this.lstCollection.AddRange(lsts, this.graphPoints.Count);
                }
            }             
        }

        public override void AddValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            // The point and its pair are added under the same lock the other data methods hold.
            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {
                // lst is not passed to the base method; the pair is recorded here with a count of
                // 1.
                base.AddValue(xItem, yItem);

                if (lst != null)
                {
                    this.lstCollection.Add(lst, 1);
                }
            }
        }

        public override void AddValues(System.Drawing.PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {
                // Unlike AddValue, lsts is also passed to the base method before the pairs are
                // recorded here.
                base.AddValues(points, lsts);

                if (lsts != null)
                {
                    this.lstCollection.AddRange(lsts, points.Length);
                }
            }
        }

        public override void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {
                base.InsertValue(xItem, yItem);

                if (lst != null)
                {
                    this.lstCollection.Insert(lst, 1);
                }
            }
        }

        public override void InsertValues(System.Drawing.PointF[] points, LinestateIndexPair[] lsts = null)
        {
            // An empty array returns before taking the lock and changes nothing.
            if (points.Length == 0)
            {
                return;
            }

            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {

                base.InsertValues(points, lsts);

                if (lsts != null)
                {
                    this.lstCollection.InsertRange(lsts, points.Length);
                }
            }
        }

        public override void RemoveValues(int begin, int end)
        {
            lock (((System.Collections.ICollection)this.graphPoints).SyncRoot)
            {
                lock (((System.Collections.ICollection)graphPoints).SyncRoot)
                {
                    int origPointsCount = this.graphPoints.Count;
                    // begin and end are counts: begin points are cut from the front and end points
                    // from the back. For example, 100 points with begin 10 and end 5 leave 85
                    // points, and the pairs are trimmed with 10 and 95.
                    graphPoints.RemoveRange(0, begin);
                    graphPoints.RemoveRange(graphPoints.Count - end, end);

                    // Cached marker and fill vertex data is rebuilt only for the parts in use.
                    if (Marks)
                    {
                        ResetVBValues();

                    }
                    if (LineFillMode != GraphFillMode.None)
                    {
                        ResetFillPointsValues();
                    }

                    this.lstCollection.Trim(begin, origPointsCount - end);
                }
            }
        }

        public override void ClearValues(bool noInvalidate = false)
        {
            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {
                // The pairs are cleared before the points, both inside the same lock.
                this.lstCollection.Clear();
                base.ClearValues(noInvalidate);
            }
        }

        #endregion
    }
}
