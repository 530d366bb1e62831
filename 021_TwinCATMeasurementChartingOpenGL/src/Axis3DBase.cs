using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    /// <summary>
    /// Base of the axes of a 3D chart: the connected range of its graphs, the display range that
    /// the scale mode makes of it, the divisions that fit the displayed length, the tick labels and
    /// title, and the grid settings. A renderer derives from it and draws the axis.
    /// </summary>
    public abstract class Axis3DBase : I3DAxis
    {
        private readonly List<I3DGraph> graphs = new List<I3DGraph>();
        private ValueRange displayRange = new ValueRange();
        private ValueRange connectedRange = new ValueRange();
        private ValueRange labelRange = new ValueRange();
        private ValueRange manualRange = new ValueRange();
        private bool logarithmic;
        private bool inverted;
        private Color lineColor = Color.Black;
        private int divisions = 5;
        private int subDivisions = 1;
        private int maxDivisions = int.MaxValue;
        private int possibleDivisions;
        private int scaleMode = (int)ScaleModes.AutoGrowNShrink;
        private int labelFormat;
        private int labelPrecision = 2;
        private bool fixedLabels;
        private string title = string.Empty;
        private I3DGrid grid;
        private Color gridColor = Color.Gray;
        private Color subGridColor = Color.LightGray;
        private bool showGrid = true;
        private int gridMode = (int)Chart3D.GridMode.Dashed;
        private bool showSubGrid;
        private int subGridMode = (int)Chart3D.GridMode.Dashed;

        protected Axis3DBase(int orientation)
        {
            Orientation = orientation;
            // TitleLabel and LabelCollection must exist before UpdatePossibleDivisions. Its first
            // call changes possibleDivisions from 0 to 5, which refreshes the labels through
            // LabelCollection.
            TitleLabel = new TextLabel();
            LabelCollection = new Axis3DLabelCollection();
            // This calls the virtual OnPossibleDivisionsChanged from the constructor, so an
            // override runs before the body of the derived constructor.
            UpdatePossibleDivisions();
        }

        public int Orientation { get; private set; }

        public bool Visible { get; set; } = true;

        public float LineWidth { get; set; } = 1f;

        public Color LineColor
        {
            get { return lineColor; }
            set
            {
                if (lineColor != value)
                {
                    lineColor = value;
                    OnLineColorChanged();
                }
            }
        }

        protected virtual void OnLineColorChanged() { }

        public bool Logarithmic
        {
            get { return logarithmic; }
            set
            {
                if (logarithmic != value)
                {
                    logarithmic = value;
                    LogarithmicChanged?.Invoke(this, EventArgs.Empty);
                    // Only the labels depend on this flag here. The display range stays as it is.
                    RefreshLabels();
                }
            }
        }

        public event EventHandler LogarithmicChanged;

        public bool Inverted
        {
            get { return inverted; }
            set
            {
                if (inverted != value)
                {
                    inverted = value;
                    InvertedChanged?.Invoke(this, EventArgs.Empty);
                    RefreshLabels();
                }
            }
        }

        public event EventHandler InvertedChanged;

        #region Ranges

        public ValueRange DisplayRange
        {
            get { return displayRange; }
        }

        public event EventHandler DisplayRangeChanged;

        /// <summary>The extremes of all graphs of this axis in its orientation; empty without data.</summary>
        public ValueRange ConnectedRange
        {
            get { return connectedRange; }
        }

        /// <summary>The range that fixed labels show instead of the display range.</summary>
        public ValueRange LabelRange
        {
            get { return labelRange; }
            set
            {
                // Null becomes an empty range, so readers of Empty never meet null.
                labelRange = value ?? new ValueRange();
                RefreshLabels();
            }
        }

        public ValueRange ManualRange
        {
            get { return manualRange; }
            set
            {
                // Null becomes an empty range, so the MinMax modes then show nothing instead of
                // failing.
                manualRange = value ?? new ValueRange();
                RefreshDisplayRange();
            }
        }

        /// <summary>Index of a ScaleModes value.</summary>
        public int ScaleMode
        {
            get { return scaleMode; }
            set
            {
                if (scaleMode != value)
                {
                    scaleMode = value;
                    // A new mode starts from the data, not from the range the old mode showed.
                    Rescale();
                }
            }
        }

        public double AspectRationScaleFactor { get; set; } = 1.0;

        public I3DAxis AspectRationReferenceAxis { get; set; }

        public int PixelWidth { get; set; }

        /// <summary>
        /// Computes the connected range again and makes the display range of it by the scale mode:
        /// the grow-only modes keep the range shown so far and only widen it, the MinMax modes show
        /// the manual range, the zero modes take in 0, and SynchronizeXY shows the span of the
        /// reference axis times the scale factor around the middle of the data.
        /// </summary>
        public void RefreshDisplayRange()
        {
            // Graphs with a null or empty extreme in this orientation don't count. With none left,
            // the result can be null, and an empty range then means "no data".
            connectedRange = ValueRange.GetExtreme(graphs.Select(Extreme).Where(r => r != null && !r.Empty));
            if (connectedRange == null)
                connectedRange = new ValueRange();

            ValueRange range;
            switch ((ScaleModes)scaleMode)
            {
                case ScaleModes.AutoGrowOnly:
                    range = Union(displayRange, connectedRange);
                    break;
                case ScaleModes.MinMaxGrowOnly:
                    range = Union(manualRange, connectedRange);
                    break;
                case ScaleModes.MinMax:
                    range = manualRange;
                    break;
                case ScaleModes.MinMaxAbs:
                    range = WithZero(manualRange);
                    break;
                case ScaleModes.ZeroAutoGrowNShrink:
                    range = WithZero(connectedRange);
                    break;
                case ScaleModes.ZeroAutoGrowOnly:
                    range = WithZero(Union(displayRange, connectedRange));
                    break;
                case ScaleModes.SynchronizeXY:
                    range = Synchronized();
                    break;
                default:
                    range = connectedRange;
                    break;
            }
            if (range != displayRange)
            {
                displayRange = new ValueRange(range);
                DisplayRangeChanged?.Invoke(this, EventArgs.Empty);
            }
            RefreshLabels();
        }

        /// <summary>Forgets the range shown so far, so the grow-only modes start again from the data.</summary>
        public void Rescale()
        {
            // With an empty display range, Union returns the connected range alone, so the
            // grow-only modes start from the current data.
            displayRange = new ValueRange();
            RefreshDisplayRange();
        }

        private ValueRange Extreme(I3DGraph graph)
        {
            switch ((AxisOrientation)Orientation)
            {
                case AxisOrientation.X: return graph.XExtreme;
                case AxisOrientation.Y: return graph.YExtreme;
                case AxisOrientation.Z: return graph.ZExtreme;
                default: return null;
            }
        }

        private static ValueRange Union(ValueRange first, ValueRange second)
        {
            // An empty side is ignored, so the union of nothing with data is the data. Two empty
            // ranges give an empty one.
            if (first.Empty)
                return second;
            if (second.Empty)
                return first;
            return ValueRange.GetExtreme(first, second);
        }

        private static ValueRange WithZero(ValueRange range)
        {
            // An empty range stays empty instead of becoming 0..0.
            if (range.Empty)
                return range;
            // For example, 3..8 becomes 0..8 and -5..-2 becomes -5..0.
            return new ValueRange(Math.Min(0, range.Min.ExplicitDouble), Math.Max(0, range.Max.ExplicitDouble));
        }

        private ValueRange Synchronized()
        {
            // Without a reference axis, a reference span or data, the axis shows its own data.
            if (AspectRationReferenceAxis == null || AspectRationReferenceAxis.DisplayRange.Empty || connectedRange.Empty)
                return connectedRange;
            // For example, a reference span of 20, a factor of 0.5 and data from 4 to 10 give half
            // 5 and middle 7, so the range is 2..12.
            double half = AspectRationReferenceAxis.DisplayRange.Difference.ExplicitDouble * AspectRationScaleFactor / 2;
            double middle = (connectedRange.Min.ExplicitDouble + connectedRange.Max.ExplicitDouble) / 2;
            return new ValueRange(middle - half, middle + half);
        }

        #endregion

        #region Graphs

        public ReadOnlyCollection<I3DGraph> Graphs
        {
            get { return graphs.AsReadOnly(); }
        }

        public void AddGraph(I3DGraph Graph)
        {
            // Null and duplicate graphs are ignored, so each extreme handler is attached only once
            // per graph.
            if (Graph == null || graphs.Contains(Graph))
                return;
            graphs.Add(Graph);
            Graph.XExtremeChanged += Graph_ExtremeChanged;
            Graph.YExtremeChanged += Graph_ExtremeChanged;
            Graph.ZExtremeChanged += Graph_ExtremeChanged;
            RefreshDisplayRange();
        }

        public void RemoveGraph(I3DGraph Graph)
        {
            // Only graphs added here have their handlers detached.
            if (!graphs.Remove(Graph))
                return;
            Graph.XExtremeChanged -= Graph_ExtremeChanged;
            Graph.YExtremeChanged -= Graph_ExtremeChanged;
            Graph.ZExtremeChanged -= Graph_ExtremeChanged;
            RefreshDisplayRange();
        }

        private void Graph_ExtremeChanged(object sender, EventArgs e)
        {
            RefreshDisplayRange();
        }

        #endregion

        #region Divisions and labels

        public int Divisions
        {
            get { return divisions; }
            set
            {
                if (divisions != value)
                {
                    divisions = value;
                    UpdatePossibleDivisions();
                }
            }
        }

        public int SubDivisions
        {
            get { return subDivisions; }
            set
            {
                subDivisions = value;
                // The value is stored without a grid too, and the Grid setter passes it on later.
                if (grid != null)
                    grid.SubGridDivisions = value;
            }
        }

        /// <summary>The most divisions that the displayed length of the axis takes.</summary>
        protected int MaxDivisions
        {
            get { return maxDivisions; }
            set
            {
                if (maxDivisions != value)
                {
                    maxDivisions = value;
                    UpdatePossibleDivisions();
                }
            }
        }

        /// <summary>The divisions drawn: the wanted ones as far as the length takes them, at least one.</summary>
        protected int PossibleDivisions
        {
            get { return possibleDivisions; }
        }

        private void UpdatePossibleDivisions()
        {
            // For example, 5 wanted divisions with room for 3 give 3, and 0 wanted gives 1. The
            // floor of one keeps RefreshLabels from dividing by zero.
            int possible = Math.Max(1, Math.Min(divisions, maxDivisions));
            if (possibleDivisions != possible)
            {
                possibleDivisions = possible;
                OnPossibleDivisionsChanged();
            }
        }

        /// <summary>The grid follows the ticks, and there is one label per tick.</summary>
        protected virtual void OnPossibleDivisionsChanged()
        {
            if (grid != null)
                grid.GridDivisions = possibleDivisions;
            RefreshLabels();
        }

        public int LabelFormat
        {
            get { return labelFormat; }
            set { labelFormat = value; RefreshLabels(); }
        }

        public int LabelPrecision
        {
            get { return labelPrecision; }
            set { labelPrecision = value; RefreshLabels(); }
        }

        public bool FixedLabels
        {
            get { return fixedLabels; }
            set { fixedLabels = value; RefreshLabels(); }
        }

        public Color LabelColor { get; set; } = Color.Black;

        protected TextLabel TitleLabel { get; private set; }

        protected Axis3DLabelCollection LabelCollection { get; private set; }

        public string Title
        {
            get { return title; }
            set
            {
                // A null title is kept as an empty string.
                title = value ?? string.Empty;
                TitleLabel.Text = title;
            }
        }

        public Color TitleColor { get; set; } = Color.Black;

        public bool ShowTitle { get; set; } = true;

        /// <summary>
        /// One label per tick, from the start of the axis to its end: linear or logarithmic steps
        /// through the display range (or the fixed label range), highest first on an inverted
        /// axis; LabelFormat 0 writes fixed-point numbers, any other scientific ones, with
        /// LabelPrecision decimals.
        /// </summary>
        protected void RefreshLabels()
        {
            // Fixed labels use the label range only while it holds values. Otherwise they show the
            // display range.
            ValueRange range = fixedLabels && !labelRange.Empty ? labelRange : displayRange;
            var texts = new List<string>();
            if (!range.Empty)
            {
                double min = range.Min.ExplicitDouble, max = range.Max.ExplicitDouble;
                // Logarithmic steps need both ends above zero. Otherwise the labels step linearly
                // even on a logarithmic axis.
                bool log = logarithmic && min > 0 && max > 0;
                // The invariant culture keeps the precision digits of the format string, such as
                // "F2" or "E2", in plain digits.
                string format = (labelFormat == 0 ? "F" : "E") + labelPrecision.ToString(CultureInfo.InvariantCulture);
                // There are possibleDivisions + 1 labels: 5 divisions give 6, one at each end and
                // one at each tick between.
                for (int i = 0; i <= possibleDivisions; i++)
                {
                    // An inverted axis runs the fraction from 1 down to 0, so the first label
                    // shows the highest value.
                    double fraction = (double)(inverted ? possibleDivisions - i : i) / possibleDivisions;
                    // For example, 1..100 with 2 divisions gives 1, 10, 100 on a logarithmic axis
                    // and 1, 50.5, 100 on a linear one.
                    double value = log ? min * Math.Pow(max / min, fraction) : min + (max - min) * fraction;
                    texts.Add(value.ToString(format, CultureInfo.CurrentCulture));
                }
            }
            // An empty range gives no texts, which removes every label.
            LabelCollection.SetTexts(texts);
        }

        #endregion

        #region Grid

        public I3DGrid Grid
        {
            get { return grid; }
            set
            {
                // A new grid receives every setting made so far, so settings made before a grid is
                // assigned are not lost.
                grid = value;
                if (grid != null)
                {
                    grid.GridColor = gridColor;
                    grid.SubGridColor = subGridColor;
                    grid.ShowGrid = showGrid;
                    grid.GridMode = gridMode;
                    grid.ShowSubGrid = showSubGrid;
                    grid.SubGridMode = subGridMode;
                    grid.GridDivisions = possibleDivisions;
                    grid.SubGridDivisions = subDivisions;
                }
            }
        }

        public Color GridColor
        {
            get { return gridColor; }
            set { gridColor = value; if (grid != null) grid.GridColor = value; }
        }

        public Color SubGridColor
        {
            get { return subGridColor; }
            set { subGridColor = value; if (grid != null) grid.SubGridColor = value; }
        }

        public bool ShowGrid
        {
            get { return showGrid; }
            set { showGrid = value; if (grid != null) grid.ShowGrid = value; }
        }

        public int GridMode
        {
            get { return gridMode; }
            set { gridMode = value; if (grid != null) grid.GridMode = value; }
        }

        public bool ShowSubGrid
        {
            get { return showSubGrid; }
            set { showSubGrid = value; if (grid != null) grid.ShowSubGrid = value; }
        }

        public int SubGridMode
        {
            get { return subGridMode; }
            set { subGridMode = value; if (grid != null) grid.SubGridMode = value; }
        }

        #endregion
    }

    /// <summary>The tick labels of an axis, measured for placing them beside the axis.</summary>
    public class Axis3DLabelCollection
    {
        private readonly List<TextLabel> labels = new List<TextLabel>();

        public ReadOnlyCollection<TextLabel> Labels
        {
            get { return labels.AsReadOnly(); }
        }

        internal void SetTexts(IList<string> texts)
        {
            // Labels beyond the new count are disposed from the end. The ones that remain are
            // reused with new text.
            while (labels.Count > texts.Count)
            {
                labels[labels.Count - 1].Dispose();
                labels.RemoveAt(labels.Count - 1);
            }
            while (labels.Count < texts.Count)
                labels.Add(new TextLabel());
            for (int i = 0; i < texts.Count; i++)
                labels[i].Text = texts[i];
        }

        /// <summary>The width of the widest label in pixels, 0 without labels.</summary>
        public int GetMaxWidth()
        {
            // Enumerable.Max throws on an empty sequence, so the empty case is answered first.
            return labels.Count == 0 ? 0 : labels.Max(l => l.Size.Width);
        }
    }
}
