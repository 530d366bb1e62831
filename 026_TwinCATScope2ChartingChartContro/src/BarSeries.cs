using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    internal abstract class BarSeries : SeriesBase
    {
        // reference to some instance properties of DxChartCanvas
        protected DxChartCanvas parentChart = null;

        Matrix transform, transformMarks;

        protected List<float> barWidth = new List<float>();

        internal BarSeries(DxChartCanvas parentChart)
            : base(parentChart)
        {
            this.parentChart = parentChart;

            this.transform = new Matrix();
        }

        protected override void OnLineWidthChanged()
        {
            base.OnLineWidthChanged();

            CalcLogBarWidth();
        }

        protected void CalcLogBarWidth()
        {
            // clear bar widths
            this.barWidth.Clear();

            // measure widths
            if (this.graphPoints != null && this.graphPoints.Count > 0)
            {
                _CalcLogBarSize();
            }
        }

        /// <summary>
        /// main function for calculating the variable bar widths depending on the gaps between the points
        /// characteristic: the larger of the both possible spaces will be the width of the current point
        ///                 bars will not overlap each other
        /// </summary>
        protected void _CalcLogBarSize()
        {
            /* We need to get double the first x-axis value in the sequence where it is larger
             * than its left neighbor. This only happens where the signal starts at a positive value and 
             * then goes down the x axis or starts at a negative value and comes up the axix. That means
             * in these cases we have a bar overlapping the y axis. This bar needs double the width as
             * everything could be created using the outer rectangle, otherwise drawings of bars could be
             * doubled and look garbled at the axis. But a line would start at the x-axis value and also 
             * would look garbled.
             * 
             * Limitation: The values for the width of the overlapping bar could be wrong where are more than 
             *             2 neighbouring equal values with increasing x-axis values
             *             e. g. for (1|1), (2| 1), (3|1), (4|1) the bar for (1|1) which is overlapping the y axis 
             *             gets a doubled width, but actually it should only have about one and a half times the
             *             normal width, especially when you look at the sequence (2|1), (3|1), (4|1).
             * 
             * We set a breakpoint: V1
             * And always need to have a look to the x-values after this breakpoint and continue with this 
             * breakpoint searching.
             * 
             * But: in addition there could be a 2nd breakpoint: V2!
             *      when the first breakpoint is equal to : V1
             *      and: the first breakpoint is the last when this x-value is part of the minimum values
             *      and: this x-value is lower than the left neighbor
             * 
             * We set this 2nd breakpoint: V2
             * And always need to have a look to the x-values before and including this 2nd breakpoint.
             * 
             * Furthermore there could be the case that we have two breakpoints of the same x-value V1, V2.
             * Then no overlapping bar exists and the breakpoints could easily ignored.
             */

            // first calc transformation
            List<float> fullGraphPoints;
            float barWidthRelatedCanvasValue;
            // The coordinate list holds only the axis along which bars are spaced; the scale
            // converts a coordinate gap into a canvas width in the same units as barWidth.
            _CalcLogBarSize_GetPoints(out fullGraphPoints, out barWidthRelatedCanvasValue);

            int firstLargerFirstXIndex;
            bool firstLargerFirstXFound = _CalcLogBarSize_CalcFirstLargerIndex(fullGraphPoints, out firstLargerFirstXIndex);

            // startOffset 1 keeps the last point of the overlapped part in the sublist as a left
            // neighbour, so the first remaining bar still measures its gap to it without adding a
            // second width for it.
            int startOffset = 1;
            if (firstLargerFirstXFound)
            {
                // we need to analyse the part of the graph points at the start of the signal,
                // where the x values midair the y axis

                // get the width of self and its left neighbor
                _CalcLogBarSize_OverlappedPart(fullGraphPoints, barWidthRelatedCanvasValue, firstLargerFirstXIndex);

                // Index equal to Count means every point belongs to the overlapped part, so its
                // widths already cover all points.
                if (firstLargerFirstXIndex == fullGraphPoints.Count)
                {
                    // all points are part of the overlapped part
                    return;
                }
            }
            else
            {
                // no breakpoints found: we need to analyse from the beginning of the signal
                firstLargerFirstXIndex = 0;
                // With offset 0 the whole list is measured and barWidth gets exactly one entry per
                // point.
                startOffset = 0;
            }

            // now analyse the rest of the graph points
            int rangeStartIndex = firstLargerFirstXIndex - startOffset;
            int rangeLength = fullGraphPoints.Count - rangeStartIndex;
            List<float> rangeSublist = fullGraphPoints.GetRange(rangeStartIndex, rangeLength);
            // Widths are appended after those of the overlapped part, so barWidth stays
            // index-aligned with graphPoints.
            calcWidthValues(rangeSublist, barWidth, startOffset, 0, barWidthRelatedCanvasValue);
        }

        protected abstract void _CalcLogBarSize_GetPoints(out List<float> fullGraphPoints, out float relatedCanvasWidth);

        private bool _CalcLogBarSize_CalcFirstLargerIndex(List<float> fullGraphPoints, out int firstLargerFirstXIndex)
        {
            firstLargerFirstXIndex = -1;
            float firstXValue = fullGraphPoints[0];
            // The first value must be at least its right neighbour to be a breakpoint; for example
            // 1, 2, 3 returns false at once.
            if (fullGraphPoints.Count == 1 || firstXValue < fullGraphPoints[1])
            {
                // only one point or no breakpoint at the beginning at all,
                // nothing more to do
                return false;
            }

            // look whether the first x-value is part of the maximum-values
            float maxXValue = fullGraphPoints.Max();
            // A first value equal to the maximum means no later value is larger, so the whole list
            // is treated as the overlapped part.
            if (firstXValue == maxXValue)
            {
                firstLargerFirstXIndex = fullGraphPoints.Count;
                // If the list ends on its minimum, for example 3, 2, 1, no value lies on both
                // sides and no bar overlaps.
                bool overlappingBarFound = (fullGraphPoints.Last() != fullGraphPoints.Min());
                return overlappingBarFound;
            }

            // searching for the first larger x value already not part of the maximum-values
            float firstlarger = fullGraphPoints.FirstOrDefault<float>(x => x > firstXValue);
            // IndexOf finds the first occurrence of the larger value, which is the same element
            // FirstOrDefault matched.
            firstLargerFirstXIndex = fullGraphPoints.IndexOf(firstlarger);
            return true;
        }

        private void _CalcLogBarSize_OverlappedPart(List<float> fullGraphPoints, float relatedCanvasWidth, int firstLargerFirstXIndex)
        {
            // distinguish between the cases where we have 1 or 2 breakpoints
            int addedEndIndex = 1;
            // Without a larger value after the breakpoint there is no extra right neighbour to
            // include in the range.
            if (firstLargerFirstXIndex == fullGraphPoints.Count)
            {
                addedEndIndex = 0;
            }

            // evaluate distinct x-values
            SortedList<float, float> distinctXValues = new SortedList<float, float>();
            // Duplicate coordinates share one width, so widths are measured between distinct
            // sorted values rather than between neighbours in sequence.
            foreach (float foo in fullGraphPoints.GetRange(0, firstLargerFirstXIndex + addedEndIndex))
            {
                if (!distinctXValues.ContainsKey(foo))
                {
                    distinctXValues.Add(foo, 1.0f);
                }
            }

            // now receive width related to these distinct x-values
            List<float> widthRelatedDistinctValues = new List<float>();
            // endOffset skips the added right neighbour so it only serves as a distance reference.
            calcWidthValues(distinctXValues.Keys, widthRelatedDistinctValues, 0, addedEndIndex, relatedCanvasWidth);

            // assign widths related to distinct values to related breakpoints
            for (int i = 0; i < firstLargerFirstXIndex; ++i)
            {
                // Each point takes the width of its distinct value, keeping one width entry per
                // original point.
                int distinctValuesReference = distinctXValues.IndexOfKey(fullGraphPoints[i]);
                this.barWidth.Add(widthRelatedDistinctValues[distinctValuesReference]);
            }
        }

        protected void calcWidthValues(IList<float> pointList, List<float> widthList, int startOffset, int endOffset, float relatedCanvasSize)
        {
            // A single point has no neighbour to measure against, so it falls back to the line
            // width.
            if (pointList.Count == 1)
            {
                widthList.Add(this.LineWidth);
                return;
            }

            for (int i = startOffset; i < pointList.Count - endOffset; ++i)
            {
                // equal:   P1--P2--P3 with P1 = x-, P2 = x and P3 = x+
                // then simple half distances
                float minusDistance = float.MaxValue;
                // Missing neighbours keep float.MaxValue so that Math.Min picks the existing side.
                if (i > 0 && i < pointList.Count)
                {
                    minusDistance = Math.Abs(pointList[i] - pointList[i - 1]);
                }
                float plusDistance = float.MaxValue;
                if (i >= 0 && i < pointList.Count - 1)
                {
                    plusDistance = Math.Abs(pointList[i + 1] - pointList[i]);
                }

                float smallerDistance = Math.Min(minusDistance, plusDistance);
                if (smallerDistance == minusDistance)
                {
                    // The left gap is shrunk by 5% so a bar sized from it does not touch its left
                    // neighbour.
                    smallerDistance *= 0.95f;
                }

                // Example: a gap of 10 with scale 0.05 gives 0.5, raised to the minimum of 1.
                widthList.Add(Math.Max(1.0f, smallerDistance * relatedCanvasSize));
            }
        }



        internal override void Render()
        {
            if (!this.Visible)
            {
                return;
            }

            int lastEnd = 0;

            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {
                int leftPart = graphPoints.Count;
                // Widths are recalculated whenever the point count changes, since Render indexes
                // barWidth by point index.
                if (leftPart != barWidth.Count)
                {
                    CalcLogBarWidth();
                }

                // The series offset is applied first, then the scale set in Resize.
                transform = Matrix.Multiply(Matrix.Translation(transformation.X, transformation.Y, 0.0f), this.Scale); // shift origin

                if (!this.SelectMode)
                {
                    while (leftPart > 0)
                    {
                        // Points are drawn in chunks of 200; the last chunk runs to the end of the
                        // list.
                        int partSize = leftPart < 200
                            ? graphPoints.Count
                            : lastEnd + 200;

                        for (int i = lastEnd; i < partSize; i++)
                        {
                            graph.Width = barWidth[i];
                            graph.DrawTransform(new Vector3[] { graphPoints[i], CreateBarPoint(graphPoints[i]) }, transform, Pen.Color);
                        }

                        lastEnd = partSize;
                        leftPart = graphPoints.Count - partSize;
                    }

                    if (Marks && graphPoints.Count > 0)
                    {
                        Matrix foo = parentControl.Device.Transform.View;
                        // Markers are shifted by the same offset in view space, scaled by the
                        // translation part of Scale.
                        this.transformMarks = Matrix.Translation(-transformation.X * this.Scale.M41, -transformation.Y * this.Scale.M42, 0.0f); // shift origin
                        parentControl.Device.Transform.View = Matrix.Multiply(parentControl.Device.Transform.View, this.transformMarks);

                        parentControl.Device.Material = this.markerMaterial;
                        parentControl.Device.RenderState.PointSize = this.MarkSize;
                        parentControl.Device.SetStreamSource(0, MarkerPoints, 0);
                        parentControl.Device.DrawPrimitives(PrimitiveType.PointList, 0, graphPoints.Count);

                        // The saved view transform is restored so other series draw unaffected.
                        parentControl.Device.Transform.View = foo; //return unchanged transform
                    }
                }
                else
                {
                    // drawing of inverted 
                    // there are always three parts that have to be drawn
                    parentControl.Device.RenderState.PointSize = MarkSize;
                    parentControl.Device.SetStreamSource(0, MarkerPoints, 0);

                    // first the part below the selected range
                    if (SelectedRange.Min > 0)
                    {
                        leftPart = SelectedRange.Min;
                        while (leftPart > 0)
                        {
                            int partSize = leftPart < 400
                                ? SelectedRange.Min
                                : lastEnd + 400;

                            for (int i = lastEnd; i < partSize; i++)
                            {
                                graph.DrawTransform(new Vector3[] { graphPoints[i], CreateBarPoint(graphPoints[i]) }, transform, Pen.Color);
                            }

                            lastEnd = partSize;
                            leftPart = SelectedRange.Min - partSize;
                        }

                        if (Marks)
                        {
                            parentControl.Device.Material = markerMaterial;
                            parentControl.Device.DrawPrimitives(PrimitiveType.PointList, 0, SelectedRange.Min);
                        }
                    }

                    // Max is inclusive, so the selection holds Max - Min + 1 points.
                    int realSelectLength = SelectedRange.Max - SelectedRange.Min;
                    leftPart = realSelectLength + 1;
                    while (leftPart > 0)
                    {
                        int partSize = leftPart < 400
                            ? SelectedRange.Max + 1
                            : lastEnd + 400;

                        // lastEnd continues from the part below, so drawing starts at
                        // SelectedRange.Min.
                        for (int i = lastEnd; i < partSize; i++)
                        {
                            graph.DrawTransform(new Vector3[] { graphPoints[i], CreateBarPoint(graphPoints[i]) }, transform, ColorInvers);
                        }

                        lastEnd = partSize;
                        leftPart = SelectedRange.Max + 1 - partSize;
                    }

                    if (Marks)
                    {
                        parentControl.Device.Material = markerInversMaterial;
                        parentControl.Device.DrawPrimitives(PrimitiveType.PointList, SelectedRange.Min, realSelectLength + 1);
                    }

                    // Points after Max form the third part; none remain when Max is the last
                    // index.
                    int lastPart = graphPoints.Count - 1 - SelectedRange.Max;
                    if (lastPart > 0)
                    {
                        leftPart = lastPart;
                        while (leftPart > 0)
                        {
                            int partSize = leftPart < 400
                                ? graphPoints.Count
                                : lastEnd + 400;

                            for (int i = lastEnd; i < partSize; i++)
                            {
                                graph.DrawTransform(new Vector3[] { graphPoints[i], CreateBarPoint(graphPoints[i]) }, transform, Pen.Color);
                            }

                            lastEnd = partSize - 1;
                            leftPart = graphPoints.Count - partSize;
                        }

                        if (Marks)
                        {
                            parentControl.Device.Material = markerMaterial;
                            parentControl.Device.DrawPrimitives(PrimitiveType.PointList, SelectedRange.Max + 1, lastPart);
                        }
                    }
                }
            }

        }

        internal override void Resize(System.Drawing.Rectangle rect)
        {
            this.sizeRect = new System.Drawing.RectangleF(rect.Location, rect.Size);

            // Ratios of the series rectangle to the client area scale the device coordinates.
            float x = ((float)rect.Width / (float)parentControl.ClientRectangle.Width);
            float y = ((float)rect.Height / (float)parentControl.ClientRectangle.Height);

            Scale = Matrix.Scaling(x, y, 1.0f);
            Scale = Matrix.Multiply(Matrix.Translation(-1.0f, -1.0f, 0.0f), Scale);
            // Data units are scaled by 0.0002, matching the division by 10000 used for the bar
            // width scale.
            Scale = Matrix.Multiply(Matrix.Scaling(0.0002f, 0.0002f, 1.0f), Scale); // bar width 
        }

        // Create vertical bars from points
        internal abstract Vector3 CreateBarPoint(Vector3 valuePoint);

        #region Dispose
        /// <summary>
        /// Disposes the DirectX member resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (disposed)
            {
                return;
            }

            base.Dispose(disposing);
        }
        #endregion // end Dispose

    }



    internal class BarSeries_Horizontal : BarSeries
    {
        internal BarSeries_Horizontal(DxChartCanvas parentChart)
            : base(parentChart)
        {
        }

        internal override Vector3 CreateBarPoint(Vector3 valuePoint)
        {
            // Horizontal bars run from the value point back to XZero along X at the same Y.
            return new Vector3(this.XZero, valuePoint.Y, 0.0f);
        }

        protected override void _CalcLogBarSize_GetPoints(out System.Collections.Generic.List<float> fullGraphPoints, out float relatedCanvasWidth)
        {
            fullGraphPoints = graphPoints.Select<Vector3, float>(x => x.Y).ToList();
            // Horizontal bars are spaced along Y, so their width follows the canvas height.
            relatedCanvasWidth = parentChart.CanvasRect.Height / 10000f;
        }
    }



    internal class BarSeries_Vertical : BarSeries
    {
        internal BarSeries_Vertical(DxChartCanvas parentChart)
            : base(parentChart)
        {
        }

        internal override Vector3 CreateBarPoint(Vector3 valuePoint)
        {
            // Vertical bars run from the value point down to YZero at the same X.
            return new Vector3(valuePoint.X, this.YZero, 0.0f);
        }

        protected override void _CalcLogBarSize_GetPoints(out System.Collections.Generic.List<float> fullGraphPoints, out float relatedCanvasWidth)
        {
            fullGraphPoints = graphPoints.Select<Vector3, float>(x => x.X).ToList();
            // Vertical bars are spaced along X, so their width follows the canvas width.
            relatedCanvasWidth = parentChart.CanvasRect.Width / 10000f;
        }
    }
}
