namespace TwinCAT.Measurement.Charting.Open_GL
{
   using System.Collections.Generic;
   using System.Linq;
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;
   using SharpGL.SceneGraph.Assets;
   using SharpGL.Enumerations;

   /// <summary>
   /// Base class for bar series
   /// </summary>
   public abstract class BarSeriesBase : OpenGLBufferBaseSeries
   {
      /// <summary>
      /// Number of vertices to draw for a bar
      /// </summary>
      protected readonly int ExtendFactor;

      /// <summary>
      /// Width of bar
      /// </summary>
      private float _BarWidth;

      /// <summary>
      /// Creates new object
      /// </summary>
      /// <param name="ExtendFactor">Number of vertices to draw for a bar</param>
      public BarSeriesBase(int ExtendFactor)
      {
         // ExtendFactor is the vertex count per point, so each point owns 3 * ExtendFactor floats
         // in the buffer; every offset and count below scales by it.
         this.ExtendFactor = ExtendFactor;
      }

      /// <summary>
      /// Width of bar.
      /// </summary>
      public float BarWidth
      {
         get
         {
            return _BarWidth;
         }
         protected set
         {
            // Only a real change triggers OnBarWidthChanged, so setting the same width again does
            // no work.
            if (value != _BarWidth)
            {
               _BarWidth = value;
               // Derived classes react here, for example to rebuild vertices that were built with
               // the old width.
               this.OnBarWidthChanged();
            }
         }
      }

      /// <summary>
      /// Called when BarWidth is changed. To be overriden by derived classes.
      /// </summary>
      protected virtual void OnBarWidthChanged()
      {
      }

      /// <summary>
      /// Converts points to vertices
      /// </summary>
      /// <param name="Points">List of points</param>
      /// <returns>List of vertices</returns>
      protected virtual IEnumerable<float> GetVertices(IEnumerable<Point3DF> Points)
      {
         foreach (Point3DF p in Points)
         {
            // Vertices are yielded point by point in input order, so buffer position k *
            // ExtendFactor always belongs to the k-th point.
            foreach (float f in this.GetVertices(p))
            {
               yield return f;
            }
         }
      }

      /// <summary>
      /// Converts a point to floats. Used by GetVertices(IEnumerable&lt;Point3DF&gt; Points).
      /// </summary>
      /// <param name="Point">Point to convert</param>
      /// <returns>Enumerable of float</returns>
      protected abstract IEnumerable<float> GetVertices(Point3DF Point);

      /// <summary>
      /// Adds vertices for a multiple points
      /// </summary>
      /// <param name="Points">Points to add</param>
      protected override void AddVertices(Point3DF[] Points)
      {
         // The size hint is floats, not vertices: three coordinates per vertex. With 10 points and
         // ExtendFactor 24 this is 3 * 10 * 24 = 720 floats.
         this.AddVertices(Points, this.GetVertices((IEnumerable<Point3DF>)Points), 3 * Points.Length * this.ExtendFactor);
      }

      /// <summary>
      /// Insert vertices for a multiple points.
      /// </summary>
      /// <param name="Points">Points to add</param>
      protected override void InsertVertices(Point3DF[] Points)
      {
         // Same float count as in AddVertices; it must match exactly what GetVertices yields per
         // point, or the buffer layout shifts.
         this.InsertVertices(Points, this.GetVertices((IEnumerable<Point3DF>)Points), 3 * Points.Length * this.ExtendFactor);
      }

      /// <summary>
      /// Removes vertices of points
      /// </summary>
      /// <param name="Begin">Begin of remove</param>
      /// <param name="End">End of remove</param>
      public override void RemoveValues(int Begin, int End)
      {
         // Point indices are scaled by ExtendFactor so that whole bars, not single vertices, are
         // removed.
         this.RemoveValues(Begin, End, this.ExtendFactor);
      }
      /// <summary>
      /// Renders the line
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="startRange">First point to draw</param>
      /// <param name="endRange">Last point to draw</param>
      protected override void RenderLine(OpenGL GL, int startRange, int endRange)
      {
         // Both ends are inclusive, so startRange equal to endRange still draws one bar.
         int Count = (endRange - startRange + 1);
         // Each group of four vertices forms one quad. With ExtendFactor 24 a point gives six
         // faces; with 4 it gives one flat panel. Start and count are in vertices, hence scaled by
         // ExtendFactor.
         GL.DrawArrays((uint)DrawMode.Quads, startRange * this.ExtendFactor, Count * this.ExtendFactor);
      }

      /// <summary>
      /// Renders the fill
      /// </summary>
      /// <param name="GL">Target</param>
      protected override void RenderFill(OpenGL GL)
      {
      }

      /// <summary>
      /// Renders the marks
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="startRange">First point to draw</param>
      /// <param name="endRange">Last point to draw</param>
      protected override void RenderMarks(OpenGL GL, int startRange, int endRange)
      {
      }

      /// <summary>
      /// Sets the EndCap
      /// </summary>
      protected override void SetEndCap()
      {
      }

      /// <summary>
      /// Sets the StartCap
      /// </summary>
      protected override void SetStartCap()
      {
      }

   }
}
