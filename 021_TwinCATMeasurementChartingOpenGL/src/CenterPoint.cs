/*
 * Shows a red point at a settable vertex in a SharpGL scene for a limited time after each request.
 * SetRenderCenterPoint turns a private flag on and restarts a WinForms timer. The timer's Tick
 * turns the flag off, and every flag change stops the timer, so the point stays visible for one
 * interval. Render draws only while the element is enabled and the flag is set.
 */
using System;
using SharpGL;
using SharpGL.SceneGraph;
using SharpGL.Enumerations;
using SharpGL.SceneGraph.Core;
using SharpGL.SceneGraph.Assets;
using SharpGL.SceneGraph.Primitives;

using System.Windows.Forms;
using System.Drawing;
namespace TwinCAT.Measurement.Charting.Open_GL
{
    public class CenterPoint: SceneElement, IRenderable, IHasMaterial, IDisposable
    {
        Timer RenderCenterPointTimer;

        /// <summary>
        /// Duration becomes the timer interval in milliseconds, so it sets how long the point stays
        /// visible.
        /// </summary>
        public CenterPoint(int Duration=3000)
        {
            RenderCenterPointTimer = new Timer ()
            {
                Interval = Duration
            };

            Material = new Material()
            {
                Emission = Color.Red
            };

            RenderCenterPointTimer.Tick += new EventHandler(RenderCenterPointTimer_Tick);
        }

        protected Boolean disposed;

        public void Render(SharpGL.OpenGL gl, RenderMode renderMode)
        {
            if (IsEnabled && RenderCenterPoint)
            {
                // One 10-pixel point is drawn at Center.
                gl.PointSize(10f);
                gl.Begin(BeginMode.Points);
                gl.Vertex(Center);
                gl.End();
            }
        }

        Vertex _Center;
        public Vertex Center
        {
            get
            {
                return _Center;
            }
            set
            {
                _Center = value;
            }
        }

        bool _RenderCenterPoint;
        bool RenderCenterPoint
        {
            get
            {
                return _RenderCenterPoint;
            }
            set
            {
                // Assigning the current value does nothing, so the timer is stopped only on a real
                // change.
                if (value != _RenderCenterPoint)
                {
                    _RenderCenterPoint = value;
                    OnRenderCenterPointChanged();
                }
            }
        }
        public Material Material { get; set; }



        /// <summary>
        /// Stopping here makes the timer fire once: the Tick that clears the flag also stops it.
        /// </summary>
        private void OnRenderCenterPointChanged()
        {
            RenderCenterPointTimer.Stop();
        }
        /// <summary>
        /// Shows the center point until the timer elapses
        /// </summary>
        public void SetRenderCenterPoint()
        {
            // The timer is null after disposal, so this call then does nothing.
            if (RenderCenterPointTimer != null)
            {
                RenderCenterPoint = true;
                // Stop before Start restarts the interval, so calling again while the point is
                // shown keeps it for a full Duration from now.
                RenderCenterPointTimer.Stop();
                RenderCenterPointTimer.Start();
            }
        }
        void RenderCenterPointTimer_Tick(object sender, EventArgs e)
        {
            RenderCenterPoint = false;
        }
        protected virtual void Dispose(Boolean disposing)
        {
            // A second Dispose returns here; the finalizer passes false, so it only sets the flag
            // and leaves the timer alone.
            if (disposed) return;
            if (disposing)
            {
                RenderCenterPointTimer.Tick -= new EventHandler(RenderCenterPointTimer_Tick);
                RenderCenterPointTimer.Dispose();
                RenderCenterPointTimer = null;
            }
            disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~CenterPoint()
        {
            Dispose(false);
        }
    }
}
