/*
 * Binds a Sequence to a BaseTrack and keeps a copy of a window of that track's samples, recorded
 * by LastStartPosition and LastEndPosition. Reference and the two positions use undoable setters:
 * each change is validated through an event, wrapped in a MeasurementCommand with undo and redo
 * lambdas, and appended to UndoRedoManager. Samples arrive in batches: CacheSample buffers them
 * under a lock, and FlushSamples appends the buffer to Data and stores the window bounds without
 * creating an undo entry. The Extend and Trim overrides grow or shrink Data from the reference's
 * DataElements and move the matching position. The static SaveData groups sequences by reference
 * and sample count, builds a symbol layout for each group (structs for multi-tracks, arrays for
 * array tracks, primitives otherwise), and writes each group's samples to a binary data file in
 * its own folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API;
using TwinCGO = TwinCAT.IoT.Communication;
using TwinCPTO = TwinCAT.IoT.Communication.PayLoad;
using TwinCSTO = TwinCAT.IoT.Communication.Stream;
using TwinCIFO = TwinCAT.IoT.Communication.File;
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities;
using OSC = TwinCAT.Scope2.Communications;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// A Sequence whose samples come from a BaseTrack; the position properties map Data index 0 and
    /// the last Data index back to sample indexes in that track.
    /// </summary>
    public class TrackSequence : Sequence
    {
        /// <summary>
        /// Raw samples added by CacheSample and not yet moved into Data; guarded by
        /// _changeChartDataLock and emptied by FlushSamples.
        /// </summary>
        private List<object> _values;

        /// <summary>
        /// Reference is assigned through its setter, so a non-null track is validated, supplies
        /// Name and DataType, and leaves an undo entry; a null track changes nothing because the
        /// field is already null.
        /// </summary>
        public TrackSequence(BaseTrack track)
        {
            _values = new List<object>();
            Reference = track;
        }

        private BaseTrack _reference;
        [ReadOnly(false)]
        [Browsable(true)]
        public BaseTrack Reference
        {
            get { return _reference; }
            set
            {
                // Assigning the track that is already set does nothing and records no undo entry.
                if (_reference != value)
                {
                    // The command label is built before validation, with the new value formatted
                    // ahead of the old one.
                    var cmd = new MeasurementCommand(string.Format("{0}.Reference <{1}->{2}>", Title, value, _reference), Namespace);
                    // If a ReferenceValidating handler cancels, the field keeps its old value and
                    // no command is recorded.
                    if (OnReferenceValidating(value))
                    {
                        cmd.PreValue = _reference;
                        cmd.SetValue = value;
                        // Undo and redo go through the same changing and changed notifications as
                        // a direct set, so Name and DataType are re-synced from whichever track is
                        // restored.
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeReferenceChanged();
                            _reference = (BaseTrack)preVal;
                            OnReferenceChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeReferenceChanged();
                            _reference = (BaseTrack)setVal;
                            OnReferenceChanged();
                        };
                        // PropertyChanging is raised only when a track was already set; the first
                        // assignment from null raises only the changed notifications.
                        if (_reference != null)
                            OnBeforeReferenceChanged();                        
                        
                        _reference = value;
                        OnReferenceChanged();
                        // The command is appended only after the new value is in place and its
                        // notifications have been raised.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when there are no subscribers or none set Cancel; overrides can veto a new
        /// reference before any state changes.
        /// </summary>
        protected internal virtual bool OnReferenceValidating(BaseTrack value)
        {
            var args = new ValidatingEventArgs(value);
            if (ReferenceValidating != null)
                ReferenceValidating(this, args);

            return !args.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReferenceValidating;

        protected internal virtual void OnBeforeReferenceChanged()
        {
            RaisePropertyChanging("Reference");
        }

        public event EventHandler ReferenceChanged;

        /// <summary>
        /// With a non-null track, Name is always copied from it; DataType is copied only for a
        /// SingleTrack, falling back to REAL64 when that track has no data type. A null track
        /// leaves Name and DataType unchanged.
        /// </summary>
        protected internal virtual void OnReferenceChanged()
        {
            if (_reference != null)
            {
                Name = _reference.Name;
                if (_reference is SingleTrack s)
                    DataType = s.DataType?.ScopeType ?? Scope2DataType.REAL64;
            }

            if (ReferenceChanged != null)
                ReferenceChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Reference", true);
        }

        /// <summary>
        /// Sample index in the reference track that Data[0] corresponds to; ExtendDataStart reads
        /// backwards from it, and MinStartIndex and MaxEndIndex use it.
        /// </summary>
        private long _lastStartPosition;
        [ReadOnly(false)]
        [Browsable(true)]
        public long LastStartPosition
        {
            get { return _lastStartPosition; }
            set
            {
                if (_lastStartPosition != value)
                {
                    // Unlike Reference, the position commands are recorded under Namespace +
                    // "Data".
                    var cmd = new MeasurementCommand(string.Format("{0}.LastStartPosition <{1}->{2}>", Title, value, _lastStartPosition), Namespace + "Data");
                    if (OnLastStartPositionValidating(value))
                    {
                        cmd.PreValue = _lastStartPosition;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeLastStartPositionChanged();
                            _lastStartPosition = (long)preVal;
                            OnLastStartPositionChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeLastStartPositionChanged();
                            _lastStartPosition = (long)setVal;
                            OnLastStartPositionChanged();
                        };

                        // Here PropertyChanging is raised on every accepted change, including the
                        // first one from zero.
                        OnBeforeLastStartPositionChanged();
                        _lastStartPosition = value;
                        OnLastStartPositionChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnLastStartPositionValidating(long value)
        {
            var args = new ValidatingEventArgs(value);
            if (LastStartPositionValidating != null)
                LastStartPositionValidating(this, args);

            return !args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> LastStartPositionValidating;

        protected internal virtual void OnBeforeLastStartPositionChanged()
        {
            RaisePropertyChanging("LastStartPosition");
        }

        public event EventHandler LastStartPositionChanged;

        protected internal virtual void OnLastStartPositionChanged()
        {
            if (LastStartPositionChanged != null)
                LastStartPositionChanged(this, EventArgs.Empty);
            RaisePropertyChanged("LastStartPosition", true);
        }

        /// <summary>
        /// Sample index in the reference track of the last element in Data; ExtendDataEnd reads
        /// forward from the sample after it.
        /// </summary>
        private long _lastEndPosition;
        [ReadOnly(false)]
        [Browsable(true)]
        public long LastEndPosition
        {
            get { return _lastEndPosition; }
            set
            {
                if (_lastEndPosition != value)
                {
                    var cmd = new MeasurementCommand(string.Format("{0}.LastEndPosition <{1}->{2}>", Title, value, _lastEndPosition), Namespace + "Data");
                    if (OnLastEndPositionValidating(value))
                    {
                        cmd.PreValue = _lastEndPosition;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeLastEndPositionChanged();
                            _lastEndPosition = (long)preVal;
                            OnLastEndPositionChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeLastEndPositionChanged();
                            _lastEndPosition = (long)setVal;
                            OnLastEndPositionChanged();
                        };

                        OnBeforeLastEndPositionChanged();
                        _lastEndPosition = value;
                        OnLastEndPositionChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnLastEndPositionValidating(long value)
        {
            var args = new ValidatingEventArgs(value);
            if (LastEndPositionValidating != null)
                LastEndPositionValidating(this, args);

            return !args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> LastEndPositionValidating;

        protected internal virtual void OnBeforeLastEndPositionChanged()
        {
            RaisePropertyChanging("LastEndPosition");
        }

        public event EventHandler LastEndPositionChanged;

        protected internal virtual void OnLastEndPositionChanged()
        {
            if (LastEndPositionChanged != null)
                LastEndPositionChanged(this, EventArgs.Empty);
            RaisePropertyChanged("LastEndPosition", true);
        }


        /// <summary>
        /// Shared by CacheSample and FlushSamples, so a sample is never added while the buffer is
        /// being copied or cleared; a sample cached during a flush waits and lands in the next
        /// batch.
        /// </summary>
        private object _changeChartDataLock = new object();
        public void CacheSample(object value)
        {
            lock (_changeChartDataLock)
            {
                _values.Add(value);
            }
        }

        /// <summary>
        /// Does nothing while Reference is null, and the buffered samples stay for a later call.
        /// Inserting at Data.Count appends the batch to the end of Data.
        /// </summary>
        public void FlushSamples(long startPos, long endPos)
        {
            if (Reference != null)
            {
                lock (_changeChartDataLock)
                {
                    var data = new List<object>();
                    // For a SingleTrack with a known data type each value is converted by that
                    // type's Cast; every other track inserts the buffered objects as they are.
                    if (Reference is SingleTrack sTrack && sTrack.DataType != null)
                    {
                        foreach (var val in _values)
                            data.Add(sTrack.DataType.Cast(val));
                        _insertData(Data.Count, data);
                    }
                    else
                    {
                        _insertData(Data.Count, _values);
                    }

                    // The fields are written directly, bypassing the setters, so a flush creates
                    // no undo entry and raises no position change events.
                    _lastStartPosition = startPos;
                    _lastEndPosition = endPos;
                    _values.Clear();
                }
            }
        }

        /// <summary>
        /// Builds one struct type for a MultiTrack with one member per top-level TrackVariable,
        /// filling dataSymbolNames with each referenced variable's path under fullName.
        /// arrayStartIndex is shared across all members so LinkVariables can find each array's
        /// first index. The struct gets a name free in the stream, and its size is read after the
        /// type is created.
        /// </summary>
        private static void CreateStructure(ref TwinCGO.Stream.TcIoTSymbolStream symStream, MultiTrack track, List<MultiTrackSequence> sequences, string fullName, ref Dictionary<Sequence, string> dataSymbolNames, out string dataType, out uint dataTypeSize)
        {
            var arrayStartIndex = new Dictionary<Variable, int>();

            List<TwinCPTO.TcJsonValue> memberTypes = new List<TwinCPTO.TcJsonValue>();
            foreach (Variable var in track.TrackVariables)
            {
                memberTypes.Add(GenerateStructure(ref symStream, var, sequences, fullName, ref dataSymbolNames, ref arrayStartIndex));
            }
            dataType = GetAvailableStructName(ref symStream, track.StructName);
            symStream.CreateStructuredType(dataType, memberTypes);
            dataTypeSize = (uint)symStream.GetTypeByteSize(dataType);
        }
        /// <summary>
        /// Creates a single array type of the track's base type (REAL64 when none) and ArrayLength.
        /// Sequence i in list order is mapped to element i: for "Data.Arr" and three sequences, the
        /// paths are Data.Arr[0], Data.Arr[1] and Data.Arr[2]. Add throws if a sequence is already
        /// in the dictionary.
        /// </summary>
        private static void CreateArray(ref TwinCGO.Stream.TcIoTSymbolStream symStream, ArrayTrack track, List<ArrayTrackSequence> sequences, string fullName, ref Dictionary<Sequence, string> dataSymbolNames, out string dataType, out uint dataTypeSize)
        {
            dataType = symStream.CreateArray(Acquisition.FromScopeDataType(track.BaseType?.ScopeType ?? Scope2DataType.REAL64), track.ArrayLength, -1);
            dataTypeSize = (uint)symStream.GetTypeByteSize(dataType);
            for (int i = 0; i < sequences.Count; i++)
                dataSymbolNames.Add(sequences[i], string.Format("{0}[{1}]", fullName, i));
        }
        /// <summary>
        /// A null name falls back to "ExportStruct". The counter is appended to the base name
        /// rather than accumulated, so the candidates run "Foo", "Foo0", "Foo1" until one is not
        /// yet defined in the stream.
        /// </summary>
        private static string GetAvailableStructName(ref TwinCGO.Stream.TcIoTSymbolStream symStream, string name)
        {
            string baseName = name ?? "ExportStruct";
            string newName = baseName;
            int i = 0;
            while (symStream.TypeExists(newName))
            {
                newName = baseName + i.ToString();
                i++;
            }
            return newName;
        }
        /// <summary>
        /// Returns the smallest trailing "[n]" index among the variables' short names, or 0 when
        /// none match. For "a[3]" and "a[4]" it returns 3.
        /// </summary>
        private static int FindIndex(IEnumerable<Variable> variables)
        {
            var indice = new List<int>();
            foreach (var variable in variables)
            {
                var m = Regex.Match(variable.ShortName, @"(\[(?<index>\d+)\])$");
                // A successful match yields three groups: the whole match, the unnamed outer
                // parentheses and the named index group.
                if (m.Success && m.Groups.Count == 3 && int.TryParse(m.Groups["index"].Value, out int index))
                    indice.Add(index);
            }
            return indice.DefaultIfEmpty(0).Min();
        }

        /// <summary>
        /// Returns the member description for one variable and records the path of any sequence
        /// referencing it. A non-array struct container becomes a nested struct type built by
        /// recursion. Any other container becomes an array type described by CreateArrayStructure
        /// and mapped element by element by LinkVariables. A leaf becomes its primitive type, with
        /// REAL64 as the fallback.
        /// </summary>
        private static TwinCPTO.TcJsonValue GenerateStructure(ref TwinCGO.Stream.TcIoTSymbolStream symStream, Variable variable, List<MultiTrackSequence> sequences, string parentName, ref Dictionary<Sequence, string> dataSymbolNames, ref Dictionary<Variable, int> arrayStartIndexe)
        {
            var employedSequence = sequences.FirstOrDefault(x => x.ReferenceVariable == variable);
            if (variable is ContainerVariable var)
            {
                if (!var.IsArray && var.DataType == TypeManager.Instance.GetStructType())
                {
                    string stuctName = GetAvailableStructName(ref symStream, var.StructName);
                    string fullName = parentName + "." + variable.ShortName;
                    if (!symStream.TypeExists(stuctName))
                    {
                        List<TwinCPTO.TcJsonValue> memberTypes = new List<TwinCPTO.TcJsonValue>();
                        foreach (Variable subVar in var.SubVariables)
                        {
                            memberTypes.Add(GenerateStructure(ref symStream, subVar, sequences, fullName, ref dataSymbolNames, ref arrayStartIndexe));
                        }
                        symStream.CreateStructuredType(stuctName, memberTypes);
                    }
                    // A sequence may reference the struct container itself; it then exports the
                    // struct's full path.
                    if (employedSequence != null)
                        dataSymbolNames[employedSequence] = fullName;
                    return new TwinCPTO.TcJsonValue(variable.ShortName, 0, stuctName, "", false);
                }
                else
                {
                    // arrayInfos collects one entry per nesting level of the array; baseType is
                    // filled in by the innermost element.
                    var arrayInfos = new List<TwinCSTO.TcIoTArrayInfo>();
                    {
                        string baseType = null;
                        CreateArrayStructure(ref symStream, var, sequences, parentName, ref dataSymbolNames, ref arrayStartIndexe, ref arrayInfos, ref baseType, 0);
                        var type = symStream.CreateArray(baseType, arrayInfos, -1);
                        // isArray is false so the array variable itself gets parentName.ShortName,
                        // while its elements get bracketed indexes starting at the index FindIndex
                        // recorded.
                        LinkVariables(variable, 0, false, sequences, parentName, ref dataSymbolNames, ref arrayStartIndexe);
                        return new TwinCPTO.TcJsonValue(variable.ShortName, 0, type, "", false);
                    }
                }
            }
            else
            {
                if (employedSequence != null)
                    dataSymbolNames[employedSequence] = parentName + "." + variable.ShortName;
                return new TwinCPTO.TcJsonValue(variable.ShortName, 0, Acquisition.FromScopeDataType(variable.DataType?.ScopeType ?? Scope2DataType.REAL64), "", false);
            }
        }
        /// <summary>
        /// Describes an array type by following only the first element at each nesting level,
        /// adding one dimension per array level. The descent stops at a struct, where baseType
        /// becomes the struct type that GenerateStructure registers, or at a leaf, where baseType
        /// becomes the primitive type. For "Arr" with leaf elements "Arr[1]" and "Arr[2]" it adds a
        /// dimension of level 0, count 2 and start index 1. A container with no sub-variables adds
        /// a dimension of count 0 and leaves baseType as passed in.
        /// </summary>
        private static void CreateArrayStructure(ref TwinCGO.Stream.TcIoTSymbolStream symStream, Variable variable, List<MultiTrackSequence> sequences, string parentName, ref Dictionary<Sequence, string> dataSymbolNames, ref Dictionary<Variable, int> arrayStartIndexe, ref List<TwinCSTO.TcIoTArrayInfo> arrayInfos, ref string baseType, uint level)
        {
            if (variable is ContainerVariable var)
            {
                if (!var.IsArray && var.DataType == TypeManager.Instance.GetStructType())
                {
                    /* struct type */
                    TwinCPTO.TcJsonValue m = GenerateStructure(ref symStream, variable, sequences, parentName, ref dataSymbolNames, ref arrayStartIndexe);
                    // GenerateStructure may store a path for a sequence on this element struct
                    // here; dataSymbolNames uses indexer assignment, so LinkVariables can later
                    // replace it with the bracketed element path.
                    baseType = m.DataType;
                    return;
                }
                else
                {
                    /* array type */
                    int startIndex = FindIndex(var.SubVariables);
                    arrayStartIndexe[var] = startIndex;
                    var arrayInfo = new TwinCSTO.TcIoTArrayInfo(level, (uint)var.SubVariables.Count, startIndex);
                    arrayInfos.Add(arrayInfo);
                    if (var.SubVariables.Any())
                    {
                        CreateArrayStructure(ref symStream, var.SubVariables.First(), sequences, parentName, ref dataSymbolNames, ref arrayStartIndexe, ref arrayInfos, ref baseType, level + 1);
                        return;
                    }
                }
            }
            else
            {
                baseType = Acquisition.FromScopeDataType(variable.DataType?.ScopeType ?? Scope2DataType.REAL64);
            }
        }
        /// <summary>
        /// Walks a variable tree and stores each referenced sequence's full path. Array elements
        /// get "[index]" and struct members get ".ShortName". For parent "Data.M" and array "Arr"
        /// starting at 1, the paths are Data.M.Arr, Data.M.Arr[1] and Data.M.Arr[2].
        /// </summary>
        private static void LinkVariables(Variable variable, int arrayIndex, bool isArray, List<MultiTrackSequence> sequences, string parentName, ref Dictionary<Sequence, string> dataSymbolNames, ref Dictionary<Variable, int> arrayStartIndexe)
        {
            string fullName;
            if (isArray)
                fullName = parentName + "[" + arrayIndex + "]";
            else
                fullName = parentName + "." + variable.ShortName;

            var sequence = sequences.FirstOrDefault(x => x.ReferenceVariable == variable);
            if (sequence != null)
                dataSymbolNames[sequence] = fullName;

            if (variable is ContainerVariable var)
            {
                // Containers with no recorded start index, such as structs, begin at 0; for struct
                // members the index is not used because their children get dotted names.
                var initIndex = 0;
                if (arrayStartIndexe.ContainsKey(var))
                    initIndex = arrayStartIndexe[var];

                for (int i = 0; i < var.SubVariables.Count; i++)
                {
                    // Children are treated as array elements whenever the container is an array or
                    // is not the struct type.
                    LinkVariables(var.SubVariables[i], initIndex + i, var.IsArray || var.DataType != TypeManager.Instance.GetStructType(), sequences, fullName, ref dataSymbolNames, ref arrayStartIndexe);
                }
            }
        }
        /// <summary>
        /// Exports the sequences in groups until each one has been written, with one folder and one
        /// data file per group, and returns one IotMultiSequenceData per exported sequence. Any
        /// exception empties the result; folders and files already written stay on disk.
        /// </summary>
        public static IEnumerable<SequenceDataSource> SaveData(IEnumerable<TrackSequence> sequences, SequenceExportOptions exportOptions, string baseFolder)
        {
            var data = new List<IotFileSequenceData>();
            TwinCIFO.TcIoTFileDataWriter dataWriter = null;

            try
            {
                var sequencesToSerialize = new List<TrackSequence>(sequences);
                // Grouping by Reference lets all sequences of one multi-track or array track be
                // exported as a single composite symbol.
                var multiTrackSequenceGroups = sequences.OfType<MultiTrackSequence>().GroupBy(x => x.Reference).ToList();
                var arrayTrackSequenceGroups = sequences.OfType<ArrayTrackSequence>().GroupBy(x => x.Reference).ToList();
                while (sequencesToSerialize.Count > 0)
                {
                    int sampleCount;
                    var curSequences = new List<TrackSequence>();

                    // Multi-track groups are taken first, then array-track groups, then plain
                    // sequences by the sample count of the first one left. A group uses the
                    // smallest sample count among its members, so the write loop only reads
                    // indexes every member has.
                    if (multiTrackSequenceGroups.Count > 0)
                    {
                        var multiTracksAndVariableGroup = multiTrackSequenceGroups.First();
                        sampleCount = multiTracksAndVariableGroup.Min(x => x.SampleCount);

                        foreach (var curSequence in multiTracksAndVariableGroup)
                        {
                            curSequences.Add(curSequence);
                            sequencesToSerialize.Remove(curSequence);
                        }

                        multiTrackSequenceGroups.Remove(multiTracksAndVariableGroup);
                    }
                    else if (arrayTrackSequenceGroups.Count > 0)
                    {
                        var arrayAndArrayGroup = arrayTrackSequenceGroups.First();
                        sampleCount = arrayAndArrayGroup.Min(x => x.SampleCount);

                        foreach (var curSequence in arrayAndArrayGroup)
                        {
                            curSequences.Add(curSequence);
                            sequencesToSerialize.Remove(curSequence);
                        }

                        arrayTrackSequenceGroups.Remove(arrayAndArrayGroup);
                    }
                    else
                        sampleCount = sequencesToSerialize.First().SampleCount;

                    // Any remaining sequence with exactly this sample count joins the group. If a
                    // multi group has 100 samples, plain sequences of 100 samples share its file,
                    // while sequences of 50 samples wait for a later pass.
                    curSequences.AddRange(sequencesToSerialize.Where(x => x.SampleCount == sampleCount));
                    foreach (var curSequence in curSequences)
                        sequencesToSerialize.Remove(curSequence);

                    var symbolInfoWriter = new TwinCSTO.TcIoTSymbolStream(true);
                    var dataConverters = new Dictionary<Sequence, Tuple<TwinCSTO.TcIoTSymbol, Func<object, byte[]>>>();
                    var symbolPaths = new Dictionary<Sequence, string>();
                    var exportSymbolNames = new Dictionary<Sequence, string>();
                    // Running byte offset, so symbols are laid out one after another: plain
                    // sequences first, then structs, then arrays.
                    uint offset = 0;
                    foreach (var curSingleSequence in from x in curSequences where !(x is MultiTrackSequence || x is ArrayTrackSequence) select x)
                    {
                        string symbolName = "Data." + curSingleSequence.Name;
                        // The name may be adjusted by reference against the paths already taken in
                        // symbolPaths.
                        TrackEditorHelper.CheckNameValidity(symbolPaths.Values, ref symbolName);

                        symbolPaths.Add(curSingleSequence, symbolName);
                        symbolInfoWriter.AddNewSymbol(symbolName, "", curSingleSequence.GetIotType(), 0, offset, "", new List<KeyValuePair<string, string>>());

                        exportSymbolNames.Add(curSingleSequence, symbolName);
                        offset += curSingleSequence.GetByteSize();
                    }
                    foreach (var curMultiTracks in from x in curSequences.OfType<MultiTrackSequence>() group x by x.Reference)
                    {
                        string symbolName = "Data." + curMultiTracks.Key.Name;
                        TrackEditorHelper.CheckNameValidity(symbolPaths.Values, ref symbolName);
                        string dataType;
                        uint dataTypeSize;
                        // symbolPaths is passed as the path dictionary, so every member path lands
                        // where the converters are built from. exportSymbolNames maps every
                        // sequence of the track to the top-level symbol.
                        CreateStructure(ref symbolInfoWriter, curMultiTracks.Key as MultiTrack, curMultiTracks.ToList(), symbolName, ref symbolPaths, out dataType, out dataTypeSize);
                        symbolInfoWriter.AddNewSymbol(symbolName, "", dataType, 0, offset, "", new List<KeyValuePair<string, string>>());
                        offset += dataTypeSize;
                        foreach (Sequence curSequence in curMultiTracks)
                            exportSymbolNames.Add(curSequence, symbolName);

                    }
                    foreach (var curArrayTrack in from x in curSequences.OfType<ArrayTrackSequence>() group x by x.Reference)
                    {
                        string symbolName = "Data." + curArrayTrack.Key.Name;
                        TrackEditorHelper.CheckNameValidity(symbolPaths.Values, ref symbolName);
                        string dataType;
                        uint dataTypeSize;
                        CreateArray(ref symbolInfoWriter, curArrayTrack.Key as ArrayTrack, curArrayTrack.ToList(), symbolName, ref symbolPaths, out dataType, out dataTypeSize);
                        symbolInfoWriter.AddNewSymbol(symbolName, "", dataType, 0, offset, "", new List<KeyValuePair<string, string>>());
                        offset += dataTypeSize;
                        foreach (Sequence curSequence in curArrayTrack)
                            exportSymbolNames.Add(curSequence, symbolName);
                    }
                    // Pairs each sequence with its symbol in the stream and its value converter;
                    // one converted Data[j] value per entry makes up sample j.
                    foreach (var tp in symbolPaths)
                    {
                        dataConverters.Add(tp.Key, new Tuple<TwinCSTO.TcIoTSymbol, Func<object, byte[]>>(symbolInfoWriter.Symbols.FindSymbol(tp.Value, false), tp.Key.GetValueConverter()));
                    }

                    var streamInfo = new TwinCPTO.TcIoTStream_Symbols(symbolInfoWriter);
                    // The layout must exist before streamInfo.DataSize is read for the header.
                    streamInfo.SymbolStream.CreateLayout(true);

                    // The start time is a Windows file time, and each sample's timestamp is that
                    // time plus j times header.CycleTime.
                    long startTime = DateTime.Now.ToFileTime();
                    // The folder is named after the sample count and gets "(1)", "(2)" and so on
                    // when taken: if "…\100" exists, "…\100(1)" is tried next.
                    string baseDir = baseFolder + "\\" + sampleCount;
                    int i = 1;
                    while (Directory.Exists(baseDir))
                    {
                        baseDir = baseFolder + "\\" + sampleCount + "(" + i + ")";
                        i++;
                    }
                    using (var fileDataWriter = new TwinCIFO.TcIoTFileWriter(baseDir, streamInfo.SymbolStream, false))
                    {
                        // HeadTimeStamp selects the compressed header format, and Compressed
                        // selects Lz4 for the header and the data file writer.
                        TwinCGO.Stream.TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags headerFlags = TwinCGO.Stream.TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.FormatHeaderUncompressed;
                        if (exportOptions.HasFlag(SequenceExportOptions.HeadTimeStamp))
                            headerFlags = TwinCGO.Stream.TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.FormatHeaderCompressed;

                        TwinCGO.Stream.TcIoTBinaryStreamHeader.AnalyticsCompressionMethod compressionMethod = TwinCGO.Stream.TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.None;
                        if (exportOptions.HasFlag(SequenceExportOptions.Compressed))
                            compressionMethod = TwinCGO.Stream.TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.Lz4;

                        TwinCGO.Stream.TcIoTBinaryStreamHeader header = new TwinCGO.Stream.TcIoTBinaryStreamHeader(1, 1, (uint)streamInfo.DataSize, compressionMethod, headerFlags, 10000, streamInfo.SymbolStream.Header.Hash);
                        for (int j = 0; j < sampleCount; j++)
                        {
                            // The data file is created lazily on the first sample, so a group with
                            // zero samples never creates one, and the Flush call after the loop
                            // skips it.
                            if (dataWriter == null)
                            {
                                if (exportOptions.HasFlag(SequenceExportOptions.Compressed))
                                {
                                    header.StreamStartTime = startTime;
                                    dataWriter = fileDataWriter.CreateDataFileCompressWriter($"Acquisition-{DateTime.FromFileTime(startTime).ToString("yyyy-MM-ddTHH-mm-ss-fff")}#{"Record0"}.tay", header, "Record0", TwinCGO.Stream.TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.Lz4, 8, -1);
                                }
                                else
                                {
                                    header.StreamStartTime = startTime;
                                    dataWriter = fileDataWriter.CreateDataFileWriter($"Acquisition-{DateTime.FromFileTime(startTime).ToString("yyyy-MM-ddTHH-mm-ss-fff")}#{"Record0"}.tay", header, "Record0");
                                }
                            }

                            // Each sample buffer is sized to the layout's DataSize, and every
                            // converter writes its symbol's bytes from the sequence's Data[j].
                            using (var sampleWriter = new TwinCGO.Stream.TcIoTBinaryStreamSampleWriter(header.DataSize))
                            {
                                sampleWriter.Timestamp = (startTime + j * header.CycleTime);
                                foreach (var it in dataConverters)
                                {
                                    sampleWriter.Write(it.Value.Item1, it.Value.Item2(it.Key.Data[j]));
                                }
                                sampleWriter.Flush();
                                dataWriter.Write(sampleWriter.Sample);
                            }
                        }
                        // The writer is null here when the group had zero samples.
                        dataWriter?.Flush();
                        string tasPath = Sequence.GetTasPath(new DirectoryInfo(fileDataWriter.Folder), false);
                        foreach (var items in exportSymbolNames)
                        {
                            data.Add(new IotMultiSequenceData(items.Key, items.Value, tasPath));
                        }
                    }
                    // Disposing and clearing the writer after each group makes the next group
                    // create its own file and keeps finally from disposing it twice.
                    if (dataWriter != null)
                    {
                        dataWriter.Dispose();
                        dataWriter = null;
                    }
                    symbolInfoWriter.Dispose();
                }
            }
            catch
            {
                // On any failure the caller gets an empty result instead of a partial one.
                data.Clear();
            }
            finally
            {
                // Closes a writer left open when an exception interrupted a group.
                if (dataWriter != null)
                    dataWriter.Dispose();
            }

            return data;
        }

        /// <summary>
        /// Uses the element's first variable, or null when it has none; overrides can pick a
        /// different variable.
        /// </summary>
        protected virtual Variable GetElementVariable(DataElement element)
        {
            return element.Variables.FirstOrDefault();
        }

        /// <summary>
        /// Reads the numSamples samples just before the window: with LastStartPosition 100 and
        /// numSamples 10, each element supplies samples 90 to 99, inserted at Data[0]. Each
        /// element's data goes in ahead of the previous element's. The start then moves to 90
        /// through the setter, which records an undo entry.
        /// </summary>
        public override void ExtendDataStart(long numSamples)
        {
            if (Reference != null && numSamples > 0)
            {
                foreach (DataElement element in Reference.DataElements)
                {
                    var d = element.GetFullData(GetElementVariable(element), LastStartPosition - numSamples, LastStartPosition - 1);
                    if (d != null)
                        InsertData(0, d.Select(x => x.Value).ToList());
                }
                LastStartPosition -= numSamples;
            }
        }
        /// <summary>
        /// Reads the numSamples samples just after the window: with LastEndPosition 199 and
        /// numSamples 10, samples 200 to 209 are appended in element order and the end moves to
        /// 209.
        /// </summary>
        public override void ExtendDataEnd(long numSamples)
        {
            if (Reference != null && numSamples > 0)
            {
                foreach (DataElement element in Reference.DataElements)
                {
                    var d = element.GetFullData(GetElementVariable(element), LastEndPosition + 1, LastEndPosition + numSamples);
                    if (d != null)
                        AddData(d.Select(x => x.Value).ToList());
                }
                LastEndPosition += numSamples;
            }
        }
        /// <summary>
        /// Removes the first numSamples entries of Data and moves the start forward by the same
        /// amount; zero or negative counts do nothing.
        /// </summary>
        public override void TrimDataStart(long numSamples)
        {
            if (numSamples > 0)
            {
                TrimData(0, (int)numSamples);
                LastStartPosition += numSamples;
            }
        }
        /// <summary>
        /// Removes the last numSamples entries: with 100 entries and numSamples 10 it trims from
        /// index 90 and moves the end back by 10.
        /// </summary>
        public override void TrimDataEnd(long numSamples)
        {
            if (numSamples > 0)
            {
                TrimData((Data.Count - (int)numSamples), (int)numSamples);
                LastEndPosition -= numSamples;
            }
        }
        /// <summary>
        /// Returns minus LastStartPosition, bounded by the sample count. With SampleCount 500 and
        /// LastStartPosition 200 it returns -200; with LastStartPosition 99800 the sum 100300
        /// exceeds 99999, so it returns 500 - 100000 = -99500.
        /// </summary>
        public override double MinStartIndex()
        {
            if (Reference != null)
            {
                double dif = 0 - LastStartPosition;
                if (SampleCount + Math.Abs(dif) > 99999)
                    dif = SampleCount - 100000;
                return dif;
            }
            return base.MinStartIndex();
        }
        /// <summary>
        /// Samples the reference holds from LastStartPosition on, capped at 99999: with 1000
        /// samples and a start of 200 it returns 800.
        /// </summary>
        public override double MaxEndIndex()
        {
            if (Reference != null)
            {
                return Math.Min((Reference.SampleCount - LastStartPosition), 99999);
            }
            return base.MaxEndIndex();
        }

        /// <summary>
        /// Copies through the public setters, so each value is validated, raises change events and
        /// records an undo entry when it differs. Reference goes first, so Name and DataType come
        /// from the copied track before the positions are set.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            if (org is TrackSequence o)
            {
                Reference = o.Reference;
                LastStartPosition = o.LastStartPosition;
                LastEndPosition = o.LastEndPosition;
            }
        }
    }
}
