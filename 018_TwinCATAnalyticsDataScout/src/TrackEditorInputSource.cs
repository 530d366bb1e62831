/*
 * Feeds chart data for the tracks of a TrackEditor project into DataScout inputs and keeps the
 * displayed time range in step with the project's selection. Project events and track refresh
 * requests put tracks into a shared pending list under a lock and arm a one-shot 100 ms timer.
 * Each timer tick cancels the previous run's token and starts UpdateSelectedData. That run drains
 * the list, groups tracks whose data elements share time lines, fetches each group's variables
 * once and caches the samples into every track that asked for them. A single-slot semaphore lets
 * only one such run, or one UpdateMarkerData lookup at a marker position, proceed at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.Analytics.DataScout
{
    public class TrackEditorInputSource
        : DataScoutInputSource
    {
        /// <summary>
        /// Token source of the run started by the latest timer tick; the next tick cancels it
        /// before replacing it, so an older run stops at its next cancellation check.
        /// </summary>
        private CancellationTokenSource _updateDataCancel;

        /// <summary>
        /// One-shot debounce timer: created disarmed, and each StartUpdateData call resets its due
        /// time to 100 ms, so a burst of requests yields a single run.
        /// </summary>
        private Timer _updateTimer;

        /// <summary>
        /// True only while Zoom or ZoomOutMax write the selection, telling the selection handlers
        /// not to queue a reload for a change the chart itself made.
        /// </summary>
        private bool _updateFromChart;

        /// <summary>
        /// Initial and maximum count of one, so UpdateSelectedData and UpdateMarkerData never
        /// overlap; a timer run waits here until the run it cancelled has released.
        /// </summary>
        private SemaphoreSlim _updateSemaphore;

        /// <summary>
        /// Tracks waiting for a reload, each at most once; read and written only under
        /// _requiresUpdateLock.
        /// </summary>
        private List<BaseTrack> _requiresUpdate;

        private object _requiresUpdateLock;

        private TrackEditor _project;
        #region Constructors
        public TrackEditorInputSource(TrackEditor project)
        {
            _updateSemaphore = new SemaphoreSlim(1, 1);
            _requiresUpdateLock = new object();
            _requiresUpdate = new List<BaseTrack>();
            _updateTimer = new Timer(UpdateTimer_Ellapsed, null, Timeout.Infinite, Timeout.Infinite);
            // Goes through the setter so the project's events are hooked and start time, end time
            // and marks are taken from it.
            Project = project;
        }
        #endregion Constructors

        #region Properties
        [XmlIgnore]
        public TrackEditor Project
        {
            get => _project;
            // Private, so only the constructor sets it; handlers move from the old project to the
            // new one only when the reference actually changes.
            private set
            {
                if (_project != value)
                {
                    OnBeforeProjectChanged();

                    _project = value;

                    OnProjectChanged();
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanging and detaches every handler from the outgoing project so it no
        /// longer drives this source; a null old project is skipped.
        /// </summary>
        private void OnBeforeProjectChanged()
        {
            RaisePropertyChanging(nameof(Project));
            if (_project != null)
            {
                _project.StartTimeChanged -= Project_StartTimeChanged;
                _project.MaxEndTimeChanged -= Project_MaxEndTimeChanged;
                _project.SelectionStartChanged -= Project_SelectionStartChanged;
                _project.SelectionEndChanged -= Project_SelectionEndChanged;
                _project.CycleTimeChanged -= Project_CycleTimeChanged;
            }
        }

        /// <summary>
        /// Attaches the same five handlers removed above, then copies the project's start time and
        /// maximum end time and recomputes ShowMarks; with a null project only PropertyChanged is
        /// raised.
        /// </summary>
        private void OnProjectChanged()
        {
            if(_project != null)
            {
                _project.SelectionStartChanged += Project_SelectionStartChanged;
                _project.SelectionEndChanged += Project_SelectionEndChanged;
                _project.StartTimeChanged += Project_StartTimeChanged;
                _project.MaxEndTimeChanged += Project_MaxEndTimeChanged;
                _project.CycleTimeChanged += Project_CycleTimeChanged;
                StartTime = _project.StartTime;
                EndTime = _project.MaxEndTime;
                UpdateMarks();
            }
            RaisePropertyChanged(nameof(Project));
        }

        private bool _showMarks;
        public bool ShowMarks
        {
            get => _showMarks;
            set
            {
                if(_showMarks != value)
                {
                    _showMarks = value;
                    OnShowMarksChanged();
                }
            }
        }

        /// <summary>
        /// Pushes the new value to every current input; inputs added later get it in AddInput.
        /// </summary>
        private void OnShowMarksChanged()
        {
            RaisePropertyChanged(nameof(ShowMarks));
            foreach(IDataScoutInput input in Inputs)
            {
                input.ShowMarks = ShowMarks;
            }
        }
        #endregion Properties

        #region Private methods
        /// <summary>
        /// Queues a track once; the timer is armed only when the track was not already queued and
        /// startTimer is set, so a duplicate request adds nothing.
        /// </summary>
        protected void AddInputToUpdate(BaseTrack add, bool startTimer)
        {
            lock (_requiresUpdateLock)
            {
                if(!_requiresUpdate.Contains(add))
                {
                    _requiresUpdate.Add(add);

                    if(startTimer)
                    {
                        StartUpdateData();
                    }
                }
            }
        }

        /// <summary>
        /// Like AddInputToUpdate but also walks SubTracks at every depth; the recursive calls take
        /// the lock again, which a Monitor allows on the same thread. Sub-tracks are visited even
        /// when their parent was already queued.
        /// </summary>
        protected void AddInputToUpdateRecursive(BaseTrack add, bool startTimer)
        {
            lock (_requiresUpdateLock)
            {
                if (!_requiresUpdate.Contains(add))
                {
                    _requiresUpdate.Add(add);

                    if (startTimer)
                    {
                        StartUpdateData();
                    }
                }
                foreach(BaseTrack track in add.SubTracks)
                {
                    AddInputToUpdateRecursive(track, startTimer);
                }
            }
        }

        /// <summary>
        /// Unqueues a track; a track not in the list is left alone.
        /// </summary>
        protected void RemoveInputToUpdate(BaseTrack remove)
        {
            lock(_requiresUpdateLock)
            {
                if(_requiresUpdate.Contains(remove))
                {
                    _requiresUpdate.Remove(remove);
                }
            }
        }

        /// <summary>
        /// Queues every track under the project while holding the lock for the whole walk, so a
        /// running update cannot take a half-filled list.
        /// </summary>
        protected void AddAllInputsToUpdate()
        {
            lock (_requiresUpdateLock)
            {
                AddAllInputsToUpdate(this.Project);
            }
        }

        /// <summary>
        /// Adds each sub-track of the container, skipping ones already queued, and descends only
        /// into sub-tracks that are TrackContainers; the container itself is not added. The
        /// parameterless overload calls it under _requiresUpdateLock.
        /// </summary>
        protected void AddAllInputsToUpdate(TrackContainer container)
        {
            foreach(BaseTrack track in container.SubTracks)
            {
                if (!_requiresUpdate.Contains(track))
                {
                    _requiresUpdate.Add(track);
                }

                if(track is TrackContainer subContainer)
                {
                    AddAllInputsToUpdate(subContainer);
                }
            }
        }

        /// <summary>
        /// Change restarts the countdown on each call: three requests 30 ms apart fire once, 100 ms
        /// after the last.
        /// </summary>
        private void  StartUpdateData()
        {
            _updateTimer.Change(100, Timeout.Infinite);
        }

        /// <summary>
        /// Drains the pending list, then loads tracks group by group: each group's shared variables
        /// are fetched once per data element and the samples are cached into the tracks. Failures,
        /// including cancellation while waiting for the semaphore, end up as an exception message
        /// instead of propagating.
        /// </summary>
        private async Task UpdateSelectedData(CancellationToken token)
        {
            try
            {
                await _updateSemaphore.WaitAsync(token);
                try
                {
                    List<BaseTrack> updates = new List<BaseTrack>();

                    lock (_requiresUpdateLock)
                    {
                        // ToList copies first because RemoveInputToUpdate removes from the list
                        // being iterated, which would otherwise make the foreach throw; the nested
                        // lock is reentrant.
                        foreach (BaseTrack input in _requiresUpdate.ToList())
                        {
                            updates.Add(input);

                            RemoveInputToUpdate(input);
                        }
                    }

                    while (updates.Count > 0)
                    {
                        List<BaseTrack> sameInputs = new List<BaseTrack>();

                        // Takes the next track as the group leader; a track with no data elements
                        // is dropped without loading.
                        BaseTrack t = updates.First();
                        updates.Remove(t);
                        if (t.DataElements.Count > 0)
                        {
                            sameInputs.Add(t);
                            foreach (BaseTrack track in updates)
                            {
                                // A track joins the leader's group when it has the same number of
                                // data elements and every leader element finds one with
                                // SameTimeLine in it; check stays true only if no element fails.
                                if (track.DataElements.Count == t.DataElements.Count)
                                {
                                    bool check = false;

                                    foreach (DataElement element in t.DataElements)
                                    {
                                        if (track.DataElements.Any(x => x.SameTimeLine(element)))
                                        {
                                            check = true;
                                        }
                                        else
                                        {
                                            check = false;
                                            break;
                                        }
                                    }
                                    if (check)
                                    {
                                        sameInputs.Add(track);
                                    }
                                }
                            }

                            // Builds one VariableContainer per leader element, merging the
                            // variables from the matching element of each group member so each
                            // variable name is requested once.
                            Dictionary<DataElement, VariableContainer> elements = new Dictionary<DataElement, VariableContainer>();
                            foreach (DataElement element in t.DataElements)
                            {
                                VariableContainer container = new VariableContainer();
                                foreach (BaseTrack track in sameInputs)
                                {
                                    // Members are matched to the leader element by
                                    // TrackStartPosition; First throws if a member has none at
                                    // that position, and the outer catch reports it.
                                    foreach (Variable variable in track.DataElements.First(x => x.TrackStartPosition == element.TrackStartPosition).Variables)
                                    {
                                        container.AddVariable(variable, track);
                                    }
                                    // Every grouped track is cleared here, before any data for the
                                    // group is fetched.
                                    track.Clear();
                                }
                                elements.Add(element, container);
                            }

                            foreach (KeyValuePair<DataElement, VariableContainer> element in elements)
                            {
                                // Track position of the element's first sample on the project
                                // timeline: StartTime 1000, CycleTime 10 and TrackStartPosition 5
                                // give 1050.
                                long offset = Project.StartTime + (element.Key.TrackStartPosition * Project.CycleTime);
                                BlockingCollection<MultiValueSample> values = new BlockingCollection<MultiValueSample>();
                                // GetDataAsync produces samples into the blocking collection while
                                // the task below consumes them, so fetching and caching overlap.
                                Task getDataTask = element.Key.GetDataAsync(values, element.Value.Variables, Project.SelectionStart, Project.SelectionEnd, Resolution, token);
                                
                 
                                await Task.Run(() =>
                                {
                                    try
                                    {
                                        // The loop ends once the collection is marked complete and
                                        // empty, or on cancellation; TryTake waits up to
                                        // int.MaxValue ms and throws OperationCanceledException
                                        // when the token fires, which the empty catch absorbs and
                                        // which also skips Flush.
                                        while (!token.IsCancellationRequested && !values.IsCompleted)
                                        {
                                            if (!values.TryTake(out MultiValueSample s, int.MaxValue, token))
                                            {
                                                break;
                                            }

                                            // Maps a sample time to the project timeline: the
                                            // element's own cycle count since its TargetStartTime,
                                            // rescaled to the project cycle time. Timestamp 2040,
                                            // TargetStartTime 2000 and element CycleTime 20 give 2
                                            // cycles, so 2 * 10 + 1050 = 1070; integer division
                                            // drops any partial cycle.
                                            long position = ((s.Timestamp - element.Key.TargetStartTime) / element.Key.CycleTime) * Project.CycleTime + offset;
                                            foreach (KeyValuePair<string, object> variable in s.Values)
                                            {
                                                // Each value is fanned out to every track that
                                                // registered that variable name in the container.
                                                foreach (BaseTrack track in element.Value.VariableElements[variable.Key])
                                                {
                                                    track.CacheGraphValue(variable.Key, position, variable.Value);
                                                }
                                            }
                                        }

                                        // Flush runs on each track that registered a variable,
                                        // after its element's samples are cached.
                                        foreach (BaseTrack track in element.Value.Graphs)
                                        {
                                            track.Flush();
                                        }
                                    }
                                    catch (OperationCanceledException)
                                    {

                                    }
                                });
 
                                // Awaits the producer so its exceptions reach the outer catch
                                // before the next element starts.
                                await Task.WhenAll(getDataTask);

                                // Stops at the current element; the requeue below handles what is
                                // left.
                                if (token.IsCancellationRequested)
                                {
                                    break;
                                }
                            }
                        }

                        // A cancelled group and the tracks not yet loaded are queued again without
                        // arming the timer; the run that cancelled this one will pick them up.
                        if (token.IsCancellationRequested)
                        {
                            foreach (BaseTrack input in sameInputs.Concat(updates))
                            {
                                AddInputToUpdate(input, false);
                            }
                            break;
                        }
                        else
                        {
                            // Grouped tracks were loaded with the leader, so they are taken out of
                            // the remaining list to avoid loading them twice.
                            foreach (BaseTrack others in sameInputs)
                            {
                                if (updates.Contains(others))
                                {
                                    updates.Remove(others);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    _updateSemaphore.Release();
                }
            }
            catch(Exception e)
            {
                RaiseMessage(e.Message, MessageType.Exception);
            }
        }

        /// <summary>
        /// Fills values with each track's value at the marker position, grouping tracks whose
        /// covering data elements share Target, TargetStartTime and TrackStartPosition so each
        /// group is read with one GetData call. Runs synchronously and waits on the same semaphore
        /// as timer runs; errors are reported as messages, leaving values with whatever was added
        /// before the failure.
        /// </summary>
        public void UpdateMarkerData(TrackMarker marker, List<SingleValueSample> values, CancellationToken token)
        {
            try
            {
                _updateSemaphore.Wait(token);
                try
                {
                    List<BaseTrack> tracks = Project.GetMarkerValueTracks(marker);
                    while (tracks.Count > 0)
                    {
                        List<BaseTrack> sameInputs = new List<BaseTrack>();
                        BaseTrack d = tracks.First();
                        tracks.Remove(d);
                        if (d.DataElements.Count > 0)
                        {
                            sameInputs.Add(d);

                            // The covering element spans from TrackStartPosition up to but
                            // excluding TrackStartPosition + SampleCount: start 100 and count 50
                            // cover positions 100 to 149, not 150.
                            DataElement element = d.DataElements.FirstOrDefault(x => 
                                x.TrackStartPosition <= marker.Position &&
                                x.TrackStartPosition + x.SampleCount > marker.Position);

                            if(element == null)
                            {
                                // A track with no element at the marker adds nothing; it was
                                // already taken off the list.
                                continue;
                            }
                            VariableContainer container = new VariableContainer();
                            foreach (Variable variable in element.Variables)
                            {
                                container.AddVariable(variable, d);
                            }

                            foreach (BaseTrack track in tracks)
                            {
                                DataElement other = track.DataElements.FirstOrDefault(x =>
                                    x.TrackStartPosition <= marker.Position &&
                                    x.TrackStartPosition + x.SampleCount > marker.Position);
                                // This grouping compares target and start values directly, unlike
                                // the SameTimeLine test used for chart loading.
                                if (other != null &&
                                   other.Target == element.Target &&
                                   other.TargetStartTime == element.TargetStartTime &&
                                   other.TrackStartPosition == element.TrackStartPosition)
                                {
                                    sameInputs.Add(track);
                                    foreach (Variable variable in other.Variables)
                                    {
                                        container.AddVariable(variable, track);
                                    }
                                }
                            }

                            List<SingleValueSample> elements = new List<SingleValueSample>();
                            element.GetData(elements, container.Variables, marker.Position, token);
                            foreach (SingleValueSample variable in elements)
                            {
                                // A sample's InputName is mapped back to every track that
                                // requested it.
                                foreach (BaseTrack track in container.VariableElements[variable.InputName])
                                {
                                    // MultiTrack labels combine the track and input name,
                                    // SingleTrack values with a DataType are converted by it, and
                                    // other tracks report the raw value under the track name.
                                    if (track is MultiTrack)
                                    {
                                        values.Add(new SingleValueSample(track.Name + " " + variable.InputName, variable.Value));

                                    }
                                    else if (track is SingleTrack singleTrack && singleTrack.DataType != null)
                                    {
                                        values.Add(new SingleValueSample(track.Name, singleTrack.DataType.Cast(variable.Value)));
                                    }
                                    else
                                    {
                                        values.Add(new SingleValueSample(track.Name, variable.Value));
                                    }
                                }
                            }

                            if (token.IsCancellationRequested)
                            {
                                break;
                            }
                        }
                        
                        if(token.IsCancellationRequested)
                        {
                            break;
                        }
                        else
                        {
                            foreach (BaseTrack others in sameInputs)
                            {
                                if (tracks.Contains(others))
                                {
                                    tracks.Remove(others);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    _updateSemaphore.Release();
                }

            }
            catch(Exception e)
            {
                RaiseMessage(e.Message, MessageType.Exception);
            }
        }

        /// <summary>
        /// Shows marks only when the selection length is shorter than a third of Resolution:
        /// Resolution 300 gives threshold 100, so a selection of 80 shows marks and 120 hides them.
        /// </summary>
        private void UpdateMarks()
        {
            if (Project != null)
            {
                // let three marks being shown freely
                double threshold = Resolution / 3.0;

                double selectionLength = Project.SelectionEnd - Project.SelectionStart;
                ShowMarks = selectionLength < threshold;
            }
        }
        #endregion Private methods
        #region Public methods
        /// <summary>
        /// Reverses AddInputsOfTrack: unhooks the track's events, unqueues it, recurses through
        /// sub-tracks and removes each chart as an input.
        /// </summary>
        public void RemoveInputsOfTrack(BaseTrack track)
        {
            track.RefreshChartData -= Track_RefreshChartData;

            ((INotifyCollectionChanged)track.Graphs).CollectionChanged -= TrackGraphs_CollectionChanged;
            RemoveInputToUpdate(track);

            foreach (BaseTrack sub in track.SubTracks)
            {
                RemoveInputsOfTrack(sub);
            }
            foreach (ChartingComponent chart in track.Graphs)
            {
                RemoveInput(chart);
            }
        }

        /// <summary>
        /// Hooks refresh requests and chart collection changes, adds existing charts as inputs,
        /// recurses into sub-tracks, then queues this track with the timer armed; sub-tracks are
        /// therefore queued before their parent.
        /// </summary>
        public void AddInputsOfTrack(BaseTrack track)
        {
            track.RefreshChartData += Track_RefreshChartData;

            ((INotifyCollectionChanged)track.Graphs).CollectionChanged += TrackGraphs_CollectionChanged;
            foreach (ChartingComponent chart in track.Graphs)
            {
                this.AddInput((IDataScoutInput)chart);
            }
            foreach (BaseTrack sub in track.SubTracks)
            {
                this.AddInputsOfTrack(sub);
            }
            AddInputToUpdate(track, true);
        }

        /// <summary>
        /// New inputs pick up the current ShowMarks so they match those already present.
        /// </summary>
        public override void AddInput(IDataScoutInput input)
        {
            base.AddInput(input);
            if (input != null)
            {
                input.ShowMarks = ShowMarks;
            }
        }

        /// <summary>
        /// Bypasses the timer: queues every track and runs the update at once with the caller's
        /// token. The semaphore still serialises it with timer runs, and a timer tick does not
        /// cancel it.
        /// </summary>
        public override async Task UpdateData(CancellationToken cancellationToken)
        {
            AddAllInputsToUpdate();
            await UpdateSelectedData(cancellationToken);
        }

        /// <summary>
        /// Converts chart times to sample indices: StartTime 1000, CycleTime 10 and min 1500 give
        /// SelectionStart 50. The flag suppresses the reload the selection handlers would queue,
        /// but they still update the display range and marks.
        /// </summary>
        public override void Zoom(long min, long max)
        {
            if(Project != null)
            {
                _updateFromChart = true;
                Project.SelectionStart = (min - Project.StartTime) / Project.CycleTime;
                Project.SelectionEnd = (max - Project.StartTime) / Project.CycleTime;
                _updateFromChart = false;
            }
        }

        /// <summary>
        /// Selects the whole project, from sample 0 to MaxSampleCount, under the same flag.
        /// </summary>
        public override void  ZoomOutMax()
        {
            if (Project != null)
            {
                _updateFromChart = true;
                Project.SelectionStart = 0;
                Project.SelectionEnd = Project.MaxSampleCount;
                _updateFromChart = false;
            }
        }

        /// <summary>
        /// Seeds DisplayStart from StartTime only while DisplayStart is still zero, so an existing
        /// display range is kept; OnEndTimeChanged applies the same rule to DisplayEnd.
        /// </summary>
        protected override void OnStartTimeChanged()
        {
            if (this.DisplayStart == 0)
            {
                this.DisplayStart = StartTime;
            }
        }

        protected override void OnEndTimeChanged()
        {
            if (this.DisplayEnd == 0)
            {
                this.DisplayEnd = EndTime;
            }
        }
        #endregion Public methods
        #region EventHandling

        /// <summary>
        /// An oversampling ContainerTrack queues its whole sub-tree; other tracks queue only
        /// themselves. StartUpdateData is called again afterwards so the timer restarts even when
        /// the track was already queued.
        /// </summary>
        private void Track_RefreshChartData(object sender, EventArgs e)
        {
            if (sender is BaseTrack track)
            {
                if(track is ContainerTrack container && container.IsOversampling)
                {
                    AddInputToUpdateRecursive(track, true);
                }
                else
                {
                    AddInputToUpdate(track, true);
                }
                StartUpdateData();
            }
        }
        
        /// <summary>
        /// Keeps inputs in step with a track's chart collection; only Add and Remove are handled,
        /// so other actions leave the inputs as they are.
        /// </summary>
        private void TrackGraphs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ChartingComponent chart in e.NewItems)
                {
                    this.AddInput((IDataScoutInput)chart);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ChartingComponent chart in e.OldItems)
                {
                    this.RemoveInput(chart);
                }
            }
        }

        private void Project_MaxEndTimeChanged(object sender, EventArgs e)
        {
            if(this._project != null)
            {
                EndTime = _project.MaxEndTime;
            }
        }

        /// <summary>
        /// The display range is recomputed as SelectionStart * CycleTime + StartTime, the inverse
        /// of Zoom, because the sample indices now map to new times, and every track is reloaded.
        /// </summary>
        private void Project_CycleTimeChanged(object sender, EventArgs e)
        {
            if (Project != null)
            {
                this.DisplayStart = Project.SelectionStart * Project.CycleTime + Project.StartTime;
                this.DisplayEnd = Project.SelectionEnd * Project.CycleTime + Project.StartTime;
            }
            AddAllInputsToUpdate();
            StartUpdateData();
        }

        /// <summary>
        /// A new start time shifts every position, so StartTime, the display range and all track
        /// data are refreshed.
        /// </summary>
        private void Project_StartTimeChanged(object sender, EventArgs e)
        {
            if (this._project != null)
            {
                StartTime = _project.StartTime;
                if (Project != null)
                {
                    this.DisplayStart = Project.SelectionStart * Project.CycleTime + Project.StartTime;
                    this.DisplayEnd = Project.SelectionEnd * Project.CycleTime + Project.StartTime;
                }
                AddAllInputsToUpdate();
                StartUpdateData();
            }
        }

        /// <summary>
        /// Selection handlers always move the display edge and recompute marks, but queue a reload
        /// only for changes not made by Zoom or ZoomOutMax.
        /// </summary>
        private void Project_SelectionEndChanged(object sender, EventArgs e)
        {
            if(Project != null)
            {
                this.DisplayEnd = Project.SelectionEnd * Project.CycleTime + Project.StartTime;
            }
            if(!_updateFromChart)
            {
                AddAllInputsToUpdate();
                StartUpdateData();
            }
            UpdateMarks();
        }

        private void Project_SelectionStartChanged(object sender, EventArgs e)
        {
            if (Project != null)
            {
                this.DisplayStart = Project.SelectionStart * Project.CycleTime + Project.StartTime;
            }
            if (!_updateFromChart)
            {
                AddAllInputsToUpdate();
                StartUpdateData();
            }
            UpdateMarks();
        }

        /// <summary>
        /// Timer callback on a thread-pool thread: cancels the running update's token, then starts
        /// a new run, which waits on the semaphore until the cancelled run releases it.
        /// </summary>
        private async void UpdateTimer_Ellapsed(object sender)
        {
            if (_updateDataCancel != null && !_updateDataCancel.IsCancellationRequested)
            {
                _updateDataCancel.Cancel();
            }

            _updateDataCancel = new CancellationTokenSource();
            await UpdateSelectedData(_updateDataCancel.Token);
        }
        #endregion EventHandling

        #region Types
        /// <summary>
        /// Per data element, merges requested variables across tracks: one Variable per distinct
        /// name in Variables, the tracks wanting each name in VariableElements, and every track
        /// involved in Graphs. Tracks t1 and t2 both asking for a give Variables [a],
        /// VariableElements[a] = [t1, t2] and Graphs [t1, t2].
        /// </summary>
        private class VariableContainer
        {
            private List<Variable> _variables;
            private Dictionary<string, List<BaseTrack>> _variableElements;
            private List<BaseTrack> _graphs;

            public VariableContainer()
            {
                _variableElements = new Dictionary<string, List<BaseTrack>>();
                _variables = new List<Variable>();
                _graphs = new List<BaseTrack>();
            }

            public IEnumerable<Variable> Variables
            {
                get
                {
                    return _variables;
                }
            }

            public Dictionary<string, List<BaseTrack>> VariableElements
            {
                get
                {
                    return _variableElements;
                }
            }

            public IEnumerable<BaseTrack> Graphs
            {
                get
                {
                    return _graphs;
                }
            }

            /// <summary>
            /// Container variables are flattened recursively and arrays expanded into index
            /// variables, so only leaf names are registered; the first Variable seen for a name is
            /// kept and later ones only add their track. A track reaches Graphs only through a
            /// registered leaf.
            /// </summary>
            public void AddVariable(Variable variable, BaseTrack track)
            {
                if (variable is ContainerVariable container)
                {
                    foreach (Variable item in container.SubVariables)
                    {
                        AddVariable(item, track);
                    }
                }
                else if (variable is ArrayVariable arr)
                {
                    foreach (Variable indexVariable in arr.CreateIndexVariables())
                    {
                        if (!_variableElements.ContainsKey(indexVariable.Name))
                        {
                            _variables.Add(indexVariable);
                            _variableElements.Add(indexVariable.Name, new List<BaseTrack>());
                        }

                        if (!_variableElements[indexVariable.Name].Contains(track))
                        {
                            _variableElements[indexVariable.Name].Add(track);
                        }

                        if (!_graphs.Contains(track))
                        {
                            _graphs.Add(track);
                        }
                    }
                }
                else
                {
                    if (!_variableElements.ContainsKey(variable.Name))
                    {
                        _variables.Add(variable);
                        _variableElements.Add(variable.Name, new List<BaseTrack>());
                    }

                    if (!_variableElements[variable.Name].Contains(track))
                    {
                        _variableElements[variable.Name].Add(track);
                    }

                    if (!_graphs.Contains(track))
                    {
                        _graphs.Add(track);
                    }
                }
            }
        }
        #endregion Types

    }
}
