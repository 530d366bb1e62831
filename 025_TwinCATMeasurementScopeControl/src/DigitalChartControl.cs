/*
 * Shows several Area controls, each built from an AxisGroup, in a TableLayoutPanel with either one
 * row or one column, hosted inside a panel that can scroll. Adding or removing an axis group, a
 * change in an area's enabled state, or a change of orientation leads to Rearrange. Rearrange
 * resizes the grid to the number of enabled areas, places those areas in list order and adds up
 * the minimum length they need. SetGridSize then enlarges the grid past the panel and turns on
 * scrolling when the panel is shorter than that length. The per-area length comes from the largest
 * area MinSize, clicks from areas are passed on through Member_Clicked, and an optional vertical
 * gradient is painted behind the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;
using System.Drawing.Drawing2D;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// A Control which shows the cannels a as digital 7-Segment Display
    /// </summary>
    public partial class DigitalChartControl : UserControl
    {
        #region fileds

        /// <summary>
        /// Every area added, enabled or not; only the enabled ones are hosted in the grid.
        /// </summary>
        List<Area> _areas;
        /// <summary>
        /// Factor applied to each RGB channel of BackColor to get the bottom color of the gradient.
        /// </summary>
        float gradientBackgroundValue = 0.85f;

        /// <summary>
        /// Total length in pixels the enabled areas need along the stacking direction; Rearrange
        /// rebuilds it as _minAreaSize times the number of hosted areas.
        /// </summary>
        int _minSize;
        /// <summary>
        /// True stacks areas in rows of a single column; false places them side by side in columns
        /// of a single row.
        /// </summary>
        bool _orientation;
        int _minAreaSize;
        string _chartName;
        bool _showName;
        Color _background;
        bool _UseGradientBackground;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DigitalChartControl"/> class.
        /// </summary>
        public DigitalChartControl()
        {
            InitializeComponent();
            _areas = new List<Area>();
            // The default per-area length matches the control's designer height.
            _minAreaSize = 233;
            _minSize = 0;
        }

        #endregion

        #region properties

        /// <summary>
        /// Determines if the digits are shown vertical or horizontal
        /// </summary>
        [Description("Determines if the digits are shown vertical or horizontal")]
        [Category("Appearance")]
        public bool Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;

                    // The flag is pushed to every area before the minimum size is recomputed,
                    // because CalculateMinAreaSize reads each area's MinSize in the new direction.
                    foreach (var a in _areas)
                    {
                        a.Orientation = _orientation;
                    }

                    // This may already call Rearrange through the MinAreaSize setter; the explicit
                    // call below still runs when the size did not change.
                    CalculateMinAreaSize();

                    Rearrange();
                }
            }
        }

        /// <summary>
        /// Determines the minimum size in pixels per Axis group
        /// </summary>
        [Description("Determines the minimum size in pixels per Axis group")]
        [Category("Appearance")]
        internal int MinAreaSize
        {
            get { return _minAreaSize; }
            set
            {
                if (_minAreaSize != value)
                {
                    // Rearrange recomputes _minSize from the new value, and SetGridSize then
                    // updates the scrolling.
                    _minAreaSize = value;

                    Rearrange();
                }
            }
        }
        
        /// <summary>
        /// Determines the name, which is displayed at the top of the control if ShowName is true
        /// </summary>
        [Description("Determines the name, which is displayed at the top of the control if ShowName is true")]
        [Category("Appearance")]
        internal string ChartName
        {
            get
            {
                return _chartName;
            }
            set
            {
                if (_chartName != value)
                {
                    _chartName = value;

                    NameLabel.Text = value;
                }
            }
        }

        /// <summary>
        /// Determenins whether to show the Name of the Digital Chart contol at the top of the control
        /// </summary>
        [Description("Determenins whether to show the Name of the Digital Chart contol at the top of the control")]
        [Category("Appearance")]
        internal bool ShowName
        {
            get { return _showName; }
            set
            {
                if (_showName != value)
                {
                    _showName = value;

                    NameLabel.Visible = _showName;

                    if (_showName)
                    {
                        // The panel is moved down 20 pixels to make room for the 15-pixel-high
                        // label placed at y = 4.
                        panel1.Location = new Point(0, 20);
                        panel1.Width = this.Width;
                        panel1.Height = this.Height - 20;
                    }
                    else
                    {
                        panel1.Location = new Point(0, 0);
                        panel1.Width = this.Width;
                        panel1.Height = this.Height;
                    }

                    Rearrange();
                }
            }
        }

        /// <summary>
        /// Background Color of the Control
        /// </summary>
        [Description("Background Color of the Control")]
        [Category("Appearance")]
        internal Color Background
        {
            get { return _background; }
            set
            {
                if (_background != value)
                {
                    _background = value;

                    // Setting BackColor repaints the control; the gradient also reads BackColor
                    // rather than this field.
                    this.BackColor = _background;
                }
            }
        }

        /// <summary>
        /// Determines whether to use a horizontal linear gradient background
        /// </summary>
        [Description("Determines whether to use a horizontal linear gradient background")]
        [Category("Appearance")]
        internal bool UseGradientBackground
        {
            get { return _UseGradientBackground; }
            set
            {
                if (_UseGradientBackground != value)
                {
                    _UseGradientBackground = value;

                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Determenins the difference between top and bottom of the Linear Gradient Background (value between 0.0 and 1.0) 
        /// </summary>
        [Description("Determenins the difference between top and bottom of the Linear Gradient Background (value between 0.0 and 1.0) ")]
        [Category("Appearance")]
        internal float GradientBackgroundValue
        {
            get { return gradientBackgroundValue; }
            set
            {
                // Values outside 0.0 to 1.0 can push the scaled channels out of the 0 to 255 range
                // that Color.FromArgb accepts.
                if (gradientBackgroundValue != value)
                {
                    gradientBackgroundValue = value;

                    this.Invalidate();
                }
            }
        }

        #endregion

        #region functions

        /// <summary>
        /// Makes the grid as large as the panel but never shorter than _minSize along the stacking
        /// direction, and enables scrolling when it has to be larger. The local height holds the
        /// panel width and width holds the panel height, and they are written back the same way.
        /// </summary>
        private void SetGridSize()
        {
            int height = panel1.Width;
            int width = panel1.Height;

            bool hasScroll = false;

            if (!Orientation)
            {
                // Side-by-side layout: if the panel is narrower than needed, the grid gets the
                // full minimum width and loses a horizontal scrollbar's height. For example, 3
                // areas of 233 give 699; a 500-pixel panel then gets a 699-wide grid with
                // AutoScroll on.
                if (height < _minSize)
                {
                    height = _minSize;
                    width -= SystemInformation.HorizontalScrollBarHeight;
                    hasScroll = true;
                }
            }
            else
            {
                // Stacked layout: the same check is made on the panel height, and the grid gives
                // up a vertical scrollbar's width.
                if (width < _minSize)
                {
                    width = _minSize;
                    height -= SystemInformation.VerticalScrollBarWidth;
                    hasScroll = true;
                }
            }

            
            panel1.AutoScroll = hasScroll;
            grid.Width = height;
            grid.Height = width;
        }

        /// <summary>
        /// Rebuilds the grid for the current orientation and enabled areas, and recomputes _minSize
        /// before resizing the grid. Layout is suspended on both containers so the many row, column
        /// and control changes cause one layout pass.
        /// </summary>
        private void Rearrange()
        {
            panel1.SuspendLayout();
            grid.SuspendLayout();
            _minSize = 0;

            if (_orientation)
            {
                // First ensures exactly one column, adding it if none exists and trimming extra
                // ones from the end.
                if (grid.ColumnCount == 0)
                {
                    grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    grid.ColumnCount++;
                }
                while (grid.ColumnCount > 1)
                {
                    grid.ColumnStyles.RemoveAt(grid.ColumnCount - 1);
                    grid.ColumnCount--;
                }
                // Rows are added or removed until there is one cell per enabled area; with no
                // enabled areas all rows are removed. Extra rows are taken from the front of
                // RowStyles.
                while (grid.RowCount * grid.ColumnCount != _areas.Where(x => x.IsEnabled).Count())
                {
                    if (grid.RowCount * grid.ColumnCount < _areas.Where(x => x.IsEnabled).Count())
                    {
                        grid.RowStyles.Add(new RowStyle());
                        grid.RowCount++;
                    }
                    else if (grid.RowCount > 0)
                    {
                        grid.RowStyles.RemoveAt(0);
                        grid.RowCount--;
                    }
                }

                // Rows share the height equally, for example 25 percent each for four rows; with
                // zero rows the loop body never runs.
                foreach (RowStyle r in grid.RowStyles)
                {
                    r.SizeType = SizeType.Percent;
                    r.Height = 100.0f / grid.RowCount;
                }

                int height = 0;
                // Walks the list in order, so enabled areas keep their list order in the grid.
                // Disabled areas are taken out of the grid, and each area still hosted gets the
                // next row index.
                for (int i = 0; i < _areas.Count; i++)
                {
                    if (!grid.Contains(_areas[i]) && _areas[i].IsEnabled)
                    {
                        grid.Controls.Add(_areas[i]);
                        _areas[i].Location = new Point(0, 0);
                        _areas[i].Dock = DockStyle.Fill;
                    }

                    if (!_areas[i].IsEnabled && grid.Contains(_areas[i]))
                    {
                        grid.Controls.Remove(_areas[i]);
                    }

                    if (grid.Contains(_areas[i]))
                    {
                        grid.SetColumn(_areas[i], 0);
                        grid.SetRow(_areas[i], height);
                        height++;

                        _minSize += _minAreaSize;
                    }
                }
            }
            else if (!_orientation)
            {
                // Mirror of the stacked branch: exactly one row, and one column per enabled area.
                if (grid.RowCount == 0)
                {
                    grid.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                    grid.RowCount++;
                }
                while (grid.RowCount > 1)
                {
                    grid.RowStyles.RemoveAt(grid.RowCount - 1);
                    grid.RowCount--;
                }
                while (grid.RowCount * grid.ColumnCount != _areas.Where(x => x.IsEnabled).Count())
                {
                    if (grid.RowCount * grid.ColumnCount < _areas.Where(x => x.IsEnabled).Count())
                    {
                        grid.ColumnStyles.Add(new ColumnStyle());
                        grid.ColumnCount++;
                    }
                    else if (grid.ColumnCount > 0)
                    {
                        grid.ColumnStyles.RemoveAt(0);
                        grid.ColumnCount--;
                    }
                }

                foreach (ColumnStyle c in grid.ColumnStyles)
                {
                    c.SizeType = SizeType.Percent;
                    c.Width = 100.0f / grid.RowCount;
                }

                // Each area still hosted gets the next column index and adds one _minAreaSize to
                // the required width.
                int width = 0;
                for (int i = 0; i < _areas.Count; i++)
                {
                    if (!grid.Contains(_areas[i]) && _areas[i].IsEnabled)
                    {
                        grid.Controls.Add(_areas[i]);
                        _areas[i].Location = new Point(0, 0);
                        _areas[i].Dock = DockStyle.Fill;
                    }

                    if (!_areas[i].IsEnabled && grid.Contains(_areas[i]))
                    {
                        grid.Controls.Remove(_areas[i]);
                    }

                    if (grid.Contains(_areas[i]))
                    {
                        grid.SetColumn(_areas[i], width);
                        grid.SetRow(_areas[i], 0);
                        width++;

                        _minSize += _minAreaSize;
                    }
                }
            }

            // Must run after _minSize is rebuilt, because the grid size and scrolling depend on
            // it.
            SetGridSize();

            grid.ResumeLayout();
            panel1.ResumeLayout();
        }

        /// <summary>
        /// Uses the largest area MinSize along the stacking direction plus 16 pixels of padding.
        /// For example, a widest MinSize of 120 gives 136. Assigning through MinAreaSize triggers
        /// Rearrange when the value changes; an empty list leaves it unchanged.
        /// </summary>
        private void CalculateMinAreaSize()
        {
            if (_areas.Count > 0)
            {
                if (!_orientation)
                {
                    MinAreaSize = _areas.Aggregate((x, y) => (x.MinSize.Width > y.MinSize.Width) ? x : y).MinSize.Width + 6 + 10;
                }
                else
                {
                    MinAreaSize = _areas.Aggregate((x, y) => (x.MinSize.Height > y.MinSize.Height) ? x : y).MinSize.Height + 6 + 10;
                }
            }
        }

        /// <summary>
        /// Clears all Axis Groups from the DigitalChartControl 
        /// </summary>
        public void ClearAreas()
        {
            // Each area is taken off the grid and its enabled-state handler removed before the
            // list is emptied. Rearrange then shrinks the grid to zero cells.
            foreach (Area a in _areas)
            {
                grid.Controls.Remove(a);
                a.IsEnabledChanged -= new EventHandler(SingleArea_IsEnabledChanged);
            }

            _areas.Clear();

            Rearrange();
        }

        /// <summary>
        /// Clears only the Digits of all AxisGroups
        /// </summary>
        public void ClearDisplay()
        {
            // Invoke is synchronous, so a caller on another thread waits until every area has
            // cleared its channels.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                    {
                        _areas.ForEach(x => x.ClearChannels());
                    }));
            }
            else
            {
                _areas.ForEach(x => x.ClearChannels());
            }
        }

        /// <summary>
        /// Adds an AxisGroup to the digitalChartControl
        /// </summary>
        /// <param name="add"></param>
        public void AddAxisGroup(AxisGroup add)
        {
            // Any exception while creating or hooking up the area is caught and ignored, so this
            // method does not throw.
            try
            {
                var newArea = new Area(add);
                _areas.Add(newArea);
                this.grid.Controls.Add(newArea);
                // The new area gets the current orientation before its MinSize is read by
                // CalculateMinAreaSize.
                newArea.Orientation = _orientation;
                newArea.Dock = DockStyle.Fill;
                newArea.Location = new Point(0, 0);
                newArea.IsEnabledChanged += new EventHandler(SingleArea_IsEnabledChanged);
                newArea.MinSizeChanged += new EventHandler(SingleArea_MinSizeChanged);
                newArea.Member_Clicked += new EventHandler<MeasurementMemberBase>(SubMember_Clicked);

                CalculateMinAreaSize();

                Rearrange();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes a specific AxisGroup from the DigitalChartControl
        /// </summary>
        /// <param name="remove"></param>
        /// <returns></returns>
        public bool RemoveAxisGroup(AxisGroup remove)
        {
            try
            {
                // Matches are collected first because _areas cannot be changed while it is being
                // enumerated. The object casts make the match a reference comparison, ignoring any
                // == overload on AxisGroup.
                var tempAreas = new List<Area>();
                foreach (Area a in _areas)
                {
                    if ((object)a.AxisGroup == (object)remove)
                    {
                        tempAreas.Add(a);
                    }
                }
                foreach (Area item in tempAreas)
                {
                    if (grid.Controls.Contains(item))
                    {
                        grid.Controls.Remove(item);
                    }
                    // All three handlers are detached before the area is disposed, so no further
                    // events from it reach this control.
                    item.MinSizeChanged -= new EventHandler(SingleArea_MinSizeChanged);
                    item.IsEnabledChanged -= new EventHandler(SingleArea_IsEnabledChanged);
                    item.Member_Clicked -= new EventHandler<MeasurementMemberBase>(SubMember_Clicked);
                    _areas.Remove(item);
                    item.Dispose();
                }
                // The layout is rebuilt only when something was removed. The result is true when
                // at least one area matched, and false when none did or an exception occurred.
                if (tempAreas.Count > 0)
                {
                    Rearrange();
                }
                return tempAreas.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }

        }

        #endregion

        #region events

        private void SingleArea_IsEnabledChanged(object sender, EventArgs e)
        {
            // Enabling or disabling an area changes the cell count and the required length, so the
            // whole layout is rebuilt.
            Rearrange();
        }

        private void AreaCollection_SizeChanged(object sender, EventArgs e)
        {
            // The panel size is the basis for the grid size, so any resize recomputes whether
            // scrolling is needed.
            SetGridSize();
        }

        private void SingleArea_MinSizeChanged(object sender, EventArgs e)
        {
            // This can lead to Rearrange through the MinAreaSize setter when the result differs.
            CalculateMinAreaSize();
        }

        private void SubMember_Clicked(object sender, MeasurementMemberBase e)
        {
            if (Member_Clicked != null)
            {
                // The area's own sender is passed on unchanged, so subscribers receive the area
                // rather than this control.
                Member_Clicked.Invoke(sender, e);
            }
        }

        private void grid_Paint(object sender, PaintEventArgs e)
        {
            if(UseGradientBackground)
            {
                // The bottom color scales each channel by GradientBackgroundValue and truncates.
                // For example, (200, 100, 50) at 0.85 gives (170, 85, 42).
                Color backColorDown = Color.FromArgb(this.BackColor.A, (int)(this.BackColor.R * GradientBackgroundValue), (int)(this.BackColor.G * GradientBackgroundValue), (int)(this.BackColor.B * GradientBackgroundValue));

                // A 90-degree angle runs the gradient from BackColor at the top to the darker
                // color at the bottom. The brush is sized to this control's client rectangle but
                // fills the grid's surface.
                using (LinearGradientBrush b = new LinearGradientBrush(ClientRectangle, BackColor, backColorDown, 90f))
                    e.Graphics.FillRectangle(b, this.ClientRectangle);
            }
        }



        /// <summary>
        /// Event occurs when a member ins the control (digit) was clicked
        /// </summary>
        public event EventHandler<MeasurementMemberBase> Member_Clicked;
        #endregion

        
    }
}
