namespace TwinCAT.Measurement.Charting.Open_GL
{
   using System.Collections.Generic;
   using System.Linq;
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;
   using SharpGL.SceneGraph.Assets;

   /// <summary>
   /// Draws a bar perpendicular to the X - Z plane
   /// </summary>
   public class ZYBarSeries : BarSeriesBase
   {
      /// <summary>
      /// Constructs a new object
      /// </summary>
      public ZYBarSeries()
         : base(4)
      {
         // A panel 500 wide along Y at a fixed X, reaching from Z = 0 to Point.Z.
         this.BarWidth = 500;
      }

      /// <summary>
      /// Converts a point to floats. Used by GetVertices(IEnumerable&lt;Point3DF&gt; Points).
      /// </summary>
      /// <param name="Point">Point to convert</param>
      /// <returns>Enumerable of float</returns>
      protected override IEnumerable<float> GetVertices(Point3DF Point)
      {
         // Front
         yield return Point.X;
         // X stays at the point value for all four corners; the four yielded vertices must match
         // base(4).
         yield return Point.Y - this.BarWidth / 2;
         yield return 0F;

         yield return Point.X;
         yield return Point.Y - this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X;
         yield return Point.Y + this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X;
         yield return Point.Y + this.BarWidth / 2;
         yield return 0F;
      }
   }
}
