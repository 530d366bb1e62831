/*
 * Holds the vertical and horizontal cursors of one chart together with the display options for
 * their readouts. NewCursor and the Delete methods keep the combined list and the two orientation
 * lists in step, set each cursor's back reference, and subscribe to its position changes so
 * CursorChangedEvent can report the cursor's index. Attaching a ParentChart subscribes to the
 * chart's timing, channel and axis events. Timing changes choose the chart-time and record-time
 * format strings, and the other chart events are relayed as ChannelContentChanged. Each option
 * setter raises its own event and marks unsaved changes, which OnUnsavedChangesChanged passes on
 * to the chart and the cursors.
 */
namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Charting.ChartingBase;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;
    using Properties;

    /// <summary>
    /// a module for showing cursors in the ScopeView control
    /// </summary>
    ///
    /// <include file='include/scopedocu.xml' path='docu/objecthierarchy/*' />
    ///
    /// <include file='include/scopedocu.xml' path='docu/CursorModule/class/*' />
    ///
    [Serializable]
    public class CursorModule : IDisposable, IScopeCursorModule
    {
        /// <summary>
        /// Vertical cursors in the order they were added, so DeleteXCursor removes the newest one
        /// from the end. NewCursor, DeleteCursor and the interface setter change this list together
        /// with cursors.
        /// </summary>
        private List<ScopeViewControlCursor> xCursor = new List<ScopeViewControlCursor>();
        /// <summary>
        /// Horizontal cursors, kept under the same rules as xCursor and chosen by
        /// CursorDirection.Horizontal.
        /// </summary>
        private List<ScopeViewControlCursor> yCursor = new List<ScopeViewControlCursor>();
        /// <summary>
        /// Combined list of all cursors in insertion order; positions in this list are the indices
        /// that CursorChangedEvent reports. It is created by the parameterless constructor, which
        /// every other constructor chains to.
        /// </summary>
        private List<ScopeViewControlCursor> cursors;

        /// <summary>
        /// Option flags; change them only through their properties so that the matching event fires
        /// and UnsavedChanges is set.
        /// </summary>
        private bool showSelectedOnly;
        private bool absTimeVisible;
        private bool recordTimeVisible;
        private bool chartTimeVisible;
        private bool deltaValues;
        private bool hexValues;
        /// <summary>
        /// Starts at 0, which is outside the 3 to 15 range the Precision setter accepts; the setter
        /// checks only when the value changes, so assigning 0 again passes silently.
        /// </summary>
        private int precision;
        /// <summary>
        /// Initial format strings; the timing handlers replace ChartTimeFormat and RecordTimeFormat
        /// as soon as a parent chart is attached.
        /// </summary>
        private string chartTimeFormat = "{4:D2}:{6:000.00}s";
        private string recordTimeFormat = "{1:G3}d : {2:D2}h : {3:D2}m : {4:D2}s : {5:D2}ms";
        private string dateTimeFormat = "{1:D2}:{2:D2}:{3:D2}:{4:D2}.{5:D3} {0}";
        /// <summary>
        /// Dirty flag, set true by each visibility, value-display or Precision change and by each
        /// cursor add or delete, but not by changes to the format strings.
        /// </summary>
        private bool unsavedChanges;

        /// <summary>
        /// Chart whose events this module is subscribed to. It is null until ParentChart is set,
        /// and while it is null Errorhandler throws errors again instead of reporting them.
        /// </summary>
        private ScopeViewControlChart parentChart;
        #region construction
        public CursorModule()
        {
            cursors = new List<ScopeViewControlCursor>();
        }

        /// <summary>
        /// Copies options and cursors from another module. The cursors go through the explicit
        /// IScopeCursorModule.Cursors setter, so each one becomes a new ScopeViewControlCursor with
        /// no parent module until a chart is attached. Each option goes through its public setter,
        /// so any value that differs from the defaults raises its event and sets UnsavedChanges. A
        /// Precision outside 3 to 15, other than 0, throws here.
        /// </summary>
        public CursorModule(IScopeCursorModule icm) 
            : this()
        {
            this.AbsTimeVisible = icm.AbsTimeVisible;
            this.ChartTimeVisible = icm.ChartTimeVisible;
            ((IScopeCursorModule)this).Cursors = icm.Cursors;
            this.DeltaValues = icm.DeltaValues;
            this.RecordTimeVisible = icm.RecordTimeVisible;
            this.ShowSelectedOnly = icm.ShowSelectedOnly;
            this.HexValues = icm.HexValues;
            this.Precision = icm.Precision;
        }

        /// <summary>
        /// This constructor chains to the parameterless one, so the cursors list exists before
        /// ParentChart is set.
        /// </summary>
        internal CursorModule(ScopeViewControlChart parent)
            : this()
        {
            // Assigning through the property rather than the field subscribes the module to the
            // chart's events and sets the format strings right away.
            this.ParentChart = parent;
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised with the cursor's index in Cursors when a cursor subscribed by this module moves.
        /// </summary>
        public event System.EventHandler<CursorChangedEventArgs> CursorChangedEvent;

        /// <summary>
        /// Relayed from chart changes to enabled channels, axes and their visibility, so it is
        /// raised only while a parent chart is attached.
        /// </summary>
        public event EventHandler<EventArgs> ChannelContentChanged;

        public event System.EventHandler<CursorEventArgs> CursorRemovedEvent;

        public event System.EventHandler<CursorEventArgs> CursorAddedEvent;
        #endregion

        #region protected methods
        /// <summary>
        /// Chooses the chart-time format from the chart's DisplayWidth. Below 10000000 it uses the
        /// millisecond form, and each later threshold is 60, 60 and 24 times the one before. For
        /// example, a DisplayWidth of 500000000 fails the first test and passes the second, which
        /// gives the seconds form. Any exception, such as one from a missing parent chart, is
        /// swallowed and the previous format is kept.
        /// </summary>
        private void Operating_DisplayWidthChanged(object sender, EventArgs e)
        {
            try
            {
                if (parentChart.ChartOperating.DisplayWidth < 10000000)
                    ChartTimeFormat = "{6:000.000}ms";
                else if (parentChart.ChartOperating.DisplayWidth < 600000000)
                    ChartTimeFormat = "{4:D2}:{6:000.00}s";
                else if (parentChart.ChartOperating.DisplayWidth < 36000000000)
                    ChartTimeFormat = "{3:D2}:{4:D2}:{5:D3}m";
                else if (parentChart.ChartOperating.DisplayWidth < 864000000000)
                    ChartTimeFormat = "{2:D2}:{3:D2}:{4:D2}h";
                else
                    ChartTimeFormat = "{1:G3}:{2:D2}:{3:D2}d";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses the record-time format from the span EndTime minus StartTime rather than from
        /// DisplayWidth, using the same thresholds as above minus the first. A span of 40000000000
        /// passes only the last test (below 864000000000) and gets the hour form, while every span
        /// below 600000000 shares the seconds form. Exceptions are swallowed here too.
        /// </summary>
        private void Operating_EndTimeChanged(object sender, EventArgs e)
        {
            try
            {
                long displayWidth = parentChart.ChartOperating.EndTime - parentChart.ChartOperating.StartTime;
                if (displayWidth < 600000000)
                    RecordTimeFormat = "{4:D2}:{6:000.000}s";
                else if (displayWidth < 36000000000)
                    RecordTimeFormat = "{3:D2}:{4:D2}:{6:000.0}m";
                else if (displayWidth < 864000000000)
                    RecordTimeFormat = "{2:D2}:{3:D2}:{4:D2}h";
                else
                    RecordTimeFormat = "{1:G3}:{2:D2}:{3:D2}d";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The four chart handlers below all relay to ChannelContentChanged and forward the chart's
        /// sender, not this module. The two typed list handlers pass EventArgs.Empty, while the two
        /// visibility handlers pass on the arguments they received.
        /// </summary>
        private void EnabledChannels_ContentChanged(object sender, TwinCAT.Scope2.Tools.EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            if (ChannelContentChanged != null)
                ChannelContentChanged(sender, EventArgs.Empty);
        }

        private void VisibleChannels_ContentChanged(object sender, EventArgs e)
        {
            if (ChannelContentChanged != null)
            {
                ChannelContentChanged.Invoke(sender, e);
            }
        }

        private void InternAxes_ContentChanged(object sender, TwinCAT.Scope2.Tools.EventList<ScopeViewControlYAxis>.TCollection_Changed_EventArgs<ScopeViewControlYAxis> e)
        {
            if (ChannelContentChanged != null)
                ChannelContentChanged(sender, EventArgs.Empty);
        }

        private void VisibleAxes_ContentChanged(object sender, EventArgs e)
        {
            if (ChannelContentChanged != null)
            {
                ChannelContentChanged(sender, e);
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// the parent chart of this cursor module
        /// </summary>
        [XmlIgnore]
        public ScopeViewControlChart ParentChart
        {
            get { return parentChart; }
            // Only a different chart triggers any work. Handlers are detached from the old chart
            // before the field changes; a new delegate for the same method and instance compares
            // equal, so -= removes the earlier subscription. Setting null detaches and still
            // raises ParentChartChanged.
            internal set
            {
                if (parentChart != value)
                {
                    if (ParentChart != null)
                    {
                        parentChart.ChartOperating.DisplayWidthChanged -= new EventHandler(Operating_DisplayWidthChanged);
                        parentChart.ChartOperating.EndTimeChanged -= new EventHandler(Operating_EndTimeChanged);
                        parentChart.EnabledChannels.ContentChanged -= new EventHandler<TwinCAT.Scope2.Tools.EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(EnabledChannels_ContentChanged);
                        parentChart.InternAxes.ContentChanged -= new EventHandler<TwinCAT.Scope2.Tools.EventList<ScopeViewControlYAxis>.TCollection_Changed_EventArgs<ScopeViewControlYAxis>>(InternAxes_ContentChanged);
                        parentChart.EnabledChannelVisibilityChanged -= VisibleChannels_ContentChanged;
                        parentChart.InternAxes_VisiblityChanged -= new EventHandler(VisibleAxes_ContentChanged);
                    }

                    parentChart = value;
                    // Subscribes to the new chart; because of the detach above, a module moved
                    // between charts stops reacting to the old one.
                    OnParentChartChanged();
                }
            }
        }

        /// <summary>
        /// the parent chart of this cursor module has been changed
        /// </summary>
        internal event EventHandler ParentChartChanged;

        /// <summary>
        /// the parent chart of this cursor module has been changed
        /// </summary>
        protected internal virtual void OnParentChartChanged()
        {
            // Skipped when the chart is null, so a detached module gets no subscriptions.
            if (parentChart != null)
            {
                // Sets the back reference on every cursor again, including cursors copied in
                // through IScopeCursorModule.Cursors, which had none.
                foreach (ScopeViewControlCursor cur in cursors)
                {
                    cur.ParentCursorModule = this;
                }

                // Each timing handler is called once right after it subscribes, so the format
                // strings match the new chart at once rather than only after the chart's next
                // change.
                parentChart.ChartOperating.DisplayWidthChanged += new EventHandler(Operating_DisplayWidthChanged);
                Operating_DisplayWidthChanged(null, EventArgs.Empty);
                parentChart.ChartOperating.EndTimeChanged += new EventHandler(Operating_EndTimeChanged);
                Operating_EndTimeChanged(null, EventArgs.Empty);
                parentChart.EnabledChannels.ContentChanged += new EventHandler<TwinCAT.Scope2.Tools.EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(EnabledChannels_ContentChanged);
                parentChart.InternAxes.ContentChanged += new EventHandler<TwinCAT.Scope2.Tools.EventList<ScopeViewControlYAxis>.TCollection_Changed_EventArgs<ScopeViewControlYAxis>>(InternAxes_ContentChanged);
                parentChart.EnabledChannelVisibilityChanged += VisibleChannels_ContentChanged;
                parentChart.InternAxes_VisiblityChanged += new EventHandler(VisibleAxes_ContentChanged);
            }

            //Info: Register cursors to chart first!
            if (ParentChartChanged != null)
                ParentChartChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// the <c>ScopeViewControlCursor</c>s in this cursor module
        /// </summary>
        ///
        /// <include file='include/scopedocu.xml' path='docu/CursorModule/Cursors/*' />
        ///
        public List<ScopeViewControlCursor> Cursors
        {
            get { return cursors; }
            // Replaces only the combined list; xCursor and yCursor stay as they are, and no cursor
            // events are raised or handlers attached.
            internal set { cursors = value; }
        }
        #endregion

        #region ShowSelectedOnly
        /// <summary>
        /// show only selected cursors?
        /// </summary>
        public bool ShowSelectedOnly
        {
            get { return showSelectedOnly; }
            // Same pattern as the other option properties: an equal value is ignored, so no event
            // fires and UnsavedChanges is left alone.
            set
            {
                if (showSelectedOnly != value)
                {
                    showSelectedOnly = value;
                    OnShowSelectedOnlyChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>ShowSelectedOnly</c> property has been changed
        /// </summary>
        public event EventHandler ShowSelectedOnlyChanged;

        /// <summary>
        /// this module's <c>ShowSelectedOnly</c> property has been changed
        /// </summary>
        protected internal virtual void OnShowSelectedOnlyChanged()
        {
            // The module is marked dirty before the event is raised, so subscribers already see
            // UnsavedChanges as true.
            UnsavedChanges = true;

            if (ShowSelectedOnlyChanged != null)
                ShowSelectedOnlyChanged(this, EventArgs.Empty);
        }
        #endregion

        #region AbsTimeVisible
        /// <summary>
        /// show absolute time?
        /// </summary>
        public bool AbsTimeVisible
        {
            get { return absTimeVisible; }
            set
            {
                if (absTimeVisible != value)
                {
                    absTimeVisible = value;
                    OnAbsTimeVisibleChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>AbsTimeVisible</c> property has been changed
        /// </summary>
        public event EventHandler AbsTimeVisibleChanged;

        /// <summary>
        /// this module's <c>AbsTimeVisible</c> property has been changed
        /// </summary>
        protected internal virtual void OnAbsTimeVisibleChanged()
        {
            UnsavedChanges = true;

            if (AbsTimeVisibleChanged != null)
                AbsTimeVisibleChanged(this, EventArgs.Empty);
        }
        #endregion

        #region RecordTimeVisible
        /// <summary>
        /// show record time?
        /// </summary>
        public bool RecordTimeVisible
        {
            get { return recordTimeVisible; }
            set
            {
                if (recordTimeVisible != value)
                {
                    recordTimeVisible = value;
                    OnRecordTimeVisibleChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>RecordTimeVisible</c> property has been changed
        /// </summary>
        public event EventHandler RecordTimeVisibleChanged;

        /// <summary>
        /// this module's <c>RecordTimeVisible</c> property has been changed
        /// </summary>
        protected internal virtual void OnRecordTimeVisibleChanged()
        {
            UnsavedChanges = true;

            if (RecordTimeVisibleChanged != null)
                RecordTimeVisibleChanged(this, EventArgs.Empty);
        }
        #endregion

        #region ChartTimeVisible
        /// <summary>
        /// show chart time?
        /// </summary>
        public bool ChartTimeVisible
        {
            get { return chartTimeVisible; }
            set
            {
                if (chartTimeVisible != value)
                {
                    chartTimeVisible = value;
                    OnChartTimeVisibleChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>ChartTimeVisible</c> property has been changed
        /// </summary>
        public event EventHandler ChartTimeVisibleChanged;

        /// <summary>
        /// this module's <c>ChartTimeVisible</c> property has been changed
        /// </summary>
        protected internal virtual void OnChartTimeVisibleChanged()
        {
            UnsavedChanges = true;

            if (ChartTimeVisibleChanged != null)
                ChartTimeVisibleChanged(this, EventArgs.Empty);
        }
        #endregion

        #region DeltaValues
        /// <summary>
        /// show delta values?
        /// </summary>
        public bool DeltaValues
        {
            get { return deltaValues; }
            set
            {
                if (deltaValues != value)
                {
                    deltaValues = value;
                    OnDeltaValuesChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>DeltaValues</c> property has been changed
        /// </summary>
        public event EventHandler DeltaValuesChanged;

        /// <summary>
        /// this module's <c>DeltaValues</c> property has been changed
        /// </summary>
        protected internal virtual void OnDeltaValuesChanged()
        {
            UnsavedChanges = true;
            // If the module flag was already true, the UnsavedChanges setter above did nothing and
            // never reached the chart, so this block pushes the flag to the chart directly.
            if (parentChart != null)
            {
                if (UnsavedChanges)
                    parentChart.UnsavedChanges = UnsavedChanges;
            }

            if (DeltaValuesChanged != null)
                DeltaValuesChanged(this, EventArgs.Empty);
        }
        #endregion

        #region HexValues
        /// <summary>
        /// show hex values?
        /// </summary>
        public bool HexValues
        {
            get { return hexValues; }
            set
            {
                if (hexValues != value)
                {
                    hexValues = value;
                    OnHexValuesChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>HexValues</c> property has been changed
        /// </summary>
        public event EventHandler HexValuesChanged;

        /// <summary>
        /// this module's <c>HexValues</c> property has been changed
        /// </summary>
        protected internal virtual void OnHexValuesChanged()
        {
            UnsavedChanges = true;
            // The flag is pushed straight to the chart, as in OnDeltaValuesChanged.
            if (parentChart != null)
            {
                if (UnsavedChanges)
                    parentChart.UnsavedChanges = UnsavedChanges;
            }

            if (HexValuesChanged != null)
                HexValuesChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Precision
        /// <summary>
        /// number of showed significant numbers
        /// </summary>
        public int Precision
        {
            get { return precision; }
            set
            {
                if (precision != value)
                {
                    // The accepted range is 3 to 15 inclusive. A value of 2 or 16 throws
                    // ScopeViewException with the value, the property name and the bounds, and
                    // leaves precision unchanged.
                    if (value < 3 || value > 15)
                    {
                        throw new ScopeViewException(
                            string.Format(Resources.Exception_Message_PropertyValueOutOfRange, value, "Precision", 3, 15)
                            );
                    }

                    precision = value;
                    OnPrecisionChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>Precision</c> property has been changed
        /// </summary>
        public event EventHandler PrecisionChanged;

        /// <summary>
        /// this module's <c>Precision</c> property has been changed
        /// </summary>
        protected internal virtual void OnPrecisionChanged()
        {
            UnsavedChanges = true;
            // The flag is pushed straight to the chart, as in OnDeltaValuesChanged.
            if (parentChart != null)
            {
                if (UnsavedChanges)
                    parentChart.UnsavedChanges = UnsavedChanges;
            }

            if (PrecisionChanged != null)
                PrecisionChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Properties
        /// <summary>
        /// a list of all x-cursors
        /// </summary>
        public ReadOnlyCollection<ScopeViewControlCursor> XCursor
        {
            // Returns a read-only wrapper over the live list, so it shows later adds and deletes
            // but cannot be used to change them.
            get { return xCursor.AsReadOnly(); }
        }

        /// <summary>
        /// a list of all y-cursors
        /// </summary>
        public ReadOnlyCollection<ScopeViewControlCursor> YCursor
        {
            get { return yCursor.AsReadOnly(); }
        }

        /// <summary>
        /// how chart time should be formatted
        /// </summary>
        public string ChartTimeFormat
        {
            get { return chartTimeFormat; }
            set
            {
                // Changing a format raises its event but does not set UnsavedChanges, so the
                // automatic switches made by the timing handlers leave the module clean.
                if (chartTimeFormat != value)
                {
                    chartTimeFormat = value;
                    OnChartTimeFormatChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>ChartTimeFormat</c> property has been changed
        /// </summary>
        public event EventHandler ChartTimeFormatChanged;

        /// <summary>
        /// this module's <c>ChartTimeFormat</c> property has been changed
        /// </summary>
        protected internal virtual void OnChartTimeFormatChanged()
        {
            if (ChartTimeFormatChanged != null)
                ChartTimeFormatChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// how record time should be formatted
        /// </summary>
        [XmlIgnore]
        public string RecordTimeFormat
        {
            get { return recordTimeFormat; }
            set
            {
                if (recordTimeFormat != value)
                {
                    recordTimeFormat = value;
                    OnRecordTimeFormatChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>RecordTimeFormat</c> property has been changed
        /// </summary>
        public event EventHandler RecordTimeFormatChanged;

        /// <summary>
        /// this module's <c>RecordTimeFormat</c> property has been changed
        /// </summary>
        protected internal virtual void OnRecordTimeFormatChanged()
        {
            if (RecordTimeFormatChanged != null)
                RecordTimeFormatChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// how absolute time should be formatted
        /// </summary>
        public string DateTimeFormat
        {
            get { return dateTimeFormat; }
            set
            {
                if (dateTimeFormat != value)
                {
                    dateTimeFormat = value;
                    OnDateTimeFormatChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>DateTimeFormat</c> property has been changed
        /// </summary>
        public event EventHandler DateTimeFormatChanged;

        /// <summary>
        /// this module's <c>DateTimeFormat</c> property has been changed
        /// </summary>
        protected internal virtual void OnDateTimeFormatChanged()
        {
            if (DateTimeFormatChanged != null)
                DateTimeFormatChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// are there any unsaved changes?
        /// </summary>
        [XmlIgnore]
        public bool UnsavedChanges
        {
            get { return unsavedChanges; }
            set
            {
                if (unsavedChanges != value)
                {
                    unsavedChanges = value;
                    OnUnsavedChangesChanged();
                }
            }
        }

        /// <summary>
        /// this module's <c>UnsavedChanges</c> property has been changed
        /// </summary>
        public event EventHandler UnsavedChangesChanged;

        /// <summary>
        /// this module's <c>UnsavedChanges</c> property has been changed
        /// </summary>
        protected internal virtual void OnUnsavedChangesChanged()
        {
            // Only a true value reaches the chart, so clearing the module flag leaves the chart's
            // flag as it is. Cursors receive both values, so clearing here also clears every
            // cursor in xCursor and yCursor.
            if (parentChart != null)
            {
                if (unsavedChanges)
                    parentChart.UnsavedChanges = true;
            }

            foreach (ScopeViewControlCursor c in this.xCursor)
                c.UnsavedChanges = this.unsavedChanges;
            foreach (ScopeViewControlCursor c in this.yCursor)
                c.UnsavedChanges = this.unsavedChanges;

            if (UnsavedChangesChanged != null)
                UnsavedChangesChanged(this, EventArgs.Empty);
        }                
        #endregion        

        #region Cursor Methods
        /// <summary>
        /// creates a new <c>ScopeViewControlCursor</c> and adds it to the cursorlist
        /// </summary>
        /// <param name="horizontal">
        /// <para><c>true</c> if cursor is a horizontal (Y-Cursor)</para>
        /// <para><c>false</c> if cursor is a vertical (X-Cursor)</para>
        /// </param>
        public ScopeViewControlCursor NewCursor(bool horizontal)
        {
            // Order matters. The orientation is set before the cursor is filed in yCursor or
            // xCursor, and the cursor is in both lists and has its parent before CursorAddedEvent
            // is raised. The PositionChanged subscription is attached after the event.
            try
            {
                ScopeViewControlCursor newCursor = new ScopeViewControlCursor();
                newCursor.Style.Orientation = horizontal ? CursorDirection.Horizontal : CursorDirection.Vertical;
                if (horizontal)
                    yCursor.Add(newCursor);
                else
                    xCursor.Add(newCursor);
                newCursor.ParentCursorModule = this;
                cursors.Add(newCursor);
                
                if(CursorAddedEvent != null)
                    CursorAddedEvent( this, new CursorEventArgs(newCursor) );

                newCursor.PositionChanged += new System.EventHandler(newCursor_PositionChanged);

                UnsavedChanges = true;
                return newCursor;
            }
            catch (Exception err)
            {
                // With a parent chart the error is reported to the scope and null is returned;
                // without one Errorhandler throws again, so a null return means the error went to
                // the chart's scope.
                this.Errorhandler(err);
                return null;
            }
        }

        /// <summary>
        /// creates a new <c>ScopeViewCursor</c> from a <c>ScopeCursor</c>
        /// </summary>
        /// <param name="cursor">the cursor to copy</param>
        /// <returns>the new <c>ScopeViewCursor</c></returns>
        public ScopeViewControlCursor NewCursor(IScopeCursor cursor)
        {
            try
            {
                // The copy constructor decides the orientation, which then selects the list; any
                // orientation other than Horizontal is filed as an X cursor.
                ScopeViewControlCursor newCursor = new ScopeViewControlCursor(cursor);
                if (newCursor.Style.Orientation == CursorDirection.Horizontal)
                    yCursor.Add(newCursor);
                else
                    xCursor.Add(newCursor);
                newCursor.ParentCursorModule = this;
                cursors.Add(newCursor);
                
                if(CursorAddedEvent != null)
                    CursorAddedEvent( this, new CursorEventArgs(newCursor) );

                newCursor.PositionChanged += new System.EventHandler(newCursor_PositionChanged);

                UnsavedChanges = true;
                return newCursor;
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
                return null;
            }
        }

        /// <summary>
        /// deletes the specified cursor
        /// </summary>
        /// <returns>true if successful, false otherwise</returns>
        public bool DeleteCursor(ScopeViewControlCursor cursor)
        {
            try
            {
                // The cursor is removed by reference from the combined list first; the orientation
                // list and the back reference are touched only if that succeeded.
                bool retval = cursors.Remove(cursor);
                if (retval)
                {
                    if (cursor.Style.Orientation == CursorDirection.Horizontal)
                        yCursor.Remove(cursor);
                    else
                        xCursor.Remove(cursor);
                    cursor.ParentCursorModule = null;
                }

                // CursorRemovedEvent, the handler detach and UnsavedChanges all run whether or not
                // the cursor belonged to this module, and only the return value tells the two
                // cases apart. A null cursor makes CursorEventArgs throw, and that error goes to
                // Errorhandler.
                if(CursorRemovedEvent != null)
                    CursorRemovedEvent( this, new CursorEventArgs(cursor) );

                cursor.PositionChanged -= new EventHandler(newCursor_PositionChanged);

                UnsavedChanges = true;
                return retval;
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
                return false;
            }
        }

        /// <summary>
        /// deletes the last X-Cursor
        /// </summary>
        /// <returns>the removed cursor or null if there was obviously a problem</returns>
        public ScopeViewControlCursor DeleteXCursor()
        {
            try
            {
                // An empty list returns null without calling Errorhandler.
                if (this.xCursor.Count < 1)
                {
                    return null;
                }
                else
                {
                    // The last element is the most recently added X cursor, because every add
                    // appends to the list.
                    ScopeViewControlCursor cursorForDelete = this.xCursor[xCursor.Count - 1];
                    if (this.DeleteCursor(cursorForDelete))
                        return cursorForDelete;
                    else
                        return null;
                }
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
                return null;
            }
        }

        /// <summary>
        /// deletes the last Y-Cursor
        /// </summary>
        /// <returns>the removed cursor or null if there was obviously a problem</returns>
        public ScopeViewControlCursor DeleteYCursor()
        {
            try
            {
                if (this.yCursor.Count < 1)
                {
                    return null;
                }
                else
                {
                    // Same as DeleteXCursor: the newest Y cursor is removed through DeleteCursor.
                    ScopeViewControlCursor cursorForDelete = this.yCursor[yCursor.Count - 1];
                    if (this.DeleteCursor(cursorForDelete))
                        return cursorForDelete;
                    else
                        return null;
                }
            }
            catch (Exception err)
            {
                this.Errorhandler(err);
                return null;
            }
        }

        /// <summary>
        /// Looks up the index by reference in cursors; it is -1 if the sender is no longer there.
        /// The search runs only when CursorChangedEvent has subscribers. For example, with no
        /// deletions in between, moving the third cursor added reports { 2 }.
        /// </summary>
        private void newCursor_PositionChanged(object sender, EventArgs e)
        {
            if (sender is ScopeViewControlCursor)
            {
                ScopeViewControlCursor cursor = (ScopeViewControlCursor)sender;
                if (this.CursorChangedEvent != null)
                {
                    int pos = cursors.FindIndex(delegate(ScopeViewControlCursor intern) { return cursor == intern; });
                    this.CursorChangedEvent(this, new CursorChangedEventArgs(new int[] { pos }));
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Routes errors to the parent chart's scope as ErrorType.Error; with no parent chart the
        /// exception is thrown again to the caller of the public method.
        /// </summary>
        private void Errorhandler(Exception err)
        {
            if (this.parentChart != null)
                this.parentChart.ParentScope.Errorhandler(err, ErrorType.Error);
            else
                throw err;
        }
        #endregion

        #region Dispose Members
        /// <summary>
        /// Cleanup all resources
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region Explicit interface implementation
        List<IScopeCursor> IScopeCursorModule.Cursors
        {
            get
            {
                // Builds a new list on every read, so changing the returned list does not change
                // this module, though the cursor objects themselves are shared.
                List<IScopeCursor> value = new List<IScopeCursor>();
                foreach (IScopeCursor cursor in Cursors)
                {
                    value.Add(cursor);
                }
                return value;
            }
            set
            {
                // Cursors added here get a PositionChanged subscription but no ParentCursorModule
                // and no CursorAddedEvent. Only OnParentChartChanged later sets their parent.
                foreach (IScopeCursor cursor in value)
                {
                    // Copies each entry into a new ScopeViewControlCursor and appends it after any
                    // existing cursors; the lists are not cleared first.
                    ScopeViewControlCursor cur = new ScopeViewControlCursor(cursor);
                    if (cur.Style.Orientation == CursorDirection.Vertical)
                        this.xCursor.Add(cur);
                    else
                        this.yCursor.Add(cur);
                    this.cursors.Add(cur);
                    cur.PositionChanged += new System.EventHandler(newCursor_PositionChanged);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries indices into CursorModule.Cursors; newCursor_PositionChanged sends a single index,
    /// which can be -1.
    /// </summary>
    public class CursorChangedEventArgs : EventArgs
    {
        public int[] cusorIdx;

        internal CursorChangedEventArgs(int[] cIdx)
        {
            this.cusorIdx = cIdx;
        }
    }

    /// <summary>
    /// Used by both CursorAddedEvent and CursorRemovedEvent, so RemovedCursor holds the added
    /// cursor in the first case.
    /// </summary>
    public class CursorEventArgs : EventArgs
    {
        public ScopeViewControlCursor RemovedCursor;
        public bool Horizontal;

        internal CursorEventArgs(ScopeViewControlCursor cursor)
        {
            RemovedCursor = cursor;
            // Horizontal is captured when the object is built, so a later change to the cursor's
            // orientation does not update it; a null cursor throws here.
            Horizontal = (cursor.Style.Orientation == CursorDirection.Horizontal);
        }
    }
}
