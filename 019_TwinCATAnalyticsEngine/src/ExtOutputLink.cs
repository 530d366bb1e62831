/*
 * Represents a runtime link that carries a mapped output to an external sink, with source and sink
 * names taken from the link's own name. The constructor locates the link's module parameters and
 * reads three configuration properties. When the wrapped object changes, the link subscribes to
 * update requests from the object's external sink adapter. Each request, taken only while the
 * project is running, reads the buffered time table, caches the converted current value with its
 * timestamp and forwards the table through ValueUpdate. Project start resets the cached run state
 * and project stop clears it.
 */
using System.Linq;

namespace TwinCAT.Analytics.Engine
{
	public class ExtOutputLink : Link
	{
		private Privalix.TwinCAT.TypeSystem.ITcModuleProperty _varInfoProp;
		private Privalix.TwinCAT.TypeSystem.ITcModuleProperty _titleProp;
		private Privalix.TwinCAT.TypeSystem.ITcModuleProperty _typeNameProp;
		private string _externalOutputVariableInfo;
		private string _externalOutputTitle;
		private string _externalOutputTypeName;
		private object _currentValue;
		/// <summary>
		/// Nanosecond timestamp of the latest accepted update; InvokeStart sets it to
		/// ulong.MaxValue.
		/// </summary>
		private ulong _lastWrittenTime;
		private const int WAIT_TIMEOUT_MS = 6000;
		/// <summary>
		/// Created unsignaled; InvokeStop signals it when a stop is requested.
		/// </summary>
		private System.Threading.AutoResetEvent _waitForInput = new System.Threading.AutoResetEvent(false);
		private bool _isStopping;
		private string _sourceName;
		private string _sinkName;
		private ModuleParameter _extAdrPara;
		private ModuleParameter _tarPid;
		private ModuleParameter _dstAdi;
		private ModuleParameter _bufferSize;
		/// <summary>
		/// ulong.MaxValue means no stop time has been set; InvokeStart restores this.
		/// </summary>
		private ulong _stopTime = ulong.MaxValue;
		private bool _endReached;

		private const uint PID_EXTADR_PARA = 0x10;

		private const uint PID_BYTESIZE_PARA = 0x3;

		private const uint PID_TARGETPID_PARA = 0x2;

		private const uint DEVICEINVALIDSTATE = 2551252754U;

		private const uint BUFFERFULL = 2551252741U;

		private const int PROJECTSTATE_START = 10;

		private const int PROJECTSTATE_RUNNING = 11;

		private const int PROJECTSTATE_STOP = 20;

		private Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib.TcExternalSinkAdapter extSink;

