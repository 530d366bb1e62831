/*
 * Marks one sample of a 3D graph, chosen by its index, and keeps its X, Y and Z position equal to
 * that sample's transformed point. Setting RelatedGraph adopts the graph's axes and subscribes to
 * its DataChanged event. The axis hooks subscribe to each axis's range, inversion and logarithmic
 * events. Any of these events, or a change of graph or index, re-reads the point through
 * UpdateValues. The missingData flag shared by UpdateValues and the DataChanged handler means new
 * data is fetched only while the sample was not available. Visibility and point size are derived
 * from the graph.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public class Marker3DGraph : Cursor3DBase
    {
        public Marker3DGraph(I3DGraph relatedGraph, long valueIndex)
        {
            // RelatedGraph is set first so its axes are adopted before the index is set. Each of
            // these setters re-reads the point.
            RelatedGraph = relatedGraph;
            ValueIndex = valueIndex;
            MarkerColor = Color.Plum;
            LineStyle = DashStyle.Solid;
            PointSize = 1f;
            LineWidth = 1f;
            Visible = true;

            VisibleMarkerParts = MarkerParts.AllPoints;
        }

        public override bool Visible
        {
            get
            {
                // A marker without a graph is reported as hidden.
                if ((RelatedGraph == null) || !RelatedGraph.Visible) return false;
                // A sample outside StartTime..EndTime is hidden; for example, index 50 is hidden
                // when the graph spans 100 to 200.
                if ((RelatedGraph.StartTime > ValueIndex) || (ValueIndex > RelatedGraph.EndTime)) return false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        private I3DGraph _RelatedGraph;
        public I3DGraph RelatedGraph
        {
            get { return _RelatedGraph; }
            set
            {
                if (_RelatedGraph != value)
                {
                    // Called before the field changes, because OnBeforeRelatedGraphChanged reads
                    // RelatedGraph to detach from the old graph. A null new graph leaves the
                    // marker without axes and flagged as missing data.
                    if (_RelatedGraph != null) OnBeforeRelatedGraphChanged();
                    _RelatedGraph = value;
                    RelatedGraphChanged();
                }
            }
        }

        private void OnBeforeRelatedGraphChanged()
        {
            XAxis = null;
            YAxis = null;
            ZAxis = null;
            RelatedGraph.DataChanged -= RelatedGraph_DataChanged;
        }

        private void RelatedGraphChanged()
        {
            if (RelatedGraph != null)
            {
                XAxis = RelatedGraph.XAxis;
                YAxis = RelatedGraph.YAxis;
                ZAxis = RelatedGraph.ZAxis;
                RelatedGraph.DataChanged += RelatedGraph_DataChanged;
            }

            UpdateValues();
        }

        private long _ValueIndex;
        public long ValueIndex
        {
            get { return _ValueIndex; }
            set
            {
                if (_ValueIndex != value)
                {
                    _ValueIndex = value;
                    ValueIndexChanged();
                }
            }
        }

        private void ValueIndexChanged()
        {
            UpdateValues();
        }

        public override float PointSize
        {
            get
            {
                // The graph's larger of MarkSize and LineWidth, plus 3, wins over a smaller base
                // size. For example, MarkSize 4 and LineWidth 2 give 7 against the default 1.
                if (RelatedGraph != null)
                {
                    float max = 0;
                    if (RelatedGraph.MarkSize > max) max = RelatedGraph.MarkSize;
                    if (RelatedGraph.LineWidth > max) max = RelatedGraph.LineWidth;
                    if (max + 3 > base.PointSize) return max + 3;
                }
                return base.PointSize;
            }
            set
            {
                base.PointSize = value;
            }
        }


        private void UpdateValues()
        {
            // The point is read only when the index lies inside the graph's range and the graph
            // has samples. Otherwise the previous position is kept and missingData is set.
            if ((RelatedGraph != null) && (RelatedGraph.StartTime <= ValueIndex) && (ValueIndex <= RelatedGraph.EndTime) && (RelatedGraph.Count > 0))
            {
                Point3DF temp = RelatedGraph.GetSingleTransformedPoint(ValueIndex);
                XPosition = temp.X;
                YPosition = temp.Y;
                ZPosition = temp.Z;
                missingData = false;
            }
            else missingData = true;
        }

        /// <summary>
        /// Detaches from the outgoing X axis. The Y and Z hooks below do the same for their axes.
        /// </summary>
        protected override void OnBeforeXAxisChanged()
        {
            XAxis.DisplayRangeChanged -= Axis_ScalingChanged;
            XAxis.InvertedChanged -= Axis_ScalingChanged;
            XAxis.LogarithmicChanged -= Axis_ScalingChanged;
        }

        /// <summary>
        /// Subscribes only when the new axis is not null.
        /// </summary>
        protected override void OnXAxisChanged()
        {
            if (XAxis != null)
            {
                XAxis.DisplayRangeChanged += Axis_ScalingChanged;
                XAxis.InvertedChanged += Axis_ScalingChanged;
                XAxis.LogarithmicChanged += Axis_ScalingChanged;
            }
        }

        protected override void OnBeforeYAxisChanged()
        {
            YAxis.DisplayRangeChanged -= Axis_ScalingChanged;
            YAxis.InvertedChanged -= Axis_ScalingChanged;
            YAxis.LogarithmicChanged -= Axis_ScalingChanged;
        }

        protected override void OnYAxisChanged()
        {
            if (YAxis != null)
            {
                YAxis.DisplayRangeChanged += Axis_ScalingChanged;
                YAxis.InvertedChanged += Axis_ScalingChanged;
                YAxis.LogarithmicChanged += Axis_ScalingChanged;
            }
        }

        protected override void OnBeforeZAxisChanged()
        {
            ZAxis.DisplayRangeChanged -= Axis_ScalingChanged;
            ZAxis.InvertedChanged -= Axis_ScalingChanged;
            ZAxis.LogarithmicChanged -= Axis_ScalingChanged;
        }

        protected override void OnZAxisChanged()
        {
            if (ZAxis != null)
            {
                ZAxis.DisplayRangeChanged += Axis_ScalingChanged;
                ZAxis.InvertedChanged += Axis_ScalingChanged;
                ZAxis.LogarithmicChanged += Axis_ScalingChanged;
            }
        }

        /// <summary>
        /// Range, inversion and logarithmic changes alter the transformed coordinates, so the point
        /// is re-read.
        /// </summary>
        void Axis_ScalingChanged(object sender, EventArgs e)
        {
            UpdateValues();
        }

        private bool missingData = true;

        void RelatedGraph_DataChanged(object sender, EventArgs e)
        {
            // Refetches only while the sample was missing. Once the point has been read, data
            // changes leave the position as it is.
            if (missingData) UpdateValues();
        }

    }
}
