/*
 * Turns two equal-length data vectors into WPF point collections and ellipse geometries for a
 * characteristic curve, drawn in a box of diagramWidth by diagramHeight pixels with the y
 * direction flipped so larger values sit higher. RefreshPlot checks the data and the size, asks
 * the virtual detectDataRange for the value range, lets the virtual FillPoints build the curve,
 * then draws both axes with optional arrowheads and raises change notifications. The two
 * subclasses override these steps: one draws a third-order polynomial fit over dots for the raw
 * samples, the other draws a caller-supplied function plus one red marker point. setData and
 * setDiagramSize only store values, while the matching properties redraw when SetProperty reports
 * a change. DataSheetDataHelper formats unit types into bracketed symbol strings.
 */
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Vector = Privalix.TcDriveCommon.LinAlg.Vector;

namespace CalreTra.TcDriveManagerUI.Helper
{
    public class BaseCharacteristicDiagram : ObservableObject
    {
        #region Local member
        /// <summary>
        /// Raw samples: point i is (xRawData[i], yRawData[i]), so both vectors must hold the same
        /// number of values; RefreshPlot draws nothing otherwise.
        /// </summary>
        protected Vector xRawData;
        protected Vector yRawData;
        /// <summary>
        /// Default plot area in pixels; every scaled coordinate lies between 0 and these sizes when
        /// the value lies inside the detected range.
        /// </summary>
        protected double diagramWidth = 300;
        protected double diagramHeight = 150;
        protected bool bShowArrows = true;
        /// <summary>
        /// Read by the subclasses, which then insert 19 extra curve points between neighbouring
        /// samples.
        /// </summary>
        protected bool bIncreaseResolution = true;
        #endregion
        #region C'tor
        public BaseCharacteristicDiagram()
        {
            // Empty collections exist from the start, so Clone and InvertDiagram, which work on
            // these objects, have something to copy or transform before the first RefreshPlot.
            Points = new PointCollection();
            XAxisPoints = new PointCollection();
            YAxisPoints = new PointCollection();
            Scatters = new GeometryGroup();
            DataTableVisible = true;
        }
        public BaseCharacteristicDiagram(double width, double height)
            : this()
        {
            diagramWidth = width;
            diagramHeight = height;
        }
        public BaseCharacteristicDiagram(Vector x, Vector y, bool bShowArrows = true)
            : this()
        {
            // Only stores the vectors; nothing is drawn until RefreshPlot runs.
            setData(x, y);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Assigns the fields directly, with no change notification and no redraw, unlike the
        /// XRawData and YRawData setters; InvertDiagram relies on this so that it does not replot
        /// halfway through swapping.
        /// </summary>
        public void setData(Vector x, Vector y)
        {
            xRawData = x;
            yRawData = y;
        }

        /// <summary>
        /// Same as setData: no notification and no redraw, so the caller has to refresh or raise
        /// the notifications itself.
        /// </summary>
        public void setDiagramSize(double width, double height)
        {
            diagramWidth = width;
            diagramHeight = height;
        }

        #region Units
        /// <summary>
        /// InvertDiagram swaps the two items together with the data, so Item1 belongs to the x data
        /// and Item2 to the y data.
        /// </summary>
        public Tuple<string, string> Units { get; protected set; }

        public void setUnit(Tuple<string, string> unit)
        {
            Units = unit;
        }
        public bool DataTableVisible { get; set; }
        #endregion //Units
        #endregion //Methods
        #region Public properties
        public Vector XRawData
        {
            get { return xRawData; }
            set
            {
                // RefreshPlot runs only when SetProperty reports a change, so assigning the value
                // already held does not rebuild the plot.
                if (SetProperty(ref xRawData, value))
                {
                    RefreshPlot();
                }
            }
        }
        public Vector YRawData
        {
            get { return yRawData; }
            set
            {
                if (SetProperty(ref yRawData, value))
                {
                    RefreshPlot();
                }
            }
        }
        public double DiagramWidth
        {
            get { return diagramWidth; }
            set
            {
                if (SetProperty(ref diagramWidth, value))
                {
                    RefreshPlot();
                }
            }
        }
        public double DiagramHeight
        {
            get { return diagramHeight; }
            set
            {
                if (SetProperty(ref diagramHeight, value))
                {
                    RefreshPlot();
                }
            }
        }
        public bool ShowArrows
        {
            get { return bShowArrows; }
            set
            {
                if (SetProperty(ref bShowArrows, value))
                {
                    RefreshPlot();
                }
            }
        }
        public bool IncreaseResolution
        {
            get { return bIncreaseResolution; }
            set
            {
                // No redraw here; the new value is used on the next RefreshPlot.
                SetProperty(ref bIncreaseResolution, value);
            }
        }

        /// <summary>
        /// Curve in pixel coordinates, filled by FillPoints; RefreshPlot replaces the whole
        /// collection each time rather than clearing it.
        /// </summary>
        public PointCollection Points { get; protected set; }
        public PointCollection XAxisPoints { get; protected set; }
        public PointCollection YAxisPoints { get; protected set; }

        /// <summary>
        /// Raw data points
        /// </summary>
        protected void SetScatter(double xmin, double xmax, double ymin, double ymax)
        {
            // A new group is built on each call, and the explicit notification below is needed
            // because the protected setter does not raise one.
            Scatters = new GeometryGroup();

            for (int i = 0; i < xRawData.Size; ++i)
            {
                double x = xRawData[i];
                double y = yRawData[i];
                double ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                double ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                // Each raw sample is shown as a dot with a radius of 2 pixels, centred on the
                // sample's scaled position.
                Scatters.Children.Add(new EllipseGeometry(new Point(ptX, ptY), 2, 2));
            }
            RaisePropertyChanged("Scatters");
        }

        public GeometryGroup Scatters { get; protected set; }

        /// <summary>
        /// Scale x-value to the dimension of control in pixels
        /// </summary>
        protected double scaleXValueToDiagramWidth(double x, double xmin, double xmax)
        {
            // Linear map from [xmin, xmax] onto [0, diagramWidth]; with width 300, range 0..100
            // and x = 25 the result is 0.25 * 300 = 75. A zero span would divide by zero, which
            // RefreshPlot rules out before calling.
            return ((x - xmin) / (xmax - xmin)) * (diagramWidth);
        }

        /// <summary>
        /// Scale y-value to the dimension of control in pixels
        /// </summary>
        protected double scaleYValueToDiagramHeight(double y, double ymin, double ymax)
        {
            // The result is subtracted from the height because pixel rows grow downward: ymin maps
            // to the bottom row and ymax to row 0. With height 150, range 0..10 and y = 4 the
            // result is 150 - 60 = 90.
            return diagramHeight - ((y - ymin) / (ymax - ymin)) * diagramHeight;
        }
        public bool PlotVisible { get; set; }
        #endregion
        #region Other methods
        public void RefreshPlot()
        {
            // Bails out without touching the existing collections when either vector is null or
            // empty, the lengths differ, or the plot area has no size.
            if (xRawData != null && xRawData.Count() > 0 &&
                yRawData != null && yRawData.Count() > 0 &&
                xRawData.Count() == yRawData.Count()
                && this.diagramWidth > double.Epsilon
                && this.diagramHeight > double.Epsilon)
            {
                double xmin = 0;
                double xmax = 0;
                double ymin = 0;
                double ymax = 0;
                detectDataRange(ref xmin, ref xmax, ref ymin, ref ymax);
                // A zero x or y span would make the scaling divide by zero, so in that case
                // nothing is rebuilt.
                if (xmax - xmin > double.Epsilon
                    && ymax - ymin > double.Epsilon)
                {
                    Points = new PointCollection();
                    FillPoints(xmin, xmax, ymin, ymax);

                    XAxisPoints = new PointCollection();
                    // The x axis runs at the height of y = 0, from the left edge (xmin always maps
                    // to 0) to the right edge; with ymin 0 and height 150 that is row 150, the
                    // bottom edge.
                    double ptX = scaleXValueToDiagramWidth(xmin, xmin, xmax);
                    double ptY = scaleYValueToDiagramHeight(0, ymin, ymax);
                    XAxisPoints.Add(new Point(ptX, ptY));
                    ptX = diagramWidth;
                    XAxisPoints.Add(new Point(ptX, ptY));

                    YAxisPoints = new PointCollection();
                    // The y axis stands at x = 0 and rises from the row of y = 0 to row 0, where
                    // ymax maps.
                    ptX = scaleXValueToDiagramWidth(0, xmin, xmax);
                    ptY = scaleYValueToDiagramHeight(0, ymin, ymax);
                    YAxisPoints.Add(new Point(ptX, ptY));
                    ptY = scaleYValueToDiagramHeight(ymax, ymin, ymax);
                    YAxisPoints.Add(new Point(ptX, ptY));

                    if (bShowArrows)
                    {
                        // Arrowhead size is 5 % of the x axis row, used for both directions: an
                        // axis on row 150 gives 7.5 pixels, and an axis on row 0 gives no head at
                        // all.
                        double deltaX = XAxisPoints[1].Y * 0.05;
                        double deltaY = XAxisPoints[1].Y * 0.05;
                        // Back-diagonal up, tip, back-diagonal down, tip: the polyline returns to
                        // the tip after each stroke so the two strokes form a head pointing right.
                        XAxisPoints.Add(new Point(XAxisPoints[1].X - deltaX, XAxisPoints[1].Y - deltaY));
                        XAxisPoints.Add(new Point(XAxisPoints[1].X, XAxisPoints[1].Y));
                        XAxisPoints.Add(new Point(XAxisPoints[1].X - deltaX, XAxisPoints[1].Y + deltaY));
                        XAxisPoints.Add(new Point(XAxisPoints[1].X, XAxisPoints[1].Y));

                        // Same pattern for the y axis with the offsets turned, giving a head at
                        // the top end that points upward.
                        YAxisPoints.Add(new Point(YAxisPoints[1].X + deltaY, YAxisPoints[1].Y + deltaX));
                        YAxisPoints.Add(new Point(YAxisPoints[1].X, YAxisPoints[1].Y));
                        YAxisPoints.Add(new Point(YAxisPoints[1].X - deltaY, YAxisPoints[1].Y + deltaX));
                        YAxisPoints.Add(new Point(YAxisPoints[1].X, YAxisPoints[1].Y));
                    }

                    // These setters are protected and silent, so bindings only see the new
                    // collections through these explicit notifications.
                    RaisePropertyChanged("Points");
                    RaisePropertyChanged("XAxisPoints");
                    RaisePropertyChanged("YAxisPoints");
                }
            }
        }
        #endregion
        #region Protected methods
        protected virtual void detectDataRange(ref double xmin, ref double xmax, ref double ymin, ref double ymax)
        {
            // A positive minimum is moved to 0 so the range starts at the origin and both axes
            // fall inside the box; a negative minimum is kept. Data 5..50 gives 0..50, data -3..50
            // stays -3..50.
            xmin = xRawData.Min();
            if (xmin > double.Epsilon)
            {
                //make a defined zero line
                xmin = 0;
            }
            xmax = xRawData.Max();
            ymin = yRawData.Min();
            if (ymin > double.Epsilon)
            {
                //make a defined zero line
                ymin = 0;
            }
            ymax = yRawData.Max();
        }

        /// <summary>
        /// Base curve: one point per raw sample with straight segments between them and no dots.
        /// </summary>
        protected virtual void FillPoints(double xmin, double xmax, double ymin, double ymax)
        {
            for (int i = 0; i < xRawData.Size; ++i)
            {
                double x = xRawData[i];
                double y = yRawData[i];
                double ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                double ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                Points.Add(new Point(ptX, ptY));
            }
        }
        #endregion

        #region Service methods
        /// <summary>
        /// Swaps the axes in place instead of replotting: sizes, data and units are exchanged, then
        /// every existing pixel point (x, y) becomes (newWidth - y, newHeight - x). With an old 300
        /// by 150 box, (75, 90) becomes (60, 225) in the new 150 by 300 box, so the old height
        /// above the bottom turns into the new x and the old x turns into the new height above the
        /// bottom.
        /// </summary>
        public virtual void InvertDiagram()
        {
            setDiagramSize(DiagramHeight, DiagramWidth);
            setData(YRawData, XRawData);
            if (Units != null)
            {
                setUnit(new Tuple<string, string>(Units.Item2, Units.Item1));
            }
            if (Points != null)
            {
                for (int i = 0; i < Points.Count; ++i)
                {
                    Points[i] = new Point(DiagramWidth - Points[i].Y, DiagramHeight - Points[i].X);
                }
            }
            if (XAxisPoints != null)
            {
                for (int i = 0; i < XAxisPoints.Count; ++i)
                {
                    XAxisPoints[i] = new Point(DiagramWidth - XAxisPoints[i].Y, DiagramHeight - XAxisPoints[i].X);
                }
            }
            if (YAxisPoints != null)
            {
                for (int i = 0; i < YAxisPoints.Count; ++i)
                {
                    YAxisPoints[i] = new Point(DiagramWidth - YAxisPoints[i].Y, DiagramHeight - YAxisPoints[i].X);
                }
            }

            if (Scatters != null && Scatters.Children != null)
            {
                for (int i = 0; i < Scatters.Children.Count; ++i)
                {
                    EllipseGeometry e = (Scatters.Children[i] as EllipseGeometry);

                    // Radii are exchanged to match the swapped axes; the dots built by SetScatter
                    // are round, so their shape stays the same.
                    Scatters.Children[i] = new EllipseGeometry(new Point(DiagramWidth - e.Center.Y, DiagramHeight - e.Center.X), e.RadiusY, e.RadiusX);
                }
            }

            // The size and data were changed through the silent setters, so every affected
            // property is announced here in one go.
            RaisePropertyChanged("DiagramWidth");
            RaisePropertyChanged("DiagramHeight");
            RaisePropertyChanged("Points");
            RaisePropertyChanged("XAxisPoints");
            RaisePropertyChanged("YAxisPoints");
            RaisePropertyChanged("Scatters");
        }

        
        /// <summary>
        /// The data vectors and Units are assigned as they are, while the WPF collections and
        /// geometry are copied with Clone, so editing the points of one diagram does not change the
        /// other.
        /// </summary>
        public virtual BaseCharacteristicDiagram Clone()
        {
            return new BaseCharacteristicDiagram()
            {
                Units = this.Units,
                DataTableVisible = this.DataTableVisible,
                xRawData = this.xRawData,
                yRawData = this.yRawData,
                diagramWidth = this.diagramWidth,
                diagramHeight = this.diagramHeight,
                bIncreaseResolution = this.bIncreaseResolution,
                bShowArrows = this.bShowArrows,
                Points = this.Points.Clone(),
                XAxisPoints = this.XAxisPoints.Clone(),
                YAxisPoints = this.YAxisPoints.Clone(),
                Scatters = this.Scatters.Clone(),
                PlotVisible = this.PlotVisible
            };
        }
        #endregion

    }

