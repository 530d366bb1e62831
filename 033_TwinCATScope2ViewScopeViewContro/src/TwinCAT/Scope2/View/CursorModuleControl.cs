/*
 * Shows the cursors of one chart as a tab per cursor holding its style editor, plus three lists
 * for status times, channel values (X-axis values in XY charts) and Y-axis values, each with one
 * column per cursor and optional delta columns for cursor pairs. Assigning CursorModule subscribes
 * to the module's events and builds everything through Init. Structural changes such as delta
 * mode, selection mode, precision or a renamed cursor tear the layout down with RemoveBindings and
 * rebuild it through RenewContent. Value events only rewrite cell text, found by row key and by
 * column Index + 1.
 */
namespace TwinCAT.Scope2.View
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using TwinCAT.Scope2.View.ScopeViewControlLib;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;
    using System.Collections.Generic;

    public partial class CursorModuleControl : UserControl
    {
        #region private members
        /// <summary>
        /// Set while this control itself rebuilds lists or writes button states, so the ItemChecked
        /// and toolbar handlers return early instead of pushing those programmatic changes back
        /// into the module.
        /// </summary>
        private bool ignoreChanges = false;
        /// <summary>
        /// Cleared when RefreshAxisValues finishes; SetFieldsVisibility and the VisibleChanged
        /// handler re-run the Y-axis refresh only while this is true.
        /// </summary>
        private bool yValuesDirty = false;
        /// <summary>
        /// Cleared when RefreshTimes finishes; SetFieldsVisibility and the VisibleChanged handler
        /// re-run the status-time refresh only while this is true.
        /// </summary>
        private bool xTimesDirty = false;
        /// <summary>
        /// Cleared when RefreshChannelValues finishes; SetFieldsVisibility and the VisibleChanged
        /// handler re-run the channel-value refresh only while this is true.
        /// </summary>
        private bool xValuesDirty = false;
        /// <summary>
        /// Text color stored by SetColors so tab pages created later by AddXCursor match the lists.
        /// </summary>
        private Color textColor;
        /// <summary>
        /// Inner background stored by SetColors and applied to tab pages created later by
        /// AddXCursor.
        /// </summary>
        private Color background;
        private Color backgroundOuter;
        /// <summary>
        /// The module whose cursors are shown; null leaves the control in the disabled SetDefault
        /// state. Change it only through the CursorModule property so the old module's
        /// subscriptions are removed first.
        /// </summary>
        private CursorModule cursorModule;
        /// <summary>
        /// True while the Control key is held in one of the three lists; the KeyDown handlers set
        /// it, the KeyUp handlers clear it, and Ctrl+C copies only while it is set. The flag is
        /// shared by all three lists.
        /// </summary>
        private bool ctrdown = false;

        #endregion private members

        #region constructors

        /// <summary>
        /// Builds the designer layout, then runs Init with no module, which clears the lists and
        /// disables the toolbar until CursorModule is assigned.
        /// </summary>
        public CursorModuleControl()
        {
            InitializeComponent();
            Init();
        }
        /// <summary>
        /// Same start-up as the default constructor, then hides the cursor add/remove buttons, the
        /// style toggle and their separators and collapses the style panel, leaving only the value
        /// lists.
        /// </summary>
        public CursorModuleControl(bool hideCursorButtons)
        {
            InitializeComponent();
            Init();
            HideCursorButton();
        }

        #endregion constructors

        #region public interface

        /// <summary>
        /// Assigning the instance already held does nothing. Otherwise the old module is
        /// unsubscribed first, since its events would keep rebuilding this control, and assigning
        /// null resets the control to the SetDefault state.
        /// </summary>
        public CursorModule CursorModule
        {
            get { return this.cursorModule; }
            set
            {
                if (this.cursorModule == value)
                {
                    return;
                }
                if (this.cursorModule != null)
                {
                    RemoveBindings();
                }

                // The field must hold the new module before Init runs, because Init subscribes to
                // and reads whatever module the field holds.
                this.cursorModule = value;

                Init();
            }

        }

        /// <summary>
        /// Applies the outer color to the toolbar and the inner color to the panels and lists; text
        /// and inner colors are also stored for tab pages added later. Tab pages that already exist
        /// keep their earlier colors.
        /// </summary>
        public void SetColors(Color textColor, Color backGroundOuter, Color backGroundInner)
        {
            BackColor = backGroundInner;
            toolStrip.BackColor = backGroundOuter;
            splitContainer1.BackColor = backGroundInner;
            listViewTimes.BackColor = backGroundInner;
            listViewTimes.ForeColor = textColor;
            this.textColor = textColor;
            this.background = backGroundInner;
            listViewChannelValues.BackColor = backGroundInner;
            listViewChannelValues.ForeColor = textColor;
            splitContainer1.Panel1.BackColor = backGroundInner;
            listViewAxisValues.BackColor = backGroundInner;
            listViewAxisValues.ForeColor = textColor;
        }
        #region initializing

        /// <summary>
        /// Rebuilds the control from the current module inside SuspendLayout with ignoreChanges
        /// set, because setting item.Checked while building rows raises ItemChecked, which would
        /// otherwise write the same values back into the module. Without a module it falls back to
        /// SetDefault; with one it subscribes six module events, which RemoveBindings must undo
        /// before Init runs again or each handler would fire twice.
        /// </summary>
        private void Init()
        {
            SuspendLayout();
            ignoreChanges = true;
            if (cursorModule == null)
            {
                SetDefault();
            }
            else
            {
                cursorModule.ChannelContentChanged += new EventHandler<EventArgs>(cursorModule_ChannelContentChanged);
                cursorModule.CursorRemovedEvent += new EventHandler<CursorEventArgs>(cursorModule_CursorRemovedEvent);
                cursorModule.CursorAddedEvent += new EventHandler<CursorEventArgs>(cursorModule_CursorAddedEvent);
                cursorModule.DeltaValuesChanged += new EventHandler(cursorModule_DeltaValuesChanged);
                cursorModule.CursorChangedEvent += new EventHandler<CursorChangedEventArgs>(cursorModule_CursorChangedEvent);
                cursorModule.PrecisionChanged += new EventHandler(cursorModule_PrecisionChanged);

                // XY charts have no status-time field: the Times button is checked, which
                // SetFieldsVisibility reads as hidden, and the button itself is hidden so the user
                // cannot bring the field back.
                toolStripButtonTimesOnOff.Checked = (cursorModule.ParentChart.ChartType == scopeDisplayModes.XY);
                toolStripButtonTimesOnOff.Visible = !(cursorModule.ParentChart.ChartType == scopeDisplayModes.XY);
                SetFieldsVisibility();

                SetStyles();
            }
            ignoreChanges = false;
            toolStrip.Renderer = new ToolStripNoBoarderSystemRenderer();
            ResumeLayout();

        }
        /// <summary>
        /// Called by the second constructor. Panel1 of splitContainer1 holds the cursor style tabs,
        /// so collapsing it removes the style editors from view together with the buttons that add
        /// or remove cursors.
        /// </summary>
        private void HideCursorButton()
        {
            toolStripButtonStyleOnOff.Visible = false;
            toolStripButtonNewHorCursor.Visible = false;
            toolStripButtonNewVertCursor.Visible = false;
            toolStripButtonRemoveHorCursor.Visible = false;
            toolStripButtonRemoveVertCursor.Visible = false;
            toolStripSeparator1.Visible = false;
            toolStripSeparator2.Visible = false;
            splitContainer1.Panel1Collapsed = true;
        }

        /// <summary>
        /// Empties the three lists and the tab control and turns off the toolbar buttons. The Style
        /// button is left checked, the state SetFieldsVisibility reads as the style field being
        /// hidden.
        /// </summary>
        private void SetDefault()
        {
            SetListViewTimesBasics();
            SetListViewChannelValuesBasics();
            SetListViewAxisValuesBasics();
            tabControlCursorStyle.TabPages.Clear();

            toolStripButtonNewHorCursor.Enabled = false;
            toolStripButtonNewVertCursor.Enabled = false;
            toolStripButtonRemoveHorCursor.Enabled = false;
            toolStripButtonRemoveVertCursor.Enabled = false;
            toolStripButtonShowSelection.Enabled = false;
            toolStripButtonShowSelection.Checked = false;
            toolStripButtonHideDelta.Enabled = false;
            toolStripButtonHideDelta.Checked = false;
            toolStripButtonCopy.Enabled = false;
            toolStripButton_Hex.Enabled = false;
            toolStripButton_Hex.Checked = false;
            toolStripButtonStyleOnOff.Enabled = false;
            toolStripButtonStyleOnOff.Checked = true;
            toolStripButtonTimesOnOff.Enabled = false;
            toolStripButtonTimesOnOff.Checked = false;
            toolStripButtonPickOnOff.Enabled = false;
            toolStripButtonPickOnOff.Checked = false;
            toolStripButtonAxisOnOff.Enabled = false;
            toolStripButtonAxisOnOff.Checked = false;
        }
        /// <summary>
        /// Builds the lists and tabs for a bound module: the basic rows first, then one tab and
        /// column set per cursor, then button states copied from the module. The rows must exist
        /// before the cursors are added, because AddXCursor and AddYCursor look rows up by their
        /// keys and insert subitems into them.
        /// </summary>
        private void SetStyles()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, false);
            SetListViewTimesBasics();
            SetListViewChannelValuesBasics();
            SetListViewAxisValuesBasics();
            tabControlCursorStyle.TabPages.Clear();

            // X cursors are added before Y cursors, so tab pages follow that order. Each cursor
            // inserts its column at its Index + 1, so the columns build up in the order these
            // lists are walked.
            foreach (ScopeViewControlCursor cursor in cursorModule.XCursor)
            {
                AddXCursor(cursor);
            }
            foreach (ScopeViewControlCursor cursor in cursorModule.YCursor)
            {
                AddYCursor(cursor);
            }

            toolStripButtonNewHorCursor.Enabled = true;
            toolStripButtonNewVertCursor.Enabled = true;
            toolStripButtonRemoveHorCursor.Enabled = true;
            toolStripButtonRemoveVertCursor.Enabled = true;
            toolStripButtonShowSelection.Enabled = true;
            // Writing Checked raises CheckedChanged; the handler sees ignoreChanges set by Init
            // and returns, so this does not start a second rebuild.
            toolStripButtonShowSelection.Checked = cursorModule.ShowSelectedOnly;
            toolStripButtonHideDelta.Enabled = true;
            toolStripButtonHideDelta.Checked = cursorModule.DeltaValues;
            toolStripButtonCopy.Enabled = true;
            toolStripButton_Hex.Enabled = true;
            // The Hex handler has no ignoreChanges check, so a change here writes HexValues back
            // to the module and replays the channel-value handler for each X cursor.
            toolStripButton_Hex.Checked = cursorModule.HexValues;
            toolStripButtonStyleOnOff.Enabled = true;
            toolStripButtonTimesOnOff.Enabled = true;
            toolStripButtonPickOnOff.Enabled = true;
            toolStripButtonAxisOnOff.Enabled = true;
            SetFieldsVisibility();
        }
        #endregion initializing

        #region (un)binding

        /// <summary>
        /// Undoes what Init and the Add methods subscribed. Cursors are walked from the highest
        /// index down so each RemoveXCursor or RemoveYCursor takes out the last cursor column,
        /// keeping the Index + 1 positions of the remaining cursors valid. The cursors stay in the
        /// module; only their tabs, columns and handlers leave this control.
        /// </summary>
        private void RemoveBindings()
        {
            for (int i = cursorModule.XCursor.Count - 1; i >= 0; i--)
            {
                cursorModule.XCursor[i].Style.ColorChanged -= new EventHandler(Style_ColorChanged);
                cursorModule.XCursor[i].Style.NameChanged -= new EventHandler(Style_NameChanged);
                RemoveXCursor(cursorModule.XCursor[i]);
            }
            for (int i = cursorModule.YCursor.Count - 1; i >= 0; i--)
            {
                cursorModule.YCursor[i].Style.ColorChanged -= new EventHandler(Style_ColorChanged);
                cursorModule.YCursor[i].Style.NameChanged -= new EventHandler(Style_NameChanged);
                RemoveYCursor(cursorModule.YCursor[i]);
            }
            cursorModule.ChannelContentChanged -= new EventHandler<EventArgs>(cursorModule_ChannelContentChanged);
            cursorModule.CursorAddedEvent -= new EventHandler<CursorEventArgs>(cursorModule_CursorAddedEvent);
            cursorModule.CursorRemovedEvent -= new EventHandler<CursorEventArgs>(cursorModule_CursorRemovedEvent);
            cursorModule.DeltaValuesChanged -= new EventHandler(cursorModule_DeltaValuesChanged);
            cursorModule.CursorChangedEvent -= new EventHandler<CursorChangedEventArgs>(cursorModule_CursorChangedEvent);
            cursorModule.PrecisionChanged -= new EventHandler(cursorModule_PrecisionChanged);
        }
        #endregion (un)binding

        #region initializing from chart connections

        /// <summary>
        /// Rebuilds the status-time list with one label column and up to three fixed rows. In
        /// ShowSelectedOnly mode checkboxes are off and a row appears only if its visibility flag
        /// is set; otherwise all three rows appear, each checkbox showing its flag.
        /// </summary>
        private void SetListViewTimesBasics()
        {
            //Clear the ListView
            listViewTimes.Items.Clear();
            listViewTimes.Columns.Clear();
            listViewTimes.Columns.Add("Status Times", 100, HorizontalAlignment.Left);

            if (cursorModule == null)
            {
                return;
            }

            listViewTimes.CheckBoxes = (!cursorModule.ShowSelectedOnly);

            //Add the constant Items
            if (cursorModule.AbsTimeVisible || !cursorModule.ShowSelectedOnly)
            {
                // Add(key, text, imageIndex) uses the label as both key and text, which is how
                // RefreshTimes and the Add and Remove methods find the row later.
                // UseItemStyleForSubItems is false so each cursor column can carry its own color.
                ListViewItem item = listViewTimes.Items.Add("Absolute Position", "Absolute Position", 1);
                item.UseItemStyleForSubItems = false;
                item.Checked = cursorModule.AbsTimeVisible;
            }

            if (cursorModule.RecordTimeVisible || !cursorModule.ShowSelectedOnly)
            {
                ListViewItem item = listViewTimes.Items.Add("Record Position", "Record Position", 1);
                item.UseItemStyleForSubItems = false;
                item.Checked = cursorModule.RecordTimeVisible;
            }

            if (cursorModule.ChartTimeVisible || !cursorModule.ShowSelectedOnly)
            {
                ListViewItem item = listViewTimes.Items.Add("Chart Position", "Chart Position", 1);
                item.UseItemStyleForSubItems = false;
                item.Checked = cursorModule.ChartTimeVisible;
            }
        }

        /// <summary>
        /// Rebuilds the middle list. XT and YT-overwrite charts get one row per acquired, visible
        /// channel, XY charts one row per visible, enabled X-axis, and other chart types get no
        /// columns or rows. Each row's Tag holds the style it shows, which the change handlers
        /// compare against the event sender.
        /// </summary>
        private void SetListViewChannelValuesBasics()
        {
            // Detaches the handlers of the previous rows before they are cleared: the line-color,
            // unit and parent-title handlers of channel rows, and the color and parent-title
            // handlers of the axis rows in XY mode.
            foreach (ListViewItem item in listViewChannelValues.Items)
            {
                if (item.Tag is ChannelStyle)
                {
                    TwinCAT.Scope2.View.ScopeViewControlLib.ChannelStyle style = (ChannelStyle)item.Tag;
                    style.LineColorChanged -= new EventHandler(Channel_LineColorChanged);
                    style.ResultingUnitChanged -= (Channel_ResultingUnitChanged);
                    if (style.ParentScopeStyled != null)
                    {
                        style.ParentScopeStyled.TitleChanged -= new EventHandler(Channel_TitleChanged);
                    }
                }
                else if (item.Tag is YAxisStyle)
                {
                    YAxisStyle style = (YAxisStyle)item.Tag;
                    style.ColorChanged -= new EventHandler(Axis_ColorChanged);
                    if (style.ParentScopeStyled != null)
                    {
                        style.ParentScopeStyled.TitleChanged -= new EventHandler(Axis_TitleChanged);
                    }
                }
            }
            //Clear the ListView
            listViewChannelValues.Items.Clear();
            listViewChannelValues.Columns.Clear();

            // The old rows are detached and cleared even without a module, so no row handler
            // outlives the module it came from.
            if (cursorModule == null)
            {
                return;
            }

            //Add the variable items
            if ((cursorModule.ParentChart.ChartType == scopeDisplayModes.YTOverwrite)
                || (cursorModule.ParentChart.ChartType == scopeDisplayModes.XT)
                )
            {
                listViewChannelValues.Columns.Add("Channel", 100, HorizontalAlignment.Left);
                // Checkboxes are hidden in ShowSelectedOnly mode, where a channel gets a row only
                // if its ShowCursorValue is set.
                listViewChannelValues.CheckBoxes = (!cursorModule.ShowSelectedOnly);
                foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
                {
                    if (channel.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly)
                    {
                        if (!channel.Acquisition.Disabled && channel.Style.Visible)
                        {
                            // Key and text are "Name [Unit]", e.g. channel Speed with unit rpm
                            // gives "Speed [rpm]". The refresh and remove methods rebuild this
                            // same string to find the row, so a unit change must also rewrite the
                            // key, which Channel_ResultingUnitChanged does.
                            ListViewItem item = listViewChannelValues.Items.Add(channel.Name + @" [" + channel.Style.ResultingUnit + @"]", channel.Name + @" [" + channel.Style.ResultingUnit + @"]", 1);
                            item.UseItemStyleForSubItems = false;
                            item.ForeColor = channel.Style.LineColor;
                            item.Checked = channel.Style.ShowCursorValue;
                            item.Tag = channel.Style;
                            // The line-color and unit handlers attached here are detached by the
                            // loop at the top of this method on the next rebuild.
                            channel.Style.LineColorChanged += (Channel_LineColorChanged);
                            channel.TitleChanged += (Channel_TitleChanged);
                            channel.Style.ResultingUnitChanged += (Channel_ResultingUnitChanged);
                        }
                    }
                }
            }
            else if (cursorModule.ParentChart.ChartType == scopeDisplayModes.XY)
            {
                // In XY charts this list shows X-axes instead of channels, and the rows are keyed
                // by axis name alone.
                listViewChannelValues.Columns.Add("X-Axes", 100, HorizontalAlignment.Left);
                listViewChannelValues.CheckBoxes = (!cursorModule.ShowSelectedOnly);
                foreach (ScopeViewControlXYAxis xAxis in cursorModule.ParentChart.Axes)
                {
                    if (xAxis.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly)
                    {
                        if (xAxis.Style.Visible && xAxis.Style.Enabled)
                        {
                            ListViewItem item = listViewChannelValues.Items.Add(xAxis.Name, xAxis.Name, 1);
                            item.UseItemStyleForSubItems = false;
                            item.Checked = xAxis.Style.ShowCursorValue;
                            item.ForeColor = xAxis.Style.Color;
                            item.Tag = xAxis.Style;
                            xAxis.Style.ColorChanged += new EventHandler(Axis_ColorChanged);
                            if (xAxis.Style.ParentScopeStyled != null)
                            {
                                xAxis.Style.ParentScopeStyled.TitleChanged += new EventHandler(Axis_TitleChanged);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the row whose Tag is the changed style and rewrites text, key and tooltip to the
        /// new "Name [Unit]" string so later key lookups still find it, then refreshes the channel
        /// values of each cursor in the module. Exceptions are reported through Errorhandler.
        /// </summary>
        void Channel_ResultingUnitChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (ListViewItem item in listViewChannelValues.Items)
                {
                    if (((ChannelStyle)item.Tag) == ((ChannelStyle)sender))
                    {
                        item.Text = ((ChannelStyle)sender).Name + @" [" + ((ChannelStyle)sender).ResultingUnit + @"]";
                        item.Name = item.Text;
                        item.ToolTipText = item.Text;
                    }

                }
                foreach (ScopeViewControlCursor cursor in this.CursorModule.Cursors)
                {
                    RefreshChannelValues(cursor);
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Runs when a channel title changes: rows whose style's parent is the sender get the new
        /// "Name [Unit]" as text, key and tooltip, so key lookups keep working.
        /// </summary>
        private void Channel_TitleChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (ListViewItem item in listViewChannelValues.Items)
                {
                    if (((ChannelStyle)item.Tag).ParentScopeStyled == sender)
                    {
                        item.Text = ((ScopeViewControlChannel)sender).Name + @" [" + ((ScopeViewControlChannel)sender).Style.ResultingUnit + @"]";
                        item.Name = item.Text;
                        item.ToolTipText = item.Text;
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Recolors the row text of the channel whose style raised the event; rows are matched by
        /// reference on their Tag.
        /// </summary>
        void Channel_LineColorChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (ListViewItem item in listViewChannelValues.Items)
                {
                    if (item.Tag == sender)
                    {
                        item.ForeColor = ((ChannelStyle)sender).LineColor;
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }
        /// <summary>
        /// Rebuilds the Y-axis list with one row per enabled, visible chart axis, limited to axes
        /// with ShowCursorValue set in ShowSelectedOnly mode. Each row's Tag must be a YAxisStyle,
        /// because the detach loop at the top casts it without checking.
        /// </summary>
        private void SetListViewAxisValuesBasics()
        {
            foreach (object item in listViewAxisValues.Items)
            {
                YAxisStyle style = (YAxisStyle)((ListViewItem)item).Tag;
                style.ColorChanged -= new EventHandler(Axis_ColorChanged);
                style.EnabledChanged -= new EventHandler(Axis_EnableChanged);
                if (style.ParentScopeStyled != null)
                {
                    style.ParentScopeStyled.TitleChanged -= new EventHandler(Axis_TitleChanged);
                }
            }
            //Clear the ListView
            listViewAxisValues.Items.Clear();
            listViewAxisValues.Columns.Clear();
            listViewAxisValues.Columns.Add("Y-Axes", 100, HorizontalAlignment.Left);

            if (cursorModule == null)
            {
                return;
            }
            listViewAxisValues.CheckBoxes = (!cursorModule.ShowSelectedOnly);
            //Add the variable items
            foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
            {
                if (axis.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly)
                {
                    if (axis.Style.Enabled && axis.Style.Visible)
                    {
                        ListViewItem item = listViewAxisValues.Items.Add(axis.Name, axis.Name, 1);
                        item.UseItemStyleForSubItems = false;
                        item.Checked = axis.Style.ShowCursorValue;
                        item.ForeColor = axis.Style.Color;
                        item.Tag = axis.Style;
                        axis.Style.ColorChanged += (Axis_ColorChanged);
                        if (axis.Style.ParentScopeStyled != null)
                        {
                            axis.Style.ParentScopeStyled.TitleChanged += (Axis_TitleChanged);
                        }
                    }
                }
                // EnabledChanged is hooked for each axis, including axes without a row, so
                // enabling a hidden axis can trigger a rebuild. Removing first keeps one
                // subscription per axis across rebuilds; removing a handler that is not attached
                // does nothing.
                axis.Style.EnabledChanged -= new EventHandler(Axis_EnableChanged);
                axis.Style.EnabledChanged += new EventHandler(Axis_EnableChanged);
            }
        }

        /// <summary>
        /// Switching an axis on or off changes which rows exist, so the whole control is rebuilt
        /// before each cursor's RefreshCursors is called.
        /// </summary>
        private void Axis_EnableChanged(object sender, EventArgs e)
        {
            RenewContent();
            foreach (ScopeViewControlCursor cursor in this.cursorModule.Cursors)
            {
                cursor.RefreshCursors();
            }
        }

        /// <summary>
        /// Gives the Y-axis row whose style's parent is the sender the axis's new title as text,
        /// key and tooltip.
        /// </summary>
        private void Axis_TitleChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (ListViewItem item in listViewAxisValues.Items)
                {
                    if (((YAxisStyle)item.Tag).ParentScopeStyled == sender)
                    {
                        item.Text = ((ScopeViewControlYAxis)sender).Title;
                        item.Name = item.Text;
                        item.ToolTipText = item.Text;
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Recolors the Y-axis row whose Tag is the style that raised the event.
        /// </summary>
        void Axis_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (ListViewItem item in listViewAxisValues.Items)
                {
                    if (item.Tag == sender)
                    {
                        item.ForeColor = ((YAxisStyle)sender).Color;
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// A cursor's column sits at Index + 1 in each list it appears in, so a color change
        /// recolors that subitem: X cursors in the times and channel lists, Y cursors in the axis
        /// list. Rows with too few subitems are skipped, and delta columns keep their color.
        /// </summary>
        void Style_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is CursorStyle)
                {
                    ScopeViewControlCursor cursor = ((CursorStyle)sender).ParentCursor;
                    if (cursorModule.XCursor.Contains(cursor))
                    {
                        foreach (ListViewItem item in listViewTimes.Items)
                        {
                            if (item.SubItems.Count > (cursor.Index + 1))
                            {
                                item.SubItems[cursor.Index + 1].ForeColor = cursor.Style.Color;
                            }
                        }
                        foreach (ListViewItem item in listViewChannelValues.Items)
                        {
                            if (item.SubItems.Count > (cursor.Index + 1))
                            {
                                item.SubItems[cursor.Index + 1].ForeColor = cursor.Style.Color;
                            }
                        }
                    }
                    else if (cursorModule.YCursor.Contains(cursor))
                    {
                        foreach (ListViewItem item in listViewAxisValues.Items)
                        {
                            if (item.SubItems.Count > (cursor.Index + 1))
                            {
                                item.SubItems[cursor.Index + 1].ForeColor = cursor.Style.Color;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// A cursor's name is both its column header and the key the Remove methods use to find its
        /// column, so a rename rebuilds the control instead of patching headers.
        /// </summary>
        void Style_NameChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is CursorStyle)
                {
                    RenewContent();
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Rebuilds the control from scratch. If two chart channels share a name, it returns
        /// without touching anything; rows are keyed by "Name [Unit]", so such channels with equal
        /// units would share a key. Otherwise RemoveBindings detaches the old subscriptions before
        /// Init adds new ones, so no handler is attached twice.
        /// </summary>
        public void RenewContent()
        {
            HashSet<string> channelsCheck = new HashSet<string>();
            foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
            {
                if (!channelsCheck.Add(channel.Name))
                {
                    return;
                }
            }
            RemoveBindings();
            Init();
        }
        #endregion initializing from chart connections
        /// <summary>
        /// Enables or disables the toolbar, the style tabs and the three split containers together;
        /// the lists inside the containers follow their parent's state.
        /// </summary>
        internal void SetEnable(bool on)
        {
            toolStrip.Enabled = on;
            tabControlCursorStyle.Enabled = on;
            splitContainer1.Enabled = on;
            splitContainer2.Enabled = on;
            splitContainer3.Enabled = on;
        }
        /// <summary>
        /// Selects the style tab at the given index; tabs stand in the order they were added, X
        /// cursors first after a rebuild.
        /// </summary>
        private void ChangeCursor(int cursorIdx)
        {
            tabControlCursorStyle.SelectedIndex = cursorIdx;
        }
        /// <summary>
        /// Shows the exception message in a modal box owned by this control and titled with the
        /// application's product name.
        /// </summary>
        private void Errorhandler(Exception err)
        {
            if (this != null)
            {
                MessageBox.Show(this, err.Message, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                MessageBox.Show(err.Message, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        #endregion public interface

        #region button handling

        /// <summary>
        /// Asks the module for a new X cursor with NewCursor(false). lock(this) and ignoreChanges
        /// keep reentrant calls during the add from acting, and the early return skips the reset,
        /// so a flag set by an outer operation stays set. No tab or column is added here;
        /// AddXCursor runs from cursorModule_CursorAddedEvent and SetStyles.
        /// </summary>
        private void AddXCursor_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    ignoreChanges = true;
                    cursorModule.NewCursor(false);
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
                ignoreChanges = false;
            }
        }
        #region Style
        /// <summary>
        /// Creates the cursor's style tab with a docked CursorStyleControl, hooks its color and
        /// name events, selects the new tab and then adds its columns to the times and channel
        /// lists. The tab's Tag holds the cursor, which RemoveXCursor uses to find it.
        /// </summary>
        private void AddXCursor(ScopeViewControlCursor cursor)
        {
            CursorStyleControl cursorStyleControl = new CursorStyleControl(cursor.Style);
            cursor.Style.ColorChanged += new EventHandler(Style_ColorChanged);
            cursor.Style.NameChanged += new EventHandler(Style_NameChanged);
            TabPage tabPage = new TabPage(cursor.Style.Name);
            tabPage.Controls.Add(cursorStyleControl);
            cursorStyleControl.Dock = DockStyle.Fill;
            tabPage.Tag = cursor;
            tabPage.BackColor = background;
            tabPage.ForeColor = textColor;
            tabControlCursorStyle.TabPages.Add(tabPage);
            tabControlCursorStyle.SelectedTab = tabPage;
            AddXCursorStatusTimes(cursor);
            AddXCursorChannelValues(cursor);

        }
        #endregion Style
        #region Status Times

        /// <summary>
        /// Inserts the cursor's column at Index + 1, header and key being the cursor name, with a
        /// "0" subitem in the cursor color in each existing row. In delta mode a cursor at index n
        /// then appends n delta columns against the earlier cursors: X3 at index 2 adds "X3 - X1"
        /// and "X3 - X2". Finally it hooks StatusTimesChanged and calls that handler once so the
        /// new cells get filled.
        /// </summary>
        private void AddXCursorStatusTimes(ScopeViewControlCursor cursor)
        {
            listViewTimes.Columns.Insert(cursor.Index + 1, cursor.Style.Name, cursor.Style.Name, 100);
            // These conditions mirror SetListViewTimesBasics so subitems go only into rows that
            // exist; changing one without the other breaks the Items[key] lookups here.
            if (cursorModule.AbsTimeVisible || !cursorModule.ShowSelectedOnly)
            {
                listViewTimes.Items["Absolute Position"].SubItems.Insert(cursor.Index + 1, new ListViewItem.ListViewSubItem(listViewTimes.Items["Absolute Position"], "0", cursor.Style.Color, listViewTimes.BackColor, listViewTimes.Font));
            }
            if (cursorModule.RecordTimeVisible || !cursorModule.ShowSelectedOnly)
            {
                listViewTimes.Items["Record Position"].SubItems.Insert(cursor.Index + 1, new ListViewItem.ListViewSubItem(listViewTimes.Items["Record Position"], "0", cursor.Style.Color, listViewTimes.BackColor, listViewTimes.Font));
            }
            if (cursorModule.ChartTimeVisible || !cursorModule.ShowSelectedOnly)
            {
                listViewTimes.Items["Chart Position"].SubItems.Insert(cursor.Index + 1, new ListViewItem.ListViewSubItem(listViewTimes.Items["Chart Position"], "0", cursor.Style.Color, listViewTimes.BackColor, listViewTimes.Font));
            }

            if (cursorModule.DeltaValues && cursor.Index > 0)
            {
                for (int i = 0; i < cursor.Index; ++i)
                {
                    listViewTimes.Columns.Add(cursor.Style.Name + " - " + cursorModule.XCursor[i].Style.Name, 80, HorizontalAlignment.Left);
                    if (cursorModule.AbsTimeVisible || !cursorModule.ShowSelectedOnly)
                    {
                        listViewTimes.Items["Absolute Position"].SubItems.Add("0");
                    }
                    if (cursorModule.RecordTimeVisible || !cursorModule.ShowSelectedOnly)
                    {
                        listViewTimes.Items["Record Position"].SubItems.Add("0");
                    }
                    if (cursorModule.ChartTimeVisible || !cursorModule.ShowSelectedOnly)
                    {
                        listViewTimes.Items["Chart Position"].SubItems.Add("0");
                    }
                }
            }

            cursor.StatusTimesChanged += new EventHandler(cursor_StatusTimesChanged);
            cursor_StatusTimesChanged(cursor, EventArgs.Empty);
        }
        #endregion Status Times
        #region Channel Values

        /// <summary>
        /// Adds the cursor's column to the middle list the way AddXCursorStatusTimes does for
        /// times: one inserted column with a "0" cell per channel row, or per X-axis row in XY
        /// charts, then delta columns against each earlier cursor in delta mode. The filters repeat
        /// those of SetListViewChannelValuesBasics so each key looked up exists.
        /// </summary>
        private void AddXCursorChannelValues(ScopeViewControlCursor cursor)
        {
            if ((cursorModule.ParentChart.ChartType == scopeDisplayModes.YTOverwrite)
                || (cursorModule.ParentChart.ChartType == scopeDisplayModes.XT)
                )
            {
                listViewChannelValues.Columns.Insert(cursor.Index + 1, cursor.Style.Name, cursor.Style.Name, 100);
                foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
                {
                    if (channel.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly)
                    {
                        if (!channel.Acquisition.Disabled && channel.Style.Visible)
                        {
                            listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems.Insert(cursor.Index + 1, new ListViewItem.ListViewSubItem(listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"], "0", cursor.Style.Color, listViewTimes.BackColor, listViewTimes.Font));
                        }
                    }
                }
                if (cursorModule.DeltaValues && cursor.Index > 0)
                {
                    for (int i = 0; i < cursor.Index; ++i)
                    {
                        listViewChannelValues.Columns.Add(cursor.Style.Name + " - " + cursorModule.XCursor[i].Style.Name, 80, HorizontalAlignment.Left);
                        foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
                        {
                            if (channel.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly)
                            {
                                if (!channel.Acquisition.Disabled && channel.Style.Visible)
                                {
                                    listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems.Add("0");
                                }
                            }
                        }

                    }
                }
            }
            else if (cursorModule.ParentChart.ChartType == scopeDisplayModes.XY)
            {
                listViewChannelValues.Columns.Insert(cursor.Index + 1, cursor.Style.Name, cursor.Style.Name, 100);
                foreach (ScopeViewControlXYAxis axis in cursorModule.ParentChart.Axes)
                {
                    if ((axis.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly) && axis.Style.Visible && axis.Style.Enabled)
                    {
                        listViewChannelValues.Items[axis.Name].SubItems.Insert(cursor.Index + 1, new ListViewItem.ListViewSubItem(listViewAxisValues.Items[axis.Name], "0", cursor.Style.Color, listViewTimes.BackColor, listViewTimes.Font));
                    }
                }
                if (cursorModule.DeltaValues && cursor.Index > 0)
                {
                    for (int i = 0; i < cursor.Index; ++i)
                    {
                        listViewChannelValues.Columns.Add(cursor.Style.Name + " - " + cursorModule.XCursor[i].Style.Name, 80, HorizontalAlignment.Left);
                        foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
                        {
                            if ((axis.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly) && axis.Style.Visible && axis.Style.Enabled)
                            {
                                listViewChannelValues.Items[axis.Name].SubItems.Add("0");
                            }
                        }
                    }
                }
            }

            // Hooks channel-value updates and runs the handler once to fill the fresh column.
            cursor.ChannelValuesChanged += new EventHandler(cursor_ChannelValuesChanged);
            cursor_ChannelValuesChanged(cursor, EventArgs.Empty);

        }
        /// <summary>
        /// Writes one X cursor's positions into its column of the times list: Tag gets the raw
        /// position and Text its formatted string, blank in MultiValuesArray charts. In delta mode
        /// it then recomputes the delta columns for the X cursor pairs and clears xTimesDirty.
        /// Exceptions are swallowed.
        /// </summary>
        private void RefreshTimes(ScopeViewControlCursor cursor)
        {
            try
            {
                listViewTimes.SuspendLayout();
                if (!cursorModule.Cursors.Contains(cursor))
                {
                    return;
                }
                // The first row must already have a subitem at Index + 1; until
                // AddXCursorStatusTimes has run for this cursor there is no cell to write into.
                if (listViewTimes.Items.Count == 0 || listViewTimes.Items[0].SubItems.Count <= cursor.Index + 1)
                {
                    return;
                }
                if (cursorModule.AbsTimeVisible || !cursorModule.ShowSelectedOnly)
                {
                    listViewTimes.Items["Absolute Position"].SubItems[cursor.Index + 1].Tag = cursor.StatusTimes.AbsolutePosition;
                    if (CursorModule.ParentChart.ChartType == scopeDisplayModes.MultiValuesArray)
                    {
                        listViewTimes.Items["Absolute Position"].SubItems[cursor.Index + 1].Text = @"";
                    }
                    else
                    {
                        listViewTimes.Items["Absolute Position"].SubItems[cursor.Index + 1].Text = cursor.StatusTimes.AbsPosString;
                    }
                    listViewTimes.Items["Absolute Position"].SubItems[cursor.Index + 1].ForeColor = cursor.Style.Color;
                }
                if (cursorModule.RecordTimeVisible || !cursorModule.ShowSelectedOnly)
                {
                    listViewTimes.Items["Record Position"].SubItems[cursor.Index + 1].Tag = cursor.StatusTimes.RelativePosition;
                    if (CursorModule.ParentChart.ChartType == scopeDisplayModes.MultiValuesArray)
                    {
                        listViewTimes.Items["Record Position"].SubItems[cursor.Index + 1].Text = @"";
                    }
                    else
                    {
                        listViewTimes.Items["Record Position"].SubItems[cursor.Index + 1].Text = cursor.StatusTimes.RelPosString;
                    }
                    listViewTimes.Items["Record Position"].SubItems[cursor.Index + 1].ForeColor = cursor.Style.Color;
                }
                if (cursorModule.ChartTimeVisible || !cursorModule.ShowSelectedOnly)
                {
                    listViewTimes.Items["Chart Position"].SubItems[cursor.Index + 1].Tag = cursor.StatusTimes.ChartPosition;
                    if (CursorModule.ParentChart.ChartType == scopeDisplayModes.MultiValuesArray)
                    {
                        listViewTimes.Items["Chart Position"].SubItems[cursor.Index + 1].Text = @"";
                    }
                    else
                    {
                        listViewTimes.Items["Chart Position"].SubItems[cursor.Index + 1].Text = cursor.StatusTimes.ChartPosString;
                    }
                    listViewTimes.Items["Chart Position"].SubItems[cursor.Index + 1].ForeColor = cursor.Style.Color;
                }

                // Delta columns start after the label and the Count cursor columns and follow the
                // order AddXCursorStatusTimes appended them: for each i from 1, each k below i.
                // With three cursors column 4 holds C1-C0, column 5 C2-C0 and column 6 C2-C1.
                if (cursorModule.DeltaValues && cursorModule.XCursor.Count > 1)
                {
                    int column = cursorModule.XCursor.Count + 1;
                    for (int i = 1; i < cursorModule.XCursor.Count; ++i)
                    {
                        for (int k = 0; k < i; ++k)
                        {
                            // The delta is the later cursor's chart position minus the earlier
                            // one, in 100 ns ticks. A negative span is shown as "-" plus its
                            // absolute value, so -15,000,000 ticks is formatted as 1 s 500 ms with
                            // a leading minus.
                            TimeSpan timeSpan = TimeSpan.FromTicks(cursorModule.XCursor[i].StatusTimes.ChartPosition - cursorModule.XCursor[k].StatusTimes.ChartPosition);
                            string neg = "";
                            if (timeSpan.Ticks < 0)
                            {
                                neg = "-";
                                timeSpan = timeSpan.Negate();
                            }
                            // ChartTimeFormat gets 0 for placeholder 0, then days, hours, minutes,
                            // seconds, whole milliseconds and TotalMilliseconds modulo 1000, which
                            // keeps sub-millisecond fractions: 1.50025 s gives 500 and 500.25.
                            string timeStr = neg + (String.Format(cursorModule.ChartTimeFormat, 0, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds, timeSpan.TotalMilliseconds % 1000));
                            if (cursorModule.AbsTimeVisible || !cursorModule.ShowSelectedOnly)
                            {
                                // The same delta text goes into each of the three rows that exist.
                                // A row lacking this column ends the inner loop for the current i.
                                if (listViewTimes.Items["Absolute Position"].SubItems.Count > column)
                                {
                                    if (CursorModule.ParentChart.ChartType == scopeDisplayModes.MultiValuesArray)
                                    {
                                        listViewTimes.Items["Absolute Position"].SubItems[column].Text = @"";
                                    }
                                    else
                                    {
                                        listViewTimes.Items["Absolute Position"].SubItems[column].Text = timeStr;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (cursorModule.RecordTimeVisible || !cursorModule.ShowSelectedOnly)
                            {
                                if (listViewTimes.Items["Record Position"].SubItems.Count > column)
                                {
                                    if (CursorModule.ParentChart.ChartType == scopeDisplayModes.MultiValuesArray)
                                    {
                                        listViewTimes.Items["Record Position"].SubItems[column].Text = @"";
                                    }
                                    else
                                    {
                                        listViewTimes.Items["Record Position"].SubItems[column].Text = timeStr;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (cursorModule.ChartTimeVisible || !cursorModule.ShowSelectedOnly)
                            {
                                if (listViewTimes.Items["Chart Position"].SubItems.Count > column)
                                {
                                    if (CursorModule.ParentChart.ChartType == scopeDisplayModes.MultiValuesArray)
                                    {
                                        listViewTimes.Items["Chart Position"].SubItems[column].Text = @"";
                                    }
                                    else
                                    {
                                        listViewTimes.Items["Chart Position"].SubItems[column].Text = timeStr;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            column++;
                        }
                    }
                }
                // Clearing the dirty flag tells SetFieldsVisibility and the VisibleChanged handler
                // that no catch-up refresh is needed.
                listViewTimes.ResumeLayout();
                xTimesDirty = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes one X cursor's picked values into its column of the middle list, recomputes the
        /// delta columns and clears xValuesDirty. XY charts match values to X-axes, XT and
        /// YT-overwrite charts to channels, and other chart types write nothing. Exceptions are
        /// swallowed, leaving a partly written column as it is.
        /// </summary>
        private void RefreshChannelValues(ScopeViewControlCursor cursor)
        {
            try
            {
                if (cursorModule.ParentChart.ChartType == scopeDisplayModes.XY)
                {
                    int i = 0;
                    if (!cursorModule.Cursors.Contains(cursor))
                    {
                        return;
                    }
                    // i counts each chart axis, including axes without a row, so ChannelValues[i]
                    // is taken by the axis's position in the chart, not by its row position.
                    foreach (ScopeViewControlXYAxis axis in cursorModule.ParentChart.Axes)
                    {
                        if (listViewChannelValues.Items.ContainsKey(axis.Name))
                        {
                            if (cursor.ChannelValues.Count <= i)
                            {
                                break;
                            }
                            listViewChannelValues.Items[axis.Name].SubItems[cursor.Index + 1].Tag = cursor.ChannelValues[i];
                            listViewChannelValues.Items[axis.Name].SubItems[cursor.Index + 1].Text = ChannelValuesToString(cursor.ChannelValues[i]);
                        }
                        i++;
                    }
                    if (cursorModule.DeltaValues && cursorModule.XCursor.Count > 1)
                    {
                        int column = cursorModule.XCursor.Count + 1;
                        for (int j = 1; j < cursorModule.XCursor.Count; ++j)
                        {
                            // The for header advances column together with k, so a break in the
                            // axis loop below still moves on to the next delta column.
                            for (int k = 0; k < j; ++k, ++column)
                            {
                                if (listViewChannelValues.Columns.Count <= column)
                                {
                                    break;
                                }
                                i = 0;
                                foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
                                {
                                    if (listViewChannelValues.Items.ContainsKey(axis.Name))
                                    {
                                        // A cell is skipped when either cursor lacks a value at i
                                        // or their value lists differ in length; otherwise it
                                        // shows ObjectMathes.Subtract of the later and the earlier
                                        // cursor's value.
                                        if ((cursorModule.XCursor[j].ChannelValues.Count <= i) || (cursorModule.XCursor[k].ChannelValues.Count <= i) || (cursorModule.XCursor[j].ChannelValues.Count != cursorModule.XCursor[k].ChannelValues.Count))
                                        {
                                            break;
                                        }
                                        object deltaValue = ObjectMathes.Subtract(cursorModule.XCursor[j].ChannelValues[i], cursorModule.XCursor[k].ChannelValues[i]);
                                        listViewChannelValues.Items[axis.Name].SubItems[column].Tag = deltaValue;
                                        listViewChannelValues.Items[axis.Name].SubItems[column].Text = ChannelValuesToString(deltaValue);
                                    }
                                    i++;
                                }
                            }
                        }
                    }
                    xValuesDirty = false;
                }
                else if ((cursorModule.ParentChart.ChartType == scopeDisplayModes.YTOverwrite)
                        || (cursorModule.ParentChart.ChartType == scopeDisplayModes.XT)
                            )
                {
                    int i = 0;
                    if (!cursorModule.Cursors.Contains(cursor))
                    {
                        return;
                    }
#region Messung Hex
                    // Here i counts only acquired, visible channels, the same filter the rows are
                    // built with, so ChannelValues is read in that filtered order even for
                    // channels that have no row.
                    foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
                    {
                        if (!channel.Acquisition.Disabled && channel.Style.Visible)
                        {
                            if (listViewChannelValues.Items.ContainsKey(channel.Name + @" [" + channel.Style.ResultingUnit + @"]"))
                            {
                                if (cursor.ChannelValues.Count <= i)
                                {
                                    break;
                                }
                                listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems[cursor.Index + 1].Tag = cursor.ChannelValues[i];
                                // In hex mode values other than double, float and bool are written
                                // as "0x" plus uppercase hex digits, e.g. an int 255 becomes
                                // "0xFF"; the rest go through ChannelValuesToString.
                                if ((cursorModule.HexValues) && (cursor.ChannelValues[i].GetType() != typeof(Double)) && (cursor.ChannelValues[i].GetType() != typeof(float)) && (cursor.ChannelValues[i].GetType() != typeof(bool)))
                                {
                                    listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems[cursor.Index + 1].Text = String.Format("0x{0:X}", cursor.ChannelValues[i]);
                                }
                                else
                                {
                                    listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems[cursor.Index + 1].Text = (ChannelValuesToString(cursor.ChannelValues[i]));
                                }
                            }
                            i++;
                        }
                    }
#endregion Messung Hex
                    if (cursorModule.DeltaValues && cursorModule.XCursor.Count > 1)
                    {
                        int column = cursorModule.XCursor.Count + 1;
                        for (int j = 1; j < cursorModule.XCursor.Count; ++j)
                        {
                            for (int k = 0; k < j; ++k, ++column)
                            {
                                if (listViewChannelValues.Columns.Count <= column)
                                {
                                    break;
                                }
                                i = 0;
#region Deltawerte Hex
                                foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
                                {
                                    if (!channel.Acquisition.Disabled && channel.Style.Visible)
                                    {
                                        if (listViewChannelValues.Items.ContainsKey(channel.Name + @" [" + channel.Style.ResultingUnit + @"]"))
                                        {
                                            if ((cursorModule.XCursor[j].ChannelValues.Count <= i) || (cursorModule.XCursor[k].ChannelValues.Count <= i) || (cursorModule.XCursor[j].ChannelValues.Count != cursorModule.XCursor[k].ChannelValues.Count))
                                            {
                                                break;
                                            }
                                            object deltaValue = ObjectMathes.Subtract(cursorModule.XCursor[j].ChannelValues[i], cursorModule.XCursor[k].ChannelValues[i]);
                                            listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems[column].Tag = deltaValue;
                                            if ((cursorModule.HexValues) && (deltaValue.GetType() != typeof(Double)) && (deltaValue.GetType() != typeof(float)) && (deltaValue.GetType() != typeof(bool)))
                                            {
                                                // For deltas the digits come from
                                                // ObjectMathes.ToHexString; a string argument
                                                // ignores the X specifier, so the text is "0x"
                                                // followed by that string.
                                                string hexString = ObjectMathes.ToHexString(deltaValue);
                                                listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems[column].Text = (String.Format("0x{0:X}", hexString));
                                            }
                                            else
                                            {
                                                listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems[column].Text = (ChannelValuesToString(deltaValue));
                                            }
                                        }
                                        i++;
                                    }
                                }
#endregion Deltawerte Hex
                            }
                        }
                    }
                    xValuesDirty = false;
                }
            }

            catch
            {
            }
        }

        /// <summary>
        /// Formats a cell value: bool as True or False, IFormattable values in the general format
        /// at the module's precision and current culture, anything else through ToString. With
        /// Precision 4, 3.14159 becomes "3.142" and 123456.0 becomes "1.235E+05"; Precision 0
        /// yields "G0", the type's default precision.
        /// </summary>
        private string ChannelValuesToString(object channelValue)
        {
            if (channelValue is bool)
            {
                return channelValue.ToString();
            }
            else if (channelValue is IFormattable)
            {
                return ((IFormattable)channelValue).ToString(@"G" + CursorModule.Precision, null);
            }
            else
            {
                return channelValue.ToString();
            }
        }

        #endregion Channel Values
        #endregion button handling
        #region Y-Buttons
        /// <summary>
        /// Same as AddXCursor_Click but requests a Y cursor with NewCursor(true); its tab and
        /// column come from cursorModule_CursorAddedEvent.
        /// </summary>
        private void AddYCursor_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    ignoreChanges = true;
                    cursorModule.NewCursor(true);

                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
                ignoreChanges = false;
            }
        }
        /// <summary>
        /// Creates the Y cursor's style tab, hooks its color and name events, selects it and adds
        /// its column to the axis list. Unlike AddXCursor it leaves the tab page's colors at their
        /// defaults.
        /// </summary>
        private void AddYCursor(ScopeViewControlCursor cursor)
        {
            CursorStyleControl cursorStyleControl = new CursorStyleControl(cursor.Style);
            cursor.Style.ColorChanged += new EventHandler(Style_ColorChanged);
            cursor.Style.NameChanged += new EventHandler(Style_NameChanged);
            TabPage tabPage = new TabPage(cursor.Style.Name);
            tabPage.Controls.Add(cursorStyleControl);
            cursorStyleControl.Dock = DockStyle.Fill;
            tabPage.Tag = cursor;
            tabControlCursorStyle.TabPages.Add(tabPage);
            tabControlCursorStyle.SelectedTab = tabPage;
            AddYCursorAxisValues(cursor);
        }
        /// <summary>
        /// Inserts the Y cursor's column at Index + 1 with a "0" cell in each axis row, appends
        /// Index delta columns against the earlier Y cursors in delta mode, then hooks
        /// AxesValuesChanged and runs the handler once. The filters must match
        /// SetListViewAxisValuesBasics so Items[axis.Name] finds each row.
        /// </summary>
        private void AddYCursorAxisValues(ScopeViewControlCursor cursor)
        {
            listViewAxisValues.Columns.Insert(cursor.Index + 1, cursor.Style.Name, cursor.Style.Name, 100);
            foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
            {
                if (axis.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly)
                {
                    if (axis.Style.Enabled && axis.Style.Visible)
                    {
                        listViewAxisValues.Items[axis.Name].SubItems.Insert(cursor.Index + 1, new ListViewItem.ListViewSubItem(listViewAxisValues.Items[axis.Name], "0", cursor.Style.Color, listViewTimes.BackColor, listViewTimes.Font));
                    }
                }
            }
            if (cursorModule.DeltaValues && cursor.Index > 0)
            {
                for (int i = 0; i < cursor.Index; ++i)
                {
                    listViewAxisValues.Columns.Add(cursor.Style.Name + " - " + cursorModule.YCursor[i].Style.Name, 80, HorizontalAlignment.Left);
                    foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
                    {
                        if (axis.Style.ShowCursorValue || !cursorModule.ShowSelectedOnly)
                        {
                            if (axis.Style.Enabled && axis.Style.Visible)
                            {
                                listViewAxisValues.Items[axis.Name].SubItems.Add("0");
                            }
                        }
                    }
                }
            }

            cursor.AxesValuesChanged += new EventHandler(cursor_AxesValuesChanged);
            cursor_AxesValuesChanged(cursor, EventArgs.Empty);
        }
        /// <summary>
        /// Writes one Y cursor's axis values into its column and recomputes the Y delta columns
        /// with the same numbering as RefreshTimes. i counts each chart axis, so AxesValues[i] is
        /// matched by chart position; only visible axes that have a row are written. Clears
        /// yValuesDirty; exceptions are swallowed.
        /// </summary>
        private void RefreshAxisValues(ScopeViewControlCursor cursor)
        {
            try
            {
                int i = 0;
                if (!cursorModule.Cursors.Contains(cursor))
                {
                    return;
                }
                foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
                {
                    if (axis.Style.Visible && listViewAxisValues.Items.ContainsKey(axis.Name))
                    {
                        if (cursor.AxesValues.Count <= i)
                        {
                            break;
                        }
                        listViewAxisValues.Items[axis.Name].SubItems[cursor.Index + 1].Tag = cursor.AxesValues[i];
                        listViewAxisValues.Items[axis.Name].SubItems[cursor.Index + 1].Text = ChannelValuesToString(cursor.AxesValues[i]);
                    }
                    i++;
                }
                if (cursorModule.DeltaValues && cursorModule.YCursor.Count > 1)
                {
                    int column = cursorModule.YCursor.Count + 1;
                    for (int j = 1; j < cursorModule.YCursor.Count; ++j)
                    {
                        for (int k = 0; k < j; ++k, ++column)
                        {
                            if (listViewAxisValues.Columns.Count <= column)
                            {
                                break;
                            }
                            i = 0;
                            foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
                            {
                                if (axis.Style.Visible && listViewAxisValues.Items.ContainsKey(axis.Name))
                                {
                                    if ((cursorModule.YCursor[j].AxesValues.Count <= i) || (cursorModule.YCursor[k].AxesValues.Count <= i) || (cursorModule.YCursor[j].AxesValues.Count != cursorModule.YCursor[k].AxesValues.Count))
                                    {
                                        break;
                                    }
                                    object deltaValue = ObjectMathes.Subtract(cursorModule.YCursor[j].AxesValues[i], cursorModule.YCursor[k].AxesValues[i]);
                                    listViewAxisValues.Items[axis.Name].SubItems[column].Tag = deltaValue;
                                    listViewAxisValues.Items[axis.Name].SubItems[column].Text = ChannelValuesToString(deltaValue);
                                }
                                i++;
                            }
                        }
                    }
                }
                yValuesDirty = false;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Asks the module to delete an X cursor, guarded like AddXCursor_Click. Columns are not
        /// touched here; cursorModule_CursorRemovedEvent rebuilds the control through RenewContent.
        /// </summary>
        private void RemoveXCursor_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    ignoreChanges = true;
                    cursorModule.DeleteXCursor();

                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
                ignoreChanges = false;
            }
        }

        /// <summary>
        /// Removes the tab whose Tag is this cursor, if one exists, then its times and channel
        /// columns. The cursor itself stays in the module.
        /// </summary>
        private void RemoveXCursor(ScopeViewControlCursor del)
        {
            TabPage tp = null;
            foreach (TabPage t in tabControlCursorStyle.TabPages)
            {
                if (t.Tag == del)
                {
                    tp = t;
                    break;
                }
            }
            if (tp != null)
            {
                tabControlCursorStyle.TabPages.Remove(tp);
            }
            RemoveXCursorStatusTimes(del);
            RemoveXCursorChannelValues(del);

        }

        /// <summary>
        /// Unhooks StatusTimesChanged, then removes this cursor's columns from the times list. In
        /// delta mode with Index n above 0 it first removes n columns counted back from
        /// totalColumn, then the cursor's own column by its name and its subitem at Index + 1 in
        /// each present row.
        /// </summary>
        private void RemoveXCursorStatusTimes(ScopeViewControlCursor del)
        {
            del.StatusTimesChanged -= new EventHandler(cursor_StatusTimesChanged);
            if (cursorModule.DeltaValues && del.Index > 0)
            {
                int numDel = del.Index;
                // totalColumn is the column count of the times list with XCursor.Count + 1 cursors
                // in delta mode: 1 label, Count + 1 cursor columns and (Count + 1)·Count/2 deltas.
                // With Count 2 it is 7, and deleting the cursor at index 2 removes columns 6 and
                // 5.
                int totalColumn = cursorModule.XCursor.Count + 2 + cursorModule.XCursor.Count * (cursorModule.XCursor.Count + 1) / 2;
                for (int i = totalColumn - 1; i >= totalColumn - numDel; --i)
                {
                    // With fewer columns than expected, removal stops instead of indexing past the
                    // end.
                    if (listViewTimes.Columns.Count <= i)
                    {
                        break;
                    }
                    listViewTimes.Columns.RemoveAt(i);
                    if (listViewTimes.Items.ContainsKey("Absolute Position"))
                    {
                        listViewTimes.Items["Absolute Position"].SubItems.RemoveAt(i);
                    }
                    if (listViewTimes.Items.ContainsKey("Record Position"))
                    {
                        listViewTimes.Items["Record Position"].SubItems.RemoveAt(i);
                    }
                    if (listViewTimes.Items.ContainsKey("Chart Position"))
                    {
                        listViewTimes.Items["Chart Position"].SubItems.RemoveAt(i);
                    }
                }
            }
            // Deltas are removed first because they sit after the cursor columns; removing the
            // cursor column first would shift them one place left of where totalColumn expects
            // them.
            listViewTimes.Columns.Remove(listViewTimes.Columns[del.Style.Name]);
            if (listViewTimes.Items.ContainsKey("Absolute Position"))
            {
                listViewTimes.Items["Absolute Position"].SubItems.RemoveAt(del.Index + 1);
            }
            if (listViewTimes.Items.ContainsKey("Record Position"))
            {
                listViewTimes.Items["Record Position"].SubItems.RemoveAt(del.Index + 1);
            }
            if (listViewTimes.Items.ContainsKey("Chart Position"))
            {
                listViewTimes.Items["Chart Position"].SubItems.RemoveAt(del.Index + 1);
            }

        }
        /// <summary>
        /// Mirrors RemoveXCursorStatusTimes for the middle list: unhooks ChannelValuesChanged,
        /// drops the trailing delta columns by the same totalColumn count, then the cursor's column
        /// and its subitem in each channel row, found by the "Name [Unit]" key.
        /// </summary>
        private void RemoveXCursorChannelValues(ScopeViewControlCursor del)
        {
            del.ChannelValuesChanged -= new EventHandler(cursor_ChannelValuesChanged);
            if (cursorModule.DeltaValues && del.Index > 0)
            {
                int numDel = del.Index;
                int totalColumn = cursorModule.XCursor.Count + 2 + cursorModule.XCursor.Count * (cursorModule.XCursor.Count + 1) / 2;
                for (int i = totalColumn - 1; i >= totalColumn - numDel; --i)
                {
                    if (listViewChannelValues.Columns.Count <= i)
                    {
                        break;
                    }
                    listViewChannelValues.Columns.RemoveAt(i);
                    foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
                    {
                        if (listViewChannelValues.Items.ContainsKey(channel.Name + @" [" + channel.Style.ResultingUnit + @"]"))
                        {
                            listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems.RemoveAt(i);
                        }
                    }
                }
            }
            listViewChannelValues.Columns.Remove(listViewChannelValues.Columns[del.Style.Name]);
            foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
            {
                // The cursor's subitem is removed from a row only when its text still equals the
                // current key and its channel is acquired.
                if (listViewChannelValues.Items.ContainsKey(channel.Name + @" [" + channel.Style.ResultingUnit + @"]") &&
                    listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].Text == channel.Name + @" [" + channel.Style.ResultingUnit + @"]" &&
                    (!channel.Acquisition.Disabled))
                {

                    listViewChannelValues.Items[channel.Name + @" [" + channel.Style.ResultingUnit + @"]"].SubItems.RemoveAt(del.Index + 1);
                }
            }
        }

        /// <summary>
        /// Asks the module to delete a Y cursor, guarded like the other toolbar handlers; the
        /// rebuild follows from cursorModule_CursorRemovedEvent.
        /// </summary>
        private void RemoveYCursor_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    ignoreChanges = true;
                    cursorModule.DeleteYCursor();

                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
                ignoreChanges = false;
            }
        }

        /// <summary>
        /// Removes the tab tagged with this Y cursor and its axis-list columns; a null cursor is
        /// ignored.
        /// </summary>
        private void RemoveYCursor(ScopeViewControlCursor del)
        {
            if (del != null)
            {
                TabPage tp = null;
                foreach (TabPage t in tabControlCursorStyle.TabPages)
                {
                    if (t.Tag == del)
                    {
                        tp = t;
                        break;
                    }
                }
                if (tp != null)
                {
                    tabControlCursorStyle.TabPages.Remove(tp);
                }
                RemoveyCurosrAxisValues(del);
            }
        }

        /// <summary>
        /// Same removal scheme as RemoveXCursorStatusTimes applied to the axis list and the Y
        /// cursor count: trailing delta columns first, then the cursor column by name and the
        /// subitem at Index + 1 in each axis row.
        /// </summary>
        private void RemoveyCurosrAxisValues(ScopeViewControlCursor del)
        {
            del.AxesValuesChanged -= new EventHandler(cursor_AxesValuesChanged);
            if (cursorModule.DeltaValues && del.Index > 0)
            {
                int numDel = del.Index;
                int totalColumn = cursorModule.YCursor.Count + 2 + cursorModule.YCursor.Count * (cursorModule.YCursor.Count + 1) / 2;
                for (int i = totalColumn - 1; i >= totalColumn - numDel; --i)
                {
                    if (listViewAxisValues.Columns.Count <= i)
                    {
                        break;
                    }
                    listViewAxisValues.Columns.RemoveAt(i);
                    foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
                    {
                        if (listViewAxisValues.Items.ContainsKey(axis.Name))
                        {
                            listViewAxisValues.Items[axis.Name].SubItems.RemoveAt(i);
                        }
                    }
                }
            }
            listViewAxisValues.Columns.Remove(listViewAxisValues.Columns[del.Style.Name]);
            foreach (ScopeViewControlYAxis axis in cursorModule.ParentChart.Axes)
            {
                if (listViewAxisValues.Items.ContainsKey(axis.Name))
                {
                    listViewAxisValues.Items[axis.Name].SubItems.RemoveAt(del.Index + 1);
                }
            }
        }
        #endregion Y-Buttons

        #region control eventhandling
        /// <summary>
        /// Copies a status-time checkbox into the module flag. Checkboxes exist only outside
        /// ShowSelectedOnly mode, where all three rows are built as Absolute, Record, Chart, so row
        /// indices 0, 1 and 2 map to those flags; other indices do nothing.
        /// </summary>
        private void listViewTimes_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            lock (this)
            {
                if (cursorModule == null)
                {
                    return;
                }
                try
                {
                    if (ignoreChanges) return;
                    switch (e.Item.Index)
                    {
                        case 0: cursorModule.AbsTimeVisible = e.Item.Checked;
                            break;
                        case 1: cursorModule.RecordTimeVisible = e.Item.Checked;
                            break;
                        case 2: cursorModule.ChartTimeVisible = e.Item.Checked;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
            }
        }

        /// <summary>
        /// Stores a row's checkbox in the ShowCursorValue of the matching channel; ignored while
        /// the control rebuilds.
        /// </summary>
        private void listViewChannelValues_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    // Maps the row to a channel by counting acquired, visible channels in chart
                    // order. This relies on the rows being in that same order.
                    int e_index = e.Item.Index;
                    int i = 0;
                    foreach (ScopeViewControlChannel channel in cursorModule.ParentChart.Channels)
                    {
                        if (!channel.Acquisition.Disabled && channel.Style.Visible)
                        {
                            if (i == e_index)
                            {
                                channel.Style.ShowCursorValue = e.Item.Checked;
                                break;
                            }
                            ++i;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
            }
        }

        /// <summary>
        /// Stores an axis row's checkbox in that axis style's ShowCursorValue; ignored while the
        /// control rebuilds.
        /// </summary>
        private void listViewAxisValues_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    // The row's Tag carries the style of the axis it was built for.
                    if (e.Item.Tag is YAxisStyle)
                    {
                        ((YAxisStyle)e.Item.Tag).ShowCursorValue = e.Item.Checked;
                    }
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
            }
        }

        /// <summary>
        /// Stores the selection mode in the module and rebuilds, since the mode decides which rows
        /// exist and whether checkboxes show. ignoreChanges stays set during the rebuild so Checked
        /// writes in SetStyles do not re-enter here.
        /// </summary>
        private void toolStripButtonShowSelection_CheckedChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    ignoreChanges = true;
                    cursorModule.ShowSelectedOnly = toolStripButtonShowSelection.Checked;
                    RenewContent();
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
                ignoreChanges = false;
            }
        }

        /// <summary>
        /// Shared by the Style, Times, Pick and Axis buttons: CheckOnClick has already flipped the
        /// clicked button, so this only re-derives the panel layout.
        /// </summary>
        private void OnOff_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    ignoreChanges = true;
                    SetFieldsVisibility();
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
                ignoreChanges = false;
            }
        }

        /// <summary>
        /// Lays out the panels from four toggle buttons, where checked means hidden: Style hides
        /// the style tabs, Times the times list, Pick the channel list and Axis the axis list.
        /// While the Style button is visible something stays shown: the style panel will not
        /// collapse while the three lists are hidden, and if all three are checked Times is
        /// unchecked again. Lists that reappear and are marked dirty are then refreshed.
        /// </summary>
        private void SetFieldsVisibility()
        {
            // Style checked with the other three unchecked collapses the style panel; Style
            // checked with Times, Pick and Axis all checked gives false, and the next line then
            // unchecks Style to match.
            splitContainer1.Panel1Collapsed = (toolStripButtonStyleOnOff.Checked && (!toolStripButtonAxisOnOff.Checked || !toolStripButtonPickOnOff.Checked || !toolStripButtonTimesOnOff.Checked))
                || (!toolStripButtonStyleOnOff.Visible);
            // Writing the result back keeps the Style button in step with the panel, including
            // when the rule above refused to collapse it.
            toolStripButtonStyleOnOff.Checked = splitContainer1.Panel1Collapsed;
            splitContainer1.Panel2Collapsed = (toolStripButtonTimesOnOff.Checked && toolStripButtonPickOnOff.Checked && toolStripButtonAxisOnOff.Checked && toolStripButtonStyleOnOff.Visible);
            splitContainer2.Panel1Collapsed = (toolStripButtonTimesOnOff.Checked && (!toolStripButtonPickOnOff.Checked || !toolStripButtonAxisOnOff.Checked));
            splitContainer2.Panel2Collapsed = (toolStripButtonPickOnOff.Checked && toolStripButtonAxisOnOff.Checked);
            splitContainer3.Panel1Collapsed = (toolStripButtonPickOnOff.Checked);
            splitContainer3.Panel2Collapsed = (toolStripButtonAxisOnOff.Checked);
            // With the three lists all hidden, Times is forced back on; splitContainer2.Panel1 was
            // already computed as shown, since its rule needs Pick or Axis to be visible before it
            // collapses.
            if (toolStripButtonAxisOnOff.Checked && toolStripButtonPickOnOff.Checked && toolStripButtonTimesOnOff.Checked)
            {
                toolStripButtonTimesOnOff.Checked = false;
                splitContainer1.Panel2Collapsed = false;
            }
            // Lists shown again and marked dirty are refilled by replaying the cursors' change
            // handlers.
            if (cursorModule != null)
            {
                if (!toolStripButtonTimesOnOff.Checked && xTimesDirty)
                {
                    foreach (ScopeViewControlCursor cursor in cursorModule.XCursor)
                    {
                        cursor_StatusTimesChanged(cursor, EventArgs.Empty);
                    }
                }
                if (!toolStripButtonPickOnOff.Checked && xValuesDirty)
                {
                    foreach (ScopeViewControlCursor cursor in cursorModule.XCursor)
                    {
                        cursor_ChannelValuesChanged(cursor, EventArgs.Empty);
                    }
                }
                if (!toolStripButtonTimesOnOff.Checked && yValuesDirty)
                {
                    foreach (ScopeViewControlCursor cursor in cursorModule.YCursor)
                    {
                        cursor_AxesValuesChanged(cursor, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Stores the delta mode in the module and rebuilds, since delta mode adds or removes whole
        /// columns.
        /// </summary>
        private void toolStripButtonHideDelta_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                try
                {
                    if (ignoreChanges) return;
                    cursorModule.DeltaValues = toolStripButtonHideDelta.Checked;
                    RenewContent();
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
            }
        }
        /// <summary>
        /// On becoming visible, refreshes the fields that are shown and marked dirty, cursor by
        /// cursor, by calling the Refresh methods directly instead of the change handlers.
        /// </summary>
        private void CursorModuleControl_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible && cursorModule != null)
                {
                    bool xValuesUpdate = (!toolStripButtonPickOnOff.Checked && xValuesDirty);
                    bool xTimesUpdate = (!toolStripButtonTimesOnOff.Checked && xTimesDirty);
                    foreach (ScopeViewControlCursor cursor in cursorModule.XCursor)
                    {
                        if (xTimesUpdate)
                            RefreshTimes(cursor);
                        if (xValuesUpdate)
                            RefreshChannelValues(cursor);
                    }


                    foreach (ScopeViewControlCursor cursor in cursorModule.YCursor)
                    {
                        if (!toolStripButtonTimesOnOff.Checked && yValuesDirty)
                            RefreshAxisValues(cursor);
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }
        #endregion control eventhandling

        #region cursor module and cursor eventhandling

        /// <summary>
        /// Precision changes the text of the value cells through ChannelValuesToString, so the
        /// control is rebuilt.
        /// </summary>
        private void cursorModule_PrecisionChanged(object sender, EventArgs e)
        {
            RenewContent();
        }

        /// <summary>
        /// Rows depend on the chart's channels, so a change in channel content rebuilds the
        /// control.
        /// </summary>
        private void cursorModule_ChannelContentChanged(object sender, EventArgs e)
        {
            RenewContent();
        }

        /// <summary>
        /// A removed cursor shifts column positions and delta pairs, so the control is rebuilt
        /// instead of removing single columns.
        /// </summary>
        private void cursorModule_CursorRemovedEvent(object sender, CursorEventArgs e)
        {
            RenewContent();
        }

        /// <summary>
        /// Horizontal cursors go to the Y-axis list and the others to the times and channel lists;
        /// the added cursor is read from the RemovedCursor property of the event arguments.
        /// </summary>
        private void cursorModule_CursorAddedEvent(object sender, CursorEventArgs e)
        {
            if (e.Horizontal)
            {
                AddYCursor(e.RemovedCursor);
            }
            else
            {
                AddXCursor(e.RemovedCursor);
            }
        }

        /// <summary>
        /// Delta mode adds or removes whole columns, so the control is rebuilt.
        /// </summary>
        private void cursorModule_DeltaValuesChanged(object sender, EventArgs e)
        {
            RenewContent();
        }

        /// <summary>
        /// Selects the style tab at the first index of the event's index array; a null or empty
        /// array changes nothing.
        /// </summary>
        private void cursorModule_CursorChangedEvent(object sender, CursorChangedEventArgs e)
        {
            if ((e.cusorIdx != null) && (e.cusorIdx.Length > 0))
            {
                ChangeCursor(e.cusorIdx[0]);
            }
        }
        #endregion cursor module and cursor eventhandling

        #region copy to clipboard

        /// <summary>
        /// Copy button; exceptions from building or setting the clipboard text are shown through
        /// Errorhandler.
        /// </summary>
        private void toolStripButtonCopy_Click(object sender, EventArgs e)
        {
            try
            {
                CopyToClipboard();
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }
        /// <summary>
        /// Builds the clipboard text. A list with a selection wins, checked in the order times,
        /// channel values, axis values. Without a selection the visible, non-empty lists are copied
        /// one after another with a blank line after each, the times and channel lists only when X
        /// cursors exist and the axis list only when Y cursors exist. Empty text shows a message
        /// instead of touching the clipboard.
        /// </summary>
        private void CopyToClipboard()
        {
            StringBuilder buffer = new StringBuilder();
            if (listViewTimes.SelectedItems.Count > 0)
            {
                CopyListViewToClipboard(listViewTimes, buffer);
            }
            else if (listViewChannelValues.SelectedItems.Count > 0)
            {
                CopyListViewToClipboard(listViewChannelValues, buffer);
            }
            else if (listViewAxisValues.SelectedItems.Count > 0)
            {
                CopyListViewToClipboard(listViewAxisValues, buffer);
            }
            else
            {
                if (cursorModule.XCursor.Count > 0)
                {
                    if ((listViewTimes.Visible) && (listViewTimes.Items.Count > 0))
                    {
                        CopyListViewToClipboard(listViewTimes, buffer);
                        buffer.AppendLine();
                    }
                    if ((listViewChannelValues.Visible) && (listViewChannelValues.Items.Count > 0))
                    {
                        CopyListViewToClipboard(listViewChannelValues, buffer);
                        buffer.AppendLine();
                    }
                }
                if ((cursorModule.YCursor.Count > 0) && (listViewAxisValues.Visible) && (listViewAxisValues.Items.Count > 0))
                {
                    CopyListViewToClipboard(listViewAxisValues, buffer);
                }
            }
            if (buffer.Length == 0)
            {
                // The chart object is inserted into the message through its ToString.
                MessageBox.Show(this, String.Format("There are no cursor-values in chart '{0}'!", cursorModule.ParentChart), System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            Clipboard.SetText(buffer.ToString());
        }

        /// <summary>
        /// Writes a tab-separated table: a header line of column texts, then one line per row, only
        /// the selected rows if there are any. Every cell, the last included, is followed by a tab
        /// and lines end with "\n", so a header reads "Status Times\tX1\t\n".
        /// </summary>
        public void CopyListViewToClipboard(ListView lv, StringBuilder buffer)
        {
            // columns

            for (int i = 0; i < lv.Columns.Count; ++i)
            {
                buffer.Append(lv.Columns[i].Text);
                buffer.Append("\t");
            }

            buffer.Append("\n");

            // items
            if (lv.SelectedItems.Count == 0)
            {
                for (int i = 0; i < lv.Items.Count; ++i)
                {
                    for (int j = 0; j < lv.Columns.Count; ++j)
                    {
                        buffer.Append(lv.Items[i].SubItems[j].Text);
                        buffer.Append("\t");
                    }
                    buffer.Append("\n");
                }
            }
            else
            {
                foreach (ListViewItem item in lv.SelectedItems)
                {
                    for (int j = 0; j < lv.Columns.Count; ++j)
                    {
                        buffer.Append(item.SubItems[j].Text);
                        buffer.Append("\t");
                    }
                    buffer.Append("\n");
                }
            }
        }
        /// <summary>
        /// Ctrl+C in the times list copies through CopyToClipboard; the Control key is tracked in
        /// ctrdown, set here and cleared in KeyUp.
        /// </summary>
        private void listViewTimes_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (cursorModule == null)
                {
                    return;
                }

                if (e.KeyCode == Keys.ControlKey)
                {
                    ctrdown = true;
                }
                if (ctrdown && e.KeyCode == Keys.C)
                {
                    CopyToClipboard();
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Clears ctrdown when the Control key is released in the times list.
        /// </summary>
        private void listViewTimes_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (cursorModule == null)
                {
                    return;
                }
                if (e.KeyCode == Keys.ControlKey)
                {
                    ctrdown = false;
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Same Ctrl+C handling as listViewTimes_KeyDown, for the channel list.
        /// </summary>
        private void listViewChannelValues_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (cursorModule == null)
                {
                    return;
                }
                if (e.KeyCode == Keys.ControlKey)
                {
                    ctrdown = true;
                }
                if (ctrdown && e.KeyCode == Keys.C)
                {
                    CopyToClipboard();
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Clears ctrdown when the Control key is released in the channel list.
        /// </summary>
        private void listViewChannelValues_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (cursorModule == null)
                {
                    return;
                }
                if (e.KeyCode == Keys.ControlKey)
                {
                    ctrdown = false;
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Same Ctrl+C handling as listViewTimes_KeyDown, for the axis list.
        /// </summary>
        private void listViewAxisValues_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (cursorModule == null)
                {
                    return;
                }

                if (e.KeyCode == Keys.ControlKey)
                {
                    ctrdown = true;
                }
                if (ctrdown && e.KeyCode == Keys.C)
                {
                    CopyToClipboard();
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        /// <summary>
        /// Clears ctrdown when the Control key is released in the axis list.
        /// </summary>
        private void listViewAxisValues_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (cursorModule == null)
                {
                    return;
                }
                if (e.KeyCode == Keys.ControlKey)
                {
                    ctrdown = false;
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }
        #endregion copy to clipboard

        #region Leave-Eventhandler

        /// <summary>
        /// CopyToClipboard copies the first list that has a selection, so dropping the selection on
        /// leave keeps a stale one from overriding the list in use.
        /// </summary>
        private void listViewTimes_Leave(object sender, EventArgs e)
        {
            listViewTimes.SelectedItems.Clear();
        }

        /// <summary>
        /// Clears the selection on leave for the same reason as listViewTimes_Leave.
        /// </summary>
        private void listViewChannelValues_Leave(object sender, EventArgs e)
        {
            listViewChannelValues.SelectedItems.Clear();
        }

        /// <summary>
        /// Clears the selection on leave for the same reason as listViewTimes_Leave.
        /// </summary>
        private void listViewAxisValues_Leave(object sender, EventArgs e)
        {
            listViewAxisValues.SelectedItems.Clear();
        }

        #endregion

        #region Hex
        /// <summary>
        /// Stores hex mode in the module and replays the channel-value handler for each X cursor so
        /// values are rewritten; hex applies only to the middle list. Without a module the button
        /// is forced back to unchecked.
        /// </summary>
        private void toolStripButton_Hex_CheckedChanged(object sender, EventArgs e)
        {
            if (cursorModule != null)
            {
                cursorModule.HexValues = toolStripButton_Hex.Checked;
                foreach (ScopeViewControlCursor cursor in cursorModule.XCursor)
                {
                    cursor_ChannelValuesChanged(cursor, EventArgs.Empty);
                }
            }
            else
            {
                toolStripButton_Hex.Checked = false;
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private delegate void fillTabelsDelegateType(int[] idx);
        /// <summary>
        /// Holds the cursor add/remove buttons, the selection, delta, copy and hex toggles and the
        /// four field toggles.
        /// </summary>
        private ToolStrip toolStrip;
        /// <summary>
        /// Top value list: status times, rows keyed Absolute, Record and Chart Position, one column
        /// per X cursor.
        /// </summary>
        private ListView listViewTimes;
        /// <summary>
        /// Panel1 holds the style tab control, Panel2 holds splitContainer2.
        /// </summary>
        private SplitContainer splitContainer1;
        /// <summary>
        /// Panel1 holds listViewTimes, Panel2 holds splitContainer3.
        /// </summary>
        private SplitContainer splitContainer2;
        /// <summary>
        /// Channel values, or X-axis values in XY charts, one column per X cursor.
        /// </summary>
        private ListView listViewChannelValues;
        /// <summary>
        /// Y-axis values, one column per Y cursor.
        /// </summary>
        private ListView listViewAxisValues;
        /// <summary>
        /// Labelled New X-Cursor; its click runs AddXCursor_Click.
        /// </summary>
        private ToolStripButton toolStripButtonNewVertCursor;
        /// <summary>
        /// Labelled New Y-Cursor; its click runs AddYCursor_Click.
        /// </summary>
        private ToolStripButton toolStripButtonNewHorCursor;
        /// <summary>
        /// Labelled Delete X-Cursor; its click runs RemoveXCursor_Click.
        /// </summary>
        private ToolStripButton toolStripButtonRemoveVertCursor;
        /// <summary>
        /// Labelled Delete Y-Cursor; its click runs RemoveYCursor_Click.
        /// </summary>
        private ToolStripButton toolStripButtonRemoveHorCursor;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// CheckOnClick toggle whose state becomes cursorModule.ShowSelectedOnly.
        /// </summary>
        private ToolStripButton toolStripButtonShowSelection;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Checked hides the style tabs; SetFieldsVisibility may uncheck it again.
        /// </summary>
        private ToolStripButton toolStripButtonStyleOnOff;
        /// <summary>
        /// Panel1 holds listViewChannelValues, Panel2 holds listViewAxisValues.
        /// </summary>
        private SplitContainer splitContainer3;
        /// <summary>
        /// Checked hides the channel-value list.
        /// </summary>
        private ToolStripButton toolStripButtonPickOnOff;
        /// <summary>
        /// Checked hides the axis-value list.
        /// </summary>
        private ToolStripButton toolStripButtonAxisOnOff;
        /// <summary>
        /// One page per cursor, each holding a CursorStyleControl and tagged with its cursor.
        /// </summary>
        private TabControl tabControlCursorStyle;
        /// <summary>
        /// Checked hides the times list; in XY charts it is checked and hidden by Init.
        /// </summary>
        private ToolStripButton toolStripButtonTimesOnOff;
        /// <summary>
        /// CheckOnClick toggle whose state becomes cursorModule.DeltaValues.
        /// </summary>
        private ToolStripButton toolStripButtonHideDelta;
        /// <summary>
        /// Designer column of listViewTimes; SetListViewTimesBasics clears the columns and adds its
        /// own.
        /// </summary>
        private ColumnHeader columnHeaderStatusTimes;
        private ToolStripButton toolStripButtonCopy;
        /// <summary>
        /// CheckOnClick toggle whose state becomes cursorModule.HexValues.
        /// </summary>
        private ToolStripButton toolStripButton_Hex;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container when disposing, before the base class
            // disposes the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar and the nested split containers: splitContainer1 stacks the style
        /// tabs over splitContainer2, which stacks the times list over splitContainer3, which
        /// stacks the channel list over the axis list. The preset status-time rows and column are
        /// replaced once Init runs, the list groups are defined but not displayed, and the style
        /// tab control starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Cursor Times", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Cursor Values", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Channel Values", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup4 = new System.Windows.Forms.ListViewGroup("Cursor Style", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Absolute Position");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Record Position");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Chart Position");
            System.Windows.Forms.ListViewGroup listViewGroup5 = new System.Windows.Forms.ListViewGroup("Cursor Times", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup6 = new System.Windows.Forms.ListViewGroup("Cursor Values", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup7 = new System.Windows.Forms.ListViewGroup("Channel Values", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup8 = new System.Windows.Forms.ListViewGroup("Cursor Style", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup9 = new System.Windows.Forms.ListViewGroup("Cursor Times", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup10 = new System.Windows.Forms.ListViewGroup("Cursor Values", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup11 = new System.Windows.Forms.ListViewGroup("Channel Values", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup12 = new System.Windows.Forms.ListViewGroup("Cursor Style", System.Windows.Forms.HorizontalAlignment.Left);
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonNewVertCursor = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRemoveVertCursor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonNewHorCursor = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRemoveHorCursor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonShowSelection = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonHideDelta = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCopy = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Hex = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonStyleOnOff = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonTimesOnOff = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPickOnOff = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAxisOnOff = new System.Windows.Forms.ToolStripButton();
            this.listViewTimes = new System.Windows.Forms.ListView();
            this.columnHeaderStatusTimes = new System.Windows.Forms.ColumnHeader();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabControlCursorStyle = new System.Windows.Forms.TabControl();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.listViewChannelValues = new System.Windows.Forms.ListView();
            this.listViewAxisValues = new System.Windows.Forms.ListView();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonNewVertCursor,
            this.toolStripButtonRemoveVertCursor,
            this.toolStripSeparator2,
            this.toolStripButtonNewHorCursor,
            this.toolStripButtonRemoveHorCursor,
            this.toolStripSeparator1,
            this.toolStripButtonShowSelection,
            this.toolStripButtonHideDelta,
            this.toolStripButtonCopy,
            this.toolStripButton_Hex,
            this.toolStripSeparator3,
            this.toolStripButtonStyleOnOff,
            this.toolStripButtonTimesOnOff,
            this.toolStripButtonPickOnOff,
            this.toolStripButtonAxisOnOff});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(330, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip";
            // 
            // toolStripButtonNewVertCursor
            // 
            this.toolStripButtonNewVertCursor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNewVertCursor.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.AddYCursor;
            this.toolStripButtonNewVertCursor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNewVertCursor.Name = "toolStripButtonNewVertCursor";
            this.toolStripButtonNewVertCursor.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonNewVertCursor.Text = "New X-Cursor";
            this.toolStripButtonNewVertCursor.Click += new System.EventHandler(this.AddXCursor_Click);
            // 
            // toolStripButtonRemoveVertCursor
            // 
            this.toolStripButtonRemoveVertCursor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRemoveVertCursor.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.DelYCursor;
            this.toolStripButtonRemoveVertCursor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRemoveVertCursor.Name = "toolStripButtonRemoveVertCursor";
            this.toolStripButtonRemoveVertCursor.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonRemoveVertCursor.Text = "Delete X-Cursor";
            this.toolStripButtonRemoveVertCursor.Click += new System.EventHandler(this.RemoveXCursor_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonNewHorCursor
            // 
            this.toolStripButtonNewHorCursor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNewHorCursor.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.AddXCursor;
            this.toolStripButtonNewHorCursor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNewHorCursor.Name = "toolStripButtonNewHorCursor";
            this.toolStripButtonNewHorCursor.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonNewHorCursor.Text = "New Y-Cursor";
            this.toolStripButtonNewHorCursor.Click += new System.EventHandler(this.AddYCursor_Click);
            // 
            // toolStripButtonRemoveHorCursor
            // 
            this.toolStripButtonRemoveHorCursor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRemoveHorCursor.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.DelXCursor;
            this.toolStripButtonRemoveHorCursor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRemoveHorCursor.Name = "toolStripButtonRemoveHorCursor";
            this.toolStripButtonRemoveHorCursor.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonRemoveHorCursor.Text = "Delete Y-Cursor";
            this.toolStripButtonRemoveHorCursor.Click += new System.EventHandler(this.RemoveYCursor_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonShowSelection
            // 
            this.toolStripButtonShowSelection.CheckOnClick = true;
            this.toolStripButtonShowSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonShowSelection.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.HideSelectionCursor;
            this.toolStripButtonShowSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonShowSelection.Name = "toolStripButtonShowSelection";
            this.toolStripButtonShowSelection.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonShowSelection.Text = "Show All / Selection";
            this.toolStripButtonShowSelection.ToolTipText = "Show All / Selection";
            this.toolStripButtonShowSelection.CheckedChanged += new System.EventHandler(this.toolStripButtonShowSelection_CheckedChanged);
            // 
            // toolStripButtonHideDelta
            // 
            this.toolStripButtonHideDelta.CheckOnClick = true;
            this.toolStripButtonHideDelta.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHideDelta.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.CursorDeltaValues;
            this.toolStripButtonHideDelta.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonHideDelta.Name = "toolStripButtonHideDelta";
            this.toolStripButtonHideDelta.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonHideDelta.Text = "Show / Hide Delta-Labels";
            this.toolStripButtonHideDelta.Click += new System.EventHandler(this.toolStripButtonHideDelta_Click);
            // 
            // toolStripButtonCopy
            // 
            this.toolStripButtonCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCopy.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.Copy;
            this.toolStripButtonCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCopy.Name = "toolStripButtonCopy";
            this.toolStripButtonCopy.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonCopy.Text = "Copy to Clipboard";
            this.toolStripButtonCopy.Click += new System.EventHandler(this.toolStripButtonCopy_Click);
            // 
            // toolStripButton_Hex
            // 
            this.toolStripButton_Hex.CheckOnClick = true;
            this.toolStripButton_Hex.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Hex.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.Hex;
            this.toolStripButton_Hex.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_Hex.Name = "toolStripButton_Hex";
            this.toolStripButton_Hex.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_Hex.Text = "Hex";
            this.toolStripButton_Hex.CheckedChanged += new System.EventHandler(this.toolStripButton_Hex_CheckedChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonStyleOnOff
            // 
            this.toolStripButtonStyleOnOff.CheckOnClick = true;
            this.toolStripButtonStyleOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonStyleOnOff.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.HideCursorStyle;
            this.toolStripButtonStyleOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonStyleOnOff.Name = "toolStripButtonStyleOnOff";
            this.toolStripButtonStyleOnOff.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonStyleOnOff.Text = "Show / Hide Style Field";
            this.toolStripButtonStyleOnOff.Click += new System.EventHandler(this.OnOff_Click);
            // 
            // toolStripButtonTimesOnOff
            // 
            this.toolStripButtonTimesOnOff.CheckOnClick = true;
            this.toolStripButtonTimesOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonTimesOnOff.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.HideCursorTimes;
            this.toolStripButtonTimesOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonTimesOnOff.Name = "toolStripButtonTimesOnOff";
            this.toolStripButtonTimesOnOff.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonTimesOnOff.Text = "Show / Hide Times Field";
            this.toolStripButtonTimesOnOff.Click += new System.EventHandler(this.OnOff_Click);
            // 
            // toolStripButtonPickOnOff
            // 
            this.toolStripButtonPickOnOff.CheckOnClick = true;
            this.toolStripButtonPickOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPickOnOff.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.HideCursorXValues;
            this.toolStripButtonPickOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPickOnOff.Name = "toolStripButtonPickOnOff";
            this.toolStripButtonPickOnOff.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPickOnOff.Text = "Show / Hide X-Values Field";
            this.toolStripButtonPickOnOff.Click += new System.EventHandler(this.OnOff_Click);
            // 
            // toolStripButtonAxisOnOff
            // 
            this.toolStripButtonAxisOnOff.CheckOnClick = true;
            this.toolStripButtonAxisOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAxisOnOff.Image = global::TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources.HideCursorYValues;
            this.toolStripButtonAxisOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAxisOnOff.Name = "toolStripButtonAxisOnOff";
            this.toolStripButtonAxisOnOff.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonAxisOnOff.Text = "Show / Hide Y-Values Field";
            this.toolStripButtonAxisOnOff.Click += new System.EventHandler(this.OnOff_Click);
            // 
            // listViewTimes
            // 
            this.listViewTimes.BackColor = System.Drawing.SystemColors.Window;
            this.listViewTimes.CheckBoxes = true;
            this.listViewTimes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderStatusTimes});
            this.listViewTimes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewTimes.FullRowSelect = true;
            listViewGroup1.Header = "Cursor Times";
            listViewGroup1.Name = "listViewGroupCursorTimes";
            listViewGroup2.Header = "Cursor Values";
            listViewGroup2.Name = "listViewGroupCursorValues";
            listViewGroup3.Header = "Channel Values";
            listViewGroup3.Name = "listViewGroupChannelValues";
            listViewGroup4.Header = "Cursor Style";
            listViewGroup4.Name = "listViewGroupCursorStyle";
            this.listViewTimes.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3,
            listViewGroup4});
            listViewItem1.Checked = true;
            listViewItem1.StateImageIndex = 1;
            listViewItem1.UseItemStyleForSubItems = false;
            listViewItem2.Checked = true;
            listViewItem2.StateImageIndex = 1;
            listViewItem2.UseItemStyleForSubItems = false;
            listViewItem3.Checked = true;
            listViewItem3.StateImageIndex = 1;
            listViewItem3.UseItemStyleForSubItems = false;
            this.listViewTimes.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.listViewTimes.Location = new System.Drawing.Point(0, 0);
            this.listViewTimes.Name = "listViewTimes";
            this.listViewTimes.ShowGroups = false;
            this.listViewTimes.Size = new System.Drawing.Size(330, 119);
            this.listViewTimes.TabIndex = 1;
            this.listViewTimes.UseCompatibleStateImageBehavior = false;
            this.listViewTimes.View = System.Windows.Forms.View.Details;
            this.listViewTimes.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewTimes_ItemChecked);
            this.listViewTimes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewTimes_KeyDown);
            this.listViewTimes.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewTimes_KeyUp);
            this.listViewTimes.Leave += new System.EventHandler(this.listViewTimes_Leave);
            // 
            // columnHeaderStatusTimes
            // 
            this.columnHeaderStatusTimes.Text = "Status Times";
            this.columnHeaderStatusTimes.Width = 328;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tabControlCursorStyle);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(330, 530);
            this.splitContainer1.SplitterDistance = 113;
            this.splitContainer1.TabIndex = 2;
            // 
            // tabControlCursorStyle
            // 
            this.tabControlCursorStyle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlCursorStyle.Location = new System.Drawing.Point(0, 0);
            this.tabControlCursorStyle.Name = "tabControlCursorStyle";
            this.tabControlCursorStyle.SelectedIndex = 0;
            this.tabControlCursorStyle.Size = new System.Drawing.Size(330, 113);
            this.tabControlCursorStyle.TabIndex = 0;
            this.tabControlCursorStyle.Visible = false;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.listViewTimes);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(330, 413);
            this.splitContainer2.SplitterDistance = 119;
            this.splitContainer2.TabIndex = 0;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.listViewChannelValues);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.listViewAxisValues);
            this.splitContainer3.Size = new System.Drawing.Size(330, 290);
            this.splitContainer3.SplitterDistance = 107;
            this.splitContainer3.TabIndex = 3;
            // 
            // listViewChannelValues
            // 
            this.listViewChannelValues.CheckBoxes = true;
            this.listViewChannelValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewChannelValues.FullRowSelect = true;
            listViewGroup5.Header = "Cursor Times";
            listViewGroup5.Name = "listViewGroupCursorTimes";
            listViewGroup6.Header = "Cursor Values";
            listViewGroup6.Name = "listViewGroupCursorValues";
            listViewGroup7.Header = "Channel Values";
            listViewGroup7.Name = "listViewGroupChannelValues";
            listViewGroup8.Header = "Cursor Style";
            listViewGroup8.Name = "listViewGroupCursorStyle";
            this.listViewChannelValues.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup5,
            listViewGroup6,
            listViewGroup7,
            listViewGroup8});
            this.listViewChannelValues.Location = new System.Drawing.Point(0, 0);
            this.listViewChannelValues.Name = "listViewChannelValues";
            this.listViewChannelValues.ShowGroups = false;
            this.listViewChannelValues.Size = new System.Drawing.Size(330, 107);
            this.listViewChannelValues.TabIndex = 2;
            this.listViewChannelValues.UseCompatibleStateImageBehavior = false;
            this.listViewChannelValues.View = System.Windows.Forms.View.Details;
            this.listViewChannelValues.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewChannelValues_ItemChecked);
            this.listViewChannelValues.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewChannelValues_KeyDown);
            this.listViewChannelValues.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewChannelValues_KeyUp);
            this.listViewChannelValues.Leave += new System.EventHandler(this.listViewChannelValues_Leave);
            // 
            // listViewAxisValues
            // 
            this.listViewAxisValues.CheckBoxes = true;
            this.listViewAxisValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewAxisValues.FullRowSelect = true;
            listViewGroup9.Header = "Cursor Times";
            listViewGroup9.Name = "listViewGroupCursorTimes";
            listViewGroup10.Header = "Cursor Values";
            listViewGroup10.Name = "listViewGroupCursorValues";
            listViewGroup11.Header = "Channel Values";
            listViewGroup11.Name = "listViewGroupChannelValues";
            listViewGroup12.Header = "Cursor Style";
            listViewGroup12.Name = "listViewGroupCursorStyle";
            this.listViewAxisValues.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup9,
            listViewGroup10,
            listViewGroup11,
            listViewGroup12});
            this.listViewAxisValues.Location = new System.Drawing.Point(0, 0);
            this.listViewAxisValues.Name = "listViewAxisValues";
            this.listViewAxisValues.ShowGroups = false;
            this.listViewAxisValues.Size = new System.Drawing.Size(330, 179);
            this.listViewAxisValues.TabIndex = 2;
            this.listViewAxisValues.UseCompatibleStateImageBehavior = false;
            this.listViewAxisValues.View = System.Windows.Forms.View.Details;
            this.listViewAxisValues.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewAxisValues_ItemChecked);
            this.listViewAxisValues.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewAxisValues_KeyDown);
            this.listViewAxisValues.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewAxisValues_KeyUp);
            this.listViewAxisValues.Leave += new System.EventHandler(this.listViewAxisValues_Leave);
            // 
            // CursorModuleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip);
            this.Name = "CursorModuleControl";
            this.Size = new System.Drawing.Size(330, 555);
            this.VisibleChanged += new System.EventHandler(this.CursorModuleControl_VisibleChanged);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
