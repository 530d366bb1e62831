// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the visibility, image and cursor types and the point lists and dot shapes of plotted curves that the drive manager's
// view models (009) hold in fields or read. They keep what they are given; nothing is drawn and no cursor is shown.
namespace System.Windows
{
    public enum Visibility
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2,
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Not freezable here: Mono's WindowsBase cannot freeze (its Freeze throws).</summary>
    public abstract class Animatable : Freezable
    {
        protected override bool FreezeCore(bool isChecking) => false;
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource : Animation.Animatable { }

    public abstract class Geometry : Animation.Animatable { }

    /// <summary>A dot of a plotted curve: its centre and radii.</summary>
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
        protected override Freezable CreateInstanceCore() => new EllipseGeometry(Center, RadiusX, RadiusY);
    }

    public sealed class GeometryCollection : System.Collections.ObjectModel.Collection<Geometry> { }

    public sealed class GeometryGroup : Geometry
    {
        public GeometryCollection Children { get; set; } = new GeometryCollection();
        protected override Freezable CreateInstanceCore() => new GeometryGroup();
    }

    /// <summary>The points of a plotted curve, kept in order.</summary>
    public sealed class PointCollection : System.Collections.ObjectModel.Collection<Point>
    {
        public PointCollection Clone()
        {
            var clone = new PointCollection();
            foreach (Point point in this)
                clone.Add(point);
            return clone;
        }
    }
}
