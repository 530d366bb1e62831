/*
 * Draws a vertical dashed cursor on every chart of a chart control for each time a trigger group
 * of the parent scope released, and keeps these cursors in step with the scope's trigger module.
 * The constructor subscribes to scope, trigger-module and stacked-axes events. SetTriggerModule
 * then binds every trigger group's events and builds its markers through RefreshAllTrigger, and
 * ReleaseTriggerModule undoes both. All markers sit in one sorted list guarded by a reader/writer
 * lock, and AddMarker, RemoveMarker and RefreshAllTrigger take the write lock only when the caller
 * does not already hold it. CheckMarker is fed a visible time range to drop, reposition and add
 * markers, and clicking a cursor while replaying or in stopped recording scrolls the chart to that
 * release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using TwinCAT.Scope2.Communications;
using System.Windows.Forms;
using System.Threading;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// TriggerVisualizer
    /// </summary>
    internal class TriggerVisualizer
    {

        /// <summary>
        /// triggergroup chart subelements(markers), keyed by release time and group index, so
        /// groups releasing at the same time keep a marker each
        /// </summary>
        protected SortedList<(long TimeStamp, int TriggerGroupIndex), Marker> markers = new SortedList<(long TimeStamp, int TriggerGroupIndex), Marker>();

        /// <summary>
        /// Created with the default constructor, so the lock does not allow recursion: a thread
        /// that already holds the write lock must not enter it again. This is why several methods
        /// check IsWriteLockHeld first. RemoveAllMarkers must be called with no lock held at all.
        /// </summary>
        ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();

        /// <summary>
        /// The chart the markers belong to. When it is null, no events are subscribed and no
        /// trigger module is ever set, so the handlers that dereference it are never reached.
        /// </summary>
        protected ScopeViewControlChart parentChart;

        /// <summary>
        /// Supplies the Charts collection, and each of these charts gets its own cursor for every
        /// marker.
        /// </summary>
        protected ChartControl chartControl;

        /// <summary>
        /// The trigger module currently bound, or null when the scope has none. Marker keys use a
        /// group's position in its TriggerGroups list.
        /// </summary>
        protected TriggerModule triggerModule;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentChart">the chart on which the triggers should be shown</param>
        internal TriggerVisualizer(ScopeViewControlChart parentChart, ChartControl chartControl)
        {
            // Both references are stored before SetTriggerModule runs, because building markers
            // reads the chart position and iterates chartControl.Charts.
            this.parentChart = parentChart;
            this.chartControl = chartControl;
            if (parentChart != null)
            {
                parentChart.ParentScope.ScopeStateChanged += new System.EventHandler<ScopeViewControlStateChangedEventArgs> (ParentScope_ScopeStateChanged);
                parentChart.ParentScope.TriggerModuleChanged += new EventHandler(ParentScope_TriggerModuleChanged);
                parentChart.Style.StackedYAxesChanged += new EventHandler(ParentChart_StackedYAxesChanged);
                // Called after the scope handlers are attached, so a module change that comes
                // later still rebinds through ParentScope_TriggerModuleChanged.
                this.SetTriggerModule();
            }            
        }

        /// <summary>
        /// Absolute time at the left edge of the visible chart area. It is virtual so a derived
        /// class can supply another range to AddMarker and RefreshAllTrigger.
        /// </summary>
        protected virtual long CurrentStartPos
        {
            get { return parentChart.ChartOperating.PositionAbsolute; }
        }

        /// <summary>
        /// Right edge of the visible range. For example, a start of 1000 and a display width of 500
        /// give 1500.
        /// </summary>
        protected virtual long CurrentEndPos
        {
            get { return this.CurrentStartPos + this.CurrentDisplayWidth; }
        }

        protected virtual long CurrentDisplayWidth
        {
            get { return parentChart.ChartOperating.DisplayWidth; }
        }

        /// <summary>
        /// Release
        /// </summary>
        internal void Release()
        {            
            // The trigger module is unbound first, which removes every group handler and marker
            // cursor, and only then are the scope and style handlers detached. Detaching with new
            // delegate instances works because delegate equality compares the target and the
            // method.
            ReleaseTriggerModule();

            if (parentChart != null)
            {
                parentChart.ParentScope.ScopeStateChanged -= new System.EventHandler<ScopeViewControlStateChangedEventArgs> (ParentScope_ScopeStateChanged);
                parentChart.ParentScope.TriggerModuleChanged -= new System.EventHandler(ParentScope_TriggerModuleChanged);
                parentChart.Style.StackedYAxesChanged -= new EventHandler(ParentChart_StackedYAxesChanged);
            }
        }

        /// <summary>
        /// Unbinds every group of the current module, detaches the add/remove handlers and removes
        /// all markers. RemoveAllMarkers runs even when no module is set, so the marker list is
        /// always empty afterwards.
        /// </summary>
        private void ReleaseTriggerModule()
        {
            if (triggerModule != null)
            {
                foreach (ScopeViewControlTriggerGroup tg in triggerModule.TriggerGroups)
                {
                    ReleaseTriggerGroup(tg);
                }
                triggerModule.TriggerGroupAdded -= new System.EventHandler(TriggerModule_TriggerGroupAdded);
                triggerModule.TriggerGroupRemoved -= new System.EventHandler(TriggerModule_TriggerGroupRemoved);
            }
            RemoveAllMarkers();
            triggerModule = null;
        }

        /// <summary>
        /// Takes whatever module the scope currently exposes. All groups are bound before any
        /// markers are built, and RefreshAllTrigger runs per group only after the add/remove
        /// handlers are attached.
        /// </summary>
        private void SetTriggerModule()
        {
                triggerModule = parentChart.ParentScope.TriggerModule;
            if (triggerModule != null)
            {
                foreach (ScopeViewControlTriggerGroup tg in triggerModule.TriggerGroups)
                {
                    BindTriggerGroup(tg);
                }
                triggerModule.TriggerGroupAdded += new System.EventHandler(TriggerModule_TriggerGroupAdded);
                triggerModule.TriggerGroupRemoved += new System.EventHandler(TriggerModule_TriggerGroupRemoved);
                foreach (ScopeViewControlTriggerGroup tg in triggerModule.TriggerGroups)
                {
                    this.RefreshAllTrigger(tg);
                }
            }
        }

        /// <summary>
        /// Attaches every group-level handler, plus a comment handler on each release info that
        /// already exists. Release infos that arrive later get their comment handler in
        /// Tg_TriggerReleasedEvent or RefreshAllTrigger.
        /// </summary>
        private void BindTriggerGroup(ScopeViewControlTriggerGroup tg)
        {
            tg.ReleaseInfoCapacityChanged += new System.EventHandler(Tg_ReleaseInfoCapacityChanged);
            tg.TriggerReleasedEvent += new System.EventHandler<ScopeViewControlTriggerGroup.ReleasedEventArgs>(Tg_TriggerReleasedEvent);
            tg.RemoveReleaseInfo += new System.EventHandler<ScopeViewControlTriggerGroup.ReleasedEventArgs>(Tg_RemoveReleaseInfo);
            tg.ColorChanged += new System.EventHandler(Tg_ColorChanged);
            tg.TitleChanged += new System.EventHandler(Tg_NameChanged);
            tg.ImageSizeChanged += new System.EventHandler(Tg_ImageSizeChanged);
            tg.CategoryContentValueChanged += new System.EventHandler(Tg_CategoryContentValueChanged);

            foreach (TriggerGroupReleaseInfo releaseInfo in tg.ReleaseInfos)
            {
                releaseInfo.CommentChanged += new System.EventHandler(triggerReleaseInfo_CommentChanged);
            }

        }

        /// <summary>
        /// Exact mirror of BindTriggerGroup. Any handler added there has to be removed here, or a
        /// group that was dropped would keep calling into this visualizer.
        /// </summary>
        private void ReleaseTriggerGroup(ScopeViewControlTriggerGroup tg)
        {
            tg.ReleaseInfoCapacityChanged -= new System.EventHandler(Tg_ReleaseInfoCapacityChanged);
            tg.TriggerReleasedEvent -= new System.EventHandler<ScopeViewControlTriggerGroup.ReleasedEventArgs>(Tg_TriggerReleasedEvent);
            tg.RemoveReleaseInfo -= new System.EventHandler<ScopeViewControlTriggerGroup.ReleasedEventArgs>(Tg_RemoveReleaseInfo);
            tg.ColorChanged -= new System.EventHandler(Tg_ColorChanged);
            tg.TitleChanged -= new System.EventHandler(Tg_NameChanged);
            tg.ImageSizeChanged -= new System.EventHandler(Tg_ImageSizeChanged);
            tg.CategoryContentValueChanged -= new System.EventHandler(Tg_CategoryContentValueChanged);
            foreach (TriggerGroupReleaseInfo releaseInfo in tg.ReleaseInfos)
            {
                releaseInfo.CommentChanged -= new System.EventHandler(triggerReleaseInfo_CommentChanged);
            }
        }

        /// <summary>
        /// Works in two phases. Under the read lock each cursor is detached from its chart,
        /// disposed, and its marker's cursor list is emptied. Then the list itself is cleared under
        /// the write lock, because the lock cannot be upgraded from read to write.
        /// </summary>
        private void RemoveAllMarkers()
        {
            // When the control has no charts, the cursor teardown is skipped, but the marker list
            // is still cleared below.
            if (this.chartControl.Charts != null)
                try
                {
                    this.rwLock.EnterReadLock();
                    foreach (Marker marker in this.markers.Values)
                    {
                        foreach (CursorElement cursor in marker.Cursors)
                        {
                            cursor.MouseClick -= new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.HandledMouseEventArgs>(Cursor_MouseClick);
                            cursor.MissingImage -= new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.PathEventArgs>(Cursor_MissingImage);
                            cursor.Cursor.ParentChart.RemoveSubelement(cursor);
                            cursor.Cursor.ParentChart.Cursors.Remove(cursor.Cursor);
                            cursor.Visible = false;
                            cursor.Dispose();
                        }
                        marker.Cursors.Clear();
                    }
                }
                finally
                {
                    this.rwLock.ExitReadLock();
                }

            this.rwLock.EnterWriteLock();
            this.markers.Clear();
            this.rwLock.ExitWriteLock();
        }

        /// <summary>
        /// Rebuilds the markers of one group. It drops every marker whose group index matches, then
        /// adds one for each release info inside the current visible range. The image warning flag
        /// is reset so a missing picture can be reported once again. The index comes from IndexOf,
        /// so a group that is not in the module gets -1.
        /// </summary>
        private void RefreshAllTrigger(ScopeViewControlTriggerGroup tg)
        {
            MissingImageReported = false;
            int idx = this.triggerModule.TriggerGroups.IndexOf(tg);
            bool releaseLock = false;

            try
            {
                releaseLock = !this.rwLock.IsWriteLockHeld;
                if (releaseLock)
                    this.rwLock.EnterWriteLock();

                // Removes the first matching marker each round until none of this group is left.
                // RemoveMarker sees the write lock already held and does not enter it again.
                while (this.markers.Any(mk => mk.Value.TriggerGroupIndex == idx))
                {
                    Marker markerToRemove = this.markers.First(mk => mk.Value.TriggerGroupIndex == idx).Value;
                    this.RemoveMarker(markerToRemove);
                }

                long start = this.CurrentStartPos;

                long end = this.CurrentEndPos;

                // Only release infos within the visible start/end window get a marker. Those
                // outside it are added later by CheckMarker when the view scrolls over them.
                foreach (TriggerGroupReleaseInfo relInfo in this.FindCurrentReleaseInfos(tg.ReleaseInfos, start, end))
                {
                    // The comment handler is removed and then added again, so it is attached
                    // exactly once however often the group is refreshed. Removing a handler that
                    // was never added has no effect.
                    relInfo.CommentChanged -= new System.EventHandler(triggerReleaseInfo_CommentChanged);
                    this.AddMarker(relInfo, tg);
                    relInfo.CommentChanged += new System.EventHandler(triggerReleaseInfo_CommentChanged);
                }
            }
            finally
            {
                if (releaseLock)
                    this.rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Passing start and end of -1 means the current visible range is used. CheckMarker passes
        /// its own range instead, so positions match the window it is checking.
        /// </summary>
        private void AddMarker(TriggerGroupReleaseInfo relInfo, ScopeViewControlTriggerGroup tg, long start = -1, long end = -1)
        {
            int idx = this.triggerModule.TriggerGroups.IndexOf(tg);
            bool releaseLock = false;
            try
            {

                releaseLock = !this.rwLock.IsWriteLockHeld;
                if (releaseLock)
                    this.rwLock.EnterWriteLock();

                if (start < 0)
                    start = CurrentStartPos;

                if (end < 0)
                    end = CurrentEndPos;

                // Width of the window in time units. It is the denominator that turns a release
                // time into a 0..1 cursor position.
                long maxCoord = end - start;

                // Fields are assigned on an unassigned local, so Marker is a value type. The copy
                // read from the list still shares the same Cursors list object.
                Marker marker;
                marker.TimeStamp = relInfo.ReleaseTime;

                // A marker of this group already at this release time is reused. Its cursors are
                // torn down and rebuilt for every chart, so title, colour and image are taken from
                // the current group settings.
                if (this.markers.ContainsKey((relInfo.ReleaseTime, idx)))
                {
                    marker = this.markers[(relInfo.ReleaseTime, idx)];
                    foreach (CursorElement cursor in marker.Cursors)
                    {
                        cursor.MouseClick -= new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.HandledMouseEventArgs>(Cursor_MouseClick);
                        cursor.MissingImage -= new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.PathEventArgs>(Cursor_MissingImage);
                        cursor.Cursor.ParentChart.RemoveSubelement(cursor);
                        cursor.Cursor.ParentChart.Cursors.Remove(cursor.Cursor);
                        cursor.Visible = false;
                        cursor.Dispose();
                    }
                    marker.Cursors.Clear();
                }
                else
                {
                    // A new marker is filled in here, but it joins the list only at the end, after
                    // its cursors exist.
                    marker.Cursors = new List<CursorElement>();
                    marker.TriggerGroup = tg;
                    marker.TriggerGroupIndex = idx;
                    marker.TimeStamp = relInfo.ReleaseTime;
                }


                // Enforces the group's release-info capacity by evicting the group's markers with
                // the earliest times. Keys sort by time first, so First gives the earliest. For
                // example, with capacity 3 and markers at 100, 200 and 300, the one at 100 is
                // removed before the new one is added.
                while (this.markers.Count(m => m.Value.TriggerGroupIndex == idx) >= tg.ReleaseInfoCapacity)
                {
                    Marker markerToRemove = this.markers.First(m => m.Value.TriggerGroupIndex == idx).Value;
                    this.RemoveMarker(markerToRemove);
                }

                // One cursor is created per chart, so a marker holds as many cursors as the
                // control has charts.
                foreach (Chart chart in this.chartControl.Charts)
                {

                    // Header title is the group title joined to the release count with an
                    // underscore, for example "Trig_5". The comment is then appended after a space
                    // to form the cursor text.
                    string triggerTitle = string.Format("{0}_{1}", tg.Title, relInfo.ReleaseCount);
                    string cursorText = string.Format("{0} {1}", triggerTitle, relInfo.Comment);

                    // The brush is rebuilt from the group colour's ARGB components. The line is 2
                    // wide and dashed.
                    CursorElement cursor = new CursorElement(chart,
                        tg.Title, new SolidBrush(Color.FromArgb(tg.Color.A, tg.Color.R, tg.Color.G, tg.Color.B)), 2, DashStyle.Dash);
                    cursor.Orientation = CursorDirection.Vertical;

                    // Charts in the overview control show no header. Groups of category None show
                    // a title header whose name is the category content value. Every other
                    // category shows a picture loaded from the path held in that value.
                    if (chartControl.Parent.GetType() == typeof(Controls.ScopeViewChartOverview))
                    {
                        cursor.HeaderType = TwinCAT.Scope2.Charting.ChartingBase.HeaderType.None;
                    }
                    else if (tg.Category == TriggerCategory.None)
                    {
                        cursor.HeaderType = TwinCAT.Scope2.Charting.ChartingBase.HeaderType.Titel;
                        cursor.Name = tg.CategoryContentValue;
                    }
                    else
                    {
                        cursor.HeaderType = TwinCAT.Scope2.Charting.ChartingBase.HeaderType.Picture;
                        // Only picture headers can report a missing image, so this is the only
                        // place the warning handler is attached.
                        cursor.MissingImage += new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.PathEventArgs>(Cursor_MissingImage);
                        cursor.Image.ImagePath = tg.CategoryContentValue;                        
                        cursor.Image.PictureSize = tg.ImageSize;
                    }

                    // The cursor is registered both in the chart's cursor list and as a chart
                    // subelement. RemoveMarker and RemoveAllMarkers undo both.
                    chart.Cursors.Add(cursor.Cursor);
                    chart.AddSubelement(cursor);
                    cursor.Cursor.ParentChart = chart;
                    cursor.Cursor.Text = cursorText;

                    Axis xAxis = chart.XAxes.First();
                    // The invert flag is taken from the first x axis of this chart, so each chart
                    // mirrors its own cursor independently.
                    bool invert = xAxis != null && xAxis.Invert;

                    // Relative position in the window. With a start of 1000, an end of 1500 and a
                    // release at 1100, coord is 0.2. On an inverted axis the cursor is placed at
                    // 0.8.
                    float coord = (float)(relInfo.ReleaseTime - start) / (float)maxCoord;

                    cursor.Cursor.Position =  invert ? 1 - coord : coord;
                    cursor.MouseClick += new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.HandledMouseEventArgs>(Cursor_MouseClick);


                    marker.Cursors.Add(cursor);

                }
                // A reused marker is already in the list under this key, so only a newly built one
                // is added.
                if (!this.markers.ContainsKey((marker.TimeStamp, idx)))
                    markers.Add((marker.TimeStamp, idx), marker);
            }

            finally
            {
                if (releaseLock)
                    this.rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Limits the missing-image warning to one report until the next RefreshAllTrigger clears
        /// the flag.
        /// </summary>
        bool MissingImageReported = false;
        void Cursor_MissingImage(object sender, TwinCAT.Scope2.Charting.ChartingBase.PathEventArgs e)
        {
            // Empty paths are ignored, so a picture category with no image set raises no warning.
            if (!MissingImageReported && !string.IsNullOrEmpty(e.Path))
            {
                this.parentChart.ParentScope.Warninghandler(string.Format("The path {0} does not contains an image.", e.Path));
                MissingImageReported = true;
            }
        }

        /// <summary>
        /// Syncs markers with a visible window given by the caller, and acts only for XT charts.
        /// Markers outside the window are dropped, those inside are repositioned, and release infos
        /// in the window without a marker are added.
        /// </summary>
        internal void CheckMarker(long start, long end)
        {
            if (this.parentChart != null)
            {
                if (this.parentChart.ChartType == scopeDisplayModes.XT || this.parentChart.ChartType == scopeDisplayModes.XT)
                {
                    bool releaseLock = false;
                    try
                    {
                        // Waits at most 250 ms for the write lock. If that fails, the whole pass
                        // is skipped and the markers stay as they were until the next call.
                        releaseLock = this.rwLock.TryEnterWriteLock(250);
                        if (releaseLock)
                        {
                            long currentStart = start;
                            long currentEnd = end;
                            long maxCoord = currentEnd - currentStart;

                            if (this.markers.Count > 0)
                            {
                                // The list is sorted by time first, so the first and last keys are
                                // the earliest and latest markers. Both trims are skipped when
                                // everything already lies within the window.
                                if (markers.First().Key.TimeStamp < currentStart || markers.Last().Key.TimeStamp > currentEnd)
                                {
                                    // Markers are trimmed from the front while they are earlier
                                    // than the window, then from the back while they are later.
                                    // Each RemoveMarker call shrinks the list.
                                    while (markers.Count > 0 && markers.First().Key.TimeStamp < currentStart)
                                    {
                                        this.RemoveMarker(markers.First().Value);
                                    }

                                    while (markers.Count > 0 && markers.Last().Key.TimeStamp > currentEnd)
                                    {
                                        this.RemoveMarker(markers.Last().Value);
                                    }
                                }
                            }

                            // Iterates over a snapshot of the list. Each cursor's position is
                            // recomputed from its marker time, using the inversion of the cursor's
                            // own chart.
                            foreach (var m in this.markers.ToArray())
                            {
                                float coord = (float)(m.Key.TimeStamp - currentStart) / (float)maxCoord;
                                foreach (CursorElement cur in m.Value.Cursors)
                                {
                                    Axis xAxis = cur.Cursor.ParentChart.XAxes.First();
                                    bool invert = xAxis != null && xAxis.Invert;
                                    cur.Cursor.Position = invert ? 1 - coord : coord;
                                }
                            }

                            // Only release times that have no marker yet are added. AddMarker
                            // receives this window, so new cursors use the same coordinates as the
                            // repositioned ones.
                            if (this.triggerModule != null)
                            {
                                foreach (ScopeViewControlTriggerGroup tg in this.triggerModule.TriggerGroups)
                                {
                                    int idx = this.triggerModule.TriggerGroups.IndexOf(tg);
                                    foreach (TriggerGroupReleaseInfo relInfo in this.FindCurrentReleaseInfos(
                                            tg.ReleaseInfos,
                                            start,
                                            end))
                                    {
                                        // Existing markers were already repositioned above. Only
                                        // release times of the group that are not yet in the list
                                        // get new cursors.
                                        if (!this.markers.ContainsKey((relInfo.ReleaseTime, idx)))
                                        {
                                            this.AddMarker(relInfo, tg, start, end);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (releaseLock)
                            this.rwLock.ExitWriteLock();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the marker out of the list under the write lock, entering it only if the caller
        /// does not hold it. It then detaches and disposes the cursors. The Cursors list is shared
        /// with every copy of the marker, so emptying it here empties it for them too.
        /// </summary>
        private void RemoveMarker(Marker marker)
        {
            bool releaseLock = false;

            try
            {
                releaseLock = !this.rwLock.IsWriteLockHeld;
                if (releaseLock)
                    this.rwLock.EnterWriteLock();

                this.markers.Remove((marker.TimeStamp, marker.TriggerGroupIndex));
            }
            finally
            {
                if (releaseLock)
                    rwLock.ExitWriteLock();
            }

            foreach (CursorElement cursor in marker.Cursors)
            {
                cursor.MouseClick -= new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.HandledMouseEventArgs>(Cursor_MouseClick);
                cursor.MissingImage -= new EventHandler<TwinCAT.Scope2.Charting.ChartingBase.PathEventArgs>(Cursor_MissingImage);
                // A cursor whose chart reference is null is not detached from any chart, but it is
                // still hidden and disposed below.
                if (cursor.Cursor.ParentChart != null)
                {
                    cursor.Cursor.ParentChart.RemoveSubelement(cursor);
                    cursor.Cursor.ParentChart.Cursors.Remove(cursor.Cursor);
                }
            }

            // Each cursor is hidden and disposed before it is taken out of the list, starting from
            // the front until the list is empty.
            while (marker.Cursors.Count > 0)
            {
                marker.Cursors[0].Visible = false;
                marker.Cursors[0].Dispose();
                marker.Cursors.RemoveAt(0);
            }
            marker.Cursors.Clear();
        }

        /// <summary>
        /// Returns the subset of release infos that the collection's GetViewBetween yields for the
        /// given start and end.
        /// </summary>
        private TriggerGroupReleaseInfoCollection FindCurrentReleaseInfos(TriggerGroupReleaseInfoCollection releaseInfos, long start, long end)
        {
            long currentStart = start;
            long currentEnd = end;
            return releaseInfos.GetViewBetween(currentStart, currentEnd);
        }

        void ParentScope_ScopeStateChanged(object sender, ScopeViewControlStateChangedEventArgs e)
        {
            // Any state ordered below CONNECTED clears all markers.
            if (this.parentChart.ParentScope.State < ScopeViewControlStates.CONNECTED)
            {
                this.RemoveAllMarkers();
            }
            // A change from connected to replay rebinds the module, so the markers are rebuilt for
            // the replay data.
            if (e.OldState == ScopeViewControlStates.CONNECTED && e.NewState == ScopeViewControlStates.REPLY)
            {
                this.ReleaseTriggerModule();
                this.SetTriggerModule();
            }
        }

        /// <summary>
        /// The old module is unbound and the scope's current module bound, with its markers built
        /// afresh.
        /// </summary>
        void ParentScope_TriggerModuleChanged(object sender, EventArgs e)
        {
            if (parentChart != null)
            {
                this.ReleaseTriggerModule();
                this.SetTriggerModule();
            }
        }

        /// <summary>
        /// The sender is the new group itself. It is only bound here, so its markers appear through
        /// later release, refresh or CheckMarker calls.
        /// </summary>
        void TriggerModule_TriggerGroupAdded(object sender, EventArgs e)
        {
            if (sender is ScopeViewControlTriggerGroup)
            {
                ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
                this.BindTriggerGroup(tg);
            }
        }

        /// <summary>
        /// Marker keys hold a group's list index. All markers are therefore cleared, and every
        /// remaining group is rebuilt so its keys match its current position.
        /// </summary>
        void TriggerModule_TriggerGroupRemoved(object sender, EventArgs e)
        {
            if (sender is ScopeViewControlTriggerGroup)
            {
                ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
                this.ReleaseTriggerGroup(tg);
                this.RemoveAllMarkers();
                foreach (ScopeViewControlTriggerGroup group in this.triggerModule.TriggerGroups)
                {
                    if (group != tg)
                        this.RefreshAllTrigger(group);
                }
            }
        }

        /// <summary>
        /// Rebuilding the group lets AddMarker apply the new capacity, because it evicts the
        /// earliest markers beyond it.
        /// </summary>
        void Tg_ReleaseInfoCapacityChanged(object sender, EventArgs e)
        {
            this.RefreshAllTrigger((ScopeViewControlTriggerGroup)sender);
        }

        void Tg_TriggerReleasedEvent(object sender, ScopeViewControlTriggerGroup.ReleasedEventArgs e)
        {
            ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
            // Groups with a capacity of 0 or less never get markers from releases. Releases are
            // also ignored unless the chart is showing live data.
            if (tg.ReleaseInfoCapacity > 0)
            {
                if (!parentChart.ChartOperating.Live)
                    return;

                try
                {
                    this.rwLock.EnterWriteLock();
                    // The marker is added only when the release time lies inside the visible
                    // range, with both ends included. AddMarker runs under the write lock already
                    // held here.
                    if ((long)e.ReleaseInfo.ReleaseTime >= this.CurrentStartPos && (long)e.ReleaseInfo.ReleaseTime <= this.CurrentEndPos)
                    {
                        this.AddMarker(e.ReleaseInfo, tg);
                    }
                }
                finally
                {
                    this.rwLock.ExitWriteLock();
                }

                // The comment handler is attached even when the release is outside the range.
                // RefreshAllTrigger later removes and adds it again, so it stays attached only
                // once.
                e.ReleaseInfo.CommentChanged += new System.EventHandler(triggerReleaseInfo_CommentChanged);

            }
        }

        /// <summary>
        /// Removes the marker for this release time and group, if one exists, and stops listening
        /// for changes to that release's comment.
        /// </summary>
        void Tg_RemoveReleaseInfo(object sender, ScopeViewControlTriggerGroup.ReleasedEventArgs e)
        {
            try
            {
                this.rwLock.EnterWriteLock();
                ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
                int idx = this.triggerModule.TriggerGroups.IndexOf(tg);
                if (this.markers.ContainsKey((e.ReleaseInfo.ReleaseTime, idx)))
                {
                    Marker marker = this.markers[(e.ReleaseInfo.ReleaseTime, idx)];
                    e.ReleaseInfo.CommentChanged -= new System.EventHandler(triggerReleaseInfo_CommentChanged);
                    this.RemoveMarker(marker);
                }
            }
            finally
            {
                this.rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Recolours the group's existing cursors in place under the read lock, without rebuilding
        /// them.
        /// </summary>
        void Tg_ColorChanged(object sender, EventArgs e)
        {
            ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
            int idx = this.triggerModule.TriggerGroups.IndexOf(tg);
            try
            {
                this.rwLock.EnterReadLock();

                if (this.markers.Any(mk => mk.Value.TriggerGroupIndex == idx))
                {
                    foreach (var marker in from mk in this.markers
                                           where mk.Value.TriggerGroupIndex == idx
                                           select mk)
                    {
                        foreach (CursorElement cursor in marker.Value.Cursors)
                        {
                            cursor.Color = new SolidBrush(tg.Color);
                        }

                    }
                }
            }
            finally
            {
                this.rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The title is baked into each cursor at creation, so the group's markers are rebuilt.
        /// </summary>
        void Tg_NameChanged(object sender, EventArgs e)
        {
            ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
            RefreshAllTrigger(tg);
        }

        /// <summary>
        /// The picture size is set when a cursor is created, so a change means the group's markers
        /// are rebuilt.
        /// </summary>
        void Tg_ImageSizeChanged(object sender, EventArgs e)
        {
            ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
            RefreshAllTrigger(tg);
        }

        /// <summary>
        /// The category value is the header name or image path fixed at creation, so the group's
        /// markers are rebuilt.
        /// </summary>
        void Tg_CategoryContentValueChanged(object sender, EventArgs e)
        {
            ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)sender;
            RefreshAllTrigger(tg);
        }

        /// <summary>
        /// A release info's Parent is its trigger group. The whole group is rebuilt so the cursor
        /// text shows the new comment.
        /// </summary>
        void triggerReleaseInfo_CommentChanged(object sender, EventArgs e)
        {
            ScopeViewControlTriggerGroup tg = (ScopeViewControlTriggerGroup)((TriggerGroupReleaseInfo)sender).Parent;
            this.RefreshAllTrigger(tg);

        }

        void Cursor_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Clicks act only while replaying, or while recording when the chart is not live.
                if (this.parentChart.ParentScope.State == ScopeViewControlStates.REPLY ||
                    (this.parentChart.ParentScope.State == ScopeViewControlStates.RECORD && !this.parentChart.ChartOperating.Live))
                {
                    CursorElement cur = (CursorElement)sender;
                    try
                    {
                        this.rwLock.EnterReadLock();

                        // Scrolls so the marker lands a fifth of the display width from the left
                        // edge. For example, a time of 10000 and a width of 5000 give a goto
                        // position of 9000.
                        long pos = this.markers.Values.Single(mk => mk.Cursors.Contains(cur)).TimeStamp - parentChart.ChartOperating.DisplayWidth / 5;

                        this.parentChart.ChartOperating.Goto(pos);
                        // Every y axis is rescaled after the jump so the curves fit the new
                        // section.
                        foreach (ScopeViewControlYAxis axis in this.parentChart.Axes)
                        {
                            axis.Style.Rescale();
                        }

                    }
                    catch (Exception)
                    {
                        // If no single marker owns the clicked cursor, Single throws, and the
                        // cursor is removed from its chart instead.
                        cur.Cursor.ParentChart.RemoveSubelement(cur);
                        cur.Cursor.ParentChart.Cursors.Remove(cur.Cursor);
                    }
                    finally
                    {
                        this.rwLock.ExitReadLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure in the click handling is passed to the scope's error handler
                // instead of leaving the event.
                this.parentChart.ParentScope.Errorhandler(ex, ErrorType.Error);
            }
        }

        /// <summary>
        /// Rebuilds the markers of every group whenever the stacked-axes setting changes. Failures
        /// are reported to the scope's error handler.
        /// </summary>
        void ParentChart_StackedYAxesChanged(object sender, EventArgs e)
        {
            try{
            foreach (ScopeViewControlTriggerGroup tg in this.triggerModule.TriggerGroups)
            {
                RefreshAllTrigger(tg);
            }
           }
            catch (Exception ex)
            {
                this.parentChart.ParentScope.Errorhandler(ex, ErrorType.Error);
            }
        }

    }


}
