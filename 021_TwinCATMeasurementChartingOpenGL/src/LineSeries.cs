namespace TwinCAT.Measurement.Charting.Open_GL
{
   using System.Linq;
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;
   using SharpGL.SceneGraph.Assets;

   /// <summary>
   /// Class for drawing an OpenGL line
   /// </summary>
   public class LineSeries : MarksOnlySeries
   {
      /// <summary>
      /// Renders a line between the start- und endrange.
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="startRange">Start range</param>
      /// <param name="endRange">End range</param>
      protected override void RenderLine(OpenGL GL, int startRange, int endRange)
      {
         // Immediate mode: vertices are sent from Points on every call instead of coming from a
         // buffer.
         GL.Begin(SharpGL.Enumerations.BeginMode.LineStrip);

         // Inclusive loop, so endRange must be a valid index into Points.
         for (int i = startRange; i <= endRange; i++)
         {
            GL.Vertex(Points[i].X, Points[i].Y, Points[i].Z);
         }
         GL.End();
      }

      /// <summary>
      /// Renders the marks.
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="startRange">Start range</param>
      /// <param name="endRange">End range</param>
      protected override void RenderMarks(OpenGL GL, int startRange, int endRange)
      {
         // Marks are drawn only when MarkMode is above zero.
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
            // Both caps need at least two points and a visible series; otherwise they are hidden.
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
            if (this.Visible && (Points.Count > 1))
            {
               // The start cap sits on the last point, with its direction from LastDiff(10).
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
