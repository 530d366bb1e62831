/*
 * Holds a 3D chart series as a point list plus a flat float array with x, y and z for each point,
 * and draws it with SharpGL. Appending, prepending and trimming keep Points, Vertices and the
 * line-state entries in step, and refresh the caps. Rendering splits the points into runs that
 * share a line state, pushes a material for each run and hands the index range to abstract
 * renderers in subclasses. Hit-test methods draw the points as flat-coloured quads, optionally
 * under GL selection names. Property-change overrides copy colours, sizes and modes onto the
 * materials and caps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using SharpGL;
using SharpGL.SceneGraph.Assets;
using SharpGL.SceneGraph;

namespace TwinCAT.Measurement.Charting.Open_GL
{
	public abstract class OpenGLBaseSeries : Series3DBase
	{
        #region RangeInfo
        /// <summary>
        /// Corners of the box drawn by RenderBoundingVolume; set only through SetMinMax.
        /// </summary>
        private Point3DF Min;
        private Point3DF Max;
		#endregion

		#region Points

		/// <summary>
		/// Three floats per point, in point order; replaced by a new array on every change, so a
		/// held reference goes stale.
		/// </summary>
		protected float[] Vertices;
		protected readonly Point3DFCollection Points;
        /// <summary>
        /// Entries keyed by point index; GetLinestateArea reads them in collection order to split
        /// drawing into runs.
        /// </summary>
        protected readonly LinestateIndexPairCollection Linestates;

        private Material _MarkMaterial;
        /// <summary>
        /// Assigning a different material copies MarkColor into its emission, so a new material
        /// starts in the current colour.
        /// </summary>
        protected Material MarkMaterial
        {
            get { return _MarkMaterial; }
            set
            {
                if (_MarkMaterial != value)
                {
                    _MarkMaterial = value;
                    OnMarkMaterialChanged();
                }
            }
        }
        protected internal virtual void OnMarkMaterialChanged()
        {
            if (MarkMaterial != null)
                MarkMaterial.Emission = MarkColor;
        }

        private Material _LineMaterial;
        protected Material LineMaterial
        {
            get { return _LineMaterial; }
            set
            {
                if (_LineMaterial != value)
                {
                    _LineMaterial = value;
                    OnLineMaterialChanged();
                }
            }
        }
        protected internal virtual void OnLineMaterialChanged()
        {
            if (LineMaterial != null)
                LineMaterial.Emission = LineColor;
        }

		#endregion

		#region Caps

		private CapElement _StartCap;
		/// <summary>
		/// A newly assigned cap receives the current start-cap colour, size and mode before
		/// SetStartCap runs; assigning null still calls SetStartCap.
		/// </summary>
		public CapElement StartCap
		{
			get { return _StartCap; }
			set
			{
				if (value != _StartCap)
				{
					_StartCap = value;
					OnStartCapChanged();
				}
			}
		}
		private void OnStartCapChanged()
		{
            if (StartCap != null)
			{
				StartCap.Material.Emission = StartCapColor;
				StartCap.CapSize = StartCapSize;
				StartCap.Mode = (CapMode)StartCapMode;
			}
			SetStartCap();
		}
		protected abstract void SetStartCap();

		private CapElement _EndCap;
		public CapElement EndCap
		{
			get { return _EndCap; }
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
            if (EndCap != null)
			{
				EndCap.Material.Emission = EndCapColor;
				EndCap.CapSize = EndCapSize;
				EndCap.Mode = (CapMode)EndCapMode;
			}
			SetEndCap();
		}
		protected abstract void SetEndCap();

		#endregion

		public OpenGLBaseSeries()
		{
            Linestates = new LinestateIndexPairCollection();
			Vertices = new float[0];
			Points = new Point3DFCollection();
			MarkMaterial = new Material();
			LineMaterial = new Material();
        }

		public Point3DF? GetPoint(int index)
		{
			if (index >= 0 && index < Points.Count)
				return Points[index];
			return null;
		}

		#region Drawing

		/// <summary>
		/// Draws the line, then the marks, then the Min/Max box outline when VisibleMinMax is set;
		/// a hidden or empty series draws nothing.
		/// </summary>
		public virtual void Render(OpenGL GL)
		{
            if (Visible && Points.Count > 0)
			{
				RenderLine(GL);
				RenderMarks(GL);
                if (VisibleMinMax)
				    RenderBoundingVolume(GL, false);
			}
		}

		protected abstract void RenderMarks(OpenGL GL, int startRange, int endRange);
        /// <summary>
        /// Each run of points that shares a mark state has its material pushed around the subclass
        /// call, so colours from one run do not carry into the next.
        /// </summary>
        protected void RenderMarks(OpenGL GL)
        {
            foreach (var linestate in GetLinestateArea(Linestate.ApplyToMark))
            {
                var material = ApplyMarkLinestate(linestate.Item1, GL);
                material.Push(GL);
                RenderMarks(GL, linestate.Item2, linestate.Item3);
                material.Pop(GL);
            }
        }

        protected abstract void RenderLine(OpenGL GL, int startRange, int endRange);
        protected void RenderLine(OpenGL GL)
        {
            foreach (var linestate in GetLinestateArea(Linestate.ApplyToLine))
            {
                var material = ApplyLineLinestate(linestate.Item1, GL);
                material.Push(GL);
                // The run end moves one point forward, unless it is already the last point, so the
                // segment joining this run to the next is drawn. Runs 0–4 and 5–9 of 10 points
                // render 0–5 and 5–9.
                var End = linestate.Item3;
                if(End < Points.Count-1)
                    End++;
                RenderLine(GL, linestate.Item2, End);
                material.Pop(GL);
            }
        }

		/// <summary>
		/// Draws all points as quads in one fixed translucent red, with lighting and texturing off;
		/// the attribute push and pop restore the caller's GL state.
		/// </summary>
		public void RenderHitTest(OpenGL gl)
		{
            if (Visible && Points.Count > 0)
			{
				gl.PushAttrib(OpenGL.GL_CURRENT_BIT | OpenGL.GL_LINE_BIT | OpenGL.GL_POLYGON_BIT | OpenGL.GL_ENABLE_BIT);
				gl.Disable(OpenGL.GL_LIGHTING);
				gl.Disable(OpenGL.GL_TEXTURE_2D);
				gl.LineWidth(1.0f);
				gl.Color(1.0f, 0.2f, 0.2f, 0.6f);
				gl.PolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_FILL);
				gl.Begin(OpenGL.GL_QUADS);
				foreach (var Point in Points)
				{
					RenderHelper.RenderHitTestVertex(gl, Point);
				}
				gl.End();
				gl.PopAttrib();
			}
		}
		public void RenderBoundingVolumeHitTest(OpenGL gl)
		{
            if (Visible && Points.Count > 0)
                RenderBoundingVolume(gl, true);
		}

        /// <summary>
        /// Emits six quads for the faces of the Min/Max box. Hit testing fills them so the whole
        /// volume can be picked; normal rendering shows only their edges, in LineColor.
        /// </summary>
        protected void RenderBoundingVolume(OpenGL gl, bool HitTest)
		{
			gl.PushAttrib(OpenGL.GL_CURRENT_BIT | OpenGL.GL_LINE_BIT | OpenGL.GL_POLYGON_BIT | OpenGL.GL_ENABLE_BIT);
			gl.Disable(OpenGL.GL_LIGHTING);
			gl.Disable(OpenGL.GL_TEXTURE_2D);
			gl.LineWidth(1.0f);
			gl.Color(LineColor);
			gl.PolygonMode(OpenGL.GL_FRONT_AND_BACK, HitTest ? OpenGL.GL_FILL : OpenGL.GL_LINE);
			gl.Begin(OpenGL.GL_QUADS);
			gl.Vertex(this.Min.X, this.Max.Y, this.Min.Z);
			gl.Vertex(this.Min.X, this.Max.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Min.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Min.Y, this.Min.Z);

			gl.Vertex(this.Max.X, this.Max.Y, this.Min.Z);
			gl.Vertex(this.Max.X, this.Max.Y, this.Max.Z);
			gl.Vertex(this.Max.X, this.Min.Y, this.Max.Z);
			gl.Vertex(this.Max.X, this.Min.Y, this.Min.Z);

			gl.Vertex(this.Max.X, this.Min.Y, this.Min.Z);
			gl.Vertex(this.Max.X, this.Min.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Min.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Min.Y, this.Min.Z);

			gl.Vertex(this.Max.X, this.Max.Y, this.Min.Z);
			gl.Vertex(this.Max.X, this.Max.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Max.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Max.Y, this.Min.Z);

			gl.Vertex(this.Max.X, this.Min.Y, this.Min.Z);
			gl.Vertex(this.Max.X, this.Max.Y, this.Min.Z);
			gl.Vertex(this.Min.X, this.Max.Y, this.Min.Z);
			gl.Vertex(this.Min.X, this.Min.Y, this.Min.Z);

			gl.Vertex(this.Max.X, this.Min.Y, this.Max.Z);
			gl.Vertex(this.Max.X, this.Max.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Max.Y, this.Max.Z);
			gl.Vertex(this.Min.X, this.Min.Y, this.Max.Z);
			gl.End();
			gl.PopAttrib();
		}


		/// <summary>
		/// Draws points firstIndex to firstIndex+count-1 under selection names; a count of -1 means
		/// up to the last point and is written back to the caller.
		/// </summary>
		public void RenderMarkerHitTest(OpenGL gl, ref int firstIndex, ref int count)
		{
			if (count == -1)
				count = Points.Count - firstIndex;

			gl.PushAttrib(OpenGL.GL_CURRENT_BIT | OpenGL.GL_LINE_BIT | OpenGL.GL_POLYGON_BIT | OpenGL.GL_ENABLE_BIT);

			gl.Disable(OpenGL.GL_LIGHTING);
			gl.Disable(OpenGL.GL_TEXTURE_2D);
			gl.LineWidth(1.0f);
			gl.Color(1.0f, 0.2f, 0.2f, 0.6f);
			gl.PolygonMode(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_FILL);

			// Above 32 points the range is split into 32 names of count/32 points each, and the
			// last name takes the remainder. With firstIndex 0 and count 100, Steps is 3, names
			// 1–31 cover points 0–92 and name 32 covers 93–99.
			if (count > 32)
			{
				var Steps = count / 32;
				for (var i = 1; i < 32; i++)
				{
					_RenderMarkerHiTest(gl, firstIndex + (Steps * (i - 1)), Steps, (uint)i);
				}
				{
					gl.LoadName(32);
					gl.Begin(OpenGL.GL_QUADS);
					var Start = firstIndex + (Steps * 31);
					var CountDown = firstIndex + count;
					{
						for (var i = Start; i < CountDown; i++)
						{
							RenderHelper.RenderHitTestVertex(gl, Points[i]);
						}
					}
					gl.End();
				}
			}
			else
			{
				// With 32 points or fewer, each point is named by its index plus one.
				for (var i = firstIndex; i < firstIndex + count; i++)
				{
					gl.LoadName((uint)i + 1);
					gl.Begin(OpenGL.GL_QUADS);
					RenderHelper.RenderHitTestVertex(gl, Points[i]);
					gl.End();
				}
			}
			gl.PopAttrib();
		}

		private void _RenderMarkerHiTest(OpenGL gl, int firstIndex, int count, uint Name)
		{
			gl.LoadName(Name);
			gl.Begin(OpenGL.GL_QUADS);
			for (var i = firstIndex; i < firstIndex + count; i++)
			{
				RenderHelper.RenderHitTestVertex(gl, Points[i]);
			}
			gl.End();
		}
		#endregion

		#region MinMax

		public override void SetMinMax(Point3DF Min, Point3DF Max)
		{
			this.Min = Min;
			this.Max = Max;
		}

		#endregion

		#region Points

		public override void AddValue(Point3DF Point, LinestateIndexPair lst = null)
		{
			this.AddValueRange(new[] { Point }, new [] {lst});
		}

		/// <summary>
		/// Appends points and vertices, then refreshes the start cap whenever one exists and the
		/// end cap only while it is not shown. Linestates.AddRange is given the entries together
		/// with the number of new points.
		/// </summary>
		public override void AddValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null)
		{
			this.AddVertices(Points);
            if (this.StartCap != null)
				this.SetStartCap();
            if (this.EndCap != null && !this.EndCap.ShowCap)
				this.SetEndCap();

            this.Linestates.AddRange(lst, Points.Length);
		}

		protected virtual void AddVertices(Point3DF[] Points)
		{
            AddVertices(Points, Points.SelectMany(x => x.ToEnumarable()), Points.Length * 3);
		}

        /// <summary>
        /// VertexCount counts floats. The old floats go to the front of a new array and the new
        /// ones follow, so Vertices keeps the same order as Points.
        /// </summary>
        protected virtual void AddVertices(Point3DF[] Points, IEnumerable<float> Vertices, int VertexCount)
        {
            var FA = new float[this.Vertices.Length + VertexCount];
            Array.Copy(this.Vertices, FA, this.Vertices.Length);
            Vertices.CopyToArray(FA, this.Vertices.Length);
            this.Vertices = FA;
            this.Points.AddRange(Points);
        }


		public override void InsertValue(Point3DF Point, LinestateIndexPair lst = null)
		{
            this.InsertValueRange(new[] { Point }, new[] { lst });
		}

        /// <summary>
        /// Inserting always prepends. Here the end cap is refreshed whenever one exists, and the
        /// start cap only while it is not shown.
        /// </summary>
        public override void InsertValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null)
        {
            InsertVertices(Points);
			if (StartCap != null && !StartCap.ShowCap)
				SetStartCap();
			if (EndCap != null)
				SetEndCap();

            Linestates.InsertRange(lst, Points.Length);
        }

        protected virtual void InsertVertices(Point3DF[] Points)
        {
            InsertVertices(Points, Points.SelectMany(x => x.ToEnumarable()), 3 * Points.Length);
        }

        /// <summary>
        /// Old floats move to offset VertexCount and new ones fill from 0, matching
        /// Points.InsertRange(0, ...).
        /// </summary>
        protected virtual void InsertVertices(Point3DF[] Points, IEnumerable<float> Vertices, int VertexCount)
        {
            var FA = new float[this.Vertices.Length + VertexCount];
            Array.Copy(this.Vertices, 0, FA, VertexCount, this.Vertices.Length);
            Vertices.CopyToArray(FA, 0);
            this.Vertices = FA;
            this.Points.InsertRange(0, Points);
        }

		public override void ClearValues(bool NoInvalidation)
		{
			Vertices = new float[0];
			Points.Clear();
			if (StartCap != null)
			{
				StartCap.ShowCap = false;
			}
			if (EndCap != null)
			{
				EndCap.ShowCap = false;
			}
            Linestates.Clear();
		}

		/// <summary>
		/// Begin and End are numbers of points to drop from the front and from the back, not
		/// indices; each point has one vertex here.
		/// </summary>
		public override void RemoveValues(int Begin, int End)
		{
            RemoveValues(Begin, End, 1);
		}

        protected virtual void RemoveValues(int Begin, int End, int VerticesPerPoint)
        {
            // The point count is derived from the vertex array; dropping that many points or more
            // clears the series instead.
            if (Begin + End >= Vertices.Length / (3 * VerticesPerPoint))
            {
                ClearValues(false);
                return;
            }
            // Copying starts after the dropped front points and stops before the dropped back
            // ones. With 10 points, Begin 2 and End 3, 15 of 30 floats are copied from offset 6,
            // which keeps points 2–6.
            var FA = new float[Vertices.Length - ((3 * VerticesPerPoint) * (Begin + End))];
            Array.Copy(Vertices, 3 * VerticesPerPoint * Begin, FA, 0, Vertices.Length - ((3 * VerticesPerPoint) * (Begin + End)));
            Vertices = FA;
            Points.RemoveRange(Points.Count - End, End);
            Points.RemoveRange(0, Begin);
			if (StartCap != null)
				SetStartCap();
			if (EndCap != null)
				SetEndCap();

            // Entries are trimmed by the front count, then cut to the new point count.
            Linestates.TrimStart(Begin);
            Linestates.TrimEnd(Points.Count);
        }

		#endregion

        #region Linestates

        /// <summary>
        /// Yields runs as (state, first, last) point indices. Each entry contributes the first of
        /// its states that contains every IncludedFlags bit; entries with no such state, or with
        /// the current state, are skipped. A change closes the previous run at the entry's index
        /// minus one, and the last run reaches the final point. Invisible runs are left out. With
        /// no entries, one Normal run covers all points; entries Bold at 0 and Colored at 5 over 10
        /// points give (Bold,0,4) and (Colored,5,9).
        /// </summary>
        protected IEnumerable<Tuple<Linestate, int, int>> GetLinestateArea(Linestate IncludedFlags)
        {
            var lastlinestate = Linestate.Normal;
            var start = 0;
            foreach (var lst in this.Linestates)
            {
                var kind = GetSpecificLinestate(lst, IncludedFlags);
                if (kind == Linestate.None || kind == lastlinestate)
                    continue;

                // A change at the start of the current run, such as an entry at index 0, only
                // replaces the state, so no empty run is yielded.
                if (lst.Index != start)
                {
                    if (!lastlinestate.IsInvisible())
                        yield return new Tuple<Linestate, int, int>(lastlinestate, start, lst.Index - 1);
                    start = lst.Index;
                }

                lastlinestate = kind;
            }
            if (!lastlinestate.IsInvisible())
                yield return new Tuple<Linestate, int, int>(lastlinestate, start, Points.Count - 1);
        }

        /// <summary>
        /// Bold marks are 3x MarkSize and medium bold 1.5x. A coloured state gets a new material,
        /// while plain states share MarkMaterial.
        /// </summary>
        protected virtual Material ApplyMarkLinestate(Linestate linestate, OpenGL gl)
        {
            if (linestate.IsBold())
                gl.PointSize(3 * MarkSize);
            else if(linestate.IsMediumBold())
                gl.PointSize(1.5f * MarkSize);
            else
                gl.PointSize(MarkSize);

            if (linestate.IsColored())
                return new Material
                {
                    Emission = linestate.GetColor(MarkColor)
                };
            else
                return MarkMaterial;
        }

        /// <summary>
        /// Line width scales like mark size. Dashed outranks coloured; both build a new material,
        /// while the plain case reuses LineMaterial.
        /// </summary>
        protected virtual Material ApplyLineLinestate(Linestate linestate, OpenGL gl)
        {

            if (linestate.IsBold())
                gl.LineWidth(3 * LineWidth);
            else if (linestate.IsMediumBold())
                gl.LineWidth(1.5f * LineWidth);
            else
                gl.LineWidth(LineWidth);

            if (linestate.IsDashed())
                return new DashedMaterial
                {
                    Emission = linestate.GetColor(LineColor)
                };
            else if (linestate.IsColored())
                return new Material
                {
                    Emission = linestate.GetColor(LineColor)
                };
            else
                return LineMaterial;
        }

        /// <summary>
        /// A state matches only if it has every bit of IncludedFlags; the first match wins.
        /// </summary>
        private Linestate GetSpecificLinestate(LinestateIndexPair lst, Linestate IncludedFlags)
        {
            foreach (var linestate in lst.LineState)
            {
                if ((linestate & IncludedFlags) == IncludedFlags)
                {
                    return linestate;
                }
            }
            return Linestate.None;
        }

        #endregion

        #region PropertiesChanged

        protected override void OnMarkColorChanged()
        {
            base.OnMarkColorChanged();
            if (MarkMaterial != null)
                MarkMaterial.Emission = MarkColor;
        }

        protected override void OnLineColorChanged()
        {
            base.OnLineColorChanged();
            if (LineMaterial != null)
                LineMaterial.Emission = LineColor;
        }

        protected override void OnStartCapColorChanged()
        {
            base.OnStartCapColorChanged();
            if (StartCap != null)
                StartCap.Material.Emission = this.StartCapColor;
        }

        protected override void OnStartCapModeChanged()
        {
            base.OnStartCapModeChanged();
            if (StartCap != null)
                StartCap.Mode = (CapMode)StartCapMode;
        }

        protected override void OnStartCapSizeChanged()
        {
            base.OnStartCapSizeChanged();
            if (StartCap != null)
                StartCap.CapSize = StartCapSize;
        }

        protected override void OnEndCapColorChanged()
        {
            base.OnEndCapColorChanged();
            if (EndCap != null)
                EndCap.Material.Emission = this.EndCapColor;
        }

        protected override void OnEndCapModeChanged()
        {
            base.OnEndCapModeChanged();
            if (EndCap != null)
                EndCap.Mode = (CapMode)EndCapMode;
        }

        protected override void OnEndCapSizeChanged()
        {
            base.OnEndCapSizeChanged();
            if (EndCap != null)
                EndCap.CapSize = EndCapSize;
        }
        /// <summary>
        /// Both cap hooks run whether or not caps are assigned, so subclass cap code is also
        /// reached with null caps.
        /// </summary>
        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            SetStartCap();
            SetEndCap();
        }
        
        #endregion
    }
}
