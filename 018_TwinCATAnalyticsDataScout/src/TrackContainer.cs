/*
 * Abstract base for a node in a tree of tracks that owns child tracks, relays their events upward
 * and keeps level, cycle time, sample counts and plot order consistent across the tree. Sub tracks
 * enter through AddTrack, InsertTrack, AddMember or _SetCopy and leave through RemoveTrack, and
 * these are the points where the container attaches and detaches its handlers on each child.
 * Changes to SampleCount, MinSampleCount, MaxSampleCount, Level and TrackOrder are validated
 * through cancelable events and recorded as undo/redo commands. The SubTracksChanging and
 * EditorVisibleChanging flags hold back ReOrder and editor-visibility notifications until they are
 * set back to false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using System.Xml.Serialization;
using System.ComponentModel;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Analytics.DataScout
{
    public abstract class TrackContainer : MeasurementMemberContainerBase
    {
        /// <summary>
        /// Made by the default constructor, which sets up the collections that _SetCopy fills.
        /// </summary>
        public override object Clone()
        {
            // The second argument lets the parameterless constructor run even when it is not
            // public.
            var copy = (TrackContainer)Activator.CreateInstance(GetType(), true);
            // _SetCopy copies the state and deep-clones every sub track into the new container.
            copy._SetCopy(this);
            return copy;
        }

        #region Fields

        /// <summary>
        /// The mutable child list; outside code only sees it through the read-only view, so changes
        /// go through AddTrack and RemoveTrack, which attach and detach the child's handlers.
        /// </summary>
        private ObservableCollection<BaseTrack> _subTracks = new ObservableCollection<BaseTrack>();
        private bool _initializing;
        /// <summary>
        /// Read-only wrapper over _subTracks; it is a live view, so it reflects later additions and
        /// removals without being rebuilt.
        /// </summary>
        private ReadOnlyObservableCollection<BaseTrack> _readOnlySubTracks;
        /// <summary>
        /// This container's own sample count; it also seeds the min/max aggregation in
        /// SetSampleCounts.
        /// </summary>
        private long _sampleCount;
        private long _minSampleCount;
        private long _maxSampleCount;
        private int _level;
        private int _trackOrder;
        /// <summary>
        /// While true, StartReOrder, SetTrackOrder and Track_ReOrder do nothing; clearing it
        /// triggers one StartReOrder.
        /// </summary>
        private bool _subTracksChanging;
        /// <summary>
        /// While true, child editor-visibility changes are not forwarded; clearing it raises
        /// ElementEditorVisibleChanged once.
        /// </summary>
        private bool _editorVisibleChanging;
        private long _cycleTime;

        #endregion

        #region Construction

        /// <summary>
        /// <see cref="TrackContainer"/> constructor.
        /// </summary>
        public TrackContainer()
            : base()
        {
            // Replaces the list from the field initializer so that the read-only view below wraps
            // the list the container actually uses.
            _subTracks = new ObservableCollection<BaseTrack>();
            _readOnlySubTracks = new ReadOnlyObservableCollection<BaseTrack>(_subTracks);
        }
        /// <summary>
        /// <see cref="TrackContainer"/> copy constructor.
        /// </summary>
        /// <param name="org"><see cref="TrackContainer"/>to copy.</param>
        public TrackContainer(TrackContainer org)
            : base(org)
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Interrupts track mechanism.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("Initializing")]
        [Description("")]
        [Category("Misc")]
        public bool Initializing
        {
            get
            {
                return _initializing;
            }

            set
            {
                // Hooks run only on a real change, so setting the same value twice calls neither
                // of them.
                if (_initializing != value)
                {
                    OnBeforeInitializingChanged();
                    _initializing = value;
                    OnInitializingChanged();
                }
            }
        }
        /// <summary>
        /// Empty here; subclasses can override it to react before the flag changes.
        /// </summary>
        protected internal virtual void OnBeforeInitializingChanged()
        {

        }

        protected internal virtual void OnInitializingChanged()
        {

        }

        /// <summary>
        /// Occurs when [data changed].
        /// </summary>
        public event EventHandler DataChanged;
        /// <summary>
        /// Occurs when [element editor visible changed].
        /// </summary>
        public event EventHandler ElementEditorVisibleChanged;

        /// <summary>
        /// Occurs when [find source].
        /// </summary>
        public event EventHandler<FindSourceEventArgs> FindSource;

        /// <summary>
        /// Occurs when [re order].
        /// </summary>
        internal event EventHandler<ReOrderEventArgs> ReOrder;
        /// <summary>
        /// Occurs when [track added].
        /// </summary>
        internal event EventHandler<BaseTrack> TrackAdded;
        /// <summary>
        /// Occurs when [track removed].
        /// </summary>
        internal event EventHandler<BaseTrack> TrackRemoved;
        /// <summary>
        /// Occurs when [structure changed].
        /// </summary>
        internal event EventHandler StructureChanged;
        /// <summary>
        /// Occurs when [update tracks].
        /// </summary>
        internal event EventHandler UpdateTracks;

        /// <summary>
        /// Child tracks of this track.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        public ReadOnlyObservableCollection<BaseTrack> SubTracks
        {
            // Created lazily because the copy constructor does not build the view; the getter then
            // wraps whatever _subTracks holds.
            get { return _readOnlySubTracks ?? (_readOnlySubTracks = new ReadOnlyObservableCollection<BaseTrack>(_subTracks)); }

        }

        /// <summary>
        /// amount of samples 
        /// </summary>
        [XmlIgnore]
        [Browsable(true)]
        [ReadOnly(true)]
        [Visible(true)]
        public long SampleCount
        {
            get
            {
                return _sampleCount;
            }

            protected set
            {
                // Equal values return early, so no validation runs and no undo command is
                // recorded.
                if (_sampleCount != value)
                {
                    //----------------------------Undo Redo support -------------------------------
					MeasurementCommand command = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>", Title, "SampleCount", value, _sampleCount), Namespace);
                    // The command is built first but only appended when no SampleCountValidating
                    // handler cancels; a canceled value leaves the field and the undo history
                    // untouched.
                    if (OnSampleCountValidating(value))
                    {
                        command.PreValue = _sampleCount;
                        command.SetValue = value;
                        // Undo and redo write the field directly with the same change
                        // notifications, skipping validation and appending no new command, so
                        // replaying history cannot grow it.
                        command.UndoAction = ((object preVal) =>
                        {
                            OnBeforeSampleCountChanged();
                            _sampleCount = (long)preVal;
                            OnSampleCountChanged();
                        });
                        command.RedoAction = ((object setVal) =>
                        {
                            OnBeforeSampleCountChanged();
                            _sampleCount = (long)setVal;
                            OnSampleCountChanged();
                        });
					//-------------------------------------------------------------------------------

                        OnBeforeSampleCountChanged();
                        _sampleCount = value;
                        OnSampleCountChanged();

                        // Appended after the change has been applied, so the command always
                        // describes a value the container actually held.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnSampleCountValidating(long value)
        {
            // Handlers see the proposed value and cancel by setting Cancel; with no subscribers
            // the value is accepted.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (SampleCountValidating != null)
            {
                SampleCountValidating(this, e);
            }
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> SampleCountValidating;
        protected internal virtual void OnBeforeSampleCountChanged()
        {
            // Raises the changing notification before the field is written, so listeners can still
            // read the old value.
            RaisePropertyChanging("SampleCount");
        }
        public event EventHandler SampleCountChanged;
        protected internal virtual void OnSampleCountChanged()
        {
            if (SampleCountChanged != null)
            {
                SampleCountChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("SampleCount", true);
            // A new own count can change the min/max, so both are recomputed; each recomputed
            // value passes through its own setter and can add its own undo command.
            SetSampleCounts();
        }

        /// <summary>
        /// Amount of samples in the track with the lowest non-0 samples.<br/>
        /// =0 when track has no sample.
        /// </summary>
        [XmlIgnore]
        [Browsable(true)]
        [ReadOnly(true)]
        [Visible(true)]
        public long MinSampleCount
        {
            get { return _minSampleCount; }
            protected set
            {
                if (_minSampleCount != value)
                {
                    //----------------------------Undo Redo support -------------------------------
					MeasurementCommand command = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>", Title, "MinSampleCount", value, _minSampleCount), Namespace);
                    // The same validate-apply-record pattern as SampleCount, using
                    // MinSampleCountValidating.
                    if (OnMinSampleCountValidating(value))
                    {
                        command.PreValue = _minSampleCount;
                        command.SetValue = value;
                        command.UndoAction = ((object preVal) =>
                        {
                            OnBeforeMinSampleCountChanged();
                            _minSampleCount = (long)preVal;
                            OnMinSampleCountChanged();
                        });
                        command.RedoAction = ((object setVal) =>
                        {
                            OnBeforeMinSampleCountChanged();
                            _minSampleCount = (long)setVal;
                            OnMinSampleCountChanged();
                        });
					//-------------------------------------------------------------------------------

                        OnBeforeMinSampleCountChanged();
                        _minSampleCount = value;
                        OnMinSampleCountChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnMinSampleCountValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (MinSampleCountValidating != null)
            {
                MinSampleCountValidating(this, e);
            }
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> MinSampleCountValidating;
        protected internal virtual void OnBeforeMinSampleCountChanged()
        {
            RaisePropertyChanging("MinSampleCount");
        }
        public event EventHandler MinSampleCountChanged;
        /// <summary>
        /// Parents that added this container as a sub track listen to this event and recompute
        /// their own min/max, so a change travels up the tree.
        /// </summary>
        protected internal virtual void OnMinSampleCountChanged()
        {
            if (MinSampleCountChanged != null)
            {
                MinSampleCountChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("MinSampleCount", true);
        }

        /// <summary>
        /// Amount of samples in the track with the highest number of samples.<br/>
        /// = 0 when track has no subtracks.
        /// </summary>
        [XmlIgnore]
        [Browsable(true)]
        [ReadOnly(true)]
        [DisplayName("Max sample count")]
        [Description("Maximal amount of samples contained in a track in this container.")]
        [Category("Timeline")]
        public long MaxSampleCount
        {
            get { return _maxSampleCount; }
            protected set
            {
                if (_maxSampleCount != value)
                {
                    //----------------------------Undo Redo support -------------------------------
					MeasurementCommand command = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>", Title, "MaxSampleCount", value, _maxSampleCount), Namespace);
                    // The same validate-apply-record pattern as SampleCount, using
                    // MaxSampleCountValidating.
                    if (OnMaxSampleCountValidating(value))
                    {
                        command.PreValue = _maxSampleCount;
                        command.SetValue = value;
                        command.UndoAction = ((object preVal) =>
                        {
                            OnBeforeMaxSampleCountChanged();
                            _maxSampleCount = (long)preVal;
                            OnMaxSampleCountChanged();
                        });
                        command.RedoAction = ((object setVal) =>
                        {
                            OnBeforeMaxSampleCountChanged();
                            _maxSampleCount = (long)setVal;
                            OnMaxSampleCountChanged();
                        });
					//-------------------------------------------------------------------------------

                        OnBeforeMaxSampleCountChanged();
                        _maxSampleCount = value;
                        OnMaxSampleCountChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnMaxSampleCountValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (MaxSampleCountValidating != null)
            {
                MaxSampleCountValidating(this, e);
            }
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> MaxSampleCountValidating;
        protected internal virtual void OnBeforeMaxSampleCountChanged()
        {
            RaisePropertyChanging("MaxSampleCount");
        }
        public event EventHandler MaxSampleCountChanged;
        /// <summary>
        /// As with the minimum, subscribed parents recompute their own counts when this event
        /// fires.
        /// </summary>
        protected internal virtual void OnMaxSampleCountChanged()
        {
            if (MaxSampleCountChanged != null)
            {
                MaxSampleCountChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("MaxSampleCount", true);
        }

        /// <summary>
        /// Level of track's position in the track hierarchy. 
        /// </summary>
        /// <remarks>System rootLevel  = 0 </remarks>
        [XmlIgnore]
        [Browsable(true)]
        [ReadOnly(true)]
        [Visible(true)]
        public int Level
        {
            get { return _level; }
            protected set
            {
                if (_level != value)
                {
                    //----------------------------Undo Redo support -------------------------------
					MeasurementCommand command = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>", Title, "Level", value, _level), Namespace);
                    // The same validate-apply-record pattern as SampleCount, using
                    // LevelValidating.
                    if (OnLevelValidating(value))
                    {
                        command.PreValue = _level;
                        command.SetValue = value;
                        command.UndoAction = ((object preVal) =>
                        {
                            OnBeforeLevelChanged();
                            _level = (int)preVal;
                            OnLevelChanged();
                        });
                        command.RedoAction = ((object setVal) =>
                        {
                            OnBeforeLevelChanged();
                            _level = (int)setVal;
                            OnLevelChanged();
                        });
					//-------------------------------------------------------------------------------

                        OnBeforeLevelChanged();
                        _level = value;
                        OnLevelChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnLevelValidating(int value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (LevelValidating != null)
            {
                LevelValidating(this, e);
            }
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> LevelValidating;
        protected internal virtual void OnBeforeLevelChanged()
        {
            RaisePropertyChanging("Level");
        }
        public event EventHandler LevelChanged;
        /// <summary>
        /// After notifying, every direct child is set to this level plus one through its own
        /// setter, so a new level cascades down the tree.
        /// </summary>
        protected internal virtual void OnLevelChanged()
        {
            if (LevelChanged != null)
            {
                LevelChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("Level", true);
            foreach (BaseTrack subTrack in SubTracks)
            {
                // Example: moving a container to level 2 sets its children to 3 and, through their
                // setters, their children to 4.
                subTrack.Level = Level + 1;
            }
        }

        /// <summary>
        /// Track's position in the plot.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [Visible(true)]
        public int TrackOrder
        {
            get { return _trackOrder; }
            internal set
            {
                if (_trackOrder != value)
                {
                    //----------------------------Undo Redo support -------------------------------
					MeasurementCommand command = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>", Title, "TrackOrder", value, _trackOrder), Namespace);
                    // The same validate-apply-record pattern as SampleCount; the setter is
                    // internal, so only this assembly can reorder tracks.
                    if (OnTrackOrderValidating(value))
                    {
                        command.PreValue = _trackOrder;
                        command.SetValue = value;
                        command.UndoAction = ((object preVal) =>
                        {
                            OnBeforeTrackOrderChanged();
                            _trackOrder = (int)preVal;
                            OnTrackOrderChanged();
                        });
                        command.RedoAction = ((object setVal) =>
                        {
                            OnBeforeTrackOrderChanged();
                            _trackOrder = (int)setVal;
                            OnTrackOrderChanged();
                        });
					//-------------------------------------------------------------------------------

                        OnBeforeTrackOrderChanged();
                        _trackOrder = value;
                        OnTrackOrderChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnTrackOrderValidating(int value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (TrackOrderValidating != null)
            {
                TrackOrderValidating(this, e);
            }
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> TrackOrderValidating;
        protected internal virtual void OnBeforeTrackOrderChanged()
        {
            RaisePropertyChanging("TrackOrder");
        }
        public event EventHandler TrackOrderChanged;
        protected internal virtual void OnTrackOrderChanged()
        {
            if (TrackOrderChanged != null)
            {
                TrackOrderChanged(this, EventArgs.Empty);
            }
            RaisePropertyChanged("TrackOrder", true);
        }
        /// <summary>
        /// Indicates that the track position is changing.
        /// Used to hold off selection events.
        /// </summary>
        [XmlIgnore]
        protected bool SubTracksChanging
        {
            get { return _subTracksChanging; }
            set
            {
                // Hooks run only on a real change, so setting false twice triggers StartReOrder
                // only once.
                if (_subTracksChanging != value)
                {
                    OnBeforeSubTracksChangingChanged();
                    _subTracksChanging = value;
                    OnSubTracksChangingChanged();
                }
            }
        }

        protected virtual void OnBeforeSubTracksChangingChanged()
        {
            RaisePropertyChanging("SubTracksChanging");
        }
        protected virtual void OnSubTracksChangingChanged()
        {
            RaisePropertyChanged("SubTracksChanging", true);
            // Clearing the flag raises the reorder that was held back while it was set.
            if (SubTracksChanging == false)
            {
                StartReOrder();
            }
        }

        /// <summary>
        /// Interrupts visibility change mechanism.
        /// </summary>
        [XmlIgnore]
        protected bool EditorVisibleChanging
        {
            get { return _editorVisibleChanging; }
            set
            {
                if (_editorVisibleChanging != value)
                {
                    OnBeforeEditorVisibleChangingChanged();
                    _editorVisibleChanging = value;
                    OnEditorVisibleChangingChanged();
                }
            }
        }

        private void OnBeforeEditorVisibleChangingChanged()
        {
            RaisePropertyChanging("EditorVisibleChanging");
        }
        private void OnEditorVisibleChangingChanged()
        {
            RaisePropertyChanged("EditorVisibleChanging", true);
            // Only the transition to false raises the event, so a batch of child visibility
            // changes made with the flag set is reported once.
            if (EditorVisibleChanging == false && ElementEditorVisibleChanged != null)
            {
                ElementEditorVisibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cycle time of the system in Ticks.
        /// </summary>
        [XmlIgnore]
        protected long CycleTime
        {
            get { return _cycleTime; }
            set
            {
                if (_cycleTime != value)
                {
                    OnBeforeCycleTimeChanged();
                    _cycleTime = value;
                    OnCycleTimeChanged();
                }
            }
        }

        protected internal virtual void OnBeforeCycleTimeChanged()
        {
            RaisePropertyChanging("CycleTime");
        }
        /// <summary>
        /// Every direct child gets the same cycle time; the change reaches deeper levels only
        /// through each child's own setter.
        /// </summary>
        protected internal virtual void OnCycleTimeChanged()
        {
            RaisePropertyChanged("CycleTime", true);
            // A new cycle time always flows from the container down to its sub tracks and never
            // up.
            foreach (BaseTrack track in SubTracks)
            {
                track.CycleTime = CycleTime;
            }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Determines whether the specified track is compatible with this more track.
        /// </summary>
        /// <param name="track">The track.</param>
        /// <returns>
        /// <c>true</c> if the specified track is compatible; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool Compatible(BaseTrack track);

        /// <summary>
        /// Raises the <see cref="E:FindSource"/> event.
        /// </summary>
        /// <param name="args">The <see cref="TwinCAT.Analytics.DataScout.FindSourceEventArgs"/> instance containing the event data.</param>
        protected void RaiseFindSource(FindSourceEventArgs args)
        {
            // Raised with this container as sender; Track_FindSource forwards a child's request
            // with the child as sender.
            if (FindSource != null)
            {
                FindSource(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:DataChanged"/> event.
        /// </summary>
        protected virtual void RaiseDataChanged()
        {
            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:StructureChanged"/> event.
        /// </summary>
        protected virtual void RaiseStructureChanged()
        {
            if (StructureChanged != null)
            {
                StructureChanged(this, EventArgs.Empty);
            }
        }

        private void SetSampleCounts()
        {
            // Seeded with the own SampleCount, and zero counts are skipped. Example: own count 0,
            // children with minimums 5, 0 and 3 give 0→5, skip, 5→3, so the result is 3.
            this.MinSampleCount = _subTracks.Aggregate(this.SampleCount, (x, y) => (y.MinSampleCount != 0 && (x == 0 || y.MinSampleCount < x)) ? y.MinSampleCount : x);
            // Same seed and zero rule for the maximum: own count 0 and children 5, 0, 3 give 5.
            // With an own count of 10 the maximum stays 10.
            this.MaxSampleCount = _subTracks.Aggregate(this.SampleCount, (x, y) => (y.MaxSampleCount != 0 && (x == 0 || y.MaxSampleCount > x)) ? y.MaxSampleCount : x);
        }

        private string CheckTrackName(BaseTrack track, string newName)
        {
            // The track is excluded from the sibling names, so its own current name never counts
            // against it; the helper can adjust newName through the ref argument.
            TrackEditorHelper.CheckNameValidity(SubTracks.Where(x => x != track).Select(x => x.Name), ref newName);
            return newName;
        }

        /// <summary>
        /// Triggers reordering 
        /// Usally raised when the track position is validated
        /// </summary>
        internal virtual void StartReOrder()
        {
            // Suppressed while sub tracks are changing; clearing SubTracksChanging calls this
            // again.
            if (!SubTracksChanging)
            {
                // The event carries the current order and the next slot. Example: TrackOrder 4
                // raises ReOrderEventArgs(4, 5).
                int cur = TrackOrder + 1;
                if (ReOrder != null)
                {
                    ReOrder(this, new ReOrderEventArgs(TrackOrder, cur));
                }
            }
        }

        /// <summary>
        /// Numbers the subtree depth-first in the current TrackOrder order, sharing one counter
        /// through the ref parameter.
        /// </summary>
        internal virtual void SetTrackOrder(ref int orderPosition)
        {
            if (!SubTracksChanging)
            {
                // Example: starting at 1 with children A(10) holding A1, and B(20): A gets 1, A1
                // gets 2, then B gets 3.
                foreach (BaseTrack track in SubTracks.OrderBy(x => x.TrackOrder))
                {
                    track.TrackOrder = orderPosition;
                    orderPosition++;
                    track.SetTrackOrder(ref orderPosition);
                }
            }
        }

        internal virtual void RemoveTimeTracks()
        {
            // ToArray takes a snapshot, because RemoveTrack changes _subTracks and enumerating the
            // live collection during removal would throw InvalidOperationException.
            foreach (TimeTrack timeTrack in SubTracks.OfType<TimeTrack>().ToArray())
            {
                RemoveTrack(timeTrack);
            }
            // Only the tracks that remain after the time tracks are removed are searched further.
            foreach (BaseTrack subContainer in SubTracks)
            {
                subContainer.RemoveTimeTracks();
            }
        }

        internal virtual void TimeTracksVisible(bool visible)
        {
            // Hiding and editor visibility are always set together: visible true shows both, false
            // hides both.
            foreach (TimeTrack timeTrack in SubTracks.OfType<TimeTrack>())
            {
                timeTrack.Hidden = !visible;
                timeTrack.EditorVisible = visible;
            }
            // Recurses into every sub track, time tracks included, so nested time tracks at any
            // depth are switched too.
            foreach (BaseTrack subContainer in SubTracks)
            {
                subContainer.TimeTracksVisible(visible);
            }
        }

        /// <summary>
        /// This implementation adds nothing itself; it only passes the same list down to each sub
        /// track, so entries come from the sub tracks' implementations.
        /// </summary>
        protected virtual void GetSubTrackRecursive(ref List<BaseTrack> tracks)
        {
            foreach (BaseTrack track in SubTracks)
            {
                track.GetSubTrackRecursive(ref tracks);
            }
        }

        /// <summary>
        /// Like GetSubTrackRecursive, this only descends and collects through the shared list.
        /// </summary>
        protected virtual void GetMarkerValueTracks(ref List<BaseTrack> tracks, TrackMarker marker)
        {
            foreach (BaseTrack track in SubTracks)
            {
                track.GetMarkerValueTracks(ref tracks, marker);
            }
        }

        protected virtual void RaiseUpdateTracks()
        {
            if (UpdateTracks != null)
            {
                UpdateTracks(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Adds (and inserts after the parent) the track.
        /// </summary>
        /// <param name="track">The track.</param>
        public virtual void AddTrack(BaseTrack track)
        {
            // Duplicates, tracks that Compatible rejects and the container itself are ignored
            // without an error.
            if (!_subTracks.Contains(track) &&
                Compatible(track) && this != track)
            {
                // Every handler attached here is detached again in RemoveTrack; a later change
                // there must match this list.
                track.MinSampleCountChanged += new EventHandler(SubTrack_MinSampleCountChanged);
                track.MaxSampleCountChanged += new EventHandler(SubTrack_MaxSampleCountChanged);
                track.UpdateTracks += new EventHandler(Track_UpdateTracks);
                track.ReOrder += new EventHandler<ReOrderEventArgs>(Track_ReOrder);
                track.ElementEditorVisibleChanged += new EventHandler(Track_ElementEditorVisibleChanged);
                track.FindSource += new EventHandler<FindSourceEventArgs>(Track_FindSource);
                track.RemoveFromParent += new EventHandler(Track_RemoveFromParent);
                track.ReplaceInParent += new EventHandler<ReplaceTrackEventArgs>(Track_ReplaceInParent);
                track.DataChanged += new EventHandler(Track_DataChanged);
                track.TrackAdded += new EventHandler<BaseTrack>(Track_TrackAdded);
                track.TrackRemoved += new EventHandler<BaseTrack>(Track_TrackRemoved);
                track.StructureChanged += new EventHandler(Track_StructureChanged);

                // Level and cycle time are inherited before the track joins the list, so it is
                // consistent by the time TrackAdded fires.
                track.Level = this.Level + 1;
                track.CycleTime = this.CycleTime;
                // The name is made unique against the siblings before NameValidating is hooked, so
                // this initial rename does not go through Track_NameValidating.
                track.Name = CheckTrackName(track, track.Name);
                track.NameValidating += new EventHandler<ValidatingEventArgs>(Track_NameValidating);
                track.UpdateGraphs();
                track.Namespace = Namespace;
                // The Namespace is set before the track joins the list, so it already matches the
                // container when TrackAdded fires.
                _subTracks.Add(track);
                if (TrackAdded != null)
                {
                    TrackAdded(this, track);
                }
                // The reorder and the count update run after TrackAdded, so the min/max already
                // include the new track when SetSampleCounts finishes.
                StartReOrder();
                SetSampleCounts();

            }
        }

        public virtual void RemoveTrack(BaseTrack track)
        {
            // Tracks that are not direct children are ignored; RemoveTrackRecursive searches
            // deeper.
            if (_subTracks.Contains(track))
            {
                track.MinSampleCountChanged -= new EventHandler(SubTrack_MinSampleCountChanged);
                track.MaxSampleCountChanged -= new EventHandler(SubTrack_MaxSampleCountChanged);
                track.ReOrder -= new EventHandler<ReOrderEventArgs>(Track_ReOrder);
                track.ElementEditorVisibleChanged -= new EventHandler(Track_ElementEditorVisibleChanged);
                track.ReplaceInParent -= new EventHandler<ReplaceTrackEventArgs>(Track_ReplaceInParent);
                track.FindSource -= new EventHandler<FindSourceEventArgs>(Track_FindSource);
                track.NameValidating -= new EventHandler<ValidatingEventArgs>(Track_NameValidating);
                track.RemoveFromParent -= new EventHandler(Track_RemoveFromParent);
                track.DataChanged -= new EventHandler(Track_DataChanged);
                track.TrackAdded -= new EventHandler<BaseTrack>(Track_TrackAdded);
                track.TrackRemoved -= new EventHandler<BaseTrack>(Track_TrackRemoved);
                track.StructureChanged -= new EventHandler(Track_StructureChanged);
                track.UpdateTracks -= new EventHandler(Track_UpdateTracks);

                // The track keeps its Level, TrackOrder and Namespace after removal; only the
                // handlers and the membership are undone.
                _subTracks.Remove(track);
                // Unlike AddTrack, removal raises DataChanged and recomputes the counts before
                // TrackRemoved is raised.
                RaiseDataChanged();
                SetSampleCounts();
                if (TrackRemoved != null)
                {
                    TrackRemoved(this, track);
                }
            }
        }

        public virtual void RemoveTrackRecursive(BaseTrack track)
        {
            // Once a direct child matches, the deeper levels are not searched.
            if (_subTracks.Contains(track))
            {
                this.RemoveTrack(track);
            }
            else
            {
                foreach (BaseTrack subTrack in SubTracks)
                {
                    subTrack.RemoveTrackRecursive(track);
                }
            }
        }

        /// <summary>
        /// Here the parent is a sibling in this container that the new track should follow.
        /// </summary>
        public virtual void InsertTrack(BaseTrack track, BaseTrack parent)
        {
            if (!_subTracks.Contains(track) && Compatible(track))
            {
                // Sorted by order, so every sibling after the parent moves down one slot to make
                // room.
                var trackList = SubTracks.OrderBy(x => x.TrackOrder).ToArray();
                bool insert = false;
                foreach (BaseTrack t in trackList)
                {
                    if (insert)
                    {
                        // Example: A=1, B=2, C=3 with parent A: B becomes 3, C becomes 4, and the
                        // new track takes 2.
                        t.TrackOrder++;
                    }
                    if (t == parent)
                    {
                        insert = true;
                    }
                }
                // If the parent is not a sub track here, no sibling is shifted; a null parent
                // throws NullReferenceException when its order is read.
                track.TrackOrder = parent.TrackOrder + 1;
                this.AddTrack(track);
            }
        }

        public virtual void InsertTrack(BaseTrack track, int index)
        {
            if (!_subTracks.Contains(track) && Compatible(track))
            {
                if (SubTracks.Count == 0)
                {
                    // The first child is placed right after the container's own order.
                    track.TrackOrder = this.TrackOrder + 1;
                    this.AddTrack(track);
                }
                else if (index >= 0 && SubTracks.Count > index)
                {
                    var trackList = SubTracks.OrderBy(x => x.TrackOrder).ToArray();
                    // Instead of pushing later tracks down, every track before the index moves up
                    // one, freeing the slot just before trackList[index].
                    for (int i = index - 1; i >= 0; i--)
                    {
                        trackList[i].TrackOrder -= 1;
                    }
                    // Example: orders 1, 2, 3 and index 1: the first becomes 0 and the new track
                    // gets 1, giving 0, 1(new), 2, 3; SetTrackOrder can later renumber them
                    // consecutively.
                    track.TrackOrder = trackList[index].TrackOrder - 1;
                    this.AddTrack(track);
                }
                else if (SubTracks.Count <= index)
                {
                    track.TrackOrder = SubTracks.Max(x => x.TrackOrder) + 1;
                    this.AddTrack(track);
                }
            }
        }

        /// <summary>
        /// Reorders an existing track with the same arithmetic as InsertTrack by index; the track
        /// itself is not checked to be a child here.
        /// </summary>
        public virtual void MoveTrack(BaseTrack track, int index)
        {
            if (index >= 0 && SubTracks.Count > index)
            {
                // The moved track is part of trackList, so if it sits before the index it is
                // shifted as well before its order is overwritten.
                var trackList = SubTracks.OrderBy(x => x.TrackOrder).ToArray();
                for (int i = index - 1; i >= 0; i--)
                {
                    trackList[i].TrackOrder -= 1;
                }
                track.TrackOrder = trackList[index].TrackOrder - 1;
                // Raises ReOrder through StartReOrder, so nothing is announced while
                // SubTracksChanging is set.
                this.StartReOrder();
            }
            else if (SubTracks.Count > 0 && SubTracks.Count <= index)
            {
                track.TrackOrder = SubTracks.Max(x => x.TrackOrder) + 1;
                this.StartReOrder();
            }
        }

        public virtual void Delete(long from, long to, bool onlyVisible)
        {
            // The range and the onlyVisible flag are passed to every sub track unchanged; the
            // container holds no samples of its own to delete.
            foreach (BaseTrack sub in SubTracks)
            {
                sub.Delete(from, to, onlyVisible);
            }
        }

        /// <summary>
        /// Returns all subtracks not inherited <see cref="TrackContainer"/>.
        /// </summary>
        /// <returns></returns>
        public virtual List<BaseTrack> GetSubTrackRecursive()
        {
            // A fresh list each call; the ref overload fills it during the recursive walk.
            List<BaseTrack> result = new List<BaseTrack>();
            this.GetSubTrackRecursive(ref result);
            return result;
        }

        internal virtual List<BaseTrack> GetMarkerValueTracks(TrackMarker marker)
        {
            List<BaseTrack> result = new List<BaseTrack>();
            this.GetMarkerValueTracks(ref result, marker);
            return result;
        }

        #endregion

        #region Private Eventhandlers

        /// <summary>
        /// Any child's min or max change makes the container rebuild both values from all children.
        /// </summary>
        private void SubTrack_MaxSampleCountChanged(object sender, EventArgs e)
        {
            SetSampleCounts();
        }

        private void SubTrack_MinSampleCountChanged(object sender, EventArgs e)
        {
            SetSampleCounts();
        }
        internal virtual void Track_ReOrder(object sender, ReOrderEventArgs e)
        {
            // Forwarded with the original sender, so the top of the tree sees which track asked
            // for a reorder; dropped while sub tracks are changing.
            if (!SubTracksChanging)
            {
                if (ReOrder != null)
                {
                    ReOrder(sender, e);
                }
            }
        }

        void Track_ElementEditorVisibleChanged(object sender, EventArgs e)
        {
            // Forwarded with this container as sender, and dropped while EditorVisibleChanging is
            // set; the flag's reset raises one event instead.
            if (!EditorVisibleChanging)
            {
                if (ElementEditorVisibleChanged != null)
                {
                    ElementEditorVisibleChanged(this, e);
                }
            }
        }

        /// <summary>
        /// True when the symbols of every target match the variables of data elements in the
        /// tracks below and the user agrees; then a new data element of each target is added to those tracks.
        /// </summary>
        protected bool SymbolsCombinable(SymbolInfoCollection symbols)
        {
            // Symbols are checked per target, so each target's variables must all be matched
            // before anything is changed.
            var groups = symbols.GroupBy(x => x.TargetDefinition).ToList();
            foreach (var group in groups)
            {
                // The parsed list is handed by ref to every sub track; any entries still left
                // afterwards mean at least one variable has no place, and the whole operation is
                // refused.
                var find = TrackEditorHelper.ParseVariables(group, true);
                foreach (BaseTrack track in SubTracks)
                {
                    track.SymbolsCombinable(ref find);
                }
                if (find.Count > 0)
                {
                    return false;
                }
            }
            // An empty symbol collection skips the loop, so this check is what makes it return
            // false.
            if (groups.Count == 0)
            {
                return false;
            }
            // The default answer is Yes; only an explicit No stops the merge, and a reply that is
            // not a StandardAnswer lets it proceed.
            var answer = TwinCAT.Measurement.ProjectBase.QuestionManager.QuestionerManager.Instance[typeof(DataScoutProject)].AskQuestion(
                new TwinCAT.Measurement.ProjectBase.QuestionManager.YesNoQuestion(Properties.Resources.TrackContainer_SymbolsCombinable_Add_to_existing,
                    Properties.Resources.TrackContainer_SymbolsCombinable_Do_you_want_to_add_these_symbols_to_the_existing_tracks,
                    "SymbolsCombinable", TwinCAT.Measurement.ProjectBase.QuestionManager.StandardAnswers.Yes)) as TwinCAT.Measurement.ProjectBase.QuestionManager.StandardAnswer;
            if (answer != null && answer.Result == TwinCAT.Measurement.ProjectBase.QuestionManager.StandardAnswers.No)
            {
                return false;
            }
            foreach (var group in groups)
            {
                // Parsed again because the lists from the check above were handed to the sub
                // tracks by ref and are empty at this point.
                var variables = TrackEditorHelper.ParseVariables(group, true);
                foreach (BaseTrack track in SubTracks)
                {
                    // The target and the cycle time of the group's first symbol are used for the
                    // whole group.
                    track.CombineSymbols(ref variables, group.Key, group.First().CycleTime);
                }
            }
            return true;
        }

        internal virtual void Track_FindSource(object sender, FindSourceEventArgs e)
        {
            // The sender is kept, so the handler at the top receives the track that needs its
            // source.
            if (FindSource != null)
            {
                FindSource(sender, e);
            }
        }

        private void Track_RemoveFromParent(object sender, EventArgs e)
        {
            // Senders that are not BaseTrack are ignored; a child that is not in this container is
            // ignored by RemoveTrack.
            BaseTrack track = sender as BaseTrack;
            if (track != null)
            {
                RemoveTrack(track);
            }
        }

        private void Track_ReplaceInParent(object sender, ReplaceTrackEventArgs e)
        {
            BaseTrack track = sender as BaseTrack;
            if (track != null)
            {
                // Replacements take the removed track's slot and the slots after it. Example:
                // order 5 and two replacements give 5 and 6.
                int nextOrder = track.TrackOrder;
                RemoveTrack(track);
                foreach (BaseTrack replaceTrack in e.Replacements)
                {
                    replaceTrack.TrackOrder = nextOrder;
                    // A replacement that Compatible rejects is not added, even though its
                    // TrackOrder was already set.
                    AddTrack(replaceTrack);
                    nextOrder++;
                }
            }
        }

        protected virtual void Track_DataChanged(object sender, EventArgs e)
        {
            // Reported with this container as sender, so each level above sees the change coming
            // from its direct child.
            RaiseDataChanged();
        }

        protected virtual void Track_TrackRemoved(object sender, BaseTrack e)
        {
            if (TrackRemoved != null)
            {
                // The original sender is kept, so listeners at the top learn which container the
                // track left.
                TrackRemoved(sender, e);
            }
        }

        protected virtual void Track_TrackAdded(object sender, BaseTrack e)
        {
            if (TrackAdded != null)
            {
                TrackAdded(sender, e);
            }
        }

        protected virtual void Track_StructureChanged(object sender, EventArgs e)
        {
            if (StructureChanged != null)
            {
                // Reported with this container as sender, so listeners see only the direct child
                // that changed.
                StructureChanged(this, EventArgs.Empty);
            }
        }

        private void Track_NameValidating(object sender, ValidatingEventArgs e)
        {
            BaseTrack track = sender as BaseTrack;
            if (track != null && e.Value != null)
            {
                // The proposed name is compared against the sibling names; an adjusted result
                // means the proposal is not accepted as it is.
                string newName = CheckTrackName(track, e.Value.ToString());
                if (newName != e.Value.ToString())
                {
                    // The adjusted name is applied directly and the original change canceled; that
                    // nested set validates again, finds the name unchanged and lets it through.
                    track.Name = newName;
                    e.Cancel = true;
                }
            }
        }

        private void Track_UpdateTracks(object sender, EventArgs e)
        {
            RaiseUpdateTracks();
        }

        #endregion

        public override bool Contains(MeasurementMemberBase member, bool recursive = false)
        {
            // Checked in turn: the member itself, then a direct child, then (only if recursive)
            // any descendant, and finally the base class.
            bool result = (member == this);

            if (result == false)
            {
                result = SubTracks.Contains(member);
            }
            if (result == false && recursive && SubTracks.Count() > 0)
            {
                result = SubTracks.Any(sub => sub.Contains(member, recursive));
            }
            if (!result)
            {
                return base.Contains(member, recursive);
            }
            return result;
        }

        protected override void RaiseMessage(string message, MessageEventArgs.MessageType type)
        {
			// Messages are prefixed with the container name in quotes, e.g. "'Axis': text".
			string formatted = string.Format("'{0}': {1}", Name, message);
            base.RaiseMessageEvent(new MessageEventArgs(formatted, type));
        }

        public override void AddMember(MeasurementMemberBase add)
        {
            // Only BaseTrack instances are accepted; anything else, null included, throws
            // WrongChildTypeException.
            BaseTrack track = add as BaseTrack;
            if (track != null)
            {
                AddTrack(track);
            }
            else
            {
                throw new Measurement.Scope.API.WrongChildTypeException(this, add);
            }
        }

        protected override IEnumerable<MeasurementMemberBase> GetAdditionalSubMember()
        {
            List<MeasurementMemberBase> tracks = new List<MeasurementMemberBase>(base.GetAdditionalSubMember());
            // The base members come first, then the sub tracks sorted by TrackOrder, so the
            // enumeration follows plot order.
            tracks.AddRange(SubTracks.OrderBy(x => x.TrackOrder));
            return tracks;
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            TrackContainer _org = org as TrackContainer;
            if (_org != null)
            {
                // Level is copied before the children are cloned, so AddTrack gives each clone
                // this level plus one; both copies go through the setters and are recorded for
                // undo.
                this.Level = _org.Level;
                this.TrackOrder = _org.TrackOrder;
                foreach (BaseTrack track in _org.SubTracks)
                {
                    // Each child is cloned rather than shared, so the copy owns its own subtree
                    // and handlers.
                    this.AddTrack((track.Clone()) as BaseTrack);
                }
            }
        }

        #region Inner Classes

        /// <summary>
        /// Carries a reorder request; StartPosition is fixed at construction, while CurrentPosition
        /// stays writable for receivers.
        /// </summary>
        internal class ReOrderEventArgs : EventArgs
        {
            public ReOrderEventArgs(int start, int current)
            {
                this.StartPosition = start;
                this.CurrentPosition = current;
            }

            public int StartPosition { get; private set; }
            public int CurrentPosition { get; set; }
        }

        #endregion
    }
}
