/*
 * Supplies analytics data from a TwinCAT IoT SQLite recording at Path to the DataScout inputs
 * registered on this source. A second file handle, _readOffsetFile, stays open while Path is set
 * and is used only to resolve variable names to byte offsets. Each data read opens its own file
 * instance and walks the binary stream samples between DisplayStart and DisplayEnd, skipping
 * samples by DownSampling. DownSampling is recomputed whenever the display window or Resolution
 * changes, and every change flags the inputs for refresh. Reads come in several forms: a refresh
 * of flagged inputs through UpdateData, producers that fill a BlockingCollection for a concurrent
 * consumer, eager lists, and a one-sample snapshot.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using TwinCAT.IoT.Communication.File;
    using TwinCAT.IoT.Communication.Stream;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;

    public class DataScoutIoTFileInputSource : DataScoutInputSource
    {
        /// <summary>
        /// Opened and disposed only by the Path setter, so it always belongs to the current Path
        /// and is null while Path is null or empty.
        /// </summary>
        private TcIoTFile _readOffsetFile = null;
        private string _path = default(string);

        public DataScoutIoTFileInputSource(IotFileAcquisition acq)
        {
            // Setting Path goes through the property, so it opens _readOffsetFile before Name is
            // derived from it.
            Path = acq.Path;
            Name = GetNameFromPath(Path);
            // Only the first record's time range is used, and First throws if the acquisition has
            // no records; times are stored as Windows file time ticks.
            StartTime = acq.Records.First().Record.TimeRange.StartTime.ToFileTime();
            EndTime = acq.Records.First().Record.TimeRange.EndTime.ToFileTime();
            SampleTime = acq.SampleTime;
        }

        public DataScoutIoTFileInputSource(string path, long startTime, long endTime, uint sampleTime)
        {
            Path = path;
            Name = GetNameFromPath(Path);
            StartTime = startTime;
            EndTime = endTime;
            SampleTime = sampleTime;
        }

        /// <summary>
        /// Takes the last two path segments, so on Windows "C:\data\line1\run.db" becomes
        /// "line1\run.db"; if DirectoryInfo rejects the path, for example a null path, the fixed
        /// label is returned instead.
        /// </summary>
        private static string GetNameFromPath(string path)
        {
            try
            {
                string name = "";
                DirectoryInfo info = new DirectoryInfo(path);
                name = info.Name;
                if (info.Parent != null)
                {
                    name = System.IO.Path.Combine(info.Parent.Name, name);
                }

                return name;
            }
            catch
            {
                return "Analytics-File";
            }
        }

        #region [Properties]

        /// <summary>
        /// Assigning the current value does nothing; otherwise the old offset file is disposed
        /// before the field changes and a new one is opened afterwards, each paired with its change
        /// notification.
        /// </summary>
        private string Path
        {
            get
            {
                return this._path;
            }
            set
            {
                if (this._path != value)
                {
                    this.OnBeforePathChanged();
                    this._path = value;
                    this.OnPathChanged();
                }
            }
        }

        private void OnBeforePathChanged()
        {
            this.RaisePropertyChanging("Path");

            if (_readOffsetFile != null)
            {
                _readOffsetFile.Dispose();
                _readOffsetFile = null;
            }
        }

        private void OnPathChanged()
        {
            this.RaisePropertyChanged("Path");
            if (!string.IsNullOrEmpty(Path))
            {
                _readOffsetFile = new TcIoTSqLiteFile(Path, true, false);
            }
        }

        #endregion

        /// <summary>
        /// TryAddInput's path check always passes here because Path was taken from the same
        /// acquisition, so the first input is registered right away.
        /// </summary>
        public static DataScoutIoTFileInputSource CreateInputSource(IotFileAcquisition acq, out IDataScoutInput input)
        {
            var source = new DataScoutIoTFileInputSource(acq);
            source.TryAddInput(acq, out input);
            return source;
        }

        #region [FileInput]

        private uint _SampleTime;
        public uint SampleTime
        {
            get
            {
                return this._SampleTime;
            }
            set
            {
                if (this._SampleTime != value)
                {
                    this._SampleTime = value;
                    this.OnSampleTimeChanged();
                }
            }
        }
        /// <summary>
        /// A new SampleTime neither recomputes DownSampling nor flags the inputs for refresh.
        /// </summary>
        private void OnSampleTimeChanged()
        {

        }

        private uint _DownSampling;
        public uint DownSampling
        {
            get
            {
                return this._DownSampling;
            }
            set
            {
                if (this._DownSampling != value)
                {
                    this._DownSampling = value;
                    this.OnDownSamplingChanged();
                }
            }
        }
        /// <summary>
        /// Calls SetInputRefreshRequested(true), the counterpart of the reset in UpdateData, so the
        /// next UpdateData reads again at the new step.
        /// </summary>
        private void OnDownSamplingChanged()
        {
            SetInputRefreshRequested(true);
        }

        #endregion

        /// <summary>
        /// Moves the blocking file read onto the thread pool so UpdateData can await it.
        /// </summary>
        private async Task ReadDataAsync(CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                ReadData(cancellationToken);
            });
        }

        /// <summary>
        /// Wraps only the file inputs whose RefreshRequested flag is set; other inputs keep
        /// whatever data they already hold.
        /// </summary>
        private DataScoutIoTFileInputCollection RefreshInputs()
        {
            return new DataScoutIoTFileInputCollection(_Inputs.OfType<IDataScoutIoTFileInput>().Where(x => x.RefreshRequested));
        }

        private void ReadData(CancellationToken cancellationToken)
        {
            ReadData(cancellationToken, RefreshInputs());
        }

        private void ReadData(CancellationToken cancellationToken, DataScoutIoTFileInputCollection inputs)
        {
            Stopwatch stopWatch1 = Stopwatch.StartNew();
            int sampleCount = 0;

            // The collection is cleared before ReadValues fills the inputs from the new sample
            // stream.
            inputs.Clear();
                    
            // A separate file instance is opened for each read and disposed when it ends,
            // independent of _readOffsetFile.
            using (TcIoTFile file = new TcIoTSqLiteFile(Path,true, false))
            {
                inputs.ReadValues(file.GetBinaryStreamSamples(DisplayStart, DisplayEnd, DownSampling), cancellationToken, out sampleCount);
            }

            stopWatch1.Stop();
            Trace.WriteLine(string.Format("Data Loaded {0} samples in {1}", sampleCount, stopWatch1.Elapsed));
        }

        /// <summary>
        /// Producer for a single input, adding one value per sample. CompleteAdding runs whether
        /// the loop finishes or breaks on cancellation, so a consumer enumerating the collection
        /// stops. If Add throws, for example when cancelled while blocked on a bounded collection,
        /// this call is skipped, which is why the ReadDataAsync wrappers call CompleteAdding in
        /// their catch.
        /// </summary>
        private void ReadData(CancellationToken cancellationToken, BlockingCollection<SingleValueSample> values, IDataScoutIoTFileInput input)
        {
            Stopwatch stopWatch1 = Stopwatch.StartNew();
            int sampleCount = 0;



            using (TcIoTFile file = new TcIoTSqLiteFile(Path, true, false))
            {
                foreach (var sample in file.GetBinaryStreamSamples(DisplayStart, DisplayEnd, DownSampling))
                {
                    if (cancellationToken.IsCancellationRequested)
                    { break; }

                    values.Add(new SingleValueSample(sample.Timestamp, input.ReadDataValue(sample)), cancellationToken);
                    sampleCount++;
                }
            }

            values.CompleteAdding();

            stopWatch1.Stop();
            Trace.WriteLine(string.Format("Data Loaded {0} samples in {1}", sampleCount, stopWatch1.Elapsed));
        }

        /// <summary>
        /// Same producer pattern for several inputs, with each sample's values keyed by input name.
        /// Two inputs with the same name make Dictionary.Add throw, and the async wrapper then
        /// completes the collection early.
        /// </summary>
        private void ReadData(CancellationToken cancellationToken, BlockingCollection<MultiValueSample> values, IEnumerable<IDataScoutIoTFileInput> inputs)
        {
            Stopwatch stopWatch1 = Stopwatch.StartNew();
            int sampleCount = 0;



            using (TcIoTFile file = new TcIoTSqLiteFile(Path, false, false))
            {
                foreach (var sample in file.GetBinaryStreamSamples(DisplayStart, DisplayEnd, DownSampling))
                {
                    if (cancellationToken.IsCancellationRequested)
                    { break; }

                    Dictionary<String, Object> readValues = new Dictionary<string, object>();
                    foreach(var input in inputs)
                    {
                        readValues.Add(input.Name, input.ReadDataValue(sample));
                    }
                    values.Add(new MultiValueSample(sample.Timestamp, readValues), cancellationToken);
                    sampleCount++;
                }
            }

            values.CompleteAdding();

            stopWatch1.Stop();
            Trace.WriteLine(string.Format("Data Loaded {0} samples in {1}", sampleCount, stopWatch1.Elapsed));
        }


        /// <summary>
        /// Loads every sample of the display window into memory at once. Any exception discards the
        /// partial results and returns null, so callers must check for null; an empty window yields
        /// an empty list.
        /// </summary>
        public IEnumerable<MultiValueSample> ReadData(IEnumerable<IDataScoutIoTFileInput> inputs)
        {
            var values = new List<MultiValueSample>();
            try
            {
                using (TcIoTFile file = new TcIoTSqLiteFile(Path, true, false))
                {
                    foreach (var sample in file.GetBinaryStreamSamples(DisplayStart, DisplayEnd, DownSampling))
                    {
                        Dictionary<String, Object> readValues = new Dictionary<string, object>();
                        foreach (var input in inputs)
                        {
                            readValues.Add(input.Name, input.ReadDataValue(sample));
                        }
                        values.Add(new MultiValueSample(sample.Timestamp, readValues));
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return values;
        }

        /// <summary>
        /// Single-input form of the eager read, with the same null-on-failure rule.
        /// </summary>
        public IEnumerable<SingleValueSample> ReadData(IDataScoutIoTFileInput input)
        {
            var values = new List<SingleValueSample>();
            try
            {
                using (TcIoTFile file = new TcIoTSqLiteFile(Path, true, false))
                {
                    foreach (var sample in file.GetBinaryStreamSamples(DisplayStart, DisplayEnd, DownSampling))
                    {
                        values.Add(new SingleValueSample(sample.Timestamp, input.ReadDataValue(sample)));
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return values;
        }

        
        /// <summary>
        /// Snapshot read: scans from DisplayStart to DisplayStart plus SampleTime with no
        /// downsampling, takes the first sample that carries data, adds one named value per input
        /// and stops. If no sample has data, values is left unchanged. Cancellation is checked only
        /// before the scan starts.
        /// </summary>
        private void ReadData(CancellationToken cancellationToken, List<SingleValueSample> values, IEnumerable<IDataScoutIoTFileInput> inputs)
        {
            Stopwatch stopWatch1 = Stopwatch.StartNew();
            if(cancellationToken.IsCancellationRequested)
            {
                return;
            }
            
            using (TcIoTFile file = new TcIoTSqLiteFile(Path, false, false))
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                foreach (var sample in file.GetBinaryStreamSamples(DisplayStart, DisplayStart + SampleTime, 1))
                {
                    if (sample.SampleData != null)
                    {
                        foreach(var input in inputs)
                        {
                            values.Add(new SingleValueSample(input.Name, input.ReadDataValue(sample)));
                        }
                        break;
                    }
                }
            }
            
            stopWatch1.Stop();
            Trace.WriteLine(string.Format("Data Loaded in {0}", stopWatch1.Elapsed));
        }

        /// <summary>
        /// Number of samples in the display window per unit of Resolution, using integer division;
        /// SampleTime must be nonzero. Example: a window of 25,000,000 with SampleTime 10,000 gives
        /// 2,500 samples, and Resolution 10 gives 250, rounded down to 200. Results up to 100 are
        /// kept as they are, anything below 1 (a window shorter than one step, or a reversed one)
        /// becomes 1, and Resolution 0 returns 100 instead of dividing by zero.
        /// </summary>
        private uint CalculateDownsampling()
        {
            if (Resolution == 0)
            {
                return 100;
            }
            long newDownSampling = (DisplayEnd - DisplayStart) / SampleTime / Resolution;

            if (newDownSampling > uint.MaxValue)
                newDownSampling = uint.MaxValue;

            if (newDownSampling > 100)
            {
                newDownSampling -= (newDownSampling % 100);
            }

            if (newDownSampling <= 0)
            {
                newDownSampling = 1;
            }

            return (uint)newDownSampling;
        }


        /// <summary>
        /// The display start, display end and resolution hooks all recompute the step; because the
        /// DownSampling setter ignores equal values, a change that gives the same step causes no
        /// refresh.
        /// </summary>
        protected override void OnDisplayStartChanged()
        {
            base.OnDisplayStartChanged();

            DownSampling = CalculateDownsampling();
        }

        protected override void OnDisplayEndChanged()
        {
            base.OnDisplayEndChanged();

            DownSampling = CalculateDownsampling();
        }

        protected override void OnResolutionChanged()
        {
            base.OnResolutionChanged();

            DownSampling = CalculateDownsampling();
        }

        /// <summary>
        /// Accepts only IoT file acquisitions for this same Path. An existing input with the same
        /// ByteOffset and Size is reused, so two acquisitions of the same bytes share one input;
        /// otherwise a new input is added. Both cases return true, and any other acquisition
        /// returns false with a null input.
        /// </summary>
        public override bool TryAddInput(Acquisition acquisition, out IDataScoutInput dataScoutInput)
        {
            if (acquisition is IotFileAcquisition fileAcq && fileAcq.Path == Path)
            {
                foreach (var input in _Inputs.OfType<IDataScoutIoTFileInput>())
                {
                    if (input.ByteOffset == fileAcq.ValueByteOffset &&
                       input.Size == fileAcq.VariableSize)
                    {
                        dataScoutInput = input;
                        return true;
                    }
                }
                dataScoutInput = AddInput(fileAcq);
                return true;
            }

            dataScoutInput = null;
            return false;
        }

        /// <summary>
        /// Reads only when a refresh was requested. The flags are cleared only if the read was not
        /// cancelled, so a cancelled read is tried again on the next call.
        /// </summary>
        public override async Task UpdateData(CancellationToken cancellationToken)
        {
            if (RefreshRequested)
            {
                await ReadDataAsync(cancellationToken);
                if (!cancellationToken.IsCancellationRequested)
                {
                    SetInputRefreshRequested(false);
                }
            }
        }

        public async Task ReadDataAsync(IDataScoutIoTFileInput input, BlockingCollection<SingleValueSample> values, CancellationToken token)
        {
            await Task.Run(() =>
            {
                try
                {
                    ReadData(token, values, input);
                }
                catch(Exception)
                {
                    // Completing the collection on failure lets a consumer that is blocked waiting
                    // for items finish.
                    values.CompleteAdding();
                }

            });
        }

        public async Task ReadDataAsync(IEnumerable<IDataScoutIoTFileInput> inputs, BlockingCollection<MultiValueSample> values, CancellationToken token)
        {
            await Task.Run(() =>
            {
                try
                {
                    ReadData(token, values, inputs);
                }
                catch (Exception)
                {
                    values.CompleteAdding();
                }

            });
        }

        /// <summary>
        /// All exceptions are swallowed, so values may be left partly filled or empty.
        /// </summary>
        public void ReadData(IEnumerable<IDataScoutIoTFileInput> inputs, List<SingleValueSample> values, CancellationToken token)
        {
            try
            {
                ReadData(token, values, inputs);
            }
            catch (Exception)
            {
            }
        }

        internal override DataScoutInput<T> CreateInput<T>(Acquisition acquisition, IValueExtractor<T> valueExtractor)
        {
            // The as cast passes null to the input constructor when the acquisition is not an IoT
            // file acquisition.
            return new DataScoutIoTFileInput<T>(acquisition as IotFileAcquisition, valueExtractor);
        }

        /// <summary>
        /// Resolves the variable's byte offset by name from the symbol table of _readOffsetFile. It
        /// returns null when no file is open because Path is empty. A missing data type or scope
        /// type falls back to the default Scope2DataType.
        /// </summary>
        internal override DataScoutInput<T> CreateInput<T>(Variable variable, IValueExtractor<T> valueExtractor)
        {
            if (_readOffsetFile != null)
            {
                var offset = _readOffsetFile.Symbols.SymbolInfo.Symbols.FindSymbol(variable.Name, false).Offset;

                return new DataScoutIoTFileInput<T>(variable,
                                                    offset,
                                                    valueExtractor,
                                                    variable.DataType?.ScopeType ?? default(Scope2DataType));
            }
            return null;
        }

        internal IDataScoutIoTFileInput AddInput(IotFileAcquisition iotAcq)
        {
            var newInput = base.AddInput(iotAcq) as IDataScoutIoTFileInput;
            // Flags a refresh so that the next UpdateData loads data for the new input.
            RefreshRequested = true;
            
            return newInput;
        }

        /// <summary>
        /// Unlike the acquisition overload, this adds only non-null inputs and does not set
        /// RefreshRequested.
        /// </summary>
        internal IDataScoutIoTFileInput AddInput(Variable variable)
        {
            var newInput = CreateInput(variable) as IDataScoutIoTFileInput;

		    if (newInput != null)
            {
                _Inputs.Add(newInput);
            }

            return newInput;
        }
    }
}
