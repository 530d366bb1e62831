namespace TwinCAT.Measurement.Export.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using TwinCAT.IoT.Communication.File;
    using TwinCAT.IoT.Communication.Stream;

    /// <summary>
    /// Implements a file source for <see cref="TcIoTFile"/> files for export.
    /// </summary>
    public class IoTFileSource : ISource, IDisposable
    {
        #region Fields

        /// <summary>
        /// Symbols defined to export
        /// </summary>
        private readonly List<string> Symbols;

         /// <summary>
        /// Path to RTS data
        /// </summary>
        private readonly string Path;

        /// <summary>
        /// TcIoT File
        /// </summary>
        private TcIoTFile file;

        /// <summary>
        /// Cycle time of the samples
        /// </summary>
        private uint CycleTime;

        /// <summary>
        /// Configured properties
        /// </summary>
        private readonly List<IProperty> _GlobalProperties;

        /// <summary>
        /// Available channels in the file
        /// </summary>
        private List<IoTFileChannel> _Channels;

        /// <summary>
        /// Selected channels
        /// </summary>
        private List<IoTFileChannel> _SelectedChannels;

        /// <summary>
        /// Lokal variable for oversampling state
        /// </summary>
        private bool _useOversampling;

        /// <summary>
        /// Start with time flag
        /// </summary>
        private bool _StartWithTime;

        /// <summary>
        /// Start time
        /// </summary>
        private long _StartTime;

        /// <summary>
        /// End time
        /// </summary>
        private long _EndTime;

        /// <summary>
        /// Variables stored during read.
        /// </summary>
        private List<IoTFileChannel> _Variables;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// Initialize the file source with configuration, starttime and endtime.
        /// </summary>
        public IoTFileSource(IoTFileSourceConfiguration Configuration, long StartTime, long EndTime)
        {
            // Oversampling is on by default and set through the property.
            UseOversampling = true;
            Path = Configuration.OriginPath;
            Symbols = Configuration.Symbols;
            _GlobalProperties = new List<IProperty>
            {
                new SingleProperty<string>("Path", Path),
                new MultiTimeProperty("Starttime", StartTime),
                new MultiTimeProperty("Endtime", EndTime)
            };

            // Only the last path segment is used as the source name.
            var info = new DirectoryInfo(Path);

            Name = info.Name;
        }

        #endregion

        #region Manage

        /// <summary>
        /// Initialize the source.
        /// </summary>
        public void Init()
        {
            // Same order as in InitAsync: the file and cycle time must exist before channels are
            // built.
            LoadFile();

            LoadChannels();
        }

        /// <summary>
        /// Initialize the source asynchronic.
        /// </summary>
        public async Task InitAsync()
        {
            // LoadChannels reads file and CycleTime, so it must wait for LoadFile to finish; the
            // awaits keep that order.
            await Task.Run(LoadFile);

            await Task.Run(LoadChannels);
        }

        /// <summary>
        /// Load the available channels from file
        /// </summary>
        void LoadChannels()
        {
            _Channels = new List<IoTFileChannel>();

            foreach (TcIoTSymbol symbol in file.Symbols.SymbolInfo.Symbols)
            {
                // Every channel gets the same cycle time, which is taken from the first header
                // only.
                _Channels.Add(new IoTFileChannel(symbol, CycleTime));
            }

            _SelectedChannels = new List<IoTFileChannel>();
            foreach (var symbol in Symbols)
            {
                // An unknown symbol adds null here; SelectedChannels filters it out through
                // OfType.
                _SelectedChannels.Add(FindChannel(symbol));
            }
        }

        /// <summary>
        /// Search a channel which matches with the parameter.
        /// </summary>
        IoTFileChannel FindChannel(string SymbolName)
        {
            return FindChannel(_Channels, SymbolName);
        }

        /// <summary>
        /// Recursive function for selecting the channels by name
        /// </summary>
        IoTFileChannel FindChannel(IEnumerable<IoTFileChannel> Variables, string SymbolName)
        {
            // All names on one level are compared before any child is searched, so a match higher
            // in the tree wins over a deeper one with the same name.
            foreach (var variable in Variables)
            {
                if (variable?.FullName == SymbolName)
                {
                    return variable;
                }
            }

            foreach (var variable in Variables)
            {
                // Returns the first match found in depth order of the parent channels, or null
                // when no channel matches.
                var child = FindChannel(variable.SubChannels.OfType<IoTFileChannel>(), SymbolName);

                if (child != null) { return child; }
            }

            return null;
        }

        /// <summary>
        /// Load file and header from mounted file.
        /// </summary>
        void LoadFile()
        {
            file = new TcIoTFile(Path, false, true, false, false, -1L);

            TcIoTBinaryStreamHeader header = file.GetFirstHeader();
            if (header != null)
            {
                // Without a header CycleTime keeps its default of 0.
                this.CycleTime = header.CycleTime;
            }
        }

        /// <summary>
        /// Indicate source can handle sync pull
        /// </summary>
        public bool CanHandleSyncPull => true;

        /// <summary>
        /// Indicate source can handle async writing
        /// </summary>
        public bool CanAsyncPush => false; // Sync file source only

        /// <summary>
        /// Indicate source can handle column based reading
        /// </summary>
        public int CanHandleColumn => 0; // Only rows reading is supported

        /// <summary>
        /// Indicate source can handle row based reading
        /// </summary>
        public int CanHandleRows => 1;

        /// <summary>
        /// Return the name of this source.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Return the global Properties
        /// </summary>
        public ReadOnlyCollection<IProperty> GlobalProperties => _GlobalProperties.AsReadOnly();

        /// <summary>
        /// Return all channels
        /// </summary>
        public ReadOnlyCollection<IHierarchyChannel> Channels => _Channels.OfType<IHierarchyChannel>().ToList().AsReadOnly();

        /// <summary>
        /// Return selected channels
        /// </summary>
        public ReadOnlyCollection<IChannel> SelectedChannels => _SelectedChannels.OfType<IChannel>().ToList().AsReadOnly();

        /// <summary>
        /// Return or set the use of oversampling 
        /// </summary>
        public bool UseOversampling
        {
            get
            {
                return _useOversampling;
            }
            set
            {
                if (_useOversampling != value)
                {
                    _useOversampling = value;
                }

            }
        }

        /// <summary>
        /// Push all events from this source.
        /// Not used
        /// </summary>
        public void PushValues(ISink Sink, long StartTime, long EndTime)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region Read

        /// <summary>
        /// Initialize before reading rows from file.
        /// </summary>
        public void InitRead(IChannel[] Channels, long StartTime, long EndTime, ref bool StartWithTime)
        {
            _StartWithTime = StartWithTime;
            _StartTime = StartTime;
            _EndTime = EndTime;
            _Variables = new List<IoTFileChannel>();
            if (_StartWithTime)
            {
                // A null entry marks the timestamp column; the readers below write the sample
                // timestamp wherever a channel slot is null, so this keeps the time in column 0.
                _Variables.Add(null);
            }
            // Channels that are not IoTFileChannel are left out, so the column count can be lower
            // than Channels.Length.
            _Variables.AddRange(Channels.OfType<IoTFileChannel>());
        }

        /// <summary>
        /// Read rows from file, ignore implicit channel selection
        /// </summary>
        public IEnumerable<object[]> ReadRowValues(System.Threading.CancellationToken token, InterpolationMode interpolation)
        {
            return ReadRowValues(token, _StartTime, _EndTime, _Variables, interpolation);
        }

        /// <summary>
        /// Read rows from file, channel selection with parameter.
        /// </summary>
        public IEnumerable<object[]> ReadRowValues(System.Threading.CancellationToken token, IChannel[] channels, InterpolationMode interpolation)
        {
            // The order of the passed channels is kept, so it also gives the column order.
            var _channels = channels.Select(x => x as IoTFileChannel).ToList();
            return ReadRowValues(token, _StartTime, _EndTime, _channels, interpolation);
        }

        /// <summary>
        /// Read rows based on start and endtime and selected channels.
        /// </summary>
        public IEnumerable<object[]> ReadRowValues(System.Threading.CancellationToken token, long _StartTime, long _EndTime, List<IoTFileChannel> channels, InterpolationMode interpolation)
        {
            // The factor is the longest array among the requested channels, and 0 when none is an
            // array. For example, arrays of 10 and 25 elements give 25, so each file sample
            // becomes 25 rows.
            int ovsFactor = GetOversamplingFactor(channels);

            // The range is passed to the file and then checked again here, inclusive at both ends,
            // so only samples with start <= Timestamp <= end are returned.
            IEnumerable<TcIoTBinaryStreamSample> samples = this.file.GetBinaryStreamSamples(_StartTime, _EndTime, 1u, null)
                .Where(x => InRange(x, _StartTime, _EndTime));

            // A factor of 0 or 1 would not spread anything, so those cases, or oversampling turned
            // off, give exactly one row per sample.
            if (UseOversampling && ovsFactor > 1)
            {
                return _ReadOversampledValues(samples, channels, ovsFactor, interpolation, CycleTime);
            }
            else
            {
                return _ReadValues(samples, channels);
            }
        }

        /// <summary>
        /// Private function for reading rows without oversampling support.
        /// </summary>
        static IEnumerable<object[]> _ReadValues(IEnumerable<TcIoTBinaryStreamSample> samples, List<IoTFileChannel> channels)
        {
            // Also lazy; each row array is new, so callers may keep it.
            foreach (TcIoTBinaryStreamSample sample in samples)
            {
                object[] Value = new object[channels.Count];
                for (int i = 0; i < channels.Count; i++)
                {
                    IoTFileChannel channel = channels[i];

                    // ReadValue is called once per channel and sample.
                    Value[i] = channel == null ? sample.Timestamp : channel.ReadValue(sample);
                }
                yield return Value;
            }
        }

        /// <summary>
        /// Read all samples out of file, based on oversampling.
        /// </summary>
        static IEnumerable<object[]> _ReadOversampledValues(IEnumerable<TcIoTBinaryStreamSample> samples, List<IoTFileChannel> channels, int ovsFactor, InterpolationMode interpolation, uint cycleTime)
        {
            // This is lazy: nothing is read from the file until the caller enumerates the rows, so
            // the source must not be disposed before then.
            foreach (var value in samples.SelectMany(x => _ReadInterpolation(x, channels, cycleTime, ovsFactor, interpolation)))
            {
                yield return value;
            }
        }

        /// <summary>
        /// Transpose values for interpolation
        /// </summary>
        static IEnumerable<object[]> Transpose(object[][] values, int firsDim, int secondDim)
        {
            // Every inner array must hold at least secondDim entries, or the read of values[j][i]
            // throws.
            for (int i = 0; i < secondDim; i++)
            {
                object[] Val = new object[firsDim];

                for (int j = 0; j < firsDim; j++)
                {
                    Val[j] = values[j][i];
                }
                yield return Val;
            }
        }
        /// <summary>
        /// Read interpolation values for supporting oversampling.
        /// </summary>
        static IEnumerable<object[]> _ReadInterpolation(TcIoTBinaryStreamSample sample, List<IoTFileChannel> channels, uint cycleTime, int ovsFactor, InterpolationMode interpolation)
        {
            object[][] values = new object[channels.Count][];

            for (int i = 0; i < channels.Count; i++)
            {
                values[i] = _ReadInterpolation(sample, channels[i], cycleTime, ovsFactor, interpolation);
            }

            // values is indexed [channel][step]; this turns it into ovsFactor rows, each
            // channels.Count wide. For example, 3 channels with factor 4 give 4 rows of 3 values.
            foreach (var values1 in Transpose(values, channels.Count, ovsFactor))
            {
                yield return values1;
            }
        }

        /// <summary>
        /// Interpolate values based on interpolation flag.
        /// </summary>
        static object[] _ReadInterpolation(TcIoTBinaryStreamSample sample, IoTFileChannel channel, uint cycleTime, int ovsFactor, InterpolationMode interpolation)
        {
            if(channel == null)
            {
                // Timestamp channel
                return InterpolationHelper.InterpolateTimeLine(sample.Timestamp, cycleTime, ovsFactor);
            }

            return InterpolationHelper.InterpolateValues(channel.ReadValue(sample), interpolation, ovsFactor);
        }

        /// <summary>
        /// Check if timestamp is in range
        /// </summary>
        static bool InRange(TcIoTBinaryStreamSample sample, long startTime, long endTime) => (sample.Timestamp >= startTime) && sample.Timestamp <= endTime ? true : false;

        /// <summary>
        /// Calculation highest oversamplingfactor
        /// </summary>
        static int GetOversamplingFactor(List<IoTFileChannel> Channels)
        {
            // Starting at 0 means a selection without arrays never turns on oversampling.
            int OversampingFactor = 0;

            foreach (IoTFileChannel channel in Channels.Where(x => x != null && x.IsArray))
            {
                if (channel.ArrayLength > OversampingFactor)
                {
                    OversampingFactor = channel.ArrayLength;
                }
            }
            return OversampingFactor;
        }

        /// <summary>
        /// Complete reading function.
        /// </summary>
        public void CompleteRead()
        {
            // The read state is reset so a later read must call InitRead again before the
            // parameterless ReadRowValues.
            _StartWithTime = false;
            _StartTime = 0;
            _EndTime = 0;
            _Variables = null;
        }
        #endregion
        #region Channel based

        /// <summary>
        /// Read column based function, not supported now.
        /// </summary>
        public IEnumerable<object> ReadColumnValues(IChannel Channel, long StartTime, long EndTime, CancellationToken Token)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Dispose Pattern Implementation

        /// <summary>
        /// Indicate this object is already disposed.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Dispose function
        /// Implemented IDispose pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first one.
            if (this.disposed)
            {
                return;
            }

            // The file is only released from Dispose(), not from the finalizer, because another
            // finalizable object may already have been collected at that point.
            if (disposing)
            {
                // free managed resources
                if (file != null)
                {
                    file.Dispose();
                    // Clearing the field lets a later Dispose see that nothing is left to release.
                    file = null;
                }
            }

            this.disposed = true;
        }

        /// <summary>
        /// dispose function
        /// Implemented IDisposable pattern.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Managed resources are already released, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~IoTFileSource()
        {
            this.Dispose(false);
        }
        #endregion
    }
}
