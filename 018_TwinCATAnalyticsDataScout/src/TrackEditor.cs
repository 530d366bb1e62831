/*
 * Maintains a time-aligned editor of data tracks on top of TrackContainer. It owns the sample
 * selection, the markers, the time line (StartTime, CycleTime, EndTime, MaxEndTime) and running
 * export jobs. Nearly every setting is an undoable property: the setter validates through an
 * overridable hook and a Validating event, raises changing and changed notifications, applies side
 * effects and appends a MeasurementCommand to UndoRedoManager. Structural edits bracket their work
 * with SubTracksChanging or SuppressTimeTrackUpdate so that UpdateTimeTracks runs afterwards,
 * rebuilding the time tracks that mirror the time lines of the data sources. New tracks get chart
 * colors, resolved targets and input registration through UpdateTrack, and ProjectSources supplies
 * the sources and seeds StartTime and CycleTime.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml;
using C = System.Drawing.Color;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Analytics.DataScout
{
	/// <summary>
	/// Hides the base CycleTime with an undoable property of the same name and copies every
	/// accepted value into base.CycleTime, so the two stay equal.
	/// </summary>
	public class TrackEditor : TrackContainer
	{
        /// <summary>
        /// Mutable backing list for markers. Outside code sees it only through the read-only
        /// Markers wrapper, so markers are added and removed through AddMarker and RemoveMarker,
        /// which also manage the event subscriptions.
        /// </summary>
        ObservableCollection<TrackMarker> _markers;
        ObservableCollection<ExportJob> _exports;
        /// <summary>
        /// Palette source for marker colors (GetFreeMarkerColor) and channel colors (UpdateTrack).
        /// </summary>
        ColorCollection _chartColors;
        /// <summary>
        /// Minimum gap, in samples, that the selection hooks keep between SelectionStart and
        /// SelectionEnd, capped by MaxSampleCount when fewer samples exist.
        /// </summary>
        long _minSelectionWidth;
        /// <summary>
        /// One-shot flag. OnBeforeMaxSampleCountChanged sets it when MaxSampleCount leaves 0
        /// outside XML reading, and OnMaxSampleCountChanged clears it after widening an empty
        /// selection.
        /// </summary>
        bool _setSelection = false;
        SourcesContainer _projectSources;
        TrackEditorInputSource _inputSource;
        TimeTrackCreation _sourceTimesBehaviour;
        /// <summary>
        /// While true, UpdateTimeTracks returns immediately. Delete uses it to defer the rebuild
        /// until all samples are removed.
        /// </summary>
        bool _suppressTimeTrackUpdate;
        long _startTime;
        long _endTime;
        long _maxEndTime;
        long _cycleTime;
        long _selectionStart;
        long _selectionEnd;
        bool _canMarkerCut;
        TrackViewMode _trackViewDetail;
        bool _scaleOnZoom;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrackEditor"/> class.
        /// </summary>
        public TrackEditor()
            : base()
        {
            this._scaleOnZoom = true;
            this._minSelectionWidth = 10;
            // Per the CycleTime description the unit is 100 ns, so 10000 is 1 ms. The field and
            // base.CycleTime are assigned directly, bypassing validation and undo, so construction
            // records no undo entries.
            this._cycleTime = 10000;
            base.CycleTime = this._cycleTime;
            this._trackViewDetail = TrackViewMode.Medium;
            this._chartColors = new ColorCollection();
            // Level is set to -1 for the editor itself.
            this.Level = -1;
            this._markers = new ObservableCollection<TrackMarker>();
            // The wrapper reads through to _markers, so it reflects every later add or remove
            // without being rebuilt.
            this._readOnlyMarkers = new ReadOnlyObservableCollection<TrackMarker>(this._markers);
            this._exports = new ObservableCollection<ExportJob>();
            this._readOnlyExports = new ReadOnlyObservableCollection<ExportJob>(this._exports);
            this._sourceTimesBehaviour = TimeTrackCreation.InvisibleTracks;
            // Going through the private setter subscribes TrackProject_CollectionChanged to the
            // new Sources collection. A source added later can then seed StartTime and CycleTime.
            this.ProjectSources = new SourcesContainer();
            // Created after ProjectSources; UpdateTrack and RemoveTrack also recreate it if it is
            // ever null.
            this.InputSource = new TrackEditorInputSource(this);
            this.Icon = Properties.Resources.TrackEditor;
            this.Name = Properties.Resources.DataTrackEditor_DataTrackEditor_Data_Track_Editor;
        }

        /// <summary>
        /// The body adds nothing; any state of the copy comes through base(org).
        /// </summary>
        public TrackEditor(TrackEditor org):base(org)
        {

        }

        /// <summary>
        /// Raised by SetTrackOrder after the base has renumbered the tracks, and only when
        /// SubTracksChanging is false.
        /// </summary>
        public event EventHandler ReOrdered;

        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        public SourcesContainer ProjectSources
        {
            get { return this._projectSources; }
            // Not undoable, unlike most setters here. Replacing the container moves the
            // CollectionChanged subscription from the old Sources collection to the new one.
            private set 
            {
                if (this._projectSources != value)
                {
                    // The unsubscribe hook runs only when an old container exists, because
                    // OnBeforeProjectSourcesChanged dereferences _projectSources without a null
                    // check.
                    if (this._projectSources != null)
                        this.OnBeforeProjectSourcesChanged();
                    this._projectSources = value;
                    this.OnProjectSourcesChanged();
                }
            }
        }
        /// <summary>
        /// Must run while _projectSources still refers to the old container; the setter calls it
        /// before the field is overwritten.
        /// </summary>
        protected virtual void OnBeforeProjectSourcesChanged()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)this._projectSources.Sources).CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.TrackProject_CollectionChanged);
        }
        /// <summary>
        /// Assigning null leaves the editor with no subscription. A later UpdateTargets or
        /// Track_FindSource would then dereference null ProjectSources.
        /// </summary>
        protected virtual void OnProjectSourcesChanged()
        {
            if (this._projectSources != null)
                ((System.Collections.Specialized.INotifyCollectionChanged)this._projectSources.Sources).CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.TrackProject_CollectionChanged);
        }
        [ReadOnly(true)]
        [Browsable(false)]
        [XmlIgnore]
        public TrackEditorInputSource InputSource
        {
            get { return this._inputSource; }
            // Raises InputSource changing and changed notifications only when an old source was
            // replaced. The first assignment raises only the changed notification.
            private set { if (this._inputSource != value) { if (this._inputSource != null) this.OnBeforeInputSourceChanged(); this._inputSource = value; this.OnInputSourceChanged();} }
        }
        protected internal virtual void OnBeforeInputSourceChanged() { this.RaisePropertyChanging("InputSource"); }
        protected internal virtual void OnInputSourceChanged() { this.RaisePropertyChanged("InputSource", true); }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("Original times")]
        [Description("Handling for the times of the orignal sources.")]
        [Category("Timeline")]
        public TimeTrackCreation SourceTimesBehaviour 
        {
            get { return this._sourceTimesBehaviour; }
            // Every undoable setter in the class follows these steps: skip equal values, build a
            // command labelled "Title.Property <new->old>", validate, store the old and new values
            // with undo and redo lambdas that repeat the before/assign/after sequence, apply the
            // value, and append the command. A rejected value drops the command unrecorded.
            set
            {
                if (this._sourceTimesBehaviour != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.SourceTimesBehaviour <{1}->{2}>", this.Title,
                        value, this._sourceTimesBehaviour), Namespace);

                    // The hook returns false when any SourceTimesBehaviourValidating handler sets
                    // Cancel; the field then keeps its old value.
                    if (this.OnSourceTimesBehaviourValidating(value))
                    {
                        command.PreValue = this._sourceTimesBehaviour;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeSourceTimesBehaviourChanged();
                            this._sourceTimesBehaviour = (TimeTrackCreation)preVal;
                            OnSourceTimesBehaviourChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeSourceTimesBehaviourChanged();
                            this._sourceTimesBehaviour = (TimeTrackCreation)setVal;
                            OnSourceTimesBehaviourChanged();
                        };
                        // The before hook runs while the field still holds the old value, so
                        // PropertyChanging listeners can read it.
                        this.OnBeforeSourceTimesBehaviourChanged();
                        this._sourceTimesBehaviour = value;
                        this.OnSourceTimesBehaviourChanged();
                        // Appended after the change is applied. A nested setter triggered by the
                        // side effects appends its own command first.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// No built-in rule: only event handlers can reject the value.
        /// </summary>
        protected internal virtual bool OnSourceTimesBehaviourValidating(TimeTrackCreation value) 
        {
            var evnt = new ValidatingEventArgs(value);
            this.SourceTimesBehaviourValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> SourceTimesBehaviourValidating;
        protected internal virtual void OnBeforeSourceTimesBehaviourChanged() { this.RaisePropertyChanging("SourceTimesBehaviour"); }
        public event EventHandler SourceTimesBehaviourChanged;
        /// <summary>
        /// Runs after each apply, undo and redo. It adjusts the time-line container: hides it for
        /// InvisibleTracks, shows it for VisibleTracks, or removes it for NoTracks.
        /// </summary>
        protected internal virtual void OnSourceTimesBehaviourChanged() 
        {
            this.SourceTimesBehaviourChanged?.Invoke(this, EventArgs.Empty); 
            this.RaisePropertyChanged("SourceTimesBehaviour", true);
            if (this.SourceTimesBehaviour == TimeTrackCreation.InvisibleTracks)
                this.TimeTracksVisible(false);
            else if (this.SourceTimesBehaviour == TimeTrackCreation.VisibleTracks)
                this.TimeTracksVisible(true);
            else if (this.SourceTimesBehaviour == TimeTrackCreation.NoTracks)
                this.RemoveTimeTracks();
            // For NoTracks this call returns at once, so the removed time tracks are not rebuilt.
            this.UpdateTimeTracks();
        }

        /// <summary>
        /// Undoable like the public settings, so each Delete appends two extra commands when it
        /// sets and clears the flag.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        [XmlIgnore]
        public bool SuppressTimeTrackUpdate
        {
            get { return this._suppressTimeTrackUpdate; }
            set
            {
                if (this._suppressTimeTrackUpdate != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.SuppressTimeTrackUpdate <{1}->{2}>", this.Title,
                        value, this._suppressTimeTrackUpdate), Namespace);

                    if (this.OnSuppressTimeTrackUpdateValidating(value))
                    {
                        command.PreValue = this._suppressTimeTrackUpdate;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeSuppressTimeTrackUpdateChanged();
                            this._suppressTimeTrackUpdate = (bool)preVal;
                            OnSuppressTimeTrackUpdateChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeSuppressTimeTrackUpdateChanged();
                            this._suppressTimeTrackUpdate = (bool)setVal;
                            OnSuppressTimeTrackUpdateChanged();
                        };
                        this.OnBeforeSuppressTimeTrackUpdateChanged();
                        this._suppressTimeTrackUpdate = value;
                        this.OnSuppressTimeTrackUpdateChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        protected internal virtual bool OnSuppressTimeTrackUpdateValidating(bool value)
        {
            var evnt = new ValidatingEventArgs(value);
            this.SuppressTimeTrackUpdateValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> SuppressTimeTrackUpdateValidating;
        protected internal virtual void OnBeforeSuppressTimeTrackUpdateChanged() { this.RaisePropertyChanging("SuppressTimeTrackUpdate"); }
        public event EventHandler SuppressTimeTrackUpdateChanged;
        protected internal virtual void OnSuppressTimeTrackUpdateChanged()
        {
            this.SuppressTimeTrackUpdateChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SuppressTimeTrackUpdate", true);
            // Clearing the flag triggers the rebuild that was deferred while it was set.
            if (!this.SuppressTimeTrackUpdate)
                this.UpdateTimeTracks();
        }

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [DisplayName("Start time")]
        [Description("Start time of the new time line")]
        [Category("Timeline")]
        [TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.TimeStampConverter))]
        public long StartTime
        {
            get { return this._startTime; }
            set
            {
                if (this._startTime != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.StartTime <{1}->{2}>", this.Title,
                        value, this._startTime), Namespace);
                    
                    if (this.OnStartTimeValidating(value))
                    {
                        command.PreValue = this._startTime;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeStartTimeChanged();
                            this._startTime = (long)preVal;
                            OnStartTimeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeStartTimeChanged();
                            this._startTime = (long)setVal;
                            OnStartTimeChanged();
                        };
                        this.OnBeforeStartTimeChanged();
                        this._startTime = value;
                        this.OnStartTimeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Cancel is reset to false before the handlers run; only handlers can reject a start time.
        /// </summary>
        protected internal virtual bool OnStartTimeValidating(long value)
        {
            var evnt = new ValidatingEventArgs(value);
            evnt.Cancel = false;
            this.StartTimeValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> StartTimeValidating;
        protected internal virtual void OnBeforeStartTimeChanged() 
        {
            this.RaisePropertyChanging("StartTime"); 
        }
        public event EventHandler StartTimeChanged;
        /// <summary>
        /// Marker position strings and both end times derive from StartTime, so they are recomputed
        /// after every change, including undo and redo.
        /// </summary>
        protected internal virtual void OnStartTimeChanged() 
        {
            this.StartTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("StartTime", true);
            this.UpdateMarkerString();
            // EndTime and MaxEndTime go through their own undoable setters, so one StartTime edit
            // can append up to three commands.
            this.SetEndTimes();
        }

        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        public long EndTime
        {
            get { return this._endTime; }
            // Only the class and subclasses assign it, through SetEndTime; it is StartTime plus
            // MinSampleCount cycles.
            protected set
            {
                if (this._endTime != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.EndTime <{1}->{2}>", this.Title,
                       value, this._endTime), Namespace);
                    
                    // Handlers can veto a derived end time, leaving EndTime out of step with
                    // StartTime and CycleTime.
                    if (this.OnEndTimeValidating(value))
                    {
                        command.PreValue = this._endTime;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeEndTimeChanged();
                            this._endTime = (long)preVal;
                            OnEndTimeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeEndTimeChanged();
                            this._endTime = (long)setVal;
                            OnEndTimeChanged();
                        };
                        this.OnBeforeEndTimeChanged();
                        this._endTime = value;
                        this.OnEndTimeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        protected internal virtual bool OnEndTimeValidating(long value) 
        {
            var evnt = new ValidatingEventArgs(value);
            evnt.Cancel = false; 
            this.EndTimeValidating?.Invoke(this, evnt); 
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> EndTimeValidating;
        protected internal virtual void OnBeforeEndTimeChanged() { this.RaisePropertyChanging("EndTime"); }
        public event EventHandler EndTimeChanged;
        protected internal virtual void OnEndTimeChanged()
        {
            this.EndTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("EndTime", true);
        }

        [XmlIgnore]
        [Browsable(false)]
        [ReadOnly(true)]
        public long MaxEndTime
        {
            get { return this._maxEndTime; }
            // Assigned only through SetMaxEndTime; it is StartTime plus MaxSampleCount cycles.
            protected set
            {
                if (this._maxEndTime != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.MaxEndTime <{1}->{2}>", this.Title,
                       value, this._maxEndTime), Namespace);
                    if (this.OnMaxEndTimeValidating(value))
                    {
                        command.PreValue = this._maxEndTime;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeMaxEndTimeChanged();
                            this._maxEndTime = (long)preVal;
                            OnMaxEndTimeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeMaxEndTimeChanged();
                            this._maxEndTime = (long)setVal;
                            OnMaxEndTimeChanged();
                        };
                        this.OnBeforeMaxEndTimeChanged();
                        this._maxEndTime = value;
                        this.OnMaxEndTimeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        protected internal virtual bool OnMaxEndTimeValidating(long value) 
        {
            var evnt = new ValidatingEventArgs(value);
            evnt.Cancel = false;
            this.MaxEndTimeValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> MaxEndTimeValidating;
        protected internal virtual void OnBeforeMaxEndTimeChanged() { this.RaisePropertyChanging("MaxEndTime"); }
        public event EventHandler MaxEndTimeChanged;
        protected internal virtual void OnMaxEndTimeChanged()
        {
            this.MaxEndTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("MaxEndTime", true);
        }

        /// <summary>
        /// Changing it rescales marker times and both end times and is copied to base.CycleTime.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [DisplayName("Cycle time")]
        [Description("Cycle time for new timeline in 100ns")]
        [Category("Timeline")]
        public long CycleTime
        {
            get { return this._cycleTime; }
            set
            {
                if (this._cycleTime != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.CycleTime <{1}->{2}>", this.Title,
                        value, this._cycleTime), Namespace);
                    if (this.OnCycleTimeValidating(value))
                    {
                        command.PreValue = this._cycleTime;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeCycleTimeChanged();
                            this._cycleTime = (long)preVal;
                            OnCycleTimeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeCycleTimeChanged();
                            this._cycleTime = (long)setVal;
                            OnCycleTimeChanged();
                        };
                        this.OnBeforeCycleTimeChanged();
                        this._cycleTime = value;
                        this.OnCycleTimeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Handlers run first. A value of zero or below is then rejected regardless of what the
        /// handlers decided, so CycleTime stays positive through this setter.
        /// </summary>
        protected internal virtual bool OnCycleTimeValidating(long value)
        {
            var evnt = new ValidatingEventArgs (value);
            evnt.Cancel = false;
            CycleTimeValidating?.Invoke(this, evnt);
            if (value <= 0)
                evnt.Cancel = true;
            return !evnt.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> CycleTimeValidating;
        protected internal void OnBeforeCycleTimeChanged() { this.RaisePropertyChanging("CycleTime"); }
        public event EventHandler CycleTimeChanged;
        /// <summary>
        /// Runs after apply, undo and redo. Marker strings and end times multiply by CycleTime, so
        /// they are refreshed before the base copy is updated.
        /// </summary>
        protected internal void OnCycleTimeChanged() 
        {
            this.CycleTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("CycleTime", true);
            this.UpdateMarkerString();
            this.SetEndTimes();
            // Keeps the base property equal to the hidden one; base logic reading base.CycleTime
            // sees the current value.
            base.CycleTime = this.CycleTime;
        }

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [DisplayName("Selected start")]
        [Description("First selected sample")]
        [Category("View")]
        public long SelectionStart
        {
            // Stored as a sample index, not a time stamp.
            get {return this._selectionStart;}
            set 
            {
                if (this._selectionStart != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.SelectionStart <{1}->{2}>", this.Title,
                        value, this._selectionStart), Namespace);
                    
                    if (this.OnSelectionStartValidating(value))
                    {
                        command.PreValue = this._selectionStart;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeSelectionStartChanged(value);
                            this._selectionStart = (long)preVal;
                            OnSelectionStartChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeSelectionStartChanged(value);
                            this._selectionStart = (long)setVal;
                            OnSelectionStartChanged();
                        };
                        // The before hook can move SelectionEnd forward (see
                        // OnBeforeSelectionStartChanged) before the start is stored.
                        this.OnBeforeSelectionStartChanged(value);
                        this._selectionStart = value;
                        this.OnSelectionStartChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Clamps rather than just rejecting. The outer assignment is cancelled, and a nested
        /// SelectionStart assignment stores the clamped value instead. Handlers run after the
        /// built-in checks and see Cancel already set when a clamp occurred.
        /// </summary>
        protected internal virtual bool OnSelectionStartValidating(long value) 
        {
            var evnt = new ValidatingEventArgs(value);
            evnt.Cancel = false;
            if (value < 0)
            {
                evnt.Cancel = true;
                // Negative input becomes 0 through a nested setter call, which runs its own
                // validation and undo recording.
                this.SelectionStart = 0;
            }
            // Example: MaxSampleCount 1000 and width 10 give maxStart 990, so a request for 995
            // stores 990. With fewer than 10 samples, maxStart is 0. The upper clamp is skipped
            // while XML is being read, when the sample count may not be loaded yet.
            long maxStart = Math.Max(0, this.MaxSampleCount - this._minSelectionWidth);
            if (value > maxStart && !this.onReadXML)
            {
                evnt.Cancel = true;
                this.SelectionStart = maxStart;
            }
            this.SelectionStartValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> SelectionStartValidating;
        /// <summary>
        /// Keeps the minimum width by pushing SelectionEnd forward before the new start is stored.
        /// Example: new start 500, end 505, width 10 give minEnd 510, so SelectionEnd becomes 510.
        /// An end already beyond minEnd is left alone.
        /// </summary>
        protected internal virtual void OnBeforeSelectionStartChanged(long value) 
        {
            this.RaisePropertyChanging("SelectionStart");
            long minEnd = Math.Min(this.MaxSampleCount, value + this._minSelectionWidth);
            if (minEnd > this.SelectionEnd) this.SelectionEnd = minEnd;
        }
        public event EventHandler SelectionStartChanged;
        protected internal virtual void OnSelectionStartChanged()
        {
            this.SelectionStartChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SelectionStart", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [DisplayName("Selected end")]
        [Description("Last selected sample")]
        [Category("View")]
        public long SelectionEnd
        {
            get { return this._selectionEnd; }
            set
            {
                if (this._selectionEnd != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.SelectionEnd <{1}->{2}>", this.Title,
                        value, this._selectionEnd), Namespace);
                    
                    if (this.OnSelectionEndValidating(value))
                    {
                        command.PreValue = this._selectionEnd;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeSelectionEndChanged(value);
                            this._selectionEnd = (long)preVal;
                            OnSelectionEndChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeSelectionEndChanged(value);
                            this._selectionEnd = (long)setVal;
                            OnSelectionEndChanged();
                        };
                        this.OnBeforeSelectionEndChanged(value);
                        this._selectionEnd = value;
                        this.OnSelectionEndChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Two clamps, each done through a nested SelectionEnd assignment while the outer one is
        /// cancelled. Handlers run afterwards.
        /// </summary>
        protected internal virtual bool OnSelectionEndValidating(long value) 
        {
            var evnt = new ValidatingEventArgs(value);
            evnt.Cancel = false;
            // Ends past the last sample are clamped to MaxSampleCount, except while reading XML.
            if (value > this.MaxSampleCount && !this.onReadXML)
            {
                evnt.Cancel = true;
                this.SelectionEnd = this.MaxSampleCount;
            }
            // The lower bound is the minimum width itself, not relative to SelectionStart.
            // Example: MaxSampleCount 1000 and width 10 turn a request for 4 into 10; with only 5
            // samples the floor is 5.
            long minEnd = Math.Min(this.MaxSampleCount, this._minSelectionWidth);
            if(value < minEnd)
            {
                evnt.Cancel = true;
                this.SelectionEnd = minEnd;
            }
            this.SelectionEndValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> SelectionEndValidating;
        /// <summary>
        /// Mirrors OnBeforeSelectionStartChanged: pulls SelectionStart back so it sits at least the
        /// minimum width before the new end. Example: new end 95, start 90, width 10 give start 85.
        /// The start never goes below 0.
        /// </summary>
        protected internal virtual void OnBeforeSelectionEndChanged(long value) 
        {
            this.RaisePropertyChanging("SelectionEnd");
            long maxStart = Math.Max(0, value - this._minSelectionWidth);
            if (maxStart < this.SelectionStart) this.SelectionStart = maxStart;
        }
        public event EventHandler SelectionEndChanged;
        protected internal virtual void OnSelectionEndChanged()
        {
            this.SelectionEndChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SelectionEnd", true);
        }

        /// <summary>
        /// Recomputed by AddMarker and RemoveMarker; true exactly when two CutTrackMarker instances
        /// are present.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        [XmlIgnore]
        public bool CanMarkerCut
        {
            get { return this._canMarkerCut; }
            set { if (this._canMarkerCut != value) {
                var command = new MeasurementCommand(String.Format("{0}.CanMarkerCut <{1}->{2}>", this.Title,
                        value, this._canMarkerCut), Namespace);
                if (this.OnCanMarkerCutValidating(value))
                {
                    command.PreValue = this._canMarkerCut;
                    command.SetValue = value;
                    command.UndoAction = preVal =>
                    {
                        OnBeforeCanMarkerCutChanged();
                        this._canMarkerCut = (bool)preVal;
                        OnCanMarkerCutChanged();
                    };
                    command.RedoAction = setVal =>
                    {
                        OnBeforeCanMarkerCutChanged();
                        this._canMarkerCut = (bool)setVal;
                        OnCanMarkerCutChanged();
                    };
                    this.OnBeforeCanMarkerCutChanged();
                    this._canMarkerCut = value;
                    this.OnCanMarkerCutChanged();
                    UndoRedoManager.Instance.Append(command);
                }
            }
        }
        }
        protected internal virtual bool OnCanMarkerCutValidating(bool value) 
        {
            var evnt = new ValidatingEventArgs(value);
            this.CanMarkerCutValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> CanMarkerCutValidating;
        protected internal virtual void OnBeforeCanMarkerCutChanged() { this.RaisePropertyChanging("CanMarkerCut"); }
        public event EventHandler CanMarkerCutChanged;
        protected internal virtual void OnCanMarkerCutChanged()
        {
            this.CanMarkerCutChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("CanMarkerCut", true);
        }

        /// <summary>
        /// Display setting only; the class itself applies no side effect beyond notifications.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("Track view detail level")]
        [Description("Defines size and the amount of information which is displayed in the tracks")]
        [Category("View")]
        public TrackViewMode TrackViewDetail
        { 
            get{return this._trackViewDetail;}
            set
            {
                if (this._trackViewDetail != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.TrackViewDetail <{1}->{2}>", this.Title,
                        value, this._trackViewDetail), Namespace);
                    
                    if (this.OnTrackViewDetailValidating(value))
                    {
                        command.PreValue = this._trackViewDetail;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeTrackViewDetailChanged();
                            this._trackViewDetail = (TrackViewMode)preVal;
                            OnTrackViewDetailChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeTrackViewDetailChanged();
                            this._trackViewDetail = (TrackViewMode)setVal;
                            OnTrackViewDetailChanged();
                        };
                        this.OnBeforeTrackViewDetailChanged();
                        this._trackViewDetail = value;
                        this.OnTrackViewDetailChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        protected internal virtual bool OnTrackViewDetailValidating(TrackViewMode value) 
        {
            var evnt = new ValidatingEventArgs(value);
            this.TrackViewDetailValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> TrackViewDetailValidating;
        protected internal virtual void OnBeforeTrackViewDetailChanged() { this.RaisePropertyChanging("TrackViewDetail"); }
        public event EventHandler TrackViewDetailChanged;
        protected internal virtual void OnTrackViewDetailChanged()
        {
            this.TrackViewDetailChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("TrackViewDetail", true);
        }

        /// <summary>
        /// Chart setting only; the class stores it and raises notifications.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
         [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("Scale on zoom")]
        [Description("Determines if the chart axis should recale after zooming")]
        [Category("Settings")]
        public bool ScaleOnZoom
        {
            get { return this._scaleOnZoom; }
            set
            {
                if (this._scaleOnZoom != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.ScaleOnZoom <{1}->{2}>", this.Title,
                        value, this._scaleOnZoom), Namespace);
                    
                    if (this.OnScaleOnZoomValidating(value))
                    {
                        command.PreValue = this._scaleOnZoom;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeScaleOnZoomChanged();
                            this._scaleOnZoom = (bool)preVal;
                            OnScaleOnZoomChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeScaleOnZoomChanged();
                            this._scaleOnZoom = (bool)setVal;
                            OnScaleOnZoomChanged();
                        };
                        this.OnBeforeScaleOnZoomChanged();
                        this._scaleOnZoom = value;
                        this.OnScaleOnZoomChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        protected internal virtual bool OnScaleOnZoomValidating(bool value) 
        {
            var evnt = new ValidatingEventArgs(value);
            this.ScaleOnZoomValidating?.Invoke(this, evnt);
            return !evnt.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ScaleOnZoomValidating;
        protected internal virtual void OnBeforeScaleOnZoomChanged() { this.RaisePropertyChanging("ScaleOnZoom"); }
        public event EventHandler ScaleOnZoomChanged;
        protected internal virtual void OnScaleOnZoomChanged() 
        {
            this.ScaleOnZoomChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ScaleOnZoom", true);
        }

        /// <summary>
        /// Read-only view over _markers, created once in the constructor.
        /// </summary>
        ReadOnlyObservableCollection<TrackMarker> _readOnlyMarkers;

        [Browsable(true)]
        [ReadOnly(false)]
        [DisplayName("Markers")]
        [Description("")]
        [Category("View")]
        public ReadOnlyObservableCollection<TrackMarker> Markers { get { return this._readOnlyMarkers; } }

        /// <summary>
        /// Read-only view over _exports; Export appends every started job here.
        /// </summary>
        ReadOnlyObservableCollection<ExportJob> _readOnlyExports;
        [Browsable(false)]
        [ReadOnly(true)]
        public ReadOnlyObservableCollection<ExportJob> Exports { get { return this._readOnlyExports; } }
        

        /// <summary>
        /// EndTime is set before MaxEndTime; each may append its own undo command.
        /// </summary>
        private void SetEndTimes()
        {
            this.SetEndTime();
            this.SetMaxEndTime();
        }

        private void SetEndTime()
        {
            // Example: StartTime 0, MinSampleCount 500 and CycleTime 10000 give EndTime 5,000,000.
            this.EndTime = this.StartTime + this.MinSampleCount * this.CycleTime;
        }

        private void SetMaxEndTime()
        {
            this.MaxEndTime = this.StartTime + this.MaxSampleCount * this.CycleTime;
        }

        /// <summary>
        /// Reconciles time tracks with the time lines found in the data tracks. Exact matches are
        /// kept, close matches are updated in place, unmatched time lines get new TimeTracks, and
        /// leftover TimeTracks are removed. It does nothing while updates are suppressed, while
        /// sub-tracks are changing, or when the behaviour is NoTracks.
        /// </summary>
        private void UpdateTimeTracks()
        {
            if (this.SuppressTimeTrackUpdate || this.SubTracksChanging || this.SourceTimesBehaviour == TimeTrackCreation.NoTracks)
                return;
            List<IEnumerable<DataElement>> ChangesNeeded = new List<IEnumerable<DataElement>>();
            List<TimeTrack> TimeTracks = new List<TimeTrack>();
            // Each sub-track adds the element groups that form its time lines to ChangesNeeded and
            // its existing TimeTracks to TimeTracks.
            foreach (var track in this.SubTracks)
                track.FindTimeLines(ref ChangesNeeded, ref TimeTracks);
            
            // Iterates over array copies because matched items are removed from both lists inside
            // the loops. A group and a TimeTrack match exactly when their element counts are equal
            // and every TimeTrack element has a SameTimeLine partner in the group; both then need
            // no change.
            foreach(var elements in ChangesNeeded.ToArray())
            {
                foreach(var timeTrack in TimeTracks.ToArray())
                {
                    if (timeTrack.DataElements.Count == elements.Count())
                    {
                        bool same = true;
                        foreach (var element in timeTrack.DataElements)
                        {
                            if (!elements.Any(x => x.SameTimeLine(element)))
                            {
                                same = false;
                                break;
                            }
                        }
                        if (same)
                        {
                            ChangesNeeded.Remove(elements);
                            TimeTracks.Remove(timeTrack);
                            break;
                        }
                    }
                }
            }

            if (ChangesNeeded.Count > 0)
            {
                if (TimeTracks.Count > 0)
                {

                    // Scores every remaining time line against every remaining TimeTrack with
                    // CompareTo before any assignment is made.
                    Dictionary<IEnumerable<DataElement>, Dictionary<TimeTrack, int>> mapping = new Dictionary<IEnumerable<DataElement>, Dictionary<TimeTrack, int>>();
                    foreach (var timeline in ChangesNeeded)
                    {
                        Dictionary<TimeTrack, int> matching = new Dictionary<TimeTrack, int>();
                        foreach (var timeTrack in TimeTracks)
                        {
                            matching.Add(timeTrack, this.CompareTo(timeline, timeTrack));
                        }
                        mapping.Add(timeline, matching);
                    }

                    // Greedy assignment in mapping order. A TimeTrack claimed by an earlier time
                    // line has already left TimeTracks and is filtered out here.
                    foreach (var pair in mapping)
                    {
                        var free = pair.Value.Where(x => TimeTracks.Contains(x.Key)).ToList();
                        if (free.Count > 0)
                        {
                            // Picks the candidate with the highest similarity score. A candidate
                            // already taken by an earlier time line (no longer in TimeTracks)
                            // is not considered. On equal scores the later entry wins.
                            var similar = free.Aggregate((x, y) => x.Value > y.Value ? x : y);
                            // A best score of 0 means no index shares a Target, so the time line
                            // stays in ChangesNeeded and gets a new track below.
                            if (similar.Value > 0)
                            {
                                this.UpdateTimeTrackElements(similar.Key, pair.Key);
                                TimeTracks.Remove(similar.Key);
                                ChangesNeeded.Remove(pair.Key);
                            }
                        }
                    }
                }
                if (ChangesNeeded.Count > 0)
                {
                    // Reuses a container named TimeLines or, failing that, any container whose
                    // sub-tracks are all TimeTracks. Otherwise it creates a hidden-from-editing
                    // container.
                    var containerTimeLine = this.FindTimeLineContainer();
                    if (containerTimeLine == null)
                    {
                        containerTimeLine = new ContainerTrack("TimeLines", ContainerTypes.Struct);
                        containerTimeLine.IsDeleteOptionVisible = false;
                        containerTimeLine.IsVisibilityStateEnabled = false;
                        containerTimeLine.ChartVisible = false;
                        containerTimeLine.IsPropertyVisible = false;
                        this.SetTimeTrackVisibility(containerTimeLine);
                        // Placed after the highest existing TrackOrder so time lines sort last;
                        // with no sub-tracks it gets 1.
                        containerTimeLine.TrackOrder = this.SubTracks.Select(x => x.TrackOrder).DefaultIfEmpty(0).Max() + 1;
                        this.AddTrack(containerTimeLine);
                    }
                    foreach (var change in ChangesNeeded)
                    {
                        TimeTrack timeLine = new TimeTrack();
                        foreach (var element in change)
                        {
                            // The copied elements carry no variables, only target, start and end
                            // times and cycle time, so the TimeTrack describes timing alone.
                            timeLine.AddDataElement(new DataElement(new List<Variable>(), element.Target, element.TargetStartTime, element.TargetEndTime, element.CycleTime));
                        }
                        this.SetTimeTrackVisibility(timeLine);
                        containerTimeLine.AddTrack(timeLine);
                    }
                }
            }

            // Whatever was neither matched exactly nor reused is obsolete and is removed with its
            // contents.
            foreach (var timeTrack in TimeTracks)
            {
                this.RemoveTrackRecursive(timeTrack);
            }
        }

        /// <summary>
        /// Lookup by the name UpdateTimeTracks gives the container comes first. The fallback uses
        /// All, which is also true for a container with no sub-tracks, so an empty container can be
        /// returned.
        /// </summary>
        private ContainerTrack FindTimeLineContainer()
        {
            var container = this.SubTracks.OfType<ContainerTrack>().FirstOrDefault(x => x.Name == "TimeLines");
            if (container == null)
            {
                container = this.SubTracks.OfType<ContainerTrack>().FirstOrDefault(x => x.SubTracks.All(t => t is TimeTrack));
            }
            return container;
        }

        /// <summary>
        /// Index-by-index comparison up to the shorter length. A shared Target scores 1, plus 1
        /// each for equal TrackStartPosition, TargetStartTime and TargetEndTime, so each index adds
        /// 0 to 4. Example: index 0 matches on target, position and start but not end (3), and
        /// index 1 has a different target (0), giving 3.
        /// </summary>
        private int CompareTo(IEnumerable<DataElement> timeLine, TimeTrack timeTrack)
        {
            int similarity = 0;
            var array = timeLine.ToArray();
            for (int i = 0; i < array.Length && i < timeTrack.DataElements.Count; i++)
            {
                if (array[i].Target == timeTrack.DataElements[i].Target)
                {
                    similarity++;
                    if (array[i].TrackStartPosition == timeTrack.DataElements[i].TrackStartPosition)
                        similarity++;
                    if (array[i].TargetStartTime == timeTrack.DataElements[i].TargetStartTime)
                        similarity++;
                    if (array[i].TargetEndTime == timeTrack.DataElements[i].TargetEndTime)
                        similarity++;
                }
            }
            return similarity;
        }

        /// <summary>
        /// Resizes and overwrites the TimeTrack to the new time line. Surplus elements are removed
        /// one at a time, each time the one with the largest TrackStartPosition. Example: three
        /// elements at positions 0, 100 and 200 updated with two entries lose the one at 200.
        /// </summary>
        private void UpdateTimeTrackElements(TimeTrack timeTrack, IEnumerable<DataElement> update)
        {
            var array = update.ToArray();
            if (array.Length < timeTrack.DataElements.Count)
            {
                for (int i = timeTrack.DataElements.Count - array.Length; i > 0; i--)
                {
                    var remove = timeTrack.DataElements.Aggregate((x, y) => x.TrackStartPosition > y.TrackStartPosition ? x : y);
                    timeTrack.RemoveDataElement(remove);
                }
            }
            // Elements are matched by index, not by position. TrackStartPosition is not copied
            // onto reused elements, and extra entries are appended as new variable-free elements.
            for (int i = 0; i < array.Length; i++)
            {
                if (timeTrack.DataElements.Count > i)
                {
                    timeTrack.DataElements[i].Target = array[i].Target;
                    timeTrack.DataElements[i].TargetStartTime = array[i].TargetStartTime;
                    timeTrack.DataElements[i].TargetEndTime = array[i].TargetEndTime;
                    timeTrack.DataElements[i].CycleTime = array[i].CycleTime;
                    
                }
                else
                    timeTrack.AddDataElement(new DataElement(new List<Variable>(), array[i].Target, array[i].TargetStartTime, array[i].TargetEndTime, array[i].CycleTime));
            }
        }

        /// <summary>
        /// Anything other than VisibleTracks hides the track and removes it from the editor.
        /// </summary>
        private void SetTimeTrackVisibility(BaseTrack track)
        {
            if (this.SourceTimesBehaviour == TimeTrackCreation.VisibleTracks)
            {
                track.Hidden = false;
                track.EditorVisible = true;
            }
            else
            {
                track.Hidden = true;
                track.EditorVisible = false;
            }
        }

        private void UpdateMarkerString()
        {
            foreach (var marker in this.Markers)
            {
                this.UpdateMarkerString(marker);
            }
        }

        /// <summary>
        /// Converts the sample position to a time stamp. Example: StartTime S, Position 250 and
        /// CycleTime 10000 give S + 2,500,000, which is then formatted as hours, minutes, seconds
        /// and fraction.
        /// </summary>
        private void UpdateMarkerString(TrackMarker marker)
        {
            long time = this.StartTime + marker.Position * this.CycleTime;
            marker.PositionString = TimeNDateConversions.DateToHMSF(time);
        }

        /// <summary>
        /// Resolves missing Target references from ProjectSources, first by the source Guid and
        /// then by ClonedId, and recurses through all sub-tracks. Elements whose id matches neither
        /// keep a null Target, and elements that already have a Target are left untouched.
        /// </summary>
        private void UpdateTargets(BaseTrack track)
        {
            foreach(var element in track.DataElements)
            {
                if (element.Target == null && element.TargetId != Guid.Empty)
                {
                    var source = this.ProjectSources.Sources.FirstOrDefault(x => x.Guid == element.TargetId);
                    if (source != null)
                    {
                        element.Target = source;
                    }
                    else
                    {
                        source = this.ProjectSources.Sources.FirstOrDefault(x => x.ClonedId == element.TargetId);
                        if (source != null)
                        {
                            element.Target = source;
                        }
                    }
                } 
            }
            foreach(var sub in track.SubTracks)
            {
                this.UpdateTargets(sub);
            }
        }

        /// <summary>
        /// Draws colors from the marker palette until one has an ARGB value not used by any current
        /// marker; usedcolors is re-evaluated on each check. After 300 further draws it stops and
        /// returns Orange.
        /// </summary>
        private C GetFreeMarkerColor()
        {
            var usedcolors = this.Markers.Select(x => x.MarkerColor);
            var newColor = this._chartColors.MarkerColors.GetColor();
            int i = 0;
            while (usedcolors.Any(x => x.ToArgb() == newColor.ToArgb()))
            {
                if (i == 300) { newColor = C.Orange; break; }
                newColor = this._chartColors.MarkerColors.GetColor();
                i++;
            }
            return newColor;
        }

        /// <summary>
        /// Puts the new track after every existing sub-track and then moves the time-line container
        /// one step further so it stays last. Example: highest order 4 gives the track 5 and the
        /// container 6. Called before the track joins SubTracks, so its own order is not counted.
        /// </summary>
        private void SetTrackOrderOnDrop(BaseTrack track)
        {
            var timeLineContainer = this.FindTimeLineContainer();
            track.TrackOrder = this.SubTracks.Select(x => x.TrackOrder).DefaultIfEmpty(0).Max() + 1;
            if (timeLineContainer != null)
                timeLineContainer.TrackOrder = track.TrackOrder + 1;
        }

        /// <summary>
        /// Adds the dropped symbols directly under the editor.
        /// </summary>
        public void AddTrack(SymbolInfoCollection symbols, bool combine)
        {
            this.AddTrack(symbols, combine, this);
        }

        public void AddTrack(SymbolInfoCollection symbols, bool combine, TrackContainer parent)
        {
            // A single image-typed symbol is rejected with a warning before any state changes.
            if (symbols.Count == 1 && DataTypeConverter.IsImage(symbols[0].TypeInfo.ScopeType))
            {
                RaiseMessage(String.Format("{0} - Image types are currently not supported as track data type.", symbols[0].Name), MessageEventArgs.MessageType.Warning);
                return;
            }
            
            // Holding SubTracksChanging true defers time-track updates and reordering. Setting it
            // false at the end triggers OnSubTracksChangingChanged, which rebuilds the time tracks
            // once.
            this.SubTracksChanging = true;
            
            // Tracks are built only when SymbolsCombinable returns false; otherwise the method
            // just toggles SubTracksChanging.
            if (!this.SymbolsCombinable(symbols))
            {
                if(combine)
                {
                    // With combine set, one MultiTrack per TargetDefinition is created, so symbols
                    // from different targets never share a track.
                    foreach(var group in symbols.GroupBy(x => x.TargetDefinition))
                    {
                        SymbolInfoCollection combine2 = new SymbolInfoCollection(group.ToList());
                        MultiTrack track = new MultiTrack(TrackEditorHelper.ParseVariables(combine2, true), TrackEditorHelper.FindParentName(symbols));
                        track.ExportAs = MultiExport.Struct;
                        this.SetTrackOrderOnDrop(track);
                        parent.AddTrack(track);
                        track.AddDataElement(combine2, combine);
                    }
                }
                else
                {
                    ContainerTrack track = new ContainerTrack(TrackEditorHelper.FindParentName(symbols), ContainerTypes.Struct);
                    // Initializing stays true while the container is filled and is reset in
                    // finally even if adding fails.
                    try
                    {
                        track.Initializing = true;
                        this.SetTrackOrderOnDrop(track);
                        parent.AddTrack(track);
                        track.AddDataElement(symbols, combine);
                    }
                    finally
                    {
                        track.Initializing = false;
                    }
                }
            }
            this.SubTracksChanging = false;
        }

        /// <summary>
        /// Moves an existing track into the editor. Container and multi tracks are re-added as they
        /// are; other tracks are wrapped in a new container.
        /// </summary>
        public void AddExisting(BaseTrack track)
        {
            this.SubTracksChanging = true;
            if (track is ContainerTrack || track is MultiTrack)
            {
                // Delete detaches the track from its current parent before it is re-added, so it
                // is not owned by two parents.
                track.Delete();
                this.SetTrackOrderOnDrop(track);
                this.AddTrack(track);
            }
            else
            {
                track.Delete();
                // The container is named from the first variable of the first data element, or the
                // track name when there is none.
                ContainerTrack container = new ContainerTrack(TrackEditorHelper.FindParentName(new string[] { track?.DataElements?.FirstOrDefault()?.Variables?.FirstOrDefault()?.Name ?? track.Name }), ContainerTypes.Struct);
                try
                {
                    container.Initializing = true;
                    this.SetTrackOrderOnDrop(container);
                    this.AddTrack(container);
                    container.AddTrack(track);
                }
                finally
                {
                    container.Initializing = false;
                }
            }
            // Re-resolves data element targets against the sources the track can reach in its new
            // place.
            track.UpdateTargets();
            this.SubTracksChanging = false;
        }

        /// <summary>
        /// Builds a track around a loose data element: a MultiTrack when it holds several variables
        /// or a container variable, otherwise a SingleTrack inside a new container.
        /// </summary>
        public void AddExisting(DataElement element)
        {
            this.SubTracksChanging = true;
            
                string name;
            name = TrackEditorHelper.FindParentName(element);
            if (element.Variables.Count > 1 || element.Variables.Any(x=> x is ContainerVariable))
            {
                // Variables are cloned so the new track does not share Variable instances with the
                // element's previous owner.
                var track = new MultiTrack(element.Variables.Select(x=>x.Clone() as Variable), name);
                this.SetTrackOrderOnDrop(track);
                track.AddDataElement(element);
                track.UpdateTargets();
                // Here the track is fully set up before AddTrack, unlike the container branch,
                // which adds the empty container first and fills it afterwards.
                this.AddTrack(track);
            }
            else
            {
                ContainerTrack container = new ContainerTrack(name, ContainerTypes.Struct);
                try
                {
                    container.Initializing = true;
                    this.SetTrackOrderOnDrop(container);
                    this.AddTrack(container);
                    // Named by the first variable's ShortName, or the element name when there are
                    // no variables.
                    SingleTrack track = new SingleTrack(element.Variables?.FirstOrDefault()?.ShortName ?? element.Name);
                    track.AddDataElement(element);
                    container.AddTrack(track);
                    track.UpdateTargets();
                }
                finally
                {
                    container.Initializing = false;
                }
            }

            this.SubTracksChanging = false;
        }

        /// <summary>
        /// Registers a marker: assigns a free color if none is set, sets its time string and
        /// MaxPosition, subscribes to its events, and recomputes CanMarkerCut.
        /// </summary>
        public void AddMarker(TrackMarker marker)
        {
            // Cut markers are dropped silently unless the DataTrackEditor feature validates.
            if (marker is CutTrackMarker && !ScopeProjectBase.TryValidateFeature(Features.DataTrackEditor))
                return;
            if (marker.MarkerColor.IsEmpty)
                marker.MarkerColor = this.GetFreeMarkerColor();
            if (marker is CutTrackMarker cut)
            {
                var cuts = this.Markers.OfType<CutTrackMarker>();
                // At most two cut markers are kept. With two or more already present, the one
                // closest to the new cut is removed first. Example: cuts at 100 and 400 and a new
                // cut at 350 remove 400 (distance 50 against 250). On equal distance the later one
                // is removed.
                if (cuts.Count() > 1)
                {
                    var removecut = cuts.Aggregate((x, y) => Math.Abs(x.Position - cut.Position) < Math.Abs(y.Position - cut.Position) ? x : y);
                    this.RemoveMarker(removecut);
                }
            }
            this.UpdateMarkerString(marker);
            marker.MaxPosition = this.MaxSampleCount;
            marker.RemoveFromParent += this.Marker_RemoveFromParent;
            marker.UpdatePositionString += this.Marker_UpdatePositionString;
            this._markers.Add(marker);
            // Counts after the add, so the flag is true exactly when two cut markers remain.
            this.CanMarkerCut = this._markers.OfType<CutTrackMarker>().Count() == 2 ? true : false;
        }
        /// <summary>
        /// Markers not in the list are ignored, so calling it twice is harmless.
        /// </summary>
        public void RemoveMarker(TrackMarker marker)
        {
            if (this._markers.Contains(marker))
            {
                marker.RemoveFromParent -= this.Marker_RemoveFromParent;
                marker.UpdatePositionString -= this.Marker_UpdatePositionString;
                this._markers.Remove(marker);
                this.CanMarkerCut = this._markers.OfType<CutTrackMarker>().Count() == 2 ? true : false;
            }
        }
        /// <summary>
        /// Requires exactly two cut markers; otherwise nothing happens.
        /// </summary>
        public void CutMarker(bool onlyVisible)
        {
            var markers = this.Markers.OfType<CutTrackMarker>().ToArray();
            if (markers.Length == 2)
            {
                // The range runs from the lower to the higher cut position regardless of insertion
                // order. When onlyVisible is false, Delete already removes both cut markers
                // because they lie on the inclusive range ends, and the RemoveMarker calls below
                // are then ignored.
                this.Delete(Math.Min(markers[0].Position, markers[1].Position), Math.Max(markers[0].Position, markers[1].Position), onlyVisible);
                foreach (var marker in markers)
                    this.RemoveMarker(marker);
            }
        }
        
        public void DeleteSelection()
        {
            this.Delete(this.SelectionStart, this.SelectionEnd, false);
            // Collapsing the end onto the start passes through the selection hooks. Example: a
            // selection of 100 to 300 becomes 90 to 100, because OnBeforeSelectionEndChanged pulls
            // the start back by the minimum width.
            this.SelectionEnd = this.SelectionStart;
        }

        public void DeleteSelection(bool onlyVisible)
        {
            this.Delete(this.SelectionStart, this.SelectionEnd, onlyVisible);
            this.SelectionEnd = this.SelectionStart;
        }

        /// <summary>
        /// Keeps only the selected samples, then selects everything that is left.
        /// </summary>
        public void DeleteAllExceptSelection(bool onlyVisible)
        {
            // The tail is deleted before the head. Deleting the head first would shift indices,
            // and SelectionEnd would no longer point at the same sample.
            this.Delete(this.SelectionEnd, this.MaxSampleCount, onlyVisible);
            this.Delete(0, this.SelectionStart, onlyVisible);
            this.SelectionStart = 0;
            this.SelectionEnd = this.MaxSampleCount;
        }

        /// <summary>
        /// Removes the samples between MinSampleCount and MaxSampleCount.
        /// </summary>
        public void DeleteEndDiff(bool onlyVisible)
        {
            this.Delete(this.MinSampleCount, this.MaxSampleCount, onlyVisible);
        }

        /// <summary>
        /// Exports a clone, so later edits to this editor do not affect the running job. Struct
        /// names are deduplicated on the clone only, the job is listed in Exports, and its task is
        /// started before it is returned.
        /// </summary>
        public ExportJob Export(SinkConfiguration sink)
        {
            var clone = this.Clone() as TrackEditor;
            clone.DistinctStructNames();
            ExportJob job = new ExportJob(clone, sink);
            this._exports.Add(job);
            job.ExportTask.Start();
            return job;
        }

        /// <summary>
        /// One dictionary is shared across all sub-tracks so names are made distinct across the
        /// whole editor, not per track.
        /// </summary>
        public void DistinctStructNames()
        {
            var list = new Dictionary<string, IEnumerable<Variable>>();
            foreach (var track in this.SubTracks)
                track.DistinctStructNames(ref list);
        }

        /// <summary>
        /// The message starts with a fixed header that tracks extend with reasons. Every sub-track
        /// is checked even after a failure so all reasons are collected; an editor with no
        /// sub-tracks fails at once.
        /// </summary>
        public bool CheckExportPossible(out string message)
        {
            bool result = true;
            message = "Export can not be started.";

            if (this.SubTracks.Count == 0)
            {
                message += Environment.NewLine + "The track editor does not contain any tracks.";
                return false;
            }

            foreach (var track in this.SubTracks)
            {
                if (!track.CheckExportPossible(ref message, ""))
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns the first container that is not the time-line container, or null when none
        /// exists.
        /// </summary>
        public ContainerTrack FindFirstContainer()
        {
            var ContainerTimeLine = this.FindTimeLineContainer();
            
            foreach (var track in this.SubTracks.OfType<ContainerTrack>())
            {
                if (track != ContainerTimeLine)
                    return track;
            }
            return null;
        }

        /// <summary>
        /// EndTime is recomputed before the base raises its own notifications.
        /// </summary>
        protected internal override void OnMinSampleCountChanged()
        {
            this.SetEndTime();
            base.OnMinSampleCountChanged();
        }

        /// <summary>
        /// Sets the one-shot flag only on the first growth from zero samples and not while loading
        /// XML, where a stored selection must be kept.
        /// </summary>
        protected internal override void OnBeforeMaxSampleCountChanged()
        {
            if (this.MaxSampleCount == 0 && !this.onReadXML)
                this._setSelection = true;
            base.OnBeforeMaxSampleCountChanged();
        }

        /// <summary>
        /// Updates MaxEndTime, widens an empty selection after the first data arrives, clamps
        /// SelectionEnd to the new count, and tells every marker its new upper limit.
        /// </summary>
        protected internal override void OnMaxSampleCountChanged()
        {
            this.SetMaxEndTime();
            // Example: start and end both 0 with 1000 new samples give an end of 10. With only 5
            // samples the start would move to -10, which the start validator clamps back to 0.
            if (this._setSelection)
            {
                this._setSelection = false;
                if (this.SelectionEnd == this.SelectionStart)
                {
                    if (this.SelectionEnd + this._minSelectionWidth < this.MaxSampleCount)
                        this.SelectionEnd += this._minSelectionWidth ;
                    else
                        this.SelectionStart -= this._minSelectionWidth;
                }
            }
            // Shrinking data pulls the end back, and OnBeforeSelectionEndChanged may then move the
            // start as well.
            if (this.SelectionEnd > this.MaxSampleCount)
                this.SelectionEnd = this.MaxSampleCount;
            
            foreach (var marker in this.Markers)
                marker.MaxPosition = this.MaxSampleCount;
            
            base.OnMaxSampleCountChanged();
        }


        /// <summary>
        /// Every data change is followed by a time-track reconciliation, subject to the guards in
        /// UpdateTimeTracks.
        /// </summary>
        protected override void RaiseDataChanged()
        {
            base.RaiseDataChanged();
            UpdateTimeTracks();
        }

        /// <summary>
        /// Data changes reported by child tracks also trigger reconciliation.
        /// </summary>
        protected override void Track_DataChanged(object sender, EventArgs e)
        {
            base.Track_DataChanged(sender, e);
            this.UpdateTimeTracks();
        }

        /// <summary>
        /// Finds the container by the all-TimeTrack rule, not by name, then lets the base remove
        /// its own time tracks.
        /// </summary>
        internal override void RemoveTimeTracks() 
        {
            var container = this.SubTracks.OfType<ContainerTrack>().FirstOrDefault(x => x.SubTracks.All(t => t is TimeTrack));
            if (container != null)
            {
                this.RemoveTrack(container);
            }
            base.RemoveTimeTracks();
        }

        /// <summary>
        /// Applies visibility to the time-line container found by the all-TimeTrack rule before the
        /// base handles its own time tracks.
        /// </summary>
        internal override void TimeTracksVisible(bool visible)
        {
            var container = this.SubTracks.OfType<ContainerTrack>().FirstOrDefault(x => x.SubTracks.All(t => t is TimeTrack));
            if (container != null)
            {
                container.Hidden = !visible;
                container.EditorVisible = visible;
            }
            base.TimeTracksVisible(visible);
        }

        /// <summary>
        /// Any reorder request from a child renumbers the whole editor from 0.
        /// </summary>
        internal override void Track_ReOrder(object sender, ReOrderEventArgs e)
        {
            int order = 0;
            this.SetTrackOrder(ref order);
        }

        internal override void StartReOrder()
        {
            int order = 0;
            this.SetTrackOrder(ref order);
        }

        /// <summary>
        /// Ignored while SubTracksChanging is true, so batch additions do not renumber halfway;
        /// ReOrdered follows each renumbering.
        /// </summary>
        internal override void SetTrackOrder(ref int orderPosition)
        {
            if (!this.SubTracksChanging)
            {
                base.SetTrackOrder(ref orderPosition);
                this.ReOrdered?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ending a batch (SubTracksChanging back to false) triggers the time-track rebuild that
        /// was skipped during it.
        /// </summary>
        protected override void OnSubTracksChangingChanged()
        {
            base.OnSubTracksChangingChanged();
            if (!this.SubTracksChanging)
                this.UpdateTimeTracks();
        }

        /// <summary>
        /// Answers source lookups from child tracks through ProjectSources, filling in the source
        /// and its start and end times.
        /// </summary>
        internal override void Track_FindSource(object sender, FindSourceEventArgs e)
        {
            e.SourceFound = this.ProjectSources.GetSource(e.TargetInfo, out Source s, out long start, out long end);
            e.Source = s;
            e.StartTime = start;
            e.EndTime = end;
        }

        /// <summary>
        /// The editor accepts any track type as a child.
        /// </summary>
        public override bool Compatible(BaseTrack track)
        {
            return true;
        }

        /// <summary>
        /// UpdateTrack runs only for tracks not yet among the sub-tracks, so re-adding a present
        /// track does not register its inputs twice.
        /// </summary>
        public override void AddTrack(BaseTrack track)
        {
            if (!this.SubTracks.Contains(track))
                this.UpdateTrack(track);
            base.AddTrack(track);
        }

        /// <summary>
        /// Covers tracks added further down the tree, which the editor learns about through the
        /// child event.
        /// </summary>
        protected override void Track_TrackAdded(object sender, BaseTrack e)
        {
            base.Track_TrackAdded(sender, e);
            this.UpdateTrack(e);
        }

        /// <summary>
        /// Applies channel colors, resolves targets recursively and registers the track's inputs,
        /// recreating InputSource if it is null.
        /// </summary>
        private void UpdateTrack(BaseTrack track)
        {
            track.SetGraphColors(this._chartColors.ChannelColors);
            this.UpdateTargets(track);
            if (this.InputSource == null)
                this.InputSource = new TrackEditorInputSource(this);
            this.InputSource.AddInputsOfTrack(track);
        }

        /// <summary>
        /// Inputs are unregistered only for direct sub-tracks and before the base removal runs.
        /// </summary>
        public override void RemoveTrack(BaseTrack track)
        {
            if (this.SubTracks.Contains(track))
            {
                if (this.InputSource == null)
                    this.InputSource = new TrackEditorInputSource(this);
                this.InputSource.RemoveInputsOfTrack(track);
            }
            base.RemoveTrack(track);
        }

        /// <summary>
        /// Tracks removed deeper in the tree are unregistered through the child event.
        /// </summary>
        protected override void Track_TrackRemoved(object sender, BaseTrack e)
        {
            base.Track_TrackRemoved(sender, e);
            if (this.InputSource == null)
                this.InputSource = new TrackEditorInputSource(this);
            this.InputSource.RemoveInputsOfTrack(e);
        }

        /// <summary>
        /// Reapplies time-track visibility after loading. NoTracks has no branch here, so loaded
        /// time tracks are not removed at this point.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            base.ReadXml(reader);
            if (this.SourceTimesBehaviour == TimeTrackCreation.InvisibleTracks)
                this.TimeTracksVisible(false);
            else if (this.SourceTimesBehaviour == TimeTrackCreation.VisibleTracks)
                this.TimeTracksVisible(true);
        }

        /// <summary>
        /// Markers go through AddMarker and a SourcesContainer replaces ProjectSources; every other
        /// member goes to the base.
        /// </summary>
        public override void AddMember(MeasurementMemberBase add)
        {
            if (add is TrackMarker marker)
                this.AddMarker(marker);
            else if (add is SourcesContainer sources)
                this.ProjectSources = sources;
            else
                base.AddMember(add);
        }

        /// <summary>
        /// Membership also covers the editor itself and its export jobs, which the base does not
        /// track.
        /// </summary>
        public override bool Contains(MeasurementMemberBase member, bool recursive = false)
        {
            bool ret = member == this;
            if (!ret)
                ret = Exports.Any(x => (object)x == member);
            if (!ret)
                return base.Contains(member, recursive);
            return ret;
        }

        /// <summary>
        /// ProjectSources is placed first, ahead of the base members, and the markers follow at the
        /// end.
        /// </summary>
        protected override IEnumerable<MeasurementMemberBase> GetAdditionalSubMember()
        {
            List<MeasurementMemberBase> additional = new List<MeasurementMemberBase>(base.GetAdditionalSubMember());
            additional.AddRange(this.Markers);
            additional.Insert(0, this.ProjectSources);
            return additional;
        }

        /// <summary>
        /// Does nothing unless the DataTrackEditor feature validates. Time-track updates are
        /// suppressed during the base deletion and reconciled once at the end.
        /// </summary>
        public override void Delete(long from, long to, bool onlyVisible)
        {
            if (ScopeProjectBase.TryValidateFeature(Features.DataTrackEditor))
            {
                this.SuppressTimeTrackUpdate = true;
                if (!onlyVisible)
                {
                    foreach (var marker in this.Markers.ToArray())
                    {
                        // Markers on the deleted range, ends included, are removed. Markers after
                        // it shift left by to - from. Example: deleting 100 to 200 removes a
                        // marker at 150 and moves one at 250 to 150.
                        if (marker.Position >= from && marker.Position <= to)
                            this.RemoveMarker(marker);
                        if (marker.Position > to)
                            marker.Position -= to - from;
                    }
                }
                base.Delete(from, to, onlyVisible);
                this.SuppressTimeTrackUpdate = false;
                this.UpdateTimeTracks();
            }
        }

        /// <summary>
        /// Hides inherited properties that have no meaning for the editor in property grids.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            this.SetBrowsable(false, "Title", "DisplayColor", "Level", "MinSampleCount", "SampleCount", "TrackOrder");
        }

        /// <summary>
        /// ProjectSources is replaced with a clone before base._SetCopy, so tracks added through
        /// AddTrack during the base copy resolve their targets against the cloned sources.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            if (org is TrackEditor editor)
                this.ProjectSources = editor.ProjectSources.Clone() as SourcesContainer;
            base._SetCopy(org);
            if (org is TrackEditor org_te)
            {
                // Values are copied through the undoable setters, so their validation and side
                // effects run and undo commands are appended. CycleTime comes before
                // StartTime-based values so derived end times use the copied cycle.
                this.CycleTime = org_te.CycleTime;
                this.SourceTimesBehaviour = org_te.SourceTimesBehaviour;
                this.TrackViewDetail = org_te.TrackViewDetail;
                // SelectionEnd is set before SelectionStart; each passes through its clamping
                // hooks against the current MaxSampleCount.
                this.SelectionEnd = org_te.SelectionEnd;
                this.SelectionStart = org_te.SelectionStart;
                this.StartTime = org_te.StartTime;
                this.ScaleOnZoom = org_te.ScaleOnZoom;
                // Markers are cloned and registered through AddMarker, which subscribes this
                // editor to the clones' events.
                foreach (var marker in org_te.Markers)
                    this.AddMarker(marker.Clone() as TrackMarker);
            }
        }

        /// <summary>
        /// A track update request from the base is followed by time-track reconciliation.
        /// </summary>
        protected override void RaiseUpdateTracks()
        {
            base.RaiseUpdateTracks();
            this.UpdateTimeTracks();
        }

        /// <summary>
        /// Seeds the time line from added sources. Only additions are handled; removals and resets
        /// change nothing.
        /// </summary>
        private void TrackProject_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (var source in e.NewItems.OfType<Source>())
                {
                    // Applies only while StartTime is 0. Once a nonzero StartTime is taken from
                    // one source, later sources are ignored, and CycleTime still goes through its
                    // own validation.
                    if (this.StartTime == 0)
                    {
                        this.StartTime = source.StartTime;
                        this.CycleTime = source.CycleTime;
                    }
                }
            }
        }

        /// <summary>
        /// Lets a marker ask to be removed; it goes through RemoveMarker so its event subscriptions
        /// are dropped.
        /// </summary>
        private void Marker_RemoveFromParent(object sender, EventArgs e)
        {
            if (sender is TrackMarker marker)
            {
                this.RemoveMarker(marker);
            }
        }

        /// <summary>
        /// Refreshes the time string when a marker reports a position change.
        /// </summary>
        private void Marker_UpdatePositionString(object sender, EventArgs e)
        {
            if (sender is TrackMarker marker)
            {
                this.UpdateMarkerString(marker);
            }
        }
    }
}
