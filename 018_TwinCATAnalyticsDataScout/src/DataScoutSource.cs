/*
 * Exposes a TrackEditor's tracks as an export source. LoadChannels, reached through Init or
 * InitAsync, builds the channel trees. InitRead lays out row positions and groups tracks on a
 * shared timeline into SourceContainers. ReadRowValues then builds each output row by pulling one
 * row from every group's inner IoT file source, opening the next data element's file as the sample
 * index moves on. Calls go Init, InitRead, ReadRowValues, CompleteRead; PushValues runs the last
 * three itself. _sample and _time hold the read position between enumerations.
 */
using TwinCAT.Measurement.Export.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TwinCAT.Analytics.DataScout
{
    public partial class DataScoutSource : ISource, IDisposable
    {
        /// <summary>
        /// One container per timeline group. It is null before InitRead and after CompleteRead.
        /// </summary>
        private List<SourceContainer> _trackSources;
        /// <summary>
        /// Row width without the time column: the final position left by AddTrack.
        /// </summary>
        private int _variableCount;
        /// <summary>
        /// Timestamp of the next row. It starts at the TrackEditor's StartTime and steps by
        /// CycleTime.
        /// </summary>
        private long _time;
        /// <summary>
        /// Index of the next track sample to emit; reading stops at MinSampleCount.
        /// </summary>
        private long _sample;
        
        /// <summary>
        /// Copied from InitRead's ref argument. When true, column 0 holds _time and every data
        /// value shifts one column right.
        /// </summary>
        private bool _startWithTime;
        
        private TrackEditor _dataScout;
        
        private readonly List<IProperty> _globalProperties;
        private List<IHierarchyChannel> _channels;
        private List<IChannel> _selectedChannels;
        
        private string _name;

        private bool _useOversampling;

        public DataScoutSource(DataScoutSourceConfiguration dataScout)
        {
            _useOversampling = false;

            _dataScout = dataScout.DataScout;
            _globalProperties = new List<IProperty>();
            _channels = new List<IHierarchyChannel>();
            _selectedChannels = new List<IChannel>();
            _name = dataScout.DataScout.Name;
        }

        public TrackEditor DataScout => _dataScout;

        public ReadOnlyCollection<IProperty> GlobalProperties => _globalProperties.AsReadOnly();

        public ReadOnlyCollection<IHierarchyChannel> Channels => _channels.AsReadOnly();

        public ReadOnlyCollection<IChannel> SelectedChannels => _selectedChannels.AsReadOnly();

        public bool CanHandleSyncPull => true;

        public bool CanAsyncPush => true;

        public int CanHandleColumn => 0;

        public int CanHandleRows => 1;

        public string Name => _name;

        /// <summary>
        /// Passed on to each inner source when ReadRowValues opens it, so a change only reaches
        /// sources opened afterwards.
        /// </summary>
        public bool UseOversampling 
        { 
            get => _useOversampling;
            set 
            { 
                if(_useOversampling != value)
                {
                    _useOversampling = value;
                }
            }
        }

        /// <summary>
        /// Only IoT file input targets are handled. The file source gets the element's variable
        /// names and its target start and end times; any other target type throws
        /// NotSupportedException.
        /// </summary>
        ISource CreateSource(DataElement element)
        {
            if (element.Target.TargetInfo is TwinCAT.Scope2.Communications.TargetDefinitions.TargetDefinition_IotFileInputSource target)
                return new IoTFileSource(new IoTFileSourceConfiguration(target.FilePath, element.Variables.Select(x => x.Name)), element.TargetStartTime, element.TargetEndTime);

            throw new System.NotSupportedException($"Target of type '{element.Target.TargetInfo.GetType().Name}' is not supported.");
        }        

        /// <summary>
        /// Walks a track tree in TrackOrder. For each leaf track it records the inclusive range of
        /// row positions the track takes and a value converter, then moves position past them.
        /// Example: a SingleTrack at 3 gets (3,3). A MultiTrack at 4 with variables [a,
        /// container{b,c}] gets (4,6) and leaves position at 7. Track types that match no case add
        /// nothing and take no position.
        /// </summary>
        void AddTrack(BaseTrack track, ref int position, ref List<Tuple<Tuple<int, int>, BaseTrack, Func<object, object>>> dataTracks)
        {
            switch(track)
            {
                case ContainerTrack container:
                    foreach (var ch in container.SubTracks.OrderBy(x => x.TrackOrder))
                    {
                        AddTrack(ch, ref position, ref dataTracks);
                    }
                    break;
                case MultiTrack multiTrack:
                    var start = position;
                    foreach(var variable in multiTrack.TrackVariables)
                    {
                        IncreasePosition(variable, ref position);
                    }
                    // Multi track values pass through unconverted.
                    dataTracks.Add(new Tuple<Tuple<int, int>, BaseTrack, Func<object, object>>(new Tuple<int, int>(start, position - 1), multiTrack, x=>x));
                    break;
                case SingleTrack single:
                    // Single values are cast to the track's DataType when one is set; otherwise
                    // they are left unchanged.
                    var scaleSFunk = single.DataType != null ? new Func<object, object>(x => single.DataType.Cast(x)) : new Func<object, object>(x => x);
                    dataTracks.Add(new Tuple<Tuple<int, int>, BaseTrack, Func<object, object>>(new Tuple<int, int>(position, position), single, scaleSFunk));
                    position++;
                    break;
                case ArrayTrack arrayTrack:
                    // An array value becomes an object[] with each element cast to BaseType, and a
                    // non-array value passes through. The whole array still takes one position.
                    var scaleAFunk = arrayTrack.BaseType != null ? new Func<object, object>(x =>
                    {
                        if (x is Array array)
                        {
                            var sampleVariables = new object[array.Length];
                            for (int i = 0; i < array.Length; i++)
                            {
                                sampleVariables[i] = arrayTrack.BaseType.Cast(array.GetValue(i));
                            }
                            return sampleVariables;
                        }
                        return x;
                    }) : new Func<object, object>(x => x);
                    dataTracks.Add(new Tuple<Tuple<int, int>, BaseTrack, Func<object, object>>(new Tuple<int, int>(position, position), arrayTrack, scaleAFunk));
                    position++;
                    break;
                default:
                    break;
            }                        
        }
        
        /// <summary>
        /// Counts leaf variables, expanding containers recursively, so each leaf takes one row
        /// position.
        /// </summary>
        void IncreasePosition(Variable variable, ref int position)
        {
            switch (variable)
            {
                case ContainerVariable container:
                    foreach (var sub in container.SubVariables)
                    {
                        IncreasePosition(sub, ref position);
                    }
                    break;
                default:
                    position++;
                    break;
            }
        }

        /// <summary>
        /// A dot is added only when parent is non-empty: ("", "x") gives "x", and ("a", "x") gives
        /// "a.x".
        /// </summary>
        private string CombineWithSeparator(string parent, string child)
        {
            return parent + (string.IsNullOrEmpty(parent) ? "" : ".") + child;
        }
                
        /// <summary>
        /// Rebuilds the channels from top-level tracks in TrackOrder. A Parentless MultiTrack gives
        /// one channel per variable instead of one for the track, and each other track gives one
        /// channel. The selected list is then refilled with every channel and all its descendants.
        /// </summary>
        private void LoadChannels()
        {
            _channels.Clear();

            foreach(var track in DataScout.SubTracks.OrderBy(x => x.TrackOrder))
            {
                if(track is MultiTrack multiTrack && multiTrack.ExportAs == MultiExport.Parentless)
                {
                    foreach (var variable in multiTrack.TrackVariables)
                    {
                        var ch = new DataScoutChannel(variable, (ulong)DataScout.CycleTime, "");
                        _channels.Add(ch);
                    }
                }
                else
                {
                    var baseCh = new DataScoutChannel(track, (ulong)DataScout.CycleTime, "");
                    _channels.Add(baseCh);
                }
            }

            _selectedChannels.Clear();
            foreach (var ch in _channels)
            {
                _selectedChannels.Add(ch);
                AddToSelected(ch.SubChannels);
            }
        }

        /// <summary>
        /// Adds each channel before its sub-channels, giving a depth-first pre-order list.
        /// </summary>
        private void AddToSelected(IEnumerable<IHierarchyChannel> add)
        {
            foreach (var ch in add)
            {
                _selectedChannels.Add(ch);
                AddToSelected(ch.SubChannels);
            }
        }
        private IChannel FindChannel(string symbolName)
        {
            return FindChannel(_channels, symbolName);
        }

        /// <summary>
        /// Checks every channel at this level before searching any sub-channel list, then searches
        /// the children in order. Returns null when no FullName matches.
        /// </summary>
        private IChannel FindChannel(IEnumerable<IHierarchyChannel> Variables, string symbolName)
        {
            foreach (var ch in Variables)
            {
                if (ch?.FullName == symbolName)
                    return ch;
            }
            foreach (var ch in Variables)
            {
                var fChann = FindChannel(ch.SubChannels, symbolName);
                if (fChann != null)
                {
                    return fChann;
                }
            }

            return null;
        }

        /// <summary>
        /// Appends leaf variables in order to the caller's list, expanding containers.
        /// </summary>
        private void FlattenVariables(IEnumerable<Variable> variable, ref List<Variable> variables)
        {
            foreach (var child in variable)
            {
                FlattenVariables(child, ref variables);
            }
        }

        private void FlattenVariables(Variable variable, ref List<Variable> variables)
        {
            switch (variable)
            {
                case ContainerVariable container:
                    foreach(var child in container.SubVariables)
                    {
                        FlattenVariables(child, ref variables);
                    }
                    break;
                default:
                    variables.Add(variable);
                    break;
            }
            
        }


        #region ISource members

        /// <summary>
        /// Disposes each group's enumerator and inner source, then drops the groups. Reading again
        /// needs a new InitRead.
        /// </summary>
        public void CompleteRead()
        {
            if(_trackSources != null)
            {
                foreach(var source in _trackSources)
                {
                    source.ReadEnumerator?.Dispose();
                    source.Source?.Dispose();
                }
            }
            _trackSources = null;
        }

        public void Init()
        {
            LoadChannels();
        }

        /// <summary>
        /// Runs LoadChannels on a thread-pool thread.
        /// </summary>
        public async Task InitAsync()
        {
            await Task.Run(() => LoadChannels());
        }        

        /// <summary>
        /// The row layout covers every track in TrackOrder. The Channels, StartTime and EndTime
        /// arguments do not change it.
        /// </summary>
        public void InitRead(IChannel[] Channels, long StartTime, long EndTime, ref bool StartWithTime)
        {
            _trackSources = new List<SourceContainer>();
            var position = 0;
            List<Tuple<Tuple<int, int>, BaseTrack, Func<object, object>>> tracks = new List<Tuple<Tuple<int, int>, BaseTrack, Func<object, object>>>();
            foreach (var track in DataScout.SubTracks.OrderBy(x => x.TrackOrder))
            {
                AddTrack(track, ref position, ref tracks);                
            }

            // The first remaining track seeds a group. Another remaining track joins only if, for
            // every data element of the seed, it has some element on the same timeline. A seed
            // with no data elements stays alone. Joined tracks are removed, so each track ends up
            // in exactly one group.
            while (tracks.Count > 0)
            {
                var dataTracks = new List<Tuple<Tuple<int, int>, BaseTrack, Func<object, object>>>();
                
                var item = tracks.First();
                tracks.Remove(item);
                dataTracks.Add(item);

                foreach (var track in tracks)
                {
                    var correspond = false;
                    foreach (var data in item.Item2.DataElements)
                    {
                        if(track.Item2.DataElements.Any(x=>x.SameTimeLine(data)))
                        {
                            correspond = true;
                        }
                        else
                        {
                            correspond = false;
                            break;
                        }
                    }
                    if (correspond)
                    {
                        dataTracks.Add(track);
                    }
                }

                // images lists the row positions the group fills in dataTracks order, which is
                // ascending. The i-th value of the inner row is later written to images[i], and
                // converter maps each position to its track's converter.
                List<int> images = new List<int>();
                Dictionary<int, Func<object, object>> converter = new Dictionary<int, Func<object, object>>();
                Dictionary<DataElement, IEnumerable<Variable>> Variables = new Dictionary<DataElement, IEnumerable<Variable>>();
                foreach(var track in dataTracks)
                {                    
                    for(int i = track.Item1.Item1; i<= track.Item1.Item2; i++)
                    {
                        images.Add(i);
                        converter.Add(i, track.Item3);
                    }
                }
                // For each seed element, gathers leaf variables in row-position order from the
                // element with the same TrackStartPosition in every group track. These names pick
                // the inner source's channels, so their order must match images. First throws if a
                // track has no element at that start position.
                foreach (var data in item.Item2.DataElements)
                {
                    var tempVar = new List<Variable>();
                    foreach (var track in dataTracks.OrderBy(x=>x.Item1.Item1))
                    {
                        FlattenVariables(track.Item2.DataElements.First(x => x.TrackStartPosition == data.TrackStartPosition).Variables, ref tempVar);
                    }
                    Variables.Add(data, tempVar);
                }

                // A group that contains a TimeTrack uses that track's first position as its
                // timeline column. Otherwise the timeline is off and the position is 0.
                var time = dataTracks.Where(x => x.Item2 is TimeTrack);
                var container = new SourceContainer(item.Item2.DataElements.ToArray(), images, converter, Variables, time?.Any()??false, time?.FirstOrDefault()?.Item1?.Item1??0);
                _trackSources.Add(container);

                // remove all already set tracks from the temporary list
                foreach (var track in dataTracks)
                {
                    if(tracks.Contains(track))
                    {
                        tracks.Remove(track);
                    }
                }
            }

            // position now equals the total number of leaf positions, which sets the row width.
            _variableCount = position;
            _time = _dataScout.StartTime;
            _sample = 0;
            _startWithTime = StartWithTime;
        }

        public IEnumerable<object[]> ReadRowValues(CancellationToken Token, InterpolationMode interpolation)
        {
            // prepare offset to set time values behind the data set
            var offset = _startWithTime == true? 1 : 0;
            // Runs for samples 0 up to MinSampleCount, so it yields MinSampleCount rows.
            while (_sample < DataScout.MinSampleCount)
            {
                // Positions that no group fills stay null.
                object[] row = new object[_variableCount + offset];
                if (_startWithTime) { row[0] = _time; }

                foreach (var source in _trackSources)
                {
                    // LastSample starts at -1, so each group opens its first reader at sample 0. A
                    // new reader opens once _sample passes the end of the current element. For
                    // example, an element with start 0 and 100 samples gives LastSample 99, so
                    // sample 100 opens the next element.
                    if(source.LastSample < _sample)
                    {
                        source?.ReadEnumerator?.Dispose();
                        source?.Source?.Dispose();
                        // Picks the first element with TrackStartPosition <= _sample <
                        // TrackStartPosition + SampleCount. First throws InvalidOperationException
                        // if no element covers the sample.
                        var current = source.DataElements.First(x => x.TrackStartPosition + x.SampleCount > _sample && !(x.TrackStartPosition > _sample));
                        var newSource = CreateSource(current);
                        newSource.UseOversampling = UseOversampling;
                        newSource.Init();
                        var d = source.HasTimeLine;
                        newSource.InitRead(newSource.Channels.Find(source.Variables[current].Select(x => x.Name)).ToArray(), current.TargetStartTime, current.TargetEndTime, ref d);
                        source.HasTimeLine = d;
                        source.Source = newSource;
                        source.LastSample = current.TrackStartPosition + current.SampleCount - 1;
                        source.ReadEnumerator = source.Source.ReadRowValues(Token, interpolation).GetEnumerator();
                        source.ReadEnumerator.MoveNext();
                    }
                    // With a timeline, the inner row carries time at index 0, so positions before
                    // the timeline column read one index later. Example: ImagePositions [5,6,7],
                    // timeline at 7, inner row [t,a,b]: 5 gets a, 6 gets b, and the skipped 7 gets
                    // t below.
                    for(var i = 0; i < source.ReadEnumerator.Current.Length; i++)
                    {
                        if(!source.HasTimeLine || source.TimeLineImagePosition != source.ImagePositions[i])
                        {
                            var pos = source.HasTimeLine && source.TimeLineImagePosition > source.ImagePositions[i] ? 1 : 0;
                            
                            row[source.ImagePositions[i] + offset] = source.Converter[source.ImagePositions[i]](source.ReadEnumerator.Current[i + pos]);
                        }                        
                    }
                    if(source.HasTimeLine)
                    {
                        row[source.TimeLineImagePosition + offset] = source.ReadEnumerator.Current[0];
                    }
                    // Every group steps once per output row, so all inner readers advance
                    // together.
                    source.ReadEnumerator.MoveNext();
                }
                yield return row;
                // _time advances by CycleTime per row, whatever the inner timestamps are.
                _time += DataScout.CycleTime;
                _sample++;
            }
        }

        /// <summary>
        /// Every track is read, as in InitRead, so the rows are those of the other overload.
        /// </summary>
        public IEnumerable<object[]> ReadRowValues(CancellationToken Token, IChannel[] channels, InterpolationMode interpolation)
        {
            // The channels argument is not used.
            return ReadRowValues(Token, interpolation);
        }

        /// <summary>
        /// Columns are not read (CanHandleColumn is 0).
        /// </summary>
        public IEnumerable<object> ReadColumnValues(IChannel Channel, long StartTime, long EndTime, CancellationToken Token)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes every row of the selected channels to the sink.
        /// </summary>
        public void PushValues(ISink Sink, long StartTime, long EndTime)
        {
            // Pushed rows have no leading time column, matching the channel array given to the
            // sink.
            var startWithTime = false;
            var channels = SelectedChannels.ToArray();
            InitRead(channels, StartTime, EndTime, ref startWithTime);
            foreach (var row in ReadRowValues(CancellationToken.None, InterpolationMode.Stair))
            {
                Sink.WriteDataRow(channels, row);
            }
            CompleteRead();
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;
        
        /// <summary>
        /// Only records that disposal happened. Inner sources are released by CompleteRead.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
