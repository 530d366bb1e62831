using System;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Holds the active OpenGLBaseSeries for one graph and hands it the start and end caps.
    /// Rendering, hit testing and clicks are forwarded to the series, and each forwarder does
    /// nothing while no series is set.
    /// </summary>
    public class SeriesElement : SharpGL.SceneGraph.Core.SceneElement, SharpGL.SceneGraph.Core.IRenderable
    {
        public SeriesElement()
        {
        }

        OpenGLBaseSeries _Series;
        public OpenGLBaseSeries Series
        {
            get
            {
                return _Series;
            }
            private set
            {
                if (_Series != value)
                {
                    if (_Series != null)
                    {
                        OnBeforeSeriesChanged();
                    }

                    _Series = value;
                    OnSeriesChanged();
                }
            }
        }
        /// <summary>
        /// The caps are detached from the outgoing series so that only the current series holds
        /// them.
        /// </summary>
        private void OnBeforeSeriesChanged()
        {
            Series.StartCap = null;
            Series.EndCap = null;
        }

        public event EventHandler SeriesChanged;

        /// <summary>
        /// Series may be null here when it is set through DeleteSeries.
        /// </summary>
        private void OnSeriesChanged()
        {
            if (Series != null)
            {
                Series.StartCap = StartCap;
                Series.EndCap = EndCap;
            }

            if (SeriesChanged != null)
            {
                SeriesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Every call builds a new renderer, even when the type is unchanged. Line-style types
        /// share one renderer class, and Dashed and Steps are not distinguished here. An unknown
        /// type keeps the current series.
        /// </summary>
        public void CreateSeries(TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes Type)
        {
            switch (Type)
            {
                case TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Line:
                case TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Stair:
                    {
                        // Buffered renderers are used only when the full OpenGL feature set is
                        // available. Otherwise the plain renderers are used.
                        if (PossibleFeatureHandler.Instance.UseFullOpenGLFeatures)
                            Series = new LineBufferedSeries();
                        else
                            Series = new LineSeries();
                        break;
                    }
                case TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.Bar:
                    {
                        Series = new ZYBarSeries();
                        break;
                    }
                case TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.MarksOnly:
                    {
                        if (PossibleFeatureHandler.Instance.UseFullOpenGLFeatures)
                            Series = new MarksOnlyBufferedSeries();
                        else
                            Series = new MarksOnlySeries();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        public void DeleteSeries()
        {
            Series = null;
        }

        public System.Nullable<TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Point3DF> GetPoint(int index)
        {
            return Series.GetPoint(index);
        }

        internal void OnMouseClick(System.Windows.Forms.MouseEventArgs args)
        {
            if (Series != null)
            {
                Series.RaiseMouseClicked(args);
            }
        }

        #region IRenderable Members

        public void Render(SharpGL.OpenGL gl, SharpGL.SceneGraph.Core.RenderMode renderMode)
        {
            if (Series != null)
            {
                Series.Render(gl);
            }
        }

        #endregion

        #region IHitTestable Members

        public void RenderHitTest(SharpGL.OpenGL gl)
        {
            Series?.RenderHitTest(gl);
        }
        public void RenderBoundingVolumeHitTest(SharpGL.OpenGL gl)
        {
            Series?.RenderBoundingVolumeHitTest(gl);
        }
        public void RenderMarkerHitTest(SharpGL.OpenGL gl, ref int firstIndex, ref int count)
        {
            Series?.RenderMarkerHitTest(gl, ref firstIndex, ref count);
        }

        #endregion

        CapElement _StartCap;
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
                    _StartCap = value;
                    OnStartCapChanged();
                }
            }
        }
        /// <summary>
        /// A cap set while no series exists is stored here and applied when the next series is set,
        /// in OnSeriesChanged.
        /// </summary>
        private void OnStartCapChanged()
        {
            if (Series != null)
            {
                Series.StartCap = StartCap;
            }
        }

        CapElement _EndCap;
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
                    _EndCap = value;
                    OnEndCapChanged();
                }
            }
        }
        private void OnEndCapChanged()
        {
            if (Series != null)
            {
                Series.EndCap = EndCap;
            }
        }
    }
}
