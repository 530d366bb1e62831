/*
 * Adds an area fill to the base series. For every point the fill keeps two vertices: the point
 * itself, and the same point with Z moved to a base level chosen by FillMode. While a fill mode is
 * set, the fill is rebuilt from all points after each append, prepend, trim or fill-mode change.
 * Render uploads the fill array and the point vertices into two SharpGL vertex buffers on every
 * call, and draws while the matching buffer is bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using SharpGL;
using SharpGL.VertexBuffers;
using SharpGL.SceneGraph.Assets;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    public abstract class OpenGLBufferBaseSeries : OpenGLBaseSeries
    {
        #region RangeInfo

        /// <summary>
        /// Six floats per point; empty while there are fewer than two points.
        /// </summary>
        protected float[] FillVertices;

        #endregion

        #region FillArray

        private Material _FillMaterial;
        protected Material FillMaterial
        {
            get { return _FillMaterial; }
            set
            {
                if (_FillMaterial != value)
                {
                    _FillMaterial = value;
                    OnFillMaterialChanged();
                }
            }
        }
        protected internal virtual void OnFillMaterialChanged()
        {
            if (FillMaterial != null)
                FillMaterial.Emission = FillColor;
        }

        #endregion

        #region Buffers
        /// <summary>
        /// Created on the first Render, then refilled from Vertices on every call.
        /// </summary>
        private VertexBuffer Buffer = new VertexBuffer();

        private VertexBuffer FillBuffer = new VertexBuffer();
        #endregion

        public OpenGLBufferBaseSeries()
        {
            FillVertices = new float[0];
            FillMaterial = new Material();
        }

        /// <summary>
        /// FromVerticalZero clamps ZeroPoint.Z into 0..10000 (-5 gives 0, 12000 gives 10000, 42
        /// stays 42); FromBottom uses 10000, and any other mode uses 0.
        /// </summary>
        private float GetZValue(FillMode FillMode)
        {
            switch (FillMode)
            {
            case FillMode.FromVerticalZero:
                if (this.ZeroPoint.Z < 0)
                    return 0;
                else if (this.ZeroPoint.Z > 10000)
                    return 10000;
                else
                    return this.ZeroPoint.Z;
            case FillMode.FromBottom:
                return 10000;
            default:
                return 0;
            }
        }

		#region Drawing

		/// <summary>
		/// The fill is drawn first. The point buffer stays bound across RenderLine and RenderMarks
		/// and is unbound before the base class draws the bounding box with direct vertex calls.
		/// </summary>
		public override void Render(OpenGL GL)
		{
            if (Visible && Points.Count > 0)
			{
                RenderFillInternal(GL);
			    if (!Buffer.IsCreated())
                    Buffer.Create(GL);
                Buffer.Bind(GL);
                Buffer.SetData(GL, 0, Vertices, false, 3);
				RenderLine(GL);
				RenderMarks(GL);
                Buffer.Unbind(GL);
                if (VisibleMinMax)
				    RenderBoundingVolume(GL, false);
            }
		}
        /// <summary>
        /// Uploads the fill to attribute slot 0 in groups of three floats; skipped while the fill
        /// array is empty.
        /// </summary>
        private void RenderFillInternal(OpenGL GL)
        {
            if (FillVertices.Length != 0)
            {
                if (!FillBuffer.IsCreated())
                    FillBuffer.Create(GL);
                FillBuffer.Bind(GL);
                FillBuffer.SetData(GL, 0, FillVertices, false, 3);

                RenderFill(GL);
                FillBuffer.Unbind(GL);
            }
        }
        protected abstract void RenderFill(OpenGL GL);

        // Hit test is devired from OpenGLBaseSeries

		#endregion

		#region Points

		public override void AddValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null)
		{
            // The fill is rebuilt from the whole point list after the base class has updated
            // Points.
            base.AddValueRange(Points, lst);
            ResetFillVertices();
		}

		public override void InsertValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null)
		{
            base.InsertValueRange(Points, lst);
            ResetFillVertices();
		}

		public override void ClearValues(bool NoInvalidation)
		{
            base.ClearValues(NoInvalidation);
			FillVertices = new float[0];
		}

        protected override void RemoveValues(int Begin, int End, int VerticesPerPoint)
        {
            base.RemoveValues(Begin, End, VerticesPerPoint);
            ResetFillVertices();
        }

        /// <summary>
        /// Rebuilding walks every point, so its cost grows with series length on each change.
        /// </summary>
        private void ResetFillVertices()
        {
            if (this.FillMode != (int)TwinCAT.Scope2.Charting.ChartingBase.Chart3D.FillMode.None)
                this.FillVertices = CreateFillVertices(Points, GetZValue((FillMode)this.FillMode));
        }
        /// <summary>
        /// For example, point (1, 2, 3) with ZValue 0 becomes 1, 2, 3, 1, 2, 0.
        /// </summary>
        private float[] CreateFillVertices(List<Point3DF> Points, float ZValue = 0)
        {
            if (Points.Count < 2)
                return new float[0];

            var FA = new float[Points.Count * 6];
            var i = 0;
            foreach (var Point in Points)
            {
                var x = Point.ToArray();
                Array.Copy(x, 0, FA, i, 3);
                Array.Copy(x, 0, FA, i + 3, 3);
                FA[i + 5] = ZValue;
                i += 6;
            }
            return FA;
        }

        #endregion

        #region Linestates

        /// <summary>
        /// Coloured states get a new material derived from FillColor; otherwise the shared
        /// FillMaterial is returned. Unlike lines and marks, no size scaling applies.
        /// </summary>
        protected virtual Material ApplyFillLinestate(Linestate linestate, OpenGL gl)
        {
            if (linestate.IsColored())
                return new Material
                {
                    Emission = linestate.GetColor(FillColor)
                };
            else
                return FillMaterial;
        }

        #endregion

        #region PropertiesChanged

        protected override void OnFillModeChanged()
        {
            base.OnFillModeChanged();
            ResetFillVertices();
        }

        protected override void OnFillColorChanged()
        {
            base.OnFillColorChanged();
            if (FillMaterial != null)
                FillMaterial.Emission = FillColor;
        }

        #endregion
    }
}
