/*
 * Feeds externally supplied, time-stamped samples into a runtime external source adapter and holds
 * the adapter's data requests until data covering the requested time has been written.
 * WriteDataBlock pushes blocks through the adapter, records the last written timestamp and value,
 * and signals a shared AutoResetEvent. SrcAdaptExt_ReadFromSource is subscribed in
 * OnTcObjectChanged and waits on that event while the requested time lies beyond the last written
 * one. Project state changes call InvokeStart to reset the write position and InvokeStop to
 * release a waiting reader, and a stop time ends the feed through EndReached. The other types pair
 * nanosecond times with values.
 */
using System;
using Privalix.TwinCAT.RuntimeAdapterLib;
using Privalix.TwinCAT.TypeSystem;
using System.Threading;
using System.Linq;
using System.Runtime.InteropServices;
using Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib;

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// Link class for link of external inputs
    /// </summary>
    public class ExtInputLink : Link
    {
        /// <summary>
        /// Parameter ids used by the constructor to pick the external address, byte size and target
        /// id parameters out of the module's sub-members.
        /// </summary>
        const uint PID_EXTADR_PARA = 16;
        const uint PID_BYTESIZE_PARA = 3;
        const uint PID_TARGETPID_PARA = 2;

        /// <summary>
        /// The first three are project states compared in OnProjectStateChanged, WriteDataBlock and
        /// SrcAdaptExt_ReadFromSource. OBJECT_STATE_CREATED is the object state at or below which
        /// the property setters only update their fields and leave configuration properties alone.
        /// </summary>
        const int STATE_STARTING = 10;
        const int STATE_RUNNING = 11;
        const int STATE_STOPPING = 20;
        const int OBJECT_STATE_CREATED = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tcObj">TcComObjectAdaptor instance</param>
        internal ExtInputLink(TcComObjectAdapter tcObj)
            : base(tcObj)
        {
            // The name must hold source and sink joined by "->", with an optional "Map_" prefix.
            // For example, "Map_A->B" gives source "A" and sink "B". A name that splits into fewer
            // than two parts makes tmp[1] throw.
            string name = tcObj.Name;
            if (name.StartsWith("Map_"))
            {
                name = name.Remove(0, "Map_".Length);
            }
            string[] tmp = name.Split(new string[] { "->" }, StringSplitOptions.RemoveEmptyEntries);
            _sourceName = tmp[0];
            _sinkName = tmp[1];
            Title = "ExtInput: " + _sourceName + "->" + _sinkName;
            // Each lookup takes the first matching parameter, or null if none matches. The ADI
            // parameter is found by title suffix rather than by id.
            _extAdrPara = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_EXTADR_PARA));
            _byteSizePara = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_BYTESIZE_PARA));
            _tarPid = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_TARGETPID_PARA));
            _dstAdi = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Title.EndsWith(".ADI")));

            // extract the instance id and the title 
            foreach (var attr in tcObj.Configuration.Properties)
            {
                // Each property object is kept along with its value, so later setter calls update
                // it in place instead of creating a second one. A SourceId that does not parse
                // raises no error.
                switch (attr.Name)
                {
                    case "InputSource.SourceId":
                        Guid.TryParse(attr.Value, out _sourceId);
                        _sourceIdProp = attr;
                        break;
                    case "InputSource.SourceInfo":
                        _sourceInfo = attr.Value;
                        _sourceInfoProp = attr;
                        break;
                    case "ExternalInput.VariableInfo":
                        _externalInputVariableInfo = attr.Value;
                        _varInfoProp = attr;
                        break;
                    case "ExternalInput.Title":
                        _externalInputTitle = attr.Value;
                        _inputTitleProp = attr;
                        break;
                    case "ExternalInput.TypeName":
                        _externalInputTypeName = attr.Value;
                        _typeNameProp = attr;
                        break;
                }
            }
        }

        /// <summary>
        /// The field always changes. The configuration property is written or created, and
        /// OnSourceChanged copies the source's details, only once the object state is beyond
        /// created.
        /// </summary>
        internal Guid SourceId
        {
            get { return _sourceId; }
            set
            {
                _sourceId = value;
                if ((int)TcObject.State > OBJECT_STATE_CREATED)
                {
                    if (_sourceIdProp != null)
                    {
                        _sourceIdProp.Value = value.ToString();
                    }
                    else
                    {
                        // CreateItem runs only when the constructor found no such property, and
                        // the returned item is cached so the next set updates it.
                        _sourceIdProp = TcObject.Configuration.Properties.CreateItem("InputSource.SourceId", value.ToString(), null);
                    }
                    OnSourceChanged();
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as SourceId, but does not call OnSourceChanged.
        /// </summary>
        internal string SourceInfo
        {
            get { return _sourceInfo; }
            set
            {
                _sourceInfo = value;
                if ((int)TcObject.State > OBJECT_STATE_CREATED)
                {
                    if (_sourceInfoProp != null)
                    {
                        _sourceInfoProp.Value = value.ToString();
                    }
                    else
                    {
                        _sourceInfoProp = TcObject.Configuration.Properties.CreateItem("InputSource.SourceInfo", value.ToString(), null);
                    }
                }
            }
        }

        /// <summary>
        /// The equality check only guards the field assignment. Once the object is past created,
        /// the configuration property is still written on every set.
        /// </summary>
        internal string ExternalInputVariableInfo
        {
            get { return _externalInputVariableInfo; }
            set
            {
                if (_externalInputVariableInfo != value)
                {
                    _externalInputVariableInfo = value;
                }
                if ((int)TcObject.State > OBJECT_STATE_CREATED)
                {
                    if (_varInfoProp != null)
                    {
                        _varInfoProp.Value = value.ToString();
                    }
                    else
                    {
                        _varInfoProp = TcObject.Configuration.Properties.CreateItem("ExternalInput.VariableInfo", value.ToString(), null);
                    }
                }
            }
        }
        public string ExternalInputTitle
        {
            get { return _externalInputTitle; }
            set
            {
                _externalInputTitle = value;
                if ((int)TcObject.State > OBJECT_STATE_CREATED)
                {
                    if (_inputTitleProp != null)
                    {
                        _inputTitleProp.Value = value.ToString();
                    }
                    else
                    {
                        _inputTitleProp = TcObject.Configuration.Properties.CreateItem("ExternalInput.Title", value.ToString(), null);
                    }
                }
            }
        }
        internal string ExternalInputTypeName
        {
            get { return _externalInputTypeName; }
            set
            {
                _externalInputTypeName = value;
                if ((int)TcObject.State > OBJECT_STATE_CREATED)
                {
                    if (_typeNameProp != null)
                    {
                        _typeNameProp.Value = value.ToString();
                    }
                    else
                    {
                        _typeNameProp = TcObject.Configuration.Properties.CreateItem("ExternalInput.TypeName", value.ToString(), null);
                    }
                }
            }
        }
        /// <summary>
        /// Event  that is called whenever the link's source is changed
        /// </summary>
        protected internal override void OnSourceChanged()
        {
            // Only an ExternalInput source supplies variable info, title and type name. The base
            // call then rebuilds Title from source and sink, replacing the "ExtInput:" title set
            // in the constructor.
            ExternalInput externalInput = Source as ExternalInput;
            if (externalInput != null)
            {
                this.ExternalInputVariableInfo = externalInput.VariableInfo;
                this.ExternalInputTitle = externalInput.VariableTitle;
                this.ExternalInputTypeName = externalInput.TypeName;
            }
            base.OnSourceChanged();
        }
        /// <summary>
        /// The backing field defaults to ulong.MaxValue. Until SetStopTime is called,
        /// WriteDataBlock never drops a block for its time, and only a request at ulong.MaxValue
        /// can set EndReached.
        /// </summary>
        internal ulong _stopTime
        {
            get { return __stopTime; }
            private set { __stopTime = value; }
        }
        /// <summary>
        /// Name of the source
        /// </summary>
        public string SourceName { get { return _sourceName; } }
        /// <summary>
        /// Name of the sink
        /// </summary>
        public string SinkName { get { return _sinkName; } }
        /// <summary>
        /// Name of the object
        /// </summary>
        public string ObjectName { get { return this.TcObject.Configuration.InstanceName; } }
        /// <summary>
        /// The initial value is unwrapped through three nested object arrays, taking element 0 at
        /// each level, and the innermost element is returned as text.
        /// </summary>
        internal string ExternalAddress
        {
            get
            {
                return (((_extAdrPara.ReadInitValue() as object[])[0] as object[])[0] as object[])[0].ToString();
            }
        }

        /// <summary>
        /// The id is stored as raw bytes, and its first four bytes are read as a uint in the
        /// machine's byte order.
        /// </summary>
        internal uint TargetPid
        {
            get
            {
                return BitConverter.ToUInt32((byte[])_tarPid.ReadInitValue(), 0);
            }
        }

        internal uint TargetAdi
        {
            get
            {
                return BitConverter.ToUInt32((byte[])_dstAdi.ReadInitValue(), 0);
            }
        }

        protected internal override void OnTcObjectChanged()
        {
            base.OnTcObjectChanged();
            // the adapter's request for data reaches the link through the event source manager
            dynamic esm = EventSourceManager.Instance;
            // The previous adapter is unsubscribed before the new one is looked up, so a replaced
            // object stops calling this link. The dynamic receiver resolves the event members at
            // run time.
            if (extSource != null)
                esm.TcExternalSourceAdapter.ReadFromSource.Unsubscribe(extSource);
            extSource = this.TcObject?.AdapterExtensions.OfType<TcExternalSourceAdapter>().FirstOrDefault();
            if (extSource != null)
                esm.TcExternalSourceAdapter.ReadFromSource.Subscribe(extSource, new ReadFromSourceEventHandler(SrcAdaptExt_ReadFromSource));
        }



        /// <summary>
        /// On stopping, any waiting reader is released before the base handler runs. On starting,
        /// the write position is cleared so the first request waits with the long start timeout.
        /// </summary>
        protected override void OnProjectStateChanged()
        {
            if (this.ProjectState == STATE_STOPPING)
            {
                InvokeStop();
            }
            else if (this.ProjectState == STATE_STARTING)
            {
                InvokeStart();
            }
            base.OnProjectStateChanged();
        }
        /// <summary>
        /// Sets a user defined stop time
        /// </summary>
        /// <param name="stopTime"> user defined stop time </param>
        public void SetStopTime(ulong stopTime)
        {
            _stopTime = stopTime;
        }
        internal void InvokeStop()
        {
            // _isStopping is set before the event is signalled, so a reader woken by it sees the
            // stop and reports no timeout.
            _isStopping = true;
            _waitForInput.Set();
            _currentValue = null;
        }
        void InvokeStart()
        {
            // ulong.MaxValue marks that nothing has been written since start.
            // SrcAdaptExt_ReadFromSource then always waits, with four times the normal timeout.
            _lastWrittenTime = ulong.MaxValue;
            _isStopping = false;
            _currentValue = null;
            _endReached = false;

        }

        /// <summary>
        /// Property that controls when the last value has been processed
        /// </summary>
        public bool EndReached
        {
            get
            {
                return _endReached;
            }
            set
            {
                // Only a real change raises EndReachedChanged, so the repeated sets from each
                // request past the stop time fire it once.
                if (_endReached != value)
                {
                    _endReached = value;
                    OnEndReachedChanged();
                }
            }
        }

        /// <summary>
        /// Event that is called whenever EndReached property changes
        /// </summary>
        public event EventHandler EndReachedChanged;

        /// <summary>
        /// Virtual method for EndReachedChanged event
        /// </summary>
        protected internal virtual void OnEndReachedChanged()
        {
            if (EndReachedChanged != null)
                EndReachedChanged(this, EventArgs.Empty);

        }

        /// <summary>
        /// Internal method to write a block of TimeValuePairs
        /// </summary>
        /// <param name="timestamps_ns"> List with time stamps </param>
        /// <param name="values"> values </param>
        internal void WriteDataBlock(ulong[] timestamps_ns, object values)
        {
            // A block is dropped without error when there is no sink, the project is not running,
            // a stop is pending, or its first timestamp is after the stop time. For example, with
            // stop time 1000, a block starting at 1001 is ignored, while one running from 900 to
            // 1100 is written whole.
            bool retry = false;
            do
            {
                retry = false;
                if (Sink == null || ProjectState != STATE_RUNNING || _isStopping || _stopTime < timestamps_ns[0])
                    return;
                try
                {
                    // The last sample becomes the value ReadValue returns. A string array is sent
                    // as one byte array, built by concatenating each string in the system default
                    // encoding, and its current value is the last string with trailing NUL
                    // characters removed. An empty array makes GetValue(-1) throw, which the catch
                    // below passes to Errorhandler.
                    if (!(values is Array))
                    {
                        _currentValue = values;
                    }
                    else
                    {
                        var tmpValues = (values as Array);
                        var lastSample = tmpValues.GetValue(tmpValues.Length - 1);
                        if(lastSample is string)
                        {
                            _currentValue = lastSample.ToString().TrimEnd('\0');
                            System.Collections.Generic.List<byte> byteList = new System.Collections.Generic.List<byte>();
                            foreach (var valStr in tmpValues)
                            {
                                var bytes = System.Text.Encoding.Default.GetBytes(((string)(valStr)));
                                byteList.AddRange( bytes );
                            }
                            values = byteList.ToArray();
                        }
                        else
                        {
                            _currentValue = lastSample;
                        }
                    }
                    // _lastWrittenTime advances only after WriteTimeTable succeeds. Setting the
                    // event then lets a reader waiting for this range continue.
                    extSource.WriteTimeTable(timestamps_ns, values, 0);
                    _lastWrittenTime = timestamps_ns[timestamps_ns.Length - 1];
                    _waitForInput.Set();
                }
                catch (Exception ex)
                {
                    // Only COMException codes are compared. BUFFERFULL retries the whole block
                    // after 200 ms, repeating the state checks; DEVICEINVALIDSTATE leaves the loop
                    // and drops the block silently; any other failure goes to Errorhandler without
                    // a retry.
                    uint errCode = 0;
                    if (ex is COMException)
                    {
                        errCode = (uint)(ex as COMException).ErrorCode;
                    }
                    if (errCode == BUFFERFULL)
                    {
                        Thread.Sleep(200);
                        retry = true;
                    }
                    else if (errCode == DEVICEINVALIDSTATE)
                    {
                        break;
                    }
                    else
                    {
                        this.Errorhandler(ex);
                    }
                }
            }
            while (retry);
        }

        const uint DEVICEINVALIDSTATE = 2551252754;
        const uint BUFFERFULL = 2551252741;
        /// <summary>
        /// This is the normal wait in SrcAdaptExt_ReadFromSource. The first wait after start uses
        /// four times as long, 24000 ms.
        /// </summary>
        const int WAIT_TIMEOUT_MS = 6000;

        /// <summary>
        /// Called when the adapter requests data up to timestamp_ns. It blocks the calling thread
        /// until WriteDataBlock writes, a stop is invoked, or the wait times out. For example, with
        /// _lastWrittenTime at 5000, a request for 6000 waits up to 6000 ms, while a request for
        /// 4000 returns at once.
        /// </summary>
        void SrcAdaptExt_ReadFromSource(uint oid, ulong timestamp_ns, uint nAvailableBufferSamples, uint nMaxBufferSamples)
        {
            if ((ProjectState != STATE_RUNNING && ProjectState != STATE_STARTING) || _isStopping)
                return;
            try
            {
                // Past the stop time there is nothing more to wait for, so the end is flagged
                // instead.
                if (timestamp_ns > _stopTime)
                {
                    EndReached = true;
                }
                else if (timestamp_ns > _lastWrittenTime || _lastWrittenTime == ulong.MaxValue)
                {
                    _waitForInput.Reset();
                    // in der anfangsphase soll falls keine Daten vorliegen laenger zu warten. 
                    //Normal sollten immer genuegend Werte zum Start vorliegen
                    int waitTimeMs = _lastWrittenTime == ulong.MaxValue ? 4 * WAIT_TIMEOUT_MS : WAIT_TIMEOUT_MS;
                    // A write or stop between the check above and the reset set the event before
                    // the reset, so both are looked at again. A timeout during a stop is not an
                    // error, because InvokeStop signals the event on purpose.
                    if (!_isStopping && (timestamp_ns > _lastWrittenTime || _lastWrittenTime == ulong.MaxValue)
                        && !_waitForInput.WaitOne(waitTimeMs, true) && !_isStopping)
                    {
                        throw new AnalyticsEngineException(
                            "Timeout on waiting for new data! Incorrect determinations may be the result.");
                    }
                }
                // A request exactly at the stop time is first served by the branch above and then
                // also marks the end.
                if (timestamp_ns >= _stopTime)
                {
                    EndReached = true;
                }
            }
            catch (Exception x)
            {
                // Timeouts and other failures go to Errorhandler instead of propagating back to
                // the adapter's caller.
                this.Errorhandler(x);
            }
        }

        /// <summary>
        /// Method to read the current value
        /// </summary>
        /// <returns> a boxed TimeValuePair </returns>
        public object ReadValue()
        {
            // Null after start or stop and before the first successful write. Otherwise, the time
            // is the last timestamp of the last written block, paired with that block's last
            // value.
            if (_currentValue == null)
                return null;
            return new TimeValuePair() { Time = _lastWrittenTime, Value = _currentValue };
        }

        /// <summary>
        /// Only an ExternalInput source is told to drop this link before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // delete link to this if it is alive
            (Source as ExternalInput)?.RemoveLink(this);
            base.Dispose(disposing);
        }

        bool _isStopping;
        string _sourceName;
        string _sinkName;

        ModuleParameter _extAdrPara;
        ModuleParameter _tarPid;
        ModuleParameter _dstAdi;
        bool _endReached;
        TcExternalSourceAdapter extSource;
        /// <summary>
        /// Auto-reset: each Set releases one waiting thread and then clears. WriteDataBlock and
        /// InvokeStop set it, and the reader resets it just before waiting.
        /// </summary>
        AutoResetEvent _waitForInput = new AutoResetEvent(false);
        ulong __stopTime = ulong.MaxValue;

        /// <summary>
        /// Configuration property objects cached by the constructor or created by the setters. Null
        /// means the property does not exist yet.
        /// </summary>
        ITcModuleProperty _sourceIdProp;
        ITcModuleProperty _sourceInfoProp;
        ITcModuleProperty _varInfoProp;
        ITcModuleProperty _inputTitleProp;
        ITcModuleProperty _typeNameProp;

        Guid _sourceId;
        string _sourceInfo;
        string _externalInputVariableInfo;
        string _externalInputTitle;
        string _externalInputTypeName;
        object _currentValue;
        ulong _lastWrittenTime;
    }
    /// <summary>
    /// Specialized link class for external inputs
    /// </summary>
    public class AutoRemoveLink : ExtInputLink
    {
        internal AutoRemoveLink(TcComObjectAdapter tcObj)
            : base(tcObj)
        { }
    }

    /// <summary>
    /// Struct class for time stamps together with a boxed value
    /// </summary>
    public struct TimeValuePair
    {
        /// <summary>
        /// Time value in ns (default)
        /// </summary>
        public ulong Time;

        /// <summary>
        /// Value associated with a specific time
        /// </summary>
        public object Value;

        /// <summary>
        /// Time is in nanoseconds, so one tick here is one nanosecond, and the constants build up
        /// from it to a day.
        /// </summary>
        const ulong TicksPerMycrosecond = 1000;
        const ulong TicksPerMillisecond = 1000 * TicksPerMycrosecond;
        const ulong TicksPerSecond = 1000 * TicksPerMillisecond;
        const ulong TicksPerMinute = 60 * TicksPerSecond;
        const ulong TicksPerHour = 60 * TicksPerMinute;
        const ulong TicksPerDay = 24 * TicksPerHour;
        /// <summary>
        /// Returns the value and the time as a string
        /// </summary>
        /// <returns> Time and value as a string </returns>
        public override string ToString()
        {
            // Splits the time into fields. For example, 90061001002003 ns formats as "01 01:01:01
            // 001.002", and the 3 ns remainder is dropped.
            ulong days = Time / TicksPerDay;
            ulong remainder = Time % TicksPerDay;
            ulong hours = remainder / TicksPerHour;
            remainder = remainder % TicksPerHour;
            ulong minutes = remainder / TicksPerMinute;
            remainder = remainder % TicksPerMinute;
            ulong seconds = remainder / TicksPerSecond;
            remainder = remainder % TicksPerSecond;
            ulong milliseconds = remainder / TicksPerMillisecond;
            remainder = remainder % TicksPerMillisecond;
            ulong microseconds = remainder / TicksPerMycrosecond;
            remainder = remainder % TicksPerMycrosecond;
            return string.Format("{0} - {1:D2} {2:D2}:{3:D2}:{4:D2} {5:D3}.{6:D3}", Value, days, hours, minutes,
                seconds, milliseconds, microseconds);
        }
    }
    /// <summary>
    /// Event args class for notification of stack of time/value pairs
    /// </summary>
    public class TimeValueListEventArgs : EventArgs
    {
        /// <summary>
        /// List of time vlaues
        /// </summary>
        public ulong[] Times { get { return _times; } }
        /// <summary>
        /// Associated value of the time list
        /// </summary>
        public byte[] Values { get { return _values; } }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="times"></param>
        /// <param name="values"></param>
        internal TimeValueListEventArgs(ulong[] times, byte[] values)
        {
            // Both arrays are stored as given, so changes made through the caller's references
            // show up in Times and Values.
            _times = times;
            _values = values;
        }

        ulong[] _times;
        byte[] _values;
    }
}