    /// <summary>
    /// Plots a third-order polynomial fitted to the raw samples, evaluated at each sample and
    /// optionally between them, with the raw samples drawn as dots.
    /// </summary>
    public class PolyFitCharacteristicDiagram : BaseCharacteristicDiagram
    {
        #region Local member
        /// <summary>
        /// When true, the fit gets an extra (0, 0) sample and the curve is drawn starting at the
        /// origin.
        /// </summary>
        bool bPolynomFromOriginOfCoordinate = true;
        #endregion

        #region C'tor
        public PolyFitCharacteristicDiagram(Vector x, Vector y, bool bShowArrows = true)
            :base(x, y, bShowArrows)
        {
        }
        public PolyFitCharacteristicDiagram()
            : this(null, null, true)
        {
        }
        /// <summary>
        /// Copies the plot state of any diagram; Scatters stays the empty group made by the base
        /// constructor, and the fit options keep their defaults.
        /// </summary>
        public PolyFitCharacteristicDiagram(BaseCharacteristicDiagram diagram)
            :this()
        {
            Units = diagram.Units;
            DataTableVisible = diagram.DataTableVisible;
            xRawData = diagram.XRawData;
            yRawData = diagram.YRawData;
            diagramWidth = diagram.DiagramWidth;
            diagramHeight = diagram.DiagramHeight;
            bShowArrows = diagram.ShowArrows;
            Points = diagram.Points.Clone();
            XAxisPoints = diagram.XAxisPoints.Clone();
            YAxisPoints = diagram.YAxisPoints.Clone();
            PlotVisible = diagram.PlotVisible;
        }
        #endregion

