using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using Privalix.TwinCAT.RuntimeAdapterLib;

namespace TwinCAT.Analytics.Engine
{
	/// <summary>
	/// represents an analytic engine PLCDataSource
	/// </summary>
	public class InputSource :
		Module
	{
		private const uint PID_CYCLE_TIME = 0x02001001;
		private static int cnt = 0;
		private Guid _sourceId;
		private string _sourceInfo;
		private ModuleParameter _cycleTime;

		#region constructor

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="tcObject"></param>
		internal InputSource(TcComObjectAdapter tcObject)
			: base(tcObject)
		{
			// Null when no parameter carries the cycle time id, which makes CycleTime throw.
			_cycleTime = (from para in subMember.OfType<ModuleParameter>()
						 where para.Pid == PID_CYCLE_TIME
						  select para).FirstOrDefault<ModuleParameter>();

			// The object name must have the form "title@guid"; without an '@' or with a malformed
			// guid this throws.
			string[] varData = tcObject.Name.Split( '@' );
			this.Title = varData[ 0 ];
			_sourceId= Guid.Parse( varData[ 1 ] );
		}
		#endregion // constructor

		/// <summary>
		/// Get string for debug
		/// </summary>
		/// <returns>Debug representation</returns>
		public override string ToString()
		{
			return Title;
		}
		internal Guid SourceId
		{
			get { return _sourceId; }
		}
		/// <summary>
		/// Adapter name
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Source")]
		public string SourceInfo
		{
			get
			{
				return _sourceInfo;
			}

			set
			{
				// The change event fires only for a different value that no validating handler
				// cancelled.
				if ((_sourceInfo != value) &&
					 this.OnSourceInfoValidating(value))
				{
					// No changing notification is raised when the first value is set over null.
					if (_sourceInfo != null)
					{
						this.OnBeforeSourceInfoChanged();
					}

					_sourceInfo = value;

					this.OnSourceInfoChanged();
				}
			}
		}

		/// <summary>
		/// raises the source info validating event
		/// </summary>
		/// <param name="value">new source info</param>
		/// <returns>true if the change is accepted</returns>
		protected internal virtual Boolean OnSourceInfoValidating(string value)
		{
			ValidatingEventArgs r_event_args = new ValidatingEventArgs(value);

			r_event_args.Cancel = false;

			if (this.SourceInfoValidating != null)
			{
				this.SourceInfoValidating(this, r_event_args);
			}

			return !r_event_args.Cancel;
		}

		/// <summary>
		/// indicate external input validating
		/// </summary>
		public event EventHandler<ValidatingEventArgs> SourceInfoValidating;

		/// <summary>
		/// raises the property changing notification for the source info
		/// </summary>
		protected internal virtual void OnBeforeSourceInfoChanged()
		{
			this.RaisePropertyChanging("SourceInfo");
		}

		/// <summary>
		/// indicate external input address change
		/// </summary>
		public event EventHandler SourceInfoChanged;

		/// <summary>
		/// passes the source info to all external input links and raises the change events
		/// </summary>
		protected internal virtual void OnSourceInfoChanged()
		{
			foreach (ExternalInput r_remote_input in this.subMember.OfType<ExternalInput>())
			{
				foreach (ExtInputLink r_remote_link in r_remote_input.Links.OfType<ExtInputLink>())
				{
					// Each external input link receives the new source info before any listener is
					// told of the change.
					r_remote_link.SourceInfo = _sourceInfo;
				}
			}

			if (this.SourceInfoChanged != null)
			{
				this.SourceInfoChanged(this, EventArgs.Empty);
			}

			this.RaisePropertyChanged("SourceInfo", true);
		}

		/// <summary>
		/// PLC cycle time
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Source")]
		public uint CycleTime
		{
			get
			{
				// Unboxes the parameter's current value, so it must be stored as a uint.
				return (uint)_cycleTime.ReadValue();
			}

			set
			{
				// Reading CycleTime here requires _cycleTime to be set, even though the check
				// below allows it to be null.
				if ((value != this.CycleTime) &&
					 this.OnCycleTimeValidating(value))
				{
					if(_cycleTime!= default(ModuleParameter) )
					{
						this.OnBeforeCycleTimeChanged();
					}

					// Writes the value as its decimal string, e.g. 10000 becomes "10000".
					_cycleTime.WriteValue(value.ToString());

					this.OnCycleTimeChanged();
				}
			}
		}

		/// <summary>
		/// raises the cycle time validating event
		/// </summary>
		/// <param name="value">new cycle time</param>
		/// <returns>true if the change is accepted</returns>
		protected internal virtual Boolean OnCycleTimeValidating(UInt32 value)
		{
			ValidatingEventArgs r_event_args = new ValidatingEventArgs(value);

			// Changes are refused once the project state is above 1, before any handler is asked.
			if(this.ProjectState>1)
			{
				return false;
			}
			r_event_args.Cancel = false;

			if (this.CycleTimeValidating != null)
			{
				this.CycleTimeValidating(this, r_event_args);
			}

			return !r_event_args.Cancel;
		}

		/// <summary>
		/// indicate cycle time validating
		/// </summary>
		public event EventHandler<ValidatingEventArgs> CycleTimeValidating;

		/// <summary>
		/// raises the property changing notification for the cycle time
		/// </summary>
		protected internal virtual void OnBeforeCycleTimeChanged()
		{
			this.RaisePropertyChanging("CycleTime");
		}

		/// <summary>
		///  indicate cycle time change event
		/// </summary>
		public event EventHandler CycleTimeChanged;

		/// <summary>
		/// raises
		///     - <see cref="CycleTimeChanged"/> event
		///     - property changed notification for the cycle time
		/// </summary>
		protected internal virtual void OnCycleTimeChanged()
		{
			if (this.CycleTimeChanged != null)
			{
				this.CycleTimeChanged(this, EventArgs.Empty);
			}

			this.RaisePropertyChanged("CycleTime", true);
		}
		
		/// <summary>
		/// AddInput
		/// </summary>
		/// <param name="title">Title</param>
		/// <param name="variableInfo">variable info</param>
		/// <param name="byteSize">size in bytes</param>
		/// <param name="typeName">name of Type</param>
		public void AddInput(string title, string variableInfo, Int64 byteSize, string typeName)
        {
			// The input is named after the source title, e.g. source "Src1" and title "Temp" give
			// "Src1.Temp".
			ExternalInput input = new ExternalInput(this.Title + "." + title, variableInfo, title, byteSize, typeName);

			this.AddMember(input);
		}
	}
}
