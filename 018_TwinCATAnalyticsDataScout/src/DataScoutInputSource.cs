using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>The samples an input hands to its displayers, times and values by index.</summary>
    public class FlushEventArgs : EventArgs
    {
        public FlushEventArgs(List<long> times, List<object> values)
        {
            Times = times;
            Values = values;
        }

        public List<long> Times { get; }
        public List<object> Values { get; }
    }

    /// <summary>Asks the track editor for the source of a target; the handler fills in the answer.</summary>
    public class FindSourceEventArgs : EventArgs
    {
        public FindSourceEventArgs(TargetDefinition_InputSource targetInfo)
        {
            TargetInfo = targetInfo;
        }

        public TargetDefinition_InputSource TargetInfo { get; }
        /// <summary>
        /// This stays false when no handler finds a source, and Source and the times are then left
        /// unset.
        /// </summary>
        public bool SourceFound { get; set; }
        public Source Source { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
    }

    /// <summary>One value, stamped with its time or named after its input.</summary>
    public class SingleValueSample
    {
        /// <summary>
        /// Only one of Timestamp and InputName is set; the other keeps its default.
        /// </summary>
        public SingleValueSample(long timestamp, object value)
        {
            Timestamp = timestamp;
            Value = value;
        }

        public SingleValueSample(string inputName, object value)
        {
            InputName = inputName;
            Value = value;
        }

        public long Timestamp { get; }
        public string InputName { get; }
        public object Value { get; }
    }

    /// <summary>The values of several inputs at one time, keyed by input name.</summary>
    public class MultiValueSample
    {
        public MultiValueSample(long timestamp, Dictionary<string, object> values)
        {
            Timestamp = timestamp;
            Values = values;
        }

        public long Timestamp { get; }
        public Dictionary<string, object> Values { get; }
    }

    /// <summary>
    /// A source of chart inputs over a time range: it keeps its inputs, the displayed window and
    /// the chart's resolution, and loads the window's data into the inputs in
    /// <see cref="UpdateData"/>.
    /// </summary>
    public abstract class DataScoutInputSource : TwinCAT.Measurement.ControlBaseModels.ModelBase, IDisposable
    {
        protected ObservableCollection<IDataScoutInput> _Inputs = new ObservableCollection<IDataScoutInput>();
        private long _startTime, _endTime, _displayStart, _displayEnd;
        private int _resolution;

        public event EventHandler DisplayStartChanged;
        public event EventHandler DisplayEndChanged;

        public string Name { get; set; }
        public ObservableCollection<IDataScoutInput> Inputs => _Inputs;

        public long StartTime
        {
            get { return _startTime; }
            // These setters notify only on a real change.
            set { if (_startTime != value) { _startTime = value; OnStartTimeChanged(); } }
        }

        public long EndTime
        {
            get { return _endTime; }
            set { if (_endTime != value) { _endTime = value; OnEndTimeChanged(); } }
        }

        public long DisplayStart
        {
            get { return _displayStart; }
            set { if (_displayStart != value) { _displayStart = value; OnDisplayStartChanged(); } }
        }

        public long DisplayEnd
        {
            get { return _displayEnd; }
            set { if (_displayEnd != value) { _displayEnd = value; OnDisplayEndChanged(); } }
        }

        /// <summary>Points the chart shows across the window.</summary>
        public int Resolution
        {
            get { return _resolution; }
            set { if (_resolution != value) { _resolution = value; OnResolutionChanged(); } }
        }

        /// <summary>True while an input waits for data; setting it flags every input.</summary>
        public bool RefreshRequested
        {
            // This is false when there are no inputs.
            get { return _Inputs.Any(x => x.RefreshRequested); }
            set { SetInputRefreshRequested(value); }
        }

        protected void SetInputRefreshRequested(bool value)
        {
            foreach (var input in _Inputs)
                input.RefreshRequested = value;
        }

        protected virtual void OnStartTimeChanged() => RaisePropertyChanged(nameof(StartTime));
        protected virtual void OnEndTimeChanged() => RaisePropertyChanged(nameof(EndTime));
        protected virtual void OnResolutionChanged() => RaisePropertyChanged(nameof(Resolution));

        protected virtual void OnDisplayStartChanged()
        {
            // The dedicated event fires before the property notification.
            DisplayStartChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(DisplayStart));
        }

        protected virtual void OnDisplayEndChanged()
        {
            DisplayEndChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(DisplayEnd));
        }

        public virtual void AddInput(IDataScoutInput input)
        {
            // Null and duplicate inputs are ignored.
            if (input != null && !_Inputs.Contains(input))
                _Inputs.Add(input);
        }

        /// <summary>Creates the input of an acquisition and adds it; null for a type no extractor reads.</summary>
        public IDataScoutInput AddInput(Acquisition acquisition)
        {
            var input = CreateInput(acquisition);
            // A null input for an unsupported type is returned but never added.
            AddInput(input);
            return input;
        }

        public virtual void RemoveInput(IDataScoutInput input) => _Inputs.Remove(input);

        public IDataScoutInput CreateInput(Acquisition acquisition) =>
            CreateInput(acquisition.DataType, acquisition.VariableSize, acquisition, null);

        public IDataScoutInput CreateInput(Variable variable) =>
            CreateInput(variable.DataType?.ScopeType ?? Scope2DataType.STRING_255, variable.StringLength, null, variable);

        private IDataScoutInput CreateInput(Scope2DataType type, uint length, Acquisition acquisition, Variable variable)
        {
            switch (type)
            {
                case Scope2DataType.BIT: return Create(acquisition, variable, new BoolExtractor());
                case Scope2DataType.INT8: return Create(acquisition, variable, new SByteExtractor());
                case Scope2DataType.UINT8: return Create(acquisition, variable, new ByteExtractor());
                case Scope2DataType.INT16: return Create(acquisition, variable, new ShortExtractor());
                case Scope2DataType.UINT16: return Create(acquisition, variable, new UShortExtractor());
                case Scope2DataType.INT32: return Create(acquisition, variable, new IntExtractor());
                case Scope2DataType.UINT32: return Create(acquisition, variable, new UIntExtractor());
                case Scope2DataType.INT64: return Create(acquisition, variable, new LongExtractor());
                case Scope2DataType.UINT64: return Create(acquisition, variable, new ULongExtractor());
                case Scope2DataType.REAL32: return Create(acquisition, variable, new FloatExtractor());
                case Scope2DataType.REAL64: return Create(acquisition, variable, new DoubleExtractor());
                case Scope2DataType.STRING_255:
                // Both string kinds use the given length, which for an acquisition is its variable
                // size.
                case Scope2DataType.STRING_VAR: return Create(acquisition, variable, new Utf8StringExtractor(length));
                // Types with no extractor give null.
                default: return null;
            }
        }

        private IDataScoutInput Create<T>(Acquisition acquisition, Variable variable, IValueExtractor<T> extractor) =>
            acquisition != null ? CreateInput(acquisition, extractor) : CreateInput(variable, extractor);

        /// <summary>The input of a source that reads acquisitions or variables; null where it reads none.</summary>
        internal virtual DataScoutInput<T> CreateInput<T>(Acquisition acquisition, IValueExtractor<T> valueExtractor) => null;
        internal virtual DataScoutInput<T> CreateInput<T>(Variable variable, IValueExtractor<T> valueExtractor) => null;

        /// <summary>Adds the input of an acquisition that this source reads; false for any other.</summary>
        public virtual bool TryAddInput(Acquisition acquisition, out IDataScoutInput dataScoutInput)
        {
            dataScoutInput = null;
            return false;
        }
        public abstract Task UpdateData(CancellationToken cancellationToken);

        public virtual void Zoom(long min, long max)
        {
            DisplayStart = min;
            DisplayEnd = max;
        }

        /// <summary>
        /// This shows the whole time range, setting DisplayStart before DisplayEnd.
        /// </summary>
        public virtual void ZoomOutMax() => Zoom(StartTime, EndTime);

        public virtual void Dispose()
        {
            // A copy is iterated because an input's Dispose raises RequestRemove, whose handlers
            // may change the collection.
            foreach (var input in _Inputs.ToList())
                input.Dispose();
            _Inputs.Clear();
        }
    }

    /// <summary>
    /// A chart input whose values are read from raw sample bytes by an extractor; cached samples go
    /// out to the displayers on <see cref="FlushSamples"/>.
    /// </summary>
    public abstract class DataScoutInput<T> : IDataScoutInput
    {
        private readonly List<long> _times = new List<long>();
        private readonly List<object> _values = new List<object>();
        private Color _drawColor;
        /// <summary>
        /// Inputs start out visible.
        /// </summary>
        private bool _showMarks, _visible = true;
        private Scope2DataType _dataType;

        protected DataScoutInput(string name, Scope2DataType dataType, IValueExtractor<T> valueExtractor)
        {
            Name = name;
            _dataType = dataType;
            ValueExtractor = valueExtractor;
        }

        public IValueExtractor<T> ValueExtractor { get; }
        public bool RefreshRequested { get; set; }
        public string Name { get; set; }

        public Color DrawColor
        {
            get { return _drawColor; }
            set { if (_drawColor != value) { _drawColor = value; Changed(DrawColorChanged, nameof(DrawColor)); } }
        }

        public bool ShowMarks
        {
            get { return _showMarks; }
            set { if (_showMarks != value) { _showMarks = value; Changed(ShowMarksChanged, nameof(ShowMarks)); } }
        }

        public bool Visible
        {
            get { return _visible; }
            set { if (_visible != value) { _visible = value; Changed(VisibleChanged, nameof(Visible)); } }
        }

        public Scope2DataType DataType
        {
            get { return _dataType; }
            set { if (_dataType != value) { _dataType = value; Changed(DataTypeChanged, nameof(DataType)); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler DrawColorChanged;
        public event EventHandler ShowMarksChanged;
        public event EventHandler VisibleChanged;
        public event EventHandler DataTypeChanged;
        public event EventHandler RequestRemove;
        public event EventHandler RequestRefresh;
        public event EventHandler Clear;
        public event EventHandler<FlushEventArgs> Flush;

        private void Changed(EventHandler handler, string name)
        {
            // The specific event fires before PropertyChanged.
            handler?.Invoke(this, EventArgs.Empty);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public T ReadValue(byte[] data, int offset) => ValueExtractor.ReadFromByteArray(data, offset);

        public void CacheSample(long time, object value)
        {
            // _times is the lock for both lists, which keeps times and values the same length and
            // index-aligned.
            lock (_times)
            {
                _times.Add(time);
                _values.Add(value);
            }
        }

        public void FlushSamples()
        {
            lock (_times)
            {
                // Copies are handed out so the lists can be cleared right after. Handlers run
                // while the lock is held, so CacheSample calls from other threads wait for them.
                Flush?.Invoke(this, new FlushEventArgs(new List<long>(_times), new List<object>(_values)));
                _times.Clear();
                _values.Clear();
            }
        }

        public void ClearSamples()
        {
            lock (_times)
            {
                // Clear is raised before the lists are emptied.
                Clear?.Invoke(this, EventArgs.Empty);
                _times.Clear();
                _values.Clear();
            }
        }

        /// <summary>
        /// Disposing only asks for removal and releases nothing itself.
        /// </summary>
        public void Dispose() => RequestRemove?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>An input reading its value at a byte offset of an analytics file's samples.</summary>
    public class DataScoutIoTFileInput<T> : DataScoutInput<T>, IDataScoutIoTFileInput
    {
        public DataScoutIoTFileInput(IotFileAcquisition acquisition, IValueExtractor<T> valueExtractor)
            : base(acquisition.SymbolName, acquisition.DataType, valueExtractor)
        {
            // Offset and size arrive from the acquisition as unsigned values and are cast to int.
            ByteOffset = (int)acquisition.ValueByteOffset;
            Size = (int)acquisition.VariableSize;
        }

        /// <summary>
        /// This constructor leaves Size at 0.
        /// </summary>
        public DataScoutIoTFileInput(Variable variable, uint offset, IValueExtractor<T> valueExtractor, Scope2DataType dataType)
            : base(variable.Name, dataType, valueExtractor)
        {
            ByteOffset = (int)offset;
        }

        public int ByteOffset { get; }
        public int Size { get; }

        /// <summary>
        /// The value is read at ByteOffset of each sample's data, and the extractor decides how
        /// many bytes it takes.
        /// </summary>
        public object ReadDataValue(TcIoTBinaryStreamSample sample) => ReadValue(sample.SampleData, ByteOffset);

        public void ReadValue(TcIoTBinaryStreamSample sample) => CacheSample(sample.Timestamp, ReadDataValue(sample));
    }

    /// <summary>The inputs of one read over an analytics file.</summary>
    public class DataScoutIoTFileInputCollection
    {
        private readonly List<IDataScoutIoTFileInput> _inputs;

        public DataScoutIoTFileInputCollection(IEnumerable<IDataScoutIoTFileInput> inputs)
        {
            _inputs = inputs.ToList();
        }

        /// <summary>Drops the samples the inputs hold.</summary>
        public void Clear() => _inputs.ForEach(x => x.ClearSamples());

        /// <summary>Hands every sample to every input, then flushes them.</summary>
        public void ReadValues(IEnumerable<TcIoTBinaryStreamSample> samples, CancellationToken token, out int sampleCount)
        {
            sampleCount = 0;
            foreach (var sample in samples)
            {
                // A cancel stops reading, but the samples read so far are still flushed.
                if (token.IsCancellationRequested)
                    break;
                _inputs.ForEach(x => x.ReadValue(sample));
                // sampleCount counts samples that were handed to every input.
                sampleCount++;
            }
            _inputs.ForEach(x => x.FlushSamples());
        }
    }
}
