namespace TwinCAT.Measurement.Charting.Open_GL
{
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;
   using SharpGL.SceneGraph.Assets;

   /// <summary>
   /// Class for drawing marks without buffers
   /// </summary>
   public class MarksOnlySeries : OpenGLBaseSeries
   {
      /// <summary>
      /// Renders a line between the start- und endrange.
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="startRange">Start range</param>
      /// <param name="endRange">End range</param>
      protected override void RenderLine(OpenGL GL, int startRange, int endRange)
      {
      }

      /// <summary>
      /// Renders the marks.
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="StartRange">Start range</param>
      /// <param name="EndRange">End range</param>
      protected override void RenderMarks(OpenGL GL, int StartRange, int EndRange)
      {
         // Immediate mode, one point per value; both range ends are included.
         GL.Begin(SharpGL.Enumerations.BeginMode.Points);
         for (int i = StartRange; i <= EndRange; i++)
         {
            GL.Vertex(this.Points[i].X, this.Points[i].Y, this.Points[i].Z);
         }
         GL.End();
      }

      /// <summary>
      /// Sets the End cap position.
      /// </summary>
      protected override void SetEndCap()
      {
         // No line is drawn here, so any cap that is set is always hidden.
         if (this.EndCap != null)
         {
            this.EndCap.ShowCap = false;
         }
      }

      /// <summary>
      /// Sets the Start cap position
      /// </summary>
      protected override void SetStartCap()
      {
         if (this.StartCap != null)
         {
            this.StartCap.ShowCap = false;
         }
      }
   }
}
