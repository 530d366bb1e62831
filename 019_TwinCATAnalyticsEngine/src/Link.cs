/*
 * Base for modules that connect a source variable to a sink variable, with the same
 * validate-then-change sequence for each end. Setting Source or Sink raises a cancellable
 * validating event, then a changing notification when an old value existed, stores the value,
 * rebuilds the title and raises the changed events. AsyncMapLink reads its ids, contexts and ADI
 * values from the initial values of module parameters found by id or by title suffix.
 */
using System;
using System.ComponentModel;

using Privalix.TwinCAT.RuntimeAdapterLib;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.Engine
{
	/// <summary>
	/// Link.
	/// </summary>
	public abstract class Link : Module
	{
		#region Constructor

		protected Link(TcComObjectAdapter tcObj)
            : base(tcObj, -1)
		{ }

		#endregion

		/// <summary>
		/// Gets or sets the Source.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Misc")]
		public VariableBase Source
		{
			get { return _source; }
            internal set
			{
				// Assigning the same value, or one a SourceValidating handler rejects, changes
				// nothing and raises no events. The changing notification is skipped when the
				// previous source was null.
				if (_source != value && OnSourceValidating(value))
				{
					if (_source != null)
						OnBeforeSourceChanged();
					_source = value;
					OnSourceChanged();
				}
			}
		}
		protected internal virtual bool OnSourceValidating(VariableBase value)
		{
			// Any handler can veto by setting Cancel. With no handlers attached, the change is
			// allowed.
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			e.Cancel = false;
            SourceValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> SourceValidating;
		protected internal virtual void OnBeforeSourceChanged()
		{
			RaisePropertyChanging("Source");
		}
		public event EventHandler SourceChanged;
		protected internal virtual void OnSourceChanged()
		{
			// The title is rebuilt from both ends here, replacing any title set earlier.
			Title = BuildTitle();
            SourceChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("Source", true);
		}

		/// <summary>
		/// Gets or sets the Sink.
		/// </summary>
		[RefreshProperties(RefreshProperties.All), Category("Misc")]
		public VariableBase Sink
		{
			get { return _sink; }
            internal set
			{
				// Same sequence as Source: same or vetoed values are ignored, and the changing
				// notification fires only if a sink was already set.
				if (_sink != value && OnSinkValidating(value))
				{
					if (_sink != null)
						OnBeforeSinkChanged();
					_sink = value;
					OnSinkChanged();
				}
			}
		}
		protected internal virtual bool OnSinkValidating(VariableBase value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			e.Cancel = false;
            SinkValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> SinkValidating;
		protected internal virtual void OnBeforeSinkChanged()
		{
			RaisePropertyChanging("Sink");
		}
		public event EventHandler SinkChanged;
		protected internal virtual void OnSinkChanged()
		{
			Title = BuildTitle();
            SinkChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("Sink", true);
		}		

		protected virtual string BuildTitle()
		{
			// A missing end shows as "empty". For example, a link with only source "A" gets the
			// title "Link: A -> empty".
			string source = Source == null ? "empty" : Source.Title;
			string sink = Sink == null ? "empty" : Sink.Title;

			return "Link: " + source + " -> " + sink;
		}

		public override string ToString()
		{
			return Title;
		}

		internal uint ByteSize
		{
            // Unboxes the initial value directly as uint, unlike the id getters that convert byte
            // arrays. The parameter is assigned by the derived constructors.
            get { return (uint)_byteSizePara.ReadInitValue();}			
		}

		VariableBase _source;
		VariableBase _sink;
		
		protected ModuleParameter _byteSizePara;
	}
    
    public class AsyncMapLink : Link
    {
        /// <summary>
        /// Parameter ids differ from ExtInputLink's: the target id parameter is 4 here and 2 there,
        /// and the byte size parameter is 7 here and 3 there.
        /// </summary>
        const uint PID_SOURCEPID_PARA = 1;
        const uint PID_SOURCECONTEXT_PARA =2;
        const uint PID_TARGETPID_PARA=4;
        const uint PID_TARGETCONTEXT_PARA =5;
        const uint PID_BYTESIZE_PARA = 7;
        ModuleParameter _srcPid;
        ModuleParameter _srcCtxt;
        ModuleParameter _tarPid;
        ModuleParameter _tarCtxt;
        ModuleParameter _srcAdi;
        ModuleParameter _dstAdi;

        internal AsyncMapLink(TcComObjectAdapter tcObj)
            : base(tcObj)
        {
            _srcPid = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_SOURCEPID_PARA));
            _srcCtxt = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_SOURCECONTEXT_PARA));
            _tarPid = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_TARGETPID_PARA));
            _tarCtxt = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_TARGETCONTEXT_PARA));
            _byteSizePara = subMember.OfType<ModuleParameter>().FirstOrDefault(para => (para.Pid == PID_BYTESIZE_PARA));
            _srcAdi = subMember.OfType<ModuleParameter>().FirstOrDefault(para => para.Title.EndsWith(".SrcADI"));
            _dstAdi = subMember.OfType<ModuleParameter>().FirstOrDefault(para => para.Title.EndsWith(".DstADI"));
        }

        internal uint SourcePid
        {
            get
            {
                // Reads the first four bytes of the initial value as a uint in machine byte order,
                // while the context getters unbox directly.
                return BitConverter.ToUInt32((byte[])_srcPid.ReadInitValue(),0);
            }
        }
        internal uint SourceContext
        {
            get
            {
                return (uint)_srcCtxt.ReadInitValue();
            }
        }

        internal uint TargetPid
        {
            get
            {
                return BitConverter.ToUInt32((byte[])_tarPid.ReadInitValue(),0);
            }
        }

        internal uint TargetContext
        {
            get
            {
                return (uint)_tarCtxt.ReadInitValue();
            }
        }

        internal uint SourceAdi
        {
            get
            {
                return BitConverter.ToUInt32((byte[])_srcAdi.ReadInitValue(), 0);
            }
        }
        internal uint TargetAdi
        {
            get
            {
                return BitConverter.ToUInt32((byte[])_dstAdi.ReadInitValue(), 0);
            }
        }
    }
}
