// Stand-in for WPF's PresentationCore at run time under Mono (see WpfTypes.cs): the types that the drive manager's
// page view models (009) hold in fields, and the drawing types that the picture base (045 PictureDbBase) builds its
// placeholder picture from. They keep what they are given; nothing is drawn.
namespace System.Windows
{
    public enum TextAlignment { Left = 0, Right = 1, Center = 2, Justify = 3 }
}

namespace System.Windows.Media
{
    /// <summary>The points of a characteristic curve that a page hands to its view.</summary>
    public sealed class PointCollection : System.Collections.Generic.IEnumerable<Point>
    {
        private readonly System.Collections.Generic.List<Point> points = new System.Collections.Generic.List<Point>();

        public int Count => points.Count;

        public Point this[int index] { get { return points[index]; } set { points[index] = value; } }

        public void Add(Point point) => points.Add(point);

        public void Insert(int index, Point point) => points.Insert(index, point);

        public void Clear() => points.Clear();

        public System.Collections.Generic.IEnumerator<Point> GetEnumerator() => points.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => points.GetEnumerator();
    }

    /// <summary>The geometries of a group (the scatter points of a characteristic diagram).</summary>
    public sealed class GeometryCollection : System.Collections.Generic.IEnumerable<Geometry>
    {
        private readonly System.Collections.Generic.List<Geometry> items = new System.Collections.Generic.List<Geometry>();

        public int Count => items.Count;

        public Geometry this[int index] { get { return items[index]; } set { items[index] = value; } }

        public void Add(Geometry geometry) => items.Add(geometry);

        public void Clear() => items.Clear();

        public System.Collections.Generic.IEnumerator<Geometry> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public sealed class GeometryGroup : Geometry
    {
        public GeometryCollection Children { get; set; } = new GeometryCollection();
    }

    public sealed class EllipseGeometry : Geometry
    {
        public EllipseGeometry(Point center, double radiusX, double radiusY)
        {
            Center = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
        }

        public Point Center { get; set; }

        public double RadiusX { get; set; }

        public double RadiusY { get; set; }
    }

    public abstract class Drawing { }

    public abstract class Geometry { }

    public sealed class RectangleGeometry : Geometry
    {
        public RectangleGeometry(Rect rect)
        {
            Rect = rect;
        }

        public Rect Rect { get; set; }
    }

    public sealed class Pen
    {
        public Brush Brush { get; set; }

        public double Thickness { get; set; }
    }

    public sealed class GeometryDrawing : Drawing
    {
        public GeometryDrawing(Brush brush, Pen pen, Geometry geometry)
        {
            Brush = brush;
            Pen = pen;
            Geometry = geometry;
        }

        public Brush Brush { get; set; }

        public Pen Pen { get; set; }

        public Geometry Geometry { get; set; }
    }

    public sealed class DrawingImage : ImageSource
    {
        public DrawingImage(Drawing drawing)
        {
            Drawing = drawing;
        }

        public Drawing Drawing { get; set; }

        protected override Freezable CreateInstanceCore() => new DrawingImage(Drawing);
    }
}