		internal ExtOutputLink(Privalix.TwinCAT.RuntimeAdapterLib.TcComObjectAdapter tcObj)
			: base(tcObj)
		{
			// A name such as "Map_A->B" loses the "Map_" prefix to give "A->B", which splits into
			// source "A" and sink "B"; a name without a non-empty part on each side of "->" leaves
			// fewer than two entries.
			string linkName = ((Privalix.TwinCAT.RuntimeAdapterLib.ITcComObjectAdapter)tcObj).Name;
			if (linkName.StartsWith("Map_"))
			{
				linkName = linkName.Remove(0, 4);
			}
			string[] linkNameSplitted = linkName.Split(new string[] { "->" }, System.StringSplitOptions.RemoveEmptyEntries);
			_sourceName = linkNameSplitted[0];
			_sinkName = linkNameSplitted[1];
			Title = "ExtOutput: " + _sourceName + "->" + _sinkName;
			// Each parameter is the first subMember entry matching a Pid or a title pattern;
			// FirstOrDefault yields null when none matches, and the accessors below dereference
			// these fields.
			_extAdrPara = Enumerable.OfType<TwinCAT.Analytics.Engine.ModuleParameter>(subMember).FirstOrDefault<TwinCAT.Analytics.Engine.ModuleParameter>(para => para.Pid == PID_EXTADR_PARA);
			_byteSizePara = Enumerable.OfType<TwinCAT.Analytics.Engine.ModuleParameter>(subMember).FirstOrDefault<TwinCAT.Analytics.Engine.ModuleParameter>(para => para.Pid == 0x3);
			_tarPid = Enumerable.OfType<TwinCAT.Analytics.Engine.ModuleParameter>(subMember).FirstOrDefault<TwinCAT.Analytics.Engine.ModuleParameter>(para => para.Pid == 0x2);
			_dstAdi = Enumerable.OfType<TwinCAT.Analytics.Engine.ModuleParameter>(subMember).FirstOrDefault<TwinCAT.Analytics.Engine.ModuleParameter>(para => para.Title.EndsWith(".ADI"));
			_bufferSize = System.Linq.Enumerable.OfType<TwinCAT.Analytics.Engine.ModuleParameter>(subMember).FirstOrDefault<TwinCAT.Analytics.Engine.ModuleParameter>(para => para.Title.Contains("BufferSize"));
			// Only three property names are captured; the property objects are kept so the setters
			// can update them in place instead of creating duplicates.
			foreach (Privalix.TwinCAT.TypeSystem.ITcModuleProperty prop in ((Privalix.TwinCAT.RuntimeAdapterLib.ITcComObjectAdapter)tcObj).Configuration.Properties)
			{
				switch (prop.Name)
				{
					case "ExternalOutput.VariableInfo":
						_externalOutputVariableInfo = prop.Value;
						_varInfoProp = prop;
						break;
					case "ExternalOutput.Title":
						_externalOutputTitle = prop.Value;
						_titleProp = prop;
						break;
					case "ExternalOutput.TypeName":
						_externalOutputTypeName = prop.Value;
						_typeNameProp = prop;
						break;
				}
			}
		}

		internal string ExternalOutputVariableInfo
		{
			get => _externalOutputVariableInfo;
			set
			{
				_externalOutputVariableInfo = value;
				// The backing field always changes, but the runtime property is written only once
				// the object's state is past INIT; an existing property is updated, otherwise one
				// is created and cached.
				if (TcObject.State > Privalix.TwinCAT.RuntimeProxyLib.TC_TCOM_STATE.TC_TCOM_STATE_INIT)
				{
					if (_varInfoProp != null) _varInfoProp.Value = value.ToString();
					else _varInfoProp = TcObject.Configuration.Properties.CreateItem("ExternalOutput.VariableInfo", value.ToString(), null);
				}
			}
		}

		internal string ExternalOutputTitle
		{
			get => _externalOutputTitle;
			set
			{
				_externalOutputTitle = value;
				if (TcObject.State > Privalix.TwinCAT.RuntimeProxyLib.TC_TCOM_STATE.TC_TCOM_STATE_INIT)
				{
					if (_titleProp != null) _titleProp.Value = value.ToString();
					else _titleProp = TcObject.Configuration.Properties.CreateItem("ExternalOutput.Title", value.ToString(), null);
				}
			}
		}

		internal string ExternalOutputTypeName
		{
			get => _externalOutputTypeName;
			set
			{
				_externalOutputTypeName = value;
				if (TcObject.State > Privalix.TwinCAT.RuntimeProxyLib.TC_TCOM_STATE.TC_TCOM_STATE_INIT)
				{
					if (_typeNameProp != null) _typeNameProp.Value = value.ToString();
					else _typeNameProp = TcObject.Configuration.Properties.CreateItem("ExternalOutput.TypeName", value.ToString(), null);
				}
			}

		}

		public string SourceName => _sourceName;

		public string SinkName => _sinkName;

		public string ObjectName => TcObject.Configuration.InstanceName;

		/// <summary>
		/// The init value is an object array nested three deep, and the address is the first
		/// element at each level.
		/// </summary>
		internal string ExternalAddress => (((_extAdrPara.ReadInitValue() as object[])[0] as object[])[0] as object[])[0].ToString();

		/// <summary>
		/// Uses the first four bytes of the init value, read in the machine's byte order.
		/// </summary>
		internal uint TargetPid => System.BitConverter.ToUInt32((byte[])_tarPid.ReadInitValue(), 0);

		internal uint TargetAdi => System.BitConverter.ToUInt32((byte[])_dstAdi.ReadInitValue(), 0);