        #region Public properties
        public bool PolynomFromOriginOfCoordinate
        {
            get
            {
                return bPolynomFromOriginOfCoordinate;
            }
            set
            {
                // Changing this does not replot; it applies on the next RefreshPlot.
                SetProperty(ref bPolynomFromOriginOfCoordinate, value);
            }
        }
        #endregion

        #region Methods
        protected override void FillPoints(double xmin, double xmax, double ymin, double ymax)
        {
            // A fit needs at least two samples, so with fewer nothing is added, not even the dots.
            if (xRawData == null
                || yRawData == null
                || xRawData.Count() != yRawData.Count()
                || xRawData.Count() <= 1)
            {
                return;
            }


            double[] xArray = null;
            double[] yArray = null;
            if (PolynomFromOriginOfCoordinate)
            {
                // If the first x is not already within 0.0001 of zero, both arrays are made one
                // longer with the raw data copied from index 1, leaving index 0 at the default
                // 0.0. For x {1, 2, 3} and y {5, 8, 9} the fit receives {0, 1, 2, 3} and {0, 5, 8,
                // 9}.
                if(Math.Abs(xRawData[0]) > 0.0001)
                {
                    xArray = new double[xRawData.Size + 1];
                    Array.Copy(xRawData.ToArray(), 0, xArray, 1, xRawData.Size);

                    yArray = new double[yRawData.Size + 1];
                    Array.Copy(yRawData.ToArray(), 0, yArray, 1, yRawData.Size);
                }
                else
                {
                    xArray = xRawData.ToArray();
                    yArray = yRawData.ToArray();
                }
            }
            else
            {
                xArray = xRawData.ToArray();
                yArray = yRawData.ToArray();
            }
            // The null-conditional access leaves pol null when the utility returns no result, in
            // which case only the dots are drawn.
            Polynome pol = TcDriveManagerLib.DMUtil.GetPolynome3OrderVerifyResult(xArray, yArray)?.Polynome3Degree;
            if (PolynomFromOriginOfCoordinate)
            {
                if (pol != null)
                {
                    // These are local copies of the parameters, so forcing them to 0 affects only
                    // the scaling of this curve and its dots, not the axes RefreshPlot draws.
                    xmin = 0;
                    ymin = 0;
                    //add zero point
                    double x = 0;
                    double y = 0;
                    double ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                    double ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                    Points.Add(new Point(ptX, ptY));

                    if (bIncreaseResolution)
                    {
                        // Fills the gap from the origin to the first sample with 19 evenly spaced
                        // points: a first x of 10 gives steps of 0.5, so 0.5 through 9.5; the
                        // sample itself is added by the loop below.
                        double deltaX = xRawData[0] / 20;
                        for (int j = 1; j < 20; ++j)
                        {
                            x = deltaX * j;
                            y = pol.eval(x);
                            ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                            ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                            Points.Add(new Point(ptX, ptY));
                        }
                    }
                }
            }

            if (pol != null)
            {
                for (int i = 0; i < xRawData.Size; ++i)
                {
                    double x = xRawData[i];
                    // Each sample is plotted at the fitted value, not at its measured y, which
                    // only appears as a dot from SetScatter.
                    double y = pol.eval(x);
                    double ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                    double ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                    Points.Add(new Point(ptX, ptY));

                    if (bIncreaseResolution && i < xRawData.Size-1)
                    {
                        // Adds 19 evenly spaced fitted points between this sample and the next:
                        // from x = 2 to 3 the step is 0.05, giving 2.05 through 2.95; the last
                        // sample has no following gap.
                        double deltaX = (xRawData[i + 1] - xRawData[i]) / 20;
                        for (int j = 1; j < 20; ++j)
                        {
                            x = xRawData[i] + deltaX * j;
                            y = pol.eval(x);
                            ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                            ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                            Points.Add(new Point(ptX, ptY));
                        }
                    }
                }
            }
            // Runs whether or not a fit was found, so the raw dots are drawn either way.
            SetScatter(xmin, xmax, ymin, ymax);
        }

