/*
 * Builds the vertices of a 3D box for each point, standing on the z = 0 plane and reaching up to
 * the point's Z value. Each point yields six faces of four vertices each, 24 vertices or 72
 * floats, which matches the 24 passed to the base constructor. The base class sizes its buffer as
 * 3 × points × that factor and draws quads in steps of it. Any change to the number of vertices
 * emitted per point must therefore change that constant too.
 */
namespace TwinCAT.Measurement.Charting.Open_GL
{
   using System.Collections.Generic;
   using System.Linq;
   using TwinCAT.Scope2.Charting.ChartingBase;
   using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
   using SharpGL;
   using SharpGL.SceneGraph.Assets;

   /// <summary>
   /// Draws a bar downwards the Z axis
   /// </summary>
   public class ZBarSeries : BarSeriesBase
   {
      /// <summary>
      /// Constructs a new object
      /// </summary>
      public ZBarSeries()
         : base(24)
      {
         // Because the default width is 0, this assignment counts as a change and calls
         // OnBarWidthChanged. A width of 100 puts each side 50 units from the point; for X = 200
         // the bar spans x from 150 to 250.
         this.BarWidth = 100;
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
         yield return Point.Y - this.BarWidth / 2;
         // The base of every bar is fixed at z = 0, so a negative Point.Z makes the bar reach
         // below that plane.
         yield return 0F;

         // Each face is emitted as four corners in perimeter order, so that GL quads joins them
         // without crossing edges.
         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return 0F;

         // Rear
         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return 0F;

         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return 0F;

         // Bottom
         yield return Point.X - this.BarWidth / 2;
         // The bottom face lies entirely at z = 0 and closes the box from below.
         yield return Point.Y - this.BarWidth / 2;
         yield return 0F;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return 0F;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return 0F;

         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return 0F;

         // Top
         yield return Point.X - this.BarWidth / 2;
         // The top face repeats the bottom face's corner order, lifted to Point.Z.
         yield return Point.Y - this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return Point.Z;

         // Left
         yield return Point.X - this.BarWidth / 2;
         // The left and right faces are the planes x = X − width/2 and x = X + width/2, each
         // spanning z from 0 to Point.Z.
         yield return Point.Y - this.BarWidth / 2;
         yield return 0F;

         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X - this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return 0F;

         // Right
         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return 0F;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y - this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return Point.Z;

         yield return Point.X + this.BarWidth / 2;
         yield return Point.Y + this.BarWidth / 2;
         yield return 0F;
      }
   }
}
