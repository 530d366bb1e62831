/*
 * Binds recorded variables to a data source over a target time window and a cycle time, and places
 * that window on a track that starts at TrackStartPosition. Target, CycleTime, TargetStartTime,
 * TargetEndTime and FromCurveCreator change through one pattern: a validating event that can veto,
 * an undoable MeasurementCommand, changing and changed notifications, then appending the command
 * to UndoRedoManager. Start, end and cycle changes recompute SampleCount. The data readers turn a
 * display window given in track positions into source times and pass them to the Source,
 * completing the caller's collection themselves when nothing overlaps. ElementMarker is a small
 * member that holds a position and a color.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// A track element whose samples come from Target between TargetStartTime and TargetEndTime.
    /// Sample n on the track maps to source time TargetStartTime + n * CycleTime, counted from
    /// TrackStartPosition.
    /// </summary>
    public class DataElement : TrackElement
    {
        /// <summary>
        /// Replaces the field-initialized collection with a new one and wraps it, so Variables
        /// always shows exactly what _variables holds.
        /// </summary>
        public DataElement()
        {
            _variables = new ObservableCollection<Variable>();
            _readOnlyVariables = new ReadOnlyObservableCollection<Variable>(_variables);
            Name = "";//dummyname needed because of undo/redo
        }

        /// <summary>
        /// Assigns through the property setters, so each value is validated, raises notifications
        /// and records an undo command. SampleCount is computed only once the last of the three
        /// times is nonzero, which here is TargetEndTime.
        /// </summary>
        protected DataElement(Source targetInfo, long startTime, long endTime, long cycleTime)
            : this()
        {
            CycleTime = cycleTime;
            Target = targetInfo;
            TargetStartTime = startTime;
            TargetEndTime = endTime;
        }
        /// <summary>
        /// variables is enumerated several times, so it must give the same items on every pass.
        /// </summary>
        public DataElement(IEnumerable<Variable> variables, Source target, long startTime, long endTime, long cycleTime)
            : this(target, startTime, endTime, cycleTime)
        {
            foreach (var x in variables)
            {
                _variables.Add(x);
            }

            // The name follows the count: no variables gives "", one gives that variable's name,
            // and three gives "3 Variables".
            if (variables.Count() == 0)
            {
                Name = "";
            }
            else if (variables.Count() == 1)
            {
                Name = variables.First().Name;
            }
            else
            {
                Name = variables.Count().ToString() + " Variables";
            }
        }

        public DataElement(Variable variable, Source target, long startTime, long endTime, long cycleTime)
            : this(target, startTime, endTime, cycleTime)
        {
            _variables.Add(variable);
            Name = variable.Name;
        }

        /// <summary>
        /// Field initializers run before base(org), so _variables already exists here. Because
        /// this() is not chained, the read-only wrapper has to be built explicitly.
        /// </summary>
        public DataElement(DataElement org)
            : base(org)
        {
            _readOnlyVariables = new ReadOnlyObservableCollection<Variable>(_variables);

        }
        #region Target
        /// <summary>
        /// Not serialized by XmlSerializer; TargetId carries the target's Guid and is kept in step
        /// by OnTargetChanged.
        /// </summary>
        private Source _target;
        [XmlIgnore]
        public Source Target
        {
            get { return _target; }
            set
            {
                if (_target != value)
                {
                    // The command is built before validation but is appended only if no handler
                    // cancels. If it is not appended, it is dropped.
                    MeasurementCommand cmd = new MeasurementCommand(
                          String.Format("{0}.Target <{1}->{2}>", Title, value, _target), this.Namespace);
                    if (OnTargetValidating(value))
                    {
                        cmd.PreValue = _target;
                        cmd.SetValue = value;
                        // Undo and redo restore the value between the same before/after hooks as a
                        // direct set, so listeners and TargetId stay consistent in every path.
                        cmd.UndoAction = (object preVal) =>
                        {
                            OnBeforeTargetChanged();
                            _target = (Source)preVal;
                            OnTargetChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            OnBeforeTargetChanged();
                            _target = (Source)setVal;
                            OnTargetChanged();
                        };
                        // On a direct set, the changing notification is skipped when there was no
                        // previous target. Undo and redo always raise it.
                        if (_target != null)
                        {
                            OnBeforeTargetChanged();
                        }
                        _target = value;
                        OnTargetChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Returns true unless a TargetValidating handler sets Cancel, so with no subscribers every
        /// value is accepted.
        /// </summary>
        protected internal virtual bool OnTargetValidating(Source value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            TargetValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> TargetValidating;

        protected internal virtual void OnBeforeTargetChanged()
        {
            RaisePropertyChanging("Target");
        }

        public event EventHandler TargetChanged;

        /// <summary>
        /// TargetId mirrors Target: it takes the source's Guid, or Guid.Empty when Target becomes
        /// null.
        /// </summary>
        protected internal virtual void OnTargetChanged()
        {
            TargetChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("Target", true);
            if (Target != null)
            {
                TargetId = Target.Guid;
            }
            else
            {
                TargetId = Guid.Empty;
            }
        }
        #endregion
        #region TargetId

        private Guid _targetId;
        /// <summary>
        /// A plain field with no validation, notification or undo command, unlike the other
        /// properties here.
        /// </summary>
        public Guid TargetId
        {
            get { return _targetId; }
            set { 

                if (_targetId != value)
                {
                    _targetId = value;
                }
            }
        }
        #endregion

        #region CycleTime
        private long _cycleTime;

        [MeasurementSerializable]
        public long CycleTime
        {
            get { return _cycleTime; }
            // Only this assembly can change the cycle time. Every change still goes through
            // validation and undo like the public setters.
            internal set
            {
                if (_cycleTime != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                          String.Format("{0}.CycleTime <{1}->{2}>", Title, value, _cycleTime), this.Namespace);
                    if (OnCycleTimeValidating(value))
                    {
                        cmd.PreValue = _cycleTime;
                        cmd.SetValue = value;
                        cmd.UndoAction = (object preVal) =>
                        {
                            OnBeforeCycleTimeChanged();
                            _cycleTime = (long)preVal;
                            OnCycleTimeChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            OnBeforeCycleTimeChanged();
                            _cycleTime = (long)setVal;
                            OnCycleTimeChanged();

                        };

                        OnBeforeCycleTimeChanged();
                        _cycleTime = value;
                        OnCycleTimeChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnCycleTimeValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            CycleTimeValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> CycleTimeValidating;

        protected internal virtual void OnBeforeCycleTimeChanged()
        {
            RaisePropertyChanging("CycleTime");
        }

        public event EventHandler CycleTimeChanged;

        /// <summary>
        /// A new cycle time changes how many samples fit into the time window, so SampleCount is
        /// recomputed.
        /// </summary>
        protected internal virtual void OnCycleTimeChanged()
        {
            CycleTimeChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("CycleTime", true);
            CalcSampleCount();
        }
        #endregion
        #region TargetStartTime
        private long _targetStartTime;

        public long TargetStartTime
        {
            get { return _targetStartTime; }
            set
            {
                if (_targetStartTime != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                          String.Format("{0}.TargetStartTime <{1}->{2}>", Title, value, _targetStartTime), this.Namespace);
                    if (OnTargetStartTimeValidating(value))
                    {
                        cmd.PreValue = _targetStartTime;
                        cmd.SetValue = value;
                        cmd.UndoAction = (object preVal) =>
                        {
                            OnBeforeTargetStartTimeChanged();
                            _targetStartTime = (long)preVal;
                            OnTargetStartTimeChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            OnBeforeTargetStartTimeChanged();
                            _targetStartTime = (long)setVal;
                            OnTargetStartTimeChanged();
                        };

                        OnBeforeTargetStartTimeChanged();
                        _targetStartTime = value;
                        OnTargetStartTimeChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnTargetStartTimeValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            TargetStartTimeValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> TargetStartTimeValidating;

        protected internal virtual void OnBeforeTargetStartTimeChanged()
        {
            RaisePropertyChanging("TargetStartTime");
        }

        public event EventHandler TargetStartTimeChanged;

        /// <summary>
        /// Moving the start changes the window length, so SampleCount is recomputed.
        /// </summary>
        protected internal virtual void OnTargetStartTimeChanged()
        {
            TargetStartTimeChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("TargetStartTime", true);
            CalcSampleCount();
        }
        #endregion
        #region TargetEndTime
        private long _targetEndTime;

        public long TargetEndTime
        {
            get { return _targetEndTime; }
            set
            {
                if (_targetEndTime != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                          String.Format("{0}.TargetEndTime <{1}->{2}>", Title, value, _targetEndTime), this.Namespace);
                    if (OnTargetEndTimeValidating(value))
                    {
                        cmd.PreValue = _targetEndTime;
                        cmd.SetValue = value;
                        cmd.UndoAction = (object preVal) =>
                        {
                            OnBeforeTargetEndTimeChanged();
                            _targetEndTime = (long)preVal;
                            OnTargetEndTimeChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            OnBeforeTargetEndTimeChanged();
                            _targetEndTime = (long)setVal;
                            OnTargetEndTimeChanged();
                        };

                        OnBeforeTargetEndTimeChanged();
                        _targetEndTime = value;
                        OnTargetEndTimeChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnTargetEndTimeValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            TargetEndTimeValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> TargetEndTimeValidating;

        protected internal virtual void OnBeforeTargetEndTimeChanged()
        {
            RaisePropertyChanging("TargetEndTime");
        }

        public event EventHandler TargetEndTimeChanged;

        /// <summary>
        /// Moving the end changes the window length, so SampleCount is recomputed.
        /// </summary>
        protected internal virtual void OnTargetEndTimeChanged()
        {
            TargetEndTimeChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("TargetEndTime", true);
            CalcSampleCount();
        }
        #endregion
        #region FromCurveCreator
        private bool _fromCruveCreator;

        public bool FromCurveCreator
        {
            get { return _fromCruveCreator; }
            set
            {
                if (_fromCruveCreator != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                          String.Format("{0}.FromCurveCreator <{1}->{2}>", Title, value, _fromCruveCreator), this.Namespace);
                    if (OnFromCurveCreatorValidating(value))
                    {
                        cmd.PreValue = _fromCruveCreator;
                        cmd.SetValue = value;
                        cmd.UndoAction = (object preVal) =>
                        {
                            OnBeforeFromCurveCreatorChanged();
                            _fromCruveCreator = (bool)preVal;
                            OnFromCurveCreatorChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            OnBeforeFromCurveCreatorChanged();
                            _fromCruveCreator = (bool)setVal;
                            OnFromCurveCreatorChanged();
                        };

                        OnBeforeFromCurveCreatorChanged();
                        _fromCruveCreator = value;
                        OnFromCurveCreatorChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Cancel is not reset before the handlers run, so the result depends on the initial state
        /// of ValidatingEventArgs and on any handler that sets it.
        /// </summary>
        protected internal virtual bool OnFromCurveCreatorValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            FromCurveCreatorValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> FromCurveCreatorValidating;

        protected internal virtual void OnBeforeFromCurveCreatorChanged()
        {
            RaisePropertyChanging("FromCurveCreator");
        }

        public event EventHandler FromCurveCreatorChanged;

        protected internal virtual void OnFromCurveCreatorChanged()
        {
            FromCurveCreatorChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("FromCurveCreator", true);
        }
        #endregion


        #region Variables
        /// <summary>
        /// Observable backing list. All additions happen inside this class, through the
        /// constructors, AddMember during XML reading, and _SetCopy.
        /// </summary>
        private ObservableCollection<Variable> _variables = new ObservableCollection<Variable>();
        private ReadOnlyObservableCollection<Variable> _readOnlyVariables;
        /// <summary>
        /// True only while ReadSubMembers runs, so AddMember can tell deserialized variables apart
        /// from other additions.
        /// </summary>
        private bool _readingSubMembers = false;
        /// <summary>
        /// -1 in both bounds means the source range has not been fetched yet; UpdateBounds fills
        /// them.
        /// </summary>
        private long _targetBoundsStart = -1;
        private long _targetBoundsEnd = -1;

        public ReadOnlyObservableCollection<Variable> Variables
        {
            get { return _readOnlyVariables; }
        }
        #endregion
        /// <summary>
        /// Integer division truncates. For example, start 1000, end 6050 and cycle 100 give 5050 /
        /// 100 = 50. If any of the three values is 0, SampleCount keeps its previous value.
        /// </summary>
        private void CalcSampleCount()
        {
            if (TargetEndTime != 0 && TargetStartTime != 0 && CycleTime != 0)
            {
                SampleCount = (TargetEndTime - TargetStartTime) / CycleTime;
            }
        }

        /// <summary>
        /// The source is queried only while both cached bounds are still -1. After one successful
        /// lookup the pair is reused by every later check. If FindBounds returns -1 values, the
        /// next call queries again. Requires Target to be non-null, which every caller checks
        /// first.
        /// </summary>
        private void UpdateBounds()
        {
            if(_targetBoundsStart == -1 && _targetBoundsEnd == -1)
            {
                var x = Target.FindBounds(TargetStartTime, TargetEndTime);
                _targetBoundsStart = x.Item1;
                _targetBoundsEnd = x.Item2;
            }
        }

        /// <summary>
        /// True when time lies inside the source bounds, both ends inclusive. It is false with no
        /// target or when the bounds are unknown.
        /// </summary>
        public bool CheckBounds(long time)
        {
            if (Target != null)
            {
                UpdateBounds();

                if (_targetBoundsStart != -1 && _targetBoundsEnd != -1)
                {
                    if (time >= _targetBoundsStart && time <= _targetBoundsEnd)
                    {
                        return true;
                    }
                }
            }   
            return false;
        }
        /// <summary>
        /// Accepts an end time at or after the bounds start and strictly after TargetStartTime,
        /// clamping it down to the bounds end. With bounds 100..900 and TargetStartTime 200, 1000
        /// becomes 900 and returns true. 150 returns false and is left unchanged.
        /// </summary>
        public bool CheckEndBound(ref long endTime)
        {
            if (Target != null)
            {
                UpdateBounds();

                if (_targetBoundsStart != -1 && _targetBoundsEnd != -1)
                {
                    if (endTime >= _targetBoundsStart && endTime > TargetStartTime)
                    {
                        if (endTime > _targetBoundsEnd)
                        {
                            endTime = _targetBoundsEnd;
                        }
                        return true;
                    }                    
                }
            }
            return false;
        }
        /// <summary>
        /// Accepts a start at or after the bounds start and before TargetEndTime. A start below the
        /// bounds is raised to the bounds start and accepted. With bounds 100..900 and
        /// TargetEndTime 800, 50 becomes 100, 500 passes, and 850 fails.
        /// </summary>
        public bool CheckStartBound(ref long startTime)
        {
            if (Target != null)
            {
                UpdateBounds();

                if (_targetBoundsStart != -1 && _targetBoundsEnd != -1)
                {
                    if (startTime >= _targetBoundsStart && startTime < TargetEndTime)
                    {
                        return true;
                    }
                    else if (startTime < _targetBoundsStart)
                    {
                        startTime = _targetBoundsStart;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Positive samples extend the end and negative ones shrink it. For example, cycle 10 and 3
        /// samples add 30. The change goes through the setter, so it can be undone.
        /// </summary>
        public void ChangeTargetEndTime(long samples)
        {
            TargetEndTime += samples * CycleTime;
        }
        /// <summary>
        /// Subtracts, so a positive count moves the start earlier and widens the window. With cycle
        /// 10, 3 samples move 1000 to 970.
        /// </summary>
        public void ChangeTargetStartTime(long samples)
        {
            TargetStartTime -= samples * CycleTime;
        }

        /// <summary>
        /// element must not be null. Target is compared with ==, and all other fields must match
        /// exactly, including the track position.
        /// </summary>
        public virtual bool SameTimeLine(DataElement element)
        {
            if (Target == element.Target &&
                CycleTime == element.CycleTime &&
                TargetStartTime == element.TargetStartTime &&
                TargetEndTime == element.TargetEndTime &&
                TrackStartPosition == element.TrackStartPosition)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads only when there is a target and exactly one variable. Otherwise it completes the
        /// collection at once, so a consumer waiting on it does not block.
        /// </summary>
        public async Task GetDataAsync(BlockingCollection<SingleValueSample> values, long displayStart, long displayEnd, int resolution,
            CancellationToken cancel)
        {
            if (Target != null && Variables.Count == 1)
            {
                // The element covers positions TrackStartPosition to TrackStartPosition +
                // SampleCount (end exclusive). It is read if it contains displayStart, contains
                // displayEnd, or lies wholly inside the window.
                if ((TrackStartPosition <= displayStart && TrackStartPosition + SampleCount > displayStart) ||
                    (TrackStartPosition <= displayEnd && TrackStartPosition + SampleCount > displayEnd) ||
                    (TrackStartPosition >= displayStart && TrackStartPosition + SampleCount <= displayEnd))
                {
                    // width is the share of the window the element covers. With TrackStartPosition
                    // 100, SampleCount 50 and window 0..200, it is (150 - 100) / 200 = 0.25, so a
                    // resolution of 200 becomes 50, never below 1.
                    double width = (double)(Math.Max(0, Math.Min(displayEnd, TrackStartPosition + SampleCount) - Math.Max(displayStart, TrackStartPosition))) / Math.Max(1, displayEnd - displayStart);
                    int res = (int)Math.Max(1, resolution * width);
                    // Trims the source range to the visible part. With TargetStartTime 1000,
                    // TargetEndTime 1500, cycle 10, TrackStartPosition 100, SampleCount 50 and
                    // window 120..140, it reads 1000 + 20 * 10 = 1200 to 1500 - 10 * 10 = 1400. On
                    // this path the collection is passed on, not completed here.
                    await Target.GetDataAsync(Variables[0], TargetStartTime + Math.Max(0, displayStart - TrackStartPosition) * CycleTime, TargetEndTime - Math.Max(0, TrackStartPosition + SampleCount - displayEnd) * CycleTime, res, values, cancel);
                }
                else
                {
                    values.CompleteAdding();
                }
            }
            else
            {
                values.CompleteAdding();
            }
        }
        /// <summary>
        /// Same overlap test and time trimming as GetDataAsync, but with the caller's variables and
        /// no resolution, so the whole visible range is requested.
        /// </summary>
        public async Task GetFullDataAsync(BlockingCollection<MultiValueSample> values, IEnumerable<Variable> variables, long displayStart, long displayEnd,
            CancellationToken cancel)
        {
            if (Target != null && variables.Count() > 0)
            {
                if ((TrackStartPosition <= displayStart && TrackStartPosition + SampleCount > displayStart) ||
                    (TrackStartPosition <= displayEnd && TrackStartPosition + SampleCount > displayEnd) ||
                    (TrackStartPosition >= displayStart && TrackStartPosition + SampleCount <= displayEnd))
                {
                    await Target.GetFullDataAsync(variables, TargetStartTime + Math.Max(0, displayStart - TrackStartPosition) * CycleTime, TargetEndTime - Math.Max(0, TrackStartPosition + SampleCount - displayEnd) * CycleTime, values, cancel);
                }
                else
                {
                    values.CompleteAdding();
                }
            }
            else
            {
                values.CompleteAdding();
            }
        }
        /// <summary>
        /// Synchronous form of GetFullDataAsync. It returns null rather than an empty sequence when
        /// there is no target, no variables or no overlap, so callers must check for null.
        /// </summary>
        public IEnumerable<MultiValueSample> GetFullData(IEnumerable<Variable> variables, long displayStart, long displayEnd)
        {
            if (Target != null && variables.Count() > 0)
            {
                if ((TrackStartPosition <= displayStart && TrackStartPosition + SampleCount > displayStart) ||
                    (TrackStartPosition <= displayEnd && TrackStartPosition + SampleCount > displayEnd) ||
                    (TrackStartPosition >= displayStart && TrackStartPosition + SampleCount <= displayEnd))
                {
                    return Target.GetFullData(variables, TargetStartTime + Math.Max(0, displayStart - TrackStartPosition) * CycleTime, TargetEndTime - Math.Max(0, TrackStartPosition + SampleCount - displayEnd) * CycleTime);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Single-variable form. A null variable, a missing target or no overlap all give null.
        /// </summary>
        public IEnumerable<SingleValueSample> GetFullData(Variable variable, long displayStart, long displayEnd)
        {
            if (Target != null && variable != null)
            {
                if ((TrackStartPosition <= displayStart && TrackStartPosition + SampleCount > displayStart) ||
                    (TrackStartPosition <= displayEnd && TrackStartPosition + SampleCount > displayEnd) ||
                    (TrackStartPosition >= displayStart && TrackStartPosition + SampleCount <= displayEnd))
                {
                    return Target.GetFullData(variable, TargetStartTime + Math.Max(0, displayStart - TrackStartPosition) * CycleTime, TargetEndTime - Math.Max(0, TrackStartPosition + SampleCount - displayEnd) * CycleTime);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Multi-variable form of GetDataAsync. The resolution is scaled by the covered share of
        /// the window, and the collection is completed here only when nothing is read.
        /// </summary>
        public async Task GetDataAsync(BlockingCollection<MultiValueSample> values, IEnumerable<Variable> variables, long displayStart, long displayEnd, int resolution,
            CancellationToken cancel)
        {
            if (Target != null && variables.Count() > 0)
            {
                if ((TrackStartPosition <= displayStart && TrackStartPosition + SampleCount > displayStart) ||
                    (TrackStartPosition <= displayEnd && TrackStartPosition + SampleCount > displayEnd)||
                    (TrackStartPosition >= displayStart && TrackStartPosition + SampleCount <= displayEnd))
                {
                    double width = (double)(Math.Max(0, Math.Min(displayEnd, TrackStartPosition + SampleCount) - Math.Max(displayStart, TrackStartPosition))) / Math.Max(1, displayEnd - displayStart);
                    int res = (int)Math.Max(1, resolution * width);
                    await Target.GetDataAsync(variables, TargetStartTime + Math.Max(0, displayStart - TrackStartPosition) * CycleTime, TargetEndTime - Math.Max(0, TrackStartPosition + SampleCount - displayEnd) * CycleTime, res, values, cancel);
                }
                else
                {
                    values.CompleteAdding();
                }
            }
            else
            {
                values.CompleteAdding();
            }
        }
        /// <summary>
        /// Reads one instant. Position must fall in the element's half-open range, otherwise values
        /// is left untouched. With TrackStartPosition 100, position 105, cycle 10 and
        /// TargetStartTime 1000, the time is 1050.
        /// </summary>
        public void GetData(List<SingleValueSample> values, IEnumerable<Variable> variables, long position, CancellationToken  cancel)
        {
            if (Target != null && variables.Count() > 0)
            {
                if(TrackStartPosition <= position && TrackStartPosition + SampleCount > position)
                {
                    long time = TargetStartTime + Math.Max(0, position - TrackStartPosition) * CycleTime;
                    Target.GetData(variables, time, values, cancel);
                }
            }
        }

        /// <summary>
        /// Only for an element with no variables: it formats the timestamp at TargetStartTime +
        /// position * CycleTime. Here position is not offset by TrackStartPosition, and negative
        /// values count as 0. All other cases give null.
        /// </summary>
        public string GetSample(long position)
        {
            if (Target != null)
            {
                if(Variables.Count == 0)
                {
                    return Scope2.Tools.TimeNDateConversions.DateToDMYHMSF(TargetStartTime + Math.Max(0, position) * CycleTime);
                }
            }
            return null;
        }

        internal event EventHandler UpdateConnectedTrack;

        /// <summary>
        /// Lets outside code fire the internal UpdateConnectedTrack event.
        /// </summary>
        public void RaiseUpdateConnectedTrack()
        {
            UpdateConnectedTrack?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Matches the element itself, then a direct variable, then (when recursive) anything
        /// inside a variable. Only if none match does it defer to the base check.
        /// </summary>
        public override bool Contains(MeasurementMemberBase member, bool recursive = false)
        {
            bool result = member == this;
            if (!result)
            {
                result = Variables.Contains(member);
            }
            if (!result && recursive && Variables.Count() > 0)
            {
                result = Variables.Any(sub => { return sub.Contains(member, recursive); });
            }
            return result == true ? true : base.Contains(member, recursive);

        }

        /// <summary>
        /// Prefixes messages with the element name: Name "Speed" and message "x" give "'Speed': x".
        /// </summary>
        protected override void RaiseMessage(string message, MessageEventArgs.MessageType type)
        {
            string text = String.Format("'{0}': {1}", Name, message);
            RaiseMessageEvent(new MessageEventArgs(text, type));
        }

        /// <summary>
        /// The flag is true only while the base reads sub-members, which makes AddMember collect
        /// Variable entries into _variables.
        /// </summary>
        protected override void ReadSubMembers(XmlReader reader, PropertyInfo pInfo, string name)
        {
            _readingSubMembers = true;
            base.ReadSubMembers(reader, pInfo, name);
            _readingSubMembers = false;
        }

        /// <summary>
        /// During XML reading, variables go into the Variables list. Outside reading, and for any
        /// other member type, the base handles the addition.
        /// </summary>
        public override void AddMember(MeasurementMemberBase add)
        {
            Variable variable = add as Variable;
            if (variable != null && _readingSubMembers)
            {
                _variables.Add(variable);
                return;
            }
            base.AddMember(add);
        }

        /// <summary>
        /// Adds the variables to the base's extra sub-members, so generic member handling sees them
        /// too.
        /// </summary>
        protected override IEnumerable<MeasurementMemberBase> GetAdditionalSubMember()
        {
            List<MeasurementMemberBase> members = new List<MeasurementMemberBase>(base.GetAdditionalSubMember());
            members.AddRange(Variables);
            return members;
        }

        /// <summary>
        /// Copies through the setters, so each value is validated and adds undo commands. Only
        /// TargetId is copied, not Target itself. Variables are cloned, not shared, and appended to
        /// whatever the list already holds.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            DataElement de = org as DataElement;
            if (de != null)
            {
                CycleTime = de.CycleTime;
                TargetId = de.TargetId;
                TargetEndTime = de.TargetEndTime;
                TargetStartTime = de.TargetStartTime;
                foreach (Variable v in de.Variables)
                {
                    _variables.Add(v.Clone() as Variable);
                }
            }
        }
    }

    /// <summary>
    /// A marker at a fixed position with a color. Both values can be set only by a constructor or
    /// by _SetCopy.
    /// </summary>
    public class ElementMarker : MeasurementMemberBase
    {
        long _position;
        System.Drawing.Color _color;

        /// <summary>
        /// The parameterless form places the marker at 0 with opaque black (alpha 255, RGB all 0).
        /// </summary>
        private ElementMarker():this(0, System.Drawing.Color.FromArgb(255, 0, 0, 0))
        {

        }
        public ElementMarker(long position, System.Drawing.Color color)
        {
            _position = position;
            _color = color;
        }
        public ElementMarker(ElementMarker org):
            base(org)
        {

        }

        public long Position
        {
            get { return _position; }
        }

        public System.Drawing.Color Color
        {
            get { return _color; }
        }

        /// <summary>
        /// Copies position and color after the base copy. A source that is not an ElementMarker
        /// leaves both fields unchanged.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            ElementMarker em = org as ElementMarker;
            if(em != null)
            {
                _position = em.Position;
                _color = em.Color;
            }
        }
    }
}