        /// <summary>
        /// The fit options are copied through their properties, so the copy keeps the same shape of
        /// curve on its next refresh.
        /// </summary>
        public override BaseCharacteristicDiagram Clone()
        {
            return new PolyFitCharacteristicDiagram()
            {
                Units = this.Units,
                DataTableVisible = this.DataTableVisible,
                xRawData = this.xRawData,
                yRawData = this.yRawData,
                diagramWidth = this.diagramWidth,
                diagramHeight = this.diagramHeight,
                bIncreaseResolution = this.bIncreaseResolution,
                bShowArrows = this.bShowArrows,
                PolynomFromOriginOfCoordinate = this.bPolynomFromOriginOfCoordinate,
                IncreaseResolution = this.bIncreaseResolution,
                Points = this.Points.Clone(),
                XAxisPoints = this.XAxisPoints.Clone(),
                YAxisPoints = this.YAxisPoints.Clone(),
                PlotVisible = this.PlotVisible,
                Scatters = this.Scatters.Clone()
            };
        }
        #endregion
    }

    /// <summary>
    /// Plots a function supplied as a delegate, evaluated at the raw x values, plus an optional red
    /// marker point with guide lines to both axes.
    /// </summary>
    public class IndividualFitCharacteristicDiagram : BaseCharacteristicDiagram
    {
        #region Delegates
        public delegate double Function(double x);
        #endregion

