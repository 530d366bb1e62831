using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    /// <summary>
    /// Circle outlines for the cursor point and the start and end caps of the series. The x values
    /// are multiplied by aspect (canvas height / width), so that the circle stays round on a canvas
    /// whose world space is square but whose pixels are not.
    /// </summary>
    internal static class ShapeBuilder
    {
        /// <summary>
        /// detail points on a circle of the given radius around the origin, counter-clockwise from
        /// angle 0; the outline is not closed.
        /// </summary>
        internal static Vector3[] GetCirclePoints(float radius, int detail, float aspect)
        {
            Vector3[] points = new Vector3[detail];
            for (int i = 0; i < detail; i++)
            {
                double angle = 2 * Math.PI * i / detail;
                points[i] = new Vector3((float)(Math.Cos(angle) * radius * aspect), (float)(Math.Sin(angle) * radius), 0f);
            }
            return points;
        }

        /// <summary>
        /// Writes a triangle fan of the circle into the buffer: the centre, the detail outline points
        /// and the first outline point again, detail + 2 vertices that DrawPrimitives draws as detail
        /// triangles.
        /// </summary>
        internal static void SetCirclePoints(VertexBuffer buffer, float radius, int detail, float aspect)
        {
            Vector3[] points = GetCirclePoints(radius, detail, aspect);
            CustomVertex.PositionOnly[] vertices = (CustomVertex.PositionOnly[])buffer.Lock(0, LockFlags.None);
            try
            {
                vertices[0] = new CustomVertex.PositionOnly(0f, 0f, 0f);
                for (int i = 0; i <= detail; i++)
                {
                    vertices[i + 1] = new CustomVertex.PositionOnly(points[i % detail]);
                }
            }
            finally
            {
                buffer.Unlock();
            }
        }
    }
}
