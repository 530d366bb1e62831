/*
 * Holds the display settings of one scope channel and copies each change onto the chart series
 * reached through the owning ScopeViewControlChannel: the main series, the optional min and max
 * series, and the overview series. Most property setters store a value only when it differs, then
 * call a matching On...Changed method. That method marks the parent as having unsaved changes,
 * pushes the value to any series that exist, asks the axis to rescale or the chart control to
 * redraw where layout is affected, and raises the public event. Y and X scaling are layered:
 * ScaleFactor and Offset combine with a ResultingUnit's factors into ScaleResult and OffsetResult,
 * which SetScalingAndOffset writes to the series. Without a parent or chart channel the setters
 * only store values and raise events, and InitGraph later pushes the whole state in one pass.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using SeriesTypes = TwinCAT.Scope2.Communications.SeriesTypes;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// An instance starts detached; the internal constructor or the ParentChannel property links it
    /// to a channel. Colours exist both as Color properties and as int ARGB properties over the
    /// same field, and the IScopeChannelStyle members read and write these same fields.
    /// </summary>
    [Serializable]
    public class ChannelStyle : ICloneable, IScopeChannelStyle, ILayoutEvents
    {
        // Zugehöriges Channelobjekt
        private ScopeViewControlChannel parentChannel = null;
        // Line-Style

        Color lineColor = Color.Plum;
        /// <summary>
        /// This class pushes the cap settings (StartCap, EndCap, CapSize, CapColor) only to
        /// ChartChannel; the min and max series are not given them here.
        /// </summary>
        bool startCap = false;
        bool endCap = false;
        /// <summary>
        /// Kept as double but converted to float whenever it is written to ChartChannel.CapSize.
        /// </summary>
        double capSize = 3;
        bool solidLine = false;
        bool marks = false;
        bool autoMarks = true;
        float lineWidth = 1;
        bool antialias = true;
        double offset = 0.0;
        /// <summary>
        /// ScaleResult and OffsetResult are derived values that CalculateScalingAndOffset computes
        /// from scaleFactor, offset and the ResultingUnit. They start as identity (scale 1, offset
        /// 0) until a unit is attached.
        /// </summary>
        double scaleResult = 1.0;
        double offsetResult = 0.0;
        /// <summary>
        /// X counterparts of the derived results, computed by CalculateXScalingAndXOffset from
        /// xScaleFactor, xOffset and XResultingUnit, then written to the main series by
        /// SetXScalingAndXOffset.
        /// </summary>
        double xScaleResult = 1.0;
        double xOffsetResult = 0.0;
        Color capColor = Color.Red;

        #region " Kompatibilität zu alten Formaten "
        /// <summary>
        /// Palette from which OnParentChannelChanged picks default colours. The constructor fills
        /// all 16 entries with gray, and each ColorTable read with a parent present overwrites
        /// entries from the scope's ChannelColorTable.
        /// </summary>
        int[] colorTable = null;
        #endregion

        /// <summary>
        /// All 64 bits set by default, so no bits are masked out until a caller narrows it; the
        /// value is written to ChartChannel.YBitMask.
        /// </summary>
        ulong bitMask = UInt64.MaxValue;
        bool showCursorValue = true;
        bool visible = true;
        /// <summary>
        /// Plum, like the lineColor and fillColor defaults, acts as a marker for a colour not
        /// chosen yet. OnParentChannelChanged replaces any colour still equal to Plum with a
        /// palette entry.
        /// </summary>
        Color markColor = Color.Plum;
        int markSize = 3;
        /// <summary>
        /// Stored as given; OnTimeShiftChanged converts it to a series X offset, raw in ARRAY
        /// charts and multiplied by ten otherwise.
        /// </summary>
        long timeShift = 0;
        /// <summary>
        /// Starts at 1 and cannot become 0 through the ScaleFactor setter, which ignores zero, so
        /// ScaleResult is not forced to zero by this factor.
        /// </summary>
        double scaleFactor = 1;
        string comment = null;
        double xOffset;
        double xScaleFactor = 1;
        /// <summary>
        /// All bits set by default; only XY channels have it written to ChartChannel.XBitMask.
        /// </summary>
        ulong xBitMask = ulong.MaxValue;
        GraphFillMode fillMode = GraphFillMode.None;
        /// <summary>
        /// Chains to the parameterless constructor first, so the palette and default units already
        /// exist. The parent is then stored straight into the field, which means the palette
        /// substitution and the ChartChannelChanged subscription in OnParentChannelChanged do not
        /// run; assigning ParentChannel later does run them.
        /// </summary>
        internal ChannelStyle(
            ScopeViewControlChannel parent)
            : this()
        {
            this.parentChannel = parent;
        }

        public ChannelStyle()
        {
            // Create a default color table. Avoid "magic" default, when possible
            this.colorTable = new int[16];
            // Fills every slot so the modulo lookups in OnParentChannelChanged hit a defined
            // colour even when no scope table has been copied in.
            for (int i = 0; i < this.colorTable.Length; i++)
                this.colorTable[i] = Color.Gray.ToArgb();

            this.CalculateScalingAndOffset();
            this.CalculateXScalingAndXOffset();
            if (parentChannel != null)
            {
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
            // Assigning through the property rather than the field runs validation and
            // OnResultingUnitChanged. That method attaches this style's handlers to the new unit
            // and computes ScaleResult and OffsetResult from it. No validating handler can be
            // subscribed yet inside the constructor, so the assignment is not vetoed.
            if (ResultingUnit == null)
                ResultingUnit = new UnitConfiguration();
            if (XResultingUnit == null)
                XResultingUnit = new UnitConfiguration();
        }
        /// <summary>
        /// Builds a detached copy of another style. Every value goes through its public setter, but
        /// parentChannel is still null here, so the On...Changed methods only raise events, and
        /// nothing has subscribed to them yet. The Name is not copied, because it lives on the
        /// parent channel.
        /// </summary>
        public ChannelStyle(
            IScopeChannelStyle iStyle)
            : this()
        {
            this.Antialias = iStyle.Antialias;
            this.BitMask = iStyle.BitMask;
            this.ColorValue = iStyle.ColorValue;
            this.LineWidth = iStyle.LineWidth;
            this.Marks = iStyle.Marks;
            this.Offset = iStyle.Offset;
            this.ShowCursorValue = iStyle.ShowCursorValue;
            this.SolidLine = iStyle.SolidLine;
            this.Visible = iStyle.Visible;
            this.MarkColorValue = iStyle.MarkColorValue;
            this.MarkSize = iStyle.MarkSize;
            this.ScaleFactor = iStyle.ScaleFactor;
            this.TimeShift = iStyle.TimeShift;
            // Written to the field directly, so CommentChanged is not raised for the copy.
            this.comment = iStyle.Comment;
            this.AutoMarks = iStyle.AutoMarks;
            this.XBitMask = iStyle.XBitMask;
            this.XOffset = iStyle.XOffset;
            this.XScaleFactor = iStyle.XScaleFactor;
            // automatic conversion uint -> ChartingBase.GraphFillMode doesn't work
            ((IScopeChannelStyle)this).FillMode = iStyle.FillMode;
            this.FillColorValue = iStyle.FillColorValue;
            this.CapColorValue = iStyle.CapColorValue;
            this.CapSize = iStyle.CapSize;
            this.EndCap = iStyle.EndCap;
            this.StartCap = iStyle.StartCap;
            this.SeriesType = iStyle.SeriesType;
            this.ShowMin = iStyle.ShowMin;
            this.ShowMax = iStyle.ShowMax;
            // If the source's unit differs from the default unit created by this(), the setter
            // detaches the handlers from the default unit and attaches them to the source's. A
            // null source unit also passes through: the handlers are detached, the field becomes
            // null, and ScaleResult and OffsetResult keep their last computed values.
            this.ResultingUnit = iStyle.ResultingUnit;
            this.XResultingUnit = iStyle.XResultingUnit;
        }

        /// <summary>
        /// Runs when the parent replaces its chart channel object, so the full set of stored
        /// settings is reapplied to the new series.
        /// </summary>
        private void parentChannel_ChartChannelChanged(object sender, EventArgs e)
        {
            this.InitGraph();
        }

        /// <summary>
        /// Attached by InitGraph to the main, min and max series, so a click on any of them reports
        /// the parent channel as selected.
        /// </summary>
        private void ChartChannel_MouseClick(object sender, EventArgs e)
        {
            parentChannel.RaiseSelected();
        }

        internal ScopeViewControlChannel ParentChannel
        {
            get
            {
                return parentChannel;
            }
            set
            {
                // Re-assigning the current parent does nothing, so the subscription and palette
                // substitution in OnParentChannelChanged run once per actual change.
                if (this.parentChannel != value)
                {
                    this.parentChannel = value;
                    this.OnParentChannelChanged();
                }
            }
        }

        internal event EventHandler ParentChannelChanged;

        /// <summary>
        /// Links the style to its new parent. It subscribes to ChartChannelChanged, replaces Plum
        /// placeholder colours with palette entries, applies BIT-specific defaults and pushes all
        /// settings if a chart channel already exists. ParentChannelChanged is raised in every
        /// case, including when the parent is set to null.
        /// </summary>
        protected virtual void OnParentChannelChanged()
        {
            if (parentChannel != null)
            {
                this.parentChannel.ChartChannelChanged += new EventHandler(parentChannel_ChartChannelChanged);
                // Colours are compared by ToArgb because Color equality also compares the
                // known-colour name, so a FromArgb colour with Plum's ARGB would not equal
                // Color.Plum. The palette index wraps: with parentChannel.Count 18 and a 16-entry
                // table, entry 2 is used.
                if (this.LineColor.ToArgb() == Color.Plum.ToArgb())
                    this.LineColor = Color.FromArgb(this.ColorTable[parentChannel.Count % this.ColorTable.Length]);
                if (this.MarkColor.ToArgb() == Color.Plum.ToArgb())
                    this.MarkColor = Color.FromArgb(this.ColorTable[parentChannel.Count % this.ColorTable.Length]);
                // The fill colour is compared with its alpha forced to 255, so a translucent Plum
                // also counts as unset. The replacement keeps the original FillColor.A and takes
                // only the RGB part from the palette entry.
                if (Color.FromArgb(255, this.FillColor).ToArgb() == Color.Plum.ToArgb())
                {
                    FillColor =
                        Color.FromArgb(
                        FillColor.A,
                            Color.FromArgb(colorTable[parentChannel.Count % this.ColorTable.Length]));
                    // Only channels whose fill colour was still the placeholder get this; a BIT
                    // channel then starts filled from the top and drawn as a stair series.
                    if (parentChannel.Acquisition.DataType == Scope2DataType.BIT)
                    {
                        FillMode = GraphFillMode.FromTop;
                        SeriesType = SeriesTypes.Stair;
                    }
                }
                // InitGraph needs an existing ChartChannel; without one the settings wait until
                // the parent raises ChartChannelChanged.
                if (this.parentChannel.ChartChannel != null)
                    this.InitGraph();
            }
            if (this.ParentChannelChanged != null)
                this.ParentChannelChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Without a parent the getter returns an empty string and the setter silently discards the
        /// value, because the name is stored on the channel, not here.
        /// </summary>
        public string Name
        {
            get
            {
                if (parentChannel == null)
                    return "";

                return parentChannel.Name;
            }
            set
            {
                if (parentChannel != null)
                    parentChannel.Name = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps the Color type out of XML; the colour is exposed to serialisation as the
        /// int ColorValue instead.
        /// </summary>
        [XmlIgnore]
        public Color LineColor
        {
            get { return this.lineColor; }
            set
            {
                // Uses Color equality, which includes the known-colour name, so assigning
                // FromArgb(Plum's ARGB) while the field holds Color.Plum counts as a change and
                // raises the events.
                if (this.lineColor != value)
                {
                    this.lineColor = value;
                    this.OnLineColorChanged();
                }
            }
        }

        public event EventHandler LineColorChanged;

        /// <summary>
        /// Pushes the colour to every series the parent owns: main, min, max, overview and, for XY
        /// channels, the X overview. LineColorChanged is raised before ColorChanged, the event of
        /// the Color alias property, so listeners on either name are notified.
        /// </summary>
        protected virtual void OnLineColorChanged()
        {

            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.Color = this.lineColor;
                if (this.parentChannel.ChartChannelMin != null)
                    this.parentChannel.ChartChannelMin.Color = this.lineColor;
                if (this.parentChannel.ChartChannelMax != null)
                    this.parentChannel.ChartChannelMax.Color = this.lineColor;
                if (this.parentChannel.ChartChannelOverview != null)
                    this.parentChannel.ChartChannelOverview.Color = this.lineColor;
                // The X overview series exists only on ScopeViewControlXYChannel, so the type test
                // guards the cast.
                if (this.parentChannel is ScopeViewControlXYChannel
                    && ((ScopeViewControlXYChannel)this.parentChannel).ChartChannelXOverview != null)
                    ((ScopeViewControlXYChannel)this.parentChannel).ChartChannelXOverview.Color = this.lineColor;
            }

            if (this.LineColorChanged != null)
                LineColorChanged(this, EventArgs.Empty);

            if (this.ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ARGB integer form of LineColor. A round trip through ColorValue yields a FromArgb
        /// colour, not a named one; for example Color.Red reads as -65536 (0xFFFF0000) and is
        /// written back as an unnamed colour with that value.
        /// </summary>
        public int ColorValue
        {
            get { return this.LineColor.ToArgb(); }
            set { this.LineColor = Color.FromArgb(value); }
        }

        public Color CapColor
        {
            get { return this.capColor; }
            set
            {
                if (this.capColor != value)
                {
                    this.capColor = value;
                    this.OnCapColorChanged();
                }
            }
        }

        public event EventHandler CapColorChanged;

        /// <summary>
        /// The cap colour goes only to the main series; when no chart channel exists, only the
        /// event is raised.
        /// </summary>
        protected internal virtual void OnCapColorChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.CapColor = this.capColor;
            }

            if (this.CapColorChanged != null)
                CapColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ARGB integer form of CapColor; writing it creates a colour with Color.FromArgb and goes
        /// through the CapColor setter.
        /// </summary>
        public int CapColorValue
        {
            get { return this.CapColor.ToArgb(); }
            set { this.CapColor = Color.FromArgb(value); }
        }

        public bool StartCap
        {
            get { return this.startCap; }
            set
            {
                if (this.startCap != value)
                {
                    this.startCap = value;
                    this.OnStartCapChanged();
                }
            }
        }

        public event EventHandler StartCapChanged;

        protected internal virtual void OnStartCapChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.StartCap = this.startCap;
            }

            if (this.StartCapChanged != null)
                StartCapChanged(this, EventArgs.Empty);
        }

        public bool EndCap
        {
            get { return this.endCap; }
            set
            {
                if (this.endCap != value)
                {
                    this.endCap = value;
                    this.OnEndCapChanged();
                }
            }
        }

        public event EventHandler EndCapChanged;

        protected internal virtual void OnEndCapChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.EndCap = this.endCap;
            }

            if (this.EndCapChanged != null)
                EndCapChanged(this, EventArgs.Empty);
        }

        public double CapSize
        {
            get { return this.capSize; }
            set
            {
                if (this.capSize != value)
                {
                    this.capSize = value;
                    this.OnCapSizeChanged();
                }
            }
        }

        public event EventHandler CapSizeChanged;

        protected internal virtual void OnCapSizeChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.CapSize = (float)this.capSize;
            }

            if (this.CapSizeChanged != null)
                CapSizeChanged(this, EventArgs.Empty);
        }

        public bool SolidLine
        {
            get { return this.solidLine; }
            set
            {
                if (this.solidLine != value)
                {
                    this.solidLine = value;
                    this.OnSolidLineChanged();
                }
            }
        }

        public event EventHandler SolidLineChanged;

        /// <summary>
        /// Solid-line mode is not pushed to any series here; the change only flags the parent as
        /// unsaved and raises the event.
        /// </summary>
        protected virtual void OnSolidLineChanged()
        {
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
            }

            if (this.SolidLineChanged != null)
                SolidLineChanged(this, EventArgs.Empty);
        }

        public bool Marks
        {
            get
            {
                return this.marks;
            }
            set
            {
                if (this.marks != value)
                {
                    this.marks = value;
                    this.OnMarksChanged();
                }
            }
        }

        public event EventHandler MarksChanged;

        /// <summary>
        /// Does not write ChartChannel.Marks directly; CheckMarksVisibility recomputes the
        /// effective marks state from Marks, AutoMarks and the current display resolution.
        /// </summary>
        protected virtual void OnMarksChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                CheckMarksVisibility();
            }

            if (this.MarksChanged != null)
                MarksChanged(this, EventArgs.Empty);
        }

        public bool AutoMarks
        {
            get { return this.autoMarks; }
            set
            {
                if (this.autoMarks != value)
                {
                    this.autoMarks = value;
                    this.OnAutoMarksChanged();
                }
            }
        }

        public event EventHandler AutoMarksChanged;

        /// <summary>
        /// AutoMarks takes part in the marks decision in CheckAutoMarks, so changing it triggers
        /// the same re-evaluation as Marks.
        /// </summary>
        protected internal virtual void OnAutoMarksChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                CheckMarksVisibility();
            }

            if (this.AutoMarksChanged != null)
                AutoMarksChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// False without a parent. Otherwise it is true only for BIT and the signed and unsigned
        /// integer data types; floating and other types cannot use a bit mask. The
        /// non-short-circuit | evaluates every comparison, which has no side effects here.
        /// </summary>
        public bool CanUseBitMask
        {
            get
            {
                if (parentChannel == null)
                    return false;

                return
                    parentChannel.Acquisition.DataType == Scope2DataType.BIT |
                    parentChannel.Acquisition.DataType == Scope2DataType.INT64 |
                    parentChannel.Acquisition.DataType == Scope2DataType.INT16 |
                    parentChannel.Acquisition.DataType == Scope2DataType.INT32 |
                    parentChannel.Acquisition.DataType == Scope2DataType.INT64 |
                    parentChannel.Acquisition.DataType == Scope2DataType.INT8 |
                    parentChannel.Acquisition.DataType == Scope2DataType.UINT16 |
                    parentChannel.Acquisition.DataType == Scope2DataType.UINT32 |
                    parentChannel.Acquisition.DataType == Scope2DataType.UINT64 |
                    parentChannel.Acquisition.DataType == Scope2DataType.UINT8;
            }
        }

        public float LineWidth
        {
            get { return this.lineWidth; }
            set
            {
                // Values below 1 are clamped before the comparison, so setting 0.5 when the width
                // is already 1 changes nothing and raises no event.
                if (value < 1)
                    value = 1;
                if (this.lineWidth != value)
                {
                    this.lineWidth = value;
                    this.OnLineWidthChanged();
                }
            }
        }

        public event EventHandler LineWidthChanged;

        protected virtual void OnLineWidthChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.LineWidth = this.lineWidth;
            }

            if (this.LineWidthChanged != null)
                LineWidthChanged(this, EventArgs.Empty);
        }

        public bool Antialias
        {
            get { return this.antialias; }
            set
            {
                if (this.antialias != value)
                {
                    this.antialias = value;
                    this.OnAntialiasChanged();
                }
            }
        }

        public event EventHandler AntialiasChanged;

        protected virtual void OnAntialiasChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.Antialias = this.antialias;
            }

            if (this.AntialiasChanged != null)
                AntialiasChanged(this, EventArgs.Empty);
        }

        public double Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                if (this.offset != value)
                {
                    this.offset = value;
                    this.OnOffsetChanged();
                }
            }
        }

        public event EventHandler OffsetChanged;

        /// <summary>
        /// Recomputes the derived results first, so OffsetResult already includes the new offset
        /// before it is copied to the min and max series. Example: ScaleFactor 2, unit offset 5 and
        /// Offset 1 give an OffsetResult of 11.
        /// </summary>
        protected virtual void OnOffsetChanged()
        {
            CalculateScalingAndOffset();

            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                if (this.parentChannel.ChartChannelMin != null)
                    this.parentChannel.ChartChannelMin.YOffset = OffsetResult;
                if (this.parentChannel.ChartChannelMax != null)
                    this.parentChannel.ChartChannelMax.YOffset = OffsetResult;
                // Writes ScaleResult and OffsetResult to every existing series; the axis then
                // rescales and the chart redraws with the shifted values.
                SetScalingAndOffset();
                this.parentChannel.ParentAxis.Style.Rescale();
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }

            if (this.OffsetChanged != null)
                OffsetChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Normally set by CalculateScalingAndOffset. A direct assignment is pushed to the series
        /// too, but the next recalculation overwrites it while a ResultingUnit is attached.
        /// </summary>
        public double ScaleResult
        {
            get
            {
                return scaleResult;
            }
            set
            {
                if (scaleResult != value)
                {
                    scaleResult = value;
                    this.OnScaleResultChanged();
                }
            }
        }

        public event EventHandler ScaleResultChanged;

        /// <summary>
        /// Raises its event before pushing the value to the series, unlike most handlers here,
        /// which update the chart first.
        /// </summary>
        protected internal virtual void OnScaleResultChanged()
        {
            if (ScaleResultChanged != null) ScaleResultChanged(this, EventArgs.Empty);
            this.SetScalingAndOffset();
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
        }

        public double OffsetResult
        {
            get
            {
                return this.offsetResult;
            }
            set
            {
                if (this.offsetResult != value)
                {
                    this.offsetResult = value;
                    this.OnOffsetResultChanged();
                }
            }
        }

        public event EventHandler OffsetResultChanged;

        /// <summary>
        /// Triggered mostly from CalculateScalingAndOffset; writes the new offset to the main, min
        /// and max series, then rescales the axis and redraws.
        /// </summary>
        protected internal virtual void OnOffsetResultChanged()
        {
            if (OffsetResultChanged != null) OffsetResultChanged(this, EventArgs.Empty);
            this.SetScalingAndOffset();
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
        }

        public double XScaleResult
        {
            get
            {
                return this.xScaleResult;
            }
            set
            {
                if (xScaleResult != value)
                {
                    xScaleResult = value;
                    this.OnXScaleResultChanged();
                }
            }
        }

        public event EventHandler XScaleResultChanged;

        /// <summary>
        /// Pushes only to the main series through SetXScalingAndXOffset; the min and max series get
        /// their X scaling in OnXScaleFactorChanged and InitGraph.
        /// </summary>
        protected internal virtual void OnXScaleResultChanged()
        {
            if (XScaleResultChanged != null) XScaleResultChanged(this, EventArgs.Empty);
            this.SetXScalingAndXOffset();
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
        }

        public double XOffsetResult
        {
            get
            {
                return this.xOffsetResult;
            }
            set
            {
                if (this.xOffsetResult != value)
                {
                    this.xOffsetResult = value;
                    this.OnXOffsetResultChanged();
                }
            }
        }

        public event EventHandler XOffsetResultChanged;

        protected internal virtual void OnXOffsetResultChanged()
        {
            if (XOffsetResultChanged != null) XOffsetResultChanged(this, EventArgs.Empty);
            this.SetXScalingAndXOffset();
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
        }

        #region " Kompatibilität zu alten Formaten "
        /// <summary>
        /// Refreshes the local palette from the scope on every read while a parent exists. The
        /// count is capped at the local length: a scope table of 20 colours fills all 16 slots,
        /// while one of 8 overwrites slots 0 to 7 and leaves the rest as they were.
        /// </summary>
        [XmlIgnore]
        public int[] ColorTable
        {
            get
            {
                if (parentChannel != null)
                {
                    int count = parentChannel.ParentAxis.ParentChart.ParentScope.ChannelColorTable.Length;
                    if (count > this.colorTable.Length)
                        count = this.colorTable.Length;
                    for (int i = 0; i < count; i++)
                        this.colorTable[i] = parentChannel.ParentAxis.ParentChart.ParentScope.ChannelColorTable[i].ToArgb();
                }
                return this.colorTable;
            }
        }
        #endregion

        public ulong BitMask
        {
            get { return this.bitMask; }
            set
            {
                if (this.bitMask != value)
                {
                    this.bitMask = value;
                    this.OnBitMaskChanged();
                }
            }
        }

        public event EventHandler BitMaskChanged;

        /// <summary>
        /// The mask narrows which value bits are drawn, so the axis rescales and the chart redraws
        /// after it is written to YBitMask.
        /// </summary>
        protected virtual void OnBitMaskChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.YBitMask = this.bitMask;
                this.parentChannel.ParentAxis.Style.Rescale();
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }

            if (this.BitMaskChanged != null)
                BitMaskChanged(this, EventArgs.Empty);
        }

        public bool ShowCursorValue
        {
            get { return this.showCursorValue; }
            set
            {
                if (this.showCursorValue != value)
                {
                    this.showCursorValue = value;
                    this.OnShowCursorValueChanged();
                }
            }
        }

        public event EventHandler ShowCursorValueChanged;

        /// <summary>
        /// Nothing is pushed to the chart; the flag is only stored, the parent is marked unsaved
        /// and the event is raised.
        /// </summary>
        protected virtual void OnShowCursorValueChanged()
        {
            if (this.parentChannel != null)
                this.parentChannel.UnsavedChanges = true;

            if (this.ShowCursorValueChanged != null)
                ShowCursorValueChanged(this, EventArgs.Empty);
        }

        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    this.OnVisibleChanged();
                }
            }
        }

        public event EventHandler VisibleChanged;

        /// <summary>
        /// The main chart is redrawn at once with ForceDetermin. The overview chart is refreshed
        /// with InvokeDetermin, and only when an overview series exists for this channel.
        /// </summary>
        protected virtual void OnVisibleChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.Visible = this.visible;
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
                if (this.parentChannel.ChartChannelOverview != null)
                {
                    this.parentChannel.ChartChannelOverview.Visible = this.visible;
                    this.parentChannel.ParentAxis.ParentChart.ChartControlOverview.InvokeDetermin();
                }
                // The X overview series exists only for XY channels, so the type test guards the
                // cast before its visibility is changed.
                if (this.parentChannel is ScopeViewControlXYChannel
                    && ((ScopeViewControlXYChannel)this.parentChannel).ChartChannelXOverview != null)
                {
                    ((ScopeViewControlXYChannel)this.parentChannel).ChartChannelXOverview.Visible = this.visible;
                    this.parentChannel.ParentAxis.ParentChart.ChartControlOverview.InvokeDetermin();
                }
            }
            if (this.VisibleChanged != null)
                VisibleChanged(this, EventArgs.Empty);
        }

        [XmlIgnore]
        public Color MarkColor
        {
            get { return this.markColor; }
            set
            {
                if (this.markColor != value)
                {
                    this.markColor = value;
                    this.OnMarkColorChanged();
                }
            }
        }

        public event EventHandler MarkColorChanged;

        /// <summary>
        /// The mark colour is written only to the main series; min and max series are not given it
        /// here.
        /// </summary>
        protected internal virtual void OnMarkColorChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.MarkColor = this.markColor;
            }

            if (this.MarkColorChanged != null)
                MarkColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ARGB integer form of MarkColor, with the same named-colour round trip as ColorValue.
        /// </summary>
        public int MarkColorValue
        {
            get { return this.MarkColor.ToArgb(); }
            set { this.MarkColor = Color.FromArgb(value); }
        }

        public int MarkSize
        {
            get { return this.markSize; }
            set
            {
                if (this.markSize != value)
                {
                    this.markSize = value;
                    this.OnMarkSizeChanged();
                }
            }
        }

        public event EventHandler MarkSizeChanged;

        /// <summary>
        /// The mark size is part of the auto-marks threshold in CheckAutoMarks, so after pushing it
        /// the marks visibility is evaluated again.
        /// </summary>
        protected internal virtual void OnMarkSizeChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.MarkSize = this.markSize;
                CheckMarksVisibility();
            }

            if (this.MarkSizeChanged != null)
                MarkSizeChanged(this, EventArgs.Empty);
        }

        public long TimeShift
        {
            get { return this.timeShift; }
            set
            {
                if (this.timeShift != value)
                {
                    this.timeShift = value;
                    this.OnTimeShiftChanged();
                }
            }
        }

        public event EventHandler TimeShiftChanged;

        /// <summary>
        /// Converts TimeShift to an X offset for the main, min and max series. In ARRAY charts the
        /// value is used unchanged; otherwise it is multiplied by 10000 and then divided by 1000 in
        /// long arithmetic. Example: 25 becomes 250000 / 1000 = 250.
        /// </summary>
        protected internal virtual void OnTimeShiftChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                // The ARRAY branch is taken only when both ParentAxis and ParentChart exist;
                // otherwise the multiplied form is used.
                if (this.parentChannel.ParentAxis!=null
                    && this.parentChannel.ParentAxis.ParentChart!=null
                    && this.parentChannel.ParentAxis.ParentChart.ChartType== scopeDisplayModes.ARRAY)
                {
                    this.parentChannel.ChartChannel.XOffset = this.timeShift;
                    if (this.parentChannel.ChartChannelMin != null)
                        this.parentChannel.ChartChannelMin.XOffset = this.timeShift;
                    if (this.parentChannel.ChartChannelMax != null)
                        this.parentChannel.ChartChannelMax.XOffset = this.timeShift;
                }
                else
                {
                    this.parentChannel.ChartChannel.XOffset = this.timeShift * 10000L / 1000L;
                    if (this.parentChannel.ChartChannelMin != null)
                        this.parentChannel.ChartChannelMin.XOffset = this.timeShift * 10000L / 1000L;
                    if (this.parentChannel.ChartChannelMax != null)
                        this.parentChannel.ChartChannelMax.XOffset = this.timeShift * 10000L / 1000L;
                }
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }

            if (this.TimeShiftChanged != null)
                TimeShiftChanged(this, EventArgs.Empty);
        }

        public double ScaleFactor
        {
            get { return this.scaleFactor; }
            set
            {
                // Zero is rejected before the comparison, so ScaleFactor = 0 is silently ignored
                // and raises no event.
                if (value == 0)
                    return;
                if (this.scaleFactor != value)
                {
                    this.scaleFactor = value;
                    this.OnScaleFactorChanged();
                }
            }
        }

        public event EventHandler ScaleFactorChanged;

        /// <summary>
        /// Recalculation runs before the parent check, so ScaleResult and OffsetResult stay current
        /// even for a detached style. Offset scales with the factor: unit offset 5, Offset 1 and a
        /// factor raised from 1 to 2 move OffsetResult from 6 to 11.
        /// </summary>
        protected internal virtual void OnScaleFactorChanged()
        {
            CalculateScalingAndOffset();
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.SetScalingAndOffset();
                if (this.parentChannel.ChartChannelMin != null)
                    this.parentChannel.ChartChannelMin.YScaleFactor = this.scaleResult;
                if (this.parentChannel.ChartChannelMax != null)
                    this.parentChannel.ChartChannelMax.YScaleFactor = this.scaleResult;
                parentChannel.ParentAxis.Style.Rescale();
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }

            if (this.ScaleFactorChanged != null)
                ScaleFactorChanged(this, EventArgs.Empty);
        }

        public string Comment
        {
            get { return this.comment; }
            set
            {
                if (this.comment != value)
                {
                    this.comment = value;
                    this.OnCommentChanged();
                }
            }
        }

        public event EventHandler CommentChanged;

        protected internal virtual void OnCommentChanged()
        {
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
            }

            if (this.CommentChanged != null)
                CommentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raw X offset; combined with XScaleFactor and XResultingUnit into XOffsetResult.
        /// </summary>
        public double XOffset
        {
            get { return this.xOffset; }
            set
            {
                if (this.xOffset != value)
                {
                    this.xOffset = value;
                    this.OnXOffsetChanged();
                }
            }
        }

        public event EventHandler XOffsetChanged;

        /// <summary>
        /// The min and max series are placed half a scale step to the left of the main series.
        /// Example: xOffset 10 and xScaleFactor 2 give them an XOffset of 9.
        /// </summary>
        protected internal virtual void OnXOffsetChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.CalculateXScalingAndXOffset();
                if (this.parentChannel.ChartChannelMax != null)
                    this.parentChannel.ChartChannelMax.XOffset = this.xOffset - 0.5 * this.xScaleFactor;
                if (this.parentChannel.ChartChannelMin != null)
                    this.parentChannel.ChartChannelMin.XOffset = this.xOffset - 0.5 * this.xScaleFactor;
                // In ARRAY charts the parent axis is used as a ScopeViewControlArrayAxis, and its
                // dependent X axis gets SetXArrayRange(null) before the new X scaling is pushed.
                if (parentChannel.ParentAxis.ParentChart.ChartType == scopeDisplayModes.ARRAY)
                    (this.parentChannel.ParentAxis as ScopeViewControlArrayAxis).DependentXAxis.SetXArrayRange(null);
                SetXScalingAndXOffset();
                parentChannel.ParentAxis.Style.Rescale();
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }

            if (this.XOffsetChanged != null)
                XOffsetChanged(this, EventArgs.Empty);
        }

        public double XScaleFactor
        {
            get { return this.xScaleFactor; }
            set
            {
                if (this.xScaleFactor != value)
                {
                    // Zero is rejected, but only once the value differs from the current one, so
                    // XScaleFactor = 0 leaves the field unchanged and raises no event.
                    if (value == 0)
                        return;
                    this.xScaleFactor = value;
                    this.OnXScaleFactorChanged();
                }
            }
        }

        public event EventHandler XScaleFactorChanged;

        /// <summary>
        /// Pushes the new step to the min and max series and re-derives their half-step shift.
        /// Example: xOffset 10 with a factor changed from 2 to 4 moves their XOffset from 9 to 8.
        /// </summary>
        protected internal virtual void OnXScaleFactorChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.CalculateXScalingAndXOffset();
                if (this.parentChannel.ChartChannelMax != null)
                {
                    this.parentChannel.ChartChannelMax.XScaleFactor = this.xScaleFactor;
                    this.parentChannel.ChartChannelMax.XOffset = this.xOffset - 0.5 * this.xScaleFactor;
                }
                if (this.parentChannel.ChartChannelMin != null)
                {
                    this.parentChannel.ChartChannelMin.XScaleFactor = this.XScaleFactor;
                    this.parentChannel.ChartChannelMin.XOffset = this.xOffset - 0.5 * this.xScaleFactor;
                }

                if (parentChannel.ParentAxis.ParentChart.ChartType == scopeDisplayModes.ARRAY)
                    (this.parentChannel.ParentAxis as ScopeViewControlArrayAxis).DependentXAxis.SetXArrayRange(null);
                SetXScalingAndXOffset();
                parentChannel.ParentAxis.Style.Rescale();
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }

            if (this.XScaleFactorChanged != null)
                XScaleFactorChanged(this, EventArgs.Empty);
        }

        public ulong XBitMask
        {
            get { return this.xBitMask; }
            set
            {
                if (this.xBitMask != value)
                {
                    this.xBitMask = value;
                    this.OnXBitMaskChanged();
                }
            }
        }

        public event EventHandler XBitMaskChanged;

        /// <summary>
        /// The parent is flagged unsaved for every channel kind, but the mask reaches the chart
        /// only for XY channels, the only ones with a masked X value source here.
        /// </summary>
        protected internal virtual void OnXBitMaskChanged()
        {
            if (this.parentChannel != null)
                this.parentChannel.UnsavedChanges = true;
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null
                && this.parentChannel is ScopeViewControlXYChannel)
            {
                this.parentChannel.ChartChannel.XBitMask = this.xBitMask;
                this.parentChannel.ParentAxis.Style.Rescale();
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }

            if (XBitMaskChanged != null) XBitMaskChanged(this, EventArgs.Empty);
        }

        [XmlIgnore]
        public GraphFillMode FillMode
        {
            get { return this.fillMode; }
            set
            {
                if (this.fillMode != value)
                {
                    this.fillMode = value;
                    this.OnFillModeChanged();
                }
            }
        }

        public event EventHandler FillModeChanged;

        /// <summary>
        /// Uses InvokeDetermin rather than ForceDetermin to refresh the chart after the fill mode
        /// is written.
        /// </summary>
        protected internal virtual void OnFillModeChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.FillMode = this.fillMode;
                this.parentChannel.ParentAxis.ParentChart.ChartControl.InvokeDetermin();
            }
            if (FillModeChanged != null)
                FillModeChanged(this, EventArgs.Empty);
        }

        // needed to do custom type conversion later on
        uint IScopeChannelStyle.FillMode
        {
            get { return ((uint)this.fillMode); }
            // Casts through int to reach the enum and writes the field directly, so neither
            // FillModeChanged nor a chart update follows; for example 1 becomes (GraphFillMode)1.
            set { this.fillMode = ((GraphFillMode)(int)value); }
        }

        /// <summary>
        /// Defaults to Plum, the marker OnParentChannelChanged replaces with a palette colour whose
        /// original alpha is kept.
        /// </summary>
        Color fillColor = Color.Plum;
        [XmlIgnore]
        public Color FillColor
        {
            get { return this.fillColor; }
            set
            {
                if (this.fillColor != value)
                {
                    this.fillColor = value;
                    this.OnFillColorChanged();
                }
            }
        }

        public event EventHandler FillColorChanged;

        protected internal virtual void OnFillColorChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                this.parentChannel.ChartChannel.FillColor = this.fillColor;
            }
            if (this.FillColorChanged != null)
                FillColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ARGB integer form of FillColor, alpha included, so translucency survives the round trip.
        /// </summary>
        public int FillColorValue
        {
            get { return this.fillColor.ToArgb(); }
            set { this.FillColor = Color.FromArgb(value); }
        }

        /// <summary>
        /// Starts at the zero value of the Communications SeriesTypes enum until set.
        /// </summary>
        SeriesTypes seriesType;
        public SeriesTypes SeriesType
        {
            get { return seriesType; }
            set
            {
                if (this.seriesType != value)
                {
                    this.seriesType = value;
                    this.OnSeriesTypeChanged();
                }
            }
        }


        public event EventHandler SeriesTypeChanged;

        protected internal virtual void OnSeriesTypeChanged()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                // Maps the Communications enum to the ChartingBase enum by member name, so both
                // enums need the same names; for example Line maps to Line. Enum.Parse throws
                // ArgumentException for a name the charting enum lacks.
                this.parentChannel.ChartChannel.SeriesType = (TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes)Enum.Parse(typeof(TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes), this.seriesType.ToString());
            }
            if (this.SeriesTypeChanged != null)
                SeriesTypeChanged(this, EventArgs.Empty);
        }

        bool showMin = false;
        public bool ShowMin
        {
            get { return this.showMin; }
            set
            {
                if (this.showMin != value)
                {
                    this.showMin = value;
                    this.OnShowMinChanged();
                }
            }
        }

        public event EventHandler ShowMinChanged;

        /// <summary>
        /// The parent is flagged unsaved whenever one exists, but the visibility is written and the
        /// chart redrawn only when a min series exists.
        /// </summary>
        protected internal virtual void OnShowMinChanged()
        {
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
            }
            if (this.parentChannel != null && this.parentChannel.ChartChannelMin != null)
            {
                this.parentChannel.ChartChannelMin.Visible = this.showMin;
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
            if (this.ShowMinChanged != null)
                ShowMinChanged(this, EventArgs.Empty);
        }

        bool showMax = false;
        public bool ShowMax
        {
            get { return this.showMax; }
            set
            {
                if (this.showMax != value)
                {
                    this.showMax = value;
                    this.OnShowMaxChanged();
                }
            }
        }

        public event EventHandler ShowMaxChanged;

        /// <summary>
        /// Same pattern as OnShowMinChanged for the max series.
        /// </summary>
        protected internal virtual void OnShowMaxChanged()
        {
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
            }
            if (this.parentChannel != null && this.parentChannel.ChartChannelMax != null)
            {
                this.parentChannel.ChartChannelMax.Visible = this.showMax;
                this.parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
            if (this.ShowMaxChanged != null)
                ShowMaxChanged(this, EventArgs.Empty);
        }

        UnitConfiguration resultingUnit;
        /// <summary>
        /// The change runs in three steps: validation can veto it, the old unit's handlers are
        /// detached, then the new unit is stored and handlers are attached. The detach happens only
        /// when an old unit exists, so the first assignment in the constructor skips it.
        /// </summary>
        public UnitConfiguration ResultingUnit
        {
            get { return resultingUnit; }
            set
            {
                if (resultingUnit != value && this.OnResultingUnitValidating(value))
                {
                    if (resultingUnit != null)
                        OnBeforeResultingUnitChanged();
                    resultingUnit = value;
                    OnResultingUnitChanged();
                }
            }
        }

        /// <summary>
        /// All validating handlers share one args object with Cancel starting false, so the value
        /// left by the last handler decides; if any later handler sets Cancel back to false, the
        /// veto is lost.
        /// </summary>
        protected internal virtual bool OnResultingUnitValidating(UnitConfiguration value)
        {
            ValidatingEventArgs ve = new ValidatingEventArgs(value);
            ve.Cancel = false;
            if (ResultingUnitValidating != null) ResultingUnitValidating(this, ve);
            return !ve.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ResultingUnitValidating;

        /// <summary>
        /// Detaches exactly the three handlers that OnResultingUnitChanged attaches, so a replaced
        /// unit stops triggering recalculations of this style; PropertyChanging is then raised
        /// while the old unit is still stored.
        /// </summary>
        protected internal virtual void OnBeforeResultingUnitChanged()
        {
            if (resultingUnit != null)
            {
                resultingUnit.PropertyChanged -= new PropertyChangedEventHandler(ChannelStyle_PropertyChanged);
                resultingUnit.UnitScaleResultChanged -= ResultingUnit_UnitScaleResultChanged;
                resultingUnit.UnitOffsetResultChanged -= ResultingUnit_UnitOffsetResultChanged;
            }
            RaisePropertyChanging("ResultingUnit");
        }

        private void RaisePropertyChanging(string v)
        {
            if (PropertyChanging != null)
                PropertyChanging.Invoke(this, new PropertyChangingEventArgs(v));
        }

        public event EventHandler ResultingUnitChanged;

        /// <summary>
        /// With a non-null unit it attaches the handlers, recomputes both Y and X results, and
        /// rescales and redraws if there is a parent. The unit's own CalculateScalingAndOffset runs
        /// after the handlers are attached, so any UnitScaleResultChanged or
        /// UnitOffsetResultChanged it raises reaches this style. Events are raised for a null unit
        /// too.
        /// </summary>
        protected internal virtual void OnResultingUnitChanged()
        {
            if (resultingUnit != null)
            {
                resultingUnit.PropertyChanged += new PropertyChangedEventHandler(ChannelStyle_PropertyChanged);
                resultingUnit.UnitScaleResultChanged += ResultingUnit_UnitScaleResultChanged;
                resultingUnit.UnitOffsetResultChanged += ResultingUnit_UnitOffsetResultChanged;
                CalculateScalingAndOffset();
                CalculateXScalingAndXOffset();
                if (this.parentChannel != null)
                {
                    this.parentChannel.UnsavedChanges = true;
                    parentChannel.ParentAxis.Style.Rescale();
                    parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
                }
            }
            if (resultingUnit != null)
                resultingUnit.CalculateScalingAndOffset();
            if (ResultingUnitChanged != null) ResultingUnitChanged(this, EventArgs.Empty);
            RaisePropertyChanged("ResultingUnit");
        }

        /// <summary>
        /// Recomputes when the unit's offset result changes; unlike ChannelStyle_PropertyChanged,
        /// it does not flag the parent as unsaved.
        /// </summary>
        private void ResultingUnit_UnitOffsetResultChanged(object sender, EventArgs e)
        {
            CalculateScalingAndOffset();
            CalculateXScalingAndXOffset();
            if (this.parentChannel != null)
            {
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
        }

        /// <summary>
        /// Recomputes when the unit's scale result changes; it rescales and redraws but does not
        /// flag unsaved changes.
        /// </summary>
        private void ResultingUnit_UnitScaleResultChanged(object sender, EventArgs e)
        {
            CalculateScalingAndOffset();
            CalculateXScalingAndXOffset();
            if (this.parentChannel != null)
            {
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
        }

        /// <summary>
        /// Handles any property change on the ResultingUnit, not on this style; after recomputing
        /// it also marks the parent unsaved, because the unit's configuration itself changed.
        /// </summary>
        private void ChannelStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CalculateScalingAndOffset();
            CalculateXScalingAndXOffset();
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
                parentChannel.ParentAxis.Style.Rescale();
                parentChannel.ParentAxis.ParentChart.ChartControl.ForceDetermin(false);
            }
        }

        /// <summary>
        /// Raised only for ResultingUnit and XResultingUnit changes; the other properties use their
        /// own EventHandler events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// See <see cref="INotifyPropertyChanging.PropertyChanging"/> for more details
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        private void RaisePropertyChanged(string v)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(v));
            }
        }

        UnitConfiguration xResultingUnit;

        /// <summary>
        /// Validated and replaced like ResultingUnit, but no unit events are attached, so this
        /// style only holds the reference; it is read by CalculateXScalingAndXOffset.
        /// </summary>
        public UnitConfiguration XResultingUnit
        {
            get { return xResultingUnit; }
            set
            {
                if (xResultingUnit != value && this.OnXResultingUnitValidating(value))
                {
                    if (xResultingUnit != null)
                        OnBeforeXResultingUnitChanged();
                    xResultingUnit = value;
                    OnXResultingUnitChanged();
                }
            }
        }

        protected internal virtual bool OnXResultingUnitValidating(UnitConfiguration value)
        {
            ValidatingEventArgs ve = new ValidatingEventArgs(value);
            ve.Cancel = false;
            if (XResultingUnitValidating != null) XResultingUnitValidating(this, ve);
            return !ve.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> XResultingUnitValidating;

        /// <summary>
        /// Only raises PropertyChanging; the X unit carries no handlers from this class that would
        /// need detaching.
        /// </summary>
        protected internal virtual void OnBeforeXResultingUnitChanged()
        {
            RaisePropertyChanging("XResultingUnit");
        }

        public event EventHandler XResultingUnitChanged;

        /// <summary>
        /// Raises its event before marking the parent unsaved, then PropertyChanged.
        /// </summary>
        protected internal virtual void OnXResultingUnitChanged()
        {
            if (XResultingUnitChanged != null) XResultingUnitChanged(this, EventArgs.Empty);
            if (this.parentChannel != null)
            {
                this.parentChannel.UnsavedChanges = true;
            }
            RaisePropertyChanged("XResultingUnit");
        }

        /// <summary>
        /// Yields the parent's name with a ".Style" suffix, or the class name while detached.
        /// </summary>
        public override String ToString()
        {
            if (this.parentChannel != null)
                return this.parentChannel.Name + ".Style";
            return "ChannelStyle";
        }

        /// <summary>
        /// Einstellungen auf Chartobjekteqanwenden
        /// </summary>
        private void InitGraph()
        {
            // Pushes every stored setting to the parent's current series in one pass; it runs from
            // OnParentChannelChanged and whenever the parent raises ChartChannelChanged. The min
            // and max series receive scaling, visibility, colour and a pen with the line width,
            // and each series gets the click handler.
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.ChartChannel.Name = this.parentChannel.Name;

                this.parentChannel.ChartChannel.Antialias = this.antialias;
                this.parentChannel.ChartChannel.YBitMask = this.bitMask;
                this.parentChannel.ChartChannel.XBitMask = xBitMask;

                this.parentChannel.ChartChannel.Color = this.lineColor;
                this.parentChannel.ChartChannel.LineWidth = this.lineWidth;
                this.parentChannel.ChartChannel.MarkColor = this.markColor;
                this.parentChannel.ChartChannel.Marks = this.marks;
                this.parentChannel.ChartChannel.MarkSize = this.markSize;

                this.parentChannel.ChartChannel.XOffset = this.xOffset;
                this.parentChannel.ChartChannel.Visible = this.visible;
                // Set to Line first; the stored series type is mapped and applied at the end of
                // this method.
                this.parentChannel.ChartChannel.SeriesType = Charting.ChartingBase.SeriesTypes.Line;

                // Fixed behaviour of the main series: X may roll, Y may not, both ranges only
                // grow, and clearing does not trigger a rescale.
                this.parentChannel.ChartChannel.AllowXRolling = true;
                this.parentChannel.ChartChannel.AllowYRolling = false;
                this.parentChannel.ChartChannel.XGrowOnly = true;
                this.parentChannel.ChartChannel.YGrowOnly = true;
                this.parentChannel.ChartChannel.RescaleOnClear = false;
                SetScalingAndOffset();
                SetXScalingAndXOffset();
                this.parentChannel.ChartChannel.XScaleFactor = this.xScaleFactor;

                if (this.parentChannel.ChartChannelMin != null)
                {
                    // The same half-step X shift as in OnXOffsetChanged, so min and max values sit
                    // between main samples.
                    this.parentChannel.ChartChannelMin.XOffset = this.xOffset - 0.5 * this.xScaleFactor;
                    this.parentChannel.ChartChannelMin.YOffset = this.offsetResult;
                    this.parentChannel.ChartChannelMin.XScaleFactor = this.xScaleFactor;
                    this.parentChannel.ChartChannelMin.YScaleFactor = this.scaleResult;
                    this.parentChannel.ChartChannelMin.Visible = this.showMin;
                    this.parentChannel.ChartChannelMin.Color = this.lineColor;
                    Pen pen = new Pen(this.lineColor, parentChannel.Style.LineWidth);
                    this.parentChannel.ChartChannelMin.Pen = pen;

                    this.parentChannel.ChartChannelMin.MouseClick += new EventHandler(ChartChannel_MouseClick);
                }
                if (this.parentChannel.ChartChannelMax != null)
                {
                    this.parentChannel.ChartChannelMax.XOffset = this.xOffset - 0.5 * this.xScaleFactor;
                    this.parentChannel.ChartChannelMax.YOffset = this.OffsetResult;
                    this.parentChannel.ChartChannelMax.XScaleFactor = this.xScaleFactor;
                    this.parentChannel.ChartChannelMax.YScaleFactor = this.scaleResult;
                    this.parentChannel.ChartChannelMax.Visible = this.showMax;
                    this.parentChannel.ChartChannelMax.Color = this.lineColor;
                    Pen pen = new Pen(this.lineColor, parentChannel.Style.LineWidth);
                    this.parentChannel.ChartChannelMax.Pen = pen;

                    this.parentChannel.ChartChannelMax.MouseClick += new EventHandler(ChartChannel_MouseClick);
                }
                this.parentChannel.ChartChannel.FillColor = this.fillColor;
                this.parentChannel.ChartChannel.FillMode = this.fillMode;

                this.parentChannel.ChartChannel.MouseClick += new EventHandler(ChartChannel_MouseClick);

                this.parentChannel.ChartChannel.CapColor = CapColor;
                this.parentChannel.ChartChannel.CapSize = (float)capSize;
                this.parentChannel.ChartChannel.StartCap = startCap;
                this.parentChannel.ChartChannel.EndCap = endCap;
                this.parentChannel.ChartChannel.SeriesType = (TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes)Enum.Parse(typeof(TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes), this.seriesType.ToString());
                // Manual scaling is set last, after all scale factors and offsets have been
                // applied.
                this.parentChannel.ChartChannel.ScaleManual = true;
            }
        }

        /// <summary>
        /// Does nothing without a ResultingUnit. Otherwise ScaleResult = ScaleFactor × unit scale
        /// and OffsetResult = ScaleFactor × unit offset + Offset. Example: factor 2, unit scale
        /// 0.001, unit offset 5 and Offset 1 give 0.002 and 11.
        /// </summary>
        private void CalculateScalingAndOffset()
        {
            if (this.ResultingUnit != null)
            {
                // Assigning through the properties raises ScaleResultChanged and
                // OffsetResultChanged only when a value actually changes, and those handlers push
                // the results to the series and rescale.
                ScaleResult = this.ScaleFactor * this.ResultingUnit.UnitScaleResult;
                OffsetResult = this.ScaleFactor * this.ResultingUnit.UnitOffsetResult + this.Offset;
            }
        }

        /// <summary>
        /// Same formula for X: XScaleResult = XScaleFactor × unit scale and XOffsetResult =
        /// XScaleFactor × unit offset + XOffset; it does nothing without an XResultingUnit.
        /// </summary>
        private void CalculateXScalingAndXOffset()
        {
            if (this.XResultingUnit != null)
            {
                XScaleResult = XScaleFactor * this.XResultingUnit.UnitScaleResult;
                XOffsetResult = XScaleFactor * this.XResultingUnit.UnitOffsetResult + this.XOffset;
            }
        }

        /// <summary>
        /// Copies the derived Y results to the min, max and main series; it needs a ChartChannel
        /// and skips absent min or max series.
        /// </summary>
        private void SetScalingAndOffset()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                if (this.parentChannel.ChartChannelMin != null)
                {
                    this.parentChannel.ChartChannelMin.YScaleFactor = this.ScaleResult;
                    this.parentChannel.ChartChannelMin.YOffset = this.OffsetResult;
                }
                if (this.parentChannel.ChartChannelMax != null)
                {
                    this.parentChannel.ChartChannelMax.YScaleFactor = this.ScaleResult;
                    this.parentChannel.ChartChannelMax.YOffset = this.OffsetResult;
                }
                this.parentChannel.ChartChannel.YScaleFactor = this.ScaleResult;
                this.parentChannel.ChartChannel.YOffset = this.OffsetResult;
            }
        }

        /// <summary>
        /// Writes the derived X results to the main series only.
        /// </summary>
        private void SetXScalingAndXOffset()
        {
            if (this.parentChannel != null && this.parentChannel.ChartChannel != null)
            {
                this.parentChannel.ChartChannel.XScaleFactor = this.XScaleResult;
                this.parentChannel.ChartChannel.XOffset = this.XOffsetResult;
            }
        }

        /// <summary>
        /// Returns full Variable name
        /// </summary>
        /// <returns></returns>
        public string GetFullSymName()
        {
            // Prefers the acquisition's symbol name when a parent has a non-empty one; otherwise
            // it falls back to Name, which is an empty string for a detached style.
            if (parentChannel != null &&
                !String.IsNullOrEmpty(parentChannel.Acquisition.SymbolName))
            {
                return parentChannel.Acquisition.SymbolName;
            }
            return Name;
        }

        #region IScopeChannelStyle Member

        /// <summary>
        /// High / highlights Channel
        /// </summary>
        public void Highlight()
        {
            // Delegates to the parent channel, so a parent must be set.
            this.ParentChannel.Highlight();
        }
        public void Highlight(Acquisition selected)
        {
            // An exact type comparison, so only a channel whose runtime type is
            // ScopeViewControlXYChannel receives the selected acquisition; any other type, derived
            // ones included, takes the plain Highlight path.
            if (this.ParentChannel.GetType() == typeof(ScopeViewControlXYChannel))
            {
                ((ScopeViewControlXYChannel)this.ParentChannel).Highlight(selected);
            }
            else
            {
                this.ParentChannel.Highlight();
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Copies through the IScopeChannelStyle constructor, so the clone has no parent and no
        /// event subscribers.
        /// </summary>
        public object Clone()
        {
            return new ChannelStyle((IScopeChannelStyle)this);
        }

        #endregion

        #region IScopeStyled Member
        [XmlIgnore]
        public IScopeStyled ParentScopeStyled
        {
            get { return this.parentChannel; }
        }

        #endregion

        #region " <IScopeChannelStyle> Implementation "
        [XmlIgnore]
        public Color Color
        {
            // Alias for LineColor; writes go through the LineColor setter, which also raises
            // ColorChanged.
            get { return this.LineColor; }
            set { this.LineColor = value; }
        }

        /// <summary>
        /// Is raised whenever the color is changed
        /// </summary>
        public event EventHandler ColorChanged;

        /// <summary>
        /// Applies the given style on this style
        /// after the process the this style should contain the same values as
        /// the given one.
        /// </summary>
        /// <param name="channelStyle">
        /// Style to copy into this one
        /// </param>
        public void ApplyStyle(IScopeChannelStyle channelStyle)
        {
            // Copies only line width, antialias, solid line and the three mark settings, each
            // through its setter, so events fire only for values that differ.
            this.LineWidth = channelStyle.LineWidth;
            this.Antialias = channelStyle.Antialias;
            this.SolidLine = channelStyle.SolidLine;
            this.Marks = channelStyle.Marks;
            this.AutoMarks = channelStyle.AutoMarks;
            this.MarkSize = channelStyle.MarkSize;
        }
        #endregion

        #region " Mark "
        /// <summary>
        /// Decides whether the main series shows marks. Marks forces them on; otherwise AutoMarks
        /// shows them only when the marks fit between samples. Resolution is displayTime /
        /// displayPixel.
        /// </summary>
        internal void CheckAutoMarks(
            long displayTime,
            int displayPixel)
        {
            if (this.parentChannel != null
                && this.parentChannel.ChartChannel != null)
            {
                // A zero displayPixel gives infinity, or NaN when displayTime is also 0; in either
                // case the comparison below is false, so auto marks are off.
                double displayResolution = (double)displayTime / (double)displayPixel;
                if (this.Marks)
                {
                    this.parentChannel.ChartChannel.Marks = true;
                }
                else if (this.AutoMarks)
                {
                    // The strict comparison means equal values turn marks off. Example:
                    // displayTime 10000 over 1000 pixels gives 10 per pixel; MarkSize 3 needs (3 +
                    // 1) × 10 = 40, so a SampleTime of 50 shows marks and one of 40 hides them.
                    if (((double)MarkSize + 1) * displayResolution
                        < this.parentChannel.Acquisition.SampleTime)
                    {
                        this.parentChannel.ChartChannel.Marks = true;
                    }
                    else
                    {
                        this.parentChannel.ChartChannel.Marks = false;
                    }
                }
                else
                {
                    this.parentChannel.ChartChannel.Marks = false;
                }
            }
        }

        internal void CheckMarksVisibility()
        {
            // The null-conditional chain skips the check until the series is attached to a Y axis
            // in a chart; the operating display width and the canvas width in pixels then feed
            // CheckAutoMarks.
            if (parentChannel?.ChartChannel?.YAxis?.ParentChart != null)
                this.CheckAutoMarks(
                  this.parentChannel.ParentAxis.ParentChart.ChartOperating.DisplayWidth,
                  this.parentChannel.ChartChannel.YAxis.ParentChart.Canvas.Width);
        }
        #endregion
    }
}