        #region Local member
        /// <summary>
        /// Marker in data units, Item1 being x and Item2 being y; null means no marker.
        /// </summary>
        protected Tuple<double, double> rawDataRedMarker = null;
        #endregion

        #region C'tor
        public IndividualFitCharacteristicDiagram(Vector x, Vector y, bool bShowArrows = true)
            : base(x, y, bShowArrows)
        {
            this.Scatters = new GeometryGroup();
        }
        public IndividualFitCharacteristicDiagram()
            : this(null, null, true)
        {
            this.Scatters = new GeometryGroup();
        }
        public IndividualFitCharacteristicDiagram(BaseCharacteristicDiagram diagram)
            :this()
        {
            Units = diagram.Units;
            DataTableVisible = diagram.DataTableVisible;
            xRawData = diagram.XRawData;
            yRawData = diagram.YRawData;
            diagramWidth = diagram.DiagramWidth;
            diagramHeight = diagram.DiagramHeight;
            bShowArrows = diagram.ShowArrows;
            Points = diagram.Points.Clone();
            XAxisPoints = diagram.XAxisPoints.Clone();
            YAxisPoints = diagram.YAxisPoints.Clone();
            PlotVisible = diagram.PlotVisible;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// FillPoints calls ValidateFunction without a null check and then MyFunction, so both
        /// delegates have to be assigned before RefreshPlot reaches it.
        /// </summary>
        public Function MyFunction { get; set; }
        public delegate Boolean CheckFunction();
        public CheckFunction ValidateFunction { get; set; }

        /// <summary>
        /// Stored without a redraw; the marker takes part in the range and drawing on the next
        /// RefreshPlot.
        /// </summary>
        public void SetRedMarkers(Tuple<double, double> rawDataRedMarker)
        {
            this.rawDataRedMarker = rawDataRedMarker;
        }
        /// <summary>
        /// Define the position of a red arrow indication of the selecte point.
        /// </summary>
        public PointCollection RedMarkers { get; protected set; }
        /// <summary>
        /// Only one point in red that indicates the selecte point.
        /// </summary>
        public GeometryGroup RedScatter { get; protected set; }
        /// <summary>
        /// It is specific for a legend of RedScatter.
        /// </summary>
        public string RedScatterLegend { get; set; }
        #endregion

        #region Methods
        #region Methods - overrides
        /// <summary>
        /// Widens the base range so the marker always lies inside the box: a base range x 0..50, y
        /// 0..10 with marker (60, -2) becomes x 0..60, y -2..10.
        /// </summary>
        protected override void detectDataRange(ref double xmin, ref double xmax, ref double ymin, ref double ymax)
        {
            base.detectDataRange(ref xmin, ref xmax, ref ymin, ref ymax);
            if (rawDataRedMarker != null)
            {
                if (xmin > rawDataRedMarker.Item1)
                {
                    xmin = rawDataRedMarker.Item1;
                }
                if (xmax < rawDataRedMarker.Item1)
                {
                    xmax = rawDataRedMarker.Item1;
                }

                if (ymin > rawDataRedMarker.Item2)
                {
                    ymin = rawDataRedMarker.Item2;
                }
                if (ymax < rawDataRedMarker.Item2)
                {
                    ymax = rawDataRedMarker.Item2;
                }
            }

        }
        protected override void FillPoints(double xmin, double xmax, double ymin, double ymax)
        {
            // When validation fails, no curve and no dots are drawn, but the red marker below is
            // still built.
            if (ValidateFunction.Invoke())
            {
                for (int i = 0; i < xRawData.Size; ++i)
                {
                    double x = xRawData[i];
                    double y = MyFunction(x);
                    double ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                    double ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                    Points.Add(new Point(ptX, ptY));

                    if (bIncreaseResolution && i < xRawData.Size - 1)
                    {
                        // Same subdivision as the polynomial diagram: 19 function values between
                        // neighbouring samples, none after the last one.
                        double deltaX = (xRawData[i + 1] - xRawData[i]) / 20;
                        for (int j = 1; j < 20; ++j)
                        {
                            x = xRawData[i] + deltaX * j;
                            y = MyFunction(x);
                            ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                            ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                            Points.Add(new Point(ptX, ptY));
                        }
                    }
                }
                SetScatter(xmin, xmax, ymin, ymax);
            }

            // Rebuilt on every call, so a marker that was cleared disappears on the next refresh.
            RedMarkers = new PointCollection();
            RedScatter = new GeometryGroup();
            if (rawDataRedMarker != null)
            {
                // Three guide points: from (0, y) on the y axis across to the marker (x, y), then
                // down to (x, 0) on the x axis. A marker (40, 6) gives the path (0, 6), (40, 6),
                // (40, 0).
                double x = 0;
                double y = rawDataRedMarker.Item2;
                double ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                double ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                RedMarkers.Add(new Point(ptX, ptY));

                x = rawDataRedMarker.Item1;
                y = rawDataRedMarker.Item2;
                ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                RedMarkers.Add(new Point(ptX, ptY));

                x = rawDataRedMarker.Item1;
                y = 0;
                ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                RedMarkers.Add(new Point(ptX, ptY));

                x = rawDataRedMarker.Item1;
                y = rawDataRedMarker.Item2;
                ptX = scaleXValueToDiagramWidth(x, xmin, xmax);
                ptY = scaleYValueToDiagramHeight(y, ymin, ymax);
                // A single red dot of radius 2 pixels centred on the marker.
                RedScatter.Children.Add(new EllipseGeometry(new Point(ptX, ptY), 2, 2));
            }
            // The legend text is announced together with the red geometry so the legend refreshes
            // at the same time.
            RaisePropertyChanged("RedScatter");
            RaisePropertyChanged("RedMarkers");
            RaisePropertyChanged("RedScatterLegend");
        }

        /// <summary>
        /// The delegates and the marker are carried over; RedMarkers and RedScatter are null until
        /// FillPoints has run once, hence the null-conditional Clone calls.
        /// </summary>
        public override BaseCharacteristicDiagram Clone()
        {
            return new IndividualFitCharacteristicDiagram()
            {
                Units = this.Units,
                DataTableVisible = this.DataTableVisible,
                xRawData = this.xRawData,
                yRawData = this.yRawData,
                diagramWidth = this.diagramWidth,
                diagramHeight = this.diagramHeight,
                bIncreaseResolution = this.bIncreaseResolution,
                bShowArrows = this.bShowArrows,
                IncreaseResolution = this.bIncreaseResolution,
                Points = this.Points.Clone(),
                XAxisPoints = this.XAxisPoints.Clone(),
                YAxisPoints = this.YAxisPoints.Clone(),
                PlotVisible = this.PlotVisible,
                Scatters = this.Scatters.Clone(),
                MyFunction = this.MyFunction,
                ValidateFunction = this.ValidateFunction,
                rawDataRedMarker = this.rawDataRedMarker,
                RedMarkers = this.RedMarkers?.Clone(),
                RedScatter = this.RedScatter?.Clone(),
                RedScatterLegend = this.RedScatterLegend,
            };
        }
        #endregion // Methods - overrides
        #endregion
    }

