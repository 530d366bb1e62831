// Stand-in for SharpGL (SharpGL.dll): the enumerations of OpenGL modes.
namespace SharpGL.Enumerations
{
    public enum BeginMode : uint
    {
        Points = 0, Lines = 1, LineLoop = 2, LineStrip = 3, Triangles = 4, TriangleStrip = 5, TriangleFan = 6, Quads = 7, QuadStrip = 8, Polygon = 9
    }

    public enum DrawMode : uint
    {
        Points = 0, Lines = 1, LineLoop = 2, LineStrip = 3, Triangles = 4, TriangleStrip = 5, TriangleFan = 6, Quads = 7, QuadStrip = 8, Polygon = 9
    }

    public enum MatrixMode : uint
    {
        Modelview = 0x1700, Projection = 0x1701, Texture = 0x1702
    }
}
