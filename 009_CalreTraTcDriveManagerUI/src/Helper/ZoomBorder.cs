using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.Helper
{
    /// <summary>
    /// A border whose child is zoomed with the mouse wheel (around the pointer) and moved with the left
    /// mouse button; <see cref="Reset"/> shows it unzoomed again.
    /// </summary>
    public class ZoomBorder : Border
    {
        private UIElement child;
        private Point origin;
        private Point start;

        private TranslateTransform Translate => ((TransformGroup)child.RenderTransform).Children.OfType<TranslateTransform>().First();
        private ScaleTransform Scale => ((TransformGroup)child.RenderTransform).Children.OfType<ScaleTransform>().First();

        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                // Transforms and handlers are set only for a new, non-null child.
                if (value != null && value != Child)
                    Initialize(value);
                base.Child = value;
            }
        }

        private void Initialize(UIElement element)
        {
            child = element;
            var group = new TransformGroup();
            group.Children.Add(new ScaleTransform());
            group.Children.Add(new TranslateTransform());
            child.RenderTransform = group;
            // A top-left origin keeps the rendered position equal to local point * scale +
            // translate, which Zoom relies on.
            child.RenderTransformOrigin = new Point(0.0, 0.0);
            MouseWheel += (s, e) => Zoom(e.Delta > 0 ? 0.2 : -0.2, e.GetPosition(child));
            MouseLeftButtonDown += (s, e) =>
            {
                start = e.GetPosition(this);
                origin = new Point(Translate.X, Translate.Y);
                Cursor = Cursors.Hand;
                // The capture keeps MouseMove arriving while the pointer is outside the border.
                child.CaptureMouse();
            };
            MouseLeftButtonUp += (s, e) => { child.ReleaseMouseCapture(); Cursor = Cursors.Arrow; };
            MouseMove += (s, e) =>
            {
                if (child.IsMouseCaptured)
                {
                    // The drag is measured from the press and added to the offset at the press, so
                    // moves do not add up errors.
                    Vector v = start - e.GetPosition(this);
                    Translate.X = origin.X - v.X;
                    Translate.Y = origin.Y - v.Y;
                }
            };
        }

        private void Zoom(double step, Point at)
        {
            // With steps of 0.2 from 1.0 the smallest scale reached is 0.4; zooming in has no
            // upper bound.
            if (child == null || (step < 0 && Scale.ScaleX + step < 0.4))
                return;
            // Keeps the point under the pointer fixed: at.X 100, scale 1.0, offset 0 gives 100; at
            // scale 1.2 the offset becomes -20, and 100 * 1.2 - 20 is again 100.
            double absX = at.X * Scale.ScaleX + Translate.X;
            double absY = at.Y * Scale.ScaleY + Translate.Y;
            Scale.ScaleX += step;
            Scale.ScaleY += step;
            Translate.X = absX - at.X * Scale.ScaleX;
            Translate.Y = absY - at.Y * Scale.ScaleY;
        }

        public void Reset()
        {
            if (child == null)
                return;
            Scale.ScaleX = 1.0;
            Scale.ScaleY = 1.0;
            Translate.X = 0.0;
            Translate.Y = 0.0;
        }
    }
}
