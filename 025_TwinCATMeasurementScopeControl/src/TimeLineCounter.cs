using System.Windows;
using System.Windows.Media;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// The tick marks under the time line: one long tick per time label of the time line's view model
    /// (its LabelAmount), with four short ticks between two labels.
    /// </summary>
    public class TimeLineCounter : FrameworkElement
    {
        private static readonly Pen TickPen = new Pen(Brushes.WhiteSmoke, 1);

        public TimeLineCounter()
        {
            MinHeight = 12;
            DataContextChanged += (s, e) => InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            int labels = DataContext is TimeLineVM vm && vm.LabelAmount > 1 ? vm.LabelAmount : 2;
            int ticks = (labels - 1) * 5;
            for (int i = 0; i <= ticks; i++)
            {
                double x = ActualWidth * i / ticks;
                double length = i % 5 == 0 ? ActualHeight : ActualHeight / 2;
                dc.DrawLine(TickPen, new Point(x, ActualHeight - length), new Point(x, ActualHeight));
            }
        }
    }
}
