namespace TwinCAT.Measurement.Charting.Open_GL
{
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;

   /// <summary>
   /// Class for drawing marks using vertex buffers
   /// </summary>
   public class MarksOnlyBufferedSeries : OpenGLBufferBaseSeries
   {

      /// <summary>
      /// Renders the fill.
      /// </summary>
      /// <param name="GL">Target</param>
      protected override void RenderFill(OpenGL GL)
      {
      }

      /// <summary>
      /// Renders a line between the start- und endrange.
      /// </summary>
      /// <param name="GL">Target</param>
      /// <param name="StartRange">Start range</param>
      /// <param name="EndRange">End range</param>
      protected override void RenderLine(OpenGL GL, int StartRange, int EndRange)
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
         // One vertex per point, so buffer indices equal point indices; the range is inclusive.
         GL.DrawArrays((uint)SharpGL.Enumerations.DrawMode.Points,
            StartRange,
            EndRange - StartRange + 1);
      }

      /// <summary>
      /// Sets the End cap position.
      /// </summary>
      protected override void SetEndCap()
      {
         // This series draws no line, so caps are always hidden when present.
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
