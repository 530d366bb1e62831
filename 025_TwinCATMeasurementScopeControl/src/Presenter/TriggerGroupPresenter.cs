/*
 * Keeps one marker presenter for each release of a trigger group whose release time falls inside
 * the displayed time window, held in a list sorted by release time. SetPosition stores the window,
 * drops markers outside it and fetches missing releases from the group; the group's content,
 * visibility and name events add, remove, rebuild or rename markers. Every addition or removal
 * raises MarkerContentChanged with the affected presenters, and the add and remove paths touch the
 * list under the MarkSync lock. Clicks on markers come back through SubPresenter_Clicked, and
 * disposal unsubscribes from the group and disposes every marker.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Input;

    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;

    internal class TriggerGroupPresenter : BasePresenter
    {
        #region ctor

        internal TriggerGroupPresenter(TriggerGroup tg)
        {
            // Keyed by release time, so First and Last give the oldest and newest marker, and only
            // one marker exists per release time.
            this.Marker = new SortedList<long, TriggerMarkerPresenter>();
            // Assigning through the property, not the field, subscribes this presenter to the
            // group's events.
            this.TriggerGroup = tg;
        }

        #endregion ctor

        protected override MeasurementMemberBase Model => this.TriggerGroup;

        #region Events

        /// <summary>
        /// Carries either an array of added presenters or an array of removed presenters; the other
        /// argument is null.
        /// </summary>
        internal event EventHandler<TriggerMarksConntentChangedEventArgs> MarkerContentChanged;

        #endregion Events

        #region TriggerGroup

        private TriggerGroup _triggerGroup;

        internal TriggerGroup TriggerGroup
        {
            get
            {
                return this._triggerGroup;
            }
            private set
            {
                // Handlers are detached from the old group before the field is replaced, so
                // OnBeforeTriggerGroupChanged still sees the old group; a null value is accepted
                // and only detaches, which Dispose relies on.
                if (this._triggerGroup != value)
                {
                    if (this._triggerGroup != null)
                    {
                        this.OnBeforeTriggerGroupChanged();
                    }
                    this._triggerGroup = value;
                    this.OnTriggerGroupChanged();
                }
            }
        }

        #endregion TriggerGrpup

        private void OnBeforeTriggerGroupChanged()
        {
            this.TriggerGroup.NameChanged -= this.TriggerGroup_NameChanged;
            this.TriggerGroup.MemberContentChanged -= this.TriggerGroup_MemberContentChanged;
            this.TriggerGroup.VisibleChanged -= this.TriggerGroup_VisibleChanged;
        }

        private void OnTriggerGroupChanged()
        {
            if (this.TriggerGroup != null)
            {
                this.TriggerGroup.NameChanged += this.TriggerGroup_NameChanged;
                this.TriggerGroup.MemberContentChanged += this.TriggerGroup_MemberContentChanged;
                this.TriggerGroup.VisibleChanged += this.TriggerGroup_VisibleChanged;
            }
        }

        #region MarkerCount

        internal int MarkerCount
        {
            get { return this.Marker.Count; }
        }

        #endregion

        #region Marker
        internal SortedList<long, TriggerMarkerPresenter> Marker;

        private object MarkSync = new object();

        /// <summary>
        /// Does nothing when there is no group or it is hidden. The presenter is built outside the
        /// lock; if a marker with the same release time already exists, the new one is dropped
        /// without being subscribed and no event fires. All exceptions are swallowed.
        /// </summary>
        private void AddMarker(TriggerReleaseInfo relInfo)
        {
            try
            {
                if (this.TriggerGroup == null)
                {
                    return;
                }
                if (this.TriggerGroup.Visible)
                {
                    TriggerMarkerPresenter markPresenter = new TriggerMarkerPresenter(relInfo, this.TriggerGroup.Name, this.TriggerGroup.Category);

                    bool raiseEvent = false;
                    lock (this.MarkSync)
                    {
                        // Example: two releases both at time 500 produce one marker; the second
                        // call leaves the list unchanged.
                        if (!Marker.ContainsKey(relInfo.ReleaseTime))
                        {
                            markPresenter.Member_Clicked += this.SubPresenter_Clicked;
                            Marker.Add(relInfo.ReleaseTime, markPresenter);
                            raiseEvent = true;
                        }
                    }

                    if (raiseEvent)
                    {
                        // Raised after the lock is released, so listeners never run while MarkSync
                        // is held.
                        this.MarkerContentChanged?.Invoke(this, new TriggerMarksConntentChangedEventArgs(new TriggerMarkerPresenter[] { markPresenter }, null));
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Looks the marker up by release time rather than by instance; when none exists the call
        /// does nothing and raises no event. A found marker is unsubscribed and disposed before
        /// listeners are told it was removed.
        /// </summary>
        private void RemoveMarker(TriggerReleaseInfo relInfo)
        {
            try
            {
                TriggerMarkerPresenter markPresenter = null;
                lock (this.MarkSync)
                {
                    if (Marker.ContainsKey(relInfo.ReleaseTime))
                    {
                        markPresenter = Marker[relInfo.ReleaseTime];
                        Marker.Remove(relInfo.ReleaseTime);
                    }
                }
                if (markPresenter != null)
                {
                    markPresenter.Member_Clicked -= this.SubPresenter_Clicked;
                    markPresenter.Dispose();
                    this.MarkerContentChanged?.Invoke(this, new TriggerMarksConntentChangedEventArgs(null, new TriggerMarkerPresenter[] { markPresenter }));
                }
            }
            catch (ObjectDisposedException)
            {

            }
        }

        #endregion

        #region UpdateTriggerMarks

        /// <summary>
        /// The last window given to SetPosition, with both bounds inclusive; ReloadAllMarker and
        /// the content-change handler filter against it.
        /// </summary>
        private long DisplayStartPosition, DisplayEndPosition;

        internal void SetPosition(long StartPosition, long EndPosition)
        {
            this.DisplayStartPosition = StartPosition;
            this.DisplayEndPosition = EndPosition;

            if (this.TriggerGroup == null)
            {
                return;
            }

            // delete first all trigger values outside the displayed range
            if (this.Marker.Count > 0)
            {
                // Releases to drop are collected under the lock and removed afterwards, because
                // RemoveMarker takes the lock itself, edits the list and raises events, which
                // cannot happen while the list is being enumerated.
                List<TriggerReleaseInfo> invisibleTriggerRelInfos = new List<TriggerReleaseInfo>();
                lock (this.MarkSync)
                {
                    foreach (var marker in this.Marker)
                    {
                        // Example: window 100..200 with markers at 50, 150 and 250 removes 50 and
                        // 250 and keeps 150.
                        if (marker.Key < StartPosition || marker.Key > EndPosition)
                        {
                            invisibleTriggerRelInfos.Add(marker.Value.TriggerReleaseInfo);
                        }
                    }
                }
                if (invisibleTriggerRelInfos.Count > 0)
                {
                    foreach (TriggerReleaseInfo triggerInfo in invisibleTriggerRelInfos)
                    {
                        this.RemoveMarker(triggerInfo);
                    }
                }
            }



            // load every release from relInfoList in the given timerange
            if (Marker.Count == 0)
            {
                // With no markers left, every release in the window is requested and added.
                IEnumerable<TriggerReleaseInfo> relInfoList = this.TriggerGroup.GetReleaseInfoRange(StartPosition, EndPosition);
                foreach (TriggerReleaseInfo info in relInfoList)
                    if (this.TriggerGroup.Visible)
                        this.AddMarker(info);
            }
            // load new/fresh entry into existing list.
            else
            {
                if (this.TriggerGroup != null)
                {
                    // count of all TriggerReleases is larger than the holded Marker => we have to display new ones
                    if (this.TriggerGroup.GetReleaseInfoRange(StartPosition, EndPosition).Count() > this.Marker.Count())
                    {
                        // check which one are older => display the older part first
                        // then check wich one are younger => display the younger part second
                        if (this.Marker.Count() > 0)
                        {
                            // Runs only when the group reports more releases in the window than
                            // markers are held. Only the gaps before the first and after the last
                            // marker are queried; releases between existing markers are not looked
                            // for. Example: markers at 150..180 in window 100..200 query 100..149
                            // and then 181..200.
                            long releaseTime = 0;

                            // refresh older part
                            lock (this.MarkSync)
                            {
                                // Subtracting one keeps the already held first marker out of the
                                // query; AddMarker would skip it anyway.
                                releaseTime = this.Marker.First().Key - 1;
                            }

                            IEnumerable<TriggerReleaseInfo> olderList = this.TriggerGroup.GetReleaseInfoRange(StartPosition, releaseTime);
                            foreach (TriggerReleaseInfo info in olderList)
                                if (this.TriggerGroup.Visible)
                                    this.AddMarker(info);

                            // refresh younger part
                            lock (this.MarkSync)
                            {
                                // Read after the older part was added; older releases sit before
                                // the first key, so Last is the same as before.
                                releaseTime = this.Marker.Last().Key + 1;
                            }

                            IEnumerable<TriggerReleaseInfo> olderList2 = this.TriggerGroup.GetReleaseInfoRange(releaseTime, EndPosition);
                            foreach (TriggerReleaseInfo info in olderList2)
                                if (this.TriggerGroup.Visible)
                                    this.AddMarker(info);
                        }
                        else
                        {
                            // load every release from relInfoList in the given timerange
                            IEnumerable<TriggerReleaseInfo> relInfoList = this.TriggerGroup.GetReleaseInfoRange(StartPosition, EndPosition);
                            foreach (TriggerReleaseInfo info in relInfoList)
                                if (this.TriggerGroup.Visible)
                                    this.AddMarker(info);
                        }
                    }
                }
            }
        }

        #endregion UpdateTriggerMarks

        #region Refresh Marker

        /// <summary>
        /// Clears every marker, then loads the releases of the stored window again.
        /// </summary>
        internal void RefreshAllMarker()
        {
            this.RemoveAllMarker();
            this.ReloadAllMarker();
        }

        internal void ReloadAllMarker()
        {
            // Uses the window stored by the last SetPosition, not a new one.
            if (this.TriggerGroup.Visible)
            {
                IEnumerable<TriggerReleaseInfo> relInfoList = this.TriggerGroup.GetReleaseInfoRange(this.DisplayStartPosition, this.DisplayEndPosition);
                foreach (TriggerReleaseInfo info in relInfoList)
                    this.AddMarker(info);
            }
        }

        internal void RemoveAllMarker()
        {
            // The removal is passed as a MethodInvoker to the inherited Invoke rather than run
            // directly.
            this.Invoke(new MethodInvoker(this._RemoveAllMarker));
        }

        private void _RemoveAllMarker()
        {
            // Listeners receive all current markers in one event before they are unsubscribed and
            // disposed.
            this.MarkerContentChanged?.Invoke(this, new TriggerMarksConntentChangedEventArgs(null, this.Marker.Values.ToArray()));

            foreach (var marker in this.Marker.Values)
            {
                marker.Member_Clicked -= this.SubPresenter_Clicked;
                marker.Dispose();
            }
            lock (this.MarkSync)
            {
                this.Marker.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Added releases become markers only when the group is visible and the release time lies
        /// inside the stored window. Removed releases outside the window are ignored, since
        /// SetPosition keeps no markers there.
        /// </summary>
        private void TriggerGroup_MemberContentChanged(object sender, TwinCAT.Measurement.ProjectBase.ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            // do not listen for TriggerReleaseInfos from dependent groups
            if (sender != this.TriggerGroup)
            {
                return;
            }
            foreach (var _item in e.Added)
            {
                var item = _item as TriggerReleaseInfo;
                if (item != null && this.TriggerGroup.Visible)
                {
                    if (item.ReleaseTime >= this.DisplayStartPosition && item.ReleaseTime <= this.DisplayEndPosition)
                    {
                        this.AddMarker(item);
                    }
                }
            }

            foreach (var _item in e.Removed)
            {
                var item = _item as TriggerReleaseInfo;
                if (item != null)
                {
                    if (item.ReleaseTime >= this.DisplayStartPosition && item.ReleaseTime <= this.DisplayEndPosition)
                    {
                        this.RemoveMarker(item);
                    }
                }
            }

        }

        /// <summary>
        /// Markers are always cleared first, so hiding the group empties the display and showing it
        /// rebuilds the markers from the stored window.
        /// </summary>
        private void TriggerGroup_VisibleChanged(object sender, EventArgs e)
        {
            this.RemoveAllMarker();
            if (this.TriggerGroup.Visible)
            {
                this.ReloadAllMarker();
            }
        }

        /// <summary>
        /// Existing markers take the new group name, except when the group's category is
        /// TCatScopeView, where they keep their name.
        /// </summary>
        private void TriggerGroup_NameChanged(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                if (this.TriggerGroup.Category != Scope2.Communications.TriggerCategory.TCatScopeView)
                {
                    foreach (var trigger in this.Marker.Values)
                    {
                        trigger.TriggerGroupName = this.TriggerGroup.Name;
                    }
                }
            }));
        }

        /// <summary>
        /// After the base handling, clicking a trigger release clears all highlights in the group
        /// unless a Ctrl key is held, so Ctrl-click keeps the existing highlights.
        /// </summary>
        protected override void SubPresenter_Clicked(object sender, MeasurementMemberBase e)
        {
            base.SubPresenter_Clicked(sender, e);
            if (this.TriggerGroup != null && e is TriggerReleaseInfo
                && !Keyboard.IsKeyDown(Key.RightCtrl)
                && !Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                this.TriggerGroup.RaiseDehighlightAllTriggerInfos();
            }
        }

        #region IDisposable

        /// <summary>
        /// Clearing TriggerGroup detaches the group's event handlers; markers are then removed by
        /// calling _RemoveAllMarker directly instead of through Invoke. When called from the
        /// finalizer, only the disposed flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.TriggerGroup = null;
                    _RemoveAllMarker();
                }
            }
            this.disposed = true;
        }

        ~TriggerGroupPresenter()
        {
            this.Dispose(false);
        }

        #endregion #IDisposable
    }
}
