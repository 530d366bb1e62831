/*
 * Presents one signal from an IoT recording file as a scope sequence, reading samples either
 * straight from the referenced file or from a local copy when LocalData is set. Setting
 * RefFilePath opens the file through InitRefFile, which reads the cycle time, resolves the symbol
 * via RefreshSymbolInfo and picks a record via RefreshRecord. LoadData(from, to) walks the file's
 * data blocks and gathers one value per timestamp, or one per array element, into a
 * SingleDataFrame, which the extend methods and AddFromTimeRange prepend or append to the sequence
 * data. LastStartTime and LastEndTime hold the timestamp range currently in Data and are moved by
 * the extend and trim methods, so later extensions line up with what is already held. Every
 * property change passes through a validating event and is recorded as an undo command in
 * UndoRedoManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT;
using Aly = TwinCAT.IoT.Communication;
using TwinCAT.IoT.Communication.File;
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Scope2.Communications;
using System.Xml.Serialization;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// An Sequence which loads from a previous recording
    /// </summary>
    public class IotFileSequence : Sequence
    {
        /// <summary>
        /// Open handle to the reference recording; null until InitRefFile succeeds and reset by
        /// ClearFileRefs, and the load, extend and add methods treat null as nothing to read.
        /// </summary>
        TcIoTFile _refFile;
        /// <summary>
        /// Symbol resolved by name in the reference file; LoadData needs it non-null to read any
        /// value and calls RefreshSymbolInfo once when it is missing.
        /// </summary>
        TcIoTSymbol _refSymbol;
        /// <summary>
        /// Set from the out flag of IsDotNetBaseType in RefreshSymbolInfo; when true, each recorded
        /// timestamp yields _refArrayLength values instead of one.
        /// </summary>
        bool _refIsArray;
        /// <summary>
        /// Runtime type used to turn a symbol's raw bytes into a value, derived from the type code
        /// for arrays and from the symbol's data type string otherwise.
        /// </summary>
        Type _refType;
        /// <summary>
        /// Number of values per timestamp, 1 for scalar symbols; AddFromTimeRange divides the cycle
        /// time by it to estimate how many values a time range yields.
        /// </summary>
        int _refArrayLength;
        /// <summary>
        /// Record chosen by RefreshRecord; only the parameterless AddFromTimeRange reads its start
        /// and end timestamps.
        /// </summary>
        Aly.Record _refRecord;

        /// <summary>
        /// Distance between consecutive recorded timestamps, replaced by the first header's cycle
        /// time when a file opens and falling back to 10000 when that is missing. LoadData accepts
        /// only samples exactly this far apart, and the extend and trim methods convert sample
        /// counts into time with it.
        /// </summary>
        uint _refCycleTime = 10000;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public IotFileSequence()
            : base()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="iotSequence"></param>
        public IotFileSequence(IotFileSequence iotSequence)
            : base(iotSequence)
        { }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Backing field for LocalData; false means samples are read from the reference file on
        /// demand.
        /// </summary>
        bool _localData;
        /// <summary>
        /// Should data be loaded locally, or directly over the referenced file?
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true), Browsable(true)]
        [ResourceDisplayName("IotFileSequence.LocalData", null)]
        [ResourceDescription("IotFileSequence.LocalData", null)]
        [ResourceCategory("Reference", null)]
        public bool LocalData
        {
            get
            {
                return _localData;
            }
            set
            {
                if (_localData != value)
                {
                    // The command is built before validation but appended to the undo history only
                    // if no validating handler cancels.
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.LocalData <{1}->{2}>", this.Title, value, _localData), this.Namespace);
                    if (this.OnLocalDataValidating(value))
                    {
                        command.PreValue = _localData;
                        command.SetValue = value;
                        // Implement Undo operation
                        command.UndoAction = delegate(object preVal)
                        {
                            // Undo and redo raise the same before and after notifications as a
                            // direct set, so listeners see the same sequence of events either way.
                            this.OnBeforeLocalDataChanged();
                            _localData = (bool)preVal;
                            this.OnLocalDataChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeLocalDataChanged();
                            _localData = (bool)setVal;
                            this.OnLocalDataChanged();
                        };

                        // PropertyChanging is raised before the field changes, the change event
                        // and PropertyChanged after it; the command is appended only once the new
                        // value is in place.
                        this.OnBeforeLocalDataChanged();
                        _localData = value;
                        this.OnLocalDataChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Notify <see cref="LocalDataValidating"/>
        /// </summary>
        /// <param name="value"></param>
        protected internal virtual Boolean OnLocalDataValidating(bool value)
        {
            // Handlers share one args object; any handler setting Cancel rejects the value, and
            // the setter then leaves both the field and the undo history untouched.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (LocalDataValidating != null)
                LocalDataValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Event <see cref="LocalData"/>
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LocalDataValidating;

        /// <summary>
        /// Notify <see cref="LocalDataChanged"/>
        /// </summary>
        protected internal virtual void OnBeforeLocalDataChanged()
        {
            this.RaisePropertyChanging("LocalData");
        }
        /// <summary>
        /// Notify <see cref="LocalDataChanged"/>
        /// </summary>
        protected internal virtual void OnLocalDataChanged()
        {
            if (LocalDataChanged != null)
                LocalDataChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("LocalData", true);
        }
        /// <summary>
        /// Event <see cref="LocalDataChanged"/>
        /// </summary>
        public event EventHandler LocalDataChanged;


        /// <summary>
        /// Backing field for SymbolName; a new value re-resolves the symbol through
        /// OnSymbolNameChanged.
        /// </summary>
        string _SymbolName;
        /// <summary>
        /// Gets or sets the name of the referenced symbol
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true), Browsable(true)]
        [ResourceDisplayName("IotFileSequence.SymbolName", null)]
        [ResourceDescription("IotFileSequence.SymbolName", null)]
        [ResourceCategory("Reference", null)]
        public string SymbolName
        {
            get
            {
                return _SymbolName;
            }
            set
            {
                if (_SymbolName != value)
                {
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.SymbolName <{1}->{2}>", this.Title, value, _SymbolName), this.Namespace);
                    if (this.OnSymbolNameValidating(value))
                    {
                        command.PreValue = _SymbolName;
                        command.SetValue = value;
                        // Implement Undo operation
                        command.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            _SymbolName = (string)preVal;
                            this.OnSymbolNameChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            _SymbolName = (string)setVal;
                            this.OnSymbolNameChanged();
                        };

                        // PropertyChanging is skipped when the previous name was null, so the
                        // first assignment raises only the after-change notifications, while undo
                        // and redo always raise both.
                        if (_SymbolName != null)
                        {  
                            this.OnBeforeSymbolNameChanged();
                        }
                        
                        _SymbolName = value;
                        this.OnSymbolNameChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Notify <see cref="SymbolNameValidating"/>
        /// </summary>
        /// <param name="value"></param>
        protected internal virtual Boolean OnSymbolNameValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (SymbolNameValidating != null)
                SymbolNameValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Event <see cref="SymbolName"/>
        /// </summary>
        public event EventHandler<ValidatingEventArgs> SymbolNameValidating;

        /// <summary>
        /// Notify <see cref="SymbolNameChanged"/>
        /// </summary>
        protected internal virtual void OnBeforeSymbolNameChanged()
        {
            this.RaisePropertyChanging("SymbolName");
        }
        /// <summary>
        /// Notify <see cref="SymbolNameChanged"/>
        /// </summary>
        protected internal virtual void OnSymbolNameChanged()
        {
            // Refreshing the symbol first means DataType and the array information already match
            // the new name when SymbolNameChanged handlers and PropertyChanged listeners run.
            this.RefreshSymbolInfo();
            if (SymbolNameChanged != null)
                SymbolNameChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("SymbolName", true);
        }
        /// <summary>
        /// Event <see cref="SymbolNameChanged"/>
        /// </summary>
        public event EventHandler SymbolNameChanged;





        /// <summary>
        /// Backing field for RefFilePath; it may name either the recording file or its directory,
        /// as handled in InitRefFile.
        /// </summary>
        string _refFilePath;
        /// <summary>
        /// Gets or sets the reference TwinCAT ALY file path
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true), Browsable(true)]
        [ResourceDisplayName("IotFileSequence.RefFilePath", null)]
        [ResourceDescription("IotFileSequence.RefFilePath", null)]
        [ResourceCategory("Reference", null)]
        public string RefFilePath
        {
            get
            {
                return _refFilePath;
            }
            set
            {
                if (_refFilePath != value)
                {
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.RefFilePath <{1}->{2}>", this.Title, value, _refFilePath), this.Namespace);
                    if (this.OnRefFilePathValidating(value))
                    {
                        command.PreValue = _refFilePath;
                        command.SetValue = value;
                        // Implement Undo operation
                        command.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeRefFilePathChanged();
                            _refFilePath = (string)preVal;
                            this.OnRefFilePathChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeRefFilePathChanged();
                            _refFilePath = (string)setVal;
                            this.OnRefFilePathChanged();
                        };

                        // As with SymbolName, no PropertyChanging is raised on the first
                        // assignment from null.
                        if (_refFilePath != null)
                        {
                            this.OnBeforeRefFilePathChanged();
                        }
                        
                        _refFilePath = value;
                        this.OnRefFilePathChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Notify <see cref="RefFilePathValidating"/>
        /// </summary>
        /// <param name="value"></param>
        protected internal virtual Boolean OnRefFilePathValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (RefFilePathValidating != null)
                RefFilePathValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Event <see cref="RefFilePath"/>
        /// </summary>
        public event EventHandler<ValidatingEventArgs> RefFilePathValidating;

        /// <summary>
        /// Notify <see cref="RefFilePathChanged"/>
        /// </summary>
        protected internal virtual void OnBeforeRefFilePathChanged()
        {
            this.RaisePropertyChanging("RefFilePath");
        }
        /// <summary>
        /// Notify <see cref="RefFilePathChanged"/>
        /// </summary>
        protected internal virtual void OnRefFilePathChanged()
        {
            // Reopening here disposes the previous handle and re-reads cycle time, symbol and
            // record before listeners hear about the new path.
            this.InitRefFile();
            if (RefFilePathChanged != null)
                RefFilePathChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("RefFilePath", true);
        }
        /// <summary>
        /// Event <see cref="RefFilePathChanged"/>
        /// </summary>
        public event EventHandler RefFilePathChanged;




        /// <summary>
        /// Start of the timestamp range held in Data; 0 is treated as not set by SetTimes and
        /// RefreshRecord.
        /// </summary>
        long _lastStartTime;
        /// <summary>
        /// Start of last displayed area
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public long LastStartTime
        {
            get
            {
                return _lastStartTime;
            }
            set
            {
                if (_lastStartTime != value)
                {
                    // Every change, including those made by the extend and trim methods, passes
                    // through this setter and so adds its own undo command.
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.LastStartTime <{1}->{2}>", this.Title, value, _lastStartTime), this.Namespace);
                    if (this.OnLastStartTimeValidating(value))
                    {
                        command.PreValue = _lastStartTime;
                        command.SetValue = value;
                        // Implement Undo operation
                        command.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeLastStartTimeChanged();
                            _lastStartTime = (long)preVal;
                            this.OnLastStartTimeChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeLastStartTimeChanged();
                            _lastStartTime = (long)setVal;
                            this.OnLastStartTimeChanged();
                        };

                        this.OnBeforeLastStartTimeChanged();
                        _lastStartTime = value;
                        this.OnLastStartTimeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Notify <see cref="LastStartTimeValidating"/>
        /// </summary>
        /// <param name="value"></param>
        protected internal virtual Boolean OnLastStartTimeValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (LastStartTimeValidating != null)
                LastStartTimeValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Event <see cref="LastStartTime"/>
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LastStartTimeValidating;

        /// <summary>
        /// Notify <see cref="LastStartTimeChanged"/>
        /// </summary>
        protected internal virtual void OnBeforeLastStartTimeChanged()
        {
            this.RaisePropertyChanging("LastStartTime");
        }
        /// <summary>
        /// Notify <see cref="LastStartTimeChanged"/>
        /// </summary>
        protected internal virtual void OnLastStartTimeChanged()
        {
            if (LastStartTimeChanged != null)
                LastStartTimeChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("LastStartTime", true);
        }
        /// <summary>
        /// Event <see cref="LastStartTimeChanged"/>
        /// </summary>
        public event EventHandler LastStartTimeChanged;


        /// <summary>
        /// End of the timestamp range held in Data; 0 is treated as not set, as for LastStartTime.
        /// </summary>
        long _lastEndTime;
        /// <summary>
        /// End of last displayed area
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public long LastEndTime
        {
            get
            {
                return _lastEndTime;
            }
            set
            {
                if (_lastEndTime != value)
                {
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.LastEndTime <{1}->{2}>", this.Title, value, _lastEndTime), this.Namespace);
                    if (this.OnLastEndTimeValidating(value))
                    {
                        command.PreValue = _lastEndTime;
                        command.SetValue = value;
                        // Implement Undo operation
                        command.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeLastEndTimeChanged();
                            _lastEndTime = (long)preVal;
                            this.OnLastEndTimeChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeLastEndTimeChanged();
                            _lastEndTime = (long)setVal;
                            this.OnLastEndTimeChanged();
                        };

                        this.OnBeforeLastEndTimeChanged();
                        _lastEndTime = value;
                        this.OnLastEndTimeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// Notify <see cref="LastEndTimeValidating"/>
        /// </summary>
        /// <param name="value"></param>
        protected internal virtual Boolean OnLastEndTimeValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (LastEndTimeValidating != null)
                LastEndTimeValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Event <see cref="LastEndTime"/>
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LastEndTimeValidating;

        /// <summary>
        /// Notify <see cref="LastEndTimeChanged"/>
        /// </summary>
        protected internal virtual void OnBeforeLastEndTimeChanged()
        {
            this.RaisePropertyChanging("LastEndTime");
        }
        /// <summary>
        /// Notify <see cref="LastEndTimeChanged"/>
        /// </summary>
        protected internal virtual void OnLastEndTimeChanged()
        {
            if (LastEndTimeChanged != null)
                LastEndTimeChanged(this, EventArgs.Empty);
            this.RaisePropertyChanged("LastEndTime", true);
        }
        /// <summary>
        /// Event <see cref="LastEndTimeChanged"/>
        /// </summary>
        public event EventHandler LastEndTimeChanged;

        /// <summary>
        /// Widens the stored range to include start and end and never narrows it, while a zero
        /// bound is replaced outright. Example: with LastStartTime 500 and LastEndTime 900,
        /// SetTimes(400, 1000) gives 400 and 1000, while SetTimes(600, 800) changes nothing.
        /// </summary>
        private void SetTimes(long start, long end)
        {
            if (LastEndTime == 0 || LastEndTime < end)
            {
                LastEndTime = end;
            }
            if (LastStartTime == 0 || LastStartTime > start)
            {
                LastStartTime = start;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Values read by LoadData together with their timestamps; AddSample appends to both lists,
        /// so Times[i] belongs to Values[i], and an array symbol contributes several entries
        /// sharing one timestamp.
        /// </summary>
        protected class SingleDataFrame
        {
            List<object> _values;
            public List<object> Values
            {
                get
                {
                    return this._values;
                }
            }

            List<long> _times;
            public List<long> Times
            {
                get
                {
                    return this._times;
                }
            }

            public SingleDataFrame()
            {
                this._values = new List<object>();
                this._times = new List<long>();
            }

            public void AddSample(long time, object value)
            {
                this.Times.Add(time);
                this.Values.Add(value);
            }
        }

        /// <summary>
        /// Setup all infos about the referenced file
        /// </summary>
        protected virtual void InitRefFile()
        {
            // Any failure while opening or reading the file leaves _refFile null, which makes the
            // later load and extend methods do nothing.
            try
            {
                // The previous handle is disposed first, so changing the path does not leave the
                // old file open.
                this.ClearFileRefs();
                string filepath = null;
                // A file path is reduced to its containing directory and a directory path is used
                // as is, so TcIoTFile is opened on a directory here; if the path names neither,
                // filepath stays null and no file is opened.
                if (System.IO.File.Exists(RefFilePath))
                {
                    System.IO.FileInfo fInfo = new System.IO.FileInfo(RefFilePath);
                    filepath = fInfo.DirectoryName;
                }
                if (System.IO.Directory.Exists(RefFilePath))
                {
                    System.IO.DirectoryInfo fInfo = new System.IO.DirectoryInfo(RefFilePath);
                    filepath = fInfo.FullName;
                }
                if (filepath != null)
                {
                    _refFile = new TcIoTFile(filepath, false, true, false, false, -1);
                    // A missing first header or missing cycle time falls back to 10000 through the
                    // null-conditional and null-coalescing operators.
                    _refCycleTime = _refFile.GetFirstHeader()?.CycleTime ?? 10000;
                    // RefreshSymbolInfo does nothing without an open file, so a symbol name set
                    // before the path is only resolved here.
                    if (!string.IsNullOrEmpty(SymbolName))
                    {
                        this.RefreshSymbolInfo();
                    }
                    this.RefreshRecord();
                }
            }
            catch
            {
                _refFile = null;
            }
        }

        /// <summary>
        /// Refreshes the type and other global informations about the reference file
        /// </summary>
        protected virtual void RefreshSymbolInfo()
        {
            // _refSymbol is cleared first, so afterwards it is non-null only if FindSymbol
            // returned a symbol; an exception ends the refresh with the remaining fields as far as
            // they were assigned.
            try
            {
                _refSymbol = null;
                if (_refFile?.Symbols != null && !string.IsNullOrEmpty(SymbolName))
                {
                    _refSymbol = _refFile.Symbols.SymbolInfo.Symbols.FindSymbol(SymbolName, false);
                    _refArrayLength = 1;
                    // The out flag of IsDotNetBaseType is what selects the array branch below.
                    _refSymbol.IsDotNetBaseType(out _refIsArray);
                    _refType = null;
                    if (_refIsArray)
                    {
                        // Only the array dimensions and the element type code are used; the other
                        // outputs are discarded.
                        _refSymbol.GetTypeInformation(
                            out ArrayDimensions arrDim,
                            out long _,
                            out bool _,
                            out bool _,
                            out bool _,
                            out System.TypeCode typeCode
                        );
                        // Total element count over all dimensions, so a 2 by 5 array gives 10
                        // values per timestamp.
                        _refArrayLength = (int)arrDim.TotalElementCount;
                        this.DataType = DataTypeConverter.TypeCodeToDataType(typeCode);
                        _refType = TypeCodeToType(typeCode);
                        // Array symbols also switch ForceOversampling on, while scalar symbols
                        // leave it as it is.
                        this.ForceOversampling = true;
                    }
                    else
                    {
                        // Scalars take both the scope data type and the runtime type from the
                        // symbol's data type string.
                        this.DataType = DataTypeConverter.FromString(_refSymbol.DataType);
                        _refType = StringToType(_refSymbol.DataType);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses the first record that fully covers LastStartTime to LastEndTime, falling back to
        /// the first record when none covers it or either bound is 0. Example: records spanning
        /// 0-100 and 200-500 with a stored range of 250-400 select the second, while a range of
        /// 50-250 selects the first by fallback; with no open file or no records the choice is
        /// null.
        /// </summary>
        protected virtual void RefreshRecord()
        {
            if (_refFile != null && _refFile.Records.Count > 0)
            {
                if (LastStartTime != 0 && LastEndTime != 0)
                {
                    foreach (Aly.Record dataRecord in _refFile.Records)
                    {
                        if (dataRecord.StartTimestamp <= LastStartTime && dataRecord.EndTimestamp >= LastEndTime)
                        {
                            _refRecord = dataRecord;
                            return;
                        }
                    }
                }
                _refRecord = _refFile.Records.First();
            }
            else
            {
                _refRecord = null;
            }
        }

        /// <summary>
        /// load data from referenced aly file
        /// </summary>
        /// <param name="from">start ticks</param>
        /// <param name="to">end ticks</param>
        protected virtual SingleDataFrame LoadData(long from, long to)
        {
            // An empty frame rather than null is returned when nothing could be read, including
            // after an error.
            SingleDataFrame sdf = new SingleDataFrame();
            try
            {
                // The file is opened or the symbol resolved on demand; if either is still missing
                // afterwards nothing is read.
                if (this._refFile == null)
                {
                    this.InitRefFile();
                }
                else if (this._refSymbol == null)
                {
                    this.RefreshSymbolInfo();
                }
                if (this._refFile != null && this._refSymbol != null)
                {
                    IEnumerable<TcIoTFile_Data> timeCycles = this._refFile.DataList;
                    // A range is applied only when to is greater than from; otherwise every data
                    // block and every sample in the file is read.
                    if (to > from)
                    {
                        timeCycles = this._refFile.GetSubDataList(from, to);
                    }
                    // Timestamp of the last accepted sample; 0 means none accepted yet.
                    long lastTimestamp = 0;

                    foreach (TcIoTFile_Data tcIoTFileData in timeCycles)
                    {
                        IEnumerable<TcIoTBinaryStreamSample> timestampValues = null;
                        if (to > from)
                        {
                            timestampValues = tcIoTFileData.Data.GetBinaryStreamSamples(from, to);
                        }
                        else
                        {
                            timestampValues = tcIoTFileData.Data.GetBinaryStreamSamples();
                        }
                        foreach (TcIoTBinaryStreamSample tcIoTBinaryStreamSample in timestampValues)
                        {
                            // The first accepted sample must lie at or after from, and each later
                            // one exactly one cycle after the last accepted one. A sample at any
                            // other distance is skipped without moving lastTimestamp, so after a
                            // gap every later sample in the call is compared with that same
                            // timestamp. Example with cycle 10 and from 100: timestamps 95, 100,
                            // 110, 130, 140 yield only 100 and 110.
                            if (lastTimestamp == 0 || tcIoTBinaryStreamSample.Timestamp - lastTimestamp == _refCycleTime)
                            {
                                if (lastTimestamp != 0 || tcIoTBinaryStreamSample.Timestamp >= from)
                                {
                                    // Raw bytes of the referenced symbol at this timestamp,
                                    // converted below with _refType.
                                    byte[] binaryData = tcIoTBinaryStreamSample.GetValue(this._refSymbol);
                                    if (this._refIsArray)
                                    {
                                        // Each array element becomes its own sample with the
                                        // sample's timestamp, so an array of 4 gives 4 consecutive
                                        // values per timestamp.
                                        for (int i = 0; i < this._refArrayLength; i++)
                                        {
                                            object value = this.ArrayBytesToObjectValue(binaryData, this._refType, i);
                                            sdf.AddSample(tcIoTBinaryStreamSample.Timestamp, value);
                                        }
                                        lastTimestamp = tcIoTBinaryStreamSample.Timestamp;
                                    }
                                    else
                                    {
                                        object value = this.BytesToObjectValue(binaryData, this._refType);
                                        sdf.AddSample(tcIoTBinaryStreamSample.Timestamp, value);
                                        lastTimestamp = tcIoTBinaryStreamSample.Timestamp;
                                    };
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is reported as a message, and samples collected before the failure are
                // still returned.
                this.RaiseMessage("Unable to load data from referenced aly file: " + e.Message, MessageEventArgs.MessageType.Error);
            }

            return sdf;
        }

        /// <summary>
        /// Clear/close the file references
        /// </summary>
        internal void ClearFileRefs()
        {
            // Dispose and null the refFile
            if (this._refFile != null)
            {
                // Setting the field to null after disposing lets InitRefFile, called from
                // LoadData, reopen the file when it is next needed.
                this._refFile.Dispose();
                this._refFile = null;
            }
        }

        /// <summary>
        /// Gets or sets current refalyfile path
        /// </summary>
        /// <param name="fullTasPath"></param>
        /// <returns></returns>
        public override string GetAlyFilePath(bool fullTasPath)
        {
            // Local mode uses the sequence's own stored file; reference mode returns RefFilePath
            // and fullTasPath has no effect.
            if (this.LocalData)
            {
                return base.GetAlyFilePath(fullTasPath);
            }
            else
            {
                return this.RefFilePath;
            }
        }

        /// <summary>
        /// In reference mode the symbol is looked up by SymbolName in the given file instead of
        /// through the base lookup.
        /// </summary>
        protected override TcIoTSymbol GetSymbol(TcIoTFile alyFile)
        {
            if (LocalData)
            {
                return base.GetSymbol(alyFile);
            }

            return alyFile.Symbols.SymbolInfo.Symbols.FindSymbol(this.SymbolName, false);
        }

        /// <summary>
        /// Extend at the start
        /// </summary>
        /// <param name="numSamples"></param>
        public override void ExtendDataStart(long numSamples)
        {
            // A request that would push the sample count past Sequence.MaxSampleCount is reported
            // as an error message and nothing changes.
            if (this.SampleCount + numSamples > Sequence.MaxSampleCount)
            {
                this.RaiseMessage(string.Format(Resource.Sequence_InsertData_Unable_to_add_data_to_the_acquisition__0__because_the_sample_count_would_exceed_the_max_sample_count_of__1__samples, this.Name, Sequence.MaxSampleCount), MessageEventArgs.MessageType.Error);
                return;
            }
            if (this._refFile != null)
            {
                // Converts the sample count into a time before the current start. Example:
                // LastStartTime 1000000, 5 samples and cycle 10000 give 950000.
                long lastTicks = this.LastStartTime - (numSamples * _refCycleTime);
                this.ExtendDataStartTimeStamp(lastTicks);
            }
        }

        /// <summary>
        /// Prepends recorded samples from to up to LastStartTime; nothing happens without an open
        /// file or when every loaded sample lies at or after LastStartTime.
        /// </summary>
        public void ExtendDataStartTimeStamp(long to)
        {
            if (this._refFile != null)
            {
                // The range ends at LastStartTime, so the frame can also contain samples already
                // held at and after that time.
                var dataFrame = this.LoadData(to, this.LastStartTime);
                if (dataFrame != null && dataFrame.Values.Count > 0)
                {
                    // Counts the loaded samples at or after LastStartTime. Example: times 950000
                    // to 1000000 in steps of 10000 give 6 samples, 1 of them at LastStartTime.
                    var validDataFrameValues = dataFrame.Times.Where(x => x >= this.LastStartTime).Count();
                    if (dataFrame.Values.Count > validDataFrameValues)
                    {
                        // That many values are removed from the end of the frame, so in the
                        // example 5 earlier values are inserted at index 0.
                        dataFrame.Values.RemoveRange(dataFrame.Values.Count - validDataFrameValues, validDataFrameValues);
                        this.InsertData(0, dataFrame.Values);
                        // LastStartTime is moved directly to the earliest loaded timestamp, not
                        // through SetTimes, and only ever backwards.
                        if (this.LastStartTime == 0 || this.LastStartTime > dataFrame.Times.Min())
                        {
                            this.LastStartTime = dataFrame.Times.Min();
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Extend at the end
        /// </summary>
        /// <param name="numSamples"></param>
        public override void ExtendDataEnd(long numSamples)
        {
            if (this.SampleCount + numSamples > Sequence.MaxSampleCount)
            {
                this.RaiseMessage(string.Format(Resource.Sequence_InsertData_Unable_to_add_data_to_the_acquisition__0__because_the_sample_count_would_exceed_the_max_sample_count_of__1__samples, this.Name, Sequence.MaxSampleCount), MessageEventArgs.MessageType.Error);
                return;
            }
            // Without an open reference file the request is ignored.
            if (this._refFile != null)
            {
                // Example: LastEndTime 1000000, 3 samples and cycle 10000 give a target of
                // 1030000.
                long lastTicks = this.LastEndTime + (numSamples * _refCycleTime);
                this.ExtendDataEndTimeStamp(lastTicks);
            }
        }

        /// <summary>
        /// Appends recorded samples from LastEndTime up to to, and pads with computed values when
        /// the file yields none beyond LastEndTime.
        /// </summary>
        public void ExtendDataEndTimeStamp(long to)
        {
            if (this._refFile != null)
            {
                // The range starts at LastEndTime, so the first loaded samples may already be held
                // and are dropped before appending.
                var dataFrame = this.LoadData(this.LastEndTime, to);
                if (dataFrame != null && dataFrame.Values.Count > 0)
                {
                    // Example: times 1000000, 1010000, 1020000 and 1030000 with LastEndTime
                    // 1000000 count 1 held sample; the other 3 are appended and SetTimes raises
                    // LastEndTime to 1030000.
                    var validDataFrameValues = dataFrame.Times.Where(x => x <= this.LastEndTime).Count();
                    if (dataFrame.Values.Count > validDataFrameValues)
                    {
                        dataFrame.Values.RemoveRange(0, validDataFrameValues);
                        this.AddData(dataFrame.Values);
                        this.SetTimes(this.LastEndTime, dataFrame.Times.Max());
                    }
                    else
                    {
                        // No samples beyond LastEndTime were found, so the range is padded with
                        // computed values instead.
                        this.ExtendDataEndCustom(to);
                    }
                }
                else
                {
                    this.ExtendDataEndCustom(to);
                }
            }
        }

        /// <summary>
        /// Calculate missing items
        /// </summary>
        /// <param name="to"></param>
        private void ExtendDataEndCustom(long to)
        {
            var cVals = new List<object>();
            // Number of padding values, measured from one cycle before LastEndTime with integer
            // division. Example: LastEndTime 1000, cycle 100 and to 1300 give (1300 - 900) / 100 =
            // 4 values, after which SetTimes raises LastEndTime to 1400.
            var cValCount = (to - (this.LastEndTime - _refCycleTime)) / _refCycleTime;
            // Each padding value is 0 converted to the sequence's data type.
            var cDefVal = this.ConvertDefault(0d);
            for (int i = 0; i < cValCount; i++)
            {
                cVals.Add(cDefVal);
            }
            this.AddData(cVals);
            this.SetTimes(this.LastEndTime, this.LastEndTime + (cVals.Count * _refCycleTime));
        }

        /// <summary>
        /// Trim the start
        /// </summary>
        /// <param name="numSamples"></param>
        public override void TrimDataStart(long numSamples)
        {
            // Data is trimmed in any case, but the stored range moves only while a reference file
            // is open. Example: trimming 3 samples at cycle 10000 moves LastStartTime forward by
            // 30000.
            this.TrimData(0, (int)numSamples);
            if (this._refFile != null)
            {
                this.LastStartTime = this.LastStartTime + (numSamples * _refCycleTime);
            }
        }

        /// <summary>
        /// Trim the end
        /// </summary>
        /// <param name="numSamples"></param>
        public override void TrimDataEnd(long numSamples)
        {
            // TrimData starts at Data.Count minus numSamples. Example: trimming 2 of 10 samples at
            // cycle 10000 removes indexes 8 and 9 and moves LastEndTime back by 20000.
            this.TrimData(this.Data.Count - (int)numSamples, (int)numSamples);
            if (this._refFile != null)
            {
                this.LastEndTime = this.LastEndTime - (numSamples * _refCycleTime);
            }
        }

        /// <summary>
        /// What is the time of the first viewable sample?
        /// </summary>
        /// <returns></returns>
        public override double MinStartIndex()
        {
            // Negative while SampleCount is below Sequence.MaxSampleCount, e.g. 100 samples
            // against a maximum of 1000 give -900.
            return this.SampleCount - Sequence.MaxSampleCount;
        }

        /// <summary>
        /// What is the time of the last viewable sample?
        /// </summary>
        /// <returns></returns>
        public override double MaxEndIndex()
        {
            // Fixed upper bound, independent of the loaded data.
            return 99999;
        }

        /// <summary>
        /// Save derived acquisition data if <see cref="LocalData"/> == true, otherwise notthing happens
        /// </summary>
        public override void SaveData()
        {
            // In reference mode nothing is written, since the samples come from the reference
            // file.
            if (this.LocalData)
            {
                if (this.DataFilePath == this.RefFilePath)
                {
                    // Clear reference file, because of the time compare when saving
                    this.ClearFileRefs();
                }
                base.SaveData();
            }
        }

        /// <summary>
        /// Load data into acquisition (reset current)
        /// </summary>
        /// <param name="loadSampleTimeFromFile">unsupported for this data type and ignored</param>
        public override void LoadData(Boolean loadSampleTimeFromFile)
        {
            // Reference mode appends the stored time range read from the file, and
            // loadSampleTimeFromFile only reaches the base class in local mode.
            if (this.LocalData)
            {
                base.LoadData(loadSampleTimeFromFile);
            }
            else
            {
                this.AddFromTimeRange(
                    this.LastStartTime,
                    this.LastEndTime
                    );
            }
        }

        public override string ToString()
        {
            // Returns Name alone.
            return this.Name;
        }
        /// <summary>
        /// Set a copy of org
        /// </summary>
        /// <param name="org"></param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Properties are copied through their setters, so each one is validated, notified and
            // recorded as an undo command. RefFilePath is set before SymbolName so the symbol
            // refresh runs against the file the path setter has just opened.
            base._SetCopy(org);

            IotFileSequence iotAcq = org as IotFileSequence;
            if (iotAcq != null)
            {
                this.RefFilePath = iotAcq.RefFilePath;
                this.SymbolName = iotAcq.SymbolName;
                this.LastStartTime = iotAcq.LastStartTime;
                this.LastEndTime = iotAcq.LastEndTime;
                this.LocalData = iotAcq.LocalData;
            }
        }
        /// <summary>
        /// Copy data from acquisition to this acquisition
        /// </summary>
        /// <param name="acquisition"></param>
        public override void CopyData(Sequence acquisition)
        {
            // After copying the samples this sequence holds them itself, so it takes over the
            // source's time range and switches to local mode.
            base.CopyData(acquisition);
            IotFileSequence refAcq = acquisition as IotFileSequence;
            if (refAcq != null)
            {
                this.LastStartTime = refAcq.LastStartTime;
                this.LastEndTime = refAcq.LastEndTime;
                this.LocalData = true;
            }
        }
        /// <summary>
        /// Delete the local data files (if any) and release the file references
        /// </summary>
        public override void DeleteDataFiles()
        {
            // Only local mode has data files of its own to delete; the reference file handle is
            // released in both modes.
            if (this.LocalData)
            {
                base.DeleteDataFiles();
            }
            this.ClearFileRefs();
        }

        /// <summary>
        /// Add all data in ref range
        /// </summary>
        public void AddFromTimeRange()
        {
            // The record is set only by RefreshRecord for an open file with at least one record;
            // without it nothing is added.
            if (this._refRecord != null)
            {
                this.AddFromTimeRange(
                    this._refRecord.StartTimestamp,
                    this._refRecord.EndTimestamp
                    );
            }
        }

        /// <summary>
        /// add data from timestamp range (wins over <seealso cref="AddFromTimeRange()"/>)
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void AddFromTimeRange(long start, long end)
        {        
            // Loads start to end from the reference file, appends the values after the current
            // data and widens the stored range with SetTimes.
            if (this._refFile != null)
            {
                // The divisor is the time per value, cycle time divided by values per timestamp
                // (at least 1); if the range would hold more than 100000 values, end is pulled
                // back to just under that. Example: cycle 10000, scalar, span 2000000000 gives
                // 200000 values, so end moves back by (200000 - 100000 + 4) * 10000 = 1000040000,
                // leaving 99996 values.
                if ((end - start) / ((_refCycleTime / Math.Max(1, _refArrayLength))) > 100000)
                {
                    // prevent read AVs
                    end -= ((((end - start) / ((_refCycleTime / Math.Max(1, _refArrayLength))))-100000)+4) * (_refCycleTime / Math.Max(1, _refArrayLength));
                }
                var dataFrame = LoadData(start, end);
                if (dataFrame != null && dataFrame.Values.Count > 0)
                {
                    // Inserting at Data.Count appends the values after any data already held.
                    this._insertData(this.Data.Count, dataFrame.Values);
                    // Times is non-empty here because it holds one entry per loaded value.
                    this.SetTimes(dataFrame.Times.Min(), dataFrame.Times.Max());
                }
            }
        }
        #endregion
    }
}