    #region DataSheetData
    /// <summary>
    ///  A helper class related to DataSheetData. 
    /// </summary>
    public class DataSheetDataHelper
    {
        /// <summary>
        /// Calculate the units of the display value in SI base Unit with an '[]' wrapper.
        /// </summary>
        /// <param name="unitSiNumerator">The unit in SI of a Data sheet value in the numerator.</param>
        /// <param name="unitSiDenominator">The unit in SI of a Data sheet value in the denominator.</param>
        public static string GetDisplayUnitInSymbol(DataSheetDataUnitType unitSiNumerator, DataSheetDataUnitType unitSiDenominator)
        {
            // The result stays empty when neither part yields a symbol.
            string symbol = string.Empty;

            string strNumerator = "";
            string strDenominator = "";

            // The none type counts as an absent part.
            if (unitSiNumerator != DataSheetDataUnitType.none)
            {
                strNumerator = GetUnitSymbol(unitSiNumerator);
            }
            if (unitSiDenominator != DataSheetDataUnitType.none)
            {
                strDenominator = GetUnitSymbol(unitSiDenominator);
            }
            // Both parts give "[A/s]", only a denominator gives "[1/s]", only a numerator gives
            // "[V]", and neither gives an empty string.
            if (string.IsNullOrEmpty(strNumerator))
            {
                if (!string.IsNullOrEmpty(strDenominator))
                {
                    symbol = string.Format("[1/{0}]", strDenominator);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(strDenominator))
                {
                    symbol = string.Format("[{0}]", strNumerator);
                }
                else
                {
                    symbol = string.Format("[{0}/{1}]", strNumerator, strDenominator);
                }
            }
            return symbol;
        }

