using SharpGL;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Geometry for the hit tests: a point is picked through a small cube around it, drawn as
    /// quads in the value space of the graphs.
    /// </summary>
    internal static class RenderHelper
    {
        /// <summary>Half the edge of the cube around a point, in value units (1 % of an axis).</summary>
        internal const float HitTestVertexSize = 100f;

        /// <summary>Emits the six faces of the cube around the point; the caller has begun GL_QUADS.</summary>
        internal static void RenderHitTestVertex(OpenGL gl, Point3DF point)
        {
            float s = HitTestVertexSize;
            float x0 = point.X - s, x1 = point.X + s, y0 = point.Y - s, y1 = point.Y + s, z0 = point.Z - s, z1 = point.Z + s;
            float[][] faces =
            {
                new[] { x0, y0, z0, x1, y0, z0, x1, y1, z0, x0, y1, z0 },
                new[] { x0, y0, z1, x1, y0, z1, x1, y1, z1, x0, y1, z1 },
                new[] { x0, y0, z0, x1, y0, z0, x1, y0, z1, x0, y0, z1 },
                new[] { x0, y1, z0, x1, y1, z0, x1, y1, z1, x0, y1, z1 },
                new[] { x0, y0, z0, x0, y1, z0, x0, y1, z1, x0, y0, z1 },
                new[] { x1, y0, z0, x1, y1, z0, x1, y1, z1, x1, y0, z1 },
            };
            foreach (float[] face in faces)
                for (int i = 0; i < face.Length; i += 3)
                    gl.Vertex(face[i], face[i + 1], face[i + 2]);
        }
    }
}
