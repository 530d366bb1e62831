using System;
using System.Collections.Generic;
using System.Drawing;
using TCD = TwinCAT.Scope2.Charting.ChartingBase;
using TSC = TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// A marker on an axis: a line at a position in the axis' units. The chart shows it as a
    /// marker of the chart axis, whose position is relative to the displayed range (the axis
    /// sets it when the range changes). A vertical marker (on an x axis) reads the values of the
    /// axis' channels at its position; a marker that the user drags takes the new position,
    /// snapped to the nearest array element where the axis hands a snap function in.
    /// </summary>
    public class ScopeViewControlMarker : TSC.IScopeMarker, IDisposable
    {
        private Guid guid = Guid.NewGuid();
        private string name;
        private double position;
        private double bandwidth;
        private int width = 1;
        private int colorValue = Color.Plum.ToArgb();
        private TSC.CursorAlignment orientation = TSC.CursorAlignment.Horizontal;
        private bool locked;
        private bool showPosition = true;
        private int valuePrecision = 6;
        private bool unsavedChanges;
        private bool settingChartPosition;
        private Dictionary<ScopeViewControlChannel, object> values = new Dictionary<ScopeViewControlChannel, object>();

        public ScopeViewControlMarker()
        {
            Marker = new TCD.Marker();
            name = "Marker";
            Marker.MarkerValues = () => showPosition ? position.ToString("G" + valuePrecision) : string.Empty;
            Marker.PositionChanged += ChartMarker_PositionChanged;
            ApplyToChartMarker();
        }

        public ScopeViewControlMarker(TSC.IScopeMarker iMarker)
            : this()
        {
            guid = iMarker.GUID;
            name = iMarker.Name;
            position = iMarker.Position;
            bandwidth = iMarker.Bandwidth;
            width = iMarker.Width;
            colorValue = iMarker.ColorValue;
            orientation = iMarker.Orientation;
            locked = iMarker.Locked;
            showPosition = iMarker.ShowPosition;
            valuePrecision = iMarker.ValuePrecision;
            ApplyToChartMarker();
        }

        public ScopeViewControlMarker(float position, TSC.CursorAlignment orientation)
            : this()
        {
            this.position = position;
            this.orientation = orientation;
            ApplyToChartMarker();
        }

        public ScopeViewControlMarker(string name, float position, TSC.CursorAlignment orientation)
            : this(position, orientation)
        {
            this.name = name;
            ApplyToChartMarker();
        }

        /// <summary>The marker of the chart axis.</summary>
        internal TCD.Marker Marker { get; private set; }

        /// <summary>The channels whose values the marker reads (set by its axis).</summary>
        internal Func<List<ScopeViewControlChannel>> GetSuitableChannels { get; set; }

        /// <summary>Snaps a position to the nearest array element (array axes only).</summary>
        internal Func<double, double> GetNearestPosition { get; set; }

        /// <summary>The displayed range of the axis.</summary>
        internal Func<TCD.ValueRange> GetDisplayRange { get; set; }

        public Guid GUID
        {
            get { return guid; }
            set { if (guid != value) { guid = value; UnsavedChanges = true; } }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    Marker.Name = value;
                    UnsavedChanges = true;
                }
            }
        }

        /// <summary>The position in the axis' units.</summary>
        public double Position
        {
            get { return position; }
            set
            {
                if (GetNearestPosition != null)
                {
                    double nearest = GetNearestPosition(value);
                    if (nearest != double.MaxValue)
                        value = nearest;
                }
                if (position == value)
                    return;
                position = value;
                SetChartPosition();
                UnsavedChanges = true;
                PositionChanged?.Invoke(this, EventArgs.Empty);
                RefreshValues();
            }
        }

        public event EventHandler PositionChanged;

        public double Bandwidth
        {
            get { return bandwidth; }
            set { if (bandwidth != value) { bandwidth = value; UnsavedChanges = true; } }
        }

        public int Width
        {
            get { return width; }
            set
            {
                if (width != value)
                {
                    width = value;
                    Marker.LineWidth = value;
                    UnsavedChanges = true;
                }
            }
        }

        public int ColorValue
        {
            get { return colorValue; }
            set
            {
                if (colorValue != value)
                {
                    colorValue = value;
                    Marker.Color = new SolidBrush(Color.FromArgb(value));
                    UnsavedChanges = true;
                }
            }
        }

        public Color Color
        {
            get { return Color.FromArgb(colorValue); }
            set { ColorValue = value.ToArgb(); }
        }

        public TSC.CursorAlignment Orientation
        {
            get { return orientation; }
            set
            {
                if (orientation != value)
                {
                    orientation = value;
                    Marker.Orientation = ToDirection(value);
                    UnsavedChanges = true;
                }
            }
        }

        public bool Locked
        {
            get { return locked; }
            set
            {
                if (locked != value)
                {
                    locked = value;
                    Marker.Locked = value;
                    UnsavedChanges = true;
                }
            }
        }

        public bool ShowPosition
        {
            get { return showPosition; }
            set { if (showPosition != value) { showPosition = value; UnsavedChanges = true; } }
        }

        public int ValuePrecision
        {
            get { return valuePrecision; }
            set { if (valuePrecision != value) { valuePrecision = value; UnsavedChanges = true; } }
        }

        /// <summary>The values of the channels at a vertical marker, by channel.</summary>
        public Dictionary<ScopeViewControlChannel, object> Values
        {
            get { return values; }
        }

        /// <summary>Raised when the values were read again.</summary>
        public event EventHandler UpdatedValues;

        public bool UnsavedChanges
        {
            get { return unsavedChanges; }
            set
            {
                if (unsavedChanges != value)
                {
                    unsavedChanges = value;
                    UnsavedChangesChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler UnsavedChangesChanged;

        /// <summary>
        /// Reads the value of each channel of the axis at a vertical marker (none where a channel
        /// has no sample there: its default); a horizontal marker has no channel values.
        /// </summary>
        public void RefreshValues()
        {
            var read = new Dictionary<ScopeViewControlChannel, object>();
            if (orientation == TSC.CursorAlignment.Vertical && GetSuitableChannels != null)
            {
                foreach (ScopeViewControlChannel channel in GetSuitableChannels() ?? new List<ScopeViewControlChannel>())
                    read[channel] = channel.PickData((float)Marker.Position) ?? channel.GetDefault();
            }
            values = read;
            UpdatedValues?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Keeps the marker on its element when the channels' x offset changes.</summary>
        public void RefreshOffset(double oldOffset, double newOffset)
        {
            Position = position - oldOffset + newOffset;
        }

        /// <summary>Keeps the marker on its element when the channels' x scale factor changes.</summary>
        public void SetScalefactor(double oldScalefactor, double newScalefactor)
        {
            if (oldScalefactor != 0.0)
                Position = position / oldScalefactor * newScalefactor;
        }

        public void Dispose()
        {
            Marker.PositionChanged -= ChartMarker_PositionChanged;
            Marker.Dispose();
        }

        public override string ToString()
        {
            return name;
        }

        private static TCD.CursorDirection ToDirection(TSC.CursorAlignment alignment)
        {
            return alignment == TSC.CursorAlignment.Vertical ? TCD.CursorDirection.Vertical : TCD.CursorDirection.Horizontal;
        }

        private void ApplyToChartMarker()
        {
            Marker.Name = name;
            Marker.LineWidth = width;
            Marker.Color = new SolidBrush(Color.FromArgb(colorValue));
            Marker.Orientation = ToDirection(orientation);
            Marker.Locked = locked;
            SetChartPosition();
        }

        /// <summary>The chart marker's position, relative to the displayed range.</summary>
        private void SetChartPosition()
        {
            TCD.ValueRange range = GetDisplayRange != null ? GetDisplayRange() : null;
            if (range == null || range.Difference.ExplicitDouble <= 0)
                return;
            settingChartPosition = true;
            try
            {
                Marker.Position = (position - range.Min.ExplicitDouble) / range.Difference.ExplicitDouble;
            }
            finally
            {
                settingChartPosition = false;
            }
        }

        /// <summary>The user moved the chart marker: the position in the axis' units follows.</summary>
        private void ChartMarker_PositionChanged(object sender, EventArgs e)
        {
            TCD.ValueRange range = GetDisplayRange != null ? GetDisplayRange() : null;
            if (settingChartPosition || range == null)
                return;
            Position = range.Min.ExplicitDouble + Marker.Position * range.Difference.ExplicitDouble;
        }
    }
}
