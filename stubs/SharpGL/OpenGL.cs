// Stand-in for SharpGL (SharpGL.dll): the OpenGL context. There is no GPU and nothing is
// rasterised; the context keeps the state that it is given (matrix stacks, viewport, colour,
// widths, enabled capabilities, attribute stack) and answers queries from it, and
// Project maps a point through the given matrices as gluProject does. The vertices given one by
// one and the texts drawn (with their window positions) since the last Clear of the colour buffer
// are kept.
using System;
using System.Collections.Generic;
using System.Drawing;
using SharpGL.Enumerations;

namespace SharpGL
{
    public class OpenGL
    {
        public const uint GL_POINTS = 0x0000;
        public const uint GL_LINES = 0x0001;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_CURRENT_BIT = 0x00000001;
        public const uint GL_LINE_BIT = 0x00000004;
        public const uint GL_POLYGON_BIT = 0x00000008;
        public const uint GL_LIGHTING_BIT = 0x00000040;
        public const uint GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const uint GL_ENABLE_BIT = 0x00002000;
        public const uint GL_COLOR_BUFFER_BIT = 0x00004000;
        public const uint GL_FRONT_AND_BACK = 0x0408;
        public const uint GL_LINE_STIPPLE = 0x0B24;
        public const uint GL_LIGHTING = 0x0B50;
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_VIEWPORT = 0x0BA2;
        public const uint GL_MODELVIEW_MATRIX = 0x0BA6;
        public const uint GL_PROJECTION_MATRIX = 0x0BA7;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        public const uint GL_LINE = 0x1B01;
        public const uint GL_FILL = 0x1B02;
        public const uint GL_VERSION = 0x1F02;

        private readonly Stack<double[]> modelview = new Stack<double[]>(new[] { Identity() });
        private readonly Stack<double[]> projection = new Stack<double[]>(new[] { Identity() });
        private Stack<double[]> current;
        private readonly int[] viewport = new int[4];
        private readonly Stack<Attributes> attributes = new Stack<Attributes>();
        private Attributes state = new Attributes();

        /// <summary>The state that PushAttrib saves and PopAttrib restores.</summary>
        private class Attributes
        {
            public float[] Color = { 1, 1, 1, 1 };
            public float LineWidth = 1;
            public float PointSize = 1;
            public HashSet<uint> Enabled = new HashSet<uint>();

            public Attributes Copy()
            {
                return new Attributes { Color = (float[])Color.Clone(), LineWidth = LineWidth, PointSize = PointSize, Enabled = new HashSet<uint>(Enabled) };
            }
        }

        public OpenGL()
        {
            current = modelview;
        }

        /// <summary>The vertices given one by one since the colour buffer was last cleared.</summary>
        public List<float[]> DrawnVertices { get; } = new List<float[]>();

        /// <summary>The texts drawn since the colour buffer was last cleared.</summary>
        public List<KeyValuePair<Point, string>> DrawnTexts { get; } = new List<KeyValuePair<Point, string>>();

        private static double[] Identity()
        {
            return new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        /// <summary>a * b of column-major matrices.</summary>
        private static double[] Multiply(double[] a, double[] b)
        {
            var r = new double[16];
            for (int col = 0; col < 4; col++)
                for (int row = 0; row < 4; row++)
                    for (int k = 0; k < 4; k++)
                        r[col * 4 + row] += a[k * 4 + row] * b[col * 4 + k];
            return r;
        }

        private void MultMatrix(double[] m)
        {
            current.Push(Multiply(current.Pop(), m));
        }

        public void MatrixMode(MatrixMode mode)
        {
            // Texture mode selects the modelview stack in this stub, whereas OpenGL keeps a
            // separate texture matrix stack.
            current = mode == Enumerations.MatrixMode.Projection ? projection : modelview;
        }

        public void LoadIdentity()
        {
            current.Pop();
            current.Push(Identity());
        }

        public void PushMatrix()
        {
            current.Push((double[])current.Peek().Clone());
        }

        public void PopMatrix()
        {
            // Popping the last matrix is silently ignored in this stub; OpenGL raises a stack
            // underflow error instead.
            if (current.Count > 1)
                current.Pop();
        }

        public void Translate(double x, double y, double z)
        {
            MultMatrix(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1 });
        }

        public void Scale(double x, double y, double z)
        {
            MultMatrix(new double[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 });
        }

        public void Perspective(double fovy, double aspect, double zNear, double zFar)
        {
            double f = 1 / Math.Tan(fovy * Math.PI / 360);
            MultMatrix(new double[] { f / aspect, 0, 0, 0, 0, f, 0, 0, 0, 0, (zFar + zNear) / (zNear - zFar), -1, 0, 0, 2 * zFar * zNear / (zNear - zFar), 0 });
        }

        public void Ortho2D(double left, double right, double bottom, double top)
        {
            MultMatrix(new double[] { 2 / (right - left), 0, 0, 0, 0, 2 / (top - bottom), 0, 0, 0, 0, -1, 0, -(right + left) / (right - left), -(top + bottom) / (top - bottom), 0, 1 });
        }

