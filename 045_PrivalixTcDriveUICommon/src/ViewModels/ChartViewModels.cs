using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Privalix.TcDriveUICommon.ViewModels
{
    /// <summary>Dash style of a chart line.</summary>
    public enum LineStyle
    {
        /// <summary>
        /// These numbers are how another dash-style enum maps in AddSeries: it converts by number,
        /// not by name. They match System.Drawing.Drawing2D.DashStyle, so DashStyle.Dot (2) becomes
        /// Dot.
        /// </summary>
        Solid = 0,
        Dash = 1,
        Dot = 2,
        DashDot = 3,
        DashDotDot = 4,
        Custom = 5,
    }

    /// <summary>One axis of a coordinate system: title, range, tick interval and value format.</summary>
    public class AxisViewModel : ObservableObject
    {
        private string title;
        private double minimum;
        /// <summary>
        /// The default range is 0..1, so a fresh axis is never empty.
        /// </summary>
        private double maximum = 1;
        private double interval;
        private string valueFormat = "G";
        private bool isLogarithmic;
        private Brush brush;

        public string Title { get { return title; } set { SetProperty(ref title, value); } }
        public double Minimum { get { return minimum; } set { SetProperty(ref minimum, value); } }
        public double Maximum { get { return maximum; } set { SetProperty(ref maximum, value); } }
        public double Interval { get { return interval; } set { SetProperty(ref interval, value); } }
        public string ValueFormat { get { return valueFormat; } set { SetProperty(ref valueFormat, value); } }
        public bool IsLogarithmic { get { return isLogarithmic; } set { SetProperty(ref isLogarithmic, value); } }
        public Brush Brush { get { return brush; } set { SetProperty(ref brush, value); } }
    }

    /// <summary>A coordinate system of a scatter chart: an x and a y axis under one id.</summary>
    public class AxesViewModel : ObservableObject
    {
        /// <summary>
        /// The axes start with the default range 0..1 until SetCartesianXYRange sets their range.
        /// </summary>
        public AxesViewModel(int coordinateId, string xTitle, string yTitle, Brush xBrush, Brush yBrush)
        {
            CoordinateId = coordinateId;
            XAxis = new AxisViewModel { Title = xTitle, Brush = xBrush };
            YAxis = new AxisViewModel { Title = yTitle, Brush = yBrush };
        }

        public int CoordinateId { get; }
        public AxisViewModel XAxis { get; }
        public AxisViewModel YAxis { get; }
    }

    /// <summary>One line of a scatter chart: its points, the coordinate system it is drawn in and its look.</summary>
    public class SeriesViewModel : ObservableObject
    {
        private bool isLegendVisible = true;
        private bool isLineVisible = true;
        private bool isMarkerVisible;
        private Brush lineBrush;
        private Brush markerBrush;
        private double lineThickness = 1;
        private double markerThickness = 1;

        public SeriesViewModel(string legend, double[] xs, double[] ys, int coordinateId, Brush lineBrush, LineStyle lineStyle, double lineThickness)
        {
            Legend = legend;
            // The arrays are kept by reference, not copied. Later changes to them show in the
            // series once the view redraws.
            Xs = xs;
            Ys = ys;
            CoordinateId = coordinateId;
            this.lineBrush = lineBrush;
            LineStyle = lineStyle;
            this.lineThickness = lineThickness;
        }

        public string Legend { get; }
        public double[] Xs { get; }
        public double[] Ys { get; }
        public int CoordinateId { get; }
        public LineStyle LineStyle { get; }
        public bool IsLegendVisible { get { return isLegendVisible; } set { SetProperty(ref isLegendVisible, value); } }
        public bool IsLineVisible { get { return isLineVisible; } set { SetProperty(ref isLineVisible, value); } }
        public bool IsMarkerVisible { get { return isMarkerVisible; } set { SetProperty(ref isMarkerVisible, value); } }
        public Brush LineBrush { get { return lineBrush; } set { SetProperty(ref lineBrush, value); } }
        public Brush MarkerBrush { get { return markerBrush; } set { SetProperty(ref markerBrush, value); } }
        public double LineThickness { get { return lineThickness; } set { SetProperty(ref lineThickness, value); } }
        public double MarkerThickness { get { return markerThickness; } set { SetProperty(ref markerThickness, value); } }
    }

    /// <summary>
    /// A scatter chart: coordinate systems and the series drawn in them. The view redraws on <see cref="ViewRefreshed"/>.
    /// </summary>
    public class ScatterViewModel : ObservableObject
    {
        public ObservableCollection<AxesViewModel> AxesList { get; } = new ObservableCollection<AxesViewModel>();
        public ObservableCollection<SeriesViewModel> SeriesList { get; } = new ObservableCollection<SeriesViewModel>();

        public event EventHandler ViewRefreshed;

        /// <summary>Adds a coordinate system, or replaces the one with the same id.</summary>
        public AxesViewModel AddAxes(int coordinateId, string xTitle, string yTitle, Brush xBrush, Brush yBrush)
        {
            // Replacing removes the old entry and appends the new one, so that coordinate system
            // moves to the end of AxesList. Series refer to it only by id, so they stay attached.
            AxesViewModel old = AxesList.FirstOrDefault(a => a.CoordinateId == coordinateId);
            if (old != null)
                AxesList.Remove(old);
            var axes = new AxesViewModel(coordinateId, xTitle, yTitle, xBrush, yBrush);
            AxesList.Add(axes);
            return axes;
        }

        public SeriesViewModel AddSeries(string legend, double[] xs, double[] ys, int coordinateId, Brush lineBrush, LineStyle lineStyle = LineStyle.Solid, double lineThickness = 1)
        {
            // Null arrays or arrays of unequal length throw. Two empty arrays pass.
            if (xs == null || ys == null || xs.Length != ys.Length)
                throw new ArgumentException("The x and y values of a series must have the same count.");
            var series = new SeriesViewModel(legend, xs, ys, coordinateId, lineBrush, lineStyle, lineThickness);
            SeriesList.Add(series);
            return series;
        }

        /// <summary>Adds a series whose dash style is another enum with the values of <see cref="LineStyle"/>.</summary>
        public SeriesViewModel AddSeries(string legend, double[] xs, double[] ys, int coordinateId, Brush lineBrush, Enum dashStyle, double lineThickness = 1)
            => AddSeries(legend, xs, ys, coordinateId, lineBrush, (LineStyle)Convert.ToInt32(dashStyle), lineThickness);

        /// <summary>Sets the ranges of the axes of a coordinate system.</summary>
        public void SetCartesianXYRange(int coordinateId, double xMin, double xMax, double yMin, double yMax, bool xLogarithmic = false, bool yLogarithmic = false)
        {
            AxesViewModel axes = AxesList.FirstOrDefault(a => a.CoordinateId == coordinateId);
            // An unknown id is ignored silently.
            if (axes == null)
                return;
            // Each setter notifies on its own, so listeners can see half-set ranges. Going from
            // 0..1 to 5..10, the X axis reads 5..1 until Maximum is set.
            axes.XAxis.Minimum = xMin;
            axes.XAxis.Maximum = xMax;
            axes.XAxis.IsLogarithmic = xLogarithmic;
            axes.YAxis.Minimum = yMin;
            axes.YAxis.Maximum = yMax;
            axes.YAxis.IsLogarithmic = yLogarithmic;
        }

        public void Reset()
        {
            // This raises no ViewRefreshed. The view redraws only after RefreshView.
            SeriesList.Clear();
            AxesList.Clear();
        }

        public void RefreshView()
        {
            ViewRefreshed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>An entry of a chart legend: label, colours, line thickness and whether its graph is shown.</summary>
    public class LegendViewModel : ObservableObject
    {
        private string label;
        private Brush labelColor;
        private Brush lineColor;
        private double lineThickness = 1;
        private bool isGraphVisible = true;

        public string Label { get { return label; } set { SetProperty(ref label, value); } }
        public Brush LabelColor { get { return labelColor; } set { SetProperty(ref labelColor, value); } }
        public Brush LineColor { get { return lineColor; } set { SetProperty(ref lineColor, value); } }
        public double LineThickness { get { return lineThickness; } set { SetProperty(ref lineThickness, value); } }
        public bool IsGraphVisible { get { return isGraphVisible; } set { SetProperty(ref isGraphVisible, value); } }
    }
}
