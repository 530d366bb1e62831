/*
 * Represents one logical scope cursor that is drawn as a separate chart Cursor in every chart of
 * the parent cursor module's chart control, and keeps those copies in step. Assigning
 * ParentCursorModule removes the previous set of copies; OnParentCursorModuleChanged then creates
 * one Cursor per chart and subscribes to chart additions and removals, so the set follows the
 * chart list. Moving any owned copy pushes its position to the other copies and into Position.
 * Value reports from the copies are gathered in rounds. Vertical cursors yield StatusTimes and
 * ChannelValues, and horizontal cursors yield AxesValues, each published through its own change
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TwinCAT.Scope2.Charting.ChartingBase;

using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// One user-visible cursor with its style, position and last sampled values. The drawn copies
    /// in chartCursor are created by OnParentCursorModuleChanged and ChartControl_ChartAdded, and
    /// are dropped by ChartControl_ChartRemoved and the ParentCursorModule setter.
    /// </summary>
    [Serializable()]
    public class ScopeViewControlCursor : IScopeCursor
    {
        /// <summary>
        /// Drawn copies, one added per chart. When OnParentCursorModuleChanged builds them, index k
        /// matches Charts[k], and the ParentCursorModule setter relies on that pairing. Index 0 is
        /// the reference copy for times, channel sampling and MoveCursor.
        /// </summary>
        List<Cursor>
            chartCursor = new List<Cursor>();

        /// <summary>
        /// Last times derived from a vertical cursor. It starts as all zero with empty format
        /// strings until the first qualifying value report replaces it.
        /// </summary>
        CursorTimes
            statusTimes = new CursorTimes(0, 0, 0, "", "", "");

        /// <summary>
        /// Buffer for a horizontal round: each copy's reported values are stored here until every
        /// copy has reported, and the result is then compared with AxesValues. It is null between
        /// rounds and is reallocated by the first report of the next round.
        /// </summary>
        double[]
            cursorCollect = null,
            xCursorCollect = null;

        /// <summary>
        /// Number of copies that have reported in the current horizontal round. It is reset to 0
        /// together with the buffer when the round completes or an exception occurs.
        /// </summary>
        int
            cursorCollectCount = 0;

        /// <summary>
        /// Shared by all instances and never reset, so each constructed cursor takes the next
        /// number for its default name, including cursors built by the copy constructor.
        /// </summary>
        static uint Counter;

        /// <summary>
        /// Buffer for an XY vertical round. It is filled the same way as cursorCollect, but its
        /// contents are compared against ChannelValues instead of AxesValues.
        /// </summary>
        double[]
            xCursorValues;

        /// <summary>
        /// Reports received so far in the current XY vertical round; cleared with xCursorValues.
        /// </summary>
        int
            xCursorCount;

        /// <summary>
        /// Last published horizontal values. axesValues is replaced by a new list, never edited in
        /// place, when a round finds different values.
        /// </summary>
        List<double>
            axesValues = new List<double>(),
            xAxesValues = new List<double>();

        /// <summary>
        /// Last published channel values. On XT charts they are the raw picked samples or channel
        /// defaults; on XY charts they are doubles, and the XY comparison casts each element to
        /// double.
        /// </summary>
        List<object>
            channelValues;

        #region construcotrs
        /// <summary>
        /// Gives every new cursor a default style with a numbered name and a sort priority of -1,
        /// and leaves it without a parent, so no chart copies exist yet.
        /// </summary>
        internal ScopeViewControlCursor()
        {
            style = new CursorStyle();
            // D2 pads the counter to at least two digits: the 7th cursor is named "C 07" and the
            // 123rd "C 123".
            style.Name = String.Format("C {0:D2}", ++Counter);
            channelValues = new List<object>();
            axesValues = new List<double>();
            // Assigned through the field, so this initial -1 does not mark the cursor as having
            // unsaved changes.
            sortPriority = -1;
        }
        /// <summary>
        /// Copies only the style and the sort priority of another cursor, not its parent, position
        /// or values. The style is wrapped in a new CursorStyle and passed through the Style
        /// setter, replacing the default style built by this().
        /// </summary>
        internal ScopeViewControlCursor(IScopeCursor icur) : this()
        {
            this.Style = new CursorStyle(icur.Style);
            sortPriority = icur.SortPriority;
        }
        /// <summary>
        /// Orientation is set before the parent because assigning ParentCursorModule immediately
        /// creates the chart copies using Style.Orientation.
        /// </summary>
        internal ScopeViewControlCursor(CursorModule parent, CursorDirection orientation)
            :this()
        {
            style.Orientation = orientation;
            ParentCursorModule = parent;
        } 
        #endregion
        #region events
        /// <summary>
        /// Raised with this logical cursor as sender when any of its drawn copies is clicked.
        /// </summary>
        public event EventHandler
            Selected;
        /// <summary>
        /// Aligns every owned copy with the copy that moved and mirrors the new position into
        /// Position. Exceptions are swallowed.
        /// </summary>
        private void chartCursor_PositionChanged(object sender, EventArgs e)
        {
            bool
                isBusy = false;

            try
            {
                if (isBusy)
                {
                    return;
                }

                isBusy = true;
                // Senders that are not chart Cursors are ignored entirely.
                if (!(sender is Cursor))
                {
                    return;
                }
                Cursor
                    csr = sender as Cursor;

                // Siblings are only adjusted when the sender is one of this object's copies;
                // Position below takes the sender's value either way.
                if (chartCursor.Contains(csr))
                {
                    foreach (Cursor c in chartCursor)
                    {
                        if (c == sender)
                        {
                            continue;
                        }
                        // Only siblings at a different position are written. If such a write
                        // raises PositionChanged again, the nested call finds every copy already
                        // equal and writes nothing more.
                        if (c.Position != csr.Position)
                        {
                            c.Position = csr.Position;
                        }
                    }
                }
                // The Position setter raises PositionChanged only when the value actually differs.
                Position = csr.Position;
                isBusy = false;
            }
            catch (Exception)
            {
                isBusy = false;
            }
        }
        /// <summary>
        /// Handles value reports from the drawn copies. Reports with a null or empty value array
        /// are ignored. Vertical reports update StatusTimes and ChannelValues. Horizontal reports
        /// are collected until every copy has reported once, and then become AxesValues if they
        /// differ. Any exception discards the partial rounds.
        /// </summary>
        private void chartCursor_CursorValuesChanged(object sender, TwinCAT.Scope2.Charting.ChartingBase.CursorChangedEventArgs e)
        {
            try
            {
                if (e.CursorValues == null || e.CursorValues.Length == 0)
                {
                    return;
                }
                if (e.Direction == CursorDirection.Vertical)
                {
                    // On non-XY charts only the first copy drives times and channel values, so one
                    // cursor position is processed once rather than once per chart.
                    if (sender == chartCursor[0] || parentCursorModule.ParentChart.ChartType == scopeDisplayModes.XY || parentCursorModule.ParentChart.ChartType == scopeDisplayModes.XY)
                    {
                        // Times are computed when any of the three time displays is visible, or
                        // when the module is not limited to showing only the selected cursor.
                        if ((parentCursorModule.AbsTimeVisible | parentCursorModule.ChartTimeVisible | parentCursorModule.RecordTimeVisible | !parentCursorModule.ShowSelectedOnly))
                        {
                            // The first reported value, truncated toward zero to a long: 250.9
                            // becomes 250.
                            long
                                pos = (long)e.CursorValues[0];
                            if (parentCursorModule.ParentChart.ChartType != scopeDisplayModes.XY)
                            {
                                // Example: PositionAbsolute 1000, PositionOffset 40 and pos 250
                                // give times 1250, 290 and 250, paired with the module's date,
                                // record and chart time formats.
                                StatusTimes = new CursorTimes(
                                    parentCursorModule.ParentChart.ChartOperating.PositionAbsolute + pos,
                                    parentCursorModule.ParentChart.ChartOperating.PositionOffset + pos,
                                    pos,
                                    parentCursorModule.DateTimeFormat,
                                    parentCursorModule.RecordTimeFormat,
                                    parentCursorModule.ChartTimeFormat);
                            }
                        }
                        // Channel values are read only when the scope state is at or beyond REPLY
                        // in the enum's numeric order, or on XY charts regardless of state.
                        if ((int)parentCursorModule.ParentChart.ParentScope.State >= (int)ScopeViewControlStates.REPLY || parentCursorModule.ParentChart.ChartType == scopeDisplayModes.XY)
                        {
                            List<object>
                                yValues = new List<object>();

                            if (parentCursorModule.ParentChart.ChartType == scopeDisplayModes.XY)
                            {
                                int
                                    axesCount = parentCursorModule.ParentChart.Axes.Count;

                                // The first report of a round allocates a zeroed buffer sized by
                                // all Y axes of the chart, not only the enabled ones.
                                if (xCursorValues == null)
                                {
                                    xCursorValues = new double[axesCount];
                                    xCursorValues.Initialize();
                                }

                                // With stacked axes, each copy contributes only its first value,
                                // stored at slot k, where k is its index in chartCursor.
                                if (parentCursorModule.ParentChart.Style.StackedYAxes)
                                {
                                    for (int k = 0; k < chartCursor.Count; k++)
                                    {
                                        if (chartCursor[k] == sender)
                                        {
                                            // Example with two copies: the first report fills slot
                                            // 0, the count of 1 does not match 2 and this call
                                            // ends; the second report fills slot 1, the count
                                            // reaches 2 and the round is evaluated.
                                            xCursorValues[k] = e.CursorValues[0];
                                            xCursorCount++;
                                            if (xCursorCount != chartCursor.Count)
                                            {
                                                break;
                                            }
                                            // -> test if unequal
                                            bool
                                                valuesChanged = true;

                                            // Values count as changed unless the buffer has the
                                            // same length as ChannelValues and every element is
                                            // equal, so a length mismatch always republishes.
                                            if (xCursorValues.Length == this.ChannelValues.Count)
                                            {
                                                valuesChanged = false;
                                                for (int i = 0; i < this.ChannelValues.Count; i++)
                                                {
                                                    if (xCursorValues[i] != (double)channelValues[i])
                                                    {
                                                        valuesChanged = true;
                                                    }
                                                }
                                            }

                                            if (valuesChanged)
                                            {
                                                foreach (double d in xCursorValues)
                                                {
                                                    yValues.Add(d);
                                                }
                                            }
                                            // <- test if unequal
                                            xCursorCount = 0;
                                            // Clearing the buffer makes the next report start a
                                            // new round with a fresh allocation.
                                            xCursorValues = null;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Unstacked: the copy at index k writes its first axesCount
                                    // values at offset k*axesCount, so with 3 axes copy 0 fills
                                    // slots 0 to 2.
                                    for (int k = 0; k < chartCursor.Count; k++)
                                    {
                                        if (chartCursor[k] == sender)
                                        {
                                            for (int i = 0; i < axesCount; i++)
                                            {
                                                xCursorValues[k * axesCount + i] = e.CursorValues[i];
                                            }

                                            // A round completes once the number of reports reaches
                                            // the number of copies.
                                            xCursorCount++;
                                            if (xCursorCount < chartCursor.Count)
                                            {
                                                break;
                                            }

                                            // -> test if unequal
                                            bool
                                                valuesChanged = true;

                                            if (xCursorValues.Length == this.ChannelValues.Count)
                                            {
                                                valuesChanged = false;
                                                for (int i = 0; i < this.ChannelValues.Count; i++)
                                                {
                                                    if (xCursorValues[i] != (double)channelValues[i])
                                                    {
                                                        valuesChanged = true;
                                                    }
                                                }
                                            }

                                            if (valuesChanged)
                                            {
                                                foreach (double d in xCursorValues)
                                                {
                                                    yValues.Add(d);
                                                }
                                            }
                                            // <- test if unequal

                                            xCursorCount = 0;
                                            xCursorValues = null;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                                if (parentCursorModule.ParentChart.ChartType == scopeDisplayModes.XT || parentCursorModule.ParentChart.ChartType == scopeDisplayModes.XY)
                            {
                                // XT path: samples every channel that is neither disabled nor
                                // hidden at the first copy's position, using the channel default
                                // when PickData returns null. The list therefore holds one entry
                                // per such channel, in the chart's channel order.
                                foreach (ScopeViewControlChannel ch in parentCursorModule.ParentChart.Channels)
                                {
                                    if (!ch.Acquisition.Disabled && ch.Style.Visible)
                                    {
                                        object
                                            yValue = ch.PickData(chartCursor[0].Position);
                                        if (yValue == null)
                                        {
                                            yValue = ch.GetDefault();
                                        }

                                        yValues.Add(yValue);
                                    }
                                }
                            }
                            // An empty result keeps the previous ChannelValues. A non-empty result
                            // is always a new list, so the reference check in the setter raises
                            // ChannelValuesChanged every time.
                            if (yValues.Count > 0)
                            {
                                ChannelValues = yValues;
                            }
                        }
                    }
                }
                else // -> e.Direction == Y
                {
                    // Horizontal path: the buffer is sized by the enabled Y axes only, counted
                    // here on every report.
                    int
                        axesCount = 0;

                    foreach (ScopeViewControlYAxis ax in parentCursorModule.ParentChart.Axes)
                    {
                        if (ax.Style.Enabled)
                            axesCount++;
                    }

                    // Allocated only at the start of a round; later reports in the same round
                    // reuse this buffer.
                    if (cursorCollect == null)
                    {
                        cursorCollect = new double[axesCount];
                        cursorCollect.Initialize();
                        xCursorCollect = new double[axesCount];
                        xCursorCollect.Initialize();
                    }

                    // Stacked axes use one value per copy at slot k, and unstacked axes a block of
                    // axesCount values per copy, as in the XY branch.
                    if (parentCursorModule.ParentChart.Style.StackedYAxes)
                    {
                        for (int k = 0; k < chartCursor.Count; k++)
                        {
                            if (chartCursor[k] == sender)
                            {
                                cursorCollect[k] = e.CursorValues[0];
                                cursorCollectCount++;
                                if (cursorCollectCount != chartCursor.Count)
                                {
                                    break;
                                }
                                // -> test if unequal
                                bool
                                    valuesChanged = true;

                                // Same rule as for channel values: a length mismatch or any
                                // differing element republishes.
                                if (cursorCollect.Length == this.AxesValues.Count)
                                {
                                    valuesChanged = false;
                                    for (int i = 0; i < this.AxesValues.Count; i++)
                                    {
                                        if (cursorCollect[i] != (double)this.AxesValues[i])
                                        {
                                            valuesChanged = true;
                                        }
                                    }
                                }

                                if (valuesChanged)
                                {
                                    // The values are copied into a new list, so AxesValuesChanged
                                    // fires through the setter's reference check.
                                    AxesValues = new List<double>(cursorCollect);
                                }
                                // <- test if unequal                                

                                cursorCollectCount = 0;
                                cursorCollect = null;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < chartCursor.Count; k++)
                        {
                            if (chartCursor[k] == sender)
                            {
                                for (int i = 0; i < axesCount; i++)
                                {
                                    cursorCollect[k * axesCount + i] = e.CursorValues[i];
                                }
                                cursorCollectCount++;
                                // The round is evaluated only after each copy has reported;
                                // earlier reports just fill their block and return.
                                if (cursorCollectCount < chartCursor.Count)
                                {
                                    break;
                                }
                                // -> test if unequal
                                bool
                                    valuesChanged = true;

                                if (cursorCollect.Length == this.AxesValues.Count)
                                {
                                    valuesChanged = false;
                                    for (int i = 0; i < this.AxesValues.Count; i++)
                                    {
                                        if (cursorCollect[i] != (double)this.AxesValues[i])
                                        {
                                            valuesChanged = true;
                                        }
                                    }
                                }

                                if (valuesChanged)
                                {
                                    AxesValues = new List<double>(cursorCollect);
                                }
                                // <- test if unequal                                

                                cursorCollectCount = 0;
                                cursorCollect = null;

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception drops the partially collected rounds of both kinds, so the next
                // report starts a fresh round.
                cursorCollectCount = 0;
                cursorCollect = null;
                xCursorCount = 0;
                xCursorValues = null;
            }
        }
        /// <summary>
        /// When a chart leaves the control, finds the first of its cursors owned by this object,
        /// removes it from both lists and unsubscribes all three handlers, so the detached copy no
        /// longer feeds this cursor. Non-chart elements and charts with a null cursor list are
        /// ignored, and exceptions are swallowed.
        /// </summary>
        private void ChartControl_ChartRemoved(object sender, ChartElementEventArgs e)
        {
            try
            {
                if (!(e.ChartElement is Chart))
                {
                    return;
                }

                Chart
                    ch = e.ChartElement as Chart;

                Cursor
                    csr = null;

                if (ch.Cursors != null)
                {
                    foreach (Cursor c in ch.Cursors)
                    {
                        if (chartCursor.Contains(c))
                        {
                            csr = c;
                            break;
                        }
                    }
                }
                if (csr != null)
                {
                    chartCursor.Remove(csr);
                    ch.Cursors.Remove(csr);
                    // Removing with a new delegate for the same method and target detaches the
                    // earlier subscription.
                    csr.PositionChanged -= new EventHandler(chartCursor_PositionChanged);
                    csr.CursorValuesChanged -= new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.CursorChangedEventArgs>(chartCursor_CursorValuesChanged);
                    csr.MouseClick -= new EventHandler<System.Windows.Forms.MouseEventArgs>(chartCursor_MouseClick);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Gives a newly added chart its own copy: labelled, subscribed like the others, then
        /// placed at the current Position with the style's colour and line width. Non-chart
        /// elements are ignored and exceptions are swallowed.
        /// </summary>
        private void ChartControl_ChartAdded(object sender, ChartElementEventArgs e)
        {
            try
            {
                if (!(e.ChartElement is Chart))
                {
                    return;
                }

                Chart
                    ch = e.ChartElement as Chart;

                Cursor
                    csr = new Cursor(style.Orientation);

                // Name "C 03" with comment "peak" gives "C 03: peak"; a null or empty comment
                // gives just "C 03".
                csr.Text = String.IsNullOrEmpty(style.Comment) ? style.Name : String.Format("{0}: {1}", style.Name, style.Comment);

                chartCursor.Add(csr);
                ch.Cursors.Add(csr);
                csr.PositionChanged += new EventHandler(chartCursor_PositionChanged);
                csr.CursorValuesChanged += new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.CursorChangedEventArgs>(chartCursor_CursorValuesChanged);
                csr.MouseClick += new EventHandler<System.Windows.Forms.MouseEventArgs>(chartCursor_MouseClick);
                // Position is applied after the handlers are attached, so any PositionChanged this
                // raises reaches chartCursor_PositionChanged.
                csr.Position = position;
                csr.Color = style.Color;
                csr.LineWidth = (float)style.Width;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The clicked copy is not passed on; subscribers receive this logical cursor and empty
        /// event data.
        /// </summary>
        void chartCursor_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        } 
        #endregion
        #region methods
        /// <summary>
        /// Moves only the first copy by the given number of pixels; with no copies nothing happens.
        /// </summary>
        public void MoveCursor(int pixel)
        {
            if (this.chartCursor != null && this.chartCursor.Count > 0)
            {
                this.chartCursor[0].Move(pixel);
            }
        }
        /// <summary>
        /// Asks each drawn copy to check its values again.
        /// </summary>
        public void RefreshCursors()
        {
            foreach (Cursor csr in this.ChartCursor)
            {
                csr.CheckValues();
            }
        }
        
        /// <summary>
        /// Read-only wrapper over the live list: callers see later additions and removals but
        /// cannot change membership.
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<Cursor> ChartCursor
        {
            get
            {
                return chartCursor.AsReadOnly();
            }
        } 
        #endregion
        #region properties
        CursorModule
            parentCursorModule;

        /// <summary>
        /// Excluded from XML serialization. Assigning the same module does nothing. Otherwise the
        /// old copies are removed from the old module's charts and the list is cleared. The chart
        /// add and remove handlers are detached before the new module is stored, and
        /// OnParentCursorModuleChanged builds the new copies. Assigning null only detaches.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public CursorModule ParentCursorModule
        {
            get
            {
                return parentCursorModule;
            }

            internal set
            {
                if (parentCursorModule == value)
                {
                    return;
                }
                if (parentCursorModule != null)
                {
                    for (int i = chartCursor.Count - 1; i >= 0; i--)
                    {
                        // Walks backwards and removes copy i from Charts[i], relying on the order
                        // in which OnParentCursorModuleChanged created them.
                        parentCursorModule.ParentChart.ChartControl.Charts[i].Cursors.Remove(chartCursor[i]);
                    }
                    chartCursor.Clear();
                    parentCursorModule.ParentChart.ChartControl.ChartAdded -= new EventHandler<ChartElementEventArgs>(ChartControl_ChartAdded);
                    parentCursorModule.ParentChart.ChartControl.ChartRemoved -= new EventHandler<ChartElementEventArgs>(ChartControl_ChartRemoved);
                }
                if (parentCursorModule != value)
                {
                    parentCursorModule = value;
                    OnParentCursorModuleChanged();
                }
            }
        }
        internal event EventHandler ParentCursorModuleChanged;
        /// <summary>
        /// Builds one copy per chart of the new module with this style's orientation and attaches
        /// the same three handlers as ChartControl_ChartAdded. It then subscribes to chart
        /// additions and removals so later charts get copies too, and points the style back at this
        /// cursor. The event is raised even when the module became null.
        /// </summary>
        protected internal virtual void OnParentCursorModuleChanged()
        {
            if (parentCursorModule != null)
            {
                foreach (Chart ch in parentCursorModule.ParentChart.ChartControl.Charts)
                {
                    Cursor
                        csr = new Cursor(this.Style.Orientation);

                    ch.Cursors.Add(csr);
                    chartCursor.Add(csr);
                    csr.PositionChanged += new EventHandler(chartCursor_PositionChanged);
                    csr.CursorValuesChanged += new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.CursorChangedEventArgs>(chartCursor_CursorValuesChanged);
                    csr.MouseClick += new EventHandler<System.Windows.Forms.MouseEventArgs>(chartCursor_MouseClick);
                }
                parentCursorModule.ParentChart.ChartControl.ChartAdded += new EventHandler<ChartElementEventArgs>(ChartControl_ChartAdded);
                parentCursorModule.ParentChart.ChartControl.ChartRemoved += new EventHandler<ChartElementEventArgs>(ChartControl_ChartRemoved);

                this.Style.ParentCursor = this;
            }
            if (ParentCursorModuleChanged != null)
            {
                ParentCursorModuleChanged(this, EventArgs.Empty);
            }
        }
        float
            position;

        /// <summary>
        /// Logical position shared by all copies. It is set from chartCursor_PositionChanged, and
        /// ChartControl_ChartAdded applies it to new copies. Its change event fires only when the
        /// value differs.
        /// </summary>
        public float Position
        {
            get
            {
                return position;
            }
            internal set
            {
                if (position != value)
                {
                    position = value;
                    OnPositionChanged();
                }
            }
        }
        public event EventHandler PositionChanged;
        protected internal virtual void OnPositionChanged()
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, EventArgs.Empty);
            }
        }
        CursorStyle
            style;

        /// <summary>
        /// A change is detected by reference; only a different style object raises
        /// CursorStyleChanged.
        /// </summary>
        public CursorStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                if (style != value)
                {
                    style = value;
                    OnCursorStyleChanged();
                }
            }
        }
        public event EventHandler CursorStyleChanged;
        protected internal virtual void OnCursorStyleChanged()
        {
            if (CursorStyleChanged != null)
            {
                CursorStyleChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Returns -1 when the cursor has no parent or is not found in the module's list for its
        /// orientation.
        /// </summary>
        public int Index
        {
            get
            {
                if (parentCursorModule == null)
                {
                    return -1;
                }
                // Horizontal cursors are looked up in YCursor and all others in XCursor.
                if (style.Orientation == CursorDirection.Horizontal)
                {
                    for (int k = 0; k < parentCursorModule.YCursor.Count; k++)
                    {
                        if (parentCursorModule.YCursor[k] == this)
                        {
                            return k;
                        }
                    }
                }
                else
                {
                    for (int k = 0; k < parentCursorModule.XCursor.Count; k++)
                    {
                        if (parentCursorModule.XCursor[k] == this)
                        {
                            return k;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Replaced by the vertical value handler when time display is active; its change event
        /// fires only when the setter's comparison finds a difference.
        /// </summary>
        public CursorTimes StatusTimes
        {
            get
            {
                return statusTimes;
            }
            set
            {
                if (statusTimes != value)
                {
                    statusTimes = value;
                    OnStatusTimesChanged();
                }
            }
        }
        public event EventHandler StatusTimesChanged;
        protected internal virtual void OnStatusTimesChanged()
        {
            if (StatusTimesChanged != null)
            {
                StatusTimesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compared by reference, so editing the current list in place raises nothing; only an
        /// assigned replacement list fires ChannelValuesChanged.
        /// </summary>
        public List<object> ChannelValues
        {
            get
            {
                return channelValues;
            }

            set
            {
                if (channelValues != value)
                {
                    channelValues = value;
                    OnChannelValuesChanged();
                }
            }
        }
        public event EventHandler ChannelValuesChanged;
        protected internal virtual void OnChannelValuesChanged()
        {
            if (ChannelValuesChanged != null)
            {
                ChannelValuesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compared by reference like ChannelValues; the horizontal value handler always assigns a
        /// new list when values differ.
        /// </summary>
        public List<double> AxesValues
        {
            get
            {
                return axesValues;
            }

            set
            {
                if (axesValues != value)
                {
                    axesValues = value;
                    OnAxesValuesChanged();
                }
            }
        }
        public event EventHandler AxesValuesChanged;
        protected internal virtual void OnAxesValuesChanged()
        {
            if (AxesValuesChanged != null)
            {
                AxesValuesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unlike the other value lists, assigning this one raises no change event.
        /// </summary>
        public List<double> XAxesValues
        {
            get
            {
                return xAxesValues;
            }

            set
            {
                if (xAxesValues != value)
                {
                    xAxesValues = value;
                }
            }
        }

        object
            tag;

        /// <summary>
        /// Caller-owned data, excluded from XML serialization; a different reference raises
        /// TagChanged.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                if (tag != value)
                {
                    tag = value;
                    OnTagChanged();
                }
            }
        }
        public event EventHandler TagChanged;
        protected internal virtual void OnTagChanged()
        {
            if (TagChanged != null)
            {
                TagChanged(this, EventArgs.Empty);
            }
        }

        bool
            unsavedChanges;

        /// <summary>
        /// Excluded from XML serialization; set when the sort priority changes.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool UnsavedChanges
        {
            get
            {
                return unsavedChanges;
            }
            set
            {
                if (unsavedChanges != value)
                {
                    unsavedChanges = value;
                    OnUnsavedChangesChanged();
                }
            }
        }
        public event EventHandler UnsavedChangesChanged;
        /// <summary>
        /// Only a transition to true is pushed up to the parent module, so clearing this flag
        /// leaves the module's flag as it was.
        /// </summary>
        protected internal virtual void OnUnsavedChangesChanged()
        {
            if (this.parentCursorModule != null && unsavedChanges)
            {
                parentCursorModule.UnsavedChanges = unsavedChanges;
            };
            if (UnsavedChangesChanged != null)
            {
                UnsavedChangesChanged(this, EventArgs.Empty);
            }
        }

        int
            sortPriority;

        /// <summary>
        /// Starts at -1 from the constructor; any later change marks the cursor unsaved.
        /// </summary>
        public int SortPriority
        {
            get
            {
                return sortPriority;
            }
            set
            {
                if (sortPriority != value)
                {
                    sortPriority = value;
                    OnSortPriorityChanged();
                }
            }
        }
        public event EventHandler SortPriorityChanged;
        /// <summary>
        /// Any priority change marks this cursor unsaved, which in turn marks the parent module
        /// unsaved when one is set.
        /// </summary>
        protected internal virtual void OnSortPriorityChanged()
        {
            UnsavedChanges = true;
            if (SortPriorityChanged != null)
            {
                SortPriorityChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region IDispoable Member

        public void Dispose()
        {
        }

        #endregion

        #region IScopeCursor Member

        /// <summary>
        /// The interface setter stores a new CursorStyle built from the given style rather than the
        /// passed object, and goes through Style so CursorStyleChanged handling applies.
        /// </summary>
        IScopeCursorStyle IScopeCursor.Style
        {
            get
            {
                return style;
            }
            set
            {
                 this.Style = new CursorStyle( value ); 
            }
        }

        #endregion
    }
}