        public void LookAt(double eyex, double eyey, double eyez, double centerx, double centery, double centerz, double upx, double upy, double upz)
        {
            double[] f = Normalize(centerx - eyex, centery - eyey, centerz - eyez);
            double[] s = Normalize(f[1] * upz - f[2] * upy, f[2] * upx - f[0] * upz, f[0] * upy - f[1] * upx);
            double[] u = { s[1] * f[2] - s[2] * f[1], s[2] * f[0] - s[0] * f[2], s[0] * f[1] - s[1] * f[0] };
            MultMatrix(new double[] { s[0], u[0], -f[0], 0, s[1], u[1], -f[1], 0, s[2], u[2], -f[2], 0, 0, 0, 0, 1 });
            Translate(-eyex, -eyey, -eyez);
        }

        private static double[] Normalize(double x, double y, double z)
        {
            double length = Math.Sqrt(x * x + y * y + z * z);
            return length == 0 ? new[] { x, y, z } : new[] { x / length, y / length, z / length };
        }

        public void Viewport(int x, int y, int width, int height)
        {
            viewport[0] = x;
            viewport[1] = y;
            viewport[2] = width;
            viewport[3] = height;
        }

        public void GetDouble(uint pname, double[] parameters)
        {
            // Any name but GL_PROJECTION_MATRIX returns the modelview matrix here, unlike OpenGL.
            double[] source = pname == GL_PROJECTION_MATRIX ? projection.Peek() : modelview.Peek();
            Array.Copy(source, parameters, 16);
        }

        public void GetInteger(uint pname, int[] parameters)
        {
            // The name is ignored, so every query returns the viewport in this stub.
            Array.Copy(viewport, parameters, 4);
        }

        public string GetString(uint name)
        {
            return name == GL_VERSION ? "2.1 stand-in" : string.Empty;
        }

        /// <summary>Window coordinates of an object point, as gluProject computes them.</summary>
        public bool Project(double objx, double objy, double objz, double[] modelMatrix, double[] projMatrix, int[] viewport, ref double winx, ref double winy, ref double winz)
        {
            double[] eye = Transform(modelMatrix, new[] { objx, objy, objz, 1.0 });
            double[] clip = Transform(projMatrix, eye);
            if (clip[3] == 0)
                return false;
            winx = viewport[0] + viewport[2] * (clip[0] / clip[3] + 1) / 2;
            winy = viewport[1] + viewport[3] * (clip[1] / clip[3] + 1) / 2;
            winz = (clip[2] / clip[3] + 1) / 2;
            return true;
        }

        private static double[] Transform(double[] m, double[] v)
        {
            var r = new double[4];
            for (int row = 0; row < 4; row++)
                for (int k = 0; k < 4; k++)
                    r[row] += m[k * 4 + row] * v[k];
            return r;
        }

        public void ClearColor(float red, float green, float blue, float alpha)
        {
        }

        public void Clear(uint mask)
        {
            if ((mask & GL_COLOR_BUFFER_BIT) != 0)
            {
                DrawnVertices.Clear();
                DrawnTexts.Clear();
            }
        }

        public void Enable(uint cap)
        {
            state.Enabled.Add(cap);
        }

        public void Disable(uint cap)
        {
            state.Enabled.Remove(cap);
        }

        public void PushAttrib(uint mask)
        {
            // The mask is ignored: all kept state is saved, whereas OpenGL saves only the named
            // groups.
            attributes.Push(state.Copy());
        }

        public void PopAttrib()
        {
            // Popping an empty attribute stack is silently ignored here; OpenGL raises a stack
            // underflow error.
            if (attributes.Count > 0)
                state = attributes.Pop();
        }

        public void Color(float red, float green, float blue)
        {
            Color(red, green, blue, 1f);
        }

        public void Color(float red, float green, float blue, float alpha)
        {
            state.Color = new[] { red, green, blue, alpha };
        }

        public void LineWidth(float width)
        {
            state.LineWidth = width;
        }

        public void PointSize(float size)
        {
            state.PointSize = size;
        }

        public void LineStipple(int factor, ushort pattern)
        {
        }

        public void PolygonMode(uint face, uint mode)
        {
        }

        public void LoadName(uint name)
        {
        }

        public void Begin(BeginMode mode)
        {
        }

        public void Begin(uint mode)
        {
        }

        public void End()
        {
        }

        public void Vertex(float[] vertex)
        {
            DrawnVertices.Add((float[])vertex.Clone());
        }

        public void Vertex(double x, double y, double z)
        {
            DrawnVertices.Add(new[] { (float)x, (float)y, (float)z });
        }

        public void Vertex(float x, float y, float z)
        {
            DrawnVertices.Add(new[] { x, y, z });
        }

        public void Vertex(int x, int y)
        {
            DrawnVertices.Add(new float[] { x, y, 0 });
        }

        public void DrawArrays(uint mode, int first, int count)
        {
        }

        /// <summary>Text at a window position (origin bottom left).</summary>
        public void DrawText(int x, int y, float r, float g, float b, string faceName, float fontSize, string text)
        {
            DrawnTexts.Add(new KeyValuePair<Point, string>(new Point(x, y), text));
        }
    }
}
