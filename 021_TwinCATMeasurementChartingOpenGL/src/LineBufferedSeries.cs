namespace TwinCAT.Measurement.Charting.Open_GL
{
   using System;
   using System.Linq;
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;
   using SharpGL.SceneGraph.Assets;
   using SharpGL.Enumerations;

   /// <summary>
   /// Class for drawing an OpenGL line using buffers
   /// </summary>
   public class LineBufferedSeries : MarksOnlyBufferedSeries
   {
      /// <summary>
      /// Renders the fill.
      /// </summary>
      /// <param name="GL">Target</param>
      protected override void RenderFill(OpenGL GL)
      {
         // A fill needs at least two points to span an area.
         if (this.FillMode > 0 && this.Points.Count > 1)
         {
            // Each tuple is (state, first point index, last point index) of a run sharing one fill
            // state.
            foreach (Tuple<Linestate, int, int> t in this.GetLinestateArea(Linestate.ApplyToFillArea))
            {
               // Get color
               Material material = this.ApplyFillLinestate(t.Item1, GL);

               // Get parameters
               material.Push(GL);
               // Inclusive range, so the count is last minus first plus one.
               int Count = (t.Item3 - t.Item2 + 1);
               // If a later point exists, one extra point is included so this run joins the next
               // one without a gap.
               if (t.Item3 + 1 < this.Points.Count)
               {
                  Count += 1;
               }
               // The fill buffer holds two vertices per point, hence the doubled count and the
               // start offset t.Item2 * 2. Example: points 3..5 followed by more points give (3 +
               // 1) * 2 = 8 vertices starting at 6.
               Count *= 2;
               // Draw
               GL.DrawArrays((uint)DrawMode.QuadStrip, t.Item2 * 2, Count);
               // Pop restores the state pushed above, so later draws do not inherit this fill
               // material.
               material.Pop(GL);
            }

         }
      }



      /// <summary>
      /// Renders a line between the start- und endrange.
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="startRange">Start range</param>
      /// <param name="endRange">End range</param>
      protected override void RenderLine(OpenGL GL, int startRange, int endRange)
      {
         int Count = endRange - startRange + 1;
         // The range is inclusive, and one vertex per point is used for the line.
         GL.DrawArrays((uint)DrawMode.LineStrip, startRange, Count);
      }

      /// <summary>
      /// Renders the marks.
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="startRange">Start range</param>
      /// <param name="endRange">End range</param>
      protected override void RenderMarks(OpenGL GL, int startRange, int endRange)
      {
         // Marks are drawn only when MarkMode is above zero; otherwise only the line shows.
         if (this.MarkMode > 0)
         {
            base.RenderMarks(GL, startRange, endRange);
         }
      }

      /// <summary>
      /// Sets the End cap position.
      /// </summary>
      protected override void SetEndCap()
      {
         if (this.EndCap != null)
         {
            // A cap needs two points to take its direction; with fewer, or when hidden, it is
            // turned off.
            if (this.Visible && (Points.Count > 1))
            {
               // The end cap sits on the first point and its direction comes from FirstDiff(10).
               this.EndCap.SetVertex(this.Points.First().ToVertex(), this.Points.FirstDiff(10).ToVertex());
               this.EndCap.ShowCap = true;
            }
            else
            {
               this.EndCap.ShowCap = false;
            }
         }
      }

      /// <summary>
      /// Sets the Start cap position
      /// </summary>
      protected override void SetStartCap()
      {
         if (this.StartCap != null)
         {
            if (this.Visible && (this.Points.Count > 1))
            {
               // The start cap sits on the last point and its direction comes from LastDiff(10).
               this.StartCap.SetVertex(this.Points.Last().ToVertex(), this.Points.LastDiff(10).ToVertex());
               this.StartCap.ShowCap = true;
            }
            else
            {
               this.StartCap.ShowCap = false;
            }
         }
      }
   }
}