		protected internal override void OnTcObjectChanged()
		{
			base.OnTcObjectChanged();
			// the adapter's blocks reach the link through the event source manager
			dynamic esm = EventSourceManager.Instance;
			// The handler is detached from the old adapter before the field is replaced; the new
			// adapter is the first external sink extension, or null when TcObject is null or has
			// none.
			if (extSink != null)
				esm.TcExternalSinkAdapter.UpdateRequest.Unsubscribe(extSink);
			extSink = TcObject?.AdapterExtensions.OfType<Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib.TcExternalSinkAdapter>().FirstOrDefault();
			if (extSink != null)
				esm.TcExternalSinkAdapter.UpdateRequest.Subscribe(extSink, new Privalix.TwinCAT.ApplicationRuntimeModuleAdapterLib.UpdateRequestEventHandler(SnkAdaptExt_UpdateRequest));
		}

		internal uint BufferSize
		{
			// The unboxing cast requires ReadValue to return a boxed uint and throws
			// InvalidCastException for any other type; the setter writes the number as text.
			get => (uint)_bufferSize.ReadValue();
			set => _bufferSize.WriteValue(value.ToString());
		}

		protected override void OnProjectStateChanged()
		{
			// Only stop and start states trigger local work; every state, including running, is
			// then passed to the base class.
			if (ProjectState == PROJECTSTATE_STOP)
			{
				InvokeStop();
			}
			else if (ProjectState == PROJECTSTATE_START)
			{
				InvokeStart();
			}

			base.OnProjectStateChanged();
		}

		internal void SetStopTime(ulong stopTime)
		{
			_stopTime = stopTime;
		}

		internal void InvokeStop()
		{
			// Clearing the cached value makes ReadValue return null until a new update arrives.
			_isStopping = true;
			_waitForInput.Set();
			_currentValue = null;
		}

		private void InvokeStart()
		{
			// Resets every per-run field so values or stop times from a previous run do not carry
			// over.
			_lastWrittenTime = ulong.MaxValue;
			_isStopping = false;
			_currentValue = null;
			_stopTime = ulong.MaxValue;
			_endReached = false;
		}

		public bool EndReached
		{
			get => _endReached;
			set
			{
				// Assigning the current value again raises no event.
				if (_endReached != value)
				{
					_endReached = value;
					OnEndReachedChanged();
				}
			}
		}

		public event System.EventHandler EndReachedChanged;

		protected internal virtual void OnEndReachedChanged()
		{
			EndReachedChanged?.Invoke(this, System.EventArgs.Empty);
		}

		internal event System.EventHandler<TimeValueListEventArgs> ValueUpdate;

		/// <summary>
		/// Updates are ignored unless the project is running; nBufferedSamples time/value pairs are
		/// read from the adapter, and any exception goes to Errorhandler instead of leaving the
		/// callback.
		/// </summary>
		private void SnkAdaptExt_UpdateRequest(uint oid, ulong timestamp_ns, uint nBufferedSamples)
		{
			try
			{
				if (ProjectState != PROJECTSTATE_RUNNING) return;
				ulong[] time;
				byte[] value;
				extSink.ReadTimeTable(out time, out value, nBufferedSamples, 0);

				byte[] buffer = extSink.ActValue as byte[];
				_currentValue = Convert(Source.TypeName, buffer);
				_lastWrittenTime = timestamp_ns;

				if (ValueUpdate != null)
				{
					ValueUpdate(this, new TimeValueListEventArgs(time, value));
				}
			}
			catch (System.Exception ex)
			{
				Errorhandler(ex);
			}

		}
		
		private object Convert(string type, byte[] buffer)
		{
			// For "ULINT" the first eight bytes become a ulong in machine byte order; every other
			// type is returned as the raw byte array.
			if (type == "ULINT") return System.BitConverter.ToUInt64(buffer, 0);
			return buffer;
		}

		public object ReadValue()
		{
			// Returns null before the first running update and after start or stop; otherwise it
			// pairs the cached value with its timestamp.
			if (_currentValue == null) return null;
			else return new TimeValuePair { Time = _lastWrittenTime, Value = _currentValue };
		}


		/// <summary>
		/// Adds nothing to the base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
