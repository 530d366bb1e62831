using System.Collections.Generic;
using System.Drawing;
using SharpGL;
using SharpGL.Enumerations;
using SharpGL.SceneGraph;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Helpers between the chart's types and the OpenGL context: conversions, the current
    /// matrices and viewport, projection to window coordinates and labels drawn at a window
    /// position.
    /// </summary>
    internal static class OpenGLExtension
    {
        internal static bool EqualValue(Vertex first, Vertex second)
        {
            return first.X == second.X && first.Y == second.Y && first.Z == second.Z;
        }

        internal static Vertex ToVertex(this Point3DF point)
        {
            return new Vertex(point.X, point.Y, point.Z);
        }

        internal static double[] ToDouble(this float[] values)
        {
            var result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = values[i];
            return result;
        }

        /// <summary>The element-wise sum, as long as the first vector.</summary>
        internal static double[] Add(this double[] first, double[] second)
        {
            var result = (double[])first.Clone();
            for (int i = 0; i < result.Length && i < second.Length; i++)
                result[i] += second[i];
            return result;
        }

        internal static double[] GetMatrix(this OpenGL gl, MatrixMode mode)
        {
            var matrix = new double[16];
            gl.GetDouble(mode == MatrixMode.Projection ? OpenGL.GL_PROJECTION_MATRIX : OpenGL.GL_MODELVIEW_MATRIX, matrix);
            return matrix;
        }

        internal static int[] GetViewPort(this OpenGL gl)
        {
            var viewport = new int[4];
            gl.GetInteger(OpenGL.GL_VIEWPORT, viewport);
            return viewport;
        }

        /// <summary>The window coordinates (x, y from the bottom left, depth) of a model point.</summary>
        internal static double[] Project(this OpenGL gl, double[] point, double[] modelView, double[] projection, int[] viewport)
        {
            double x = 0, y = 0, z = 0;
            gl.Project(point[0], point[1], point[2], modelView, projection, viewport, ref x, ref y, ref z);
            return new[] { x, y, z };
        }

        internal static void Vertex(this OpenGL gl, IEnumerable<float[]> vertices)
        {
            foreach (float[] vertex in vertices)
                gl.Vertex(vertex);
        }

        internal static void Color(this OpenGL gl, Color color)
        {
            gl.Color(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }

        internal static void Translate(this OpenGL gl, DoubleVector3D vector)
        {
            gl.Translate(vector.X, vector.Y, vector.Z);
        }

        /// <summary>The label's text beginning at the window position, centred on it vertically.</summary>
        internal static void DrawLabel(this OpenGL gl, double x, double y, Color color, TextLabel label)
        {
            gl.DrawText((int)x, (int)(y - label.Size.Height / 2.0), color.R / 255f, color.G / 255f, color.B / 255f,
                label.Font.Name, label.Font.SizeInPoints, label.Text);
        }

        /// <summary>
        /// The label beside a window position: beginning there when left bounded, else ending
        /// there.
        /// </summary>
        internal static void DrawLabel(this OpenGL gl, double[] position, Color color, TextLabel label, bool leftBounded)
        {
            gl.DrawLabel(leftBounded ? position[0] : position[0] - label.Size.Width, position[1], color, label);
        }
    }
}
