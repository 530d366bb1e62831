using System;
using System.Drawing;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.View.ScopeViewControlLib.Controls;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// The panel of a chart in its document tab: the tool strip that drives the chart's display
    /// (start/stop, display width, scrolling, go-to, undo/redo of the time position, pan and zoom
    /// modes, overview), the strip of status times and the chart control with the overview under
    /// it. Each item shows while its bit of EnabledButtons (or EnabledTimeLabels) is set; the
    /// display and scroll items only on a master chart.
    /// </summary>
    internal class ScopeViewChartPannel : UserControl
    {
        private readonly ScopeViewControlChart parentChart;
        private ButtonsEnabled enabledButtons = ButtonsEnabled.All;
        private TimesEnabled enabledTimeLabels = TimesEnabled.All;

        protected ToolStripContainer toolStripContainer1;
        protected ToolStrip toolStripOps;
        protected ToolStrip toolStripTimes;
        protected ToolStripButton startDisplayButton, stopDisplayButton, scrollBigLeftButton, ScrollSmallLeftButton,
            scrollSmallRightButton, scrollBigRightButton, undoButton, redoButton, panModeButton, panModeXYButton,
            zoomModeButton, zoomModeXYButton, toolStripButtonRescale, toolStripButton_ZoomMaxOut, toolStripButtonOverview,
            yPanModeButton, yZoomModeButton;
        protected ToolStripTextBox displayWidthTextBox, GoToTextBox;
        protected ToolStripSeparator toolStripSeparator1, toolStripSeparator2, toolStripSeparator3, toolStripSeparator4,
            toolStripSeparator5, toolStripSeparator12;
        protected ToolStripLabel lMaster;
        private ToolStripLabel startTimeLabel, endTimeLabel, positionLabel, absTimeLabel, dateLabel;
        private ToolStripSeparator timeSeparator1, timeSeparator2, timeSeparator3, timeSeparator4;
        private SplitContainer splitContainer;
        private ChartControl chartControl;
        private ScopeViewChartOverview overview;

        /// <summary>
        /// The items must exist before the handlers below are attached, because every handler
        /// writes to them.
        /// </summary>
        internal ScopeViewChartPannel(ScopeViewControlChart parentChart)
        {
            this.parentChart = parentChart;
            CreateItems();
            ChartOperating operating = parentChart.ChartOperating;
            operating.StatusTimesChanged += (s, e) => RefreshTimes();
            // DisplayWidth is in TimeSpan ticks of 100 ns. For example, 10,000,000 shows as one
            // second.
            operating.DisplayWidthChanged += (s, e) => displayWidthTextBox.Text = TimeNDateConversions.TimeToDHMSF(new TimeSpan(operating.DisplayWidth));
            operating.LiveChanged += (s, e) => RefreshButtonStates();
            operating.UndoPossibleChanged += (s, e) => RefreshButtonStates();
            operating.RedoPossibleChanged += (s, e) => RefreshButtonStates();
            operating.ActiveMouseModeChanged += (s, e) => RefreshButtonStates();
            parentChart.Style.VisibleOverviewChanged += (s, e) => ShowOverview(parentChart.Style.VisibleOverview);
        }

        #region Properties

        public ScopeViewControlChart ParentChart
        {
            get { return parentChart; }
        }

        internal ChartControl ChartControl
        {
            get { return chartControl; }
        }

        internal ChartControl ChartControlOverview
        {
            get { return overview.ChartControlOverview; }
        }

        public ButtonsEnabled EnabledButtons
        {
            get { return enabledButtons; }
            // Every assignment reapplies visibility and raises EnabledButtonsChanged, even when
            // the value has not changed.
            set
            {
                enabledButtons = value;
                OnEnabledButtonsChanged();
            }
        }

        public TimesEnabled EnabledTimeLabels
        {
            get { return enabledTimeLabels; }
            set
            {
                enabledTimeLabels = value;
                // Each label and separator has its own bit. Hiding a label leaves its separator
                // visible unless that bit is cleared too.
                startTimeLabel.Visible = value.HasFlag(TimesEnabled.StartTimeLabel);
                timeSeparator1.Visible = value.HasFlag(TimesEnabled.Splitter1);
                endTimeLabel.Visible = value.HasFlag(TimesEnabled.EndTimeLabel);
                timeSeparator2.Visible = value.HasFlag(TimesEnabled.Splitter2);
                positionLabel.Visible = value.HasFlag(TimesEnabled.PositionLabel);
                timeSeparator3.Visible = value.HasFlag(TimesEnabled.Splitter3);
                absTimeLabel.Visible = value.HasFlag(TimesEnabled.AbsTimeLabel);
                timeSeparator4.Visible = value.HasFlag(TimesEnabled.Splitter4);
                dateLabel.Visible = value.HasFlag(TimesEnabled.DateLabel);
            }
        }

        public bool ShowToolbar
        {
            get { return toolStripOps.Visible; }
            set { toolStripOps.Visible = value; }
        }

        public bool ShowTimebar
        {
            get { return toolStripTimes.Visible; }
            set { toolStripTimes.Visible = value; }
        }

        public Size ButtonSize
        {
            get { return toolStripOps.ImageScalingSize; }
            set { toolStripOps.ImageScalingSize = value; }
        }

        /// <summary>Font size of the tool strip; 0 keeps the control's font.</summary>
        public float ToolStripFontSize
        {
            get { return toolStripOps.Font.Size; }
            // Zero and negative sizes are ignored. The new font takes the family of this control's
            // font, not the strip's.
            set { if (value > 0) toolStripOps.Font = new Font(Font.FontFamily, value); }
        }

        /// <summary>Font size of the time strip; 0 keeps the control's font.</summary>
        public float TimeStripFontSize
        {
            get { return toolStripTimes.Font.Size; }
            set { if (value > 0) toolStripTimes.Font = new Font(Font.FontFamily, value); }
        }

        public event EventHandler EnabledButtonsChanged;

        #endregion

        /// <summary>Shows the overview below the chart, taking the ratio of the height.</summary>
        internal void SetOverviewSize(float ratio)
        {
            ShowOverview(true);
            // The distance is truncated to whole pixels. For example, Height 400 and ratio 0.25
            // give 300, which leaves the bottom 100 px to the overview. A distance outside the
            // allowed range leaves the splitter where it is, but the overview is still shown.
            int distance = (int)(splitContainer.Height * (1f - ratio));
            if (distance > splitContainer.Panel1MinSize && distance < splitContainer.Height - splitContainer.Panel2MinSize)
                splitContainer.SplitterDistance = distance;
        }

        internal void RefreshControlColors(Color textColor, Color background)
        {
            foreach (ToolStrip strip in new[] { toolStripOps, toolStripTimes })
            {
                strip.ForeColor = textColor;
                strip.BackColor = background;
            }
            BackColor = background;
        }

        protected internal virtual void OnEnabledButtonsChanged()
        {
            // IsMaster is read only here, so a change of master state needs another call to take
            // effect. The Splitter6 and master label show only on a chart that is not master.
            bool master = ParentChart.IsMaster;
            startDisplayButton.Visible = Has(ButtonsEnabled.RunButton) && master;
            stopDisplayButton.Visible = Has(ButtonsEnabled.PauseButton) && master;
            toolStripSeparator1.Visible = Has(ButtonsEnabled.Splitter1) && master;
            displayWidthTextBox.Visible = Has(ButtonsEnabled.DisplaywidthTextBox) && master;
            toolStripSeparator2.Visible = Has(ButtonsEnabled.Splitter2) && master;
            scrollBigLeftButton.Visible = Has(ButtonsEnabled.ScrollBackBig) && master;
            ScrollSmallLeftButton.Visible = Has(ButtonsEnabled.ScrollBackSmall) && master;
            scrollSmallRightButton.Visible = Has(ButtonsEnabled.ScrollForwardSmall) && master;
            scrollBigRightButton.Visible = Has(ButtonsEnabled.ScrollForwardBig) && master;
            toolStripSeparator3.Visible = Has(ButtonsEnabled.Splitter3) && master;
            GoToTextBox.Visible = Has(ButtonsEnabled.PositionTextBox) && master;
            toolStripSeparator4.Visible = Has(ButtonsEnabled.Splitter4) && master;
            undoButton.Visible = Has(ButtonsEnabled.UndoButton) && master;
            redoButton.Visible = Has(ButtonsEnabled.RedoButton) && master;
            toolStripSeparator5.Visible = Has(ButtonsEnabled.Splitter5) && master;
            panModeButton.Visible = Has(ButtonsEnabled.PanXButton);
            panModeXYButton.Visible = Has(ButtonsEnabled.PanXYButton);
            zoomModeButton.Visible = Has(ButtonsEnabled.ZoomXButton);
            zoomModeXYButton.Visible = Has(ButtonsEnabled.ZoomXYButton);
            toolStripButtonRescale.Visible = Has(ButtonsEnabled.UnzoomButton);
            toolStripButton_ZoomMaxOut.Visible = Has(ButtonsEnabled.ZoomOutMaxButton) && master;
            toolStripButtonOverview.Visible = Has(ButtonsEnabled.OverviewButton);
            toolStripSeparator12.Visible = Has(ButtonsEnabled.Splitter6) && !master;
            lMaster.Visible = Has(ButtonsEnabled.MasterLabel) && !master;
            yPanModeButton.Visible = Has(ButtonsEnabled.PanYButton);
            yZoomModeButton.Visible = Has(ButtonsEnabled.ZoomYButton);
            FireEnabledButtonsChanged();
        }

        protected void FireEnabledButtonsChanged()
        {
            EnabledButtonsChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool Has(ButtonsEnabled button)
        {
            // Every bit of the given flag must be set, so a combined flag counts only when all of
            // its parts are enabled.
            return (enabledButtons & button) == button;
        }

        private void ShowOverview(bool show)
        {
            // The overview is bound to this chart on its first show and stays bound when hidden.
            if (show && overview.ParentChart == null)
                overview.ParentChart = parentChart;
            splitContainer.Panel2Collapsed = !show;
            toolStripButtonOverview.Checked = show;
        }

        private void RefreshTimes()
        {
            ChartOperating operating = parentChart.ChartOperating;
            startTimeLabel.Text = "Start: " + TimeNDateConversions.TimeToDHMSF(new TimeSpan(operating.StartTime));
            endTimeLabel.Text = "End: " + TimeNDateConversions.TimeToDHMSF(new TimeSpan(operating.EndTime));
            positionLabel.Text = "Position: " + TimeNDateConversions.TimeToDHMSF(new TimeSpan(operating.PositionOffset));
            absTimeLabel.Text = "Absolute: " + TimeNDateConversions.TimeToDHMSF(new TimeSpan(operating.PositionAbsolute));
            // PositionAbsolute is read as a Windows file time and shown as a local date. Zero or
            // negative values show no date; the guard keeps FromFileTime from receiving a negative
            // time.
            dateLabel.Text = operating.PositionAbsolute > 0 ? DateTime.FromFileTime(operating.PositionAbsolute).ToShortDateString() : string.Empty;
        }

        private void RefreshButtonStates()
        {
            ChartOperating operating = parentChart.ChartOperating;
            // Start is enabled only while not live, Stop only while live.
            startDisplayButton.Enabled = !operating.Live;
            stopDisplayButton.Enabled = operating.Live;
            undoButton.Enabled = operating.UndoPossible;
            redoButton.Enabled = operating.RedoPossible;
            MouseModes mode = operating.ActiveMouseMode;
            // At most one mode button is checked. CURSOR, or any other mode, checks none.
            panModeButton.Checked = mode == MouseModes.PANNING_X;
            panModeXYButton.Checked = mode == MouseModes.PANNING_XY;
            yPanModeButton.Checked = mode == MouseModes.PANNING_Y;
            zoomModeButton.Checked = mode == MouseModes.ZOOM_X;
            zoomModeXYButton.Checked = mode == MouseModes.ZOOM_XY;
            yZoomModeButton.Checked = mode == MouseModes.ZOOM_Y;
        }

        /// <summary>A mode button switches its mode on, or off (cursor mode) when it is on.</summary>
        private void ToggleMode(MouseModes mode)
        {
            ChartOperating operating = parentChart.ChartOperating;
            // For example, with Pan X active, pressing Pan X returns to CURSOR, while pressing
            // Zoom X switches straight to Zoom X.
            operating.ActiveMouseMode = operating.ActiveMouseMode == mode ? MouseModes.CURSOR : mode;
        }

        /// <summary>Runs a button's action; its error goes to the scope's error handler.</summary>
        private void Run(Action action)
        {
            try
            {
                // The exception is caught so it does not escape the Click or KeyDown handler. It
                // is reported as ErrorType.Error.
                action();
            }
            catch (Exception ex)
            {
                parentChart.ParentScope.Errorhandler(ex, ErrorType.Error);
            }
        }

        private void TimeBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter acts. Text that does not parse is ignored silently and stays in the box
            // as typed.
            if (e.KeyCode != Keys.Enter)
                return;
            ChartOperating operating = parentChart.ChartOperating;
            TimeSpan span;
            if (!TimeNDateConversions.TryParseTimespan(((ToolStripTextBox)sender).Text, out span))
                return;
            // Both boxes share this handler; the sender decides whether the span is a width or a
            // position.
            if (sender == displayWidthTextBox)
                Run(() => operating.DisplayWidth = span.Ticks);
            else
                Run(() => operating.Goto(operating.StartTime + span.Ticks));
        }

        private ToolStripButton Button(string text, Action click)
        {
            var button = new ToolStripButton(text) { DisplayStyle = ToolStripItemDisplayStyle.Text };
            button.Click += (s, e) => Run(click);
            return button;
        }

        private void CreateItems()
        {
            ChartOperating operating = parentChart.ChartOperating;
            // These actions are bound to the ChartOperating read here. They keep acting on that
            // instance, as do the handlers attached in the constructor.
            startDisplayButton = Button("Start", operating.StartDisplay);
            stopDisplayButton = Button("Stop", operating.StopDisplay);
            displayWidthTextBox = new ToolStripTextBox { ToolTipText = "Display width" };
            scrollBigLeftButton = Button("<<", () => operating.ScrollBig(Direction.Reverse));
            ScrollSmallLeftButton = Button("<", () => operating.Scroll(Direction.Reverse));
            scrollSmallRightButton = Button(">", () => operating.Scroll(Direction.Forward));
            scrollBigRightButton = Button(">>", () => operating.ScrollBig(Direction.Forward));
            GoToTextBox = new ToolStripTextBox { ToolTipText = "Go to" };
            undoButton = Button("Undo", operating.UndoTimePositionChange);
            redoButton = Button("Redo", operating.RedoTimePositionChange);
            panModeButton = Button("Pan X", () => ToggleMode(MouseModes.PANNING_X));
            panModeXYButton = Button("Pan XY", () => ToggleMode(MouseModes.PANNING_XY));
            yPanModeButton = Button("Pan Y", () => ToggleMode(MouseModes.PANNING_Y));
            zoomModeButton = Button("Zoom X", () => ToggleMode(MouseModes.ZOOM_X));
            zoomModeXYButton = Button("Zoom XY", () => ToggleMode(MouseModes.ZOOM_XY));
            yZoomModeButton = Button("Zoom Y", () => ToggleMode(MouseModes.ZOOM_Y));
            toolStripButtonRescale = Button("Rescale", () => { foreach (ScopeViewControlYAxis axis in parentChart.Axes) axis.Style.Rescale(); });
            // Zoom out takes the record time of the whole scope, not of this chart.
            toolStripButton_ZoomMaxOut = Button("Zoom out", () => operating.DisplayWidth = parentChart.ParentScope.Operating.RecordTime);
            toolStripButtonOverview = Button("Overview", () => parentChart.Style.VisibleOverview = !parentChart.Style.VisibleOverview);
            // This label shows only on a chart that is not master.
            lMaster = new ToolStripLabel("Slave");
            displayWidthTextBox.KeyDown += TimeBox_KeyDown;
            GoToTextBox.KeyDown += TimeBox_KeyDown;
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripSeparator3 = new ToolStripSeparator();
            toolStripSeparator4 = new ToolStripSeparator();
            toolStripSeparator5 = new ToolStripSeparator();
            toolStripSeparator12 = new ToolStripSeparator();
            toolStripOps = new ToolStrip();
            // The toolbar shows the items in this order, from left to right.
            toolStripOps.Items.AddRange(new ToolStripItem[] { startDisplayButton, stopDisplayButton, toolStripSeparator1,
                displayWidthTextBox, toolStripSeparator2, scrollBigLeftButton, ScrollSmallLeftButton, scrollSmallRightButton,
                scrollBigRightButton, toolStripSeparator3, GoToTextBox, toolStripSeparator4, undoButton, redoButton,
                toolStripSeparator5, panModeButton, panModeXYButton, yPanModeButton, zoomModeButton, zoomModeXYButton,
                yZoomModeButton, toolStripButtonRescale, toolStripButton_ZoomMaxOut, toolStripButtonOverview,
                toolStripSeparator12, lMaster });

            startTimeLabel = new ToolStripLabel();
            endTimeLabel = new ToolStripLabel();
            positionLabel = new ToolStripLabel();
            absTimeLabel = new ToolStripLabel();
            dateLabel = new ToolStripLabel();
            timeSeparator1 = new ToolStripSeparator();
            timeSeparator2 = new ToolStripSeparator();
            timeSeparator3 = new ToolStripSeparator();
            timeSeparator4 = new ToolStripSeparator();
            toolStripTimes = new ToolStrip();
            toolStripTimes.Items.AddRange(new ToolStripItem[] { startTimeLabel, timeSeparator1, endTimeLabel, timeSeparator2,
                positionLabel, timeSeparator3, absTimeLabel, timeSeparator4, dateLabel });

            chartControl = new ChartControl { Dock = DockStyle.Fill, LayoutCharts = ChartControl.ChartLayout.SingleColumn };
            overview = new ScopeViewChartOverview { Dock = DockStyle.Fill };
            // The overview panel starts collapsed; ShowOverview opens it.
            splitContainer = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, Panel2Collapsed = true };
            splitContainer.Panel1.Controls.Add(chartControl);
            splitContainer.Panel2.Controls.Add(overview);

            toolStripContainer1 = new ToolStripContainer { Dock = DockStyle.Fill };
            toolStripContainer1.ContentPanel.Controls.Add(splitContainer);
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStripTimes);
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStripOps);
            Controls.Add(toolStripContainer1);
            // The events only report changes, so the initial enabled and checked states are set
            // here.
            RefreshButtonStates();
        }
    }
}