        private static string GetUnitSymbol(DataSheetDataUnitType dsUnitType)
        {
            switch (dsUnitType)
            {
                case DataSheetDataUnitType.ampere: return "A";
                case DataSheetDataUnitType.volt: return "V";
                case DataSheetDataUnitType.second: return "s";
                case DataSheetDataUnitType.newtonmetre: return "Nm";
                case DataSheetDataUnitType.revolutionsminuterpm: return "rpm";
                case DataSheetDataUnitType.ohm: return "Ω";
                case DataSheetDataUnitType.henry: return "H";
                case DataSheetDataUnitType.hertz: return "Hz";
                case DataSheetDataUnitType.degreeangle: return "°";
                case DataSheetDataUnitType.minutetime: return "min";
                case DataSheetDataUnitType.degreeCelsius: return "°C";
                case DataSheetDataUnitType.watt: return "W";
                case DataSheetDataUnitType.meterpersquaresecond: return "m/s²";
                case DataSheetDataUnitType.newton: return "N";
                case DataSheetDataUnitType.momentofinertia: return "kg·m²";
                case DataSheetDataUnitType.kilogram: return "kg";
                case DataSheetDataUnitType.metre: return "m";
                case DataSheetDataUnitType.velocitymetresecond: return "m/s";
                default:
                    // Unit types without a listed symbol fall back to their enum member name.
                    return dsUnitType.ToString();
            }
        }

    }
    #endregion
}
