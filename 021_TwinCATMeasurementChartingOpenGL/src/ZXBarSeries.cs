namespace TwinCAT.Measurement.Charting.Open_GL
{
   using System.Collections.Generic;
   using System.Linq;
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;
   using SharpGL.SceneGraph.Assets;

   /// <summary>
   /// Draws a bar perpendicular to the Y / Z plane
   /// </summary>
   public class ZXBarSeries : BarSeriesBase
   {
      /// <summary>
      /// Constructs a new object.
      /// </summary>
      public ZXBarSeries()
         : base(4)
      {
         // A panel 500 wide along X at a fixed Y, reaching from Z = 0 to Point.Z.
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
         yield return Point.X - this.BarWidth / 2;
         // Y stays at the point value for all four corners, so the panel has no depth; 4 vertices
         // match base(4).
         yield return Point.Y;
         yield return 0F;

         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y;
         yield return 0F;
      }
   }
}
