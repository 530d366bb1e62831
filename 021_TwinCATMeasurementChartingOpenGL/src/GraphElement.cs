namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Links one I3DGraph to its scene. It rebuilds the series renderer when the graph's SeriesType
    /// changes, and pushes each new renderer back into Graph.Series.
    /// </summary>
    public class GraphElement : SharpGL.SceneGraph.Core.SceneElement
    {
        TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DGraph _Graph;
        SeriesElement _SeriesElement;

        CapElement _StartCap;
        CapElement _EndCap;

        public GraphElement(TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DGraph Graph)
        {
            // Graph is set before SeriesElement exists, so OnGraphChanged skips creating the
            // series here. OnSeriesElementChanged creates it next.
            this.Graph = Graph;

            this.SeriesElement = new SeriesElement();

            Name = "Graph";
        }

        public TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DGraph Graph
        {
            get
            {
                return _Graph;
            }
            private set
            {
                if (value != _Graph)
                {
                    if (_Graph != null)
                    {
                        OnBeforeGraphChanged();
                    }

                    _Graph = value;
                    OnGraphChanged();
                }
            }
        }
        /// <summary>
        /// Runs while Graph still holds the old value, so the handler is removed from the graph it
        /// was added to.
        /// </summary>
        private void OnBeforeGraphChanged()
        {
            Graph.SeriesTypeChanged -= Graph_SeriesTypeChanged;
            if (SeriesElement != null)
            {
                SeriesElement.DeleteSeries();
            }
        }
        private void OnGraphChanged()
        {
            if (Graph != null)
            {
                Graph.SeriesTypeChanged += Graph_SeriesTypeChanged;
                if (SeriesElement != null)
                {
                    // Creating a series raises SeriesChanged, which writes the new renderer into
                    // Graph.Series.
                    SeriesElement.CreateSeries(Graph.SeriesType);
                }
            }
        }
        SeriesElement SeriesElement
        {
            get
            {
                return _SeriesElement;
            }
            set
            {
                if (value != _SeriesElement)
                {
                    if (_SeriesElement != null)
                    {
                        OnBeforeSeriesElementChanged();
                    }

                    _SeriesElement = value;
                    OnSeriesElementChanged();
                }
            }
        }
        /// <summary>
        /// The old renderer is removed and the handler detached before the child is removed, so no
        /// stale renderer reaches Graph.Series.
        /// </summary>
        private void OnBeforeSeriesElementChanged()
        {
            SeriesElement.DeleteSeries();
            SeriesElement.SeriesChanged -= SeriesElement_SeriesChanged;
            RemoveChild(SeriesElement);
        }
        private void OnSeriesElementChanged()
        {
            if (SeriesElement != null)
            {
                SeriesElement.SeriesChanged += SeriesElement_SeriesChanged;

                if (Graph != null)
                {
                    SeriesElement.CreateSeries(Graph.SeriesType);
                }
                AddChild(SeriesElement);
            }
        }
        void SeriesElement_SeriesChanged(object sender, System.EventArgs e)
        {
            // Graph.Series ends up null when DeleteSeries runs.
            if (Graph != null)
                Graph.Series  = SeriesElement.Series;
        }

        void Graph_SeriesTypeChanged(object sender, System.EventArgs e)
        {
            if (SeriesElement != null)
            {
                SeriesElement.CreateSeries(Graph.SeriesType);
            }
        }

        #region Hit test

        public void RenderHitTest(SharpGL.OpenGL gl)
        {
            SeriesElement?.RenderHitTest(gl);
        }
        public void RenderBoundingVolumeHitTest(SharpGL.OpenGL gl)
        {
            SeriesElement?.RenderBoundingVolumeHitTest(gl);
        }
        public void RenderMarkerHitTest(SharpGL.OpenGL gl, ref int firstIndex, ref int count)
        {
            SeriesElement?.RenderMarkerHitTest(gl, ref firstIndex, ref count);
        }

        /// <summary>
        /// Unlike the hit-test methods, this call assumes SeriesElement and its Series are both
        /// non-null.
        /// </summary>
        public System.Nullable<TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Point3DF> GetPoint(int index)
        {
            return SeriesElement.GetPoint(index);
        }

        internal void OnMouseClick(System.Windows.Forms.MouseEventArgs args)
        {
            if (SeriesElement != null)
            {
                SeriesElement.OnMouseClick(args);
            }
        }

        #endregion

        #region Cap

        public CapElement StartCap
        {
            get
            {
                return _StartCap;
            }
            set
            {
                if (value != _StartCap)
                {
                    if (_StartCap != null)
                    {
                        OnBeforeStartCapChanged();
                    }
                    _StartCap = value;
                    OnStartCapChanged();
                }
            }
        }
        private void OnBeforeStartCapChanged()
        {
            RemoveChild(StartCap);
        }
        private void OnStartCapChanged()
        {
            if (StartCap != null)
            {
                AddChild(StartCap);
            }
            // SeriesElement must already exist at this point. The constructor sets it before
            // GraphContainer assigns the caps.
            SeriesElement.StartCap = StartCap;
        }
        public CapElement EndCap
        {
            get
            {
                return _EndCap;
            }
            set
            {
                if (value != _EndCap)
                {
                    if (_EndCap != null)
                    {
                        OnBeforeEndCapChanged();
                    }
                    _EndCap = value;
                    OnEndCapChanged();
                }
            }
        }
        private void OnBeforeEndCapChanged()
        {
            RemoveChild(EndCap);
        }
        private void OnEndCapChanged()
        {
            if (EndCap != null)
            {
                AddChild(EndCap);
            }
            SeriesElement.EndCap = EndCap;
        }
        #endregion
    }
}
